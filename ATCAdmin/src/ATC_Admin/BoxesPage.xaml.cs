/*
 * Handles the boxes page: activating it rebinds DevicesListBox and, when the filter box holds
 * typed text, restarts BoxFilterTimer so that DeviceFilterList runs once typing or search-mode
 * changes pause. DeviceFilterList splits the filter on semicolons and keeps the devices in
 * AllDevices whose id, name or serial starts with any part, storing the lazy query in
 * FilteredDevices. Copying a device's configuration to a group asks for confirmation and for
 * unsaved changes to be settled, sends an asynchronous request through AdminCallBacks, switches to
 * the Groups tab and shows a toast that CopyToGroupToast later hides. SelectDeviceById loads a
 * device into the edit pane, reusing a pending edit from DeviceConfigurationEdits when one exists.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.ServiceModel;
using System.Linq;

using AtcDataContracts;
using Common;
using AtcAdminDatabase;
using DranoRio;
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
        /// <summary>
        /// Runs when the boxes page is shown. It refreshes the deactivate button's count label,
        /// rebinds the list to DeviceListSublist and then replays the inner tab selection and the
        /// license check.
        /// </summary>
        private void DevicePageOnActivate()
        {
            UpdateActiveDeviceGroupButtons();
            DevicesListBox.ItemsSource = DeviceListSublist;

            // The hint text means nothing has been typed, so a refilter is scheduled only for real
            // filter text. The restart goes through the timer rather than a direct
            // DeviceFilterList call.
            if (BoxFilterBox.Text != hintText)
            {
                BoxFilterTimer.Stop();
                BoxFilterTimer.Start();
            }

            // Both arguments may be null because DeviceOnTabControlSelectionChanged reads only
            // DeviceMainTabControl. Calling it rebinds the sub-grids of whichever inner tab is
            // currently showing.
            DeviceOnTabControlSelectionChanged (null, null);
            CheckTimeLicense();
        }

        private void DeviceOnSearchSelectModeChanged (Object sender, SelectionChangedEventArgs RoutedEventArgs)
        {
            // Stopping before starting restarts the interval, so a run of quick changes keeps
            // pushing the tick back and the list is filtered once, after the input settles.
            BoxFilterTimer.Stop();
            BoxFilterTimer.Start();
        }

        private void DeviceOnFilterTextChanged (Object sender, TextChangedEventArgs Args)
        {
            // Same restart-the-interval debounce as for a search-mode change, shared through
            // BoxFilterTimer.
            BoxFilterTimer.Stop();
            BoxFilterTimer.Start();
        }

        private void DeviceOnFilterTimerTick (Object sender, EventArgs E)
        {
            // Stopping the timer first makes each restart yield a single tick, so one burst of
            // typing filters only once.
            BoxFilterTimer.Stop();
            DeviceFilterList();
        }

        /// <summary>
        /// Recomputes FilteredDevices from the filter box. Hint text or an empty box both fall back
        /// to GetListSubset over the list box, and any other text becomes a prefix search whose
        /// field is chosen by DeviceSearchSelectComboBox.
        /// </summary>
        private void DeviceFilterList()
        {
            String[]                                    SearchFilter;
            IEnumerable<TALTENIA_CommonUtilities.Device>  DeviceQuery;

            if (BoxFilterBox.Text != hintText)
            {
                // An empty box means no filter, the same result as the hint-text branch at the
                // end.
                if (BoxFilterBox.Text.Length == 0)
                {
                    FilteredDevices = GetListSubset (DevicesListBox, DeviceListSublist);
                }
                else
                {
                    // Semicolons separate alternatives that are OR-ed together. For example
                    // "ab;cd" gives {"ab","cd"}. A trailing semicolon leaves an empty part, and an
                    // empty string is a prefix of every value, so "ab;" matches every device.
                    SearchFilter = BoxFilterBox.Text.Split (new Char[] {';'});

                    // SelectedItem is unboxed straight to DeviceSearchMode, so the selected item
                    // has to hold one of those enum values or the cast throws.
                    switch ((DeviceSearchMode) DeviceSearchSelectComboBox.SelectedItem)
                    {
                        case DeviceSearchMode.ById:
                            // Ids are compared as "D" (plain decimal) text, so filter 12 matches
                            // ids 12, 120 and 1234. This overload is culture-sensitive and
                            // case-sensitive, which makes no difference for digits.
                            DeviceQuery = from Current in AllDevices
                                          where SearchFilter.Any (Filter => Current.Id.ToString ("D").StartsWith (Filter))
                                          select Current;
                            break;

                        case DeviceSearchMode.ByName:
                            // The StartsWith(String, Boolean, CultureInfo) overload with true
                            // ignores case, and a null culture means the current culture, so "box"
                            // matches "BOX-7".
                            DeviceQuery = from Current in AllDevices
                                          where SearchFilter.Any (Filter => Current.OriginalName.StartsWith (Filter, true, null))
                                          select Current;
                            break;

                        case DeviceSearchMode.BySerial:
                            // Serial numbers use the same case-insensitive prefix rule as names.
                            DeviceQuery = from Current in AllDevices
                                          where SearchFilter.Any (Filter => Current.SerialNumber.StartsWith(Filter, true, null))
                                          select Current;
                            break;

                        default:
                            // An unrecognised mode leaves the list unfiltered, as for an empty
                            // box.
                            DeviceQuery = GetListSubset (DevicesListBox, DeviceListSublist);
                            break;
                    }

                    // The query is deferred. AllDevices and SearchFilter are read only when
                    // FilteredDevices is enumerated, so that enumeration sees the device
                    // collection as it is at that time.
                    FilteredDevices = DeviceQuery;

                    // Restores the list binding if something has cleared it, so the filtered
                    // result has somewhere to show.
                    if (DevicesListBox.ItemsSource == null)
                    {
                        DevicesListBox.ItemsSource = DeviceListSublist;
                    }
                }
            }
            else
            {
                FilteredDevices = GetListSubset (DevicesListBox, DeviceListSublist);
            }
        }

        private void UpdateActiveDeviceGroupButtons()
        {
            // The label is the selection count followed by the plural title, so three selected
            // boxes give "3 " plus BoxPluralTitle. The button is enabled only with at least one
            // selection.
            DeactivateBoxButton.Content = Convert.ToString(DevicesListBox.SelectedItems.Count) + " " + MessageStrings.BoxPluralTitle;
            DeactivateBoxButton.IsEnabled = (DevicesListBox.SelectedItems.Count > 0);
        }

        private void CopyToGroupToast(Object sender, EventArgs E)
        {
            // Stopping the timer makes the toast a one-shot: it hides once and does not tick again
            // until it is restarted.
            CopyToGroupToastTimer.Stop();
            NotificationsGrid.Visibility = System.Windows.Visibility.Hidden;
        }

        private void DevicesOnCopyToGroupClick (Object sender, RoutedEventArgs RoutedEventArgs)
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

            // Nothing is sent unless the user answers Yes.
            if (ShowMessageBox (MessageStrings.CopyDeviceConfigToGroupMessage, MessageStrings.CopyDeviceConfigToGroupTitle, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                // The copy goes ahead only when CheckForUnsavedChanges returns true. If it returns
                // false, the toast and tab switch below are skipped as well.
                if (CheckForUnsavedChanges())
                {
                    // Group editing is locked and one more awaited admin event is counted before
                    // the request leaves, so the UI is already in its waiting state when the reply
                    // comes back.
                    LockGroupEdit();
                    ExpectedAdminEvents++;

                    // Sends the cached target ids and the id of the device being edited as the
                    // configuration source. The lambda runs on completion and hands GroupModified
                    // to BackgroundTaskHasCompletedForImmediateUserFeedback.
                    AdminCallBacks.CopyDeviceConfigurationToGroup (SelectedDeviceIds, CurrentConfigBeingEdited.DeviceToEdit.Id,
                                                                   () => BackgroundTaskHasCompletedForImmediateUserFeedback (AdminCallBacks.GroupModified),
                                                                   AdminSessionId, AdminSessionToken);

                    // The tab switch happens right away, without waiting for the asynchronous copy
                    // to finish.
                    MainWindowTabControl.SelectedIndex = (Int32) TabIndexes.Groups;

                    //
                    // Set the new group so the user doesn't have to wade through all of
                    // their groups to see what they just tweaked.
                    //
                    GroupsListBox.SelectedItem = SelectedDeviceIds[0];

                    // The toast uses the accent brush at font size 25. CopyToGroupToastTimer
                    // starts here and CopyToGroupToast hides the grid and stops that timer.
                    NotificationsLabel.Foreground = Utilities.AccentBrush;
                    NotificationsLabel.FontSize = 25.0F;
                    NotificationsLabel.Text = MessageStrings.WattToastPushString;
                    NotificationsGrid.Visibility = System.Windows.Visibility.Visible;
                    CopyToGroupToastTimer.Start();
                }
            }
        }

        /// <summary>
        ///
        /// Set the enabled/disabled state of the edit pane based on whether or not the selected
        /// device is locatable, populate the info the device, and populate the manual revert info
        /// if we have any that corresponds to the selected device.
        ///
        ///Parameter(s):
        ///
        ///        SelectedId    The id of the device to show in the edit pane.
        ///
        /// </summary>
        private void SelectDeviceById (UInt64 SelectedId)
        {
            ConfigForEditing CurrentEditConfig;

            // A pending edit for this id takes priority, so returning to a device keeps its
            // unsaved changes instead of reloading it.
            if (DeviceConfigurationEdits.TryGetValue (SelectedId, out CurrentEditConfig))
            {
                CurrentConfigBeingEdited = CurrentEditConfig;

                PopulateInfoForDevice (CurrentEditConfig.EditedDevice, true);
                // SetAsMostRecent returns the configuration to keep, so its result replaces the
                // field rather than being dropped.
                CurrentConfigBeingEdited = CurrentConfigBeingEdited.SetAsMostRecent();
            }
            else
            {
                // Without a pending edit, the id is narrowed to Int32 for PopulateInfoForDevice. A
                // fresh ConfigForEditing is then built from CurrentInfo after that call has run.
                PopulateInfoForDevice ((Int32) SelectedId, true);
                CurrentConfigBeingEdited = new ConfigForEditing (CurrentInfo);
            }
        }
    }
}
