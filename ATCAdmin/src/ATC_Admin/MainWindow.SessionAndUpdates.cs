/*
 * Runs the admin window's session lifecycle. A modal login loop reveals the dashboard panels once
 * a login succeeds. A service heartbeat stops its timer, pings the service on a low-priority
 * thread and shows a please-wait screen if no success arrives within three seconds. After a
 * reconnect, the code rechecks the software version, discards edits on every screen and reloads
 * cached database data. Version checks compare the service's version string with a fixed admin
 * version and, if the user accepts, launch an external updater. The window also keeps tabs with
 * unresolved edits from being left, tracks half-size values for bindings, and decides whether the
 * inventory view refreshes now or waits until its tab is selected.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Controls;
using System.Reflection;

using DranoRio.DisplayClasses;
using ATC_Admin.BusinessClasses;
using AtcAdminDatabase;

using Common.Resources;
using AtcDataContracts;
using AlriTra.Common;
using Ionic.Zip;
using System.Security.Principal;

namespace ATC_Admin
{
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        #region login handling

        /* LOGIN HANDLING CODE STARTS HERE */

        /// <summary>
        /// Preform all related login tasks.
        /// </summary>
        private void DisplayLoginScreen()
        {
            // The loop ends only after a successful login, a user cancel, or an abort-startup
            // shutdown; every other outcome goes round again with a freshly built login window.
            bool loop = true;
            while (loop)
            {
                // A WPF window cannot be shown again once it has closed, which is why the failure
                // branch builds a new LoginWindow before the next pass.
                mLogin.ShowDialog();

                // DialogResult is nullable, so only an explicit true counts as a successful login;
                // null or false falls through to the cancel check and then to the failure branch.
                if (mLogin.DialogResult.HasValue && mLogin.DialogResult.Value)
                {
                    //A login was successful
                    CurrentUserProfileName = mMediator.EmployeeCurrent.EmployeeCurrent.AdminProfile.Name;

                    // The profile name stored just above is logged together with the employee id,
                    // so each granted session can be traced back to a record.
                    Log.Write(Log.Type.Verbose, "User ({0}) granted access: ID={1}", CurrentUserProfileName, mMediator.EmployeeCurrent.EmployeeCurrent.Id);

                    UserName.Text = mMediator.EmployeeCurrent.EmployeeCurrent.Name;
                    // The logged-in flag is set before the dashboard panels are initialized, so
                    // anything that reads it during DashboardInitialize already sees the user as
                    // logged in.
                    mMediator.UserLoggedIn = true;

                    //Get the access granted sound out the door first
                    mMediator.SoundQueue.Enqueue("Wavs\\AccessGranted.wav");
                    // The wav path is queued first and the event is published afterwards with an
                    // empty object payload, so the sound handler finds the path when it reads the
                    // queue.
                    mMediator.BoxEventAggregator.GetEvent<MediatorPlaySound>().Publish(new object());

                    // These grids stay hidden until a user is authenticated; making them visible
                    // here is what reveals the session's data.
                    RecentEventsGrid.Visibility = Visibility.Visible;
                    SystemAlertsGrid.Visibility = Visibility.Visible;

                    //We at least have partial privilege, so display the Box status grid
                    BoxesOnlineControl.Visibility = Visibility.Visible;

                    // The status grid and both charts are made visible before DashboardInitialize
                    // fills them.
                    DashboardStatusGrid.Visibility = Visibility.Visible;
                    SystemsWithToolsChart.Visibility = Visibility.Visible;
                    EmployeesWithToolsChart.Visibility = Visibility.Visible;

                    // The dashboard is initialized only after every panel is visible, and the next
                    // log line marks that the refresh has completed.
                    DashboardInitialize();

                    Log.Write(Log.Type.Verbose, "Refresh dashboard complete");

                    // The loop flag is cleared before the issue report, so this login pass ends
                    // even though the issue popups below are modal and may block for some time.
                    loop = false;

                    // CurrentSystemIssues is checked for null here because ReportSystemIssues
                    // calls ToList on it without checking.
                    if (mMediator.CurrentSystemIssues != null)
                    {
                        ReportSystemIssues();
                    }
                }
                else if (mLogin.UserCancel)
                {
                    //Close the program as the user has opted not to login
                    loop = false;
                    // The log is written and flushed before Close, so the cancel reason is on disk
                    // even if closing ends the process.
                    Log.Write(Log.Type.Verbose, "User Cancelled login attempt.  The application will now close.");
                    Log.Flush();
                    // The loop flag is already false, so once Close returns the while loop exits
                    // and the method ends.
                    Close();
                }
                else
                {
                    //The login attempt failed, so play a sound
                    mMediator.SoundQueue.Enqueue("Wavs\\AccessDenied.wav");

                    //it's possible that we need to exit now
                    if (AbortStartup)
                    {
                        // Application.Current can be null; in that case no shutdown happens and
                        // the code continues into another login retry.
                        if (System.Windows.Application.Current != null)
                        {
                            // After Shutdown is requested, the return leaves the loop at once, so
                            // no new login window is created.
                            System.Windows.Application.Current.Shutdown();
                            return;
                        }
                    }

                    //All of these calls and the goofy sleeps are to make sure 
                    //the main window doesn't flash back on screen during login retries.
                    mMediator.BoxEventAggregator.GetEvent<MediatorPlaySound>().Publish(new object());
                    // This blocks the UI thread for one second before the next login window is
                    // built.
                    Thread.Sleep(1000);
                    // Each retry gets a new LoginWindow that uses the same mediator and the
                    // authentication mode currently held in the mediator's parameters.
                    mLogin = new LoginWindow(mMediator, this, mMediator.AuthenticationParams.SystemAuthenticationMode);
                }
            }
        }

        #endregion //login handling

        #region service heartbeat

        /* SERVICE HEARTBEAT CODE STARTS HERE */

        private void OnServiceReconnect(object obj)
        {
            // The please-wait screen shown by the heartbeat wait timer is hidden first, because
            // the connection is back.
            PleaseWaitRequest(false, null);

            // False is passed, so only the version mismatch is checked and the startup read-only
            // file path is skipped; a true result means the app must exit, even if the user
            // declined the update.
            if(CheckForNewSoftwareVersion(false))
            {
                // The log is flushed before Shutdown so the version messages written during the
                // check are kept.
                Log.Flush();
                System.Windows.Application.Current.Shutdown();
                return;
            }

            //Before we have a chance to do anything else, discard any pending edits on every screen
            DeselectAllScreens();

            // From this point the cached database data is reloaded, because data cached before the
            // connection was lost may be out of date.
            Log.Write(Log.Type.Verbose, "The service connection was lost and reconnected so refresh all dB information");

            // If the reload fails, the app cannot run without its cached data, so it informs the
            // user, logs a critical entry and shuts down.
            if (!CacheDbInfo())
            {
                System.Windows.MessageBox.Show(GUIStrings.DatabaseServerNotFound);
                Log.Write(Log.Type.Critical, "Unable to load dB information.  The application will now close.");
                Log.Flush();
                System.Windows.Application.Current.Shutdown();
                return;
            }

            //Set the current employee again if we already have them set
            if (mMediator.EmployeeCurrent.EmployeeCurrent.Id != -1)
            {
                // An id of -1 means no employee is set. Otherwise the employee object is replaced
                // with the matching entry from the freshly cached list; FirstOrDefault yields null
                // if that employee no longer exists.
                mMediator.EmployeeCurrentSet(mMediator.EmployeesInSystemDisplay.FirstOrDefault(emp => emp.Id == mMediator.EmployeeCurrent.EmployeeCurrent.Id));
                // The dashboard is refreshed so that it reflects the reloaded data for the current
                // employee.
                DashboardRefresh(); //to make sure we get a fresh display set
            }
        }

        /// <summary>
        /// The order matters here: child windows are closed with their edits discarded, then the
        /// tab-level edits are cleared, and only then are the list selections reset. Each
        /// ClearChanges call must run while its item is still selected.
        /// </summary>
        private void DeselectAllScreens()
        {
            //Do the discard of any pending edits for every control in the system
            if (mInventoryOptions != null)
            {
                // Every child window is used only if it exists, so screens that were never opened
                // are skipped.
                mInventoryOptions.CloseAndDiscardEdits();
            }
            if (mLocalFileServerWindow != null)
            {
                mLocalFileServerWindow.CloseAndDiscardEdits();
            }
            if (mToolAliasWindow != null)
            {
                mToolAliasWindow.CloseAndDiscardEdits();
            }
            if (mToolTransferWindow != null)
            {
                // The transfer window is simply closed; unlike the other windows, no discard call
                // is made for it.
                mToolTransferWindow.Close();
            }
            if (mNotificationWindow != null)
            {
                mNotificationWindow.CloseAndDiscardEdits();
            }

            // These calls cancel pending edits on the field titles, authentication, SMTP and
            // device service access settings.
            UserDefinedFieldTitlesClearChanges();
            UserAuthenticationClearChanges();
            CancelSmtpEdits();
            CancelDeviceServiceAccessEdits();
            CancelDeviceServiceAccessEdits();
            
            // Each list box is checked for null before use, and its pending edits are cleared only
            // when an item is actually selected.
            if (EmployeesListBox != null)
            {
                if (SelectedEmployee != null)
                {
                    EmployeeClearChanges();
                }
                // Clearing the selection leaves the employee details with nothing to edit until
                // the user picks an employee again.
                EmployeesListBox.SelectedItem = null;
            }
            if (DevicesListBox != null)
            {
                if (SelectedDevice != null)
                {
                    DeviceClearChanges();
                }
                DevicesListBox.SelectedItem = null;
            }
            if (GroupsListBox != null)
            {
                if (SelectedGroup != null)
                {
                    GroupClearChanges();
                }
                GroupsListBox.SelectedItem = null;
            }
            if (ParentLocationsListBox != null)
            {
                if (SelectedLocation != null)
                {
                    LocationClearChanges();
                }
                ParentLocationsListBox.SelectedItem = null;
                // The child location selection is cleared only when the parent list box exists,
                // because it is nested inside the parent check.
                if (ChildLocationsListBox != null) ChildLocationsListBox.SelectedItem = null;
            }
        }

        /// <summary>
        /// This is the terminal path for a lost service connection: the failure is logged and
        /// flushed, the heartbeat stops, and the application shuts down.
        /// </summary>
        private void OnServiceFailure(object obj)
        {
            Log.Write(Log.Type.Critical, "Admin has failed to connect to the service.  The application will now close.");
            Log.Flush();

            //Skip the disconnect since the updater doesn't even exist any more
            mSkipDisconnect = true;

            // The heartbeat timer is stopped so that no new ping starts while the application
            // shuts down.
            mServiceHeartbeat.Stop();

            // Because the skip flag was set just above, OnClosing will not dispose the updater
            // during this shutdown.
            ApplicationShutdown();
        }

        /// <summary>
        /// Each heartbeat cycle stops the periodic timer, arms a three-second wait timer and starts
        /// a ping. The periodic timer is started again only by OnServiceHeartbeatSuccess, so while
        /// it is disabled a ping is still outstanding.
        /// </summary>
        private void OnServiceTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // Stopping first keeps a slow ping from overlapping the next elapsed tick.
            mServiceHeartbeat.Stop();
            //Now we want a timer to determine how long to wait until no service timeout before showing up the Please wait screen
            mServiceHeartbeatWait.Tick += OnServiceHeartbeatWaitElapsed;
            // If no success arrives within three seconds of this cycle, the wait handler shows the
            // please-wait screen.
            mServiceHeartbeatWait.Interval = new TimeSpan(0, 0, 3);
            mServiceHeartbeatWait.Start();
            // The ping runs on its own thread, so this handler returns straight away.
            TriggerServiceHeartbeat();
        }

        /// <summary>
        /// The wait timer fires once per cycle because it stops itself here. A disabled heartbeat
        /// timer is the sign that the success handler has not run yet.
        /// </summary>
        private void OnServiceHeartbeatWaitElapsed(object sender, EventArgs e)
        {
            mServiceHeartbeatWait.Stop();

            if (!mServiceHeartbeat.Enabled)
            {
                // The screen stays up until a success or a reconnect hides it again.
                PleaseWaitRequest(true, GUIStrings.ReconnectingToService);
                Log.Write(Log.Type.Critical, "Timed out waiting for the heartbeat to succeed.  Throw up the Please Wait screen until it is done.");
            }
        }

        /// <summary>
        /// The wait timer is stopped first, so it cannot fire after a success and show the
        /// please-wait screen for a connection that is already working.
        /// </summary>
        private void OnServiceHeartbeatSuccess(object obj)
        {
            mServiceHeartbeatWait.Stop();
            // Restarting the periodic timer also marks the cycle as complete for the Enabled check
            // in the wait handler.
            mServiceHeartbeat.Start();
            // The Tick handler is unsubscribed here, matching the subscription made in
            // OnServiceTimerElapsed, so the next cycle adds it once more.
            mServiceHeartbeatWait.Tick -= OnServiceHeartbeatWaitElapsed;

            PleaseWaitRequest(false, GUIStrings.ReconnectingToService);
        }

        /// <summary>
        /// New issues go through the same re-entry guard in ReportSystemIssues, so a popup loop
        /// that is already running is not started twice.
        /// </summary>
        private void OnNewSystemIssue(object obj)
        {
            ReportSystemIssues();
        }

        /// <summary>
        /// An error published for the admin user (MediatorReportAdminError), such as a missing sound file.
        /// </summary>
        private void OnReportAdminError(DranoRio.MsgResponse error)
        {
            // The error is logged before the modal box is shown, so it is recorded even if the
            // user leaves the box open.
            Log.Write(Log.Type.Error, error.Description);
            System.Windows.MessageBox.Show(error.Description, GUIStrings.Error, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        private void TriggerServiceHeartbeat()
        {
            // The heartbeat runs on a new thread at the lowest priority, so pinging does not
            // compete with the UI for CPU time.
            var ping = new Thread(mMediator.mAdminUpdater.ServiceHeartbeat) {Priority = ThreadPriority.Lowest};
            ping.Start();
        }

        private bool DisplayServiceSelectorScreen()
        {
            var selector = new ServiceSelectorWindow(this);
            // The force flag is passed to the selector's own ShowDialog overload.
            selector.ShowDialog(mForceServiceSelector);

            // Any outcome other than a user cancel counts as a chosen service, and the chosen
            // machine and port are read back from the current preferences.
            if (!selector.UserCancel)
            {
                Log.Write(Log.Type.Verbose, "User selected service {0} with port {1}", 
                    CurrentAdminPreferences.SelectedServiceConnectionConfig.MachineName, 
                    CurrentAdminPreferences.SelectedServiceConnectionConfig.Port);
                return true;
            }

            // A cancel is logged and flushed before returning false, so the caller can end the
            // application without losing the entry.
            Log.Write(Log.Type.Verbose, "Connection attempt failed");
            Log.Flush();
            return false;
        }

        /*SERVICE HEARTBEAT CODE ENDS HERE */

        #endregion //service heartbeat

        #region issue handling

        /* ISSUE HANDLING CODE STARTS HERE */

        /// <summary>
        /// Display a message to the user if we have any outstanding issues.
        /// </summary>
        private void ReportSystemIssues()
        {
            // The lock together with the flag lets only one popup loop run at a time; a call made
            // while a loop is running returns straight away.
            lock (mIssueLock)
            {
                if (mIssuesActive)
                    return;
                mIssuesActive = true;
            }

            try
            {
                //Keep popping up messages until we stop getting new issues.  It's possible that we could 
                //keep getting issues coming in, but the same number of issues haven't actually changed.
                while (mIssuesActive)
                {
                    // A snapshot is taken so the loop works on a fixed list while the mediator's
                    // issue collection keeps changing.
                    var currentIssues = mMediator.CurrentSystemIssues.ToList();

                    foreach (var issue in currentIssues)
                    {
                        // Only FileServerUnavailable has a message; other issue values are
                        // skipped without a popup.
                        switch (issue)
                        {
                            case SystemIssues.FileServerUnavailable:
                                System.Windows.MessageBox.Show(GUIStrings.FileServerNotAvailable);
                                break;
                        }
                    }

                    //Check for new issues
                    lock (mIssueLock)
                    {
                        // The flag is checked again under the lock. An empty issue list ends the
                        // loop; otherwise the loop ends only if nothing new turned up since the
                        // snapshot.
                        if (mMediator.CurrentSystemIssues.Count == 0)
                        {
                            mIssuesActive = false;
                        }
                        else
                        {
                            //For now, if we don't have the same list of issues, then let the timer set another popup
                            var newIssues = mMediator.CurrentSystemIssues.ToList();
                            // For example, if the snapshot held FileServerUnavailable and the
                            // issues are now FileServerUnavailable plus one more, the loop runs
                            // again and shows every popup again. If the issues are still just
                            // FileServerUnavailable, the loop stops.
                            bool hasNewIssues = false;

                            foreach (var issue in newIssues)
                            {
                                if (!currentIssues.Contains(issue))
                                {
                                    hasNewIssues = true;
                                    break;
                                }
                            }

                            if (!hasNewIssues)
                            {
                                mIssuesActive = false;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The flag is cleared after an exception so that later calls are not blocked by a
                // loop that has stopped.
                Log.Write(Log.Type.Critical, e);
                mIssuesActive = false;
            }
        }

        #endregion //issue handling

        #region software updating

        /* SOFTWARE UPDATING CODE STARTS HERE */

        private bool CheckForReadOnlySoftwareFiles()
        {
            // Returns true only if the read-only attribute was cleared on at least one listed
            // file. The relative names are resolved against the current working directory.
            bool fileFixupOccurred = false;

            var filesToCheck = new[]
            {
                /*A list of all the files and folders that need to be checked for read-only attributes.*/
                "AtcReportDataModel.xml"
            };

            // An exception on one file is logged and the check moves on to the next file.
            foreach (var f in filesToCheck)
            {
                try
                {
                    var file = new FileInfo(f);
                    
                    if (file.IsReadOnly)
                    {
                        Log.Write("{0}: ReadOnly file detected ... attempting to remove attribute", f);
                        file.IsReadOnly = false;
                        fileFixupOccurred = true;
                    }
                }
                catch (Exception e)
                {
                    Log.Write(e);
                }
            }

            return fileFixupOccurred;
        }

        /// <summary>
        /// The return value tells the caller to exit. Any difference from the fixed version string
        /// that is logged as the Admin Version counts as a new version, an older service included,
        /// and the method returns true whether or not the user agrees to update.
        /// </summary>
        private bool CheckForNewSoftwareVersion(bool fromConstructor)
        {
            if (mMediator.StartupPreferences.ServiceVersion != "8.10.2.0")
            {
                Log.Write(Log.Type.Verbose, "New Software Version available; Service Version = {0}, Admin Version = {1}", mMediator.StartupPreferences.ServiceVersion, "8.10.2.0");
                // The heartbeat is stopped first so that no ping or please-wait screen interrupts
                // the prompts.
                mServiceHeartbeat.Stop();

                System.Windows.MessageBox.Show(GUIStrings.NewSoftwareAvailablePreprompt);

                if (System.Windows.MessageBox.Show(string.Format("{0}\n     {1}: {2}\n     {3}: {4}",
                    GUIStrings.NewSoftwareAvailable,
                    GUIStrings.CurrentVersion, "8.10.2.0",
                    GUIStrings.UpdateVersion, mMediator.StartupPreferences.ServiceVersion), "",
                    MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    // Read-only attributes are cleared on the listed files before the update runs.
                    CheckForReadOnlySoftwareFiles();

                    ExecuteSoftwareUpdate(fromConstructor);
                }

                //No need to restart the service since we will exit
                return true;
            }

            // The && short-circuits, so the file check and fix run only at startup. A fix that
            // does happen offers an update even when the versions match.
            if (fromConstructor && CheckForReadOnlySoftwareFiles())
            {
                mServiceHeartbeat.Stop();
                System.Windows.MessageBox.Show(GUIStrings.AdditionalUpdateFilesAvailablePreprompt);

                if (System.Windows.MessageBox.Show(GUIStrings.AdditionalUpdateFilesAvailable, "",
                    MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    ExecuteSoftwareUpdate(fromConstructor);
                    return true;
                }
                // If the user declines, the heartbeat starts again and the method returns false,
                // so the app keeps running.
                mServiceHeartbeat.Start();
            }

            return false;
        }

        /// <summary>
        /// The update goes ahead only if the updater retrieves the software update. The code then
        /// adjusts a language setting that does not fit a downgrade, and launches the external
        /// updater with the current process id, the batch file name and the executable name.
        /// </summary>
        private void ExecuteSoftwareUpdate(bool fromConstructor)
        {
            if (mMediator.mAdminUpdater.GetSoftwareUpdate())
            {
                #region Downgrade fix
                // The version check below is in its own try block, so a malformed version string
                // cannot stop the update launch that follows.
                Log.Write("Checking for special case downgrading to unsupported language");

                //Check for the downgrade attempt
                try
                {
                    var splitVer = mMediator.StartupPreferences.ServiceVersion.Split(new[] { '.' }, 4);
                    int major = int.Parse(splitVer[0]);
                    int minor = int.Parse(splitVer[1]);
                    if (major < 8 || (major == 8 && minor < 4))
                    {
                        Log.Write("Downgrade detected, checking for incompatible language setting");

                        //We are downgrading, so make sure they are not using an 8.4 specific language
                        if (CurrentAdminPreferences.AdminLanguageSafe == Languages.Chinese || CurrentAdminPreferences.AdminLanguageSafe == Languages.French || CurrentAdminPreferences.AdminLanguageSafe == Languages.Spanish)
                        {
                            Log.Write(Log.Type.Warning, "Incompatible language detected, reverting to English");
                            // The new setting is kept only if the preferences are saved; if the
                            // save fails, the log notes that the same reversion will happen on the
                            // next update.
                            CurrentAdminPreferences.AdminLanguageSafe = Languages.English;

                            if (AdminPreferencesManager.SaveAdminPreferences(CurrentAdminPreferences))
                            {
                                Log.Write("Completed language reversion fix");
                            }
                            else
                            {
                                Log.Write("Unable to save language reversion fix ... and it will all happen again");
                                if (fromConstructor)
                                {
                                    System.Windows.MessageBox.Show(GUIStrings.FailedToSaveAdminPreferences);
                                }
                                System.Windows.MessageBox.Show(GUIStrings.FailedToSaveAdminPreferences);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Log.Write(Log.Type.Critical, e);
                }

                #endregion //Downgrade fix

                // From here on the update itself starts; the downgrade check above has already
                // either finished or been logged as a failure.
                Log.Write("Updating the admin software.  The updater batch file will now run.");

                // Both updater files are looked up by relative path in the working directory, and
                // the updater is launched only if both exist.
                if (File.Exists(".\\Updater.exe"))
                {
                    if (File.Exists("atc_admin_update.bat"))
                    {
                        // The updater gets three arguments: this process's id, the batch file name
                        // and the quoted executable name.
                        Process.Start(".\\Updater.exe", Process.GetCurrentProcess().Id + " atc_admin_update.bat \"ATC Admin.exe\"");
                    }
                    else
                    {
                        Log.Write(Log.Type.Critical, "Missing required updater exe file: {0}", "atc_admin_update.bat");
                        System.Windows.MessageBox.Show(string.Format("{0} - {1}", GUIStrings.MissingUpdaterFile, "atc_admin_update.bat"));
                    }
                }
                else
                {
                    Log.Write(Log.Type.Critical, "Missing required updater batch file: {0}", "ATC Admin.exe");
                    System.Windows.MessageBox.Show(string.Format("{0} - {1}", GUIStrings.MissingUpdaterFile, "ATC Admin.exe"));
                }
            }
            else
            {
                // Even on this failure, CheckForNewSoftwareVersion still returns true, so the
                // application shuts down.
                System.Windows.MessageBox.Show(GUIStrings.FailedToUpdateSoftware);
                Log.Write(Log.Type.Critical, "Failed to update admin software.  The application will now close.");
            }
        }

        /* SOFTWARE UPDATE CODE ENDS HERE */

        #endregion //software updating

        #region additional admin files

        private void CheckForAdminFiles()
        {
            //See if we are missing any important files that we need in the system
            var missingFiles = mMediator.mAdminUpdater.GetAdminFileList();
            // A file is marked missing if no file with the same name (directory stripped) exists
            // in the working directory, or if its UTC last-write time differs at all from the time
            // the server reports.
            foreach (var file in missingFiles)
            {
                if(!File.Exists(Path.GetFileName(file.Filename)) || File.GetLastWriteTimeUtc(Path.GetFileName(file.Filename)) != file.ModificationDateTime)
                {
                    // Entries are added to the field and never cleared here, so anything left from
                    // an earlier call stays in the list.
                    mMissingAdminFiles.Add(file);
                }
            }

            if (mMissingAdminFiles.Count > 0)
            {
                // The files are downloaded on a background thread, and nothing is attached to
                // handle completion.
                var bw = new BackgroundWorker();
                bw.DoWork += WorkerPublishGetAdminFiles;
                bw.RunWorkerAsync();
            }
        }

        private void WorkerPublishGetAdminFiles(object sender, DoWorkEventArgs e)
        {
            // The files are fetched one after another on the worker thread, in list order.
            mMissingAdminFiles.ForEach(file =>
            {
                mMediator.mAdminUpdater.GetAdminFile(file);
            });
        }

        #endregion //additional admin files

        #region controls

        /// <summary>
        /// Half the usable window width, recomputed on each resize; raising PropertyChanged lets
        /// bound layout values follow.
        /// </summary>
        public int HalfWidth
        {
            get { return mHalfWidth; }
            set
            {
                mHalfWidth = value;
                OnPropertyChanged("HalfWidth");
            }
        }

        /// <summary>
        /// Half the usable window height, which OnSizeChanged recomputes after taking away the
        /// logout button and the margins.
        /// </summary>
        public int HalfHeight
        {
            get { return mHalfHeight; }
            set
            {
                mHalfHeight = value;
                OnPropertyChanged("HalfHeight");
            }
        }

        /// <summary>
        /// When this is used as a PreviewExecuted handler, marking a Paste as handled stops the
        /// paste; every other command passes through.
        /// </summary>
        private void TextBoxPreviewExecutedDisablePaste(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            if (e.Command == System.Windows.Input.ApplicationCommands.Paste)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// SelectionChanged is a bubbling routed event, so selection changes in nested lists and
        /// combo boxes reach this handler as well. The source check keeps the tab logic to the tab
        /// control's own switches.
        /// </summary>
        private void OnTabControlSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.Source is System.Windows.Controls.TabControl)
            {
                TabItem removed = null;
                TabItem added = null;
               
                // The first removed item is the tab being left and the first added item is the tab
                // being entered; either one can be missing.
                if (e.RemovedItems.Count > 0)
                {
                    removed = e.RemovedItems[0] as TabItem;
                }
                if (e.AddedItems.Count > 0)
                {
                    added = e.AddedItems[0] as TabItem;
                }
                Log.Write("Tab changed from {0} to {1}", removed == null ? "null" : removed.Name, added == null ? "null" : added.Name);
                
                //Handle bad/premature selections
                if (e.RemovedItems.Count > 0)
                {
                    TabItem tab = e.RemovedItems[0] as TabItem;
                    // Leaving a page that still has unresolved edits puts it back as the selected
                    // tab and stops here, so the new page's selected hook never runs.
                    if (tab == PreferencesPage)
                    {
                        // If there are changes, return the tab to selected status.
                        if (CheckForUnsavedChangesPrefTab())
                        {
                            Log.Write("unsaved changes, reselecting preferences page");
                            MainWindowTabControl.SelectedItem = PreferencesPage;
                            return;
                        }
                    }
                    else if (tab == WorkLocationsPage)
                    {
                        if (!LocationAreEditsResolved())
                        {
                            Log.Write("unsaved changes, reselecting locations page");
                            MainWindowTabControl.SelectedItem = WorkLocationsPage;
                            return;
                        }
                    }
                    else if (tab == GroupsPage)
                    {
                        if (!GroupAreEditsResolved())
                        {
                            Log.Write("unsaved changes, reselecting groups page");
                            MainWindowTabControl.SelectedItem = GroupsPage;
                            return;
                        }
                    }
                    else if (tab == DevicePage)
                    {
                        if (!DeviceAreEditsResolved())
                        {
                            Log.Write("unsaved changes, reselecting devices page");
                            MainWindowTabControl.SelectedItem = DevicePage;
                            return;
                        }
                    }
                    else if (tab == EmployeesPage)
                    {
                        if (!EmployeeAreEditsResolved())
                        {
                            Log.Write("unsaved changes, reselecting employees page");
                            MainWindowTabControl.SelectedItem = EmployeesPage;
                            return;
                        }
                    }
                    else if (tab == ReportsPage)
                    {
                        if (!ReportsAreEditsResolved())
                        {
                            Log.Write("unsaved changes, reselecting reports page");
                            MainWindowTabControl.SelectedItem = ReportsPage;
                            return;
                        }
                        else
                        {
                            // The reports event cache is cleared only when the reports edits are
                            // resolved as the user leaves that tab.
                            Log.Write("Clear reports tab event cache.");
                            mMediator.ReportEventsInSystemClear();
                        }
                    }
                    // This runs only once the tab being left has passed its edit check.
                    MainWindowTabControl.SelectedItem = e.AddedItems[0] as TabItem;
                }

                // Exactly one page hook runs, chosen by whichever tab is selected at this point,
                // so a tab that was put back above gets its own hook run again.
                if (DashboardPage.IsSelected)
                {
                    DashboardOnPageSelected();
                }
                else if (ToolSearchPage.IsSelected)
                {
                    OnToolSearchPageSelected();
                }
                else if (ToolAliasTab.IsSelected)
                {
                    OnToolAliasTabSelected();
                }
                else if (DevicePage.IsSelected)
                {
                    DeviceOnPageSelected();
                }
                else if (EmployeesPage.IsSelected)
                {
                    EmployeeOnPageSelected();
                }
                else if (GroupsPage.IsSelected)
                {
                    GroupOnPageSelected();
                }
                else if (WorkLocationsPage.IsSelected)
                {
                    LocationOnPageSelected();
                }
                else if (HistoryPage.IsSelected)
                {
                    HistoryOnPageSelected();
                }
                else if (AuditsPage.IsSelected)
                {
                    AuditOnPageSelected();
                }
                else if (ReportsPage.IsSelected)
                {
                    ReportsOnReportsPageSelected();
                }
                else if (PreferencesPage.IsSelected)
                {
                    OnPreferencesPageSelected();
                }
                else if (AboutPage.IsSelected)
                {
                    AboutOnPageSelected();
                }
                else if (NotificationsTab.IsSelected)
                {
                    NotificationOnTabSelected();
                }
            }   
        }

        private void OnSizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            // The values step down from the window size. For example, a width of 1050 gives
            // (1050-50)/2 = 500, and a height of 800 with a 30-pixel logout button gives
            // (800-30-110)/2 = 330.
            HalfWidth = (int)((ActualWidth - 50) / 2);
            HalfHeight = (int)((ActualHeight - LogoutButton.ActualHeight - 110) / 2);
        }

        private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The close is cancelled if any of these four pages has unresolved edits or the
            // preferences tab has unsaved changes; the reports page is not part of this check.
            if (!GroupAreEditsResolved() ||
                !EmployeeAreEditsResolved() ||
                !DeviceAreEditsResolved() ||
                !LocationAreEditsResolved() ||
                CheckForUnsavedChangesPrefTab())
            {
                e.Cancel = true;
                Log.Write(Log.Type.Verbose, "Application close cancelled by user because of unresolved edits.");
            }
            else
            {
                // The updater is disposed unless OnServiceFailure has already set the skip flag.
                if (!mSkipDisconnect && mMediator != null && mMediator.mAdminUpdater != null)
                {
                    mMediator.mAdminUpdater.Dispose();
                }

                //Close any application report builders launched from the design report tab.
                var rProcess = mCustomReportDesigners.Where(r => !r.HasExited);
                // Where is evaluated lazily as the loop runs, so each designer process is checked
                // for exit just before it is killed.
                foreach (var p in rProcess)
                {
                    p.Kill();
                }

                //Close any visualization (domain manager)
                if (mDomainWindow != null)
                {
                    // The domain window is closed through its own AtcClose call, and only if it
                    // exists.
                    mDomainWindow.AtcClose();
                }

                Log.Write(Log.Type.Verbose, "Application is closing");
                Log.Flush();
            }
        }

        private void OnDataGridColumnSort(object sender, EventArgs e)
        {
            var grid = sender as System.Windows.Controls.DataGrid;

            if (grid != null)
            {
                // A sort can move the selected row out of view. The grid is remembered, and a
                // one-shot layout handler scrolls the row back into view once the sorted layout is
                // done.
                lastSortedGrid = grid;
                lastSortedGrid.LayoutUpdated += OnDataGridPostSortLayoutUpdated;
            }
        }

        private void OnDataGridPostSortLayoutUpdated(object sender, EventArgs e)
        {
            if (lastSortedGrid != null)
            {
                // Unsubscribing first means later layout passes do not scroll again. Because the
                // grid field is shared, a second sort before layout replaces the first grid.
                lastSortedGrid.LayoutUpdated -= OnDataGridPostSortLayoutUpdated;
                if (lastSortedGrid.SelectedIndex >= 0)
                {
                    // A SelectedIndex of -1 means no row is selected, so nothing is scrolled.
                    lastSortedGrid.ScrollIntoView(lastSortedGrid.Items[lastSortedGrid.SelectedIndex]);
                }
            }
        }

        private bool IsValidAllChildren(DependencyObject obj)
        {
            // Walks the logical tree recursively. All stops at the first invalid child, and an
            // element with no children passes if it has no error of its own.
            return !Validation.GetHasError(obj) && LogicalTreeHelper.GetChildren(obj).OfType<DependencyObject>().All(IsValidAllChildren);
        }

        #endregion

        #region view updating

        /// <summary>
        /// A device deactivation refreshes every device and inventory view and returns early,
        /// skipping the history and inventory handlers. Every other target goes through both
        /// handlers.
        /// </summary>
        private void OnViewRefreshedForUpdate(ViewRefreshTarget target)
        {
            //Update the Search tool display  
            if (target == ViewRefreshTarget.DeviceDeactivatedChange)
            {
                //Clean up all of the device inventory displays
                if (DevicesListView != null) DevicesListView.Refresh();
                // Each view is refreshed only if it has been created.
                if (GroupDevicesListView != null) GroupDevicesListView.Refresh();
                if (LocationDeviceListView != null) LocationDeviceListView.Refresh();
                if (ListOfInventoryView != null) ListOfInventoryView.Refresh();
                if (EmployeeDeviceListView != null) EmployeeDeviceListView.Refresh();
                RefreshAllDevicesOnlineViews();
                RefreshAllInventoryViews();
                return;
            }

            HistoryTabUpdateHandler(target);
            InventoryTabUpdateHandler(target);

            //For dashboard refresh, we ALWAYS have to refresh the inventory views
            if (target == ViewRefreshTarget.DashboardInventory)
            {
                // The DashboardInventory target refreshes all inventory views after the handlers,
                // whatever the inventory handler decided.
                RefreshAllInventoryViews();
            }
        }
        /// <summary>
        /// Once a deferred refresh is pending, later changes add nothing. Otherwise the view is
        /// refreshed only if it sorts or filters on the changed property: at once if the tool
        /// search tab is shown, or deferred until that tab is selected if not.
        /// </summary>
        private void InventoryTabUpdateHandler(ViewRefreshTarget target)
        {
            if (!mInventoryDeferRefresh && ListOfInventoryView != null)
            {
                switch (target)
                {
                    // A plain Inventory target never forces a refresh of this view.
                    case ViewRefreshTarget.Inventory:
                        break;

                    case ViewRefreshTarget.ParentLocation:
                        // If the user isn't filtering on this filter, it cannot be invalidated, so let it go. 
                        if (!ListOfInventoryView.SortDescriptions.Any(sd => sd.PropertyName == "ParentLocation.Name") &&
                            String.IsNullOrEmpty(ToolsTabParentFilterBox.Text))
                        {
                            // For example, a location rename while the view is not sorted by
                            // parent location and the parent filter box is empty needs no refresh.
                            break;
                        }

                        //Forces a cache refresh of the string since the equals is based on the string
                        if (ToolSearchPage.IsSelected)
                        {
                            ListOfInventoryView.Refresh();
                        }
                        else
                        {
                            mInventoryDeferRefresh = true; // Signal to trigger refresh when page selected.
                        }
                            
                        break;
                    case ViewRefreshTarget.ChildLocation:
                        // If the user isn't filtering on this filter, it cannot be invalidated, so let it go. 
                        if (!ListOfInventoryView.SortDescriptions.Any(sd => sd.PropertyName == "ChildLocation.Name") &&
                            String.IsNullOrEmpty(ToolsTabChildFilterBox.Text))
                        {
                            break;
                        }
                        //Forces a cache refresh of the string since the equals is based on the string
                        if (ToolSearchPage.IsSelected)
                        {
                            ListOfInventoryView.Refresh();
                        }
                        else
                        {
                            mInventoryDeferRefresh = true; // Signal to trigger refresh when page selected.
                        }
                        break;
                    // A device change matters if the view is sorted by device name or id, or if
                    // either device filter box holds text.
                    case ViewRefreshTarget.Device:
                        // If the user isn't filtering on any device related filter, it cannot be invalidated, so let it go. 
                        if (!ListOfInventoryView.SortDescriptions.Any(sd => sd.PropertyName == "Device.Name" || 
                                                                            sd.PropertyName == "Device.DeviceId") &&
                            String.IsNullOrEmpty(ToolsTabBoxNameFilterBox.Text) && 
                            String.IsNullOrEmpty(ToolsTabBoxIdFilterBox.Text))
                        {
                            break;
                        }
                        //Forces a cache refresh of the string since the equals is based on the string
                        if (ToolSearchPage.IsSelected)
                        {
                            ListOfInventoryView.Refresh();
                        }
                        else
                        {
                            mInventoryDeferRefresh = true; // Signal to trigger refresh when page selected.
                        }
                        break;
                    case ViewRefreshTarget.Employee:
                        // If the user isn't filtering on this filter, it cannot be invalidated, so let it go. 
                        if (!ListOfInventoryView.SortDescriptions.Any(sd => sd.PropertyName == "IssuedToEmployee.Name") &&
                            String.IsNullOrEmpty(ToolsTabEmployeeFilterBox.Text))
                        {
                            break;
                        }
                        //Forces a cache refresh of the string since the equals is based on the string
                        if (ToolSearchPage.IsSelected)
                        {
                            ListOfInventoryView.Refresh();
                        }
                        else
                        {
                            mInventoryDeferRefresh = true; // Signal to trigger refresh when page selected.
                        }
                        break;
                    // Alias changes always need a refresh, because no sort or filter check can
                    // show whether they affect the displayed rows.
                    case ViewRefreshTarget.Alias:
                        //We can't do a thing to help any of these views because these are display changes
                        //in the individual classes for ToolInventoryDisplay.
                        if (ToolSearchPage.IsSelected)
                        {
                            ListOfInventoryView.Refresh();
                        }
                        else
                        {
                            mInventoryDeferRefresh = true; // Signal to trigger refresh when page selected.
                        }
                        break;
                }
            }
        }

        #endregion
    }
}
