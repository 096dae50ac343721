using System;
using System.Runtime.Serialization;
using System.Text;

namespace AtcDataContracts
{
    /// <summary>
    /// A file server near the devices (ServerPath) that devices can use instead of the service's
    /// file storage.
    /// </summary>
    [Serializable]
    [DataContract]
    public class WcfLocalFileServer
    {
        [DataMember]
        public int Id { get; set; }
        [DataMember]
        public string ServerPath { get; set; }
        [DataMember]
        public string Notes { get; set; }

        public WcfLocalFileServer Copy()
        {
            return new WcfLocalFileServer
            {
                Id = Id,
                ServerPath = ServerPath,
                Notes = Notes
            };
        }

        public string LogInfo()
        {
            var builder = new StringBuilder();
            builder.Append(String.Format("Id = {0}; ", Id));
            builder.Append(String.Format("ServerPath = {0}; ", ServerPath));
            builder.Append(String.Format("Notes = {0}; ", Notes));
            return builder.ToString();
        }
    }
}
