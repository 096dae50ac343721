/*
 * Carries the parameters of one request: a DbStreamDataType, an optional time window given as two
 * nullable DateTime values, a serial number and an integer id. Each is serialized under its own
 * property name.
 */
using System;

namespace AtcDataContracts
{
    [System.Runtime.Serialization.DataContract]
    public class DbStreamRequest
    {
        [System.Runtime.Serialization.DataMember]
        public DbStreamDataType DataType { get; set; }

        [System.Runtime.Serialization.DataMember]
        public DateTime? StartTime { get; set; }

        [System.Runtime.Serialization.DataMember]
        public DateTime? EndTime { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string SerialNumber { get; set; }

        [System.Runtime.Serialization.DataMember]
        public int IdNumber { get; set; }
    }
}
