/*
 * Handles the device page: list selection, deactivation, per-field clear buttons, log-file
 * retrieval, configuration inheritance and save and clear. DevicesListBox holds UInt64 device ids.
 * Selecting one refreshes the action buttons, images and edit fields for that id and clears the
 * dashboard device-grid selections. Requests that contact the service increase ExpectedAdminEvents
 * and pass AdminSessionId and AdminSessionToken to an AdminCallBacks method. Log requests keep the
 * returned cancellation source in DeviceLogFileCts so that the cancel button can stop them. The
 * inherit-from drop-down is rebuilt from the current device subset every time it opens.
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
        /// Loads the selected device into the edit pane. When the selection becomes empty, it shows
        /// the "selection required" message instead.
        /// </summary>
        private void DeviceOnListboxSelectionChanged (Object sender, SelectionChangedEventArgs RoutedEventArgs)
        {

            // A null SelectedItem also occurs when code clears the selection, and that too
            // produces the message.
            if (DevicesListBox.SelectedItem == null)
            {
                ShowMessageBox (MessageStrings.ListSelectionRequiredMessage, MessageStrings.EditRecordTitle, MessageBoxButton.OK, MessageBoxImage.Information);
            }
            else
            {
                // List items are boxed UInt64 ids, not device objects.
                var BoxId = (UInt64) DevicesListBox.SelectedItem;

                UpdateResponsibleEmployeeButtons();
                UpdateActiveDeviceGroupButtons();
                // Images are loaded before the fields are populated. The inherit combo and
                // active-configuration fields are set afterwards because they read what
                // PopulateInfoForDevice filled in.
                LoadBoxImages(BoxId);

                PopulateInfoForDevice (BoxId);

                SetSelectedInheritConfigComboBoxItem();
                UpdateActiveConfigurationFields();
            }

            // Clearing both dashboard device grids runs whether or not a device was selected.
            DashboardBoxesOnlineDataGrid.SelectedIndex = -1;
            DashboardBoxesOfflineDataGrid.SelectedIndex = -1;
        }

        private void DeviceOnDeactivateClick (Object sender, RoutedEventArgs RoutedEventArgs)
        {
            // Cast is deferred, so the ids are read from SelectedItems when the request enumerates
            // them, not here. This differs from the List copies taken by the log and copy-to-group
            // handlers.
            IEnumerable<UInt64> SelectedDeviceIds = DevicesListBox.SelectedItems.Cast<UInt64>();

            if (ShowMessageBox (MessageStrings.DeactivateBoxMessage, MessageStrings.DeactivateBoxMessageTitle, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                // Device editing is locked and one more awaited event is counted before the
                // asynchronous deactivation. DeviceModified is passed as its completion callback.
                LockDeviceEdit();
                ExpectedAdminEvents++;

                AdminCallBacks.BoxModified_DeactivateBoxes (SelectedDeviceIds, AdminCallBacks.DeviceModified,
                                                            AdminSessionId, AdminSessionToken);
            }
        }

        private void DeviceOnAuditDateClearClick (Object sender, RoutedEventArgs RoutedEventArgs)
        {
            // An empty string in CurrentInfo stands for no inspection date, matching the cleared
            // picker. The change is then flagged so that it can be saved.
            BoxInspectionDatePicker.SelectedDate = null;

            CurrentInfo.InspectionDate = String.Empty;
            SetBoxConfigurationChanged();
        }

        private void DeviceOnResponsibleEmployeeSelectionChanged (Object sender, SelectionChangedEventArgs RoutedEventArgs)
        {
            UpdateResponsibleEmployeeButtons();
        }

        private void DeviceOnResponsibleEmployeeClearClick (Object sender, RoutedEventArgs RoutedEventArgs)
        {
            // Selecting the PleaseSelectString placeholder raises SelectionChanged on this combo,
            // which reruns UpdateResponsibleEmployeeButtons through the wired handler.
            ResponsibleEmployeeCombobox.SelectedItem = PleaseSelectString;
        }

        private void DeviceOnZoneChanged (Object sender, SelectionChangedEventArgs RoutedEventArgs)
        {
            UpdateDeviceZoneButtons();
        }

        private void DeviceOnZoneClearClick (Object sender, RoutedEventArgs RoutedEventArgs)
        {
            // As with the responsible employee, choosing the placeholder fires
            // DeviceOnZoneChanged, which refreshes the zone buttons.
            BoxZoneCombobox.SelectedItem = PleaseSelectString;
        }

        private void DeviceOnInheritConfigClick (Object sender, RoutedEventArgs RoutedEventArgs)
        {
            // Only the enable state of the inherit combo changes here. The chosen source is stored
            // when the combo's selection changes.
            UpdateInheritConfigComboBoxEnableState();
        }

        private void DevicesOnGetLogFilesClick (Object sender, RoutedEventArgs RoutedEventArgs)
        {
            List<UInt64>                        SelectedDeviceIds = new List<UInt64>();

            //
            // Make a cached list of ids, in case the user keeps switching tabs. If this
            // was an IEnumerable<UInt64> and it got re-evaluated after the user switched
            // tabs, it might not work.
            //
            foreach (var Current in DevicesListBox.SelectedItems)
            {
                SelectedDeviceIds.Add ((UInt64) Current);
            }

            if (ShowMessageBox (MessageStrings.GetLogFileMessage, MessageStrings.LegalTitle, MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.Yes)
            {
                // The loading indicator stays visible until the cancel handler or other code hides
                // it.
                DeviceLogFilesAreLoading.Visibility = System.Windows.Visibility.Visible;
                ExpectedAdminEvents++;
                // Requests log files from every cached id, with 0 as the second argument. The
                // returned cancellation source replaces any earlier one held in DeviceLogFileCts.
                DeviceLogFileCts = AdminCallBacks.GetLogFilesFromUnits (SelectedDeviceIds, 0, AdminCallBacks.LogFileRetrieved,
                                                                        AdminSessionId, AdminSessionToken);
            }
        }

        private void DevicesOnGetCurrentLogFileClick (Object sender, RoutedEventArgs RoutedEventArgs)
        {
            List<UInt64>            SelectedDeviceIds = new List<UInt64>();

            //
            // Make a cached list of ids, in case the user keeps switching tabs. If this
            // was an IEnumerable<UInt64> and it got re-evaluated after the user switched
            // tabs, it might not work.
            //
            foreach (var Current in DevicesListBox.SelectedItems)
            {
                SelectedDeviceIds.Add ((UInt64) Current);
            }

            if (ShowMessageBox (MessageStrings.GetCurrentLogFileMessage, MessageStrings.LegalTitle, MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.Yes)
            {
                DeviceLogFilesAreLoading.Visibility = System.Windows.Visibility.Visible;

                ExpectedAdminEvents++;
                // Same flow as the full log request, but through GetCurrentLogFilesFromUnits with
                // no second argument.
                DeviceLogFileCts = AdminCallBacks.GetCurrentLogFilesFromUnits (SelectedDeviceIds, AdminCallBacks.LogFileRetrieved,
                                                                               AdminSessionId, AdminSessionToken);
            }
        }

        private void DevicesOnCancelGetLogFileClick (Object sender, RoutedEventArgs RoutedEventArgs)
        {
            // No request may have been made yet, so the cancellation source is checked for null.
            if (DeviceLogFileCts != null)
            {
                DeviceLogFileCts.Cancel();
            }

            // The indicator is hidden even when there was nothing to cancel.
            DeviceLogFilesAreLoading.Visibility = System.Windows.Visibility.Hidden;
        }

        #region DeviceConfigurationDynamicUiComponentHelpers

        /// <summary>
        /// Rebinds the grids of the newly selected inner tab to the shared sublists. Tabs without a
        /// case keep their current bindings.
        /// </summary>
        private void DeviceOnTabControlSelectionChanged (Object sender, SelectionChangedEventArgs SelectionArgs)
        {
            DeviceMainTabControl.SelectedIndex = (Int32) DeviceMainTabControl.SelectedIndex;

            switch ((DeviceTabs) DeviceMainTabControl.SelectedIndex)
            {
                // On the Groups tab, the employees page, the boxes grid and the notifications grid
                // are all pointed at GroupListSublist.
                case DeviceTabs.Groups:
                    ActiveEmployeesPage.ItemsSource = GroupListSublist;
                    GroupsPageBoxesGrid.DataContext = GroupListSublist;
                    GroupPageNotificationsGrid.DataContext = GroupListSublist;
                    break;

                case DeviceTabs.Locations:
                    ActiveLocationsPage.ItemsSource = ParentLocationListSublist;
                    break;
            }
        }

        private void DeviceInheritConfigDropDownOpened (Object sender, EventArgs RoutedEventArgs)
        {
            UInt64                              SelectedDeviceId;

            // The shared FilteredDevices field is recomputed and then narrowed, so this also
            // changes what other users of that field see.
            FilteredDevices = GetListSubset (DevicesListBox, DeviceListSublist);

            // The unboxing needs a selected device. With no selection, the cast of null to UInt64
            // throws.
            SelectedDeviceId = (UInt64) DevicesListBox.SelectedItem;
            // The device being edited is excluded, so it cannot inherit from itself.
            FilteredDevices = FilteredDevices.Where (ExistingDevice => ExistingDevice.Id != SelectedDeviceId);

            // Only devices that are not themselves inheriting, marked NOT_INHERITING, are offered
            // as sources. A device can therefore inherit only from one that keeps its own
            // configuration.
            var DeviceToInheritItems = from PreviousDevice in FilteredDevices
                                       where PreviousDevice.InheritConfigSource == TALTENIA_CommonUtilities.Device.NOT_INHERITING
                                       select PreviousDevice;

            SortedObservableCollection<TALTENIA_CommonUtilities.Device> SourceItems = new SortedObservableCollection<TALTENIA_CommonUtilities.Device>();
            // Sources are added in Name order into a new SortedObservableCollection, which
            // replaces the combo's previous item list.
            foreach(var Item in DeviceToInheritItems.OrderBy (Device => Device.Name))
            {
                SourceItems.Add(Item);
            }
            InheritConfigFromComboBox.ItemsSource = SourceItems;
        }

        private void DeviceOnInheritConfigSelectionChanged (Object sender, SelectionChangedEventArgs RoutedEventArgs)
        {
            // Replacing ItemsSource can clear the selection and raise this event with a null item.
            // That case changes nothing.
            if (InheritConfigFromComboBox.SelectedItem != null)
            {
                // Stores the source device's id in the edited copy, flags the inherit
                // configuration as changed and then shows the inheritance warning.
                CurrentConfigBeingEdited.EditedDevice.InheritConfigSource = ((TALTENIA_CommonUtilities.Device) InheritConfigFromComboBox.SelectedItem).Id;
                SetInheritConfigurationChanged();
                InheritWarning();
            }
        }

        #endregion

        #region CommandButtonHelpers

        private void DeviceOnSaveChangesClick (Object sender, RoutedEventArgs RoutedEventArgs)
        {
            // Info is saved before the photo. A fresh ConfigForEditing built from CurrentInfo then
            // becomes the clean baseline, and reselecting the same id reloads the list entry.
            SaveDeviceInfoEdits();
            SaveDevicePhotoEdits();
            CurrentConfigBeingEdited = new ConfigForEditing(CurrentInfo);
            DevicesListBox.SelectedItem = CurrentConfigBeingEdited.EditedDevice.Id;
        }

        private void DeviceOnClearChangesClick (Object sender, RoutedEventArgs RoutedEventArgs)
        {
            // Reloads the device from its unedited copy, which drops the changes, and reselects it
            // in the list.
            SelectDeviceById (CurrentConfigBeingEdited.DeviceToEdit.Id);
            DevicesListBox.SelectedItem = CurrentConfigBeingEdited.DeviceToEdit.Id;
        }

        #endregion

    }
}
