/*
 * Declares the mediator's contract: delegate types for its events, the IMediator interface through
 * which components exchange camera, PCB, box, training and calibration traffic, and small types
 * they share. A component asks for work by calling an IMediator method and hears back by
 * subscribing to an event. The Calibrator, for instance, calls SetSystemMode,
 * TakeCalibrationImage, SendCalibrationData, SendDewarpData and ReinitializeSystem, and advances
 * only when MediatorPCBResponded, MediatorCameraResponded or MediatorSystemInitResult fires. A
 * subscribed handler keeps being called until it is detached, which is why the Calibrator removes
 * its handlers on returning to Idle.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using AlriTra.Common;
using Mediator;

namespace AlriTra
{
	#region Additional Mediator Definations

	#region Mediator Delegates

	/// <summary>
	/// Notification that Image has been archived via Archiver class
	/// </summary>
	/// <param name="data"></param>
	public delegate void MediatorArchiveImageDelegate(ArchiveImageData data);

	public delegate void MediatorBoxLockUnlockResult(bool wasLock, ReturnValue retVal, string msg);

	public delegate void MediatorBoxUpdateDelegate(BoxState state, DrawerClosedStatus status);

	/// <summary>
	/// Same parameters as IMediator.SendCalibrationData; camera is the 0-based camera index.
	/// </summary>
	public delegate void MediatorCalibrationDataDelegate(byte[] data, int camera);

	public delegate void MediatorCameraBootDelegate();

	public delegate void MediatorCameraCommandDelegate(int camera);

	/// <summary>
	/// Same parameters as SetCameraDrawerCalData; data holds one drawer's values, so a full drawer
	/// calibration arrives as one call per drawer and camera.
	/// </summary>
	public delegate void MediatorCameraDrawerCalDataDelegate(CameraDrawerCalData data, int camera);

	public delegate void MediatorCameraIDDelegate(int targetInstance, int cameraID, int serialNumber);

	public delegate void MediatorCancelTrainingRequestDelegate();

	/// <summary>
	/// A jagged array: each inner array has its own length, so a handler cannot assume a
	/// rectangular shape.
	/// </summary>
	public delegate void MediatorCanvasOffsetDelegate(int[][] data);

	public delegate void MediatorCollectSelectedSignaturesDelegate(int drawer, List<int> pocketIds);

	public delegate void MediatorCollectSignaturesDelegate(int drawer);

	/// <summary>
	/// Notification that CutInValues are available on the Client
	/// </summary>
	/// <param name="camera"></param>
	/// <param name="back"></param>
	/// <param name="front"></param>
	public delegate void MediatorCutInDataDelegate(int camera, int[] back, int[] front);

	/// <summary>
	/// Shared by MediatorPCBResponded and MediatorCameraResponded; instance tells which unit
	/// answered, and the Calibrator drops camera responses whose instance is not the camera it is
	/// working on.
	/// </summary>
	public delegate void MediatorHardwareResponseDelegate(int instance, ResponseErrorTypes response);

	public delegate void MediatorLockBoxDelegate(LockCommand cmd);

	public delegate void MediatorOneCameraSystemConfigDelegate(CameraSystemConfig data, int camera);

	public delegate void MediatorROIDataReportedDelegate(int camera, int drawer, List<CameraROIData> regions);

	public delegate void MediatorROITransactionDelegate(int drawer, TrainMode mode);

	public delegate void MediatorSendAuditImageOptionsDelegate(ImageStorageOptions options, bool fullResolution);

	public delegate void MediatorSendOperationalOptionsDelegate(short flags);

	public delegate void MediatorSetPowerStateDelegate(PowerState state, int camera);

	public delegate void MediatorSetSystemModeDelegate(SystemMode mode);

	public delegate void MediatorSingleCameraBootDelegate(int bootInstance);

	public delegate void MediatorStatusUpdateDelegate(string msg);

	/// <summary>
	/// Used by both MediatorSystemInitResult and MediatorArchiveImageUploadComplete; in its Reinit
	/// state the Calibrator takes any status other than ReturnValue.Success, together with msg, as
	/// the error to report.
	/// </summary>
	public delegate void MediatorSystemInitDelegate(ReturnValue status, string msg);

	public delegate void MediatorTagDataReportedDelegate(int camera, int drawer, List<CameraTagData> tags);
	/// <summary>
	/// Carries no camera index, so the Calibrator checks the camera number when the image comes
	/// back instead.
	/// </summary>
	public delegate void MediatorTakeCalImageDelegate();

	public delegate void MediatorToolROIAvailableDelegate(int camera, FoamFileData roi);

	public delegate void MediatorTrainDrawerRequestDelegate(string fileName, int drawer, bool forceAbsentSigs);

	public delegate void MediatorUpdateDefaultToleranceDelegate(int newValue);

	public delegate void MediatorUpdateToleranceDelegate(int tool, int drawer, int value, bool isDefault,
		ToleranceType type);

	public delegate void SendDebugOptionsDelegate(bool paintRois);
	/// <summary>
	/// The parameter order is camera then data, the reverse of MediatorCalibrationDataDelegate.
	/// </summary>
	public delegate void SendDewarpDelegate(int camera, byte[] data);

	public delegate void SendLockDelayValue(int unlockDelay, int lockDelay);

    #endregion

    #region enums
    /// <summary>
    /// This is a throw(narrow)-away struct that is used to temporarily hold image data
    /// as the Mediator is receiving multi-buffer messages from the camera
    /// </summary>
    internal struct MultiBuff
		{
			public bool msg;
			public int dataSize;
			public int dataRead;
			public ATC_HardwareCommands cmd;
			public byte[] msgData;
			/// <summary>
			/// ArchiveImageData is a struct, so assigning this field copies its fields, though the
			/// copy still shares the same eeData array.
			/// </summary>
			public ArchiveImageData imageData;
		}

	/// <summary>
	/// Codes Used to retrieve PCB statistics
	/// </summary>
	internal enum PCBHealthCodes
	{
		/// <summary>
		/// Members without a value count on from the one before: Reserved is 0, FirmwareVersion 1,
		/// EthernetMonitor 0x11 and so on up to Temperature at 0x18, then IlluminationStatus is
		/// 0x20. Inserting a member inside a run shifts every later code in that run.
		/// </summary>
		Reserved,
		FirmwareVersion,
		IlluminationCurrent = 0x10,
		EthernetMonitor,
		CmosVoltageMonitor,
		Camera5VMonitor,
		Lock5VMonitor,
		LockCurrentMonitor,
		AccelerometerX,
		AccelerometerY,
		Temperature,
		IlluminationStatus = 0x20
	}

	/// <summary>
	/// Codes Used to retrieve camera statistics
	/// </summary>
	internal enum CameraHealthCodes
	{
		/// <summary>
		/// Numbering runs in groups: Reserved 0 to BoardVersion 4, C3_3VMonitor 0x10 to Temperature
		/// 0x18, CameraStatusLow 0x20 to OptionEnableFlags 0x24, then DrawerOpenSpeed 0x30 and
		/// DrawerCloseSpeed 0x31. Adding a member inside a group moves every code after it in that
		/// group.
		/// </summary>
		Reserved,
		FirmwareVersion,
		SerialNumberLSB,
		SerialNumberMSB,
		BoardVersion,
		C3_3VMonitor = 0x10,
		C1_8VMonitor,
		C1_2VMonitor,
		CameraVDDMonitor,
		CameraVAAMonitor,
		CameraVCCTOMonitor,
		C3_3VCurrentMonitorHigh,
		C1_2VDSPMonitor,
		Temperature,
		CameraStatusLow = 0x20,
		CameraStatusHigh,
		DrawerTrainingStatus,
		SyncTestFlags,
		OptionEnableFlags,
		DrawerOpenSpeed = 0x30,
		DrawerCloseSpeed
	}

	/// <summary>
	/// No explicit values, so Production is 0 and an unset SystemMode field reads as Production.
	/// The Calibrator switches to MaintenanceClosed for its pictures and back to Production in
	/// cleanup, waiting each time for the PCB to answer.
	/// </summary>
	public enum SystemMode
	{
		Production,
		MaintenanceOpen,
		MaintenanceClosed,
		Suspend,
		Sleep,
		Shutdown,
		Idle
	}

        /// <summary>
        /// Include everything CAD wants in archived image, plus the CTBC serial number
        /// </summary>
        public struct ArchiveImageData
	{
		public int camera;
		public int drawer;
		public ImageType type;
		public DateTime time;
		public String fileName;
		/// <summary>
		/// A reference to the image bytes: copying an ArchiveImageData, as passing it to a delegate
		/// does, shares this array rather than duplicating it.
		/// </summary>
		public byte[] eeData;
	}

	public interface IColleague
	{
		void Start();
	}

	public interface IMediator
	{
		/// <summary>
		/// Cameras are indexed from 0 to NumCameras - 1; the Calibrator sizes its per-camera
		/// windows and each drawer's offsets array by this count, and stops once its camera counter
		/// reaches it.
		/// </summary>
		int NumCameras { get; }


		#region IMediator Events
		/// <summary>
		/// Lock board delay settings. Unlock Delay and Lock Delay
		/// </summary>
		LockDelayInfo LockDelaySettings { get; }
		event MediatorCutInDataDelegate MediatorCutInsAvailable;

		event AlriTraInit.DrawerToolDetectionStatesDelegate MediatorDrawerToolDetectionStates;

		event MediatorBoxUpdateDelegate MediatorBoxStateUpdated;

		event MediatorArchiveImageDelegate MediatorArchiveDataUploaded;

		event MediatorArchiveImageDelegate MediatorArchiveImageCreated;

		event MediatorTrainDrawerRequestDelegate MediatorTrainDrawerRequested;

		event MediatorCancelTrainingRequestDelegate MediatorCancelTrainingRequested;

		event MediatorLockBoxDelegate MediatorLockBoxRequested;

		event MediatorSetSystemModeDelegate MediatorSetSystemModeRequest;

		event MediatorSetPowerStateDelegate MediatorSetPowerState;

		event EventHandler MediatorShutdownActivated;

		event MediatorROITransactionDelegate MediatorROITransaction;

		event MediatorTakeCalImageDelegate MediatorTakeCalibrationImage;

		event MediatorCalibrationDataDelegate MediatorSendCalData;

		event MediatorCameraCommandDelegate MediatorBurnCameraWindow;

		event MediatorROIDataReportedDelegate MediatorROIDataReported;

		event MediatorTagDataReportedDelegate MediatorTagDataReported;

		event MediatorToolROIAvailableDelegate MediatorToolROIAvailable;

		/// <summary>
		/// The Calibrator subscribes at the start of each run; a failure reported while it enters
		/// maintenance mode or cleans up becomes its error text.
		/// </summary>
		event MediatorHardwareResponseDelegate MediatorPCBResponded;

		event MediatorHardwareResponseDelegate MediatorCameraResponded;

		event AlriTraInit.CommandResponseDelegate MediatorFoamFileProcessed;

		event MediatorCollectSignaturesDelegate MediatorCollectAbsentSignatures;

		event MediatorCollectSelectedSignaturesDelegate MediatorCollectSelectedToolsAbsentSignatures;

		event AlriTraInit.CommandResponseDelegate MediatorAbsentSignaturesCollected;

		event MediatorCollectSignaturesDelegate MediatorCollectPresentSignatures;

		event MediatorCollectSelectedSignaturesDelegate MediatorCollectSelectedToolsPresentSignatures;

		event AlriTraInit.PresentSignaturesAcquiredDelegate MediatorPresentSignaturesCollected;

		event MediatorCollectSignaturesDelegate MediatorDrawerTrainingComplete;

		event AlriTraInit.CommandResponseDelegate MediatorSystemErrorOccurred;

		event MediatorCameraIDDelegate MediatorSetCameraIDRequest;

		event SendDewarpDelegate MediatorSendDewarpData;

		event MediatorOneCameraSystemConfigDelegate MediatorSetOneCameraSystemConfigRequest;

		event MediatorCameraDrawerCalDataDelegate MediatorSetDrawerCalDataRequest;

		event MediatorCanvasOffsetDelegate MediatorSendCanvasOffsetsRequest;

		event MediatorCameraCommandDelegate MediatorArchiveImageTransferComplete;

		event MediatorStatusUpdateDelegate MediatorTrainingStatusUpdate;

		event MediatorSystemInitDelegate MediatorSystemInitResult;

		event MediatorSystemInitDelegate MediatorArchiveImageUploadComplete;

		event EventHandler MediatorReinitializeSystemRequest;

		event EventHandler MediatorQueryLockState;

		event MediatorCollectSignaturesDelegate MediatorDrawerTrained;

		event MediatorUpdateToleranceDelegate MediatorUpdateToleranceRequest;

		event MediatorSendAuditImageOptionsDelegate MediatorSendingAuditImageOptions;

		event MediatorSendOperationalOptionsDelegate MediatorSendingOperationalOptions;

		event AlriTraInit.BadDrawerCloseDelegate MediatorBadDrawerClosed;

		event AlriTraInit.CalStatusUpdateDelegate MediatorCalStatusUpdate;

		event AlriTraInit.DrawerTrainingAlignmentErrorDelegate MediatorTrainingAlignmentError;

		event EventHandler MediatorLockedWhenWeShouldBeUnlocked;

		event EventHandler MediatorUnlockedWhenWeShouldBeLocked;

		event EventHandler MediatorReadyForDrawerOpenPrompt;

		event MediatorUpdateDefaultToleranceDelegate MediatorUpdateDefaultTolerance;

		event MediatorSingleCameraBootDelegate MediatorTellCamToBoot;

		event MediatorSingleCameraBootDelegate MediatorSingleCamReady;

		event MediatorCameraBootDelegate MediatorTellCamsToBoot;

		event EventHandler MediatorPullThePlug;

		event AlriTraInit.TrainingQuestionDelegate MediatorAskTrainingQuestion;

		event TrainingQuestionResponse MediatorTrainingQuestionResponse;

		event SendLockDelayValue MediatorSendLockDelayValue;

		event MediatorBoxLockUnlockResult MediatorSendBoxLockUnlockResult;

		event AlriTraInit.CommandResponseDelegate MediatorUserLogoutComplete;

		event SendDebugOptionsDelegate MediatorSendCameraDebugOptions;
		#endregion

		#region Mediator Methods

		bool CalInProcess { get; }

		/// <summary>
		/// The Calibrator reads SystemConfig for the drawer count, falling back to camera 0's
		/// nDrawers when SystemConfig is null; after a run that sent results it stores
		/// CameraCalDataArray as CameraCalibration and calls Save.
		/// </summary>
		ConfigNode Configuration { get; }

		/// <summary>
		/// Indexed by 0-based camera. The Calibrator writes into entries reached through this
		/// property and later saves the property's value, so its writes reach the saved
		/// configuration only when the property returns the same array each time.
		/// </summary>
		CameraCalData[] CameraCalDataArray { get; }

		void ReportDrawerToolDetectionStates(int drawer, Dictionary<int, PocketDetectionData> toolStates);

		void ReportTrainingAlignmentError(TrainingAlignmentError error);

		void ToolBoxUpdate(BoxState state, DrawerClosedStatus status);

		void ProcessArchiveImageData(ArchiveImageData data);

		void ArchiveImageReady(ArchiveImageData data);

		void TeachDrawer(string fileName, int drawer, bool forceAbsentSigs);

		void CancelTraining();

		/// <summary>
		/// The Calibrator moves on only when the answer to the mode change arrives through
		/// MediatorPCBResponded.
		/// </summary>
		void SetSystemMode(SystemMode mode);

		void UnlockBox(bool inProductionMode); //true == production, false == maint 

		void LockBox(bool keepAlive); //true == keep the connection alive, false == shutdown connection and close event log

		void SetPowerState(PowerState state, int camera);

		short[] OperationalOptionsData { get; set; }

		void AskTrainingQuestion(string question, string trueButton, string falseButton);

		void TrainingQuestionResponse(bool response, string info);

		bool SystemInitialized { get; }

		bool TrainingMode { get; set; }

		BoxState CurrentDrawerState { get; }

		string BoxSerialNumber { get; set; }

		void ROITransaction(int drawer, TrainMode mode);

		/// <summary>
		/// The Calibrator starts a 20-second timer before calling this, and proceeds only once it
		/// holds an image for the current camera and that camera has responded with success.
		/// </summary>
		void TakeCalibrationImage();

		/// <summary>
		/// From the Calibrator, data is 13 bytes: row, column and skew as 16-bit values, exposure
		/// as 32-bit, then red, green and blue gain. Each call is answered through
		/// MediatorCameraResponded before the next queued result goes out.
		/// </summary>
		void SendCalibrationData(byte[] data, int camera);

		void UploadROIData(int camera, int drawer, List<CameraROIData> regions);

		void UploadTagData(int camera, int drawer, List<CameraTagData> tags);

		void NewCalImageAlert(byte[] eeImage, int Camera);

		void SendToolROI(int camera, FoamFileData roi);

		void PCBResponse(ResponseErrorTypes response);

		void CameraResponse(int camera, ResponseErrorTypes response);

		void FoamFileProcessed(ReturnValue value, string description);

		void CollectAbsentSignatures(int drawer);

		void CollectSelectedToolsAbsentSignatures(int drawer, List<int> pocketIds);

		void AbsentSignaturesCollected(ReturnValue value, string description);

		void CollectPresentSignatures(int drawer);

		void CollectSelectedToolsPresentSignatures(int drawer, List<int> pocketIds);

		void PresentSignaturesCollected(ReturnValue value, string description, int drawer,
			Dictionary<int, int> cameraTagData, List<int> scannedPocketIds);

		void DrawerTrainingComplete(int drawer);

		void ReportSystemError(ReturnValue value, string description);

		void pullThePlug();

		bool[] CamerasTrained { get; }

		bool[] AbsentSignaturesTrained { get; }

		bool[] PresentSignaturesTrained { get; }

		/// <summary>
		/// Where the Calibrator burns a window, it queues this right after sending that window; an
		/// exposure change alone is sent without a burn.
		/// </summary>
		void BurnCameraWindow(int camera);

		/// <summary>
		/// The default of 0 for serialNumber is filled in by the compiler at each call made through
		/// IMediator; an implementing class's own default applies only to calls made through the
		/// class type.
		/// </summary>
		void SetCameraID(int targetInstance, int cameraID, int serialNumber = 0);

		/// <summary>
		/// From the Calibrator, data starts with width and height and then holds an x and a y per
		/// dot as 16-bit values; a whole 85 by 5 strip gives 4 + 85 × 5 × 4 = 1704 bytes.
		/// </summary>
		void SendDewarpData(int camera, byte[] data);

		void SetCameraSystemConfig(CameraSystemConfig data);

		void CancelCameraSystemConfig();

		/// <summary>
		/// Passed in from CalMediator when camera sends down status updates
		/// </summary>
		/// <param name="message">The data from the camera</param>
		void SendCalMessage(CalMessage message);

		void SetOneCameraSystemConfig(CameraSystemConfig data, int cameraInstance);

		/// <summary>
		/// The Calibrator calls this once per selected drawer for each camera, with camera 0's
		/// strip as the reference its camToMaster is computed against.
		/// </summary>
		void SetCameraDrawerCalData(CameraDrawerCalData data, int camera);

		void CameraReady(int camera, Error result);

		void ResetCameraInfo();

		void CameraRequestsFwUpdate(int camera);

		void CameraReadyForBoot(int camera, Error status);

		void DefaultCameraConnectedOutsideCal();

		void PCBReady(Error error);

		void SetCanvasOffsets(int[][] data);

		void ToolDetectorReady(bool success);

		FirmwareVersions Firmware { get; }

		List<SoftwareVersion> SoftwareVersions { get; set; }

		/// <summary>
		/// Used to download PCB Firmware file
		/// </summary>
		bool BurningPCBFirmware { get; set; }

		/// <summary>
		/// Used to download camera firmware file
		/// </summary>
		bool BurningCameraFirmware { get; set; }

		SystemState CurrentSystemState { get; set; }

		void ArchiveImageTransferComplete(int camera);

		void UpdateTrainingStatus(string msg);

		void ReportArchiveImageUploadComplete(object ignore);
		/// <summary>
		/// The Calibrator waits for MediatorSystemInitResult after calling this.
		/// </summary>
		void ReinitializeSystem();

		void QueryLockState();

		void ReportDrawerTrained(int drawer);

		ImageStorageOptions ImageStoringSetting { get; set; }

		void UpdateTolerance(int tool, int drawer, int value, bool isDefault, ToleranceType type);

		bool AuditImageOptionsUpdateNeeded { get; set; }

		void SendAuditImageOptions(ImageStorageOptions options, bool fullResolution);

		short OperationalOptions { get; set; }

		bool OperationalOptionsUpdateNeeded { get; set; }

		void SendOperationalOptions(short flags);

		void ReportBadDrawerClose(ReturnValue type, string description, int drawer);

		void ReportCameraTrainingStatus(int camera, int drawer);

		void SendCutInValues(int camera, int[] back, int[] front);

		void LockMonitor(LockStateEvent status);

		/// <summary>
		/// Message from AndroidCommStoreAndForwardMessages that it has completed resending events
		/// </summary>
		void ReadyForDrawerOpenPrompt();

		void ReportCalDumpData(byte[] data, int instance);

		void UpdateDefaultTolerance(int newValue);

		void SetBatteryEjectMode(BatteryEjectModeCommand mode);

		void ChargerPowerDown(int delaySeconds);

		///<summary>
		/// Sends calibration status/error message to the mediator
		/// </summary>
		///<param name="message">message contains camera instance, status code, and eror code if there is an error</param>
		void UpdateCalStatus(CalMessage message);

        void SetLockDelay(int unlockDelay, int lockDelay);

        void SendDebugOptionsToCamera(bool paintRois);

        void SendCameraDebugOptions(bool paintRois);
        #endregion
    }
    #endregion
    #endregion
}
