using System;
using System.Runtime.Serialization;
using System.Text;
using AlriTra.Common;

namespace AtcDataContracts
{
    /// <summary>
    /// Names one file to push or pull: its type, an index (employee, tool, drawer ... id) or a
    /// file name, the device it belongs to, and for logs the time range wanted.
    /// </summary>
    [Serializable]
    [DataContract]
    public class WcfFileTransferInfo
    {
        [DataMember]
        public FileTypes Type { get; set; }
        [DataMember]
        public int Index { get; set; }
        [DataMember]
        public string Filename { get; set; }
        [DataMember]
        public string DeviceSerialNumber { get; set; }
        [DataMember]
        public DateTime ModificationDateTime { get; set; }
        [DataMember]
        public DateTime FileStartTime { get; set; }
        [DataMember]
        public DateTime FileEndTime { get; set; }

        public string LogInfo()
        {
            var builder = new StringBuilder();
            builder.Append(String.Format("Type = {0}; ", Type));
            builder.Append(String.Format("Index = {0}; ", Index));
            builder.Append(String.Format("Filename = {0}; ", Filename));
            builder.Append(String.Format("DeviceSerialNumber = {0}; ", DeviceSerialNumber));
            builder.Append(String.Format("ModificationDateTime = {0}; ", ModificationDateTime));
            builder.Append(String.Format("FileStartTime = {0}; ", FileStartTime));
            builder.Append(String.Format("FileEndTime = {0}; ", FileEndTime));
            return builder.ToString();
        }
    }
}
