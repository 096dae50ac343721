/*
 * Moves files between admin clients, devices and the service's file store, in both directions.
 * Admin uploads (system files, software updates, images, biometrics, face data and archive images)
 * are written through SaveStreamToFile or ExtractFilesFromStream, and some of them raise an
 * event-log entry. Files arriving from devices are either foam files and training images, which
 * are saved per serial number and then handed to a BackgroundWorker, or other files, which are
 * staged in temporary storage and announced to every admin connection. PullFile is the download
 * entry point: it checks the requested FileTypes and dispatches to a Download method that returns
 * an open file, a zipped in-memory stream, an empty stream, null or a FaultException. Shared state
 * used here includes mImageSemaphore, which limits archive-image writes, mSystemIssues, which is
 * cleared of InventoryImageArchiveError after successful downloads, and the KillMeNow handler,
 * which a software update triggers after a delay.
 */
using AtcAdminDatabase;


using AtcDataContracts;
using AlriTra.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.IO;
using System.ComponentModel;
using System.DirectoryServices.AccountManagement;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Threading;
using System.Data;
using Ionic.Zip;
using ElnoNia;

namespace AtcSystemService
{
    public partial class Mediator
    {
        /// <summary>
        /// Name of the embedded resource returned by DownloadEmployeeImage when an employee has no
        /// stored photo; GetManifestResourceStream resolves it relative to the namespace of the
        /// type passed with it.
        /// </summary>
        private const string NewEmployeeImageResourceName = "New Employee.png";

        #region UploadMethods

        /// <summary>
        /// Extracts an uploaded archive into the system-files location and records a
        /// SystemFilesUpdated event for the given employee; the event is only logged after
        /// extraction succeeds.
        /// </summary>
        private void UploadSystemFiles(Stream data, int employeeId)
        {
            try
            {
                // If extraction throws, no event is written, and the exception is logged and
                // rethrown to the caller.
                ExtractFilesFromStream(data, FileTypes.SystemFiles);

                //log it's happening
                var eventLog =
                    new WcfEventLog
                    {
                        ActionId = (int)DranoRio.LogActions.SystemFilesUpdated,
                        EventTime = DateTime.UtcNow,
                        EmployeeId = employeeId
                    };

                // The handled event is passed on to EventLogAdminsUpdate, so the entry is both
                // recorded and sent out to admins.
                EventLogAdminsUpdate(HandleEventLogEvent(eventLog));
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Error, $"Failed. {e}");
                throw;
            }
        }

        /// <summary>
        /// Validates an uploaded software release against the fixed current version string and
        /// against the active devices, and only then extracts it. If a service.zip is present it is
        /// unpacked, an event is logged, and a delayed KillMeNow is scheduled. Every rejection is
        /// raised as an ArgumentException before any update file is written.
        /// </summary>
        private void UpdateSystemSoftware(Stream data, string release, int employeeId)
        {
            AtcSoftwareVersion currentVersion, upgradeVersion;
            // Both version strings are parsed up front; any parse failure is reported as a single
            // ArgumentException, whichever string was bad.
            try
            {
                currentVersion = new AtcSoftwareVersion("8.10.2.0");
                upgradeVersion = new AtcSoftwareVersion(release);
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Error, $"Failed to parse version: {"8.10.2.0"} / {release} : {e}");
                throw new ArgumentException("Failed to parse software update version levels");
            }

            // The compatibility rule lives in AtcSoftwareVersion.CanUpdateTo; an incompatible
            // release is rejected before the same-version and device checks run.
            if (!currentVersion.CanUpdateTo(upgradeVersion))
            {
                Log.Write(Log.Type.Error, $"Software version not compatible with current system: {currentVersion} to {upgradeVersion}");
                throw new ArgumentException("Software version not compatible with current system");
            }

            // Reinstalling the current version is treated as an error, so the caller gets an
            // exception rather than a silent no-op.
            if (currentVersion.SameVersion(upgradeVersion))
            {
                Log.Write(Log.Type.Error, $"Upgrade is same version as current.  No action taken: {currentVersion} = {upgradeVersion}");
                throw new ArgumentException("Upgrade is same version as current.  No action taken");
            }

            // Cross check 11b incompatible devices
            List<DeviceHardwareTypes> incompatibleTypes = currentVersion.UnsupportedHardware(upgradeVersion);
            // Only hardware types that the upgrade drops are checked, and only devices that are
            // not deactivated block the update. For example, a deactivated device of an
            // unsupported type still lets the update proceed.
            if (incompatibleTypes.Count > 0)
            {
                try
                {
                    using var db = GetServiceDataAdapterLibrary();
                    var allDevices = db.GetDevices();
                    foreach (DeviceHardwareTypes type in incompatibleTypes)
                    {
                        // Any single active device of any listed type stops the whole update; the
                        // loop throws on the first match.
                        if (allDevices.Any(d => d.Deactivated == false && d.DeviceHardware == type))
                        {
                            Log.Write(Log.Type.Error, $"Software version is not compatible with devices in the system.  No action taken: {currentVersion} = {upgradeVersion}: {type}");
                            throw new ArgumentException($"Software version is not compatible with all devices in the system.  No action taken");
                        }
                    }
                }
                catch (ArgumentException)
                {
                    // Rethrows the intended rejection unchanged, so the generic handler below does
                    // not rewrap it as a database failure.
                    throw;
                }
                catch (Exception e)
                {
                    // Any other failure, such as the database being unreachable, is also turned
                    // into an ArgumentException, so callers see one exception type for every
                    // refusal.
                    Log.Write(Log.Type.Error, $"Failed to check database for active devices for unexpected reason! {e}");
                    throw new ArgumentException("Failed to check database for active devices for unexpected reason!");
                }
            }

            // A second, separate gate: if the release lacks 3b hardware support and the database
            // reports any 3b device, the update is refused.
            if (!upgradeVersion.SupportsVersion3bHardware())
            {
                try
                {
                    using var db = GetServiceDataAdapterLibrary();

                    if (db.GetAreAnyDevicesVersion3b())
                    {
                        Log.Write(Log.Type.Error, $"Software version is not compatible with version 3b devices in the system.  No action taken: {currentVersion} = {upgradeVersion}");
                        throw new ArgumentException($"Software version is not compatible with version 3b hardware in the system.  No action taken");
                    }
                }
                catch (ArgumentException)
                {
                    throw;
                }
                catch (Exception e)
                {
                    Log.Write(Log.Type.Error, $"Failed to check database for active devices for unexpected reason! {e}");
                    throw new ArgumentException("Failed to check database for active devices for unexpected reason!");
                }
            }

            // From here on, files are written. The checks above are what stop an incompatible
            // release before this point.
            try
            {
                // The update is unpacked into the folder named after the release; the optional
                // service.zip is then looked for inside that same folder.
                ExtractUpdateFilesFromStream(data, release);

                /*
                 * We now need to handle any run scripts that will handle DB or other class file changes
                 */
                
                var db_script_file_path = Path.Combine(GetUpdateFolder(release), "service.zip");
                // The service.zip step is optional: a release without it skips straight to logging
                // the event.
                if( File.Exists(db_script_file_path))
                {
                    // Extracted as ServiceProcessorCode with no subdirectory.
                    ExtractZipFile(db_script_file_path, FileTypes.ServiceProcessorCode, null);
                }

                // The event data records the change from the current version string to the
                // uploaded release.
                var eventLog =
                    new WcfEventLog
                    {
                        ActionId = (int)DranoRio.LogActions.SystemSoftwareUpdated,
                        EventTime = DateTime.UtcNow,
                        EmployeeId = employeeId,
                        Data = EventLogDataChangeFieldCreate("8.10.2.0", release)
                    };

                EventLogAdminsUpdate(HandleEventLogEvent(eventLog));

                // The shutdown is only scheduled when a KillMeNow handler has been assigned;
                // otherwise the update completes without a restart step.
                if (KillMeNow != null)
                {
                    //Need to give the admin some time to get the notification back from UploadSoftwareFiles ...
                    KillMeNowWithDelay(release);
                }
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Error, $"Failed. {e}");
                throw;
            }
        }

        /// <summary>
        /// Starts a one-shot timer: due time 10000 ms and period Timeout.Infinite, so the callback
        /// runs once, about 10 seconds later. It calls KillMeNow with the release and then disposes
        /// the timer.
        /// </summary>
        private void KillMeNowWithDelay(string release)
        {
            // Declared before the lambda so the callback can capture the variable and dispose the
            // timer that invoked it.
            Timer timer = null;
            TimerCallback timerDelegate = (state) =>
            {
                KillMeNow(release);
                timer.Dispose();
            };
            timer = new Timer(timerDelegate, null, 10000, Timeout.Infinite);
        }

        /// <summary>
        /// Sends an uploaded zip to an online device. The stream is saved to temporary storage
        /// under a unique name, and the device is then told to fetch that name.
        /// </summary>
        private void UploadFileToDevice(Stream data, string serialNumber)
        {
            // Only devices in the current connection list qualify; an offline serial number is
            // rejected before anything is saved.
            var box = GetDeviceInstance(serialNumber);
            if (box == null)
            {
                Log.Write(Log.Type.Error, $"Serial number {serialNumber} not on the connection list");
                throw new ArgumentException("Serial number must be online");
            }

            // Serial number plus the current UTC tick count gives a unique name, for example "SN1"
            // followed by the tick digits and ".zip", so repeated uploads to the same box don't
            // overwrite each other.
            var filename = $"{serialNumber}{DateTime.UtcNow.Ticks}.zip";

            // SaveStreamToFile reports success as 0; any other value aborts before the device is
            // contacted.
            if (SaveStreamToFile(data, FileTypes.TemporaryStorage, filename) != 0)
                throw new Exception("Failed to save file");
            Log.Write($"Wrote files for {serialNumber} to temporary filename {filename}");

            box.RequestUploadZippedFiles(filename);
            Log.Write($"Asked box {serialNumber} to download temporary filename {filename}");
        }

        /// <summary>
        /// Public-facing overload that accepts only employee and alias images and forwards them
        /// with no subdirectory. Inventory images are rejected here even though the four-argument
        /// overload accepts them.
        /// </summary>
        private void UploadItemImage(Stream data, int id, FileTypes type)
        {
            switch (type)
            {
                case FileTypes.EmployeeImage:
                case FileTypes.ItemAliasImage:
                    {
                        UploadItemImage(data, id, type, null);
                        break;
                    }
                default:
                    {
                        Log.Write(Log.Type.Error, $"Unsupported file type: {type}");
                        throw new Exception("Unsupported file type");
                    }
            }


        }

        /// <summary>
        /// Stores an image as "{id}.jpg" under the folder for its type, optionally inside a
        /// subdirectory. For example, id 42 becomes 42.jpg. A failed save is only logged, so the
        /// caller receives no exception.
        /// </summary>
        private void UploadItemImage(Stream data, int id, FileTypes type, string subDirectory)
        {
            // Acts as a whitelist of the three image types; anything else throws before the stream
            // is read.
            if (type != FileTypes.EmployeeImage &&
                type != FileTypes.ItemInventoryImage &&
                type != FileTypes.ItemAliasImage)
            {
                Log.Write(Log.Type.Error, $"Unsupported file type: {type}");
                throw new Exception("Unsupported file type");
            }

            var filename = $"{id}.jpg";

            if (SaveStreamToFile(data, type, filename, subDirectory) == 0)
                Log.Write($"Successfully stored {id}.jpg photo of type {type} from admin!");
            else
                Log.Write(Log.Type.Error, $"Failed");
        }

        /// <summary>
        /// Stores biometric data as "{id}.bin". GetBiometricsFileName builds the same name, so
        /// downloads find it; a failed save is only logged.
        /// </summary>
        private void UploadBiometrics(Stream data, int id)
        {
            var filename = $"{id}.bin";

            if (SaveStreamToFile(data, FileTypes.EmployeeBiometrics, filename, null) == 0)
                Log.Write($"Successfully stored biometrics for {id} from admin");
            else
                Log.Write(Log.Type.Error, $"Failed");
        }

        /// <summary>
        /// Stores face data as "{id}.tmp", matching GetFaceFileName used on download; failure is
        /// only logged.
        /// </summary>
        private void UploadFace(Stream data, int id)
        {
            var filename = $"{id}.tmp";

            if (SaveStreamToFile(data, FileTypes.EmployeeFace, filename, null) == 0)
                Log.Write($"Successfully stored face for {id} from admin");
            else
                Log.Write(Log.Type.Error, $"Failed");
        }


        /// <summary>
        /// Upload archive image from service to the admin.  This is NOT how the boxes send archive images day to day.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private bool UploadArchiveImage(Stream data, string fileName)
        {
            // Stays -1 unless the save returns 0, so a semaphore timeout, an exception or a failed
            // save all reach the throw below.
            int ret = -1;

            // Waits at most 300000 ms (five minutes) for the image semaphore, which serialises
            // archive-image writes.
            if (mImageSemaphore.WaitOne(300000))
            {
                try
                {
                    // A file name containing the Normal enum name is stored as a normal archive
                    // image; every other name goes to the compressed folder.
                    var type = fileName.Contains(ImageType.Normal.ToString())
                        ? FileTypes.ArchiveImageNormal
                        : FileTypes.ArchiveImageCompressed;

                    ret = SaveStreamToFile(data, type, fileName);

                    if (ret == 0)
                    {
                        Log.Write($"Received an archive image! {fileName}");
                    }
                }
                catch (Exception e)
                {
                    // Exceptions are swallowed here so that the semaphore below is still released;
                    // the failure surfaces through ret instead.
                    Log.Write(Log.Type.Error, e);
                }

                // Released only on the path where WaitOne succeeded, which keeps the acquire and
                // release counts balanced.
                mImageSemaphore.Release();
            }
            else
            {
                Log.Write(Log.Type.Warning, "Gave up waiting for the semaphore");
            }
            if (ret != 0)
            {
                //This will return a FaultException :)
                throw new Exception("Failed to transfer image");
            }
            // Either returns true or throws, so the bool result carries no failure case.
            return true;
        }
        #endregion

        #region DownloadMethods

        /// <summary>
        /// Path of an employee photo: "{id}.jpg" in the EmployeeImage folder. It matches the name
        /// used by UploadItemImage.
        /// </summary>
        private string GetEmployeeImageFilePath(int id)
        {
            string name = GetJpgImageFileName(id);
            return GetFilePath(FileTypes.EmployeeImage, name);
        }

        private string GetEmployeeBiometricsFilePath(int id)
        {
            string name = GetBiometricsFileName(id);
            return GetFilePath(FileTypes.EmployeeBiometrics, name);
        }

        private string GetEmployeeFaceFilePath(int id)
        {
            string name = GetFaceFileName(id);
            return GetFilePath(FileTypes.EmployeeFace, name);
        }

        /// <summary>
        /// Inventory images live in a per-device folder, so the serial number is part of the path.
        /// </summary>
        private string GetInventoryImageFilePath(int id, string serialNumber)
        {
            var name = GetJpgImageFileName(id);
            return GetFilePath(FileTypes.ItemInventoryImage, name, serialNumber);
        }

        private string GetAliasImageFilePath(int id)
        {
            string name = GetJpgImageFileName(id);
            return GetFilePath(FileTypes.ItemAliasImage, name);
        }

        private string GetJpgImageFileName(int id)
        {
            return $"{id}.jpg";
        }

        private string GetBiometricsFileName(int id)
        {
            return $"{id}.bin";
        }

        private string GetFaceFileName(int id)
        {
            return $"{id}.tmp";
        }

        /// <summary>
        /// Training images are named per drawer, for example drawer 3 gives
        /// "Drawer3TrainingImage.jpg". The serial number is only validated here; it selects the
        /// folder through GetFilePath.
        /// </summary>
        private string GetTrainingImageFileName(string serialNumber, int drawer)
        {
            if (string.IsNullOrWhiteSpace(serialNumber))
                throw new ArgumentException("SerialNumber not valid");
            // Valid drawers are 1 to 14 inclusive; 0 and 15 both throw
            // ArgumentOutOfRangeException.
            if (drawer < 1 || drawer > 14)
                throw new ArgumentOutOfRangeException($"Drawer value of {drawer} outside valid range");
            return $"Drawer{drawer}TrainingImage.jpg";
        }

        /// <summary>
        /// Foam files are named "drawer{n}.txt". Unlike training images, drawer 0 passes this
        /// check, so the accepted range is 0 to 14.
        /// </summary>
        private string GetFoamFileName(string serialNumber, int drawer)
        {
            if (string.IsNullOrWhiteSpace(serialNumber))
                throw new ArgumentException("SerialNumber not valid");
            if (drawer < 0 || drawer > 14)
                throw new ArgumentOutOfRangeException($"Drawer value of {drawer} outside valid range");
            return $"drawer{drawer}.txt";
        }

        /// <summary>
        /// If a file for this foam file exists already then rename it so it doesn't get overwritten
        /// </summary>
        /// <param name="safeFileName"></param>
        /// <param name="serialNumber"></param>
        /// <returns>True indicates that a file needing backup was found, False means there was nothing to do</returns>
        private bool BackupFoamFileIfExists(string safeFileName, string serialNumber)
        {
            // The backup keeps the original name with "." and the UTC tick count appended, for
            // example drawer3.txt.<ticks>, in the same folder, so each earlier copy survives under
            // a distinct name.
            var targetFileName = GetFilePath(FileTypes.FoamFile, safeFileName, serialNumber);
            if (File.Exists(targetFileName))
            {
                Log.Write(Log.Type.Verbose, $"File {targetFileName} exists.  Attempting to rename & backup");
                var backupFileName = targetFileName + "." + DateTime.UtcNow.Ticks.ToString();
                File.Move(targetFileName, backupFileName);
                Log.Write(Log.Type.Verbose, $"Renamed {targetFileName} to {backupFileName}");
                return true;
            }

            return false;
        }

        /// <summary>
        /// Validates the drawer and serial number, moves any existing foam file aside, and then
        /// writes the new one. The backup must run first, or the save would replace the old file.
        /// </summary>
        private void ReceiveDeviceFoamFile(string serialNumber, int drawer, Stream data)
        {
            string safeFileName = GetFoamFileName(serialNumber, drawer);
            _ = BackupFoamFileIfExists(safeFileName, serialNumber);
            // The save result is not checked, so a failed write is not reported to the caller.
            SaveStreamToFile(data, FileTypes.FoamFile, safeFileName, serialNumber);
        }

        /// <summary>
        /// Unlike the foam path, an existing training image is not backed up before saving.
        /// </summary>
        private void ReceiveDeviceTrainingImage(string serialnumber, int drawer, Stream data)
        {
            string safeFileName = GetTrainingImageFileName(serialnumber, drawer);
            SaveStreamToFile(data, FileTypes.TrainingImage, safeFileName, serialnumber);
        }

        /// <summary>
        /// Routes a file sent by a device by its name prefix. Names starting with FoamFile or
        /// TrainingImage are extracted into the device's folder and handed to a background worker;
        /// anything else is staged in temporary storage and announced to admins.
        /// </summary>
        private void ReceiveFileFromDevice(Stream data, WcfFileTransferInfo fileInfo, string serialNumber)
        {
            string fileName = fileInfo.Filename;

            /*
             * We need to handle a very specific range of files in a special way!
             * 
             * Start with FoamFile for foam files
             * Start with TrainingImage for training image files from drawers 
             */
            if (fileName.StartsWith("FoamFile"))
            {
                // The drawer number is the third dash-separated field. For example, "FoamFile-x-3"
                // splits to "3", giving drawer 3. Fewer than three fields throws
                // IndexOutOfRangeException and a non-numeric field throws FormatException, both
                // before the try block.
                int drawer = int.Parse(fileName.Split('-')[2]);
                // An out-of-range drawer is logged and ignored without an exception, so the device
                // sees the transfer as accepted.
                if (drawer < 1 || drawer > 14)
                {
                    Log.Write(Log.Type.Error, $"{drawer} is not a valid foam drawer number received from SN {serialNumber}");
                    return;
                }

                string safeFileName = $"drawer{drawer}.txt";
                try
                {

                    //If this file exists then back it up first.
                    string existingFilePath = GetFilePath(FileTypes.FoamFile, safeFileName, serialNumber);
                    // Same backup naming as BackupFoamFileIfExists, but the target is built inline
                    // from the parsed drawer.
                    if (File.Exists(existingFilePath))
                    {
                        Log.Write(Log.Type.Verbose, $"Foam File {existingFilePath} exists.  Attempting to rename");
                        string backupFileName = $"drawer{drawer}.txt.{DateTime.UtcNow.Ticks}";
                        string backupFilePath = GetFilePath(FileTypes.FoamFile, backupFileName, serialNumber);
                        Log.Write(Log.Type.Verbose, $"Renaming {existingFilePath} to {backupFilePath}");
                        File.Move(existingFilePath, backupFilePath);
                    }

                    Log.Write(Log.Type.Verbose, $"Starting to retrieve foam file for drawer {drawer} of box {serialNumber}");
                    ExtractFilesFromStream(data, FileTypes.FoamFile, serialNumber);
                }
                catch (Exception e)
                {
                    Log.Write(Log.Type.Error, $"Failed to transfer foam files from box: serialNumber={serialNumber}, drawer={drawer}: {e}");
                    throw;
                }

                Log.Write($"Done receiving foam file from box {serialNumber} for drawer {drawer}.  About to launch processing in background.");
                // Do all the processing in the background
                var worker = new BackgroundWorker();
                // The worker receives a DrawerId as its argument. This method returns before
                // processing finishes, so the device is not told about processing errors; only
                // OnProcessFoamFileCompleted sees them.
                worker.DoWork += ProcessFoamFile;
                worker.RunWorkerCompleted += OnProcessFoamFileCompleted;
                worker.RunWorkerAsync(new DrawerId { Drawer = drawer, SerialNumber = serialNumber });
                return;
            }

            if (fileName.StartsWith("TrainingImage"))
            {
                // Same dash-separated parsing and 1 to 14 check as the foam branch, but no
                // existing file is backed up.
                int drawer = int.Parse(fileName.Split('-')[2]);
                if (drawer < 1 || drawer > 14)
                {
                    Log.Write(Log.Type.Error, $"{drawer} is not a valid training image drawer number received from SN {serialNumber}");
                    return;
                }

                try
                {
                    ExtractFilesFromStream(data, FileTypes.TrainingImage, serialNumber);
                }
                catch (Exception e)
                {
                    Log.Write(Log.Type.Error, $"Failed to transfer trained drawer image box: serialNumber={serialNumber}, drawer={drawer}: {e}");
                    throw;
                }

                Log.Write($"Done receiving training image from box {serialNumber} for drawer {drawer}.  About to launch processing in background.");
                // Do all the processing in the background
                var worker = new BackgroundWorker();
                // Renaming runs in the background with the same DrawerId argument pattern as the
                // foam worker.
                worker.DoWork += RenameTrainingImageFile;
                worker.RunWorkerCompleted += OnRenameTrainingImageFileCompleted;
                worker.RunWorkerAsync(new DrawerId { Drawer = drawer, SerialNumber = serialNumber });
                return;
            }

            /*
             * Handle all other files
             */

            string safeFilename1 = $"{fileInfo.Index}.{fileName}";
            // The stored name is prefixed with the transfer index, for example index 5 and
            // "log.txt" give "5.log.txt". It is written back into fileInfo, so admins are told the
            // name under which the file was staged.
            fileInfo.Filename = safeFilename1;

            if (SaveStreamToFile(data, FileTypes.TemporaryStorage, safeFilename1) != 0)
                throw new Exception("Failed to save file");

            Log.Write($"Wrote files to temporary filename {safeFilename1}");

            // Each admin is notified independently; one failing connection is logged and skipped
            // without stopping the rest.
            foreach (var admin in GetAdminConnections())
            {
                try
                {
                    admin.RequestedFileUpdated(fileInfo);
                }
                catch (Exception e)
                {
                    Log.Write(Log.Type.Error, $"Failed to send update to admin ... moving on: {e}");
                    continue;
                }
            }

            Log.Write($"Notified admins that the file is ready.");
        }

        /// <summary>
        /// This will return a stream from the files from the service.  On the client side this set needs to end with a
        /// return null for the outer function to correctly identify the end of the stream.
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        // ReSharper disable once TooManyDeclarations
        public Stream PullFile(WcfFileTransferInfo info)
        {
            // Enum.IsDefined rejects integer values that were cast into FileTypes but match no
            // member; defined members without a case still reach the default branch.
            if( Enum.IsDefined(typeof(FileTypes), info.Type ) == false )
            {
                Log.Write(Log.Type.Error, $"Invalid file type {info.Type}");
                throw new ArgumentException("Invalid file type");
            }
            FileTypes type = info.Type;
            switch (type)
            {
                case FileTypes.EmployeeImage:
                    {
                        return DownloadEmployeeImage(info.Index);
                    }
                // The fingerprint type is served from the biometrics file "{id}.bin".
                case FileTypes.EmployeeFingerprint:
                    {
                        return DownloadEmployeeBiometrics(info.Index);
                    }
                case FileTypes.EmployeeFace:
                    {
                        return DownloadEmployeeFace(info.Index);
                    }
                // ToolImage and ItemInventoryImage share one path, which may return an alias image
                // instead of the inventory image.
                case FileTypes.ToolImage:
                case FileTypes.ItemInventoryImage:
                    {
                        return DownloadInventoryImage(info.DeviceSerialNumber, info.Index);
                    }
                case FileTypes.ItemAliasImage:
                    {
                        return DownloadAliasImage(info.Index);
                    }
                case FileTypes.CustomReportArchive:
                    {
                        return DownloadCustomReport(info.Index);
                    }
                case FileTypes.TransactionReportExcelArchiveImage:
                case FileTypes.TransactionReportExcelNormalImage:
                    {
                        // These report types go through DownloadFile, which returns null rather
                        // than throwing when the file is missing.
                        return DownloadFile(type, info.Filename);
                    }
                case FileTypes.ArchiveImageNormal:
                case FileTypes.ArchiveImageCompressed:
                    {
                        return DownloadArchiveImage(info.Filename);
                    }
                case FileTypes.DeviceFiles:
                    {
                        return DownloadFilesFromDevice(info.Filename);
                    }
                case FileTypes.TrainingImage:
                    {
                        // For training images, Index carries the drawer number rather than a
                        // record id.
                        return DownloadTrainedDrawerImage(info.DeviceSerialNumber, info.Index);
                    }
                case FileTypes.ConfirmedTransactionReport:
                case FileTypes.ToolTransactionReport:
                case FileTypes.VendTransactionReport:
                case FileTypes.DailyTransactionReportZip:
                case FileTypes.MonthlyTransactionReportZip:
                case FileTypes.Kit_TransactionReport:
                case FileTypes.FlatTransaction_TransactionReport:
                case FileTypes.EventLogReport:
                case FileTypes.InventoryReport:
                case FileTypes.WeeklyTransactionReportZip:
                case FileTypes.AdminFiles:
                case FileTypes.Sound_En: case FileTypes.Sound_Fr: case FileTypes.Sound_De: case FileTypes.Sound_It: case FileTypes.Sound_Pt:
                case FileTypes.Sound_Es: case FileTypes.Sound_Ko: case FileTypes.Sound_Ja: case FileTypes.Sound_Zh:
                    {
                        return DownloadFile(type, info.Filename);
                    }
                // Update packages are chosen by type alone; the requested file name is not used.
                case FileTypes.Administrator:
                case FileTypes.Box:
                    {
                        return DownloadUpdate(type);
                    }
                case FileTypes.ServiceLogFiles:
                    {
                        return DownloadServiceLogFiles(info);
                    }
                default:
                    {
                        Log.Write(Log.Type.Error, $"Unhandled file type {type}");
                        throw new ArgumentException("Unhandled file type");
                    }
            }

        }

        /// <summary>
        /// Returns the stored photo, or the embedded default image when none exists, so an employee
        /// image request never fails for a missing file.
        /// </summary>
        private Stream DownloadEmployeeImage(int employeeId)
        {
            string name = GetEmployeeImageFilePath(employeeId);
            if (File.Exists(name))
            {
                // A successful download clears the InventoryImageArchiveError system issue; the
                // other download methods do the same on success.
                mSystemIssues.Remove(SystemIssues.InventoryImageArchiveError);
                // Opened read-only with FileShare.Read, so other readers may open the file at the
                // same time but writers are blocked while the stream is open.
                return File.Open(name, FileMode.Open, FileAccess.Read, FileShare.Read);
            }
            Log.Write(Log.Type.Error, $"DownloadEmployeeImage could not find the following image file {name}.  Sending new employee image instead.");

            // Send default image from resources.
            Type thisAssembly = typeof(ToolUpdateData);
            return thisAssembly.Assembly.GetManifestResourceStream(thisAssembly, NewEmployeeImageResourceName);
        }

        /// <summary>
        /// Unlike photos, there is no fallback: a missing biometrics file becomes a
        /// FileDoesNotExist fault.
        /// </summary>
        private Stream DownloadEmployeeBiometrics(int employeeId)
        {
            string name = GetEmployeeBiometricsFilePath(employeeId);
            if (File.Exists(name))
            {
                mSystemIssues.Remove(SystemIssues.InventoryImageArchiveError);
                return File.Open(name, FileMode.Open, FileAccess.Read, FileShare.Read);
            }
            Log.Write(Log.Type.Error, $"Could not find biometrics file {name}.  Throwing exception instead.");
            throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.FileDoesNotExist) { Message = "File does not exist" });
        }

        private Stream DownloadEmployeeFace(int employeeId)
        {
            string name = GetEmployeeFaceFilePath(employeeId);
            if (File.Exists(name))
            {
                mSystemIssues.Remove(SystemIssues.InventoryImageArchiveError);
                return File.Open(name, FileMode.Open, FileAccess.Read, FileShare.Read);
            }
            Log.Write(Log.Type.Error, $"Could not find face file {name}.  Throwing exception instead.");
            throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.FileDoesNotExist) { Message = "File does not exist" });
        }

        /// <summary>
        /// Chooses between two images. If the tool's default part number has an alias, the alias
        /// image is served; otherwise the per-device inventory image is used.
        /// </summary>
        private Stream DownloadInventoryImage(string serialNumber, int id)
        {
            string name;
            try
            {
                // Any exception while reading the tool or alias is reported as a
                // DeviceDalDatabaseFailure fault, regardless of its actual cause.
                using (var db = GetServiceDataAdapterLibrary())
                {
                    Tool item = db.GetTool(id, serialNumber);

                    WcfToolAlias alias = db.GetAliasFromOriginalPartNumber(item.DefaultPartNumber);
                    if (alias != null)
                    {
                        name = GetAliasImageFilePath(alias.Id);
                    }
                    else
                    {
                        name = GetInventoryImageFilePath(id, serialNumber);
                    }
                }
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Error, $"Failed to get inventory image information from database. {e}");
                throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.DeviceDalDatabaseFailure) { Message = "Failed to access database" });
            }


            // The existence check comes after the database lookup, so a missing file is reported
            // as FileDoesNotExist rather than as a database failure.
            if (File.Exists(name))
            {
                mSystemIssues.Remove(SystemIssues.InventoryImageArchiveError);
                return File.Open(name, FileMode.Open, FileAccess.Read, FileShare.Read);
            }
            Log.Write(Log.Type.Error, $"Could not find the following image file {name}.  Throwing exception instead.");
            throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.FileDoesNotExist) { Message = "File does not exist" });
        }

        private Stream DownloadAliasImage(int id)
        {
            string name = GetAliasImageFilePath(id);
            if (File.Exists(name))
            {
                mSystemIssues.Remove(SystemIssues.InventoryImageArchiveError);
                return File.Open(name, FileMode.Open, FileAccess.Read, FileShare.Read);
            }
            Log.Write(Log.Type.Error, $"Could not find the following image file {name}.  Throwing exception instead.");
            throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.FileDoesNotExist) { Message = "File does not exist" });
        }

        /// <summary>
        /// Zips a custom report's "{id}.rpx" data file and its matching "{id}.xml" metadata file
        /// into memory. For example, id 7 needs both 7.rpx and 7.xml next to each other.
        /// </summary>
        private Stream DownloadCustomReport(int id)
        {
            string reportDataFilePath = GetFilePath(FileTypes.CustomReportArchive, $"{id}.rpx");
            string metaDataFilePath = Path.ChangeExtension(reportDataFilePath, ".xml");

            if (File.Exists(reportDataFilePath) && File.Exists(metaDataFilePath))
            {
                // The stream is returned to the caller without being disposed; if zipping fails,
                // it is still returned, possibly empty.
                MemoryStream stream = new MemoryStream();

                try
                {
                    stream.Seek(0, SeekOrigin.Begin);
                    // The name given to the ZipFile is only a label, because the archive is saved
                    // into the memory stream rather than to disk.
                    var zip = new Ionic.Zip.ZipFile($"{id}.zip");

                    // Adds file at root
                    zip.AddFile(reportDataFilePath, "");
                    // The empty directory argument puts both files at the archive root.
                    zip.AddFile(metaDataFilePath, "");
                    zip.Save(stream);
                    // Rewinds after saving so the reader starts at the first byte of the archive.
                    stream.Seek(0, SeekOrigin.Begin);
                }
                catch (Exception e)
                {
                    Log.Write(Log.Type.Error, $"Failed: {e}");
                }

                return stream;
            }
            Log.Write(Log.Type.Error, $"Could not find one of the report files for id {id}.  Throwing exception instead.");
            throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.FileDoesNotExist) { Message = "File does not exist" });
        }

        /// <summary>
        /// Download any file type that ends up in the root folder (for now)
        /// </summary>
        /// <param name="type"></param>
        /// <param name="filename"></param>
        /// <returns></returns>
        private Stream DownloadFile(FileTypes type, string filename)
        {
            // Path.GetFileName drops any directory part of the requested name, so for example
            // "..\a\r.xlsx" is looked up as "r.xlsx" inside the folder for the type.
            string safeFileName = GetFilePath(type, Path.GetFileName(filename));

            if (File.Exists(safeFileName))
            {
                return File.Open(safeFileName, FileMode.Open, FileAccess.Read, FileShare.Read);
            }
            Log.Write(Log.Type.Error, $"Could not find the following file {safeFileName}.");
            return null;
        }

        private Stream DownloadArchiveImage(string fileName)
        {
            try
            {
                // The folder is derived from the file name itself plus the configured file server
                // path; only the bare file name is used.
                var path = ArchiveImagePath.GetArchiveImagePathFromFileName(Path.GetFileName(fileName), Preferences.FileServerPath);
                string safeFileSpec = $"{path}\\{Path.GetFileName(fileName)}";
                if (File.Exists(safeFileSpec))
                {
                    Log.Write($"File {fileName} exists ... sending now");
                    mSystemIssues.Remove(SystemIssues.InventoryImageArchiveError);
                    return File.Open(safeFileSpec, FileMode.Open, FileAccess.Read, FileShare.Read);
                }
                Log.Write(Log.Type.Warning, $"File {fileName} doesn't exist ... throwing exception");
                // This fault is thrown inside the try block, so the catch below also logs it as an
                // error before rethrowing it unchanged.
                throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.FileDoesNotExist) { Message = "File does not exist" });
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Error, $"Failed: {e}");
                throw;
            }
        }

        private Stream DownloadTrainedDrawerImage(string deviceSerialNumber, int drawer)
        {
            try
            {
                // The 1 to 14 drawer check and the serial-number check run here, so invalid
                // requests throw, are logged by the catch and are rethrown.
                string name = GetTrainingImageFileName(deviceSerialNumber, drawer);
                string safeFileSpec = GetFilePath(FileTypes.TrainingImage, name, deviceSerialNumber);
                if (File.Exists(safeFileSpec))
                {
                    Log.Write($"File {safeFileSpec} exists ... sending now");
                    mSystemIssues.Remove(SystemIssues.InventoryImageArchiveError);
                    return File.Open(safeFileSpec, FileMode.Open, FileAccess.Read, FileShare.Read);
                }
                Log.Write(Log.Type.Warning, $"File {safeFileSpec} doesn't exist ... throwing exception");
                throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.FileDoesNotExist) { Message = "File does not exist" });
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Error, $"Failed: {e}");
                throw;
            }
        }

        /// <summary>
        /// This will return a stream from either the root temp folder or a zip file holding all the requested files.
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private Stream DownloadFilesFromDevice(string fileName)
        {
            // Never throws to the caller: every failure path falls through to an empty
            // MemoryStream.
            try
            {
                string safeFileName = GetFilePath(FileTypes.DeviceFiles, fileName);
                // Only names with a ".zip" extension are served as files; this comparison is
                // case-sensitive, so ".ZIP" takes the zipping branch instead.
                if (Path.GetExtension(fileName) == ".zip")
                {
                    //If it's a zip file then we need to make sure it's being requested from it's proper location.
                    if (IsValidDownloadDir(safeFileName, out string zipPath))
                    {
                        Log.Write($"Sending file {zipPath}");
                        // FileShare.ReadWrite lets other processes keep writing the zip while it
                        // is being sent.
                        if (File.Exists(zipPath))
                            return File.Open(zipPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);

                        Log.Write(Log.Type.Warning, $"File does not exist {zipPath}");
                    }
                    else
                    {
                        Log.Write(Log.Type.Warning, $"This is not an approved file for download. {safeFileName}");
                    }
                }
                else
                {
                    // A non-zip request is zipped on the fly, after the directory part of the name
                    // has been stripped.
                    return GetZippedStream(new List<string> { GetFilePath(FileTypes.DeviceFiles, Path.GetFileName(fileName)) });
                }
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Error, $"Failed: {e}");
            }

            // If it gets here, return a zero length stream. 
            return new MemoryStream();
        }

        /// <summary>
        /// Return a stream of all the zipped log files within a specific time frame.
        /// </summary>
        /// <param name="fileInfo"></param>
        /// <returns></returns>
        private Stream DownloadServiceLogFiles(WcfFileTransferInfo fileInfo)
        {
            // Log.GetRangeOfLogs selects the log files between the requested start and end times;
            // their full paths are then zipped into one stream.
            List<FileInfo> logs = Log.GetRangeOfLogs(fileInfo.FileStartTime, fileInfo.FileEndTime);
            return GetZippedStream(logs.Select(l => l.FullName).ToList());
        }

        #endregion DownloadMethods
    }
}
