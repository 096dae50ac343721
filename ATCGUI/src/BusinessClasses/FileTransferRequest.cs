/*
 * Turns a file transfer request, made of a file type, an index, a file time and a service-download
 * flag, into a relative file path and records it as a FileTransfer row. GetRelativeFilePath
 * switches on Type, checks Index for the types that need it and builds the path through
 * FileConstants or SoundHelper. SaveToDb opens its own context, queues the row through
 * AddToDbNoSave and saves it. AddToDbNoSave only queues the row, so a caller that passes a shared
 * context must call SaveChanges itself.
 */
using System;
using System.Linq;
using System.Windows;
using AlriTra.Common;

namespace ATCGUI.BusinessClasses
{
    /// <summary>
    /// Class to hold a file transfer request
    /// </summary>
    public class FileTransferRequest
    {
        /// <summary>
        /// Gets the relative file path.
        /// </summary>
        /// <param name="serialNumber">The serial number (required for audit image paths) </param>
        /// <returns></returns>
        public string GetRelativeFilePath(string serialNumber)
        {
            string sPath;
            switch (Type)
            {
                case FileTypes.WarnFoamImage:
                    // Foam indices above 14 are rejected, so 15 throws while 14 is accepted.
                    if (Index > 14)
                        throw new ArgumentOutOfRangeException("index", Index, "Invalid foam file index number");
                    sPath = FileConstants.GetTrainedDrawerImagePath(Index);
                    break;
                case FileTypes.EmployeeImage:
                    // Index holds the employee number here, so -1 throws before any path is built.
                    if(Index<0)
                        throw new ArgumentOutOfRangeException("index", Index, "Employee number cannot be negative");
                    sPath = FileConstants.GetEmployeeImagePath(Index);
                    break;
                case FileTypes.EmployeeFingerprint:
                    if (Index < 0)
                        throw new ArgumentOutOfRangeException("index", Index, "Employee number cannot be negative");
                    sPath = FileConstants.GetEmployeeFingerprintPath(Index);
                    break;
                case FileTypes.EmployeeFace:
                    if (Index < 0)
                        throw new ArgumentOutOfRangeException("index", Index, "Employee number cannot be negative");
                    sPath = FileConstants.GetEmployeeFacePath(Index);
                    break;
                case FileTypes.FoamFile:
                    if (Index > 14)
                        throw new ArgumentOutOfRangeException("index", Index, "Invalid foam file index number");
                    // DownloadFromService picks the foam file variant: true gives the
                    // TrainedAtService path and false gives the FromLock path for the same Index.
                    sPath = FileConstants.GetFoamFileFullPath(DownloadFromService ? FileConstants.FoamFileTypes.TrainedAtService : FileConstants.FoamFileTypes.FromLock,
                                        Index);
                    break;
                case FileTypes.EnglishLeft:
                case FileTypes.EnglishRight:
                case FileTypes.EnglishWarn:
                case FileTypes.EnglishBeepAllowed:
                case FileTypes.EnglishBeepLeft:
                case FileTypes.EnglishBeepRight:
                case FileTypes.SpanishLeft:
                case FileTypes.SpanishRight:
                case FileTypes.SpanishWarn:
                    // For sound types, Index is read as a SoundFiles value and must be a defined
                    // member of that enum. Type chooses the language directory through
                    // SoundFileToLanguage, and Index chooses the file name.
                    if (!Enum.IsDefined(typeof(SoundFiles), Index))
                        throw new ArgumentOutOfRangeException("Index", Index, "Invalid SoundFiles value");
                    sPath = System.IO.Path.Combine(
                        SoundHelper.GetLocalizedSoundDirectory(Type.SoundFileToLanguage()),
                    SoundHelper.SoundFilesToFileName((SoundFiles)Index));
                    break;
                case FileTypes.UpdateFile:
                    sPath = FileConstants.GetUpdateFilePath();
                    break;
                case FileTypes.UpperAuditImage:
                    // Audit image paths depend on Index, FileTime and serialNumber. The boolean is
                    // false for the upper image and true for the lower one.
                    sPath = FileConstants.GetAuditImagePath(Index, false, FileTime, serialNumber);
                    break;
                case FileTypes.LowerAuditImage:
                    sPath = FileConstants.GetAuditImagePath(Index, true, FileTime, serialNumber);
                    break;
                case FileTypes.LogFile:
                    sPath = FileConstants.GetLogFilePath(Index);
                    break;
                case FileTypes.DatabaseBackup:
                    sPath = FileConstants.GetDatabaseBackupPath();
                    break;
                case FileTypes.CompiledVbScript:
                    // CompiledVbScript requests produce an empty path, not an exception.
                    sPath = string.Empty;
                    break;
                case FileTypes.ToolImage:
                    if (Index < 0)
                        throw new ArgumentOutOfRangeException("Index", Index, "Tool id cannot be negative");
                    sPath = FileConstants.GetToolImageFilePath(Index);
                    break;
                default:
                    // Any type not listed above, including values that FileTypes does not define,
                    // throws NotSupportedException.
                    throw new NotSupportedException(string.Format("File type {0} not supported yet", Type.ToString()));
            }
            return sPath;

        }

        public FileTypes Type;
        public int Index;
        public DateTime FileTime;
        public bool DownloadFromService;

        /// <summary>
        /// Saves to db.
        /// </summary>
        /// <param name="dbConnection">The db connection.</param>
        public void SaveToDb(string dbConnection)
        {
            
            // The context is disposed when this block ends, so the row is added and saved inside
            // the same using block.
            using (AtcBoxEntities db = new AtcBoxEntities(dbConnection))
            {
                AddToDbNoSave(db);
                db.SaveChanges();
            }
        }
        /// <summary>
        /// Adds the request to the FileTransfer DB.
        /// Does not Save.
        /// </summary>
        /// <param name="context">The context.</param>
        public void AddToDbNoSave(AtcBoxEntities context)
        {
            bool exists = false;
            // Audit images skip the duplicate check, so every upper or lower audit request adds a
            // new row, even when one with the same Type and Number already exists.
            if (Type != FileTypes.UpperAuditImage && Type != FileTypes.LowerAuditImage)
            {
                // Other types count as duplicates when Type, Number and DownloadFromService all
                // match. FileTime is not compared, so a second request that differs only in time
                // is dropped.
                exists = context.FileTransfers.Where(ft => ft.Type == (int)Type && ft.Number == Index
                    && ft.DownloadFromService == DownloadFromService).Any();
            }
            if (!exists)
            {
                // AddObject only queues the row in the context; nothing is written until
                // SaveChanges runs.
                context.FileTransfers.AddObject(new FileTransfer
                {
                    Type = (int)Type,
                    Number = Index,
                    Time = FileTime,
                    DownloadFromService = DownloadFromService
                });
            }
        }
    }
}
