using System;
using System.Xml.Serialization;
using AlriTra.Common;

namespace ATC_Admin.BusinessClasses
{
    /// <summary>
    /// The admin console's own settings, kept in AtcAdminPreferences.xml (AdminPreferencesManager):
    /// the GUI language, the service connections the user knows and the one selected, and the local
    /// file servers this console uses (comma-separated server paths).
    /// </summary>
    public class AdminPreferences
    {
        private Languages mAdminLanguageSafe = Languages.English;

        /// <summary>
        /// The language as the file holds it (the Languages member's name).
        /// </summary>
        public string AdminLanguage { get; set; }

        /// <summary>
        /// The language as an enum; setting it also sets AdminLanguage, so a save keeps it.
        /// </summary>
        [XmlIgnore]
        public Languages AdminLanguageSafe
        {
            get { return mAdminLanguageSafe; }
            set
            {
                mAdminLanguageSafe = value;
                AdminLanguage = value.ToString();
            }
        }

        public string LocalFileServers { get; set; }

        public ServiceConnectionConfig[] ServiceConnectionConfigs { get; set; }

        /// <summary>
        /// The service this console connects to; the service selector sets it.
        /// </summary>
        public ServiceConnectionConfig SelectedServiceConnectionConfig { get; set; }

        // Older files: the services as parallel comma-separated lists (see AdminPreferencesManager).
        public string ServiceMachineNames { get; set; }
        public string ServiceCommonNames { get; set; }
        public string ServicePorts { get; set; }
    }
}
