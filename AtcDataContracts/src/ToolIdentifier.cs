/*
 * Pairs a serial number with a tool id as a small serializable key. WcfTool.GetToolIdentifier
 * builds one from a tool's fields.
 */
namespace AtcDataContracts
{
    [System.Runtime.Serialization.DataContract]
    public class ToolIdentifier
    {
        [System.Runtime.Serialization.DataMember]
        public string SerialNumber; 

        [System.Runtime.Serialization.DataMember]
        public int ToolId;
    }
}
