using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using AlriTra.Common;
using AtcDataContracts;
using DranoRio;
using DranoRio.DisplayClasses;
using Xunit;

namespace AtcTests
{
    /// <summary>
    /// 005 AtcDataContracts and 002 DranoRio: display classes edited and converted to their
    /// contracts, the combined device profile, notification event ids, report filters, and the
    /// contracts on the wire.
    /// </summary>
    public class DataContractsAndDisplayTests
    {
        private static BoxConfigurationData Config()
        {
            return new BoxConfigurationData
            {
                AuditImages = ImageStorageOptions.StoreAll.ToString(),
                Language = Languages.French.ToString(),
                InactivityTimeoutSeconds = 120,
                DrawerOpenTimeoutSeconds = 0,
                BoxAuditDrawerConfirm = true,
                ImageQuality = 75,
                LogOutWarningOptions = (int)LogOutWarningOptions.AllLogout,
                LocalFileServer = new WcfLocalFileServer { Id = 3, ServerPath = @"\\files\atc", Notes = "n" },
                BannerData = new WcfBannerData { UseToolboxBanner = true, ToolboxBannerText = "Hello" }
            };
        }

        [Fact]
        public void DeviceConfigEditedThroughCopyReachesContractAndBack()
        {
            var lfs = new LocalFileServerDisplay(3, @"\\files\atc", "n");
            var config = new DeviceConfigDisplay(Config(), lfs);
            Assert.Equal(DrawerOpenTimeoutBehavior.AlwaysOpen, config.DrawerOpenTimeoutBehavior);

            var copy = (DeviceConfigDisplay)config.GetEditCopy();
            copy.DrawerOpenTimeout = 45;
            copy.DrawerOpenTimeoutBehavior = DrawerOpenTimeoutBehavior.AutoLock;
            Assert.True(copy.IsChanged);
            config.Update(copy);
            config.DoneWithEdits();

            var wcf = config.ToWcf();
            Assert.Equal(45, wcf.DrawerOpenTimeoutSeconds);
            Assert.True(wcf.DrawerOpenLegacy);
            Assert.Equal(120, wcf.InactivityTimeoutSeconds);
            Assert.Equal("French", wcf.Language);
            Assert.True(wcf.BoxAuditDrawerConfirm);
            Assert.False(wcf.BoxAuditIssuedToolConfirm);
            Assert.Equal((int)LogOutWarningOptions.AllLogout, wcf.LogOutWarningOptions);
            Assert.Equal(@"\\files\atc", wcf.LocalFileServer.ServerPath);

            var back = new DeviceConfigDisplay(wcf, lfs);
            Assert.Equal(DrawerOpenTimeoutBehavior.AutoLock, back.DrawerOpenTimeoutBehavior);
            Assert.Equal(45, back.DrawerOpenTimeout);
            Assert.Equal(Languages.French, back.Language);
            Assert.Equal(BoxAuditConfirmOptions.DrawerOpenOnly, back.BoxAuditConfirmSettings);
        }

        [Fact]
        public void CombinedProfileMergesDeviceAndGroupAccessAndAdminsGetAdministrator()
        {
            var allTasks = Enum.GetValues(typeof(BoxProfileTasks)).Cast<BoxProfileTasks>().ToList();
            Func<string, BoxProfileTasks[], ProfileDisplay> deviceProfile = (name, granted) =>
                new ProfileDisplay(10 + name.Length, ProfileTypes.Device, name,
                    allTasks.Select(t => new PermissionDisplay((int)t, granted.Contains(t))).ToList());
            DefaultProfile.NoAccessProfile = deviceProfile("No Access", new BoxProfileTasks[0]);
            DefaultProfile.AdministratorProfile = deviceProfile("Administrator", allTasks.ToArray());
            var viewer = deviceProfile("Viewer", new[] { BoxProfileTasks.ViewInfo });
            var editor = deviceProfile("ToolEditor", new[] { BoxProfileTasks.ChangeToolInfo });
            var plainAdminProfile = new ProfileDisplay(20, ProfileTypes.Admin, "Plain", new List<PermissionDisplay>());
            var fullAdminProfile = new ProfileDisplay(21, ProfileTypes.Admin, "Full",
                new List<PermissionDisplay> { new PermissionDisplay((int)AdminProfileTasks.FullBoxAccess, true) });

            var current = new EmployeeCurrentDisplay();
            var employee = new EmployeeDisplay(7, "Ann", null, "Smith", null, "E7", "B7", false, "ann", null, null, null,
                plainAdminProfile, null, null, null, null, null);
            current.EmployeeCurrent = employee;
            var config = new DeviceConfigDisplay(Config(), null);
            var group = new GroupDisplay(4, false, "Line 1", config, current, true, null);
            var device = new DeviceDisplay("SN1", false, "Box", "B-1", null, null, false, null,
                DeviceHardwareTypes.Toolbox, "8.10.2.0", config, current, null, null);
            device.EmployeeAccess = new List<EmployeeProfileDisplay> { new EmployeeProfileDisplay(employee, viewer) };
            device.GroupMemberships = new List<GroupDisplay> { group };
            group.EmployeeAccess = new List<EmployeeProfileDisplay> { new EmployeeProfileDisplay(employee, editor) };

            var combined = device.GetCombinedProfile(current);
            Assert.Equal(-1, combined.Id);
            Assert.True(combined.GetPermission(BoxProfileTasks.ViewInfo));
            Assert.True(combined.GetPermission(BoxProfileTasks.ChangeToolInfo));
            Assert.False(combined.GetPermission(BoxProfileTasks.PerformBoxMaintenance));
            Assert.False(viewer.GetPermission(BoxProfileTasks.ChangeToolInfo));

            employee.AdminProfile = fullAdminProfile;
            Assert.Same(DefaultProfile.AdministratorProfile, device.GetCombinedProfile(current));
        }

        [Fact]
        public void ZoneAdminGetsAdministratorRightsOnItemsOfTheirZone()
        {
            var allTasks = Enum.GetValues(typeof(BoxProfileTasks)).Cast<BoxProfileTasks>().ToList();
            DefaultProfile.NoAccessProfile = new ProfileDisplay(11, ProfileTypes.Device, "No Access", allTasks.Select(t => new PermissionDisplay((int)t, false)).ToList());
            DefaultProfile.AdministratorProfile = new ProfileDisplay(12, ProfileTypes.Device, "Administrator", allTasks.Select(t => new PermissionDisplay((int)t, true)).ToList());
            var zone = new ZoneDisplay(2, "Hangar 2", null);
            var zoneAdmin = new ProfileDisplay(22, ProfileTypes.Admin, "Zone",
                new List<PermissionDisplay> { new PermissionDisplay((int)AdminProfileTasks.ZoneAdmin, true) });
            var current = new EmployeeCurrentDisplay();
            current.EmployeeCurrent = new EmployeeDisplay(8, "Bo", null, "Lee", null, "E8", "B8", false, "bo", null, null, null,
                zoneAdmin, null, null, null, zone, null);
            var config = new DeviceConfigDisplay(Config(), null);

            var device = new DeviceDisplay("SN2", false, "Box", "B-2", null, null, false, null,
                DeviceHardwareTypes.Toolbox, "8.10.2.0", config, current, null, zone);
            Assert.True(device.CanUserChangeInfo);
            Assert.True(((DeviceDisplay)device.GetEditCopy()).CanUserChangePermissions);
            Assert.True(new GroupDisplay(5, false, "Line 2", config, current, true, zone).CanUserChangeInfo);
        }

        private static InventoryDisplay Tool(InventoryAliasDisplay alias, ObservableCollection<InventoryStatusDisplay> statuses)
        {
            return new InventoryDisplay(1, 2, null, null, DetectionTypeFlags.CameraSystem, "Wrench", "Wrench", "PN-1", "PN-1", null, null, null, null, null, null,
                null, null, false, null, null, null, false, alias, statuses, null);
        }

        [Fact]
        public void ServerUpdatesReachTheEditCopyWithoutChangingTheOriginal()
        {
            var alias = new InventoryAliasDisplay(5, "Wrench", "PN-5", false, null);
            alias.InitializeAssociations(new List<InventoryDisplay>(), new List<string> { "D1" }, false);
            var aliasCopy = (InventoryAliasDisplay)alias.GetEditCopy();
            var aliasUpdate = new InventoryAliasDisplay(5, "Wrench", "PN-5", false, null);
            aliasUpdate.InitializeAssociations(new List<InventoryDisplay>(), new List<string> { "D1", "D2" }, false);
            alias.Update(aliasUpdate);
            aliasCopy.DefaultPartNumbersAssigned.Add("D3");   // edited in the copy, then cancelled
            Assert.Equal(new[] { "D1", "D2" }, alias.DefaultPartNumbersAssigned);

            // A tool without statuses takes a server update that brings statuses and an alias.
            var tool = Tool(null, null);
            var toolCopy = (InventoryDisplay)tool.GetEditCopy();
            var status = new InventoryStatusDisplay(new StatusTypeDisplay((LocalizedStringDisplay)null), null, new DateTime(2026, 1, 2));
            tool.Update(Tool(alias, new ObservableCollection<InventoryStatusDisplay> { status }));
            Assert.Same(status, toolCopy.Statuses.Single());
            Assert.Same(alias, toolCopy.AliasAssigned);
            Assert.Null(Tool(null, null).ToWcf().Statuses);
        }

        [Fact]
        public void NotificationEventsAndStatusIdsConvertBothWays()
        {
            for (int id = 1; id <= 16; id++)
            {
                NotificationEvents evt = NotificationSupport.ConvertStatusTypeIdToEvent(id);
                Assert.Equal(id, NotificationSupport.ConvertEventToStatusTypeId(evt));
            }
            Assert.Equal(NotificationEvents.BoxOfflineStatus, NotificationSupport.ConvertStatusTypeIdToEvent(15));
            Assert.Throws<ArgumentOutOfRangeException>(() => NotificationSupport.ConvertStatusTypeIdToEvent(17));
        }

        [Fact]
        public void FilterTextAndScheduledReportFiltersFollowTheIntervalMode()
        {
            var filter = new FilterSelectDisplay(null, null, "PN-9", 2, null, null, ReportIntervalOptions.BackwardLooking,
                TimeSpan.FromMinutes(2190.5), TimeSpanType.FixedTime, null, null, LogActions.ToolIssued, "WO-1", null, null, null);

            string text = filter.GetFilterDisplayString(false);
            Assert.Contains("PN-9", text);
            Assert.Contains("WO-1", text);
            Assert.Contains(" 1 ", text);   // 1 day, 12 hours, 30 minutes
            Assert.False(text.EndsWith(", "));

            var wcf = new WcfScheduledReport();
            filter.AddFilterDataToWcf(wcf);
            Assert.Equal("PN-9", wcf.PartNumberFilter);
            Assert.Equal(2, wcf.DrawerFilter);
            Assert.Equal((int)LogActions.ToolIssued, wcf.LogActionFilter);
            Assert.Equal(2190, wcf.TimeRangeMinutes);
            Assert.Equal((int)TimeSpanType.FixedTime, wcf.TimeRangeType);
            Assert.Null(wcf.SerialNumberFilter);

            var scheduled = new DateTime(2026, 3, 10, 8, 0, 0);
            Assert.Equal(scheduled.AddMinutes(-2190), wcf.CalculateDurationDate(scheduled, false));

            // Since the last run: a Monday/Thursday schedule looks back from Tuesday to Monday.
            wcf.TimeRangeType = (int)TimeSpanType.TimeSinceLastReport;
            wcf.DayCode = (int)(DaysOfWeek.Monday | DaysOfWeek.Thursday);
            Assert.Equal(new DateTime(2026, 3, 9, 8, 0, 0), wcf.CalculateDurationDate(scheduled, false));
            Assert.Equal(new DateTime(2026, 3, 12, 8, 0, 0), wcf.CalculateDurationDate(scheduled, true));

            var snapshot = new FilterSelectDisplay(ReportIntervalOptions.Snapshot) { Interval = TimeSpan.FromHours(1) };
            snapshot.AddFilterDataToWcf(wcf);
            Assert.Null(wcf.TimeRangeMinutes);
            Assert.Null(wcf.TimeRangeType);
        }

        [Fact]
        public void DefaultStatusTypesAreUniqueAmongThemselves()
        {
            var defaults = Enumerable.Range(StatusTypeConsts.IdMin, (int)ToolState.REPLACEMENT_REQUESTED).Select(StatusTypeConsts.GetDefault).ToArray();
            Assert.Empty(defaults.Where(d => !d.IsUnique(defaults)).Select(d => (ToolState)d.Id));
        }

        private static T RoundTrip<T>(T value, out string xml)
        {
            var serializer = new DataContractSerializer(typeof(T));
            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, value);
                xml = Encoding.UTF8.GetString(stream.ToArray());
                stream.Position = 0;
                return (T)serializer.ReadObject(stream);
            }
        }

        [Fact]
        public void ContractsSurviveTheDataContractSerializer()
        {
            var update = new WcfDeviceUpdateData
            {
                Device = new WcfDevice(Config(), "SN1", "Box", "B-1", "8.10.2.0", 7, new DateTime(2026, 5, 1), "notes",
                    DeviceHardwareTypes.Locker, 4, 2, false),
                BoxEmployeeProfiles = new[] { new WcfEmployeeProfiles(7, 12) },
                GroupIds = new[] { 4 },
                LocationIds = new int[0],
                ForceInventoryUpdate = true
            };
            string xml;
            var back = RoundTrip(update, out xml);
            Assert.Equal("SN1", back.Device.SerialNumber);
            Assert.Equal(DeviceHardwareTypes.Locker, back.Device.DeviceHardware);
            Assert.Equal(4, back.Device.InheritedGroupId);
            Assert.Equal(@"\\files\atc", back.Device.BoxConfiguration.LocalFileServer.ServerPath);
            Assert.Equal("Hello", back.Device.BoxConfiguration.BannerData.ToolboxBannerText);
            Assert.Equal(12, back.BoxEmployeeProfiles.Single().ProfileId);
            Assert.True(back.ForceInventoryUpdate);

            var fault = RoundTrip(new AtcFault(ExceptionTypes.FileDoesNotExist) { Message = "File does not exist" }, out xml);
            Assert.Equal(ExceptionTypes.FileDoesNotExist, fault.Fault);
            Assert.Contains("File does not exist", fault.GetErrorForLog());
            // the service's join faults arrive as the codes the kiosk's Assimilator explains
            Assert.Equal(new[] { ExceptionTypes.InvalidCredentials, ExceptionTypes.InsufficientPermission, ExceptionTypes.DatabaseError },
                new[] { ExceptionTypes.InvalidCredential, ExceptionTypes.InsufficientPrivileges, ExceptionTypes.DatabaseFailure }.Select(f => RoundTrip(new AtcFault(f), out xml).Fault).ToArray());

            // The short wire names stay on the wire.
            var names = RoundTrip(new WcfToolOriginalPartNumbers { PartNumber = "P1", OriginalPartNumber = "P0" }, out xml);
            Assert.Contains("<T_O_P", xml);
            Assert.Equal("P0", names.OriginalPartNumber);
        }
        private class FakeBiometricWindows : IBiometricWindows
        {
            public readonly List<string> Shown = new List<string>();
            public BiometricsResult SetupVerification(BiometricTypes type)
            {
                return type == BiometricTypes.Fingerprint ? BiometricsResult.HardwareError : BiometricsResult.OK;
            }
            public BiometricsResult SetupEnrollment(BiometricTypes type) { return BiometricsResult.OK; }
            public void ShowLogin(BiometricTypes type, string templateFilePath, Action<BiometricsResult> callback)
            {
                Shown.Add(type + ":" + templateFilePath);
                callback(BiometricsResult.Failed);
            }
            public void ShowEnrollment(BiometricTypes type, Action<byte[], int> callback)
            {
                Shown.Add(type.ToString());
                callback(null, 0);
            }
        }

        [Fact]
        public void BiometricLoginUsesOnlyMethodsTheRegisteredWindowsCanServe()
        {
            var windows = new FakeBiometricWindows();
            BiometricsGui.Windows = windows;
            try
            {
                var gui = new BiometricsGui();
                gui.Initialize(false);
                Assert.False(gui.FingerprintScannerAvailable);
                Assert.True(gui.FacialRecognitionAvailable);

                var results = new List<BiometricsResult>();
                gui.BiometricLogin(BiometricTypes.Fingerprint, "print.dat", results.Add);
                gui.BiometricLogin(BiometricTypes.FacialRecognition, "face.dat", results.Add);
                Assert.Equal(new List<BiometricsResult> { BiometricsResult.HardwareError, BiometricsResult.Failed }, results);
                Assert.Equal(new[] { "FacialRecognition:face.dat" }, windows.Shown);

                // An enrolment closed without a template reports Canceled, and the method stays usable.
                byte[] template = new byte[1];
                gui.GetEnrollmentTemplate(BiometricTypes.FacialRecognition, (t, q) => template = t);
                Assert.Null(template);
                Assert.Equal(BiometricsResult.Canceled, gui.FacialRecognitionStatus);
                Assert.True(gui.FacialRecognitionAvailable);
            }
            finally
            {
                BiometricsGui.Windows = null;
            }
        }
    }
}
