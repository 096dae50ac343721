/*
 * Represents one networked camera: it opens a socket server from its configuration and wraps every
 * outgoing command in a 6-byte header, a 2-byte little-endian command ID followed by a 4-byte
 * little-endian payload length. Incoming bytes arrive in OnDataReceived. ProcessSingleMsgData
 * splits them into frames, and ProcessMsg sends ROI, tag, image, histogram, health and bootloader
 * data on to the mediator or the bootloader. A payload longer than one read is collected in
 * mMultiBuff across several calls. Booting is a handshake: ProcessBootStatus checks the firmware
 * or asks for an update through StartFwUpdate, and BootTarget runs only after both the firmware
 * check and a boot command have arrived, in either order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Net;

using AlriTra.Common;
using Common.Resources;

namespace AlriTra
{
    /// <summary>
    /// Each instance serves one socket connection. Start must run before any socket, bootloader or
    /// boot-event path is used, because mMySocket and mCameraBootloader stay null until then.
    /// </summary>
    public class Camera : IColleague, IDisposable
    {
        // Member Variables
        private readonly IMediator mMediator;
        /// <summary>
        /// Start reads only Name, SocketConfig.IPAddress and SocketConfig.Port from this node. For
        /// the default camera the node is built locally rather than taken from the configured
        /// camera list.
        /// </summary>
        private readonly CameraNode mConfig;                // Stores system configuration
        /// <summary>
        /// Used as the index into Configuration.Cameras and into mediator arrays such as
        /// CameraCalDataArray and OperationalOptionsData. User-facing messages show Instance + 1,
        /// so instance 0 appears as camera 1.
        /// </summary>
        public int Instance;                                // ID of camera in system configuration
        private AsyncSocketServer mMySocket;                // Socket to communicate with camera
        /// <summary>
        /// Filled only when a multi-read payload completes and the same read also holds bytes of
        /// the following frame. Those bytes are then parsed again as new frames.
        /// </summary>
        private byte[] mExtraBuffer;                        // Data received in last message, but from the NEXT message
        private AbstractBootloader mCameraBootloader;
        /// <summary>
        /// With mReceivedBootCommand this forms a rendezvous. Whichever arrives first, a verified
        /// firmware status (ProcessBootStatus) or a boot command (the two boot handlers), sets this
        /// flag. The second one finds it set, clears it and calls BootTarget.
        /// </summary>
        private bool mWaitingForBoot;                       // True if camera has fw and is waiting for boot command
        /// <summary>
        /// Blocks duplicate boot commands until the next good firmware status or a reinitialize
        /// clears it.
        /// </summary>
        private bool mReceivedBootCommand;					// True if camera has received the boot command and either waiting for fw or booting
        private bool mSubscribed;							// True if events have been subscribed to
        /// <summary>
        /// A camera with this instance skips most mediator subscriptions and calibration image
        /// requests. Outside a calibration run, its boot status is reported to the mediator as an
        /// unexpected connection.
        /// </summary>
        private const int DEFAULT_INSTANCE = 127;
        /// <summary>
        /// Set before the take-image and calibration-data commands are sent. ProcessMsg clears it
        /// on the next Response frame. It hides only the success log line; error codes are still
        /// logged.
        /// </summary>
        private bool mSuppressResponseLog;                  // True if the next response should be suppressed
        /// <summary>
        /// msg marks that reassembly is in progress, dataSize is the declared payload length,
        /// dataRead is the payload bytes received so far, and msgData is the destination buffer.
        /// ProcessSingleMsgData receives this field by ref, so its writes land in the same storage
        /// that ProcessMsg and OnDataReceived read.
        /// </summary>
        private MultiBuff mMultiBuff;                       // Storage struct for multibuffered messages
        private readonly Diagnostics mDiagnosticMonitor;
        /// <summary>
        /// While true, the next successful Response frame is treated as the carrier of the
        /// calibration image rather than as a plain acknowledgement.
        /// </summary>
        private bool mTakeImagePending;
        /// <summary>
        /// StartFwUpdate post-decrements this, so starting from 3 it allows three downloads and the
        /// fourth call reports a fault. A verified firmware status resets it to 3.
        /// </summary>
        private int mFirmwareAttemptsLeft = 3;

        // Constructor
        public Camera(IMediator data, int camNumber)
        {
            // The mediator must be assigned first because the configuration lookup and the
            // diagnostics monitor both read it.
            mMediator = data;
            Instance = camNumber;
            // camNumber is both the index into the configured camera list and the Instance value
            // used everywhere else.
            mConfig = mMediator.Configuration.Cameras[camNumber];
            Log.Write("Creating camera{0}.", Instance);
            mDiagnosticMonitor = new Diagnostics(("Camera" + camNumber), mMediator);

            // Only the all-cameras boot event is subscribed here. Every other mediator event waits
            // for SubscribeToEvents, which runs on the first data received from the camera.
            mMediator.MediatorTellCamsToBoot += OnMediatorBootExecuteRequest;
        }

        // Constructor for cameras in default state
        public Camera(IMediator data, bool isConfigured)
        {
            // When isConfigured is true, the constructor logs and returns at once. mMediator,
            // mConfig, Instance and the diagnostics monitor are then never assigned, and no boot
            // event is subscribed.
            if (isConfigured)
            {
                Log.Write("Could not create default camera.");
                return;
            }
            else
                mMediator = data;

            Log.Write("Creating default camera.");
            Instance = DEFAULT_INSTANCE; // "special instance" for default camera
            // The diagnostics name becomes "Camera127", built from the constant.
            mDiagnosticMonitor = new Diagnostics(("Camera" + DEFAULT_INSTANCE), mMediator);

            // A fresh node is filled instead of reading Configuration.Cameras. Only the name and
            // socket settings are set, which covers every field Start reads.
            mConfig = new CameraNode();
            mConfig.Name = "defaultCamera";
            // the default camera's address is a setting of the configuration
            mConfig.SocketConfig.IPAddress = mMediator.Configuration.DefaultCamera.SocketConfig.IPAddress;
            mConfig.SocketConfig.SubnetMask = mMediator.Configuration.DefaultCamera.SocketConfig.SubnetMask;
            mConfig.SocketConfig.Port = mMediator.Configuration.DefaultCamera.SocketConfig.Port;

            // This is the same subscription as in the other constructor, written with an explicit
            // delegate.
            mMediator.MediatorTellCamsToBoot += new MediatorCameraBootDelegate(OnMediatorBootExecuteRequest);
        }

        // Method Definitions

        // Initialize member variables
        public void Start()
        {
            // The bootloader gets two callbacks: bytes it wants sent go straight to the socket,
            // and its final result goes to OnBootloaderFinished. Its status event, attached next,
            // drives ProcessBootStatus.
            mCameraBootloader = new BootloaderFlash(("Camera" + Instance), OnBootloaderDataToSend, OnBootloaderFinished);
            mCameraBootloader.BootloaderStatusAvailable += ProcessBootStatus;

            SocketSettings sockettings = new SocketSettings();
            // IPAddress.Parse throws FormatException on a malformed address. In that case the
            // socket is never created and the data handlers are never attached.
            sockettings.ipAddress = IPAddress.Parse(mConfig.SocketConfig.IPAddress);
            sockettings.port = mConfig.SocketConfig.Port;
            sockettings.owner = mConfig.Name;

            mMySocket = new AsyncSocketServer(sockettings);
            // Attached here, then detached and re-attached on every ConnectionComplete.
            // ProcessBootStatus detaches it once the firmware is verified.
            mMySocket.DataReceived += new DataReceivedDelegate(OnDataReceived);
            mMySocket.ConnectionComplete += MySocketConnectionComplete;

            Log.Write("Camera{0} Start complete.", Instance);
        }

        // Event Handlers -----------------------------------

        private void OnBootloaderDataToSend(byte[] eeCommand)
        {
            // Bootloader bytes are sent exactly as given; no 6-byte header is added here.
            mMySocket.Send(eeCommand);
        }

        private void OnBootloaderFinished(BootloaderTaskCompleteCode result)
        {
            // On success the firmware is not trusted yet. The status query makes ProcessBootStatus
            // compare the version and checksums of what was just flashed.
            Log.Write("Camera{0} downloader finished: {1}", Instance, result);
            if (result == BootloaderTaskCompleteCode.Success)
            {
                mCameraBootloader.QueryBootStatus();
                return;
            }

            string message;
            bool queryStatus;
            // Only VerifyFailed re-queries the status. Every other failure is reported straight to
            // the mediator with a text message.
            switch (result)
            {
                case BootloaderTaskCompleteCode.FileNotFound:
                    // The message names the camera as Instance + 1 and the file as "DSP.s28." plus
                    // the expected firmware version, the same name StartFwUpdate downloads.
                    message = string.Format(("{0}{1}: {2}, {3}: {4}"), GUIStrings.Camera, (Instance + 1), GUIStrings.BootloaderFailed, GUIStrings.FileNotFoundError, ("DSP.s28." + mMediator.Firmware.CameraVersion));
                    queryStatus = false;
                    break;
                case BootloaderTaskCompleteCode.ImageCorrupted:
                    message = string.Format(("{0}{1}: {2}, {3}: {4}"), GUIStrings.Camera, (Instance + 1), GUIStrings.BootloaderFailed, GUIStrings.FileCorruptedError, ("DSP.s28."+ mMediator.Firmware.CameraVersion));
                    queryStatus = false;
                    break;
                case BootloaderTaskCompleteCode.VerifyFailed:
                    message = string.Format(("{0}{1}: {2}"), GUIStrings.Camera, (Instance + 1), GUIStrings.BootloaderFailed);
                    // The re-query lets ProcessBootStatus decide again. A second mismatch requests
                    // another update, which uses up one of mFirmwareAttemptsLeft.
                    queryStatus = true;
                    break;
                case BootloaderTaskCompleteCode.Cancelled:
                    message = string.Format(("{0}{1}: {2} : {3}"), GUIStrings.Camera, (Instance + 1), GUIStrings.BootloaderFailed, GUIStrings.ProcessCancelledByUser);
                    queryStatus = false;
                    break;
                case BootloaderTaskCompleteCode.FatalError:
                    message = string.Format(("{0}{1}: {2} {3}"), GUIStrings.Camera, (Instance + 1), GUIStrings.BootloaderFailed, GUIStrings.FatalError);
                    queryStatus = false;
                    break;
                default:
                    message = string.Format(("{0}{1}: {2}"), GUIStrings.Camera, (Instance + 1), GUIStrings.UnknownResponse);
                    queryStatus = false;
                    break;
            }

            if(queryStatus)
            {
                mCameraBootloader.QueryBootStatus();
            }
            else
            {
                // A failed download is still reported through CameraReadyForBoot, but it carries a
                // Fault error with the message instead of NoError.
                mMediator.CameraReadyForBoot(Instance,  new Error(ReturnValue.Fault, message));
            }
        }

        private void SubscribeToEvents()
        {
            // This runs on every received buffer, and the flag keeps the subscriptions from being
            // added more than once.
            if (!mSubscribed)
            {
                mSubscribed = true;

                // Several handlers in this block send to every camera without filtering on a
                // camera number, and some index mediator arrays by Instance. Only configured
                // cameras take them.
                if (Instance != DEFAULT_INSTANCE)
                {
                    mMediator.MediatorROITransaction += OnMediatorRoiTransaction;
                    mMediator.MediatorToolROIAvailable += OnMediatorToolRoiAvailable;
                    mMediator.MediatorReinitializeSystemRequest += new EventHandler(OnMediatorReinitializeSystemRequest);
                    mMediator.MediatorSendingAuditImageOptions += onMediatorSendingAuditImageOptions;
                    mMediator.MediatorSendingOperationalOptions += OnMediatorSendingOperationalOptions;
                    mMediator.MediatorCutInsAvailable += OnMediatorCutInsAvailable;
                    mMediator.MediatorSendDewarpData += OnMediatorDewarpDataAvailable;
                    mMediator.MediatorSendCanvasOffsetsRequest += OnMediatorSetCanvasOffsetsRequest;
                    mMediator.MediatorSetDrawerCalDataRequest += OnMediatorSetDrawerCalDataRequest;
                    mMediator.MediatorSendCameraDebugOptions += OnMediatorSetDebugOptions;
                }

                // Every camera, including the default one, takes these events. Most of their
                // handlers filter on a camera argument, and the calibration-image handler returns
                // early for the default camera.
                mMediator.MediatorTakeCalibrationImage += OnMediatorTakeCalibrationImage;
                mMediator.MediatorSendCalData += OnMediatorSendCalData;
                mMediator.MediatorBurnCameraWindow += OnMediatorBurnCameraWindow;
                mMediator.MediatorSetCameraIDRequest += OnMediatorSetCameraIdRequest;
                mMediator.MediatorSetOneCameraSystemConfigRequest += OnMediatorSetOneCameraSystemConfigRequest;
                mMediator.MediatorTellCamToBoot += OnMediatorSingleBootExecuteRequest;
                
            }
        }

        // Process message from socket
        private void OnDataReceived(int bytesRead)
        {
            // Two paths: continue a payload already being collected in mMultiBuff, or parse the
            // buffer as fresh frames starting with a header.
            try
            {
                // Subscriptions happen lazily, so a camera that never sends data never reacts to
                // the mediator events listed in SubscribeToEvents.
                SubscribeToEvents();

                // When msg is set, the socket buffer holds only raw payload bytes of the frame
                // being collected, with no header at its start.
                if (mMultiBuff.msg)
                {
                    // Example: dataSize 1000, dataRead 900, bytesRead 150. The total of 1050
                    // completes the payload, leaving 50 extra bytes that belong to the next frame.
                    if (mMultiBuff.dataRead + bytesRead >= mMultiBuff.dataSize)
                    {
                        // Cleared before the extra bytes are parsed, so a header at their start
                        // can begin a new reassembly.
                        mMultiBuff.msg = false;
                        int extra = 0;
                        if (mMultiBuff.dataRead + bytesRead > mMultiBuff.dataSize)
                        {
                            extra = mMultiBuff.dataRead + bytesRead - mMultiBuff.dataSize;
                            mExtraBuffer = new byte[extra];
                            // Continuing the example, the 50 extra bytes start at buffer offset
                            // 1000 - 900 = 100, and bytesRead is cut to 100 so only this frame's
                            // bytes are copied below.
                            Array.Copy(mMySocket.Buffer, (mMultiBuff.dataSize - mMultiBuff.dataRead), mExtraBuffer, 0, extra);
                            bytesRead -= extra;
                        }
                        try
                        {
                            // Each branch appends the final bytes after those already held, then
                            // hands the complete payload to the same parser used for single-read
                            // frames.
                            if (mMultiBuff.cmd == ATC_HardwareCommands.C_cmd_Start_Single_Frame){
                                Array.Copy(mMySocket.Buffer, 0, mMultiBuff.msgData, mMultiBuff.dataRead, bytesRead);
                                ParseRoiData(mMultiBuff.msgData);
                                mMultiBuff.dataRead = 0;
                            }else if (mMultiBuff.cmd == ATC_HardwareCommands.C_cmd_Image_Transfer){
                                Array.Copy(mMySocket.Buffer, 0, mMultiBuff.msgData, mMultiBuff.dataRead, bytesRead);
                                ParseTagData(mMultiBuff.msgData);
                                mMultiBuff.dataRead = 0;
                            }else if (mMultiBuff.cmd == ATC_HardwareCommands.C_cmd_Take_Image){
                                // dataRead counts the two leading payload bytes that were not
                                // stored in msgData (the response bytes here, or drawer and type
                                // for images). The write position is therefore dataRead - 2.
                                Array.Copy(mMySocket.Buffer, 0, mMultiBuff.msgData, mMultiBuff.dataRead - 2, bytesRead);
                                mMediator.NewCalImageAlert(mMultiBuff.msgData, Instance);
                                // For a multi-read calibration image, the NoError response to the
                                // mediator is sent only here, after the image is complete.
                                mMediator.CameraResponse(Instance, ResponseErrorTypes.NoError);
                            }else if (mMultiBuff.cmd == ATC_HardwareCommands.C_cmd_Send_Archive_Image){
                                Array.Copy(mMySocket.Buffer, 0, mMultiBuff.msgData, mMultiBuff.dataRead - 2, bytesRead);
                                mMultiBuff.imageData.eeData = mMultiBuff.msgData;
                                mMediator.ProcessArchiveImageData(mMultiBuff.imageData);
                            }else if (mMultiBuff.cmd == ATC_HardwareCommands.C_cmd_Execute_getHistogram){
                                Array.Copy(mMySocket.Buffer, 0, mMultiBuff.msgData, mMultiBuff.dataRead, bytesRead);
                                Log.Write("Calling CreateHistogram");
                                CreateHistogram(mMultiBuff.msgData);
                            }else if (mMultiBuff.cmd == ATC_HardwareCommands.C_cmd_Send_Jpeg_Image){
                                Array.Copy(mMySocket.Buffer, 0, mMultiBuff.msgData, mMultiBuff.dataRead - 2, bytesRead);
                                mMultiBuff.imageData.eeData = mMultiBuff.msgData;
                                mMediator.ProcessArchiveImageData(mMultiBuff.imageData);
                            }
                            // dataRead is reset after every completed command, including those
                            // that do not reset it in their own branch.
                            mMultiBuff.dataRead = 0;
                        }
                        catch (Exception ex)
                        {
                            // msg is already false, so after a logged parse error the next read is
                            // treated as a new frame.
                            Log.Write(Log.Type.ERROR, "cam{0} error in OnDataReceived: {1}", Instance, ex);
                        }
                        if (extra > 0)
                        {
                            // The leftover bytes are parsed as one or more new frames, and may
                            // start a new reassembly through the ref argument.
                            ProcessSingleMsgData(ref mMultiBuff, mExtraBuffer, mExtraBuffer.Length);
                        }
                    }
                    else
                    {
                        try
                        {
                            //skip header for archive and image transmit
                            if (mMultiBuff.cmd == ATC_HardwareCommands.C_cmd_Send_Archive_Image || mMultiBuff.cmd == ATC_HardwareCommands.C_cmd_Send_Jpeg_Image || mMultiBuff.cmd == ATC_HardwareCommands.C_cmd_Take_Image)
                            {
                                Array.Copy(mMySocket.Buffer, 0, mMultiBuff.msgData, mMultiBuff.dataRead -2, bytesRead);
                                mMultiBuff.dataRead += bytesRead;
                            }
                            else 
                            { 
                                Array.Copy(mMySocket.Buffer, 0, mMultiBuff.msgData, mMultiBuff.dataRead, bytesRead);
                                // Payload is not yet complete, so the bytes are only stored and
                                // nothing is passed on.
                                mMultiBuff.dataRead += bytesRead;
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Write(Log.Type.ERROR, "cam{0} error in OnDataReceived: {1}", Instance, ex);
                        }
                    }
                }
                else
                {
                    // With no reassembly in progress, the buffer must begin with a 6-byte frame
                    // header.
                    ProcessSingleMsgData(ref mMultiBuff, mMySocket.Buffer, bytesRead);
                }
            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.ERROR, "Unable to process msg from camera{0} properly: {1}", Instance, ex);
            }
            finally
            {
                // Runs on every exit path, including after logged exceptions, once
                // mMySocket.Buffer has been fully consumed.
                mMySocket.ResumeReading();
            }
        }

        /// <summary>
        /// Walks a buffer of back-to-back frames. Each complete frame goes to ProcessMsg. If the
        /// last frame is cut short, its partial payload is handed over with multiBuff.msg set, so
        /// ProcessMsg stores it and waits for more.
        /// </summary>
        private void ProcessSingleMsgData(ref MultiBuff multiBuff, byte[] data, int bytesRead)
        {
            int singleBuffRead = 0;
            byte[] buffTmp;

            // Header bytes are little-endian. Example: 05 00 10 00 00 00 gives command 5 and
            // length 16.
            int msgCmd = (data[1] << 8) + data[0];
            int msgLen = (data[5] << 24) + (data[4] << 16) + (data[3] << 8) + data[2];
            // If the first frame alone is longer than this read, the rest of the buffer is treated
            // as the start of its payload and no loop is needed.
            if (msgLen > bytesRead - 6)
            {
                // msg and dataSize must be set before ProcessMsg runs, because ProcessMsg reads
                // msg to choose between storing a fragment and parsing a complete payload.
                multiBuff.msg = true;
                multiBuff.dataSize = msgLen;

                buffTmp = new byte[bytesRead - 6];
                for (int i = 0; i < (bytesRead - 6); i++)
                {
                    buffTmp[i] = data[i + 6];
                }

                ProcessMsg(msgCmd, buffTmp);
                return;
            }

            // The loop decodes the first header again from offset 0 and then moves through each
            // following frame.
            for (; ; )
            {
                msgCmd = (data[singleBuffRead + 1] << 8) + data[singleBuffRead];
                singleBuffRead += 2;

                msgLen = (data[singleBuffRead + 3] << 24) + (data[singleBuffRead + 2] << 16) + (data[singleBuffRead + 1] << 8) + data[singleBuffRead];
                singleBuffRead += 4;

                // A later frame that runs past the end of this read starts reassembly in the same
                // way. Setting singleBuffRead to bytesRead then ends the loop.
                if (msgLen > bytesRead - singleBuffRead)
                {
                    multiBuff.msg = true;
                    multiBuff.dataSize = msgLen;

                    buffTmp = new byte[bytesRead - singleBuffRead];
                    for (int i = 0; i < bytesRead - singleBuffRead; i++)
                    {
                        buffTmp[i] = data[i + singleBuffRead];
                    }
                    singleBuffRead = bytesRead;
                }
                else
                {
                    // Complete frame example with 20 bytes read: header 0..5 with length 4,
                    // payload 6..9, next header at 10..15 with length 4, payload 16..19, then
                    // singleBuffRead reaches 20 and the loop stops.
                    buffTmp = new byte[msgLen];
                    for (int i = 0; i < msgLen; i++)
                    {
                        buffTmp[i] = data[i + singleBuffRead];
                    }
                    singleBuffRead += msgLen;  //skips header
                }

                ProcessMsg(msgCmd, buffTmp);

                // The loop stops once every byte read has been consumed.
                if (singleBuffRead >= bytesRead)
                {
                    break;
                }
            }
        }

        private void MySocketConnectionComplete(object sender, EventArgs e)
        {
            // A new connection drops any half-collected payload, so the first bytes received are
            // read as a header.
            mMultiBuff.msg = false;
            //make sure there is no listeners at back
            mMySocket.DataReceived -= OnDataReceived;
            // Removing the handler before adding it leaves exactly one subscription, whether Start
            // attached it or ProcessBootStatus removed it. Removing a handler that is not attached
            // does nothing.
            mMySocket.DataReceived += OnDataReceived;
            Log.Write("Made a socket connection to Camera{0}.", Instance);
        }

        /// <summary>
        /// data is the payload without its header. For commands that can span reads, msg tells
        /// whether data is the first fragment (set up mMultiBuff and wait) or the whole payload
        /// (parse now).
        /// </summary>
        private void ProcessMsg(int command, byte[] data)
        {
            ResponseErrorTypes error;
            switch ((ATC_HardwareCommands)command)
            {
                case ATC_HardwareCommands.C_cmd_Start_Single_Frame:
                    if (mMultiBuff.msg)
                    {
                        // The buffer is sized to the full declared length. The fragment is copied
                        // to its start and dataRead records how much is held.
                        mMultiBuff.msgData = new byte[mMultiBuff.dataSize];
                        Array.Copy(data, mMultiBuff.msgData, data.Length);
                        mMultiBuff.cmd = ATC_HardwareCommands.C_cmd_Start_Single_Frame;
                        mMultiBuff.dataRead = data.Length;
                    }
                    else
                        ParseRoiData(data);
                    break;

                case ATC_HardwareCommands.C_cmd_Image_Transfer:
                    if (mMultiBuff.msg)
                    {
                        mMultiBuff.msgData = new byte[mMultiBuff.dataSize];
                        Array.Copy(data, mMultiBuff.msgData, data.Length);
                        mMultiBuff.cmd = ATC_HardwareCommands.C_cmd_Image_Transfer;
                        mMultiBuff.dataRead = data.Length;
                    }
                    else
                        ParseTagData(data);
                    break;

                case ATC_HardwareCommands.C_cmd_Response:
                    // Byte 1 of a Response payload is the error code; byte 0 is not read here.
                    error = (ResponseErrorTypes)data[1];
                    if (error == ResponseErrorTypes.NoError)
                    {
                        if (mSuppressResponseLog == false)
                        {
                            Log.Write(Log.Type.FULL_LOG, "Camera{0} reported a response code of success!", Instance);
                        }
                    }
                    else
                    {
                        Log.Write(Log.Type.ERROR, "Camera{0} reported response code: {1}", Instance, error);
                    }
                    // The suppression covers only one response, whichever one arrives next.
                    mSuppressResponseLog = false;
                    // A failed response leaves mTakeImagePending set and goes to the else branch.
                    // The next successful response will then be handled as the image.
                    if (mTakeImagePending && error == ResponseErrorTypes.NoError)
                    {
                        mTakeImagePending = false;
                        try
                        {
                            // The image starts after the two response bytes. If more data will
                            // follow, the buffer is sized to dataSize; otherwise it holds exactly
                            // the image bytes present.
                            mMultiBuff.msgData = new byte[mMultiBuff.msg ? mMultiBuff.dataSize : data.Length - 2];
                            Array.Copy(data, 2, mMultiBuff.msgData, 0, data.Length - 2);
                            if (mMultiBuff.msg)
                            {
                                mMultiBuff.dataRead = data.Length;
                                mMultiBuff.cmd = ATC_HardwareCommands.C_cmd_Take_Image;
                            }
                            else
                            {
                                // The whole image arrived in one read, so the mediator gets the
                                // image and the response at once.
                                mMediator.NewCalImageAlert(mMultiBuff.msgData, Instance);
                                mMediator.CameraResponse(Instance, error);
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Write(Log.Type.ERROR, string.Format("Camera{0} failed to process TakeImage response. {1}", Instance, ex.Message));
                        }
                    }
                    else
                    {
                        // Plain responses, and failed take-image responses, go to the mediator
                        // unchanged.
                        mMediator.CameraResponse(Instance, error);
                    }
                    break;

                case ATC_HardwareCommands.C_cmd_Send_Archive_Image:
                    try
                    {
                        lock (this)
                        {
                            // Payload byte 0 is the drawer and byte 1 the image type. The
                            // timestamp is taken when the first fragment arrives, not when the
                            // image completes.
                            ArchiveImageData imgData = new ArchiveImageData
                                                           {
                                                               camera = Instance,
                                                               drawer = data[0],
                                                               type = (ImageType)data[1],
                                                               time = DateTime.Now
                                                           };
                            mMultiBuff.imageData = imgData;
                            if (mMultiBuff.msg)
                            {
                                // msgData is sized dataSize - 2 because the drawer and type bytes
                                // are kept in imageData, not in the image bytes.
                                mMultiBuff.msgData = new byte[mMultiBuff.dataSize - 2];
                                Array.Copy(data, 2, mMultiBuff.msgData, 0, data.Length - 2);
                                mMultiBuff.dataRead = data.Length;
                                mMultiBuff.cmd = ATC_HardwareCommands.C_cmd_Send_Archive_Image;
                            }
                            else
                            {
                                mMultiBuff.msgData = new byte[data.Length - 2];
                                Array.Copy(data, 2, mMultiBuff.msgData, 0, data.Length - 2);
                                // Single-read image: the stored record gets its bytes and goes to
                                // the mediator at once.
                                mMultiBuff.imageData.eeData = mMultiBuff.msgData;
                                mMediator.ProcessArchiveImageData(mMultiBuff.imageData);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Write(Log.Type.ERROR, "Camera{0} was unable to write archive image to hard drive. {1}", Instance, ex);
                    }
                    break;

                case ATC_HardwareCommands.C_cmd_Execute_getHistogram:
                    if (mMultiBuff.msg)
                    {
                        mMultiBuff.msgData = new byte[mMultiBuff.dataSize];
                        Array.Copy(data, mMultiBuff.msgData, data.Length);
                        mMultiBuff.cmd = ATC_HardwareCommands.C_cmd_Execute_getHistogram;
                        mMultiBuff.dataRead = data.Length;
                    }
                    else
                    {
                        Log.Write("Calling CreateHistogram");
                        CreateHistogram(data);
                    }
                    break;

                case ATC_HardwareCommands.C_cmd_Send_Jpeg_Image:
                    try
                    {
                        // Same layout and handling as the archive image above, without the lock.
                        ArchiveImageData imgData = new ArchiveImageData
                                                       {
                                                           camera = Instance,
                                                           drawer = data[0],
                                                           type = (ImageType)data[1],
                                                           time = DateTime.Now
                                                       };
                        mMultiBuff.imageData = imgData;
                        if (mMultiBuff.msg)
                        {
                          mMultiBuff.msgData = new byte[mMultiBuff.dataSize - 2];
                          Array.Copy(data, 2, mMultiBuff.msgData, 0, data.Length - 2);
                          mMultiBuff.dataRead = data.Length;
                          mMultiBuff.cmd = ATC_HardwareCommands.C_cmd_Send_Jpeg_Image;
                        }
                        else
                        {
                            mMultiBuff.msgData = new byte[data.Length - 2];
                            Array.Copy(data, 2, mMultiBuff.msgData, 0, data.Length - 2);
                            mMultiBuff.imageData.eeData = mMultiBuff.msgData;
                            mMediator.ProcessArchiveImageData(mMultiBuff.imageData);
                        }
                    }
                    catch (Exception ex)
                    {
                      Log.Write(Log.Type.ERROR, "Camera{0} was unable to write jpg archive image to hard drive. {1}", Instance, ex);
                    }
                    break;

                case ATC_HardwareCommands.C_cmd_Get_Camera_Health: 
                    // Health payloads go to the per-camera diagnostics monitor without any
                    // reassembly check.
                    mDiagnosticMonitor.ProcessCameraHealthData(data);
                    break;

                case ATC_HardwareCommands.BL_ERASE_RESPONSE:
                case ATC_HardwareCommands.BL_PROGRAM_RESPONSE:
                case ATC_HardwareCommands.BL_DATA_RESPONSE:
                case ATC_HardwareCommands.BL_QUERY_RESPONSE:
                    // The command number is cast directly to BootloaderResponseCodes, so these
                    // four cases depend on the two enums sharing numeric values.
                    mCameraBootloader.ProcessBootloaderResponse((BootloaderResponseCodes)command, data);
                    break;

                case ATC_HardwareCommands.C_cmd_Image_Transfer_complete:
                    // Only payload byte 0 is passed on.
                    mMediator.ArchiveImageTransferComplete(data[0]);
                    break;

                case ATC_HardwareCommands.C_cmd_testCalPhase4:
                    Log.Write("Got calibration data from camera {0}: {1} bytes.", Instance, data.Length);
                    // This command is not buffered across reads; whatever payload
                    // ProcessSingleMsgData delivers is reported as is.
                    mMediator.ReportCalDumpData(data, Instance);
                    break;

                default:
                    Log.Write(Log.Type.ERROR, "Camera{0} received an unknown command. {1}", Instance, command);
                    // Clearing msg stops an unknown frame from being collected across reads; any
                    // bytes after this read are then parsed as new frames.
                    mMultiBuff.msg = false;
                    break;
            }
        }

        private void ParseRoiData(byte[] data)
        {
            // Each report is 44 bytes and integer division drops any trailing remainder. Example:
            // a 90-byte payload gives 2 reports, and its last 2 bytes are ignored.
            int roiReports = data.Length / 44;
            if (roiReports == 0)
            {
                // Fewer than 44 bytes means no reports. The mediator still gets the drawer from
                // byte 0, with a null list.
                mMediator.UploadROIData(Instance, data[0], null);
                return;
            }

            List<CameraROIData> reportList = new List<CameraROIData>(roiReports);
            // The drawer comes from byte 0 of the whole payload and is shared by every report.
            int drawer = data[0];
            try
            {
                for (int i = 0; i < roiReports; i++)
                {
                    CameraROIData report = new CameraROIData();
                    report.camera = Instance;
                    // Within each 44-byte record, bytes 2 and 3 hold a little-endian 16-bit camera
                    // ID and byte 4 equal to 1 marks a partial ROI.
                    report.cameraID = data[(i * 44) + 3] << 8 | data[(i * 44) + 2];
                    report.partialROI = data[(i * 44) + 4] == 1;

                    for (int col = 0; col < 10; col++)
                    {
                        // Each color takes 4 bytes from record offset 6 onward: hue, saturation,
                        // intensity, percent. Example: record 1, color 2 puts hue at 44 + 6 + 8 =
                        // 58.
                        int index = col * sizeof(byte) * 4;
                        report.roiSignature.colors.Add
                            (new CameraColor
                                 {
                                     hue = data[(i * 44) + 6 + index],
                                     saturation = data[(i * 44) + 7 + index],
                                     intensity = data[(i * 44) + 8 + index],
                                     percent = data[(i * 44) + 9 + index]
                                 });
                    }

                    reportList.Add(report);
                }
            }
            catch (Exception e)
            {
                // The error is logged and the reports finished before it are still uploaded below.
                Log.Write(Log.Type.ERROR, "Cam{0} got an error processing ROI data: {1}.", Instance, e);
            }

            mMediator.UploadROIData(Instance, drawer, reportList);
        }
       
        private void ParseTagData(byte[] data)
        {
            // Also 44 bytes per report: a 4-byte ID plus five 8-byte candidates, read starting at
            // payload offset 2.
            int tagReports = data.Length / 44;
            if (tagReports == 0)
            {
                mMediator.UploadTagData(Instance, data[0], null);
                return;
            }

            List<CameraTagData> reportList = new List<CameraTagData>(tagReports);
            int drawer = data[0];
            try
            {
                // pos advances by exactly 44 per report, so report i starts at 2 + 44i. Example:
                // report 1 has its ID at bytes 46..49 and its candidates at 50..89.
                int pos = 2;

                for (int i = 0; i < tagReports; i++)
                {
                    CameraTagData report = new CameraTagData();
                    report.Camera = Instance;
                    // The ID, code and count fields are all 32-bit little-endian.
                    report.CameraId = (data[pos] | data[pos + 1] << 8 | data[pos + 2] << 16 | data[pos + 3] << 24);
                    pos += 4;

                    for (int col = 0; col < 5; col++)
                    {
                        report.TagCandidates.Add
                            (new TagCandidate
                                 {
                                     Code = data[pos] | data[pos + 1] << 8 | data[pos + 2] << 16 | data[pos + 3] << 24,
                                     Count = data[pos + 4] | data[pos + 5] << 8 | data[pos + 6] << 16 | data[pos + 7] << 24
                                 }
                            );
                        pos += 8;
                    }

                    reportList.Add(report);
                }
            }
            catch (Exception e)
            {
                // As with ROI data, a mid-way error still uploads the reports completed so far.
                Log.Write(Log.Type.ERROR, "Cam{0} got an error processing Tag data: {1}.", Instance, e);
            }

            mMediator.UploadTagData(Instance, drawer, reportList);
        }

        /// <summary>
        /// This event is taken by every configured camera, with no camera filter. Each one trains
        /// the given drawer.
        /// </summary>
        private void OnMediatorRoiTransaction(int drawer, TrainMode mode)
        {
            byte[] cmdData = new byte[8];

            cmdData[0] = (byte)ATC_HardwareCommands.C_cmd_Train_ROI;  // cmd ID - 2 bytes
            cmdData[1] = 0;

            cmdData[2] = 2; // data length - 4 bytes
            cmdData[3] = 0;
            cmdData[4] = 0;
            cmdData[5] = 0;

            // which drawer to train
            cmdData[6] = (byte)drawer;
            // The payload is the drawer number and mode, each cast to one byte, so values above
            // 255 are truncated.
            cmdData[7] = (byte)mode;

            try
            {
                mMySocket.Send(cmdData);
                Log.Write("Sent camera{0} cmd to train ROIs for drawer{1}. Mode={2}", Instance, drawer, mode);
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.ERROR, "Failed to send Train ROI Command  mode {0} to camera{1}: {2}", mode, Instance, e);
            }
        }

        private void OnMediatorTakeCalibrationImage()
        {
            // The default camera never sends this command, even though it is subscribed to the
            // event.
            if (Instance == DEFAULT_INSTANCE)
                return;

            byte[] cmdData = new byte[6];

            cmdData[0] = (byte)ATC_HardwareCommands.C_cmd_Take_Image;  // cmd ID - 2 bytes
            cmdData[1] = 0;

            cmdData[2] = 0; // data length - 4 bytes
            cmdData[3] = 0;
            cmdData[4] = 0;
            cmdData[5] = 0;

            try
            {
                // Both flags are set before Send so that even an immediate reply finds them set.
                mSuppressResponseLog = true;
                mTakeImagePending = true;
                mMySocket.Send(cmdData);
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.ERROR, "Failed to send Take Calibration Image Command to camera{0}: {1}", Instance, e);
                // Only the pending flag is rolled back. mSuppressResponseLog stays set and hides
                // the next success log.
                mTakeImagePending = false;
            }
        }

        private void OnMediatorSendCalData(byte[] calData, int camera)
        {
            // Broadcast event: only the camera whose Instance matches the argument sends.
            if (camera != Instance)
                return;

            try
            {
                byte[] cmdData = new byte[6 + calData.Length];

                cmdData[0] = (byte)ATC_HardwareCommands.C_cmd_Send_test4Data;  // cmd ID - 2 bytes
                cmdData[1] = 0;

                cmdData[2] = (byte)calData.Length; // data length - 4 bytes
                cmdData[3] = 0;
                cmdData[4] = 0;
                cmdData[5] = 0;

                Array.Copy(calData, 0, cmdData, 6, calData.Length);
                // The camera's reply to this data is not logged when it reports success.
                mSuppressResponseLog = true;
                mMySocket.Send(cmdData);
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.ERROR, "Failed to send calibration parameters to camera{0}: {1}", Instance, e);
            }
        }

        private void OnMediatorCutInsAvailable(int camera, int[] back, int[] front)
        {
            if (camera != Instance)
                return;

            // 62 bytes = 6 header + 14 back values + 14 front values, each 2 bytes. back and front
            // need at least 14 entries, and each value is truncated to its low 16 bits.
            byte[] cmdData = new byte[62];
            cmdData[0] = (byte)ATC_HardwareCommands.C_cmd_Set_Cut_In_Values;  // cmd ID - 2 bytes
            cmdData[1] = 0;

            int pos = 6;  // start of data
            int dataByteCnt;

            for (int i = 0; i < 14; i++)
            {
                cmdData[pos++] = (byte)(back[i] & 0xFF);
                cmdData[pos++] = (byte)((back[i] >> 8) & 0xFF);
            }
            for (int i = 0; i < 14; i++)
            {
                cmdData[pos++] = (byte)(front[i] & 0xFF);
                cmdData[pos++] = (byte)((front[i] >> 8) & 0xFF);
            }

            // The length is derived from the write position, 62 - 6 = 56, and written
            // little-endian into bytes 2..5.
            dataByteCnt = pos - 6;
            cmdData[2] = (byte)((dataByteCnt) & 0xFF);
            cmdData[3] = (byte)((dataByteCnt >> 8) & 0xFF);
            cmdData[4] = (byte)((dataByteCnt >> 16) & 0xFF);
            cmdData[5] = (byte)((dataByteCnt >> 24) & 0xFF);

            try
            {
                mMySocket.Send(cmdData);
                Log.Write("Sent camera{0} cmd to set cut in values", Instance);
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.ERROR, "Failed to send Set Cut In Values Command to camera{0}: {1}", Instance, e);
            }
        }

        private void OnMediatorBurnCameraWindow(int camera)
        {
            if (camera != Instance)
                return;

            try
            {
                // A header-only command with a zero-length payload.
                byte[] cmdData = new byte[6];

                cmdData[0] = (byte)ATC_HardwareCommands.C_cmd_Define_Window; // = 19
                cmdData[1] = 0;

                cmdData[2] = 0; // data length = 0
                cmdData[3] = 0;
                cmdData[4] = 0;
                cmdData[5] = 0;

                mMySocket.Send(cmdData);
                Log.Write("Sent camera{0} a burn camera window definition command.", Instance);
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.ERROR, "Failed to send burn camera window definition command to camera{0}: {1}", Instance, e);
            }
        }

        private void OnMediatorDewarpDataAvailable(int camera, byte[] warpData)
        {
            if (camera != Instance)
                return;

            try
            {
                byte[] cmdData = new byte[6 + warpData.Length];

                cmdData[0] = (byte)ATC_HardwareCommands.C_cmd_tagCode_upload; // = 53
                cmdData[1] = 0;

                // BitConverter uses the host byte order. On little-endian hosts this matches the
                // little-endian length written by the other commands.
                byte[] lendata = BitConverter.GetBytes(warpData.Length);
                System.Array.Copy(lendata, 0, cmdData, 2, lendata.Length);
                Array.Copy(warpData, 0, cmdData, 6, warpData.Length);

                mMySocket.Send(cmdData);
                Log.Write("Sent camera{0} dewarp table", Instance);
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.ERROR, "Failed to send dewarp data to camera{0}: {1}", Instance, e);
            }
        }

        private void OnMediatorToolRoiAvailable(int camera, FoamFileData roi)
        {
            if (camera != Instance)
                return;

            try
            {
                int height = roi.dilationData.height;
                // Capacity is 50 bytes per dilation row. If BuildRoiData needs more, its array
                // write throws and the catch below logs the error.
                byte[] toolData = new byte[50 * height];
                // Only the byte count BuildRoiData returns is sent, not the whole buffer.
                int count = BuildRoiData(roi, toolData);
                byte[] cmdData = new byte[count + 6];

                cmdData[0] = (byte)ATC_HardwareCommands.C_cmd_Upload_Data;  // cmd ID - 2 bytes
                cmdData[1] = 0;

                byte[] lendata = BitConverter.GetBytes(count);
                Array.Copy(lendata, 0, cmdData, 2, lendata.Length);
                Array.Copy(toolData, 0, cmdData, 6, cmdData.Length - 6);

                mMySocket.Send(cmdData);
                Log.Write("Sent camera{0} ROI {1}, cameraID {2}", Instance, roi.toolId, roi.camerID);
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.ERROR, "Failed to ROI {0}, cameraID {1} to camera{2}: {3}", roi.toolId, roi.camerID, Instance, e);
            }
        }

        /// <summary>
        /// Writes a 10-byte header of five 16-bit little-endian values (camera ID, dilation X, Y,
        /// width, height). Then, for each dilation row, it writes a tool strip block and a dilation
        /// strip block. Returns the number of bytes written.
        /// </summary>
        private static int BuildRoiData(FoamFileData roi, byte[] roiData)
        {
            int index = 0;     // index of roiData array
            short toolRow = 0;    // index into foam file tool bitmap

            // Example: tool Y 40 and dilation Y 35 give rowDif 5, so dilation rows 0..4 get an
            // empty tool block and dilation row 5 maps to tool row 0.
            int rowDif = roi.toolData.upperLeft.pointY - roi.dilationData.upperLeft.pointY;  // offset in wound dilation bitmap upper left row
            // Example: dilation X 100 and tool X 110 give colDif -10, so a tool strip offset of 30
            // is written as 20.
            int colDif = roi.dilationData.upperLeft.pointX - roi.toolData.upperLeft.pointX;  // offset in wound dilation bitmap upper left col

            // Build header from ROI object data
            roiData[index++] = (byte)(roi.camerID & 0xFF);
            roiData[index++] = (byte)((roi.camerID >> 8) & 0xFF);

            roiData[index++] = (byte)(roi.dilationData.upperLeft.pointX & 0xFF);
            roiData[index++] = (byte)((roi.dilationData.upperLeft.pointX >> 8) & 0xFF);

            roiData[index++] = (byte)(roi.dilationData.upperLeft.pointY & 0xFF);
            roiData[index++] = (byte)((roi.dilationData.upperLeft.pointY >> 8) & 0xFF);

            roiData[index++] = (byte)(roi.dilationData.width & 0xFF);
            roiData[index++] = (byte)((roi.dilationData.width >> 8) & 0xFF);

            roiData[index++] = (byte)(roi.dilationData.height & 0xFF);
            roiData[index++] = (byte)((roi.dilationData.height >> 8) & 0xFF);

            //NOTE: data starts at row = rowDif
            //NOTE: there are 2 ROIs: tool and dilation
            for (int dilRow = 0; dilRow < roi.dilationData.height; dilRow++)
            {
                // Rows above the tool or past its last row get a zero strip count for the tool
                // block.
                if ((dilRow < rowDif) || (dilRow >= (rowDif + roi.toolData.height)))
                {
                    //this means that dilation data is out of utensil range, so insert 0's
                    roiData[index++] = 0;
                    roiData[index++] = 0;
                }
                else
                {
                    //this means that utensil data is valid
                    toolRow = (short)(dilRow - rowDif);
                    if (roi.toolData.roiRows[toolRow].stripCount == 0)
                    {
                        roiData[index++] = 0;
                        roiData[index++] = 0;
                    }
                    else
                    {
                        // Each block is a 16-bit strip count followed by count pairs of 16-bit
                        // offset and length.
                        roiData[index++] = (byte)(roi.toolData.roiRows[toolRow].stripCount & 0xFF);
                        roiData[index++] = (byte)((roi.toolData.roiRows[toolRow].stripCount >> 8) & 0xFF);

                        // go through each row strip and add to output stream
                        for (short strip = 0; strip < roi.toolData.roiRows[toolRow].stripCount; strip++)
                        {
                            short offsetTemp = roi.toolData.roiRows[toolRow].rowStrips[strip].offset;
                            roiData[index++] = (byte)((offsetTemp + colDif) & 0xFF);
                            roiData[index++] = (byte)(((offsetTemp + colDif) >> 8) & 0xFF);

                            roiData[index++] = (byte)(roi.toolData.roiRows[toolRow].rowStrips[strip].length & 0xFF);
                            roiData[index++] = (byte)((roi.toolData.roiRows[toolRow].rowStrips[strip].length >> 8) & 0xFF);
                        }
                    }
                }


                // Every dilation row also writes its own strip block, with unshifted offsets,
                // right after the tool block.
                if (roi.dilationData.roiRows[dilRow].stripCount == 0)
                {
                    roiData[index++] = 0;
                    roiData[index++] = 0;
                }
                else
                {
                    roiData[index++] = (byte)(roi.dilationData.roiRows[dilRow].stripCount & 0xFF);
                    roiData[index++] = (byte)((roi.dilationData.roiRows[dilRow].stripCount >> 8) & 0xFF);

                    for (short strip = 0; strip < roi.dilationData.roiRows[dilRow].stripCount; strip++)
                    {
                        roiData[index++] = (byte)(roi.dilationData.roiRows[dilRow].rowStrips[strip].offset & 0xFF);
                        roiData[index++] = (byte)((roi.dilationData.roiRows[dilRow].rowStrips[strip].offset >> 8) & 0xFF);
                        roiData[index++] = (byte)(roi.dilationData.roiRows[dilRow].rowStrips[strip].length & 0xFF);
                        roiData[index++] = (byte)((roi.dilationData.roiRows[dilRow].rowStrips[strip].length >> 8) & 0xFF);
                    }
                }
            }
            // Example: height 1 with no strips in either block gives 10 + 2 + 2 = 14 bytes.
            return index;
        }

        private void OnMediatorSetOneCameraSystemConfigRequest(CameraSystemConfig config, int camera)
        {
            if (Instance != camera)
                return;

            try
            {
                // The 22-byte payload puts the camera count at byte 6 and the drawer count at byte
                // 10, each a single byte. Bytes 7..9 and 11..13 stay zero.
                byte[] cmdData = new byte[28];

                cmdData[0] = (byte)ATC_HardwareCommands.C_cmd_Set_One_Camera_Config;
                cmdData[1] = 0;

                //0x16, 0 means 22 bytes of payload, sum total size is 28 bytes
                cmdData[2] = 22; // data length
                cmdData[3] = 0;
                cmdData[4] = 0;
                cmdData[5] = 0;

                cmdData[6] = (byte)config.cameraCount;
                cmdData[10] = (byte)config.drawerCount;
                // Drawer positions start at byte 14, so at most 14 fit. A longer array makes
                // Array.Copy throw, and the catch logs it.
                Array.Copy(config.drawerPositions, 0, cmdData, 14, config.drawerPositions.Length);

                mMySocket.Send(cmdData);
                Log.Write("Sent system configuration data to camera {0}", Instance);
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.ERROR, "Failed to send system configuration data to camera: {0}", e);
            }
        }

        private void OnMediatorSetCameraIdRequest(int targetInstance, int cameraId, int serialNumber)
        {
            if (Instance != targetInstance)
                return;

            try
            {
                byte[] cmdData = new byte[11];

                cmdData[0] = (byte)ATC_HardwareCommands.C_cmd_Set_Camera_Id;
                cmdData[1] = 0;

                //0x05, 0 means 5 bytes of payload, sum total size is 11 bytes
                cmdData[2] = 5; // data length
                cmdData[3] = 0;
                cmdData[4] = 0;
                cmdData[5] = 0;

                // The camera ID is one byte at offset 6, followed by the serial number's 4 bytes
                // in host order from BitConverter.
                cmdData[6] = (byte)cameraId;
                byte[] temp = System.BitConverter.GetBytes(serialNumber);
                System.Array.Copy(temp, 0, cmdData, 7, temp.Length);

                mMySocket.Send(cmdData);
                Log.Write("Sent system camera ID of {0} to camera instance {1}", cameraId, targetInstance);
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.ERROR, "Failed to send camera ID of {0} to camera instance {1} : {2}", cameraId, targetInstance, e);
            }
        }

        private void OnMediatorSetDrawerCalDataRequest(CameraDrawerCalData calData, int camera)
        {
            if (camera != Instance)
                return;

            try
            {
                // Payload of 21 bytes: drawer (1), dot spacing (2), edge offset (2), then cos,
                // sin, sdx and sdy, 4 bytes each, all little-endian.
                byte[] cmdData = new byte[27];

                cmdData[0] = (byte)ATC_HardwareCommands.C_cmd_Set_Drawer_CalData;
                cmdData[1] = 0;

                //0x15, 0 means 21 bytes of payload, sum total size is 27 bytes                
                cmdData[2] = 21; // data length
                cmdData[3] = 0;
                cmdData[4] = 0;
                cmdData[5] = 0;
                cmdData[6] = (byte)calData.drawer;
                cmdData[7] = (byte)(calData.dotToDotSpacing & 0xFF);
                cmdData[8] = (byte)((calData.dotToDotSpacing >> 8) & 0xFF);
                cmdData[9] = (byte)(calData.edgeToCenterOffset & 0xFF);
                cmdData[10] = (byte)((calData.edgeToCenterOffset >> 8) & 0xFF);
                cmdData[11] = (byte)(calData.camToMaster.cos & 0xFF);
                cmdData[12] = (byte)((calData.camToMaster.cos >> 8) & 0xFF);
                cmdData[13] = (byte)((calData.camToMaster.cos >> 16) & 0xFF);
                cmdData[14] = (byte)((calData.camToMaster.cos >> 24) & 0xFF);
                cmdData[15] = (byte)(calData.camToMaster.sin & 0xFF);
                cmdData[16] = (byte)((calData.camToMaster.sin >> 8) & 0xFF);
                cmdData[17] = (byte)((calData.camToMaster.sin >> 16) & 0xFF);
                cmdData[18] = (byte)((calData.camToMaster.sin >> 24) & 0xFF);
                cmdData[19] = (byte)(calData.camToMaster.sdx & 0xFF);
                cmdData[20] = (byte)((calData.camToMaster.sdx >> 8) & 0xFF);
                cmdData[21] = (byte)((calData.camToMaster.sdx >> 16) & 0xFF);
                cmdData[22] = (byte)((calData.camToMaster.sdx >> 24) & 0xFF);
                cmdData[23] = (byte)(calData.camToMaster.sdy & 0xFF);
                cmdData[24] = (byte)((calData.camToMaster.sdy >> 8) & 0xFF);
                cmdData[25] = (byte)((calData.camToMaster.sdy >> 16) & 0xFF);
                cmdData[26] = (byte)((calData.camToMaster.sdy >> 24) & 0xFF);

                mMySocket.Send(cmdData);
                Log.Write("Sent drawer cal data to camera {0}", Instance);
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.ERROR, "Failed to drawer cal data to camera {0}: {1}", Instance, e);
            }
        }

        private void ProcessBootStatus(BootStatusResponse status)
        {
            // Status reports are ignored while a firmware download is running;
            // OnBootloaderFinished queries again when it ends.
            if (mCameraBootloader.Downloading)
                return;

            // Outside calibration, the default camera's status only alerts the mediator and never
            // reaches the firmware check.
            if ((Instance == DEFAULT_INSTANCE) && (!mMediator.CalInProcess))
            {
                Log.Write(Log.Type.WARNING, "Default camera connected outside of cal process, alerting mediator");
                mMediator.DefaultCameraConnectedOutsideCal();
                return;
            }

            // Only a status with BootModeStatus equal to 0x01 is acted on. Any other value leaves
            // all boot state unchanged.
            if (( status.BootModeStatus == 0x01) )
            {
                // Clearing this lets the next all-camera or single-camera boot command be accepted
                // after this status.
                mReceivedBootCommand = false;
                // The expected version and checksum strings are parsed as hex. Example: "1A2"
                // becomes 0x01A2. Both checksums reported by the camera must equal the expected
                // one.
                if((status.Version == UInt16.Parse(mMediator.Firmware.CameraVersion, NumberStyles.HexNumber)) &&
                   (status.CalculateChecksum == UInt16.Parse(mMediator.Firmware.CameraChecksum, NumberStyles.HexNumber)) &&
                   (status.StoredChecksum == UInt16.Parse(mMediator.Firmware.CameraChecksum, NumberStyles.HexNumber)))
                {
                    
                    Log.Write(Log.Type.FULL_LOG, "Camera{0}: Firmware Version: {1:X}", Instance, status.Version);
                    string ver = string.Format("{0:X}", status.Version);
                    SoftwareVersion ss = new SoftwareVersion { Name = "Camera Firmware", Version = ver };
                    // Any earlier camera firmware entry is removed first, so the list holds one
                    // entry for this name.
                    mMediator.SoftwareVersions.RemoveAll(element => element.Name == ss.Name);
                    mMediator.SoftwareVersions.Add(ss);
                    mFirmwareAttemptsLeft = 3;

                    if (mMySocket != null)
                        mMySocket.DataReceived -= OnDataReceived;               // No further communication with camera until the entire system is booted

                    // Readiness is reported before the boot decision, whichever branch of the
                    // handshake is taken.
                    mMediator.CameraReadyForBoot(Instance, new Error(ReturnValue.NoError, ""));
                    // If a boot command arrived earlier, the flag is already set and the camera
                    // boots now; otherwise the flag waits for the command.
                    if (mWaitingForBoot)
                    {
                        mWaitingForBoot = false;
                        mCameraBootloader.BootTarget();
                    }
                    else
                    {
                        mWaitingForBoot = true;
                    }
                }
                else
                {
                    // Either a version mismatch or a checksum mismatch leads to the same update
                    // request; only the log text differs.
                    if (status.Version != UInt16.Parse(mMediator.Firmware.CameraVersion, NumberStyles.HexNumber))
                    {
                        Log.Write(Log.Type.FULL_LOG, "Camera{0}: Firmware Version is currently {1:X} but should be: {2:X}.  Updating...", Instance, status.Version, mMediator.Firmware.CameraVersion);
                    }
                    else
                    {
                        Log.Write(Log.Type.WARNING, "Camera{0}: Checksums do not match! Current {1:X}, Stored {2:X}, Expected {3:X}.  Updating...", Instance, status.CalculateChecksum, status.StoredChecksum, mMediator.Firmware.CameraChecksum);
                    }
                    // The mediator decides whether to go on; the download itself is started in
                    // StartFwUpdate.
                    mMediator.CameraRequestsFwUpdate(Instance);
                }

            }
        }

        public void StartFwUpdate()
        {
            Log.Write("Camera {0} got told to update his firmware", Instance);
            // Post-decrement: values 3, 2 and 1 pass and 0 fails. A call made while a download is
            // already running still uses up an attempt.
            if (mFirmwareAttemptsLeft-- > 0)
            {
                if (!mCameraBootloader.Downloading)
                {
                    // Set before the download starts, so the mediator sees the burn state for the
                    // whole download.
                    mMediator.BurningCameraFirmware = true;
                    // The file is looked up by a path relative to the working directory, named
                    // after the expected camera version.
                    string fileName = string.Format(("..\\Downloader\\DSP.s28.{0}"), mMediator.Firmware.CameraVersion);
                    mCameraBootloader.StartDownload(fileName);
                }
            }
            else
            {
                string msg = string.Format("{0}{1}: {2}", GUIStrings.Camera, (Instance + 1), GUIStrings.BootloaderFailed);
                Log.Write(Log.Type.ERROR, msg);
                // Once attempts run out, readiness is reported with a Fault, as for a failed
                // download.
                mMediator.CameraReadyForBoot(Instance, new Error(ReturnValue.Fault, msg));
            }
        }

        private void OnMediatorBootExecuteRequest()
        {
            // Duplicate commands are ignored until a good firmware status or a reinitialize clears
            // the flag.
            if (!mReceivedBootCommand)
            {
                mReceivedBootCommand = true;
                // Order example: the command arrives first, so waiting becomes true and the later
                // good status boots; or the status arrives first and this call boots.
                if (mWaitingForBoot)
                {
                    mCameraBootloader.BootTarget();
                    mWaitingForBoot = false;
                }
                else
                {
                    mWaitingForBoot = true;
                }
            }
        }

        private void OnMediatorSingleBootExecuteRequest(int bootInstance)
        {
            // Same handshake as the all-camera command, limited to the camera whose Instance
            // matches.
            if ((bootInstance == Instance ) && (!mReceivedBootCommand))
            {
                mReceivedBootCommand = true;
                if (mWaitingForBoot)
                {
                    mCameraBootloader.BootTarget();
                    mWaitingForBoot = false;
                }
                else
                {
                    mWaitingForBoot = true;
                }
            }
        }

        private void OnMediatorSetCanvasOffsetsRequest(int[][] offsets)
        {
            try
            {
                //payload is 168 bytes, plus 6 bytes of header
                byte[] cmdData = new byte[168 + 6];

                cmdData[0] = (byte)ATC_HardwareCommands.C_cmd_Set_CanvasOffsets;
                cmdData[1] = 0;

                cmdData[2] = 168; // data length
                cmdData[3] = 0;
                cmdData[4] = 0;
                cmdData[5] = 0;

                // 14 entries of 12 bytes make the 168-byte payload. Entry i starts at 6 + 12i, so
                // entry 2 uses bytes 30..41, holding six 16-bit little-endian values.
                for (int i = 0; i < 14; i++)
                {
                    cmdData[i * 12 + 6] = (byte)(offsets[i][0] & 0xFF);
                    cmdData[i * 12 + 6 + 1] = (byte)((offsets[i][0] >> 8) & 0xFF);

                    cmdData[i * 12 + 6 + 2] = (byte)(offsets[i][1] & 0xFF);
                    cmdData[i * 12 + 6 + 3] = (byte)((offsets[i][1] >> 8) & 0xFF);

                    cmdData[i * 12 + 6 + 4] = (byte)(offsets[i][2] & 0xFF);
                    cmdData[i * 12 + 6 + 5] = (byte)((offsets[i][2] >> 8) & 0xFF);

                    cmdData[i * 12 + 6 + 6] = (byte)(offsets[i][3] & 0xFF);
                    cmdData[i * 12 + 6 + 7] = (byte)((offsets[i][3] >> 8) & 0xFF);

                    // The row length of entry 0 decides for every entry: six values are sent when
                    // it has 6, otherwise the last two values of each entry are zero. Each row
                    // needs at least 4 values.
                    if (offsets[0].Length == 6)
                    {
                        cmdData[i * 12 + 6 + 8] = (byte)(offsets[i][4] & 0xFF);
                        cmdData[i * 12 + 6 + 9] = (byte)((offsets[i][4] >> 8) & 0xFF);

                        cmdData[i * 12 + 6 + 10] = (byte)(offsets[i][5] & 0xFF);
                        cmdData[i * 12 + 6 + 11] = (byte)((offsets[i][5] >> 8) & 0xFF);
                    }
                    else
                    {
                        cmdData[i * 12 + 6 + 8] = 0;
                        cmdData[i * 12 + 6 + 9] = 0;

                        cmdData[i * 12 + 6 + 10] = 0;
                        cmdData[i * 12 + 6 + 11] = 0;
                    }
                    
                }

                mMySocket.Send(cmdData);
                Log.Write("Sent system camera Y offsets to camera{0}", Instance);
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.ERROR, "Failed to send camera Y offsets to camera{0}: {1}", Instance, e);
            }
        }

        private void onMediatorSendingAuditImageOptions(ImageStorageOptions options, bool fullResolution)
        {
            // 22 bytes = 6 header + 14 per-drawer resolution bytes + 2 storage option bytes.
            byte[] cmdData = new byte[22];

            cmdData[0] = (byte)ATC_HardwareCommands.C_cmd_Set_Audit_Image_Options;  // cmd ID - 2 bytes
            cmdData[1] = 0;

            cmdData[2] = (byte)(cmdData.Length - 6);        // data length - 4 bytes
            cmdData[3] = 0;
            cmdData[4] = 0;
            cmdData[5] = 0;

            byte resolution;
            // A resolution byte of 0 means full resolution and 1 means reduced, repeated for all
            // 14 drawers.
            if (fullResolution)
            {
                resolution = 0;
            }
            else
            {
                resolution = 1;
            }

            int pos = 6;

            //First 14 bytes are resolution types for each drawer
            for (int i = 0; i < 14; i++)
            {
                cmdData[pos++] = resolution;   
            }

            // Storage bytes: RawAndCompressed gives 1,1, CompressedOnly gives 1,0 and NoImages
            // gives 0,1. Any other value leaves both bytes 0.
            if (options == ImageStorageOptions.RawAndCompressed)
            {
                cmdData[pos++] = 1;
                cmdData[pos] = 1;
            }
            else if (options == ImageStorageOptions.CompressedOnly)
            {
                cmdData[pos++] = 1;
                cmdData[pos] = 0;
            }
            else if (options == ImageStorageOptions.NoImages)
            {
                cmdData[pos++] = 0;
                cmdData[pos] = 1;
            }

            try
            {
                mMySocket.Send(cmdData);
                // The mediator's calibration data is updated only if Send did not throw, and every
                // drawer of this camera gets the same resolution.
                mMediator.CameraCalDataArray[Instance].camChipData.auditOptions = options;  // audit option on chip and on drawer should be always the same
                for (int d = 0; d < mMediator.CameraCalDataArray[Instance].nDrawers; d++)
                {
                    mMediator.CameraCalDataArray[Instance].drawerCalData[d].imageResolution = resolution;
                }
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.ERROR, "Failed to send Audit Image Options Command to Camera{0}: {1}", Instance, e);
            }
        }

        private void OnMediatorSendingOperationalOptions(short flags)
        {
            byte[] pktBuffer = new byte[8];

            pktBuffer[0] = (byte)ATC_HardwareCommands.C_cmd_Set_Operational_Options;
            pktBuffer[1] = 0;

            pktBuffer[2] = (byte)(pktBuffer.Length - 6);        // data length - 4 bytes
            pktBuffer[3] = 0;
            pktBuffer[4] = 0;
            pktBuffer[5] = 0;

            // The 16-bit flags go out little-endian in a 2-byte payload.
            pktBuffer[6] = (byte)(flags & 0x00FF);
            pktBuffer[7] = (byte)((flags >> 8) & 0x00FF);

            try
            {
                mMySocket.Send(pktBuffer);
                // The stored value changes only after a successful send.
                mMediator.OperationalOptionsData[Instance] = flags;
                Log.Write("Camera{0} operational options value updated to {1}", Instance, flags);
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.ERROR, "Failed to send Operational Options Command to Camera{0}: {1}", Instance, e);
            }
        }

        private void CreateHistogram(byte[] data)
        {
            // 999 is what the error log shows if parsing fails before the tool number is read.
            int currentTool = 999;
            try
            {
                // Payload layout: width (2 bytes), height (2 bytes), drawer (1 byte), tool (2
                // bytes), then 3 bytes per pixel from offset 7, all little-endian.
                ImageData imgData = new ImageData {width = (data[1] << 8) + data[0], height = ((data[3] << 8) + data[2])};
                // The drawer is shown one-based in the file name. Example: byte 0 with camera 0
                // and tool 5 gives "drawer1cam0_5.bmp".
                int currentDrawer = data[4] + 1;
                currentTool = (data[6] << 8 ) + data[5];
                
                // Example: width 4 and height 2 need 24 pixel bytes, so the payload must be at
                // least 31 bytes or the copy throws and is logged.
                imgData.data = new byte[imgData.width * imgData.height * 3];
                Array.Copy(data, 7, imgData.data, 0, imgData.data.Length);

                Bitmap wfImg = ImageFileSupport.ImageDataToBMP(imgData);
                string fileName = string.Format(("..\\Images\\drawer{0}cam{1}_{2}.bmp"), currentDrawer, Instance, currentTool);
                // Saved under a path relative to the working directory; an existing file with the
                // same name is overwritten.
                wfImg.Save(fileName);
                Log.Write("Saved {0} file", fileName);
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.ERROR, "CreateHistogram failed for tool region {0}: {1}", currentTool.ToString(), e);
            }
        }

        public void Dispose()
        {
            // Only the socket is released. Mediator subscriptions and the bootloader are left as
            // they are.
            if (mMySocket != null)
            {
                mMySocket.DataReceived -= OnDataReceived;
                mMySocket.Dispose();
            }
        }

        // The System is being reinitialized.  No longer boot devices.
        private void OnMediatorReinitializeSystemRequest(object sender, EventArgs e)
        {
            // A running download is cancelled so that no firmware keeps being sent during
            // reinitialization.
            if (mCameraBootloader.Downloading)
            {
                mCameraBootloader.CancelDownload();
            }

            // Both handshake flags are cleared, so booting needs a fresh good status and a fresh
            // boot command.
            mWaitingForBoot = false;
            mReceivedBootCommand = false;

            if ((mMySocket != null) && mMySocket.Connected)
            {
                Log.Write("Closing socket connection to camera{0} to reinitialize system.", Instance);
            }
        }

        private void OnMediatorSetDebugOptions(bool paintRois)
        {
            // 12 bytes = 6 header + 6 payload bytes: a fixed 1, 0 pair, the paint flag, then three
            // zeros.
            byte[] cmdData = new byte[12];

            cmdData[0] = (byte)ATC_HardwareCommands.C_cmd_Set_Debug_Options;
            cmdData[1] = 0;

            cmdData[2] = (byte)(cmdData.Length - 6);        // data length - 4 bytes
            cmdData[3] = 0;
            cmdData[4] = 0;
            cmdData[5] = 0;

            int pos = 6;

            cmdData[pos++] = 1;
            cmdData[pos++] = 0;

            cmdData[pos++] = (byte)(paintRois ? 1 : 0);
            cmdData[pos++] = 0;
            cmdData[pos++] = 0;
            cmdData[pos++] = 0;

            try
            {
                mMySocket.Send(cmdData);
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.ERROR, "Failed to send Debug Options Command to Camera{0}: {1}", Instance, e);
            }
        }

    }
}
