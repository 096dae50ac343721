/*
 * Holds a box's settings for exchange as a data contract; the class also carries [Serializable],
 * so formatter serialization can use it too. Copy builds a new instance one member at a time,
 * duplicating LocalFileServer through its own Copy and assigning BannerData directly. LogInfo
 * turns the settings into one semicolon-separated line and calls the nested objects' LogInfo when
 * they are present. Both methods name each member explicitly, so a new property has to be added to
 * each of them by hand before it is copied or logged.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;

namespace AtcDataContracts
{
    [Serializable]
    [DataContract]
    public class BoxConfigurationData
    {
        [DataMember]
        public string AuditImages { get; set; }
        [DataMember]
        public bool DualAudit { get; set; }
        [DataMember]
        public bool NotYourToolPrompt { get; set; }
        [DataMember]
        public int InactivityTimeoutSeconds { get; set; }        
        [DataMember]
        public int DrawerOpenTimeoutSeconds { get; set; }
        [DataMember]
        public bool DrawerOpenLegacy { get; set; }
        [DataMember]
        public bool CompleteOpens { get; set; }
        [DataMember]
        public string Language { get; set; }
        [DataMember]
        public bool WorkOrderEntryEnabled { get; set; }
        [DataMember]
        public bool SecondLookKitVerify { get; set; }
        [DataMember]
        public bool BoxAuditDrawerConfirm { get; set; }
        [DataMember]
        public bool BoxAuditIssuedToolConfirm { get; set; }
        [DataMember]
        public int AudioAlertLevel { get; set; }
        [DataMember]
        public int ImageQuality { get; set; }
        [DataMember]
        public string ServiceAccess { get; set; }
        [DataMember]
        public bool ServiceLockoutEnabled { get; set; }
        [DataMember]
        public int ServiceFailedAttemptsAllowed { get; set; }
        [DataMember]
        public int ServiceLockoutDurationMinutes { get; set; }
        [DataMember]
        public WcfLocalFileServer LocalFileServer { get; set; }

        /// <summary>
        /// [NonSerialized] keeps this field out of the formatter serialization that [Serializable]
        /// enables. The data-contract serializer still carries the value through the BannerData
        /// property below, and the explicit backing field is what lets the attribute be applied.
        /// </summary>
        [NonSerialized]
        private WcfBannerData _BannerData;
        [DataMember]
        public WcfBannerData BannerData
        {
            get { return _BannerData; }
            set { _BannerData = value; }
        }

        [DataMember]
        public int LogOutWarningOptions { get; set; }
        [DataMember]
        public int ChargerShutdownDelaySeconds { get; set; }                

        /// <summary>
        /// Returns a new instance that carries over every value-type and string setting; strings
        /// are immutable, so sharing them does no harm. LocalFileServer gets its own copy, or stays
        /// null when the source is null. BannerData is assigned as it stands and is not copied.
        /// </summary>
        public BoxConfigurationData Copy()
        {
            return new BoxConfigurationData
            {                
                AudioAlertLevel = AudioAlertLevel, 
                AuditImages = AuditImages,  
                InactivityTimeoutSeconds = InactivityTimeoutSeconds,  
                DrawerOpenTimeoutSeconds = DrawerOpenTimeoutSeconds,
                DrawerOpenLegacy = DrawerOpenLegacy,
                BannerData = BannerData,                 
                BoxAuditDrawerConfirm = BoxAuditDrawerConfirm, 
                BoxAuditIssuedToolConfirm = BoxAuditIssuedToolConfirm, 
                CompleteOpens = CompleteOpens,
                DualAudit = DualAudit, 
                ImageQuality = ImageQuality, 
                Language = Language, 
                NotYourToolPrompt = NotYourToolPrompt, 
                SecondLookKitVerify = SecondLookKitVerify, 
                WorkOrderEntryEnabled = WorkOrderEntryEnabled,                 
                ServiceAccess = ServiceAccess, 
                ServiceFailedAttemptsAllowed = ServiceFailedAttemptsAllowed, 
                ServiceLockoutDurationMinutes = ServiceLockoutDurationMinutes,
                ServiceLockoutEnabled = ServiceLockoutEnabled,
                LocalFileServer = LocalFileServer == null ? null : LocalFileServer.Copy(),
                LogOutWarningOptions = LogOutWarningOptions,
                ChargerShutdownDelaySeconds = ChargerShutdownDelaySeconds
            };
        }

        /// <summary>
        /// Builds "Name = value; " pairs in a fixed order. String.Format renders a null argument as
        /// empty text, so a missing BannerData gives "BannerData = ; ". Booleans appear as True or
        /// False, for example "DualAudit = True; ".
        /// </summary>
        public string LogInfo()
        {
            var builder = new StringBuilder();

            builder.Append(String.Format("AuditImages = {0}; ", AuditImages));
            builder.Append(String.Format("InactivityTimeoutSeconds = {0}; ", InactivityTimeoutSeconds));
            builder.Append(String.Format("DrawerOpenTimeoutSeconds = {0}; ", DrawerOpenTimeoutSeconds));
            builder.Append(String.Format("DrawerOpenLegacy = {0}; ", DrawerOpenLegacy));
            // Nested objects are rendered through their own LogInfo, so their "key = value; "
            // pairs appear inline after this key.
            builder.Append(String.Format("BannerData = {0}; ", BannerData == null ? null : BannerData.LogInfo()));
            builder.Append(String.Format("BoxAuditDrawerConfirm = {0}; ", BoxAuditDrawerConfirm));
            builder.Append(String.Format("BoxAuditIssuedToolConfirm = {0}; ", BoxAuditIssuedToolConfirm));
            builder.Append(String.Format("CompleteOpens = {0}; ", CompleteOpens));
            builder.Append(String.Format("DualAudit = {0}; ", DualAudit));
            builder.Append(String.Format("Language = {0}; ", Language));
            builder.Append(String.Format("NotYourToolPrompt = {0}; ", NotYourToolPrompt));
            builder.Append(String.Format("SecondLookKitVerify = {0}; ", SecondLookKitVerify));
            builder.Append(String.Format("WorkOrderEntryEnabled = {0}; ", WorkOrderEntryEnabled));
            builder.Append(String.Format("AudioAlertLevel = {0}; ", AudioAlertLevel));
            builder.Append(String.Format("ImageQuality = {0}; ", ImageQuality));
            builder.Append(String.Format("ServiceFailedAttemptsAllowed = {0}; ", ServiceFailedAttemptsAllowed));
            builder.Append(String.Format("ServiceLockoutDurationMinutes = {0}; ", ServiceLockoutDurationMinutes));
            builder.Append(String.Format("ServiceLockoutEnabled = {0}; ", ServiceLockoutEnabled));
            builder.Append(String.Format("LocalFileServer = {0}; ", LocalFileServer == null ? null : LocalFileServer.LogInfo()));
            builder.Append(String.Format("LogOutWarningOptions = {0}; ", LogOutWarningOptions));
            builder.Append(String.Format("ChargerShutdownDelaySeconds = {0}; ", ChargerShutdownDelaySeconds));

            return builder.ToString();
        }
    }
}
