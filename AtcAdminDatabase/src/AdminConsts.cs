using AtcDataContracts;
using AlriTra.Common;

namespace AtcAdminDatabase
{
    public static class AdminConsts
    {
        /// <summary>
        /// The EF model the admin tools' contexts load (res://*/AtcAdminDbModel.csdl|ssdl|msl,
        /// embedded in this assembly); AdminConnectionStringFactory.CreateDatabaseConnection takes it.
        /// </summary>
        public const string AdminGuiEntity = "AtcAdminDbModel";

        /// <summary>
        /// The EF model the service's contexts load; the service and the admin tools share one model.
        /// </summary>
        public const string AdminServiceEntity = "AtcAdminDbModel";

        /// <summary>
        /// Employee number of the employee the integration web service acts as.
        /// </summary>
        public const string WebService = "WebService";

        /// <summary>
        /// Options a device gets when it is first added (or re-added): images compressed, one minute
        /// inactivity and drawer-open timeouts, English, everything optional switched off. A new
        /// object on every read, so a caller cannot change the defaults.
        /// </summary>
        public static BoxConfigurationData DefaultBoxConfigurationData
        {
            get
            {
                return new BoxConfigurationData
                {
                    AuditImages = ImageStorageOptions.CompressedOnly.ToString(),
                    DualAudit = false,
                    NotYourToolPrompt = false,
                    InactivityTimeoutSeconds = 60,
                    DrawerOpenTimeoutSeconds = 60,
                    DrawerOpenLegacy = false,
                    CompleteOpens = false,
                    Language = Languages.English.ToString(),
                    WorkOrderEntryEnabled = false,
                    SecondLookKitVerify = false,
                    BoxAuditDrawerConfirm = false,
                    BoxAuditIssuedToolConfirm = false,
                    AudioAlertLevel = 0,
                    ImageQuality = 0,
                    LocalFileServer = null,
                    LogOutWarningOptions = 0,
                };
            }
        }
    }
}
