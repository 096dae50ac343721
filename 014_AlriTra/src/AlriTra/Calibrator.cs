using System.Drawing.Imaging;

namespace AlriTra
{
	/// <summary>
	/// Camera Status Code definations, Low 16 bits
	/// </summary>
	public static class CameraHealthLowStatusMasks
	{
		/// <summary>
		/// Flags combine with bitwise OR, e.g. NoDewarpTable | TempOutOfRange = 0x0108. Bits 13-15
		/// stay unassigned.
		/// </summary>
		public const ushort NoCameraIdentification = 1 << 0;
		public const ushort NoSystemConfiguration = 1 << 1;
		public const ushort NoCameraWindowGainExposure = 1 << 2;
		public const ushort NoDewarpTable = 1 << 3;
		public const ushort NoDrawerConstants = 1 << 4;
		public const ushort NoToolROIData = 1 << 5;
		public const ushort CameraInitFailure = 1 << 6;
		public const ushort PCEthernetConnectFailed = 1 << 7;
		public const ushort TempOutOfRange = 1 << 8;
		public const ushort VoltageOutOfRange = 1 << 9;
		public const ushort NoAuditImageOptions = 1 << 10;
		public const ushort NoCanvasOffsets = 1 << 11;
		public const ushort SyncTestFailed = 1 << 12;
		//Bits 13-15 RESERVED
	}

	/// <summary>
	/// Camera Status High Codes definations
	/// </summary>
	public static class CameraHealthHighStatusMasks
	{
		/// <summary>
		/// For example, CommFailedSlave1 | CommFailedPCB = 0x0021. Test a single flag with (status
		/// &amp; mask) != 0.
		/// </summary>
		public const ushort CommFailedSlave1 = 1 << 0;
		public const ushort CommFailedSlave2 = 1 << 1;
		public const ushort CommFailedSlave3 = 1 << 2;
		public const ushort CommFailedSlave4 = 1 << 3;
		public const ushort CommFailedCaboose = 1 << 4;
		public const ushort CommFailedPCB = 1 << 5;
		//Bits 6-15 RESERVED
	}

	/// <summary>
	/// Values are implicit in declaration order, so inserting a member renumbers every member after
	/// it.
	/// </summary>
	public enum CalEvents
	{
		Start,
		Cancel,
		CameraOk,
		CameraError,
		PcbOk,
		PcbError,
		ProcessingError,
		UserOk,
		ProcessResult,
		ProcessRepeat,
		CalibrationComplete,
		NeedResultsSent,
		SystemReinitialized
	}

	public enum CalProcessStates
	{
		Initializing,
		Processing,
		SendingResults,
		Complete,
		Error
	}

	public enum CalProcesses
	{
		Idle,
		VerticalAdjustment,
		HorizontalAdjustment,
		Dewarp,
		DrawerCalibration,
		Done,
		Debug,
		WhiteBalance
	}

	/// <summary>
	/// Idle is zero, the default value of CalStates.
	/// </summary>
	public enum CalStates
	{
		Idle,
		EnterMaintenanceMode,
		TakePicture,
		ProcessPicture,
		AdvanceProcess,
		SendResults,
		ClosingBoxDrawers,
		Cleanup,
		ResetWindow,
		Reinit
	}
}
