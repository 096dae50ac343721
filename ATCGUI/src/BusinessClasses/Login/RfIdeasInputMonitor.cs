using System;
using System.Timers;
using AlriTra.Common;
using RFIDeas_pcProxAPI;

namespace ATCGUI.BusinessClasses.Login
{
    /// <summary>
    /// The RF IDeas USB badge reader (pcProx API), polled as the admin's AdminInputMonitor polls it:
    /// every 250 ms the card on the reader is fetched, and its bytes in hex, the first byte
    /// rightmost, are reported as a login attempt from the badge reader.
    /// </summary>
    public class RfIdeasInputMonitor
    {
        private const int USB_BUFFER_MAX_SIZE_BYTES = 16;
        private readonly Timer mReaderPollingTimer = new Timer(250);

        public event LoginAttemptDelegate LoginAttempt;

        /// <summary>
        /// Connects to the first USB reader and starts polling it; false when no reader was found.
        /// </summary>
        public bool Connect()
        {
            try
            {
                pcProxDLLAPI.USBDisconnect();
                if (pcProxDLLAPI.usbConnect() != 1)
                {
                    Log.Write("No card reader devices found.");
                    return false;
                }
                Log.Write("Connected to card reader DeviceID: " + pcProxDLLAPI.GetDID());
                mReaderPollingTimer.Elapsed += (s, e) => CheckForBadgeData();
                mReaderPollingTimer.Start();
                return true;
            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.ERROR_LOG, "Unable to start up the badge reader! {0}", ex);
                return false;
            }
        }

        private void CheckForBadgeData()
        {
            int cardDataLengthInBits = pcProxDLLAPI.getActiveID(USB_BUFFER_MAX_SIZE_BYTES);
            if (cardDataLengthInBits <= 0)
            {
                return;
            }
            // Polling stops while this card is read and reported.
            mReaderPollingTimer.Stop();
            string badge = string.Empty;
            for (short i = 0; i < (cardDataLengthInBits + 7) / 8; ++i)
            {
                badge = pcProxDLLAPI.getActiveID_byte(i).ToString("X2") + badge;
            }
            LoginAttemptDelegate handler = LoginAttempt;
            if (handler != null)
            {
                handler(new LoginAttemptData { Source = LoginMonitorSources.RfIdeasBadgeReader, Badge = badge });
            }
            mReaderPollingTimer.Start();
        }
    }
}
