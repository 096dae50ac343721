using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using AlriTra.Common;
using ATCGUI;
using ATCGUI.BusinessClasses;
using ATCGUI.BusinessClasses.Logout;
using AtcDataContracts;
using DranoRio;
using Xunit;

namespace AtcTests
{
    /// <summary>
    /// 006 ATCGUI (kiosk), through its non-WPF classes: the tool monitor's take/return rules on
    /// detection reports, the logout chain, the alerts list and the Assimilator's join against a
    /// service stand-in. The mediator is created without a main window (no WPF, no hardware).
    /// </summary>
    public class KioskTests
    {
        /// <summary>
        /// The mediator of a kiosk without a screen. Without a synchronization context on the test's
        /// thread, the UI-thread subscribers run as the events are published.
        /// </summary>
        private static MediatorGUI NewMediator()
        {
            SynchronizationContext.SetSynchronizationContext(null);
            return new MediatorGUI(null);
        }

        private static BoxToolDisplay Tool(int id, int pocket, string partNumber, int employeeId, int? colorTag = null)
        {
            return new BoxToolDisplay { ToolId = id, PocketId = pocket, PartNumber = partNumber, Drawer = 1, EmployeeId = employeeId, ColorTag = colorTag };
        }

        private static PocketDetectionData Seen(int pocket, DetectedState state, int? colorTag = null)
        {
            return new PocketDetectionData { PocketId = pocket, State = state, ColorTag = colorTag };
        }

        private static void Detect(List<PocketTransactionData> pockets, params PocketDetectionData[] seen)
        {
            var byPartNumber = pockets.GroupBy(p => p.PartNumberCached).ToDictionary(g => g.Key, g => g.ToList());
            ToolMonitorColorado.Detect(pockets, seen.ToDictionary(s => s.PocketId), byPartNumber);
        }

        [Fact]
        public void ToolTakenFromItsPocketIsIssuedAndAnUntaggedReturnAwaitsConfirmation()
        {
            var taken = new PocketTransactionData(Tool(1, 10, "W-10", BoxTool.AnonymousEmployee));
            var returned = new PocketTransactionData(Tool(2, 11, "W-11", 42));
            var pockets = new List<PocketTransactionData> { taken, returned };

            Detect(pockets, Seen(10, DetectedState.Correct_Unsecured), Seen(11, DetectedState.Correct_No_Source_Detected));

            Assert.True(taken.Issued && taken.Confirmed && !taken.Wrong);
            // The tool came back into a pocket that was out: returned, but whose tool it is must
            // still be settled (Confirmed false).
            Assert.False(returned.Issued);
            Assert.False(returned.Confirmed);
        }

        [Fact]
        public void TaggedToolSeenInAnotherPocketOfItsPartNumberSwapsPocketsWithIt()
        {
            var a = new PocketTransactionData(Tool(1, 10, "W-10", 42, colorTag: 0x11));
            var b = new PocketTransactionData(Tool(2, 20, "W-10", BoxTool.AnonymousEmployee, colorTag: 0x22));
            var pockets = new List<PocketTransactionData> { a, b };

            // Tool 2's tag is seen in pocket 10; pocket 20 is empty.
            Detect(pockets, Seen(10, DetectedState.Correct_No_Source_Detected, 0x22), Seen(20, DetectedState.Correct_Unsecured));

            Assert.Equal(2, a.ToolInPocket.ToolId);
            Assert.False(a.Issued);
            Assert.True(a.Confirmed);
            Assert.Equal(1, b.ToolInPocket.ToolId);
            Assert.True(b.Issued);
        }

        [Fact]
        public void TagMatchingNoToolOfThePartNumberMarksThePocketWrong()
        {
            var pocket = new PocketTransactionData(Tool(1, 10, "W-10", BoxTool.AnonymousEmployee, colorTag: 0x11));

            Detect(new List<PocketTransactionData> { pocket }, Seen(10, DetectedState.Correct_No_Source_Detected, 0x99));

            Assert.True(pocket.Issued);
            Assert.True(pocket.Wrong);
        }

        [Fact]
        public void ToolsOnAPalletThatIsOutAreOutWithIt()
        {
            var pallet = new PalletAndListOfChildren(new PocketTransactionData(Tool(1, 10, "P-1", BoxTool.AnonymousEmployee)));
            pallet.ChildrenPocketIds.Add(11);
            var seen = new Dictionary<int, PocketDetectionData>
            {
                { 10, Seen(10, DetectedState.MissingToolOrCover) },
                { 11, Seen(11, DetectedState.Correct_No_Source_Detected) },
            };

            ToolMonitorColorado.PreProcessPalletInfo(new List<PalletAndListOfChildren> { pallet }, seen);

            Assert.Equal(DetectedState.Correct_Unsecured, seen[11].State);
        }

        [Fact]
        public void LogoutCompletesOnlyOnceImagesAreUploadedAndToolsResolved()
        {
            var mediator = NewMediator();
            using (var logout = new LogOutManagerBox(mediator))
            {
                int completed = 0;
                mediator.BoxEventAggregator.GetEvent<MediatorLogoutComplete>().Subscribe(r => completed++, true);

                mediator.BoxEventAggregator.GetEvent<GhostToolCheckInSummary>().Publish(new int[0]);
                Assert.Equal(0, completed);
                mediator.BoxEventAggregator.GetEvent<MiddlewareAuditImagesUploaded>().Publish(new object());
                Assert.Equal(1, completed);

                // The flags were cleared: a second upload alone does not complete another logout.
                mediator.BoxEventAggregator.GetEvent<MiddlewareAuditImagesUploaded>().Publish(new object());
                Assert.Equal(1, completed);
            }
        }

        [Fact]
        public void ImagesUploadedDuringAnAuditFinishTheAuditNotALogout()
        {
            var mediator = NewMediator();
            mediator.AuditingBox = true;
            using (var logout = new LogOutManagerBox(mediator))
            {
                int auditDone = 0, logoutDone = 0;
                mediator.BoxEventAggregator.GetEvent<MediatorAuditImageTransferComplete>().Subscribe(o => auditDone++, true);
                mediator.BoxEventAggregator.GetEvent<MediatorLogoutComplete>().Subscribe(r => logoutDone++, true);

                mediator.BoxEventAggregator.GetEvent<MiddlewareAuditImagesUploaded>().Publish(new object());
                mediator.BoxEventAggregator.GetEvent<GhostToolCheckInSummary>().Publish(new int[0]);

                Assert.Equal(1, auditDone);
                Assert.Equal(0, logoutDone);
            }
        }

        [Fact]
        public void LockConfirmedByTheMiddlewareReportsTheBoxSecured()
        {
            var mediator = NewMediator();
            using (var logout = new LogOutManagerBox(mediator))
            {
                var secured = new List<bool>();
                mediator.BoxEventAggregator.GetEvent<BoxSecuredResult>().Subscribe(b => secured.Add(b), true);

                // The camera middleware answers a lock with Success.
                mediator.BoxEventAggregator.GetEvent<MediatorLockCmdResponse>().Publish(new MsgResponse { Value = ReturnValue.Success, Description = "Box locked" });

                Assert.Equal(new[] { true }, secured);
            }
        }

        [Fact]
        public void LogoutWaitingOnAnOpenDrawerLocksOnceThePcbReportsTheDrawersClosed()
        {
            var mediator = NewMediator();
            using (var logout = new LogOutManagerBox(mediator))
            {
                var locked = new ManualResetEvent(false);
                mediator.MediatorRequestLockOfBox += (s, e) => locked.Set();
                mediator.UserLoggingOut = true;
                var boxState = mediator.BoxEventAggregator.GetEvent<MediatorBoxStateChanged>();

                boxState.Publish(new BoxStateMsg { State = BoxState.Drawer2 });
                Assert.False(locked.WaitOne(1500));

                // The state the PCB sends when the last drawer shuts.
                boxState.Publish(new BoxStateMsg { State = BoxState.DrawersClosed });
                Assert.True(locked.WaitOne(5000));
            }
        }

        [Fact]
        public void LogoutWithNobodyLoggedInDoesNothing()
        {
            var mediator = NewMediator();
            using (var logout = new LogOutManagerBox(mediator))
            {
                int started = 0;
                mediator.BoxEventAggregator.GetEvent<MediatorUserLoggingOut>().Subscribe(o => started++, true);

                mediator.LogOutUser(false, forceLogOut: true);

                Assert.Equal(0, started);
                Assert.False(mediator.UserLoggingOut);
            }
        }

        [Fact]
        public void CribLoginEndsLoggedInThoughNoLockHardwareAnswersTheUnlock()
        {
            var mediator = NewMediator();
            // What Initialize reads from the database and the badge scan finds there.
            typeof(MediatorGUI).GetProperty("HardwareType").GetSetMethod(true).Invoke(mediator, new object[] { DeviceHardwareTypes.Tool_Crib });
            var employee = new ATCGUI.BusinessClasses.Employee { EmployeeId = 7, EmployeeName = "Crib user" };
            typeof(MediatorGUI).GetProperty("PendingEmployee").GetSetMethod(true).Invoke(mediator, new object[] { employee });

            // The work location screen's last step.
            mediator.UnlockBox(true);

            Assert.True(mediator.UserLoggedIn);
            Assert.Same(employee, mediator.CurrentEmployee);
        }

        [Fact]
        public void AlertUpdatesAddRefreshAndRemoveOneEntryPerTypeAndIndex()
        {
            var mediator = NewMediator();
            using (var alerts = new AlertsManager(mediator))
            {
                var update = mediator.BoxEventAggregator.GetEvent<UpdateAlertStatus>();
                update.Publish(new AlertGeneralUpdate { Type = AlertTypes.ExternalDuplicateColorTag, Index = 7, Action = AlertUpdateAction.CreateIfNotExists, ToolId = 7, PartNumber = "W-7", EmployeeName = "A" });
                update.Publish(new AlertGeneralUpdate { Type = AlertTypes.ExternalDuplicateColorTag, Index = 7, Action = AlertUpdateAction.CreateIfNotExists, EmployeeName = "B" });
                Assert.Equal("A", Assert.Single(mediator.SystemAlerts).EmployeeName);

                update.Publish(new AlertGeneralUpdate { Type = AlertTypes.ExternalDuplicateColorTag, Index = 7, Action = AlertUpdateAction.CreateOrUpdateIfExists, EmployeeId = 3, EmployeeName = "B" });
                AlertItem alert = Assert.Single(mediator.SystemAlerts);
                Assert.Equal("B", alert.EmployeeName);
                Assert.Contains("W-7", alert.Description);

                update.Publish(new AlertGeneralUpdate { Type = AlertTypes.ExternalDuplicateColorTag, Index = 8, Action = AlertUpdateAction.Remove });
                Assert.Single(mediator.SystemAlerts);
                update.Publish(new AlertGeneralUpdate { Type = AlertTypes.ExternalDuplicateColorTag, Index = 7, Action = AlertUpdateAction.Remove });
                Assert.Empty(mediator.SystemAlerts);
            }
        }

        [Fact]
        public void CameraAuditMarksTheDrawersAndHearsOfEachDrawerScannedDuringIt()
        {
            var mediator = NewMediator();
            var events = mediator.BoxEventAggregator;
            int marked = 0, bad = 0;
            var good = new List<int>();
            events.GetEvent<MediatorDrawersMarkedForAudit>().Subscribe(o => marked++, true);
            events.GetEvent<MediatorDrawerGoodScanDuringAudit>().Subscribe(d => good.Add(d), true);
            events.GetEvent<MediatorDrawerBadScanDuringAudit>().Subscribe(o => bad++, true);
            var scan = new DrawerToolDetectionStates { toolStates = new Dictionary<int, PocketDetectionData>() };

            // Outside an audit a drawer scan is no news for the audit.
            scan.drawer = 2;
            events.GetEvent<MediatorToolDetectionStates>().Publish(scan);

            mediator.AuditingBox = true;
            events.GetEvent<MediatorMarkDrawersForAudit>().Publish(null);
            scan.drawer = 3;
            events.GetEvent<MediatorToolDetectionStates>().Publish(scan);
            events.GetEvent<MediatorIncompleteDrawerScan>().Publish(new BadDrawerScanPayload { Drawer = 4, Value = ReturnValue.Error, Description = "closed too fast" });

            Assert.Equal(1, marked);
            Assert.Equal(new[] { 3 }, good);
            Assert.Equal(1, bad);
        }

        // ---- joining a service ----

        /// <summary>
        /// The box side of the join as the test sees it: a drawer inventory and the remaps applied.
        /// </summary>
        private class BoxCommands : IAssimilatorCommands
        {
            public readonly List<Tuple<int, int>> Remapped = new List<Tuple<int, int>>();
            public int RemapDrawer = -1;
            public bool PreparedForSync;

            public void UpdateBoxConfigurationData(AtcBoxEntities context, UpdateBoxData boxData) { }
            public void UpdateEmployeesAndProfilesToDb(WcfDeviceEmployee[] employees) { }
            public void RemapInventoryIds(List<Tuple<int, int>> remaps, int drawer) { Remapped.AddRange(remaps); RemapDrawer = drawer; }
            public WcfTool[] GetInventoryListForDrawer(int drawer)
            {
                int id = Remapped.Count > 0 && drawer == 3 ? 105 : 5;
                return drawer == 3 ? new[] { new WcfTool { ToolId = id, Drawer = 3, PartNumber = "W-5" } } : new WcfTool[0];
            }
            public void TriggerUpdateRestart() { }
            public void UpdateFileSyncTimeStamp(DateTime newTimeStamp, List<FileTransferRequest> filesToSync) { }
            public string DbConnection { get { return null; } }
            public void ToolsStatusPrepareForServiceSync() { PreparedForSync = true; }
            public void NegateColorTag(int originalId) { }
        }

        /// <summary>
        /// The service: answers the join on the channel and through the Assimilator's callbacks,
        /// and remaps or refuses drawer 3's inventory as the test sets.
        /// </summary>
        private class ServiceStandIn : IDeviceService, IChannel
        {
            public Assimilator Assimilator;
            public bool RejectBox;
            public WcfRemap[] Drawer3Remaps = new WcfRemap[0];
            public readonly List<string> Calls = new List<string>();

            public DeviceConnectionInfo JoinService(string serialNumber, string versionNumber, int credentialType, string credential1, string credential2)
            {
                Calls.Add("Join " + credentialType + " " + credential1);
                if (credentialType != 2)
                {
                    // The first join: the service starts the box update and reports its outcome.
                    Assimilator.BoxUpdateStarted(9);
                    Assimilator.BoxUpdateComplete(!RejectBox, RejectBox ? "no room for this box" : "");
                }
                return new DeviceConnectionInfo { Connected = true, SoftwareVersion = versionNumber, StreamingPort = 1 };
            }

            public WcfRemap[] UpdateInventoryStorage(WcfTool[] newInventory, int drawer, int employeeId)
            {
                Calls.Add(string.Format("Inventory {0}:{1} by {2}", drawer, string.Join(",", newInventory.Select(t => t.ToolId)), employeeId));
                if (drawer == 3 && newInventory.Any(t => t.ToolId == 5))
                {
                    return Drawer3Remaps;
                }
                return new WcfRemap[0];
            }

            public DeviceConnectionInfo DeviceConnect(string serialNumber, string versionNumber) { return null; }
            public void DeviceDisconnect() { }
            public string DeviceHeartBeat() { return ""; }
            public void ReportEvent(WcfEventLog logData) { }
            public WcfFileTransferInfo[] GetDeviceSystemFileList() { return new WcfFileTransferInfo[0]; }

            // IChannel: opening completes at once.
            public CommunicationState State { get { return CommunicationState.Opened; } }
            public event EventHandler Closed { add { } remove { } }
            public event EventHandler Closing { add { } remove { } }
            public event EventHandler Faulted { add { } remove { } }
            public event EventHandler Opened { add { } remove { } }
            public event EventHandler Opening { add { } remove { } }
            public void Abort() { }
            public void Close() { }
            public void Close(TimeSpan timeout) { }
            public IAsyncResult BeginClose(AsyncCallback callback, object state) { return BeginOpen(callback, state); }
            public IAsyncResult BeginClose(TimeSpan timeout, AsyncCallback callback, object state) { return BeginOpen(callback, state); }
            public void EndClose(IAsyncResult result) { }
            public void Open() { }
            public void Open(TimeSpan timeout) { }
            public IAsyncResult BeginOpen(AsyncCallback callback, object state) { var r = new ManualResetEvent(true); return new Done(r); }
            public IAsyncResult BeginOpen(TimeSpan timeout, AsyncCallback callback, object state) { return BeginOpen(callback, state); }
            public void EndOpen(IAsyncResult result) { }
            public T GetProperty<T>() where T : class { return null; }

            private class Done : IAsyncResult
            {
                private readonly WaitHandle mHandle;
                public Done(WaitHandle handle) { mHandle = handle; }
                public bool IsCompleted { get { return true; } }
                public WaitHandle AsyncWaitHandle { get { return mHandle; } }
                public object AsyncState { get { return null; } }
                public bool CompletedSynchronously { get { return true; } }
            }
        }

        private class TestAssimilator : Assimilator
        {
            private readonly ServiceStandIn mService;
            public TestAssimilator(IAssimilatorCommands commands, ServiceStandIn service) : base(commands)
            {
                mService = service;
                mService.Assimilator = this;
            }
            protected override IDeviceService CreateServiceChannel(ServiceConnectionConfig connection, AssimilateServiceCallback callback)
            {
                return mService;
            }
        }

        private static RunWorkerCompletedEventArgs Join(Assimilator assimilator)
        {
            var connection = new ServiceConnectionConfig();
            connection.LoadDefaults();
            connection.MachineName = "127.0.0.1";
            var args = new AssimilatorArguments(connection, "badge-1", "SN-1", AtcSoftwareVersion.Current, DeviceHardwareTypes.Toolbox, DeviceHardwareRevisions.RevA, ChargerConfig.None);
            RunWorkerCompletedEventArgs result = null;
            var done = new ManualResetEvent(false);
            assimilator.RunWorkerCompleted += (s, e) => { result = e; done.Set(); };
            assimilator.RunWorkerAsync(args);
            Assert.True(done.WaitOne(20000));
            return result;
        }

        [Fact]
        public void JoinSendsTheInventoryAppliesTheServiceRemapsAndResubmits()
        {
            var commands = new BoxCommands();
            var service = new ServiceStandIn { Drawer3Remaps = new[] { new WcfRemap(5, 105, false, false) } };

            RunWorkerCompletedEventArgs result = Join(new TestAssimilator(commands, service));

            Assert.Null(result.Error);
            Assert.Equal(Tuple.Create(5, 105), Assert.Single(commands.Remapped));
            Assert.Equal(3, commands.RemapDrawer);
            Assert.Contains("Inventory 3:105 by 9", service.Calls);
            Assert.True(commands.PreparedForSync);
            Assert.Equal("Join 2 Toolbox", service.Calls.Last());
        }

        [Fact]
        public void TagConflictReportedByTheServiceStopsTheJoin()
        {
            var commands = new BoxCommands();
            var service = new ServiceStandIn { Drawer3Remaps = new[] { new WcfRemap(5, 5, true, false) } };

            RunWorkerCompletedEventArgs result = Join(new TestAssimilator(commands, service));

            var conflict = Assert.IsType<TagConflictException>(result.Error);
            Assert.Equal(new List<int> { 5 }, conflict.ConflictToolIds);
            Assert.Empty(commands.Remapped);
            Assert.False(commands.PreparedForSync);
        }

        [Fact]
        public void BoxUpdateRefusedByTheServiceFailsTheJoinBeforeAnyInventoryIsSent()
        {
            var service = new ServiceStandIn { RejectBox = true };

            RunWorkerCompletedEventArgs result = Join(new TestAssimilator(new BoxCommands(), service));

            Assert.Equal("no room for this box", result.Error.Message);
            Assert.DoesNotContain(service.Calls, c => c.StartsWith("Inventory"));
        }

        [Fact]
        public void StoredSignaturesAndDefaultToleranceBecomeTheDetectorsPocket()
        {
            Func<int, int, int, ATCGUI.Color> color = (id, hue, type) => new ATCGUI.Color { colorID = id, hue = hue, saturation = 5, intensity = 90, amount = 60, Type = type };
            var colors = new[] { color(4, 30, (int)SignatureType.PresentW), color(2, 20, (int)SignatureType.Absent), color(5, 40, (int)SignatureType.Present), color(1, 10, (int)SignatureType.Absent) };

            AlriTra.Common.ToolRegion region = BoxDal.ToToolRegion(ATCGUI.ToolRegion.CreateToolRegion(100), colors);
            ToolPocket pocket = BoxDal.ToToolPocket(new Pocket { PocketId = 11, Drawer = 1, Tolerance = 255 }, "wrench", 19, new[] { region }, 25);

            Assert.Equal(new byte[] { 10, 20 }, region.absentSig.colors.Select(c => c.hue));
            Assert.Equal(40, region.presentSigs[0].colors.Single().hue);
            Assert.Equal(30, region.presentSigs[1].colors.Single().hue);
            Assert.Null(region.presentSigs[2]);
            Assert.True(pocket.IsDefaultTolerance);
            Assert.Equal(25, pocket.tolerance);
        }
    }
}
