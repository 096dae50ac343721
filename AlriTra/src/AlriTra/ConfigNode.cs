using System;
using System.Configuration;
using System.IO;
using System.Xml.Serialization;
using AlriTra.Common;

namespace AlriTra
{
    /// <summary>
    /// Address of a device on the box's network.
    /// </summary>
    public class SocketConfigNode
    {
        public string IPAddress = "127.0.0.1";
        public string SubnetMask = "255.255.255.0";
        public int Port;
    }

    public class PCBNode
    {
        public string Name = "PCB";
        public SocketConfigNode SocketConfig = new SocketConfigNode();
    }

    public class CameraNode
    {
        public string Name;
        public SocketConfigNode SocketConfig = new SocketConfigNode();
    }

    /// <summary>
    /// The middleware's configuration, kept as XML in the file the AlriTraConfigFile app setting names
    /// (AlriTraConfig.xml beside the program when unset): the PCB's and each camera's address (Cameras
    /// has one entry per camera of the box; DefaultCamera is where a camera not yet given its ID is
    /// reached), the charger parts, image and silhouette settings, the lock delays, the camera
    /// system layout last configured and the cameras' calibration.
    /// </summary>
    [XmlRoot("AlriTraConfig")]
    public class ConfigNode
    {
        public const string FileSetting = "AlriTraConfigFile";
        public const string DefaultFileName = "AlriTraConfig.xml";

        public PCBNode Pcb = new PCBNode();
        public CameraNode[] Cameras = new CameraNode[0];
        public CameraNode DefaultCamera = new CameraNode { Name = "defaultCamera", SocketConfig = new SocketConfigNode { Port = 50127 } };
        public ChargerConfig ChargerConfig = ChargerConfig.None;
        public int ImageQuality = 75;
        public double ToolOffsetX;
        public double ToolOffsetY;
        public int InnerDilation = 2;
        public int OuterDilation = 4;
        public int UnlockDelay = 100;
        public int LockDelay = 100;
        public ImageStorageOptions ImageStorageOption = ImageStorageOptions.CompressedOnly;
        public CameraSystemConfig SystemConfig;
        /// <summary>
        /// Calibration of each camera (one entry per camera), as the box was calibrated.
        /// </summary>
        public CameraCalData[] CameraCalibration = new CameraCalData[0];

        [XmlIgnore]
        public string FilePath { get; private set; }

        public static string ConfiguredFilePath()
        {
            string path = ConfigurationManager.AppSettings[FileSetting];
            if (string.IsNullOrEmpty(path))
            {
                path = DefaultFileName;
            }
            return Path.IsPathRooted(path) ? path : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path);
        }

        /// <summary>
        /// Reads the configuration from path; a missing file gives the default configuration (no
        /// cameras), which Save writes there.
        /// </summary>
        public static ConfigNode Load(string path)
        {
            ConfigNode config;
            if (File.Exists(path))
            {
                using (var stream = File.OpenRead(path))
                {
                    config = (ConfigNode)new XmlSerializer(typeof(ConfigNode)).Deserialize(stream);
                }
                Log.Write("Read middleware configuration from {0}", path);
            }
            else
            {
                Log.Write(Log.Type.WARN, "Middleware configuration {0} not found, using defaults", path);
                config = new ConfigNode();
            }
            config.FilePath = path;
            return config;
        }

        public void Save()
        {
            using (var stream = File.Create(FilePath))
            {
                new XmlSerializer(typeof(ConfigNode)).Serialize(stream, this);
            }
            Log.Write("Saved middleware configuration to {0}", FilePath);
        }
    }
}
