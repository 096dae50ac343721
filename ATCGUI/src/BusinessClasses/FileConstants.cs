using System;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ATCGUI.BusinessClasses
{
    /// <summary>
    /// Where the kiosk keeps its files, relative to the program folder (the working directory).
    /// Audit images follow the middleware's naming (Images\DwrNN&lt;type&gt;yyyyMMddHHmmss&lt;serial&gt;.jpg).
    /// </summary>
    public static class FileConstants
    {
        public enum FoamFileTypes
        {
            Aligned,
            TrainedAtService,
            FromLock,
        }

        public const string LicenseDirectory = "Licenses";

        /// <summary>
        /// The cabinet's local settings (read by ConfigFileReader).
        /// </summary>
        public const string ConfigFilePath = "ATCGUIConfig.xml";

        /// <summary>
        /// The middleware's foam folders (ToolTrainer, beside the program folder): a foam file the
        /// service sends waits in "pending foam files" until training takes it, and training leaves
        /// the drawer's foam in "aligned foam files".
        /// </summary>
        public static string GetFoamFileFullPath(FoamFileTypes type, int drawer)
        {
            switch (type)
            {
                case FoamFileTypes.TrainedAtService:
                    return Path.Combine("..", "Box_Config", "pending foam files", string.Format("drawer{0}.txt", drawer));
                case FoamFileTypes.Aligned:
                    return Path.Combine("..", "Box_Config", "aligned foam files", string.Format("drawer{0}.txt", drawer));
                default:
                    return Path.Combine("Foam", type.ToString(), string.Format("Drawer{0:D2}.ffl", drawer));
            }
        }

        /// <summary>
        /// The drawer's picture that training leaves (the middleware's wrong-tool image).
        /// </summary>
        public static string GetTrainedDrawerImagePath(int drawer)
        {
            return Path.Combine("..", "Images", string.Format("Drawer{0}WrongTool.jpg", drawer));
        }

        /// <summary>
        /// The trained picture of the drawer; null when the drawer has none.
        /// </summary>
        public static ImageBrush GetTrainedDrawerImageBrush(int drawer)
        {
            string path = Path.GetFullPath(GetTrainedDrawerImagePath(drawer));
            if (!File.Exists(path))
            {
                return null;
            }
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.UriSource = new Uri(path);
            image.EndInit();
            return new ImageBrush(image);
        }

        public static string GetEmployeeImagePath(int employeeId)
        {
            return Path.Combine("Employees", string.Format("{0}.jpg", employeeId));
        }

        public static string GetEmployeeFingerprintPath(int employeeId)
        {
            return Path.Combine("Employees", string.Format("{0}.fpt", employeeId));
        }

        public static string GetEmployeeFacePath(int employeeId)
        {
            return Path.Combine("Employees", string.Format("{0}.face", employeeId));
        }

        /// <summary>
        /// The software update archive, in the program folder that its files replace.
        /// </summary>
        public static string GetUpdateFilePath()
        {
            return "Update.zip";
        }

        /// <summary>
        /// lower picks the lower camera image of the drawer.
        /// </summary>
        public static string GetAuditImagePath(int drawer, bool lower, DateTime fileTime, string serialNumber)
        {
            return Path.Combine("Images", string.Format("Dwr{0:D2}{1}{2:yyyyMMddHHmmss}{3}.jpg", drawer, lower ? "Lower" : "Upper", fileTime, serialNumber));
        }

        public static string GetLogFilePath(int index)
        {
            return Path.Combine("Log", index == 0 ? "ATCGUI.log" : string.Format("ATCGUI.{0}.log", index));
        }

        public static string GetDatabaseBackupPath()
        {
            return Path.Combine("Backup", "AtcBox.bak");
        }

        public static string GetToolImageFilePath(int toolId)
        {
            return Path.Combine("ToolImages", string.Format("{0}.jpg", toolId));
        }
    }
}
