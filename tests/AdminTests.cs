using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.ServiceModel;
using System.Threading;
using ATC_Admin.BusinessClasses;
using AtcDataContracts;
using AlriTra.Common;
using Common;
using Common.Resources;
using DranoRio.DisplayClasses;
using Microsoft.Practices.Composite.Presentation.Events;
using Xunit;

namespace AtcTests
{
    [CollectionDefinition("Admin working directory", DisableParallelization = true)]
    public class AdminWorkingDirectoryCollection
    {
    }

    /// <summary>
    /// 001 ATC Admin, through its non-WPF classes: the admin preferences file, the gateway to the
    /// service (AdminUpdater against a service double on 127.0.0.1, and the callback's pushes), the
    /// RFID inventory import from Excel and the employee import lines. The mediator is made without
    /// its constructor (which loads a WPF image); only the fields these jobs use are set.
    /// </summary>
    [Collection("Admin working directory")]
    public class AdminTests : IDisposable
    {
        private readonly string mOldDirectory = Directory.GetCurrentDirectory();
        private readonly string mDirectory = Path.Combine(Path.GetTempPath(), "AdminTests" + Guid.NewGuid().ToString("N"));

        public AdminTests()
        {
            Directory.CreateDirectory(mDirectory);
            Directory.SetCurrentDirectory(mDirectory);
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(mOldDirectory);
            Directory.Delete(mDirectory, true);
        }

        private static void SetField(object target, string name, object value)
        {
            typeof(AdminMediator).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }

        private static AdminMediator Mediator(int currentEmployeeId)
        {
            var mediator = (AdminMediator)FormatterServices.GetUninitializedObject(typeof(AdminMediator));
            SetField(mediator, "mBoxEventAggregator", new EventAggregator());
            SetField(mediator, "mStartupPreferences", new AtcAdminDatabase.Preferences());
            SetField(mediator, "mUserDefinedFields", new UserDefinedFieldsDisplay("Cost Center", "Owner"));
            var current = new EmployeeCurrentDisplay();
            var adminProfile = new ProfileDisplay(1, ProfileTypes.Administrator, ProfileConsts.SuperUser, new List<PermissionDisplay>());
            current.EmployeeCurrent = new EmployeeDisplay(currentEmployeeId, "Ann", "", "Admin", "", "E1", "B1", false, "ann", "", "", null, adminProfile, null, null, null, null, null);
            SetField(mediator, "mEmployeeCurrent", current);
            return mediator;
        }

        [Fact]
        public void AdminPreferencesManagerSavesAndLoadsPreferences()
        {
            var config = new ServiceConnectionConfig();
            config.LoadDefaults();
            config.MachineName = "127.0.0.1";
            config.Port = "8123";
            var preferences = new AdminPreferences
            {
                AdminLanguageSafe = Languages.French,
                LocalFileServers = @"\\files\a,\\files\b",
                ServiceConnectionConfigs = new[] { config },
                SelectedServiceConnectionConfig = config
            };

            Assert.True(AdminPreferencesManager.SaveAdminPreferences(preferences));
            AdminPreferences loaded;
            Assert.True(AdminPreferencesManager.GetAdminPreferences(out loaded));

            Assert.Equal(Languages.French, loaded.AdminLanguageSafe);
            Assert.Equal(@"\\files\a,\\files\b", loaded.LocalFileServers);
            Assert.Equal("127.0.0.1", loaded.SelectedServiceConnectionConfig.MachineName);
            Assert.Equal("8123", loaded.ServiceConnectionConfigs.Single().Port);
            Assert.Equal(ServiceConnectionConfig.SupportedBindingConfigs.NetTcp, loaded.ServiceConnectionConfigs.Single().ServiceBindingConfig);
        }

        [Fact]
        public void AdminPreferencesManagerWritesDefaultsWhenTheFileIsMissing()
        {
            AdminPreferences loaded;
            Assert.False(AdminPreferencesManager.GetAdminPreferences(out loaded));

            Assert.Equal(Languages.English, loaded.AdminLanguageSafe);
            Assert.Equal("localhost", loaded.ServiceConnectionConfigs.Single().MachineName);
            Assert.True(File.Exists("AtcAdminPreferences.xml"));
        }

        [Fact]
        public void AdminPreferencesManagerReadsTheOlderCommaSeparatedServices()
        {
            File.WriteAllText("AtcAdminPreferences.xml",
                "<?xml version=\"1.0\"?><AdminPreferences><AdminLanguage>Spanish</AdminLanguage>" +
                "<ServiceMachineNames>hostA,hostB</ServiceMachineNames><ServiceCommonNames>A,B</ServiceCommonNames>" +
                "<ServicePorts>8000,9000</ServicePorts></AdminPreferences>");

            AdminPreferences loaded;
            Assert.True(AdminPreferencesManager.GetAdminPreferences(out loaded));

            Assert.Equal(Languages.Spanish, loaded.AdminLanguageSafe);
            Assert.Equal(new[] { "hostB", "B", "9000" },
                new[] { loaded.ServiceConnectionConfigs[1].MachineName, loaded.ServiceConnectionConfigs[1].DisplayName, loaded.ServiceConnectionConfigs[1].Port });
        }

        #region Service double

        [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
        public class AdminServiceDouble : IAdminClientService
        {
            public string Version;
            public IAdminClientServiceCallback Callback;
            public WcfEmployee Employee;
            public int EmployeeCaller;
            public bool PhotoChanged;

            public WcfPreferences AdminConnectWithVersion(string adminId, string versionNumber)
            {
                Version = versionNumber;
                Callback = OperationContext.Current.GetCallbackChannel<IAdminClientServiceCallback>();
                // What the service sends: its preferences as ToWcf gives them (with its version).
                return new AtcAdminDatabase.Preferences { DatabaseServer = "dbhost", DatabaseName = "ATC", AtcServiceStreamingPort = 8124, UseServiceForDbCalls = true }.ToWcf();
            }

            public int UpdateEmployee(WcfEmployee employee, int currentEmployeeId, bool photoChanged)
            {
                if (employee.LastName == null)
                {
                    throw new FaultException("Invalid employee");
                }
                Employee = employee;
                EmployeeCaller = currentEmployeeId;
                PhotoChanged = photoChanged;
                return 42;
            }

            public UserAuthenticationResultCodes AuthenticateUser(WcfUserAuthenticationData data)
            {
                return data.Password == "right" ? UserAuthenticationResultCodes.Authenticated : UserAuthenticationResultCodes.BadNameOrPassword;
            }

            public void AdminDisconnect(string adminId) { }
            public void CheckHeartBeatWithId(string adminId) { }
            public List<WcfFileTransferInfo> GetAdminFileList() { throw new NotSupportedException(); }
            public void TransferTools(int sourceEmployeeId, int destinationEmployeeId, string serialNumber, int? toolId, int currentEmployeeId) { throw new NotSupportedException(); }
            public bool UpdateBox(WcfDeviceUpdateData data, int currentEmployeeId) { throw new NotSupportedException(); }
            public int UpdateGroup(WcfGroupUpdateData data) { throw new NotSupportedException(); }
            public void RefreshToolsInBox(string serialNumber) { throw new NotSupportedException(); }
            public string RequestZippedFileFromBox(WcfFileTransferInfo fileInfo) { throw new NotSupportedException(); }
            public WcfToolAlias RequestUpdateToolAlias(WcfToolAlias newAlias, int currentEmployeeId) { throw new NotSupportedException(); }
            public WcfTool UpdateTool(WcfTool wcfTool, int currentEmployeeId) { throw new NotSupportedException(); }
            public void RemoveServiceAccessLock(string serialNumber, int currentEmployeeId) { throw new NotSupportedException(); }
            public int LocalFileServerUpdate(WcfLocalFileServer lfs, int responsibleEmpId) { throw new NotSupportedException(); }
            public NewBoxData AssimilateBox(string computerName, int port, int language, int currentEmployeeId) { throw new NotSupportedException(); }
            public int UpdateLocation(WcfLocation location) { throw new NotSupportedException(); }
            public WcfProfileData[] ProfilesUpdate(WcfProfileData[] profileData, int responsibleEmployeeId) { throw new NotSupportedException(); }
            public void ProfileRemove(WcfProfileData profileToRemove, WcfProfileData profileToMigrateTo, int currentEmployeeId) { throw new NotSupportedException(); }
            public bool UpdateAdminParameters(WcfAdminParameters parameters) { throw new NotSupportedException(); }
            public void NotificationUpdate(WcfNotification[] notifications, int responsibleEmployeeId) { throw new NotSupportedException(); }
            public void InventoryRestoreDefaults(string serialNumber, int respEmpId) { throw new NotSupportedException(); }
            public WcfStatusType StatusTypeUpdate(WcfStatusType update, int responsibleEmployeeId) { throw new NotSupportedException(); }
            public List<WcfReport> GetReports() { throw new NotSupportedException(); }
            public int AddCustomReport(WcfReport report, int responsibleEmployeeId) { throw new NotSupportedException(); }
            public void RemoveCustomReport(int id, int responsibleEmployeeId) { throw new NotSupportedException(); }
            public WcfZone ZoneUpdate(WcfZone update, int responsibleEmployeeId) { throw new NotSupportedException(); }
            public WcfScheduledReport ScheduledReportUpdate(WcfScheduledReport update, int responsibleEmployeeId) { throw new NotSupportedException(); }
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        #endregion Service double

        [Fact]
        public void AdminUpdaterCallsTheServiceAndRepublishesItsPushes()
        {
            var service = new AdminServiceDouble();
            var address = string.Format("net.tcp://127.0.0.1:{0}/", FreePort());
            using (var host = new ServiceHost(service, new Uri(address)))
            {
                host.AddServiceEndpoint(typeof(IAdminClientService), new NetTcpBinding(SecurityMode.None), "");
                host.Open();

                var mediator = Mediator(7);
                var config = new ServiceConnectionConfig();
                config.LoadDefaults();
                var updater = new AdminUpdater(mediator, config, new NetTcpBinding(SecurityMode.None), new EndpointAddress(address));

                // Connecting announced this admin's release and loaded the service's preferences.
                Assert.Equal("8.10.2.0", service.Version);
                Assert.Equal("dbhost", mediator.StartupPreferences.DatabaseServer);
                // The version the admin's update check compares is the service's own.
                Assert.Equal("8.10.2.0", mediator.StartupPreferences.ServiceVersion);
                Assert.True(mediator.StartupPreferences.UseServiceForDbCalls);

                Assert.Equal(42, updater.UpdateEmployeeToService(new WcfEmployee { EmployeeId = -1, LastName = "Doe" }, true, 7));
                Assert.Equal("Doe", service.Employee.LastName);
                Assert.Equal(7, service.EmployeeCaller);
                Assert.True(service.PhotoChanged);

                // A refused update is reported as -1.
                Assert.Equal(-1, updater.UpdateEmployeeToService(new WcfEmployee { EmployeeId = -1 }, false, 7));

                // The login window's request is answered with the service's result.
                UserAuthenticationResultCodes? result = null;
                mediator.BoxEventAggregator.GetEvent<UserAuthenticationResult>().Subscribe(r => result = r, ThreadOption.PublisherThread, true);
                mediator.BoxEventAggregator.GetEvent<UserAuthenticationRequested>().Publish(new WcfUserAuthenticationData { Name = "ann", Password = "wrong" });
                Assert.Equal(UserAuthenticationResultCodes.BadNameOrPassword, result);

                // A push from the service comes back as the mediator's event.
                string[] online = null;
                var pushed = new ManualResetEvent(false);
                mediator.BoxEventAggregator.GetEvent<BoxesOnlineUpdated>().Subscribe(boxes => { online = boxes; pushed.Set(); }, ThreadOption.PublisherThread, true);
                service.Callback.OnBoxesOnlineUpdate(new[] { "SN1", "SN2" });
                Assert.True(pushed.WaitOne(10000));
                Assert.Equal(new[] { "SN1", "SN2" }, online);
                // A refused tool update reaches its callers as the service's fault (they show its message).
                Assert.ThrowsAny<FaultException>(() => updater.UpdateInventoryToService(new WcfTool { SerialNumber = "SN1" }, 7));
            }
        }

        private class StreamServiceDouble : IAdminClientStreamService
        {
            public object Data;
            public Stream DownloadAdminUpdate() { throw new NotSupportedException(); }
            public Stream PullFile(WcfFileTransferInfo info) { throw new NotSupportedException(); }
            public bool PushFile(Stream data) { throw new NotSupportedException(); }

            // The service writes each data set with a BinaryFormatter, as AtcSystemService.FillDbStream does.
            public Stream DbStream(DbStreamRequest data)
            {
                var stream = new MemoryStream();
                new BinaryFormatter().Serialize(stream, Data);
                stream.Position = 0;
                return stream;
            }
        }

        [Fact]
        public void ServiceDalReadsTheToolsTheServiceStreams()
        {
            var service = new StreamServiceDouble { Data = new List<WcfTool> { new WcfTool { SerialNumber = "SN1", DetectionType = DetectionTypeFlags.Rfid } } };
            var tools = new ServiceDAL(service).GetTools();
            Assert.Equal(DetectionTypeFlags.Rfid, tools.Single().DetectionType);
        }

        private string WriteSheet(List<string> headers, string[,] rows)
        {
            string file = Path.Combine(mDirectory, "tools.xlsx");
            ExcelTools.ExportToExcel("Tools", headers, rows, file);
            return file;
        }

        [Fact]
        public void RfidInventoryImportReadsTheToolsOfTheSheet()
        {
            string file = WriteSheet(
                new List<string> { GUIStrings.PartNumber, GUIStrings.ToolName, GUIStrings.SerialNumber, GUIStrings.RfidTag, GUIStrings.QuantityHeader, "Owner" },
                new[,]
                {
                    { "P-1", "Wrench", "SN1", "TAG1", "1", "Shop 2" },
                    { " P-2 ", "", "SN1", "", "3", null }
                });

            List<WcfTool> tools;
            using (var import = new RFIDInventoryImportFromExcel(file))
            {
                tools = import.Import(Mediator(5));
            }

            Assert.Equal(4, tools.Count);
            Assert.Equal(new[] { "P-1", "Wrench", "SN1", "TAG1", "Shop 2" },
                new[] { tools[0].PartNumber, tools[0].ToolName, tools[0].SerialNumber, tools[0].Tag, tools[0].UserDefinedField02 });
            Assert.Equal(DetectionTypeFlags.Rfid, tools[0].DetectionType);
            Assert.Equal(5, tools[0].IssuedTool.EmployeeId);
            // Quantity 3 adds the row three times; an empty tool name takes the part number.
            Assert.All(tools.Skip(1), t => Assert.Equal("P-2", t.ToolName));
        }

        [Fact]
        public void RfidInventoryImportRejectsASheetWithoutARequiredColumn()
        {
            string file = WriteSheet(
                new List<string> { GUIStrings.PartNumber, GUIStrings.ToolName, GUIStrings.RfidTag },
                new[,] { { "P-1", "Wrench", "TAG1" } });

            using (var import = new RFIDInventoryImportFromExcel(file))
            {
                var e = Assert.Throws<ArgumentException>(() => import.Import(Mediator(5)));
                Assert.Equal(GUIStrings.ColumnHeaderMissingRequired, e.Message);
            }
        }

        [Fact]
        public void EmployeeImportParsesTheLinesOfAFile()
        {
            DefaultProfile.AdminToolboxOnlyAccessProfile = new ProfileDisplay(3, ProfileTypes.Administrator, ProfileConsts.ToolBoxOnlyAccess, new List<PermissionDisplay>());
            File.WriteAllLines("employees.csv", new[] { "B100,E100,Doe,John,Q,Mechanic", " ,E200,Roe", "B300,E300" });
            var lines = File.ReadAllLines("employees.csv");

            var first = EmployeeCsvImport.ParseLine(lines[0]);
            Assert.Equal(new[] { "B100", "E100", "E100", "Doe", "John", "Q", "Mechanic" },
                new[] { first.BadgeNumber, first.EmployeeNumber, first.UserName, first.LastName, first.FirstName, first.MiddleInitial, first.Title });
            Assert.Equal(-1, first.EmployeeId);
            Assert.Equal(3, first.AdminProfileId);

            var second = EmployeeCsvImport.ParseLine(lines[1]);
            Assert.Null(second.BadgeNumber);
            Assert.Equal("", second.FirstName);

            // Fewer than three fields ends the import.
            Assert.Throws<IndexOutOfRangeException>(() => EmployeeCsvImport.ParseLine(lines[2]));
        }

        [Fact]
        public void ZonePushedInactiveIsRemovedFromTheAdminsZones()
        {
            var mediator = Mediator(1);
            mediator.mUpdateLock = new object();
            SetField(mediator, "mZoneUpdateQueue", new Queue<WcfZone>());
            SetField(mediator, "mZonesInSystemDisplay", new RangeObservableCollection<ZoneDisplay>());

            mediator.UpdateZone(new WcfZone { Id = 4, Name = "North", Description = "", Active = true });
            Assert.Equal("North", mediator.ZoneGet(4).Name);

            // The service answers and broadcasts a delete as the zone with Active false.
            mediator.UpdateZone(new WcfZone { Id = 4, Name = "North", Description = "", Active = false });
            Assert.Null(mediator.ZoneGet(4));
        }

        [Fact]
        public void DeactivatingOneOfTwoQueuedDevicesRefreshesTheDeactivationViews()
        {
            var mediator = Mediator(1);
            mediator.mUpdateLock = new object();
            mediator.StartupPreferences.UseServiceForDbCalls = true;
            DefaultProfile.NoAccessProfile = new ProfileDisplay(2, ProfileTypes.Box, "No Access", new List<PermissionDisplay>());
            // The mediator's collections and queues, which its constructor would make.
            foreach (var field in typeof(AdminMediator).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
                if (field.GetValue(mediator) == null && field.FieldType.IsGenericType && field.FieldType.GetConstructor(Type.EmptyTypes) != null)
                    field.SetValue(mediator, Activator.CreateInstance(field.FieldType));
            Func<string, bool, WcfDeviceUpdateData> update = (serial, deactivated) => new WcfDeviceUpdateData
            {
                Device = new WcfDevice(new BoxConfigurationData { AuditImages = ImageStorageOptions.StoreAll.ToString(), Language = Languages.English.ToString() }, serial, serial, serial, "8.10.2.0", null, null, "", DeviceHardwareTypes.Toolbox, null, null, deactivated),
                GroupIds = new int[0], LocationIds = new int[0], BoxEmployeeProfiles = new WcfEmployeeProfiles[0]
            };
            mediator.DeviceUpdated(update("SN1", false));
            mediator.DeviceUpdated(update("SN2", false));

            var refreshes = new List<ViewRefreshTarget>();
            mediator.BoxEventAggregator.GetEvent<ViewRefreshForUpdate>().Subscribe(refreshes.Add, ThreadOption.PublisherThread, true);
            // Both updates are queued, then drained in one pass; only the first deactivates.
            mediator.mQueueCallback = true;
            mediator.DeviceUpdated(update("SN1", true));
            mediator.DeviceUpdated(update("SN2", false));
            mediator.mQueueCallback = false;
            mediator.DeviceUpdated(null);

            Assert.Equal(new[] { ViewRefreshTarget.DeviceDeactivatedChange }, refreshes.ToArray());
        }
    }
}
