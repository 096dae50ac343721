using System;
using System.IO;
using System.Xml;

namespace AlriTra.Common
{
    /// <summary>
    /// The firmware versions and checksums (hex strings) the software expects on the boards it
    /// drives, read from FirmwareVersions.xml beside the program:
    /// &lt;FirmwareVersions&gt;&lt;PCBVersion&gt;1A2B&lt;/PCBVersion&gt;...&lt;/FirmwareVersions&gt;,
    /// one element per property of this class.
    /// </summary>
    public class FirmwareVersions
    {
        public const string FileName = "FirmwareVersions.xml";

        public string PCBVersion { get; set; }
        public string PCBChecksum { get; set; }
        public string LockboardPiVersion { get; set; }
        public string LockboardPiChecksum { get; set; }
        public string CameraVersion { get; set; }
        public string CameraChecksum { get; set; }
        public string ChargerVersion { get; set; }
        public string ChargerChecksum { get; set; }

        public void ReadXml()
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, FileName);
            XmlDocument doc = new XmlDocument();
            doc.Load(path);

            PCBVersion = ReadValue(doc, "PCBVersion");
            PCBChecksum = ReadValue(doc, "PCBChecksum");
            LockboardPiVersion = ReadValue(doc, "LockboardPiVersion");
            LockboardPiChecksum = ReadValue(doc, "LockboardPiChecksum");
            CameraVersion = ReadValue(doc, "CameraVersion");
            CameraChecksum = ReadValue(doc, "CameraChecksum");
            ChargerVersion = ReadValue(doc, "ChargerVersion");
            ChargerChecksum = ReadValue(doc, "ChargerChecksum");
            Log.Write("Firmware versions read from {0}", path);
        }

        private static string ReadValue(XmlDocument doc, string name)
        {
            XmlNode node = doc.DocumentElement.SelectSingleNode(name);
            return node?.InnerText.Trim();
        }
    }
}
