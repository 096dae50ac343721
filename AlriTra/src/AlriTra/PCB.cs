/*
 * Runs the link to the PCB over a TCP socket. It frames outgoing commands, splits incoming buffers
 * into frames and dispatches them, runs the bootloader handshake that checks or reflashes
 * firmware, and passes the results to the mediator. Once connected it queries boot status, and
 * ProcessBootStatus then either starts a download, switches the board between boot and application
 * mode, or sends the lock delay; the success response to that lock delay marks the PCB ready.
 * Mediator handlers, bootloader callbacks and the shutdown path of the response handler all send
 * through SendDataToPcb, which allows one outstanding command at a time through the shared
 * isCmdPending and mPendingCommand fields. mResponseTimer serves both as the connect timeout and
 * as the command response timeout.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using AlriTra.Common;
using Common.Resources;
using Mediator;
using ChargerConfig = AlriTra.Common.ChargerConfig;
using Timer = System.Timers.Timer;

namespace AlriTra
{
    /// <summary>
    /// The constructor subscribes to the mediator events and opens the socket, so creating an
    /// instance starts connecting at once unless SIM_HWComm is set. State is shared between socket
    /// callbacks, timer callbacks and mediator handlers, which can run on different threads.
    /// </summary>
    class PCB : IChargerToolbox, IColleague, IDisposable
    {
        #region Data Members

        // Mediator reference
        private readonly IMediator mediator;

        // Client socket connection to PCB
        private readonly AsyncSocketClient mySocket;

        // Indicates when command is pending (waiting for response)
        private Boolean isCmdPending;

        // Indicates what command is pending (waiting for response)
        private ATC_HardwareCommands mPendingCommand;

        // Indicates if PCB is ready to receive commands
        private Boolean mPCBReady;

        // Indicates whether the PCB's current Firmware version has been verified
        private Boolean mBootloaderFwVerified;

        private const Boolean mEmulatorBootBypass = false;

        // The diagnostic monitor for the PCB
        private readonly Diagnostics diagnosticMonitor;

        // Timer for pending command responses
        private readonly Timer mResponseTimer;

        // Indicates whether the PCB has been told to shutdown
        private Boolean mShutdown = false;

        // Indicates whether the PCB is busy
        private Boolean mPCBBusy;

        // Indicates the number of attempts to send the Downloader file to the PCB Bootloader
        private int mDownloadAttempts = 3;

        // The bytes of the pending command
        private byte[] mPendingCommandData;

        // The bootloader used to arm and perform field updates.
        // This can be either, depending on target configuration:
        // - BootloaderFlash, which issues direct writes to a serial port that is readable by SREC_Reader
        // - BootloaderLockboardPi, which communicates via TCP to SREC_Reader that sits atop a linux-based system
        // Both utilize a similar BootStatusResponse structure. See Common\Bootloader package for more info.
        private readonly AbstractBootloader mPcbBootloader;

        // Flag that controls the number of connect attempts
        private Boolean stopReconnects = false;

        // used to verify that the PCB has the correct lock delay set before we go into main mode
        private Boolean waitingForLockDelayResponse;

        // used to report charger status
        private readonly ChargerStatus mChargerStatus;

        /// <summary>
        /// Expected firmware version as a hexadecimal string. ProcessBootStatus parses it to a
        /// ushort, so a setting of "1A2B" is compared with the reported value 0x1A2B.
        /// </summary>
        private readonly String mFirmwareVersion;

        /// <summary>
        /// Expected checksum, also in hexadecimal. The checksum the board calculates and the one it
        /// stores must both equal it before the firmware counts as verified.
        /// </summary>
        private readonly String mFirmwareChecksum;

        // This holds the PCB Firmware filename used in error messaging
        private String mFirmwareFilename = null;

        // When set to true, the lockboard has a different architecture. Things like the firmware and connection need to be addressed differently
        private readonly bool mIsLockboardPi;

        // this is being stored as a class member to facilitate persisting it across client socket connects and disconnects
        private BatteryEjectModeCommand mRequestedBatteryEjectMode;

        // used to request a shutdown
        private Boolean mTriggerChargerShutdown;

        // delay sent to PCB to trigger shutdown, all the GUI can ask for is that the power be gone at the end of the charger shutdown process.
        // the delay is chosen in the PCB code; might manifest a parameter for that if any other client needs it
        private int mChargerShutdownDelaySeconds = 30;

        // Separate system mode from system state since they will be different
        private SystemMode mSystemModeCommanded = SystemMode.Idle;
        #endregion

        #region Constructor
        /// <summary>
        /// Chooses the timer length, the firmware identity and the bootloader for the
        /// configuration, wires the mediator events, then opens the socket. If SIM_HWComm is a
        /// positive integer the constructor returns before the socket exists, so mySocket stays
        /// null and the timer is never started.
        /// </summary>
        public PCB(IMediator mediator, ChargerConfig chargerConfig)
        {
            Log.Write("Entered PCB Constructor");
            this.mediator = mediator;
            PCBNode pcbNodeConfig = mediator.Configuration.Pcb;

            mIsLockboardPi = chargerConfig.HasFlag(ChargerConfig.Lockboard);

            if (mIsLockboardPi)
            {
                // System.Timers.Timer takes milliseconds, so the lockboard allows 36 seconds for a
                // connect or a command response, against 24 seconds on the other target.
                mResponseTimer = new Timer(36000);
                mFirmwareVersion = mediator.Firmware.LockboardPiVersion;
                mFirmwareChecksum = mediator.Firmware.LockboardPiChecksum;
                mFirmwareFilename = null; // will be populated lockboard Firmware install
                // Only the lockboard creates a ChargerStatus. On the other target CHARGER_STATUS
                // frames are dropped by the null-conditional check in ProcessMsg.
                mChargerStatus = new ChargerStatus(chargerConfig, 6);
                mPcbBootloader = new BootloaderLockboardPi("PCB", OnBootloaderDataToSend, OnBootloaderFinished);
            }
            else
            {
                mResponseTimer = new Timer(24000);
                mFirmwareVersion = mediator.Firmware.PCBVersion;
                mFirmwareChecksum = mediator.Firmware.PCBChecksum;
                // The flash image is named after the expected version; version 1A2B gives
                // PCB.srec.1A2B, which ProcessBootStatus later loads from the ..\Downloader\
                // folder.
                mFirmwareFilename = "PCB.srec." + mediator.Firmware.PCBVersion;
                mPcbBootloader = new BootloaderFlash("PCB", OnBootloaderDataToSend, OnBootloaderFinished);
            }
            // Each boot status the bootloader decodes comes back through ProcessBootStatus, which
            // decides every later step of startup.
            mPcbBootloader.BootloaderStatusAvailable += ProcessBootStatus;
            diagnosticMonitor = new Diagnostics("PCB", mediator);

            //  for hardware access
            mResponseTimer.Elapsed += mResponseTimer_Elapsed;
            // Most of these handlers end in SendCommandToPcb, so the thread raising the mediator
            // event can be held while another command is still pending.
            this.mediator.MediatorLockBoxRequested += onMediatorLockBoxRequested;
            this.mediator.MediatorSetSystemModeRequest += onMediatorSetSystemModeRequest;
            this.mediator.MediatorSetPowerState += onMediatorSetPowerState;
            this.mediator.MediatorReinitializeSystemRequest += onMediatorReinitializeSystemRequest;
            this.mediator.MediatorPullThePlug += onMediatorPulledThePlug;
            this.mediator.MediatorQueryLockState += onMediatorQueryLockStatusRequest;
            this.mediator.MediatorSendLockDelayValue += onMediatorSendLockDelayValue;

            // int.Parse throws on a non-numeric value, and because this call sits outside the try
            // below, that exception leaves the constructor.
            string simulatorCommunication = Environment.GetEnvironmentVariable("SIM_HWComm");
            if (simulatorCommunication != null && int.Parse(simulatorCommunication) > 0)
                return;

            try
            {
                SocketSettings settings = new SocketSettings();
                settings.ipAddress = IPAddress.Parse(pcbNodeConfig.SocketConfig.IPAddress);
                settings.port = pcbNodeConfig.SocketConfig.Port;
                settings.owner = pcbNodeConfig.Name;
                mySocket = new AsyncSocketClient(settings);
                mySocket.ConnectionComplete += new EventHandler(mySocket_ConnectionComplete);
                mySocket.ClientDataReceived += OnDataReceived;
                mySocket.RestartingConnection += onRestartingConnection;
                // The timer starts before connecting. If no connection succeeds within the
                // interval, mResponseTimer_Elapsed sets stopReconnects and the next failed
                // ConnectionComplete reports HW_TIMEOUT.
                mResponseTimer.Start();
                mySocket.BeginConnecting();
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.ERROR, "Error opening socket to PCB: {0}", e);
            }
        }
        #endregion
        #region Socket Communication

        /// <summary>
        /// The bootloader hands over fully built frames, so they go to SendDataToPcb without a
        /// command argument and the pending command is read back from their first two bytes.
        /// </summary>
        private void OnBootloaderDataToSend(byte[] eeCommand)
        {
            SendDataToPcb(eeCommand);
        }

        /// <summary>
        /// Only a successful download and BL_FIELD_UPDATE_NOT_ARMED query boot status again, which
        /// loops back into ProcessBootStatus to verify the image or retry. A lockboard watchdog
        /// reset disposes the socket and reports nothing. Every other result reports FAIL through
        /// PCBReady, which ends startup.
        /// </summary>
        private void OnBootloaderFinished(BootloaderTaskCompleteCode result)
        {
            Log.Write("PCB downloader finished: {0}", result.ToString());
            if (result == BootloaderTaskCompleteCode.TASK_SUCCESS)
            {
                mPcbBootloader.QueryBootStatus();
            }
            else if (result == BootloaderTaskCompleteCode.LOCKBOARD_WATCHDOG_RESET)
            {
                mySocket.Dispose();
            }
            else
            {
                String msg;
                Boolean kickOff = true;

                switch (result)
                {
                    // Both file errors name mFirmwareFilename. On the lockboard it stays null
                    // until ProcessBootStatus fills it, and string concatenation then leaves the
                    // name blank.
                    case BootloaderTaskCompleteCode.BL_CANT_OPEN_FILE:
                        msg = "PCB: " + GUIStrings.BootloaderFailed + ", " + GUIStrings.FileNotFoundError + ": " +
                              mFirmwareFilename;
                        kickOff = false;
                        break;

                    case BootloaderTaskCompleteCode.BL_FILE_INVALID:
                        msg = "PCB: " + GUIStrings.BootloaderFailed + ", " + GUIStrings.FileCorruptedError + ": " +
                              mFirmwareFilename;
                        kickOff = false;
                        break;

                    case BootloaderTaskCompleteCode.BL_FIELD_UPDATE_NOT_ARMED:
                        msg = String.Format("PCB: {0}", GUIStrings.BootloaderFailed);
                        kickOff = true;
                        break;

                    case BootloaderTaskCompleteCode.USER_ABORTED:
                        msg = string.Format("PCB: {0} : {1}", GUIStrings.BootloaderFailed,
                            GUIStrings.ProcessCancelledByUser);
                        kickOff = false;
                        break;

                    case BootloaderTaskCompleteCode.BL_TASK_FAIL:
                        msg = String.Format("PCB: {0} {1}", GUIStrings.BootloaderFailed, GUIStrings.FatalError);
                        kickOff = false;
                        break;

                    default:
                        msg = String.Format("PCB: {0}", GUIStrings.UnknownResponse);
                        kickOff = false;
                        break;
                }
                if (kickOff)
                {
                    mPcbBootloader.QueryBootStatus();
                }
                else
                {
                    mediator.PCBReady(new AlriTra.Common.Error(ReturnValue.FAIL, msg));
                }
            }
        }

        /// <summary>
        /// A single read can hold several frames back to back. Each frame is a 2-byte little-endian
        /// command, then a 4-byte little-endian length, then that many payload bytes. For 05 00 03
        /// 00 00 00 AA BB CC the loop gets command 5 and length 3, passes AA BB CC to ProcessMsg
        /// and stops at i = 9. A truncated frame throws inside the loop; frames before it have
        /// already been processed, and the whole buffer is logged as hex together with the offset
        /// reached.
        /// </summary>
        private void OnDataReceived(byte[] data)
        {
            int i = 0;
            try
            {
                while (i < data.Length)
                {
                    int command = (data[i + 1] << 8) + (data[i]);
                    i += 2;
                    int len = (data[i + 3] << 24) + (data[i + 2] << 16) + (data[i + 1] << 8) + (data[i]);
                    i += 4;
                    byte[] refinedData = new byte[len];
                    Array.Copy(data, i, refinedData, 0, len);
                    ProcessMsg(command, refinedData);
                    i += len;
                }
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.ERROR, "PCB did not process data received properly: {0} {1}", e, e.GetType().ToString());
                System.Text.StringBuilder s = new System.Text.StringBuilder();
                for (int j = 0; j < data.Length; j++)
                {
                    s.Append(data[j].ToString("X2"));
                }
                Log.Write("Count: {0} Data.Length: {1} Data: {2}", i, data.Length, s);
            }
            finally
            {
                // Reading resumes in finally, so it follows both a clean parse and a logged
                // failure. When the socket is missing or disconnected, reading is not resumed.
                if (mySocket != null && mySocket.Connected)
                {
                    mySocket.ResumeReading();
                }
                else
                {
                    Log.Write(Log.Type.ERROR, "PCB: Can't resume reading because socket is not connected!");
                }
            }//finally
        }

        /// <summary>
        /// On success this cancels the connect timeout, clears readiness and queries boot status,
        /// which starts the handshake that ends in PCBReady. On failure it retries at once until
        /// stopReconnects is set by the timer or a shutdown response. It then reports HW_TIMEOUT,
        /// and on the lockboard it first logs the installed application info.
        /// </summary>
        void mySocket_ConnectionComplete(object sender, EventArgs e)
        {
            if (mySocket.Connected)
            {
                mResponseTimer.Stop();
                mPCBReady = false;
                Log.Write("Made socket connection to PCB, requesting boot status"); 
                mPcbBootloader.QueryBootStatus(); 
                mySocket.ResumeReading();

            }
            else
            {
                if (stopReconnects)
                {
                    if(mPcbBootloader is BootloaderLockboardPi lpiBootloader)
                        lpiBootloader.LogInstalledApplicationInfo();
                    Log.Write(Log.Type.ERROR, "Gave up trying to connect to PCB");
                    String msg = String.Format("PCB: {0}", GUIStrings.ConnectTimeOut);
                    mediator.PCBReady(new AlriTra.Common.Error(ReturnValue.HW_TIMEOUT, msg));
                }
                else
                {
                    mySocket.BeginConnecting();
                }
            }
        }

        /// <summary>
        /// Reconnects after a lost link unless reconnects are stopped or a lockboard UWF enable
        /// attempt is running. It holds this thread for nine seconds in all, then clears
        /// isCmdPending so a command stranded by the lost link cannot keep SendDataToPcb waiting. A
        /// successful ConnectionComplete then repeats the boot-status handshake.
        /// </summary>
        void onRestartingConnection(object sender, EventArgs e)
        {
            if (!stopReconnects)
            {
                var lpiBootloader = mPcbBootloader as BootloaderLockboardPi;
                if (lpiBootloader == null || !lpiBootloader.UwfEnableAttemptActive)
                {
                    Log.Write( "Lost connection to the PCB.  Attempting to reopen the socket");
                    Thread.Sleep(5000);  // waiting 5 seconds (4 extra) to allow the EL board to reboot
                    Thread.Sleep(4000);  // waiting 4 seconds (3 extra) to allow the lockboard daemon to load
                    isCmdPending = false;
                    Log.Write( "About to call BeginConnect on PCB to reconnect");
                    mySocket.BeginConnecting();
                    return;
                }
            }
            Log.Write( "PCB disconnected, but was ordered not to reconnect");
        }
        #endregion

        #region Public Events
        /// <summary>
        /// Raised with the stored battery eject mode once the PCB returns success for
        /// POWER_SET_BATTERY_EJECT_MODE.
        /// </summary>
        public event ChargerResponseDelegate ChargerResponseAlert;
        /// <summary>
        /// Raised with mChargerStatus for each CHARGER_STATUS frame that parses and validates, and
        /// only after Initialized is set.
        /// </summary>
        public event ChargerStatusDelegate ChargerStatusAlert;
        #endregion

        #region Public IChargerToolbox Methods

        /// <summary>
        /// The mode is kept in a field so the response handler can echo it later, since the
        /// response payload does not carry it. Only the enum value cast to one byte is sent.
        /// </summary>
        public void SetBatteryEjectMode(BatteryEjectModeCommand mode)
        {
            Log.Write(Log.Type.INFO, String.Format("Set Battery Eject Mode - Form and send the command; mode = {0}", mode));
            mRequestedBatteryEjectMode = mode;
            SendCommandToPcb(ATC_HardwareCommands.POWER_SET_BATTERY_EJECT_MODE, (byte)mode);
        }

        /// <summary>
        /// Sends nothing by itself; it only arms mTriggerChargerShutdown. When the PCB answers the
        /// next shutdown mode command, ProcessMsg sends POWER_OFF_SYSTEM with this delay instead of
        /// booting the target.
        /// </summary>
        public void PowerOffSystem(int shutdownDelaySeconds)
        {
            mTriggerChargerShutdown = true;
            mChargerShutdownDelaySeconds = shutdownDelaySeconds;
            Log.Write(Log.Type.INFO, "PowerOffSystem after {0} seconds- set a flag to do this after the shutdown command", shutdownDelaySeconds);
        }

        #endregion

        #region Pulbic Methods
        /// <summary>
        /// Only logs. Connecting already began in the constructor.
        /// </summary>
        public void Start()
        {
            Log.Write("Starting PCB");
        }

        // used to manage the (currently incorrect) notion that this class is an asynchronus pseudo singleton in the sense
        // that it exists after the charger process has shut down.
        public void Dispose()
        {
            // Only logs. The socket, the timer and the mediator subscriptions are left in place.
            Log.Write("PCB Object got a request to close!");
        }
        #endregion
        #region Private Methods

        // This method processes all messages from the client with the ATC, since all communicaiton
        // in this demonstration is through hardware the messages need to be
        // acted on one at a time, as opposed to with command and response messaging
        private void ProcessMsg(int command, byte[] data)
        {
            // The 16-bit command from the frame header is cast straight to the enum. Values with
            // no matching case fall into the default branch, which clears isCmdPending.
            ATC_HardwareCommands cmd = (ATC_HardwareCommands)command;
            switch (cmd)
            {
                case ATC_HardwareCommands.SET_DRAWER_OPEN:
                case ATC_HardwareCommands.SET_DRAWER_CLOSE:
                    // data[0] is the box state. Any value except ALL is a single drawer open or
                    // close and is passed on with NOT_MEASURED. For ALL, data[1] is a flag,
                    // data[2] a zero-based drawer index and data[3..4] a little-endian 16-bit
                    // position.
                    BoxState drawerState = (BoxState)data[0];
                    if (drawerState != BoxState.ALL)
                    {//it's a "normal" drawer open/close (i.e. not a message containing open/close status information for all drawers)
                        mediator.ToolBoxUpdate(drawerState, DrawerClosedStatus.NOT_MEASURED);
                        break;
                    }
                    //Otherwise, it's reporting the drawer state that the PCB perceives on startup, so we need to parse the data payload...
                    int drawerNum = (int)data[2];
                    // Any nonzero data[1] means the position is not used. The drawer is reported
                    // as DEFAULT and a warning names it 1-based, so index 2 is shown as drawer 3.
                    if (data[1] == 0)
                    {   //PCB is confident that all cameras are connected, therefore we can determine the pitch info.
                        // The spacing comes from the calibration data of camera 0, so the drawer
                        // index must be within that camera's drawerCalData.
                        double fidSpacingInPixels = mediator.CameraCalDataArray[0].drawerCalData[drawerNum].fidSpacingInPixels;
                        // The cast truncates. With fidSpacingInPixels 100 the product is 423.33,
                        // truncated to 423, giving a threshold of 487; a position of 488 or more
                        // is reported as DRIFTED and 487 or less as SECURE.
                        int drawerClosedYThreshold = (int)(38.099999999999994 * fidSpacingInPixels / 9.0) + 64;
                        if ((data[4] << 8) + data[3] > drawerClosedYThreshold)
                        {
                            mediator.ToolBoxUpdate(drawerState, DrawerClosedStatus.DRIFTED);
                        }
                        else
                        {
                            mediator.ToolBoxUpdate(drawerState, DrawerClosedStatus.SECURE);
                        }
                    }
                    else
                    {   //PCB has deemed that it's unsafe to rely on the pitch position (i.e. likely one of the camers is offline or unplugged), don't report status!
                        mediator.ToolBoxUpdate(drawerState, DrawerClosedStatus.DEFAULT);
                        String msg = String.Format("{0} {1} {2}.", GUIStrings.CameraBadDrawerScan, GUIStrings.CameraRescanDrawer, drawerNum + 1);
                        mediator.ReportBadDrawerClose(ReturnValue.WARNING, msg, drawerNum + 1); 
                    }
                    break;
                case ATC_HardwareCommands.SEND_HEALTH_DATA:
                    diagnosticMonitor.ProcessPCBHealthData(data);
                    break;
                case ATC_HardwareCommands.SEND_CAMERA_HEALTH_DATA:
                    // The shared diagnostic monitor is renamed after the 1-based camera, so camera
                    // 0 becomes Camera1. Nothing restores the name, so later PCB health data is
                    // processed under the last camera name. Camera health data is skipped while
                    // calibration is in progress.
                    int cameraNum = (int)data[0];
                    diagnosticMonitor.Name = "Camera" + (cameraNum + 1).ToString();
                    if (!mediator.CalInProcess)
                        diagnosticMonitor.ProcessCameraHealthData(data);
                    break;
                case ATC_HardwareCommands.SET_PITCH_CHANGED:
                    // Only logs. The drawer is shown 1-based, and bytes 1-2 and 3-4 are read as
                    // little-endian line numbers.
                    var message1 = string.Format("The cameras did not see Drawer {0} correctly. Please open and close the drawer again.", data[0] + 1);
                    Log.Write(Log.Type.WARN, message1);
                    int mline = (data[2] << 8) + data[1];
                    int sline = (data[4] << 8) + data[3];
                    Log.Write(Log.Type.WARN, "Last good line in image for master {0}, slave {1}", mline, sline);
                    break;
                case ATC_HardwareCommands.BOOT_FATAL_ERROR:
                case ATC_HardwareCommands.BOOT_HAS_SREC:
                case ATC_HardwareCommands.BOOT_ICMD_STATUS:
                case ATC_HardwareCommands.BOOT_BAD_APP_FW:
                    // Bootloader replies end the pending command and its timeout. The raw command
                    // value is then handed over as a BootloaderResponseCodes, and the bootloader's
                    // status event leads to ProcessBootStatus.
                    isCmdPending = false;
                    mResponseTimer.Stop();
                    mPcbBootloader.ProcessBootloaderResponse((BootloaderResponseCodes) command, data);
                    break;
                case ATC_HardwareCommands.CHARGER_STATUS:
                {
                    // mChargerStatus is null except on the lockboard. The nullable result must be
                    // exactly true for the frame to go any further.
                    var didProcessMessage = mChargerStatus?.ProcessChargerStatusData(data);
                    if (didProcessMessage != true) break;
                    if (Initialized)
                    {
                        if (mChargerStatus.Validate())
                        {
                            ChargerStatusAlert(mChargerStatus);
                        }
                        else
                        {
                            Log.Write(Log.Type.ERROR, $"Charger Status Invalid: {mChargerStatus.LogInfo()}");
                        }
                    }
                    else
                        Log.Write("Not reporting charger status because we aren't initialized");
                    break;
                }

                case ATC_HardwareCommands.FRONT_BUTTON_PRESSED:
                    Log.Write(Log.Type.INFO, "The front button has been pressed");
                    break;

                case ATC_HardwareCommands.REPORT_ERROR_STATE:
                    // data[0] selects the error. Only camera failure and spontaneous unlock reach
                    // PCBResponse; lock failure is only logged, and spontaneous lock goes only to
                    // LockMonitor.
                    ReportErrorStateErrors errorState = (ReportErrorStateErrors)data[0];
                    switch (errorState)
                    {
                        case ReportErrorStateErrors.CameraFailure:
                            Log.Write(Log.Type.ERROR, "PCB says there's an issue with one of the cameras! (ReportErrorState)");
                            mediator.PCBResponse(ResponseErrorTypes.cameraNotOnline);
                            break;
                        case ReportErrorStateErrors.LockFailure:
                            Log.Write(Log.Type.WARN, "PCB says ReportErrorStateErrors.LockFailure");
                            break;
                        case ReportErrorStateErrors.SpontaneousLock:
                            Log.Write(Log.Type.WARN, "PCB says the lock spontaneously locked. (ReportErrorState)");
                            mediator.LockMonitor(LockStateEvent.SPONTANEOUS_LOCK);
                            break;
                        case ReportErrorStateErrors.SpontaneousUnlock:
                            Log.Write(Log.Type.WARN, "PCB says the lock spontaneously unlocked. (ReportErrorState)");
                            mediator.LockMonitor(LockStateEvent.SPONTANEOUS_UNLOCK);
                            mediator.PCBResponse(ResponseErrorTypes.lockSpontaneouslyUnlocked);
                            break;
                        case ReportErrorStateErrors.Other:
                            Log.Write(Log.Type.ERROR, "Unexpected ReportErrorStateErrors from PCB - " + errorState.ToString());
                            break;
                        default:
                            Log.Write(Log.Type.ERROR, String.Format("PCB is whining about something strange! ReportErrorState: {0}", data[0]));
                            break;
                    }
                    break;

                case ATC_HardwareCommands.COMMAND_RESPONSE:
                    // An earlier busy reply set mPCBBusy, and the next COMMAND_RESPONSE is taken
                    // as the cue to resend the stored bytes of the pending command. The resend
                    // goes around SendDataToPcb, so it marks nothing pending and starts no timer;
                    // isCmdPending was already cleared when the busy reply was handled.
                    if (mPCBBusy)
                    {
                        mPCBBusy = false;
                        if (mySocket != null && mySocket.Connected)
                        {
                            Log.Write("Sending pending command {0} after getting a PCB response", mPendingCommand);
                            mySocket.Send(mPendingCommandData);
                        }
                        break;
                    }
                    // mShutdown comes from a Shutdown system mode or from PowerDownFinal. The
                    // response to that command is handled as final whatever its code: success is
                    // reported, reconnects stop, and then either power-off is sent or the target
                    // is booted.
                    if (mShutdown)
                    {
                        mediator.PCBResponse(ResponseErrorTypes.success);
                        Log.Write("PCB responded to shutdown request: {0}.", (ResponseErrorTypes)data[1]);
                        isCmdPending = false;
                        stopReconnects = true;
                        mShutdown = false;
                        if (mTriggerChargerShutdown)
                        {
                            Log.Write("Sending pi command to pull power after {0} seconds", mChargerShutdownDelaySeconds);
                            // isCmdPending was cleared just above, which this send needs, because
                            // SendDataToPcb otherwise waits on it. With the default of 30 seconds
                            // the delay adds the bytes 1E 00 on a little-endian host, after the
                            // two fixed bytes.
                            SendCommandToPcb(ATC_HardwareCommands.POWER_OFF_SYSTEM,
                                             new List<byte> { 48, 0 }.
                                             Concat(BitConverter.GetBytes((ushort)mChargerShutdownDelaySeconds)));
                            break;
                        }
                        mPcbBootloader.BootTarget();
                        break;
                    }
                    isCmdPending = false;
                    mResponseTimer.Stop();
                    // data[1] holds the response code and data[0] is not read here. A busy code
                    // sets mPCBBusy, which triggers the resend above on the next response.
                    ResponseErrorTypes response = (ResponseErrorTypes)data[1];
                    switch (response)
                    {
                        case ResponseErrorTypes.success:
                            Log.Write("PCB sent successful command response for {0}", mPendingCommand);
                            // This is checked before the pending command. The first success after
                            // ProcessBootStatus has sent the lock delay therefore completes
                            // startup: the PCB is marked ready and PASS is reported.
                            if (waitingForLockDelayResponse)
                            {
                                waitingForLockDelayResponse = false;
                                mPCBReady = true;
                                mediator.PCBReady(new AlriTra.Common.Error(ReturnValue.PASS, "PCB Inited."));
                                Log.Write("PCB Inited.");
                                break;
                            }
                            switch (mPendingCommand)
                            {
                                case ATC_HardwareCommands.SET_SYSTEM_MODE:
                                    // Only Idle and MaintenanceOpen count as unlocked; every other
                                    // commanded mode reports LOCKED to the lock monitor.
                                    if (mSystemModeCommanded == SystemMode.MaintenanceOpen || mSystemModeCommanded == SystemMode.Idle)
                                        mediator.LockMonitor(LockStateEvent.UNLOCKED);
                                    else
                                        mediator.LockMonitor(LockStateEvent.LOCKED);
                                    mediator.PCBResponse(ResponseErrorTypes.success);
                                    break;

                                case ATC_HardwareCommands.CALIBRATION_QUERY_LOCK:
                                    // A zero in data[2] means locked; any other value means
                                    // unlocked.
                                    bool isLocked = data[2] == 0;
                                    mediator.UpdateCalStatus(new CalMessage()
                                    {
                                        Type = isLocked ? CalMessageType.CAL_LOCK : CalMessageType.CAL_UNLOCK,
                                        Message = ""
                                    });
                                    break;

                                case ATC_HardwareCommands.POWER_SET_BATTERY_EJECT_MODE:
                                    Log.Write(String.Format("PCB sent response for {0}", mPendingCommand));
                                    // Echoes the mode stored by SetBatteryEjectMode, not anything
                                    // from this response's payload.
                                    ChargerResponseAlert(ATC_HardwareCommands.POWER_SET_BATTERY_EJECT_MODE, new[] {(byte) mRequestedBatteryEjectMode });
                                    break;
                                default:
                                    mediator.PCBResponse(ResponseErrorTypes.success);
                                    break;
                            }
                            break;

                        case ResponseErrorTypes.badArguments:
                            // badArguments is reported to the lock monitor as a lock failure.
                            Log.Write(Log.Type.ERROR, "PCB says the lock failed!");
                            mediator.LockMonitor(LockStateEvent.LOCK_FAILURE);
                            mediator.PCBResponse(ResponseErrorTypes.badArguments);
                            break;
                        case ResponseErrorTypes.unlockCouldNotUnlock:
                            Log.Write(Log.Type.ERROR, "PCB says the unlock failed!");
                            mediator.LockMonitor(LockStateEvent.UNLOCK_FAILURE);
                            mediator.PCBResponse(ResponseErrorTypes.unlockCouldNotUnlock);
                            break;
                        case ResponseErrorTypes.busy:
                            mPCBBusy = true;
                            Log.Write(Log.Type.ERROR, "PCB is busy processing a command already!");
                            mediator.PCBResponse(ResponseErrorTypes.busy);
                            break;
                        case ResponseErrorTypes.calibrationUnlocked:
                            mediator.UpdateCalStatus(new CalMessage() { Type = CalMessageType.CAL_UNLOCK, Message = "" });
                            break;
                        case ResponseErrorTypes.calibrationLocked:
                            mediator.UpdateCalStatus(new CalMessage() { Type = CalMessageType.CAL_LOCK, Message = "" });
                            break;
                        case ResponseErrorTypes.cameraNotOnline:
                            Log.Write(Log.Type.ERROR, "PCB says there's an issue with one of the cameras!");
                            mediator.PCBResponse(ResponseErrorTypes.cameraNotOnline);
                            break;
                        case ResponseErrorTypes.lockSpontaneouslyUnlocked:
                            Log.Write(Log.Type.WARN, "PCB says the lock spontaneously unlocked.");
                            mediator.LockMonitor(LockStateEvent.SPONTANEOUS_UNLOCK);
                            mediator.PCBResponse(ResponseErrorTypes.lockSpontaneouslyUnlocked);
                            break;
                        case ResponseErrorTypes.lockSpontaneouslyLocked:
                            Log.Write(Log.Type.WARN, "PCB says the lock spontaneously locked.");
                            mediator.LockMonitor(LockStateEvent.SPONTANEOUS_LOCK);
                            break;
                        case ResponseErrorTypes.badMemAddr:
                        case ResponseErrorTypes.badDataLen:
                        case ResponseErrorTypes.badCRC:
                        case ResponseErrorTypes.badJump:
                        case ResponseErrorTypes.badBlank1:
                        case ResponseErrorTypes.badBlank2:
                        case ResponseErrorTypes.recordTypeError:
                        case ResponseErrorTypes.eraseFailure:
                        case ResponseErrorTypes.fieldUpdateNotArmed:
                        case ResponseErrorTypes.programFailure:
                        case ResponseErrorTypes.corruptFile:
                        case ResponseErrorTypes.notSupported:
                        case ResponseErrorTypes.badState:
                        case ResponseErrorTypes.timeout:
                        case ResponseErrorTypes.unknownError:
                            // Each of these codes is logged with the pending command and forwarded
                            // unchanged.
                            Log.Write(Log.Type.ERROR, "PCB bad response {0} to command {1}", response, mPendingCommand);
                            mediator.PCBResponse(response);
                            break;
                        default:
                            Log.Write(Log.Type.ERROR, "PCB is whining about something strange! Response Error Code: {0}", data[1]);
                            break;
                    } //switch response
                    break;

                default:
                    Log.Write(Log.Type.ERROR, "PCB colleague received unknown command: {0}", command);
                    isCmdPending = false;
                    break;
            } //switch (cmd)
        }

        /// <summary>
        /// A Shutdown mode arms the shutdown path in ProcessMsg. The commanded mode is stored
        /// before sending so the SET_SYSTEM_MODE response can choose between LOCKED and UNLOCKED.
        /// </summary>
        private void onMediatorSetSystemModeRequest(SystemMode mode)
        {
            if (mode == SystemMode.Shutdown)
                mShutdown = true;
            mSystemModeCommanded = mode;
            Log.Write("PCB about to send set system mode command {0}", mode.ToString());
            SendCommandToPcb(ATC_HardwareCommands.SET_SYSTEM_MODE, (byte)mode);
        }


        /// <summary>
        /// mBootloaderFwVerified is set only by a matching boot status and cleared by
        /// reinitialization, so before verification this handler does nothing.
        /// </summary>
        private void onMediatorPulledThePlug(object sender, EventArgs e)
        {
            // we can't shut the power off until we know exactly what mode the system is in
            // else we could plunge a charger that plans on staying ON again into darkness
            if(mBootloaderFwVerified)
                mPcbBootloader.BootTarget();
        }
        /// <summary>
        /// The answer arrives as a success COMMAND_RESPONSE for CALIBRATION_QUERY_LOCK and is
        /// turned into a calibration lock or unlock status.
        /// </summary>
        private void onMediatorQueryLockStatusRequest(object sender, EventArgs e)
        {
            //query lock status when the mediator wants to remove awake mode, S/W over the lock when charger is in awake mode
            SendCommandToPcb(ATC_HardwareCommands.CALIBRATION_QUERY_LOCK);
        }
        /// <summary>
        /// The lock command enum is sent as one byte. Its response reaches the mediator through
        /// PCBResponse, or through LockMonitor when the lock or unlock fails.
        /// </summary>
        private void onMediatorLockBoxRequested(LockCommand cmd)
        {
            Log.Write("PCB about to send {0} cmd", cmd);
            SendCommandToPcb(ATC_HardwareCommands.LOCK_BOX, (byte)cmd);
        }
        /// <summary>
        /// Builds a two-byte CAMERA_SET_POWER payload. Sleep gives {1, 0}, Low gives {2, mapped
        /// camera}, PowerDownFirmware gives {3, mapped camera} and Full gives {3, 255}; any other
        /// state sends {0, 0}. PowerDownFinal sends no power command; it arms shutdown and commands
        /// Sleep mode, so its response takes the shutdown path in ProcessMsg.
        /// </summary>
        private void onMediatorSetPowerState(PowerState state, int camera)
        {
            //request to camera
            byte powerCommand = 0;
            byte cameraNumber = 0;
            switch (state)
            {
                case PowerState.PowerDownFinal:
                    mShutdown = true;
                    onMediatorSetSystemModeRequest(SystemMode.Sleep);
                    return;
                case PowerState.Sleep:
                    {
                        powerCommand = 1;
                        cameraNumber = 0;
                    } break;
                case PowerState.Low:
                    {
                        powerCommand = 2;
                        cameraNumber = (byte)MapCameraNumberToPowerCommand(camera);
                    } break;
                case PowerState.PowerDownFirmware:
                    {
                        powerCommand = 3;
                        cameraNumber = (byte)MapCameraNumberToPowerCommand(camera);
                    } break;
                case PowerState.Full:
                    {
                        powerCommand = 3;
                        cameraNumber = 255;
                    } break;
            }
            Log.Write("PCB sending power state command {0} (cam # {1})", state, camera);
            SendCommandToPcb(ATC_HardwareCommands.CAMERA_SET_POWER,  new byte[] { powerCommand, cameraNumber });
        }
        /// <summary>
        /// 255 passes through unchanged. On six-camera systems index 0 becomes 5 and 1..5 become
        /// 0..4, and then every result gets one added, so camera 0 gives 6 and camera 3 gives 3.
        /// Other systems only add one, so 2 gives 3. A six-camera index outside 0-5 throws
        /// ArgumentOutOfRangeException, which leaves onMediatorSetPowerState.
        /// </summary>
        private int MapCameraNumberToPowerCommand(int camNumber)
        {
            if (camNumber == 255)
                return camNumber;

            if (mediator.NumCameras == 6)
            {
                switch (camNumber)
                {
                    case 0: camNumber = 5; break;
                    case 1: camNumber = 0; break;
                    case 2: camNumber = 1; break;
                    case 3: camNumber = 2; break;
                    case 4: camNumber = 3; break;
                    case 5: camNumber = 4; break;
                    default: throw new ArgumentOutOfRangeException(nameof(camNumber), camNumber, "Only camera numbers of 0-5 are supported for six camera systems");
                }
            }
            // Lowest level Camera Power Commands are indexed 1-7, but calibration indexes them 0-6.

            return camNumber + 1;
        }

        /// <summary>
        /// Chooses the next startup step from each decoded boot status. Statuses are ignored while
        /// a download is in progress; the download's completion is handled through
        /// OnBootloaderFinished instead.
        /// </summary>
        private void ProcessBootStatus(BootStatusResponse status)
        {

            if (mPcbBootloader.Downloading)
                return;

            // BootModeStatus 1 is handled as boot mode, as the closing comment of this branch
            // says; any other value is handled as application mode.
            if (status.BootModeStatus == 1)
            {
                mediator.ResetCameraInfo();
                // The hexadecimal settings are parsed on every status, so a non-hex setting throws
                // FormatException from here.
                ushort expectedFwVersion = ushort.Parse(mFirmwareVersion, System.Globalization.NumberStyles.HexNumber);
                // && binds tighter than ||. Firmware is therefore accepted when the version and
                // both checksums match, or when the lockboard reports a frozen update, whatever
                // the checksums are.
                if ((status.Version == expectedFwVersion)
                    && (status.CalculateChecksum == ushort.Parse(mFirmwareChecksum, NumberStyles.HexNumber))
                    && (status.StoredChecksum == ushort.Parse(mFirmwareChecksum, NumberStyles.HexNumber))
                    || BootloaderLockboardPi.IsLockboardPiUpdateFrozen(status, expectedFwVersion)
                   )
                {
                    // Firmware matches
                    Log.Write(Log.Type.INFO, "PCB: Firmware Version: {0:X}", status.Version);
                    // Update SoftwareVersions
                    var fwVersion = string.Format("{0:X}", status.Version);
                    var ver = new SoftwareVersion() { Name = "PCB Firmware", Version = fwVersion };
                    // Any earlier entry with the same name is removed, so repeated verification
                    // still leaves exactly one PCB Firmware entry.
                    mediator.SoftwareVersions.RemoveAll(element => element.Name == ver.Name);
                    mediator.SoftwareVersions.Add(ver);
                    mBootloaderFwVerified = true;

                    Log.Write(@"PCB is in bootloader mode so kick it to application mode.");
                    // The lockboard boot runs on a task so the thread delivering the status is not
                    // held during it; the other bootloader boots inline.
                    switch (mPcbBootloader)
                    {
                        case BootloaderLockboardPi pi:
                            Task.Run(() =>
                            {
                                if (!pi.IsChargerNewerThanVersion(ChargerAssets.LockboardNoReset))
                                {
                                    Log.Write(@"The Lockboard does not support starting without performing a reset");
                                }
                                mPcbBootloader.BootTarget();
                            });
                            break;
                        default:
                            mPcbBootloader.BootTarget();
                            break;
                    }
                }
                else
                {
                    // Firmware doesn't match
                    if (mDownloadAttempts > 0)
                    {
                        if (mIsLockboardPi)
                        {
                            // On the lockboard the image name depends on the reported status, and
                            // it is stored so failure messages in OnBootloaderFinished can name
                            // it.
                            mFirmwareFilename = BootloaderLockboardPi.GetFirmwareFilename(status, mediator.Firmware.LockboardPiVersion);
                            Log.Write(Log.Type.INFO,
                                $"PCB: Firmware Version is currently {status.Version:X} but latest is: {mFirmwareVersion:X}.  Updating with file {mFirmwareFilename}");
                        }
                        else if (status.Version != ushort.Parse(mFirmwareVersion, System.Globalization.NumberStyles.HexNumber))
                        {
                            Log.Write(Log.Type.INFO, "PCB: Firmware Version is currently {0:X} but should be: {1:X}.  Updating...",
                                status.Version, mFirmwareVersion);
                        }
                        else
                        {
                            Log.Write(Log.Type.WARN, "PCB: Checksums do not match! Current {0:X}, Stored {1:X}, Expected {2:X}.  Updating...", status.CalculateChecksum, status.StoredChecksum, mFirmwareChecksum);
                        }
                        // Send PCB Update Starting Alert
                        mediator.BurningPCBFirmware = true;
                        mDownloadAttempts--;
                        // The path is relative to the working directory. Completion arrives in
                        // OnBootloaderFinished, which queries boot status again so this method can
                        // check the new image.
                        mPcbBootloader.StartDownload(@"..\Downloader\" + mFirmwareFilename);
                    }
                    else
                    {
                        var msg = GUIStrings.PCBDownloadFailed;
                        Log.Write(Log.Type.ERROR, msg);
                        mediator.PCBReady(new AlriTra.Common.Error(ReturnValue.FAIL, msg));
                    }
                }
            } // if (BOOT_MODE_BOOTER)
            else
            {
                // check to see if we woke up in BOOT_MODE_APP becase of a crash
                if (!mBootloaderFwVerified)
                {
                    // Application mode without verified firmware sends the board back through
                    // BootTarget, so the next status can be checked in boot mode.
                    Log.Write("We woke up in application mode so let's switch back to boot mode.");
                    mPcbBootloader.BootTarget();
                }
                else
                {
                    Log.Write("PCB firmware verified and in application mode, now sending lock delay info");
                    waitingForLockDelayResponse = true;
                    var lockDelaySettings = mediator.LockDelaySettings;
                    // Both delays are raised to at least 100 before sending; a configured 40 is
                    // sent as 100.
                    if (lockDelaySettings.LockDelay < 100)
                        lockDelaySettings.LockDelay = 100;
                    if (lockDelaySettings.UnlockDelay < 100)
                        lockDelaySettings.UnlockDelay = 100;
                    onMediatorSendLockDelayValue(lockDelaySettings.UnlockDelay, lockDelaySettings.LockDelay);
                }
            } // else
        }// private void ProcessBootStatus

        /// <summary>
        /// As a command timeout, it reports the pending command as a failure and as a timeout and
        /// clears it. As a connect timeout, with no socket connected and the PCB never made ready,
        /// it stops further reconnect attempts. Stopping first keeps the timer, which otherwise
        /// repeats, from firing again.
        /// </summary>
        private void mResponseTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            Log.Write(Log.Type.WARN, "Elapsed");
            mResponseTimer.Stop();
            if (isCmdPending == true)
            {
                String msg = String.Format("{0} {1}", GUIStrings.PCBCommandTimeout, mPendingCommand);
                Log.Write(msg);
                mediator.ReportSystemError(AlriTra.Common.ReturnValue.FAIL, msg);
                mediator.PCBResponse(ResponseErrorTypes.timeout);
                isCmdPending = false;
            }

            if (!mySocket.Connected && !mPCBReady)
            {
                Log.Write(Log.Type.WARN, "Stopping reconnects");
                stopReconnects = true;
            }
        }//mResponseTimer_Elapsed

        /// <summary>
        /// Clears readiness and verification and re-enables reconnects, so the whole handshake,
        /// including the firmware check, runs again. When disconnected, Stop then Start restarts
        /// the interval so the connect timeout counts from this moment.
        /// </summary>
        private void onMediatorReinitializeSystemRequest(object sender, EventArgs e)
        {
            mPCBReady = false;
            mBootloaderFwVerified = false;
            stopReconnects = false;
            if (mySocket.Connected)
            {
                mPcbBootloader.QueryBootStatus();
            }
            else
            {
                mResponseTimer.Stop();
                mResponseTimer.Start();
                mySocket.BeginConnecting();
            }
        }

        /// <summary>
        /// Wraps a single byte so it becomes a one-byte payload with length 1.
        /// </summary>
        private void SendCommandToPcb(ATC_HardwareCommands command, byte payload)
        {
            SendCommandToPcb(command, new[] {payload});
        }

        /// <summary>
        /// Builds the frame that OnDataReceived parses: the command in 2 bytes and the payload
        /// length in 4 bytes, both written by BitConverter in host byte order, then the payload.
        /// LOCK_BOX with one byte gives a 7-byte frame; with no payload the length is 0 and the
        /// frame is 6 bytes.
        /// </summary>
        private void SendCommandToPcb(ATC_HardwareCommands command, IEnumerable<byte> payload = null)
        {
            SendDataToPcb(
                BitConverter.GetBytes((ushort) command)
                        .Concat(BitConverter.GetBytes((uint) (payload?.Count() ?? 0)))
                        .Concat(payload ?? new byte[] { }).ToArray(), command);
        }

        /// <summary>
        /// Keeps at most one command outstanding. If one is pending it logs, then waits on the
        /// calling thread until a response, the timer, a reconnect or an unknown frame clears
        /// isCmdPending. COMMAND_ACCEPTED is sent without being marked pending or timed. Any
        /// exception while sending clears the flag, so later sends are not held back.
        /// </summary>
        private void SendDataToPcb(byte[] data, ATC_HardwareCommands? command = null)
        {
            try
            {
                // dont let the command queue overlap
                if (isCmdPending == true)
                {
                    Log.Write(Log.Type.WARN, "Got request to send command while {0} command was pending",
                        mPendingCommand);
                }
                while (isCmdPending == true)
                {
                }

                // Without an explicit command the first two bytes of the frame are read back, in
                // the same host byte order used for framing.
                mPendingCommand = command ?? (ATC_HardwareCommands)BitConverter.ToUInt16(data, 0);
                if (mPendingCommand != ATC_HardwareCommands.COMMAND_ACCEPTED)
                {
                    isCmdPending = true;
                    // The bytes are kept so the busy-reply path in ProcessMsg can resend them
                    // unchanged.
                    mPendingCommandData = data;
                }

                mySocket.Send(data);

                if (mPendingCommand != ATC_HardwareCommands.COMMAND_ACCEPTED)
                {
                    // The timeout starts only after the send, so a send that throws never starts
                    // it.
                    mResponseTimer.Start();
                }
            }
            catch(Exception e)
            {
                Log.Write(Log.Type.ERROR, $"Failed to send command {mPendingCommand} to PCB: {e}");
                isCmdPending = false;
            }
        }

        /// <summary>
        /// The payload is the lock delay then the unlock delay, 2 bytes each, although the
        /// parameters arrive in the opposite order. Each value is cast to ushort, so 70000 would
        /// wrap to 4464.
        /// </summary>
        private void onMediatorSendLockDelayValue(int unlockDelay, int lockDelay)
        {
            Log.Write("PCB got request to set lock delay time {0}, unlock delay time {1}", lockDelay, unlockDelay);

            SendCommandToPcb(ATC_HardwareCommands.SET_LOCK_DELAY,
                             BitConverter.GetBytes((ushort)lockDelay).
                             Concat(BitConverter.GetBytes((ushort)unlockDelay)));
        }
        #endregion

        /// <summary>
        /// Set from outside this class. Until it is true, CHARGER_STATUS frames are parsed but not
        /// reported.
        /// </summary>
        public Boolean Initialized { get; set; }
    }
}
