using System.IO;
using AlriTra.Common;

namespace AtcSystemService
{
    /// <summary>
    /// Where an uploaded archive (drawer audit) image lies under the file storage location. The
    /// upload (Mediator.UploadArchiveImage) files an image whose name holds "Normal" under the
    /// ArchiveImageNormal folder and every other under ArchiveImageCompressed; the download looks in
    /// the same place.
    /// </summary>
    public static class ArchiveImagePath
    {
        public static string GetArchiveImagePathFromFileName(string fileName, string fileServerPath)
        {
            var type = fileName.Contains(ImageType.Normal.ToString())
                ? FileTypes.ArchiveImageNormal
                : FileTypes.ArchiveImageCompressed;
            return ServiceFilePaths.GetFilePath(type, fileServerPath);
        }
    }
}
