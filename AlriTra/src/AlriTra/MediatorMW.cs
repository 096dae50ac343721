using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using AlriTra.Common;
using AlriTraInit;
using Common.Resources;

namespace AlriTra
{
    /// <summary>
    /// The middleware's mediator: it creates the colleagues (GUI agent, PCB, cameras, tool detector,
    /// tool trainer, image archiver, configurator, calibrator and its own maintenance command sender) and
    /// is the only way they talk to each other. A colleague calls one of the IMediator methods; the mediator
    /// keeps what it must know and raises the matching event for the colleagues that listen.
    /// GetMediator makes the single instance and starts the system initialization: the result comes
    /// as MediatorSystemInitResult once the PCB, every camera and the tool detector are ready.
    /// </summary>
    public class MediatorMW : IMediator
    {
        private static readonly object sInstanceLock = new object();
        private static MediatorMW sInstance;

        private readonly object mLock = new object();
        private PCB mPcb;
        private Camera[] mCameras = new Camera[0];
        private Camera mDefaultCamera;
        private ToolDetector mToolDetector;
        private ToolTrainer mToolTrainer;
        private ImageArchiver mImageArchiver;
        private Configurator mConfigurator;
        private Calibrator mCalibrator;
        private SendMaintCommand mMaintenanceControl;

        // system initialization
        private bool mPcbReady;
        private bool mToolDetectorReady;
        private bool[] mCameraReadyForBoot = new bool[0];
        private bool mCamerasBooted;
        private bool mInitReported;

        // lock tracking
        private LockCommand? mPendingLockCommand;
        private bool mExpectLocked = true;

        private CameraSystemConfig mPendingSystemConfig;
        private bool mShutdownRequested;

        /// <summary>
        /// Returns the mediator, creating and starting it on the first call.
        /// </summary>
        public static MediatorMW GetMediator()
        {
            lock (sInstanceLock)
            {
                if (sInstance == null)
                {
                    var mediator = new MediatorMW();
                    mediator.Initialize();
                    sInstance = mediator;
                }
                return sInstance;
            }
        }

        private MediatorMW()
        {
            Configuration = ConfigNode.Load(ConfigNode.ConfiguredFilePath());
            Firmware = new FirmwareVersions();
            try
            {
                Firmware.ReadXml();
            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.ERROR, "Could not read the expected firmware versions: {0}", ex.Message);
            }
            SoftwareVersions = new List<SoftwareVersion>();
            LockDelaySettings = new LockDelayInfo { UnlockDelay = Configuration.UnlockDelay, LockDelay = Configuration.LockDelay };
            ImageStoringSetting = Configuration.ImageStorageOption;
            NumCameras = Configuration.Cameras.Length;
            OperationalOptionsData = new short[Math.Max(6, NumCameras)];
            // calibration as configured; a camera without one gets empty calibration for all 14 drawers
            CameraCalDataArray = new CameraCalData[Math.Max(1, NumCameras)];
            for (int i = 0; i < CameraCalDataArray.Length; i++)
            {
                CameraCalDataArray[i] = i < Configuration.CameraCalibration.Length && Configuration.CameraCalibration[i] != null
                    ? Configuration.CameraCalibration[i]
                    : new CameraCalData
                    {
                        nDrawers = 14,
                        drawerCalData = Enumerable.Range(0, 14).Select(d => new DrawerCalData { offsets = new int[Math.Max(1, NumCameras)] }).ToArray()
                    };
            }
            CamerasTrained = new bool[14];
            AbsentSignaturesTrained = new bool[14];
            PresentSignaturesTrained = new bool[14];
            CurrentDrawerState = BoxState.DrawersClosed;
            CurrentSystemState = SystemState.Initializing;
        }

        private void Initialize()
        {
            Log.Write("Mediator starting the middleware with {0} camera(s)", NumCameras);
            ReadDrawersTrained();

            MyGUIAgent = new GUIAgent(this);
            mImageArchiver = new ImageArchiver(this);
            mConfigurator = new Configurator(this);
            mCalibrator = new Calibrator(this);
            mMaintenanceControl = new SendMaintCommand(this, "Mediator");
            mMaintenanceControl.MaintCommandResult += OnMaintenanceCommandResult;

            try
            {
                mToolTrainer = new ToolTrainer(this);
            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.ERROR, "Mediator could not create the tool trainer: {0}", ex);
            }
            try
            {
                mToolDetector = new ToolDetector(this);
            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.ERROR, "Mediator could not create the tool detector: {0}", ex);
                ToolDetectorReady(false);
            }

            mPcb = new PCB(this, Configuration.ChargerConfig);
            mPcb.ChargerStatusAlert += status => MyGUIAgent.SendChargerStatusUpdate(status);
            mPcb.ChargerResponseAlert += (command, payload) => MyGUIAgent.SendChargerResponseUpdate((int)command, payload);

            mCameraReadyForBoot = new bool[NumCameras];
            mCameras = new Camera[NumCameras];
            for (int i = 0; i < NumCameras; i++)
            {
                mCameras[i] = new Camera(this, i);
            }

            foreach (IColleague colleague in Colleagues())
            {
                try
                {
                    colleague.Start();
                }
                catch (Exception ex)
                {
                    Log.Write(Log.Type.ERROR, "Mediator could not start {0}: {1}", colleague, ex);
                    ReportSystemError(ReturnValue.SYSTEM_INITIALIZE_FAILURE, string.Format("{0}: {1}", colleague, ex.Message));
                }
            }
            mPcb.Initialized = true;
            CheckSystemInitialized();
        }

        private IEnumerable<IColleague> Colleagues()
        {
            yield return MyGUIAgent;
            yield return mImageArchiver;
            if (mToolTrainer != null) yield return mToolTrainer;
            if (mToolDetector != null) yield return mToolDetector;
            yield return mPcb;
            foreach (var camera in mCameras) yield return camera;
        }

        private void ReadDrawersTrained()
        {
            try
            {
                IATCDAL dal = SimpleDALFactory.GetDataAdapterLibrary();
                for (int drawer = 1; drawer <= 14; drawer++)
                {
                    CamerasTrained[drawer - 1] = dal.IsDrawerTrained(drawer, DrawerTrainedElement.HasDrawerRois);
                    AbsentSignaturesTrained[drawer - 1] = dal.IsDrawerTrained(drawer, DrawerTrainedElement.HasAbsentSigs);
                    PresentSignaturesTrained[drawer - 1] = dal.IsDrawerTrained(drawer, DrawerTrainedElement.HasPresentSigs);
                }
            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.ERROR, "Mediator could not read which drawers are trained: {0}", ex.Message);
            }
        }

        /// <summary>
        /// The GUI's way into the middleware.
        /// </summary>
        public GUIAgent MyGUIAgent { get; private set; }

        #region IMediator events

        public event MediatorCutInDataDelegate MediatorCutInsAvailable;
        public event DrawerToolDetectionStatesDelegate MediatorDrawerToolDetectionStates;
        public event MediatorBoxUpdateDelegate MediatorBoxStateUpdated;
        public event MediatorArchiveImageDelegate MediatorArchiveDataUploaded;
        public event MediatorArchiveImageDelegate MediatorArchiveImageCreated;
        public event MediatorTrainDrawerRequestDelegate MediatorTrainDrawerRequested;
        public event MediatorCancelTrainingRequestDelegate MediatorCancelTrainingRequested;
        public event MediatorLockBoxDelegate MediatorLockBoxRequested;
        public event MediatorSetSystemModeDelegate MediatorSetSystemModeRequest;
        public event MediatorSetPowerStateDelegate MediatorSetPowerState;
        public event EventHandler MediatorShutdownActivated;
        public event MediatorROITransactionDelegate MediatorROITransaction;
        public event MediatorTakeCalImageDelegate MediatorTakeCalibrationImage;
        public event MediatorCalibrationDataDelegate MediatorSendCalData;
        public event MediatorCameraCommandDelegate MediatorBurnCameraWindow;
        public event MediatorROIDataReportedDelegate MediatorROIDataReported;
        public event MediatorTagDataReportedDelegate MediatorTagDataReported;
        public event MediatorToolROIAvailableDelegate MediatorToolROIAvailable;
        public event MediatorHardwareResponseDelegate MediatorPCBResponded;
        public event MediatorHardwareResponseDelegate MediatorCameraResponded;
        public event CommandResponseDelegate MediatorFoamFileProcessed;
        public event MediatorCollectSignaturesDelegate MediatorCollectAbsentSignatures;
        public event MediatorCollectSelectedSignaturesDelegate MediatorCollectSelectedToolsAbsentSignatures;
        public event CommandResponseDelegate MediatorAbsentSignaturesCollected;
        public event MediatorCollectSignaturesDelegate MediatorCollectPresentSignatures;
        public event MediatorCollectSelectedSignaturesDelegate MediatorCollectSelectedToolsPresentSignatures;
        public event PresentSignaturesAcquiredDelegate MediatorPresentSignaturesCollected;
        public event MediatorCollectSignaturesDelegate MediatorDrawerTrainingComplete;
        public event CommandResponseDelegate MediatorSystemErrorOccurred;
        public event MediatorCameraIDDelegate MediatorSetCameraIDRequest;
        public event SendDewarpDelegate MediatorSendDewarpData;
        public event MediatorOneCameraSystemConfigDelegate MediatorSetOneCameraSystemConfigRequest;
        public event MediatorCameraDrawerCalDataDelegate MediatorSetDrawerCalDataRequest;
        public event MediatorCanvasOffsetDelegate MediatorSendCanvasOffsetsRequest;
        public event MediatorCameraCommandDelegate MediatorArchiveImageTransferComplete;
        public event MediatorStatusUpdateDelegate MediatorTrainingStatusUpdate;
        public event MediatorSystemInitDelegate MediatorSystemInitResult;
        public event MediatorSystemInitDelegate MediatorArchiveImageUploadComplete;
        public event EventHandler MediatorReinitializeSystemRequest;
        public event EventHandler MediatorQueryLockState;
        public event MediatorCollectSignaturesDelegate MediatorDrawerTrained;
        public event MediatorUpdateToleranceDelegate MediatorUpdateToleranceRequest;
        public event MediatorSendAuditImageOptionsDelegate MediatorSendingAuditImageOptions;
        public event MediatorSendOperationalOptionsDelegate MediatorSendingOperationalOptions;
        public event BadDrawerCloseDelegate MediatorBadDrawerClosed;
        public event CalStatusUpdateDelegate MediatorCalStatusUpdate;
        public event DrawerTrainingAlignmentErrorDelegate MediatorTrainingAlignmentError;
        public event EventHandler MediatorLockedWhenWeShouldBeUnlocked;
        public event EventHandler MediatorUnlockedWhenWeShouldBeLocked;
        public event EventHandler MediatorReadyForDrawerOpenPrompt;
        public event MediatorUpdateDefaultToleranceDelegate MediatorUpdateDefaultTolerance;
        public event MediatorSingleCameraBootDelegate MediatorTellCamToBoot;
        public event MediatorSingleCameraBootDelegate MediatorSingleCamReady;
        public event MediatorCameraBootDelegate MediatorTellCamsToBoot;
        public event EventHandler MediatorPullThePlug;
        public event TrainingQuestionDelegate MediatorAskTrainingQuestion;
        public event TrainingQuestionResponse MediatorTrainingQuestionResponse;
        public event SendLockDelayValue MediatorSendLockDelayValue;
        public event MediatorBoxLockUnlockResult MediatorSendBoxLockUnlockResult;
        public event CommandResponseDelegate MediatorUserLogoutComplete;
        public event SendDebugOptionsDelegate MediatorSendCameraDebugOptions;

        #endregion

        #region IMediator properties

        public int NumCameras { get; private set; }
        public LockDelayInfo LockDelaySettings { get; private set; }
        public ConfigNode Configuration { get; private set; }
        public CameraCalData[] CameraCalDataArray { get; private set; }
        public short[] OperationalOptionsData { get; set; }
        public bool SystemInitialized { get; private set; }
        public bool TrainingMode { get; set; }
        public BoxState CurrentDrawerState { get; private set; }
        public string BoxSerialNumber { get; set; }
        public bool[] CamerasTrained { get; private set; }
        public bool[] AbsentSignaturesTrained { get; private set; }
        public bool[] PresentSignaturesTrained { get; private set; }
        public FirmwareVersions Firmware { get; private set; }
        public List<SoftwareVersion> SoftwareVersions { get; set; }
        public bool BurningPCBFirmware { get; set; }
        public bool BurningCameraFirmware { get; set; }
        public SystemState CurrentSystemState { get; set; }
        public ImageStorageOptions ImageStoringSetting { get; set; }
        public bool AuditImageOptionsUpdateNeeded { get; set; }
        public short OperationalOptions { get; set; }
        public bool OperationalOptionsUpdateNeeded { get; set; }

        /// <summary>
        /// True while the configurator runs or a camera is being calibrated.
        /// </summary>
        public bool CalInProcess
        {
            get { return (mConfigurator != null && mConfigurator.InProcess) || (mCalibrator != null && mCalibrator.InProcess); }
        }

        #endregion

        #region System initialization

        public void PCBReady(Error error)
        {
            bool ok = error.ErrorType == ReturnValue.PASS || error.ErrorType == ReturnValue.Success;
            Log.Write("Mediator: PCB ready: {0} {1}", error.ErrorType, error.Description);
            BurningPCBFirmware = false;
            if (!ok)
            {
                ReportInitResult(error.ErrorType, error.Description);
                return;
            }
            lock (mLock)
            {
                mPcbReady = true;
            }
            CheckSystemInitialized();
        }

        public void ToolDetectorReady(bool success)
        {
            Log.Write("Mediator: tool detector ready: {0}", success);
            if (!success)
            {
                ReportInitResult(ReturnValue.TOOL_DETECTOR_EXCEPTION, GUIStrings.ToolDetectorException);
                return;
            }
            lock (mLock)
            {
                mToolDetectorReady = true;
            }
            CheckSystemInitialized();
        }

        public void CameraReadyForBoot(int camera, Error status)
        {
            Log.Write("Mediator: camera{0} ready for boot: {1} {2}", camera, status.ErrorType, status.Description);
            BurningCameraFirmware = false;
            if (status.ErrorType != ReturnValue.NoError && status.ErrorType != ReturnValue.Success)
            {
                ReportInitResult(status.ErrorType, status.Description);
                return;
            }
            if (camera < 0 || camera >= mCameraReadyForBoot.Length)
            {
                // a camera being configured boots on its own
                MediatorTellCamToBoot?.Invoke(camera);
                return;
            }
            bool allReady;
            lock (mLock)
            {
                mCameraReadyForBoot[camera] = true;
                allReady = mCameraReadyForBoot.All(r => r);
            }
            if (allReady)
            {
                Log.Write("Mediator: all cameras have verified firmware, telling them to boot");
                MediatorTellCamsToBoot?.Invoke();
                lock (mLock)
                {
                    mCamerasBooted = true;
                }
                CheckSystemInitialized();
            }
        }

        public void CameraRequestsFwUpdate(int camera)
        {
            if (camera >= 0 && camera < mCameras.Length)
            {
                mCameras[camera].StartFwUpdate();
            }
            else if (mDefaultCamera != null && camera == mDefaultCamera.Instance)
            {
                mDefaultCamera.StartFwUpdate();
            }
        }

        /// <summary>
        /// A camera reports a problem from its health data. While the configurator runs, the report
        /// of a camera without its configuration is that camera coming up to be configured.
        /// </summary>
        public void CameraReady(int camera, Error result)
        {
            if (CalInProcess && result.ErrorType == ReturnValue.CANBUS_ERROR_CONFIG_REQUIRED)
            {
                MediatorSingleCamReady?.Invoke(camera);
                return;
            }
            if (result.ErrorType != ReturnValue.NoError && result.ErrorType != ReturnValue.Success)
            {
                ReportSystemError(result.ErrorType, string.Format("{0}{1}: {2}", GUIStrings.Camera, camera + 1, result.Description));
            }
        }

        /// <summary>
        /// The PCB has (re)started its bootloader, so every camera restarts too.
        /// </summary>
        public void ResetCameraInfo()
        {
            lock (mLock)
            {
                for (int i = 0; i < mCameraReadyForBoot.Length; i++)
                    mCameraReadyForBoot[i] = false;
                mCamerasBooted = mCameraReadyForBoot.Length == 0;
            }
        }

        public void DefaultCameraConnectedOutsideCal()
        {
            ReportSystemError(ReturnValue.CANBUS_ERROR_CONFIG_REQUIRED, GUIStrings.ConfigurationRequired);
        }

        private void CheckSystemInitialized()
        {
            bool done;
            lock (mLock)
            {
                if (mCameraReadyForBoot.Length == 0)
                    mCamerasBooted = true;
                done = mPcbReady && mToolDetectorReady && mCamerasBooted && !mInitReported;
            }
            if (done)
            {
                SystemInitialized = true;
                CurrentSystemState = SystemState.Idle;
                ReportInitResult(ReturnValue.Success, "System initialized");
            }
        }

        private void ReportInitResult(ReturnValue value, string msg)
        {
            lock (mLock)
            {
                mInitReported = true;
            }
            Log.Write("Mediator reporting system initialization: {0} {1}", value, msg);
            MediatorSystemInitResult?.Invoke(value, msg);
        }

        public void ReinitializeSystem()
        {
            Log.Write("Mediator reinitializing the system");
            lock (mLock)
            {
                SystemInitialized = false;
                mInitReported = false;
                mPcbReady = false;
                mToolDetectorReady = false;
                for (int i = 0; i < mCameraReadyForBoot.Length; i++)
                    mCameraReadyForBoot[i] = false;
                mCamerasBooted = mCameraReadyForBoot.Length == 0;
            }
            CurrentSystemState = SystemState.Initializing;
            ReadDrawersTrained();
            MediatorReinitializeSystemRequest?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region Box and lock

        public void UnlockBox(bool inProductionMode)
        {
            LockCommand cmd = inProductionMode ? LockCommand.Unlock : LockCommand.UnlockMaintenance;
            lock (mLock)
            {
                mPendingLockCommand = cmd;
                mExpectLocked = false;
            }
            CurrentSystemState = SystemState.Unlocked;
            MediatorLockBoxRequested?.Invoke(cmd);
        }

        public void LockBox(bool keepAlive)
        {
            lock (mLock)
            {
                mPendingLockCommand = LockCommand.Lock;
                mExpectLocked = true;
            }
            MediatorLockBoxRequested?.Invoke(LockCommand.Lock);
        }

        public void QueryLockState()
        {
            MediatorQueryLockState?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// A shutdown is reported (MediatorShutdownActivated) once the PCB has answered it.
        /// </summary>
        public void SetSystemMode(SystemMode mode)
        {
            if (mode == SystemMode.Shutdown)
            {
                lock (mLock)
                {
                    mShutdownRequested = true;
                }
            }
            MediatorSetSystemModeRequest?.Invoke(mode);
        }

        public void SetPowerState(PowerState state, int camera)
        {
            MediatorSetPowerState?.Invoke(state, camera);
        }

        /// <summary>
        /// A PCB reply. The reply to a lock or unlock command becomes that command's result.
        /// </summary>
        public void PCBResponse(ResponseErrorTypes response)
        {
            LockCommand? pending;
            bool shutdown;
            lock (mLock)
            {
                shutdown = mShutdownRequested && response == ResponseErrorTypes.success;
                if (shutdown)
                    mShutdownRequested = false;
                pending = mPendingLockCommand;
                if (pending != null && response != ResponseErrorTypes.busy)
                {
                    mPendingLockCommand = null;
                }
            }
            MediatorPCBResponded?.Invoke(0, response);
            if (shutdown)
            {
                CurrentSystemState = SystemState.Idle;
                MediatorShutdownActivated?.Invoke(this, EventArgs.Empty);
            }

            if (pending == null || response == ResponseErrorTypes.busy)
                return;
            bool wasLock = pending == LockCommand.Lock;
            if (response == ResponseErrorTypes.success)
            {
                CurrentSystemState = wasLock ? SystemState.Idle : SystemState.Unlocked;
                MediatorSendBoxLockUnlockResult?.Invoke(wasLock, ReturnValue.Success, wasLock ? "Box locked" : "Box unlocked");
                if (wasLock)
                {
                    SendPendingCameraOptions();
                    // the GUI's logout and audit wait for this after every lock, kept alive or not
                    MediatorUserLogoutComplete?.Invoke(ReturnValue.Success, null);
                }
            }
            else
            {
                MediatorSendBoxLockUnlockResult?.Invoke(wasLock, ReturnValue.Failure, response.ToString());
            }
        }

        /// <summary>
        /// Lock state reports of the PCB, checked against the last lock or unlock command.
        /// </summary>
        public void LockMonitor(LockStateEvent status)
        {
            bool expectLocked;
            lock (mLock)
            {
                expectLocked = mExpectLocked;
            }
            switch (status)
            {
                case LockStateEvent.LOCKED:
                case LockStateEvent.SPONTANEOUS_LOCK:
                case LockStateEvent.UNLOCK_FAILURE:
                    if (!expectLocked)
                        MediatorLockedWhenWeShouldBeUnlocked?.Invoke(this, EventArgs.Empty);
                    break;
                case LockStateEvent.UNLOCKED:
                case LockStateEvent.SPONTANEOUS_UNLOCK:
                case LockStateEvent.LOCK_FAILURE:
                    if (expectLocked)
                        MediatorUnlockedWhenWeShouldBeLocked?.Invoke(this, EventArgs.Empty);
                    break;
            }
        }

        public void SetLockDelay(int unlockDelay, int lockDelay)
        {
            LockDelaySettings.UnlockDelay = unlockDelay;
            LockDelaySettings.LockDelay = lockDelay;
            MediatorSendLockDelayValue?.Invoke(unlockDelay, lockDelay);
        }

        public void ToolBoxUpdate(BoxState state, DrawerClosedStatus status)
        {
            CurrentDrawerState = state == BoxState.BoxErrorDrawerClosed ? BoxState.DrawersClosed : state;
            MediatorBoxStateUpdated?.Invoke(state, status);
        }

        public void ReportBadDrawerClose(ReturnValue type, string description, int drawer)
        {
            MediatorBadDrawerClosed?.Invoke(type, description, drawer, TrainingMode);
        }

        public void SetBatteryEjectMode(BatteryEjectModeCommand mode)
        {
            mPcb.SetBatteryEjectMode(mode);
        }

        public void ChargerPowerDown(int delaySeconds)
        {
            mPcb.PowerOffSystem(delaySeconds);
        }

        public void pullThePlug()
        {
            MediatorPullThePlug?.Invoke(this, EventArgs.Empty);
        }

        public void ReadyForDrawerOpenPrompt()
        {
            MediatorReadyForDrawerOpenPrompt?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region Cameras and images

        public void CameraResponse(int camera, ResponseErrorTypes response)
        {
            MediatorCameraResponded?.Invoke(camera, response);
        }

        public void UploadROIData(int camera, int drawer, List<CameraROIData> regions)
        {
            MediatorROIDataReported?.Invoke(camera, drawer, regions);
        }

        public void UploadTagData(int camera, int drawer, List<CameraTagData> tags)
        {
            MediatorTagDataReported?.Invoke(camera, drawer, tags);
        }

        public void ReportDrawerToolDetectionStates(int drawer, Dictionary<int, PocketDetectionData> toolStates)
        {
            MediatorDrawerToolDetectionStates?.Invoke(drawer, toolStates);
        }

        public void ProcessArchiveImageData(ArchiveImageData data)
        {
            MediatorArchiveDataUploaded?.Invoke(data);
        }

        public void ArchiveImageTransferComplete(int camera)
        {
            MediatorArchiveImageTransferComplete?.Invoke(camera);
        }

        public void ArchiveImageReady(ArchiveImageData data)
        {
            MediatorArchiveImageCreated?.Invoke(data);
        }

        public void ReportArchiveImageUploadComplete(object ignore)
        {
            MediatorArchiveImageUploadComplete?.Invoke(ReturnValue.Success, null);
        }

        public void NewCalImageAlert(byte[] eeImage, int Camera)
        {
            mCalibrator.CalImageReceived(eeImage, Camera);
            MyGUIAgent.SendCalibrationImage(eeImage, Camera);
        }

        public void ReportCalDumpData(byte[] data, int instance)
        {
            Log.Write("Mediator got {0} bytes of calibration data from camera{1}", data.Length, instance);
        }

        public void TakeCalibrationImage()
        {
            MediatorTakeCalibrationImage?.Invoke();
        }

        public void SendCalibrationData(byte[] data, int camera)
        {
            MediatorSendCalData?.Invoke(data, camera);
        }

        public void BurnCameraWindow(int camera)
        {
            MediatorBurnCameraWindow?.Invoke(camera);
        }

        public void SetCameraID(int targetInstance, int cameraID, int serialNumber = 0)
        {
            MediatorSetCameraIDRequest?.Invoke(targetInstance, cameraID, serialNumber);
        }

        public void SendDewarpData(int camera, byte[] data)
        {
            MediatorSendDewarpData?.Invoke(camera, data);
        }

        public void SetCameraDrawerCalData(CameraDrawerCalData data, int camera)
        {
            MediatorSetDrawerCalDataRequest?.Invoke(data, camera);
        }

        public void SetCanvasOffsets(int[][] data)
        {
            MediatorSendCanvasOffsetsRequest?.Invoke(data);
        }

        public void SendCutInValues(int camera, int[] back, int[] front)
        {
            MediatorCutInsAvailable?.Invoke(camera, back, front);
        }

        /// <summary>
        /// A camera holds no ROI data for a drawer: the drawer's detection stops until it is trained
        /// again.
        /// </summary>
        public void ReportCameraTrainingStatus(int camera, int drawer)
        {
            Log.Write(Log.Type.WARN, "Camera{0} reports drawer {1} untrained", camera, drawer);
            if (drawer >= 1 && drawer <= 14 && CamerasTrained[drawer - 1])
            {
                CamerasTrained[drawer - 1] = false;
                ReportSystemError(ReturnValue.Failure, string.Format("{0} {1}", GUIStrings.DrawerNotTrained, drawer));
            }
        }

        public void SendAuditImageOptions(ImageStorageOptions options, bool fullResolution)
        {
            MediatorSendingAuditImageOptions?.Invoke(options, fullResolution);
        }

        public void SendOperationalOptions(short flags)
        {
            MediatorSendingOperationalOptions?.Invoke(flags);
        }

        public void SendDebugOptionsToCamera(bool paintRois)
        {
            MediatorSendCameraDebugOptions?.Invoke(paintRois);
        }

        /// <summary>
        /// The GUI's debug option request goes to the cameras as a maintenance command.
        /// </summary>
        public void SendCameraDebugOptions(bool paintRois)
        {
            mMaintenanceControl.SendCamerasMaintenanceCmd(CameraID.All,
                new ArrayList { ATC_HardwareCommands.CMD_DEBUG_OPTIONS, paintRois }, true, SystemMode.Production);
        }

        /// <summary>
        /// Image storage and operational options the GUI changed are sent to the cameras once the box
        /// is locked again, one maintenance command at a time.
        /// </summary>
        private void SendPendingCameraOptions()
        {
            if (TrainingMode)
                return;
            if (AuditImageOptionsUpdateNeeded)
            {
                AuditImageOptionsUpdateNeeded = false;
                mMaintenanceControl.SendCamerasMaintenanceCmd(CameraID.All,
                    new ArrayList { ATC_HardwareCommands.CMD_L0_IMAGE_SETTINGS, ImageStoringSetting, false }, true, SystemMode.Production);
            }
            else if (OperationalOptionsUpdateNeeded)
            {
                OperationalOptionsUpdateNeeded = false;
                mMaintenanceControl.SendCamerasMaintenanceCmd(CameraID.All,
                    new ArrayList { ATC_HardwareCommands.CMD_OPERATIONAL_SETTINGS, OperationalOptions }, true, SystemMode.Production);
            }
        }

        private void OnMaintenanceCommandResult(Error result)
        {
            Log.Write("Mediator maintenance command result: {0} {1}", result.ErrorType, result.Description);
            if (result.ErrorType != ReturnValue.Success)
            {
                ReportSystemError(result.ErrorType, result.Description);
            }
            else
            {
                SendPendingCameraOptions();
            }
        }

        #endregion

        #region Training

        public void TeachDrawer(string fileName, int drawer, bool forceAbsentSigs)
        {
            MediatorTrainDrawerRequested?.Invoke(fileName, drawer, forceAbsentSigs);
        }

        public void CancelTraining()
        {
            MediatorCancelTrainingRequested?.Invoke();
        }

        public void ROITransaction(int drawer, TrainMode mode)
        {
            MediatorROITransaction?.Invoke(drawer, mode);
        }

        public void SendToolROI(int camera, FoamFileData roi)
        {
            MediatorToolROIAvailable?.Invoke(camera, roi);
        }

        public void FoamFileProcessed(ReturnValue value, string description)
        {
            MediatorFoamFileProcessed?.Invoke(value, description);
        }

        public void CollectAbsentSignatures(int drawer)
        {
            MediatorCollectAbsentSignatures?.Invoke(drawer);
        }

        public void CollectSelectedToolsAbsentSignatures(int drawer, List<int> pocketIds)
        {
            MediatorCollectSelectedToolsAbsentSignatures?.Invoke(drawer, pocketIds);
        }

        public void AbsentSignaturesCollected(ReturnValue value, string description)
        {
            MediatorAbsentSignaturesCollected?.Invoke(value, description);
        }

        public void CollectPresentSignatures(int drawer)
        {
            MediatorCollectPresentSignatures?.Invoke(drawer);
        }

        public void CollectSelectedToolsPresentSignatures(int drawer, List<int> pocketIds)
        {
            MediatorCollectSelectedToolsPresentSignatures?.Invoke(drawer, pocketIds);
        }

        public void PresentSignaturesCollected(ReturnValue value, string description, int drawer,
            Dictionary<int, int> cameraTagData, List<int> scannedPocketIds)
        {
            MediatorPresentSignaturesCollected?.Invoke(value, description, drawer, cameraTagData, scannedPocketIds);
        }

        /// <summary>
        /// The GUI has finished a drawer's training: the drawer's present signatures are now trained.
        /// </summary>
        public void DrawerTrainingComplete(int drawer)
        {
            MediatorDrawerTrainingComplete?.Invoke(drawer);
        }

        public void ReportDrawerTrained(int drawer)
        {
            if (drawer >= 1 && drawer <= 14)
            {
                ReadDrawersTrained();
            }
            MediatorDrawerTrained?.Invoke(drawer);
        }

        public void UpdateTrainingStatus(string msg)
        {
            MediatorTrainingStatusUpdate?.Invoke(msg);
        }

        public void ReportTrainingAlignmentError(TrainingAlignmentError error)
        {
            MediatorTrainingAlignmentError?.Invoke(error);
        }

        public void AskTrainingQuestion(string question, string trueButton, string falseButton)
        {
            MediatorAskTrainingQuestion?.Invoke(question, trueButton, falseButton);
        }

        public void TrainingQuestionResponse(bool response, string info)
        {
            MediatorTrainingQuestionResponse?.Invoke(response, info);
        }

        public void UpdateTolerance(int tool, int drawer, int value, bool isDefault, ToleranceType type)
        {
            MediatorUpdateToleranceRequest?.Invoke(tool, drawer, value, isDefault, type);
        }

        public void UpdateDefaultTolerance(int newValue)
        {
            MediatorUpdateDefaultTolerance?.Invoke(newValue);
        }

        #endregion

        #region Configuration and calibration

        /// <summary>
        /// Starts a configuration pass for the given camera system layout. A camera that has no
        /// configuration yet answers at the default camera address, so that camera is listened for
        /// while the pass runs. The layout is saved with the configuration once the pass completes.
        /// </summary>
        public void SetCameraSystemConfig(CameraSystemConfig data)
        {
            lock (mLock)
            {
                mPendingSystemConfig = data;
                if (mDefaultCamera == null)
                {
                    mDefaultCamera = new Camera(this, false);
                    mDefaultCamera.Start();
                }
            }
            mConfigurator.ConfigureSystem(data);
        }

        public void CancelCameraSystemConfig()
        {
            mConfigurator.CancelConfiguration();
            mCalibrator.Cancel();
        }

        public void SetOneCameraSystemConfig(CameraSystemConfig data, int cameraInstance)
        {
            MediatorSetOneCameraSystemConfigRequest?.Invoke(data, cameraInstance);
        }

        /// <summary>
        /// Calibration or configuration requests from the GUI.
        /// </summary>
        public void SendCalMessage(CalMessage message)
        {
            Log.Write("Mediator got calibration message {0}: {1}", message.Type, message.Message);
            switch (message.Type)
            {
                case CalMessageType.LOCK:
                case CalMessageType.UNLOCK:
                    QueryLockState();
                    break;
                case CalMessageType.Full:
                case CalMessageType.StartDewarpCalibration:
                case CalMessageType.StartHorzCalibration:
                case CalMessageType.WhiteBalanceCalibration:
                case CalMessageType.DebugDataMode:
                case CalMessageType.UpdateSelectedDrawers:
                    mCalibrator.Start(message);
                    break;
                default:
                    UpdateCalStatus(new CalMessage { Type = CalMessageType.ErrorMessage, Message = GUIStrings.UnknownResponse });
                    break;
            }
        }

        public void UpdateCalStatus(CalMessage message)
        {
            if (message.Type == CalMessageType.ConfigComplete)
            {
                CameraSystemConfig config;
                lock (mLock)
                {
                    config = mPendingSystemConfig;
                    mPendingSystemConfig = null;
                }
                if (config != null)
                {
                    try
                    {
                        Configuration.SystemConfig = config;
                        Configuration.Save();
                    }
                    catch (Exception ex)
                    {
                        Log.Write(Log.Type.ERROR, "Could not save the camera system configuration: {0}", ex);
                        message = new CalMessage { Type = CalMessageType.ConfigFail, Message = ex.Message };
                    }
                }
            }
            else if (message.Type == CalMessageType.ConfigFail)
            {
                lock (mLock)
                {
                    mPendingSystemConfig = null;
                }
            }
            // the configurator's end goes to the GUI as the end its windows wait for
            if (message.Type == CalMessageType.ConfigComplete || message.Type == CalMessageType.ConfigFail)
            {
                message = new CalMessage
                {
                    Type = message.Type == CalMessageType.ConfigComplete ? CalMessageType.SuccessMessage : CalMessageType.ErrorMessage,
                    Message = message.Message
                };
            }
            MediatorCalStatusUpdate?.Invoke(message);
        }

        #endregion

        public void ReportSystemError(ReturnValue value, string description)
        {
            Log.Write(Log.Type.ERROR, "Mediator system error {0}: {1}", value, description);
            MediatorSystemErrorOccurred?.Invoke(value, description);
        }

        public override string ToString()
        {
            return "Mediator";
        }
    }
}
