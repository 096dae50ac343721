using AlriTra.Common;
using System.ServiceModel;

namespace DranoRio
{
    /// <summary>
    /// Various constants used through out the ATC-Box WPF Code
    /// </summary>
    public static class WpfConsts
    {
        /// <summary>
        /// Kept as a constant string, so callers compile the value into their own code.
        /// </summary>
        public const string SoftwareVersion = "8.12.0.0";
        public const string SoftwareUpdateCommand = "Software Update";

        // Factory Defaults
        public const int FactoryDefaultTolerance = 25;

        // ID Card Image Size
        public const int MaxEmployeeImageSize = 4 * 1024 * 1024;

        // Inventory Image Size
        public const int MaxInventoryImageSize = 4 * 1024 * 1024;

        // License file size 500KB
        public const int MaxLicenseFileSize = 500 * 1000;

        // Password file
        public const string PasswordFile = "password_v5.txt";

        // Web Certificate Password File
        public const string WebCertPasswordFile = "wsCertPassword.txt";

        /// <summary>
        /// This is a mutable static field, not a const, so it can be reassigned at run time.
        /// </summary>
        public static string BoxEntities = "AtcBoxEntities";

        #region Service

        public const int ServicePortDefault = 58008;

        #endregion

        #region Logging

        /// <summary>
        /// GUI and Service Logging Constants
        /// </summary>
        public static LogParms BoxLogParms = new LogParms()
        {
            MaxLogFiles = 100,
            DaysToKeepLogFiles = 7,
            MinLogFiles = 30,
            MaxLogFileSize = 10 * 1000000
        };

        #endregion

		// This is hard coded text for a badge since there isn't a value for it in the DB
		public static string DeactivatedBadge = "Deactivated";

        public const double MaxTimeDiff = 4.5;
    }
}
