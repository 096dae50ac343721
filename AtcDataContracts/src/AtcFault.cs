using System;
using System.Runtime.Serialization;

namespace AtcDataContracts
{
    /// <summary>
    /// Fault detail carried by FaultException&lt;AtcFault&gt;: the error code and an optional text for
    /// the client.
    /// </summary>
    [Serializable]
    [DataContract]
    public class AtcFault
    {
        [DataMember]
        public ExceptionTypes Fault { get; set; }
        [DataMember]
        public string Message { get; set; }

        public AtcFault(ExceptionTypes fault)
        {
            Fault = fault;
        }

        public string GetErrorForLog()
        {
            return String.Format("Fault = {0}; Message = {1}; ", Fault, Message);
        }
    }
}
