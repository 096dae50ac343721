using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Linq;
using System.Timers;
using AlriTra.Common;
using Common.Resources;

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

	/// <summary>
	/// Calibrates the cameras with the calibration strip (CALIBRATION_COLS columns of CALIBRATION_ROWS
	/// white dots on a dark ground) as a state machine. The box goes into maintenance mode; then for each
	/// camera and each process of the request the camera takes a picture of the strip, the dots are found
	/// and their columns classified, and the process's result goes to the camera; dots too dark or too
	/// bright ask the camera for a new exposure and the picture is taken again. At the end the box returns
	/// to production, the configuration keeps the new calibration and the system is reinitialized.
	/// Progress goes to the GUI as ConfigStatus, the end as SuccessMessage or ErrorMessage.
	/// </summary>
	class Calibrator
	{
		private const int FIXED_ONE = 1 << 16;      // 1.0 in the camera's FixedAffine
		private const int MAX_EXPOSURE_TRIES = 4;
		private const int MIN_DOT_AREA = 4;          // smaller bright spots are noise, not dots

		private readonly IMediator mMediator;
		private StateMachine<CalStates, CalEvents, Calibrator> mStateMachine;
		private readonly Timer mCameraTimer = new Timer(20000) { AutoReset = false };
		public bool InProcess;

		private List<CalProcesses> mProcesses;
		private int mProcessIndex;
		private int mCamera;
		private List<int> mDrawers;
		private byte[] mImage;
		private readonly Queue<Action> mResults = new Queue<Action>();
		private bool mRepeatPicture;
		private int mExposureTries;
		private bool mResultsSent;
		/// <summary>
		/// null while nothing failed; Idle reports it as the ErrorMessage.
		/// </summary>
		private string mErrorReason;
		private CameraWindow[] mWindows;
		private DotPicture mMaster;                  // camera 0's strip, the frame of reference of the others

		public Calibrator(IMediator mediator)
		{
			mMediator = mediator;
			mCameraTimer.Elapsed += (s, e) =>
			{
				if (StateMachine.CurrentState == CalStates.TakePicture || StateMachine.CurrentState == CalStates.SendResults)
				{
					mErrorReason = string.Format("{0}{1}: {2}", GUIStrings.Camera, mCamera + 1, GUIStrings.CameraTimeout);
					StateMachine.Process(CalEvents.CameraError);
				}
			};
		}

		private CalProcesses Process { get { return mProcesses[mProcessIndex]; } }

		/// <summary>
		/// Starts the calibration a GUI message asks for: Full runs every process from the vertical
		/// adjustment to the drawer calibration, StartHorzCalibration and StartDewarpCalibration skip to
		/// theirs, UpdateSelectedDrawers calibrates only the drawers it lists ("1,3,4"), DebugDataMode
		/// only takes and measures the pictures.
		/// </summary>
		public void Start(CalMessage message)
		{
			if (InProcess)
			{
				Log.Write(Log.Type.WARN, "Calibrator busy, ignoring {0}", message.Type);
				return;
			}
			switch (message.Type)
			{
				case CalMessageType.Full: mProcesses = From(CalProcesses.VerticalAdjustment); break;
				case CalMessageType.StartHorzCalibration: mProcesses = From(CalProcesses.HorizontalAdjustment); break;
				case CalMessageType.StartDewarpCalibration: mProcesses = From(CalProcesses.Dewarp); break;
				case CalMessageType.UpdateSelectedDrawers: mProcesses = From(CalProcesses.DrawerCalibration); break;
				case CalMessageType.WhiteBalanceCalibration: mProcesses = new List<CalProcesses> { CalProcesses.WhiteBalance }; break;
				default: mProcesses = new List<CalProcesses> { CalProcesses.Debug }; break;
			}
			int drawerCount = mMediator.Configuration.SystemConfig != null ? mMediator.Configuration.SystemConfig.drawerCount : mMediator.CameraCalDataArray[0].nDrawers;
			mDrawers = message.Type == CalMessageType.UpdateSelectedDrawers
				? (message.Message ?? "").Split(',').Select(d => { int n; return int.TryParse(d.Trim(), out n) ? n : 0; }).Where(d => d >= 1 && d <= 14).ToList()
				: Enumerable.Range(1, drawerCount).ToList();
			mWindows = Enumerable.Range(0, mMediator.NumCameras).Select(c => new CameraWindow { Chip = mMediator.CameraCalDataArray[c].camChipData }).ToArray();
			mProcessIndex = 0;
			mCamera = 0;
			mExposureTries = 0;
			mRepeatPicture = false;
			mResultsSent = false;
			mErrorReason = null;
			mResults.Clear();
			InProcess = true;
			mMediator.MediatorPCBResponded += OnPcbResponded;
			mMediator.MediatorCameraResponded += OnCameraResponded;
			mMediator.MediatorSystemInitResult += OnSystemInitResult;
			StateMachine.Process(CalEvents.Start);
		}

		private static List<CalProcesses> From(CalProcesses first)
		{
			return Enumerable.Range((int)first, CalProcesses.Done - first).Cast<CalProcesses>().ToList();
		}

		public void Cancel()
		{
			if (InProcess)
				StateMachine.Process(CalEvents.Cancel);
		}

		/// <summary>
		/// A camera's calibration picture (an EE image: header, then one byte a pixel).
		/// </summary>
		public void CalImageReceived(byte[] image, int camera)
		{
			if (InProcess && camera == mCamera && StateMachine.CurrentState == CalStates.TakePicture)
				mImage = image;
		}

		private void OnPcbResponded(int instance, ResponseErrorTypes response)
		{
			CalStates state = StateMachine.CurrentState;
			if (response != ResponseErrorTypes.Success && mErrorReason == null && (state == CalStates.EnterMaintenanceMode || state == CalStates.Cleanup))
				mErrorReason = "PCB reported failure: " + response;
			StateMachine.Process(response == ResponseErrorTypes.Success ? CalEvents.PcbOk : CalEvents.PcbError);
		}

		private void OnCameraResponded(int instance, ResponseErrorTypes response)
		{
			if (instance != mCamera)
				return;
			mCameraTimer.Stop();
			CalStates state = StateMachine.CurrentState;
			if (response != ResponseErrorTypes.Success)
			{
				if (state == CalStates.TakePicture || state == CalStates.SendResults)
				{
					mErrorReason = string.Format("{0}{1}: {2}", GUIStrings.Camera, mCamera + 1, response);
					StateMachine.Process(CalEvents.CameraError);
				}
			}
			else if (state == CalStates.TakePicture && mImage != null)
				StateMachine.Process(CalEvents.CameraOk);
			else if (state == CalStates.SendResults)
				StateMachine.Process(CalEvents.NeedResultsSent);
		}

		private void OnSystemInitResult(ReturnValue status, string msg)
		{
			if (status != ReturnValue.Success && mErrorReason == null && StateMachine.CurrentState == CalStates.Reinit)
				mErrorReason = string.Format("{0}: {1}", status, msg);
			StateMachine.Process(CalEvents.SystemReinitialized);
		}

		private void UpdateStatus(CalMessageType type, string status)
		{
			mMediator.UpdateCalStatus(new CalMessage { Type = type, Message = status });
		}

		private void UpdateStatus(object what)
		{
			UpdateStatus(CalMessageType.ConfigStatus, string.Format("{0}{1} {2}: {3}", GUIStrings.Camera, mCamera + 1, Process, what));
		}

		private StateMachine<CalStates, CalEvents, Calibrator> StateMachine
		{
			get
			{
				if (mStateMachine == null)
				{
					var sm = new StateMachine<CalStates, CalEvents, Calibrator>(CalStates.Idle, this) { PostRedundantStateEvents = false };
					sm.SetStateEntryHandler(CalStates.Idle, OnEnterIdle);
					sm.SetStateEntryHandler(CalStates.EnterMaintenanceMode, OnEnterMaintenanceMode);
					sm.SetStateEntryHandler(CalStates.TakePicture, OnEnterTakePicture);
					sm.SetStateEntryHandler(CalStates.ProcessPicture, OnEnterProcessPicture);
					sm.SetStateEntryHandler(CalStates.SendResults, OnEnterSendResults);
					sm.SetStateEntryHandler(CalStates.AdvanceProcess, OnEnterAdvanceProcess);
					sm.SetStateEntryHandler(CalStates.Cleanup, OnEnterCleanup);
					sm.SetStateEntryHandler(CalStates.Reinit, OnEnterReinit);

					sm.AddTransition(CalStates.Idle, CalStates.EnterMaintenanceMode, CalEvents.Start);
					sm.AddTransition(CalStates.EnterMaintenanceMode, CalStates.TakePicture, CalEvents.PcbOk);
					sm.AddTransition(CalStates.EnterMaintenanceMode, CalStates.Cleanup, CalEvents.PcbError);
					sm.AddTransition(CalStates.TakePicture, CalStates.ProcessPicture, CalEvents.CameraOk);
					sm.AddTransition(CalStates.TakePicture, CalStates.Cleanup, CalEvents.CameraError);
					sm.AddTransition(CalStates.ProcessPicture, CalStates.SendResults, CalEvents.ProcessResult);
					sm.AddTransition(CalStates.ProcessPicture, CalStates.SendResults, CalEvents.ProcessRepeat);
					sm.AddTransition(CalStates.ProcessPicture, CalStates.Cleanup, CalEvents.ProcessingError);
					sm.AddTransition(CalStates.SendResults, CalStates.SendResults, CalEvents.NeedResultsSent);
					sm.AddTransition(CalStates.SendResults, CalStates.TakePicture, CalEvents.ProcessRepeat);
					sm.AddTransition(CalStates.SendResults, CalStates.AdvanceProcess, CalEvents.ProcessResult);
					sm.AddTransition(CalStates.SendResults, CalStates.Cleanup, CalEvents.CameraError);
					sm.AddTransition(CalStates.AdvanceProcess, CalStates.TakePicture, CalEvents.Start);
					sm.AddTransition(CalStates.AdvanceProcess, CalStates.Cleanup, CalEvents.CalibrationComplete);
					sm.AddTransition(CalStates.Cleanup, CalStates.Reinit, CalEvents.PcbOk);
					sm.AddTransition(CalStates.Cleanup, CalStates.Reinit, CalEvents.PcbError);
					sm.AddTransition(CalStates.Reinit, CalStates.Idle, CalEvents.SystemReinitialized);
					foreach (var state in new[] { CalStates.EnterMaintenanceMode, CalStates.TakePicture, CalStates.SendResults })
						sm.AddTransition(state, CalStates.Cleanup, CalEvents.Cancel, (m, from, to) => mErrorReason = GUIStrings.ProcessCancelledByUser);
					sm.StateChange += (m, from, to) => Log.Write("Calibrator state machine changing from {0} to {1}", from, to);
					mStateMachine = sm;
				}
				return mStateMachine;
			}
		}

		private void OnEnterIdle(StateMachine<CalStates, CalEvents, Calibrator> sm, CalStates from, CalStates to)
		{
			mCameraTimer.Stop();
			mMediator.MediatorPCBResponded -= OnPcbResponded;
			mMediator.MediatorCameraResponded -= OnCameraResponded;
			mMediator.MediatorSystemInitResult -= OnSystemInitResult;
			InProcess = false;
			if (mErrorReason == null)
				UpdateStatus(CalMessageType.SuccessMessage, GUIStrings.Complete);
			else
				UpdateStatus(CalMessageType.ErrorMessage, mErrorReason);
		}

		private void OnEnterMaintenanceMode(StateMachine<CalStates, CalEvents, Calibrator> sm, CalStates from, CalStates to)
		{
			mMediator.SetSystemMode(SystemMode.MaintenanceClosed);
		}

		private void OnEnterTakePicture(StateMachine<CalStates, CalEvents, Calibrator> sm, CalStates from, CalStates to)
		{
			UpdateStatus(GUIStrings.DotShot);
			mImage = null;
			mCameraTimer.Start();
			mMediator.TakeCalibrationImage();
		}

		private void OnEnterProcessPicture(StateMachine<CalStates, CalEvents, Calibrator> sm, CalStates from, CalStates to)
		{
			UpdateStatus(CalProcessStates.Processing);
			DotPicture picture;
			CalDotFindResults found = DotPicture.Find(mImage, out picture);
			CameraWindow window = mWindows[mCamera];
			if (picture != null)
				window.ReadHeader(picture.Header);
			if (Process == CalProcesses.Debug)
			{
				UpdateStatus(string.Format("{0} {1}, {2}", picture == null ? 0 : picture.Fids.Count, GUIStrings.DotShot, found));
				sm.Process(CalEvents.ProcessResult);
				return;
			}
			if ((found == CalDotFindResults.IncreaseExposure || found == CalDotFindResults.DecreaseExposure) && ++mExposureTries < MAX_EXPOSURE_TRIES)
			{
				// ask the camera for a new exposure, then take the picture again
				window.Exposure = found == CalDotFindResults.IncreaseExposure ? window.Exposure * 3 / 2 : window.Exposure * 2 / 3;
				mResults.Enqueue(() => mMediator.SendCalibrationData(window.ToBytes(), mCamera));
				mRepeatPicture = true;
				sm.Process(CalEvents.ProcessRepeat);
				return;
			}
			mExposureTries = 0;
			if (found == CalDotFindResults.Success)
				found = ComputeResult(picture, window);
			if (found != CalDotFindResults.Success)
			{
				mErrorReason = string.Format("{0}{1} {2}: {3}: {4}", GUIStrings.Camera, mCamera + 1, Process, GUIStrings.DotFindError, found);
				sm.Process(CalEvents.ProcessingError);
				return;
			}
			mResultsSent = true;
			sm.Process(CalEvents.ProcessResult);
		}

		/// <summary>
		/// Works out the current process's result from the strip and queues what goes to the camera.
		/// </summary>
		private CalDotFindResults ComputeResult(DotPicture picture, CameraWindow window)
		{
			switch (Process)
			{
				case CalProcesses.VerticalAdjustment:
					// the window's first row puts the strip in the middle of the production window
					int row = picture.Header.yOffset + (int)Math.Round(picture.Center.y) - CalConsts.CAMERA_DEFAULT_WINDOW_HEIGHT / 2;
					if (row < CalConsts.WINDOW_MIN)
						return CalDotFindResults.StripNotCenteredTooHigh;
					if (row > CalConsts.WINDOW_MAX)
						return CalDotFindResults.StripNotCenteredTooLow;
					window.Row = row;
					QueueWindow(window);
					break;

				case CalProcesses.HorizontalAdjustment:
					HorizontalInfo info = picture.Horizontal();
					var adjustment = new CameraHorizontalAdjustment
					{
						// first column of the window centring the strip, and the rows the strip falls across it
						adjustment = new[] { window.Column + (int)Math.Round((info.start + info.end) / 2) - CalConsts.CAMERA_DEFAULT_WINDOW_WIDTH / 2,
							(int)Math.Round(info.slope * CalConsts.CAMERA_DEFAULT_WINDOW_WIDTH) }
					};
					if (adjustment.adjustment[0] < CalConsts.MIN_START_COL || adjustment.adjustment[0] > CalConsts.MAX_START_COL)
						return CalDotFindResults.OutOfBoundsError;
					window.Chip.windowColumn = adjustment.adjustment[0];
					window.Chip.windowSkew = adjustment.adjustment[1];
					QueueWindow(window);
					break;

				case CalProcesses.Dewarp:
					byte[] table = DewarpBytes(picture.Dewarp());
					mResults.Enqueue(() => mMediator.SendDewarpData(mCamera, table));
					break;

				case CalProcesses.DrawerCalibration:
					if (mCamera == 0)
						mMaster = picture;
					CameraCalData cal = mMediator.CameraCalDataArray[mCamera];
					FixedAffine toMaster = picture.ToMaster(mMaster);
					foreach (int drawer in mDrawers)
					{
						var data = new CameraDrawerCalData
						{
							drawer = drawer,
							dotToDotSpacing = (int)Math.Round(picture.Spacing * CalConsts.DEWARP_TABLE_SCALE),
							edgeToCenterOffset = (int)Math.Round(picture.Center.y * CalConsts.DEWARP_TABLE_SCALE),
							camToMaster = toMaster
						};
						if (drawer <= cal.drawerCalData.Length)
						{
							DrawerCalData kept = cal.drawerCalData[drawer - 1];
							kept.fidSpacingInPixels = picture.Spacing;
							kept.canvasWidth = picture.Header.resolutionH;
							if (kept.offsets == null || kept.offsets.Length < mMediator.NumCameras)
								Array.Resize(ref kept.offsets, mMediator.NumCameras);
							kept.offsets[mCamera] = toMaster.sdx / CalConsts.DEWARP_TABLE_SCALE;
						}
						mResults.Enqueue(() => mMediator.SetCameraDrawerCalData(data, mCamera));
					}
					break;

				case CalProcesses.WhiteBalance:
					WhiteBalanceStats stats = picture.WhiteBalance;
					if (stats.Red <= 0 || stats.Blue <= 0)
						return CalDotFindResults.NoContrastError;
					// digital gains that bring red and blue to the green of the white dots
					window.Red = Gain(window.Red * stats.Green / stats.Red);
					window.Blue = Gain(window.Blue * stats.Green / stats.Blue);
					mMediator.CameraCalDataArray[mCamera].camChipData.targetIntensity = (int)Math.Round(picture.Brightness.Average);
					QueueWindow(window);
					break;
			}
			return CalDotFindResults.Success;
		}

		private static byte Gain(double value)
		{
			return (byte)Math.Max(1, Math.Min(255, Math.Round(value)));
		}

		/// <summary>
		/// Sends the camera its window, gain and exposure, then has it keep (burn) them.
		/// </summary>
		private void QueueWindow(CameraWindow window)
		{
			mResults.Enqueue(() => mMediator.SendCalibrationData(window.ToBytes(), mCamera));
			mResults.Enqueue(() => mMediator.BurnCameraWindow(mCamera));
		}

		/// <summary>
		/// The table as the camera takes it: width and height, then each dot's (x, y) offset from its
		/// place on the straight grid, column by column, in 1/DEWARP_TABLE_SCALE pixels (16-bit
		/// little-endian values).
		/// </summary>
		private static byte[] DewarpBytes(DewarpTable table)
		{
			var bytes = new List<byte>();
			Action<double> add = v => bytes.AddRange(BitConverter.GetBytes((short)Math.Round(v)));
			add(table.width);
			add(table.height);
			for (int c = 0; c < table.width; c++)
				for (int r = 0; r < table.height; r++)
				{
					add(table.table[c, r].x * CalConsts.DEWARP_TABLE_SCALE);
					add(table.table[c, r].y * CalConsts.DEWARP_TABLE_SCALE);
				}
			return bytes.ToArray();
		}

		private void OnEnterSendResults(StateMachine<CalStates, CalEvents, Calibrator> sm, CalStates from, CalStates to)
		{
			if (mResults.Count > 0)
			{
				if (from != CalStates.SendResults)
					UpdateStatus(CalProcessStates.SendingResults);
				mCameraTimer.Start();
				mResults.Dequeue()();
			}
			else if (mRepeatPicture)
			{
				mRepeatPicture = false;
				sm.Process(CalEvents.ProcessRepeat);
			}
			else
			{
				UpdateStatus(CalProcessStates.Complete);
				sm.Process(CalEvents.ProcessResult);
			}
		}

		private void OnEnterAdvanceProcess(StateMachine<CalStates, CalEvents, Calibrator> sm, CalStates from, CalStates to)
		{
			if (++mProcessIndex == mProcesses.Count)
			{
				mProcessIndex = 0;
				mCamera++;
			}
			sm.Process(mCamera < mMediator.NumCameras ? CalEvents.Start : CalEvents.CalibrationComplete);
		}

		private void OnEnterCleanup(StateMachine<CalStates, CalEvents, Calibrator> sm, CalStates from, CalStates to)
		{
			mCameraTimer.Stop();
			mResults.Clear();
			mMediator.SetSystemMode(SystemMode.Production);
		}

		/// <summary>
		/// After a calibration that sent results the configuration keeps the cameras' calibration and
		/// the system restarts with it.
		/// </summary>
		private void OnEnterReinit(StateMachine<CalStates, CalEvents, Calibrator> sm, CalStates from, CalStates to)
		{
			if (mErrorReason == null && mResultsSent)
			{
				try
				{
					mMediator.Configuration.CameraCalibration = mMediator.CameraCalDataArray;
					mMediator.Configuration.Save();
					UpdateStatus(CalMessageType.ConfigStatus, GUIStrings.Reinitializing);
					mMediator.ReinitializeSystem();
					return;
				}
				catch (Exception ex)
				{
					Log.Write(Log.Type.ERROR, "Calibrator could not save the calibration: {0}", ex);
					mErrorReason = ex.Message;
				}
			}
			sm.Process(CalEvents.SystemReinitialized);
		}

		/// <summary>
		/// A camera's window, exposure and digital gains, as the calibration data sent to it: first row,
		/// first column, rows the window falls across its width (16-bit), exposure (32-bit), red, green
		/// and blue gain (8-bit), little-endian. The picture tells the row, exposure and gains; the
		/// column and skew are kept with the camera's chip data.
		/// </summary>
		private class CameraWindow
		{
			public CameraChipData Chip;
			public int Row = CalConsts.START_ROW, Exposure;
			public byte Red, Green, Blue;

			public int Column { get { return Chip.windowColumn ?? CalConsts.START_COL; } }

			public void ReadHeader(EEHeader header)
			{
				Row = header.yOffset;
				Exposure = header.exposure;
				Red = (byte)header.redGainDigital;
				Green = (byte)header.greenGainDigital;
				Blue = (byte)header.blueGainDigital;
			}

			public byte[] ToBytes()
			{
				return BitConverter.GetBytes((short)Row).Concat(BitConverter.GetBytes((short)Column)).Concat(BitConverter.GetBytes((short)Chip.windowSkew))
					.Concat(BitConverter.GetBytes(Exposure)).Concat(new[] { Red, Green, Blue }).ToArray();
			}
		}

		/// <summary>
		/// The strip as found in one picture: its dots, their columns, and the straight grid that fits them
		/// best (dot (c, r) ideally at Origin + c * ColumnStep + r * RowStep).
		/// </summary>
		private class DotPicture
		{
			public EEHeader Header;
			public List<FidDetails> Fids = new List<FidDetails>();
			public List<FidColumn> Columns = new List<FidColumn>();
			public BrightnessStats Brightness;
			public WhiteBalanceStats WhiteBalance = new WhiteBalanceStats();
			public pointDouble Origin, ColumnStep, RowStep, Center;

			public double Spacing { get { return Math.Sqrt(ColumnStep.x * ColumnStep.x + ColumnStep.y * ColumnStep.y); } }

			/// <summary>
			/// Finds the dots: the picture must have contrast, the bright spots above the middle grey are the
			/// dots (their centroids and brightness), the dots' brightness decides the exposure, and the dots
			/// must make CALIBRATION_COLS whole columns.
			/// </summary>
			public static CalDotFindResults Find(byte[] image, out DotPicture picture)
			{
				picture = null;
				EEHeader header;
				try
				{
					header = ImageFileSupport.ExtractEEHeader(image);
				}
				catch (IndexOutOfRangeException)
				{
					return CalDotFindResults.NoContrastError;
				}
				int w = header.resolutionH, h = header.resolutionV, start = header.headerSize;
				if (w <= 0 || h <= 0 || image.Length < start + w * h)
					return CalDotFindResults.NoContrastError;
				picture = new DotPicture { Header = header };
				int min = 255, max = 0;
				for (int i = start; i < start + w * h; i++)
				{
					min = Math.Min(min, image[i]);
					max = Math.Max(max, image[i]);
				}
				if (max - min < CalConsts.CONTRAST_LIMIT)
					return CalDotFindResults.NoContrastError;
				picture.FindSpots(image, w, h, start, (min + max) / 2);
				if (picture.Fids.Count == 0)
					return CalDotFindResults.NoContrastError;
				if (picture.Brightness.Max >= 255)
					return CalDotFindResults.DecreaseExposure;
				if (picture.Brightness.Average < 2 * CalConsts.CONTRAST_LIMIT)
					return CalDotFindResults.IncreaseExposure;
				return picture.FindColumns();
			}

			/// <summary>
			/// Each 4-connected spot brighter than threshold is a dot; the white balance counts its pixels
			/// by their place in the sensor's RGGB pattern.
			/// </summary>
			private void FindSpots(byte[] image, int w, int h, int start, int threshold)
			{
				var seen = new bool[w * h];
				var stack = new Stack<int>();
				double[] rgb = new double[3];
				int[] rgbCount = new int[3];
				double sumInterior = 0;
				Brightness = new BrightnessStats { Min = 255 };
				for (int p = 0; p < w * h; p++)
				{
					if (seen[p] || image[start + p] <= threshold)
						continue;
					double sx = 0, sy = 0, sb = 0;
					int area = 0, spotMin = 255, spotMax = 0;
					seen[p] = true;
					stack.Push(p);
					while (stack.Count > 0)
					{
						int q = stack.Pop(), x = q % w, y = q / w, v = image[start + q];
						area++;
						sx += x * v;
						sy += y * v;
						sb += v;
						spotMin = Math.Min(spotMin, v);
						spotMax = Math.Max(spotMax, v);
						int channel = (y & 1) == 0 && (x & 1) == 0 ? 0 : (y & 1) == 1 && (x & 1) == 1 ? 2 : 1;
						rgb[channel] += v;
						rgbCount[channel]++;
						foreach (int n in new[] { x > 0 ? q - 1 : -1, x < w - 1 ? q + 1 : -1, y > 0 ? q - w : -1, y < h - 1 ? q + w : -1 })
						{
							if (n >= 0 && !seen[n] && image[start + n] > threshold)
							{
								seen[n] = true;
								stack.Push(n);
							}
						}
					}
					if (area < MIN_DOT_AREA)
						continue;
					Fids.Add(new FidDetails { xCenter = sx / sb, yCenter = sy / sb, InteriorBrightness = sb / area, Area = area });
					sumInterior += sb / area;
					Brightness.Min = Math.Min(Brightness.Min, spotMin);
					Brightness.Max = Math.Max(Brightness.Max, spotMax);
				}
				if (Fids.Count == 0)
					return;
				Brightness.Average = sumInterior / Fids.Count;
				WhiteBalance.NumFids = Fids.Count;
				WhiteBalance.Red = rgbCount[0] > 0 ? rgb[0] / rgbCount[0] : 0;
				WhiteBalance.Green = rgbCount[1] > 0 ? rgb[1] / rgbCount[1] : 0;
				WhiteBalance.Blue = rgbCount[2] > 0 ? rgb[2] / rgbCount[2] : 0;
			}

			/// <summary>
			/// Sorts the dots into columns (the dot spacing is the dots' median distance to their nearest
			/// neighbour), classifies each column by its height and finds where a column misses a dot. The
			/// strip is whole when it has CALIBRATION_COLS columns of CALIBRATION_ROWS dots.
			/// </summary>
			private CalDotFindResults FindColumns()
			{
				var nearest = Fids.Select(f => Fids.Where(o => o != f).Select(o => f.DistanceBetweenFidCenters(o)).DefaultIfEmpty(0).Min()).OrderBy(d => d).ToList();
				double spacing = nearest[nearest.Count / 2];
				FidColumn column = null;
				foreach (FidDetails fid in Fids.OrderBy(f => f.xCenter))
				{
					if (column == null || fid.xCenter - column.Fids.Last().xCenter > spacing / 2)
					{
						column = new FidColumn();
						Columns.Add(column);
					}
					column.Fids.Add(fid);
				}
				double yFloor = Fids.Min(f => f.yCenter), yCeiling = Fids.Max(f => f.yCenter);
				var result = Columns.Count == CalConsts.CALIBRATION_COLS ? CalDotFindResults.Success : CalDotFindResults.BreakInStrip;
				for (int c = 0; c < Columns.Count; c++)
				{
					FidColumn col = Columns[c];
					col.Fids = col.Fids.OrderBy(f => f.yCenter).ToList();
					col.xCenter = col.Fids.Average(f => f.xCenter);
					col.ClassifyFidColumn(spacing);
					col.FindLocationCode(spacing, yCeiling, yFloor);
					if (col.LocationCode != 0 || col.Fids.Count != CalConsts.CALIBRATION_ROWS)
					{
						Log.Write(Log.Type.WARN, "Calibration strip column {0} at x {1:F1} is {2} with {3} dots, location code {4}", c, col.xCenter, col.type, col.Fids.Count, col.LocationCode);
						result = CalDotFindResults.BreakInStrip;
					}
				}
				if (result == CalDotFindResults.Success)
					FitGrid();
				return result;
			}

			/// <summary>
			/// Least-squares straight grid: the column step from the columns' mean positions, the row step
			/// from the rows' mean positions.
			/// </summary>
			private void FitGrid()
			{
				int cols = Columns.Count, rows = CalConsts.CALIBRATION_ROWS;
				var columnMeans = new pointDouble[cols];
				var rowMeans = new pointDouble[rows];
				for (int c = 0; c < cols; c++)
					for (int r = 0; r < rows; r++)
					{
						FidDetails fid = Columns[c].Fids[r];
						columnMeans[c].x += fid.xCenter / rows;
						columnMeans[c].y += fid.yCenter / rows;
						rowMeans[r].x += fid.xCenter / cols;
						rowMeans[r].y += fid.yCenter / cols;
					}
				Center = new pointDouble { x = columnMeans.Average(p => p.x), y = columnMeans.Average(p => p.y) };
				ColumnStep = Step(columnMeans);
				RowStep = Step(rowMeans);
				Origin = new pointDouble
				{
					x = Center.x - ColumnStep.x * (cols - 1) / 2 - RowStep.x * (rows - 1) / 2,
					y = Center.y - ColumnStep.y * (cols - 1) / 2 - RowStep.y * (rows - 1) / 2
				};
			}

			private static pointDouble Step(pointDouble[] means)
			{
				double mid = (means.Length - 1) / 2.0, sxx = 0;
				var step = new pointDouble();
				for (int i = 0; i < means.Length; i++)
				{
					step.x += (i - mid) * means[i].x;
					step.y += (i - mid) * means[i].y;
					sxx += (i - mid) * (i - mid);
				}
				step.x /= sxx;
				step.y /= sxx;
				return step;
			}

			public HorizontalInfo Horizontal()
			{
				return new HorizontalInfo
				{
					start = Columns[0].xCenter,
					end = Columns.Last().xCenter,
					spacing = ColumnStep.x,
					slope = ColumnStep.y / ColumnStep.x
				};
			}

			/// <summary>
			/// Each dot's offset from its place on the straight grid.
			/// </summary>
			public DewarpTable Dewarp()
			{
				var table = new DewarpTable { width = Columns.Count, height = CalConsts.CALIBRATION_ROWS };
				table.table = new pointDouble[table.width, table.height];
				for (int c = 0; c < table.width; c++)
					for (int r = 0; r < table.height; r++)
					{
						table.table[c, r].x = Columns[c].Fids[r].xCenter - (Origin.x + c * ColumnStep.x + r * RowStep.x);
						table.table[c, r].y = Columns[c].Fids[r].yCenter - (Origin.y + c * ColumnStep.y + r * RowStep.y);
					}
				return table;
			}

			/// <summary>
			/// This camera's frame to the master camera's (camera 0's) frame: the turn between their
			/// strips and the shift of the strip's first dot, in 1/DEWARP_TABLE_SCALE pixels.
			/// </summary>
			public FixedAffine ToMaster(DotPicture master)
			{
				double turn = Math.Atan2(master.ColumnStep.y, master.ColumnStep.x) - Math.Atan2(ColumnStep.y, ColumnStep.x);
				return new FixedAffine
				{
					cos = (int)Math.Round(Math.Cos(turn) * FIXED_ONE),
					sin = (int)Math.Round(Math.Sin(turn) * FIXED_ONE),
					sdx = (int)Math.Round((master.Origin.x - Origin.x) * CalConsts.DEWARP_TABLE_SCALE),
					sdy = (int)Math.Round((master.Origin.y - Origin.y) * CalConsts.DEWARP_TABLE_SCALE)
				};
			}
		}
	}
}
