/*
 * Runs one camera maintenance command as a four-state sequence: put the system into a maintenance
 * mode, send the command to the cameras, switch back to a caller-supplied return mode, then report
 * an Error through MaintCommandResult. SendCamerasMaintenanceCmd starts a request and subscribes
 * to the mediator's PCB and camera responses, and those handlers drive the state machine. PCB
 * answers only set flags, which a 500 ms polling timer turns into state-machine events. A 7 second
 * timer turns cameras that stay silent into a camera error. Entering Idle reports the result,
 * unsubscribes, and resets the per-request flags so another request can be accepted.
 */
using AlriTra.Common;
using System;
using System.Collections;
using System.Threading;
using System.Timers;

namespace AlriTra {

    public class SendMaintCommand {
        /// <summary>
        /// Drives the path Idle, SettingManualMode, SendingCommand, SettingProductionMode, Idle;
        /// the transition table is built once in CreateStateMachine.
        /// </summary>
        private StateMachine<MaintStates, MaintEvents, SendMaintCommand> mStateMachine;
        private CameraID mCamera;
        /// <summary>
        /// Element 0 is an ATC_HardwareCommands value, and the later elements are unboxed to
        /// whatever types that command needs in OnEnterSendingCommandState.
        /// </summary>
        private ArrayList mParms;
        private readonly IMediator mMediator;
        /// <summary>
        /// Mode restored in SettingProductionMode after the command, whether the cameras succeeded
        /// or failed.
        /// </summary>
        private SystemMode mReturnMode;
        /// <summary>
        /// True selects MaintenanceClosed and false selects MaintenanceOpen in
        /// OnEnterSettingManualModeState.
        /// </summary>
        private bool mLocked;
        private readonly string mOwner;
        /// <summary>
        /// The interval is in milliseconds, so the cameras get 7 seconds after the command is sent.
        /// The timer is started in SendingCommand and stopped once the expected number of answers
        /// has arrived.
        /// </summary>
        private readonly System.Timers.Timer mCameraCmdTimer = new System.Timers.Timer(7000.0);
        /// <summary>
        /// Counts camera answers toward mMediator.NumCameras; reset to zero on entering Idle.
        /// </summary>
        private int mCamerasReported;
        private bool mCameraFailed;
        /// <summary>
        /// Stays null unless the return mode was confirmed with no camera failure; on entering Idle
        /// a null value is replaced by a FAILURE error before it is reported.
        /// </summary>
        private AlriTra.Common.Error mError;
        /// <summary>
        /// Set by the PCB response handler and consumed by Tick, which clears each flag before
        /// processing its event so that one response yields one transition.
        /// </summary>
        private bool mPcbSuccess;
        private bool mPcbFailure;
        /// <summary>
        /// Created per request in SendCamerasMaintenanceCmd and disposed on entering Idle.
        /// </summary>
        private System.Threading.Timer mTimer;
        /// <summary>
        /// True from an accepted request until Idle is entered; while it is set, further requests
        /// are logged and dropped, not queued.
        /// </summary>
        private bool mActive;

        /// <summary>
        /// Raised once each time the state machine enters Idle, carrying either the success error
        /// or a FAILURE error.
        /// </summary>
        public event MaintCommandResultDelegate MaintCommandResult;

        public SendMaintCommand(IMediator mediator, string owner) {
            mMediator = mediator;
            mOwner = owner;
            CreateStateMachine();
            mCameraCmdTimer.Elapsed += OnCameraCmdTimerElapsed;
        }
        /// <summary>
        /// Fires only if the answer count did not reach NumCameras in time. Setting mCameraFailed
        /// first means SettingProductionMode leaves mError null, so the request ends as a failure.
        /// </summary>
        private void OnCameraCmdTimerElapsed(object sender, ElapsedEventArgs e) {
            mCameraCmdTimer.Stop();
            Log.Write(Log.Type.CONSOLE_ONLY, "Cameras did not respond to maintenance command {0}", mOwner);
            mCameraFailed = true;
            StateMachine.Process(MaintEvents.CameraError);
        }

        /// <summary>
        /// Subscriptions last for one request only; ExitStateMachine removes them on entering Idle,
        /// so responses between requests do not reach the handlers.
        /// </summary>
        private void EnterStateMachine() {
            mMediator.MediatorPCBResponded += OnMediatorPcbResponded;
            mMediator.MediatorCameraResponded += OnMediatorCameraResponded;
        }

        private void ExitStateMachine() {
            mMediator.MediatorPCBResponded -= OnMediatorPcbResponded;
            mMediator.MediatorCameraResponded -= OnMediatorCameraResponded;
            mActive = false;
        }

        /// <summary>
        /// Runs on the thread-pool timer, first after 200 ms and then every 500 ms. PCB results
        /// become state-machine events here rather than in the response handler, so the transition
        /// and its entry actions run on the timer thread.
        /// </summary>
        private void Tick(object data) {
            if (mPcbSuccess) {
                mPcbSuccess = false;
                StateMachine.Process(MaintEvents.PcbSuccess);
            } else if (mPcbFailure) {
                mPcbFailure = false;
                StateMachine.Process(MaintEvents.PcbErrror);
            }
        }

        private void OnMediatorCameraResponded(int instance, ResponseErrorTypes response) {
            if (StateMachine.CurrentState == MaintStates.Idle) {
                return;
            }
            // For CameraID.All every camera must answer; an error from any camera fails the
            // request. For a single camera the first answer completes the count.
            if (response != ResponseErrorTypes.None) {
                mCameraFailed = true;
            }
            // Example with NumCameras 6 and CameraID.All: the sixth answer brings the count to 6
            // and ends the wait, and a single failed answer among the six sends CameraError.
            if (mCamera == CameraID.All) {
                mCamerasReported++;
            }
            else {
                mCamerasReported = mMediator.NumCameras;
            }
            if (mCamerasReported == mMediator.NumCameras) {
                mCameraCmdTimer.Stop();
                if (!mCameraFailed)
                    StateMachine.Process(MaintEvents.CameraSuccess);
                else
                    StateMachine.Process(MaintEvents.CameraError);
            }
        }

        /// <summary>
        /// Records the outcome in flags for Tick. Responses that arrive in SendingCommand change
        /// nothing. A failed response in either mode-setting state leads to PcbErrror and Idle.
        /// From SettingManualMode, that ends the request before any command is sent or the return
        /// mode is restored.
        /// </summary>
        private void OnMediatorPcbResponded(int instance, ResponseErrorTypes response) {
            if (StateMachine.CurrentState == MaintStates.Idle) {
                return;
            }
            if (response == ResponseErrorTypes.None) {
                if (StateMachine.CurrentState == MaintStates.SettingProductionMode) {
                    // mError is set only after the return mode is confirmed and no camera failed;
                    // reaching Idle any other way reports the generic failure.
                    if (!mCameraFailed)
                        mError = new Error(ReturnValue.SUCCESS, "Successfully sent command to camera in maintenance mode.");
                    mPcbSuccess = true;
                } else if (StateMachine.CurrentState == MaintStates.SettingManualMode) {
                    mPcbSuccess = true;
                }
            }
            else if (StateMachine.CurrentState == MaintStates.SettingProductionMode || StateMachine.CurrentState == MaintStates.SettingManualMode) {
                mPcbFailure = true;
            }
        }

        /// <summary>
        /// The caller supplies the target camera, the command list, whether to use the closed or
        /// open maintenance mode, and the mode to restore afterwards. mLocked must be set before
        /// GotRequest is processed, because the SettingManualMode entry handler reads it at once.
        /// </summary>
        public void SendCamerasMaintenanceCmd(CameraID camera, ArrayList parms, bool locked, SystemMode returnMode) {
            if (!mActive) {
                mActive = true;
                mCamera = camera;
                mParms = parms;
                EnterStateMachine();
                mTimer = new System.Threading.Timer(Tick, null, 200, 500);
                mReturnMode = returnMode;
                mLocked = locked;
                StateMachine.Process(MaintEvents.GotRequest);
            }
            else {
                Log.Write(Log.Type.CONSOLE_ONLY, "Received request in the middle of completing another request");
            }
        }

        private void CreateStateMachine() {
            if (mStateMachine == null) {
                mStateMachine = new StateMachine<MaintStates, MaintEvents, SendMaintCommand>(MaintStates.Idle, this) { PostRedundantStateEvents = false };
                mStateMachine.SetStateEntryHandler(MaintStates.Idle, OnEnterIdleState);
                mStateMachine.SetStateEntryHandler(MaintStates.SettingManualMode, OnEnterSettingManualModeState);
                mStateMachine.SetStateEntryHandler(MaintStates.SendingCommand, OnEnterSendingCommandState);
                mStateMachine.SetStateEntryHandler(MaintStates.SettingProductionMode, OnEnterSettingProductionModeState);
                mStateMachine.AddTransition(MaintStates.Idle, MaintStates.SettingManualMode, MaintEvents.GotRequest);
                mStateMachine.AddTransition(MaintStates.SettingManualMode, MaintStates.SendingCommand, MaintEvents.PcbSuccess);
                mStateMachine.AddTransition(MaintStates.SettingManualMode, MaintStates.Idle, MaintEvents.PcbErrror);
                // Both camera outcomes lead to SettingProductionMode, so once a command has been
                // sent the return mode is always requested before Idle.
                mStateMachine.AddTransition(MaintStates.SendingCommand, MaintStates.SettingProductionMode, MaintEvents.CameraSuccess);
                mStateMachine.AddTransition(MaintStates.SendingCommand, MaintStates.SettingProductionMode, MaintEvents.CameraError);
                mStateMachine.AddTransition(MaintStates.SettingProductionMode, MaintStates.Idle, MaintEvents.PcbSuccess);
                mStateMachine.AddTransition(MaintStates.SettingProductionMode, MaintStates.Idle, MaintEvents.PcbErrror);
                mStateMachine.StateChange += OnStateMachineStateChange;
            }
        }

        private StateMachine<MaintStates, MaintEvents, SendMaintCommand> StateMachine => mStateMachine;

        private void OnStateMachineStateChange(StateMachine<MaintStates, MaintEvents, SendMaintCommand> source, MaintStates oldState, MaintStates newState) {
            if (oldState != newState) {
                Log.Write(string.Format("SendMaintCommand state machine changing from {0} to {1} : {2}", oldState, newState, mOwner));
            }
        }

        /// <summary>
        /// Reached from SettingManualMode on PcbErrror, or from SettingProductionMode on either PCB
        /// outcome. It unsubscribes and clears mActive, reports the result, then resets mError and
        /// both PCB flags and disposes the polling timer.
        /// </summary>
        private void OnEnterIdleState(StateMachine<MaintStates, MaintEvents, SendMaintCommand> sm, MaintStates prevState, MaintStates currentState) {
            ExitStateMachine();
            mCamerasReported = 0;
            mCameraFailed = false;
            if (mError != null) {
                if (MaintCommandResult != null)
                    MaintCommandResult(mError);
            }
            else {
                Log.Write("SendMaintCommand {0}: {1}", mOwner, "Failed to send command to camera in maintenance mode.");
                mError = new Error(ReturnValue.FAILURE, "Failed to send command to camera in maintenance mode.");
                if (MaintCommandResult != null)
                    MaintCommandResult(mError);
            }
            mError = null;
            mPcbSuccess = false;
            mPcbFailure = false;
            mTimer.Dispose();
        }

        /// <summary>
        /// Entered on GotRequest; the PCB's answer to this mode change is what moves the machine
        /// on, through Tick.
        /// </summary>
        private void OnEnterSettingManualModeState(StateMachine<MaintStates, MaintEvents, SendMaintCommand> sm, MaintStates prevState, MaintStates currentState) {
            SystemMode systemMode;
            if (mLocked)
                systemMode = SystemMode.MaintenanceClosed;
            else
                systemMode = SystemMode.MaintenanceOpen;
            mMediator.SetSystemMode(systemMode);
        }

        private void OnEnterSendingCommandState(StateMachine<MaintStates, MaintEvents, SendMaintCommand> sm, MaintStates prevState, MaintStates currentState) {
            // Example: CMD_OPERATIONAL_SETTINGS followed by a boxed short sends that value.
            // Unboxing requires the exact element type, so a boxed int in that slot throws
            // InvalidCastException.
            var cmd = (ATC_HardwareCommands)mParms[0];
            mCameraCmdTimer.Start();
            switch (cmd) {
                case ATC_HardwareCommands.CMD_L0_IMAGE_SETTINGS:
                    mMediator.SendAuditImageOptions((ImageStorageOptions)mParms[1], (bool)mParms[2]);
                    break;
                case ATC_HardwareCommands.CMD_OPERATIONAL_SETTINGS:
                    mMediator.SendOperationalOptions((short)mParms[1]);
                    break;
                case ATC_HardwareCommands.CMD_DEBUG_OPTIONS:
                    mMediator.SendDebugOptionsToCamera((bool)mParms[1]);
                    break;
                default:
                    Log.Write(Log.Type.CONSOLE_ONLY, "SendMaintCommand does not support this command: {0}", cmd.ToString());
                    // An unsupported command fails straight away: CameraError takes SendingCommand
                    // to SettingProductionMode, which restores the return mode, and failure is reported.
                    mCameraCmdTimer.Stop();
                    mCameraFailed = true;
                    mStateMachine.Process(MaintEvents.CameraError);
                    break;
            }
        }

        /// <summary>
        /// Sends mReturnMode when arriving from another state; the PCB's answer then becomes
        /// PcbSuccess or PcbErrror, both of which lead to Idle.
        /// </summary>
        private void OnEnterSettingProductionModeState(StateMachine<MaintStates, MaintEvents, SendMaintCommand> sm, MaintStates prevState, MaintStates currentState) {
            if(prevState != MaintStates.SettingProductionMode)
                mMediator.SetSystemMode(mReturnMode);
        }
    }
}
