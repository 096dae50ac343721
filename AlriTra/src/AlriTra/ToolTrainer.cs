/*
 * Runs drawer training for a camera-watched tool box as a state machine driven by mediator events.
 * A train request checks for a pending foam file and switches the cameras to training image
 * options. It collects a silhouette tuning image with the box locked, then aligns the unaligned
 * foam file against that image on a background worker. The aligned file is parsed into tool, notch
 * and hole regions, which are written to the database and sent to the cameras one region per state
 * entry. The GUI can then request absent and present signature rounds, whose camera reports are
 * stored against the drawer's tool regions. Session handlers are attached by EnterTrainingMode and
 * detached on entering Idle, and progress fields such as mRoiIndex, mCamerasReported and the
 * signature flags carry state between entry handlers and callbacks until Idle resets them.
 */
namespace AlriTra
{
  #region using

  using Common;
  using global::Common.FoamFile;
  using System;
  using System.Linq;
  using System.Collections;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Diagnostics;
  using System.IO;
  using System.Text;
  using System.Threading;
  using System.Timers;
  using global::Common.Resources;
  using Timer = System.Timers.Timer;

  #endregion

using IATCDAL = AlriTra.Common.IATCDAL;

  /// <summary>
  /// Colleague of the mediator that owns the training state machine. The constructor subscribes
  /// only to the five requests that can start work; every other mediator event is attached per
  /// session by EnterTrainingMode and removed again when the machine enters Idle.
  /// </summary>
  internal class ToolTrainer : IColleague
  {
    #region Fields

    private readonly IMediator mMediator;
    /// <summary>
    /// Tool and pallet regions read from the aligned foam file, consumed in order through
    /// mRoiIndex. ChopToolIntoRegions and ChopToolVertically append extra pieces while the list is
    /// being walked, so its Count can grow during the ProcessingRois loop. Cleared on Idle.
    /// </summary>
    private readonly List<FoamFileData> mFoamRois = new List<FoamFileData>();
    /// <summary>
    /// Notch and channel regions from the foam file; each one is sent to every camera whose canvas
    /// overlaps it, after all tool regions are done.
    /// </summary>
    private readonly List<FoamFileData> mNotches = new List<FoamFileData>();
    /// <summary>
    /// Hole entries read from the foam file with their ROI data; cleared on Idle.
    /// </summary>
    private readonly List<Hole> mHoles = new List<Hole>();
    /// <summary>
    /// Region reports gathered from all cameras for one scan. It is filled by
    /// OnMediatorRoiDataReported and emptied either after ProcessCameraData stores it or when a set
    /// is rejected.
    /// </summary>
    private readonly List<CameraROIData> mCameraData = new List<CameraROIData>();
    /// <summary>
    /// Fires 2 s after a lock state was entered with a drawer still open, and then sets the locked
    /// system mode without checking the drawer again.
    /// </summary>
    private readonly Timer mBoxClosedTimer = new Timer(2000);
    private readonly Parser mFoamFileParser = new Parser();
    /// <summary>
    /// Holds back a good close of the target drawer for 1.5 s, so that a bad-drawer-closed report
    /// arriving in that window can stop it before TargetDrawerClosedGoodScan is raised.
    /// </summary>
    private readonly Timer mBadCloseTimer = new Timer(1500);
    /// <summary>
    /// Guards mAligner against the cancel request and the worker's completion, and serialises
    /// camera acknowledgements in OnMediatorCameraResponded.
    /// </summary>
    private readonly object mLockObject = new object();
    /// <summary>
    /// Times both the alignment run and the ROI processing loop; it is reset and restarted at the
    /// start of each and only read for log output.
    /// </summary>
    private readonly Stopwatch mDiagnosticTimer = new Stopwatch();
    /// <summary>
    /// Twenty-second limit on waiting for old signatures to be deleted once a complete ROI set has
    /// been held back.
    /// </summary>
    private readonly Timer mWaitingForDeletes = new Timer(20000);
    private readonly IATCDAL mDal;
    private string mFileName;
    /// <summary>
    /// One-based drawer number; calibration and trained-camera arrays are indexed with mDrawer - 1.
    /// </summary>
    private int mDrawer;
    /// <summary>
    /// Running counter that makes region ids unique within a drawer; reset to zero at the start of
    /// each foam file pass.
    /// </summary>
    private int mCameraId;
    /// <summary>
    /// Spacing between drawers' region id ranges: drawer 2 with counter value 7 gives (2 - 1) *
    /// 4000 + 7 = 4007.
    /// </summary>
    private const int DRAWEROFFSET = 4000;
    private StateMachine<TrainingStates, TrainingEvents, ToolTrainer> mStateMachine;
    /// <summary>
    /// One acknowledgement flag per camera instance, used while waiting for every camera to answer
    /// an ROI transaction.
    /// </summary>
    private bool[] mCameraResponse;
    /// <summary>
    /// Shared count of camera reports or acknowledgements; its meaning depends on the state, and it
    /// is reset to zero whenever a full set is reached or a set is discarded.
    /// </summary>
    private int mCamerasReported;
    /// <summary>
    /// Position in mFoamRois during ProcessingRois, then reset to zero and reused as the position
    /// in mNotches during ProcessingNotches.
    /// </summary>
    private int mRoiIndex;
    /// <summary>
    /// Twenty-second limit on the cameras answering the IDLE ROI transaction; a new timer is
    /// created on each entry to PreparingCameras.
    /// </summary>
    private Timer mResponseTimer;
    /// <summary>
    /// True once the drawer holds no old present signatures, either because foam processing wiped
    /// the drawer or because they were deleted here; while false, the next store of present data
    /// deletes the old set first.
    /// </summary>
    private bool mEmptyPresentSigs;
    /// <summary>
    /// Same rule as mEmptyPresentSigs for absent signatures.
    /// </summary>
    private bool mEmptyAbsentSigs;
    /// <summary>
    /// True at the start of each session, so the first full present-signature round also takes a
    /// wrong-tool drawer image; later rounds skip it.
    /// </summary>
    private bool mNeedWrongToolImage = true;
    /// <summary>
    /// Result of parsing the unaligned foam file; the aligner adjusts its items and the completion
    /// handler writes them out as the aligned file.
    /// </summary>
    private ParsedFoamFile mParsedFoamFile;
    /// <summary>
    /// Non-null only while an alignment run is in progress; the cancel handler uses this to cancel
    /// the worker instead of the state machine.
    /// </summary>
    private Aligner mAligner;
    private readonly SendMaintCommand mSendMaintenanceCommands;
    private int mToolCount;
    /// <summary>
    /// Drawer number taken from the last non-closed box state, compared with mDrawer when a drawer
    /// closes.
    /// </summary>
    private int mLastDrawerOpened;
    /// <summary>
    /// Whether the trainer has put the box into a locked mode; Idle entry switches back to
    /// production mode when this is still set, and failure recovery passes it to the restore
    /// command.
    /// </summary>
    private bool mBoxLocked;
    private ArchiveImageData mSilTuneImage;
    private bool mSilTuneImageAcquired;
    private bool mWrongToolImageAcquired;
    /// <summary>
    /// True while the cameras' image storage options differ from the user setting; failure recovery
    /// then sends a restore command before going Idle.
    /// </summary>
    private bool mImageOptionsChanged;
    /// <summary>
    /// Set by any PCB lock failure so that Idle entry can choose the lock-failure message when no
    /// specific message was set.
    /// </summary>
    private bool mLockFailed;
    /// <summary>
    /// Set by any alignment failure or cancel so Idle entry can choose the silhouette tuning
    /// message when no specific message was set.
    /// </summary>
    private bool mSilTuneFailed;
    /// <summary>
    /// True when the user chose the pending foam file; decides whether the tools are rebuilt from
    /// persisted data and whether the pending file is removed at the end.
    /// </summary>
    private bool mNewFoam;
    /// <summary>
    /// Message reported on the way from FailureRecovery to Idle. When it is still null, Idle entry
    /// builds one from mLockFailed or mSilTuneFailed, falling back to a communication error.
    /// </summary>
    private string mFailureMsg;
    /// <summary>
    /// Fiducial spacing from camera 0's calibration for the drawer being trained; it scales the
    /// vertical chop height limit in AssignCamera.
    /// </summary>
    private double mFidSpacingInPixels;
    /// <summary>
    /// Scale passed to silhouette rasterising, derived from mFidSpacingInPixels in
    /// OnTrainDrawerRequested.
    /// </summary>
    private double mPixelsPerPoint;
    /// <summary>
    /// Present-signature round number: each full present round increments it, 1 stores PresentA, 2
    /// PresentW, 3 PresentB and any other value plain Present. Idle resets it to 0.
    /// </summary>
    private int mCurrentPresentSig;
    /// <summary>
    /// Number of cameras a notch was sent to, i.e. how many acknowledgements ProcessingNotches
    /// waits for.
    /// </summary>
    private int mNumNotchCameras;
    /// <summary>
    /// Acknowledgements expected for the current tool region: its primary camera plus every other
    /// camera that overlaps it.
    /// </summary>
    private int mCamerasGettingRoi;
    /// <summary>
    /// Pockets chosen for a selected-tools round; used to limit which reported regions are stored
    /// and which old signatures are deleted, and passed back when present signatures are reported
    /// collected.
    /// </summary>
    private List<int> mSelectedPocketIDs = new List<int>();
    /// <summary>
    /// While true, PCB and camera responses are ignored here and the command outcome arrives
    /// through OnMaintCommandResult instead.
    /// </summary>
    private bool mProcessingMaintenanceCommand;
    /// <summary>
    /// True only while a signature delete is running; a complete ROI set arriving meanwhile is held
    /// instead of stored.
    /// </summary>
    private bool mDeletingSignatures;
    /// <summary>
    /// Set when a complete ROI set arrived during a delete; further reports are then ignored until
    /// the held data is processed.
    /// </summary>
    private bool mHoldingNewSignatures;
    /// <summary>
    /// Keeps the rest of a partly received set out of mCameraData after holding started, so storage
    /// resumes only at the start of a fresh complete set.
    /// </summary>
    private bool mWaitingForCompleteRoiSet;
    /// <summary>
    /// First valid tag seen for each camera region id during present-signature rounds; cleared on
    /// each EnterTrainingMode and handed to the mediator with the present-signature result.
    /// </summary>
    private Dictionary<int, int> mCameraTagData = new Dictionary<int, int>();
    /// <summary>
    /// Copied from the train request; decides in DecideNextPhase whether the absent signature phase
    /// runs.
    /// </summary>
    private bool mForceAbsentSigs = false;
    #endregion

    #region Construction

    /// <summary>
    /// Builds the state machine in its Idle start state and subscribes to the requests that can
    /// start training; no session handlers are attached until a request arrives.
    /// </summary>
    public ToolTrainer(IMediator mediator)
    {
      mMediator = mediator;

      // The state machine must exist before any handler below is attached, because every handler
      // calls StateMachine.Process.
      CreateStateMachine();
      // The command sender is tagged with this component's name, and its result event is the only
      // way maintenance command outcomes reach the state machine.
      mSendMaintenanceCommands = new SendMaintCommand(mediator, "ToolTrainer");
      mSendMaintenanceCommands.MaintCommandResult += OnMaintCommandResult;
      mWaitingForDeletes.Elapsed += OnWaitingForDeletesElapsed;
      mDal = SimpleDALFactory.GetDataAdapterLibrary();
      mBoxClosedTimer.Elapsed += OnBoxClosedTimerElapsed;
      mBadCloseTimer.Elapsed += OnBadCloseTimerElapsed;

      mMediator.MediatorTrainDrawerRequested += OnTrainDrawerRequested;
      mMediator.MediatorCollectAbsentSignatures += OnMediatorCollectAbsentSignatures;
      mMediator.MediatorCollectPresentSignatures += OnMediatorCollectPresentSignatures;
      mMediator.MediatorCollectSelectedToolsAbsentSignatures += OnMediatorCollectSelectedToolsAbsentSignatures;
      mMediator.MediatorCollectSelectedToolsPresentSignatures += OnMediatorCollectSelectedToolsPresentSignatures;

      // The array is always null at this point, so six flags are allocated here; OnEnterIdleState
      // only sizes by NumCameras when it finds the array null.
      if (mCameraResponse == null)
      {
        mCameraResponse = new[] { false, false, false, false, false, false };
      }

      for (int camCount = 0; camCount < mCameraResponse.Length; camCount++)
      {
        mCameraResponse[camCount] = false;
      }
    }

    /// <summary>
    /// Attaches every session handler and raises the mediator's training flag. Each request handler
    /// calls this only when TrainingMode is false, so handlers are not attached twice within one
    /// session.
    /// </summary>
    private void EnterTrainingMode()
    {
      mMediator.TrainingMode = true;
      // Tags from a previous session must not leak into the new session's present-signature
      // result.
      mCameraTagData.Clear();
      mMediator.MediatorCancelTrainingRequested += OnCancelTrainingRequested;
      mMediator.MediatorPCBResponded += OnMediatorPcbResponded;
      mMediator.MediatorCameraResponded += OnMediatorCameraResponded;
      mMediator.MediatorDrawerTrainingComplete += OnMediatorDrawerTrainingComplete;
      mMediator.MediatorROIDataReported += OnMediatorRoiDataReported;
      mMediator.MediatorTagDataReported += OnMediatorTagDataReported;
      mMediator.MediatorArchiveImageCreated += OnMediatorArchiveImageCreated;
      mMediator.MediatorArchiveImageUploadComplete += OnMediatorArchiveImageUploadComplete;
      mMediator.MediatorBoxStateUpdated += OnMediatorBoxStateUpdated;
      mMediator.MediatorBadDrawerClosed += OnMediatorBadDrawerClosed;
      mMediator.MediatorTrainingQuestionResponse += OnMediatorTrainingQuestionResponse;
    }

    /// <summary>
    /// Called from OnEnterIdleState, so every return to Idle, successful or not, clears the
    /// training flag and detaches the session handlers.
    /// </summary>
    private void ExitTrainingMode()
    {
      mMediator.TrainingMode = false;

      mMediator.MediatorCancelTrainingRequested -= OnCancelTrainingRequested;
      mMediator.MediatorPCBResponded -= OnMediatorPcbResponded;
      mMediator.MediatorCameraResponded -= OnMediatorCameraResponded;
      mMediator.MediatorDrawerTrainingComplete -= OnMediatorDrawerTrainingComplete;
      mMediator.MediatorROIDataReported -= OnMediatorRoiDataReported;
      mMediator.MediatorTagDataReported -= OnMediatorTagDataReported;
      mMediator.MediatorArchiveImageCreated -= OnMediatorArchiveImageCreated;
      mMediator.MediatorArchiveImageUploadComplete -= OnMediatorArchiveImageUploadComplete;
      mMediator.MediatorBoxStateUpdated -= OnMediatorBoxStateUpdated;
      mMediator.MediatorBadDrawerClosed -= OnMediatorBadDrawerClosed;
      mMediator.MediatorTrainingQuestionResponse -= OnMediatorTrainingQuestionResponse;
    }


    #endregion

    #region Event Handlers

    /// <summary>
    /// This method is used to break a deadlock that can happen between EEColor camera response codes and waiting for delete
    /// responses to process updated camera data.  In this situation we don't ever go to ProcessingCameraData state
    /// because the ROIDataReported event is permanently ignored from the time that we receive a ROI update between the start
    /// of processing absent/present sig states and the time that we receive the first delete response.  Posted a timeout
    /// to wait for the delete up to twenty seconds first.
    /// </summary>
    private void OnWaitingForDeletesElapsed(object sender, ElapsedEventArgs e)
    {
      // The timer would otherwise keep firing every 20 s, so it is stopped before deciding
      // anything.
      mWaitingForDeletes.Stop();
      // Still deleting after 20 s means the delete never finished, so the session fails with a
      // delete timeout message and goes to FailureRecovery.
      if (mDeletingSignatures)
      {
        Log.Write(Log.Type.Full, "Trainer timed out waiting for old present/absent signatures to be deleted!");
        mFailureMsg = string.Format("{0} {1}", GUIStrings.TrainerAborted, GUIStrings.DeleteTimeoutError);
        StateMachine.Process(TrainingEvents.TrainingError);
      }
      else
      {
        // this is the case where we have old absent/present sigs and the first set of
        // data that we get back is a new signature set and there are no present sigs to delete.
        // This happens in the case where you had a good training session, but crashed before saving
        // ROIs (at end of silhouette tuning phase).  In this case there are no old signatures to delete
        // because the absent signature drawer was never started and if you don't have tools, you don't
        // have present signatures started.
        ProcessCameraData();
      }
    }

    /// <summary>
    /// Receives the outcome of every camera maintenance command and maps it to a success or failure
    /// event.
    /// </summary>
    private void OnMaintCommandResult(Error result)
    {
      // Cleared before processing, because the next state's entry handler may start another
      // command and set the flag again; clearing it afterwards would wipe that new value.
      mProcessingMaintenanceCommand = false;
      if (result.ErrorType == ReturnValue.Success)
      {
        StateMachine.Process(TrainingEvents.MaintCommandSuccess);
      }
      else
      {
        StateMachine.Process(TrainingEvents.MaintCommandFailed);
      }
    }

    /// <summary>
    /// Entry point for full drawer training. It records the request, derives the pixel scales from
    /// camera 0's calibration, enters training mode if needed and starts the machine at
    /// CheckForNewFoam.
    /// </summary>
    private void OnTrainDrawerRequested(string fileName, int drawer, bool forceAbsentSigs)
    {
      try
      {
        mFileName = fileName;
        mDrawer = drawer;
        mForceAbsentSigs = forceAbsentSigs;
        // A drawer of 0 or beyond the calibration array throws here, before training mode is
        // entered; the catch only reports a system error and the state does not change.
        mFidSpacingInPixels = mMediator.CameraCalDataArray[0].drawerCalData[mDrawer - 1].fidSpacingInPixels;
        // With a fiducial spacing of 864 pixels this gives 864 * 25.4 / 864 = 25.4;
        // OnEnterSilhouetteTuneState derives the same value separately for the aligner.
        mPixelsPerPoint = (mFidSpacingInPixels * 25.4) / 864.0;

        if (!mMediator.TrainingMode)
        {
          EnterTrainingMode();
        }

        StateMachine.Process(TrainingEvents.TrainDrawerRequest);
      }
      catch (Exception ex)
      {
        Log.Write(ex);
        mMediator.ReportSystemError(ReturnValue.Failure, GUIStrings.TrainerAborted);
      }
    }

    /// <summary>
    /// Handles a user cancel. If alignment is running, only the worker is cancelled; its completion
    /// handler then raises UserCancel, so raising it here as well would be premature.
    /// </summary>
    private void OnCancelTrainingRequested()
    {
      // imbue the interrupt user cancel message with reason
      mFailureMsg = string.Format("{0}: {1}", GUIStrings.TrainerAborted, GUIStrings.ProcessCancelledByUser);

      lock (mLockObject)
      {
        if (null != mAligner)
        {
          Log.Write("Cancelling aligner in process");
          mAligner.CancelAsync();
          return;
        }
      }

      StateMachine.Process(TrainingEvents.UserCancel);
    }

    /// <summary>
    /// Turns PCB answers into state events while training, ignoring them during maintenance
    /// commands. A success drives the lock and mode states forward; any lock failure sets
    /// mLockFailed and leads almost every state to FailureRecovery.
    /// </summary>
    private void OnMediatorPcbResponded(int instance, ResponseErrorTypes response)
    {
      if (mMediator.TrainingMode && !mProcessingMaintenanceCommand)
      {
        switch (response)
        {
          case ResponseErrorTypes.PC_RESPONSE_OK:
            StateMachine.Process(TrainingEvents.PcbSuccess);
            break;
          case ResponseErrorTypes.FAIL_UNEXPECTED_UNLOCK:
            Log.Write(Log.Type.Debug, "Got a spontaneous unlock during training");
            // An unexpected unlock leaves mBoxLocked unchanged, unlike the failed lock and failed
            // unlock cases below that record the real lock state.
            mLockFailed = true;
            StateMachine.Process(TrainingEvents.PcbLockFailure);
            break;
          case ResponseErrorTypes.FAIL_TO_LOCK:
            Log.Write(Log.Type.Full, "Got a failure to lock during training");
            mLockFailed = true;
            mBoxLocked = false;
            StateMachine.Process(TrainingEvents.PcbLockFailure);
            break;
          case ResponseErrorTypes.FAIL_UNEXPECTED_LOCK:
            Log.Write(Log.Type.Full, "Got a spontaneous lock during training");
            mLockFailed = true;
            StateMachine.Process(TrainingEvents.PcbLockFailure);
            break;
          case ResponseErrorTypes.FAIL_TO_UNLOCK:
            Log.Write(Log.Type.Full, "Got a failure to unlock during training");
            mLockFailed = true;
            mBoxLocked = true;
            StateMachine.Process(TrainingEvents.PcbLockFailure);
            break;
          default:
            // Some states retry on PcbError instead of failing: LockingBoxForFullRes returns to
            // CollectingSilhouetteTunerImage and LockingBoxForWrongToolImage goes to
            // RetryLockBoxForWrongToolImage.
            Log.Write(Log.Type.Full, "PCB responded with a failure during training {0}. Response code: {1}", StateMachine.CurrentState.ToString(), response.ToString());
            StateMachine.Process(TrainingEvents.PcbError);
            break;
        }
      }
    }

    /// <summary>
    /// Turns camera acknowledgements into CameraSuccess or CameraError. How many acknowledgements
    /// make one success depends on the state: all cameras for the IDLE and DONE transactions, the
    /// primary plus overlap cameras for a tool region, every camera in view for a notch, and a
    /// single one elsewhere.
    /// </summary>
    private void OnMediatorCameraResponded(int instance, ResponseErrorTypes response)
    {
      if (mProcessingMaintenanceCommand)
	return;

      lock (mLockObject)
      {
	bool allCameraResponds = true;

	// The IDLE transaction in PreparingCameras and the DONE transaction in TellingCamerasDone both
	// need every camera to answer before moving on.
	if ((ResponseErrorTypes.PC_RESPONSE_OK == response)
	    && ((StateMachine.CurrentState == TrainingStates.PreparingCameras)
		|| (StateMachine.CurrentState == TrainingStates.TellingCamerasDone)))
	{
	  // The flag is indexed by the responding instance, so a repeated answer from the same camera
	  // does not count twice.
	  mCameraResponse[instance] = true;
	  // Example with four cameras: answers from 0, 2 and 3 leave flag 1 false and the method
	  // returns; the answer from camera 1 completes the set and raises CameraSuccess.
	  for (int i = 0; i < mMediator.NumCameras; i++)
	  {
	    if (mCameraResponse[i] == false)
	    {
	      allCameraResponds = false;
	      break;
	    }
	  }

	  if (!allCameraResponds)
	    return;

	  StateMachine.Process(TrainingEvents.CameraSuccess);
	  // Flags are cleared after the event, so the next all-camera transaction starts from an empty
	  // set.
	  for (int i = 0; i < mMediator.NumCameras; i++)
	  {
	    mCameraResponse[i] = false;
	  }
	}
	else if ((response == ResponseErrorTypes.PC_RESPONSE_OK) && (StateMachine.CurrentState == TrainingStates.ProcessingRois))
	{
	  // Each acknowledgement of a tool region counts toward mCamerasGettingRoi, set in ProcessRoi;
	  // the thread pauses 100 ms per acknowledgement while holding the lock.
	  mCamerasReported++;
	  Thread.Sleep(100);
	  // When the primary and all overlap cameras have answered, CameraSuccess re-enters
	  // ProcessingRois through its self-transition, which sends the next region.
	  if (mCamerasReported == mCamerasGettingRoi)
	  {
	    mCamerasReported = 0;
	    StateMachine.Process(TrainingEvents.CameraSuccess);
	  }
	}
	else if ((response == ResponseErrorTypes.PC_RESPONSE_OK) && (StateMachine.CurrentState == TrainingStates.ProcessingNotches))
	{
	  mCamerasReported++;
	  // Same counting for notches, against the number of cameras the notch was sent to.
	  if (mCamerasReported == mNumNotchCameras)
	  {
	    mCamerasReported = 0;
	    StateMachine.Process(TrainingEvents.CameraSuccess);
	  }
	}
	else if (ResponseErrorTypes.PC_RESPONSE_OK == response)
	{
	  StateMachine.Process(TrainingEvents.CameraSuccess);
	}
	else
	{
	  if (StateMachine.CurrentState == TrainingStates.PreparingCameras)
	  {
	    Log.Write(Log.Type.Full, "Camera{0} is not ready to accept ROI definitions! Response code: {1}", instance, response);
	  }
	  // A corrupt-data answer gets a specific failure message; any other failure code keeps
	  // whatever message was already set or falls back to Idle's generic one.
	  if (StateMachine.CurrentState == TrainingStates.ProcessingRois)
	  {
	    Log.Write(Log.Type.Full, "Camera{0} was not able to store ROI definitions! Response code: {1}", instance, response);
	    if (ResponseErrorTypes.FAIL_CORRUPT_ROI_DATA == response)
	    {
	      mFailureMsg = string.Format("{0} {1}", GUIStrings.TrainerAborted, GUIStrings.BadRoiData);
	    }
	  }

	  StateMachine.Process(TrainingEvents.CameraError);
	}
      }
    }

    /// <summary>
    /// Answer to the new-or-existing foam question. Choosing the pending file copies it over the
    /// unaligned foam file, which the silhouette tuner reads; either answer then moves on to
    /// SettingFullResolution.
    /// </summary>
    private void OnMediatorTrainingQuestionResponse(bool response, string info)
    {
      Log.Write("Got response to training question from gui: {0} {1}", response, info);
      mNewFoam = response;
      if (mNewFoam)
      {
        try
        {
          string newFilename = @"..\Box_Config\unaligned foam files\drawer" + mDrawer + ".txt";
          // The pending file is copied, not moved, because OnMediatorDrawerTrainingComplete
          // deletes it only after the drawer has been trained with it.
          File.Copy(@"..\Box_Config\pending foam files\drawer" + mDrawer + ".txt", newFilename, true);
        }
        catch (Exception ex)
        {
          Log.Write(Log.Type.Full, "Failed in file operations to update foam file: {0}", ex);
          mFailureMsg = ex.ToString();
          StateMachine.Process(TrainingEvents.TrainingError);
          return;
        }
      }

      StateMachine.Process(TrainingEvents.FoamDecisionMade);
    }

    /// <summary>
    /// Deletes the drawer's pending foam file and returns whether that succeeded; on failure the
    /// exception text becomes the failure message.
    /// </summary>
    private bool RemovePendingFoamFile(int drawer)
    {
      Log.Write("Deleting pending foam file.");
      try
      {
        File.Delete(@"..\Box_Config\pending foam files\drawer" + drawer + ".txt");
        return true;
      }
      catch (Exception ex)
      {
        Log.Write(Log.Type.Full, "Failed in file operations to update foam file: {0}", ex);
        mFailureMsg = ex.ToString();
      }

      return false;
    }

    /// <summary>
    /// GUI request for an absent signature round on a whole drawer; valid from Idle or
    /// RequestingRemoveTools.
    /// </summary>
    private void OnMediatorCollectAbsentSignatures(int drawer)
    {
      mDrawer = drawer;
      if (!mMediator.TrainingMode)
      {
        EnterTrainingMode();
      }
      StateMachine.Process(TrainingEvents.GetAbsentSigRequest);
    }

    /// <summary>
    /// GUI request for absent signatures of chosen pockets only; the pocket list limits both the
    /// delete and the stored regions.
    /// </summary>
    private void OnMediatorCollectSelectedToolsAbsentSignatures(int drawer, List<int> pocketIds)
    {
      mSelectedPocketIDs = pocketIds;
      mDrawer = drawer;

      if (!mMediator.TrainingMode)
      {
        EnterTrainingMode();
      }
      StateMachine.Process(TrainingEvents.GetSelectedToolsAbsentSigRequest);
    }

    /// <summary>
    /// GUI request for a present signature round; from Idle, RequestingRemoveTools or
    /// RequestingReplaceTools it passes through SettingHalfResolution first, while from AreWeDone
    /// it goes straight to StoringPresentSignatures.
    /// </summary>
    private void OnMediatorCollectPresentSignatures(int drawer)
    {
      mDrawer = drawer;
      if (!mMediator.TrainingMode)
      {
        EnterTrainingMode();
      }
      StateMachine.Process(TrainingEvents.GetPresentSigRequest);
    }

    /// <summary>
    /// GUI request for present signatures of chosen pockets; this path sets mNeedWrongToolImage
    /// false on entry, so no wrong-tool image is taken.
    /// </summary>
    private void OnMediatorCollectSelectedToolsPresentSignatures(int drawer, List<int> pocketIds)
    {
      mSelectedPocketIDs = pocketIds;
      mDrawer = drawer;

      if (!mMediator.TrainingMode)
      {
        EnterTrainingMode();
      }
      StateMachine.Process(TrainingEvents.GetSelectedToolsPresentSigRequest);
    }

    /// <summary>
    /// Catches silhouette-tune images for the drawer being trained. The same image type serves as
    /// the tuning image during the full-resolution lock and as the wrong-tool image during the
    /// present-signature lock.
    /// </summary>
    private void OnMediatorArchiveImageCreated(ArchiveImageData data)
    {
      if (data.type == ImageType.SilhouetteTune && data.drawer == mDrawer)
      {
        if ((StateMachine.CurrentState == TrainingStates.StoringSilhouetteTunerImage) ||
                (StateMachine.CurrentState == TrainingStates.LockingBoxForFullRes))
        {
          // The image may arrive while the box is still locking; the acquired flag then lets
          // OnEnterStoringSilhouetteTunerImage advance at once instead of waiting for the upload
          // event.
          mSilTuneImage = data;
          mSilTuneImageAcquired = true;
        }
        else if ((StateMachine.CurrentState == TrainingStates.SavingDrawerImage) ||
                     (StateMachine.CurrentState == TrainingStates.LockingBoxForWrongToolImage))
        {
          try
          {
            // copy jpeg from audits directory to ..\Images directory
            string srcFileName = @"Images\" + Path.GetFileName(data.fileName);
            // For drawer 3 this is ..\Images\Drawer3WrongTool.jpg; it overwrites any earlier image
            // for that drawer.
            string dstFileName = @"..\Images\Drawer" + mDrawer + "WrongTool.jpg";
            File.Copy(srcFileName, dstFileName, true);
            mWrongToolImageAcquired = true;
          }
          catch (Exception ex)
          {
            string errorMsg = String.Format("{0} {1}: {2}", GUIStrings.WrongToolImageFailed, mDrawer, ex);
            Log.Write(Log.Type.Full, errorMsg);
            mFailureMsg = string.Format("{0} {1}", GUIStrings.TrainerAborted, GUIStrings.WrongToolImageFailed);
            StateMachine.Process(TrainingEvents.TrainingError); // Comm error will force reboot of camera
            mMediator.ReportSystemError(ReturnValue.NoFile, GUIStrings.WrongToolImageFailed);
          }
        }
      }
    }

    /// <summary>
    /// An upload completion only advances the two image-storing states; in any other state it is
    /// ignored.
    /// </summary>
    private void OnMediatorArchiveImageUploadComplete(ReturnValue status, string msg)
    {
      if (StateMachine.CurrentState == TrainingStates.StoringSilhouetteTunerImage)
      {
        StateMachine.Process(TrainingEvents.SilhouetteTuningImageSaved);
      }
      else if (StateMachine.CurrentState == TrainingStates.SavingDrawerImage)
      {
        StateMachine.Process(TrainingEvents.DrawerImageSaved);
      }
    }

    /// <summary>
    /// Final step of a successful session: report the drawer trained, remove the pending foam file
    /// if it was used, then return to Idle. A failed delete instead sends TrainingError with the
    /// file error as message.
    /// </summary>
    private void OnMediatorDrawerTrainingComplete(int drawer)
    {
      mMediator.ReportDrawerTrained(drawer);
      if (mNewFoam)
      {
        if (!RemovePendingFoamFile(drawer))
        {
          StateMachine.Process(TrainingEvents.TrainingError);
          return;
        }
      }

      StateMachine.Process(TrainingEvents.TrainingComplete);
    }

    /// <summary>
    /// Collects region reports until one report per camera has arrived, then decides whether that
    /// complete set is stored, held or discarded. Reports are counted, not deduplicated by camera,
    /// so NumCameras reports from any cameras complete a set.
    /// </summary>
    private void OnMediatorRoiDataReported(int camera, int drawer, List<CameraROIData> regions)
    {
      // return silently if we are not in a training state
      if (StateMachine.CurrentState == TrainingStates.Idle)
      {
        return;
      }

      lock (this)
      {
        if (null != regions)
        {
          // While a set is held or a partial set is being skipped, new regions are dropped, but
          // the report still counts toward completing the set.
          if (!mHoldingNewSignatures && (!mWaitingForCompleteRoiSet))
          {
            mCameraData.AddRange(regions);
          }
        }

        // Once holding starts, the rest of the current set and the following sets stay excluded
        // until holding is cleared and a set boundary is reached.
        if (mHoldingNewSignatures)
        {
          mWaitingForCompleteRoiSet = true;
        }

        mCamerasReported++;

        if (mCamerasReported == mMediator.NumCameras)
        {
          mCamerasReported = 0;

          // Example with four cameras: if holding is cleared after the second report of a set, the
          // third and fourth are still skipped because the waiting flag only resets here, so the
          // next set starts clean.
          if (!mHoldingNewSignatures)
          {
            mWaitingForCompleteRoiSet = false;
          }

          // legitimate values are zero (didn't know what was in the tray) or desired drawer
          if ((StateMachine.CurrentState == TrainingStates.StoringAbsentSignatures) ||
              (StateMachine.CurrentState == TrainingStates.StoringPresentSignatures) ||
              (StateMachine.CurrentState == TrainingStates.StoringSelectedToolsAbsentSignatures) ||
              (StateMachine.CurrentState == TrainingStates.StoringSelectedToolsPresentSignatures))
          {
            // A complete set from any drawer other than zero or the one being trained is
            // discarded, and the user is asked to rescan the target drawer. The state does not
            // change, so the next scan is tried again.
            if (drawer != 0 && drawer != mDrawer)
            {
              mCameraData.Clear();
              string descr = string.Format("{0} {1} {2}.", GUIStrings.WrongDrawer, GUIStrings.CameraRescanDrawer, mDrawer);
              mMediator.ReportSystemError(ReturnValue.WrongLocation, descr);
            }
            else
            {
              // A complete set received while old signatures are being deleted must not be stored
              // against the old data, so it is held and the 20 s delete timer armed.
              if (mDeletingSignatures)
              {
                // if we are waiting for a delete to occur, we are to ignore all incoming set of data
                // wait until the delete is done before operating
                mHoldingNewSignatures = true;
                mWaitingForDeletes.Start(); // the timer will bite us unless the delete fixes it
              }
              else
              {
                ProcessCameraData();
              }
            }
          }
          else
          {
            // Complete sets arriving in states that do not store signatures are thrown away.
            mCameraData.Clear();
          }
        }
      }
    }

    /// <summary>
    /// Records tag codes seen while present signatures are collected, skipping pallet regions. The
    /// first valid tag per camera region id is kept; a different later tag for the same id is
    /// logged as rejected, and a repeat of the same tag changes nothing.
    /// </summary>
    private void OnMediatorTagDataReported(int camera, int drawer, List<CameraTagData> tags)
    {
      lock (this)
      {
        if (null != tags
            && tags.Count() > 0
            && !mHoldingNewSignatures
            && !mWaitingForCompleteRoiSet
            && (StateMachine.CurrentState == TrainingStates.StoringPresentSignatures ||
            StateMachine.CurrentState == TrainingStates.StoringSelectedToolsPresentSignatures))
        {
          var tools = mDal.GetToolsForDrawer(mDrawer);
          // Pallets are the pockets that other tools name as parent; their region ids are
          // collected so tags found inside pallet regions can be ignored.
          var palletIds = tools.Where(t => t.parentID.HasValue).Select(t => t.parentID).Distinct().ToList();
          var palletCameraIds = tools.Where(t => palletIds.Contains(t.pocketId))
                                     .SelectMany(p => p.regions.Select(r => r.cameraID)).ToList();
          var sb = new StringBuilder();
          sb.AppendLine(string.Format("Tag Training Data for Camera {0}, Drawer {1}", camera, drawer));
          // Only tag entries with at least one candidate count above zero go into the log or the
          // table.
          foreach (var tagData in tags.Where(t => t.TagCandidates.Count(tc => tc.Count > 0) > 0).ToList())
          {
            sb.AppendLine(string.Format(" - {0}", tagData.LogInfo()));
            int? tag = tagData.ValidTagCode;
            if (tag != null)
            {
              if (palletCameraIds.Contains(tagData.CameraId))
              {
                sb.AppendLine(string.Format("*** Ignoring tag in pallet region: camera id {0} / tag {1:X}", tagData.CameraId, tag));
              }
              else if (!mCameraTagData.ContainsKey(tagData.CameraId))
              {
                mCameraTagData.Add(tagData.CameraId, tag.Value);
                sb.AppendLine(string.Format("*** Tag {0:X} detected for Camera Id {1}.", tag, tagData.CameraId));
              }
              else if (mCameraTagData[tagData.CameraId] != tag)
              {
                sb.AppendLine(string.Format("*** Multiple tags detected for Camera Id {0}. Using {1:X}. Rejecting {2:X}.",
                  tagData.CameraId, mCameraTagData[tagData.CameraId], tag));
              }
            }
          }

          // Only bother with logging this review information if we actually collected some potential tag info for this drawer.
          if (tags.Count() > 0)
            Log.Write(sb.ToString());
        }
      }
    }

    /// <summary>
    /// Stores one complete set of reported regions as signatures. It rejects partial regions and
    /// count mismatches, narrows the set for selected pockets or pallets, deletes old signatures
    /// where needed, inserts by state and round, then raises ReceivedSignatures and clears the
    /// buffer.
    /// </summary>
    private void ProcessCameraData()
    {
      string descr;

      // check to see if any of the ROIs it reports are partial and
      // if so the full ROI is in a different camera's view so begin
      // the rescan process by telling the GUI that it needs to tell
      // the user to rescan this drawer
      foreach (var region in mCameraData.Where(region => region.partialROI))
      {
        mCamerasReported = 0;
        mCameraData.Clear();
        descr = string.Format("{0} {1} {2}.", GUIStrings.IncompleteScan, GUIStrings.CameraRescanDrawer, mDrawer);
        mMediator.ReportSystemError(ReturnValue.PartialROIReported, descr);

        // send information to log file so that we can plug into ReportROI
        // to see the camera's view of this ROI
        string logRoiMessageText = string.Format("{0} Camera={1}, Camera ID={2}", GUIStrings.PartialROI, region.camera, region.cameraID);
        Log.Write(Log.Type.Full, logRoiMessageText);
        return;
      }

      descr = GUIStrings.ProcessingToolData;
      mMediator.UpdateTrainingStatus(descr);

      // count the number of camera regions for this drawer
      int regionCount;
      try
      {
        // The expected count is taken before pallet regions are removed, so the received set must
        // include pallet regions to match.
        regionCount = mDal.CountToolRegionsForDrawer(mDrawer);
      }
      catch (Exception ex)
      {
        Log.Write(Log.Type.Full, "Barfed trying to open db connection ProcessCameraData: {0}", ex);
        mFailureMsg = GUIStrings.DatabaseFailure + ex;
        StateMachine.Process(TrainingEvents.TrainingError);
        return;
      }

      Log.Write(Log.Type.Initialize, "Expected region count for drawer {0} = {1}; Received region count = {2}", mDrawer, regionCount, mCameraData.Count());

      // the number of tools reported by the cameras should match the
      // number of tool_regions for this drawer, else, need to alert the user
      // to rescan the toolbox
      if (regionCount != mCameraData.Count())
      {
        Log.Write(Log.Type.Full, "Expected {0} camera regions, received {1} regions.", regionCount, mCameraData.Count);
        mFailureMsg = string.Format("{0} {1}", GUIStrings.TrainerAborted, GUIStrings.UnexpectedToolData);
        mCamerasReported = 0;
        mCameraData.Clear();
        StateMachine.Process(TrainingEvents.TrainingError);
        return;
      }

      // For selected-tools rounds, only regions belonging to the chosen pockets are stored; a
      // database error while looking them up ends the session.
      var selectedCameraIDs = new List<int>();
      if (StateMachine.CurrentState == TrainingStates.StoringSelectedToolsAbsentSignatures ||
          StateMachine.CurrentState == TrainingStates.StoringSelectedToolsPresentSignatures)
      {
        foreach (var pocketID in mSelectedPocketIDs)
        {
          try
          {
            var cameraIDs = mDal.GetToolRegions(pocketID);
            selectedCameraIDs.AddRange(cameraIDs);
          }
          catch (Exception ex)
          {
            Log.Write(Log.Type.Full, "Barfed trying to access db connection ProcessCameraData: {0}", ex);
            mFailureMsg = GUIStrings.DatabaseFailure + ex;
            StateMachine.Process(TrainingEvents.TrainingError);
            return;
          }
        }
      }

      // Very special case remove pallet tools from the absent signatures!
      if (StateMachine.CurrentState == TrainingStates.StoringAbsentSignatures)
      {
        Log.Write(Log.Type.Initialize, "In storing absent signatures");
        var parentIDs = new List<int>();
        var tools = mDal.GetToolsForDrawer(mDrawer);
        foreach (ToolPocket tool in tools)
        {
          if (tool.parentID.HasValue && !parentIDs.Contains(tool.parentID.Value))
          {
            Log.Write(Log.Type.Initialize, "Found pallet {0}", tool.parentID);
            parentIDs.Add(tool.parentID.Value);
          }
        }

        // Each pallet region id removes the first matching reported region; the break after Remove
        // also stops the enumeration of the list that was just changed.
        foreach (int pId in parentIDs)
        {
          List<int> cIds = mDal.GetToolRegions(pId);
          foreach (int cId in cIds)
          {
            foreach (CameraROIData data in mCameraData)
            {
              if (cId == data.cameraID)
              {
                mCameraData.Remove(data);
                Log.Write(Log.Type.Initialize, "Removed pallet region {0} from camera data", cId);
                break;
              }
            }
          }
        }
      }

      // Old signatures are deleted here only for full-drawer rounds whose signatures were not
      // already cleared; after the delete the empty flag stays set, so later rounds in the same
      // session insert without deleting again.
      if (!mEmptyPresentSigs && StateMachine.CurrentState == TrainingStates.StoringPresentSignatures)
      {
        // we need to delete the present sigs from the DB before storing the new
        // versions.  Why?  Because there was at least one tool in the drawer under training.
        // and we didn't delete signatures during the first storage phase (before the foam file
        // was processed)
        Log.Write("Deleting present signatures from dB since they were not erased by first training phase");
        mDeletingSignatures = true;  // foam file changes require waiting for delete response

        try
        {
          mDal.DeletePresentSignaturesForDrawer(mDrawer);
          mDal.UpdateDrawerTrained(mDrawer, DrawerTrainedElement.HasPresentSigs, false, -1);
        }
        catch (Exception ex)
        {
          Log.Write(Log.Type.Full, "Barfed trying to delete/update dB ProcessCameraData: {0}", ex);
          mFailureMsg = GUIStrings.DatabaseFailure + ex;
          StateMachine.Process(TrainingEvents.TrainingError);
          return;
        }

        mEmptyPresentSigs = true;
        mDeletingSignatures = false;
        Log.Write("Finished deleting present signatures from dB");
      }
      else if (!mEmptyAbsentSigs && StateMachine.CurrentState == TrainingStates.StoringAbsentSignatures)
      {
        // we need to delete the absent sigs from the DB before storing the new
        // versions.  Why?  Because there was at least one tool in the drawer under training.
        // and we didn't delete signatures after the drawer was opened the first time (all the tools
        // removal state)
        Log.Write("Deleting absent signatures from dB since they were not erased by first training phase");
        mDeletingSignatures = true;  // training for absent sigs will require defining new tool/tool_region

        try
        {
          mDal.DeleteAbsentSignaturesForDrawer(mDrawer);
          mDal.UpdateDrawerTrained(mDrawer, DrawerTrainedElement.HasAbsentSigs, false, -1);
        }
        catch (Exception ex)
        {
          Log.Write(Log.Type.Full, "Barfed trying to delete/update dB ProcessCameraData: {0}", ex);
          mFailureMsg = GUIStrings.DatabaseFailure + ex;
          StateMachine.Process(TrainingEvents.DatabaseError);
          return;
        }
        mEmptyAbsentSigs = true;
        mDeletingSignatures = false;
        Log.Write("Finished deleting absent signatures from dB");
      }

      // process the ROI data that we got from the camera and
      // store it in the DB
      foreach (var camData in mCameraData)
      {
        try
        {
          if (StateMachine.CurrentState == TrainingStates.StoringAbsentSignatures) mDal.InsertSignature(camData, SignatureType.Absent);
          else if (StateMachine.CurrentState == TrainingStates.StoringPresentSignatures)
          {
            // The round counter selects the signature kind: the first full present round after
            // Idle stores PresentA, the second PresentW, the third PresentB; round 0 or round 4
            // and above store plain Present.
            switch (mCurrentPresentSig)
            {
              case 1: mDal.InsertSignature(camData, SignatureType.PresentA); break;
              case 2: mDal.InsertSignature(camData, SignatureType.PresentW); break;
              case 3: mDal.InsertSignature(camData, SignatureType.PresentB); break;
              default: mDal.InsertSignature(camData, SignatureType.Present); break;
            }
          }
          else if (StateMachine.CurrentState == TrainingStates.StoringSelectedToolsPresentSignatures)
          {
            // For a selected-tools present round the counter is not incremented on entry, so
            // starting from Idle with the counter at 0 stores plain Present.
            foreach (var cameraID in selectedCameraIDs)
            {
              if (cameraID == camData.cameraID)
              {
                switch (mCurrentPresentSig)
                {
                  case 1: mDal.InsertSignature(camData, SignatureType.PresentA); break;
                  case 2: mDal.InsertSignature(camData, SignatureType.PresentW); break;
                  case 3: mDal.InsertSignature(camData, SignatureType.PresentB); break;
                  default: mDal.InsertSignature(camData, SignatureType.Present); break;
                }
                break;
              }
            }
          }
          else if (StateMachine.CurrentState == TrainingStates.StoringSelectedToolsAbsentSignatures)
          {
            foreach (int cameraId in selectedCameraIDs)
            {
              if (cameraId == camData.cameraID)
              {
                mDal.InsertSignature(camData, SignatureType.Absent);
                break;
              }
            }
          }
        }
        catch (Exception ex)
        {
          Log.Write(Log.Type.Full, "Barfed trying to access db connection onEnterProcessingROIs: {0}", ex);
          mFailureMsg = GUIStrings.DatabaseFailure + ex;
          StateMachine.Process(TrainingEvents.TrainingError);
          return;
        }
      }

      // Every storing state moves on after a set is stored: absent rounds to
      // RequestingReplaceTools, present rounds to CheckingIfWrongToolImageNeeded.
      if (StateMachine.CurrentState == TrainingStates.StoringAbsentSignatures ||
          StateMachine.CurrentState == TrainingStates.StoringPresentSignatures ||
          StateMachine.CurrentState == TrainingStates.StoringSelectedToolsAbsentSignatures ||
          StateMachine.CurrentState == TrainingStates.StoringSelectedToolsPresentSignatures)
      {
        StateMachine.Process(TrainingEvents.ReceivedSignatures);
      }
      mCamerasReported = 0;
      mCameraData.Clear();
    }

    /// <summary>
    /// Tracks which drawer was opened and, after a close in one of the three waiting states,
    /// decides whether the close counts as a good scan of the target drawer.
    /// </summary>
    private void OnMediatorBoxStateUpdated(BoxState state, DrawerClosedStatus status)
    {
      // Any new box state cancels a good-close decision still pending from an earlier close.
      mBadCloseTimer.Stop();
      if (state != BoxState.DrawersClosed)
      {
        // A non-closed state value is taken as the number of the drawer that was opened.
        mLastDrawerOpened = (int)state;
      }
      else
      {
        // wait until a drawer is closed to determine if the correct drawer is closed with the correct
        // sequence of sigs
        if (StateMachine.CurrentState == TrainingStates.CollectingSilhouetteTunerImage
                || StateMachine.CurrentState == TrainingStates.RetryLockBoxForWrongToolImage
                || StateMachine.CurrentState == TrainingStates.RetrySetHalfRes)
        {
          // make sure the opened drawer is the desired drawer but since this event could come
          // from a badly scanned open/close, we need to send bad drawer notice first and then
          // disambiguate
          if (mDrawer != mLastDrawerOpened)
          {
            string descr = string.Format("{0} {1} {2}.", GUIStrings.WrongDrawer, GUIStrings.CameraRescanDrawer, mDrawer);
            mMediator.ReportSystemError(ReturnValue.WrongLocation, descr);
          }
          else if (status != DrawerClosedStatus.Good)
          {
            string descr = string.Format("{0} {1} {2}.", GUIStrings.IncompleteScan, GUIStrings.CameraRescanDrawer, mDrawer);
            mMediator.ReportSystemError(ReturnValue.PartialROIReported, descr);
          }
          else
          {
            // A good close of the right drawer is not accepted at once: if no bad-drawer report
            // stops the timer within 1.5 s, OnBadCloseTimerElapsed raises
            // TargetDrawerClosedGoodScan.
            mBadCloseTimer.Start();
          }
        }
      }
    }

    /// <summary>
    /// Handles a bad scan report: for the target drawer it asks for a rescan, and during full
    /// absent or present rounds a bad close of another drawer is reported as the wrong drawer.
    /// </summary>
    private void OnMediatorBadDrawerClosed(ReturnValue returnValue, string description, int drawer, bool trainingMode)
    {
      // Stopping the timer here is what turns a pending good close into a rejected one.
      mBadCloseTimer.Stop();
      // only process drawer close message when we are collecting images
      // the atc will posts a message to the user for each non-training ROI
      // ignore drawer close messages when not actually closing the desired
      // drawer
      if (drawer == mDrawer && StateMachine.CurrentState != TrainingStates.Idle)
      {
        Log.Write("Got a bad drawer scan of the target drawer during training");
        string descr = string.Format("{0} {1} {2}.", GUIStrings.CameraBadDrawerScan, GUIStrings.CameraRescanDrawer, mDrawer);
        mMediator.ReportSystemError(ReturnValue.PartialROIReported, descr);
      }
      else if (StateMachine.CurrentState == TrainingStates.StoringAbsentSignatures ||
               StateMachine.CurrentState == TrainingStates.StoringPresentSignatures)
      {
        string descr = string.Format("{0} {1} {2}.", GUIStrings.WrongDrawer, GUIStrings.CameraRescanDrawer, mDrawer);
        mMediator.ReportSystemError(ReturnValue.WrongLocation, descr);
      }
    }

    #endregion

    #region State Machine

    /// <summary>
    /// Rebuilds the drawer's tools and regions from the aligned foam file and fills mFoamRois,
    /// mNotches and mHoles. With new foam, all tools are removed and persisted pocket data is
    /// restored by matching tool ids; with existing foam, only regions are removed and existing
    /// tools are kept. Parent links are written after the whole file is read, and FoamFileProcessed
    /// then starts the ROI loop.
    /// </summary>
    private void ProcessFoamFile(string fileName, int drawer, bool newFoam)
    {
      // set up name-based machine coordinate StringBuilder for ParseFoam
      var sb = new StringBuilder();

      var srcFidList = new List<XY>();
      // Region ids restart at zero for each pass, so a drawer's ids run from (drawer - 1) * 4000
      // upward.
      mCameraId = 0;
      // set up persisted tools for repairing foam file pockets
      List<PersistedToolData> persistedTools;

      mMediator.UpdateTrainingStatus(GUIStrings.ProcessToolData);

      try
      {
        // reset room for new foam file
        mDal.UpdateDrawerTrained(drawer, DrawerTrainedElement.HasDrawerRois, false, -1);
        mDal.UpdateDrawerTrained(drawer, DrawerTrainedElement.HasAbsentSigs, false, -1);
        mDal.UpdateDrawerTrained(drawer, DrawerTrainedElement.HasPresentSigs, false, -1);

        if (newFoam)
        {
          persistedTools = mDal.GetPersistedToolData(drawer);
          // Persisted pocket data is matched against the tool ids of the new file's silhouettes
          // and pallets before the old tools are removed.
          PocketFixer.FixPersistedPocketData(persistedTools, mParsedFoamFile.FoamItems.Where(f => f.type == FoamObject.Silhouette || f.type == FoamObject.Pallet)
                                                                                       .Select(fi => FoamFileSupport.ConvertFoamPositionToToolId(fi.position, drawer)).ToList());

          if (mDal.RemoveAllToolsInDrawer(drawer) == false)
          {
            throw new Exception("Database failed to remove all tools in drawer");
          }

          // this is a straight db sanity test - shouldn't be anything here to remove above!
          var remainingTools = mDal.PocketCountForDrawer(drawer);

          if (remainingTools > 0)
          {
            Log.Write(Log.Type.Full, "PcP: ALERT!  {0} tools did not get deleted from DB!", remainingTools);
          }
        }
        else
        {
          persistedTools = new List<PersistedToolData>();
          if (mDal.RemoveAllToolRegionsInDrawer(drawer) == false)
          {
            throw new Exception("Database failed to remove all tool regions in drawer");
          }
        }

        // The drawer has just been cleared, so later storing states can insert signatures without
        // a delete step.
        mEmptyPresentSigs = true;
        mEmptyAbsentSigs = true;

        Encoding fileEncoding = FileEncoding.GetFileEncoding(fileName);
        using (var file = new StreamReader(File.OpenRead(fileName), fileEncoding, true))
        {
          string line = file.ReadLine();

          // NOTE: THIS ROUTINE SHOULD BE EQUAL IN TERMS OF PROCESSING TO THE FOAM ALIGNER!!!!!!!!!!

          while (line != null)
          {
            // Each entry starts with a keyword line; the first word is the entry kind and the rest
            // of the line is its name.
            string[] fields = line.Split(new[] { ' ' }, 2);
            if (("Silhouette" == fields[0]) || ("Pallet" == fields[0]))
            {
              var foamData = new FoamFileData();
              // Entries with these four names are read past without creating a tool; only their
              // keyword line is consumed here.
              if ((fields[1] != "EE-LEFT1056") && (fields[1] != "EE-RIGHT1056") && (fields[1] != "EE-CAL MASTER 1056") && (fields[1] != "EE-CAL 1056"))
              {
                #region Process Silhouette or Pallet - work with a copy since parser messes with data...

                var toolName = fields[1];

                #region Read ROI Data

                // The line after the keyword is skipped, and the next line is split on hyphens,
                // falling back to spaces when no hyphen is present.
                file.ReadLine();
                line = file.ReadLine();

                // split data into container for position
                if (line != null) fields = line.Split('-');

                // if there is a space instead of a hypen... :-(
                if (fields.Length < 2) fields = line.Split(' ');

                // expose location data for db calc

                int position;
                // Only drawers 1 to 14 are accepted; any other number reports an illegal drawer
                // and leaves the read loop.
                if ((drawer < 1) || (drawer > 14))
                {
                  string descr = string.Format("{0} : {1}", GUIStrings.IllegalDrawer, drawer);
                  Log.Write(Log.Type.Full, descr);
                  mMediator.ReportSystemError(ReturnValue.NoFile, descr);
                  break;
                }
                else
                {
                  line = file.ReadLine();
                  if (line != null) fields = line.Split('-');
                  // The position is the second hyphen-separated field of this line and feeds the
                  // tool id conversion.
                  position = int.Parse(fields[1]);
                }

                // this is an issue with re-originating... dealt with via sb.
                line = file.ReadLine();
                int parentPos;
                if (line.StartsWith("PARENT_POSITION"))
                {
                  if (line != null) fields = line.Split('-');
                  parentPos = int.Parse(fields[1]);
                  sb.Remove(0, sb.Length);
                  // The parent reference is the drawer number followed by the parent position:
                  // drawer 3 with parent position 12 gives "312", later parsed as the integer 312.
                  sb.Append(drawer);
                  sb.Append(parentPos);
                  //We need another line since there was an explicit parent position!
                  line = file.ReadLine();
                }
                else
                {
                  // An empty builder marks a tool without a parent, so no parent link is recorded
                  // for it.
                  sb.Remove(0, sb.Length);
                }

                if (line != null) fields = line.Split(new[] { ' ' }, 2);
                // The display name is everything after the first space of this line.
                string displayName = fields[1];

                foamData.toolId = FoamFileSupport.ConvertFoamPositionToToolId(position, drawer);

                ParseRoiInfo(file, foamData.toolData);

                #endregion

                #region Perform Database Entry for this Tool

                // With new foam the drawer's tools were just removed, so an id that still exists
                // is reported as a duplicate and the read loop ends.
                if (mDal.DoesToolIDExist(foamData.toolId) && newFoam)
                {
                  string descr = string.Format("{0} {1}:{2}", GUIStrings.DuplicateToolID, toolName, foamData.toolId);
                  Log.Write(Log.Type.Full, descr);
                  mMediator.ReportSystemError(ReturnValue.NoFile, descr);
                  break;
                }

                // the tool id is the unique identifier for a pocket

                // this is a semi-persisted pocket blown away with new foam
                PersistedToolData pocket = persistedTools.FirstOrDefault(temp => temp.ToolId == foamData.toolId);
                // With new foam, a pocket whose id matches persisted data gets its saved metadata
                // restored instead of being inserted fresh.
                if (pocket != null && pocket.ToolId == foamData.toolId && newFoam)
                {
                  // we need to restore pocket metadata and insert the tool again
                  Log.Write("Debug- inserting PERSISTED TOOL! {0} {1} {2} {3}", foamData.toolId, pocket.Name, drawer, pocket.PartNumber);


                  mDal.RestorePersistedToolData(drawer, pocket);

                  // record our changed fid - maybe subsequent new tools will mess with parentid again
                  if (sb.Length > 0)
                  {
                    srcFidList.Add(new XY { x = foamData.toolId, y = int.Parse(sb.ToString()) });
                  }
                }

                // this is a first-time showing in a new drawer, with new or existing foam
                else if (newFoam || !mDal.DoesToolIDExist(foamData.toolId))
                {
                  Log.Write("Debug- inserting BRAND NEW TOOL! {0} {1} {2} {3}", foamData.toolId, displayName, drawer, toolName);
                  mDal.InsertTool(foamData.toolId, displayName, drawer, toolName);

                  // the drawer and parent position recorded in sb identify the pallet this tool belongs to
                  if (sb.Length > 0)
                  {
                    // our position is our tool id in db; our parentID is 0-filled result of sb
                    srcFidList.Add(new XY { x = foamData.toolId, y = int.Parse(sb.ToString()) });
                  }
                }


                #endregion

                // The region is queued for the ROI loop whichever database branch ran.
                mFoamRois.Add(foamData);

                #endregion
              }
            }
            else if (("Notch" == fields[0]) || ("Channel" == fields[0]))
            {
              // skip drawer name
              file.ReadLine();

              var foamData = new FoamFileData();

              ParseRoiInfo(file, foamData.toolData);

              // no db pre-work - mDal is single-table for ROI data at present
              mNotches.Add(foamData);
            }
            else if ("Hole" == fields[0])
            {
              var hole = new Hole();
              hole.holeName = fields[1];

              // skip drawer name
              file.ReadLine();
              ParseRoiInfo(file, hole);

              mHoles.Add(hole);
            }
            line = file.ReadLine();
          }
        }

        // Parent links are inserted only after every tool of the file exists in the database.
        foreach (var xy in srcFidList)
        {
          mDal.InsertToolParent(xy.x, xy.y);
        }
        // Counted before any chopping, so the trained tool count is the number of foam entries,
        // not the number of region pieces.
        mToolCount = mFoamRois.Count;

        mStateMachine.Process(TrainingEvents.FoamFileProcessed);
      }
      catch (Exception ex)
      {
        Log.Write(Log.Type.Full, "ToolTrainer was unable to open the the foam file and train the database: {0}", ex);
        mFailureMsg = string.Format("{0} {1}", GUIStrings.TrainerAborted, GUIStrings.TrainerFoamFileFailure);
        StateMachine.Process(TrainingEvents.TrainingError);
      }
    }

    /// <summary>
    /// Sends one tool region to the cameras. Whole regions are rasterised, trimmed to the minimum
    /// feature size, dilated and given halved coordinates; split pieces already carry images from
    /// the chop and skip this. AssignCamera then picks the primary camera, may queue further pieces
    /// and returns the overlapping cameras.
    /// </summary>
    private void ProcessRoi(FoamFileData roi)
    {
      var camSilImage = new SilImage();
      try
      {
        if (false == roi.splitROI)
        {
          camSilImage.SilDataToImage(roi, mPixelsPerPoint, mMediator.Configuration.ToolOffsetX, mMediator.Configuration.ToolOffsetY);
          camSilImage.ApplyMinimumFeatureSizeToImage(roi);
          camSilImage.DilateImage(roi, mMediator.Configuration.InnerDilation, mMediator.Configuration.OuterDilation);
          // Coordinates are stored at half scale: an upper-left of 400,300 with size 120 by 80 is
          // stored as 200,150 with size 60 by 40.
          mDal.InsertROICoordinates(roi.toolId, roi.toolData.upperLeft.pointX / 2, roi.toolData.upperLeft.pointY / 2,
                                                  roi.toolData.width / 2, roi.toolData.height / 2);
        }

        List<int> inFovCameras = AssignCamera(roi, mDrawer, mFidSpacingInPixels);

        // now process the image
        int silCount = camSilImage.ImageToSilData(roi, mDrawer);
        // A region with no pixels is dropped from the database and skipped through an immediate
        // CameraSuccess, which re-enters ProcessingRois for the next region.
        if (silCount > 0)
        {
          mDal.UpdatePixelCount(roi.camerID, silCount);
          mCamerasReported = 0;
          // Acknowledgements expected are the primary camera plus each overlap camera, counted in
          // OnMediatorCameraResponded.
          mCamerasGettingRoi = inFovCameras.Count + 1;
          // send the ROI to the intended camera
          mMediator.SendToolROI(roi.camera, roi);

          // now, send to the camera that sees the overlap
          roi.camerID = 0xFFFF;

          // The id is replaced before these sends, so only the primary camera receives the
          // region's database id.
          foreach (int index in inFovCameras)
          {
            mMediator.SendToolROI(index, roi);
          }
        }
        else
        {
          mDal.DeleteToolRegion(roi.camerID);
          StateMachine.Process(TrainingEvents.CameraSuccess);
        }
      }
      catch (Exception ex)
      {
        Log.Write(Log.Type.Full, "ToolTrainer failed to properly process ROI {0}: {1}", roi.toolId, ex);
        mFailureMsg = string.Format("{0} {1}", GUIStrings.TrainerAborted, GUIStrings.RoiProcessFailure);
        StateMachine.Process(TrainingEvents.TrainingError);
      }
    }

    /// <summary>
    /// Sends one notch region to every camera that has it in view, after rasterising and dilating
    /// it. Notches get no database entry and are never split; a notch with no pixels is skipped
    /// through an immediate CameraSuccess.
    /// </summary>
    private void ProcessNotch(FoamFileData notch)
    {
      var camSilImage = new SilImage();
      try
      {
        camSilImage.SilDataToImage(notch, mPixelsPerPoint, mMediator.Configuration.ToolOffsetX, mMediator.Configuration.ToolOffsetY);
        camSilImage.DilateImage(notch, mMediator.Configuration.InnerDilation, mMediator.Configuration.OuterDilation);
        var inFovCameras = FindCamerasInView(notch, mDrawer);

        notch.camerID = 0xFFFF;

        // Set before sending, so the camera acknowledgement handler knows how many answers
        // complete this notch.
        mNumNotchCameras = inFovCameras.Count;

        int silCount = camSilImage.ImageToSilData(notch, mDrawer);
        if (silCount > 0)
        {
          foreach (int cameraId in inFovCameras)
          {
            Log.Write("Sending Notch {0} to camera{1}", notch.toolId, cameraId);
            mMediator.SendToolROI(cameraId, notch);
          }
        }
        else
        {
          StateMachine.Process(TrainingEvents.CameraSuccess);
        }
      }
      catch (Exception ex)
      {
        Log.Write(Log.Type.Full, "ToolTrainer failed to properly process Notch {0}: {1}", notch.toolId, ex);
        mFailureMsg = string.Format("{0} {1}", GUIStrings.TrainerAborted, GUIStrings.NotchProcessFailure);
        StateMachine.Process(TrainingEvents.TrainingError);
      }
    }

    /// <summary>
    /// Reads one region from the foam file: a corner line, an inclusive lower-right corner line,
    /// then one strip line per row. Any parse error is logged and swallowed, leaving the region
    /// partly filled.
    /// </summary>
    private static void ParseRoiInfo(StreamReader reader, RoiData roi)
    {
      try
      {
        // upper left corner
        string[] data = reader.ReadLine().Split(' ');
        roi.upperLeft.pointX = short.Parse(data[1]);
        roi.upperLeft.pointY = short.Parse(data[2]);

        // widths and heights
        data = reader.ReadLine().Split(' ');
        // The corner is inclusive, so an upper-left of 100,50 with a lower-right of 199,89 gives
        // width 100 and height 40.
        roi.width = (short)(short.Parse(data[1]) - roi.upperLeft.pointX + 1);
        roi.height = (short)(short.Parse(data[2]) - roi.upperLeft.pointY + 1);

        // allocate rows for pixel strips
        roi.roiRows = new Row[roi.height];

        // read in the strips
        for (int row = 0; row < roi.height; row++)
        {
          // Each row line is the strip count followed by offset and length pairs: "2 10 5 30 4"
          // gives strips (10,5) and (30,4).
          data = reader.ReadLine().Split(' ');
          roi.roiRows[row].stripCount = short.Parse(data[0]);
          roi.roiRows[row].rowStrips = new PixelStrip[int.Parse(data[0])];
          for (int strip = 0; strip < int.Parse(data[0]); strip++)
          {
            roi.roiRows[row].rowStrips[strip].offset = short.Parse(data[2 * strip + 1]);
            roi.roiRows[row].rowStrips[strip].length = short.Parse(data[2 * strip + 2]);
          }
        }
      }
      catch (Exception ex)
      {
        Log.Write(Log.Type.Full, "Failed to parse ROI data from foam file: {0}", ex);
      }
    }

    /// <summary>
    /// Returns every camera whose calibrated canvas overlaps the notch horizontally, using the tool
    /// outline rather than the dilated outline.
    /// </summary>
    private List<int> FindCamerasInView(FoamFileData notch, int drawer)
    {
      var roi = new List<int>();

      int notchLeft = notch.toolData.upperLeft.pointX;
      int notchRight = notchLeft + notch.toolData.width;

      for (int camCount = 0; camCount < mMediator.NumCameras; camCount++)
      {
        int canvasLeft = mMediator.CameraCalDataArray[CameraOrder(camCount)].drawerCalData[drawer - 1].offsets[camCount] + 1;
        // Canvas edges: an offset of 0 and canvas width 1000 give left 1 and right 999. A notch
        // from 990 to 1010 overlaps because 1 < 1010 and 990 < 999.
        int canvasRight = canvasLeft + mMediator.CameraCalDataArray[CameraOrder(camCount)].drawerCalData[drawer - 1].canvasWidth - 1 - 1;
        if ((canvasLeft < notchRight) && (notchLeft < canvasRight))
        {
          roi.Add(CameraOrder(camCount));
        }
      }
      return roi;
    }

    /// <summary>
    /// Maps a camera loop index to a camera index; every index is returned unchanged.
    /// </summary>
    private static int CameraOrder(int index)
    {
      return index;
    }

    /// <summary>
    /// Chooses the primary camera for a region, chopping it when no single camera covers it or when
    /// it is too tall, stores the region in the database and returns the other cameras that overlap
    /// it.
    /// </summary>
    private List<int> AssignCamera(FoamFileData roi, int drawer, double fidSpacingInPixels)
    {
      var retCamList = new List<int>();

      // create an array of camera view data structures to work with
      var camData = new CameraViewData[mMediator.NumCameras];


      // initialize camera data arry with offsets that neglect the box coordinate system
      for (int i = 0; i < mMediator.NumCameras; i++)
      {
        // find the left-most point of each camera's field-of-view and the right most point
        camData[CameraOrder(i)].leftLimit = mMediator.CameraCalDataArray[CameraOrder(i)].drawerCalData[drawer - 1].offsets[i] + 1;
        // Example: offset 0 and canvas width 1000 give limits 1 and 999, and a center of (999 + 1
        // + 1) / 2 = 500.
        camData[CameraOrder(i)].rightLimit = camData[CameraOrder(i)].leftLimit + (mMediator.CameraCalDataArray[CameraOrder(i)].drawerCalData[drawer - 1].canvasWidth - 1 - 1);

        // find the center of each camera
        camData[CameraOrder(i)].center = (camData[CameraOrder(i)].rightLimit + camData[CameraOrder(i)].leftLimit + 1) / 2;

        // find the cut line between two cameras
        if (i > 0)
        {
          // The cut line between neighbours is the midpoint of their centers: centers 500 and 1300
          // give (1300 + 500 + 1) / 2 = 900, stored on the left camera.
          camData[CameraOrder(i - 1)].cutLine = (camData[CameraOrder(i)].center + camData[CameraOrder(i - 1)].center + 1) / 2;
        }
      }

      // determine which camera will be assigned to this ROI
      // 1st use left-right extremes to see if we need to split this ROI
      int roiLeft = roi.dilationData.upperLeft.pointX;
      int roiRight = roiLeft + roi.dilationData.width;

      int smallestDistance = 10000000;
      roi.camera = -1;
      for (int i = 0; i < mMediator.NumCameras; i++)
      {
        // A camera qualifies only if it holds the whole dilated region; of those, the one whose
        // center is nearest the region's midpoint wins.
        if ((roiLeft >= camData[i].leftLimit) && (roiRight < camData[i].rightLimit))
        {
          // Example: a region from 820 to 900 has midpoint (820 + 900 + 1) / 2 = 860; centers at
          // 500 and 1300 are 360 and 440 away, so the first camera wins.
          int distance = Math.Abs((roiLeft + roiRight + 1) / 2 - camData[i].center);
          if (distance < smallestDistance)
          {
            roi.camera = i;
            smallestDistance = distance;
          }
        }
      }

      // No camera holds the whole region, so it is split at a cut line and the remainder is queued
      // as a new piece.
      if (roi.camera < 0)
      {
        Log.Write("Tool {0} needs to be chopped.", roi.toolId);
        ChopToolIntoRegions(roi, camData);
      }

      // only work on half-res data!!! :)
      var twoInchMaxPixellage = (int)(5.644444444444444 * fidSpacingInPixels);
      // The limit scales with fiducial spacing: with a spacing of 100 pixels it is (int)564.44 =
      // 564, and anything taller is cut into a first piece here plus a queued remainder.
      if (roi.dilationData.height > twoInchMaxPixellage)
      {
        ChopToolVertically(roi, twoInchMaxPixellage);
      }

      // now that we have a camera assigned for this ROI give it a unique
      // id and store the data in the db
      roi.camerID = (drawer - 1) * DRAWEROFFSET + mCameraId++;
      try
      {
        mDal.InsertToolRegion(roi.camerID, roi.camera, roi.toolId);
        Log.Write("Tool {0} was assigned to camera {1}.", roi.toolId, roi.camera);
      }
      catch (Exception ex)
      {
        mFailureMsg = string.Format("{0} {1}", GUIStrings.TrainerAborted, GUIStrings.RoiDbInsertFailure);
        Log.Write(Log.Type.Full, "Error inserting tool region into DB. {0}", ex);
        StateMachine.Process(TrainingEvents.TrainingError);
      }

      // Edges are re-read because chopping may have narrowed the dilated region.
      roiLeft = roi.dilationData.upperLeft.pointX;
      roiRight = roiLeft + roi.dilationData.width;

      // Overlap cameras are every camera other than the primary whose limits overlap the dilated
      // region; these receive the region with the shared id in ProcessRoi.
      for (int camCount = 0; camCount < mMediator.NumCameras; camCount++)
      {
        if ((camData[camCount].leftLimit < roiRight) &&
                (roiLeft < camData[camCount].rightLimit) &&
                roi.camera != camCount)
        {
          retCamList.Add(camCount);
        }
      }

      return retCamList;
    }

    /// <summary>
    /// Splits a region that no single camera holds at the cut line of the first camera pair whose
    /// left camera can see its start. The left part stays in roi and the right part is appended to
    /// mFoamRois as a split piece with the same tool id, to be assigned again later.
    /// </summary>
    private void ChopToolIntoRegions(FoamFileData roi, CameraViewData[] camData)
    {
      var firstRoi = new RoiData();
      var firstDilation = new RoiData();
      var secondFoamData = new FoamFileData();
      for (int camCount = 0; camCount < mMediator.NumCameras - 1; camCount++)
      {
        // The region must start left of this camera's cut line and before the next camera's view
        // begins, so this is the leftmost camera that can own its start.
        if ((roi.dilationData.upperLeft.pointX < camData[CameraOrder(camCount)].cutLine) &&
            (roi.dilationData.upperLeft.pointX < camData[CameraOrder(camCount + 1)].leftLimit))
        {
          // if we get here tool lies between camCount and camCount+1
          roi.camera = CameraOrder(camCount);
          // The tool outline ends before the cut line, so only the dilation crosses it; the right
          // piece gets an empty tool outline at the cut line.
          if ((roi.toolData.upperLeft.pointX + roi.toolData.width) < camData[CameraOrder(camCount)].cutLine)
          {
            // if we get here the ROI is in the field of view of two cameras
            // but actually does not cross the FOV of another camera!
            secondFoamData.toolData.upperLeft.pointX = (short)camData[CameraOrder(camCount)].cutLine;
            secondFoamData.toolData.upperLeft.pointY = roi.toolData.upperLeft.pointY;
            secondFoamData.toolData.height = roi.toolData.height;
            secondFoamData.toolData.width = 0;
            secondFoamData.toolData.roiImage = null;
          }
          else if ((roi.toolData.upperLeft.pointX) > camData[CameraOrder(camCount)].cutLine)
          {
            // if we get here then our current data is in the next camera's FOV
            secondFoamData.toolData = roi.toolData;
            firstRoi.upperLeft.pointX = roi.toolData.upperLeft.pointX;
            firstRoi.upperLeft.pointY = roi.toolData.upperLeft.pointY;
            firstRoi.height = roi.toolData.height;
            firstRoi.width = 0;
            firstRoi.roiImage = null;
            roi.toolData = firstRoi;
          }
          else
          {
            // The outline spans the cut line, so it is split there: an outline starting at 850
            // with width 200 and a cut at 900 leaves 50 columns on the left and 150 on the right.
            firstRoi.upperLeft.pointX = roi.toolData.upperLeft.pointX;
            firstRoi.upperLeft.pointY = roi.toolData.upperLeft.pointY;
            firstRoi.height = roi.toolData.height;
            firstRoi.width = (short)(camData[CameraOrder(camCount)].cutLine - roi.toolData.upperLeft.pointX);
            secondFoamData.toolData.upperLeft.pointX = (short)camData[CameraOrder(camCount)].cutLine;
            secondFoamData.toolData.upperLeft.pointY = roi.toolData.upperLeft.pointY;
            secondFoamData.toolData.height = roi.toolData.height;
            secondFoamData.toolData.width = (short)(roi.toolData.width - firstRoi.width);

            ImageFileSupport.SplitSilImage(roi.toolData, camData[CameraOrder(camCount)].cutLine, out firstRoi.roiImage, out secondFoamData.toolData.roiImage);
            roi.toolData = firstRoi;
          }
          // The dilated outline is always split at the cut line, whichever case applied to the
          // tool outline.
          firstDilation.upperLeft.pointX = roi.dilationData.upperLeft.pointX;
          firstDilation.upperLeft.pointY = roi.dilationData.upperLeft.pointY;
          firstDilation.height = roi.dilationData.height;
          firstDilation.width = (short)(camData[CameraOrder(camCount)].cutLine - roi.dilationData.upperLeft.pointX);
          secondFoamData.toolId = roi.toolId;
          secondFoamData.splitROI = true;
          secondFoamData.dilationData.upperLeft.pointX = (short)camData[CameraOrder(camCount)].cutLine;
          secondFoamData.dilationData.upperLeft.pointY = roi.dilationData.upperLeft.pointY;
          secondFoamData.dilationData.height = roi.dilationData.height;
          secondFoamData.dilationData.width = (short)(roi.dilationData.width - firstDilation.width);
          ImageFileSupport.SplitSilImage(roi.dilationData, camData[CameraOrder(camCount)].cutLine, out firstDilation.roiImage, out secondFoamData.dilationData.roiImage);
          roi.dilationData = firstDilation;
          mFoamRois.Add(secondFoamData);
          break;
        }
      }
    }

    /// <summary>
    /// Cuts a too-tall region into a first piece of equal-share height and a remainder appended to
    /// mFoamRois. The remainder is assigned again later and cut again while it stays above the
    /// limit.
    /// </summary>
    private void ChopToolVertically(FoamFileData roi, int maxHeight)
    {
      var firstRoi = new RoiData();
      var firstDilation = new RoiData();
      var secondFoamData = new FoamFileData();

      // This is the ceiling of height over limit: 1300 over 564 gives 2 with a remainder of 172,
      // so 3 pieces, and each share is 1300 / 3 = 433.
      int f = roi.dilationData.height / maxHeight;
      if ((roi.dilationData.height % maxHeight) > 0)
      {
        f++;
      }
      int assignedHeight = roi.dilationData.height / (f);

      // set up for "base" piece (first tool)
      firstRoi.upperLeft.pointX = roi.toolData.upperLeft.pointX;
      firstRoi.upperLeft.pointY = roi.toolData.upperLeft.pointY;
      firstRoi.width = roi.toolData.width;
      // The tool outline may start below the dilation, so its first height is the share minus that
      // gap: a tool top 10 rows below the dilation top keeps 423 rows.
      firstRoi.height = (short)(assignedHeight - (firstRoi.upperLeft.pointY - roi.dilationData.upperLeft.pointY));

      // set up for "trailing" piece
      secondFoamData.toolData.upperLeft.pointX = roi.toolData.upperLeft.pointX;
      secondFoamData.toolData.upperLeft.pointY = (short)(roi.dilationData.upperLeft.pointY + assignedHeight);
      secondFoamData.toolData.width = roi.toolData.width;
      secondFoamData.toolData.height = (short)(roi.toolData.height - firstRoi.height);
      ImageFileSupport.SplitSilImageVertically(roi.toolData, firstRoi.height, out firstRoi.roiImage, out secondFoamData.toolData.roiImage);
      roi.toolData = firstRoi;

      // dilation set-up
      firstDilation.upperLeft.pointX = roi.dilationData.upperLeft.pointX;
      firstDilation.upperLeft.pointY = roi.dilationData.upperLeft.pointY;
      firstDilation.width = roi.dilationData.width;
      firstDilation.height = (short)assignedHeight;

      // set that up now too!
      secondFoamData.dilationData.upperLeft.pointX = roi.dilationData.upperLeft.pointX;
      secondFoamData.dilationData.upperLeft.pointY = secondFoamData.toolData.upperLeft.pointY;
      secondFoamData.dilationData.width = roi.dilationData.width;
      // The remainder here is 1300 - 433 = 867; when it is processed again, 867 is over 564,
      // giving 2 pieces of share 433 and a last piece of 434.
      secondFoamData.dilationData.height = (short)(roi.dilationData.height - assignedHeight);
      ImageFileSupport.SplitSilImageVertically(roi.dilationData, assignedHeight, out firstDilation.roiImage, out secondFoamData.dilationData.roiImage);
      roi.dilationData = firstDilation;

      // admin stuff
      secondFoamData.toolId = roi.toolId;
      secondFoamData.splitROI = true;

      // append new piece
      mFoamRois.Add(secondFoamData);
    }

    /// <summary>
    /// Builds the training state machine once, guarded by the null check. Full training runs
    /// CheckForNewFoam, resolution setup, image capture and lock, alignment, manual mode, camera
    /// preparation, foam file, regions, notches, DONE transaction and production mode. It then
    /// waits in RequestingRemoveTools or RequestingReplaceTools for GUI signature requests.
    /// Failures lead to FailureRecovery, which returns to Idle after an optional options restore.
    /// </summary>
    private void CreateStateMachine()
    {
      if (null == mStateMachine)
      {
        mStateMachine = new StateMachine<TrainingStates, TrainingEvents, ToolTrainer>(TrainingStates.Idle, this);

        mStateMachine.SetStateEntryHandler(TrainingStates.Idle, OnEnterIdleState);
        mStateMachine.SetStateEntryHandler(TrainingStates.SettingFullResolution, OnEnterSettingFullResolutionState);
        mStateMachine.SetStateEntryHandler(TrainingStates.SettingHalfResolution, OnEnterSettingHalfResolutionState);
        mStateMachine.SetStateEntryHandler(TrainingStates.CollectingSilhouetteTunerImage, OnEnterCollectingSilhouetteTuneImage);
        mStateMachine.SetStateEntryHandler(TrainingStates.SilhouetteTuning, OnEnterSilhouetteTuneState);
        mStateMachine.SetStateEntryHandler(TrainingStates.SettingManualMode, OnEnterSettingManualModeState);
        mStateMachine.SetStateEntryHandler(TrainingStates.PreparingCameras, OnEnterPreparingCamerasState);
        mStateMachine.SetStateEntryHandler(TrainingStates.ProcessingFoamFile, OnEnterProcessingFoamFileState);
        mStateMachine.SetStateEntryHandler(TrainingStates.ProcessingRois, OnEnterProcessingRoIs);
        mStateMachine.SetStateEntryHandler(TrainingStates.ProcessingNotches, OnEnterProcessingNotches);
        mStateMachine.SetStateEntryHandler(TrainingStates.TellingCamerasDone, OnEnterTellingCamerasDone);
        mStateMachine.SetStateEntryHandler(TrainingStates.LockingBoxForFullRes, OnEnterLockingBox);
        // Both lock states share one entry handler; OnBoxClosedTimerElapsed tells them apart by
        // the current state when choosing the system mode.
        mStateMachine.SetStateEntryHandler(TrainingStates.LockingBoxForWrongToolImage, OnEnterLockingBox);
        mStateMachine.SetStateEntryHandler(TrainingStates.StoringSilhouetteTunerImage, OnEnterStoringSilhouetteTunerImage);
        mStateMachine.SetStateEntryHandler(TrainingStates.SettingProductionMode, OnEnterSettingProductionModeState);
        mStateMachine.SetStateEntryHandler(TrainingStates.RequestingRemoveTools, OnEnterRequestingRemoveToolsState);
        mStateMachine.SetStateEntryHandler(TrainingStates.StoringAbsentSignatures, OnEnterStoringAbsentSignaturesState);
        mStateMachine.SetStateEntryHandler(TrainingStates.StoringSelectedToolsAbsentSignatures, OnEnterStoringSelectedToolsAbsentSignaturesState);
        mStateMachine.SetStateEntryHandler(TrainingStates.RequestingReplaceTools, OnEnterRequestingReplaceToolsState);
        mStateMachine.SetStateEntryHandler(TrainingStates.StoringPresentSignatures, OnEnterStoringPresentSignaturesState);
        mStateMachine.SetStateEntryHandler(TrainingStates.StoringSelectedToolsPresentSignatures, OnEnterStoringSelectedToolsPresentSignaturesState);
        mStateMachine.SetStateEntryHandler(TrainingStates.SavingDrawerImage, OnEnterSavingDrawerImage);
        mStateMachine.SetStateEntryHandler(TrainingStates.RestoringImageOptions, OnEnterRestoringImageOptionsState);
        mStateMachine.SetStateEntryHandler(TrainingStates.UnlockingBoxAfterRois, OnEnterUnlockingBoxState);
        mStateMachine.SetStateEntryHandler(TrainingStates.UnlockingBoxAfterWrongToolImage, OnEnterUnlockingBoxState);
        mStateMachine.SetStateEntryHandler(TrainingStates.AreWeDone, OnEnterAreWeDoneState);
        mStateMachine.SetStateEntryHandler(TrainingStates.DecideNextPhase, OnEnterDecideNextPhase);
        mStateMachine.SetStateEntryHandler(TrainingStates.CheckingIfWrongToolImageNeeded, OnEnterCheckingIfWrongToolImageNeeded);
        mStateMachine.SetStateEntryHandler(TrainingStates.RestoreImageOptions1, OnEnterRestoreImageOptions1);
        mStateMachine.SetStateEntryHandler(TrainingStates.FailureRecovery, OnEnterFailureRecovery);
        mStateMachine.SetStateEntryHandler(TrainingStates.CheckForNewFoam, OnEnterCheckForNewFoam);

        // Full drawer training can only start from Idle.
        mStateMachine.AddTransition(TrainingStates.Idle, TrainingStates.CheckForNewFoam, TrainingEvents.TrainDrawerRequest);

        mStateMachine.AddTransition(TrainingStates.CheckForNewFoam, TrainingStates.SettingFullResolution, TrainingEvents.FoamDecisionMade);
        mStateMachine.AddTransition(TrainingStates.CheckForNewFoam, TrainingStates.FailureRecovery, TrainingEvents.UserCancel);
        mStateMachine.AddTransition(TrainingStates.CheckForNewFoam, TrainingStates.FailureRecovery, TrainingEvents.TrainingError);
        mStateMachine.AddTransition(TrainingStates.CheckForNewFoam, TrainingStates.FailureRecovery, TrainingEvents.PcbLockFailure);

        mStateMachine.AddTransition(TrainingStates.SettingFullResolution, TrainingStates.CollectingSilhouetteTunerImage, TrainingEvents.MaintCommandSuccess);
        mStateMachine.AddTransition(TrainingStates.SettingFullResolution, TrainingStates.FailureRecovery, TrainingEvents.MaintCommandFailed);
        mStateMachine.AddTransition(TrainingStates.SettingFullResolution, TrainingStates.FailureRecovery, TrainingEvents.PcbLockFailure);
        mStateMachine.AddTransition(TrainingStates.SettingFullResolution, TrainingStates.FailureRecovery, TrainingEvents.TrainingError);
        mStateMachine.AddTransition(TrainingStates.SettingFullResolution, TrainingStates.FailureRecovery, TrainingEvents.UserCancel);

        // Only reached after a good close of the target drawer, raised by OnBadCloseTimerElapsed.
        mStateMachine.AddTransition(TrainingStates.CollectingSilhouetteTunerImage, TrainingStates.LockingBoxForFullRes, TrainingEvents.TargetDrawerClosedGoodScan);
        mStateMachine.AddTransition(TrainingStates.CollectingSilhouetteTunerImage, TrainingStates.FailureRecovery, TrainingEvents.PcbLockFailure);
        mStateMachine.AddTransition(TrainingStates.CollectingSilhouetteTunerImage, TrainingStates.FailureRecovery, TrainingEvents.UserCancel);

        mStateMachine.AddTransition(TrainingStates.LockingBoxForFullRes, TrainingStates.StoringSilhouetteTunerImage, TrainingEvents.PcbSuccess);
        // A PCB error while locking sends the user back to opening and closing the drawer instead
        // of failing.
        mStateMachine.AddTransition(TrainingStates.LockingBoxForFullRes, TrainingStates.CollectingSilhouetteTunerImage, TrainingEvents.PcbError);
        mStateMachine.AddTransition(TrainingStates.LockingBoxForFullRes, TrainingStates.FailureRecovery, TrainingEvents.PcbLockFailure);
        mStateMachine.AddTransition(TrainingStates.LockingBoxForFullRes, TrainingStates.FailureRecovery, TrainingEvents.UserCancel);

        mStateMachine.AddTransition(TrainingStates.StoringSilhouetteTunerImage, TrainingStates.RestoreImageOptions1, TrainingEvents.SilhouetteTuningImageSaved);
        mStateMachine.AddTransition(TrainingStates.StoringSilhouetteTunerImage, TrainingStates.FailureRecovery, TrainingEvents.PcbLockFailure);
        mStateMachine.AddTransition(TrainingStates.StoringSilhouetteTunerImage, TrainingStates.FailureRecovery, TrainingEvents.UserCancel);

        mStateMachine.AddTransition(TrainingStates.RestoreImageOptions1, TrainingStates.SilhouetteTuning, TrainingEvents.MaintCommandSuccess);
        mStateMachine.AddTransition(TrainingStates.RestoreImageOptions1, TrainingStates.FailureRecovery, TrainingEvents.MaintCommandFailed);
        mStateMachine.AddTransition(TrainingStates.RestoreImageOptions1, TrainingStates.FailureRecovery, TrainingEvents.PcbLockFailure);
        mStateMachine.AddTransition(TrainingStates.RestoreImageOptions1, TrainingStates.FailureRecovery, TrainingEvents.TrainingError);
        mStateMachine.AddTransition(TrainingStates.RestoreImageOptions1, TrainingStates.FailureRecovery, TrainingEvents.UserCancel);

        mStateMachine.AddTransition(TrainingStates.SilhouetteTuning, TrainingStates.SettingManualMode, TrainingEvents.SilhouetteTuningComplete);
        mStateMachine.AddTransition(TrainingStates.SilhouetteTuning, TrainingStates.FailureRecovery, TrainingEvents.SilhouetteTunerFailed);
        mStateMachine.AddTransition(TrainingStates.SilhouetteTuning, TrainingStates.FailureRecovery, TrainingEvents.PcbLockFailure);
        mStateMachine.AddTransition(TrainingStates.SilhouetteTuning, TrainingStates.FailureRecovery, TrainingEvents.UserCancel);

        mStateMachine.AddTransition(TrainingStates.SettingManualMode, TrainingStates.PreparingCameras, TrainingEvents.PcbSuccess);
        mStateMachine.AddTransition(TrainingStates.SettingManualMode, TrainingStates.FailureRecovery, TrainingEvents.PcbError);
        mStateMachine.AddTransition(TrainingStates.SettingManualMode, TrainingStates.FailureRecovery, TrainingEvents.PcbLockFailure);
        mStateMachine.AddTransition(TrainingStates.SettingManualMode, TrainingStates.FailureRecovery, TrainingEvents.UserCancel);

        mStateMachine.AddTransition(TrainingStates.PreparingCameras, TrainingStates.ProcessingFoamFile, TrainingEvents.CameraSuccess);
        mStateMachine.AddTransition(TrainingStates.PreparingCameras, TrainingStates.FailureRecovery, TrainingEvents.CameraError);
        mStateMachine.AddTransition(TrainingStates.PreparingCameras, TrainingStates.FailureRecovery, TrainingEvents.PcbLockFailure);
        mStateMachine.AddTransition(TrainingStates.PreparingCameras, TrainingStates.FailureRecovery, TrainingEvents.UserCancel);

        mStateMachine.AddTransition(TrainingStates.ProcessingFoamFile, TrainingStates.ProcessingRois, TrainingEvents.FoamFileProcessed);
        // A foam file failure also runs OnProcessFoamFileFailed during the transition, which
        // closes the ROI transaction and reports the drawer failure.
        mStateMachine.AddTransition(TrainingStates.ProcessingFoamFile, TrainingStates.FailureRecovery, TrainingEvents.TrainingError, OnProcessFoamFileFailed);
        mStateMachine.AddTransition(TrainingStates.ProcessingFoamFile, TrainingStates.FailureRecovery, TrainingEvents.PcbLockFailure);
        mStateMachine.AddTransition(TrainingStates.ProcessingFoamFile, TrainingStates.FailureRecovery, TrainingEvents.UserCancel);

        // The self-transition re-runs OnEnterProcessingRoIs for each acknowledged or skipped
        // region; this is the loop over mFoamRois.
        mStateMachine.AddTransition(TrainingStates.ProcessingRois, TrainingStates.ProcessingRois, TrainingEvents.CameraSuccess);
        mStateMachine.AddTransition(TrainingStates.ProcessingRois, TrainingStates.FailureRecovery, TrainingEvents.CameraError);
        mStateMachine.AddTransition(TrainingStates.ProcessingRois, TrainingStates.FailureRecovery, TrainingEvents.TrainingError);
        // Raised by OnEnterProcessingRoIs once every region, including chopped pieces, has been
        // sent.
        mStateMachine.AddTransition(TrainingStates.ProcessingRois, TrainingStates.ProcessingNotches, TrainingEvents.RoisProcessed);
        mStateMachine.AddTransition(TrainingStates.ProcessingRois, TrainingStates.FailureRecovery, TrainingEvents.PcbLockFailure);
        mStateMachine.AddTransition(TrainingStates.ProcessingRois, TrainingStates.FailureRecovery, TrainingEvents.UserCancel);

        // Same self-transition loop over mNotches.
        mStateMachine.AddTransition(TrainingStates.ProcessingNotches, TrainingStates.ProcessingNotches, TrainingEvents.CameraSuccess);
        mStateMachine.AddTransition(TrainingStates.ProcessingNotches, TrainingStates.FailureRecovery, TrainingEvents.CameraError);
        mStateMachine.AddTransition(TrainingStates.ProcessingNotches, TrainingStates.FailureRecovery, TrainingEvents.TrainingError);
        mStateMachine.AddTransition(TrainingStates.ProcessingNotches, TrainingStates.TellingCamerasDone, TrainingEvents.NotchesProcessed);
        mStateMachine.AddTransition(TrainingStates.ProcessingNotches, TrainingStates.FailureRecovery, TrainingEvents.PcbLockFailure);
        mStateMachine.AddTransition(TrainingStates.ProcessingNotches, TrainingStates.FailureRecovery, TrainingEvents.UserCancel);

        mStateMachine.AddTransition(TrainingStates.TellingCamerasDone, TrainingStates.SettingProductionMode, TrainingEvents.CameraSuccess);
        mStateMachine.AddTransition(TrainingStates.TellingCamerasDone, TrainingStates.FailureRecovery, TrainingEvents.CameraError);
        mStateMachine.AddTransition(TrainingStates.TellingCamerasDone, TrainingStates.FailureRecovery, TrainingEvents.PcbLockFailure);
        mStateMachine.AddTransition(TrainingStates.TellingCamerasDone, TrainingStates.FailureRecovery, TrainingEvents.UserCancel);

        mStateMachine.AddTransition(TrainingStates.SettingProductionMode, TrainingStates.DecideNextPhase, TrainingEvents.PcbSuccess);
        mStateMachine.AddTransition(TrainingStates.SettingProductionMode, TrainingStates.FailureRecovery, TrainingEvents.PcbError);
        mStateMachine.AddTransition(TrainingStates.SettingProductionMode, TrainingStates.FailureRecovery, TrainingEvents.PcbLockFailure);
        mStateMachine.AddTransition(TrainingStates.SettingProductionMode, TrainingStates.FailureRecovery, TrainingEvents.UserCancel);

        // DecideNextPhase picks one of these two by mForceAbsentSigs.
        mStateMachine.AddTransition(TrainingStates.DecideNextPhase, TrainingStates.RequestingRemoveTools, TrainingEvents.DoAbsentSignatures);
        mStateMachine.AddTransition(TrainingStates.DecideNextPhase, TrainingStates.RequestingReplaceTools, TrainingEvents.SkipAbsentSignatures);
        mStateMachine.AddTransition(TrainingStates.DecideNextPhase, TrainingStates.FailureRecovery, TrainingEvents.PcbLockFailure);
        mStateMachine.AddTransition(TrainingStates.DecideNextPhase, TrainingStates.FailureRecovery, TrainingEvents.UserCancel);

        mStateMachine.AddTransition(TrainingStates.RequestingRemoveTools, TrainingStates.StoringAbsentSignatures, TrainingEvents.GetAbsentSigRequest);
        mStateMachine.AddTransition(TrainingStates.RequestingRemoveTools, TrainingStates.Idle, TrainingEvents.TrainingComplete);
        mStateMachine.AddTransition(TrainingStates.RequestingRemoveTools, TrainingStates.SettingHalfResolution, TrainingEvents.GetPresentSigRequest);
        mStateMachine.AddTransition(TrainingStates.RequestingRemoveTools, TrainingStates.FailureRecovery, TrainingEvents.PcbLockFailure);
        mStateMachine.AddTransition(TrainingStates.RequestingRemoveTools, TrainingStates.FailureRecovery, TrainingEvents.UserCancel);
        mStateMachine.AddTransition(TrainingStates.RequestingRemoveTools, TrainingStates.FailureRecovery, TrainingEvents.TrainingError);

        // Absent and present signature rounds can also start straight from Idle, without the foam
        // and camera phases.
        mStateMachine.AddTransition(TrainingStates.Idle, TrainingStates.StoringAbsentSignatures, TrainingEvents.GetAbsentSigRequest);
        mStateMachine.AddTransition(TrainingStates.StoringAbsentSignatures, TrainingStates.RequestingReplaceTools, TrainingEvents.ReceivedSignatures);
        mStateMachine.AddTransition(TrainingStates.StoringAbsentSignatures, TrainingStates.FailureRecovery, TrainingEvents.TrainingError);
        mStateMachine.AddTransition(TrainingStates.StoringAbsentSignatures, TrainingStates.FailureRecovery, TrainingEvents.PcbLockFailure);
        mStateMachine.AddTransition(TrainingStates.StoringAbsentSignatures, TrainingStates.FailureRecovery, TrainingEvents.UserCancel);

        mStateMachine.AddTransition(TrainingStates.RequestingReplaceTools, TrainingStates.SettingHalfResolution, TrainingEvents.GetPresentSigRequest);
        mStateMachine.AddTransition(TrainingStates.RequestingReplaceTools, TrainingStates.Idle, TrainingEvents.TrainingComplete);
        mStateMachine.AddTransition(TrainingStates.RequestingReplaceTools, TrainingStates.FailureRecovery, TrainingEvents.PcbLockFailure);
        mStateMachine.AddTransition(TrainingStates.RequestingReplaceTools, TrainingStates.FailureRecovery, TrainingEvents.TrainingError);
        mStateMachine.AddTransition(TrainingStates.RequestingReplaceTools, TrainingStates.FailureRecovery, TrainingEvents.UserCancel);

        mStateMachine.AddTransition(TrainingStates.Idle, TrainingStates.SettingHalfResolution, TrainingEvents.GetPresentSigRequest);

        mStateMachine.AddTransition(TrainingStates.SettingHalfResolution, TrainingStates.StoringPresentSignatures, TrainingEvents.MaintCommandSuccess);
        // A failed half-resolution command waits for another good close of the target drawer and
        // then tries again.
        mStateMachine.AddTransition(TrainingStates.SettingHalfResolution, TrainingStates.RetrySetHalfRes, TrainingEvents.MaintCommandFailed);
        mStateMachine.AddTransition(TrainingStates.SettingHalfResolution, TrainingStates.FailureRecovery, TrainingEvents.PcbLockFailure);
        mStateMachine.AddTransition(TrainingStates.SettingHalfResolution, TrainingStates.FailureRecovery, TrainingEvents.UserCancel);

        mStateMachine.AddTransition(TrainingStates.RetrySetHalfRes, TrainingStates.SettingHalfResolution, TrainingEvents.TargetDrawerClosedGoodScan);
        mStateMachine.AddTransition(TrainingStates.RetrySetHalfRes, TrainingStates.FailureRecovery, TrainingEvents.PcbLockFailure);
        mStateMachine.AddTransition(TrainingStates.RetrySetHalfRes, TrainingStates.FailureRecovery, TrainingEvents.UserCancel);

        // After every full present round the wrong-tool image check decides whether an image is
        // taken before AreWeDone.
        mStateMachine.AddTransition(TrainingStates.StoringPresentSignatures, TrainingStates.CheckingIfWrongToolImageNeeded, TrainingEvents.ReceivedSignatures);
        mStateMachine.AddTransition(TrainingStates.StoringPresentSignatures, TrainingStates.FailureRecovery, TrainingEvents.TrainingError);
        mStateMachine.AddTransition(TrainingStates.StoringPresentSignatures, TrainingStates.FailureRecovery, TrainingEvents.PcbLockFailure);
        mStateMachine.AddTransition(TrainingStates.StoringPresentSignatures, TrainingStates.FailureRecovery, TrainingEvents.UserCancel);

        mStateMachine.AddTransition(TrainingStates.CheckingIfWrongToolImageNeeded, TrainingStates.LockingBoxForWrongToolImage, TrainingEvents.WrongToolImageNeeded);
        mStateMachine.AddTransition(TrainingStates.CheckingIfWrongToolImageNeeded, TrainingStates.AreWeDone, TrainingEvents.WrongToolImageNotNeeded);
        mStateMachine.AddTransition(TrainingStates.CheckingIfWrongToolImageNeeded, TrainingStates.FailureRecovery, TrainingEvents.PcbLockFailure);
        mStateMachine.AddTransition(TrainingStates.CheckingIfWrongToolImageNeeded, TrainingStates.FailureRecovery, TrainingEvents.UserCancel);

        mStateMachine.AddTransition(TrainingStates.AreWeDone, TrainingStates.Idle, TrainingEvents.TrainingComplete);
        // From AreWeDone a further present request goes straight to storing, so the round counter
        // advances to the next signature kind.
        mStateMachine.AddTransition(TrainingStates.AreWeDone, TrainingStates.StoringPresentSignatures, TrainingEvents.GetPresentSigRequest);
        mStateMachine.AddTransition(TrainingStates.AreWeDone, TrainingStates.FailureRecovery, TrainingEvents.PcbLockFailure);
        mStateMachine.AddTransition(TrainingStates.AreWeDone, TrainingStates.FailureRecovery, TrainingEvents.UserCancel);
        mStateMachine.AddTransition(TrainingStates.AreWeDone, TrainingStates.FailureRecovery, TrainingEvents.TrainingError);

        mStateMachine.AddTransition(TrainingStates.LockingBoxForWrongToolImage, TrainingStates.SavingDrawerImage, TrainingEvents.PcbSuccess);
        // A PCB error while locking for the wrong-tool image waits for another good close and then
        // locks again.
        mStateMachine.AddTransition(TrainingStates.LockingBoxForWrongToolImage, TrainingStates.RetryLockBoxForWrongToolImage, TrainingEvents.PcbError);
        mStateMachine.AddTransition(TrainingStates.LockingBoxForWrongToolImage, TrainingStates.FailureRecovery, TrainingEvents.PcbLockFailure);
        mStateMachine.AddTransition(TrainingStates.LockingBoxForWrongToolImage, TrainingStates.FailureRecovery, TrainingEvents.UserCancel);

        mStateMachine.AddTransition(TrainingStates.RetryLockBoxForWrongToolImage, TrainingStates.LockingBoxForWrongToolImage, TrainingEvents.TargetDrawerClosedGoodScan);
        mStateMachine.AddTransition(TrainingStates.RetryLockBoxForWrongToolImage, TrainingStates.FailureRecovery, TrainingEvents.PcbLockFailure);
        mStateMachine.AddTransition(TrainingStates.RetryLockBoxForWrongToolImage, TrainingStates.FailureRecovery, TrainingEvents.UserCancel);

        mStateMachine.AddTransition(TrainingStates.SavingDrawerImage, TrainingStates.RestoringImageOptions, TrainingEvents.DrawerImageSaved);
        mStateMachine.AddTransition(TrainingStates.SavingDrawerImage, TrainingStates.FailureRecovery, TrainingEvents.TrainingError);
        mStateMachine.AddTransition(TrainingStates.SavingDrawerImage, TrainingStates.FailureRecovery, TrainingEvents.PcbLockFailure);
        mStateMachine.AddTransition(TrainingStates.SavingDrawerImage, TrainingStates.FailureRecovery, TrainingEvents.UserCancel);

        mStateMachine.AddTransition(TrainingStates.RestoringImageOptions, TrainingStates.UnlockingBoxAfterWrongToolImage, TrainingEvents.MaintCommandSuccess);
        mStateMachine.AddTransition(TrainingStates.RestoringImageOptions, TrainingStates.FailureRecovery, TrainingEvents.MaintCommandFailed);
        mStateMachine.AddTransition(TrainingStates.RestoringImageOptions, TrainingStates.FailureRecovery, TrainingEvents.PcbLockFailure);
        mStateMachine.AddTransition(TrainingStates.RestoringImageOptions, TrainingStates.FailureRecovery, TrainingEvents.TrainingError);
        mStateMachine.AddTransition(TrainingStates.RestoringImageOptions, TrainingStates.FailureRecovery, TrainingEvents.UserCancel);

        mStateMachine.AddTransition(TrainingStates.UnlockingBoxAfterWrongToolImage, TrainingStates.AreWeDone, TrainingEvents.PcbSuccess);
        mStateMachine.AddTransition(TrainingStates.UnlockingBoxAfterWrongToolImage, TrainingStates.FailureRecovery, TrainingEvents.PcbError);
        mStateMachine.AddTransition(TrainingStates.UnlockingBoxAfterWrongToolImage, TrainingStates.FailureRecovery, TrainingEvents.PcbLockFailure);
        mStateMachine.AddTransition(TrainingStates.UnlockingBoxAfterWrongToolImage, TrainingStates.FailureRecovery, TrainingEvents.UserCancel);

        mStateMachine.AddTransition(TrainingStates.Idle, TrainingStates.StoringSelectedToolsAbsentSignatures, TrainingEvents.GetSelectedToolsAbsentSigRequest);
        mStateMachine.AddTransition(TrainingStates.StoringSelectedToolsAbsentSignatures, TrainingStates.RequestingReplaceTools, TrainingEvents.ReceivedSignatures);
        mStateMachine.AddTransition(TrainingStates.StoringSelectedToolsAbsentSignatures, TrainingStates.FailureRecovery, TrainingEvents.TrainingError);
        mStateMachine.AddTransition(TrainingStates.StoringSelectedToolsAbsentSignatures, TrainingStates.FailureRecovery, TrainingEvents.PcbLockFailure);
        mStateMachine.AddTransition(TrainingStates.StoringSelectedToolsAbsentSignatures, TrainingStates.FailureRecovery, TrainingEvents.UserCancel);

        mStateMachine.AddTransition(TrainingStates.RequestingReplaceTools, TrainingStates.StoringSelectedToolsPresentSignatures, TrainingEvents.GetSelectedToolsPresentSigRequest);
        mStateMachine.AddTransition(TrainingStates.Idle, TrainingStates.StoringSelectedToolsPresentSignatures, TrainingEvents.GetSelectedToolsPresentSigRequest);
        mStateMachine.AddTransition(TrainingStates.StoringSelectedToolsPresentSignatures, TrainingStates.CheckingIfWrongToolImageNeeded, TrainingEvents.ReceivedSignatures);
        mStateMachine.AddTransition(TrainingStates.StoringSelectedToolsPresentSignatures, TrainingStates.FailureRecovery, TrainingEvents.TrainingError);
        mStateMachine.AddTransition(TrainingStates.StoringSelectedToolsPresentSignatures, TrainingStates.FailureRecovery, TrainingEvents.PcbLockFailure);
        mStateMachine.AddTransition(TrainingStates.StoringSelectedToolsPresentSignatures, TrainingStates.FailureRecovery, TrainingEvents.UserCancel);

        mStateMachine.AddTransition(TrainingStates.AreWeDone, TrainingStates.StoringSelectedToolsPresentSignatures, TrainingEvents.GetSelectedToolsPresentSigRequest);
        // Failure recovery ends in Idle whether the options restore succeeded or failed, or
        // immediately when no restore was needed.
        mStateMachine.AddTransition(TrainingStates.FailureRecovery, TrainingStates.Idle, TrainingEvents.MaintCommandSuccess);
        mStateMachine.AddTransition(TrainingStates.FailureRecovery, TrainingStates.Idle, TrainingEvents.MaintCommandFailed);
        mStateMachine.AddTransition(TrainingStates.FailureRecovery, TrainingStates.Idle, TrainingEvents.TrainingComplete);

        mStateMachine.StateChange += OnStateMachineStateChange;
      }
    }

    private StateMachine<TrainingStates, TrainingEvents, ToolTrainer> StateMachine
    {
      get { return mStateMachine; }
    }

    /// <summary>
    /// Chooses whether the absent phase runs. For a drawer with no pockets, the silhouette tuning
    /// image is first copied as the drawer's wrong-tool image; any database or file error there is
    /// only logged.
    /// </summary>
    private void OnEnterDecideNextPhase(StateMachine<TrainingStates, TrainingEvents, ToolTrainer> sm, TrainingStates prevState, TrainingStates currentState)
    {
      try
      {
        var tools = mDal.PocketCountForDrawer(mDrawer);
        if (tools == 0)
        {
          Log.Write("No tools in this drawer so use the silhouette tuning image as the wrong tool image");
          // copy jpeg from audits directory to ..\Images directory
          string srcFileName = @"Images\" + Path.GetFileName(mSilTuneImage.fileName);
          // The drawer number contains no path separators, so GetFileName returns it unchanged:
          // drawer 5 gives ..\Images\Drawer5WrongTool.jpg.
          string dstFileName = @"..\Images\Drawer" + Path.GetFileName(mDrawer.ToString()) + "WrongTool.jpg";
          File.Copy(srcFileName, dstFileName, true);
        }
      }
      catch (Exception ex)
      {
        Log.Write(Log.Type.Full, "Barfed trying to open db connection: {0}", ex);
      }
      // A true mForceAbsentSigs leads to the removal request for absent signatures. Otherwise
      // training skips straight to requesting replaced tools.
      StateMachine.Process(mForceAbsentSigs ? TrainingEvents.DoAbsentSignatures : TrainingEvents.SkipAbsentSignatures);
    }

    /// <summary>
    /// Decides whether this present round also takes a wrong-tool image. Only the first full round
    /// after Idle does; later rounds and selected-tools rounds report the signatures as collected
    /// here and go straight to AreWeDone.
    /// </summary>
    private void OnEnterCheckingIfWrongToolImageNeeded(StateMachine<TrainingStates, TrainingEvents, ToolTrainer> sm, TrainingStates prevState, TrainingStates currentState)
    {
      if (mNeedWrongToolImage == false)
      {
        mMediator.PresentSignaturesCollected(ReturnValue.Success, null, mDrawer, mCameraTagData, mSelectedPocketIDs);
        StateMachine.Process(TrainingEvents.WrongToolImageNotNeeded);
        return;
      }

      // Cleared before moving on, so later rounds in the same session skip the image; that first
      // round is reported collected from AreWeDone once the box is unlocked.
      mNeedWrongToolImage = false;

      StateMachine.Process(TrainingEvents.WrongToolImageNeeded);
    }

    /// <summary>
    /// Locks the box for an image: at once if all drawers are closed, otherwise after the 2 s
    /// box-closed timer. The expected PcbSuccess then moves to the image-storing state.
    /// </summary>
    private void OnEnterLockingBox(StateMachine<TrainingStates, TrainingEvents, ToolTrainer> sm, TrainingStates prevState, TrainingStates currentState)
    {
      if (mMediator.CurrentDrawerState == BoxState.DrawersClosed)
      {
        mMediator.UpdateTrainingStatus(GUIStrings.LockingToolbox);
        mMediator.SetSystemMode(SystemMode.Suspend);
        mBoxLocked = true;
      }
      else
      {
        mBoxClosedTimer.Start();
      }
    }

    /// <summary>
    /// Cleans up after any failure. If camera image options were changed, they are restored to the
    /// user setting with the current lock state, and the command result leads to Idle; otherwise
    /// the machine goes to Idle straight away.
    /// </summary>
    private void OnEnterFailureRecovery(StateMachine<TrainingStates, TrainingEvents, ToolTrainer> sm, TrainingStates prevState, TrainingStates currentState)
    {
      // Re-entering FailureRecovery from itself must not send a second restore command.
      if (prevState == currentState) return;

      if (mImageOptionsChanged)
      {
        // we need to restore the image storing options to user-desired state
        var args = new ArrayList
                    {
                        ATC_HardwareCommands.SET_IMAGE_STORAGE_OPTION,
                        mMediator.ImageStoringSetting,
                        false //train mode - false to return all images to their user-desired state
                    };

        mProcessingMaintenanceCommand = true;
        bool isLocked = mBoxLocked;
        mSendMaintenanceCommands.SendCamerasMaintenanceCmd(CameraID.All, args, isLocked, SystemMode.Production);
      }
      else
      {
        StateMachine.Process(TrainingEvents.TrainingComplete);
      }

    }

    // even if there are no silhouettes, which shouldn't be the case
    // here because this state machine is in use, we still should prompt the user
    // for the sillhouette data.  Again this should always be the case because
    // the PC will prompt the user if it can't find a tool drawer box txt file
    private void OnEnterCheckForNewFoam(StateMachine<TrainingStates, TrainingEvents, ToolTrainer> sm, TrainingStates prevState, TrainingStates currentState)
    {
      // A pending foam file means the user must choose between it and the existing foam; without
      // one, training continues with the existing foam.
      if (File.Exists(@"..\Box_Config\pending foam files\drawer" + mDrawer + ".txt"))
      {
        Log.Write("Found a pending foam file for the desired drawer, asking gui what it wants");
        mMediator.AskTrainingQuestion(GUIStrings.WhichFoam, GUIStrings.New, GUIStrings.Existing);
      }
      else
      {
        mNewFoam = false;
        StateMachine.Process(TrainingEvents.FoamDecisionMade);
      }
    }

    /// <summary>
    /// Ends every session, successful or failed. It detaches session handlers, resets per-session
    /// progress and flags, unlocks the box if the trainer locked it, and after a failure reports
    /// either the specific message or one built from the failure flags.
    /// </summary>
    private void OnEnterIdleState(StateMachine<TrainingStates, TrainingEvents, ToolTrainer> sm, TrainingStates prevState, TrainingStates currentState)
    {
      ExitTrainingMode();
      mCurrentPresentSig = 0;

      if (null == mCameraResponse)
      {
        mCameraResponse = new bool[mMediator.NumCameras];
      }
      for (int i = 0; i < mMediator.NumCameras; i++)
      {
        mCameraResponse[i] = false;
      }

      mParsedFoamFile = null;
      mRoiIndex = 0;
      mFoamRois.Clear();
      mHoles.Clear();
      mNotches.Clear();
      mEmptyPresentSigs = false;
      mEmptyAbsentSigs = false;
      mNeedWrongToolImage = true;
      mDeletingSignatures = false;
      mWaitingForCompleteRoiSet = false;
      mHoldingNewSignatures = false;
      mSilTuneImageAcquired = false;
      mWrongToolImageAcquired = false;
      mNewFoam = false;


      if (mBoxLocked)
      {
        Log.Write("Trainer determined that box needs to be unlocked at conclusion of training");
        mMediator.SetSystemMode(SystemMode.Production);
        mBoxLocked = false;
      }

      // Only arrivals from FailureRecovery report an error; normal completion arrives from other
      // states and reports nothing.
      if (prevState == TrainingStates.FailureRecovery)
      {
        if (null == mFailureMsg)
        {
          if (mLockFailed)
          {
            mFailureMsg = string.Format("{0} {1}", GUIStrings.TrainerAborted, GUIStrings.TrainerLockFailure);
          }
          else if (mSilTuneFailed)
          {
            mFailureMsg = string.Format("{0} {1}", GUIStrings.TrainerAborted, GUIStrings.TrainerSilTuneError);
          }
          else
          {
            mFailureMsg = string.Format("{0} {1}", GUIStrings.TrainerAborted, GUIStrings.TrainerCommError);
          }
        }
        mMediator.ReportSystemError(ReturnValue.Failure, mFailureMsg);
      }
      // Cleared on every Idle entry, so a message from one session cannot appear in the next.
      mFailureMsg = null;
      mLockFailed = false;
      mSilTuneFailed = false;
    }

    /// <summary>
    /// Switches all cameras to full-resolution training storage with the box unlocked. A drawer
    /// that is still open fails the step with an open-drawer message, and the command result moves
    /// to CollectingSilhouetteTunerImage or FailureRecovery.
    /// </summary>
    private void OnEnterSettingFullResolutionState(StateMachine<TrainingStates, TrainingEvents, ToolTrainer> sm, TrainingStates prevState, TrainingStates currentState)
    {
      if (prevState != currentState)
      {
        if (BoxState.DrawersClosed != mMediator.CurrentDrawerState)
        {
          mFailureMsg = GUIStrings.CheckForOpenDrawer;
          StateMachine.Process(TrainingEvents.MaintCommandFailed);
        }
        else
        {
          // create an args array list with the arguments for the command
          var args = new ArrayList
                    {
                        // the hardware command to set image storing options
                        ATC_HardwareCommands.SET_IMAGE_STORAGE_OPTION,
                        ImageStorageOptions.StoreInTrainingFull, // this way we get all 4 drawers at once for now
                        true //train mode
                    };

          mProcessingMaintenanceCommand = true;
          mSendMaintenanceCommands.SendCamerasMaintenanceCmd(CameraID.All, args, false, SystemMode.Production);
        }
      }
    }

    /// <summary>
    /// Switches the cameras to training storage with train mode off before present signatures are
    /// stored. The changed-options flag is set first, so a failure from here on restores the user
    /// setting during recovery.
    /// </summary>
    private void OnEnterSettingHalfResolutionState(StateMachine<TrainingStates, TrainingEvents, ToolTrainer> sm, TrainingStates prevState, TrainingStates currentState)
    {
      mImageOptionsChanged = true;
      if (prevState != currentState)
      {
        // create an args array list with the arguments for the command
        var args = new ArrayList
                    {
                        // the hardware command to set image storing options
                        ATC_HardwareCommands.SET_IMAGE_STORAGE_OPTION,
                        ImageStorageOptions.StoreInTrainingFull, // previous settings don't matter during train mode
                        false //train mode - false to save drawer images if necessary
                    };
        Log.Write("Starting SendMaintCommand to set cameras to half resolution.");

        mProcessingMaintenanceCommand = true;
        mSendMaintenanceCommands.SendCamerasMaintenanceCmd(CameraID.All, args, false, SystemMode.Production);
      }
    }

    /// <summary>
    /// Marks present signatures as trained in the database, then restores the user's image storage
    /// setting with the box locked in suspend mode. A database error fails the session before any
    /// command is sent.
    /// </summary>
    private void OnEnterRestoringImageOptionsState(StateMachine<TrainingStates, TrainingEvents, ToolTrainer> sm, TrainingStates prevState, TrainingStates currentState)
    {
      if (prevState != currentState)
      {
        try
        {
          mDal.UpdateDrawerTrained(mDrawer, DrawerTrainedElement.HasPresentSigs, true, -1);
        }
        catch (Exception ex)
        {
          Log.Write(Log.Type.Full, "Barfed trying to open db connection onEnterRestoringImageOptionsState: {0}", ex);
          mFailureMsg = GUIStrings.DatabaseFailure + ex;
          StateMachine.Process(TrainingEvents.TrainingError);
          return;
        }

        // create an args array list with the arguments for the command
        var args = new ArrayList
                    {
                        // the hardware command to set image storing options
                        ATC_HardwareCommands.SET_IMAGE_STORAGE_OPTION,
                        mMediator.ImageStoringSetting,
                        false //train mode - false to save drawer images if necessary
                    };
        Log.Write("Starting SendMaintCommand to restore audit image options.");

        mProcessingMaintenanceCommand = true;
        mSendMaintenanceCommands.SendCamerasMaintenanceCmd(CameraID.All, args, true, SystemMode.Suspend);
      }
    }

    /// <summary>
    /// Restores the user's image storage setting after the tuning image has been captured, keeping
    /// the box locked in maintenance mode; success moves on to SilhouetteTuning.
    /// </summary>
    private void OnEnterRestoreImageOptions1(StateMachine<TrainingStates, TrainingEvents, ToolTrainer> sm, TrainingStates prevState, TrainingStates currentState)
    {
      if (prevState != currentState)
      {
        // create an args array list with the arguments for the command
        var args = new ArrayList
                    {
                        // the hardware command to set image storing options
                        ATC_HardwareCommands.SET_IMAGE_STORAGE_OPTION,
                        mMediator.ImageStoringSetting,
                        false //train mode - false to save drawer images if necessary
                    };
        Log.Write("Starting SendMaintCommand to restore audit image options after sil tuning collection.");

        mProcessingMaintenanceCommand = true;
        mSendMaintenanceCommands.SendCamerasMaintenanceCmd(CameraID.All, args, true, SystemMode.MaintenanceClosed);
      }
    }

    /// <summary>
    /// Asks the GUI to prompt for opening the drawer; the close is judged in
    /// OnMediatorBoxStateUpdated, and a good close moves to LockingBoxForFullRes.
    /// </summary>
    private void OnEnterCollectingSilhouetteTuneImage(StateMachine<TrainingStates, TrainingEvents, ToolTrainer> sm, TrainingStates prevState, TrainingStates currentState)
    {
      if (prevState != currentState)
      {
        Log.Write("State machine previous state = {0}, current state = {1}", prevState, currentState);
        mImageOptionsChanged = true;
        mMediator.ReadyForDrawerOpenPrompt();
      }
    }

    /// <summary>
    /// Aligns the unaligned foam file against the captured tuning image. Items with errors, other
    /// than channels, fail before alignment. An empty file skips the aligner and goes straight to
    /// the completion handler; otherwise a background worker is started under the lock that the
    /// cancel handler also takes.
    /// </summary>
    private void OnEnterSilhouetteTuneState(StateMachine<TrainingStates, TrainingEvents, ToolTrainer> sm, TrainingStates prevState, TrainingStates currentState)
    {
      // The previous state already restored the user's image options, so recovery from here must
      // not restore them again.
      mImageOptionsChanged = false;

      string imageFileName = @"Images\" + mSilTuneImage.fileName;
      string foamFileName = @"..\Box_Config\unaligned foam files\drawer" + mDrawer + ".txt";
      // Same scale as mPixelsPerPoint, recomputed from camera 0's calibration for this drawer.
      double pixelsPerMil = mMediator.CameraCalDataArray[0].drawerCalData[mDrawer - 1].fidSpacingInPixels * 25.4 / 864;
      // state entry functions doesn't throw exceptions - throw autos do
      var result = new Error(ReturnValue.Success, string.Empty);

      try
      {
        mDiagnosticTimer.Reset();
        mDiagnosticTimer.Start();
        mParsedFoamFile = mFoamFileParser.ParseFoamFile(foamFileName);

        // sil tuner operates from box coordinates, asrc points are box coordinates
        // so we check the foam file errors before entering silhouette tuner
        var failedFoamItems = mParsedFoamFile.FoamItems.Where(fi => fi.HasError && fi.type != FoamObject.Channel).ToList();
        if (failedFoamItems.Count > 0)
        {
          mSilTuneFailed = true;
          StateMachine.Process(TrainingEvents.SilhouetteTunerFailed);
          mMediator.ReportTrainingAlignmentError(new TrainingAlignmentError
          {
            DebugImagesAvailable = false,
            Message = GUIStrings.TrainerFoamFileFailure,
            Items = failedFoamItems
          });
        }
        else
        {
          lock (mLockObject)
          {
            if (mParsedFoamFile.FoamItems.Count == 0)
            {
              Log.Write("No foam items parsed from file, skipping alignment process");
              // Called with no error and no cancel, so the empty item list is trimmed, written as
              // the aligned file and reported as complete.
              OnAlignerRunWorkerCompleted(null, new RunWorkerCompletedEventArgs(null, null, false));
            }
            else
            {
              mAligner = new Aligner(imageFileName, pixelsPerMil, 1, false, 15, mParsedFoamFile.FoamItems);
              mAligner.ProgressChanged += OnAlignerProgressChanged;
              mAligner.RunWorkerCompleted += OnAlignerRunWorkerCompleted;
              mAligner.RunWorkerAsync();
            }
          }
        }
      }
      catch (FileNotFoundException ex)
      {
        result = new Error(ReturnValue.NoFile, "Could not find foam file to train drawer");
        Log.Write(Log.Type.Full, "Did not find foam file {0}: {1}", foamFileName, ex);
      }
      catch (Exception ex)
      {
        result = new Error(ReturnValue.NoFile, String.Format("{0} {1}", GUIStrings.SilhouetteTunerException, ex));
        Log.Write(Log.Type.Full, result.Description);
      }

      if (result.ErrorType != ReturnValue.Success)
      {
        mDiagnosticTimer.Stop();
        mSilTuneFailed = true;
        StateMachine.Process(TrainingEvents.SilhouetteTunerFailed);
        mMediator.ReportSystemError(result.ErrorType, result.Description);
      }
    }

    private void OnAlignerProgressChanged(object sender, ProgressChangedEventArgs e)
    {
      mMediator.UpdateTrainingStatus((string)e.UserState);
    }

    /// <summary>
    /// Finishes an alignment run, whether it came from the worker or was called directly for an
    /// empty file. The worker is detached under the lock so a later cancel finds nothing to cancel.
    /// Success trims the items and writes the aligned foam file that ProcessingFoamFile reads; the
    /// outcome becomes UserCancel, SilhouetteTunerFailed or SilhouetteTuningComplete.
    /// </summary>
    private void OnAlignerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
      bool taskFailed = false;
      bool taskCanceled = false;

      lock (mLockObject)
      {
        if (null != mAligner)
        {
          mAligner.RunWorkerCompleted -= OnAlignerRunWorkerCompleted;
          mAligner.ProgressChanged -= OnAlignerProgressChanged;
          mAligner = null;
        }
      }

      if (e.Error != null)
      {
        taskFailed = true;
        var alignerEx = e.Error as AlignerException;
        // Aligner failures carry their own user message and failing regions for the GUI; any other
        // exception is logged and reported as a general tuning error.
        if (null != alignerEx)
        {
          mMediator.ReportTrainingAlignmentError(new TrainingAlignmentError
          {
            DebugImagesAvailable = alignerEx.DebugImagesAvailable,
            Message = alignerEx.UserMessage,
            RoiErrorWindow = alignerEx.FailedRoiCoordinates,
            Items = alignerEx.Items
          });
        }
        else
        {
          try
          {
            Log.Write(Log.Type.Full, e.Error);
          }
          catch (Exception)
          {
            Log.Write(Log.Type.Full, "Failed to write training exception to log");
          }
          mMediator.ReportSystemError(ReturnValue.NoFile, GUIStrings.TrainerSilTuneError);
        }
      }
      else if (e.Cancelled)
      {
        taskCanceled = true;
      }
      else
      {
        try
        {
          const int MinFeatureSize = 168;
          // Items are trimmed to a minimum feature size of 168 before the aligned file is written.
          Trimmer.TrimRoiListForCameras(mParsedFoamFile.FoamItems, MinFeatureSize);

          string filename = @"..\Box_Config\aligned foam files\drawer" + mDrawer + ".txt";
          mFoamFileParser.WriteFoamFile(filename, mParsedFoamFile.FileInfo, mParsedFoamFile.FoamItems, mDrawer);
        }
        catch (AlignerException ex)
        {
          taskFailed = true;
          mMediator.ReportTrainingAlignmentError(new TrainingAlignmentError
          {
            DebugImagesAvailable = ex.DebugImagesAvailable,
            Message = ex.UserMessage,
            RoiErrorWindow = ex.FailedRoiCoordinates,
            Items = ex.Items
          });
        }
      }

      mDiagnosticTimer.Stop();

      Log.Write("Silhouette Tuner process time = {0}ms", mDiagnosticTimer.ElapsedMilliseconds);

      // trigger events in state machine to advance training (or not) after aligner completes
      if (taskCanceled)
      {
        mSilTuneFailed = true;
        StateMachine.Process(TrainingEvents.UserCancel);
      }
      else if (taskFailed)
      {
        mSilTuneFailed = true;
        StateMachine.Process(TrainingEvents.SilhouetteTunerFailed);
      }
      else
      {
        StateMachine.Process(TrainingEvents.SilhouetteTuningComplete);
      }
    }

    /// <summary>
    /// Puts the box into closed maintenance mode; the PCB answer then moves on to PreparingCameras.
    /// </summary>
    private void OnEnterSettingManualModeState(StateMachine<TrainingStates, TrainingEvents, ToolTrainer> sm, TrainingStates prevState, TrainingStates currentState)
    {
      // don't hardware command if already at desired state
      if (prevState != TrainingStates.SettingManualMode)
      {
        mMediator.SetSystemMode(SystemMode.MaintenanceClosed);
      }
    }

    /// <summary>
    /// Opens the ROI transaction with the cameras and starts a 20 s limit on their answers; all
    /// cameras acknowledging moves on to ProcessingFoamFile.
    /// </summary>
    private void OnEnterPreparingCamerasState(StateMachine<TrainingStates, TrainingEvents, ToolTrainer> sm, TrainingStates prevState, TrainingStates currentState)
    {
      // don't re-transition if already in prepare cameras state
      if (prevState != TrainingStates.PreparingCameras)
      {
        mResponseTimer = new Timer(20000);
        mResponseTimer.Elapsed += OnResponseTimerElapsed;
        mResponseTimer.Start();

        // tell GVA we want to clear out all ROI data and get ready for our onslaught of new data!
        mMediator.ROITransaction(mDrawer, TrainMode.IDLE);
      }
    }

    /// <summary>
    /// A late timeout is ignored once the machine has left PreparingCameras; otherwise it reports
    /// the timeout and fails through CameraError.
    /// </summary>
    private void OnResponseTimerElapsed(object sender, ElapsedEventArgs e)
    {
      mResponseTimer.Stop();
      if (mStateMachine.CurrentState == TrainingStates.PreparingCameras)
      {
        string errMsg = string.Format(GUIStrings.ROICommandTimeout);
        Log.Write(Log.Type.Full, errMsg);
        mMediator.ReportSystemError(ReturnValue.NoFile, errMsg);
        mFailureMsg = string.Format("{0} {1}", GUIStrings.TrainerAborted, GUIStrings.ROICommandTimeout);
        mStateMachine.Process(TrainingEvents.CameraError);
      }
    }

    private void OnEnterProcessingFoamFileState(StateMachine<TrainingStates, TrainingEvents, ToolTrainer> sm, TrainingStates prevState, TrainingStates currentState)
    {
      // The cameras have answered, so the pending timeout is stopped before the foam file is
      // processed.
      mResponseTimer.Stop();
      string filename = @"..\Box_Config\aligned foam files\drawer" + mDrawer + ".txt";
      ProcessFoamFile(filename, mDrawer, mNewFoam);
    }

    /// <summary>
    /// One pass of the region loop. Each entry sends the next region, and its acknowledgements or a
    /// skip re-enter this state. Count is read on every entry, so pieces appended by chopping are
    /// processed in the same loop. When the list is exhausted the drawer is marked as having
    /// regions and the machine moves to notches.
    /// </summary>
    private void OnEnterProcessingRoIs(StateMachine<TrainingStates, TrainingEvents, ToolTrainer> sm, TrainingStates prevState, TrainingStates currentState)
    {
      if (mRoiIndex == 0)
      {
        mDiagnosticTimer.Reset();
        mDiagnosticTimer.Start();
      }

      if (mRoiIndex < mFoamRois.Count)
      {
        // Progress is the share already sent: index 3 of 12 shows 25 %.
        string status = string.Format("{0}: {1} % {2}.", GUIStrings.ProcessingToolData, (int)(((double)mRoiIndex / (double)mFoamRois.Count) * 100), GUIStrings.Complete);
        mMediator.UpdateTrainingStatus(status);

        var item = mFoamRois[mRoiIndex++];
        ProcessRoi(item);
      }
      else
      {
        // the drawer is trained to the extent that it has tool ROI data if we get to this point
        // now all we need are the sigs....
        try
        {
          mDal.UpdateDrawerTrained(mDrawer, DrawerTrainedElement.HasDrawerRois, true, mToolCount);
        }
        catch (Exception ex)
        {
          Log.Write(Log.Type.Full, "Barfed trying to open db connection onEnterProcessingROIs: {0}", ex);
          mFailureMsg = GUIStrings.DatabaseFailure + ex;
          StateMachine.Process(TrainingEvents.TrainingError);
          return;
        }

        // Reset here so the notch loop, which reuses the same index, starts from its first entry.
        mRoiIndex = 0;
        mDiagnosticTimer.Stop();

        Log.Write("Process ROI process time = {0}ms", mDiagnosticTimer.ElapsedMilliseconds.ToString());

        mStateMachine.Process(TrainingEvents.RoisProcessed);
      }
    }

    /// <summary>
    /// Same loop for notches; when the list is exhausted, NotchesProcessed moves on to
    /// TellingCamerasDone.
    /// </summary>
    private void OnEnterProcessingNotches(StateMachine<TrainingStates, TrainingEvents, ToolTrainer> sm, TrainingStates prevState, TrainingStates currentState)
    {
      if (mRoiIndex < mNotches.Count)
      {
        string status = string.Format("{0}: {1} % {2}.", "Processing Notches", (int)(((double)mRoiIndex / (double)mNotches.Count) * 100), GUIStrings.Complete);
        mMediator.UpdateTrainingStatus(status);

        var item = mNotches[mRoiIndex++];
        ProcessNotch(item);
      }
      else
      {
        mStateMachine.Process(TrainingEvents.NotchesProcessed);
      }
    }

    // update cameras' sul to reflect new ROI data
    private void OnEnterTellingCamerasDone(StateMachine<TrainingStates, TrainingEvents, ToolTrainer> sm, TrainingStates prevState, TrainingStates currentState)
    {
      // Every camera must acknowledge this DONE transaction before the machine moves to
      // SettingProductionMode.
      mMediator.ROITransaction(mDrawer, TrainMode.DONE);
    }

    /// <summary>
    /// Marks this drawer's cameras as trained and returns the box to production mode, which also
    /// unlocks it; the PCB answer moves on to DecideNextPhase.
    /// </summary>
    private void OnEnterSettingProductionModeState(StateMachine<TrainingStates, TrainingEvents, ToolTrainer> sm, TrainingStates prevState, TrainingStates currentState)
    {
      mMediator.CamerasTrained[mDrawer - 1] = true;
      mMediator.SetSystemMode(SystemMode.Production);
      mBoxLocked = false;
    }

    /// <summary>
    /// Marks a drawer without pockets as fully trained for both signature kinds, then tells the
    /// mediator the foam file is processed; the GUI's next request decides between an absent round,
    /// a present round or completion.
    /// </summary>
    private void OnEnterRequestingRemoveToolsState(StateMachine<TrainingStates, TrainingEvents, ToolTrainer> sm, TrainingStates prevState, TrainingStates currentState)
    {
      try
      {
        // check to see if this is an empty drawer.  If so we don't need to do
        // all the absent/present sig processing because their are no tools
        // in the drawer.
        var tools = mDal.PocketCountForDrawer(mDrawer);
        if (tools == 0)
        {
          Log.Write("No tools exist for drawer, setting absent/present sigs trained to true");
          mDal.UpdateDrawerTrained(mDrawer, DrawerTrainedElement.HasAbsentSigs, true, -1);
          mDal.UpdateDrawerTrained(mDrawer, DrawerTrainedElement.HasPresentSigs, true, -1);
        }
      }
      catch (Exception ex)
      {
        Log.Write(Log.Type.Full, "Barfed trying to open db connection onEnterRequestingRemoveToolsState: {0}", ex);
        mFailureMsg = GUIStrings.DatabaseFailure + ex;
        StateMachine.Process(TrainingEvents.TrainingError);
        return;
      }
      mMediator.FoamFileProcessed(ReturnValue.Success, null);
    }

    /// <summary>
    /// Storing happens when a complete ROI set arrives and OnMediatorRoiDataReported calls
    /// ProcessCameraData.
    /// </summary>
    private static void OnEnterStoringAbsentSignaturesState(StateMachine<TrainingStates, TrainingEvents, ToolTrainer> sm,
                                                           TrainingStates prevState,
                                                           TrainingStates currentState)
    {
      // listening for SignaturesCollected event in mediator
    }

    /// <summary>
    /// Marks absent signatures trained, also for a pocketless drawer's present signatures, and
    /// reports absent signatures collected. This state is also reached through
    /// SkipAbsentSignatures, so the absent flag is set trained even when no absent round ran.
    /// </summary>
    private void OnEnterRequestingReplaceToolsState(StateMachine<TrainingStates, TrainingEvents, ToolTrainer> sm, TrainingStates prevState, TrainingStates currentState)
    {
      try
      {
        // Mark the absent sigs as trained
        mDal.UpdateDrawerTrained(mDrawer, DrawerTrainedElement.HasAbsentSigs, true, -1);

        // check to see if there are any tools in the drawer.  If not mark
        // the present sigs flag to true, because this trains all drawer data
        // if there are no tools in the drawer
        var tools = mDal.PocketCountForDrawer(mDrawer);
        if (tools == 0)
        {
          mDal.UpdateDrawerTrained(mDrawer, DrawerTrainedElement.HasPresentSigs, true, -1);
        }
      }
      catch (Exception ex)
      {
        Log.Write(Log.Type.Full, "Barfed trying to open db connection onEnterRequestingReplaceToolsState: {0}", ex);
        mFailureMsg = GUIStrings.DatabaseFailure + ex;
        StateMachine.Process(TrainingEvents.TrainingError);
        return;
      }
      mMediator.AbsentSignaturesCollected(ReturnValue.Success, null);
    }

    private void OnEnterStoringPresentSignaturesState(StateMachine<TrainingStates, TrainingEvents, ToolTrainer> sm,
                                                      TrainingStates prevState,
                                                      TrainingStates currentState)
    {
      // Each full present round advances the counter: the first round after Idle stores PresentA,
      // a second one PresentW, a third PresentB.
      mCurrentPresentSig++; // this is to test the waters
                            // listening for SignaturesCollected event in mediator
    }

    /// <summary>
    /// Prepares a selected-tools present round. It deletes old present signatures of the chosen
    /// pockets, once per session, then processes any complete set that was held while the delete
    /// ran.
    /// </summary>
    private void OnEnterStoringSelectedToolsPresentSignaturesState(StateMachine<TrainingStates, TrainingEvents, ToolTrainer> sm, TrainingStates prevState, TrainingStates currentState)
    {
      mNeedWrongToolImage = false;
      if (!mEmptyPresentSigs)
      {
        // we need to delete the present sigs from the DB before storing the new versions
        Log.Write("Deleting selected present signatures from dB");
        mDeletingSignatures = true;

        try
        {
          mDal.DeletePresentSignaturesForPockets(mSelectedPocketIDs);
        }
        catch (Exception ex)
        {
          Log.Write(Log.Type.Full, "Barfed trying to delete/update dB onEnterStoringPresentSignaturesState: {0}", ex);
          mFailureMsg = GUIStrings.DatabaseFailure + ex;
          StateMachine.Process(TrainingEvents.TrainingError);
          return;
        }

        mEmptyPresentSigs = true;
        mDeletingSignatures = false;
        Log.Write("Finished deleting present signatures from dB");

        if (mHoldingNewSignatures)
        {
          Log.Write("Processing data from the cameras that was held during dB erase process");

          // the delete occured while the cameras were trying to report the
          // new status for the present signatures, so we need to process
          // the data we got during the wait
          mHoldingNewSignatures = false;
          mWaitingForDeletes.Stop();
          ProcessCameraData();
        }
      }
    }

    /// <summary>
    /// Same preparation for a selected-tools absent round, using absent signatures of the chosen
    /// pockets.
    /// </summary>
    private void OnEnterStoringSelectedToolsAbsentSignaturesState(StateMachine<TrainingStates, TrainingEvents, ToolTrainer> sm,
                                                              TrainingStates prevState,
                                                              TrainingStates currentState)
    {
      if (!mEmptyAbsentSigs)
      {
        // we need to delete the absent sigs from the DB before storing the new
        // versions.  Why?  Because there was at least one tool in the drawer under training.
        Log.Write("Deleting selected absent signatures from dB");
        mDeletingSignatures = true;

        try
        {
          mDal.DeleteAbsentSignaturesForPockets(mSelectedPocketIDs);
        }
        catch (Exception ex)
        {
          Log.Write(Log.Type.Full, "Barfed trying to delete/update dB onEnterStoringPresentSignaturesState: {0}", ex);
          mFailureMsg = GUIStrings.DatabaseFailure + ex;
          StateMachine.Process(TrainingEvents.TrainingError);
          return;
        }

        mEmptyAbsentSigs = true;
        mDeletingSignatures = false;
        Log.Write("Finished deleting present signatures from dB");

        if (mHoldingNewSignatures)
        {
          Log.Write("Processing data from the cameras that was held during dB erase process");

          // the delete occured while the cameras were trying to report the
          // new status for the present signatures, so we need to process
          // the data we got during the wait
          mHoldingNewSignatures = false;
          mWaitingForDeletes.Stop();
          ProcessCameraData();
        }
      }
    }

    /// <summary>
    /// Applies the lock that OnEnterLockingBox deferred because a drawer was open: maintenance mode
    /// while locking for the tuning image, suspend mode otherwise.
    /// </summary>
    private void OnBoxClosedTimerElapsed(object sender, ElapsedEventArgs e)
    {
      mBoxClosedTimer.Stop();
      SystemMode mode;
      if (StateMachine.CurrentState == TrainingStates.LockingBoxForFullRes)
      {
        mode = SystemMode.MaintenanceClosed;
      }
      else
      {
        mode = SystemMode.Suspend;
      }
      mMediator.SetSystemMode(mode);
      mBoxLocked = true;
    }

    /// <summary>
    /// No bad-drawer report arrived within 1.5 s of a good close, so the close is accepted and the
    /// waiting state moves on.
    /// </summary>
    private void OnBadCloseTimerElapsed(object sender, ElapsedEventArgs e)
    {
      mBadCloseTimer.Stop();
      StateMachine.Process(TrainingEvents.TargetDrawerClosedGoodScan);
    }

    /// <summary>
    /// If the tuning image already arrived while the box was locking, the state advances at once;
    /// otherwise it waits for the upload-complete event.
    /// </summary>
    private void OnEnterStoringSilhouetteTunerImage(StateMachine<TrainingStates, TrainingEvents, ToolTrainer> sm,
                                                    TrainingStates prevState,
                                                    TrainingStates currentState)
    {
      if (mSilTuneImageAcquired)
      {
        mSilTuneImageAcquired = false;
        StateMachine.Process(TrainingEvents.SilhouetteTuningImageSaved);
      }
    }

    /// <summary>
    /// Same early advance for a wrong-tool image that arrived while the box was still locking.
    /// </summary>
    private void OnEnterSavingDrawerImage(StateMachine<TrainingStates, TrainingEvents, ToolTrainer> sm,
                                          TrainingStates prevState,
                                          TrainingStates currentState)
    {
      if (mWrongToolImageAcquired)
      {
        mWrongToolImageAcquired = false;
        StateMachine.Process(TrainingEvents.DrawerImageSaved);
      }
    }

    /// <summary>
    /// Options were already restored by the preceding state, so recovery no longer needs to restore
    /// them; production mode unlocks the box, and the PCB answer moves to AreWeDone.
    /// </summary>
    private void OnEnterUnlockingBoxState(StateMachine<TrainingStates, TrainingEvents, ToolTrainer> sm, TrainingStates prevState, TrainingStates currentState)
    {
      mImageOptionsChanged = false;
      mMediator.SetSystemMode(SystemMode.Production);
      mBoxLocked = false;
    }

    /// <summary>
    /// Waiting point after a present round. After the wrong-tool image the round is reported
    /// collected here; from CheckingIfWrongToolImageNeeded it was already reported. The GUI then
    /// sends completion or another present request.
    /// </summary>
    private void OnEnterAreWeDoneState(StateMachine<TrainingStates, TrainingEvents, ToolTrainer> sm, TrainingStates prevState, TrainingStates currentState)
    {
      if (prevState == TrainingStates.UnlockingBoxAfterWrongToolImage)
      {
        // if the previous state is unlocking box after wrong tool image it means
        // we have processed the image so we now want to set state back to Idle
        // (thus the "areweDone" passthrough state)
        mMediator.PresentSignaturesCollected(ReturnValue.Success, null, mDrawer, mCameraTagData, mSelectedPocketIDs);
      }
      // otherwise we are doing something else and will override the become idle state at this point
    }

    /// <summary>
    /// Logs real state changes only; self-transitions such as the region loop are not logged.
    /// </summary>
    private static void OnStateMachineStateChange(StateMachine<TrainingStates, TrainingEvents, ToolTrainer> source, TrainingStates oldState, TrainingStates newState)
    {
      if (oldState != newState)
      {
        Log.Write(string.Format("Tool trainer state machine changing from {0} to {1}", oldState, newState));
      }
    }

    /// <summary>
    /// Runs on the failing transition out of ProcessingFoamFile: it closes the ROI transaction with
    /// DONE, which TellingCamerasDone would otherwise send, and reports the failed drawer.
    /// </summary>
    private void OnProcessFoamFileFailed(StateMachine<TrainingStates, TrainingEvents, ToolTrainer> sm, TrainingStates prevState, TrainingStates currentState)
    {
      string alertMsg = string.Format("{0} {1}", GUIStrings.DrawerTrainFailed, mDrawer);
      Log.Write(Log.Type.Full, alertMsg);
      mMediator.ROITransaction(mDrawer, TrainMode.DONE);
      mMediator.ReportSystemError(ReturnValue.NoFile, alertMsg);
    }

    /// <summary>
    /// Does nothing; training work starts only from mediator requests subscribed in the
    /// constructor.
    /// </summary>
    public void Start()
    {
      // NOOP
    }

    #endregion
  }
}
