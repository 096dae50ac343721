using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;

namespace AlriTra.Common
{
    /// <summary>
    /// Where the archive (drawer audit) images sit under the file storage location, and the time a
    /// device stamped into each image's name. The service files an uploaded image whose name holds
    /// "Normal" as ArchiveImageNormal and every other as ArchiveImageCompressed; both folders lie
    /// under the ArchiveImages root (ServiceFilePaths), which the image purge walks. A device names
    /// an image as its ImageArchiver writes it: "Dwr" + drawer (at least 2 digits) + image type +
    /// local time (yyyyMMddHHmmss) + serial number + ".jpg", for example Dwr03Normal20240102030405T00A10234.jpg.
    /// </summary>
    public static class ArchiveImagePath
    {
        public const string ArchiveImagesFolder = @"ArchiveImages\";

        private static readonly Regex ArchiveImageName = new Regex(@"^Dwr\d{2,}[A-Za-z]+(\d{14})", RegexOptions.Compiled);

        public static string GetArchiveImagePathFromFileName(string fileName, string fileServerPath)
        {
            var type = fileName.Contains(ImageType.Normal.ToString())
                ? FileTypes.ArchiveImageNormal
                : FileTypes.ArchiveImageCompressed;
            return ServiceFilePaths.GetFilePath(type, fileServerPath);
        }

        /// <summary>
        /// The root folder of all archive images; it ends with "ArchiveImages\" (the image purge
        /// removes empty folders below it, never the root itself).
        /// </summary>
        public static string GetArchiveImageRootPath(string fileServerPath)
        {
            return Path.Combine(fileServerPath, ArchiveImagesFolder);
        }

        /// <summary>
        /// The time in an archive image's file name, or null when the name is not an archive image's.
        /// </summary>
        public static DateTime? GetDateFromArchiveImageFileName(string fileName)
        {
            var match = ArchiveImageName.Match(fileName ?? string.Empty);
            DateTime time;
            if (match.Success &&
                DateTime.TryParseExact(match.Groups[1].Value, "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out time))
            {
                return time;
            }
            return null;
        }
    }
}
