/*
 * Runs the device tab of the admin window. It handles list selection, editing through an edit
 * copy, saving to the service, and live online status. A list selection first passes through
 * DeviceAreEditsResolved. That may prompt the user and then either save (DeviceSaveChanges, then
 * DeviceSendUpdateToService) or discard (DeviceClearChanges).
 * DeviceUpdateDisplayForSelectionChanged then shows the new device through a fresh edit copy.
 * Field edits go to SelectedDeviceEditCopy, and relationship edits set
 * SelectedDeviceRelationshipsEdited; both count as unsaved work. The tab's collection views are
 * built lazily on the first page visit, and online updates arriving from the service are applied
 * under mSerialNumbersOnlineLock.
 */
using DranoRio.DisplayClasses;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using AlriTra.Common;
using AtcDataContracts;
using Common.Resources;
using System.Windows.Data;
using System.Windows.Input;
using System.Data.SqlClient;
using Microsoft.Practices.Composite.Events;
using ATC_Admin.BusinessClasses;

namespace ATC_Admin
{
    public partial class MainWindow : Window, INotifyPropertyChanged
    {

        #region event handlers

        /// <summary>
        /// When edits are unresolved, the list box is put back on the previously selected item.
        /// That assignment raises this handler again, so mDevicePreviousNavigationWasCancelled is
        /// set first to let that second call return at once. Example: the user is on device A with
        /// unsaved edits, clicks B and answers Cancel. The box is set back to A, and the resulting
        /// event for A is swallowed instead of prompting again.
        /// </summary>
        private void DeviceOnListboxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            try
            {
                // The flag is consumed by exactly one re-entrant event, then cleared so the next
                // real user navigation is checked normally.
                if (mDevicePreviousNavigationWasCancelled)
                {
                    mDevicePreviousNavigationWasCancelled = false;
                    return;
                }

                // False means the user cancelled the prompt or chose Yes but the save failed
                // validation or the service call.
                if (!DeviceAreEditsResolved())
                {
                    mDevicePreviousNavigationWasCancelled = true;
                    var box = e.Source as ListBox;
                    // RemovedItems holds the item that was selected before this change; with
                    // nothing removed there was no prior selection to go back to.
                    if (e.RemovedItems != null && e.RemovedItems.Count > 0)
                    {
                        //Revert box navigation
                        box.SelectedItem = e.RemovedItems[0];
                    }
                    else
                    {
                        // Clearing the new selection also raises one more SelectionChanged, which
                        // the flag set above absorbs.
                        box.SelectedItem = null;
                    }
                    return;
                }

                // An empty AddedItems, such as a cleared selection, leaves selection null and
                // makes the detail area clear itself.
                DeviceDisplay selection = null;
                if (e != null && e.AddedItems != null && e.AddedItems.Count > 0)
                {
                    selection = (DeviceDisplay)e.AddedItems[0];
                }

                DeviceUpdateDisplayForSelectionChanged(selection);
            }
            catch (Exception error)
            {
                // Any exception is logged and reported with a generic message so it does not
                // escape the WPF event dispatch.
                Log.Write(Log.Type.Error, "OnBoxListboxSelectionChanged failed: {0}", error);
                MessageBox.Show(GUIStrings.UnhandledError);
            }

        }

        /// <summary>
        /// SelectionChanged is a bubbling routed event, so a tab switch inside the device page is
        /// marked handled here and does not reach ancestor handlers for the same event.
        /// </summary>
        private void DeviceOnTabControlSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.Source is TabControl)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// The device list's filter is re-run only while the device page is showing.
        /// </summary>
        private void DeviceOnFilterTextChanged(object sender, TextChangedEventArgs e)
        {
            if (DevicePage.IsSelected)
            {
                DevicesListView.Refresh();
            }
        }

        /// <summary>
        /// Group membership edits mark the relationships dirty, which DeviceAreEditsResolved and
        /// the save path treat like a field change.
        /// </summary>
        private void DeviceOnGroupRelationshipEdit(object sender, EventArgs e)
        {
            SelectedDeviceRelationshipsEdited = true;
        }
        /// <summary>
        /// Location permission edits use the same dirty flag as group edits.
        /// </summary>
        private void DeviceOnLocationPermissionsEdit(object sender, EventArgs e)
        {
            SelectedDeviceRelationshipsEdited = true;
        }

        /// <summary>
        /// mDeviceIgnoreSelectionChanged is true while DeviceUpdateDisplayForSelectionChanged runs,
        /// so profile combo boxes being filled for a new device do not count as user edits.
        /// </summary>
        private void DeviceOnEmployeeProfileRelationshipEdit(object sender, SelectionChangedEventArgs e)
        {
            //First fire on page load, subsequent on profile change
            if (!mDeviceIgnoreSelectionChanged && e.AddedItems.Count > 0)
            {
                ComboBox profileList = (ComboBox)sender;
                // ContainerFromElement climbs from the combo box to its DataGridRow; it yields
                // null when the combo box is not inside a generated row, and then nothing is
                // recorded.
                DataGridRow row = (DataGridRow)BoxesPageEmployeesGrid.ContainerFromElement(profileList); //ComboBox is contained in parent dataGridRow
                if (row != null)
                {
                    int rowIndex = row.GetIndex();
                    // The row index maps straight into the grid's Items, giving the employee whose
                    // profile combo box changed.
                    EmployeeDisplay employee = (EmployeeDisplay)BoxesPageEmployeesGrid.Items[rowIndex];     //Get associated employee

                    // A reference comparison, so picking the profile already assigned leaves the
                    // dirty flag untouched.
                    if (employee.SelectedDeviceProfile != (ProfileDisplay)e.AddedItems[0])                  //Mark changes only if selection actually changed
                    {
                        SelectedDeviceRelationshipsEdited = true;
                        employee.SelectedDeviceProfile = (ProfileDisplay)e.AddedItems[0];
                    }
                }
            }
        }

        /// <summary>
        /// An empty AddedItems, a non-employee item or no edit copy leaves the edit copy alone;
        /// otherwise the choice is written only when the reference differs.
        /// </summary>
        private void DeviceOnResponsibleEmployeeSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count == 0)
            {
                return;
            }
            EmployeeDisplay employee = e.AddedItems[0] as EmployeeDisplay;
            if (employee == null || SelectedDeviceEditCopy == null)
            {
                return;
            }
            if (SelectedDeviceEditCopy.ResponsibleEmployee != employee)
            {
                SelectedDeviceEditCopy.ResponsibleEmployee = employee;
            }
        }

        /// <summary>
        /// Only the edit copy loses its responsible employee; the change is kept or dropped with
        /// the rest of the edits on save or discard.
        /// </summary>
        private void DeviceOnResponsibleEmployeeClearClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            if (SelectedDeviceEditCopy != null)
            {
                SelectedDeviceEditCopy.ResponsibleEmployee = null;
            }
        }

        /// <summary>
        /// Same pattern as the responsible employee handler, writing the chosen zone into the edit
        /// copy only when it differs.
        /// </summary>
        private void DeviceOnZoneChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count == 0)
            {
                return;
            }
            ZoneDisplay zone = e.AddedItems[0] as ZoneDisplay;
            if (zone == null || SelectedDeviceEditCopy == null)
            {
                return;
            }
            if (SelectedDeviceEditCopy.Zone != zone)
            {
                SelectedDeviceEditCopy.Zone = zone;
            }
        }

        /// <summary>
        /// Clears the zone on the edit copy only; nothing is sent until a save.
        /// </summary>
        private void DeviceOnZoneClearClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            if (SelectedDeviceEditCopy != null)
            {
                SelectedDeviceEditCopy.Zone = null;
            }
        }

        /// <summary>
        /// Both AddedItems and RemovedItems must be non-empty, so a selection that replaces
        /// nothing, such as the first one after the combo box is filled, is not written into the
        /// config.
        /// </summary>
        private void DeviceOnLocalFileServerSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count == 0 || e.RemovedItems.Count == 0)
            {
                return;
            }
            LocalFileServerDisplay server = e.AddedItems[0] as LocalFileServerDisplay;
            // The edit copy's Config can be null, in which case the server choice is dropped.
            if (server == null || SelectedDeviceEditCopy == null || SelectedDeviceEditCopy.Config == null)
            {
                return;
            }
            if (SelectedDeviceEditCopy.Config.LocalFileServer != server)
            {
                SelectedDeviceEditCopy.Config.LocalFileServer = server;
            }

        }

        /// <summary>
        /// A null due date on the edit copy stands for no inspection date once saved.
        /// </summary>
        private void DeviceOnAuditDateClearClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            if (SelectedDeviceEditCopy != null)
            {
                SelectedDeviceEditCopy.DeviceInspectionDueDate = null;
            }

        }

        #region inherit config

        /// <summary>
        /// Writes the chosen group into the edit copy's InheritedConfigGroup when the selection is
        /// a group and differs from the current one.
        /// </summary>
        private void DeviceOnInheritConfigSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count == 0)
            {
                return;
            }
            GroupDisplay group = e.AddedItems[0] as GroupDisplay;
            if (group == null || SelectedDeviceEditCopy == null)
            {
                return;
            }
            if (SelectedDeviceEditCopy.InheritedConfigGroup != group)
            {
                SelectedDeviceEditCopy.InheritedConfigGroup = group;
            }
        }

        //Toggle checkbox and clear selection for taking direct control of config for this box
        private void DeviceOnInheritConfigClick(object sender, EventArgs e)
        {
            // Checking the box with no groups in DeviceInheritConfigGroupsListView shows a message
            // and unchecks it again. Checking it otherwise preselects the first group. Unchecking
            // removes the inherited group from the edit copy.
            CheckBox checkbox = sender as CheckBox;
            if (checkbox.IsChecked == true)
            {
                if (DeviceInheritConfigGroupsListView.IsEmpty)
                {
                    MessageBox.Show(GUIStrings.InheritanceNoValidGroups);
                    checkbox.IsChecked = false;
                    return;
                }

                // Index 0 is the first entry of the combo box, so checking the box always starts
                // with a concrete group rather than no selection.
                InheritConfigFromComboBox.SelectedIndex = 0;
                return;
            }

            SelectedDeviceEditCopy.InheritedConfigGroup = null;
        }

        /// <summary>
        /// Re-running DeviceInheritGroupFilter each time the drop-down opens makes the list match
        /// the current state of the groups.
        /// </summary>
        private void DeviceInheritConfigDropDownOpened(object sender, EventArgs e)
        {
            DeviceInheritConfigGroupsListView.Refresh();
        }

        #endregion inherit config

        #endregion event handlers

        #region save/clear

        /// <summary>
        /// The checks run in a fixed order: trim, control validation, inheritance choice, duplicate
        /// name, duplicate id, the location warning, then the service call. The method stops with
        /// false at the first failure after showing a message, and DeviceAreEditsResolved takes
        /// false as a reason to cancel navigation. Trimming comes first so that a name like "Dock 1
        /// " is compared as "Dock 1" in the duplicate checks.
        /// </summary>
        private bool DeviceSaveChanges()
        {
            //Trim
            ExtensionMethods.TrimAllStringProperties(SelectedDeviceEditCopy);

            //Step 0: Validation
            if (DeviceAnyValidationErrors())
            {
                // Only the first error found among the validated controls is shown.
                MessageBox.Show(DeviceGetValidationErrors());
                return false;
            }

            //Step 1: Prereqs
            if (InheritConfigFromComboBox.Visibility == Visibility.Visible && InheritConfigFromComboBox.SelectedItem == null)
            {
                // A visible inheritance combo box with no selection means inheritance is on but no
                // group was picked.
                MessageBox.Show(GUIStrings.InheritancePleaseSelectGroup);
                return false;
            }

            //Check name
            DeviceDisplay duplicateNameBox = mMediator.DevicesInSystemDisplay.FirstOrDefault(dev => dev.Name.Equals(SelectedDeviceEditCopy.Name, StringComparison.OrdinalIgnoreCase)
                                                                              && !dev.SerialNumber.Equals(SelectedDeviceEditCopy.SerialNumber, StringComparison.OrdinalIgnoreCase));
            // Another device is a duplicate when its name matches case-insensitively but its
            // serial number differs; the serial number marks the device itself, so its own entry
            // is skipped. Example: edit copy "Dock A" with serial S1 and an existing "dock a" with
            // S2 is rejected; an existing "Dock A" with S1 is the same device and passes.
            if (duplicateNameBox != null)
            {
                MessageBox.Show($"{GUIStrings.DuplicateBoxName} - {duplicateNameBox.DeviceId}/{duplicateNameBox.SerialNumber}");
                return false;
            }

            //Check id
            DeviceDisplay duplicateIdBox = mMediator.DevicesInSystemDisplay.FirstOrDefault(dev => dev.DeviceId.Equals(SelectedDeviceEditCopy.DeviceId, StringComparison.OrdinalIgnoreCase)
                                                                             && !dev.SerialNumber.Equals(SelectedDeviceEditCopy.SerialNumber, StringComparison.OrdinalIgnoreCase));
            // Same rule as the name check, applied to DeviceId.
            if (duplicateIdBox != null)
            {
                MessageBox.Show($"{GUIStrings.DuplicateBoxID} - {duplicateIdBox.Name}/{duplicateIdBox.SerialNumber}");
                return false;
            }

            //Warning prompt if any locations were restricted that were issued tools by this box
            var restrictedLocs = mMediator.ParentLocationsInSystemDisplay.Where(l => l.DeviceIsAssignedFreeze && !l.IsAssignedToSelectedDevice).ToList();
            // These are locations whose DeviceIsAssignedFreeze is set but that are no longer
            // assigned to this device after the user's edits.
            if (restrictedLocs.Count > 0)
            {
                // The mediator counts how many of those locations have tools issued from
                // SelectedDevice, the saved device rather than the edit copy; only a non-zero
                // count triggers the prompt.
                int locationCount = mMediator.LocationsIssuedToolsFromDeviceCount(restrictedLocs, SelectedDevice);
                if (locationCount > 0)
                {
                    // Example: 3 restricted locations of which 1 has issued tools formats the
                    // message with 3 and 1.
                    string message = string.Format(GUIStrings.LocationsRemovedWithIssuedTools, restrictedLocs.Count, locationCount);
                    // Any answer other than Yes, including closing the box, abandons the save.
                    if (MessageBoxResult.Yes != MessageBox.Show(message, GUIStrings.Warning, MessageBoxButton.YesNo, MessageBoxImage.Question))
                    {
                        Log.Write("Save cancelled by user after LocationsIssuedToolsFromDeviceCount Are You Sure prompt");
                        return false;
                    }
                }
            }

            //Step 3: Ok, we're alright
            if (DeviceSendUpdateToService())
            {
                return true;
            }
            MessageBox.Show(GUIStrings.FailedToSaveChanges);
            return false;
        }

        /// <summary>
        /// A new device that was never saved has no original to go back to, so the display is
        /// cleared. Otherwise a fresh edit copy is built from SelectedDevice, which drops the
        /// edits.
        /// </summary>
        private void DeviceClearChanges()
        {
            if (AddingNewDevice)
            {
                AddingNewDevice = false;
                DeviceUpdateDisplayForSelectionChanged(null);
            }
            else
            {
                DeviceUpdateDisplayForSelectionChanged(SelectedDevice);
            }
        }

        #endregion save/clear

        private bool DeviceSendUpdateToService()
        {
            // The wait indicator is switched on here and switched off before the method returns on
            // both the success and failure paths.
            PleaseWaitRequest(true, GUIStrings.UpdatingBox);

            //Provide the Id of the current employee to record edit info
            int currentId = mMediator.EmployeeCurrent.EmployeeCurrent.Id;

            // The payload carries the device fields without relationships plus three relationship
            // lists built from the mediator collections' per-device flags. Employees left on
            // NoAccessProfile and deactivated employees, groups or locations are not sent.
            WcfDeviceUpdateData updatedDevice = new WcfDeviceUpdateData()
            {
                Device = SelectedDeviceEditCopy.ToWcfNoRelationships(),
                BoxEmployeeProfiles = mMediator.EmployeesInSystemDisplay
                                        .Where(emp => !emp.Deactivated
                                            && emp.SelectedDeviceProfile != DefaultProfile.NoAccessProfile)
                                        .Select(emp => emp.SelectedProfileToWcf()).ToArray(),
                GroupIds = mMediator.GroupsInSystemDisplay
                                        .Where(grp => grp.IsSelectedDeviceMember && !grp.Deactivated)
                                        .Select(grp => grp.Id).ToArray(),
                LocationIds = mMediator.ParentLocationsInSystemDisplay
                                        .Where(loc => loc.IsAssignedToSelectedDevice && !loc.Deactivated)
                                        .Select(loc => loc.Id).ToArray()
            };

            bool success = mMediator.mAdminUpdater.UpdateDeviceToService(updatedDevice, currentId);
            if (success)
            {
                // Clearing both dirty flags lets DeviceAreEditsResolved pass without prompting on
                // the next navigation.
                SelectedDeviceEditCopy.IsChanged = false;
                SelectedDeviceRelationshipsEdited = false;

                // The service has already received the full lists, but the copy handed to the
                // mediator has all relationships emptied for a deactivated device.
                if (updatedDevice.Device.Deactivated)
                {
                    updatedDevice.BoxEmployeeProfiles = new WcfEmployeeProfiles[0];
                    updatedDevice.GroupIds = new int[0];
                    updatedDevice.LocationIds = new int[0];
                }

                // The mediator receives the update so shared display data and other listening
                // pages reflect the save.
                mMediator.DeviceUpdated(updatedDevice);
            }
            else
            {
                Log.Write(Log.Type.Error, "Failed to update device to service");
                MessageBox.Show(GUIStrings.FailedToSaveChanges);
            }

            PleaseWaitRequest(false, GUIStrings.UpdatingBox);
            return success;
        }

        /// <summary>
        /// The first visit builds every view the tab needs and fulfils any pending selection. Each
        /// later visit only refreshes views when mDeviceTabDeferRefresh has been set.
        /// </summary>
        private void DeviceOnPageSelected()
        {
            Log.Write("Page Selected");
            // Views are built once. Each one other than the device list comes from its own
            // CollectionViewSource, so its sort and filter do not affect other views over the same
            // mediator collections.
            if (mFirstTimeDeviceTab)
            {
                mFirstTimeDeviceTab = false;

                //One time pending data request setup
                DeviceLogsPendingRequest = new SystemLogRequest(mMediator);

                DevicesListViewInitialize();

                DeviceGroupsListView = new CollectionViewSource { Source = mMediator.GroupsInSystemDisplay }.View;
                DeviceGroupsListView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));

                DeviceEmployeesListView = new CollectionViewSource { Source = mMediator.EmployeesInSystemDisplay }.View;
                DeviceEmployeesListView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
                DeviceEmployeesListView.Filter = ActiveEmployeesFilter;

                // Starts the tab with no device selected until a pending or user selection
                // arrives.
                DevicesListBox.SelectedItem = null;

                // A second employee view over the same collection is needed because the
                // responsible employee list uses a different filter from the access list.
                DeviceResponsibleEmployeesListView = new CollectionViewSource { Source = mMediator.EmployeesInSystemDisplay }.View;
                DeviceResponsibleEmployeesListView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
                DeviceResponsibleEmployeesListView.Filter = DeviceTabResponsibleEmployeesFilter;

                DeviceLocationsListView = new CollectionViewSource { Source = mMediator.ParentLocationsInSystemDisplay }.View;
                DeviceLocationsListView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));

                // Notifications are sorted by NotificationSource rather than Name.
                DeviceNotificationsList = new CollectionViewSource { Source = mMediator.NotificationsInSystemDisplay }.View;
                DeviceNotificationsList.Filter = DeviceTabNotificationsFilter;
                DeviceNotificationsList.SortDescriptions.Add(new SortDescription("NotificationSource", ListSortDirection.Ascending));

                DeviceInheritConfigGroupsListView = new CollectionViewSource { Source = mMediator.GroupsInSystemDisplay }.View;
                DeviceInheritConfigGroupsListView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
                DeviceInheritConfigGroupsListView.Filter = DeviceInheritGroupFilter;

                DeviceZonesView = new CollectionViewSource { Source = mMediator.ZonesInSystemDisplay }.View;
                DeviceZonesView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));

                // Attempt to fulfill pending selection
                if (mPendingSelectedDevice != null)
                {
                    //Note: This set might fail with expected invalid operation exception
                    DevicesListBox.SelectedItem = mPendingSelectedDevice;
                }
            }

            // The views are refreshed once on entry when a refresh was deferred while the page was
            // hidden.
            if (mDeviceTabDeferRefresh)
            {
                mDeviceTabDeferRefresh = false;
                DevicesListView.Refresh();
                DeviceGroupsListView.Refresh();
                DeviceEmployeesListView.Refresh();
                DeviceLocationsListView.Refresh();
                DeviceResponsibleEmployeesListView.Refresh();
                DeviceZonesView.Refresh();
            }
        }

        /// <summary>
        /// The controls listed here are the only ones checked by DeviceAnyValidationErrors and
        /// DeviceGetValidationErrors. The list is created once, on the first page visit.
        /// </summary>
        private void DevicesListViewInitialize()
        {
            if (mDeviceValidationItemList == null)
            {
                mDeviceValidationItemList = new List<DependencyObject>()
                {
                    DeviceNameTextBox, DeviceIdTextBox, DeviceAutoLogoutTimeBox, DeviceImageQualityBox, DeviceDrawerTimerBox
                };
            }
            // GetDefaultView returns the view WPF shares with every binding to this collection's
            // default view, so its filter and sort apply to all of them.
            DevicesListView = CollectionViewSource.GetDefaultView(mMediator.DevicesInSystemDisplay);
            DevicesListView.Filter = DevicesListViewFilter;
            DevicesListView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
        }

        /// <summary>
        /// Runs after each new selection and passes the groups, employees, locations and
        /// notifications views to RefreshIfViewIsAltSorted.
        /// </summary>
        private void DeviceRefreshAltSortedViews()
        {
            RefreshIfViewIsAltSorted(DeviceGroupsListView);
            RefreshIfViewIsAltSorted(DeviceEmployeesListView);
            RefreshIfViewIsAltSorted(DeviceLocationsListView);
            RefreshIfViewIsAltSorted(DeviceNotificationsList);
        }

        /// <summary>
        /// Returns true when there is no edit copy or nothing to resolve. A new unsaved device or a
        /// control validation error also counts as unresolved, alongside field and relationship
        /// edits. Yes saves, returning false if the save fails; No discards; Cancel returns false.
        /// </summary>
        private bool DeviceAreEditsResolved()
        {
            if (SelectedDeviceEditCopy != null)
            {
                //Changes exist?
                if (SelectedDeviceEditCopy.IsChanged || SelectedDeviceRelationshipsEdited || AddingNewDevice || DeviceAnyValidationErrors())
                {
                    switch (MessageBox.Show(GUIStrings.SaveChangesPrompt, "", MessageBoxButton.YesNoCancel))
                    {
                        case MessageBoxResult.Yes:
                            if (!DeviceSaveChanges())
                            {
                                return false;  //Trying to navigate while updating - cancel
                            }
                            break;
                        case MessageBoxResult.No:
                            DeviceClearChanges();
                            break;
                        // Closing a YesNoCancel box returns Cancel, so dismissing the prompt also
                        // blocks navigation.
                        default:
                            return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Stops at the first control reporting a WPF validation error.
        /// </summary>
        private bool DeviceAnyValidationErrors()
        {
            foreach (var item in mDeviceValidationItemList)
            {
                if (Validation.GetHasError(item))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the first error's content from the first invalid control, or an empty string
        /// when none has errors.
        /// </summary>
        private string DeviceGetValidationErrors()
        {
            foreach (var item in mDeviceValidationItemList)
            {
                var errors = Validation.GetErrors(item);
                if (errors.Count > 0)
                {
                    return (string)errors[0].ErrorContent;
                }
            }
            return string.Empty;
        }

        /// <summary>Change of selection to handle update of all display info or clear for null selection</summary>
        /// <param name="selection">null to clear selection, not null to display selected</param>
        private void DeviceUpdateDisplayForSelectionChanged(DeviceDisplay selection)
        {
            // The flag stays on until the end of this method so combo boxes rebinding to the new
            // device do not mark edits.
            mDeviceIgnoreSelectionChanged = true;

            //Clear edits on last selection since we will discard changes
            SelectedDevice?.DoneWithEdits();

            if (selection != null)
            {
                //Set selection and edits on new selection
                SelectedDevice = selection;
                // Controls edit this copy, while SelectedDevice keeps the saved values until a
                // save or discard decides what happens to the edits.
                SelectedDeviceEditCopy = (DeviceDisplay)selection.GetEditCopy();
                SelectedDeviceRelationshipsEdited = false;

                //Update mediator for listening pages update
                mMediator.ChangeSelectedDevice(SelectedDevice);

                //Prompt pages update
                DeviceSelected = true;
                // These views are null until the first page visit builds them, so a selection made
                // before that skips the refresh.
                if (DeviceInheritConfigGroupsListView != null)
                {
                    DeviceInheritConfigGroupsListView.Refresh();
                }

                if (DeviceResponsibleEmployeesListView != null)
                {
                    DeviceResponsibleEmployeesListView.Refresh();
                }

                DeviceRefreshAltSortedViews();

            }
            else
            {
                //Clear selection
                SelectedDevice?.DoneWithEdits();
                // Clearing the device, its edit copy and the dirty flag leaves
                // DeviceAreEditsResolved nothing to resolve.
                SelectedDevice = null;
                SelectedDeviceEditCopy = null;
                SelectedDeviceRelationshipsEdited = false;

                //Prompt pages update
                DeviceSelected = false;
            }

            // Selection-changed handlers for the new device's combo boxes take effect again from
            // here.
            mDeviceIgnoreSelectionChanged = false;
        }

        //Based on the service telling us the online systems the serial numbers will be compared to know which
        //are and are not online.  Then we fire RefreshAllDevicesOnlineViews to prompt the pages to update
        private void OnBoxesOnlineUpdated(string[] serialNumbersOnline)
        {

            // Since this method is triggered fairly often by service I added this lock to allow only one online update to happen at a
            // time and the additional code queueing the call back on the main thread blocking futher updates until the current update is
            // done will allow for sequential results instead of trying to run in parallel and possible have threads end up in a different order than they were started
            // but final results will all be fine by just allowing sequential updates
            lock (mSerialNumbersOnlineLock)
            {
                // The lock makes callbacks run one at a time, so a later serial list is never
                // overwritten by an earlier one that finishes last.
                Log.Write(Log.Type.Info, "Service updated number of systems online");
                try
                {
                    // The latest list is stored even when the display is not ready, so it is kept
                    // for later use.
                    mSerialNumbersOnline = serialNumbersOnline;


                    //Ignore updates unless actual display is ready
                    if (!mMediator.mQueueCallback && mMediator.DevicesInSystemDisplay.Count > 0)
                    {

                        // Sets the device.Online property based on what is passed in as serialNumbersOnline
                        RefreshDeviceDisplayOnlineStatuses(serialNumbersOnline);

                        // Refreshes the list views for properties being bound on the GUI
                        RefreshAllDevicesOnlineViews();
                    }
                }
                catch (Exception e)
                {
                    // Exceptions are logged and swallowed so a bad update does not escape the
                    // service callback.
                    Log.Write(e);
                }
            }
        }

        /// <summary>
        /// Marks each device Online when its serial number appears in the given list, ignoring
        /// case. Monitor locks are re-entrant, so calling this from OnBoxesOnlineUpdated while that
        /// method holds the same lock does not deadlock.
        /// </summary>
        public void RefreshDeviceDisplayOnlineStatuses(string[] serialNumbersOnline)
        {
            // This is needed since this method is being called by the service callback, which is on a different thread
            try
            {
                lock (mSerialNumbersOnlineLock)
                {
                    // There was a null reference exception 10+ times over the last week on modifiedData.Online in RefreshAllDevicesOnlineViews
                    // so I am just checking this here to make sure it is not null
                    if (mSerialNumbersOnline == null)
                    {
                        mSerialNumbersOnline = new string[0];
                    }
                    foreach (var device in mMediator.DevicesInSystemDisplay)
                    {
                        var deliveryBox = device;
                        // Example: a list of ["ab12"] marks a device with serial "AB12" online and
                        // every other device offline. The list is scanned once per device.
                        deliveryBox.Online = serialNumbersOnline.Any(sn => sn.Equals(deliveryBox.SerialNumber, StringComparison.OrdinalIgnoreCase));
                    }
                }
            }
            catch (Exception e)
            {
                Log.Write(e);
                return;
            }
        }

        /// <summary>
        /// Clears the filter text first, so text filtering cannot hide the target. It then selects
        /// the device only if DevicesListViewFilter still accepts it, and stores it as pending when
        /// the tab has never been shown.
        /// </summary>
        private void DevicesJumpToSelectedDevice(DeviceDisplay device)
        {
            if (device != null)
            {
                BoxFilterBox.Text = string.Empty;   //Clear any unintended filtering
                if (DevicesListViewFilter(device))   //Passes filter - Assert listbox filters
                {
                    if (mFirstTimeDeviceTab)
                    {
                        mPendingSelectedDevice = device;
                    }
                    else
                    {
                        DevicesListBox.SelectedItem = device;
                    }
                    // Switches to the device page once the selection or pending selection is set.
                    DevicePage.IsSelected = true;
                }
            }
        }

        /// <summary>
        /// Marks the double-click handled. Clicks outside a row, where ContainerFromElement finds
        /// no DataGridRow, are ignored; otherwise the grid's selected device is opened on the
        /// device page.
        /// </summary>
        private void DeviceOnGridDoubleClick(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;

            if (e.OriginalSource != null)
            {
                DataGrid dg = (DataGrid)sender;
                DependencyObject dep = dg.ContainerFromElement(e.OriginalSource as DependencyObject);
                if (dep as DataGridRow == null)
                {
                    return;
                }
            }

            DataGrid grid = (DataGrid)sender;
            var gridList = (ICollectionView)grid.ItemsSource;
            DeviceDisplay device = (DeviceDisplay)grid.SelectedItem;
            if (device != null)
            {
                DevicesJumpToSelectedDevice(device);
            }
        }

        #region debug tools menu

        /// <summary>
        /// Needs a selected device with resolved edits, so the copy reflects saved values. It
        /// switches to the groups page and creates an unsaved group with id -1 carrying this
        /// device's config values and zone. GroupNew runs first; the device's location and employee
        /// profile assignments are then mirrored onto the group selection flags.
        /// </summary>
        private void DevicesOnCopyToGroupClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");

            if (SelectedDevice == null)
            {
                Log.Write("no device selected, cancel request");
                return;
            }

            if (!DeviceAreEditsResolved())
            {
                Log.Write("unsaved changes, cancel request");
                return;
            }


            GroupsPage.IsSelected = true;
            //Create new group
            //Match relationship with box (Employee, Group, Location access)
            GroupDisplay newGroup = new GroupDisplay(-1, false, "", new DeviceConfigDisplay(SelectedDevice.Config.AudioAlertLevel, SelectedDevice.Config.AuditImages, SelectedDevice.Config.InactivityTimeout, SelectedDevice.Config.InactivityTimeoutEnabled,
                                                                                            SelectedDevice.Config.DrawerOpenTimeout, SelectedDevice.Config.DrawerOpenTimeoutBehavior, SelectedDevice.Config.BoxAuditConfirmSettings, SelectedDevice.Config.CompleteOpens,
                                                                                            SelectedDevice.Config.DualAudit, SelectedDevice.Config.ImageQuality, SelectedDevice.Config.Language, SelectedDevice.Config.LocalFileServer,
                                                                                            SelectedDevice.Config.NotYourToolPrompt, SelectedDevice.Config.SecondLookKitVerify, SelectedDevice.Config.WorkOrderEntryEnabled,
                                                                                            SelectedDevice.Config.LogOutWarning), mMediator.EmployeeCurrent, true, SelectedDevice.Zone);
            GroupNew(newGroup);
            SelectedDevice.LocationsAssigned.ForEach(l => l.IsAssignedToSelectedGroup = true);
            SelectedDevice.EmployeeAccess.ForEach(emp => emp.Employee.SelectedGroupProfile = emp.Employee.SelectedDeviceProfile);
        }

        private void OnUnlockBoxServiceAccessClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");

            // The unlock is only requested while the device reports Online; failures are logged
            // and shown with a generic message.
            if (!SelectedDevice.Online)
            {
                MessageBox.Show("This function currently requires box to be online.");
                return;
            }

            try
            {
                mMediator.mAdminUpdater.ServiceAccessUnlock(SelectedDevice.SerialNumber);
            }
            catch (Exception error)
            {
                Log.Write(Log.Type.Error, "Failed: {0}", error);
                MessageBox.Show(GUIStrings.FailedToSaveChanges);
            }
        }

        private void DevicesSelectDestinationAndRequestFilesFromDevice()
        {
            // Nothing is requested when no destination directory is chosen.
            if (DeviceLogsPendingRequest.DirectorySelection())
            {
                // The target device must be set on the shared request object before Start.
                DeviceLogsPendingRequest.Device = SelectedDevice;
                // The first two request flags are off only for Tool_Crib hardware (no detection hardware), so those log
                // categories are not requested from that device type.
                DeviceLogsPendingRequest.Start(SelectedDevice.DeviceHardwareType != DeviceHardwareTypes.Tool_Crib,
                                                SelectedDevice.DeviceHardwareType != DeviceHardwareTypes.Tool_Crib,
                                                true, true, false, false);
            }
        }

        private void DevicesOnGetLogFilesClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            DevicesSelectDestinationAndRequestFilesFromDevice();
        }

        /// <summary>
        /// Nulls any date range left from an earlier request before reusing the shared request
        /// object through the same path as the log files command.
        /// </summary>
        private void DevicesOnGetCurrentLogFileClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            DeviceLogsPendingRequest.StartDate = null;
            DeviceLogsPendingRequest.EndDate = null;
            DevicesSelectDestinationAndRequestFilesFromDevice();
        }

        /// <summary>
        /// Cancels whatever request the shared DeviceLogsPendingRequest object is running.
        /// </summary>
        private void DevicesOnCancelGetLogFileClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            DeviceLogsPendingRequest.Cancel();
        }
        
        #endregion debug tools menu
    }

}
