using System.IO;

namespace AlriTra.Common
{
    /// <summary>
    /// Where the service keeps each kind of file under the file server path: one folder per kind,
    /// created when first asked for. The spellings of the saved custom report files (Report,
    /// REPORT, SavedReport) share one folder; the archive image folders lie under the ArchiveImages root.
    /// </summary>
    public static class ServiceFilePaths
    {
        public static string GetFilePath(FileTypes type, string fileServerPath)
        {
            string folder = Path.Combine(fileServerPath, FolderName(type));
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static string GetFilePath(FileTypes type, string fileServerPath, string fileName)
        {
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
                    return "Reports";
                case FileTypes.ScheduledReport:
                    return "ScheduledReports";
                case FileTypes.ArchiveImageNormal:
                case FileTypes.ArchiveImageCompressed:
                    return Path.Combine(ArchiveImagePath.ArchiveImagesFolder, type.ToString());
                default:
                    return type.ToString();
            }
        }
    }
}
