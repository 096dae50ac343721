using System.IO;
using System.Text;
using System.Xml.Serialization;
using AtcDataContracts;

namespace AtcAdminDatabase
{
    /// <summary>
    /// The service's settings, kept in AtcPreferences.xml in its working folder: ServiceConfig (015)
    /// writes the file with an XmlSerializer of this type, the service (007) reads it with
    /// LoadFromXml. DatabasePassword and AdminDatabasePassword are kept DES-protected
    /// (Common.Encryption.DesEncrypt) exactly as the file holds them; AdminConnectionStringFactory
    /// opens them.
    /// </summary>
    public class Preferences
    {
        public string ServiceName { get; set; }
        public string WindowsServiceName { get; set; }

        public string DatabaseServer { get; set; }
        public string DatabaseName { get; set; }
        public string DatabaseUser { get; set; }
        public string DatabasePassword { get; set; }
        public string AdminDatabaseUser { get; set; }
        public string AdminDatabasePassword { get; set; }

        public string FileServerPath { get; set; }

        public int AtcServicePort { get; set; }
        public int AtcServiceStreamingPort { get; set; }
        public int AtcServiceMetaDataPort { get; set; }
        public bool IsWebServiceEnabled { get; set; }
        public int AtcWebServicePort { get; set; }
        public int AtcWebServiceMetaDataPort { get; set; }

        public bool UseServiceForDbCalls { get; set; }
        public bool UseServiceAsTimeServer { get; set; }
        public bool ModifiedConfig { get; set; }

        /// <summary>
        /// True once every stored password has been moved to the current (DES) protection.
        /// </summary>
        public bool IsSystemFipsCompliant { get; set; }

        // What an admin console knows of its service: the version comes with the preferences at connect.
        [XmlIgnore]
        public string ServiceVersion { get; set; }
        [XmlIgnore]
        public bool IsServiceConnectedToDb { get; set; }
        public int ServiceId { get; set; }
        public int InspectionLeadTime { get; set; }
        public int CalibrationLeadTime { get; set; }

        public static Preferences LoadFromXml(string fileName)
        {
            var serializer = new XmlSerializer(typeof(Preferences));
            using (var reader = new StreamReader(fileName))
            {
                return (Preferences)serializer.Deserialize(reader);
            }
        }

        /// <summary>
        /// What an admin console is told at connect: the database with the admin (client) account,
        /// whose password stays DES-protected, and the streaming port.
        /// </summary>
        public WcfPreferences ToWcf()
        {
            return new WcfPreferences
            {
                DatabaseServer = DatabaseServer,
                DatabaseName = DatabaseName,
                DatabaseUser = AdminDatabaseUser,
                DatabasePassword = AdminDatabasePassword,
                AtcServiceStreamingPort = AtcServiceStreamingPort,
                // the release this service runs, as it reports it to devices (heartbeat, GetSoftwareVersion)
                ServiceVersion = "8.10.2.0",
                ServiceName = ServiceName,
                AtcServicePort = AtcServicePort,
                FileServerPath = FileServerPath,
                UseServiceForDbCalls = UseServiceForDbCalls,
                UseServiceAsTimeServer = UseServiceAsTimeServer,
            };
        }

        /// <summary>
        /// An admin console's copy of its service's preferences (ToWcf on the service's side); a
        /// database user and password given here replace the ones the service sent.
        /// </summary>
        public void LoadFromWcfPreferences(WcfPreferences data, string databaseUser, string databasePassword)
        {
            DatabaseServer = data.DatabaseServer;
            DatabaseName = data.DatabaseName;
            DatabaseUser = databaseUser ?? data.DatabaseUser;
            DatabasePassword = databasePassword ?? data.DatabasePassword;
            AtcServiceStreamingPort = data.AtcServiceStreamingPort;
            ServiceVersion = data.ServiceVersion;
            ServiceName = data.ServiceName;
            AtcServicePort = data.AtcServicePort;
            FileServerPath = data.FileServerPath;
            UseServiceForDbCalls = data.UseServiceForDbCalls;
            UseServiceAsTimeServer = data.UseServiceAsTimeServer;
        }

        /// <summary>
        /// One line for the log; passwords are shown only as set or not set.
        /// </summary>
        public string LogInfo()
        {
            var sb = new StringBuilder();
            sb.AppendFormat("ServiceName = {0}; ", ServiceName);
            sb.AppendFormat("WindowsServiceName = {0}; ", WindowsServiceName);
            sb.AppendFormat("DatabaseServer = {0}; ", DatabaseServer);
            sb.AppendFormat("DatabaseName = {0}; ", DatabaseName);
            sb.AppendFormat("DatabaseUser = {0}; ", DatabaseUser);
            sb.AppendFormat("DatabasePassword = {0}; ", string.IsNullOrEmpty(DatabasePassword) ? "not set" : "set");
            sb.AppendFormat("AdminDatabaseUser = {0}; ", AdminDatabaseUser);
            sb.AppendFormat("AdminDatabasePassword = {0}; ", string.IsNullOrEmpty(AdminDatabasePassword) ? "not set" : "set");
            sb.AppendFormat("FileServerPath = {0}; ", FileServerPath);
            sb.AppendFormat("AtcServicePort = {0}; ", AtcServicePort);
            sb.AppendFormat("AtcServiceStreamingPort = {0}; ", AtcServiceStreamingPort);
            sb.AppendFormat("AtcServiceMetaDataPort = {0}; ", AtcServiceMetaDataPort);
            sb.AppendFormat("IsWebServiceEnabled = {0}; ", IsWebServiceEnabled);
            sb.AppendFormat("AtcWebServicePort = {0}; ", AtcWebServicePort);
            sb.AppendFormat("AtcWebServiceMetaDataPort = {0}; ", AtcWebServiceMetaDataPort);
            sb.AppendFormat("UseServiceForDbCalls = {0}; ", UseServiceForDbCalls);
            sb.AppendFormat("UseServiceAsTimeServer = {0}; ", UseServiceAsTimeServer);
            sb.AppendFormat("ModifiedConfig = {0}; ", ModifiedConfig);
            sb.AppendFormat("IsSystemFipsCompliant = {0}; ", IsSystemFipsCompliant);
            return sb.ToString();
        }
    }
}
