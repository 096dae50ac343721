using System;
using System.Runtime.Serialization;
using System.Text;

namespace AtcDataContracts
{
    /// <summary>
    /// A zone that devices, employees, groups and locations can belong to. An update with Active
    /// false asks the service to delete the zone.
    /// </summary>
    [Serializable]
    [DataContract]
    public class WcfZone
    {
        [DataMember]
        public int Id { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string Description { get; set; }
        [DataMember]
        public bool Active { get; set; }

        public string LogInfo()
        {
            var builder = new StringBuilder();
            builder.Append(String.Format("Id = {0}; ", Id));
            builder.Append(String.Format("Name = {0}; ", Name));
            builder.Append(String.Format("Description = {0}; ", Description));
            builder.Append(String.Format("Active = {0}; ", Active));
            return builder.ToString();
        }
    }
}
