/*
 * Exposes admin-database reads, report data and incoming file uploads for the Mediator service
 * class. Most readers open a fresh data adapter per call inside a using block; they log errors and
 * return null, false, an empty list or an error string instead of throwing. The report readers
 * have no catch, so their exceptions reach the caller. PushFile checks the transfer request and
 * hands the stream to a handler chosen by file type. Writes go through SaveStreamToFile, which
 * runs the write on a worker thread with a timeout and raises or clears a network-access issue for
 * admin clients. Zip helpers save the stream to a temp file, check each entry, extract it and
 * delete the temp file.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices.AccountManagement;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Threading;
using System.Transactions;
using Ionic.Zip;
using AtcAdminDatabase;
using ElnoNia;
using AtcDataContracts;
using AlriTra.Common;
using Action = System.Action;

namespace AtcSystemService
{
    public partial class Mediator
    {
        /// <summary>
        /// Returns null rather than an empty list when the adapter throws, so callers must tell a
        /// failure apart from a system with no devices.
        /// </summary>
        public List<WcfDevice> DeviceGetAll()
        {
            using (var dal = GetServiceDataAdapterLibrary())
            {
              try
              {
                return dal.GetDevices();
              }
              catch (Exception ex)
              {
                Log.Write(Log.Type.Error, ex);
                return null;
              }
            }
        }

        public bool IsDeviceInSystem(string serialNumber)
        {
            using (var dal = GetServiceDataAdapterLibrary())
            {
              try
              {
                // Any exception is logged and reported as false, so a database failure looks the
                // same as a serial number that is not registered.
                return dal.IsBoxInSystem(serialNumber);
              }
              catch (Exception ex)
              {
                Log.Write(Log.Type.Error, ex);
                return false;
              }
            }
        }

        public WcfEmployee EmployeeGet(int id)
        {
            using (var dal = GetServiceDataAdapterLibrary())
            {
              try
              {
                var retVal = dal.GetEmployeeByEmployeeId(id);
                // The null-conditional copy makes a missing employee return null, the same result
                // as a logged exception.
                return retVal?.CopyToWcfEmployee();
              }
              catch (Exception ex)
              {
                Log.Write(Log.Type.Error, ex);
                return null;
              }
            }
        }

        public WcfTool InventoryGet(int id, string serialNumber)
        {
            using (var dal = GetServiceDataAdapterLibrary())
            {
              try
              {
                var tool = dal.GetTool(id, serialNumber);
                // With no matching tool, null is returned before any alias lookup is made.
                if (tool == null)
                {
                  return null;
                }
                var wcfTool = tool.CopyToWcfTool();
                // The alias lookup runs only when the tool has a non-blank default part number.
                // When an alias is found, its part number, name and verification flag replace the
                // copied tool's values.
                if (!string.IsNullOrWhiteSpace(tool.DefaultPartNumber))
                {
                  var alias = dal.GetAliasFromOriginalPartNumber(tool.DefaultPartNumber);
                  if (alias != null)
                  {
                    wcfTool.PartNumber = alias.PartNumber;
                    wcfTool.ToolName = alias.ToolName;
                    wcfTool.VerificationRequired = alias.VerificationRequired;
                    wcfTool.ImageUpdated = wcfTool.ImageUpdated;
                  }
                }

                return wcfTool;
              }
              catch (Exception ex)
              {
                Log.Write(Log.Type.Error, ex);
                return null;
              }
            }
        }


        public List<WcfNotification> NotificationsGet()
        {
            using (var dal = GetServiceDataAdapterLibrary())
            {
              try
              {
                // The list comes straight from the adapter; null here means the read failed, not
                // that there are no notifications.
                return dal.GetNotifications();
              }
              catch (Exception ex)
              {
                Log.Write(Log.Type.Error, ex);
                return null;
              }
            }
        }

        public List<WcfGroupDeviceAssociation> GroupDeviceAssociationsGet()
        {
            using (var dal = GetServiceDataAdapterLibrary())
            {
              try
              {
                return dal.GetGroupDeviceAssociations();
              }
              catch (Exception ex)
              {
                Log.Write(Log.Type.Error, ex);
                return null;
              }
            }
        }



        public List<WcfEmployeeBoxes> EmployeeDeviceAssociationsWithViewingPermissionGet()
        {
            using (var dal = GetServiceDataAdapterLibrary())
            {
              try
              {
                // Passes the adapter's employee-to-device list through unchanged, with null
                // signalling a logged failure.
                return dal.EmployeesDevicesForNotificationsGet();
              }
              catch (Exception ex)
              {
                Log.Write(Log.Type.Error, ex);
                return null;
              }
            }
        }

        public List<WcfEmployeeGroups> EmployeeGroupAssociationsGet()
        {
            using (var dal = GetServiceDataAdapterLibrary())
            {
              try
              {
                return dal.GetEmployeesGroupsInSystem();
              }
              catch (Exception ex)
              {
                Log.Write(Log.Type.Error, ex);
                return null;
              }
            }
        }


        public List<WcfEmployee> EmployeesWithEmailOrTextGet()
        {
            using (var dal = GetServiceDataAdapterLibrary())
            {
              try
              {
                return dal.EmployeesWithEmailOrTextGet();
              }
              catch (Exception ex)
              {
                Log.Write(Log.Type.Error, ex);
                return null;
              }
            }
        }

        public Dictionary<int, string> EmployeeNameGet()
        {
            using (var dal = GetServiceDataAdapterLibrary())
            {
              try
              {
                // Unlike its neighbours, this logs through the single-argument Log.Write overload.
                // It still returns null on failure.
                return dal.EmployeeNameDictionaryGet();
              }
              catch (Exception ex)
              {
                Log.Write(ex);
                return null;
              }
            }
        }

        public WcfSmtpParameters SmtpParametersGet()
        {
            using (var dal = GetServiceDataAdapterLibrary())
            {
              try
              {
                // Each SMTP setting is read as its own parameter. If any single read throws, the
                // whole object is dropped and null is returned, not a partly filled one.
                var wcfSmtpInfo = new WcfSmtpParameters
                {
                  SmtpHost = dal.LoadTextParameter(AdminDbParameterNames.SmtpHost),
                  SmtpPort = dal.LoadLongParameter(AdminDbParameterNames.SmtpPort),
                  SmtpSsl = dal.LoadBooleanParameter(AdminDbParameterNames.SmtpSsl),
                  SmtpUserName = dal.LoadTextParameter(AdminDbParameterNames.SmtpUserName),
                  SmtpKey = dal.LoadTextParameter(AdminDbParameterNames.SmtpKey),
                  SmtpFromAddress = dal.LoadTextParameter(AdminDbParameterNames.SmtpFromAddress),
                  SmtpFromName = dal.LoadTextParameter(AdminDbParameterNames.SmtpFromName)

                };
                return wcfSmtpInfo;
              }
              catch (Exception ex)
              {
                Log.Write(Log.Type.Error, ex);
                return null;
              }
            }
        }

        public List<WcfStatusType> StatusTypesGet()
        {
            using (var dal = GetServiceDataAdapterLibrary())
            {
              try
              {
                return dal.GetStatusTypes();
              }
              catch (Exception ex)
              {
                Log.Write(Log.Type.Error, ex);
                return null;
              }
            }
        }

        


        /// <summary>
        /// Will return the parameter indicating when should a tool be considered past due and
        /// notification sent.
        /// </summary>
        /// <returns></returns>
        public string PastDueTimeLengthTextGet()
        {
            using (var dal = GetServiceDataAdapterLibrary())
            {
              try
              {
                var pastDueMinutes = dal.LoadLongParameter(AdminDbParameterNames.IssuedToolPastDueLength);
                // A missing parameter is treated as zero minutes. For example, 1500 minutes
                // becomes 1 day 1 hour, which formats as "01:01:00"; null formats as "00:00:00".
                var timeSpan = TimeSpan.FromMinutes(pastDueMinutes ?? 0);
                return timeSpan.ToString(@"dd\:hh\:mm");
              }
              catch (Exception ex)
              {
                Log.Write(Log.Type.Error, ex);
                // On failure the caller gets the localized error text in place of a duration
                // string, not null.
                return Common.Resources.GUIStrings.Error;
              }
            }
        }

        /// <summary>
        /// Will return the list of tools past due that have been issued but have no
        /// sent date for past due notification
        /// </summary>
        /// <returns></returns>
        public List<WcfTool> PastDueIssuedToolsGet()
        {
            using (var dal = GetServiceDataAdapterLibrary())
            {
              try
              {
                //Check for past due
                var pastDueTime = dal.LoadLongParameter(AdminDbParameterNames.IssuedToolPastDueLength);
                // A missing, zero or negative length turns past-due checking off, and an empty
                // list is returned without touching the database.
                if (!pastDueTime.HasValue || pastDueTime <= 0)
                {
                  return new List<WcfTool>();
                }

                // The cutoff is now minus the configured length. With 120 minutes at 12:00 UTC,
                // the adapter is asked for unsent issued tools against a 10:00 UTC cutoff.
                var comparisonTime = DateTime.UtcNow.AddMinutes(-pastDueTime.Value);
                var unsentPastDueIssuedTools = dal.IssuedToolsPastDueUnsentGet(comparisonTime);

                if (unsentPastDueIssuedTools.Count == 0)
                {
                  return new List<WcfTool>();
                }

                // The tools are marked as notified before the list is built and returned. A later
                // call therefore does not return the same tools again, even if the caller never
                // sends the notification.
                dal.IssuedToolsSetPastDueSent(unsentPastDueIssuedTools);

                var wcfUnsentPastDueIssuedTools = new List<WcfTool>();
                foreach (var issuedTool in unsentPastDueIssuedTools)
                {
                  // Part number, name and serial come from the issued tool's linked Tool record,
                  // while the issued-tool details are copied through ToWcf.
                  wcfUnsentPastDueIssuedTools.Add(new WcfTool
                  {
                    ToolId = issuedTool.ToolID,
                    PartNumber = issuedTool.Tool.PartNumber,
                    ToolName = issuedTool.Tool.ToolName,
                    SerialNumber = issuedTool.Tool.SerialNumber,
                    IssuedTool = issuedTool.ToWcf()
                  });
                }

                Log.Write("There are {0} wcfUnsentPastDueIssuedTools", wcfUnsentPastDueIssuedTools.Count());

                return wcfUnsentPastDueIssuedTools;
              }
              catch (Exception ex)
              {
                Log.Write(Log.Type.Error, ex);
                // Errors return an empty list rather than null, so callers can iterate the result
                // without a null check.
                return new List<WcfTool>();
              }
            }
        }

        public Box GetBox(string serialNumber)
        {
            using (var dal = GetServiceDataAdapterLibrary())
            {
              try
              {
                return dal.GetBoxBySerialNumber(serialNumber);
              }
              catch (Exception ex)
              {
                Log.Write(Log.Type.Error, ex);
                return null;
              }
            }
        }

        public ParentLocation GetParentLocation(int id)
        {
            using (var dal = GetServiceDataAdapterLibrary())
            {
              try
              {
                return dal.GetParentLocationFromId(id);
              }
              catch (Exception ex)
              {
                Log.Write(Log.Type.Error, ex);
                return null;
              }
            }
        }

        

        public List<WcfStatusType> GetToolStatuses()
        {
            using (var dal = GetServiceDataAdapterLibrary())
            {
              try
              {
                // Reads the same adapter call as StatusTypesGet and has the same null-on-failure
                // behaviour.
                return dal.GetStatusTypes();
              }
              catch (Exception ex)
              {
                Log.Write(Log.Type.Error, ex);
                return null;
              }
            }
        }

        

        public AtcAdminDatabase.Group GetGroup(int id)
        {
            using (var dal = GetServiceDataAdapterLibrary())
            {
              try
              {
                return dal.GetGroupFromGroupId(id);
              }
              catch (Exception ex)
              {
                Log.Write(Log.Type.Error, ex);
                return null;
              }
            }
        }

        public List<DranoRio.Reports.ToolInventoryData> ReportsGetInventoryData(
            WcfScheduledReport report)
        {
            using (var dal = GetServiceDataAdapterLibrary())
            {
                // None of the report readers catch exceptions, so a failing query reaches the
                // report caller. The adapter is still disposed by the using block.
                return dal.ReportsGetInventoryData(report);
            }
        }

        public List<DranoRio.Reports.ToolUsageData> ReportsGetToolUsageData(
            WcfScheduledReport report, DateTime scheduledTime)
        {
            using (var dal = GetServiceDataAdapterLibrary())
            {
                // The scheduled time is passed through unchanged so the adapter can bound the
                // usage period for this run.
                return dal.ReportsGetToolUsageData(report, scheduledTime);
            }
        }

        public List<DranoRio.Reports.ToolsIssuedData> ReportsGetToolsIssuedData(
            WcfScheduledReport report)
        {
            using (var dal = GetServiceDataAdapterLibrary())
            {
                return dal.ReportsGetToolsIssuedData(report);
            }
        }

        public List<DranoRio.Reports.AccessSummaryData> ReportsGetAccessSummaryData(
            WcfScheduledReport report, DateTime scheduledTime)
        {
            using (var dal = GetServiceDataAdapterLibrary())
            {
                return dal.ReportsGetAccessSummaryData(report, scheduledTime);
            }
        }

        public List<DranoRio.Reports.ToolStatusData> ReportsGetToolStatusData(
            WcfScheduledReport report)
        {
            using (var dal = GetServiceDataAdapterLibrary())
            {
                return dal.ReportsGetToolStatusData(report);
            }
        }

        public List<DranoRio.Reports.BoxInspectionData> ReportsGetBoxInspectionData(
            WcfScheduledReport report, DateTime scheduledTime)
        {
            using (var dal = GetServiceDataAdapterLibrary())
            {
                return dal.ReportsGetBoxInspectionData(report, scheduledTime);
            }
        }

        public List<DranoRio.Reports.CalibrationStatusData> ReportsGetCalibrationStatusData(
            WcfScheduledReport report, DateTime scheduledTime)
        {
            using (var dal = GetServiceDataAdapterLibrary())
            {
                return dal.ReportsGetCalibrationStatusData(report, scheduledTime);
            }
        }

        public List<DranoRio.Reports.InspectionStatusData> ReportsGetInspectionStatusData(
            WcfScheduledReport report, DateTime scheduledTime)
        {
            using (var dal = GetServiceDataAdapterLibrary())
            {
                return dal.ReportsGetInspectionStatusData(report, scheduledTime);
            }
        }

        public List<DranoRio.Reports.EventHistoryData> ReportsGetEventHistoryData(
            WcfScheduledReport report, DateTime scheduledTime)
        {
            using (var dal = GetServiceDataAdapterLibrary())
            {
                return dal.ReportsGetEventHistoryData(report, scheduledTime);
            }
        }

        public List<DranoRio.Reports.DeviceAccessData> ReportsGetDeviceAccessData(WcfScheduledReport report)
        {
            using (var dal = GetServiceDataAdapterLibrary())
            {
                return dal.ReportsGetDeviceAccessData(report);
            }
        }

        private void OnDateChanged(object sender, EventArgs eventArgs)
        {
            // Runs the daily housekeeping in a fixed order. If an earlier step throws, the later
            // steps, including the license refresh, do not run for that date change.
            RefreshMaintenanceAlerts();
            FileTransferFolderCleanup();
            mLicenseManager.RefreshInBackground();
        }

        private static bool IsValidDownloadDir(string file, out string validFile)
        {
            // validFile starts empty and is set only when the directory matches one of the two
            // allowed folders.
            validFile = string.Empty;
            var dirName = Path.GetDirectoryName(file);
            var fileName = Path.GetFileName(file);
            // When GetDirectoryName gives null, the method returns true with validFile left empty.
            // A directory that matches neither allowed folder returns false.
            if(dirName != null)
            {
                if (OperatingSystemConfig.IsSameDirectory(dirName, "log"))
                {
                    // The result is rebuilt from the bare file name under a fixed folder name. For
                    // example, a matching "log" directory with "a.txt" yields "log\a.txt",
                    // whatever form the caller's directory path had.
                    validFile = "log\\" + fileName;
                }
                else if(OperatingSystemConfig.IsSameDirectory(dirName, "transfertemp"))
                {
                    validFile = "transfertemp\\" + fileName;
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        public bool PushFile(Stream data, WcfFileTransferInfo info)
        {
            // Enum.IsDefined rejects integer values cast to FileTypes that match no named member,
            // before any stream is read.
            if(!Enum.IsDefined(typeof(FileTypes), info.Type))
            {
                Log.Write(Log.Type.Error, "Invalid file type {0}", info.Type);
                throw new ArgumentException("Invalid file type");
            }
            string deviceSerialNumber;
            if (!string.IsNullOrEmpty(info.DeviceSerialNumber))
            {
                // A serial number must survive Path.GetFileName unchanged. "ABC123" passes, while
                // "..\ABC123" reduces to "ABC123", differs from the input and is rejected.
                deviceSerialNumber = Path.GetFileName(info.DeviceSerialNumber);
                if(deviceSerialNumber != info.DeviceSerialNumber)
                {
                  Log.Write(Log.Type.Error, "Unsafe device serial number {0}, transfer aborted", info.DeviceSerialNumber);
                  throw new ArgumentException("Invalid device serial number");
                }
            }
            else
            {
                deviceSerialNumber = null;
            }

            // Each handler consumes the stream itself. Exceptions from a handler are not caught
            // here and reach the service caller.
            switch (info.Type)
            {
                case FileTypes.SystemUpload:
                case FileTypes.Zip:
                    UploadSystemFiles(data, info.Index);
                    break;

                case FileTypes.ApplicationUpdate:
                    var filename = info.Filename;
                    var branch = info.Index;
                    UpdateSystemSoftware(data, filename, branch);
                    break;

                case FileTypes.DeviceUpload:
                    UploadFileToDevice(data, deviceSerialNumber);
                    break;

                case FileTypes.EmployeeImage:
                case FileTypes.ItemAliasImage:
                    UploadItemImage(data, info.Index, info.Type);
                    break;

                case FileTypes.Biometrics:
                    UploadBiometrics(data, info.Index);
                    break;

                case FileTypes.Faces:
                    UploadFace(data, info.Index);
                    break;

                case FileTypes.ItemInventoryImage:
                    UploadItemImage(data, info.Index, info.Type, deviceSerialNumber);
                    break;

                case FileTypes.ArchivedImages:
                case FileTypes.ArchivedImage:
                    var image = info.Filename;
                    // Archived images and database backups return their handler's result directly.
                    // Every other case that does not throw returns true.
                    return UploadArchiveImage(data, image);

                case FileTypes.DeviceFileRequest:
                case FileTypes.LogFile:
                case FileTypes.FoamData:
                case FileTypes.DrawerImage:
                    ReceiveFileFromDevice(data, info, deviceSerialNumber);
                    break;

                case FileTypes.DeviceDatabaseBackup:
                    return ReceiveDeviceDatabaseBackup(data, deviceSerialNumber);
                
                case FileTypes.Foam:
                    ReceiveDeviceFoamFile(deviceSerialNumber, info.Index, data);
                    break;
                case FileTypes.DeviceFile:
                    ReceiveDeviceTrainingImage(deviceSerialNumber, info.Index, data);
                    break;

                case FileTypes.InvalidFile:
                    // An invalid file request is logged and recorded as an event for admins, but
                    // the call still returns true without throwing.
                    Log.Write(Log.Type.Error, "Invalid File Transfer Request: {0}", info.LogInfo());
                    var wcfEventLog = new WcfEventLog
                    {
                        ActionId = (int) DranoRio.LogActions.InvalidFileRequest,
                        EventTime = DateTime.UtcNow,
                        SerialNumber = deviceSerialNumber,
                        Data = Common.Resources.GUIStrings.FileTransferTypeInvalid
                    };
                    EventLogAdminsUpdate(HandleEventLogEvent(wcfEventLog));
                    break;
                case FileTypes.CustomReportDefinitionZipFile:
                    SaveCustomReport(data, info);
                    break;
                case FileTypes.License:
                    LicenseFileUpload(data, info);
                    break;

                default:
                    // Covers named FileTypes members that pass the IsDefined check but have no
                    // case here.
                    Log.Write(Log.Type.Error, "Unhandled file type {0}", info.Type);
                    throw new ArgumentException("Unhandled file type");
            }

            return true;
        }

        private void LicenseFileUpload(Stream data, WcfFileTransferInfo info)
        {
            // Index doubles as an employee id here: a positive value means an existing license is
            // being modified by that employee.
            var numeric = info.Index;

            var files = ExtractFilesFromStream(data, FileTypes.License);

            var success = mLicenseManager.ValidateFiles(files);

            DranoRio.LogActions action;
            if (success)
            {
                // With Index 7 and valid files, the action is LicenseFileModifiedSuccessfully and
                // each event carries EmployeeId 7. With Index 0, the Uploaded actions are used and
                // EmployeeId is null.
                action = numeric > 0 ? DranoRio.LogActions.LicenseFileModifiedSuccessfully : DranoRio.LogActions.LicenseFileUploadedSuccessfully;
            }
            else
            {
                action = numeric > 0 ? DranoRio.LogActions.LicenseFileModifiedFailure : DranoRio.LogActions.LicenseFileUploadFailure;
            }

            var wcfEventLogs = new List<WcfEventLog>();
            // One event is written per extracted entry name, with that name as the event data. An
            // archive with no entries produces an empty update.
            foreach (var licenseId in files)
            {
                wcfEventLogs.Add(HandleEventLogEvent(new WcfEventLog
                {
                    ActionId = (int) action,
                    EventTime = DateTime.UtcNow,
                    EmployeeId = (numeric > 0) ? (int?)numeric : null,
                    SerialNumber = info.DeviceSerialNumber,
                    Data = licenseId
                }));
            }
            // Admin clients are updated before the success check, so failed validations are also
            // broadcast.
            EventLogAdminsUpdate(wcfEventLogs);
            if (success)
            {
                //There is a reliance on threading between this point and the delay to load license.
                mLicenseManager.RefreshInBackground();
            }
            else
            {
              // The failure is thrown only after the events are stored, so the caller sees an
              // exception even though the log entries exist.
              throw new FileFormatException("Unable to validate license file(s)");
            }
        }

        private void SaveCustomReport(Stream data, WcfFileTransferInfo info)
        {
            // Uses the Report rules in ExtractZipFile: only .rpx and .xml entries, all inside the
            // target folder. The returned name list is not kept.
            ExtractFilesFromStream(data, FileTypes.Report);
        }
        
        private bool ReceiveDeviceDatabaseBackup(Stream data, string serialNumber)
        {
            try
            {
                //Save as file
                if (SaveStreamToFile(data, FileTypes.DeviceDatabaseBackup, serialNumber + ".bak") == 0)
                {
                    // Only a result of 0 from SaveStreamToFile counts as stored. The backup is
                    // named after the device serial with a .bak extension and replaces any earlier
                    // backup of the same name.
                    Log.Write("Successfully stored {0}.database backup from device {0}.", serialNumber);

                    //Allow client to handle data update
                    return true;
                }
                else
                {
                    Log.Write(Log.Type.Error, "Database backup from {0} failed!", serialNumber);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and turned into false, so PushFile returns false for this
                // type instead of throwing.
                Log.Write("ReceiveDeviceDatabaseBackup() failed: {0}", ex);
            }
            return false;
        }

        
        /// <summary>
        /// Returns the path to the file server location for the given type
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public string GetFilePath(FileTypes type)
        {
            // All paths are resolved under the configured file server root, so changing
            // Preferences.FileServerPath moves every stored file type.
            return ServiceFilePaths.GetFilePath(type, Preferences.FileServerPath);
        }

        public string GetFilePath(FileTypes type, string fileName)
        {
            return ServiceFilePaths.GetFilePath(type, Preferences.FileServerPath, fileName);
        }

        private string GetFilePath(FileTypes type, string fileName, string subDirectory)
        {
            return ServiceFilePaths.GetFilePath(type, Preferences.FileServerPath, fileName, subDirectory);
        }

        private int SaveStreamToFile(Stream data, FileTypes type, string fileName)
        {
            // Passing a null subdirectory lets ServiceFilePaths resolve the type's default folder.
            return SaveStreamToFile(data, type, fileName, null);
        }

        private int SaveStreamToFile(Stream data, FileTypes type, string fileName, string subDirectory)
        {
            //Only wait 5 minutes before abort
            //This prevents massive thread pileup in the event of a NAS failure
            int result = 1;
            // result starts at 1 and is overwritten only by the worker. If the worker is stopped
            // before it sets a value, the caller sees 1, the generic-failure code.
            var fileThread = new Thread(() => { result = SaveStreamToFileUnsafe(data, type, fileName, subDirectory); }) { IsBackground = true };
            fileThread.Start();
            // The join timeout is 300300 ms, about 300.3 seconds. After that the write is aborted
            // so a stalled file server does not hold the calling thread.
            if (!fileThread.Join(300300))
            {
                AlriTra.Common.Log.Write(Log.Type.Error, "Aborting stalled SaveStreamToFileUnsafe thread");
                fileThread.Abort();
            }
            
            //HACK: Notify admin clients via SystemIssues of network access
            //Also remove alert when network access returns
            if (((type == FileTypes.FoamFile) || (type == FileTypes.ItemAliasImage) || (type == FileTypes.EmployeeBiometrics) || (type == FileTypes.EmployeeFace) || (type == FileTypes.ArchiveImageCompressed) || (type == FileTypes.ArchiveImageNormal) || (type == FileTypes.TrainingImage) || (type == FileTypes.ItemInventoryImage) || (type == FileTypes.EmployeeImage)))
            {
                // Only the listed file types affect the network issue. Success (0) clears it, and
                // -1 raises it; 1 leaves the current state alone.
                if (result == 0)
                {
                    mSystemIssues.Remove(SystemIssues.NetworkAccessError);
                }
                else if ((result == -1) && (!mSystemIssues.Contains(SystemIssues.NetworkAccessError)))
                {
                    // The issue is added and broadcast only when it is not already present, so
                    // repeated failures do not resend the same update to admins.
                    mSystemIssues.Add(SystemIssues.NetworkAccessError);
                    foreach (var cb in GetAdminConnections())
                    {
                        try
                        {
                            // Each admin callback is tried separately, so one broken connection
                            // does not stop the others from getting the issue list.
                            cb.SystemIssuesUpdated(mSystemIssues.ToArray());
                        }
                        catch (Exception ex)
                        {
                            AlriTra.Common.Log.Write(Log.Type.Error, "Failed to send update to admin ... moving on: {0}", ex);
                        }
                    }                    
                }
            }
            return result;
        }

        private int SaveStreamToFileUnsafe(Stream data, FileTypes type, string fileName, string subDirectory)
        {
            // Return codes: 0 means written, -1 means one of the path or permission exceptions
            // below, and 1 means any other exception.
            int returnVal = -1;
            try
            {
                // FileMode.Create replaces an existing file of the same name, so a re-upload
                // overwrites earlier content.
                using (var fileStream = new FileStream(GetFilePath(type, fileName, subDirectory), FileMode.Create))
                {
                    // CopyTo reads from the stream's current position to its end; nothing is
                    // rewound first.
                    data.CopyTo(fileStream);
                }
                returnVal = 0;
            }
            catch (System.Security.SecurityException ex)
            {
                Log.Write(Log.Type.Error, "Failed to save file name {0} of type {1} : {2}", fileName, type.ToString(), ex);
            }
            catch (ArgumentException ex)
            {
                Log.Write(Log.Type.Error, "Failed to save file name {0} of type {1} : {2}", fileName, type.ToString(), ex);
            }
            catch (NotSupportedException ex)
            {
                Log.Write(Log.Type.Error, "Failed to save file name {0} of type {1} : {2}", fileName, type.ToString(), ex);
            }
            catch (DirectoryNotFoundException ex)
            {
                Log.Write(Log.Type.Error, "Failed to save file name {0} of type {1} : {2}", fileName, type.ToString(), ex);
            }
            catch (PathTooLongException ex)
            {
                Log.Write(Log.Type.Error, "Failed to save file name {0} of type {1} : {2}", fileName, type.ToString(), ex);
            }
            catch (Exception ex)
            {
                // Only this catch-all sets 1. IOExceptions other than DirectoryNotFound and
                // PathTooLong land here, so they do not raise the network-access issue.
                returnVal = 1;
                Log.Write(Log.Type.Error, "Failed to save file name {0} of type {1} : {2}", fileName, type.ToString(), ex);
            }
            return returnVal;
        }

        private List<string> ExtractZipFile(string zipFilePath, FileTypes type, string subDirectory)
        {
            var returnValues = new List<string>();

            // The target folder is resolved before the archive is opened, and both the entry
            // checks and the extraction use it.
            var fileDirectory = GetFilePath(type, subDirectory);

            using (var zip = ZipFile.Read(zipFilePath))
            {
                if (type == FileTypes.Report)
                {
                    // Path.GetExtension gives an empty string for names without an extension. The
                    // comparison is case-sensitive, so "report.RPX" and extensionless entries are
                    // both rejected.
                    var extensions = zip.EntryFileNames.Select(Path.GetExtension).ToList();
                    if (extensions.Any(e => (e != ".rpx") && (e != ".xml")))
                    {
                        AlriTra.Common.Log.Write(Log.Type.Error, "Invalid extension detected");
                        throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.FileInvalidExtension) { Message = "Invalid extension" });
                    }
                }
                
                // Every entry is checked before anything is written, so a single bad entry stops
                // the whole extraction with no partial output.
                if (zip.EntryFileNames.Any(e => !IsEntryInsideDirectory(fileDirectory, e)))
                {
                    AlriTra.Common.Log.Write(Log.Type.Error, "Invalid entry path detected");
                    throw new InvalidDataException("Invalid entry path");
                }

                // Existing files with the same names are replaced without prompting.
                zip.ExtractAll(fileDirectory, ExtractExistingFileAction.OverwriteSilently);

                returnValues = zip.EntryFileNames.ToList();
            }

            return returnValues;
        }

        private static bool IsEntryInsideDirectory(string directory, string entryName)
        {
            // A trailing separator is appended so the prefix test compares whole folder names.
            // Without it, a base of "D:\files\reports" would also match "D:\files\reports2\x".
            var basePath = Path.GetFullPath(directory).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // Path.GetFullPath resolves ".." segments, and Path.Combine returns a rooted entry
            // name as-is. So "..\x.rpx" under "D:\files\reports\" becomes "D:\files\x.rpx", which
            // fails the prefix test.
            var entryPath = Path.GetFullPath(Path.Combine(basePath, entryName));
            return entryPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        private List<string> ExtractFilesFromStream(Stream data, FileTypes type)
        {
            return ExtractFilesFromStream(data, type, null);
        }

        private List<string> ExtractFilesFromStream(Stream data, FileTypes type, string subDirectory)
        {
            var files = new List<string>();
            // The stream is first written to a temp zip, because the archive is read from a file
            // path.
            var filePath = SaveZipStreamToTempFile(data);
            try
            {
                files = ExtractZipFile(filePath, type, subDirectory);
            }
            catch
            {
                throw;
            }
            finally
            {
                // The finally block deletes the temp zip whether extraction succeeded or threw.
                File.Delete(filePath);
            }

            return files;
        }

        private void ExtractUpdateFilesFromStream(Stream data, string release)
        {
            var fileName = SaveZipStreamToTempFile(data);
            var fileDirectory = GetUpdateFolder(release);

            using (var zip = ZipFile.Read(fileName))
            {
                // DotNetZip's name indexer returns null for a missing entry. Together with the
                // count check, the package must hold exactly service.zip, admin.zip and box.zip
                // and nothing else.
                var service = zip["service.zip"];
                var admin = zip["admin.zip"];
                var box = zip["box.zip"];
                // Each of the three inner archives must be WinZip AES-256 encrypted, otherwise the
                // package is refused before any password is set.
                if (zip.Entries.Count != 3 ||
                    service == null ||
                    admin == null ||
                    box == null ||
                    service.Encryption != EncryptionAlgorithm.WinZipAes256 ||
                    admin.Encryption != EncryptionAlgorithm.WinZipAes256 ||
                    box.Encryption != EncryptionAlgorithm.WinZipAes256)
                {
                    AlriTra.Common.Log.Write(Log.Type.Error, "Improper update file");
                    throw new Exception("Improper update file");
                }

                // The password depends on the release string passed in, so the same bytes pushed
                // under a different release name get a different password. It is set only after
                // the structure checks pass.
                zip.Password = Common.Encryption.DesEncrypt(release + "UPDATE_PASSWORD_SALT");
                // The inner archives are written into the release's update folder, replacing any
                // earlier copies for that release.
                zip.ExtractAll(fileDirectory, ExtractExistingFileAction.OverwriteSilently);
            }
            File.Delete(fileName);
        }

        /// <summary>
        /// Where a release's service.zip, admin.zip and box.zip are kept: Updates\(release) in the
        /// service's folder, where ServiceConfig's manual update and the host's update look for them.
        /// DownloadUpdate reads the folder of the release the service itself runs (8.10.2.0), so admins
        /// and devices are offered a pushed release once the service runs it.
        /// </summary>
        public static string GetUpdateFolder(string release)
        {
            // Path.Combine returns a relative path, which file APIs resolve against the process's
            // current directory rather than the file server root.
            return Path.Combine("Updates", release);
        }

        private string SaveZipStreamToTempFile(Stream data)
        {
            // The name uses the current UTC tick count, so each upload normally gets its own temp
            // file under the TempFile location.
            var fileName = $"temp-{DateTime.UtcNow.Ticks}.zip";
            var fileSaveResult = SaveStreamToFile(data, FileTypes.TempFile, fileName);
            // Both failure codes (-1 and 1) are turned into an exception, so callers never get a
            // path to a file that was not written.
            if(fileSaveResult != 0)
            {
                throw new Exception("Failed to save to file");
            }

            // Returns the full resolved path of the saved zip, not the bare name, for ZipFile.Read
            // and the later delete.
            return GetFilePath(FileTypes.TempFile, fileName);
        }
    }
}
