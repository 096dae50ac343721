/*
 * Reconciles stored files (employee images, biometrics, face templates, inventory and alias
 * images, report files) with database records, and serves a few client requests.
 * CheckForMissingOrAddedImages opens one data adapter, loads employees once and runs each
 * per-asset check. Each check asks CleanupFileDirectory to delete files with no valid record, then
 * clears the database marker for records whose files are gone. Foam-file processing and
 * training-image renaming run as BackgroundWorker DoWork handlers, and their completion handlers
 * unhook and dispose the worker. Other helpers zip approved files into memory, open update
 * packages, purge old transfer files, load preferences, and read or add custom reports.
 */
using AtcAdminDatabase;
using AtcDataContracts;
using Common;
using Common.FoamFile;
using AlriTra.Common;
using Ionic.Zip;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.DirectoryServices.AccountManagement;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Transactions;

namespace AtcSystemService {
    public partial class Mediator {
        #region Misc Methods
        /// <summary>
        /// Builds an in-memory zip of the requested files that pass IsValidDownloadDir and exist on
        /// disk; rejected or missing names are logged and skipped. Any exception is logged and the
        /// stream is still returned, with its position wherever the failure left it, so callers
        /// never see an exception here.
        /// </summary>
        private MemoryStream GetZippedStream(List<string> filenames) {
            var memoryStream = new MemoryStream();
            try {
                memoryStream.Seek(0, SeekOrigin.Begin);
                // Save below writes to the memory stream, so the name given here is not where the
                // archive data goes.
                ZipFile zipFile = new ZipFile(@"ServiceInfo.zip");
                foreach (var file in filenames) {
                    string filePath;
                    if (IsValidDownloadDir(file, out filePath)) {
                        Log.Write("Zipping file {0}", filePath);
                        if (File.Exists(filePath)) {
                            // An empty directory path stores every file at the archive root, so
                            // two approved files with the same file name collide and the outer
                            // catch ends the zipping.
                            zipFile.AddFile(filePath, "");
                        } else {
                            Log.Write(Log.Type.DEBUG, "File does not exist {0}", filePath);
                        }
                    } else {
                        Log.Write(Log.Type.DEBUG, "This is not an approved file for download. {0}", file);
                    }
                }
                zipFile.Save(memoryStream);
                // Rewound so the caller reads the archive from its first byte.
                memoryStream.Seek(0, SeekOrigin.Begin);
            } catch (Exception ex) {
                Log.Write(Log.Type.ERROR, "Failed: {0}", ex);
            }

            return memoryStream;
        }

        /// <summary>
        /// Maps an update type to its package file; only Administrator and Box are handled, and any
        /// other type throws ArgumentException. The returned stream is opened read-only with
        /// FileShare.Read, and the caller owns it and must dispose it.
        /// </summary>
        private Stream DownloadUpdate(FileTypes type) {
            string fileName = "";
            switch (type) {
                case FileTypes.Administrator:
                    fileName = "admin.zip";
                    break;
                case FileTypes.Box:
                    fileName = "box.zip";
                    break;
                default:
                    Log.Write(Log.Type.ERROR, "Unhandled Update type: {0}", type.ToString());
                    throw new ArgumentException("Unhandled Update type");
            }

            var file = string.Format(@"Updates\{0}\{1}", "8.10.2.0", fileName);

            if (File.Exists(file)) {
                return File.Open(file, FileMode.Open, FileAccess.Read, FileShare.Read);
            } else {
                throw new FileNotFoundException("Update file does not exist");
            }
        }

        /// <summary>
        /// Deletes top-level files in transfertemp whose UTC creation time is more than one day
        /// before now; subfolders are not visited. A file created 25 hours ago is removed, and one
        /// created 23 hours ago is kept.
        /// </summary>
        private void FileTransferFolderCleanup() {
            try {
                if (Directory.Exists("transfertemp\\")) {
                    foreach (string filePath in Directory.GetFiles("transfertemp\\")) {
                        try {
                            if (File.GetCreationTimeUtc(filePath) < DateTime.UtcNow.AddDays(-1)) {
                                Log.Write("Removing file {0}", filePath);
                                File.Delete(filePath);
                            }
                        } catch (Exception ex) {
                            // A per-file failure is logged and the loop moves on to the next file.
                            Log.Write(Log.Type.ERROR, "Failed during temporary file transfer cleanup of file {0}: {1}", filePath, ex);
                        }
                    }
                }
            } catch (Exception ex) {
                Log.Write(Log.Type.ERROR, "Failed to cleanup the temporary transfer folder: {0}", ex);
            }
        }

        /// <summary>
        /// Checks for and remove any associated image files where no hires image exists in the database
        /// </summary>
        private void CheckForMissingOrAddedImages() {
            try {
                // One adapter serves all six checks and is disposed after them. The employee list
                // is fetched once and shared by the three employee checks, and each check catches
                // its own errors, so one failure does not stop the rest.
                using (IReadWriteDal dal = GetServiceDataAdapterLibrary()) {
                    var employeesDatabase = dal.GetEmployeesInSystem().ToList();
                    CheckForMissingOrAddedEmployeeImages(employeesDatabase, dal);
                    CheckForMissingOrAddedEmployeeBiometrics(employeesDatabase, dal);
                    CheckForMissingOrAddedEmployeeFaces(employeesDatabase, dal);
                    CheckForMissingOrAddedInventoryImages(dal);
                    CheckForMissingOrAddedAliasImages(dal);
                    CheckForMissingOrAddedReports(dal);
                }
            } catch (Exception ex) {
                Log.Write(ex);
            }
        }

        /// <summary>
        /// Only active employees with ImageUpdated set may keep an id-named .jpg;
        /// CleanupFileDirectory deletes any other numeric .jpg. Employees with ImageUpdated set who
        /// are deactivated or have no valid file then get ImageUpdated cleared. Example: active
        /// employee 7 with no 7.jpg has its marker cleared, and deactivated employee 9 loses 9.jpg
        /// and its marker.
        /// </summary>
        private void CheckForMissingOrAddedEmployeeImages(List<Employee> employeesDatabase, IReadWriteDal dal) {
            Log.Write(Log.Type.FULL_DEBUG, "Starting");
            try {
                // The thrown exception is caught by the outer catch, so no files are deleted and
                // no records change.
                if (employeesDatabase == null) {
                    Log.Write(Log.Type.ERROR, "Failed to fetch employees from db.");
                    throw new NullReferenceException("Failed to fetch employees from db.");
                }

                var employeesThatHaveImages = employeesDatabase.Where(e => e.ImageUpdated.HasValue).ToList();
                var employeeIndexes = CleanupFileDirectory(employeesThatHaveImages.Where(e => !e.Deactivated).Select(e => e.EmployeeId).ToList(),
                                                           GetFilePath(FileTypes.EmployeeImage),
                                                           new List<string>() { ".jpg" });

                // A failed update ends the loop for the remaining employees, but files already
                // deleted stay deleted.
                try {
                    foreach (var e in employeesThatHaveImages) {
                        if (e.Deactivated || !employeeIndexes.Contains(e.EmployeeId)) {
                            Log.Write("Removing orphaned image date for employee {0}.", e.EmployeeId);
                            var wcfEmployee = e.CopyToWcfEmployee();
                            wcfEmployee.ImageUpdated = null;
                            dal.UpdateEmployee(wcfEmployee);
                        }
                    }
                } catch (Exception ex) {
                    Log.Write(Log.Type.ERROR, "Failed to update employees ImageUpdate column: {0}", ex);
                }
            } catch (Exception ex) {
                Log.Write(ex);
            }
        }

        /// <summary>
        /// Same rule as the image check, applied to .bin files and the BiometricsUpdated column.
        /// </summary>
        private void CheckForMissingOrAddedEmployeeBiometrics(List<Employee> employeesDatabase, IReadWriteDal dal) {
            Log.Write(Log.Type.FULL_DEBUG, "Starting");
            try {
                if (employeesDatabase == null) {
                    Log.Write(Log.Type.ERROR, "Failed to fetch employees from db.");
                    throw new NullReferenceException("Failed to fetch employees from db.");
                }

                var employeesThatHaveBiometrics = employeesDatabase.Where(e => e.BiometricsUpdated.HasValue).ToList();
                var employeeIndexes = CleanupFileDirectory(employeesThatHaveBiometrics.Where(e => !e.Deactivated).Select(e => e.EmployeeId).ToList(),
                                                           GetFilePath(FileTypes.EmployeeBiometrics),
                                                           new List<string>() { ".bin" });

                try {
                    foreach (var e in employeesThatHaveBiometrics) {
                        if (e.Deactivated || !employeeIndexes.Contains(e.EmployeeId)) {
                            Log.Write("Removing orphaned biometrics for employee {0}.", e.EmployeeId);
                            var wcfEmployee = e.CopyToWcfEmployee();
                            wcfEmployee.BiometricsUpdated = null;
                            dal.UpdateEmployee(wcfEmployee);
                        }
                    }
                } catch (Exception ex) {
                    Log.Write(Log.Type.ERROR, "Failed to update employees BiometricsUpdated column: {0}", ex);
                }
            } catch (Exception ex) {
                Log.Write(ex);
            }
        }

        /// <summary>
        /// Same rule again, for .tmp face templates and the BiometricsFaceUpdated column.
        /// </summary>
        private void CheckForMissingOrAddedEmployeeFaces(List<Employee> employeesDatabase, IReadWriteDal dal) {
            Log.Write(Log.Type.FULL_DEBUG, "Starting");
            try {
                if (employeesDatabase == null) {
                    Log.Write(Log.Type.ERROR, "Failed to fetch employees from db.");
                    throw new NullReferenceException("Failed to fetch employees from db.");
                }

                var employeesThatHaveBiometrics = employeesDatabase.Where(e => e.BiometricsFaceUpdated.HasValue).ToList();
                var employeeIndexes = CleanupFileDirectory(employeesThatHaveBiometrics.Where(e => !e.Deactivated).Select(e => e.EmployeeId).ToList(),
                                                           GetFilePath(FileTypes.EmployeeFace),
                                                           new List<string>() { ".tmp" });

                try {
                    foreach (var e in employeesThatHaveBiometrics) {
                        if (e.Deactivated || !employeeIndexes.Contains(e.EmployeeId)) {
                            Log.Write("Removing orphaned face template for employee {0}.", e.EmployeeId);
                            var wcfEmployee = e.CopyToWcfEmployee();
                            wcfEmployee.BiometricsFaceUpdated = null;
                            dal.UpdateEmployee(wcfEmployee);
                        }
                    }
                } catch (Exception ex) {
                    Log.Write(Log.Type.ERROR, "Failed to update employees BiometricsFaceUpdated column: {0}", ex);
                }
            } catch (Exception ex) {
                Log.Write(ex);
            }
        }

        /// <summary>
        /// Inventory images sit in one subfolder per box serial number, with files named by tool
        /// id. In each subfolder, the valid ids are the active tools whose serial number matches
        /// the folder name, ignoring case. A folder with no matching tools has all its numeric .jpg
        /// files deleted.
        /// </summary>
        private void CheckForMissingOrAddedInventoryImages(IReadWriteDal dal) {
            Log.Write(Log.Type.FULL_DEBUG, "Starting");
            try {
                var toolsInSystem = dal.GetToolsWithImages();
                if (toolsInSystem == null) {
                    Log.Write(Log.Type.ERROR, "Failed to fetch inventory from db.");
                    throw new NullReferenceException("Failed to fetch employees from db.");
                }

                var imagesRootFolder = GetFilePath(FileTypes.ItemInventoryImage);
                if (!Directory.Exists(imagesRootFolder)) {
                    Directory.CreateDirectory(imagesRootFolder);
                }

                // Only direct subfolders are examined; loose files in the root folder are never
                // checked or deleted.
                string[] folders = Directory.GetDirectories(imagesRootFolder);
                List<ToolIdentifier> fileIds = new List<ToolIdentifier>();
                var tools = toolsInSystem.Where(e => !e.Deactivated).ToList();

                foreach (string folder in folders) {
                    var serialNumber = Path.GetFileName(folder);

                    List<int> singleAssemblyIds = new List<int>();

                    // This replaces the empty list created above, pairing each surviving id with
                    // its folder's serial number.
                    singleAssemblyIds = CleanupFileDirectory(tools.Where(t => t.SerialNumber.Equals(serialNumber, StringComparison.OrdinalIgnoreCase)).Select(t => t.ToolId).ToList(),
                                                             Path.Combine(imagesRootFolder, serialNumber),
                                                             new List<string>() { ".jpg" });
                    fileIds.AddRange(singleAssemblyIds.Select(i => new ToolIdentifier() { SerialNumber = serialNumber, ToolId = i }));
                }

                try {
                    // Clear the ImageUpdatedDate for any tools that weren't in the file list.
                    var toolsToClear = toolsInSystem.Where(t => (t.Deactivated || !fileIds.Any(f => (f.ToolId == t.ToolId) && f.SerialNumber.Equals(t.SerialNumber, StringComparison.OrdinalIgnoreCase)))).ToList();
                    Log.Write("Clearing ImageUpdatedDate from {0} tools", toolsToClear.Count());
                    // All affected tools are cleared in a single call.
                    dal.ToolImageUpdatedClear(toolsToClear);
                } catch (Exception ex) {
                    Log.Write(Log.Type.ERROR, "Failed to update ImageUpdate column: {0}", ex);
                }
            } catch (Exception ex) {
                Log.Write(ex);
            }
        }

        /// <summary>
        /// Aliases are not filtered by a deactivated flag: every alias with ImageUpdated set may
        /// keep its id-named .jpg. Aliases whose file did not survive have ImageUpdated cleared on
        /// the fetched object before it is converted and saved.
        /// </summary>
        private void CheckForMissingOrAddedAliasImages(IReadWriteDal dal) {
            Log.Write(Log.Type.FULL_DEBUG, "Starting");
            try {
                var aliasesInSystem = dal.GetApplyToAllParts();
                if (aliasesInSystem == null) {
                    Log.Write(Log.Type.ERROR, "Failed to fetch aliases from db.");
                    throw new NullReferenceException("Failed to fetch aliases from db.");
                }

                var aliasesWithImages = aliasesInSystem.Where(a => a.ImageUpdated.HasValue).ToList();
                var aliasIndexes = CleanupFileDirectory(aliasesWithImages.Select(a => a.Id).ToList(),
                                                        GetFilePath(FileTypes.ItemAliasImage),
                                                        new List<string>() { ".jpg" });

                try {
                    foreach (var a in aliasesWithImages) {
                        if (!aliasIndexes.Any(f => f == a.Id)) {
                            Log.Write("Removing orphaned alias image date for {0}.", a.PartNumber);
                            a.ImageUpdated = null;
                            dal.UpdateApplyToAllPart(a.CopyToWcfToolAlias());
                        }
                    }
                } catch (Exception ex) {
                    Log.Write(Log.Type.ERROR, "Failed to update ImageUpdate column: {0}", ex);
                }
            } catch (Exception ex) {
                Log.Write(ex);
            }
        }

        /// <summary>
        /// A report is valid only when both its .rpx and .xml files exist. Example: with 12.rpx
        /// present and 12.xml absent, 12.rpx is deleted and report 12 is removed. A report with
        /// neither file is removed too, and each event log returned by RemoveCustomReport is passed
        /// to HandleEventLogEvent.
        /// </summary>
        private void CheckForMissingOrAddedReports(IReadWriteDal dal) {
            Log.Write(Log.Type.FULL_DEBUG, "Starting");
            try {
                var reports = dal.GetReports();
                if (reports == null) {
                    Log.Write(Log.Type.ERROR, "Failed to fetch reports from db.");
                    throw new NullReferenceException("Failed to fetch reports from db.");
                }

                var reportIds = CleanupFileDirectory(reports.Select(a => a.Id).ToList(),
                                                     GetFilePath(FileTypes.REPORT),
                                                     new List<string>() { ".rpx", ".xml" });

                try {
                    foreach (var rep in reports) {
                        if (!reportIds.Any(f => f == rep.Id)) {
                            Log.Write("Removing custom report with no report files {0}.", rep.Name);
                            foreach (var log in dal.RemoveCustomReport(rep.Id, null)) {
                                HandleEventLogEvent(log);
                            }
                        }
                    }
                } catch (Exception ex) {
                    Log.Write(Log.Type.ERROR, "Failed to update ImageUpdate column: {0}", ex);
                }
            } catch (Exception ex) {
                Log.Write(ex);
            }
        }

        /// <summary>
        /// Makes sure that files that shouldn't be in the fileDirectory are removed.
        /// </summary>
        private List<int> CleanupFileDirectory(List<int> indexes, string dir, List<string> extensions) {
            // The directory is created if it is missing, so a fresh install yields an empty result
            // rather than an exception.
            if (!Directory.Exists(dir)) {
                Directory.CreateDirectory(dir);
            }
            string[] files = Directory.GetFiles(dir);
            List<int> fileIds = new List<int>();
            List<int> validIds = new List<int>();

            try {
                // Distinct ids come from every file name that parses as an integer, whatever its
                // extension; files with non-numeric names are never deleted.
                foreach (string file in files) {
                    int id;
                    if (int.TryParse(Path.GetFileNameWithoutExtension(file), out id)) {
                        if (!fileIds.Contains(id)) {
                            fileIds.Add(id);
                        }
                    }
                }

                foreach (int curId in fileIds) {
                    int id = curId;
                    // The match against GetFiles output is an exact, case-sensitive string
                    // compare, so a file named 7.JPG does not count as present for .jpg.
                    bool hasAllFiles = extensions.All(extension => files.Contains(Path.Combine(dir, id + extension)));

                    // Example: indexes {3,5}, extensions {.rpx,.xml} and files 3.rpx, 3.xml, 5.rpx
                    // and 8.xml return [3], and 5.rpx and 8.xml are deleted. An indexed id with no
                    // files at all is simply missing from the result.
                    if (indexes.Contains(id) && hasAllFiles) {
                        validIds.Add(id);
                    } else {
                        // Only files with the listed extensions are deleted; other files for the
                        // same id stay.
                        foreach (var extension in extensions) {
                            string curFile = Path.Combine(dir, id + extension);
                            if (File.Exists(curFile)) {
                                try {
                                    Log.Write(Log.Type.DEBUG, "Deleting service file {0}", curFile);
                                    File.Delete(curFile);
                                } catch (Exception ex) {
                                    Log.Write(Log.Type.ERROR, "Failed to delete service file {0}: {1}", curFile, ex);
                                }
                            }
                        }
                    }
                }
            } catch (Exception ex) {
                Log.Write(Log.Type.ERROR, "Failed to cleanup images directory: {0}", ex);
                // Rethrown so the caller's outer catch skips its database updates; individual
                // delete failures are only logged.
                throw;
            }

            return validIds;
        }

        /// <summary>
        /// Processes the foam file sent to the service.
        /// </summary>
        private void ProcessFoamFile(object sender, DoWorkEventArgs e) {
            // DoWork handler whose argument is a DrawerId; it parses drawer<N>.txt for that box.
            // For each LEFT_TOOL or EMPTY foam item, the matching tool's default name and part
            // number are brought into line with the file.
            var drawerId = e.Argument as DrawerId;
            string serialNumber = drawerId.SerialNumber;
            int drawer = drawerId.Drawer;
            string filePath = GetFilePath(FileTypes.FoamFile, string.Format("drawer{0}.txt", drawer), serialNumber);
            using (var dal = GetServiceDataAdapterLibrary()) {
                try {
                    Log.Write(Log.Type.FULL_DEBUG, "Starting to process foam file for drawer {0} of box {1}", drawer, serialNumber);
                    var foamDef = new AlriTra.Parser().ParseFoamFile(filePath);

                    var toolsInDrawer = dal.GetToolsInDrawer(serialNumber, drawer);
                    foreach (FoamItemRoi foamItem in foamDef.FoamItems) {
                        // left tool or no tool
                        if (foamItem.type == FoamObject.LEFT_TOOL || foamItem.type == FoamObject.EMPTY) {
                            int toolId;
                            // The tool id is the drawer number followed by the position as text:
                            // drawer 2 with position 15 gives "215", which parses to 215.
                            if (int.TryParse(string.Format("{0}{1}", drawer, foamItem.position), out toolId)) {
                                var curTool = toolsInDrawer.FirstOrDefault(t => t.ToolId == toolId);
                                if (curTool != null) {
                                    var toolData = curTool.CopyToWcfTool();

                                    // A blank description falls back to the item id, so the name
                                    // is never left empty when an id exists.
                                    string curToolName = string.IsNullOrWhiteSpace(foamItem.description) ? foamItem.id : foamItem.description;
                                    string curPartNumber = foamItem.id;

                                    // An update is sent only when the name or part number differs,
                                    // so unchanged tools trigger no InventoryUpdate; it is made
                                    // with CurrentEmployeeId -1.
                                    if (toolData.DefaultToolName != curToolName || toolData.DefaultPartNumber != curPartNumber) {
                                        toolData.DefaultToolName = curToolName;
                                        toolData.DefaultPartNumber = curPartNumber;
                                        var toolUpdate = new ToolUpdateData() { CurrentEmployeeId = -1, Tool = toolData };
                                        InventoryUpdate(toolUpdate, true, true);
                                    }
                                } else {
                                    Log.Write(Log.Type.ERROR, "Failed to load tool from dB: serialNumber={0}, drawer={1}, position={2}, partNumber={3}, toolName={4}",
                                              serialNumber, drawer, foamItem.position, foamItem.id, foamItem.description);
                                }
                            } else {
                                Log.Write(Log.Type.ERROR, "Failed to create toolId: serialNumber={0}, drawer={1}, position={2}, partNumber={3}, toolName={4}",
                                          serialNumber, drawer, foamItem.position, foamItem.id, foamItem.description);
                            }
                        }
                    }
                    Log.Write("Processing foam file complete for drawer {0} of box {1}", drawer, serialNumber);
                } catch (Exception ex) {
                    Log.Write(Log.Type.ERROR, "Failed to process foam file from box: serialNumber={0}, drawer={1}: {2}",
                              serialNumber, drawer, ex);
                    // After a processing failure the foam file is deleted. If that delete throws,
                    // the exception leaves DoWork and reaches the completion handler as e.Error.
                    File.Delete(filePath);
                }
            }
        }

        /// <summary>
        /// Logs any worker error, then removes both handlers and disposes the worker, so each
        /// worker runs once. The delegate removal only works if the worker was wired with these
        /// same two methods.
        /// </summary>
        private void OnProcessFoamFileCompleted(object sender, RunWorkerCompletedEventArgs e) {
            if (e.Error != null) {
                Log.Write(Log.Type.ERROR, "Error encountered: {0}", e.Error);
            }

            BackgroundWorker w = sender as BackgroundWorker;
            w.DoWork -= new DoWorkEventHandler(ProcessFoamFile);
            w.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(OnProcessFoamFileCompleted);
            w.Dispose();
        }

        /// <summary>
        /// Renames the training image file.
        /// </summary>
        private void RenameTrainingImageFile(object sender, DoWorkEventArgs e) {
            // DoWork handler that turns Drawer<N>WrongTool.jpg into Drawer<N>TrainingImage.jpg for
            // the given box; for drawer 3 these are Drawer3WrongTool.jpg and
            // Drawer3TrainingImage.jpg. Exceptions are caught and logged here, so the completion
            // handler's e.Error stays null for them.
            try {
                var drawerId = e.Argument as DrawerId;
                string serialNumber = drawerId.SerialNumber;
                int drawer = drawerId.Drawer;
                string trainingImageFilePath = GetFilePath(FileTypes.TrainingImage, string.Format("Drawer{0}TrainingImage.jpg", drawer), serialNumber);
                string orgTrainingImageFilePath = GetFilePath(FileTypes.TrainingImage, string.Format("Drawer{0}WrongTool.jpg", drawer), serialNumber);

                // Delete existing training image file.
                if (File.Exists(trainingImageFilePath)) {
                    Log.Write("{0} already exists.  Deleting unexpected file", trainingImageFilePath);
                    // File.Move throws when the destination exists, so any existing target is
                    // removed first.
                    File.Delete(trainingImageFilePath);
                }

                // Rename training image file so we can keep history.
                if (File.Exists(orgTrainingImageFilePath)) {
                    File.Move(orgTrainingImageFilePath, trainingImageFilePath);
                } else {
                    Log.Write(Log.Type.ERROR, "Expected file {0} did not exist", orgTrainingImageFilePath);
                }
            } catch (Exception ex) {
                Log.Write(Log.Type.ERROR, ex);
            }
        }

        /// <summary>
        /// Same cleanup as the foam completion handler, but skipped when the sender is not a
        /// BackgroundWorker.
        /// </summary>
        private void OnRenameTrainingImageFileCompleted(object sender, RunWorkerCompletedEventArgs e) {
            if (e.Error != null) {
                Log.Write(Log.Type.ERROR, "Error encountered: {0}", e.Error);
            }

            BackgroundWorker w = sender as BackgroundWorker;
            if (w != null) {
                w.DoWork -= new DoWorkEventHandler(RenameTrainingImageFile);
                w.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(OnRenameTrainingImageFileCompleted);
                w.Dispose();
            }
        }

        #endregion

        #region Methods (Client)

        /// <summary>
        /// Reads AtcPreferences.xml relative to the current directory, logs its contents and
        /// rethrows any failure to the caller.
        /// </summary>
        private AtcAdminDatabase.Preferences LoadPreferencesFile() {
            try {
                var preferences = AtcAdminDatabase.Preferences.LoadFromXml("AtcPreferences.xml");
                Log.Write("Service Preferences => {0}", preferences.LogInfo());
                return preferences;
            } catch (Exception ex) {
                Log.Write(Log.Type.ERROR, "Failed: {0}", ex);
                throw;
            }
        }
        /// <summary>
        /// Retrieves a list of all non-deleted Reports in the database.
        /// </summary>
        /// <returns>List<Reports></returns>
        public List<WcfReport> ReportsGet() {
            // Returns null on failure rather than throwing, so callers must tell null apart from
            // an empty list.
            using (var dal = GetServiceDataAdapterLibrary()) {
                try {
                    return dal.GetReports();
                } catch (Exception ex) {
                    Log.Write(Log.Type.ERROR, ex);
                    return null;
                }
            }
        }

        /// <summary>
        /// Retrieves the name of the report in the database by an id
        /// </summary>
        /// <returns>The name of the report</returns>
        public string ReportsGetCustomReportName(int id) {
            using (var dal = GetServiceDataAdapterLibrary()) {
                try {
                    // If the lookup throws, or GetReport returns null so that .Name throws, the
                    // catch returns null.
                    return dal.GetReport(id).Name;
                } catch (Exception ex) {
                    Log.Write(Log.Type.ERROR, ex);
                    return null;
                }
            }
        }

        /// <summary>
        /// Stores a report inside a TransactionScope, logs an event, then notifies admins of both.
        /// On any exception it returns -1 before scope.Complete, so the scope is disposed
        /// uncompleted and the transaction rolls back. LastUpdate is set in UTC before the insert.
        /// </summary>
        public int ReportsAddCustomReport(WcfReport report, int responsibleEmployeeId) {
            var dal = GetServiceDataAdapterLibrary();
            int retVal = -1;
            using (var scope = new TransactionScope()) {
                try {
                    report.LastUpdate = DateTime.UtcNow;
                    retVal = dal.AddCustomReport(report);

                    var eventLogs = new List<WcfEventLog>();
                    // HandleEventLogEvent's return value is collected and forwarded to admins
                    // through EventLogAdminsUpdate.
                    eventLogs.Add(HandleEventLogEvent(
                        new WcfEventLog() {
                            EventTime = DateTime.UtcNow,
                            ActionId = 30720,
                            EmployeeId = responsibleEmployeeId,
                            Data = report.Name,
                        }));

                    // The new id is set after the insert so admins receive the stored report's id.
                    report.Id = retVal;
                    EventLogAdminsUpdate(eventLogs);
                    foreach (var admin in GetAdminConnections()) {
                        try {
                            var data = new WcfReportUpdatedData() { Report = report, Added = true };
                            admin.ReportUpdated(data);
                        } catch(Exception ex) {
                            Log.Write(Log.Type.ERROR, "Failed to send update to admin ... moving on: {0}", ex);
                        }
                    }
                } catch (Exception ex) {
                    Log.Write(Log.Type.ERROR, ex);
                    return -1; //return -1 for fail
                } finally {
                    // The adapter is disposed before scope.Complete runs, on success as well as
                    // failure.
                    dal.Dispose();
                }
                // Reached only when no exception occurred, which commits the scope.
                scope.Complete();
            }
            return retVal;
        }
        #endregion
    }
}
