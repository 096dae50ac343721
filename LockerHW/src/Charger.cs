using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using AlriTra.Common;

namespace LockerHW
{
    public delegate void ChargerReadyDelegate(Error error);

    /// <summary>
    /// The locker's charger board: it powers the RFID module through a relay, drives the door lock,
    /// reports the door, battery and AC state, and can cut the system power.
    ///
    /// The board is reached over TCP at the address in the environment variable ATC_LOCKER_CHARGER
    /// ("host:port", 127.0.0.1:50128 when unset). Frames both ways are laid out as the toolbox PCB's:
    /// a 2-byte little-endian command id, a 4-byte little-endian payload length, then the payload.
    ///   QueryVersion (1)  -> board replies QueryVersion with version and checksum (2 x ushort LE)
    ///   Unlock (2)        -> board replies Unlock, then DoorStatus frames as the door moves
    ///   DoorStatus (3)    &lt;- board: [unlocked, open, unlocking] (0/1 each)
    ///   Relay (4)         -> [1 = RFID relay on, 0 = off]; board replies Relay when switched
    ///   ChargerStatus (5) &lt;- board: [AC present (0/1)] then the status report
    ///                        (ChargerStatus.ProcessChargerStatusData)
    ///   PowerOff (6)      -> delay in seconds (ushort LE); board replies PowerOff
    /// Every reply other than DoorStatus and ChargerStatus is passed on through ChargerResponseAlert.
    /// </summary>
    public class Charger : IDisposable
    {
        private enum ChargerCommand : ushort
        {
            QueryVersion = 1,
            Unlock = 2,
            DoorStatus = 3,
            Relay = 4,
            ChargerStatus = 5,
            PowerOff = 6
        }

        public const string AddressVariable = "ATC_LOCKER_CHARGER";
        private const string DefaultAddress = "127.0.0.1:50128";
        private const int ReconnectDelayMs = 5000;
        private const int RelayResponseTimeoutMs = 5000;

        public event ChargerReadyDelegate ChargerReady;
        public event ChargerStatusDelegate ChargerStatusAlert;
        public event LockerDoorStatusChange DoorStatusAlert;
        public event ChargerResponseDelegate ChargerResponseAlert;

        private readonly string mFirmwareVersion;
        private readonly string mFirmwareChecksum;
        private readonly bool mBootBypass;
        private readonly ChargerStatus mChargerStatus;

        private readonly object mSendLock = new object();
        private readonly AutoResetEvent mRelaySwitched = new AutoResetEvent(false);
        private TcpClient mClient;
        private NetworkStream mStream;
        private Thread mThread;
        private volatile bool mDisposed;
        private bool mReady;

        /// <param name="firmwareVersion">expected board firmware version (hex)</param>
        /// <param name="firmwareChecksum">expected board firmware checksum (hex)</param>
        /// <param name="bootBypass">true accepts the board without checking its firmware</param>
        /// <param name="chargerConfig">hardware fitted to the charger</param>
        public Charger(string firmwareVersion, string firmwareChecksum, bool bootBypass, ChargerConfig chargerConfig)
        {
            mFirmwareVersion = firmwareVersion;
            mFirmwareChecksum = firmwareChecksum;
            mBootBypass = bootBypass;
            mChargerStatus = new ChargerStatus(chargerConfig, 6);
        }

        /// <summary>
        /// Connects to the board in the background (retrying until Dispose) and checks its firmware;
        /// ChargerReady reports the outcome.
        /// </summary>
        public void Start()
        {
            Log.Write("Starting charger");
            mThread = new Thread(Run) { IsBackground = true, Name = "Charger" };
            mThread.Start();
        }

        public void UnlockCommandSend()
        {
            Log.Write("Charger: unlock");
            Send(ChargerCommand.Unlock, new byte[0]);
        }

        /// <summary>
        /// Switches the RFID relay on and waits until the board reports it switched.
        /// </summary>
        public void RelayOpen()
        {
            SetRelay(true);
        }

        public void RelayClose()
        {
            SetRelay(false);
        }

        public void PowerOffSystem(int shutdownDelaySeconds)
        {
            Log.Write(Log.Type.INFO, "Charger: power off system after {0} seconds", shutdownDelaySeconds);
            Send(ChargerCommand.PowerOff, BitConverter.GetBytes((ushort)shutdownDelaySeconds));
        }

        public void Dispose()
        {
            mDisposed = true;
            CloseConnection();
        }

        private void SetRelay(bool on)
        {
            mRelaySwitched.Reset();
            Send(ChargerCommand.Relay, new byte[] { (byte)(on ? 1 : 0) });
            if (!mRelaySwitched.WaitOne(RelayResponseTimeoutMs))
            {
                Log.Write(Log.Type.Warning, "Charger did not confirm relay {0}", on ? "on" : "off");
            }
        }

        private void Send(ChargerCommand command, byte[] payload)
        {
            byte[] frame = BitConverter.GetBytes((ushort)command)
                .Concat(BitConverter.GetBytes((uint)payload.Length))
                .Concat(payload).ToArray();
            lock (mSendLock)
            {
                if (mStream == null)
                {
                    Log.Write(Log.Type.ERROR, "Charger not connected, {0} not sent", command);
                    return;
                }
                try
                {
                    mStream.Write(frame, 0, frame.Length);
                }
                catch (Exception e)
                {
                    Log.Write(Log.Type.ERROR, "Charger send of {0} failed: {1}", command, e.Message);
                }
            }
        }

        private static void ParseAddress(out string host, out int port)
        {
            string address = Environment.GetEnvironmentVariable(AddressVariable);
            if (string.IsNullOrEmpty(address))
            {
                address = DefaultAddress;
            }
            int colon = address.LastIndexOf(':');
            host = address.Substring(0, colon);
            port = int.Parse(address.Substring(colon + 1), CultureInfo.InvariantCulture);
        }

        private void Run()
        {
            ParseAddress(out string host, out int port);
            while (!mDisposed)
            {
                try
                {
                    TcpClient client = new TcpClient();
                    client.Connect(host, port);
                    lock (mSendLock)
                    {
                        mClient = client;
                        mStream = client.GetStream();
                    }
                    Log.Write("Connected to charger at {0}:{1}", host, port);
                    if (!mReady)
                    {
                        Send(ChargerCommand.QueryVersion, new byte[0]);
                    }
                    ReadFrames(client.GetStream());
                }
                catch (Exception e)
                {
                    if (!mDisposed)
                    {
                        Log.Write(Log.Type.Warning, "Charger connection at {0}:{1}: {2}", host, port, e.Message);
                    }
                }
                CloseConnection();
                if (!mDisposed)
                {
                    Thread.Sleep(ReconnectDelayMs);
                }
            }
        }

        private void CloseConnection()
        {
            lock (mSendLock)
            {
                mStream = null;
                mClient?.Close();
                mClient = null;
            }
        }

        private void ReadFrames(Stream stream)
        {
            byte[] header = new byte[6];
            while (!mDisposed)
            {
                ReadExactly(stream, header);
                int command = BitConverter.ToUInt16(header, 0);
                int length = (int)BitConverter.ToUInt32(header, 2);
                byte[] payload = new byte[length];
                ReadExactly(stream, payload);
                ProcessFrame(command, payload);
            }
        }

        private static void ReadExactly(Stream stream, byte[] buffer)
        {
            int read = 0;
            while (read < buffer.Length)
            {
                int n = stream.Read(buffer, read, buffer.Length - read);
                if (n == 0)
                {
                    throw new EndOfStreamException("Charger closed the connection");
                }
                read += n;
            }
        }

        private void ProcessFrame(int command, byte[] data)
        {
            switch ((ChargerCommand)command)
            {
                case ChargerCommand.QueryVersion:
                    ProcessVersion(data);
                    break;

                case ChargerCommand.DoorStatus:
                    DoorStatusAlert?.Invoke(data[0] != 0, data[1] != 0, data[2] != 0);
                    break;

                case ChargerCommand.ChargerStatus:
                    mChargerStatus.AC_Present = data.Length > 0 && data[0] != 0;
                    if (mChargerStatus.ProcessChargerStatusData(data.Skip(1).ToArray()))
                    {
                        if (mChargerStatus.Validate())
                        {
                            ChargerStatusAlert?.Invoke(mChargerStatus);
                        }
                        else
                        {
                            Log.Write(Log.Type.ERROR, $"Charger Status Invalid: {mChargerStatus.LogInfo()}");
                        }
                    }
                    break;

                default:
                    if ((ChargerCommand)command == ChargerCommand.Relay)
                    {
                        mRelaySwitched.Set();
                    }
                    ChargerResponseAlert?.Invoke(command, data);
                    break;
            }
        }

        private void ProcessVersion(byte[] data)
        {
            ushort version = BitConverter.ToUInt16(data, 0);
            ushort checksum = BitConverter.ToUInt16(data, 2);
            Error result;
            if (mBootBypass
                || (version == ushort.Parse(mFirmwareVersion, NumberStyles.HexNumber)
                    && checksum == ushort.Parse(mFirmwareChecksum, NumberStyles.HexNumber)))
            {
                Log.Write(Log.Type.INFO, "Charger: Firmware Version: {0:X}", version);
                result = new Error(ReturnValue.Ok, "Charger Inited.");
            }
            else
            {
                Log.Write(Log.Type.ERROR, "Charger: Firmware Version is {0:X} checksum {1:X} but should be {2} checksum {3}",
                    version, checksum, mFirmwareVersion, mFirmwareChecksum);
                result = new Error(ReturnValue.FAIL, "Charger firmware version mismatch");
            }
            mReady = true;
            ChargerReady?.Invoke(result);
        }
    }
}
