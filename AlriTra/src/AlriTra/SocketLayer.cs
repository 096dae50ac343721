using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using AlriTra.Common;

namespace AlriTra
{
    /// <summary>
    /// Where a socket connects or listens, and the name of the part that owns it (for the log).
    /// </summary>
    public class SocketSettings
    {
        public IPAddress ipAddress;
        public int port;
        public string owner;
    }

    public delegate void ClientDataReceivedDelegate(byte[] data);

    public delegate void DataReceivedDelegate(int bytesRead);

    /// <summary>
    /// TCP client for a device the PC connects to (the PCB). BeginConnecting connects in the background
    /// and raises ConnectionComplete whether or not it worked (see Connected). Reading is started by
    /// ResumeReading and stops after each block of data until ResumeReading is called again; a lost
    /// connection raises RestartingConnection.
    /// </summary>
    public class AsyncSocketClient : IDisposable
    {
        private const int BUFFER_SIZE = 65536;
        private readonly SocketSettings mSettings;
        private readonly byte[] mBuffer = new byte[BUFFER_SIZE];
        private readonly object mLock = new object();
        private Socket mSocket;
        private bool mLastAttemptFailed;
        private bool mReading;

        public event EventHandler ConnectionComplete;
        public event ClientDataReceivedDelegate ClientDataReceived;
        public event EventHandler RestartingConnection;

        public AsyncSocketClient(SocketSettings settings)
        {
            mSettings = settings;
        }

        public bool Connected
        {
            get
            {
                Socket s = mSocket;
                return s != null && s.Connected;
            }
        }

        public void BeginConnecting()
        {
            ThreadPool.QueueUserWorkItem(delegate
            {
                // a failed attempt is followed by a pause, so a device that is not up yet is not
                // hammered with connection requests
                if (mLastAttemptFailed)
                {
                    Thread.Sleep(1000);
                }
                Socket socket = new Socket(mSettings.ipAddress.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                try
                {
                    socket.Connect(new IPEndPoint(mSettings.ipAddress, mSettings.port));
                    lock (mLock)
                    {
                        CloseSocket();
                        mSocket = socket;
                        mReading = false;
                    }
                    mLastAttemptFailed = false;
                    Log.Write("{0}: connected to {1}:{2}", mSettings.owner, mSettings.ipAddress, mSettings.port);
                }
                catch (Exception e)
                {
                    mLastAttemptFailed = true;
                    socket.Close();
                    Log.Write(Log.Type.WARN, "{0}: connect to {1}:{2} failed: {3}", mSettings.owner, mSettings.ipAddress, mSettings.port, e.Message);
                }
                ConnectionComplete?.Invoke(this, EventArgs.Empty);
            });
        }

        /// <summary>
        /// Reads the next block of data; ClientDataReceived is raised with it.
        /// </summary>
        public void ResumeReading()
        {
            Socket socket;
            lock (mLock)
            {
                socket = mSocket;
                if (socket == null || mReading)
                    return;
                mReading = true;
            }
            try
            {
                socket.BeginReceive(mBuffer, 0, mBuffer.Length, SocketFlags.None, OnReceive, socket);
            }
            catch (Exception e)
            {
                mReading = false;
                ConnectionLost(socket, e);
            }
        }

        private void OnReceive(IAsyncResult ar)
        {
            Socket socket = (Socket)ar.AsyncState;
            int read;
            try
            {
                read = socket.EndReceive(ar);
            }
            catch (Exception e)
            {
                mReading = false;
                ConnectionLost(socket, e);
                return;
            }
            mReading = false;
            if (read <= 0)
            {
                ConnectionLost(socket, null);
                return;
            }
            byte[] data = new byte[read];
            Array.Copy(mBuffer, data, read);
            ClientDataReceived?.Invoke(data);
        }

        private void ConnectionLost(Socket socket, Exception e)
        {
            lock (mLock)
            {
                if (socket != mSocket)
                    return;
                CloseSocket();
            }
            Log.Write(Log.Type.WARN, "{0}: connection closed{1}", mSettings.owner, e == null ? "" : ": " + e.Message);
            RestartingConnection?.Invoke(this, EventArgs.Empty);
        }

        public void Send(byte[] data)
        {
            Socket socket = mSocket;
            if (socket == null)
                throw new InvalidOperationException(mSettings.owner + " socket is not connected");
            socket.Send(data);
        }

        private void CloseSocket()
        {
            if (mSocket != null)
            {
                try { mSocket.Shutdown(SocketShutdown.Both); } catch (Exception) { }
                mSocket.Close();
                mSocket = null;
            }
        }

        public void Dispose()
        {
            Socket socket;
            lock (mLock)
            {
                socket = mSocket;
            }
            if (socket != null)
            {
                ConnectionLost(socket, null);
            }
        }
    }

    /// <summary>
    /// TCP server a device connects to (a camera). It listens on the settings' address and port from
    /// the start and takes one connection at a time, raising ConnectionComplete for each. Each block of
    /// data read lands in Buffer and DataReceived is raised with its length; reading then waits for
    /// ResumeReading. When the device goes away the server waits for it to connect again.
    /// </summary>
    public class AsyncSocketServer : IDisposable
    {
        private const int BUFFER_SIZE = 65536;
        private readonly SocketSettings mSettings;
        private readonly TcpListener mListener;
        private readonly object mLock = new object();
        private Socket mClient;
        private bool mDisposed;

        public byte[] Buffer { get; private set; }

        public event DataReceivedDelegate DataReceived;
        public event EventHandler ConnectionComplete;

        public AsyncSocketServer(SocketSettings settings)
        {
            mSettings = settings;
            Buffer = new byte[BUFFER_SIZE];
            mListener = new TcpListener(settings.ipAddress, settings.port);
            mListener.Start();
            Log.Write("{0}: listening on {1}:{2}", settings.owner, settings.ipAddress, settings.port);
            Accept();
        }

        public bool Connected
        {
            get
            {
                Socket s = mClient;
                return s != null && s.Connected;
            }
        }

        private void Accept()
        {
            try
            {
                mListener.BeginAcceptSocket(OnAccept, null);
            }
            catch (Exception e)
            {
                if (!mDisposed)
                    Log.Write(Log.Type.ERROR, "{0}: accept failed: {1}", mSettings.owner, e.Message);
            }
        }

        private void OnAccept(IAsyncResult ar)
        {
            Socket client;
            try
            {
                client = mListener.EndAcceptSocket(ar);
            }
            catch (Exception)
            {
                return; // listener stopped
            }
            lock (mLock)
            {
                if (mClient != null)
                {
                    mClient.Close();
                }
                mClient = client;
            }
            ConnectionComplete?.Invoke(this, EventArgs.Empty);
            ResumeReading();
        }

        public void ResumeReading()
        {
            Socket client = mClient;
            if (client == null)
                return;
            try
            {
                client.BeginReceive(Buffer, 0, Buffer.Length, SocketFlags.None, OnReceive, client);
            }
            catch (Exception e)
            {
                ClientLost(client, e);
            }
        }

        private void OnReceive(IAsyncResult ar)
        {
            Socket client = (Socket)ar.AsyncState;
            int read;
            try
            {
                read = client.EndReceive(ar);
            }
            catch (Exception e)
            {
                ClientLost(client, e);
                return;
            }
            if (read <= 0)
            {
                ClientLost(client, null);
                return;
            }
            DataReceivedDelegate handler = DataReceived;
            if (handler == null)
            {
                // nobody is taking data from the device at the moment: drop it and keep reading so a
                // disconnect is still seen
                ResumeReading();
                return;
            }
            handler(read);
        }

        private void ClientLost(Socket client, Exception e)
        {
            lock (mLock)
            {
                if (client != mClient)
                    return;
                mClient = null;
            }
            client.Close();
            if (mDisposed)
                return;
            Log.Write(Log.Type.WARN, "{0}: device disconnected{1}", mSettings.owner, e == null ? "" : ": " + e.Message);
            Accept();
        }

        public void Send(byte[] data)
        {
            Socket client = mClient;
            if (client == null)
                throw new InvalidOperationException(mSettings.owner + " has no connection");
            client.Send(data);
        }

        public void Dispose()
        {
            mDisposed = true;
            mListener.Stop();
            Socket client;
            lock (mLock)
            {
                client = mClient;
                mClient = null;
            }
            if (client != null)
                client.Close();
        }
    }
}
