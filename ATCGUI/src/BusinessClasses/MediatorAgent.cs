using System;
using System.Windows;
using System.Collections.Generic;
using AlriTraInit;
using DranoRio;
using AlriTra.Common;


using Microsoft.Practices.Composite.Events; // this is used to add the Composite Event Aggregator into our exising Prism Library


namespace ATCGUI.BusinessClasses
{
  /// <summary>
  /// A typed EventArgs derivative for bool events.
  /// </summary>
  public class boolEventArgs : EventArgs
  {
    /// <summary>
    /// The actual value used in the event.
    /// </summary>
    public bool value;
  }

  /// <summary>
  /// Options for how to store to evidence audit images.
  /// </summary>
  public class ImageOptions
  {
    /// <summary>
    /// The flags used to determine if only bad, only good, or both sets of images should be stored.
    /// </summary>
    public ImageStorageOptions StorageOptions;

    /// <summary>
    /// The JPEG image quality.  0-100, with 100 being the highest, but also the largest size.
    /// </summary>
    public int Quality;
  }

  /// <summary>
  /// This classes' job is to handle cross communication between the GUI and the middleware.
  /// </summary>
  public class MediatorAgent
  {
    readonly MediatorGUI mMediator; /// < pointer back to the main GUI mediator object.

    readonly IGUIAgent myAgent; /// < pointer to the middleware's interface agent.

    /// <summary>
    /// Do we retry system initialization if it fails?  Only retry once.
    /// </summary>
    bool mFirstInitAttempt = true;

    /// <summary>
    /// Instantiate the mediator agent.
    /// </summary>
    /// <param name="mediator">A pointer to the GUI mediator.</param>
    public MediatorAgent(MediatorGUI mediator)
    {
      mMediator = mediator;

      // The lock request is a plain .NET event rather than an aggregator event. Its EventArgs must
      // be a boolEventArgs; OnMediatorRequestLockOfBox depends on that.
      mMediator.MediatorRequestLockOfBox += OnMediatorRequestLockOfBox;     // set up the response to the mediator's lock request

      // Passing true keeps a strong reference to the handler, so this agent stays subscribed for
      // as long as the aggregator lives, even when no other object holds it.
      mMediator.BoxEventAggregator.GetEvent<MediatorUnlockToolBox>().Subscribe(OnMediatorRequestUnlockOfBox,true); // This subscribes to the event aggregator and keeps the subscriber reference alive (true)

      mMediator.MediatorRequestSystemShutdown += OnMediatorRequestSystemShutdown;    // set up the response to the mediator's shutdown request

      mMediator.BoxEventAggregator.GetEvent<MediatorMiddlewareTrainingQuestionResponse>().Subscribe(OnMediatorMiddlewareTrainingQuestionResponse,true);      // GUI responds to the middleware training question


      mMediator.BoxEventAggregator.GetEvent<MediatorTrainDrawer>().Subscribe(OnMediatorTrainDrawer,true); // gui asks middleware to train a drawer.

      mMediator.BoxEventAggregator.GetEvent<MediatorCancelTraining>().Subscribe(OnMediatorCancelTraining,true); // gui asks middleware to cancel training

      mMediator.BoxEventAggregator.GetEvent<MediatorCollectAbsentSignatures>().Subscribe(OnCollectAbsentSignatures,true);

      mMediator.BoxEventAggregator.GetEvent<MediatorCollectSelectedAbsentSignatures>().Subscribe(OnCollectSelectedAbsentSignatures,true);

      mMediator.BoxEventAggregator.GetEvent<MediatorCollectPresentSignatures>().Subscribe(OnCollectPresentSignatures,true);

      mMediator.BoxEventAggregator.GetEvent<MediatorCollectSelectedPresentSignatures>().Subscribe(OnCollectSelectedPresentSignatures,true);

      mMediator.BoxEventAggregator.GetEvent<MediatorTrainingComplete>().Subscribe(OnTrainingComplete,true);

      mMediator.BoxEventAggregator.GetEvent<MediatorSystemInitialized>().Subscribe(OnSystemInitialized,true);

      mMediator.BoxEventAggregator.GetEvent<MediatorToleranceUpdated>().Subscribe(OnToleranceUpdated,true);

      mMediator.BoxEventAggregator.GetEvent<MediatorUpdateDefaultTolerance>().Subscribe(OnUpdateDefaultTolerance,true);

      mMediator.BoxEventAggregator.GetEvent<MediatorStartConfiguration>().Subscribe(OnMediatorStartConfiguration,true);

      mMediator.BoxEventAggregator.GetEvent<MediatorCancelConfiguration>().Subscribe(OnMediatorCancelConfiguration,true);

      mMediator.BoxEventAggregator.GetEvent<MediatorChargerPowerDown>().Subscribe(OnMediatorChargerPowerdown,true);

      mMediator.BoxEventAggregator.GetEvent<MediatorSetBatteryEjectMode>().Subscribe(OnMediatorSetBatteryEjectMode,true);

      mMediator.BoxEventAggregator.GetEvent<SendCalMessageToMW>().Subscribe(OnMediatorSendCalMessageToMW,true);

      mMediator.BoxEventAggregator.GetEvent<MediatorQueryLockTestStatus>().Subscribe(OnMediatorQueryLockStatus,true);

      mMediator.BoxEventAggregator.GetEvent<MediatorAdjustLockDelay>().Subscribe(OnMediatorAdjustLockDelay,true);

      mMediator.BoxEventAggregator.GetEvent<SetMiddlewareImageStorageOptions>().Subscribe(OnSetAuditImageOptions,true);

      mMediator.BoxEventAggregator.GetEvent<SetMiddlewareOperationalOptions>().Subscribe(OnSetOperationalOptions,true);

      mMediator.BoxEventAggregator.GetEvent<SetCameraDebugOptionsRequest>().Subscribe(OnSetCameraDebugOptionsRequest,true);

      // Initialization has to run before GetGUIAgent, and the aggregator subscriptions above are
      // set up first so that nothing the middleware raises is missed. The myAgent handlers below
      // can only be attached once the agent exists.
      AlriTraInit.AlriTraInit.StartMeUp();	// 4) start up the alritra initializer
      
      myAgent = AlriTraInit.AlriTraInit.GetGUIAgent(); // get a handle to the gui response object 

      myAgent.BoxStateChanged += OnBoxStateChanged; // connect the gui's response to the box state changed event.

      myAgent.ArchiveImageSaved += OnArchiveImageSaved;
      
      myAgent.NewCalImageAvailable += OnNewCalImageAvailable;
      
      myAgent.DrawerTrainingStatus += OnDrawerTrainingStatus; // connect the gui's response to the drawer training status event.  These events give us visibility to background training activities.

      myAgent.DrawerTrainingDataProcessed += OnDrawerTrainingDataProcessed;

      myAgent.ToolAbsentSignaturesAquired += OnToolAbsentSignaturesAquired;

      myAgent.ToolPresentSignaturesAquired += OnToolPresentSignaturesAquired;

      myAgent.MiddlewareHasTrainingQuestion += OnMiddlewareHasTrainingQuestion; // connect the gui's response to the background middleware has a training question

      myAgent.ReadyForDrawerOpenPrompt += OnReadyForDrawerOpenPrompt; // ready to let user open a drawer

      myAgent.ReadyForShutdown += OnReadyForShutdown; // system has responded that it's read to be shutdown
      myAgent.SystemInitializationStatus += OnSystemInitializationStatus; // connect the gui's response to the middleware's system initialization status update

      myAgent.SystemErrorOccurred += OnSystemErrorOccurred; // connect the gui's response to the middleware's system errors
      myAgent.LockBoxCommandResponse += OnLockBoxCommandResponse; // get the response from middleware's lock request so the GUI can report it.

      myAgent.UnlockBoxCommandResponse += OnUnlockBoxCommandResponse; // get the response from middleware's unlock request (to help during the audit process)

      myAgent.BadDrawerCloseError += OnBadDrawerCloseError; // report to GUI that a drawer was closed prematurely

      myAgent.LockedWhenWeShouldBeUnlocked += OnLockedWhenWeShouldBeUnlocked;  // report to GUI that we didin't get an unlock period expected in middleware

      myAgent.UnlockedWhenWeShouldBeLocked += OnUnlockedWhenWeShouldBeLocked;  // report to GUI that we are unlocking when we expected to be locked

      myAgent.UserLogoutComplete += OnUserLogoutComplete; // let the GUI manager system know that the middleware is done with all the image processing/uploading

      myAgent.DrawerToolDetectionStates += OnDrawerToolDetectionStates;

      myAgent.CalStatusUpdate += OnCalStatusUpdate; // let the admin panel walk through the calibration process when needed.

      myAgent.NewChargerStatusAvailable += OnNewChargerStatusUpdate; // Send all updated charger status info to the GUI for posting on the admin panel.

      myAgent.NewChargerResponseAvailable += OnNewChargerResponseAvailable; // Send all charger responses to the GUI for posting.

      myAgent.DrawerTrainingAlignmentError += OnDrawerTrainingAlignmentError; // Send all drawer alignment errors to the GUI for display during drawer training
    }

    void OnUpdateDefaultTolerance(int newValue)
    {
      myAgent.UpdateDefaultTolerance(newValue);
    }

    void OnToleranceUpdated(UpdateTolerancePayload payload)
    {
      myAgent.UpdateTolerance(payload.PocketId, payload.Drawer, payload.Tolerance, payload.IsDefault, payload.Type);
    }

    public CameraCalData[] CameraCalDataArray()
    {
      return myAgent.GetCameraCalData();
    }

    void OnSystemInitialized(object obj)
    {
      // Once the system is initialized, the serial number and the stored image options are pushed
      // to the middleware, so the middleware has them before any archive image is saved.
      myAgent.SendToolBoxSerialNumber(mMediator.SerialNumber);
      myAgent.SetArchiveImageStorageOptions(mMediator.AuditImageOption, mMediator.ImageQuality);
    }

    void OnTrainingComplete(int drawer)
    {
      myAgent.DrawerTrainingComplete(drawer);
    }

    void OnCollectAbsentSignatures(int drawer)
    {
      myAgent.CollectToolAbsentSignatures(drawer);
    }

    void OnCollectSelectedAbsentSignatures(SelectedToolTrainingData trainingData)
    {
      myAgent.CollectSelectedToolsAbsentSignatures(trainingData.Drawer, trainingData.SelectedTools);
    }

    void OnCollectPresentSignatures(int drawer)
    {
      myAgent.CollectToolPresentSignatures(drawer);
    }

    void OnCollectSelectedPresentSignatures(SelectedToolTrainingData trainingData)
    {
      myAgent.CollectSelectedToolsPresentSignatures(trainingData.Drawer, trainingData.SelectedTools);
    }

    void OnMediatorTrainDrawer(TrainDrawerPayload payload)
    {
      myAgent.TrainDrawer(payload.FoamFile, payload.Drawer, payload.ForceAbsentSigs);
    }

    void OnMediatorMiddlewareTrainingQuestionResponse(bool response)
    {
      // The second argument is always an empty string; only the yes/no answer is passed through.
      myAgent.TrainingQuestionResponse(response, "");
    }

    void OnMediatorCancelTraining(object obj)
    {
      myAgent.CancelTraining();
    }

    void OnMediatorStartConfiguration(object obj)
    {
      // The payload must be a CameraSystemConfig, because the direct cast throws an
      // InvalidCastException for any other type.
      myAgent.SetCameraSystemConfig((CameraSystemConfig)obj);
    }

    void OnMediatorCancelConfiguration(object obj)
    {
      myAgent.CancelCameraSystemConfig();
    }

    void OnMediatorSendCalMessageToMW(CalMessage message)
    {
      myAgent.SendCalMessage(message);
    }

    void OnMediatorQueryLockStatus(object obj)
    {
      myAgent.QueryLockState();
    }

    void OnMediatorAdjustLockDelay(LockDelayInfo lockInfo)
    {
      myAgent.SetLockSwitchDelay(lockInfo.UnlockDelay, lockInfo.LockDelay);
    }

    void OnMediatorChargerPowerdown(int delaySeconds)
    {
      AlriTra.Common.Log.Write(AlriTra.Common.Log.Type.Debug, "Charger Powerdown - About to tell middleware");
      myAgent.SendChargerPowerDown(delaySeconds);
    }

    void OnMediatorSetBatteryEjectMode(BatteryEjectModeCommand mode)
    {
      myAgent.SetBatteryEjectMode(mode);
    }

    #region BoxState changes event handling
    /// <summary>
    /// The central handling point for any middleware BoxState change event.  Distributes the event to any interested consumers.
    /// </summary>
    /// <param name="state">The box's new state.</param>
    /// <param name="status">The box's drawer status.</param>
    void OnBoxStateChanged(BoxState state, DrawerClosedStatus status)
    {
      mMediator.BoxEventAggregator.GetEvent<MediatorBoxStateChanged>().Publish(new DranoRio.BoxStateMsg() { State = state, Status = status });
    }

    void OnArchiveImageSaved(int drawer, DateTime time, string path, ImageType imagetype)
    {
      // Without an open database connection the file-transfer record cannot be saved, so the event
      // log entry is skipped as well.
      if (mMediator.DbConnection != null) // I can't successfully add a File Transfer if the database connection is not open.
      {
        // Images saved during drawer training are neither queued for upload nor logged.
        if (!mMediator.TrainingActive) // Don't count training images as something to upload
        {
          AlriTra.Common.FileTypes type = imagetype == ImageType.AUDIT ? AlriTra.Common.FileTypes.Csf : AlriTra.Common.FileTypes.Jpeg;

          // The middleware names archive images Dwr<drawer, 2 digits><image type><time><serial>.jpg, so the
          // timestamp starts right after the image type's name.
          int subPathStartIndex = path.IndexOf(imagetype.ToString(), StringComparison.Ordinal) + imagetype.ToString().Length; // the file time is embedded right after the image type

          // The 14 characters read here must match yyyyMMddHHmmss exactly, for example
          // "20240102030405". Any other characters make ParseExact throw a FormatException inside
          // this event handler.
          DateTime filetime = DateTime.ParseExact(path.Substring(subPathStartIndex, "yyyyMMddHHmmss".Length), "yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture);
          FileTransferRequest request = new FileTransferRequest() { Type = type, Index = drawer, FileTime = filetime };
          request.SaveToDb(mMediator.DbConnection);

          // This uses CurrentEmployee without a null check, so an image saved while no employee is
          // set throws here, after the transfer request has already been saved.
          EventLog eventt = new EventLog()
          {
            EventTime = time,
            ActionId = (short)LogActions.ArchiveImage,
            Drawer = drawer,
            EmployeeId = mMediator.CurrentEmployee.EmployeeId,
            Data = imagetype.ToString(),
            Image = path,
          };
          // Location ids are optional, and they stay unset when no location is selected.
          if (mMediator.CurrentParentLocation != null) { eventt.ParentId = mMediator.CurrentParentLocation.ParentId; }
          if (mMediator.CurrentChildLocation != null) { eventt.ChildId = mMediator.CurrentChildLocation.ChildId; }

          mMediator.BoxEventAggregator.GetEvent<ReportLogEvent>().Publish(eventt);
        }
      }
    }

    void OnDrawerToolDetectionStates(int drawer, Dictionary<int, PocketDetectionData> toolStates)
    {
      mMediator.BoxEventAggregator.GetEvent<MediatorToolDetectionStates>().Publish(new DranoRio.DrawerToolDetectionStates() { drawer = drawer, toolStates = toolStates });
    }

    void OnNewChargerStatusUpdate(ChargerStatus status)
    {
      mMediator.BoxEventAggregator.GetEvent<MediatorChargerStatusUpdate>().Publish(status);
    }

    void OnNewChargerResponseAvailable(int command, byte [] payload)
    {
      // ChargerResponse is set with default(...) and then assigned field by field, so any field
      // not set here keeps its default value.
      ChargerResponse response = default(ChargerResponse);
      response.command = command;
      response.payload = payload;

      mMediator.BoxEventAggregator.GetEvent<MediatorChargerResponse>().Publish(response);
    }

    /// <summary>
    /// Respond to middleware events that occur when the system has a new calibration image available for annotation
    /// </summary>
    /// <param name="eeCalImage">Packaged as an AlriTra EBMP</param>
    void OnNewCalImageAvailable(byte[] eeCalImage, int camera)
    {
      mMediator.BoxEventAggregator.GetEvent<NewCalImageReady>().Publish(new CalImage() { CamIndex = camera, Image = eeCalImage});
    }

    /// <summary>
    /// respond to middleware messages regarding drawer training progress
    /// </summary>
    void OnDrawerTrainingStatus(ReturnValue returnValue, string description)
    {
      mMediator.BoxEventAggregator.GetEvent<MediatorTrainingStatusUpdate>().Publish(description);
    }

    /// <summary>
    /// Respond to middleware messages regarding the processing of training data (including values to signigy when complete)
    /// </summary>
    void OnDrawerTrainingDataProcessed(ReturnValue returnValue, string description)
    {
      mMediator.BoxEventAggregator.GetEvent<MediatorDrawerTrainingDataProcessed>().Publish(new MsgResponse() { Description = description, Value = returnValue });
    }

    /// <summary>
    /// respond to middleware messages for when training signatures have been aquired.
    /// </summary>
    void OnToolAbsentSignaturesAquired(ReturnValue returnValue, string description)
    {
       // Only a signal is published here. The return value and description are dropped, so
       // subscribers cannot tell success from failure.
       mMediator.BoxEventAggregator.GetEvent<MediatorAbsentSignaturesCollected>().Publish(new object());
    }

    void OnToolPresentSignaturesAquired(ReturnValue value, string description, int drawer, Dictionary<int, int> cameraTagData, List<int> scannedPocketIds)
    {
      mMediator.BoxEventAggregator.GetEvent<MediatorPresentSigsAquired>().Publish(new PresentSigAcquiredResponse() { Description = description, Value = value, Drawer = drawer, CameraTagData = cameraTagData, ScannedPocketIds = scannedPocketIds });
    }

    /// <summary>
    /// Respond to the middleware requesting a training question response from the user.
    /// </summary>
    void OnMiddlewareHasTrainingQuestion(string question, string trueButton, string falseButton)
    {
      mMediator.BoxEventAggregator.GetEvent<MediatorMiddlewareTrainingQuestion>().Publish(new QuestionData() { QuestionText = question, TrueText = trueButton, FalseText = falseButton });
    }

    /// <summary>
    /// Prompt the user that the system is ready to unlatch a drawer for loading
    /// </summary>
    /// <param name="sender">Who raised the event.</param>
    /// <param name="e">The event arguments.</param>
    void OnReadyForDrawerOpenPrompt(object sender, EventArgs e)
    {
      mMediator.BoxEventAggregator.GetEvent<MediatorReadyForDrawerOpenPrompt>().Publish(new object());
    }

    /// <summary>
    /// Handles the middleware notification that it's time to shut off the system.  It's safe to physically cut power at this point.
    /// </summary>
    /// <param name="returnvalue">Values for success/failure.</param>
    void OnReadyForShutdown(ReturnValue returnvalue, string description)
    {
      // The log is flushed before the shutdown call because power may be cut as soon as
      // HardwareShutdownComplete runs, and any buffered log lines would be lost.
      AlriTra.Common.Log.Write("Got middleware confirmation that it's ready for shutdown");
      AlriTra.Common.Log.Flush();
      mMediator.HardwareShutdownComplete(returnvalue, description);
    }

    #endregion

    /// <summary>
    /// Check if we have a valid target intensity at system startup.  It should always be present in the configuration file, but we've seen
    /// bugs before where it was not there.
    /// </summary>
    bool CheckValidTargetIntensityAtStartup()
    {
      // -1 stands for "unknown". It is used if reading camera 0's calibration data throws, for
      // example when the array is null or empty.
      int current = -1;

      try { current = mMediator.CameraCalDataArray[0].camChipData.targetIntensity; }
      catch (Exception e)
      {
        AlriTra.Common.Log.Write(e);
      }

      // The stored parameter is -1 when no target intensity has been recorded yet.
      if (mMediator.CameraTargetIntensity == -1) // no value recorded in the parameters yet
      {
        // Only values strictly between 64 and 250 are accepted and persisted. For example, 128 is
        // saved, but 64 or 250 is only logged. Either way this branch returns true.
        if ((current > 64) && (current < 250)) // It's valid!
        {
          AlriTra.Common.Log.Write("No target intensity recorded in parameters, saving camera value {0}", current);
          mMediator.CameraTargetIntensity = current;
          mMediator.SetLongParameter(AlriTra.Common.BoxParameterNames.TargetIntensity, current);
        }
        else
        {
          AlriTra.Common.Log.Write("No valid target intensity reported from camera, assuming bad init");
        }

        return true;
      }
      else
      {
        // When the camera reports -1 because the read failed, that also counts as a mismatch here.
        if (current != mMediator.CameraTargetIntensity)
        {
          AlriTra.Common.Log.Write(AlriTra.Common.Log.Type.Error, "Camera target intensity DID NOT MATCH recorded value");
          // The recorded parameter wins over the camera value. Writing it back into element 0
          // fails if the array could not be read above, and that failure is logged.
          try { mMediator.CameraCalDataArray[0].camChipData.targetIntensity = mMediator.CameraTargetIntensity; } // hardcode it.
          catch (Exception ex) { AlriTra.Common.Log.Write(ex); }
          // Returning false makes a successful init be reported as CALIBRATION_REQUIRED.
          return false;
        }
        else
        {
          AlriTra.Common.Log.Write("Confirmed camera target intensity matched recorded value");
          return true;
        }
      }
    }

    /// <summary>
    /// respond to middleware messages for system initialization progress updates.
    /// </summary>
    void OnSystemInitializationStatus(ReturnValue returnvalue, string description)
    {
      // The intensity check runs on every status update, whatever its result, so a mismatch is
      // logged and overwritten each time.
      bool ok = CheckValidTargetIntensityAtStartup();

      if (returnvalue == ReturnValue.SUCCESS)
      {
        if (ok) { mMediator.BoxEventAggregator.GetEvent<MediatorReportSystemInitializationStatus>().Publish(new MsgResponse() { Description = description, Value = returnvalue }); }
        else
        {
          mMediator.BoxEventAggregator.GetEvent<MediatorReportSystemInitializationStatus>().Publish(new MsgResponse() { Description = Common.Resources.GUIStrings.CalibrationRequired, Value = ReturnValue.CALIBRATION_REQUIRED});
        }
      }
      else if (returnvalue == ReturnValue.ALRITRA_TENSION_FAILURE)
      {
        mMediator.BoxEventAggregator.GetEvent<MediatorReportSystemInitializationStatus>().Publish(new MsgResponse() { Description = description, Value = returnvalue });
      }
      else if (returnvalue == ReturnValue.CALIBRATION_REQUIRED)
      {
        mMediator.BoxEventAggregator.GetEvent<MediatorReportSystemInitializationStatus>().Publish(new MsgResponse() { Description = description, Value = returnvalue });
      }
      else if (returnvalue == ReturnValue.FAILURE)
      {
        // A FAILURE on the first status update triggers one automatic reinitialize. Any later
        // FAILURE, or an exception thrown by ReinitializeSystem, is reported to the GUI instead.
        try
        {
          if (mFirstInitAttempt)
            myAgent.ReinitializeSystem();
          else
            mMediator.BoxEventAggregator.GetEvent<MediatorReportSystemInitializationStatus>().Publish(new MsgResponse() { Description = description, Value = returnvalue });
        }
        catch
        {
          mMediator.BoxEventAggregator.GetEvent<MediatorReportSystemInitializationStatus>().Publish(new MsgResponse() { Description = description, Value = returnvalue });
        }
      }
      else
      {
        mMediator.BoxEventAggregator.GetEvent<MediatorReportSystemInitializationStatus>().Publish(new MsgResponse() { Description = description, Value = returnvalue });
      }
      // This is cleared after every update, including a success. So the single retry applies only
      // when the first status received is a FAILURE.
      mFirstInitAttempt = false;
    }

    /// <summary>
    /// respond to middleware messages for system error events.
    /// </summary>
    void OnSystemErrorOccurred(ReturnValue returnValue, string description)
    {
      mMediator.BoxEventAggregator.GetEvent<MediatorReportBoxError>().Publish(new MsgResponse() { Description = description, Value = returnValue }); // report any error regardless of type
    }

    void OnLockBoxCommandResponse(ReturnValue returnValue, string description)
    {
      // While a lock test is running, lock responses go to the test status instead of the normal
      // lock-command channel.
      if (!mMediator.TestingLock)
      {
        mMediator.BoxEventAggregator.GetEvent<MediatorLockCmdResponse>().Publish(new MsgResponse() { Description = description, Value = returnValue });
      }
      else
      {
        mMediator.BoxEventAggregator.GetEvent<MediatorLockTestStatus>().Publish(new MsgResponse() { Value = returnValue, Description = description });
      }
    }

    void OnUnlockBoxCommandResponse(ReturnValue returnvalue, string description)
    {
      // Unlock responses are routed in priority order: lock test first, then audit, then the
      // normal login path. Each earlier case returns so that only one subscriber is told.
      if (mMediator.TestingLock)
      {
        mMediator.BoxEventAggregator.GetEvent<MediatorLockTestStatus>().Publish(new MsgResponse() { Value = returnvalue, Description = description });
        return;
      }

      if (mMediator.AuditingBox)
      {
        mMediator.BoxEventAggregator.GetEvent<MediatorBoxUnlockedDuringAudit>().Publish(new MsgResponse() { Value = returnvalue, Description = description });
        return;
      }

      // A normal unlock finishes the login. The ready sound plays only on success.
      mMediator.BoxEventAggregator.GetEvent<MediatorLogInComplete>().Publish(new MsgResponse() { Value = returnvalue, Description = description });
      if (returnvalue == ReturnValue.SUCCESS) { mMediator.PlaySound(SoundFiles.READY); }
    }

    void OnBadDrawerCloseError(ReturnValue returnvalue, string description, int drawer, bool trainingmode)
    {
      mMediator.BoxEventAggregator.GetEvent<MediatorIncompleteDrawerScan>().Publish(new BadDrawerScanPayload() { Value = returnvalue, Description = description, Drawer = drawer, TrainingMode = trainingmode });
    }

    void OnLockedWhenWeShouldBeUnlocked(object sender, EventArgs e)
    {
      if (mMediator.TestingLock)
      {
        mMediator.BoxEventAggregator.GetEvent<MediatorLockTestStatus>().Publish(new MsgResponse() { Value = ReturnValue.LOCKED_WHEN_UNLOCKED_EXPECTED, Description = Common.Resources.GUIStrings.UnexpectedlyLocked });
        return;
      }

      // The unexpected lock is recorded in the log before the GUI error is shown. During a lock
      // test it is neither logged nor shown as an error.
      mMediator.CreateLogEvent(LogActions.SpontaneousLock); // make sure we record this!
      mMediator.BoxEventAggregator.GetEvent<MediatorReportBoxError>().Publish(new MsgResponse() { Value = ReturnValue.LOCKED_WHEN_UNLOCKED_EXPECTED, Description = Common.Resources.GUIStrings.UnexpectedlyLocked, Buttons = ButtonOptions.OK });
    }

    void OnUnlockedWhenWeShouldBeLocked(object sender, EventArgs e)
    {
      if (mMediator.TestingLock)
      {
        mMediator.BoxEventAggregator.GetEvent<MediatorLockTestStatus>().Publish(new MsgResponse() { Value = ReturnValue.UNLOCKED_WHEN_LOCKED_EXPECTED, Description = Common.Resources.GUIStrings.UnexpectedlyUnlocked });
        return;
      }
      

      // As with the unexpected lock, the event is logged first, and lock tests skip both the log
      // entry and the error.
      mMediator.CreateLogEvent(LogActions.SpontaneousUnlock); // make sure we record this!
      mMediator.BoxEventAggregator.GetEvent<MediatorReportBoxError>().Publish(new MsgResponse() { Value = ReturnValue.UNLOCKED_WHEN_LOCKED_EXPECTED, Description = Common.Resources.GUIStrings.UnexpectedlyUnlocked, Buttons = ButtonOptions.OK });
    }

    void OnUserLogoutComplete(ReturnValue returnValue, string description)
    {
      // We need to inform everybody, and specifically the AuditImagesUploadManager.  
      mMediator.BoxEventAggregator.GetEvent<MiddlewareAuditImagesUploaded>().Publish(new MsgResponse() { Description = description, Value = returnValue });
    }

    void OnCalStatusUpdate(CalMessage message)
    {
      mMediator.BoxEventAggregator.GetEvent<MediatorReportCalStatus>().Publish(message);
    }

    public void OnSetAuditImageOptions(ImageOptions options)
    {
      this.myAgent.SetArchiveImageStorageOptions(options.StorageOptions, options.Quality);
    }

    public void OnSetOperationalOptions(short flags)
    {
      this.myAgent.SetOperationalOptions(flags);
    }

    public void OnSetCameraDebugOptionsRequest(bool paintRois)
    {
      this.myAgent.SetCameraDebugOptions(paintRois);
    }

    public void OnDrawerTrainingAlignmentError(TrainingAlignmentError error)
    {
      mMediator.BoxEventAggregator.GetEvent<DrawerTrainingAlignmentError>().Publish(error);
    }

    #region MediatorBox Control Events - Lock v Unlock

    void OnMediatorRequestUnlockOfBox(bool prodMode)
    {
      myAgent.UnlockToolBox(prodMode);
    }

    void OnMediatorRequestLockOfBox(object sender, EventArgs e)
    {
      // The "as" cast yields null for any other EventArgs type, and reading bea.value would then
      // throw a NullReferenceException.
      boolEventArgs bea = e as boolEventArgs;
      myAgent.LockToolBox(bea.value);
    }

    #endregion

    #region MediatorBox Control Events - BoxShutDown
    /// <summary>
    /// Respond to a mediator event to kick off the system's shutdown process.
    /// </summary>
    public void OnMediatorRequestSystemShutdown(object sender, EventArgs e)
    {
      myAgent.BeginShutdownSequence();
    }
    #endregion
  }
}
