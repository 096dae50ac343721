using System;
using System.Runtime.InteropServices;

namespace Common
{
    /// <summary>
    /// Connects to and disconnects from a Windows network share (UNC path) with given credentials,
    /// through the Windows networking API (mpr.dll).
    /// </summary>
    public static class NetworkShare
    {
        private const int RESOURCETYPE_DISK = 1;
        private const int CONNECT_TEMPORARY = 4;
        private const int ERROR_NOT_CONNECTED = 2250;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private class NetResource
        {
            public int Scope;
            public int Type;
            public int DisplayType;
            public int Usage;
            public string LocalName;
            public string RemoteName;
            public string Comment;
            public string Provider;
        }

        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        private static extern int WNetAddConnection2(NetResource netResource, string password, string username, int flags);

        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        private static extern int WNetCancelConnection2(string name, int flags, bool force);

        public static void ConnectToShare(string uri, string username, string password)
        {
            var resource = new NetResource { Type = RESOURCETYPE_DISK, RemoteName = uri };
            int result = WNetAddConnection2(resource, password, username, CONNECT_TEMPORARY);
            if (result != 0)
            {
                throw new System.ComponentModel.Win32Exception(result, "Could not connect to share " + uri);
            }
        }

        public static void DisconnectFromShare(string uri, bool force)
        {
            int result = WNetCancelConnection2(uri, 0, force);
            if (result != 0 && result != ERROR_NOT_CONNECTED)
            {
                throw new System.ComponentModel.Win32Exception(result, "Could not disconnect from share " + uri);
            }
        }
    }
}
