/*
 * Request parameters that name a tool by serial number and tool id, plus an event time. They are
 * exposed as public fields, which DataContract serialization handles like properties.
 */
using System;

namespace AtcDataContracts
{
    [System.Runtime.Serialization.DataContract]
    public class RoiRequestParams
    {
        [System.Runtime.Serialization.DataMember]
        public string SerialNumber;

        [System.Runtime.Serialization.DataMember]
        public int ToolId;

        /// <summary>
        /// With no Name on the DataMember, the lowercase field name is the serialized member name,
        /// so renaming the field changes the wire contract.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public DateTime eventTime;
    }
}
