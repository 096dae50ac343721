// Stands in for the RF IDeas pcProx managed API (pcProxAPI.dll) and its USB badge reader, with only
// the members the admin's AdminInputMonitor and the kiosk's RfIdeasInputMonitor use. No badge
// reader is attached to this machine: no device is found, so no connection is made and no card is
// ever reported.
namespace RFIDeas_pcProxAPI
{
    public static class pcProxDLLAPI
    {
        /// <summary>
        /// Connects to the first USB reader; 1 when one was found, 0 when none was.
        /// </summary>
        public static int usbConnect()
        {
            return 0;
        }

        public static void USBDisconnect()
        {
        }

        /// <summary>
        /// Device ID of the connected reader; 0 when none is connected.
        /// </summary>
        public static long GetDID()
        {
            return 0;
        }

        /// <summary>
        /// Fetches the card on the reader into the reader's buffer (at most bufferMaxBytes) and
        /// returns its length in bits; 0 when no card is present.
        /// </summary>
        public static int getActiveID(int bufferMaxBytes)
        {
            return 0;
        }

        /// <summary>
        /// Byte index of the card fetched by getActiveID; 0 when no card was fetched.
        /// </summary>
        public static byte getActiveID_byte(short index)
        {
            return 0;
        }
    }
}
