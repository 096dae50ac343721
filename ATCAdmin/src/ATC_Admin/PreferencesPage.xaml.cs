/*
 * Handles the preferences page. Each save handler copies one group of fields into CurrentInfo and,
 * except the log requests, sends the whole object through
 * AdminCallBacks.AdministratorOptionsModified. Most clear handlers write the stored CurrentInfo
 * values back into the fields, while the SMTP clear blanks them and the device global settings
 * clear repopulates from CurrentInfo.Id. Numeric boxes that fail UInt32.TryParse are saved as 0,
 * whereas the SMTP host and the service password are checked and rejected with a message. Other
 * handlers upload a software update on a BackgroundWorker, import a license into a registry-named
 * directory, request service logs through a cancellable token source and open the local file
 * server editor.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ServiceModel;
using Microsoft.Win32;

using AtcDataContracts;
using Common;
using AtcAdminDatabase;
using ATC_Admin.AtcAdminService;
using ATC_Admin.Controls;
using ATC_Admin.Utility;

namespace ATC_Admin
{
    /// <summary>
    /// Interaction logic for MainWindowLayout.xaml
    /// </summary>
    public partial class MainWindow
    {
        private void OnUserDefinedFieldTitlesSaveChangesClick (Object sender, RoutedEventArgs RoutedEventArgs)
        {
            // Both titles are copied as typed, and the whole options object is sent.
            CurrentInfo.UserDefinedFieldTitle01 = UserDefinedFieldTitleTool01.Text;
            CurrentInfo.UserDefinedFieldTitle02 = UserDefinedFieldTitleTool02.Text;
            AdminCallBacks.AdministratorOptionsModified (CurrentInfo);
        }

        private void OnUserDefinedFieldTitlesClearChangesClick (Object sender, RoutedEventArgs RoutedEventArgs)
        {
            // Restores both title boxes from the stored options.
            UserDefinedFieldTitleTool01.Text = CurrentInfo.UserDefinedFieldTitle01;
            UserDefinedFieldTitleTool02.Text = CurrentInfo.UserDefinedFieldTitle02;
        }

        private void OnIssuedToolsPastDueTimeLengthSaveChangesClick (Object sender, RoutedEventArgs RoutedEventArgs)
        {
            UInt32 Days, Hours, Minutes;

            // A box that fails to parse, including an empty or negative entry, contributes 0.
            UInt32.TryParse (IssuedToolsPastDueDays.Text, out Days);
            UInt32.TryParse (IssuedToolsPastDueHours.Text, out Hours);
            UInt32.TryParse (IssuedToolsPastDueMinutes.Text, out Minutes);

            // The period is stored in seconds: ((24 × days + hours) × 60 + minutes) × 60. One day,
            // two hours and three minutes give ((24 + 2) × 60 + 3) × 60 = 93780.
            CurrentInfo.IssuedToolsPastDueTime = ((((24u * Days) + Hours) * 60) + Minutes) * 60;
            AdminCallBacks.AdministratorOptionsModified (CurrentInfo);
        }

        private void OnIssuedToolsPastDueTimeLengthClearChangesClick (Object sender, RoutedEventArgs RoutedEventArgs)
        {
            // Splits the stored seconds back into the three boxes, the reverse of the save.
            UInt32 Remaining = CurrentInfo.IssuedToolsPastDueTime;
            // Minutes: 93780 / 60 = 1563, and 1563 % 60 = 3.
            IssuedToolsPastDueMinutes.Text = Convert.ToString (Remaining / 60 % 60);
            // Hours: 93780 / 3600 = 26, and 26 % 24 = 2.
            IssuedToolsPastDueHours.Text = Convert.ToString (Remaining / 60 / 60 % 24);
            // Days: 93780 / 86400 = 1, with no upper limit.
            IssuedToolsPastDueDays.Text = Convert.ToString (Remaining / 60 / 60 / 24);
        }

        /// <summary>
        /// Copies a chosen license file into the license directory without activating it.
        /// </summary>
        private void OnLicenseUploadClick (Object sender, RoutedEventArgs RoutedEventArgs)
        {
            var FileBrowseDialog = new OpenFileDialog
            {
                Multiselect = false,
                Title = "Import License file",
                DefaultExt = ".xml",
                Filter = "License File (*.xml)|*.xml"
            };

            // A cancelled dialog leaves everything unchanged.
            if (FileBrowseDialog.ShowDialog() == true)
            {
                String FileName = FileBrowseDialog.FileName;

                //
                // Load the license file and save it as new license info. No need at this
                // time to make that the activated license, though, let the user make
                // that decision.
                //
                try
                {
                    // Any exception from parsing the license, reading the registry or saving is
                    // caught by the empty catch below, and no message is shown.
                    License xmlLicense = new License(FileName);
                    // CreateSubKey opens the key under the current user or creates it. GetValue
                    // with "as String" gives null when the value is missing or is not a string.
                    String Directory = Registry.CurrentUser.CreateSubKey (BaseAtcSoftwareKey).GetValue (AdminLicenseDirectoryValue) as String;

                    // The license is saved under its original file name inside the directory read
                    // from the registry.
                    xmlLicense.SaveLicenseToFile(Path.Combine(Directory, Path.GetFileName(FileName)));
                }
                catch
                {
                }
            }
        }

        private void OnPreferencesTabControlSelectionChanged (Object sender, SelectionChangedEventArgs SelectionArgs)
        {
            PreferencesTabControl.SelectedIndex = (Int32) PreferencesTabControl.SelectedIndex;
        }

        /// <summary>
        /// Picks an update package and uploads it on a background worker.
        /// </summary>
        private void OnUpdateSystemSoftwareClick (Object sender, RoutedEventArgs RoutedEventArgs)
        {
            OpenFileDialog                          FileDialog;

            FileDialog = new OpenFileDialog();

            // A single .zip package is allowed.
            FileDialog.DefaultExt = ".zip";
            FileDialog.Filter = "Executable Package (*.zip)|*.zip";
            FileDialog.Multiselect = false;
            FileDialog.ValidateNames = true;

            if (FileDialog.ShowDialog() == true)
            {
                // A new worker replaces the backgroundWorker field on each upload. It reports
                // progress and supports cancellation.
                backgroundWorker = new BackgroundWorker();
                backgroundWorker.WorkerReportsProgress = true;
                backgroundWorker.WorkerSupportsCancellation = true;

                // Upload work, progress and completion go to three separate handlers.
                backgroundWorker.DoWork += new DoWorkEventHandler (PostUpdatePackage);
                backgroundWorker.ProgressChanged += new ProgressChangedEventHandler (PackageProgressChanged);
                backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler (PostUpdatePackageCompleted);
                // The chosen path is passed as a one-element String array for PostUpdatePackage to
                // read.
                backgroundWorker.RunWorkerAsync (new String[] {FileDialog.FileName});
            }
        }

        private void OnConfigureDomainsClick (Object sender, RoutedEventArgs RoutedEventArgs)
        {
            // The callback clears ConfigureDomainDialog, so the field refers to a dialog only
            // while that callback has not yet run.
            ConfigureDomainDialog =  new DomainEditDialog (() => { ConfigureDomainDialog = null; });

            // The Closed handler is attached and the owner set before the modal ShowDialog blocks.
            ConfigureDomainDialog.Closed += OnSystemDomainEditCloseDialog;
            ConfigureDomainDialog.Owner = this;
            ConfigureDomainDialog.ShowDialog();
        }

        private void OnUserAuthenticationChanged (Object sender, SelectionChangedEventArgs RoutedEventArgs)
        {
            // The view is updated for the newly chosen mode, and the settings are flagged as
            // changed.
            UpdateUserAuthenticationMode();
            SetUserAuthConfigurationChanged();
        }

        private void OnUserAuthenticationSaveChangesClick (Object sender, RoutedEventArgs RoutedEventArgs)
        {
            // The selected item must be an AuthenticationModeListItem, and only its Mode is
            // stored.
            CurrentInfo.AuthenticationMode = ((AuthenticationModeListItem) AuthenticationMode.SelectedItem).Mode;
            AdminCallBacks.AdministratorOptionsModified (CurrentInfo);
        }

        private void OnUserAuthenticationClearChangesClick (Object sender, RoutedEventArgs RoutedEventArgs)
        {
            // Setting SelectedValue reselects the item whose value equals the stored mode.
            AuthenticationMode.SelectedValue = CurrentInfo.AuthenticationMode;
        }

        #region SmtpUiComponentHelpers

        private void OnSmtpParametersTextChanged (Object sender, TextChangedEventArgs Args)
        {
            // Flags the SMTP settings as changed once SmtpParamsGroupBox exists, and skips the
            // flag while that field is still null.
            if (SmtpParamsGroupBox != null)
            {
                SetSmtpConfigurationChanged();
            }
        }

        private void OnSmtpParametersTextChanged (Object sender, RoutedEventArgs Args)
        {
            // The RoutedEventArgs overload serves the password box's PasswordChanged event with
            // the same null check.
            if (SmtpParamsGroupBox != null)
            {
                SetSmtpConfigurationChanged();
            }
        }

        private void OnSmtpParametersSaveChangesClick (Object sender, RoutedEventArgs RoutedEventArgs)
        {
            String[] SmtpHost;

            // The host box must hold exactly host:port, so "host:587" splits into two parts.
            SmtpHost = SmtpHost1.Text.Split (':');

            // "host" alone gives one part and "a:b:c" gives three, and both are rejected with a
            // warning.
            if (SmtpHost.Length != 2)
            {
                ShowMessageBox (MessageStrings.InvalidSmtpHostMessage, MessageStrings.InvalidSmtpHostTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // Ports 0 to 65535 parse. Text or a larger number fails and is rejected below.
            UInt16 SmtpPort;

            // A port that is not a number, or is above 65535, is rejected.
            if (!UInt16.TryParse (SmtpHost[1], out SmtpPort))
            {
                ShowMessageBox (MessageStrings.InvalidSmtpHostMessage, MessageStrings.InvalidSmtpHostTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // Host and port are stored only after both checks pass.
            CurrentInfo.SmtpHost = SmtpHost[0];
            CurrentInfo.SmtpPort = SmtpPort;

            // The SSL check box is cast straight to Boolean.
            CurrentInfo.SmtpEnableSsl = (Boolean) SmtpSsl.IsChecked;

            CurrentInfo.SmtpUser = SmtpUser.Text;
            // The password is stored as base-64 of its UTF-8 bytes, so "abc" becomes "YWJj".
            // GetObscuredStringVersionOf decodes that form.
            CurrentInfo.SmtpPass = Convert.ToBase64String (Encoding.UTF8.GetBytes (SmtpKeyPwBox.Password));

            // The whole options object, including the new SMTP values, is sent.
            AdminCallBacks.AdministratorOptionsModified (CurrentInfo);
        }

        private void OnSmtpParametersClearChangesClick (Object sender, RoutedEventArgs RoutedEventArgs)
        {
            //
            // Deliberately not ClearFields();
            //
            SmtpHost1.Text = String.Empty;
            // Blanks the SMTP fields and sender name and address on screen only, leaving
            // CurrentInfo unchanged.
            SmtpSsl.IsChecked = false;
            SmtpUser.Text = String.Empty;
            SmtpKeyPwBox.Password = String.Empty;
            EmailFromName.Text = String.Empty;
            EmailFromAddress.Text = String.Empty;
        }

        #endregion

        #region DeviceConfigurationUiComponentHelpers

        private void OnServicePasswordTextChanged (Object sender, RoutedEventArgs RoutedEventArgs)
        {
            // The password boxes are recoloured on every change of the first one.
            SetPwBackgroundColor();
        }

        private void OnDeviceServiceAccessSaveChangesClick (Object sender, RoutedEventArgs RoutedEventArgs)
        {
            // The passwords are checked only when lockout is enabled. A mismatch is reported
            // before an empty password.
            if (LockoutEnableCheckBox.IsChecked == true)
            {
                // Both boxes must hold identical text.
                if (ServicePwBox1.Password != ServicePwBox2.Password)
                {
                    ShowMessageBox (MessageStrings.ServiceAccessMismatchMessage, MessageStrings.ServiceAccessMismatchTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                else if (ServicePwBox1.Password == String.Empty)
                {
                    // With lockout on, an empty password is refused.
                    ShowMessageBox (MessageStrings.NoServiceAccessMessage, MessageStrings.NoServiceAccessTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
            }

            // The password is stored even when lockout is off, so an empty or unconfirmed password
            // can be saved in that case.
            CurrentInfo.ServicePassword = (String) ServicePwBox1.Password.Clone();
            CurrentInfo.EnableLockout = (Boolean) LockoutEnableCheckBox.IsChecked;
            AdminCallBacks.AdministratorOptionsModified (CurrentInfo);
        }

        private void OnDeviceServiceAccessClearChangesClick (Object sender, RoutedEventArgs RoutedEventArgs)
        {
            // Both boxes get the stored password, so they match after a clear.
            ServicePwBox1.Password = CurrentInfo.ServicePassword;
            ServicePwBox2.Password = CurrentInfo.ServicePassword;
            // The lockout check box is restored from the stored flag.
            LockoutEnableCheckBox.IsChecked = CurrentInfo.EnableLockout;
        }

        private void OnDeviceGlobalSettingsSaveChangesClick (Object sender, RoutedEventArgs RoutedEventArgs)
        {
            UInt32 DefaultAutoLogout, DefaultDrawerTimer, DefaultImageQuality;

            // Each device default falls back to 0 when its box does not parse.
            UInt32.TryParse (PreferencesDeviceAutologoutTimeBox.Text, out DefaultAutoLogout);
            CurrentInfo.DefaultAutoLogout = (UInt32) DefaultAutoLogout;

            UInt32.TryParse (PreferencesDrawerTimerBox.Text, out DefaultDrawerTimer);
            CurrentInfo.DefaultDrawerTimer = (UInt32) DefaultDrawerTimer;

            UInt32.TryParse (PreferencesImageQualityBox.Text, out DefaultImageQuality);
            CurrentInfo.DefaultImageQuality = (UInt32) DefaultImageQuality;

            // All three defaults are sent together in the options object.
            AdminCallBacks.AdministratorOptionsModified (CurrentInfo);
        }

        private void OnDeviceGlobalSettingsClearChangesClick (Object sender, RoutedEventArgs RoutedEventArgs)
        {
            // Clearing repopulates from CurrentInfo.Id instead of copying the stored defaults into
            // the three boxes.
            PopulateInfoForDevice (CurrentInfo.Id);
        }

        private void OnDeviceBannerSaveChangesClick (Object sender, RoutedEventArgs RoutedEventArgs)
        {
            // The banner flag and text are copied and sent.
            CurrentInfo.BannerIsEnabled = (Boolean) BannerCheckBox.IsChecked;
            CurrentInfo.BannerText = BannerText.Text;
            AdminCallBacks.AdministratorOptionsModified (CurrentInfo);
        }

        private void OnDeviceBannerClearChangesClick (Object sender, RoutedEventArgs RoutedEventArgs)
        {
            // Both banner controls are restored from the stored values.
            BannerCheckBox.IsChecked = (Boolean) CurrentInfo.BannerIsEnabled;
            BannerText.Text = CurrentInfo.BannerText;
        }

        #endregion

        private void ServiceOnGetLogClick (Object sender, RoutedEventArgs E)
        {
            // QueryDate is built with a fixed year that the test below checks for.
            DateTime                            QueryDate = new DateTime (1904, 1, 1);

            if (ShowMessageBox (MessageStrings.GetLogFileMessage, MessageStrings.LegalTitle, MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.Yes)
            {
                // The indicator stays visible until ServiceOnCancelClick hides it or other code
                // does.
                ServiceIsLoading.Visibility = System.Windows.Visibility.Visible;

                // While QueryDate keeps that year, the request passes 0 as the start value.
                // Otherwise it passes the date as a UTC file time.
                if (QueryDate.Year == 1904)
                {
                    ExpectedAdminEvents++;
                    // The request covers only CurrentInfo.Id, and its cancellation source is kept
                    // for the cancel button.
                    ServiceLogFileCts = AdminCallBacks.GetLogFilesFromUnits (new List<UInt64>() {CurrentInfo.Id}, 0, AdminCallBacks.LogFileRetrieved,
                                                                             AdminSessionId, AdminSessionToken);
                }
                else
                {
                    ExpectedAdminEvents++;
                    // A date-based start is sent as ToFileTimeUtc, the count of 100-nanosecond
                    // intervals since the Windows file-time epoch.
                    ServiceLogFileCts = AdminCallBacks.GetLogFilesFromUnits (new List<UInt64>() {CurrentInfo.Id}, QueryDate.ToFileTimeUtc(), AdminCallBacks.LogFileRetrieved,
                                                                             AdminSessionId, AdminSessionToken);
                }
            }
        }

        private void ServiceOnCancelClick (Object sender, RoutedEventArgs E)
        {
            // A null source means no log request has been made, so there is nothing to cancel.
            if (ServiceLogFileCts != null)
            {
                ServiceLogFileCts.Cancel();
            }

            // The indicator is hidden whether or not a request was cancelled.
            ServiceIsLoading.Visibility = System.Windows.Visibility.Hidden;
        }

        private void ServiceOnGetCurrentLogClick (Object sender, RoutedEventArgs RoutedEventArgs)
        {
            if (ShowMessageBox (MessageStrings.GetCurrentLogFileMessage, MessageStrings.LegalTitle, MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.Yes)
            {
                // Asks for the current log of CurrentInfo.Id only, replacing any earlier
                // cancellation source.
                ServiceIsLoading.Visibility = System.Windows.Visibility.Visible;

                ExpectedAdminEvents++;
                ServiceLogFileCts = AdminCallBacks.GetCurrentLogFilesFromUnits (new List<UInt64>() {CurrentInfo.Id}, AdminCallBacks.LogFileRetrieved,
                                                                                AdminSessionId, AdminSessionToken);
            }
        }

        #region LocalFileServerConfigurationUiComponentHelpers

        private void OnLocalFileServersGridDoubleClick (Object sender, MouseButtonEventArgs E)
        {
            DataGridRow                         Row;

            // Without a selected server, a message asks the user to choose one.
            if (LocalFileServerGrid.SelectedItem != null)
            {
                // A row without a generated container is ignored.
                Row = (DataGridRow) LocalFileServerGrid.ItemContainerGenerator.ContainerFromItem (LocalFileServerGrid.SelectedItem);

                if (Row != null)
                {
                    // The dialog edits the selected server by Id and runs modally.
                    LocalFileServerEditDialog EditDialog = new LocalFileServerEditDialog();

                    EditDialog.LocalFileServerId = ((LocalFileServerListItem) LocalFileServerGrid.SelectedItem).Id;
                    EditDialog.ShowDialog();
                    Row.Focus();
                }
            }
            else
            {
                // Reached only when no server is selected.
                ShowMessageBox (MessageStrings.ListSelectionRequiredMessage, MessageStrings.EditRecordTitle, MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        private void OnLocalFileServersAddClick (Object sender, RoutedEventArgs RoutedEventArgs)
        {
            LocalFileServerEditDialog EditDialog = new LocalFileServerEditDialog();

            // Id 0 opens the dialog for a new server.
            EditDialog.LocalFileServerId = 0u;
            EditDialog.ShowDialog();
        }

        #endregion
    }
}
