using System.Text;

namespace AlriTra.Common
{
    /// <summary>
    /// How a client (admin console, cabinet) reaches one ATC System Service: the machine and port of
    /// its duplex endpoint, the bindings of the service and streaming endpoints, and the certificate
    /// names used for transport security. Kept in AtcAdminPreferences.xml (XmlSerializer), so every
    /// member is a public read/write property.
    /// </summary>
    public class ServiceConnectionConfig
    {
        public enum SupportedBindingConfigs
        {
            None,
            NetTcp,
            NetHttp
        }

        public string DisplayName { get; set; }
        public string MachineName { get; set; }
        public string Port { get; set; }
        public SupportedBindingConfigs ServiceBindingConfig { get; set; }
        public SupportedBindingConfigs StreamBindingConfig { get; set; }

        /// <summary>
        /// The DNS identity expected of the service's certificate (the service host presents AtcServiceCert).
        /// </summary>
        public string DnsIdentityOverride { get; set; }

        /// <summary>
        /// Subject name of the client certificate looked up in the certificate stores.
        /// </summary>
        public string ClientCertSubjectName { get; set; }

        /// <summary>
        /// A service on this machine, reached over TCP on the default port.
        /// </summary>
        public void LoadDefaults()
        {
            DisplayName = "localhost";
            MachineName = "localhost";
            Port = "8000";
            ServiceBindingConfig = SupportedBindingConfigs.NetTcp;
            StreamBindingConfig = SupportedBindingConfigs.NetTcp;
            DnsIdentityOverride = "AtcServiceCert";
            ClientCertSubjectName = "AtcServiceCert";
        }

        public string LogInfo()
        {
            var sb = new StringBuilder();
            sb.AppendFormat("DisplayName = {0}; ", DisplayName);
            sb.AppendFormat("MachineName = {0}; ", MachineName);
            sb.AppendFormat("Port = {0}; ", Port);
            sb.AppendFormat("ServiceBindingConfig = {0}; ", ServiceBindingConfig);
            sb.AppendFormat("StreamBindingConfig = {0}; ", StreamBindingConfig);
            sb.AppendFormat("DnsIdentityOverride = {0}; ", DnsIdentityOverride);
            sb.AppendFormat("ClientCertSubjectName = {0}", ClientCertSubjectName);
            return sb.ToString();
        }
    }
}
