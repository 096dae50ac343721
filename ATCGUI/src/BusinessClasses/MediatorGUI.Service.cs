using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using AlriTra.Common;
using AtcDataContracts;
using DranoRio;

namespace ATCGUI.BusinessClasses
{
    /// <summary>
    /// The service side of the box: the connection to the ATC service (ILegacyDeviceService, whose
    /// pushes arrive at LegacyDeviceServiceCallback), joining a service (Assimilator, with this class
    /// as its IAssimilatorCommands), and the database updates the service's data brings.
    /// </summary>
    public partial class MediatorGUI : IAssimilatorCommands
    {
        /// <summary>
        /// Seconds between connection attempts and heartbeats.
        /// </summary>
        private const int ServicePollSeconds = 30;

        private LegacyDeviceServiceCallback mServiceCallback;
        private ServiceChannelFactory<ILegacyDeviceService, ILegacyDeviceServiceCallback> mServiceChannelFactory;
        private ILegacyDeviceService mServiceChannel;
        private Timer mServiceTimer;
        private readonly object mServiceLock = new object();
        private Assimilator mAssimilator;

        /// <summary>
        /// Where the box's service is: the ServiceConnection parameter (written when the box joined a
        /// service); null while the box has not joined one.
        /// </summary>
        public ServiceConnectionConfig ServiceConnection { get; private set; }

        #region Connection

        private void StartServiceConnection()
        {
            ServiceConnection = LoadServiceConnection();
            if (ServiceConnection == null || mServiceTimer != null)
            {
                return;
            }
            mServiceCallback = new LegacyDeviceServiceCallback(this);
            mServiceTimer = new Timer(OnServiceTimer, null, 0, ServicePollSeconds * 1000);
        }

        private void StopServiceConnection()
        {
            if (mServiceTimer != null)
            {
                mServiceTimer.Dispose();
                mServiceTimer = null;
            }
            lock (mServiceLock)
            {
                CloseServiceChannel();
            }
        }

        private ServiceConnectionConfig LoadServiceConnection()
        {
            string xml = LoadTextParameter(BoxParameterNames.ServiceConnection);
            if (string.IsNullOrWhiteSpace(xml))
            {
                return null;
            }
            var serializer = new System.Xml.Serialization.XmlSerializer(typeof(ServiceConnectionConfig));
            using (var reader = new System.IO.StringReader(xml))
            {
                return (ServiceConnectionConfig)serializer.Deserialize(reader);
            }
        }

        /// <summary>
        /// Connects when not connected, otherwise sends the heartbeat; a failure drops the channel so
        /// the next tick reconnects.
        /// </summary>
        private void OnServiceTimer(object state)
        {
            if (!Monitor.TryEnter(mServiceLock))
            {
                return;
            }
            try
            {
                if (mServiceChannel == null)
                {
                    if (mServiceChannelFactory == null)
                    {
                        mServiceChannelFactory = new ServiceChannelFactory<ILegacyDeviceService, ILegacyDeviceServiceCallback>(ServiceConnection, mServiceCallback);
                    }
                    mServiceChannel = mServiceChannelFactory.GetDeviceServiceChannel();
                    string reply = mServiceChannel.BoxConnectWithVersionReturn(SerialNumber, AtcSoftwareVersion.Current.ToString());
                    Log.Write("Connected to service {0}: {1}", ServiceConnection.MachineName, reply);
                }
                WcfHeartBeatData heartBeat = mServiceChannel.BoxCheckHeartBeatAndTime(SerialNumber);
                ConnectedToService = heartBeat != null;
                if (heartBeat != null && heartBeat.SynchronizeTime)
                {
                    ReportServiceTimeDelta(heartBeat.ServiceTime - DateTime.UtcNow);
                }
                ProcessFileTransfers();
                // Each poll round refreshes the date-sensitive tool statuses (calibration, inspection).
                BoxEventAggregator.GetEvent<MediatorLongPollTimeout>().Publish(new object());
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Warning, "Service connection failed: {0}", e.Message);
                CloseServiceChannel();
                ConnectedToService = false;
            }
            finally
            {
                Monitor.Exit(mServiceLock);
            }
        }

        /// <summary>
        /// When the service is the time server, a box clock more than a minute off the service's
        /// raises the timer warning, more than five minutes the timer error; otherwise both clear.
        /// </summary>
        private void ReportServiceTimeDelta(TimeSpan delta)
        {
            double minutes = Math.Abs(delta.TotalMinutes);
            var alerts = BoxEventAggregator.GetEvent<UpdateAlertStatus>();
            alerts.Publish(new AlertGeneralUpdate { Type = AlertTypes.ServiceTimeDeltaError, Action = minutes > 5 ? AlertUpdateAction.CreateOrUpdateIfExists : AlertUpdateAction.Remove });
            alerts.Publish(new AlertGeneralUpdate { Type = AlertTypes.ServiceTimeDeltaWarning, Action = minutes > 1 && minutes <= 5 ? AlertUpdateAction.CreateOrUpdateIfExists : AlertUpdateAction.Remove });
        }

        private void CloseServiceChannel()
        {
            var client = mServiceChannel as IClientChannel;
            mServiceChannel = null;
            if (client != null)
            {
                try
                {
                    if (client.State == CommunicationState.Faulted) { client.Abort(); } else { client.Close(); }
                }
                catch (Exception)
                {
                    client.Abort();
                }
            }
        }

        /// <summary>
        /// Runs one call on the service channel; false when not connected or the call failed.
        /// </summary>
        private bool CallService(Action<ILegacyDeviceService> call)
        {
            lock (mServiceLock)
            {
                if (mServiceChannel == null)
                {
                    return false;
                }
                try
                {
                    call(mServiceChannel);
                    return true;
                }
                catch (Exception e)
                {
                    Log.Write(Log.Type.Warning, "Service call failed: {0}", e.Message);
                    CloseServiceChannel();
                    ConnectedToService = false;
                    return false;
                }
            }
        }

        private void SendEventsToService(List<EventLog> events)
        {
            foreach (EventLog e in events)
            {
                var wcf = new WcfEventLog
                {
                    EventTime = e.EventTime,
                    ActionId = e.ActionId,
                    EmployeeId = e.EmployeeId,
                    ToolId = e.ToolId,
                    Drawer = e.Drawer,
                    ParentId = e.ParentId,
                    ChildId = e.ChildId,
                    Image = e.Image,
                    Data = e.Data,
                    WorkOrder = e.WorkOrder,
                    SerialNumber = SerialNumber
                };
                if (!CallService(s => s.ReportEventLogEvent(wcf)))
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Tells the service about a tool data change (LongPoll timeouts retry it).
        /// </summary>
        public void KickServiceUpdater()
        {
            if (!ConnectedToService)
            {
                BoxEventAggregator.GetEvent<MediatorLongPollTimeout>().Publish(new object());
            }
        }

        #endregion

        #region Service pushes

        /// <summary>
        /// The service stored files for the box (a zip it names) and asks the box to fetch them:
        /// the zip is downloaded and unpacked into the cabinet's root, the folder above the program
        /// folder (its entries name box\..., Box_Config\...). The callback is one-way, so the work
        /// runs apart from it.
        /// </summary>
        public void RequestUploadZippedFile(string filename)
        {
            Log.Write("Service has files for the box in {0}", filename);
            ThreadPool.QueueUserWorkItem(_ =>
            {
                try
                {
                    FileStreamer streamer = NewFileStreamer();
                    string zipPath = System.IO.Path.GetFileName(filename);
                    streamer.GetDeviceFilesFromService(filename, zipPath);
                    ExtractInto(zipPath, "..");
                    System.IO.File.Delete(zipPath);
                }
                catch (Exception e)
                {
                    Log.Write(Log.Type.Error, "Could not fetch files {0} from the service: {1}", filename, e);
                }
            });
        }

        /// <summary>
        /// The service asks for one of the box's files: it is zipped (by its name alone, at the
        /// zip's root) and sent under the name the service gave. A drawer's foam (FoamData) and
        /// training picture (DrawerImage) are the ones training left, by 1-based drawer number.
        /// </summary>
        public void RequestDownloadZippedFiles(WcfFileTransferInfo fileInfo, string destinationFilename)
        {
            string path = fileInfo.Type == FileTypes.FoamData ? FileConstants.GetFoamFileFullPath(FileConstants.FoamFileTypes.Aligned, fileInfo.Index)
                : fileInfo.Type == FileTypes.DrawerImage ? FileConstants.GetTrainedDrawerImagePath(fileInfo.Index)
                : new FileTransferRequest { Type = fileInfo.Type, Index = fileInfo.Index, FileTime = fileInfo.ModificationDateTime }.GetRelativeFilePath(SerialNumber);
            ThreadPool.QueueUserWorkItem(_ =>
            {
                string zipPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetFileName(destinationFilename));
                try
                {
                    using (var zip = new Ionic.Zip.ZipFile())
                    {
                        if (System.IO.File.Exists(path))
                        {
                            zip.AddFile(path, string.Empty);
                        }
                        zip.Save(zipPath);
                    }
                    var info = new WcfFileTransferInfo { Type = fileInfo.Type, Index = fileInfo.Index, Filename = destinationFilename, DeviceSerialNumber = SerialNumber, ModificationDateTime = fileInfo.ModificationDateTime };
                    bool sent = NewFileStreamer().PushFile(zipPath, info);
                    Log.Write("Sent {0} to the service as {1}: {2}", path, destinationFilename, sent);
                }
                catch (Exception e)
                {
                    Log.Write(Log.Type.Error, "Could not send {0} to the service: {1}", path, e);
                }
                finally
                {
                    System.IO.File.Delete(zipPath);
                }
            });
        }

        /// <summary>
        /// Works through the queued file transfers (FileTransfers table), oldest first: downloads
        /// are fetched, uploads sent; each done or impossible transfer leaves the queue, and a failed
        /// one stays for the next round.
        /// </summary>
        private void ProcessFileTransfers()
        {
            List<FileTransfer> pending;
            using (AtcBoxEntities db = new AtcBoxEntities(DbConnection))
            {
                pending = db.FileTransfers.OrderBy(f => f.Time).Take(20).ToList();
            }
            if (pending.Count == 0)
            {
                return;
            }
            FileStreamer streamer = NewFileStreamer();
            foreach (FileTransfer transfer in pending)
            {
                var request = new FileTransferRequest { Type = (FileTypes)transfer.Type, Index = transfer.Number, FileTime = transfer.Time, DownloadFromService = transfer.DownloadFromService };
                try
                {
                    if (transfer.DownloadFromService)
                    {
                        string path;
                        streamer.GetFileFromService(request, out path);
                    }
                    else
                    {
                        string path = request.GetRelativeFilePath(SerialNumber);
                        if (System.IO.File.Exists(path))
                        {
                            streamer.PushFile(path, new WcfFileTransferInfo { Type = request.Type, Index = request.Index, Filename = System.IO.Path.GetFileName(path), DeviceSerialNumber = SerialNumber, ModificationDateTime = request.FileTime });
                        }
                    }
                }
                catch (NotSupportedException e)
                {
                    Log.Write(Log.Type.Warning, "File transfer {0} {1} dropped: {2}", request.Type, request.Index, e.Message);
                }
                catch (Exception e)
                {
                    Log.Write(Log.Type.Warning, "File transfer {0} {1} failed, kept for the next round: {2}", request.Type, request.Index, e.Message);
                    return;
                }
                using (AtcBoxEntities db = new AtcBoxEntities(DbConnection))
                {
                    FileTransfer done = db.FileTransfers.FirstOrDefault(f => f.FileId == transfer.FileId);
                    if (done != null)
                    {
                        db.FileTransfers.DeleteObject(done);
                        db.SaveChanges();
                    }
                }
            }
        }

        private FileStreamer NewFileStreamer()
        {
            int port = 0;
            if (!CallService(s => port = s.RequestStreamingPort()))
            {
                throw new InvalidOperationException("Not connected to the service");
            }
            return new FileStreamer(SerialNumber, ServiceConnection, port);
        }

        /// <summary>
        /// Unpacks a zip whose every entry must stay inside the target folder.
        /// </summary>
        private static void ExtractInto(string zipPath, string directory)
        {
            string basePath = System.IO.Path.GetFullPath(directory);
            if (!basePath.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
            {
                basePath += System.IO.Path.DirectorySeparatorChar;
            }
            using (var zip = Ionic.Zip.ZipFile.Read(zipPath))
            {
                foreach (Ionic.Zip.ZipEntry entry in zip)
                {
                    string entryPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(basePath, entry.FileName));
                    if (!entryPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                    {
                        throw new System.IO.InvalidDataException(string.Format("Archive entry '{0}' is outside {1}", entry.FileName, basePath));
                    }
                }
                zip.ExtractAll(directory, Ionic.Zip.ExtractExistingFileAction.OverwriteSilently);
            }
        }

        public void RequestEmployeePictures(List<int> employeeIds)
        {
            QueueDownloads(FileTypes.EmployeeImage, employeeIds);
        }

        public void RequestEmployeeBiometrics(List<int> employeeIds)
        {
            QueueDownloads(FileTypes.EmployeeFingerprint, employeeIds);
        }

        public void RequestEmployeeFaces(List<int> employeeIds)
        {
            QueueDownloads(FileTypes.EmployeeFace, employeeIds);
        }

        private void QueueDownloads(FileTypes type, List<int> ids)
        {
            using (AtcBoxEntities db = new AtcBoxEntities(DbConnection))
            {
                foreach (int id in ids)
                {
                    new FileTransferRequest { Type = type, Index = id, FileTime = DateTime.UtcNow, DownloadFromService = true }.AddToDbNoSave(db);
                }
                db.SaveChanges();
            }
        }

        /// <summary>
        /// The service removed the box: forget the service and stop talking to it.
        /// </summary>
        public void DeactivateFromService()
        {
            Log.Write(Log.Type.Warning, "Box deactivated by service");
            SetTextParameter(BoxParameterNames.ServiceConnection, null);
            ThreadPool.QueueUserWorkItem(_ => StopServiceConnection());
            ConnectedToService = false;
        }

        /// <summary>
        /// True while retries remain after an optimistic concurrency conflict.
        /// </summary>
        public bool HandleOptimisticConcurency(int retriesLeft, Exception failure)
        {
            Log.Write(Log.Type.Warning, "Optimistic concurrency conflict, {0} retries left: {1}", retriesLeft, failure.Message);
            return retriesLeft > 0;
        }

        #endregion

        #region IAssimilatorCommands and box data updates

        /// <summary>
        /// Stores the service's box settings in the parameters and rereads them.
        /// </summary>
        public void UpdateBoxConfigurationData(AtcBoxEntities context, UpdateBoxData boxData)
        {
            BoxConfigurationData c = boxData.BoxConfiguration;
            if (c != null)
            {
                SetParameter(context, BoxParameterNames.ForceDualAudit, p => p.ValueBoolean = c.DualAudit);
                SetParameter(context, BoxParameterNames.PromptToReturnOthersTool, p => p.ValueBoolean = c.NotYourToolPrompt);
                SetParameter(context, BoxParameterNames.AutoLogOffTimeout, p => p.ValueLong = c.InactivityTimeoutSeconds);
                SetParameter(context, BoxParameterNames.DrawerOpenTimeout, p => p.ValueLong = c.DrawerOpenTimeoutSeconds);
                SetParameter(context, BoxParameterNames.WorkOrderEntry, p => p.ValueBoolean = c.WorkOrderEntryEnabled);
                SetParameter(context, BoxParameterNames.BoxAuditDrawerConfirm, p => p.ValueBoolean = c.BoxAuditDrawerConfirm);
                SetParameter(context, BoxParameterNames.BoxAuditIssuedToolConfirm, p => p.ValueBoolean = c.BoxAuditIssuedToolConfirm);
                SetParameter(context, BoxParameterNames.ImageQuality, p => p.ValueLong = c.ImageQuality);
                SetParameter(context, BoxParameterNames.ServiceMenuAccess, p => p.ValueText = c.ServiceAccess);
                SetParameter(context, BoxParameterNames.ServiceLockoutEnabled, p => p.ValueBoolean = c.ServiceLockoutEnabled);
                SetParameter(context, BoxParameterNames.ServiceLockoutAllowedAttempts, p => p.ValueLong = c.ServiceFailedAttemptsAllowed);
                SetParameter(context, BoxParameterNames.ServiceLockoutDurationMinutes, p => p.ValueLong = c.ServiceLockoutDurationMinutes);
                SetParameter(context, BoxParameterNames.LogOutWarningOptions, p => p.ValueLong = c.LogOutWarningOptions);
                if (c.BannerData != null)
                {
                    SetParameter(context, BoxParameterNames.BannerAfterLogin, p => p.ValueText = c.BannerData.UseToolboxBanner ? c.BannerData.ToolboxBannerText : null);
                }
            }
            if (boxData.CustomStatusTypes != null)
            {
                foreach (WcfStatusType wcf in boxData.CustomStatusTypes)
                {
                    StatusType st = context.StatusTypes.FirstOrDefault(s => s.Id == wcf.Id);
                    if (st == null)
                    {
                        st = new StatusType { Id = wcf.Id };
                        context.StatusTypes.AddObject(st);
                    }
                    st.UpdateFrom(wcf);
                }
            }
            context.SaveChanges();
        }

        private static void SetParameter(AtcBoxEntities context, BoxParameterNames name, Action<Parameter> set)
        {
            string key = name.ToString();
            Parameter p = context.Parameters.FirstOrDefault(x => x.Name == key);
            if (p == null)
            {
                p = new Parameter { Name = key };
                context.Parameters.AddObject(p);
            }
            set(p);
        }

        /// <summary>
        /// Adds or updates every employee the service sent, with their profile links.
        /// </summary>
        public void UpdateEmployeesAndProfilesToDb(WcfDeviceEmployee[] employees)
        {
            if (employees == null)
            {
                return;
            }
            using (AtcBoxEntities db = new AtcBoxEntities(DbConnection))
            {
                List<Profile> profiles = db.Profiles.ToList();
                foreach (WcfDeviceEmployee wcf in employees)
                {
                    ATCGUI.Employee existing = db.Employees.Include("Profiles").FirstOrDefault(e => e.EmployeeId == wcf.Id);
                    QueueEmployeeFileDownloads(db, wcf, existing);
                    if (existing == null)
                    {
                        db.Employees.AddObject(wcf.ToDbEmployee(profiles));
                        continue;
                    }
                    existing.EmployeeName = wcf.Name;
                    existing.BadgeNumber = string.IsNullOrWhiteSpace(wcf.Badge) ? WpfConsts.DeactivatedBadge : wcf.Badge;
                    existing.ImageTimeStamp = wcf.ImageUpdated;
                    existing.BiometricsTimeStamp = wcf.BiometricsUpdated;
                    existing.FaceTimeStamp = wcf.BiometricsFaceUpdated;
                    existing.HasIssuedTools = wcf.HasIssuedToolsFromToolbox;
                    existing.Profiles.Clear();
                    foreach (int id in wcf.BoxProfileIds ?? new int[0])
                    {
                        Profile profile = profiles.FirstOrDefault(p => p.ProfileId == id);
                        if (profile != null) { existing.Profiles.Add(profile); }
                    }
                }
                db.SaveChanges();
            }
        }

        /// <summary>
        /// As LegacyDeviceServiceCallback.UpdateEmployee does for one employee: a new employee's
        /// picture, and each picture, fingerprint or face template whose time stamp changed to a
        /// time, are fetched from the service to where the login reads them.
        /// </summary>
        private static void QueueEmployeeFileDownloads(AtcBoxEntities db, WcfDeviceEmployee wcf, ATCGUI.Employee existing)
        {
            var types = new List<FileTypes>();
            if (existing == null || (wcf.ImageUpdated != null && existing.ImageTimeStamp != wcf.ImageUpdated)) { types.Add(FileTypes.EmployeeImage); }
            if (wcf.BiometricsUpdated != null && (existing == null || existing.BiometricsTimeStamp != wcf.BiometricsUpdated)) { types.Add(FileTypes.EmployeeFingerprint); }
            if (wcf.BiometricsFaceUpdated != null && (existing == null || existing.FaceTimeStamp != wcf.BiometricsFaceUpdated)) { types.Add(FileTypes.EmployeeFace); }
            foreach (FileTypes type in types)
            {
                new FileTransferRequest { Type = type, Index = wcf.Id, FileTime = DateTime.UtcNow, DownloadFromService = true }.AddToDbNoSave(db);
            }
        }

        /// <summary>
        /// Replaces the work locations with the service's (parents and their children).
        /// </summary>
        public void UpdateParentChildLocationsToDb(WcfLocation[] parentLocations)
        {
            if (parentLocations == null)
            {
                return;
            }
            using (AtcBoxEntities db = new AtcBoxEntities(DbConnection))
            {
                foreach (WcfLocation wcfParent in parentLocations)
                {
                    ParentLocation parent = db.ParentLocations.Include("ChildLocations").FirstOrDefault(p => p.ParentId == wcfParent.Id);
                    if (parent == null)
                    {
                        parent = new ParentLocation { ParentId = wcfParent.Id };
                        db.ParentLocations.AddObject(parent);
                    }
                    parent.Location = wcfParent.Name;
                    parent.Deactivated = wcfParent.Deactivated;
                    parent.WorkOrderEntryEnabled = wcfParent.WorkOrderEntryEnabled;
                    parent.ChildLocations.Clear();
                    foreach (WcfLocation wcfChild in wcfParent.Locations ?? new WcfLocation[0])
                    {
                        ChildLocation child = db.ChildLocations.FirstOrDefault(c => c.ChildId == wcfChild.Id);
                        if (child == null)
                        {
                            child = new ChildLocation { ChildId = wcfChild.Id };
                            db.ChildLocations.AddObject(child);
                        }
                        child.Location = wcfChild.Name;
                        child.Deactivated = wcfChild.Deactivated;
                        child.WorkOrderEntryEnabled = wcfChild.WorkOrderEntryEnabled;
                        parent.ChildLocations.Add(child);
                    }
                }
                db.SaveChanges();
            }
        }

        /// <summary>
        /// An employee left with only the no-access profile (or none) loses the badge.
        /// </summary>
        public void RemoveBadgesFromEmployeesWithoutAccess()
        {
            using (AtcBoxEntities db = new AtcBoxEntities(DbConnection))
            {
                foreach (ATCGUI.Employee e in db.Employees.Include("Profiles").ToList())
                {
                    if (!e.Profiles.Any(p => p.Name != ProfileConsts.NoAccess))
                    {
                        e.BadgeNumber = WpfConsts.DeactivatedBadge;
                    }
                }
                db.SaveChanges();
            }
        }

        /// <summary>
        /// Replaces tool ids the service renumbered (original id, new id) in the drawer's tools and
        /// the rows that refer to them.
        /// </summary>
        public void RemapInventoryIds(List<Tuple<int, int>> remaps, int drawer)
        {
            using (AtcBoxEntities db = new AtcBoxEntities(DbConnection))
            {
                foreach (Tuple<int, int> remap in remaps.Where(r => r.Item1 != r.Item2))
                {
                    db.ExecuteStoreCommand("UPDATE Tools SET ToolID = {0} WHERE ToolID = {1} AND Drawer = {2}", remap.Item2, remap.Item1, drawer);
                    db.ExecuteStoreCommand("UPDATE IssuedTools SET ToolID = {0} WHERE ToolID = {1}", remap.Item2, remap.Item1);
                    db.ExecuteStoreCommand("UPDATE ToolStatuses SET ToolId = {0} WHERE ToolId = {1}", remap.Item2, remap.Item1);
                }
            }
        }

        public WcfTool[] GetInventoryListForDrawer(int drawer)
        {
            return ToolDisplayList == null ? new WcfTool[0] : ToolDisplayList.Where(t => t.Drawer == drawer).Select(t => t.ToWcf()).ToArray();
        }

        /// <summary>
        /// The update was unpacked: restart the box onto the new software.
        /// </summary>
        public void TriggerUpdateRestart()
        {
            BoxEventAggregator.GetEvent<ShutdownSystemRequest>().Publish(new ShutdownArgs { ShutdownType = ShutdownOptions.SoftwareUpdate });
        }

        /// <summary>
        /// Marks the files as synchronised at newTimeStamp, so the next sync sends them all.
        /// </summary>
        public void UpdateFileSyncTimeStamp(DateTime newTimeStamp, List<FileTransferRequest> filesToSync)
        {
            using (AtcBoxEntities db = new AtcBoxEntities(DbConnection))
            {
                foreach (FileTransferRequest request in filesToSync)
                {
                    request.AddToDbNoSave(db);
                }
                db.SaveChanges();
            }
            SetParameter(BoxParameterNames.DbSyncTimeStamp, p => p.ValueText = newTimeStamp.ToString("o"));
        }

        /// <summary>
        /// Before a join, every tool status is dated now, so the new service takes the box's
        /// statuses as the current ones.
        /// </summary>
        public void ToolsStatusPrepareForServiceSync()
        {
            using (AtcBoxEntities db = new AtcBoxEntities(DbConnection))
            {
                db.ExecuteStoreCommand("UPDATE ToolStatuses SET DateApplied = {0}", DateTime.UtcNow);
            }
        }

        /// <summary>
        /// Clears a conflicting colour tag so the tool is resent without it.
        /// </summary>
        public void NegateColorTag(int originalId)
        {
            using (AtcBoxEntities db = new AtcBoxEntities(DbConnection))
            {
                Tool tool = db.Tools.FirstOrDefault(t => t.ToolID == originalId);
                if (tool != null && tool.ColorTag.HasValue)
                {
                    tool.ColorTag = -tool.ColorTag.Value;
                    db.SaveChanges();
                }
            }
        }

        #endregion

        #region Joining a service

        /// <summary>
        /// Joins the service of args (the service connection window's input) on a background worker.
        /// progress and completed are the window's handlers; on success the connection is stored and
        /// the box starts talking to the new service.
        /// </summary>
        public void JoinService(AssimilatorArguments args, ProgressChangedEventHandler progress, RunWorkerCompletedEventHandler completed)
        {
            if (mAssimilator != null && mAssimilator.IsBusy)
            {
                return;
            }
            SetBooleanParameter(BoxParameterNames.Locked, true);
            mAssimilator = new Assimilator(this);
            mAssimilator.ProgressChanged += progress;
            mAssimilator.RunWorkerCompleted += (s, e) =>
            {
                if (e.Error == null && !e.Cancelled)
                {
                    var serializer = new System.Xml.Serialization.XmlSerializer(typeof(ServiceConnectionConfig));
                    using (var writer = new System.IO.StringWriter())
                    {
                        serializer.Serialize(writer, args.ServiceConnection);
                        SetTextParameter(BoxParameterNames.ServiceConnection, writer.ToString());
                    }
                    StopServiceConnection();
                    mServiceChannelFactory = null;
                    StartServiceConnection();
                    BoxEventAggregator.GetEvent<BoxAssimilated>().Publish(new object());
                }
                completed(s, e);
            };
            mAssimilator.RunWorkerAsync(args);
        }

        public void CancelJoinService()
        {
            if (mAssimilator != null && mAssimilator.IsBusy)
            {
                mAssimilator.CancelAsync();
            }
        }

        #endregion
    }
}
