using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using AlriTra;
using AlriTra.Common;
using AtcDevices;
using Common.FoamFile;
using Xunit;

namespace AtcTests
{
    /// <summary>
    /// The middleware's data as the test makes it: drawer 1 holds pocket 11 with one region (id 100)
    /// seen by camera 0, with a stored empty-pocket and one present signature.
    /// </summary>
    internal class TestDal : IATCDAL
    {
        public static readonly Signature Backing = Sig(20, 150, 74, 40, 90);
        public static readonly Signature Tool = Sig(90, 120, 74, 40, 80);
        public readonly List<Tuple<int, SignatureType>> Inserted = new List<Tuple<int, SignatureType>>();
        public readonly List<int> Emptied = new List<int>();
        private readonly Dictionary<string, bool> mTrained = new Dictionary<string, bool>();

        /// <summary>
        /// Ten colours (as cameras report them): the main colour with the given percentage, a dark
        /// foam colour with the rest, and eight empty entries.
        /// </summary>
        public static Signature Sig(byte hue, byte intensity, byte hue2, byte intensity2, byte percent)
        {
            var sig = new Signature();
            sig.colors.Add(new CameraColor { hue = hue, saturation = 20, intensity = intensity, percent = percent });
            sig.colors.Add(new CameraColor { hue = hue2, saturation = 10, intensity = intensity2, percent = (byte)(100 - percent) });
            for (int i = 0; i < 8; i++)
                sig.colors.Add(new CameraColor());
            return sig;
        }

        public static ToolPocket Pocket()
        {
            return new ToolPocket
            {
                pocketId = 11, drawer = 1, name = "wrench", tolerance = 25, IsDefaultTolerance = true,
                regions = new[] { new ToolRegion { cameraID = 100, camera = 0, pixelCount = 500, absentSig = Backing, presentSigs = new[] { Tool, null, null } } }
            };
        }

        public bool OpenConnection() { return true; }
        public bool OpenConnection(string owner) { return true; }
        public List<ToolPocket>[] GetToolsForBox() { var all = new List<ToolPocket>[14]; all[0] = GetToolsForDrawer(1); return all; }
        public List<ToolPocket> GetToolsForDrawer(int drawer) { return drawer == 1 ? new List<ToolPocket> { Pocket() } : new List<ToolPocket>(); }
        public int PocketCountForDrawer(int drawer) { return drawer == 1 ? 1 : 0; }
        public bool DoesToolIDExist(int toolId) { return toolId == 11; }
        public void InsertTool(int toolId, string displayName, int drawer, string toolName) { }
        public void InsertToolParent(int toolId, int parentId) { }
        public bool RemoveAllToolsInDrawer(int drawer) { lock (Emptied) Emptied.Add(drawer); return true; }
        public List<PersistedToolData> GetPersistedToolData(int drawer) { return new List<PersistedToolData>(); }
        public void RestorePersistedToolData(int drawer, PersistedToolData tool) { }
        public void InsertToolRegion(int cameraId, int camera, int toolId) { }
        public void DeleteToolRegion(int cameraId) { }
        public bool RemoveAllToolRegionsInDrawer(int drawer) { return true; }
        public int CountToolRegionsForDrawer(int drawer) { return drawer == 1 ? 1 : 0; }
        public List<int> GetToolRegions(int pocketId) { return pocketId == 11 ? new List<int> { 100 } : new List<int>(); }
        public void InsertROICoordinates(int toolId, int x, int y, int width, int height) { }
        public void UpdatePixelCount(int cameraId, int pixelCount) { }
        public void InsertSignature(CameraROIData region, SignatureType type) { lock (Inserted) Inserted.Add(Tuple.Create(region.cameraID, type)); }
        public void DeleteAbsentSignaturesForDrawer(int drawer) { }
        public void DeletePresentSignaturesForDrawer(int drawer) { }
        public void DeleteAbsentSignaturesForPockets(List<int> pocketIds) { }
        public void DeletePresentSignaturesForPockets(List<int> pocketIds) { }
        public void UpdateDrawerTrained(int drawer, DrawerTrainedElement element, bool trained, int toolCount) { lock (mTrained) mTrained[drawer + "" + element] = trained; }
        public bool IsDrawerTrained(int drawer, DrawerTrainedElement element)
        {
            lock (mTrained)
            {
                bool trained;
                return mTrained.TryGetValue(drawer + "" + element, out trained) ? trained : drawer == 1;
            }
        }
    }

    /// <summary>
    /// One running middleware for the tests: configuration and firmware files beside the tests point it
    /// at a PCB stand-in and at camera 0 and default camera stand-ins on 127.0.0.1.
    /// </summary>
    public class MiddlewareFixture : IDisposable
    {
        internal readonly TestDal Dal = new TestDal();
        public readonly PcbStandIn Pcb = new PcbStandIn(0x1A2B, 0x00FF);
        public readonly CameraStandIn Camera0;
        public readonly CameraStandIn DefaultCamera;
        public readonly string ConfigPath = ConfigNode.ConfiguredFilePath();

        public MiddlewareFixture()
        {
            int camera0Port = FreePort(), defaultPort = FreePort();
            Camera0 = new CameraStandIn(camera0Port, 0, 0x0C01, 0x00AA, true);
            DefaultCamera = new CameraStandIn(defaultPort, 127, 0x0C01, 0x00AA, false);
            Pcb.CamerasPoweredOn += Camera0.PowerOn;

            File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, FirmwareVersions.FileName),
                "<FirmwareVersions><PCBVersion>1A2B</PCBVersion><PCBChecksum>00FF</PCBChecksum>" +
                "<CameraVersion>0C01</CameraVersion><CameraChecksum>00AA</CameraChecksum></FirmwareVersions>");
            var config = ConfigNode.Load(ConfigPath);
            config.Pcb.SocketConfig.Port = Pcb.Port;
            config.Cameras = new[] { new CameraNode { Name = "camera1", SocketConfig = new SocketConfigNode { Port = camera0Port } } };
            config.DefaultCamera.SocketConfig.Port = defaultPort;
            config.Save();
            SimpleDALFactory.SetDataAdapterLibrary(() => Dal);
            // the mediator reads both files when it is made
            MediatorMW.GetMediator();
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public MediatorMW Running()
        {
            AlriTraInit.AlriTraInit.StartMeUp();
            AlriTraInit.AlriTraInit.GetGUIAgent();
            var mediator = MediatorMW.GetMediator();
            Assert.True(WaitFor(() => mediator.SystemInitialized, 30000), "middleware did not initialize");
            return mediator;
        }

        public static bool WaitFor(Func<bool> condition, int ms)
        {
            var end = DateTime.Now.AddMilliseconds(ms);
            while (!condition())
            {
                if (DateTime.Now > end)
                    return false;
                Thread.Sleep(50);
            }
            return true;
        }

        public void Dispose()
        {
            Pcb.Dispose();
            Camera0.Dispose();
            DefaultCamera.Dispose();
        }
    }

    /// <summary>
    /// 014 AlriTra middleware: start-up, box lock/unlock to the PCB, tool detection, drawer training,
    /// calibration dot columns, camera calibration and camera system configuration, through the
    /// middleware's own classes.
    /// </summary>
    public class MiddlewareTests : IClassFixture<MiddlewareFixture>
    {
        private readonly MiddlewareFixture mBox;

        public MiddlewareTests(MiddlewareFixture box)
        {
            mBox = box;
        }

        private static CameraROIData Seen(Signature sig)
        {
            return new CameraROIData { camera = 0, cameraID = 100, roiSignature = sig };
        }

        [Fact]
        public void StartMeUp_GetGUIAgentReturnsTheRunningMediatorsAgent()
        {
            AlriTraInit.AlriTraInit.StartMeUp();
            var agent = AlriTraInit.AlriTraInit.GetGUIAgent();

            Assert.Same(MediatorMW.GetMediator().MyGUIAgent, agent);
            Assert.True(MiddlewareFixture.WaitFor(() => MediatorMW.GetMediator().SystemInitialized, 30000));
            // the PCB was booted into its application and given the lock delays
            Assert.Contains(mBox.Pcb.Received, f => f.Command == 0x66);
        }

        [Fact]
        public void UnlockAndLockToolBox_ReachThePcbLockCommand()
        {
            var agent = mBox.Running().MyGUIAgent;
            var results = new List<string>();
            agent.UnlockBoxCommandResponse += (v, d) => { lock (results) results.Add("unlock " + v); };
            agent.LockBoxCommandResponse += (v, d) => { lock (results) results.Add("lock " + v); };
            agent.UserLogoutComplete += (v, d) => { lock (results) results.Add("logout " + v); };

            agent.UnlockToolBox(true);
            Assert.True(MiddlewareFixture.WaitFor(() => results.Contains("unlock " + ReturnValue.Success), 10000));
            Assert.False(mBox.Pcb.Locked);

            agent.LockToolBox(true);
            Assert.True(MiddlewareFixture.WaitFor(() => results.Contains("lock " + ReturnValue.Success), 10000));
            Assert.True(mBox.Pcb.Locked);
            // a kept-alive lock (the audit's) is also reported as the end of the session's uploads
            Assert.True(MiddlewareFixture.WaitFor(() => results.Contains("logout " + ReturnValue.Success), 10000));
            var lockFrames = mBox.Pcb.Received.Where(f => f.Command == PcbStandIn.LOCK_BOX).Select(f => f.Payload[0]).ToList();
            Assert.Equal(new byte[] { 1, 0 }, lockFrames.Skip(lockFrames.Count - 2).ToArray());
        }

        [Fact]
        public void ToolSignatureAnalyzer_DecidesPresentAndMissing()
        {
            var analyzer = new ToolSignatureAnalyzer(new TestDal());
            var pockets = new List<ToolPocket> { TestDal.Pocket() };

            var withTool = analyzer.ProcessDrawer(pockets, new List<CameraROIData> { Seen(TestDal.Tool) }, new List<CameraTagData>(), 1);
            var empty = analyzer.ProcessDrawer(pockets, new List<CameraROIData> { Seen(TestDal.Backing) }, new List<CameraTagData>(), 1);
            var unseen = analyzer.ProcessDrawer(pockets, new List<CameraROIData>(), new List<CameraTagData>(), 1);

            Assert.Equal(DetectedState.StateCorrect, withTool[11].State);
            Assert.Equal(DetectedState.StateMissing, empty[11].State);
            Assert.Equal(DetectedState.StateNotInstalled, unseen[11].State);
        }

        [Fact]
        public void ToolDetector_ReportsPocketStatesFromCameraData()
        {
            var mediator = mBox.Running();
            var reports = new List<DetectedState>();
            mediator.MyGUIAgent.DrawerToolDetectionStates += (drawer, states) => { lock (reports) reports.Add(states[11].State); };

            mediator.UploadROIData(0, 1, new List<CameraROIData> { Seen(TestDal.Tool) });
            mediator.UploadROIData(0, 1, new List<CameraROIData> { Seen(TestDal.Backing) });

            Assert.True(MiddlewareFixture.WaitFor(() => reports.Count >= 2, 5000));
            Assert.Equal(new[] { DetectedState.StateCorrect, DetectedState.StateMissing }, reports.Take(2).ToArray());
        }

        [Fact]
        public void ToolSignatureAnalyzer_EmptyPocketWithoutStoredSignaturesIsMissing()
        {
            var pocket = TestDal.Pocket();
            pocket.regions[0].absentSig = null;
            pocket.regions[0].presentSigs = new Signature[3];

            var states = new ToolSignatureAnalyzer(new TestDal()).ProcessDrawer(new List<ToolPocket> { pocket },
                new List<CameraROIData> { Seen(TestDal.Backing) }, new List<CameraTagData>(), 1);

            Assert.Equal(DetectedState.StateMissing, states[11].State);
        }

        [Fact]
        public void ToolDetector_AnalysesTheLastDrawer()
        {
            var mediator = mBox.Running();
            var errors = new List<ReturnValue>();
            mediator.MediatorSystemErrorOccurred += (v, d) => { lock (errors) errors.Add(v); };
            // drawer 14 marked trained without a tool list: once its data is analysed, the missing list is reported
            mediator.CamerasTrained[13] = mediator.AbsentSignaturesTrained[13] = mediator.PresentSignaturesTrained[13] = true;
            try
            {
                mediator.UploadTagData(0, 14, new List<CameraTagData>());
                mediator.UploadROIData(0, 14, new List<CameraROIData>());
            }
            finally
            {
                mediator.CamerasTrained[13] = mediator.AbsentSignaturesTrained[13] = mediator.PresentSignaturesTrained[13] = false;
            }

            Assert.Contains(ReturnValue.SYSTEM_INITIALIZE_FAILURE, errors);
        }

        [Fact]
        public void SendMaintCommand_FailedCommandRestoresTheReturnModeBeforeReportingFailure()
        {
            var mediator = mBox.Running();
            var maintenance = new SendMaintCommand(mediator, "test");
            var results = new List<ReturnValue>();
            maintenance.MaintCommandResult += r => { lock (results) results.Add(r.ErrorType); };
            Func<List<byte>> modes = () => mBox.Pcb.Received.Where(f => f.Command == (ushort)ATC_HardwareCommands.SET_SYSTEM_MODE).Select(f => f.Payload[0]).ToList();
            int before = modes().Count;

            // a command the cameras are not sent fails like a camera error
            maintenance.SendCamerasMaintenanceCmd(CameraID.All, new System.Collections.ArrayList { ATC_HardwareCommands.SET_SYSTEM_MODE }, true, SystemMode.Production);

            Assert.True(MiddlewareFixture.WaitFor(() => { lock (results) return results.Count > 0; }, 10000));
            Assert.Equal(ReturnValue.FAILURE, results.Single());
            Assert.Equal(new[] { (byte)SystemMode.MaintenanceClosed, (byte)SystemMode.Production }, modes().Skip(before).ToArray());
        }

        [Fact]
        public void ToolTrainer_StepsThroughSignatureCollectionAndDrawerTrainingStart()
        {
            var mediator = mBox.Running();
            var agent = mediator.MyGUIAgent;
            var collected = new List<ReturnValue>();
            agent.ToolAbsentSignaturesAquired += (v, d) => { lock (collected) collected.Add(v); };

            agent.CollectToolAbsentSignatures(1);
            Assert.True(mediator.TrainingMode);
            mediator.UploadROIData(0, 1, new List<CameraROIData> { Seen(TestDal.Backing) });

            Assert.True(MiddlewareFixture.WaitFor(() => collected.Count > 0, 5000));
            Assert.Equal(ReturnValue.Success, collected[0]);
            Assert.Contains(Tuple.Create(100, SignatureType.Absent), mBox.Dal.Inserted);

            agent.CancelTraining();
            Assert.False(mediator.TrainingMode);

            // a drawer training starts by switching the cameras to full resolution (a maintenance
            // command through the PCB and the cameras), then asks for the drawer to be opened
            int prompts = 0;
            agent.ReadyForDrawerOpenPrompt += (s, e) => Interlocked.Increment(ref prompts);
            agent.TrainDrawer("drawer1.txt", 1, false);
            Assert.True(MiddlewareFixture.WaitFor(() => prompts > 0, 15000));
            Assert.Contains(mBox.Camera0.Received, f => f.Command == 20);
            agent.CancelTraining();
            Assert.True(MiddlewareFixture.WaitFor(() => !mediator.TrainingMode, 15000));
        }

        [Fact]
        public void KioskDrawerTraining_CollectsAbsentThenPresentSignaturesAndCompletesTheDrawer()
        {
            var mediator = mBox.Running();
            SynchronizationContext.SetSynchronizationContext(null);
            var gui = new ATCGUI.BusinessClasses.MediatorGUI(null);
            new ATCGUI.BusinessClasses.MediatorAgent(gui);
            var steps = new ATCGUI.BusinessClasses.DrawerTrainingSteps(gui) { Drawer = 1 };
            int prompts = 0, trained = 0;
            steps.Prompt += () => Interlocked.Increment(ref prompts);
            steps.Trained += () => Interlocked.Increment(ref trained);
            // the wrong-tool image the cameras take after the first present pass
            Directory.CreateDirectory(Path.Combine("..", "Images"));
            Directory.CreateDirectory("Images");
            File.WriteAllText(Path.Combine("Images", "wrongtool.jpg"), "jpg");
            Func<int> suspends = () => mBox.Pcb.Received.Count(f => f.Command == (ushort)ATC_HardwareCommands.SET_SYSTEM_MODE && f.Payload[0] == (byte)SystemMode.Suspend);
            int suspended = suspends();

            // the foam is processed: the trainer now waits for the tools to be removed
            gui.BoxEventAggregator.GetEvent<ATCGUI.BusinessClasses.MediatorDrawerTrainingDataProcessed>().Publish(new DranoRio.MsgResponse { Value = ReturnValue.Success });
            mediator.UploadROIData(0, 1, new List<CameraROIData> { Seen(TestDal.Backing) });
            // then for them to be replaced (after the cameras are set to half resolution)
            Assert.True(MiddlewareFixture.WaitFor(() =>
            {
                mediator.UploadROIData(0, 1, new List<CameraROIData> { Seen(TestDal.Tool) });
                lock (mBox.Dal.Inserted) return mBox.Dal.Inserted.Contains(Tuple.Create(100, SignatureType.PresentA));
            }, 15000));
            // the box is suspended for the wrong-tool image, which the cameras then save
            Assert.True(MiddlewareFixture.WaitFor(() => suspends() > suspended, 10000));
            mediator.ArchiveImageReady(new ArchiveImageData { drawer = 1, type = ImageType.SilhouetteTune, fileName = "wrongtool.jpg" });
            mediator.ReportArchiveImageUploadComplete(null);

            Assert.True(MiddlewareFixture.WaitFor(() => trained == 1 && !mediator.TrainingMode, 15000));
            Assert.Equal(2, prompts);
            Assert.True(File.Exists(Path.Combine("..", "Images", "Drawer1WrongTool.jpg")));
        }

        [Fact]
        public void SilhouetteTuning_ParsesFoamFileAndAlignsItToThePocketInTheImage()
        {
            string dir = Path.Combine(Path.GetTempPath(), "atc-foam-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string foam = Path.Combine(dir, "drawer1.txt");
            File.WriteAllLines(foam, new[] {
                "HEADER v1",
                "Silhouette WR-10", "DRAWER 1", "DRAWER-1", "POSITION-3", "DESCRIPTION Ten mm wrench",
                "ULC 20 10", "LRC 29 14", "1 0 10", "1 0 10", "1 0 10", "1 0 10", "1 0 10" });
            var parser = new Parser();
            var parsed = parser.ParseFoamFile(foam);
            // dark foam with the bright pocket 4 pixels right of and 3 below where the foam file has it
            string image = Path.Combine(dir, "drawer1.bmp");
            using (var bmp = new System.Drawing.Bitmap(100, 40))
            {
                for (int y = 0; y < 40; y++)
                    for (int x = 0; x < 100; x++)
                        bmp.SetPixel(x, y, x >= 24 && x < 34 && y >= 13 && y < 18 ? System.Drawing.Color.FromArgb(200, 160, 60) : System.Drawing.Color.FromArgb(30, 30, 30));
                bmp.Save(image, System.Drawing.Imaging.ImageFormat.Bmp);
            }
            var aligner = new Aligner(image, 1.0, 1, false, 6, parsed.FoamItems);
            Exception error = null;
            var done = new ManualResetEvent(false);
            aligner.RunWorkerCompleted += (s, e) => { error = e.Error; done.Set(); };
            aligner.RunWorkerAsync();
            Assert.True(done.WaitOne(10000));
            Assert.Null(error);
            parser.WriteFoamFile(Path.Combine(dir, "aligned.txt"), parsed.FileInfo, parsed.FoamItems, 1);
            var aligned = parser.ParseFoamFile(Path.Combine(dir, "aligned.txt")).FoamItems.Single();

            Assert.Equal(3, aligned.position);
            Assert.Equal(24, aligned.ulc.x);
            Assert.Equal(13, aligned.ulc.y);
            Assert.Equal(5, aligned.runCodes.Count);
        }

        [Fact]
        public void FidColumn_ClassifiesColumnsAndFindsTheSkippedRow()
        {
            Func<double[], FidColumn> column = ys =>
            {
                var c = new FidColumn();
                c.Fids.AddRange(ys.Select(y => new FidDetails { xCenter = 50, yCenter = y }));
                return c;
            };
            var full = column(new double[] { 0, 10, 20, 30, 40 });
            var skipped = column(new double[] { 0, 10, 30, 40 });
            var shortColumn = column(new double[] { 0, 10, 20 });

            full.ClassifyFidColumn(10);
            full.FindLocationCode(10, 50, -10);
            skipped.ClassifyFidColumn(10);
            skipped.FindLocationCode(10, 50, -10);
            shortColumn.ClassifyFidColumn(10);
            shortColumn.FindLocationCode(10, 50, -10);

            Assert.Equal(ColumnClass.Space4, full.type);
            Assert.Equal(0, full.LocationCode);
            Assert.Equal(ColumnClass.Space4, skipped.type);
            Assert.Equal(3, skipped.LocationCode);
            Assert.Equal(ColumnClass.Deviant, shortColumn.type);
            Assert.Equal(-1, shortColumn.LocationCode);
        }

        [Fact]
        public void UpdateCalStatus_ConfiguratorEndReachesTheGuiAsTheDefineSystemWindowsEnd()
        {
            var mediator = mBox.Running();
            var messages = new List<string>();
            mediator.MyGUIAgent.CalStatusUpdate += m => { lock (messages) messages.Add(m.Type + ":" + m.Message); };

            mediator.UpdateCalStatus(new CalMessage { Type = CalMessageType.ConfigComplete, Message = "done" });
            mediator.UpdateCalStatus(new CalMessage { Type = CalMessageType.ConfigFail, Message = "failed" });

            Assert.Equal(new[] { "SuccessMessage:done", "ErrorMessage:failed" }, messages);
        }

        /// <summary>
        /// A calibration picture as a camera sends it (EE header, then one byte a pixel) of the default
        /// window at START_ROW: a dark ground and, with dots, the strip's CALIBRATION_COLS x CALIBRATION_ROWS
        /// white dots 14 pixels apart in the middle, bent down by up to 3 pixels towards its ends.
        /// </summary>
        private static byte[] StripPicture(bool dots)
        {
            int w = CalConsts.CAMERA_DEFAULT_WINDOW_WIDTH, h = CalConsts.CAMERA_DEFAULT_WINDOW_HEIGHT;
            var picture = new byte[27 + w * h];
            // header size, width, height, frames, first row, exposure (big-endian), ..., gains
            var header = new[] { 0, 27, w >> 8, w & 0xFF, h >> 8, h & 0xFF, 1, CalConsts.START_ROW >> 8, CalConsts.START_ROW & 0xFF, 0, 0, 0, 100 };
            for (int i = 0; i < picture.Length; i++)
                picture[i] = (byte)(i < header.Length ? header[i] : i < 21 ? 0 : i < 27 ? 64 : 20);
            for (int c = 0; dots && c < CalConsts.CALIBRATION_COLS; c++)
                for (int r = 0; r < CalConsts.CALIBRATION_ROWS; r++)
                {
                    double x = w / 2 + (c - CalConsts.CALIBRATION_COLS / 2) * 14, bend = (x - w / 2) / (w / 2);
                    double y = h / 2 + (r - CalConsts.CALIBRATION_ROWS / 2) * 14 + 3 * bend * bend;
                    for (int py = (int)y - 5; py <= y + 5; py++)
                        for (int px = (int)x - 5; px <= x + 5; px++)
                            if ((px - x) * (px - x) + (py - y) * (py - y) <= 16)
                                picture[27 + py * w + px] = 200;
                }
            return picture;
        }

        private static List<CalMessage> Calibrate(MediatorMW mediator, CalMessageType type)
        {
            var messages = new List<CalMessage>();
            mediator.MyGUIAgent.CalStatusUpdate += m => { lock (messages) messages.Add(m); };
            mediator.MyGUIAgent.SendCalMessage(new CalMessage { Type = type, Message = "SN1" });
            Assert.True(MiddlewareFixture.WaitFor(() => messages.Any(m => m.Type == CalMessageType.SuccessMessage || m.Type == CalMessageType.ErrorMessage), 60000),
                string.Join(" | ", messages.Select(m => m.Type + ":" + m.Message)));
            return messages;
        }

        [Fact]
        public void Calibrator_FullCalibrationOfADrawnStripSendsTheCameraItsDewarpTable()
        {
            var mediator = mBox.Running();
            mBox.Camera0.Picture = StripPicture(true);
            Func<int> boots = () => mBox.Camera0.Received.Count(f => f.Command == PcbStandIn.BOOT_COMMAND && f.Payload[0] == 0xA1);
            int booted = boots();

            // a PCB that fails to initialise in the restart after the calibration ends it in the error
            EventHandler failRestart = (s, e) => mediator.PCBReady(new Error(ReturnValue.FAIL, "PCB: restart failed"));
            mediator.MediatorReinitializeSystemRequest += failRestart;
            var messages = Calibrate(mediator, CalMessageType.Full);
            mediator.MediatorReinitializeSystemRequest -= failRestart;
            var end = messages.Single(m => m.Type == CalMessageType.SuccessMessage || m.Type == CalMessageType.ErrorMessage);
            Assert.Equal(CalMessageType.ErrorMessage + ":FAIL: PCB: restart failed", end.Type + ":" + end.Message);
            Assert.False(mediator.SystemInitialized);
            // the camera still restarts into its application (it reconnects 100 ms after the boot command)
            Assert.True(MiddlewareFixture.WaitFor(() => boots() > booted, 10000));
            Thread.Sleep(300);

            messages = Calibrate(mediator, CalMessageType.Full);
            Assert.Contains(messages, m => m.Type == CalMessageType.SuccessMessage);
            Assert.True(mediator.SystemInitialized);
            // 85 x 5 (x, y) offsets in quarter pixels: the bent ends lie below the straight grid, the middle above
            var table = mBox.Camera0.Received.Last(f => f.Command == (ushort)ATC_HardwareCommands.C_cmd_tagCode_upload).Payload;
            Assert.Equal(4 + 85 * 5 * 4, table.Length);
            Assert.Equal(new short[] { 85, 5 }, new[] { BitConverter.ToInt16(table, 0), BitConverter.ToInt16(table, 2) });
            Assert.InRange(BitConverter.ToInt16(table, 4 + 2), 6, 10);
            Assert.InRange(BitConverter.ToInt16(table, 4 + (42 * 5 + 2) * 4 + 2), -6, -2);
            Assert.InRange(ConfigNode.Load(mBox.ConfigPath).CameraCalibration[0].drawerCalData[0].fidSpacingInPixels, 13.9, 14.1);
        }

        [Fact]
        public void Calibrator_PictureWithoutDotsEndsInTheNoContrastError()
        {
            var mediator = mBox.Running();
            mBox.Camera0.Picture = StripPicture(false);

            var messages = Calibrate(mediator, CalMessageType.Full);

            var end = messages.Single(m => m.Type == CalMessageType.SuccessMessage || m.Type == CalMessageType.ErrorMessage);
            Assert.Equal(CalMessageType.ErrorMessage, end.Type);
            Assert.Contains(CalDotFindResults.NoContrastError.ToString(), end.Message);
        }

        [Fact]
        public void Configurator_ConfiguresTheNewCameraAndSavesTheLayout()
        {
            var mediator = mBox.Running();
            var messages = new List<CalMessage>();
            mediator.MyGUIAgent.CalStatusUpdate += m => { lock (messages) messages.Add(m); };
            int powerCommands = 0;
            // the unconfigured camera comes up when the PCB is told to power it for listening, which is
            // the second power command of the pass
            mBox.Pcb.CommandReceived += f =>
            {
                if (f.Command == 0x64 && Interlocked.Increment(ref powerCommands) == 2)
                    mBox.DefaultCamera.PowerOn();
            };

            mediator.MyGUIAgent.SetCameraSystemConfig(new CameraSystemConfig { cameraCount = 1, drawerCount = 2, drawerPositions = new byte[] { 0, 1 } });

            Assert.True(MiddlewareFixture.WaitFor(() => messages.Any(m => m.Type == CalMessageType.SuccessMessage || m.Type == CalMessageType.ErrorMessage), 60000),
                string.Join(" | ", messages.Select(m => m.Type + ":" + m.Message)));
            Assert.Contains(messages, m => m.Type == CalMessageType.SuccessMessage);
            Assert.True(mBox.DefaultCamera.Configured);
            // all cameras off (code 1), the camera to listen (code 2) and back to operation (code 3)
            Assert.Equal(new byte[] { 1, 2, 3 }, mBox.Pcb.Received.Where(f => f.Command == 0x64).Select(f => f.Payload[0]).Take(3).ToArray());
            // the caboose (last camera) gets camera ID 5
            Assert.Contains(mBox.DefaultCamera.Received, f => f.Command == CameraStandIn.C_cmd_Set_Camera_Id && f.Payload[0] == 5);
            Assert.Equal(Enumerable.Range(3, 11).ToArray(), mBox.Dal.Emptied.Distinct().OrderBy(d => d).ToArray());
            var saved = ConfigNode.Load(mBox.ConfigPath).SystemConfig;
            Assert.Equal(1, saved.cameraCount);
            Assert.Equal(new byte[] { 0, 1 }, saved.drawerPositions);
        }
    }
}
