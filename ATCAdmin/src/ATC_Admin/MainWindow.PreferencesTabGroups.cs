/*
 * Backs several preference groups of the main window: device banner, user-defined field titles,
 * user authentication, log retrieval, local file servers and zones. The banner, field-title,
 * authentication and zone groups work on an edit copy taken from the mediator's master object with
 * GetEditCopy. Saving converts the copy to a Wcf contract, sends it through
 * mMediator.mAdminUpdater and clears IsChanged only on success. Clearing calls DoneWithEdits on
 * the master and takes a fresh copy. Each Are...EditsResolved method asks Yes/No/Cancel when edits
 * are pending and returns false on Cancel or a failed save, so its caller can keep the user where
 * they are. Log retrieval is handed to SystemLogRequest objects, whose Start flags pick which logs
 * are fetched.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using ATC_Admin.BusinessClasses;
using DranoRio.DisplayClasses;
using System.Collections.Generic;
using DranoRio;
using Common;
using Common.Resources;
using AlriTra.Common;
using AtcDataContracts;
using System.Configuration.Install;

namespace ATC_Admin
{
    public partial class MainWindow : INotifyPropertyChanged
    {
        #region banner

        /// <summary>
        /// Holds the banner edit copy. The setter raises PropertyChanged so bound controls follow
        /// when CancelDeviceBannerEdits swaps in a new copy.
        /// </summary>
        public DeviceBanner BannerParameters
        {
            get
            {
                return mBannerParameters;
            }
            set
            {
                mBannerParameters = value;
                OnPropertyChanged("BannerParameters");
            }
        }

        private void OnDeviceBannerSaveChangesClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            SaveDeviceBannerEdits();
        }

        private void OnDeviceBannerClearChangesClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            CancelDeviceBannerEdits();
        }

        /// <summary>
        /// Returns true when BannerParameters is null or nothing is pending. Edits count as pending
        /// when IsChanged is set, and also when any child of DeviceBannerGroupBox fails validation
        /// while IsChanged is false. Yes saves and returns false if that save fails. No discards
        /// the edits. Cancel, or closing the box, returns false without touching anything.
        /// </summary>
        private bool AreBannerEditsResolved()
        {
            if (BannerParameters != null)
            {
                if (BannerParameters.IsChanged || !IsValidAllChildren(DeviceBannerGroupBox))
                {
                    var response = MessageBox.Show(GUIStrings.SaveBannerChangesPrompt,
                                                   GUIStrings.DeviceBanner,
                                                   MessageBoxButton.YesNoCancel);
                    if (response == MessageBoxResult.Yes)
                    {
                        if (!SaveDeviceBannerEdits())
                        {
                            return false;
                        }
                    }
                    else if (response == MessageBoxResult.No)
                    {
                        CancelDeviceBannerEdits();
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Invalid input returns false without a message and without contacting the service. A
        /// service failure shows a message and leaves IsChanged set, so the next resolve check
        /// prompts again.
        /// </summary>
        private bool SaveDeviceBannerEdits()
        {
            if (IsValidAllChildren(DeviceBannerGroupBox))
            {
                Log.Write(Log.Type.ENTRY, "User saved updated banner parameters");
                WcfBannerData data = BannerParameters.ToWcf();
                bool success = mMediator.mAdminUpdater.UpdateBannerParameters(data);
                if (!success)
                {
                    MessageBox.Show(GUIStrings.FailedToSaveChanges);
                    return success;
                }
                BannerParameters.IsChanged = false;
                return success;
            }
            return false;
        }

        /// <summary>
        /// Ends the edit session on the mediator's master banner, then takes a new copy from it,
        /// which drops the user's unsaved values from the view.
        /// </summary>
        private void CancelDeviceBannerEdits()
        {
            mMediator.BannerParameters.DoneWithEdits();
            BannerParameters = (DeviceBanner)mMediator.BannerParameters.GetEditCopy();
        }
        #endregion

        #region user defined fields

        /// <summary>
        /// Holds the edit copy of the field titles. The setter notifies bindings when
        /// UserDefinedFieldTitlesClearChanges replaces it.
        /// </summary>
        public UserDefinedFieldsDisplay UserDefinedFields
        {
            get
            {
                return mUserDefinedFields;
            }
            set
            {
                mUserDefinedFields = value;
                OnPropertyChanged("UserDefinedFields");
            }
        }

        private void OnUserDefinedFieldTitlesSaveChangesClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            UserDefinedFieldTitlesSaveChanges();
        }

        private void OnUserDefinedFieldTitlesClearChangesClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            UserDefinedFieldTitlesClearChanges();
        }

        /// <summary>
        /// Same discard step as the banner: DoneWithEdits on the master, then a fresh edit copy
        /// replaces the bound one.
        /// </summary>
        private void UserDefinedFieldTitlesClearChanges()
        {
            mMediator.UserDefinedFields.DoneWithEdits();
            UserDefinedFields = (UserDefinedFieldsDisplay)mMediator.UserDefinedFields.GetEditCopy();
        }

        /// <summary>
        /// Trims every string property before conversion, so surrounding spaces are never sent.
        /// Unlike the banner save, there is no group-box validation step. On failure a message
        /// shows and IsChanged stays set.
        /// </summary>
        private bool UserDefinedFieldTitlesSaveChanges()
        {
            UserDefinedFields.TrimAllStringProperties();
            WcfUserDefinedTitles data = UserDefinedFields.ToWcf();
            bool success = mMediator.mAdminUpdater.UpdateUserDefinedFieldTitles(data);
            if (!success)
            {
                MessageBox.Show(GUIStrings.FailedToSaveChanges);
                return success;
            }
            UserDefinedFields.IsChanged = false;
            return success;
        }

        /// <summary>
        /// Prompts only when IsChanged is set; validation state is not consulted. Yes with a failed
        /// save, or Cancel, returns false.
        /// </summary>
        private bool AreUserDefinedFieldTitlesEditsResolved()
        {
            if (UserDefinedFields != null && UserDefinedFields.IsChanged)
            {
                var response = MessageBox.Show(GUIStrings.SaveUserDefinedFieldTitleChangesPrompt, GUIStrings.UserDefinedFieldTitles, MessageBoxButton.YesNoCancel);
                if (response == MessageBoxResult.Yes)
                {
                    if (!UserDefinedFieldTitlesSaveChanges())
                    {
                        return false;
                    }
                }
                else if (response == MessageBoxResult.No)
                {
                    UserDefinedFieldTitlesClearChanges();
                }
                else
                {
                    return false;
                }
            }
            return true;
        }
        #endregion

        #region user authentication

        /// <summary>
        /// Holds the authentication edit copy. The same object is handed to DomainConfigWindow, so
        /// domain edits made there land in this copy.
        /// </summary>
        public AuthenticationParameters AuthenticationData
        {
            get
            {
                return mAuthenticationData;
            }
            set
            {
                mAuthenticationData = value;
                OnPropertyChanged("AuthenticationData");
            }
        }

        private void OnUserAuthenticationSaveChangesClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            UserAuthenticationSaveChanges();
        }

        private void OnUserAuthenticationClearChangesClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            UserAuthenticationClearChanges();
        }

        /// <summary>
        /// Closes the domain window first, because that window was built around the copy that is
        /// about to be replaced. Then it discards edits through the master's DoneWithEdits and a
        /// new edit copy.
        /// </summary>
        private void UserAuthenticationClearChanges()
        {
            CloseDomainWindow();
            mMediator.AuthenticationParams.DoneWithEdits();
            AuthenticationData = (AuthenticationParameters)mMediator.AuthenticationParams.GetEditCopy();
        }

        /// <summary>
        /// Close errors are logged, not rethrown. If Close throws, mDomainWindow keeps its
        /// reference; OnConfigureDomainsClick then checks BeenClosed before deciding to open a new
        /// window.
        /// </summary>
        private void CloseDomainWindow()
        {
            try
            {
                if (mDomainWindow != null)
                {
                    mDomainWindow.Close();
                    mDomainWindow = null;
                }
            }
            catch (Exception e1)
            {
                Log.Write(Log.Type.ERROR, e1.Message);
            }
        }

        private void OnUserAuthenticationChanged(object sender, EventArgs e)
        {
            if (!AuthenticationData.IsChanged)
            {
                if (PreferencesPage.IsSelected)
                {
                    var combo = sender as ComboBox;
                    if (combo != null)
                    {
                        var selected = combo.SelectedIndex;
                    }
                }
            }
        }

        /// <summary>
        /// Keeps at most one domain window open. A new one is created only when none exists or the
        /// last one reports BeenClosed; otherwise the click only logs. The main window as
        /// DataContext lets the domain window bind to its properties. Topmost keeps it above the
        /// owner.
        /// </summary>
        private void OnConfigureDomainsClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            if (mDomainWindow == null || mDomainWindow.BeenClosed)
            {
                mDomainWindow = new DomainConfigWindow(mMediator, AuthenticationData)
                {
                    Owner = this,
                    Topmost = true,
                };
                mDomainWindow.DataContext = this;
                mDomainWindow.Show();
            }
        }

        /// <summary>
        /// Closes the domain window before the update is checked and sent, so the domain list can't
        /// change during the save.
        /// </summary>
        private bool UserAuthenticationSaveChanges()
        {
            // user has selected save changes button
            CloseDomainWindow();
            return TriggerUpdateUserAuthentication();
        }

        /// <summary>
        /// Unlike the other groups, the domain window is closed even when nothing was pending,
        /// provided AuthenticationData exists. Cancel and a failed save return before that close.
        /// </summary>
        private bool AreUserAuthenticationEditsResolved()
        {
            if (AuthenticationData != null)
            {
                if (AuthenticationData.IsChanged)
                {
                    var response = MessageBox.Show(GUIStrings.SaveUserAuthenticationChangesPrompt, GUIStrings.UserAuthentication, MessageBoxButton.YesNoCancel);
                    if (response == MessageBoxResult.Yes)
                    {
                        if (!UserAuthenticationSaveChanges())
                        {
                            return false;
                        }
                    }
                    else if (response == MessageBoxResult.No)
                    {
                        UserAuthenticationClearChanges();
                    }
                    else
                    {
                        return false;
                    }
                }
                CloseDomainWindow();
            }
            return true;
        }

        /// <summary>
        /// Returns true without contacting the service when nothing changed. Every rejection path
        /// reverts all authentication edits, not just the offending one: DOMAIN mode with an empty
        /// domain list, or a failed or cancelled VerifyAccessModeChange. Only after both checks
        /// pass is the update built and sent.
        /// </summary>
        private bool TriggerUpdateUserAuthentication()
        {
            Log.Write(Log.Type.ENTRY, "User saved updated User Authentication configuration.");
            if (!AuthenticationData.IsChanged)
            {
                return true;
            }
            // AuthenticationMode here is the combo box. Its SelectedIndex is compared with enum
            // values cast to int, so the combo items must stay in the enum's order.
            if (AuthenticationMode.SelectedIndex == (int)DranoRio.AuthenticationMode.DOMAIN && AuthenticationData.Domains.Count == 0)
            {
                MessageBox.Show(GUIStrings.DomainsRequired);
                UserAuthenticationClearChanges();
                return false;
            }
            
            WcfUserAuthenticationData userAuthenticationData = null;
            if (!VerifyAccessModeChange(out userAuthenticationData))
            {
                UserAuthenticationClearChanges();
                return false;
            }

            // The mode sent comes from AuthenticationData.SystemAuthenticationMode, while the
            // checks above read the combo's SelectedIndex. The credentials come from
            // VerifyAccessModeChange and are all null when no confirmation was needed.
            WcfUserAuthenticationUpdate update = new WcfUserAuthenticationUpdate()
                {
                    AuthenticationData = userAuthenticationData,
                    AuthenticationMode = (int)AuthenticationData.SystemAuthenticationMode,
                    UserDomains = AuthenticationData.Domains.ToArray(),
                };
         
            // The wait indicator covers the synchronous service call and is hidden again before
            // the result is examined.
            PleaseWaitRequest(true, GUIStrings.UpdatingPreferences);
            bool success = mMediator.mAdminUpdater.UpdateUserAuthentication(update);
            PleaseWaitRequest(false, GUIStrings.UpdatingPreferences);

            if (success)
            {
                AuthenticationData.IsChanged = false;
                return true;
            }
            else
            {
                MessageBox.Show(GUIStrings.FailedToSaveChanges);
                return false;
            }            
        }

        /// <summary>
        /// Returns true with the credentials to send, or false when the change is refused or
        /// abandoned. When the master's mode equals the combo selection and DetermineDeletedDomains
        /// returns an empty, non-null list, it returns true at once with all-null credentials. Any
        /// other case, including a null deleted list, shows AuthenticationDataWindow. For example,
        /// switching ATC to DOMAIN with no removed domains shows the AtcToDomainAuthentication
        /// warning and hides the second password box.
        /// </summary>
        private bool VerifyAccessModeChange(out WcfUserAuthenticationData userAuthenticationData)
        {
            var deletedDomains = mMediator.DetermineDeletedDomains(AuthenticationData.Domains);
            userAuthenticationData = null;

            // if the mode is not changing and no domains were removed, we do not need to verify the mode change
            if (mMediator.AuthenticationParams.SystemAuthenticationMode == (DranoRio.AuthenticationMode)AuthenticationMode.SelectedIndex
                && deletedDomains != null && deletedDomains.Count() == 0)
            {
                userAuthenticationData = new WcfUserAuthenticationData()
                {
                    Name = null,
                    Password = null,
                    NewPassword = null,
                };
                return true;
            }

            // Configures the window for the target mode. ATC shows the second password field.
            // DOMAIN hides it and picks its warning by whether domains were removed. WINDOWS hides
            // every name and password field, because the identity comes from the signed-in Windows
            // account.
            mNewModeWindow = new AuthenticationDataWindow(mMediator);
            if (AuthenticationMode.SelectedIndex == (int)DranoRio.AuthenticationMode.ATC)
            {
                mNewModeWindow.AuthenticationMode = DranoRio.AuthenticationMode.ATC;
                mNewModeWindow.AuthenticationWarning.Text = GUIStrings.DomainToAtcAuthentication;
                mNewModeWindow.Password2Label.Visibility = Visibility.Visible;
                mNewModeWindow.Password2.Visibility = Visibility.Visible;
            }
            if (AuthenticationMode.SelectedIndex == (int)DranoRio.AuthenticationMode.DOMAIN)
            {
                mNewModeWindow.AuthenticationMode = DranoRio.AuthenticationMode.DOMAIN;
                mNewModeWindow.AuthenticationWarning.Text = (deletedDomains != null && deletedDomains.Count() > 0) ? GUIStrings.DomainRemoved : GUIStrings.AtcToDomainAuthentication;
                mNewModeWindow.Password2Label.Visibility = Visibility.Collapsed;
                mNewModeWindow.Password2.Visibility = Visibility.Collapsed;
            }
            if (AuthenticationMode.SelectedIndex == (int)DranoRio.AuthenticationMode.WINDOWS)
            {
                mNewModeWindow.AuthenticationMode = DranoRio.AuthenticationMode.WINDOWS;
                mNewModeWindow.AuthenticationWarning.Text = GUIStrings.ToCurrentWindowsUserAuthentication;
                mNewModeWindow.UserNameBox.Visibility = Visibility.Collapsed;
                mNewModeWindow.UserNameBoxLabel.Visibility = Visibility.Collapsed;
                mNewModeWindow.PasswordLabel.Visibility = Visibility.Collapsed;
                mNewModeWindow.Password.Visibility = Visibility.Collapsed;
                mNewModeWindow.Password2Label.Visibility = Visibility.Collapsed;
                mNewModeWindow.Password2.Visibility = Visibility.Collapsed;
            }

            // Loops for as long as ShowDialog leaves DialogResult without a value. A true result
            // is validated and returns. A false result breaks out and returns false.
            while (true)
            {
                mNewModeWindow.ShowDialog();
                if (mNewModeWindow.DialogResult.HasValue && mNewModeWindow.DialogResult.Value)
                {
                    userAuthenticationData = mNewModeWindow.AuthenticationDataEntry;
                    string userName = userAuthenticationData.Name;

                    // Rejects a name that belongs to another employee, compared case-sensitively
                    // with ==. The logged-in employee's own name is allowed. WINDOWS mode skips
                    // this check.
                    EmployeeDisplay duplicateEmployee = mMediator.EmployeesInSystemDisplay.FirstOrDefault<EmployeeDisplay>(emp => emp.UserName == userName);
                    if (duplicateEmployee != null && duplicateEmployee.UserName != mMediator.EmployeeCurrent.EmployeeCurrent.UserName
                        && AuthenticationMode.SelectedIndex != (int)DranoRio.AuthenticationMode.WINDOWS)
                    {
                        MessageBox.Show(GUIStrings.DuplicateUserName);
                        return false;
                    }

                    if (AuthenticationMode.SelectedIndex == (int)DranoRio.AuthenticationMode.ATC)
                    {
                        // In ATC mode the outcome is whatever ValidAdminPasswords returns for the
                        // entered credentials.
                        return ValidAdminPasswords(userAuthenticationData.Password, userAuthenticationData.Password);
                    }
                    else if (AuthenticationMode.SelectedIndex == (int)DranoRio.AuthenticationMode.WINDOWS)
                    {
                        var user = System.Security.Principal.WindowsIdentity.GetCurrent();
                        string[] domainAndName = System.Text.RegularExpressions.Regex.Split(user.Name, "\\\\");
                        if (domainAndName.Count<string>() < 2 || AuthenticationData.Domains.Where<string>(x => x.Equals(domainAndName[0], StringComparison.OrdinalIgnoreCase)).FirstOrDefault<string>() == null)
                        {
                            MessageBox.Show(GUIStrings.DomainMatchFailed);
                            return false;
                        }
                        if (!domainAndName[1].Equals(mMediator.EmployeeCurrent.EmployeeCurrent.UserName, StringComparison.OrdinalIgnoreCase))
                        {
                            MessageBox.Show(GUIStrings.UserNameNotCurrentWindowsUser);
                            return false;
                        }
                        else
                        {
                            // Replaces the name with the employee's stored spelling, so a case
                            // difference in the Windows name is not sent.
                            userAuthenticationData.Name = mMediator.EmployeeCurrent.EmployeeCurrent.UserName;
                        }
                    }
                    // DOMAIN mode, and WINDOWS mode after its checks, accept the dialog entry as
                    // is.
                    return true;
                }
                else if (mNewModeWindow.DialogResult.HasValue && !mNewModeWindow.DialogResult.Value)
                {
                    break;
                }
            }
            return false;
        }
        #endregion

        #region logs

        /// <summary>
        /// Turning device logs off clears the chosen device, so a later request can't carry a stale
        /// one.
        /// </summary>
        public bool SystemLogsIncludeDeviceLogs
        {
            get { return mSystemLogsIncludeDeviceLogs; }
            set
            {
                if (!value)
                {
                    SystemLogsPendingRequest.Device = null;
                }
                mSystemLogsIncludeDeviceLogs = value;
                OnPropertyChanged("SystemLogsIncludeDeviceLogs");
            }
        }

        /// <summary>
        /// Turning current-only on clears both dates of the pending request.
        /// </summary>
        public bool SystemLogsCurrentLogsOnly
        {
            get { return mSystemLogsCurrentLogsOnly; }
            set
            {
                if (value)
                {
                    SystemLogsPendingRequest.StartDate = null;
                    SystemLogsPendingRequest.EndDate = null;
                }
                mSystemLogsCurrentLogsOnly = value;
                OnPropertyChanged("SystemLogsCurrentLogsOnly");
            }
        }
        public SystemLogRequest SystemLogsPendingRequest
        {
            get { return mSystemLogsPendingRequest; }
            set
            {
                mSystemLogsPendingRequest = value;
                OnPropertyChanged("SystemLogsPendingRequest");
            }
        }

        private void SystemLogsOnCancelClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User Input");
            SystemLogsPendingRequest.Cancel();
        }

        /// <summary>
        /// Without device logs, the first four Start flags stay false. With device logs, a device
        /// must be chosen first; otherwise a message shows and nothing starts. The last two
        /// arguments are always true here. The service and admin requests pass only the sixth or
        /// only the fifth. The destination folder is picked separately through
        /// SystemLogsOnDirectoryBrowseClick.
        /// </summary>
        private void SystemLogsOnGetLogsClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User Input");

            bool logProvisioningRequested = false;
            bool logReaderRequested = false;
            bool logAdminLogs = false;
            bool logServiceRequested = false;

            if (SystemLogsIncludeDeviceLogs)
            {
                if (SystemLogsPendingRequest.Device == null)
                {
                    MessageBox.Show(GUIStrings.DeviceSelectValidError);
                    return;
                }
                // The tool crib (no detection hardware) has no provisioning or reader logs, so those two are
                // requested only for other device types.
                logProvisioningRequested = (SystemLogsPendingRequest.Device.DeviceHardwareType != DeviceHardwareTypes.Tool_Crib);
                logReaderRequested = (SystemLogsPendingRequest.Device.DeviceHardwareType != DeviceHardwareTypes.Tool_Crib);
                logAdminLogs = true;
                logServiceRequested = true;
            }

            // The first four arguments are, in order, the provisioning, reader, admin and service
            // flags computed above.
            SystemLogsPendingRequest.Start(
                logProvisioningRequested,
                logReaderRequested,
                logAdminLogs,
                logServiceRequested,
                true,
                true
                );
        }

        private void SystemLogsOnDirectoryBrowseClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            SystemLogsPendingRequest.DirectorySelection();
        }

        public SystemLogRequest ServiceLogsPendingRequest
        {
            get { return mServiceLogsPendingRequest; }
            set
            {
                mServiceLogsPendingRequest = value;
                OnPropertyChanged("ServiceLogsPendingRequest");
            }
        }
        private void ServiceOnGetLogClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            ServiceSelectDestinationAndRequestLogs();
        }

        /// <summary>
        /// Clears the date range before taking the same path as ServiceOnGetLogClick.
        /// </summary>
        private void ServiceOnGetCurrentLogClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            ServiceLogsPendingRequest.StartDate = null;
            ServiceLogsPendingRequest.EndDate = null;
            ServiceSelectDestinationAndRequestLogs();
        }

        private void ServiceOnCancelClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            ServiceLogsPendingRequest.Cancel();
        }

        /// <summary>
        /// Starts only when DirectorySelection returns true, presumably once the user has confirmed
        /// a folder. Only the sixth Start flag is set.
        /// </summary>
        private void ServiceSelectDestinationAndRequestLogs()
        {
            if(ServiceLogsPendingRequest.DirectorySelection())
            {
                ServiceLogsPendingRequest.Start(
                false,
                false,
                false,
                false,
                false,
                true
                );
            }
        }

        public SystemLogRequest AdminLogsPendingRequest
        {
            get { return mAdminLogsPendingRequest; }
            set
            {
                mAdminLogsPendingRequest = value;
                OnPropertyChanged("AdminLogsPendingRequest");
            }
        }

        private void AdminOnRequestLogFile(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            AdminSelectDestinationAndRequestLogFile();
        }

        /// <summary>
        /// Clears the date range, then follows the same path as AdminOnRequestLogFile.
        /// </summary>
        private void AdminOnRequestCurrentLogFile(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            AdminLogsPendingRequest.StartDate = null;
            AdminLogsPendingRequest.EndDate = null;
            AdminSelectDestinationAndRequestLogFile();
        }

        private void AdminOnCancelClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            AdminLogsPendingRequest.Cancel();
        }

        /// <summary>
        /// Starts only after DirectorySelection returns true, with only the fifth Start flag set.
        /// </summary>
        private void AdminSelectDestinationAndRequestLogFile()
        {
            if (AdminLogsPendingRequest.DirectorySelection())
            {
                AdminLogsPendingRequest.Start(
                false,
                false,
                false,
                false,
                true,
                false
                );
            }
        }

        #endregion

        #region local file servers

        /// <summary>
        /// The setter notifies bindings when a double-click picks a new server.
        /// </summary>
        public LocalFileServerDisplay CurrentSelectedLocalFileServer
        {
            get
            {
                return mCurrentSelectedLocalFileServer;
            }
            set
            {
                mCurrentSelectedLocalFileServer = value;
                OnPropertyChanged("CurrentSelectedLocalFileServer");
            }
        }

        /// <summary>
        /// Ignores double-clicks that do not land inside a DataGridRow, such as on the header or
        /// empty space. One LocalFileServerWindow is created on first use and reused. Show then
        /// points it at the selected server, so the server given to the constructor only matters
        /// for the first creation.
        /// </summary>
        private void OnLocalFileServersGridDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.OriginalSource != null && ItemsControl.ContainerFromElement((DataGrid)sender, e.OriginalSource as DependencyObject) is DataGridRow == false)
            {
                // The mouse wasn't down on a row, so ignore the double click
                return;
            }

            CurrentSelectedLocalFileServer = (LocalFileServerDisplay)LocalFileServerGrid.SelectedItem;
            if (CurrentSelectedLocalFileServer == null)
            {
                return;
            }
            if (mLocalFileServerWindow == null)
            {
                mLocalFileServerWindow = new LocalFileServerWindow(mMediator, ListOfLocalFileServers, CurrentSelectedLocalFileServer)
                {
                    Owner = this
                };
            }
            mLocalFileServerWindow.Show(CurrentSelectedLocalFileServer);
        }

        /// <summary>
        /// Show(null) opens the shared window for a new server. This is the same instance that
        /// double-click editing uses.
        /// </summary>
        private void OnLocalFileServersAddClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            if (mLocalFileServerWindow == null)
            {
                mLocalFileServerWindow = new LocalFileServerWindow(mMediator, ListOfLocalFileServers, null)
                {
                    Owner = this
                };
            }
            mLocalFileServerWindow.Show(null);
        }
        
        /// <summary>
        /// Synchronises the mediator's admin list with the Selected flag of every server in the
        /// system. Selected paths are added once and unselected paths are removed. Paths not in
        /// LocalFileServersInSystem are left alone. The list is then saved comma-joined, for
        /// example "A,B" for two paths A and B. A failed save only shows a message and leaves the
        /// in-memory list changed.
        /// </summary>
        private void OnLocalFileServersForAdminSelectedClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            // get the list of selected local file servers for admin
            foreach (LocalFileServerDisplay localFileServer in mMediator.LocalFileServersInSystem)
            {
                if (localFileServer.Selected)
                {
                    if (!mMediator.LocalFileServersForAdmin.Contains(localFileServer.ServerPath))
                    {
                        mMediator.LocalFileServersForAdmin.Add(localFileServer.ServerPath);
                    }
                }
                else
                {
                    if (mMediator.LocalFileServersForAdmin.Contains(localFileServer.ServerPath))
                    {
                        mMediator.LocalFileServersForAdmin.Remove(localFileServer.ServerPath);
                    }
                }
            }
            var selectionString = new StringBuilder();
            foreach (string directory in mMediator.LocalFileServersForAdmin)
            {
                if (selectionString.Length != 0)
                {
                    selectionString.Append(",");
                }
                selectionString.Append(directory);
            }
            CurrentAdminPreferences.LocalFileServers = selectionString.ToString();
            if (!AdminPreferencesManager.SaveAdminPreferences(CurrentAdminPreferences))
            {
                MessageBox.Show(GUIStrings.FailedToSaveAdminPreferences);
            }
        }

        #endregion

        #region zones

        /// <summary>
        /// Caption showing whether the zone form holds a new zone or an existing one being edited.
        /// </summary>
        public string ZonesUserClue
        {
            get { return mZonesUserClue; }
            set
            {
                mZonesUserClue = value;
                OnPropertyChanged("ZonesUserClue");
            }
        }

        /// <summary>
        /// The form's bound edit copy of mSelectedZone; null means no zone is being edited.
        /// </summary>
        public ZoneDisplay SelectedZoneEditCopy
        {
            get { return mSelectedZoneEditCopy; }
            set
            {
                mSelectedZoneEditCopy = value;
                OnPropertyChanged("SelectedZoneEditCopy");
            }
        }



        /// <summary>
        /// Clearing the grid selection first may raise SelectionChanged, which ends any current
        /// edit. The placeholder zone with Id -1 marks an unsaved zone. IsChanged is set so the
        /// resolve prompt appears even if the user types nothing.
        /// </summary>
        private void ZoneOnAddClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            ZonesGrid.SelectedItem = null;
            ZoneHandleSelectionChanged(new ZoneDisplay(-1, "", ""));
            SelectedZoneEditCopy.IsChanged = true;
            Keyboard.Focus(ZoneNameTextBox);
        }

        /// <summary>
        /// A zone with Id -1 has never been saved, so it is only discarded. An existing zone is
        /// deleted by sending it back with Active false, after confirmation. On success the
        /// mediator's list is updated and the grid selection cleared.
        /// </summary>
        private void ZoneOnDeleteClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            if (SelectedZoneEditCopy.Id == -1)
            {
                // not an existing zone, just clear the selection
                ZonesClearChanges();
                return;
            }
            // if the zone user wants to delete is an existing zone, then
            // it must be sent to the service as deleted (Active = false).
            if (MessageBox.Show(GUIStrings.ZoneDeleteAreYouSure, GUIStrings.Warning, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                WcfZone z = SelectedZoneEditCopy.ToWcf();
                z.Active = false;
                WcfZone result = ZoneSendUpdateToService(z);
                if (result != null)
                {
                    mMediator.UpdateZone(result);
                    ZonesGrid.SelectedItem = null;
                }
            }
        }

        private void ZoneOnSaveChangesClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            ZonesSaveChanges();
        }

        private void ZoneOnClearChangesClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            ZonesClearChanges();
        }

        /// <summary>
        /// Only the first added item is used. An empty AddedItems, for example after clearing,
        /// yields null and ends editing.
        /// </summary>
        private void ZoneOnGridSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ZoneDisplay newSelection;
            if (e != null && e.AddedItems.Count > 0)
            {
                newSelection = (ZoneDisplay)e.AddedItems[0];
            }
            else
            {
                newSelection = null;
            }
            ZoneHandleSelectionChanged(newSelection);
        }

        /// <summary>
        /// Ends the edit session on the previous master and takes a fresh copy of the new
        /// selection. Unsaved changes on the old copy are dropped here without a prompt; prompting
        /// happens only in ZonesAreEditsResolved. A null selection empties the form.
        /// </summary>
        private void ZoneHandleSelectionChanged(ZoneDisplay newSelection)
        {
            if (mSelectedZone != null)
            {
                mSelectedZone.DoneWithEdits();
            }
            mSelectedZone = newSelection;
            if (mSelectedZone != null)
            {
                SelectedZoneEditCopy = (ZoneDisplay)mSelectedZone.GetEditCopy();
                if (mSelectedZone.Id == -1)
                {
                    // this is a new zone being added to the system
                    ZonesUserClue = GUIStrings.New;
                }
                else
                {
                    // user is editing an existing zone
                    ZonesUserClue = GUIStrings.Editing;
                }
            }
            else
            {
                SelectedZoneEditCopy = null;
            }
        }

        /// <summary>
        /// Trims, requires a name, and rejects a name used by another zone, ignoring case. For
        /// example, "Dock" is refused when "dock" exists with a different Id. For a new zone, the
        /// saved zone returned by the service is found by its Id and selected in the grid. That can
        /// replace SelectedZoneEditCopy, so the IsChanged reset that follows applies to whichever
        /// copy is current then.
        /// </summary>
        private bool ZonesSaveChanges()
        {
            SelectedZoneEditCopy.TrimAllStringProperties();
            if (String.IsNullOrWhiteSpace(SelectedZoneEditCopy.Name))
            {
                MessageBox.Show(GUIStrings.NameMustBeEntered);
                return false;
            }

            ZoneDisplay duplicateName = mMediator.ZonesInSystemDisplay.FirstOrDefault<ZoneDisplay>(z => z.Name.Equals(SelectedZoneEditCopy.Name, StringComparison.OrdinalIgnoreCase) && z.Id != SelectedZoneEditCopy.Id);
            if (duplicateName != null)
            {
                MessageBox.Show(GUIStrings.NameMustBeUnique);
                return false;
            }

            bool isNew = (SelectedZoneEditCopy.Id == -1);

            WcfZone result = ZoneSendUpdateToService(SelectedZoneEditCopy.ToWcf());
            if (result != null)
            {
                mMediator.UpdateZone(result);
                if (isNew)
                {
                    ZoneDisplay newZone = mMediator.ZonesInSystemDisplay.FirstOrDefault<ZoneDisplay>(z => z.Id == result.Id);
                    ZonesGrid.SelectedItem = newZone;
                }
                SelectedZoneEditCopy.IsChanged = false;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sends the change with the current employee's Id, showing a wait indicator during the
        /// call. A null result means failure; the message is shown here, so callers only test for
        /// null.
        /// </summary>
        private WcfZone ZoneSendUpdateToService(WcfZone update)
        {
            PleaseWaitRequest(true, GUIStrings.Updating);
            WcfZone result = mMediator.mAdminUpdater.UpdateZoneToService(update, mMediator.EmployeeCurrent.EmployeeCurrent.Id);
            PleaseWaitRequest(false, GUIStrings.Updating);
            if (result == null)
            {
                MessageBox.Show(GUIStrings.FailedToSaveChanges);
            }
            return result;
        }

        /// <summary>
        /// For a new zone, clears the selection and empties the form. For an existing zone,
        /// reselects the same master, which ends the edit session and takes a fresh copy without
        /// the user's changes.
        /// </summary>
        private void ZonesClearChanges()
        {
            if (mSelectedZoneEditCopy.Id == -1)
            {
                // a new zone being created, clear the selection
                ZoneHandleSelectionChanged(null);
            }
            else
            {
                ZoneHandleSelectionChanged(mSelectedZone);
            }
        }

        /// <summary>
        /// Prompts only when the edit copy exists and IsChanged is set. Yes with a failed save, or
        /// Cancel, returns false.
        /// </summary>
        private bool ZonesAreEditsResolved()
        {
            if (SelectedZoneEditCopy != null && SelectedZoneEditCopy.IsChanged)
            {
                var response = MessageBox.Show(GUIStrings.ZonesSaveChanges, GUIStrings.Zones, MessageBoxButton.YesNoCancel);
                if (response == MessageBoxResult.Yes)
                {
                    if (!ZonesSaveChanges())
                    {
                        return false;
                    }
                }
                else if (response == MessageBoxResult.No)
                {
                    ZonesClearChanges();
                }
                else
                {
                    return false;
                }
            }
            return true;
        }
        #endregion
    }
}
