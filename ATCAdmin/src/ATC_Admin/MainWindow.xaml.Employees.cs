/*
 * Runs the employee tab of the main window. It saves the edited employee, with its group and
 * device profile assignments and any photo, fingerprint and face uploads, through
 * mMediator.mAdminUpdater, and keeps the tab's list views, selection and edit copy in step. For an
 * employee that already has an ID, the media is uploaded before the record. For a new employee (ID
 * -1), the record is saved first to get an ID; then each pending upload is sent and the record is
 * re-sent with that upload's timestamp. The methods share the SelectedEmployee /
 * SelectedEmployeeEditCopy pair, the *UpdateToSend flags with their template bytes, and
 * mFirstTimeEmployeeTab, which makes the view and event setup run only once. Badge scans and CSV
 * import also feed employees in through the same updater.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.Practices.Composite.Presentation.Events;
using Microsoft.Win32;
using AtcDataContracts;
using ATC_Admin;
using ATC_Admin.BusinessClasses;
using DranoRio.DisplayClasses;
using Common.Resources;
using AlriTra.Common;

namespace ATC_Admin
{
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Returns true only when the main record update gives back an ID other than -1 and every
        /// pending upload and timestamp re-save that follows succeeds. On an upload failure it
        /// returns false at once. For a new employee this can happen after the record itself was
        /// already created, so a false result does not always mean nothing was stored.
        /// </summary>
        private bool EmployeeUpdateToService()
        {
            WcfEmployee wcfEmployee = SelectedEmployeeEditCopy.ToWcfNoRelationships();
            // Only groups where the employee holds a profile other than NoAccessProfile and that
            // are not deactivated are sent. For example, of three groups with profiles Admin,
            // NoAccess and Admin-but-deactivated, only the first becomes a WcfEmployeeGroups
            // entry.
            wcfEmployee.Groups = mMediator.GroupsInSystemDisplay.Where(grp => grp.SelectedEmployeeProfile != DefaultProfile.NoAccessProfile && !grp.Deactivated).Select(group => new WcfEmployeeGroups { GroupId = group.Id, ProfileId = group.SelectedEmployeeProfile.Id }).ToArray();
            // Devices are filtered the same way as groups and keyed by serial number rather than
            // by ID.
            wcfEmployee.Boxes = mMediator.DevicesInSystemDisplay.Where(dev => dev.SelectedEmployeeProfile != DefaultProfile.NoAccessProfile && !dev.Deactivated).Select(device => new WcfEmployeeBoxes{ SerialNumber = device.SerialNumber, ProfileId = device.SelectedEmployeeProfile.Id }).ToArray();

            // Update image first to avoid storing record with a photo that is missing.
            if (wcfEmployee.EmployeeId != -1)
            {
                // Each upload has its own try so the log names which upload failed. Both a false
                // return and an exception show the same message and return before the record
                // update below, so the record is never saved pointing at media that did not
                // arrive.
                try
                {
                    if (EmployeePhotoUpdateToSend)
                    {
                        // For an existing employee the edit copy's Id is the stored ID, so the
                        // upload can target it before the record is saved.
                        if (!mMediator.mAdminUpdater.UploadEmployeePhoto(SelectedEmployeeEditCopy.Id, EmployeePhotoUpdateFilePath))
                        {
                            MessageBox.Show(GUIStrings.PhotoUploadFailed);
                            return false;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Write(Log.Type.ERROR, "Failed to send employee image to service: {0}", ex);
                    MessageBox.Show(GUIStrings.PhotoUploadFailed);
                    return false;
                }

                try
                {
                    if (EmployeePrintUpdateToSend)
                    {
                        // EmployeePrintTemplate holds the fingerprint template bytes gathered
                        // while editing; only a true EmployeePrintUpdateToSend causes it to be
                        // sent.
                        if (!mMediator.mAdminUpdater.UploadEmployeeFingerprint(SelectedEmployeeEditCopy.Id, EmployeePrintTemplate))
                        {
                            MessageBox.Show(GUIStrings.FingerprintUploadFailed);
                            return false;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Write(Log.Type.ERROR, "Failed to send employee fingerprint to service: {0}", ex);
                    MessageBox.Show(GUIStrings.FingerprintUploadFailed);
                    return false;
                }

                try
                {
                    // Same pattern as the photo and fingerprint, for the face template.
                    if (EmployeeFaceUpdateToSend)
                    {
                        if (!mMediator.mAdminUpdater.UploadEmployeeFace(SelectedEmployeeEditCopy.Id, EmployeeFaceTemplate))
                        {
                            MessageBox.Show(GUIStrings.FaceUploadFailed);
                            return false;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Write(Log.Type.ERROR, "Failed to send employee face to service: {0}", ex);
                    MessageBox.Show(GUIStrings.FaceUploadFailed);
                    return false;
                }
            }
            else
            {
                // Blank image update times in case the passphoto got downloaded before the employee record was saved.
                wcfEmployee.ImageUpdated = null;
                // A new employee has nothing stored on the server yet, so all three media
                // timestamps are cleared. They are set one by one below as each upload succeeds.
                wcfEmployee.BiometricsUpdated = null;
                wcfEmployee.BiometricsFaceUpdated = null;
            }

            // Then update all other information.
            int employeeId = mMediator.mAdminUpdater.UpdateEmployeeToService(wcfEmployee, false, mMediator.EmployeeCurrent.EmployeeCurrent.Id);

            // -1 is the updater's failure value; the message for it is shown in the else branch at
            // the end.
            if (employeeId != -1) // if we had a service error, it returns -1 and shows a message.
            {
                bool addedNewEmployee = false;
                // The flags, path and templates are snapshotted here. Setting
                // EmployeesListBox.SelectedItem below can lead to selection-change handling such
                // as EmployeeUpdateDisplayForSelectionChanged, which resets the *UpdateToSend
                // flags before the uploads for a new employee run.
                bool photoUpdating = EmployeePhotoUpdateToSend, printUpdating = EmployeePrintUpdateToSend, faceUpdating = EmployeeFaceUpdateToSend;
                string imageFilePath = EmployeePhotoUpdateFilePath;
                byte[] printTemplate = null;
                byte[] faceTemplate = null;

                if (EmployeePrintTemplate != null)
                {
                    // Make a copy because the setup command resets the image to null and the template bytes could kick in before the UI has a chance to clear.
                    printTemplate = (byte[])EmployeePrintTemplate.Clone();
                }
                if (EmployeeFaceTemplate != null)
                {
                    // Make a copy because the setup command resets the image to null and the template bytes could kick in before the UI has a chance to clear.
                    faceTemplate = (byte[])EmployeeFaceTemplate.Clone();
                }

                // Only a new employee reaches this branch. The ID returned by the server is
                // written into wcfEmployee so that the uploads and re-saves below target the
                // created record.
                if (wcfEmployee.EmployeeId == -1)
                {
                    SelectedEmployee.DoneWithEdits();
                    AddingNewEmployee = false;
                    addedNewEmployee = true;
                    
                    wcfEmployee.EmployeeId = employeeId;
                }

                // Clearing both dirty markers stops EmployeeAreEditsResolved from prompting again
                // for changes that are now saved.
                SelectedEmployeeEditCopy.IsChanged = false;
                SelectedEmployeeRelationshipsEdited = false;

                // The mediator receives the final record, including the new ID for an added
                // employee, before the list is searched for it below.
                mMediator.EmployeeUpdated(wcfEmployee);

                if (addedNewEmployee)
                {
                    // re-select the newly added employee
                    EmployeeDisplay empDisp = mMediator.EmployeesInSystemDisplay.FirstOrDefault(emp => emp.Id == wcfEmployee.EmployeeId);
                    // empDisp is whatever FirstOrDefault found, so the selection becomes null if
                    // the mediator's list does not yet hold the new ID.
                    EmployeesListBox.SelectedItem = empDisp;

                    // Update image information after we get the employee ID back.
                    try
                    {
                        // Each upload for a new employee is followed by a second
                        // UpdateEmployeeToService call, passing true, with that upload's timestamp
                        // set to the current UTC time. A photo plus fingerprint therefore produces
                        // two extra record updates after the first save.
                        if (photoUpdating)
                        {
                            if (!mMediator.mAdminUpdater.UploadEmployeePhoto(wcfEmployee.EmployeeId, imageFilePath))
                            {
                                System.Windows.MessageBox.Show(GUIStrings.PhotoUploadFailed);
                                return false;
                            }
                            wcfEmployee.ImageUpdated = DateTime.UtcNow;
                            if (mMediator.mAdminUpdater.UpdateEmployeeToService(wcfEmployee, true, mMediator.EmployeeCurrent.EmployeeCurrent.Id) == -1)
                            {
                                System.Windows.MessageBox.Show(GUIStrings.PhotoUploadFailed);
                                return false;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Write(Log.Type.ERROR, "Failed to send employee image to service for new employee: {0}", ex);
                        System.Windows.MessageBox.Show(GUIStrings.PhotoUploadFailed);
                        return false;
                    }

                    // Update biometric information after we get the employee ID back.
                    try
                    {
                        // Uses the cloned printTemplate rather than EmployeePrintTemplate, since
                        // the live field may have been reset by the time this runs.
                        if (printUpdating)
                        {
                            if (!mMediator.mAdminUpdater.UploadEmployeeFingerprint(wcfEmployee.EmployeeId, printTemplate))
                            {
                                System.Windows.MessageBox.Show(GUIStrings.FingerprintUploadFailed);
                                return false;
                            }
                            wcfEmployee.BiometricsUpdated = DateTime.UtcNow;
                            if (mMediator.mAdminUpdater.UpdateEmployeeToService(wcfEmployee, true, mMediator.EmployeeCurrent.EmployeeCurrent.Id) == -1)
                            {
                                System.Windows.MessageBox.Show(GUIStrings.FingerprintUploadFailed);
                                return false;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Write(Log.Type.ERROR, "Failed to send employee fingerprint to service for new employee: {0}", ex);
                        System.Windows.MessageBox.Show(GUIStrings.FingerprintUploadFailed);
                        return false;
                    }

                    // Update the Face information after we get the employee ID back.
                    try
                    {
                        // Same as the fingerprint step, for the face template, with
                        // BiometricsFaceUpdated stamped on success.
                        if (faceUpdating)
                        {
                            if (!mMediator.mAdminUpdater.UploadEmployeeFace(wcfEmployee.EmployeeId, faceTemplate))
                            {
                                System.Windows.MessageBox.Show(GUIStrings.FaceUploadFailed);
                                return false;
                            }
                            wcfEmployee.BiometricsFaceUpdated = DateTime.UtcNow;
                            if (mMediator.mAdminUpdater.UpdateEmployeeToService(wcfEmployee, true, mMediator.EmployeeCurrent.EmployeeCurrent.Id) == -1)
                            {
                                System.Windows.MessageBox.Show(GUIStrings.FaceUploadFailed);
                                return false;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Write(Log.Type.ERROR, "Failed to send employee face to service for new employee: {0}", ex);
                        System.Windows.MessageBox.Show(GUIStrings.FaceUploadFailed);
                        return false;
                    }
                }
            }
            else
            {
                // Reached only when the main update returned -1; no uploads are tried for a new
                // employee in that case.
                Log.Write("Failed to update employee to service");
                System.Windows.MessageBox.Show(GUIStrings.FailedToSaveChanges);
            }

            // True here means the record was saved and no upload step returned early.
            return (employeeId != -1);
        }

        /// <summary>
        /// On the first visit to the tab, this subscribes to the image-refresh and profile-refresh
        /// events on the UI thread, builds the sorted and filtered views, and picks an initial
        /// selection. On later visits it only refreshes the three main views, and only when
        /// mEmployeeTabDeferRefresh was set. It always logs how long the call took.
        /// </summary>
        private void EmployeeOnPageSelected()
        {
            DateTime start = DateTime.UtcNow;
            if (mFirstTimeEmployeeTab)
            {
                Log.Write("OnEmployeesPageSelected First Time Entered");
                mFirstTimeEmployeeTab = false;
                mEmployeeTabDeferRefresh = false;
                // The third argument of Subscribe is keepSubscriberReferenceAlive, so the event
                // aggregator holds a strong reference to this window's handler.
                mMediator.BoxEventAggregator.GetEvent<EmployeeImageRefresh>().Subscribe(EmployeeOnRefreshImage, ThreadOption.UIThread, true );

                UpdateBiometricsEnabled();

                // Subscribe to update buttons if they add/remove the admin toolbox profile for themselves.
                mMediator.BoxEventAggregator.GetEvent<ProfilesRefreshed>().Subscribe(OnProfilesRefreshed, ThreadOption.UIThread, true);

                // GetDefaultView returns the view shared by every binding to this same collection,
                // so this filter and Name sort apply wherever the default view is used. The
                // device, group, notification and zone lists get their own CollectionViewSource
                // views, which sort independently.
                EmployeeListView = System.Windows.Data.CollectionViewSource.GetDefaultView(mMediator.EmployeesInSystemDisplay);
                EmployeeListView.Filter += EmployeeListViewFilter;
                EmployeeListView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
                // The selection is cleared first so that assigning the initial employee below
                // counts as a real change.
                EmployeesListBox.SelectedItem = null;

                EmployeeDeviceListView = new System.Windows.Data.CollectionViewSource { Source = mMediator.DevicesInSystemDisplay }.View;
                EmployeeDeviceListView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));

                EmployeeGroupListView = new System.Windows.Data.CollectionViewSource { Source = mMediator.GroupsInSystemDisplay }.View;
                EmployeeGroupListView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));

                EmployeeNotificationsList = new System.Windows.Data.CollectionViewSource { Source = mMediator.NotificationsInSystemDisplay }.View;
                EmployeeNotificationsList.Filter += EmployeeTabNotificationsFilter;
                EmployeeNotificationsList.SortDescriptions.Add(new SortDescription("NotificationSource", ListSortDirection.Ascending));
                
                EmployeeZonesView = new System.Windows.Data.CollectionViewSource { Source = mMediator.ZonesInSystemDisplay }.View;
                EmployeeZonesView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));

                // A pending employee set by EmployeesJumpToSelectedEmployee takes priority.
                // Otherwise the logged-in employee is selected; if that employee is not in the
                // list, FirstOrDefault gives null and nothing is selected.
                if (mPendingSelectedEmployee != null) 
                {
                    EmployeesListBox.SelectedItem = mPendingSelectedEmployee;
                } 
                else 
                {
                    EmployeesListBox.SelectedItem = mMediator.EmployeesInSystemDisplay.FirstOrDefault(emp => emp.Id == this.mMediator.EmployeeCurrent.EmployeeCurrent.Id);
                }
            }
            else if (mEmployeeTabDeferRefresh)
            {
                // Only the employee, device and group views are refreshed here; the notification
                // and zone views are left as they are.
                mEmployeeTabDeferRefresh = false;
                EmployeeListView.Refresh();
                EmployeeDeviceListView.Refresh();
                EmployeeGroupListView.Refresh();
            }

            Log.Write("--- Selecting employees tab took {0}", DateTime.UtcNow - start);
        }

        /// <summary>
        /// Called after each new selection so that the device, group and notification lists are
        /// passed to RefreshIfViewIsAltSorted for the newly selected employee.
        /// </summary>
        private void EmployeeRefreshAltViews()
        {
            RefreshIfViewIsAltSorted(EmployeeDeviceListView);
            RefreshIfViewIsAltSorted(EmployeeGroupListView);
            RefreshIfViewIsAltSorted(EmployeeNotificationsList);
        }


        /// <summary>
        /// Returns true when the caller may move away from the current employee. An open biometric
        /// enrollment window always blocks. Otherwise any unsaved edit, relationship change, add in
        /// progress or binding error brings up a Yes/No/Cancel prompt: Yes continues only if the
        /// save succeeds, No discards the changes, and Cancel or closing the box returns false.
        /// </summary>
        private bool EmployeeAreEditsResolved()
        {
            if (BiometricEnrollmentActive)
            {
                MessageBox.Show(GUIStrings.CloseBiometricEnrollmentWindow);
                return false;
            }

            if (SelectedEmployeeEditCopy != null)
            {
                // A binding error counts as unsaved even when IsChanged is false, because an
                // invalid entry in a text box may never have reached the edit copy.
                if (SelectedEmployeeEditCopy.IsChanged || SelectedEmployeeRelationshipsEdited || AddingNewEmployee || EmployeeAnyValidationErrors())
                {
                    // Editing the current employee.

                    // Prompt to save changes?
                    switch(MessageBox.Show(GUIStrings.SaveChangesPrompt, "", MessageBoxButton.YesNoCancel))
                    {
                        case MessageBoxResult.Yes:
                            {
                                if (!EmployeeSaveChanges())
                                {
                                    return false;
                                }
                                break;
                            }
                        case MessageBoxResult.No:
                            {
                                EmployeeClearChanges();
                                break;
                            }
                        default:
                            {
                                return false;
                            }
                    }
                    
                }
            }

            return true;
        }

        /// <summary>
        /// Only the employee number and cell phone boxes are checked; binding errors on any other
        /// field are not seen here.
        /// </summary>
        private bool EmployeeAnyValidationErrors()
        {
            // This is how you check for binding errors - because errors are disabled on the admin box object as well as properties
            // because of notification problems/complications. 
            if (System.Windows.Controls.Validation.GetHasError(this.EmployeeNumberBox))
            {
                return true;
            }

            if (System.Windows.Controls.Validation.GetHasError(this.CellPhoneBox))
            {
                return true;
            }            

            return false;
        }

        /// <summary>
        /// Returns the first error of the employee number box, then of the cell phone box, or
        /// string.Empty if neither box has one, in the same order as EmployeeAnyValidationErrors.
        /// ErrorContent is cast straight to string.
        /// </summary>
        private string EmployeeGetValidationErrors()
        {
            System.Collections.ObjectModel.ReadOnlyObservableCollection<System.Windows.Controls.ValidationError> errors;

            errors = System.Windows.Controls.Validation.GetErrors(this.EmployeeNumberBox);
            if (errors.Count > 0)
            {
                return (string)errors[0].ErrorContent;
            }

            errors = System.Windows.Controls.Validation.GetErrors(this.CellPhoneBox);
            if (errors.Count > 0)
            {
                return (string)errors[0].ErrorContent;
            }

            return string.Empty;
        }

        /// <summary>
        /// Clears the password boxes and pending upload flags, ends editing on the previous
        /// employee, and then either builds a fresh edit copy for the new selection or clears
        /// everything. mEmployeeIgnoreSelectionChanged is true for the whole method, so selection
        /// handlers fired by these assignments can tell the change came from here.
        /// </summary>
        private void EmployeeUpdateDisplayForSelectionChanged(EmployeeDisplay selection)
        {            
            mEmployeeIgnoreSelectionChanged = true;
     
            AdminPasswordBox.Password = string.Empty;
            AdminPasswordBox2.Password = string.Empty;

            EmployeePhotoUpdateToSend = false;
            EmployeePrintUpdateToSend = false;
            EmployeeFaceUpdateToSend = false;

            if (SelectedEmployee != null)
            {
                SelectedEmployee.DoneWithEdits();
            }

            if (selection != null)
            {
                SelectedEmployee = selection;
                // Edits go to a copy taken through EditableCopy.GetEditCopy, so the list item
                // keeps its old values until a save folds them back.
                SelectedEmployeeEditCopy = (EmployeeDisplay)((EditableCopy)selection).GetEditCopy();
                SelectedEmployeeRelationshipsEdited = false;
                int id = SelectedEmployee.Id;
                // The ID and timestamp are captured as locals because SelectedEmployee may have
                // changed by the time the worker thread runs.
                DateTime? time = SelectedEmployee.ImageUpdateTime;

                // The photo is fetched on a thread-pool thread so that a slow download does not
                // block the UI while the rest of the selection is set up.
                System.Threading.ThreadPool.QueueUserWorkItem(delegate(object d) { this.SetEmployeeImageSource(id, time); });
                mMediator.ChangeSelectedEmployee(SelectedEmployee);
                EmployeeSelected = true;
                EmployeeRefreshAltViews();
            }
            else
            {
                SelectedEmployee = null;
                SelectedEmployeeEditCopy = null;
                SelectedEmployeeRelationshipsEdited = false;
                EmployeeImageSource = null;
                EmployeeSelected = false;
            }

            mEmployeeIgnoreSelectionChanged = false;
        }

        /// <summary>
        /// Runs on a worker thread. Freezing the image makes it read-only and usable from the UI
        /// thread. The assignment is posted to the dispatcher and applied only if the same employee
        /// is still selected; for example, if A is selected, then B, and A's photo arrives
        /// afterwards, A's photo is dropped.
        /// </summary>
        private void SetEmployeeImageSource(int employeeId, DateTime? imageUpdateTime)
        {
            ImageSource imgSource = mMediator.mAdminUpdater.GetEmployeePhoto(employeeId, imageUpdateTime);
            if (imgSource != null && imgSource.CanFreeze)
            {
                imgSource.Freeze();
            }
            System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)delegate()
            {
                try
                {
                    if (SelectedEmployee != null && SelectedEmployee.Id == employeeId) // In case they clicked to another item before this finished.
                    {
                        EmployeeImageSource = imgSource;
                    }
                }
                catch (Exception ) // Debug exception occasionally trying to access from wrong thread in this case. I think it's pretty safe, but just in case...
                {
                }
            });
        }


        /// <summary>
        /// Keeps showing a password-only dialog until the user authenticates (true) or cancels
        /// (false). A failed attempt shows a message and opens a fresh dialog; a null DialogResult
        /// also loops and shows the dialog again.
        /// </summary>
        private bool AuthenticateDomainUser()
        {
            AuthenticationDataWindow passWindow;

            while (true)
            {
                passWindow = new AuthenticationDataWindow(mMediator);

                //Special case for domain users
                passWindow.AuthenticationWarning.Text = GUIStrings.ReauthenticationRequired;
                passWindow.UserNameBoxLabel.Visibility = Visibility.Collapsed;
                passWindow.UserNameBox.Visibility = Visibility.Collapsed;
                passWindow.Password2Label.Visibility = Visibility.Collapsed;
                passWindow.Password2.Visibility = Visibility.Collapsed;
                // The user name box is hidden, but it is still filled from the main window so the
                // authentication data carries the current user's name.
                passWindow.UserNameBox.Text = this.UserNameBox.Text;
                passWindow.ShowDialog();

                if (passWindow.DialogResult == true)
                {
                    UserAuthenticationResultCodes authCode = mMediator.mAdminUpdater.AuthenticateUser(passWindow.AuthenticationDataEntry);
                    // A ForcePasswordChange result is accepted as a successful reauthentication
                    // here.
                    if (authCode == UserAuthenticationResultCodes.Authenticated || authCode == UserAuthenticationResultCodes.ForcePasswordChange)
                    {
                        return true;
                    }
                    else
                    {
                        System.Windows.MessageBox.Show(GUIStrings.AuthenticationFailed);
                    }
                }
                else if (passWindow.DialogResult == false)
                {
                    return false;
                }
            }
        }


        /// <summary>
        /// The length is checked before the match. For example, "abc12" typed twice fails as too
        /// short; "abcdef" and "abcdeg" fail as not matching. Each failure shows its own message.
        /// </summary>
        public bool ValidAdminPasswords(string password, string password2)
        {
            if (password.Length < 6)
            {
                System.Windows.MessageBox.Show(GUIStrings.PasswordTooShort);
                return false;
            }

            if (password != password2)
            {
                System.Windows.MessageBox.Show(GUIStrings.PasswordsDontMatch);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Before jumping, this makes the employee visible: it sets the deactivated toggle to match
        /// the employee and clears the text filter, then tests the list filter. If the employee
        /// passes, it is selected, stored as the pending selection for a first visit to the tab,
        /// and the employee tab is opened. Otherwise the toggle is restored, while the cleared
        /// filter text stays cleared.
        /// </summary>
        private void EmployeesJumpToSelectedEmployee(EmployeeDisplay employee)
        {
            if (employee != null)
            {
                // The employee could be deactivated and not appear unless the deactivated user checkbox is on
                bool oldShowDeactivated = this.EmployeeShowDeactivated;
                this.EmployeeShowDeactivated = employee.Deactivated;
                this.EmployeeFilterBox.Text = "";
                if (this.EmployeeListViewFilter(employee))
                {
                    this.EmployeesListBox.SelectedItem = employee;
                    mPendingSelectedEmployee = employee;
                    this.EmployeesPage.IsSelected = true;
                }
                else
                {
                    this.EmployeeShowDeactivated = oldShowDeactivated;
                }
            }
        }

        /// <summary>
        /// Marks the event handled, then ignores double-clicks that land outside a DataGridRow,
        /// such as on a header or empty space. A null OriginalSource skips that check and falls
        /// through to the selected item.
        /// </summary>
        private void EmployeeOnGridDoubleClick(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;

            if (e.OriginalSource != null)
            {
                DependencyObject row = ItemsControl.ContainerFromElement((DataGrid)sender, e.OriginalSource as DependencyObject);
                if (!(row is DataGridRow))
                {
                    // We clicked on the item but not on the data in an item.  This could be an empty row, or the column header.
                    return;
                }
            }

            DataGrid grid = (DataGrid)sender;
            var data = (ICollectionView)grid.ItemsSource;
            EmployeeDisplay display = (EmployeeDisplay)grid.SelectedItem;

            if (display != null)
            {
                EmployeesJumpToSelectedEmployee(display);
            }
        }


        /// <summary>
        /// Shows the wait indicator and subscribes to a single badge scan on the UI thread.
        /// EmployeeOnBadgeSearchScanned removes the subscription, so each click handles exactly one
        /// scan.
        /// </summary>
        private void EmployeeOnBadgeSearchClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            PleaseWaitRequest(true, GUIStrings.WaitingForUserScanData);
            mMediator.BoxEventAggregator.GetEvent<UserScanResult>().Subscribe(EmployeeOnBadgeSearchScanned, ThreadOption.UIThread, true);
            ScanBadgeWindow badgeWindow = new ScanBadgeWindow(mMediator, mInputMonitor);
            badgeWindow.Owner = this;
            badgeWindow.Start(GUIStrings.ScanBadge);
        }

        /// <summary>
        /// Unsubscribes first so that later scans meant for other purposes do not trigger a search.
        /// A blank scan only clears the wait indicator.
        /// </summary>
        private void EmployeeOnBadgeSearchScanned(string badge)
        {
            this.LastNameBox.Focus();

            mMediator.BoxEventAggregator.GetEvent<UserScanResult>().Unsubscribe(EmployeeOnBadgeSearchScanned);

            PleaseWaitRequest(false, GUIStrings.WaitingForUserScanData);

            if (!string.IsNullOrWhiteSpace(badge))
            {
                // The first employee whose badge matches, ignoring case, is chosen; employees with
                // no badge are skipped.
                var find = mMediator.EmployeesInSystemDisplay.FirstOrDefault(emp => emp.Badge != null && emp.Badge.Equals(badge, StringComparison.OrdinalIgnoreCase));
                if (find != null)
                {
                    // The deactivated toggle is set to match the found employee so the list filter
                    // does not hide them before they are selected.
                    this.EmployeeShowDeactivated = find.Deactivated;
                    this.EmployeesListBox.SelectedItem = find;
                }
                else
                {
                    MessageBox.Show(GUIStrings.BadgeNotFound);
                }
            }
        }

        /// <summary>
        /// Handles a scan meant to set the badge: it unsubscribes, clears the wait indicator, and
        /// writes a non-blank badge into the edit copy, which marks the employee as having unsaved
        /// changes.
        /// </summary>
        private void EmployeeOnBadgeUpdateScanned(string badge)
        {
            this.LastNameBox.Focus();
            mMediator.BoxEventAggregator.GetEvent<UserScanResult>().Unsubscribe(EmployeeOnBadgeUpdateScanned);

            PleaseWaitRequest(false, GUIStrings.WaitingForUserScanData);
            if (string.IsNullOrWhiteSpace(badge))
            {
                MessageBox.Show(GUIStrings.BadgeNumberEmpty);
                MessageBox.Show(GUIStrings.BadgeNumberEmpty);
            }
            else
            {
                this.SelectedEmployeeEditCopy.Badge = badge;
            }
        }

        /// <summary>
        /// Imports a text file one line at a time. Each line is parsed by
        /// EmployeeCsvImport.ParseLine and sent as its own update, while successes and failures are
        /// counted and logged at the end. An exception partway through stops the import, and lines
        /// already sent stay saved. Both catch blocks clear the wait indicator before showing their
        /// message.
        /// </summary>
        private void OnImportEmployeesFromFile(object sender, RoutedEventArgs e)
        {
            try
            {
                Log.Write("User input");

                OpenFileDialog fileDialog;
                fileDialog = new OpenFileDialog();
                fileDialog.Multiselect = false;
                fileDialog.RestoreDirectory = true;

                if (fileDialog.ShowDialog() == true)
                {
                    Log.Write("User {0}/{1} requested import of {2}",
                        mMediator.EmployeeCurrent.EmployeeCurrent.Id, mMediator.EmployeeCurrent.EmployeeCurrent.Name, fileDialog.FileName);
                    int successes = 0, errors = 0;
                    PleaseWaitRequest(true, GUIStrings.ImportingLegacyData);

                    using (StreamReader reader = new StreamReader(fileDialog.FileName))
                    {
                        // Peek returns -1 at end of file, so the loop reads until every line,
                        // including a last line with no newline, has been processed.
                        while (reader.Peek() >= 0)
                        {
                            string line = reader.ReadLine();
                            Log.Write("Line: {0}", line);

                            WcfEmployee temp = EmployeeCsvImport.ParseLine(line);

                            // Each line is saved with false as the second argument, the same as
                            // the main save in EmployeeUpdateToService.
                            if (-1 == mMediator.mAdminUpdater.UpdateEmployeeToService(temp, false, mMediator.EmployeeCurrent.EmployeeCurrent.Id))
                            {
                                // Even on failure, there's no alert being given for errors (why?)
                                errors++;
                            }
                            else
                            {
                                successes++;

                            }


                        }
                    }

                    PleaseWaitRequest(false, GUIStrings.ImportingLegacyData);
                    Log.Write("Imported {0} employees, received error on {1} employees", successes, errors);
                }
            }
            catch (IOException ex)
            {
                Log.Write(Log.Type.ERROR, "IO Exception: {0}", ex);
                PleaseWaitRequest(false, GUIStrings.ImportingLegacyData);
                MessageBox.Show(GUIStrings.AdminFileIOExceptionError);
            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.ERROR, "Failed to load employees from file: {0}", ex);
                PleaseWaitRequest(false, GUIStrings.ImportingLegacyData);
                MessageBox.Show(GUIStrings.FailedToImportData);
            }
        }

        /// <summary>
        /// The photo is fetched again when the refreshed employee is the one on screen or the
        /// logged-in employee. The logged-in employee's own photo takes that employee's photo.
        /// </summary>
        private void EmployeeOnRefreshImage(EmployeeDisplay employee)
        {
            if (employee == null)
            {
                return;
            }

            if (SelectedEmployee != null && SelectedEmployee == employee)
            {
                // The handler is subscribed with ThreadOption.UIThread, so this photo fetch runs
                // synchronously on the UI thread, unlike the thread-pool fetch used on selection
                // change.
                this.EmployeeImageSource = mMediator.mAdminUpdater.GetEmployeePhoto(SelectedEmployee.Id, SelectedEmployee.ImageUpdateTime);
            }

            // Since image is updated, even if the employee is not selected, there may be current employee updates.
            if (mMediator.EmployeeCurrent != null && mMediator.EmployeeCurrent.EmployeeCurrent == employee)
            {
                // When the logged-in employee is also the selected one, the photo just fetched
                // above is reused instead of being downloaded a second time.
                mMediator.EmployeeCurrent.ImageSource = (SelectedEmployee == employee) ? this.EmployeeImageSource : mMediator.mAdminUpdater.GetEmployeePhoto(employee.Id, employee.ImageUpdateTime);
            }
        }
    }
}
