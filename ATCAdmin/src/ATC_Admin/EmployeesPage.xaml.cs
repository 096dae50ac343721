/*
 * Handles the employees page, following the device page's pattern. A debounced filter
 * (EmployeeFilterTimer) keeps employees whose name, or for any other search mode whose
 * SafeUnitNumber, starts with any semicolon-separated part. Selection loads the employee,
 * deactivation asks first, and save and clear work through CurrentConfigBeingEdited. The page adds
 * badge, fingerprint, password and photo actions. Badge enrollment goes through
 * AdminCallBacks.ButtonPress_EnrollTask while DeviceBusyWindow is shown. The badge search passes
 * UInt64.MaxValue as the id, and the badge update and remove actions do nothing while
 * CurrentInfo.Id is UInt64.MaxValue. A new-user button fills sample values and saves them straight
 * away.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO.Compression;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.ServiceModel;
using Microsoft.Win32;
using System.Linq;

using AtcDataContracts;
using Common;
using AtcAdminDatabase;
using ATC_Admin.Controls;
using ATC_Admin.Utility;

namespace ATC_Admin
{
    /// <summary>
    /// Interaction logic for MainWindowLayout.xaml
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        /// Rebinds the employee list and schedules a refilter only when the filter box holds typed
        /// text, then replays the inner tab selection with null arguments.
        /// </summary>
        private void EmployeeOnActivate (Object sender, EventArgs E)
        {
            UpdateActiveEmployeeGroupButtons();
            EmployeesListBox.ItemsSource = EmployeeListSublist;

            if (EmployeeFilterBox.Text != hintText)
            {
                EmployeeFilterTimer.Stop();
                EmployeeFilterTimer.Start();
            }

            // EmployeeOnTabControlSelectionChanged reads only EmployeePageTabControl, so null
            // arguments are enough to rebind the current inner tab's grids.
            EmployeeOnTabControlSelectionChanged (null, null);
        }

        private void EmployeeOnSearchSelectModeChanged (Object sender, SelectionChangedEventArgs RoutedEventArgs)
        {
            EmployeeFilterTimer.Stop();
            EmployeeFilterTimer.Start();
        }

        private void EmployeeOnBadgeSearchClick (Object sender, RoutedEventArgs RoutedEventArgs)
        {
            ExpectedAdminEvents++;
            DeviceBusyWindow.Visibility = System.Windows.Visibility.Visible;
            // Starts a badge search for no specific employee: UInt64.MaxValue as the id and no
            // employee object. The busy overlay is shown first, and the last argument is false.
            AdminCallBacks.ButtonPress_EnrollTask (UInt64.MaxValue, null, AdminCallBacks.EnrollTaskCompleted,
                                                   AdminSessionId, AdminSessionToken, false);
        }

        private void EmployeeOnFilterTextChanged (Object sender, TextChangedEventArgs Args)
        {
            // Restarting the interval means only the last change in a burst triggers filtering.
            EmployeeFilterTimer.Stop();
            EmployeeFilterTimer.Start();
        }

        private void EmployeeOnFilterTimerTick (Object sender, EventArgs E)
        {
            // The timer is stopped before filtering so that it fires only once per restart.
            EmployeeFilterTimer.Stop();
            EmployeeFilterList();
        }

        /// <summary>
        /// Recomputes FilteredEmployees the same way DeviceFilterList does for devices. Hint text
        /// or an empty box give the plain list subset, and other text gives a deferred prefix query
        /// over AllEmployees.
        /// </summary>
        private void EmployeeFilterList()
        {
            String[]                                SearchFilter;
            IEnumerable<TALTENIA_CommonUtilities.Employee> EmployeeQuery;

            if (EmployeeFilterBox.Text != hintText)
            {
                if (EmployeeFilterBox.Text.Length == 0)
                {
                    FilteredEmployees = GetListSubset (EmployeesListBox, EmployeeListSublist);
                }
                else
                {
                    // Example: "sm;jo" keeps employees starting with either part. A trailing
                    // semicolon adds an empty part that matches everyone.
                    SearchFilter = EmployeeFilterBox.Text.Split (new Char[] {';'});

                    // The selected item is unboxed to EmployeeSearchMode. ByName checks Name, and
                    // every other mode checks SafeUnitNumber.
                    switch ((EmployeeSearchMode) EmployeeSearchSelectComboBox.SelectedItem)
                    {
                        case EmployeeSearchMode.ByName:
                            // The match ignores case and uses the current culture, because the
                            // culture argument is null.
                            EmployeeQuery = from Current in AllEmployees
                                          where SearchFilter.Any (Filter => Current.Name.StartsWith (Filter, true, null))
                                          select Current;
                            break;

                        default:
                            EmployeeQuery= from Current in AllEmployees
                                         where SearchFilter.Any (Filter => Current.SafeUnitNumber.StartsWith (Filter, true, null))
                                         select Current;
                            break;
                    }

                    // The query is deferred, so AllEmployees is read each time FilteredEmployees
                    // is enumerated.
                    FilteredEmployees = EmployeeQuery;

                    if (EmployeesListBox.ItemsSource == null)
                    {
                        EmployeesListBox.ItemsSource = EmployeeListSublist;
                    }
                }
            }
            else
            {
                FilteredEmployees = GetListSubset (EmployeesListBox, EmployeeListSublist);
            }
        }

        private void EmployeeOnListboxSelectionChanged (Object sender, SelectionChangedEventArgs RoutedEventArgs)
        {
            UInt64 EmployeeId;

            // A null selection, including one cleared by code, produces the "selection required"
            // message.
            if (EmployeesListBox.SelectedItem == null)
            {
                ShowMessageBox (MessageStrings.ListSelectionRequiredMessage, MessageStrings.EditRecordTitle, MessageBoxButton.OK, MessageBoxImage.Information);
            }
            else
            {
                // Items are boxed UInt64 employee ids. The name box is filled from the last, first
                // form of that employee's name.
                EmployeeId = (UInt64) EmployeesListBox.SelectedItem;
                UserNameBox.Text = GetEmployeeLastFirstFrom (EmployeeId);

                // The last-name element is shown and the user-name text box hidden, while the box
                // keeps the text just written.
                EmployeeLastName.Visibility = System.Windows.Visibility.Visible;
                UserNameBox.Visibility = System.Windows.Visibility.Hidden;

                // The fingerprint status is reset to Ready before the employee's own info is
                // loaded.
                EmployeeFingerprintStatus.Text = FingerprintStatusStrings.Ready;

                // Info must be populated first, because the carrier selection and the photo are
                // set from the state that PopulateInfoForEmployee leaves.
                PopulateInfoForEmployee (EmployeeId);
                SetSelectedCarrierComboBoxItem();
                PopulateEmployeePhoto (EmployeeId);
            }
        }

        private void EmployeeOnDeactivateClick (Object sender, RoutedEventArgs RoutedEventArgs)
        {
            // Deferred Cast: the ids are read from SelectedItems when the deactivation request
            // enumerates them.
            IEnumerable<UInt64> SelectedEmployeeIds = EmployeesListBox.SelectedItems.Cast<UInt64>();

            if (ShowMessageBox (MessageStrings.DeactivateEmployeeMessage, MessageStrings.DeactivateEmployeeMessageTitle, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                // Editing is locked and one awaited event is counted before the asynchronous
                // deactivation. EmployeeModified is its completion callback.
                LockEmployeeEdit();
                ExpectedAdminEvents++;

                AdminCallBacks.EmployeeModified_DeactivateEmployees (SelectedEmployeeIds, AdminCallBacks.EmployeeModified,
                                                                     AdminSessionId, AdminSessionToken);
            }
        }

        /// <summary>
        /// Creates an employee filled with sample values and then saves at once by calling the save
        /// handler.
        /// </summary>
        private void EmployeeOnNewUserClick (Object sender, RoutedEventArgs RoutedEventArgs)
        {
            //
            // Keep some minimal variety in the surname so the random searches around the system
            // can involve more than one person.
            //
            switch (new Random().Next (3))
            {
                case 0:
                    LastNameBox.Text = "Jones";
                    break;

                case 1:
                    LastNameBox.Text = "Smith";
                    break;

                default:
                    LastNameBox.Text = "Wynne";
                    break;
            }

            InitialBox.Text = "S.";

            FirstNameBox.Text = "Oscar";

            TitleBox.Text = "Mail Man";

            // A fresh Random gives a non-negative Int32, written as decimal text, as the employee
            // number.
            EmployeeNumberBox.Text = Convert.ToString (new Random().Next());

            // The user name is built from CurrentInfo.Id, meaning whichever record CurrentInfo
            // currently holds.
            UserNameBox.Text = GetEmployeeLastFirstFrom (CurrentInfo.Id);

            EmployeeLastName.Visibility = System.Windows.Visibility.Visible;
            UserNameBox.Visibility = System.Windows.Visibility.Hidden;

            // Email, phone, carrier and fingerprint values are cleared in both CurrentInfo and
            // their controls, so the stored state and the screen agree before saving.
            CurrentInfo.EmailAddress = String.Empty;
            EmailBox.Text = String.Empty;

            CurrentInfo.TextAddressNumber = String.Empty;
            CellPhoneBox.Text = String.Empty;

            CurrentInfo.CarrierString = CarrierStringOptions.None;
            SetSelectedCarrierComboBoxItem();

            CurrentInfo.FingerprintStatus = FingerprintStatusStrings.MissingFingerprints;
            EmployeeFingerprintStatus.Text = FingerprintStatusStrings.MissingFingerprints;

            // Setting the placeholder zone and then calling UpdateEmployeeZoneButtons updates the
            // zone buttons for the empty zone straight away.
            EmployeeZoneCombobox.SelectedItem = PleaseSelectString;
            UpdateEmployeeZoneButtons();


            FaceEnrolled.IsChecked = false;

            // The change flag is set before the save below.
            SetEmployeeConfigurationChanged();
            // Saving is invoked directly with null arguments, which the save handler does not
            // read.
            EmployeeOnSaveChangesClick (null, null);
        }

        private void EmployeeOnUpdateBadgeClick (Object sender, RoutedEventArgs RoutedEventArgs)
        {
            // Nothing is sent while CurrentInfo.Id is UInt64.MaxValue.
            if (CurrentInfo.Id != UInt64.MaxValue)
            {
                ExpectedAdminEvents++;
                // The badge number is set to UInt64.MaxValue before the enrollment task is started
                // for this employee.
                CurrentInfo.BadgeNumber = UInt64.MaxValue;
                DeviceBusyWindow.Visibility = System.Windows.Visibility.Visible;
                // The current employee object goes with the request, and the busy overlay stays up
                // while it runs.
                AdminCallBacks.ButtonPress_EnrollTask (CurrentInfo.Id, CurrentInfo, AdminCallBacks.EnrollTaskCompleted,
                                                       AdminSessionId, AdminSessionToken, false);
            }
        }

        private void EmployeeOnResetFingerprintClick (Object sender, RoutedEventArgs RoutedEventArgs)
        {
            if (ShowMessageBox (MessageStrings.ResetBadgeMessage, MessageStrings.ResetFingerprintsTitle, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                // Resets the fingerprint badge only after the user answers Yes.
                AdminCallBacks.ResetFingerprintBadge();
            }
        }

        private void EmployeeOnPasswordEdit (Object sender, RoutedEventArgs E)
        {
            // Wired to the first password box only. Editing it clears the second box, so the
            // confirmation has to be typed again.
            AdminPasswordBox2.Password = String.Empty;
        }

        private void EmployeeOnRemoveBadgeClick (Object sender, RoutedEventArgs RoutedEventArgs)
        {
            if (ShowMessageBox (MessageStrings.RemoveBadgeMessage, MessageStrings.RemoveBadgeTitle, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                // After confirmation, the badge is removed only when CurrentInfo.Id is not
                // UInt64.MaxValue.
                if (CurrentInfo.Id != UInt64.MaxValue)
                {
                    AdminCallBacks.RemoveBadge (CurrentInfo.Id);
                }
            }
        }

        private void EmployeeOnZoneChanged (Object sender, SelectionChangedEventArgs RoutedEventArgs)
        {
            UpdateEmployeeZoneButtons();
        }

        private void EmployeeOnZoneClearClick (Object sender, RoutedEventArgs RoutedEventArgs)
        {
            EmployeeZoneCombobox.SelectedItem = PleaseSelectString;
        }

        #region EmployeeConfigurationDynamicUiComponentHelpers

        private void EmployeeOnResetPhotoClick (Object sender, RoutedEventArgs RoutedEventArgs)
        {
            // Resetting saves the photo edits, flags the change and then reloads the photo for
            // CurrentEmployeeEditId.
            SaveEmployeePhotoEdits();
            SetEmployeeConfigurationChanged();
            PopulateEmployeePhoto (CurrentEmployeeEditId);
        }

        #endregion

        #region CommandButtonHelpers

        private void EmployeeOnSaveChangesClick (Object sender, RoutedEventArgs RoutedEventArgs)
        {
            // Info is saved before the photo. A new ConfigForEditing built from CurrentInfo then
            // becomes the baseline, and the same id is reselected.
            SaveEmployeeInfoEdits();
            SaveEmployeePhotoEdits();
            CurrentConfigBeingEdited = new ConfigForEditing(CurrentInfo);
            EmployeesListBox.SelectedItem = CurrentConfigBeingEdited.EditedEmployee.Id;
        }

        private void EmployeeOnClearChangesClick (Object sender, RoutedEventArgs RoutedEventArgs)
        {
            // Reloads the employee from its unedited copy, which discards the edits, and reselects
            // that id.
            SelectEmployeeById (CurrentConfigBeingEdited.EmployeeToEdit.Id);
            EmployeesListBox.SelectedItem = CurrentConfigBeingEdited.EmployeeToEdit.Id;
        }

        #endregion
    }
}
