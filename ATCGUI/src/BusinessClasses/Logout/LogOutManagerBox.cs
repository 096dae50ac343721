/*
 * Drives the logout of the current user. A logout command, or the auto-logoff event, leads to
 * locking the box, waiting on open drawers, and finally announcing that logout is complete.
 * OnLogOutCommanded checks for pending alerts, marks the mediator as logging out and calls
 * LockBox; an open drawer starts a repeating ten-second audio prompt instead of a lock. Box state
 * changes and lock responses either retry the lock after a one-second delay or re-enter the
 * drawer-open prompt. Completion is published once both the audit-image upload and the
 * tool-detector summary have arrived, in either order.
 */
using System;
using System.Linq;
using System.Threading;
using DranoRio;
using Common.Resources;
using AlriTra.Common;
using BoxComposite = Microsoft.Practices.Composite.Presentation.Events;

namespace ATCGUI.BusinessClasses.Logout
{
    /// <summary>
    /// Payload of the LogOutStart event: KeepAlive is saved and later passed to the mediator's
    /// LockBox, and BypassLogOutWarnings skips the alert warning screen.
    /// </summary>
    public class LogOutStartArgs
    {
        public bool KeepAlive;
        public bool BypassLogOutWarnings;
    }

    public class LogOutManagerBox : IDisposable
    {
        private readonly MediatorGUI mMediator;

        /// <summary>
        /// One-shot timer that OnDrawerOpenPromptElapsed re-arms on each call, so while it runs a
        /// tone sounds every ten seconds until OnBoxStateChanged or Dispose stops it.
        /// </summary>
        private System.Timers.Timer mDrawerOpenPromptTimer = new System.Timers.Timer( 10000 ) { AutoReset = false };
        /// <summary>
        /// One-shot delay before the lock is re-sent during a logout; its Elapsed handler runs on a
        /// thread-pool thread, not the UI thread.
        /// </summary>
        private System.Timers.Timer mLockDelayTimer = new System.Timers.Timer( 1000 ) { AutoReset = false };
        /// <summary>
        /// Set just before the first prompt call so that call starts the timer silently; later
        /// elapses find it false and play the tone.
        /// </summary>
        private bool mFirstDrawerOpenWarning;
        /// <summary>
        /// Keep-alive flag of the last accepted logout, reused when the lock is re-sent after the
        /// delay.
        /// </summary>
        private bool mKeepAlive;

        /// <summary>
        /// Set by a non-audit image upload; CheckForCompletedLogout clears it together with the
        /// tool-detector flag once both are set.
        /// </summary>
        private bool mHardwareLogoutProcessComplete;
        private bool mToolDetectorLogoutProcessComplete;

        public LogOutManagerBox( MediatorGUI mediator )
        {
            mMediator = mediator;

            mDrawerOpenPromptTimer.Elapsed += OnDrawerOpenPromptElapsed;
            mLockDelayTimer.Elapsed += OnLockDelayElapsed;

            // use the LogoutMonitor rather than subscribing for idle timeout 
            LogoutMonitor.MakeAutoLogOffEvent += OnAutoLogoutTimerExpired;

            mMediator.BoxEventAggregator.GetEvent<MediatorBoxStateChanged>()
                .Subscribe( OnBoxStateChanged, BoxComposite.ThreadOption.UIThread, true ); // true keeps a weak reference to the object that contains OnBoxStateChanged method, this allow it to be garbage collected after Dispose 

            mMediator.BoxEventAggregator.GetEvent<MiddlewareAuditImagesUploaded>()
                .Subscribe( OnMiddlewareAuditImagesUploaded, BoxComposite.ThreadOption.UIThread, true );

            mMediator.BoxEventAggregator.GetEvent<GhostToolCheckInSummary>()
                .Subscribe( OnToolDetectorCompleteAtLogout, BoxComposite.ThreadOption.UIThread, true );

            mMediator.BoxEventAggregator.GetEvent<MediatorLockCmdResponse>()
                .Subscribe( OnLockBoxCmdResponse, BoxComposite.ThreadOption.UIThread, true );

            mMediator.BoxEventAggregator.GetEvent<LogOutStart>()
                .Subscribe( OnLogOutCommanded, BoxComposite.ThreadOption.UIThread, true );
        }

        public void Dispose()
        {
            LogoutMonitor.MakeAutoLogOffEvent -= OnAutoLogoutTimerExpired;

            mMediator.BoxEventAggregator.GetEvent<MediatorBoxStateChanged>()
                .Unsubscribe( OnBoxStateChanged );

            mMediator.BoxEventAggregator.GetEvent<MiddlewareAuditImagesUploaded>()
                .Unsubscribe( OnMiddlewareAuditImagesUploaded );

            mMediator.BoxEventAggregator.GetEvent<GhostToolCheckInSummary>()
                .Unsubscribe( OnToolDetectorCompleteAtLogout );

            mMediator.BoxEventAggregator.GetEvent<MediatorLockCmdResponse>()
                .Unsubscribe( OnLockBoxCmdResponse );

            mMediator.BoxEventAggregator.GetEvent<LogOutStart>()
                .Unsubscribe( OnLogOutCommanded );

            if ( mDrawerOpenPromptTimer != null )
            {
                mDrawerOpenPromptTimer.Stop();
                mDrawerOpenPromptTimer.Elapsed -= OnDrawerOpenPromptElapsed;
                mDrawerOpenPromptTimer.Dispose();
                mDrawerOpenPromptTimer = null;
            }

            if ( mLockDelayTimer != null )
            {
                mLockDelayTimer.Stop();
                mLockDelayTimer.Elapsed -= OnLockDelayElapsed;
                mLockDelayTimer.Dispose();
                mLockDelayTimer = null;
            }

        }

        // Logout Entry
        public void OnLogOutCommanded( LogOutStartArgs args )
        {
            // A logout with nobody signed in does nothing here, not even the warning screen.
            if ( !mMediator.UserLoggedIn )
            {
                Log.Write( "No user is currently logged in, returning" );
                return;
            }

            // take care of logout warning events
            if ( !args.BypassLogOutWarnings 
                && mMediator.LogOutWarningOptions != LogOutWarningOptions.None 
                && mMediator.SystemAlerts.Any( sa => sa.EmployeeId == mMediator.CurrentEmployee.EmployeeId ) )
            {
                // The logout stops here; the screen receives the keep-alive flag, and none of the
                // logout state below is set.
                mMediator.BoxEventAggregator.GetEvent<DisplayLogOutWarningScreen>().Publish( args.KeepAlive );
                return;
            }
            

            // save the keep alive state
            mKeepAlive = args.KeepAlive;
            
            Log.Write( "Logging out current user, keep alive {0}", mKeepAlive );
            // UserLoggingOut gates the lock-success handling in OnLockBoxCmdResponse and the
            // delayed lock retry in OnBoxStateChanged.
            mMediator.UserLoggingOut = true;                             

            // turn off the autologout timer during the logout process
            LogoutMonitor.StopAutoLogoffTimer( "UserSession" );

            mMediator.BoxEventAggregator.GetEvent<MediatorUserLoggingOut>().Publish( new { } );

            // if all drawers are closed lock
            // the completion of the lock command is the next event in the logout process
            // if a driwer is open don't lock, instead wait for drawer to close
            LockBox();
        }

        // autologout
        private void OnAutoLogoutTimerExpired()
        {
            Log.Write( "Autologout timer expired" );

            // if a user is logged in, log them out
            if ( mMediator.UserLoggedIn )
            {
                // if the box is secured just log out 
                if ( mMediator.Box.AllDrawersClosed )
                {
                    Log.Write( "All drawers closed, logging user out" );
                    mMediator.CreateLogEvent( LogActions.AutoLogout, (string)null );
                    mMediator.PlaySound( SoundFiles.LogOut );
                    mMediator.LogOutUser( false, false ); // no keep alive at autologout, not clean
                    return;
                }

                // if the box is not not secured and the configuration permits it log them out anyway
                if ( mMediator.LogoutAfterDrawerOpenTimeout )
                {
                    Log.Write( "LogoutAfterDrawerOpenTimeout, logging user out" );
                    mMediator.CreateLogEvent( LogActions.AutoLogout, (string)null );
                    mMediator.PlaySound( SoundFiles.LogOut );
                    mMediator.LogOutUser( false, false ); // no keep alive at autologout, not clean
                    return;
                }

                // With a drawer open and neither logout path allowed, the prompt starts directly;
                // mFirstDrawerOpenWarning is false here, so a tone plays at once and then every
                // ten seconds.
                if ( mMediator.PlayAudioAfterDrawerOpenTimeout )
                {
                    Log.Write("Starting audio warning for open drawer inactivity");
                    OnDrawerOpenPromptElapsed(this, null);
                }
            }
        }

        /// <summary>
        /// With any drawer open, shows the drawer-open warning and starts a silent first prompt
        /// cycle instead of locking; the lock is then re-sent only through OnLockDelayElapsed.
        /// </summary>
        private void LockBox()
        {
            if ( !mMediator.Box.AllDrawersClosed )
            {
                mFirstDrawerOpenWarning = true;

                mMediator.BoxEventAggregator.GetEvent<MediatorReportBoxError>()
                    .Publish( new MsgResponse
                                  {
                                      Value = ReturnValue.GuiOnly,
                                      Description = GUIStrings.DrawerOpenWarning,
                                      Buttons = ButtonOptions.Yes
                                  } );

                OnDrawerOpenPromptElapsed( this, null );
            }
            else
            {
                mMediator.LockBox( mKeepAlive );
            }
        }

        /// <summary>
        /// Each call either uses up the first-warning flag silently or plays a tone, then re-arms
        /// the one-shot timer. Example: LockBox sets the flag and calls this at 0 s with no tone;
        /// tones follow at 10 s, 20 s and so on.
        /// </summary>
        private void OnDrawerOpenPromptElapsed( object sender, System.Timers.ElapsedEventArgs e )
        {
            // if this is the first time through this method and this is the too long elapsed instance, skip the audio prompt
            if ( mFirstDrawerOpenWarning )
            {
                mFirstDrawerOpenWarning = false;
            }
            else
            {
                mMediator.PlaySound( SoundFiles.Tone1 );
            }

            mDrawerOpenPromptTimer.Start();
        }

        /// <summary>
        /// In the Opened state the prompt loop stops and a pending logout schedules the delayed
        /// lock; every state change resets the auto-logoff timer.
        /// </summary>
        private void OnBoxStateChanged( BoxStateMsg box )
        {
            if ( box.State == BoxState.Opened )
            {
                LogoutMonitor.UseDrawerOpenTimer = false;

                // Enabled means the prompt loop is counting toward its next tone, so auto-logoff
                // restarts only when the audio prompt was active outside a logout.
                if ( mDrawerOpenPromptTimer != null && mDrawerOpenPromptTimer.Enabled && ! mMediator.UserLoggingOut )
                {
                    LogoutMonitor.StartAutoLogoffTimer( "UserSession" );
                }

                if ( mDrawerOpenPromptTimer != null )
                {
                    mDrawerOpenPromptTimer.Stop();
                }

                if ( mMediator.UserLoggingOut && mLockDelayTimer != null ) 
                {
                    mLockDelayTimer.Start(); // turn around time is sometimes too fast for drawer to report as closed, add delay
                }
            }
            else
            {
                LogoutMonitor.UseDrawerOpenTimer = true;
            }

            LogoutMonitor.ResetAutoLogoffTimer();

        }

        /// <summary>
        /// Re-sends the lock with the current logout's keep-alive flag; the reply comes back
        /// through OnLockBoxCmdResponse.
        /// </summary>
        private void OnLockDelayElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            mLockDelayTimer.Stop();
            mMediator.LockBox( mKeepAlive );
        }

        /// <summary>
        /// Success reports the box secured and, during a logout, stops auto-logoff and copies the
        /// locked employee's TaskPermissions onto the current employee. A DrawerOpen reply
        /// re-enters the prompt loop if a drawer is still open.
        /// </summary>
        private void OnLockBoxCmdResponse( MsgResponse response )
        {
            if ( MediatorGUI.IsSuccess( response.Value ) )
            {
                mMediator.BoxEventAggregator.GetEvent<BoxSecuredResult>()
                    .Publish( true );

                if ( mMediator.UserLoggingOut )
                {
                    LogoutMonitor.StopAutoLogoffTimer( "UserSession" );
                    mMediator.PlaySound( SoundFiles.BoxLocked );
                    mMediator.CurrentEmployee.TaskPermissions = mMediator.LockedEmployee.TaskPermissions;
                    mMediator.CreateLogEvent( LogActions.BoxLocked );
                }
            }

            // wait for door closure
            if ( response.Value == ReturnValue.DrawerOpen )
            {
                // A DrawerOpen reply with all drawers already closed is not retried here; only
                // BoxSecuredResult false is published.
                if ( !mMediator.Box.AllDrawersClosed )
                {
                    mFirstDrawerOpenWarning = true;

                    mMediator.BoxEventAggregator.GetEvent<MediatorReportBoxError>()
                        .Publish( new MsgResponse
                        {
                            Value = ReturnValue.GuiOnly,
                            Description = GUIStrings.DrawerOpenWarning,
                            Buttons = ButtonOptions.Yes
                        } );

                    OnDrawerOpenPromptElapsed( this, null );
                }
                else
                {
                    mMediator.BoxEventAggregator.GetEvent<BoxSecuredResult>()
                    .Publish( false );
                }

            }

        }

        /// <summary>
        /// During an audit the upload is forwarded as an audit transfer and does not count toward
        /// logout completion.
        /// </summary>
        private void OnMiddlewareAuditImagesUploaded( object obj )
        {
            //Is an audit in progress
            if ( mMediator.AuditingBox )
            {
                mMediator.BoxEventAggregator.GetEvent<MediatorAuditImageTransferComplete>().Publish( new {} );
            }
            else
            {
                mHardwareLogoutProcessComplete = true;

                CheckForCompletedLogout();
            }
        }

        /// <summary>
        /// The drawer array is not used; only the arrival of the summary matters.
        /// </summary>
        private void OnToolDetectorCompleteAtLogout( int[] drawerArray )
        {
            mToolDetectorLogoutProcessComplete = true;

            CheckForCompletedLogout();
        }

        /// <summary>
        /// Example: images arrive first, so the hardware flag is true and the tool flag false, and
        /// nothing is published; then the ghost summary sets the tool flag and the event fires. A
        /// repeated signal before its partner leaves its flag true, so completion is published only
        /// once.
        /// </summary>
        private void CheckForCompletedLogout()
        {
            if ( mToolDetectorLogoutProcessComplete && mHardwareLogoutProcessComplete )
            {
                // Both flags are cleared before publishing, so the next logout must collect both
                // signals again.
                mToolDetectorLogoutProcessComplete = false;
                mHardwareLogoutProcessComplete = false;

                mMediator.BoxEventAggregator.GetEvent<MediatorLogoutComplete>().Publish( new MsgResponse { Description = "", Value = ReturnValue.NoError } );
            }
        }
    }


}
