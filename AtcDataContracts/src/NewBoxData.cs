/*
 * Bundles arrays of tools, issued tools and tool statuses with identifying strings and an
 * ExceptionTypes value into one data contract. The class is marked Obsolete, so any reference to
 * it compiles with a warning.
 */
using System;

namespace AtcDataContracts
{
    [System.Obsolete]
    [System.Runtime.Serialization.DataContract]
    public class NewBoxData
    {
        /// <summary>
        /// DataContract deserialization leaves members missing from the message at their default,
        /// so any of these arrays can arrive null and must be checked before iterating.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public WcfTool[] Tools { get; set; }

        [System.Runtime.Serialization.DataMember]
        public WcfIssuedTool[] IssuedTools { get; set; }

        [System.Runtime.Serialization.DataMember]
        public WcfToolStatus[] ToolStatuses { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string SerialNumber { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string ComputerName { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string BoxId { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string SoftwareVersion { get; set; }

        [System.Runtime.Serialization.DataMember]
        public ExceptionTypes Exception { get; set; }
    }
}
