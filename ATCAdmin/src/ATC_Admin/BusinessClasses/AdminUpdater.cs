using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using AtcAdminDatabase;
using AtcDataContracts;
using AlriTra.Common;
using DranoRio;
using Ionic.Zip;
using Microsoft.Practices.Composite.Presentation.Events;

[assembly: InternalsVisibleTo("AtcTests")]

namespace ATC_Admin.BusinessClasses
{
    /// <summary>
    /// The admin's gateway to the ATC System Service: the duplex client of IAdminClientService (its
    /// pushes arrive in AdminClientServiceCallback and are republished as events) and the streamed
    /// IAdminClientStreamService for files. Every write of the admin goes through here; a failed call
    /// is logged and reported to the caller by its return value (false, -1 or null), except where the
    /// callers wait for an exception (tool updates, transfers, unlocks, refreshes and the uploads of
    /// licence, system files, software, sounds and foam files).
    /// </summary>
    public class AdminUpdater : IDisposable
    {
        /// <summary>
        /// This admin's release; the service registers the admin's callback only for its own release.
        /// </summary>
        public const string AdminVersion = "8.10.2.0";

        private readonly AdminMediator mMediator;
        private readonly ServiceConnectionConfig mConnectionConfig;
        private readonly Binding mBinding;
        private readonly EndpointAddress mAddress;
        private readonly string mAdminId;
        private readonly object mConnectLock = new object();

        private DuplexChannelFactory<IAdminClientService> mServiceFactory;
        private IAdminClientService mService;
        private StreamChannelFactory<IAdminClientStreamService> mStreamFactory;
        private int mStreamingPort;

        /// <summary>
        /// Connects to the service selected in the preferences. When the service can't be reached the
        /// mediator's StartupPreferences keep no ServiceVersion (the caller checks it).
        /// </summary>
        public AdminUpdater(AdminMediator mediator, AdminPreferences preferences)
            : this(mediator, preferences.SelectedServiceConnectionConfig,
                   CreateBinding(preferences.SelectedServiceConnectionConfig),
                   CreateAddress(preferences.SelectedServiceConnectionConfig))
        {
        }

        internal AdminUpdater(AdminMediator mediator, ServiceConnectionConfig connectionConfig, Binding binding, EndpointAddress address)
        {
            mMediator = mediator;
            mConnectionConfig = connectionConfig;
            mBinding = binding;
            mAddress = address;
            mAdminId = string.Format("{0}:{1}", Environment.MachineName, System.Diagnostics.Process.GetCurrentProcess().Id);

            mMediator.BoxEventAggregator.GetEvent<UserAuthenticationRequested>().Subscribe(OnUserAuthenticationRequested, ThreadOption.PublisherThread, true);

            Connect();
        }

        #region Connection

        /// <summary>
        /// The binding of the service's admin endpoint (TCP or HTTP, transport security with client
        /// certificates, as the service host opens it).
        /// </summary>
        private static Binding CreateBinding(ServiceConnectionConfig config)
        {
            switch (config.ServiceBindingConfig)
            {
                case ServiceConnectionConfig.SupportedBindingConfigs.NetTcp:
                    var tcpBinding = new NetTcpBinding(SecurityMode.Transport)
                    {
                        MaxReceivedMessageSize = int.MaxValue,
                        ReceiveTimeout = TimeSpan.MaxValue,
                        ReaderQuotas = { MaxArrayLength = int.MaxValue, MaxStringContentLength = int.MaxValue }
                    };
                    tcpBinding.Security.Transport.ClientCredentialType = TcpClientCredentialType.Certificate;
                    return tcpBinding;
                case ServiceConnectionConfig.SupportedBindingConfigs.NetHttp:
                    var httpBinding = new NetHttpBinding(BasicHttpSecurityMode.Transport)
                    {
                        MaxReceivedMessageSize = int.MaxValue,
                        ReceiveTimeout = TimeSpan.MaxValue
                    };
                    httpBinding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Certificate;
                    return httpBinding;
                default:
                    throw new NotSupportedException(config.ServiceBindingConfig.ToString());
            }
        }

        private static EndpointAddress CreateAddress(ServiceConnectionConfig config)
        {
            string uri = config.ServiceBindingConfig == ServiceConnectionConfig.SupportedBindingConfigs.NetHttp
                ? string.Format("https://{0}:{1}/{2}", config.MachineName, config.Port, typeof(IAdminClientService).Name)
                : string.Format("net.tcp://{0}:{1}/", config.MachineName, config.Port);
            return new EndpointAddress(new Uri(uri), EndpointIdentity.CreateDnsIdentity(config.DnsIdentityOverride));
        }

        /// <summary>
        /// Opens the duplex channel, announces this admin and loads the service's preferences into
        /// the mediator's StartupPreferences. False when the service can't be reached.
        /// </summary>
        private bool Connect()
        {
            lock (mConnectLock)
            {
                try
                {
                    CloseChannel();

                    var callbackContext = new InstanceContext(new AdminClientServiceCallback(mMediator));
                    mServiceFactory = new DuplexChannelFactory<IAdminClientService>(callbackContext, mBinding, mAddress);
                    if (mBinding is NetTcpBinding && ((NetTcpBinding)mBinding).Security.Mode != SecurityMode.None
                        || mBinding is NetHttpBinding)
                    {
                        SetClientCertificate(mServiceFactory);
                    }
                    mService = mServiceFactory.CreateChannel();

                    Log.Write("Connecting to the service at {0} ({1})", mAddress.Uri, mConnectionConfig == null ? null : mConnectionConfig.LogInfo());
                    WcfPreferences preferences = mService.AdminConnectWithVersion(mAdminId, AdminVersion);
                    mMediator.StartupPreferences.LoadFromWcfPreferences(preferences, null, null);
                    mStreamingPort = preferences.AtcServiceStreamingPort;
                    mStreamFactory = null;
                    Log.Write("Connected to the service: {0}", mMediator.StartupPreferences.LogInfo());
                    return true;
                }
                catch (Exception e)
                {
                    Log.Write(Log.Type.Error, "Failed to connect to the service at {0}: {1}", mAddress.Uri, e);
                    CloseChannel();
                    return false;
                }
            }
        }

        private void SetClientCertificate(ChannelFactory factory)
        {
            try
            {
                factory.Credentials.ClientCertificate.SetCertificate(System.Security.Cryptography.X509Certificates.StoreLocation.CurrentUser, System.Security.Cryptography.X509Certificates.StoreName.My, System.Security.Cryptography.X509Certificates.X509FindType.FindBySubjectName, mConnectionConfig.ClientCertSubjectName);
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Error, "Failed to access certificate on current user.  Now trying local machine: {0}", e);
                factory.Credentials.ClientCertificate.SetCertificate(System.Security.Cryptography.X509Certificates.StoreLocation.LocalMachine, System.Security.Cryptography.X509Certificates.StoreName.My, System.Security.Cryptography.X509Certificates.X509FindType.FindBySubjectName, mConnectionConfig.ClientCertSubjectName);
            }
            factory.Credentials.ServiceCertificate.Authentication.CertificateValidationMode = System.ServiceModel.Security.X509CertificateValidationMode.PeerOrChainTrust;
        }

        private void CloseChannel()
        {
            var channel = mService as ICommunicationObject;
            mService = null;
            if (channel != null)
            {
                try
                {
                    if (channel.State == CommunicationState.Opened)
                    {
                        channel.Close();
                    }
                    else
                    {
                        channel.Abort();
                    }
                }
                catch (Exception)
                {
                    channel.Abort();
                }
            }
            if (mServiceFactory != null)
            {
                mServiceFactory.Abort();
                mServiceFactory = null;
            }
        }

        /// <summary>
        /// A new channel to the streaming endpoint; the caller closes it. The streaming factory is
        /// made on first use from the port the service announced.
        /// </summary>
        public IAdminClientStreamService GetStreamChannel()
        {
            if (mStreamFactory == null)
            {
                mStreamFactory = new StreamChannelFactory<IAdminClientStreamService>(mConnectionConfig, mStreamingPort);
            }
            return mStreamFactory.GetStreamServiceChannel();
        }

        private static void CloseStreamChannel(IAdminClientStreamService channel)
        {
            var communicationObject = channel as ICommunicationObject;
            if (communicationObject == null)
            {
                return;
            }
            try
            {
                communicationObject.Close();
            }
            catch (Exception)
            {
                communicationObject.Abort();
            }
        }

        /// <summary>
        /// Checks the service connection (run on its own thread by the heartbeat timer). A lost
        /// connection is made again; ServiceReconnect (then ServiceHeartbeatSuccess) is published
        /// when that works, ServiceFailure when it doesn't.
        /// </summary>
        public void ServiceHeartbeat()
        {
            try
            {
                mService.CheckHeartBeatWithId(mAdminId);
                mMediator.BoxEventAggregator.GetEvent<ServiceHeartbeatSuccess>().Publish(null);
                return;
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Warning, "Service heartbeat failed, reconnecting: {0}", e);
            }

            if (Connect())
            {
                mMediator.BoxEventAggregator.GetEvent<ServiceReconnect>().Publish(null);
                mMediator.BoxEventAggregator.GetEvent<ServiceHeartbeatSuccess>().Publish(null);
            }
            else
            {
                mMediator.BoxEventAggregator.GetEvent<ServiceFailure>().Publish(null);
            }
        }

        public void Dispose()
        {
            mMediator.BoxEventAggregator.GetEvent<UserAuthenticationRequested>().Unsubscribe(OnUserAuthenticationRequested);
            try
            {
                if (mService != null)
                {
                    mService.AdminDisconnect(mAdminId);
                }
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Warning, "Failed to disconnect from the service: {0}", e);
            }
            CloseChannel();
        }

        private int CurrentEmployeeId
        {
            get { return mMediator.EmployeeCurrent.EmployeeCurrent.Id; }
        }

        #endregion Connection

        #region Authentication

        private void OnUserAuthenticationRequested(WcfUserAuthenticationData data)
        {
            mMediator.BoxEventAggregator.GetEvent<UserAuthenticationResult>().Publish(AuthenticateUser(data));
        }

        public UserAuthenticationResultCodes AuthenticateUser(WcfUserAuthenticationData data)
        {
            try
            {
                return mService.AuthenticateUser(data);
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Error, "Failed to authenticate {0}: {1}", data == null ? null : data.Name, e);
                return UserAuthenticationResultCodes.ExceptionThrown;
            }
        }

        #endregion Authentication

        #region Updates to the service

        public int UpdateEmployeeToService(WcfEmployee employee, bool photoChanged, int currentEmployeeId)
        {
            try
            {
                return mService.UpdateEmployee(employee, currentEmployeeId, photoChanged);
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Error, "Failed to update employee {0}: {1}", employee.LogInfo(), e);
                return -1;
            }
        }

        public void TransferTools(ToolTransferData transfer)
        {
            Log.Write("Transferring tools: {0}", transfer.LogInfo());
            mService.TransferTools(transfer.SourceEmployeeId, transfer.DestinationEmployeeId, transfer.SerialNumber, transfer.ToolId, transfer.CurrentEmployeeId);
        }

        public int UpdateWorkLocationToService(WcfLocation location)
        {
            try
            {
                return mService.UpdateLocation(location);
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Error, "Failed to update location {0}: {1}", location.Name, e);
                return -1;
            }
        }

        /// <summary>
        /// A refusal reaches the caller as the service's fault (its callers show the fault's message).
        /// </summary>
        public WcfTool UpdateInventoryToService(WcfTool tool, int employeeId)
        {
            return mService.UpdateTool(tool, employeeId);
        }

        public bool UpdateDeviceToService(WcfDeviceUpdateData device, int currentEmployeeId)
        {
            try
            {
                return mService.UpdateBox(device, currentEmployeeId);
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Error, "Failed to update device {0}: {1}", device.LogInfo(), e);
                return false;
            }
        }

        public int UpdateGroupToService(WcfGroupUpdateData group)
        {
            try
            {
                return mService.UpdateGroup(group);
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Error, "Failed to update group {0}: {1}", group.LogInfo(), e);
                return -1;
            }
        }

        public void ServiceAccessUnlock(string serialNumber)
        {
            mService.RemoveServiceAccessLock(serialNumber, CurrentEmployeeId);
        }

        public void RefreshToolsInBox(string serialNumber)
        {
            mService.RefreshToolsInBox(serialNumber);
        }

        public void InventoryRestoreDefaultsToService(string serialNumber, int employeeId)
        {
            mService.InventoryRestoreDefaults(serialNumber, employeeId);
        }

        public WcfScheduledReport UpdateScheduledReportToService(WcfScheduledReport update)
        {
            try
            {
                return mService.ScheduledReportUpdate(update, CurrentEmployeeId);
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Error, "Failed to update scheduled report: {0}", e);
                return null;
            }
        }

        public WcfStatusType UpdateStatusTypeToService(WcfStatusType update, int employeeId)
        {
            try
            {
                return mService.StatusTypeUpdate(update, employeeId);
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Error, "Failed to update status type: {0}", e);
                return null;
            }
        }

        public WcfZone UpdateZoneToService(WcfZone update, int employeeId)
        {
            try
            {
                return mService.ZoneUpdate(update, employeeId);
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Error, "Failed to update zone: {0}", e);
                return null;
            }
        }

        public WcfProfileData[] UpdateProfilesToService(WcfProfileData[] updates, int employeeId)
        {
            try
            {
                return mService.ProfilesUpdate(updates, employeeId);
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Error, "Failed to update profiles: {0}", e);
                return null;
            }
        }

        public bool RemoveProfileToService(WcfProfileData profileToRemove, WcfProfileData profileToMigrateTo, int employeeId)
        {
            try
            {
                mService.ProfileRemove(profileToRemove, profileToMigrateTo, employeeId);
                return true;
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Error, "Failed to remove profile: {0}", e);
                return false;
            }
        }

        public int AddCustomReport(WcfReport report)
        {
            try
            {
                return mService.AddCustomReport(report, CurrentEmployeeId);
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Error, "Failed to add custom report {0}: {1}", report.Name, e);
                return -1;
            }
        }

        /// <summary>
        /// The removed report's id, -1 on failure.
        /// </summary>
        public int RemoveCustomReport(int id)
        {
            try
            {
                mService.RemoveCustomReport(id, CurrentEmployeeId);
                return id;
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Error, "Failed to remove custom report {0}: {1}", id, e);
                return -1;
            }
        }

        public int UpdateLocalFileServerToService(WcfLocalFileServer server)
        {
            try
            {
                return mService.LocalFileServerUpdate(server, CurrentEmployeeId);
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Error, "Failed to update local file server: {0}", e);
                return -1;
            }
        }

        public WcfToolAlias UpdateToolAliasToService(WcfToolAlias alias)
        {
            try
            {
                return mService.RequestUpdateToolAlias(alias, CurrentEmployeeId);
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Error, "Failed to update tool alias: {0}", e);
                return null;
            }
        }

        public bool UpdateNotificationsToService(WcfNotification[] notifications)
        {
            try
            {
                mService.NotificationUpdate(notifications, CurrentEmployeeId);
                return true;
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Error, "Failed to update notifications: {0}", e);
                return false;
            }
        }

        #endregion Updates to the service

        #region Admin parameters

        /// <summary>
        /// The service takes one setting group per update.
        /// </summary>
        private bool UpdateAdminParameters(WcfAdminParameters parameters)
        {
            parameters.CurrentEmployeeId = CurrentEmployeeId;
            try
            {
                return mService.UpdateAdminParameters(parameters);
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Error, "Failed to update admin parameters: {0}", e);
                return false;
            }
        }

        public bool UpdateBannerParameters(WcfBannerData data)
        {
            return UpdateAdminParameters(new WcfAdminParameters { DeviceBannerParams = data });
        }

        public bool UpdateUserDefinedFieldTitles(WcfUserDefinedTitles data)
        {
            return UpdateAdminParameters(new WcfAdminParameters { UserDefinedFields = data });
        }

        public bool UpdateSmtpParameters(WcfSmtpParameters data)
        {
            return UpdateAdminParameters(new WcfAdminParameters { SmtpParams = data });
        }

        public bool UpdateDeviceServiceAccess(WcfDeviceServiceAccess data)
        {
            return UpdateAdminParameters(new WcfAdminParameters { DeviceServiceAccessParams = data });
        }

        public bool UpdateUserAuthentication(WcfUserAuthenticationUpdate data)
        {
            return UpdateAdminParameters(new WcfAdminParameters { UserAuthenticationParams = data });
        }

        public bool UpdateDeviceGlobalSettings(WcfDeviceGlobalConfigParams data)
        {
            return UpdateAdminParameters(new WcfAdminParameters { DeviceGlobalParams = data });
        }

        public bool UpdateIssuedToolsPastDueTimeLengthParameters(int minutes)
        {
            return UpdateAdminParameters(new WcfAdminParameters { IssuedToolPastDueTimeLength = minutes });
        }

        #endregion Admin parameters

        #region Files from the service

        /// <summary>
        /// The file as a seekable stream in memory, or null when the service has none.
        /// </summary>
        private MemoryStream PullFile(WcfFileTransferInfo info)
        {
            IAdminClientStreamService channel = null;
            try
            {
                channel = GetStreamChannel();
                using (Stream stream = channel.PullFile(info))
                {
                    if (stream == null)
                    {
                        return null;
                    }
                    var memory = new MemoryStream();
                    stream.CopyTo(memory);
                    memory.Position = 0;
                    return memory;
                }
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Error, "Failed to pull file {0}: {1}", info.LogInfo(), e);
                return null;
            }
            finally
            {
                CloseStreamChannel(channel);
            }
        }

        private ImageSource PullImage(WcfFileTransferInfo info)
        {
            MemoryStream memory = PullFile(info);
            if (memory == null || memory.Length == 0)
            {
                return null;
            }
            try
            {
                var image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = memory;
                image.EndInit();
                image.Freeze();
                return image;
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Error, "Failed to read image {0}: {1}", info.LogInfo(), e);
                return null;
            }
        }

        /// <summary>
        /// The employee's photo; the update time only tells the caller's cache apart (the service
        /// always sends the current photo).
        /// </summary>
        public ImageSource GetEmployeePhoto(int employeeId, DateTime? imageUpdateTime)
        {
            return PullImage(new WcfFileTransferInfo { Type = FileTypes.EmployeeImage, Index = employeeId });
        }

        public ImageSource GetInventoryPhoto(ToolIdentifier id, DateTime? imageUpdateTime)
        {
            return PullImage(new WcfFileTransferInfo { Type = FileTypes.ItemInventoryImage, Index = id.ToolId, DeviceSerialNumber = id.SerialNumber });
        }

        public ImageSource GetAliasPhoto(int aliasId, DateTime? imageUpdateTime)
        {
            return PullImage(new WcfFileTransferInfo { Type = FileTypes.ItemAliasImage, Index = aliasId });
        }

        /// <summary>
        /// An archived event image; reason tells why there is none.
        /// </summary>
        public System.Drawing.Bitmap GetArchiveImage(string imageName, out string reason)
        {
            reason = null;
            MemoryStream memory = PullFile(new WcfFileTransferInfo { Type = FileTypes.ArchiveImageNormal, Filename = imageName });
            if (memory == null || memory.Length == 0)
            {
                reason = Common.Resources.GUIStrings.NotAvailable;
                return null;
            }
            return new System.Drawing.Bitmap(memory);
        }

        /// <summary>
        /// The drawer's training image and its file name.
        /// </summary>
        public System.Drawing.Bitmap GetTrainingImage(string serialNumber, int drawer, out string name)
        {
            name = string.Format("{0}_{1}", serialNumber, drawer);
            MemoryStream memory = PullFile(new WcfFileTransferInfo { Type = FileTypes.TrainingImage, DeviceSerialNumber = serialNumber, Index = drawer });
            if (memory == null || memory.Length == 0)
            {
                return null;
            }
            return new System.Drawing.Bitmap(memory);
        }

        public Stream GetSoundFile(string filename, FileTypes soundType)
        {
            return PullFile(new WcfFileTransferInfo { Type = soundType, Filename = filename });
        }

        /// <summary>
        /// A custom report's definition and query, from the report's archive ("id.rdlx" and "id.xml").
        /// </summary>
        public void PullCustomReport(int id, out Stream xmlFile, out Stream rdlcFile)
        {
            xmlFile = null;
            rdlcFile = null;
            MemoryStream archive = PullFile(new WcfFileTransferInfo { Type = FileTypes.CustomReportArchive, Index = id });
            if (archive == null)
            {
                return;
            }
            using (var zip = ZipFile.Read(archive))
            {
                foreach (ZipEntry entry in zip)
                {
                    var content = new MemoryStream();
                    entry.Extract(content);
                    content.Position = 0;
                    if (string.Equals(Path.GetExtension(entry.FileName), ".rpx", StringComparison.OrdinalIgnoreCase))
                    {
                        xmlFile = content;
                    }
                    else
                    {
                        rdlcFile = content;
                    }
                }
            }
        }

        /// <summary>
        /// Saves the file at path; false when the service has none.
        /// </summary>
        public bool PullFileToPath(WcfFileTransferInfo info, string path)
        {
            MemoryStream memory = PullFile(info);
            if (memory == null)
            {
                return false;
            }
            File.WriteAllBytes(path, memory.ToArray());
            Log.Write("Saved {0} to {1}", info.LogInfo(), path);
            return true;
        }

        /// <summary>
        /// Asks a device for a zip of its files; the name the zip will have on the service (it is
        /// announced by OnRequestedFileReady), null on failure.
        /// </summary>
        public string RequestZippedFileFromBox(WcfFileTransferInfo info)
        {
            try
            {
                return mService.RequestZippedFileFromBox(info);
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Error, "Failed to request files from device {0}: {1}", info.DeviceSerialNumber, e);
                return null;
            }
        }

        public List<WcfFileTransferInfo> GetAdminFileList()
        {
            try
            {
                return mService.GetAdminFileList() ?? new List<WcfFileTransferInfo>();
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Error, "Failed to get the admin file list: {0}", e);
                return new List<WcfFileTransferInfo>();
            }
        }

        /// <summary>
        /// Saves the file in the working directory with the service's modification time.
        /// </summary>
        public void GetAdminFile(WcfFileTransferInfo file)
        {
            MemoryStream memory = PullFile(file);
            if (memory == null)
            {
                return;
            }
            string name = Path.GetFileName(file.Filename);
            File.WriteAllBytes(name, memory.ToArray());
            File.SetLastWriteTimeUtc(name, file.ModificationDateTime);
            Log.Write("Received admin file {0}", name);
        }

        /// <summary>
        /// Downloads the admin release from the service and unpacks it into Update\ (the running program's
        /// files can't be replaced): atc_admin_update.bat, which Updater.exe runs after this program exits,
        /// copies it over the admin's files.
        /// </summary>
        public bool GetSoftwareUpdate()
        {
            IAdminClientStreamService channel = null;
            try
            {
                channel = GetStreamChannel();
                var memory = new MemoryStream();
                using (Stream stream = channel.DownloadAdminUpdate())
                {
                    stream.CopyTo(memory);
                }
                memory.Position = 0;
                using (var zip = ZipFile.Read(memory))
                {
                    zip.ExtractAll("Update", ExtractExistingFileAction.OverwriteSilently);
                }
                return true;
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Error, "Failed to download the admin update: {0}", e);
                return false;
            }
            finally
            {
                CloseStreamChannel(channel);
            }
        }

        #endregion Files from the service

        #region Files to the service

        /// <summary>
        /// What the pushed stream is travels beside it, in the service's GenericContext header.
        /// </summary>
        private bool PushFile(Stream data, WcfFileTransferInfo info)
        {
            IAdminClientStreamService channel = null;
            try
            {
                channel = GetStreamChannel();
                if (data.CanSeek)
                {
                    data.Position = 0;
                }
                using (new OperationContextScope((IContextChannel)channel))
                {
                    OperationContext.Current.OutgoingMessageHeaders.Add(MessageHeader.CreateHeader(
                        Common.GenericContext<WcfFileTransferInfo>.HeaderName, Common.GenericContext<WcfFileTransferInfo>.HeaderNamespace,
                        new Common.GenericContext<WcfFileTransferInfo>(info)));
                    return channel.PushFile(data);
                }
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Error, "Failed to push file {0}: {1}", info.LogInfo(), e);
                return false;
            }
            finally
            {
                CloseStreamChannel(channel);
            }
        }

        private bool PushFile(string path, WcfFileTransferInfo info)
        {
            try
            {
                using (var stream = File.OpenRead(path))
                {
                    return PushFile(stream, info);
                }
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Error, "Failed to read {0}: {1}", path, e);
                return false;
            }
        }

        public bool UploadEmployeePhoto(int employeeId, string imageFilePath)
        {
            return PushFile(imageFilePath, new WcfFileTransferInfo { Type = FileTypes.EmployeeImage, Index = employeeId, Filename = Path.GetFileName(imageFilePath) });
        }

        public bool UploadEmployeeFingerprint(int employeeId, byte[] template)
        {
            return PushFile(new MemoryStream(template ?? new byte[0]), new WcfFileTransferInfo { Type = FileTypes.Biometrics, Index = employeeId });
        }

        public bool UploadEmployeeFace(int employeeId, byte[] template)
        {
            return PushFile(new MemoryStream(template ?? new byte[0]), new WcfFileTransferInfo { Type = FileTypes.Faces, Index = employeeId });
        }

        public bool InventoryPhotoUpload(ToolIdentifier id, string path)
        {
            return PushFile(path, new WcfFileTransferInfo { Type = FileTypes.ItemInventoryImage, Index = id.ToolId, DeviceSerialNumber = id.SerialNumber, Filename = Path.GetFileName(path) });
        }

        /// <summary>
        /// For the uploads below, whose callers learn of a failure by an exception.
        /// </summary>
        private static bool Refused(WcfFileTransferInfo info)
        {
            throw new IOException(string.Format("The service did not take the file: {0}", info.LogInfo()));
        }

        public bool PushStreamToDevice(Stream zipStream, string serialNumber)
        {
            var info = new WcfFileTransferInfo { Type = FileTypes.DeviceUpload, DeviceSerialNumber = serialNumber };
            return PushFile(zipStream, info) || Refused(info);
        }

        public bool UploadFiles(FileTypes type, SystemStreamUploadData data)
        {
            var info = new WcfFileTransferInfo { Type = type, Index = data.CurrentEmployeeId };
            return PushFile(data.StreamData, info) || Refused(info);
        }

        public bool UploadSystemFiles(SystemUploadData data)
        {
            var info = new WcfFileTransferInfo { Type = FileTypes.SystemUpload, Index = data.CurrentEmployeeId, Filename = Path.GetFileName(data.Path) };
            return PushFile(data.Path, info) || Refused(info);
        }

        /// <summary>
        /// The service installs the release named in Filename for the employee in Index.
        /// </summary>
        public bool UpdateSystemSoftware(SystemUpdateData data)
        {
            var info = new WcfFileTransferInfo { Type = FileTypes.ApplicationUpdate, Index = data.CurrentEmployeeId, Filename = data.Version };
            return PushFile(data.Path, info) || Refused(info);
        }

        #endregion Files to the service
    }
}
