/*
 * Relays events from the mediator to GUI subscribers, and passes GUI requests back to the
 * mediator. The constructor subscribes one private handler to each mediator event it needs. Most
 * handlers check that the GUI has subscribed, sometimes log, and raise the matching public event
 * with the same or lightly repacked arguments. The public API methods log the request and call a
 * mediator method or set a mediator property. The system-initialization result is the one stateful
 * case: if it arrives before the GUI has subscribed, it is stored and offered once more by a
 * one-shot timer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using AlriTra.Common;
using AlriTraInit;

namespace AlriTra
{
    public class GUIAgent : IColleague, IGUIAgent
    {
        public event DrawerToolDetectionStatesDelegate DrawerToolDetectionStates;

        public event BoxStateDelegate BoxStateChanged;
        
        public event ArchiveImageDelegate ArchiveImageSaved;

        public event CommandResponseDelegate DrawerTrainingDataProcessed;

        public event CommandResponseDelegate ToolAbsentSignaturesAquired;

        public event PresentSignaturesAcquiredDelegate ToolPresentSignaturesAquired;

        public event CommandResponseDelegate ReadyForShutdown;

        public event CalImageDelegate NewCalImageAvailable;

        public event ChargerStatusDelegate NewChargerStatusAvailable;

        public event ChargerResponseDelegate NewChargerResponseAvailable;

        public event CommandResponseDelegate SystemErrorOccurred;

        public event CommandResponseDelegate SystemInitializationStatus;

        public event CommandResponseDelegate DrawerTrainingStatus;

        public event CommandResponseDelegate UserLogoutComplete;

        public event CommandResponseDelegate LockBoxCommandResponse;

        public event BadDrawerCloseDelegate BadDrawerCloseError;
        
        public event CalStatusUpdateDelegate CalStatusUpdate;

        public event EventHandler LockedWhenWeShouldBeUnlocked;
        
        public event EventHandler UnlockedWhenWeShouldBeLocked;

        public event EventHandler ReadyForDrawerOpenPrompt;

        public event CommandResponseDelegate UnlockBoxCommandResponse;

        public event TrainingQuestionDelegate MiddlewareHasTrainingQuestion;

        public event DrawerTrainingAlignmentErrorDelegate DrawerTrainingAlignmentError;

        /// <summary>
        /// Source of every relayed event and target of every request. It is set once in the
        /// constructor and is never null-checked afterwards.
        /// </summary>
        private readonly IMediator mMediator;
        /// <summary>
        /// Created only when an init result arrives with no subscriber. It fires once and is
        /// disposed inside its own Elapsed handler.
        /// </summary>
        private Timer mInitTimer;
        /// <summary>
        /// Holds the status and message of an init result that arrived while nobody listened, so
        /// InitTimerElapsed can report it later.
        /// </summary>
        private Error mInitError;
        /// <summary>
        /// Taken only by OnBoxStateUpdated. Concurrent box-state notifications are logged and
        /// raised one after another instead of interleaving.
        /// </summary>
        private readonly object mLockObject = new object();
        /// <summary>
        /// Subscribes right away, so events the mediator raises from this point reach the handlers
        /// below. Handlers that read mMediator.TrainingMode need the mediator passed here to be the
        /// one raising the events.
        /// </summary>
        public GUIAgent(IMediator mediator)
        {
            mMediator = mediator;
            mMediator.MediatorSystemInitResult += OnMediatorSystemInitResult;
            mMediator.MediatorShutdownActivated += OnMediatorShutdownActivated;
            mMediator.MediatorDrawerToolDetectionStates += OnMediatorDrawerToolDetectionStates;
            mMediator.MediatorTrainingStatusUpdate += OnMediatorTrainingStatusUpdate;
            mMediator.MediatorFoamFileProcessed += OnMediatorFoamFileProcessed;
            mMediator.MediatorAbsentSignaturesCollected += OnMediatorAbsentSignaturesCollected;
            mMediator.MediatorPresentSignaturesCollected += OnMediatorPresentSignaturesCollected;
            mMediator.MediatorReadyForDrawerOpenPrompt += OnMediatorReadyForDrawerOpenPrompt;
            mMediator.MediatorAskTrainingQuestion += OnMediatorAskTrainingQuestion;
            mMediator.MediatorBadDrawerClosed += OnMediatorBadDrawerClosed;
            mMediator.MediatorBoxStateUpdated += OnBoxStateUpdated;
            mMediator.MediatorArchiveImageCreated += OnArchiveImageCreated;
            mMediator.MediatorLockedWhenWeShouldBeUnlocked += OnMediatorLockedWhenWeShouldBeUnlocked;
            mMediator.MediatorUnlockedWhenWeShouldBeLocked += OnMediatorUnlockedWhenWeShouldBeLocked;
            mMediator.MediatorCalStatusUpdate += OnMediatorCalStatusUpdate;
            mMediator.MediatorSendBoxLockUnlockResult += OnMediatorBoxLockUnlockResult;
            mMediator.MediatorUserLogoutComplete += OnMediatorUserLogoutComplete;
            mMediator.MediatorTrainingAlignmentError += OnMediatorTrainingAlignmentError;
            mMediator.MediatorSystemErrorOccurred += OnMediatorSystemErrorOccurred;
        }
        /// <summary>
        /// If the GUI subscribes after initialization finishes, the result would otherwise be lost.
        /// In that case it is kept in mInitError and offered again 5000 ms later by
        /// InitTimerElapsed. If there is still no subscriber then, only a log line is written.
        /// </summary>
        private void OnMediatorSystemInitResult(ReturnValue status, string msg)
        {
            if (SystemInitializationStatus != null)
            {
                Log.Write("GUI Agent reporting SystemInitializationStatus event {0}:{1}", status, msg);
                SystemInitializationStatus(status, msg);
            }
            else
            {
                Log.Write("Apparently the GUI doesn't give a crap that we are initialized.");
                mInitError = new Error(status, msg);
                // AutoReset false makes Elapsed fire once, so the stored result is offered a
                // single time.
                mInitTimer = new Timer(5000) {AutoReset = false};
                mInitTimer.Elapsed += InitTimerElapsed;
                mInitTimer.Start();
            }
        }

        /// <summary>
        /// Replies at once with Success and a null message. No other work happens here before the
        /// GUI is told it may shut down.
        /// </summary>
        private void OnMediatorShutdownActivated(object sender, EventArgs e)
        {
            if (ReadyForShutdown != null)
            {
                ReadyForShutdown(ReturnValue.Success, null);
            }
        }

        private void OnMediatorDrawerToolDetectionStates(int drawer, Dictionary<int, PocketDetectionData> toolStates)
        {
            if (DrawerToolDetectionStates != null)
            {
                DrawerToolDetectionStates(drawer,toolStates);
            }
        }

        /// <summary>
        /// Training progress text is always tagged ReturnValue.InitStatus, whatever produced it, so
        /// the GUI can tell it apart from real results.
        /// </summary>
        private void OnMediatorTrainingStatusUpdate(string msg)
        {
            if (DrawerTrainingStatus != null)
            {
                DrawerTrainingStatus(ReturnValue.InitStatus, msg);
            }
        }

        /// <summary>
        /// The log line is written even when no GUI handler is attached, so the log can show a
        /// processed foam file that nobody was told about.
        /// </summary>
        private void OnMediatorFoamFileProcessed(ReturnValue returnValue, string description)
        {
            if(DrawerTrainingDataProcessed != null)
            {
                DrawerTrainingDataProcessed(returnValue, description);
            }
            Log.Write("Telling GUI we have processed foam file so he can prompt user to open drawer and remove tools.");
        }

        private void OnMediatorAbsentSignaturesCollected(ReturnValue returnValue, string description)
        {
            if (ToolAbsentSignaturesAquired != null)
            {
                Log.Write("GUI Agent reporting that tool absent signatures have been collected.");
                ToolAbsentSignaturesAquired(returnValue, description);
            }
        }

        /// <summary>
        /// All five arguments go through unchanged, including the camera tag map and the scanned
        /// pocket id list.
        /// </summary>
        private void OnMediatorPresentSignaturesCollected(ReturnValue returnValue, string description, int drawer, Dictionary<int, int> cameraTagData, List<int> scannedPocketIds)
        {
            if (ToolPresentSignaturesAquired != null)
            {
                Log.Write("GUI Agent reporting that tool present signatures have been collected.");
                ToolPresentSignaturesAquired(returnValue, description, drawer, cameraTagData, scannedPocketIds);
            }
        }

        /// <summary>
        /// Logging happens before the subscriber check, unlike most handlers here. The event is
        /// raised with this agent as sender and null event args.
        /// </summary>
        private void OnMediatorReadyForDrawerOpenPrompt(object sender, EventArgs e)
        {
            Log.Write("GUI Agent reporting that we are ready for drawer open prompt to user.");
            if (ReadyForDrawerOpenPrompt != null)
            {
                ReadyForDrawerOpenPrompt(this, null);
            }
        }

        private void OnMediatorAskTrainingQuestion(string question, string trueButton, string falseButton)
        {
            if (MiddlewareHasTrainingQuestion != null)
            {
                MiddlewareHasTrainingQuestion(question, trueButton, falseButton);
            }
        }
        /// <summary>
        /// Suppression uses the mediator's current TrainingMode, not the trainingMode argument,
        /// which is only forwarded. When the mediator is in training mode, nothing reaches the GUI.
        /// </summary>
        private void OnMediatorBadDrawerClosed(ReturnValue returnValue, string description, int drawer, bool trainingMode)
        {
            if (BadDrawerCloseError != null  && !mMediator.TrainingMode)
            {
                BadDrawerCloseError(returnValue, description, drawer, trainingMode);
            }
        }
        /// <summary>
        /// Subscribers run while mLockObject is held. A slow BoxStateChanged handler therefore
        /// delays any other box-state update arriving on another thread.
        /// </summary>
        private void OnBoxStateUpdated(BoxState state, DrawerClosedStatus status)
        {
            lock (mLockObject)
            {
                if (BoxStateChanged != null)
                {
                    // The closed-drawer status is logged only for BoxErrorDrawerClosed, but
                    // subscribers always receive it.
                    if (state == BoxState.BoxErrorDrawerClosed)
                    {
                        Log.Write("GUI Agent reported Box Status event: {0}, {1}", state.ToString(), status.ToString());
                    }
                    else
                    {
                        Log.Write("GUI Agent reported Box Status event: {0}", state.ToString());
                    }
                    BoxStateChanged(state, status);
                }
            }
        }
        /// <summary>
        /// Only drawer, time, file name and type go to the GUI. These are the fields ImageArchiver
        /// fills in when it reports a saved file.
        /// </summary>
        private void OnArchiveImageCreated(ArchiveImageData data)
        {
            if (ArchiveImageSaved != null)
            {
                Log.Write("GUI Agent reporting new archive image available {0}", data.fileName);
                ArchiveImageSaved(data.drawer, data.time, data.fileName, data.type);
            }
        }
        /// <summary>
        /// Lock-state mismatches are not reported while the mediator is in training mode. The event
        /// carries this agent as sender and null args.
        /// </summary>
        private void OnMediatorLockedWhenWeShouldBeUnlocked(object sender, EventArgs e)
        {
            if (LockedWhenWeShouldBeUnlocked != null && !mMediator.TrainingMode)
            {
                Log.Write("GUI Agent reporting that we are locked when we should be unlocked.");
                LockedWhenWeShouldBeUnlocked(this,null);
            }
        }
        /// <summary>
        /// Same training-mode suppression as the locked-when-unlocked case above.
        /// </summary>
        private void OnMediatorUnlockedWhenWeShouldBeLocked(object sender, EventArgs e)
        {
            if (UnlockedWhenWeShouldBeLocked != null && !mMediator.TrainingMode)
            {
                Log.Write("GUI Agent reporting that we are unlocked when we should be locked.");
                UnlockedWhenWeShouldBeLocked(this, null);
            }
        }
        private void OnMediatorCalStatusUpdate(CalMessage message)
        {
            if (CalStatusUpdate != null)
            {
                CalStatusUpdate(message);
            }
        }

        private void OnMediatorTrainingAlignmentError(TrainingAlignmentError error)
        {
            if (DrawerTrainingAlignmentError != null)
            {
                DrawerTrainingAlignmentError(error);
            }
        }

        /// <summary>
        /// One mediator result is split into two GUI events by wasLock. With no subscriber for the
        /// chosen event, the result is dropped silently.
        /// </summary>
        private void OnMediatorBoxLockUnlockResult(bool wasLock, ReturnValue retVal, string msg)
        {
            if (wasLock)
            {
                if (LockBoxCommandResponse != null)
                {
                    LockBoxCommandResponse(retVal, msg);
                }
            }
            else if (UnlockBoxCommandResponse != null)
            {
                UnlockBoxCommandResponse(retVal, msg);
            }
        }
        
        private void OnMediatorUserLogoutComplete(ReturnValue status, string msg)
        {
            if(UserLogoutComplete != null)
            {
                UserLogoutComplete(status, msg);
            }
        }

        /// <summary>
        /// The error is logged only when a subscriber exists, so unhandled system errors leave no
        /// trace here.
        /// </summary>
        private void OnMediatorSystemErrorOccurred(ReturnValue returnValue, string description)
        {
            if (SystemErrorOccurred != null)
            {
                Log.Write("System reporting a {0}: {1}", returnValue.ToString(), description);
                SystemErrorOccurred(returnValue, description);
            }
        }

        /// <summary>
        /// Does nothing; all wiring happens in the constructor.
        /// </summary>
        public void Start()
        {
        }

        public override string ToString()
        {
            return "GUI Agent";
        }

        #region API methods
        /// <summary>
        /// Returns whatever the mediator's CameraCalDataArray property yields, with no logging.
        /// </summary>
        public CameraCalData[] GetCameraCalData()
        {
            return mMediator.CameraCalDataArray;
        }
        /// <summary>
        /// ImageArchiver reads this value from the mediator and puts it at the end of every archive
        /// file name.
        /// </summary>
        public void SendToolBoxSerialNumber(string serialNumber)
        {
            Log.Write("{0}: Got tool box serial number from GUI: {1}.",ToString(),serialNumber);
            mMediator.BoxSerialNumber = serialNumber;
        }
        public void LockToolBox(bool keepAlive)
        {
            Log.Write("{0}: Got request to LOCK the tool box.  KeepAlive = {1}",ToString(),keepAlive);
            mMediator.LockBox(keepAlive);
        }
        /// <summary>
        /// Quality is written every time, but the audit update flag is raised only when the storage
        /// option actually changes. Example: the option stays the same while quality goes 50 to 80;
        /// Configuration.ImageQuality becomes 80 and AuditImageOptionsUpdateNeeded is left as it
        /// was. Outside training mode, ImageArchiver uses this quality with a floor of 25.
        /// </summary>
        public void SetArchiveImageStorageOptions(ImageStorageOptions option, int quality)
        {
            Log.Write("GUIAgent got request to set image storage options to {0} image quality {1}", 
                option.ToString(),quality);
            mMediator.Configuration.ImageQuality = quality;

            if (mMediator.ImageStoringSetting == option)
            {
                return;
            }

            mMediator.ImageStoringSetting = option;
            mMediator.AuditImageOptionsUpdateNeeded = true;
        }
        /// <summary>
        /// A call with unchanged flags returns before logging, so repeats are silent. A change
        /// stores the flags and marks them as needing an update.
        /// </summary>
        public void SetOperationalOptions(short flags)
        {
            if (mMediator.OperationalOptions == flags)
            {
                return;
            }
            Log.Write("GUIAgent got request to set operational options to {0}", flags);
            mMediator.OperationalOptions = flags;
            mMediator.OperationalOptionsUpdateNeeded = true;
        }
        /// <summary>
        /// The production-mode flag is passed through to the mediator as is.
        /// </summary>
        public void UnlockToolBox(bool inProductionMode)
        {
            Log.Write("{0}: Got request to UNLOCK the tool box, production mode = {1}",ToString(),inProductionMode);
            mMediator.UnlockBox(inProductionMode);
        }

        public void CancelTraining()
        {
            Log.Write(Log.Type.Info, "GUI requested cancellation of training");
            mMediator.CancelTraining();
        }
        /// <summary>
        /// forceAbsentSigs is forwarded with the file name and drawer. This agent does not read or
        /// check the file.
        /// </summary>
        public void TrainDrawer(string fileName, int drawer, bool forceAbsentSigs)
        {
            Log.Write(Log.Type.Info, "GUI requested training of drawer{0} with force training of absent signatures to {1}",drawer, forceAbsentSigs.ToString());
            mMediator.TeachDrawer(fileName, drawer, forceAbsentSigs);
        }
        public void CollectToolAbsentSignatures(int drawer)
        {
            Log.Write(Log.Type.Info, "GUI requested collect tools absent signatures for drawer{0}",drawer);
            mMediator.CollectAbsentSignatures(drawer);
        }

        /// <summary>
        /// Aggregate appends each id followed by a space. For drawer 2 and ids 5, 7, the log reads
        /// "...drawer 2 for tool IDs 5 7 ". A null list throws here, before the mediator is called.
        /// </summary>
        public void CollectSelectedToolsAbsentSignatures(int drawer, List<int> pocketIds)
        {
            string transactionDesc = string.Format("GUI requested collect tools absent signatures in drawer {0} for tool IDs ",
                drawer);
            transactionDesc = pocketIds.Aggregate(transactionDesc,(current, toolId) => current + string.Format("{0} ",toolId));
            Log.Write(Log.Type.Info, transactionDesc);
            mMediator.CollectSelectedToolsAbsentSignatures(drawer, pocketIds);
        }
        public void CollectToolPresentSignatures(int drawer)
        {
            Log.Write(Log.Type.Info, "GUI requested collect tools present signatures for drawer{0}", drawer);
            mMediator.CollectPresentSignatures(drawer);
        }
        /// <summary>
        /// Builds the same id list as the absent-signature version, then requests present
        /// signatures for just those pockets.
        /// </summary>
        public void CollectSelectedToolsPresentSignatures(int drawer, List<int> pocketIds)
        {
            string transactionDesc = string.Format("GUI requested collect tools present signatures in drawer {0} for tool IDs ",
                drawer);
            transactionDesc = pocketIds.Aggregate(transactionDesc, (current, toolId) => current + string.Format("{0} ", toolId));
            Log.Write(Log.Type.Info, transactionDesc);
            mMediator.CollectSelectedToolsPresentSignatures(drawer, pocketIds);
        }
        /// <summary>
        /// The GUI's answer to a question raised through MiddlewareHasTrainingQuestion goes back to
        /// the mediator unchanged.
        /// </summary>
        public void TrainingQuestionResponse(bool response, string result)
        {
            Log.Write("Gui responded to training question: {0} {1}",response,result);
            mMediator.TrainingQuestionResponse(response, result);
        }
        public void DrawerTrainingComplete(int drawer)
        {
            Log.Write(Log.Type.Info, "GUI called DrawerTrainingComplete for drawer{0}",drawer);
            mMediator.DrawerTrainingComplete(drawer);
        }
        /// <summary>
        /// Only switches the mediator to SystemMode.Shutdown. Any reply to the GUI comes back
        /// separately through the mediator's shutdown event.
        /// </summary>
        public void BeginShutdownSequence()
        {
            Log.Write("GUI requested system shutdown.");
            Log.Write("We are being run by the testGUI/PUI so don't wait for images.  Just start the powerdown.");
            mMediator.SetSystemMode(SystemMode.Shutdown);
        }
        public void ReinitializeSystem()
        {
            Log.Write("GUI Requested reinitialization of the system.");
            mMediator.ReinitializeSystem();
        }
        public void QueryLockState()
        {
            mMediator.QueryLockState();
        }

        /// <summary>
        /// The timer is stopped, unhooked and disposed before reporting, so it cannot fire again.
        /// The report uses mInitError saved by OnMediatorSystemInitResult; the event is raised
        /// first and logged after.
        /// </summary>
        private void InitTimerElapsed(object sender, ElapsedEventArgs e)
        {
            mInitTimer.Stop();
            mInitTimer.Elapsed -= InitTimerElapsed;
            mInitTimer.Dispose();
            if (SystemInitializationStatus != null)
            {
                SystemInitializationStatus(mInitError.ErrorType,mInitError.Description);
                Log.Write("GUI Agent reporting SystemInitializationStatus event {0}:{1}", 
                    mInitError.ErrorType, mInitError.Description);
            }
            else
            {
                Log.Write("Apparently the GUI STILL doesn't give a crap that we are initialized.");
            }
        }
        #endregion API methods

        /// <summary>
        /// Only pocket, drawer and value are logged; isDefault and type are just forwarded.
        /// </summary>
        public void UpdateTolerance(int pocketId, int drawer, int value, bool isDefault, ToleranceType type)
        {
            Log.Write("GUI requested that we update tolerance for tool pocket {0} in drawer{1} to value = {2}", pocketId, drawer.ToString(), value.ToString());
            mMediator.UpdateTolerance(pocketId, drawer, value, isDefault, type);
        }

        public void UpdateDefaultTolerance(int newValue)
        {
            mMediator.UpdateDefaultTolerance(newValue);
        }
        public void SetCameraDebugOptions(bool paintRois)
        {
            mMediator.SendCameraDebugOptions(paintRois);
        }
        /// <summary>
        /// Unlike the handlers above, this is called directly by a caller instead of through a
        /// mediator event. It hands the byte array and camera number straight to GUI subscribers.
        /// </summary>
        public void SendCalibrationImage(byte[] eeCalImage, int camera)
        {
            if (NewCalImageAvailable != null)
            {
                NewCalImageAvailable(eeCalImage,camera);
            }
        }

        /// <summary>
        /// Raised directly for GUI subscribers; with no subscriber, the status is discarded.
        /// </summary>
        public void SendChargerStatusUpdate(ChargerStatus status)
        {
            if(NewChargerStatusAvailable != null)
            {
                NewChargerStatusAvailable(status);
            }
        }
        
        /// <summary>
        /// The command code and raw payload go to subscribers as they are, without parsing.
        /// </summary>
        public void SendChargerResponseUpdate(int command, byte[] payload)
        {
            if (NewChargerResponseAvailable != null)
            {
                NewChargerResponseAvailable(command,payload);
            }
        }

        /// <summary>
        /// The configuration object goes straight to the mediator, with no logging.
        /// </summary>
        public void SetCameraSystemConfig(CameraSystemConfig data)
        {
            mMediator.SetCameraSystemConfig(data);
        }
        
        public void CancelCameraSystemConfig()
        {
            mMediator.CancelCameraSystemConfig();
        }

        public void SendCalMessage(CalMessage message)
        {
            mMediator.SendCalMessage(message);
        }

        public void SetBatteryEjectMode(BatteryEjectModeCommand mode)
        {
            mMediator.SetBatteryEjectMode(mode);
        }

        /// <summary>
        /// The delay in seconds is passed unchanged to the mediator's ChargerPowerDown.
        /// </summary>
        public void SendChargerPowerDown(int delaySeconds)
        {
            mMediator.ChargerPowerDown(delaySeconds);
        }

        /// <summary>
        /// Argument order is kept: unlock delay first, lock delay second.
        /// </summary>
        public void SetLockSwitchDelay(int unlockDelay, int lockDelay)
        {
            mMediator.SetLockDelay(unlockDelay, lockDelay);
        }
    }
    
}
