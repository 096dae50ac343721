using System;
using System.Linq;
using AlriTra.Common;
using ATC_Admin;
using System.Windows.Threading;
using System.Windows;
using System.Timers;
using System.Threading;

namespace ATC_Admin.BusinessClasses
{
    /// <summary>
    /// Turns badge input into UserScanReceived events, from two sources: keystrokes from the global
    /// keyboard hook (keyboard-wedge readers or typed input) and timer polling of the USB proximity
    /// reader.
    /// </summary>
    public class AdminInputMonitor
    {
        //
        // Local objects
        //
        private AdminMediator mMediator;

        //
        // Card Reader Members
        //
        private const int USB_BUFFER_MAX_SIZE_BYTES = 16;
        private readonly System.Timers.Timer mReaderPollingTimer = new System.Timers.Timer(250);
        private readonly System.Timers.Timer mPollingRestartTimer = new System.Timers.Timer(1250);

        public AdminInputMonitor(AdminMediator mediator)
        {
            mMediator = mediator;
        }

        /// <summary>
        /// Returns true only when a USB reader was found; the keyboard hook is set either way.
        /// </summary>
        public bool Connect()
        {
            bool result = false;

            // Clears any partial keyed input left from an earlier session.
            mKeyboardBuffer = "";

            //
            // Set up the global hook
            //
            WinKeyCapture.KeyCaptured += new KeyCaptureEventHandler(OnKeyCaptured);
            WinKeyCapture.SetHook();

            //
            // Attempt to connect to card reader
            //
            try
            {
                // Disconnects first so a second Connect starts from a fresh USB session rather
                // than stacking another one.
                RFIDeas_pcProxAPI.pcProxDLLAPI.USBDisconnect();
                if (RFIDeas_pcProxAPI.pcProxDLLAPI.usbConnect() == 1)
                {
                    long id = RFIDeas_pcProxAPI.pcProxDLLAPI.GetDID();
                    Log.Write("Connected to card reader DeviceID: " + id);
                    // Handlers are added only when a reader is found, and each successful Connect
                    // adds another, so one Connect per Disconnect keeps them balanced.
                    mReaderPollingTimer.Elapsed += OnPollingTimerElapsed;
                    mReaderPollingTimer.Start();
                    mPollingRestartTimer.Elapsed += OnPollingRestartTimerElapsed;
                    result = true;
                }
                else
                {
                    Log.Write("No card reader devices found.");
                }
            }
            catch (Exception)
            {
                //the .net profile maybe broken, so try and re-connect
                //
                //Attempt to connect to card reader
                //
                try
                {
                    RFIDeas_pcProxAPI.pcProxDLLAPI.USBDisconnect();
                    if (RFIDeas_pcProxAPI.pcProxDLLAPI.usbConnect() == 1)
                    {
                        long id = RFIDeas_pcProxAPI.pcProxDLLAPI.GetDID();
                        Log.Write("Connected to card reader DeviceID: " + id);
                        mReaderPollingTimer.Elapsed += OnPollingTimerElapsed;
                        mReaderPollingTimer.Start();
                        mPollingRestartTimer.Elapsed += OnPollingRestartTimerElapsed;
                        result = true;
                    }
                    else
                    {
                        Log.Write("No card reader devices found.");
                    }

                }
                catch (Exception ex)
                {
                    Log.Write(Log.Type.ERROR_LOG, "Unable to start up the badge reader! {0}", ex);
                }
            }
            return result;
        }

        public void Disconnect()
        {
            //
            // Clean up the global hook
            //
            WinKeyCapture.UnHook();
            // Removing a new delegate instance works because delegate equality compares target and
            // method.
            WinKeyCapture.KeyCaptured -= new KeyCaptureEventHandler(OnKeyCaptured);
            //
            // Disconnect from card reader
            //
            try
            {
                RFIDeas_pcProxAPI.pcProxDLLAPI.USBDisconnect();
                Log.Write("Disconnected from card reader");
                mReaderPollingTimer.Stop();
                mReaderPollingTimer.Elapsed -= OnPollingTimerElapsed;
                mPollingRestartTimer.Elapsed -= OnPollingRestartTimerElapsed;
            }
            catch (Exception)
            {
                //
                // Disconnect from card reader
                //
                try
                {
                    RFIDeas_pcProxAPI.pcProxDLLAPI.USBDisconnect();
                    Log.Write("Disconnected from card reader");
                    mReaderPollingTimer.Stop();
                    mReaderPollingTimer.Elapsed -= OnPollingTimerElapsed;
                    mPollingRestartTimer.Elapsed -= OnPollingRestartTimerElapsed;
                }
                catch (Exception exPolling)
                {
                    Log.Write(Log.Type.ERROR_LOG, "Unable to disconnect from the badge reader! {0}", exPolling);
                }
            }

        }

        private string mKeyboardBuffer = "";

        //
        // Keyboard Handler Members
        //

        private void OnKeyCaptured(Object obj)
        {
            int keyCode = (int)obj;

            // A CR terminates a keyed badge number
            if (keyCode == 13) //CR
            {
                Log.Write("GUI: Badge was keyed: [{0}]", mKeyboardBuffer);
                mMediator.BoxEventAggregator.GetEvent<UserScanReceived>().Publish(mKeyboardBuffer);
                mKeyboardBuffer = "";
            }
            else if (keyCode >= 48 && keyCode <= 57 || keyCode >= 65 && keyCode <= 90)
            {
                mKeyboardBuffer += ((char)keyCode).ToString();
            }
            else if (keyCode >= 96 && keyCode <= 105)
            {
                mKeyboardBuffer += (keyCode - 96).ToString();
            }
        }

        private void OnPollingTimerElapsed(object sender, ElapsedEventArgs e)
        {
            //
            // Use a try/catch in case we are interrupted during the callback while shutting down.  Otherwise
            // we get an exception that we are launching a callback while the path it's pointing to has been cleared.
            //
            try {

                // Only while the mediator has the scanner SDK on; otherwise ticks keep firing but
                // do nothing.
                if ( mMediator.mScannerSdkEnabled ){

                    // The elapsed event runs on a thread-pool thread, so the reader check is
                    // queued to the WPF dispatcher thread, and the reads and publish happen there.
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (DispatcherOperationCallback)delegate(object data)
                    {
                        CheckForBadgeData(data);
                        return null;       

                    }, e);

                }

            } catch (Exception thrownException ) {
                Log.Write(Log.Type.ERROR_LOG, "AdminInputMonitor was unable to launch the CheckForBadgeData callback.  We were probably shutting down the system.");
            }

        }

        /// <summary>
        /// Hands polling back to the main timer after a pause; it is subscribed in Connect and
        /// removed in Disconnect.
        /// </summary>
        private void OnPollingRestartTimerElapsed(object sender, ElapsedEventArgs e)
        {
            mPollingRestartTimer.Stop();
            mReaderPollingTimer.Start();
        }

        private void CheckForBadgeData(object data)
        {
            // The return value is the card data length in bits; zero or less means no card is
            // present, so nothing is published.
            int cardDataLengthInBits = RFIDeas_pcProxAPI.pcProxDLLAPI.getActiveID(USB_BUFFER_MAX_SIZE_BYTES);

            // If any data was returned, parse it and notify listeners
            if (cardDataLengthInBits > 0)
            {
                // Polling stops while this card is read and published, so the timer cannot queue
                // another read partway through, and starts again once the event has gone out.
                mReaderPollingTimer.Stop();
                // Rounds the bit count up to whole bytes, e.g. 26 bits gives 3 bytes, 32 bits
                // gives 4.
                int cardDataLengthInBytes = cardDataLengthInBits / 8;

                if (cardDataLengthInBits % 8 != 0)
                {
                    cardDataLengthInBytes++;
                }

                string badgeString = string.Empty;
                for (Int16 i = 0; i < cardDataLengthInBytes; ++i)
                {
                    // Each byte is prepended, so index 0 ends up rightmost in the hex string; for
                    // bytes 0x12, 0x34, 0x56 at indices 0-2 the badge string is "563412".
                    badgeString = RFIDeas_pcProxAPI.pcProxDLLAPI.getActiveID_byte(i).ToString("X2") + badgeString;
                }

                Log.Write("Admin: Badge was scanned: [{0}]", badgeString);

                mMediator.BoxEventAggregator.GetEvent<UserScanReceived>().Publish(badgeString);

                mReaderPollingTimer.Start();
            }
        }
    }
}
