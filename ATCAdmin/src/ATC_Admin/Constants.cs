using System;
using AlriTra.Common;

namespace ATC_Admin
{
    public static class Constants
    {
        /// <summary>
        /// The pathname of the local cache for all employee images
        /// </summary>
        private const string EMPLOYEE_IMAGE_CACHE = "EmployeeImages\\";
        /// <summary>
        /// The pathname of the local cache for all alias images
        /// </summary>
        private const string ALIAS_IMAGE_CACHE = "AliasImages\\";
        /// <summary>
        /// The pathname of the local cache for all inventory images
        /// </summary>
        private const string INVENTORY_IMAGE_CACHE = "InventoryImages\\";

        /// <summary>
        /// The pathname of the local cache for all custom reports
        /// </summary>
        private const string CUSTOM_REPORT_CACHE = "CustomReports\\";

        /// <summary>
        /// Provide the local cache folder name that should be
        /// used for the provided file type.
        /// </summary>
        /// <param name="type">The type of file requested for cache</param>
        /// <returns>The local cache folder name of the requested file</returns>
        public static string LocalFileDirectory(FileTypes type)
        {
            // Each supported type maps to a relative folder name with a trailing backslash, so
            // callers can append a file name directly.
            switch (type)
            {
                case FileTypes.Avatar:
                    return INVENTORY_IMAGE_CACHE;
                case FileTypes.AliasAvatar:
                    return ALIAS_IMAGE_CACHE;
                case FileTypes.Image:
                    return EMPLOYEE_IMAGE_CACHE;
                case FileTypes.CustomReport:
                    return CUSTOM_REPORT_CACHE;
                // Any type not listed is logged and rejected with an exception, so a new FileTypes
                // value must be added here before it is cached.
                default:
                    Log.Write(Log.Type.Error, "Unsupported File Type: {0}", type.ToString());
                    throw new Exception("Unsupported File Type");
            }
        }
    }
}
