/*
 * Runs a one-camera-at-a-time configuration sequence as a state machine driven by mediator events.
 * ConfigureSystem subscribes to the mediator and the delay timer, then posts StartRequested. Each
 * state's entry handler sends one power or camera command through the mediator. The matching
 * callback (PCB response, camera ready, camera response or timer) posts the event that moves the
 * machine on. Cameras loop through power-on, system config, serial number, camera ID and power-off
 * while mTargetCamera counts up, then the system is reinitialized and Idle unsubscribes. Any Error
 * goes through Failure to Idle, and mErrorReason decides whether Idle reports success.
 */
using System;
using System.Linq;
using Common.Resources;
using AlriTra.Common;
using System.Timers;

namespace AlriTra
{
    class Configurator
    {
        /// <summary>
        /// Serves as both the target of every command and the source of every event the state
        /// machine reacts to.
        /// </summary>
        private IMediator mMediator;
        /// <summary>
        /// Built on first use by the StateMachine property; entry handlers that run later call it
        /// directly, because by then it exists.
        /// </summary>
        private StateMachine<ConfigStates, ConfigEvents, Configurator> mStateMachine;
        /// <summary>
        /// System.Timers.Timer raises Elapsed on its own thread when no SynchronizingObject is set,
        /// so the delayed PCBCommandSuccess reaches the state machine from that thread rather than
        /// from a mediator callback.
        /// </summary>
        private Timer mDelayTimer = new Timer(8000);  // Used to delay some things to allow slower DSPs to finish completely exiting the non-existing state.

        /// <summary>
        /// One-shot flag set by the PrepareSystem and TurningOffCamera entries and cleared by the
        /// next successful PCB response, which then waits for the timer instead of advancing at
        /// once.
        /// </summary>
        private bool mAddDelayAfterPCBResponse=false;
        /// <summary>
        /// True from ConfigureSystem until RestoringSystem is entered, and set false again in Idle;
        /// CancelConfiguration does nothing while it is false.
        /// </summary>
        public bool InProcess = false;
        /// <summary>
        /// Zero-based index of the camera being configured; it addresses the power commands and
        /// picks the camera ID, and TurningOffCamera advances it.
        /// </summary>
        private int mTargetCamera;
        /// <summary>
        /// Instance number reported by the last SingleCamReady; camera responses from any other
        /// instance are only logged.
        /// </summary>
        private int mConnectedCamera;
        /// <summary>
        /// Empty means the run is succeeding; Idle reads it to choose the final message and then
        /// clears it.
        /// </summary>
        private string mErrorReason = "";

        /// <summary>
        /// Supplies cameraCount for the camera loop and ID choice, and drawerCount for the drawer
        /// cleanup.
        /// </summary>
        private CameraSystemConfig mConfig;


        /// <summary>
        /// Only stores the mediator; no events are subscribed until ConfigureSystem runs.
        /// </summary>
        public Configurator(IMediator mediator)
        {
            this.mMediator = mediator;
        }

        
        /// <summary>
        /// The counter and config are set and events subscribed before StartRequested is posted, so
        /// the PrepareSystem command's PCB response has a handler when it arrives.
        /// </summary>
        public void ConfigureSystem(CameraSystemConfig config)
        {
            InProcess = true;    // set flag to notify others this process has started.
            mConfig = config;
            mTargetCamera = 0;
            SignUpForEvents();
            UpdateStatus(CalMessageType.ConfigStatus, GUIStrings.ConfigStart);
            // Moves Idle to PrepareSystem, whose entry handler sends the first command.
            StateMachine.Process(ConfigEvents.StartRequested);

        }

        /// <summary>
        /// Posts Error, which only the states with an Error transition act on; once RestoringSystem
        /// has cleared InProcess, cancelling is ignored.
        /// </summary>
        public void CancelConfiguration()
        {
            if (InProcess)
            {
                mErrorReason = GUIStrings.ProcessCancelledByUser;
                StateMachine.Process(ConfigEvents.Error);
            }
        }

        /// <summary>
        /// Each += adds another handler, and UnsubscribeEvents removes one, so the two calls come
        /// once each per run.
        /// </summary>
        void SignUpForEvents()
        {
            mMediator.MediatorSingleCamReady += onMediatorSingleCamReady;
            mMediator.MediatorCameraResponded += onMediatorCameraResponded;
            mMediator.MediatorPCBResponded+=onMediatorPCBResponded;

            mDelayTimer.Elapsed += onDelayTimer_Elapsed;
        }

        void UnsubscribeEvents()
        {
            mMediator.MediatorSingleCamReady -= onMediatorSingleCamReady;
            mMediator.MediatorCameraResponded -= onMediatorCameraResponded;
            mMediator.MediatorPCBResponded-=onMediatorPCBResponded;

            mDelayTimer.Elapsed -= onDelayTimer_Elapsed;
            // Stopping the timer here keeps a pending delay from posting PCBCommandSuccess after
            // the run has returned to Idle.
            mDelayTimer.Stop();
        }

        void UpdateStatus(CalMessageType type, string status)
        {
            mMediator.UpdateCalStatus(new CalMessage() { Type=type, Message = status });
        }


        // This callback occurs slightly after the timer has expired.
        // The timer is stopped here and the state machine is told the delayed PCB command succeeded.
        void onDelayTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // AutoReset defaults to true on System.Timers.Timer, so without this Stop it would
            // post PCBCommandSuccess again every 8 seconds.
            mDelayTimer.Stop();
            StateMachine.Process(ConfigEvents.PCBCommandSuccess);
        }

        void onMediatorSingleCamReady(int instance)
        {
            mConnectedCamera = instance;
            // Only TurningOnCamera has a CameraReady transition, where it leads to
            // SendingSystemConfig.
            StateMachine.Process(ConfigEvents.CameraReady);
        }

        void onMediatorCameraResponded(int instance, ResponseErrorTypes response)
        {
            // A response from a camera other than mConnectedCamera is logged, not treated as
            // failure, so the machine keeps waiting for the right one.
            if (instance == mConnectedCamera)
            {
                if (response == ResponseErrorTypes.Success)
                {
                    StateMachine.Process(ConfigEvents.CameraCommandSuccess);
                }
                else
                {
                    mErrorReason = "camera reported failure: " + response.ToString();
                    StateMachine.Process(ConfigEvents.Error);
                }
            }
            else
            {
                Log.Write(Log.Type.ERROR, "Configurator was expecting response from camera {0}, got response of {1} from camera {2} instead.", mConnectedCamera, response, instance);
            }
        }

        /// <summary>
        /// Unlike camera responses, the instance is not compared here; any successful PCB response
        /// counts.
        /// </summary>
        void onMediatorPCBResponded(int instance, ResponseErrorTypes response)
        {
            if (response == ResponseErrorTypes.Success)
            {
                // For example, after PrepareSystem sends ExitAll, its success starts the 8000 ms
                // timer, and only when it elapses does PCBCommandSuccess move the machine to
                // CheckForMoreCameras.
                if(mAddDelayAfterPCBResponse)
                {
                    mAddDelayAfterPCBResponse = false;
                    mDelayTimer.Start();
                
                }
                else
                {
                    StateMachine.Process(ConfigEvents.PCBCommandSuccess);
                }
            }
            else
            {
                // The PCB can detect certain camera faults after it sends out its power request, and by the time it gets around to talking with it 
                // it looks at the feedback only to see that the camera is in fault mode and reports this to us.  It does this for car, caboose and 
                // master.  We know a cal is occuring so we can safely ignore faults reported while trying to shut down the camera.
                if(response==ResponseErrorTypes.CameraFault)
                {
                    Log.Write("Configurator ignoring camera fault reported by PCB, it is expecting during the config process");
                    return;
                }
                else if(response==ResponseErrorTypes.SpontaneousUnlock)
                {
                    // Returning without setting an error leaves the machine in its current state,
                    // still waiting for a successful response.
                    Log.Write("Configurator ignoring spontaneous unlock reported by PCB, it should be handled by gui");
                    return;
                }
                mErrorReason = "PCB reported failure: " + response.ToString();
                StateMachine.Process(ConfigEvents.Error);
            }
        }

        /// <summary>
        /// Builds the machine once with one entry handler per state and the transition table. Error
        /// is accepted by every working state except CheckForMoreCameras and leads to Failure;
        /// Failure goes to Idle on Error.
        /// </summary>
        private StateMachine<ConfigStates, ConfigEvents, Configurator> StateMachine
        {
            get
            {
                if (mStateMachine == null)
                {
                    mStateMachine = new StateMachine<ConfigStates, ConfigEvents, Configurator>(ConfigStates.Idle, this);
                    mStateMachine.PostRedundantStateEvents = false;
                    mStateMachine.SetStateEntryHandler(ConfigStates.Idle, onEnterIdleState);
                    mStateMachine.SetStateEntryHandler(ConfigStates.PrepareSystem, onEnterPrepareSystemState);
                    mStateMachine.SetStateEntryHandler(ConfigStates.TurningOnCamera, onEnterTurningOnCameraState);
                    mStateMachine.SetStateEntryHandler(ConfigStates.SendingSystemConfig, onEnterSendingSystemConfigState);
                    mStateMachine.SetStateEntryHandler(ConfigStates.SendingSerialNumber, onEnterSendingSerialNumberState);
                    mStateMachine.SetStateEntryHandler(ConfigStates.SendingCameraID, onEnterSendingCameraIDState);
                    mStateMachine.SetStateEntryHandler(ConfigStates.TurningOffCamera, onEnterTurningOffCameraState);
                    mStateMachine.SetStateEntryHandler(ConfigStates.CheckForMoreCameras, onEnterCheckForMoreCamerasState);
                    mStateMachine.SetStateEntryHandler(ConfigStates.RestoringSystem, onEnterRestoringSystemState);
                    mStateMachine.SetStateEntryHandler(ConfigStates.Failure, onEnterFailureState);

                    mStateMachine.AddTransition(ConfigStates.Idle, ConfigStates.PrepareSystem, ConfigEvents.StartRequested);
                    mStateMachine.AddTransition(ConfigStates.PrepareSystem, ConfigStates.CheckForMoreCameras, ConfigEvents.PCBCommandSuccess);
                    mStateMachine.AddTransition(ConfigStates.PrepareSystem, ConfigStates.Failure, ConfigEvents.Error);
                    mStateMachine.AddTransition(ConfigStates.CheckForMoreCameras, ConfigStates.TurningOnCamera, ConfigEvents.NextCamera);
                    mStateMachine.AddTransition(ConfigStates.CheckForMoreCameras, ConfigStates.RestoringSystem, ConfigEvents.CamerasDone);
                    mStateMachine.AddTransition(ConfigStates.TurningOnCamera, ConfigStates.SendingSystemConfig, ConfigEvents.CameraReady);
                    mStateMachine.AddTransition(ConfigStates.TurningOnCamera, ConfigStates.Failure, ConfigEvents.Error);
                    mStateMachine.AddTransition(ConfigStates.SendingSystemConfig, ConfigStates.SendingSerialNumber, ConfigEvents.CameraCommandSuccess);
                    mStateMachine.AddTransition(ConfigStates.SendingSystemConfig, ConfigStates.Failure, ConfigEvents.Error);
                    mStateMachine.AddTransition(ConfigStates.SendingSerialNumber, ConfigStates.SendingCameraID, ConfigEvents.CameraCommandSuccess);
                    mStateMachine.AddTransition(ConfigStates.SendingSerialNumber, ConfigStates.Failure, ConfigEvents.Error);
                    mStateMachine.AddTransition(ConfigStates.SendingCameraID, ConfigStates.TurningOffCamera, ConfigEvents.CameraCommandSuccess);
                    mStateMachine.AddTransition(ConfigStates.SendingCameraID, ConfigStates.Failure, ConfigEvents.Error);
                    mStateMachine.AddTransition(ConfigStates.TurningOffCamera, ConfigStates.CheckForMoreCameras, ConfigEvents.PCBCommandSuccess);
                    mStateMachine.AddTransition(ConfigStates.TurningOffCamera, ConfigStates.Failure, ConfigEvents.Error);
                    mStateMachine.AddTransition(ConfigStates.RestoringSystem, ConfigStates.Idle, ConfigEvents.SystemReinitialized);
                    mStateMachine.AddTransition(ConfigStates.RestoringSystem, ConfigStates.Failure, ConfigEvents.Error);
                    // Failure leaves only on Error, and its own entry handler posts that event, so
                    // a failure reaches Idle straight away.
                    mStateMachine.AddTransition(ConfigStates.Failure, ConfigStates.Idle, ConfigEvents.Error);

                    

                    mStateMachine.StateChange += new MachineEvent<ConfigStates, ConfigEvents, Configurator>(mStateMachine_StateChange);

                }

                return mStateMachine;
            }
        }

        void mStateMachine_StateChange(StateMachine<ConfigStates, ConfigEvents, Configurator> source, ConfigStates oldState, ConfigStates newState)
        {
            // Logs only real state changes, skipping reports where the old and new state are the
            // same.
            if (oldState != newState) Log.Write(String.Format("Configurator state machine changing from {0} to {1}", oldState, newState));
        }

        /// <summary>
        /// Runs at the end of both a successful run and a failure, so it is where subscriptions are
        /// dropped and InProcess is cleared.
        /// </summary>
        void onEnterIdleState(StateMachine<ConfigStates, ConfigEvents, Configurator> sender, ConfigStates source, ConfigStates destination)
        {
            if (mErrorReason == "")
            {
                // assume success.
                UpdateStatus(CalMessageType.ConfigComplete, GUIStrings.ConfigDone);
            }
            // Cleared so the next ConfigureSystem starts with the success assumption.
            mErrorReason = "";

            UnsubscribeEvents();
            InProcess = false;
        }

        void onEnterPrepareSystemState(StateMachine<ConfigStates, ConfigEvents, Configurator> sender, ConfigStates source, ConfigStates destination)
        {
            UpdateStatus(CalMessageType.ConfigStatus, GUIStrings.ConfigPrep);
            // Set before ExitAll is sent so the flag is in place when that command's success
            // response arrives.
            mAddDelayAfterPCBResponse = true;
            mMediator.SetPowerState(PowerState.ExitAll, 0);
        }

        void onEnterTurningOnCameraState(StateMachine<ConfigStates, ConfigEvents, Configurator> sender, ConfigStates source, ConfigStates destination)
        {
            UpdateStatus(CalMessageType.ConfigStatus, GUIStrings.ConfigTurnOn);
            // Powers on the target camera in Listen mode; the machine then waits for
            // SingleCamReady.
            mMediator.SetPowerState(PowerState.Listen, mTargetCamera);
        }

        void onEnterSendingSystemConfigState(StateMachine<ConfigStates, ConfigEvents, Configurator> sender, ConfigStates source, ConfigStates destination)
        {
            UpdateStatus(CalMessageType.ConfigStatus, GUIStrings.ConfigSendConfig);
            // Sent to the connected instance rather than the target index; CameraCommandSuccess
            // from that camera advances to the serial number step.
            mMediator.SetOneCameraSystemConfig(mConfig, mConnectedCamera);
        }
        /// <summary>
        /// Sends no command; the success posted inside its own entry handler carries the machine
        /// straight on to SendingCameraID.
        /// </summary>
        void onEnterSendingSerialNumberState(StateMachine<ConfigStates, ConfigEvents, Configurator> sender, ConfigStates source, ConfigStates destination)
        {
            UpdateStatus(CalMessageType.ConfigStatus, GUIStrings.ConfigSendSerialNumber);
            // force success
            mStateMachine.Process(ConfigEvents.CameraCommandSuccess);
        }
        void onEnterSendingCameraIDState(StateMachine<ConfigStates, ConfigEvents, Configurator> sender, ConfigStates source, ConfigStates destination)
        {
            UpdateStatus(CalMessageType.ConfigStatus, GUIStrings.ConfigSendID);
            int camID = mTargetCamera;
            // The last camera gets ID 5 and the others keep their index. With cameraCount 3,
            // cameras 0 and 1 get IDs 0 and 1 and camera 2 gets 5; with cameraCount 1, camera 0
            // gets 5.
            if( mTargetCamera == mConfig.cameraCount-1 )
            {
                camID = 5;  // caboose gets camera 5.
            }
            mMediator.SetCameraID(mConnectedCamera,camID);
        }
        void onEnterTurningOffCameraState(StateMachine<ConfigStates, ConfigEvents, Configurator> sender, ConfigStates source, ConfigStates destination)
        {
            UpdateStatus(CalMessageType.ConfigStatus, GUIStrings.ConfigTurnOff);
            // As in PrepareSystem, the success of the power-off waits out the timer before
            // CheckForMoreCameras runs.
            mAddDelayAfterPCBResponse = true;
            mMediator.SetPowerState(PowerState.Operate, mTargetCamera);
            // Incremented after the command is sent, so Operate goes to the camera just configured
            // and CheckForMoreCameras sees the next index.
            mTargetCamera++;
        }
        void onEnterCheckForMoreCamerasState(StateMachine<ConfigStates, ConfigEvents, Configurator> sender, ConfigStates source, ConfigStates destination)
        {
            // With cameraCount 2 this is entered with 0, 1 and 2, and finishes at 2. With
            // cameraCount 0 it finishes on the first entry, and no camera is touched.
            if (mTargetCamera == mConfig.cameraCount)
            {
                mStateMachine.Process(ConfigEvents.CamerasDone);
            }
            else
            {
                // Shows a one-based position, e.g. "1/2" while mTargetCamera is 0.
                UpdateStatus(CalMessageType.ConfigStatus, GUIStrings.ConfigCamera + " " + (mTargetCamera + 1).ToString() + "/" + mConfig.cameraCount.ToString() + "\n");
                mStateMachine.Process(ConfigEvents.NextCamera);
            }
        }
        void onEnterRestoringSystemState(StateMachine<ConfigStates, ConfigEvents, Configurator> sender, ConfigStates source, ConfigStates destination)
        {
            try
            {
                // now that the camera has been configured, get rid of unneeded door information.
                IATCDAL adaptor = SimpleDALFactory.GetDataAdapterLibrary();
                // Clears drawers from drawerCount+1 through 13. With drawerCount 10 that is
                // drawers 11, 12 and 13; with 13 or more the loop does not run.
                for (int d = mConfig.drawerCount + 1; d < 14; d++)
                {
                    adaptor.RemoveAllToolsInDrawer(d);
                }
            }
            catch (Exception e)
            {
                // don't flag for user attention - this doesn't really matter.
                Log.Write(Log.Type.ERROR, "Exception trying to delete tool information for unused drawers: {0}", e);
            }

            InProcess = false;  // stop more commands from being accepted.
            UpdateStatus(CalMessageType.ConfigStatus, GUIStrings.Reinitializing);
            // Subscribed before ReinitializeSystem so the result is caught; the handler removes
            // itself when it runs.
            mMediator.MediatorSystemInitResult += new MediatorSystemInitDelegate(onMediatorSystemInitResult);
            mMediator.ReinitializeSystem();
        }
        void onEnterFailureState(StateMachine<ConfigStates, ConfigEvents, Configurator> sender, ConfigStates source, ConfigStates destination)
        {
            // The message carries mErrorReason, which stays set, so Idle skips the success
            // message.
            UpdateStatus(CalMessageType.ConfigFail, GUIStrings.ConfigFail + ": " + mErrorReason );
            // Posting Error from inside the Failure entry moves on to Idle at once, where events
            // are unsubscribed and InProcess is cleared.
            StateMachine.Process(ConfigEvents.Error);
        }


        /// <summary>
        /// status is not inspected; any init result posts SystemReinitialized and ends in Idle. The
        /// -= works with a new delegate because delegates compare equal by target and method.
        /// </summary>
        void onMediatorSystemInitResult(ReturnValue status, string msg)
        {
            UpdateStatus(CalMessageType.ConfigStatus, msg);
            mMediator.MediatorSystemInitResult -= new MediatorSystemInitDelegate(onMediatorSystemInitResult);
            StateMachine.Process(ConfigEvents.SystemReinitialized);
        }

    }
}
