/*
 * Passes one system parameter over WCF as a Result flag alongside boolean, integer and string
 * value members.
 */
using System.Runtime.Serialization;

namespace AtcSystemService
{
    [DataContract]
    public class AtcSystemParameter : IExtensibleDataObject
    {
        public ExtensionDataObject ExtensionData { get; set; }

        [DataMember]
        public bool Result { get; set; }
        [DataMember]
        public bool BooleanValue { get; set; }
        [DataMember]
        public int IntegerValue { get; set; }
        [DataMember]
        public string StringValue { get; set; }
    }
}
