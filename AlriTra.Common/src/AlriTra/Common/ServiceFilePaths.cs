using System.IO;

namespace AlriTra.Common
{
    /// <summary>
    /// Where the service keeps each kind of file under the file server path (files in transit: the
    /// working folder's transfertemp): one folder per kind,
    /// created when first asked for. The spellings of the saved custom report files (Report,
    /// REPORT, SavedReport, CustomReportArchive) share one folder; the archive image folders lie under the ArchiveImages root.
    /// </summary>
    public static class ServiceFilePaths
    {
        public static string GetFilePath(FileTypes type, string fileServerPath)
        {
            // files in transit to and from devices stay in the service's own transfertemp folder,
            // where its download check (IsValidDownloadDir) and daily cleanup look for them
            string folder = type == FileTypes.TemporaryStorage || type == FileTypes.DeviceFiles ? "transfertemp" : Path.Combine(fileServerPath, FolderName(type));
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static string GetFilePath(FileTypes type, string fileServerPath, string fileName)
        {
            // no name (the service's zip extraction with no subfolder): the folder itself
            if (fileName == null)
            {
                return GetFilePath(type, fileServerPath);
            }
            return Path.Combine(GetFilePath(type, fileServerPath), fileName);
        }

        public static string GetFilePath(FileTypes type, string fileServerPath, string fileName, string subDirectory)
        {
            if (string.IsNullOrEmpty(subDirectory))
            {
                return GetFilePath(type, fileServerPath, fileName);
            }
            string folder = Path.Combine(GetFilePath(type, fileServerPath), subDirectory);
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, fileName);
        }

        private static string FolderName(FileTypes type)
        {
            switch (type)
            {
                case FileTypes.Report:
                case FileTypes.REPORT:
                case FileTypes.SavedReport:
                case FileTypes.CustomReportArchive:
                    return "Reports";
                case FileTypes.ScheduledReport:
                    return "ScheduledReports";
                case FileTypes.ArchiveImageNormal:
                case FileTypes.ArchiveImageCompressed:
                    return Path.Combine(ArchiveImagePath.ArchiveImagesFolder, type.ToString());
                case FileTypes.Sound_En: case FileTypes.Sound_Fr: case FileTypes.Sound_De: case FileTypes.Sound_It: case FileTypes.Sound_Pt:
                case FileTypes.Sound_Es: case FileTypes.Sound_Ko: case FileTypes.Sound_Ja: case FileTypes.Sound_Zh:
                    // a language's device sounds lie where the system files (the admin's sound zips) put them: box\Sounds\<language>
                    return Path.Combine(FileTypes.SystemFiles.ToString(), "box", "Sounds", type.SoundFileToLanguage().ToString());
                default:
                    return type.ToString();
            }
        }
    }
}
