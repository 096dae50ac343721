using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AlriTra.Common;
using L5_Biometrics;
using LockerHW;
using Xunit;

namespace AtcTests
{
    /// <summary>
    /// 010 locker hardware and 013 biometrics. The locker tests run LockerMediator against a fake
    /// charger board and a fake RFID reader on 127.0.0.1 (the same fakes, one pair per test).
    /// </summary>
    public class LockerAndBiometricsTests
    {
        /// <summary>
        /// A charger board on 127.0.0.1 speaking Charger's frames: answers the version query,
        /// answers an unlock with a door-status frame, acknowledges relay commands and records them.
        /// </summary>
        private sealed class FakeCharger : IDisposable
        {
            private readonly TcpListener mListener = new TcpListener(IPAddress.Loopback, 0);
            private readonly ushort mVersion;
            public readonly List<string> Received = new List<string>();

            public FakeCharger(ushort version)
            {
                mVersion = version;
                mListener.Start();
                Task.Run(() => Serve());
            }

            public int Port => ((IPEndPoint)mListener.LocalEndpoint).Port;

            private void Serve()
            {
                try
                {
                    using (TcpClient client = mListener.AcceptTcpClient())
                    {
                        NetworkStream s = client.GetStream();
                        byte[] header = new byte[6];
                        while (ReadAll(s, header))
                        {
                            int cmd = BitConverter.ToUInt16(header, 0);
                            byte[] payload = new byte[BitConverter.ToInt32(header, 2)];
                            ReadAll(s, payload);
                            lock (Received) Received.Add(cmd + ":" + string.Join(",", payload));
                            if (cmd == 1) Send(s, 1, BitConverter.GetBytes(mVersion).Concat(BitConverter.GetBytes((ushort)0xBEEF)).ToArray());
                            if (cmd == 2) Send(s, 3, new byte[] { 1, 0, 0 });
                            if (cmd == 4) Send(s, 4, payload);
                        }
                    }
                }
                catch (Exception) { }
            }

            private static bool ReadAll(Stream s, byte[] buffer)
            {
                for (int read = 0, n; read < buffer.Length; read += n)
                {
                    if ((n = s.Read(buffer, read, buffer.Length - read)) == 0) return false;
                }
                return true;
            }

            private static void Send(Stream s, ushort cmd, byte[] payload)
            {
                byte[] frame = BitConverter.GetBytes(cmd).Concat(BitConverter.GetBytes(payload.Length)).Concat(payload).ToArray();
                s.Write(frame, 0, frame.Length);
            }

            public void Dispose() => mListener.Stop();
        }

        /// <summary>
        /// An RFID reader on 127.0.0.1 speaking the ThingMagic stand-in's line protocol, with two
        /// tags in its field.
        /// </summary>
        private sealed class FakeReader : IDisposable
        {
            private readonly TcpListener mListener = new TcpListener(IPAddress.Loopback, 0);
            private readonly Dictionary<string, string> mParams = new Dictionary<string, string>
            {
                { "/reader/region/id", "NA" },
                { "/reader/antenna/connectedPortList", "1,2" },
            };
            public bool ReadFails;

            public FakeReader()
            {
                mListener.Start();
                Task.Run(() => Serve());
            }

            public int Port => ((IPEndPoint)mListener.LocalEndpoint).Port;

            private void Serve()
            {
                try
                {
                    while (true)
                    {
                        using (TcpClient client = mListener.AcceptTcpClient())
                        using (StreamReader reader = new StreamReader(client.GetStream(), Encoding.ASCII))
                        using (StreamWriter writer = new StreamWriter(client.GetStream(), Encoding.ASCII) { NewLine = "\n", AutoFlush = true })
                        {
                            string line;
                            while ((line = reader.ReadLine()) != null)
                            {
                                string[] parts = line.Split(new[] { ' ' }, 3);
                                if (parts[0] == "SET") { mParams[parts[1]] = parts.Length > 2 ? parts[2] : ""; writer.WriteLine("OK"); }
                                else if (parts[0] == "GET") writer.WriteLine(mParams.TryGetValue(parts[1], out string v) ? "OK " + v : "OK fake");
                                else if (parts[0] == "READ" && ReadFails) writer.WriteLine("ERR antenna fault");
                                else if (parts[0] == "READ") { writer.WriteLine("E2000017221101441890AAAA 12 -48"); writer.WriteLine("E2000017221101441890BBBB 3 -61"); writer.WriteLine("END"); }
                                else writer.WriteLine("ERR unknown command");
                            }
                        }
                    }
                }
                catch (Exception) { }
            }

            public void Dispose() => mListener.Stop();
        }

        private static LockerMediator CreateLocker(FakeCharger charger, FakeReader reader)
        {
            File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, FirmwareVersions.FileName),
                "<FirmwareVersions><ChargerVersion>12A</ChargerVersion><ChargerChecksum>BEEF</ChargerChecksum></FirmwareVersions>");
            Environment.SetEnvironmentVariable(Charger.AddressVariable, "127.0.0.1:" + charger.Port);
            Environment.SetEnvironmentVariable("ATC_RFID_READER_URI", "tmr://127.0.0.1:" + reader.Port);
            return new LockerMediator();
        }

        private static T Wait<T>(TaskCompletionSource<T> source)
        {
            Assert.True(source.Task.Wait(TimeSpan.FromSeconds(20)), "no answer from the locker");
            return source.Task.Result;
        }

        [Fact]
        public void Locker_InitializeUnlockAndScan_ReachChargerAndReaderAndReportTags()
        {
            using (FakeCharger charger = new FakeCharger(0x12A))
            using (FakeReader reader = new FakeReader())
            using (LockerMediator locker = CreateLocker(charger, reader))
            {
                var init = new TaskCompletionSource<ReturnValue>();
                var door = new TaskCompletionSource<bool>();
                var scan = new TaskCompletionSource<List<RfidTagReadInfo>>();
                locker.Initialized += (result, description) => init.TrySetResult(result);
                locker.LockStatusChanged += (unlocked, open, unlocking) => door.TrySetResult(unlocked);
                locker.ScanResultAvailable += tags => scan.TrySetResult(tags);

                locker.Initialize();
                Assert.Equal(ReturnValue.Ok, Wait(init));

                locker.Unlock();
                Assert.True(Wait(door));

                locker.RfidScan(100);
                List<RfidTagReadInfo> read = Wait(scan);
                Assert.Equal(new[] { "E2000017221101441890AAAA", "E2000017221101441890BBBB" }, read.Select(t => t.EpcTag));
                Assert.Equal(12, read[0].ReadCount);
                Assert.Equal(-61, read[1].Rssi);
                lock (charger.Received)
                {
                    // version query, unlock, relay on, relay off
                    Assert.Equal(new[] { "1:", "2:", "4:1", "4:0" }, charger.Received);
                }
            }
        }

        [Fact]
        public void Locker_ChargerWithOtherFirmware_ReportsChargerNotInitialized()
        {
            using (FakeCharger charger = new FakeCharger(0x129))
            using (FakeReader reader = new FakeReader())
            using (LockerMediator locker = CreateLocker(charger, reader))
            {
                var init = new TaskCompletionSource<string>();
                locker.Initialized += (result, description) => init.TrySetResult(result + " " + description);

                locker.Initialize();

                Assert.Equal(ReturnValue.NotInitialized + " " + Common.Resources.GUIStrings.ChargerHardwareFailedToInitialize, Wait(init));
            }
        }

        [Fact]
        public void Locker_ReadThatFails_StillClosesTheRelay()
        {
            using (FakeCharger charger = new FakeCharger(0x12A))
            using (FakeReader reader = new FakeReader { ReadFails = true })
            using (LockerMediator locker = CreateLocker(charger, reader))
            {
                var init = new TaskCompletionSource<ReturnValue>();
                locker.Initialized += (result, description) => init.TrySetResult(result);
                locker.Initialize();
                Assert.Equal(ReturnValue.Ok, Wait(init));

                Assert.Throws<ThingMagic.ReaderException>(() => locker.RfidScan(100));
                Assert.Throws<ThingMagic.ReaderException>(() => locker.DiagnosticsScan(100));
                lock (charger.Received)
                {
                    // version query, then relay on and off around each failed read
                    Assert.Equal(new[] { "1:", "4:1", "4:0", "4:1", "4:0" }, charger.Received);
                }
            }
        }

        [Fact]
        public async Task FaceEnrollment_WithoutLicence_ReportsLicencesNotFound()
        {
            // What BiometricsGui.Initialize(true) asks before it would open the enrolment window.
            Assert.Equal(BiometricsResult.MissingComponents, new BiometricWindows().SetupEnrollment(DranoRio.BiometricTypes.FacialRecognition));

            // The constructor only builds the face view (a Windows Forms control, which needs a
            // display) and the commands; Initialize is where the licence is needed.
            var vm = (FacialRecognitionEnrollmentVM)FormatterServices.GetUninitializedObject(typeof(FacialRecognitionEnrollmentVM));
            await vm.Initialize();

            Assert.False(string.IsNullOrEmpty(vm.UserInstructions));
            Assert.Equal(Common.Resources.GUIStrings.LicensesNotFound, vm.UserInstructions);
        }

        [Fact]
        public async Task FaceLogin_ClosingTheWindow_ReportsCancelledOnlyWhenNoResultCameFirst()
        {
            var results = new List<BiometricsResult>();
            new FaceRecognitionLoginVM("none.face", results.Add).EmergencyCancel();
            Assert.Equal(BiometricsResult.Cancelled, Assert.Single(results));

            // A missing template is reported at once; that result closes the window, as BiometricWindows does.
            results.Clear();
            FaceRecognitionLoginVM vm = null;
            bool closed = false;
            vm = new FaceRecognitionLoginVM("none.face", r => { if (!closed) { closed = true; vm.EmergencyCancel(); } results.Add(r); });
            await vm.TakePictures();
            Assert.Equal(BiometricsResult.NoReferenceSubject, Assert.Single(results));
        }

        /// <summary>
        /// Login windows that answer at once: the face window as FaceRecognitionLoginVM does on a match.
        /// </summary>
        private sealed class MatchingFaceWindows : DranoRio.IBiometricWindows
        {
            public readonly List<DranoRio.BiometricTypes> Shown = new List<DranoRio.BiometricTypes>();
            public BiometricsResult SetupVerification(DranoRio.BiometricTypes type) { return BiometricsResult.OK; }
            public BiometricsResult SetupEnrollment(DranoRio.BiometricTypes type) { return BiometricsResult.OK; }
            public void ShowLogin(DranoRio.BiometricTypes type, string templateFilePath, Action<BiometricsResult> callback)
            {
                Shown.Add(type);
                callback(type == DranoRio.BiometricTypes.FacialRecognition ? BiometricsResult.OK : BiometricsResult.Failed);
            }
            public void ShowEnrollment(DranoRio.BiometricTypes type, Action<byte[], int> callback) { callback(null, 0); }
        }

        [Fact]
        public void KioskBiometricLogin_FaceMatch_LogsInWithoutFingerprint()
        {
            var employee = new ATCGUI.BusinessClasses.Employee { EmployeeId = 987601, FaceTimeStamp = DateTime.UtcNow };
            string facePath = ATCGUI.BusinessClasses.FileConstants.GetEmployeeFacePath(employee.EmployeeId);
            Directory.CreateDirectory(Path.GetDirectoryName(facePath));
            File.WriteAllBytes(facePath, new byte[] { 1 });
            var windows = new MatchingFaceWindows();
            DranoRio.BiometricsGui.Windows = windows;
            try
            {
                var manager = new ATCGUI.BusinessClasses.BiometricsManager();
                manager.Initialize();
                ATCGUI.BusinessClasses.BiometricLoginResults results = null;
                manager.BiometricLogin(employee, r => results = r);

                Assert.True(results.Success);
                Assert.Equal(DranoRio.BiometricTypes.FacialRecognition, Assert.Single(windows.Shown));
            }
            finally
            {
                DranoRio.BiometricsGui.Windows = null;
                File.Delete(facePath);
            }
        }
    }
}
