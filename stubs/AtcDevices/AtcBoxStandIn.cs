// Stands in for the tool box hardware the middleware (014 AlriTra) reaches over TCP: the PCB (lock
// board with its bootloader) and the cameras. Plain stand-ins on 127.0.0.1 that answer the frames the
// middleware's own code sends (2-byte little-endian command id, 4-byte little-endian length, payload)
// and record what they were sent. No lock, camera or image processing is done.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace AtcDevices
{
    /// <summary>
    /// A frame sent by the middleware.
    /// </summary>
    public class DeviceFrame
    {
        public ushort Command;
        public byte[] Payload;
    }

    internal static class Frames
    {
        public static byte[] Build(ushort command, byte[] payload)
        {
            var frame = new byte[6 + payload.Length];
            BitConverter.GetBytes(command).CopyTo(frame, 0);
            BitConverter.GetBytes((uint)payload.Length).CopyTo(frame, 2);
            payload.CopyTo(frame, 6);
            return frame;
        }

        public static DeviceFrame Read(Stream stream)
        {
            var header = ReadExactly(stream, 6);
            if (header == null)
                return null;
            int len = (int)BitConverter.ToUInt32(header, 2);
            var payload = len == 0 ? new byte[0] : ReadExactly(stream, len);
            if (payload == null)
                return null;
            return new DeviceFrame { Command = BitConverter.ToUInt16(header, 0), Payload = payload };
        }

        private static byte[] ReadExactly(Stream stream, int count)
        {
            var buffer = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n;
                try { n = stream.Read(buffer, read, count - read); }
                catch (IOException) { return null; }
                catch (ObjectDisposedException) { return null; }
                if (n <= 0)
                    return null;
                read += n;
            }
            return buffer;
        }

        public static byte[] Status(byte bootMode, ushort version, ushort checksum)
        {
            return new[] { bootMode }
                .Concat(BitConverter.GetBytes(version))
                .Concat(BitConverter.GetBytes(checksum))
                .Concat(BitConverter.GetBytes(checksum)).ToArray();
        }
    }

    /// <summary>
    /// The PCB: listens on 127.0.0.1 (Port) for the middleware. Its bootloader answers status queries
    /// (0x5D/0xA0) with BOOT_ICMD_STATUS and switches between bootloader and application on 0x5D/0xA1;
    /// entering the application powers the cameras (CamerasPoweredOn). Every other command is answered
    /// with COMMAND_RESPONSE success (byte 1 = 0); CALIBRATION_QUERY_LOCK also reports the lock state.
    /// </summary>
    public class PcbStandIn : IDisposable
    {
        public const ushort BOOT_COMMAND = 0x5D;
        public const ushort BOOT_ICMD_STATUS = 0x60;
        public const ushort COMMAND_RESPONSE = 0x59;
        public const ushort LOCK_BOX = 0x62;
        public const ushort CALIBRATION_QUERY_LOCK = 0x65;

        private readonly TcpListener mListener;
        private readonly ushort mVersion;
        private readonly ushort mChecksum;
        private readonly List<DeviceFrame> mReceived = new List<DeviceFrame>();
        private TcpClient mClient;
        private bool mInApplication;
        private bool mLocked = true;
        private volatile bool mStopped;

        public event Action<DeviceFrame> CommandReceived;
        public event Action CamerasPoweredOn;

        public PcbStandIn(ushort firmwareVersion, ushort firmwareChecksum)
        {
            mVersion = firmwareVersion;
            mChecksum = firmwareChecksum;
            mListener = new TcpListener(IPAddress.Loopback, 0);
            mListener.Start();
            new Thread(Serve) { IsBackground = true, Name = "PCB stand-in" }.Start();
        }

        public int Port { get { return ((IPEndPoint)mListener.LocalEndpoint).Port; } }

        public bool Locked { get { return mLocked; } }

        public List<DeviceFrame> Received
        {
            get { lock (mReceived) return mReceived.ToList(); }
        }

        private void Serve()
        {
            while (!mStopped)
            {
                try
                {
                    mClient = mListener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                var stream = mClient.GetStream();
                DeviceFrame frame;
                while ((frame = Frames.Read(stream)) != null)
                {
                    lock (mReceived) mReceived.Add(frame);
                    Answer(stream, frame);
                    CommandReceived?.Invoke(frame);
                }
                mClient.Close();
            }
        }

        private void Answer(Stream stream, DeviceFrame frame)
        {
            byte[] reply;
            if (frame.Command == BOOT_COMMAND)
            {
                byte instruction = frame.Payload.Length > 0 ? frame.Payload[0] : (byte)0;
                bool powerOn = false;
                if (instruction == 0xA1)
                {
                    mInApplication = !mInApplication;
                    powerOn = mInApplication;
                }
                reply = Frames.Build(BOOT_ICMD_STATUS, Frames.Status((byte)(mInApplication ? 0 : 1), mVersion, mChecksum));
                stream.Write(reply, 0, reply.Length);
                if (powerOn)
                    CamerasPoweredOn?.Invoke();
                return;
            }
            if (frame.Command == LOCK_BOX && frame.Payload.Length > 0)
            {
                mLocked = frame.Payload[0] == 0;
            }
            var payload = new byte[] { (byte)frame.Command, 0, (byte)(mLocked ? 0 : 1) };
            reply = Frames.Build(COMMAND_RESPONSE, payload);
            stream.Write(reply, 0, reply.Length);
        }

        public void Dispose()
        {
            mStopped = true;
            mListener.Stop();
            mClient?.Close();
        }
    }

    /// <summary>
    /// A camera: it connects to the middleware's listening socket (127.0.0.1, port) when powered on,
    /// reports its bootloader status (BL_QUERY_RESPONSE), and on the boot instruction (0x5D/0xA1)
    /// restarts into its application: it reconnects and reports its health (C_cmd_Get_Camera_Health)
    /// for the instance number it holds, flagging a missing ID and system configuration until it has
    /// been sent both. Every camera command is answered with C_cmd_Response success, the picture command
    /// (C_cmd_Take_Image) with the Picture it is given after the success code.
    /// </summary>
    public class CameraStandIn : IDisposable
    {
        public const ushort C_cmd_Response = 1;
        public const ushort C_cmd_Take_Image = 4;
        public const ushort C_cmd_Get_Camera_Health = 8;
        public const ushort C_cmd_Set_One_Camera_Config = 15;
        public const ushort C_cmd_Set_Camera_Id = 16;
        public const ushort BL_QUERY_RESPONSE = 0x40;

        private readonly int mPort;
        private readonly byte mInstance;
        private readonly ushort mVersion;
        private readonly ushort mChecksum;
        private readonly List<DeviceFrame> mReceived = new List<DeviceFrame>();
        private TcpClient mClient;
        private bool mHasConfig;
        private bool mHasId;
        private volatile bool mStopped;

        public event Action<DeviceFrame> CommandReceived;

        public CameraStandIn(int port, byte instance, ushort firmwareVersion, ushort firmwareChecksum, bool configured)
        {
            mPort = port;
            mInstance = instance;
            mVersion = firmwareVersion;
            mChecksum = firmwareChecksum;
            mHasConfig = configured;
            mHasId = configured;
        }

        public bool Configured { get { return mHasConfig && mHasId; } }

        /// <summary>
        /// The picture (as the camera sends it) the camera answers C_cmd_Take_Image with.
        /// </summary>
        public byte[] Picture;

        public List<DeviceFrame> Received
        {
            get { lock (mReceived) return mReceived.ToList(); }
        }

        /// <summary>
        /// Power comes on: the camera starts in its bootloader.
        /// </summary>
        public void PowerOn()
        {
            new Thread(() => Run(false)) { IsBackground = true, Name = "camera stand-in " + mInstance }.Start();
        }

        private void Run(bool application)
        {
            while (!mStopped)
            {
                var client = new TcpClient();
                try
                {
                    client.Connect(IPAddress.Loopback, mPort);
                }
                catch (SocketException)
                {
                    client.Close();
                    Thread.Sleep(200);
                    continue;
                }
                var old = mClient;
                mClient = client;
                old?.Close();
                var stream = client.GetStream();
                if (!application)
                {
                    Send(stream, BL_QUERY_RESPONSE, Frames.Status(1, mVersion, mChecksum));
                }
                else
                {
                    ushort status = (ushort)((mHasId ? 0 : 1) | (mHasConfig ? 0 : 2));
                    Send(stream, C_cmd_Get_Camera_Health, new byte[] { mInstance, 0x20, (byte)status, (byte)(status >> 8) });
                }
                DeviceFrame frame;
                while ((frame = Frames.Read(stream)) != null)
                {
                    lock (mReceived) mReceived.Add(frame);
                    if (frame.Command == PcbStandIn.BOOT_COMMAND)
                    {
                        if (frame.Payload.Length > 0 && frame.Payload[0] == 0xA1)
                        {
                            // restart into the application
                            client.Close();
                            application = true;
                            Thread.Sleep(100);
                            CommandReceived?.Invoke(frame);
                            break;
                        }
                        Send(stream, BL_QUERY_RESPONSE, Frames.Status((byte)(application ? 0 : 1), mVersion, mChecksum));
                    }
                    else
                    {
                        if (frame.Command == C_cmd_Set_One_Camera_Config) mHasConfig = true;
                        if (frame.Command == C_cmd_Set_Camera_Id) mHasId = true;
                        var picture = frame.Command == C_cmd_Take_Image ? Picture ?? new byte[0] : new byte[0];
                        Send(stream, C_cmd_Response, new byte[] { (byte)frame.Command, 0 }.Concat(picture).ToArray());
                    }
                    CommandReceived?.Invoke(frame);
                }
                if (frame != null)
                    continue; // reconnect after the restart
                return;
            }
        }

        private static void Send(Stream stream, ushort command, byte[] payload)
        {
            var data = Frames.Build(command, payload);
            try { stream.Write(data, 0, data.Length); }
            catch (IOException) { }
        }

        public void Dispose()
        {
            mStopped = true;
            mClient?.Close();
        }
    }
}
