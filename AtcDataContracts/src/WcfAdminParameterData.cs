using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;

namespace AtcDataContracts
{
    /// <summary>
    /// SMTP server settings for e-mail notifications. SmtpKey is the DES-encrypted password and is
    /// left out of LogInfo.
    /// </summary>
    [Serializable]
    [DataContract]
    public class WcfSmtpParameters
    {
        [DataMember]
        public string SmtpFromAddress { get; set; }
        [DataMember]
        public string SmtpFromName { get; set; }
        [DataMember]
        public string SmtpHost { get; set; }
        [DataMember]
        public int? SmtpPort { get; set; }
        [DataMember]
        public bool? SmtpSsl { get; set; }
        [DataMember]
        public string SmtpUserName { get; set; }
        [DataMember]
        public string SmtpKey { get; set; }

        public string LogInfo()
        {
            var builder = new StringBuilder();
            builder.Append(String.Format("SmtpFromAddress = {0}; ", SmtpFromAddress));
            builder.Append(String.Format("SmtpFromName = {0}; ", SmtpFromName));
            builder.Append(String.Format("SmtpHost = {0}; ", SmtpHost));
            builder.Append(String.Format("SmtpPort = {0}; ", SmtpPort));
            builder.Append(String.Format("SmtpSsl = {0}; ", SmtpSsl));
            builder.Append(String.Format("SmtpUserName = {0}; ", SmtpUserName));
            return builder.ToString();
        }
    }

    /// <summary>
    /// The banner text shown on the devices' screens when UseToolboxBanner is set.
    /// </summary>
    [Serializable]
    [DataContract]
    public class WcfBannerData
    {
        [DataMember]
        public bool UseToolboxBanner { get; set; }
        [DataMember]
        public string ToolboxBannerText { get; set; }

        public string LogInfo()
        {
            var builder = new StringBuilder();
            builder.Append(String.Format("UseToolboxBanner = {0}; ", UseToolboxBanner));
            builder.Append(String.Format("ToolboxBannerText = {0}; ", ToolboxBannerText));
            return builder.ToString();
        }
    }

    /// <summary>
    /// Titles of the user-defined tool fields (Tool[0] for UserDefinedField01, Tool[1] for
    /// UserDefinedField02).
    /// </summary>
    [Serializable]
    [DataContract]
    public class WcfUserDefinedTitles
    {
        [DataMember]
        public string[] Tool { get; set; }

        public string LogInfo()
        {
            return String.Format("Tool = {0}; ", Tool == null ? null : String.Join(", ", Tool));
        }
    }

    /// <summary>
    /// Device service-menu access: the access code (sent only when AccessChanged) and the lockout
    /// after failed attempts.
    /// </summary>
    [Serializable]
    [DataContract]
    public class WcfDeviceServiceAccess
    {
        [DataMember]
        public string ServiceAccess { get; set; }
        [DataMember]
        public bool AccessChanged { get; set; }
        [DataMember]
        public bool EnableLockOut { get; set; }
        [DataMember]
        public int LockOutAttempts { get; set; }
        [DataMember]
        public int LockOutDurationMinutes { get; set; }
    }

    /// <summary>
    /// A user name and password to authenticate; NewPassword carries a replacement when a
    /// password change is required.
    /// </summary>
    [Serializable]
    [DataContract]
    public class WcfUserAuthenticationData
    {
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string Password { get; set; }
        [DataMember]
        public string NewPassword { get; set; }
    }

    /// <summary>
    /// A change of the system's authentication mode and domains; AuthenticationData is the
    /// account that proves the new settings work.
    /// </summary>
    [Serializable]
    [DataContract]
    public class WcfUserAuthenticationUpdate
    {
        [DataMember]
        public int AuthenticationMode { get; set; }
        [DataMember]
        public string[] UserDomains { get; set; }
        [DataMember]
        public WcfUserAuthenticationData AuthenticationData { get; set; }
    }

    /// <summary>
    /// Settings that apply to every device.
    /// </summary>
    [Serializable]
    [DataContract]
    public class WcfDeviceGlobalConfigParams
    {
        [DataMember]
        public int ChargerShutdownDelay { get; set; }

        public WcfDeviceGlobalConfigParams(int chargerShutdownDelay)
        {
            ChargerShutdownDelay = chargerShutdownDelay;
        }
    }

    /// <summary>
    /// How the devices' badge card scanners are configured.
    /// </summary>
    public enum CardScannerConfiguration
    {
        None = 0
    }

    [Serializable]
    [DataContract]
    public class WcfCardScannerSettings
    {
        [DataMember]
        public CardScannerConfiguration ScannerConfig { get; set; }
    }

    /// <summary>
    /// The service's preferences an admin console needs: the database it may read directly, the
    /// service's ports, name and version, and whether reads go through the service.
    /// </summary>
    [Serializable]
    [DataContract]
    public class WcfPreferences
    {
        [DataMember]
        public string DatabaseServer { get; set; }
        [DataMember]
        public string DatabaseName { get; set; }
        [DataMember]
        public string DatabaseUser { get; set; }
        [DataMember]
        public string DatabasePassword { get; set; }
        [DataMember]
        public int AtcServiceStreamingPort { get; set; }
        [DataMember]
        public string ServiceVersion { get; set; }
        [DataMember]
        public string ServiceName { get; set; }
        [DataMember]
        public int AtcServicePort { get; set; }
        [DataMember]
        public string FileServerPath { get; set; }
        [DataMember]
        public bool UseServiceForDbCalls { get; set; }
        [DataMember]
        public bool UseServiceAsTimeServer { get; set; }
    }
}
