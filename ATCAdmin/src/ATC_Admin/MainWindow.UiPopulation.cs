/*
 * Prepares the main window after startup and holds several page handlers.
 * InitializeUiPopulationNoUnitsAttached sets up the combo boxes and the system and tool views,
 * then returns the dashboard to its hidden-panels state. InitializeUiPopulation does the same plus
 * inventory, version and user details, but only when AdminConnectedToDevice is set, and then sends
 * six service requests counted in ExpectedAdminEvents. The dashboard double-click handlers read
 * the selected row, fill filter boxes or selections on other tabs and switch MainWindowTabControl
 * through an immediately invoked delegate. The remaining helpers copy employee fields into the
 * edited copy, rebind employee sub-grids, load a new photo and flag banner changes.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.ServiceModel;
using System.Linq;
using Microsoft.Win32;
using Microsoft.Practices.Composite.Events;
using ElnoNia;
using System.Text;

using AtcDataContracts;
using Common;
using AtcAdminDatabase;
using DranoRio.AtcAdminService;
using ATC_Admin.Controls;
using Microsoft.Practices.Composite.Presentation.Events;

namespace ATC_Admin
{
    /// <summary>
    /// Interaction logic for MainWindowLayout.xaml
    /// </summary>
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        #region UI_Components

        /// <summary>
        /// Used when no unit is attached: it sets up the UI without requesting any service data.
        /// </summary>
        private void InitializeUiPopulationNoUnitsAttached()
        {
            InitializeComboboxSelections();
            SetupComboBoxes();
            PopulateUi_SystemControls (false);
            PopulateUi_Tools (false);

            // The header user controls are made visible, while the dashboard panels below start
            // hidden.
            LogoutButton.Visibility            = System.Windows.Visibility.Visible;
            EmployeeImage.Visibility           = System.Windows.Visibility.Visible;
            LogoutPrompt.Visibility            = System.Windows.Visibility.Visible;
            UserName.Visibility                = System.Windows.Visibility.Visible;
            UserId.Visibility                  = System.Windows.Visibility.Visible;
            Permission.Visibility              = System.Windows.Visibility.Visible;

            SystemAlertsGrid.Visibility        = System.Windows.Visibility.Hidden;
            RecentEventsGrid.Visibility        = System.Windows.Visibility.Hidden;
            DashboardStatusGrid.Visibility     = System.Windows.Visibility.Hidden;
            BoxesOnlineControl.Visibility      = System.Windows.Visibility.Hidden;
            NotificationsGrid.Visibility       = System.Windows.Visibility.Hidden;
            PleaseWaitScreen.Visibility        = System.Windows.Visibility.Hidden;

            // IsVisible is false when the element or any ancestor is not shown. If neither box
            // grid is showing, both have their own Visibility reset to Visible.
            if (DashboardBoxesOfflineDataGrid.IsVisible == false && DashboardBoxesOnlineDataGrid.IsVisible == false)
            {
                DashboardBoxesOfflineDataGrid.Visibility = System.Windows.Visibility.Visible;
                DashboardBoxesOnlineDataGrid.Visibility = System.Windows.Visibility.Visible;
            }

            // Fields tied to a unit are cleared, and the History entry of the recent-events menu,
            // at index JumpTabIndexes.HISTORY, is checked.
            ClearApplicableFieldsForUnitChange();
            ((MenuItem) RecentEventsGridContextMenu.Items[Constants.JumpTabIndexes.HISTORY]).IsChecked = true;
        }

        /// <summary>
        ///
        /// The application has just finished its startup.
        ///
        /// Post startup, load the Settings tab's values from the administrator instance.
        ///
        /// </summary>
        private void InitializeUiPopulation()
        {
            String[]                            Versions;

            // Without a device connection nothing is set up, and the controls keep their current
            // state.
            if (AdminConnectedToDevice)
            {
                InitializeComboboxSelections();
                SetupComboBoxes();
                PopulateUi_SystemControls (false);
                PopulateUi_Tools (false);
                PopulateUi_Inventory (false);

                // VersionInfo must split into at least two parts on Delimiter: the first is shown
                // as the software version and the second as the service machine.
                Versions = CurrentAdministrator.VersionInfo.Split (Delimiter);
                SoftwareVersionDisplay.Text = Versions[0];
                ServiceMachineDisplay.Text = Versions[1];

                LogoutButton.Visibility            = System.Windows.Visibility.Visible;
                EmployeeImage.Visibility           = System.Windows.Visibility.Visible;
                LogoutPrompt.Visibility            = System.Windows.Visibility.Visible;
                UserName.Visibility                = System.Windows.Visibility.Visible;
                UserId.Visibility                  = System.Windows.Visibility.Visible;
                Permission.Visibility              = System.Windows.Visibility.Visible;

                SystemAlertsGrid.Visibility        = System.Windows.Visibility.Hidden;
                RecentEventsGrid.Visibility        = System.Windows.Visibility.Hidden;
                DashboardStatusGrid.Visibility     = System.Windows.Visibility.Hidden;
                BoxesOnlineControl.Visibility      = System.Windows.Visibility.Hidden;
                NotificationsGrid.Visibility       = System.Windows.Visibility.Hidden;
                PleaseWaitScreen.Visibility        = System.Windows.Visibility.Hidden;

                if (DashboardBoxesOfflineDataGrid.IsVisible == false && DashboardBoxesOnlineDataGrid.IsVisible == false)
                {
                    DashboardBoxesOfflineDataGrid.Visibility = System.Windows.Visibility.Visible;
                    DashboardBoxesOnlineDataGrid.Visibility = System.Windows.Visibility.Visible;
                }

                // The header shows CurrentInfo's name and its id as plain decimal text.
                UserName.Text  = CurrentInfo.Name;
                UserId.Text    = CurrentInfo.Id.ToString ("D");
                // Access levels count from 1, so level 1 shows LevelNames[0]. This mirrors the
                // SelectedIndex + 1 used when an employee's access level is saved.
                Permission.Text = CurrentInfo.AccessLevelStrings.LevelNames[(Int32) CurrentInfo.AccessLevel - 1];

                // Six is one per call below: alerts, events, system errors, a completion, options
                // and another completion.
                ExpectedAdminEvents += 6;
                AdminCallBacks.RequestAlerts();
                AdminCallBacks.RequestEvents();
                AdminCallBacks.RequestSystemErrors();
                AdminCallBacks.BackgroundTaskHasCompleted (AdminSessionId);
                AdminCallBacks.RequestAdministratorOptions();
                AdminCallBacks.BackgroundTaskHasCompleted (AdminSessionId);

                ((MenuItem) RecentEventsGridContextMenu.Items[Constants.JumpTabIndexes.HISTORY]).IsChecked = true;
            }
        }

        #endregion

        private void PreferencesTabControlSelectionChanged (Object sender, SelectionChangedEventArgs SelectionEventArgs)
        {
            PreferencesTabControl.SelectedIndex = (Int32) PreferencesTabControl.SelectedIndex;
        }

        /// <summary>
        ///
        /// Return a length-prefixed string version of a base-64 encoded password.
        ///
        /// Parameter(s):
        ///
        ///         PlainPassword   The base-64 encoded password.
        ///
        /// </summary>
        private static String GetObscuredStringVersionOf (String PlainPassword)
        {
            // Decodes the base-64 text, reads the bytes as UTF-8 and puts the length of the
            // encoded input, not of the decoded text, in front with a colon. "YWJj" gives "4:abc".
            // Text that is not valid base-64 makes FromBase64String throw.
            return Convert.ToString (PlainPassword.Length, 10) + ":" + Encoding.UTF8.GetString (Convert.FromBase64String (PlainPassword));
        }

        /// <summary>
        ///
        /// Restart the timer that monitors idle time for the current user.
        ///
        /// </summary>
        private void ResetUserTimer()
        {
            // Restarting the logout timer pushes the idle deadline back by a full interval.
            LogoutTimer.Stop();
            LogoutTimer.Start();
        }

        /// <summary>
        ///
        /// Called when an update file has been transferred, so send the request to run the update.
        ///
        /// </summary>
        private void StartUpdate (Object sender, ProgressChangedEventArgs E)
        {
            // Counts one awaited event and asks the service to apply the transferred update file.
            // BackgroundTaskHasCompleted is the completion callback.
            ExpectedAdminEvents++;
            AdminCallBacks.ApplyTwoChannelUpdate (Constants.Filenames.UPDATE_FILE, AdminCallBacks.BackgroundTaskHasCompleted,
                                                  AdminSessionId, AdminSessionToken);
        }


        /// <summary>
        /// Double-clicking a device in the online or offline dashboard grid opens it on the Boxes
        /// tab.
        /// </summary>
        private void DashboardOnSystemsDataGridDoubleClick (Object sender, MouseButtonEventArgs E)
        {
            DataGridRow                         Row;

            // Only DataGrid senders are handled.
            if (sender is DataGrid)
            {
                // Rows that are not devices are ignored.
                if (((DataGrid) sender).SelectedItem != null && ((DataGrid) sender).SelectedItem is TALTENIA_CommonUtilities.Device)
                {
                    // No generated row container, for example for a row virtualised off-screen,
                    // means nothing happens.
                    Row = (DataGridRow) ((DataGrid) sender).ItemContainerGenerator.ContainerFromItem (((DataGrid) sender).SelectedItem);

                    if (Row != null)
                    {
                        // The device is loaded into the edit pane before the Boxes tab is shown.
                        SelectDeviceById (((TALTENIA_CommonUtilities.Device) ((DataGrid) sender).SelectedItem).Id);

                        ((Action) (() => {MainWindowTabControl.SelectedIndex = (Int32) TabIndexes.Boxes;})) ();

                        // Focus returns to the clicked row.
                        Row.Focus();
                    }
                }
            }
        }

        private void DashboardOnBoxesOnlineTabControlSelectionChanged (Object sender, SelectionChangedEventArgs SelectionArgs)
        {
            BoxesOnlineControl.SelectedIndex = (Int32) BoxesOnlineControl.SelectedIndex;
        }

        /// <summary>
        /// Double-clicking a recent event fills the box, location and statistics filters from that
        /// event and opens the Inventory tab.
        /// </summary>
        private void DashboardOnRecentEventsDoubleClick (Object sender, MouseButtonEventArgs E)
        {
            DataGridRow                         Row;

            if (sender is DataGrid)
            {
                // Only ATCEvent rows are handled.
                if (((DataGrid) sender).SelectedItem != null && ((DataGrid) sender).SelectedItem is ATCEvent)
                {
                    // Without a generated row container the handler does nothing.
                    Row = (DataGridRow) ((DataGrid) sender).ItemContainerGenerator.ContainerFromItem (((DataGrid) sender).SelectedItem);

                    if (Row != null)
                    {
                        //
                        // Remember, even historical events that got their names resolved
                        // might now have mangled names. The parent filter will be changed because
                        // we select the exact thing we care about on the device/location in question.
                        // The employee/child filters get the name and 'resolved' is irrelevant.
                        //
                        switch ((DeviceProperties) ((ATCEvent) DashboardHistoryDataGrid.SelectedItem).IsFromDevice)
                        {
                            // Events from any source type not listed below are handled like
                            // DeviceProperties.None.
                            default:
                            {
                                // The event's Drawer text is parsed into parent and child parts.
                                InventoryPath Path = InventoryPath.GetPathFromString (((ATCEvent) DashboardHistoryDataGrid.SelectedItem).Drawer);
                                // The box filter gets the device's OriginalName anchored at both
                                // ends, looked up by the event's BoxId.
                                BoxFilterBox.Text = "^" + GetDeviceById (((ATCEvent) DashboardHistoryDataGrid.SelectedItem).BoxId).OriginalName + "$";
                                ParentLocationFilterBox.Text = "^" + Path.Parent + "$";
                                // The parent filter is anchored but the child filter gets the bare
                                // child text.
                                ChildLocationFilterBox.Text = Path.Child;
                                // The statistics box shows the event's own BoxName rather than the
                                // looked-up name.
                                StatisticsDeviceBox.Text = ((ATCEvent) DashboardHistoryDataGrid.SelectedItem).BoxName;
                                // The index comes from AllDevices but is applied to
                                // DevicesListBox, so both must list devices in the same order for
                                // the right row to be selected.
                                ListBoxItem DeviceItem = (ListBoxItem) DevicesListBox.ItemContainerGenerator.ContainerFromIndex(AllDevices.IndexOf (GetDeviceById (((ATCEvent) DashboardHistoryDataGrid.SelectedItem).BoxId)));
                                // A container that has not been generated is skipped, so the list
                                // selection is left unchanged.
                                if (DeviceItem != null)
                                {
                                    DeviceItem.IsSelected = true;
                                }
                                break;
                            }

                            // For DeviceProperties.Relay, the drawer text names a location, so it
                            // goes into the parent filter anchored.
                            case DeviceProperties.Relay:
                            {
                                ParentLocationFilterBox.Text = "^" + ((ATCEvent) DashboardHistoryDataGrid.SelectedItem).Drawer + "$";
                                // Nothing is selected if no location has this drawer name.
                                foreach (var LocationId in GetInventoryList().Where (ExistingLocation => ExistingLocation.Name == ((ATCEvent) DashboardHistoryDataGrid.SelectedItem).Drawer).Select (ExistingLocation => ExistingLocation.Id).Take (1))
                                {
                                    // Take(1) selects at most the first location named like the
                                    // drawer.
                                    SelectLocationById (LocationId);
                                }
                                break;
                            }

                            // DeviceProperties.Detect is handled exactly like Relay.
                            case DeviceProperties.Detect:
                            {
                                ParentLocationFilterBox.Text = "^" + ((ATCEvent) DashboardHistoryDataGrid.SelectedItem).Drawer + "$";
                                foreach (var LocationId in GetInventoryList().Where (ExistingLocation => ExistingLocation.Name == ((ATCEvent) DashboardHistoryDataGrid.SelectedItem).Drawer).Select (ExistingLocation => ExistingLocation.Id).Take (1))
                                {
                                    SelectLocationById (LocationId);
                                }
                                break;
                            }

                            // DeviceProperties.None uses the same path as the default case.
                            case DeviceProperties.None:
                            {
                                InventoryPath Path = InventoryPath.GetPathFromString (((ATCEvent) DashboardHistoryDataGrid.SelectedItem).Drawer);
                                BoxFilterBox.Text = "^" + GetDeviceById (((ATCEvent) DashboardHistoryDataGrid.SelectedItem).BoxId).OriginalName + "$";
                                ParentLocationFilterBox.Text = "^" + Path.Parent + "$";
                                ChildLocationFilterBox.Text = Path.Child;
                                StatisticsDeviceBox.Text = ((ATCEvent) DashboardHistoryDataGrid.SelectedItem).BoxName;
                                ListBoxItem DeviceItem = (ListBoxItem) DevicesListBox.ItemContainerGenerator.ContainerFromIndex(AllDevices.IndexOf (GetDeviceById (((ATCEvent) DashboardHistoryDataGrid.SelectedItem).BoxId)));
                                if (DeviceItem != null)
                                {
                                    DeviceItem.IsSelected = true;
                                }
                                break;
                            }
                        }

                        ((Action) (() => {MainWindowTabControl.SelectedIndex = (Int32) TabIndexes.Inventory;})) ();

                        // Focus returns to the clicked row after the tab switch.
                        Row.Focus();
                    }
                }
            }
        }

        /// <summary>
        /// Selects an employee in the list by id without firing a redundant selection.
        /// </summary>
        private void UpdateEmployeeListboxSelection (UInt64 EmployeeId)
        {
            // IndexOf returns -1 for an id that is not listed, which gives no container, so
            // unknown or unrealised ids are skipped.
            if (((ListBoxItem) EmployeesListBox.ItemContainerGenerator.ContainerFromIndex (EmployeesListBox.Items.IndexOf ((Object) EmployeeId))) != null)
            {
                // The row is set only when it differs from the current selection, so selecting the
                // already-selected employee raises no change.
                if (EmployeesListBox.Items.IndexOf ((Object) EmployeeId) != EmployeesListBox.SelectedIndex)
                {
                    ((ListBoxItem) EmployeesListBox.ItemContainerGenerator.ContainerFromIndex (EmployeesListBox.Items.IndexOf ((Object) EmployeeId))).IsSelected = true;
                }
            }
        }

        private void UpdateEmployeeConfigurationFromFields()
        {
            // The name is copied only for an employee whose id is not UInt64.MaxValue.
            if (CurrentInfo.Id != UInt64.MaxValue)
            {
                CurrentConfigBeingEdited.EditedEmployee.Name = UserNameBox.Text;
            }

            // The profile index becomes a 1-based level: index 0 gives 1. With no selection, -1
            // cast to UInt32 plus 1 wraps to 0.
            CurrentConfigBeingEdited.EditedEmployee.AccessLevel = (UInt32) AdminProfileCombobox.SelectedIndex + 1U;

            CurrentConfigBeingEdited.EditedEmployee.EmailAddress = EmailBox.Text;

            CurrentConfigBeingEdited.EditedEmployee.TextAddressNumber = CellPhoneBox.Text;

            // The carrier combo's item must be a CarrierListItem, and its CarrierString is stored.
            CurrentConfigBeingEdited.EditedEmployee.CarrierString = ((CarrierListItem) CarrierComboBox.SelectedItem).CarrierString;
        }

        #region EmployeeConfigurationDynamicUiComponentHelpers

        /// <summary>
        /// Rebinds the sub-grids of the selected employee tab to shared sublists. Tabs without a
        /// case keep their bindings.
        /// </summary>
        private void EmployeeOnTabControlSelectionChanged (Object sender, SelectionChangedEventArgs SelectionArgs)
        {
            EmployeePageTabControl.SelectedIndex = (Int32) EmployeePageTabControl.SelectedIndex;

            // The Groups tab also sets the notifications grid, to NotificationListSublist.
            switch ((EmployeeTabs) EmployeePageTabControl.SelectedIndex)
            {
                case EmployeeTabs.Boxes:
                    EmployeePageBoxesGrid.DataContext = DeviceListSublist;
                    break;

                case EmployeeTabs.Groups:
                    EmployeePageGroupsGrid.DataContext = GroupListSublist;
                    EmployeePageNotificationsGrid.DataContext = NotificationListSublist;
                    break;
            }
        }

        /// <summary>
        /// Lets the user pick a single image file, shows it, flags the change and saves the photo
        /// right away.
        /// </summary>
        private void EmployeeOnChangePhotoClick (Object sender, RoutedEventArgs RoutedEventArgs)
        {
            OpenFileDialog                      Dialog;

            Dialog = new OpenFileDialog();

            // A single file is allowed, with .jpg as the default extension and the filter text
            // taken from MessageStrings.
            Dialog.Multiselect = false;
            Dialog.DefaultExt = ".jpg";
            Dialog.Filter = MessageStrings.LoadPhotoImageFilter;
            Dialog.Title = MessageStrings.LoadPhotoTitle;

            if (Dialog.ShowDialog() == true)
            {
                // The change button is disabled once a file is chosen.
                ChangePhotoButton.IsEnabled = false;
                // The photo is loaded from the chosen path as a file Uri.
                EmployeePhoto.Source = new BitmapImage (new Uri (Dialog.FileName));

                // The change is flagged before the photo edits are saved.
                SetEmployeeConfigurationChanged();
                SaveEmployeePhotoEdits();
            }
        }
        #endregion

        #region DeviceConfigurationDynamicUiComponentHelpers

        /// <summary>
        /// Any check-state change marks the banner settings as changed.
        /// </summary>
        private void BannerCheckBoxStateChanged (Object sender, RoutedEventArgs E)
        {
            SetBannerConfigurationChanged();
        }

        #endregion
    }
}
