using Common;
using Common.Resources;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DisplayClasses = DranoRio.DisplayClasses;
using DataContracts = AtcDataContracts;
using AlriTra.Common;
using DranoRio;
using ATC_Admin.BusinessClasses;
using Microsoft.Practices.Composite.Presentation.Events;

namespace ATC_Admin
{

    /// <summary>
    /// Responsible for Administration 
    /// all the logic that goes on behind the scenes
    /// on the MainWindow of Administration
    /// </summary>
    public partial class MainWindow
    {
        #region | Employee Actions |
        
        /// <summary>
        /// Typical SelectionChanged event, but it
        /// confirms no unsaved work exists first
        /// </summary>
        private void EmployeeOnListboxSelectionChanged(object sender,
                                                          SelectionChangedEventArgs e)
        {
            try
            {
                if (mEmployeePreviousNavigationWasCancelled)
                {
                    mEmployeePreviousNavigationWasCancelled = false;
                    return; // This is in response to the call below to set the selected item back
                }

                // This event handler ultimately runs on mouse clicks, but it also repopulates the list 
                // when a different page is clicked and new list data obtained
                // Therefore there are a bunch of if statements to try to figure out if the cause is a user
                // click, which then would include logic to determine if a currently selected employee should
                // be saved first, or if it's a new page being populated
                if (!EmployeeAreEditsResolved())
                {
                    // User cancelled out of prompt respone to edits
                    mEmployeePreviousNavigationWasCancelled = true;
                    ListBox lb = e.Source as ListBox;
                    if (AddingNewEmployee)
                    {
                        lb.SelectedItem = null;
                    }
                    else if (e.RemovedItems != null &&
                             e.RemovedItems.Count > 0)
                    {
                        lb.SelectedItem = e.RemovedItems[0];
                    }
                    else
                    {
                        lb.SelectedItem = null;
                    }
                    return;
                }

                DisplayClasses.EmployeeDisplay selectedEmployee = null;
                if (e != null &&
                    e.AddedItems != null &&
                    e.AddedItems.Count > 0)
                {
                    selectedEmployee = (DisplayClasses.EmployeeDisplay)e.AddedItems[0];
                }

                EmployeeUpdateDisplayForSelectionChanged(selectedEmployee);
            }
            
            catch (System.Exception ex)
            {
                Log.Write(Log.Type.Error, "Failed: {0}", ex);
                MessageBox.Show(GUIStrings.UnhandledError);
            }
            
        }

        /// <summary>
        /// This is so that clicking on the 'check' on the floating paging listbox,
        /// doesn't trigger tab area to load new tab
        /// </summary>
        private void EmployeeOnTabControlSelectionChanged(object sender,
                                                              SelectionChangedEventArgs e)
        {
            // Stop triggering if selection was in fact on the listbox control. 
            // It's TabControl.Source that gets triggered if within from within ListBox
            if (e.Source is TabControl)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Typical TextBox change event handling a
        /// realtime search on employee data.
        /// </summary>
        private void EmployeeOnFilterTextChanged(object sender,
                                                  TextChangedEventArgs e)
        {
            if (EmployeesPage.IsSelected)
            {
                EmployeeListView.Refresh();
            }
        }

        /// <summary>
        /// Real time search of employees by changing the search select mode
        /// </summary>
        private void EmployeeOnSearchSelectModeChanged(object sender,
                                                  SelectionChangedEventArgs e)
        {
            if (EmployeesPage.IsSelected &&
                EmployeeFilterBox.Text.Length > 0)
            {
                EmployeeListView.Refresh();
            }
        }

        
        /// <summary>
        /// Responds to user actions on the ComboBoxes in Profiles list on employee pages Associations tab,
        /// but represents employee's AssignedProfile for Group and Device, not the profile of the group or device.
        /// </summary>
        private void EmployeeOnGroupProfileRelationshipEdit(object sender,
                                                       SelectionChangedEventArgs e)
        {
            if (!mEmployeeIgnoreSelectionChanged &&
                e != null && e.AddedItems.Count > 0)
            {
                ComboBox combo = (ComboBox)sender;
                DataGridRow row = (DataGridRow)EmployeePageGroupsGrid.ContainerFromElement(combo);
                if (row != null)
                {
                    int i = row.GetIndex();
                    DisplayClasses.GroupDisplay group = (DisplayClasses.GroupDisplay)EmployeePageGroupsGrid.Items[i];
                    if (group.SelectedEmployeeProfile != (DisplayClasses.ProfileDisplay)e.AddedItems[0])
                    {
                        // Save mapping
                        SelectedEmployeeRelationshipsEdited = true;
                        group.SelectedEmployeeProfile = (DisplayClasses.ProfileDisplay)e.AddedItems[0];
                    }
                }
            }
        }

        /// <summary>
        /// Responds to user actions on the ComboBoxes in Profiles list on employee pages Associations tab,
        /// but represents employee's AssignedProfile for Group and Device, not the profile of the group or device.
        /// </summary>
        private void EmployeeOnDeviceProfileRelationshipEdit(object sender,
                                                       SelectionChangedEventArgs e)
        {
            if (!mEmployeeIgnoreSelectionChanged &&
                e != null && e.AddedItems.Count > 0)
            {
                ComboBox combo = (ComboBox)sender;
                DataGridRow row = (DataGridRow)EmployeePageBoxesGrid.ContainerFromElement(combo);
                if (row != null)
                {
                    int i = row.GetIndex();
                    DisplayClasses.DeviceDisplay device = (DisplayClasses.DeviceDisplay)EmployeePageBoxesGrid.Items[i];
                    if (device.SelectedEmployeeProfile != (DisplayClasses.ProfileDisplay)e.AddedItems[0])
                    {
                        // Save mapping
                        SelectedEmployeeRelationshipsEdited = true;
                        device.SelectedEmployeeProfile = (DisplayClasses.ProfileDisplay)e.AddedItems[0];
                    }
                }
            }
        }

        private void EmployeeOnUpdateBadgeClick(object sender,
                                                RoutedEventArgs e)
        {
            Log.Write("User input");

            PleaseWaitRequest(true, GUIStrings.WaitingForUserScanData);
            
            mMediator.BoxEventAggregator.GetEvent<UserScanResult>().
                Subscribe(EmployeeOnBadgeUpdateScanned, ThreadOption.UIThread, true);

            new ScanBadgeWindow(mMediator, mInputMonitor)
                { Owner = this }.Start(GUIStrings.ScanBadge);
        }
        
        private void EmployeeOnRemoveBadgeClick(object sender,
                                                RoutedEventArgs e)
        {
            Log.Write("User input");
            SelectedEmployeeEditCopy.Badge = null;
        }
        
        /// <summary>
        /// No questions asked, clicking on a common notification for an employee means that employee now subscribes to it.
        /// </summary>
        private void EmployeeOnNotificationsEdit(object sender, System.EventArgs e)
        {
            if (!mEmployeeIgnoreSelectionChanged)
            {
                SelectedEmployeeRelationshipsEdited = true;
            }
        }
        
        private void EmployeeOnResetPhotoClick(object sender,
                                               RoutedEventArgs e)
        {
            Log.Write("User input");
            SelectedEmployeeEditCopy.ImageUpdateTime = null;
            EmployeeImageSource = new System.Windows.Media.Imaging.BitmapImage(
                new System.Uri("pack://application:,,,/Resources/New Employee.png"));
            EmployeePhotoUpdateToSend = false;
        }


        private void EmployeeOnChangePhotoClick(object sender,
                                                RoutedEventArgs e)
        {
            Log.Write("User input");
            Microsoft.Win32.OpenFileDialog fileSelect = new Microsoft.Win32.OpenFileDialog()
            {
                FileName = "New Employee",
                DefaultExt = ".png",
                Filter = "All Picture Files(*.jpg, *.png, *.gif, *.bmp)|" +
                         "*.jpg; *.png; *.gif; *.bmp"
                , RestoreDirectory = true
            };
            if (fileSelect.ShowDialog() == true)
            {
                string selectedFile = fileSelect.FileName;
                if (string.IsNullOrEmpty(selectedFile) ||
                    !System.IO.File.Exists(selectedFile))
                {
                    MessageBox.Show(GUIStrings.FailedToLoadEmployeeImage,
                                    "",
                                    MessageBoxButton.OK);
                }

                // Enforce a file size limit
                if (selectedFile != null &&
                    new System.IO.FileInfo(selectedFile).Length > 4194304L)
                {
                    MessageBox.Show(GUIStrings.EmployeeImageTooLarge,
                                    "",
                                    MessageBoxButton.OK);
                    return;
                }

                System.Windows.Media.ImageSource selectedImageSource = 
                    ImageFileSupport.GetImageSourceFromFile(selectedFile);
                if (selectedImageSource != null)
                {
                    EmployeeImageSource = selectedImageSource;
                    SelectedEmployeeEditCopy.ImageUpdateTime = System.DateTime.UtcNow;

                    EmployeePhotoUpdateFilePath = selectedFile;
                    EmployeePhotoUpdateToSend = true;
                }
                else
                {
                    MessageBox.Show(GUIStrings.FailedToLoadEmployeeImage,
                                    "",
                                    MessageBoxButton.OK);
                }
            }
        }


        /// <summary>
        /// Handle this event as a way to respond to change in number of configured Profiles or 
        /// Association of Permissions to Profiles.
        /// </summary>
        /// <param name="dontcare"></param>
        private void OnProfilesRefreshed(object dontcare)
        {
            this.UpdateBiometricsEnabled();
        }

        public void UpdateBiometricsEnabled()
        {
            this.BiometricsEnabled =
                    mMediator.DeviceProfilesInSystemDisplay.
                        Any(p => p.Permissions.Any(perm => perm.Task == (int)BoxProfileTasks.BypassBiometricScan &&
                                                           perm.Permission == false) &&
                                 p.Permissions.Any(perm => perm.Task == (int)BoxProfileTasks.Open &&
                                                           perm.Permission == true));
        }

        private void EmployeeOnResetFingerprintClick(object sender,
                                                     RoutedEventArgs e)
        {
            Log.Write("User input");
            SelectedEmployeeEditCopy.BiometricsUpdateTime = null;
            EmployeePrintUpdateToSend = false;
        }

        private void EmployeeOnChangeFingerprintClick(object sender,
                                                      RoutedEventArgs e)
        {
            Log.Write("User input");
            if (BiometricEnrollmentActive)
            {
                return;
            }

            BiometricEnrollmentActive = true;

            if (!mBiometricsManager.Initialized)
            {
                mBiometricsManager.Initialize(true);
            }

            if (mBiometricsManager.FingerprintScannerAvailable)
            {
                // For re-enrollment where the user doesn't otherwise edit anything -- weirdo scenario
                // for Admin, get field edited as a flag so save later on doesn't shortcircuit itself.
                ((DisplayClasses.EditableCopy)this.SelectedEmployeeEditCopy).IsChanged = true;

                mBiometricsManager.GetEnrollmentTemplate(BiometricTypes.Fingerprint,
                                                         this.EmployeeOnChangeFingerprintCallback);
            }
            else
            {
                BiometricEnrollmentActive = false;
                MessageBox.Show(mBiometricsManager.FingerprintStatus.ToLocalizedString());
            }

        }

        private void EmployeeOnChangeFingerprintCallback(byte[] result,
                                                         int quality)
        {
            BiometricEnrollmentActive = false;

            if (result != null)
            {
                MessageBox.Show(
                    string.Format(GUIStrings.FingerprintQualityFeedback, quality));

                this.EmployeePrintTemplate = result;
                EmployeePrintUpdateToSend = true;
                SelectedEmployeeEditCopy.BiometricsUpdateTime = System.DateTime.UtcNow;
            }
            else
            {
                EmployeePrintTemplate = null;
                EmployeePrintUpdateToSend = false;

                if (mBiometricsManager.FingerprintStatus != AlriTra.Common.BiometricsResult.Canceled)
                {
                    System.Windows.MessageBox.Show(mBiometricsManager.FingerprintStatus.ToLocalizedString());
                }
            }
        }

        private void EmployeeOnResetFaceClick(object sender,
                                              RoutedEventArgs e)
        {
            Log.Write("User input");
            SelectedEmployeeEditCopy.BiometricsFaceUpdateTime = null;
            EmployeeFaceUpdateToSend = false;
        }

        private void EmployeeOnChangeFaceClick(object sender,
                                               RoutedEventArgs e)
        {
            Log.Write("User input");
            if (BiometricEnrollmentActive)
            {
                return;
            }

            BiometricEnrollmentActive = true;

            if (!mBiometricsManager.Initialized)
            {
                mBiometricsManager.Initialize(true);
            }

            if (mBiometricsManager.FacialRecognitionAvailable)                
            {
                // For re-enrollment where the user doesn't otherwise edit anything -- weirdo scenario
                // for Admin, get field edited as a flag so save later on doesn't shortcircuit itself.
                ((DisplayClasses.EditableCopy)this.SelectedEmployeeEditCopy).IsChanged = true;

                mBiometricsManager.GetEnrollmentTemplate(BiometricTypes.FacialRecognition,
                                                         this.EmployeeOnChangeFaceCallback);
            }
            else
            {
                BiometricEnrollmentActive = false;
                MessageBox.Show(mBiometricsManager.FacialRecognitionStatus.ToLocalizedString());
            }
        }

        private void EmployeeOnChangeFaceCallback(byte[] result,
                                                  int quality)
        {
            BiometricEnrollmentActive = false;

            if (result != null)
            {
                this.EmployeeFaceTemplate = result;
                EmployeeFaceUpdateToSend = true;
                SelectedEmployeeEditCopy.BiometricsFaceUpdateTime = System.DateTime.UtcNow;
            }
            else
            {
                EmployeeFaceTemplate = null;
                EmployeeFaceUpdateToSend = false;

                if (mBiometricsManager.FacialRecognitionStatus != AlriTra.Common.BiometricsResult.Canceled)
                {
                    MessageBox.Show(mBiometricsManager.FacialRecognitionStatus.ToLocalizedString());
                }
            }
        }
        
        private void EmployeeOnPasswordEdit(object sender, System.EventArgs e)
        {
            if (!string.IsNullOrEmpty(AdminPasswordBox.Password))
            {
                SelectedEmployeeEditCopy.PasswordChanged = true;
            }
        }
        
        private void EmployeeOnZoneChanged(object sender,
                                             SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count == 0)
            {
                return;
            }

            DisplayClasses.ZoneDisplay zone = e.AddedItems[0] as DisplayClasses.ZoneDisplay;
            if (zone == null || SelectedEmployeeEditCopy == null)
            {
                return;
            }

            if (SelectedEmployeeEditCopy.Zone != zone)
            {
                SelectedEmployeeEditCopy.Zone = zone;
            }
        }
        
        private void EmployeeOnZoneClearClick(object sender,
                                                RoutedEventArgs e)
        {
            Log.Write("User input");

            if (SelectedEmployeeEditCopy != null)
            {
                SelectedEmployeeEditCopy.Zone = null;
            }
        }

        #endregion

        #region | Employee Methods |
        
        /// <summary>
        /// Save changes in a SelectedEmployee, typically
        /// from Employee page or Employee page bulk editing operation.
        /// </summary>
        /// <returns>Indicates success where true</returns>
        private bool EmployeeSaveChanges()
        {
            SelectedEmployeeEditCopy.TrimAllStringProperties();

            // If the user name matches the employee currently logged into admin,
            // perform re-authentication so that the session tracking is current
            // and the admin displays reflect any changes.
            //
            // Do this early, before validation messages could appear - not only does
            // it not make sense to show other BAH messages etc, it's also expecatble the
            // perceived done'ness to happen before interruption by confusing validation
            // stuff from mid edit.
            if (mMediator.EmployeeCurrent.EmployeeCurrent.Id ==
                SelectedEmployeeEditCopy.Id &&
                SelectedEmployeeEditCopy.UserName != SelectedEmployee.UserName)
            {
                if (AuthenticationData.SystemAuthenticationMode ==
                        DranoRio.AuthenticationMode.DOMAIN)
                {
                    // Puts up prompt to authenticate with new user name, processes result
                    if (!AuthenticateDomainUser())
                    {
                        return false;
                    }
                }
                else if (AuthenticationData.SystemAuthenticationMode ==
                        DranoRio.AuthenticationMode.ATC)
                {
                    // Not to be confused with domain name change -- we are sticking with that one.
                    MessageBox.Show(GUIStrings.CantChangeUserName);
                    return false;
                }
            }

            if (EmployeeAnyValidationErrors())
            {
                MessageBox.Show(EmployeeGetValidationErrors());
                return false;
            }

            if (string.IsNullOrWhiteSpace(SelectedEmployeeEditCopy.Name))
            {
                MessageBox.Show(GUIStrings.EmployeeFieldsMissing);
                return false;
            }

            if (this.SelectedEmployeeEditCopy.PasswordChanged)
            {
                // If the textboxes don't match, stuff happens and cancel the save
                if (this.ValidAdminPasswords(AdminPasswordBox.Password,
                                             AdminPasswordBox2.Password))
                {
                    this.SelectedEmployeeEditCopy.Password =
                        Encryption.DesEncrypt(AdminPasswordBox.Password);
                }
                else
                {
                    return false;
                }
            }

            if (this.SelectedEmployeeEditCopy.AdminProfile !=
                DranoRio.DisplayClasses.DefaultProfile.AdminToolboxOnlyAccessProfile)
            {
                if ((this.AddingNewEmployee ||
                     this.SelectedEmployeeEditCopy.PasswordChanged ||
                     this.SelectedEmployee.AdminProfile ==
                         DisplayClasses.DefaultProfile.AdminToolboxOnlyAccessProfile) &&
                    this.mMediator.AuthenticationParams.SystemAuthenticationMode ==
                        global::DranoRio.AuthenticationMode.ATC)
                {
                    // Items with an access level of 0 do not require any credentials
                    // therefore any new employees\passwords would also not require credentials
                    // therefore this ensures credentials are required
                    // If the textboxes don't match, stuff happens and cancel the save
                    if (this.ValidAdminPasswords(AdminPasswordBox.Password,
                                                 AdminPasswordBox2.Password))
                    {
                        this.SelectedEmployeeEditCopy.Password =
                            Encryption.DesEncrypt(AdminPasswordBox.Password);
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    this.SelectedEmployeeEditCopy.Password = null;
                }

                if (string.IsNullOrEmpty(this.SelectedEmployeeEditCopy.UserName))
                {
                    MessageBox.Show(GUIStrings.UserNameRequired);
                    return false;
                }
            }
            else
            {
                this.SelectedEmployeeEditCopy.Password = null;
            }

            // Duplicates

            // Employee Number
            DisplayClasses.EmployeeDisplay possibleDuplicate =
                this.mMediator.EmployeesInSystemDisplay.FirstOrDefault(emp =>
                emp.Number.Equals(this.SelectedEmployeeEditCopy.Number,
                                  System.StringComparison.OrdinalIgnoreCase) &&
                !emp.Id.Equals(this.SelectedEmployeeEditCopy.Id));

            if (possibleDuplicate != null)
            {
                MessageBox.Show(
                    string.Format("{0} - {1}",
                                  GUIStrings.DuplicateEmployeeNumber,
                                  possibleDuplicate.Name));
                return false;
            }

            // Badge
            if (!string.IsNullOrEmpty(this.SelectedEmployeeEditCopy.Badge))
            {
                possibleDuplicate =
                this.mMediator.EmployeesInSystemDisplay.FirstOrDefault(emp =>
                emp.Badge != null &&
                emp.Badge.Equals(this.SelectedEmployeeEditCopy.Badge,
                                 System.StringComparison.OrdinalIgnoreCase) &&
                !emp.Id.Equals(this.SelectedEmployeeEditCopy.Id));

                if (possibleDuplicate != null)
                {
                    MessageBox.Show(
                        string.Format("{0} - {1}",
                                      GUIStrings.DuplicateEmployeeBadge,
                                      possibleDuplicate.Name));
                    return false;
                }
            }

            // Username
            if (!string.IsNullOrEmpty(SelectedEmployeeEditCopy.UserName))
            {
                possibleDuplicate =
                this.mMediator.EmployeesInSystemDisplay.FirstOrDefault(emp =>
                emp.UserName != null &&
                emp.UserName.Equals(this.SelectedEmployeeEditCopy.UserName,
                                    System.StringComparison.OrdinalIgnoreCase) &&
                !emp.Id.Equals(this.SelectedEmployeeEditCopy.Id));

                if (possibleDuplicate != null)
                {
                    MessageBox.Show(
                        string.Format("{0} - {1}",
                                      GUIStrings.DuplicateUserName,
                                      possibleDuplicate.Name));
                    return false;
                }
            }

            // Super-user has lockout issue if demoted
            if (this.SelectedEmployee.AdminProfile.Name == AlriTra.Common.ProfileConsts.SuperUser)
            {
                // SelectedEmployee 'is' in list, but still need
                // to compare against it's pre-existing values
                if (this.SelectedEmployeeEditCopy.AdminProfile.Name !=
                        AlriTra.Common.ProfileConsts.SuperUser ||
                        this.SelectedEmployeeEditCopy.Deactivated)
                {
                    if (this.mMediator.EmployeesInSystemDisplay.Count(emp =>
                            emp.AdminProfile.Name == ProfileConsts.SuperUser &&
                            !emp.Deactivated) <= 1)
                    {
                        MessageBox.Show(GUIStrings.CannotRemoveAllSuperusers);
                        return false;
                    }
                }
            }

            this.PleaseWaitRequest(true, GUIStrings.UpdatingEmployee);
            bool success = this.EmployeeUpdateToService();
            this.PleaseWaitRequest(false, GUIStrings.UpdatingEmployee);

            if (!success)
            {
                MessageBox.Show(GUIStrings.FailedToSaveChanges);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Like the name sounds, forget any changes to the
        /// current employee.
        /// </summary>
        private void EmployeeClearChanges()
        {
            if (this.AddingNewEmployee)
            {
                this.AddingNewEmployee = false;
                this.EmployeeUpdateDisplayForSelectionChanged(null);
            }
            else
            {
                this.EmployeeUpdateDisplayForSelectionChanged(SelectedEmployee);
            }
        }

        #endregion

    }
}
