/*
 * Drives the notifications tab and the preferences tab of the main admin window, with the data
 * held by mMediator and the writes sent through mMediator.mAdminUpdater. Notification rows reach
 * the grid through one view built on the first tab selection; filter-box edits, status callbacks
 * and tab selection refresh that view, which re-runs NotificationTabFilter to apply the text
 * filters and the current employee's visibility. On the preferences side, the form binds edit
 * copies of the SMTP, service access and global device settings. Save methods validate and send
 * them, cancel methods close the mediator's edit and fetch a fresh copy, and
 * CheckForUnsavedChangesPrefTab walks the groups in turn to prompt about pending edits. Picking an
 * update file and changing the admin language, which saves and restarts the application, are also
 * handled here.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using AlriTra.Common;
using Microsoft.Win32;
using System.ServiceModel;
using ATC_Admin.BusinessClasses;
using AtcDataContracts;
using AtcAdminDatabase;
using DranoRio.DisplayClasses;

namespace ATC_Admin
{
	public partial class MainWindow : Window, INotifyPropertyChanged
	{
        #region Notification Pages
        /// <summary>
        /// Runs on each selection of the notifications tab. The filtered, sorted view is built once
        /// over the mediator's notification collection. Later selections only call Refresh, which
        /// re-runs NotificationTabFilter against the current boxes and visibility rules, so filter
        /// text typed while the tab was hidden takes effect here.
        /// </summary>
        private void NotificationOnTabSelected()
        {
            Log.Write("Page Selected");
            // First time through, create the view from the master causing the filter to be applied.  Otherwise, just resfresh the view to update the data grid.
            if (mNotificationTabFirstTime)
            {
                // Cleared before the view is built, so every later selection goes straight to the
                // Refresh below.
                mNotificationTabFirstTime = false;
                Log.Write("Makin collection view source for Notifications");
                // A new CollectionViewSource gives this grid its own view, so the filter and sort
                // set below apply only here and leave the mediator's collection itself unchanged.
                // Assigning through the property raises the change notice that rebinds the grid.
                NotificationList = new CollectionViewSource { Source = mMediator.NotificationsInSystemDisplay }.View;
                if (NotificationList != null)
                {
                    Log.Write("Makin filter for Notification");
                    NotificationList.Filter = NotificationTabFilter;
                    // Rows are ordered by source text, ascending; the sort stays on the view for
                    // every later refresh.
                    NotificationList.SortDescriptions.Add(new SortDescription("NotificationSource", ListSortDirection.Ascending));
                }
                Log.Write("Refreshin done for Notification list");
            }
            NotificationList.Refresh();

            #region Scroll to selected notification
            // Refresh can reorder or move rows, so the row that is still selected is brought back
            // on screen.
            if (NotificationTabDataGrid.SelectedItem != null)
            {
                NotificationTabDataGrid.ScrollIntoView(NotificationTabDataGrid.SelectedItem);
            }
            #endregion
            Log.Write("Done with Notifications tab selected");
        }

        /// <summary>
        /// Opens the notification editor for a new entry. The window is created once and kept in
        /// mNotificationWindow, bound to whichever view was passed when it was first created;
        /// Show(null) asks for a new notification, while a double-click passes the row instead.
        /// </summary>
        private void NotificationOnCreate(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            if (mNotificationWindow == null)
            {
                mNotificationWindow = new NotificationWindow(mMediator, NotificationList, null) { Owner = this };
            }
            mNotificationWindow.Show(null);
        }

        /// <summary>
        /// View bound to the notifications grid. The setter raises PropertyChanged with a literal
        /// name, which must match the property name for the binding to update.
        /// </summary>
        public ICollectionView NotificationList
        {
            get { return mNotificationList; }
            set
            {
                mNotificationList = value;
                OnPropertyChanged("NotificationList");
            }
        }

        /// <summary>
        /// Keeps the grid's horizontal position in step with the filter row above it. Only
        /// horizontal moves are mirrored. When NotificationOnPageDataGrid_ScrollChanged echoes the
        /// move back, it asks for the offset the filter row already has, so no further horizontal
        /// change follows and the exchange stops.
        /// </summary>
        private void NotificationOnPageFilterScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (e.HorizontalChange != 0)
            {
                ScrollViewer sv = ScrollViewerFromFrameworkElement(NotificationTabDataGrid);
                sv.ScrollToHorizontalOffset(e.HorizontalOffset);
            }
        }

        /// <summary>
        /// Opens the editor on an existing notification when a row is double-clicked, and only for
        /// rows the current user may edit.
        /// </summary>
        private void NotificationOnGridDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Log.Write("User input");
            // Ignore clicks that are not on a row, such as the header or the scrollbar.
            if (e.OriginalSource != null && !(ItemsControl.ContainerFromElement((DataGrid)sender, e.OriginalSource as DependencyObject) is DataGridRow))
                return;
            // The grid's ItemsSource matters only if this click is what first creates the editor
            // window; after that, the window keeps the view it was created with.
            DataGrid dg = (DataGrid)sender;
            ICollectionView source = (ICollectionView)dg.ItemsSource;
            NotificationDisplay selectedNotification = (NotificationDisplay)dg.SelectedItem;
            if (selectedNotification == null || !selectedNotification.CanCurrentUserEdit)
                return; // empty row clicked or cannot edit this notification
            if (mNotificationWindow == null)
            {
                mNotificationWindow = new NotificationWindow(mMediator, source, selectedNotification) { Owner = this };
            }
            mNotificationWindow.Show(selectedNotification);
        }

        /// <summary>
        /// Counterpart of NotificationOnPageFilterScrollChanged: a horizontal scroll of the grid
        /// drives the filter row's offset.
        /// </summary>
        private void NotificationOnPageDataGrid_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (e.HorizontalChange != 0)
            {
                NotificationsPageFilterScroll.ScrollToHorizontalOffset(e.HorizontalOffset);
            }
        }

        /// <summary>
        /// Status callback that re-filters the notification view. It refreshes only while the tab
        /// is shown, because NotificationOnTabSelected refreshes again whenever the tab is next
        /// selected.
        /// </summary>
        private void NotificationOnCustomStatusUpdated(object data)
        {
            // Refresh here in case user is out of range of the other refresh calls
            if(NotificationList != null && NotificationsTab.IsSelected)
            {
                NotificationList.Refresh();
            }
        }
        /// <summary>
        /// Shared Opened handler for four context menus: this tab's grid and the group, employee
        /// and device notification grids. It picks the two jump items that belong to the sender
        /// menu, then fills or hides them from the grid's selected row. A menu outside these four
        /// is logged and throws.
        /// </summary>
        private void NotificationOnContextOpened(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            ContextMenu contextMenu = (ContextMenu)sender;
            MenuItem jumpToSourceItem;
            MenuItem jumpToDestinationItem;
            if (contextMenu == NotificationsGridContextMenu)
            {
                jumpToSourceItem = NotificationsJumpToSource;
                jumpToDestinationItem = NotificationsJumpToDestination;
            }
            else if (contextMenu == GroupNotificationGridContextMenu)
            {
                jumpToSourceItem = GroupNotificationJumpToSource;
                jumpToDestinationItem = GroupNotificationJumpToDestination;
            }
            else if (contextMenu == EmployeeNotificationGridContextMenu)
            {
                jumpToSourceItem = EmployeeNotificationJumpToSource;
                jumpToDestinationItem = EmployeeNotificationJumpToDestination;
            }
            else if (contextMenu == DeviceNotificationGridContextMenu)
            {
                jumpToSourceItem = DeviceNotificationJumpToSource;
                jumpToDestinationItem = DeviceNotificationJumpToDestination;
            }
            else
            {
                Log.Write("Unsupported datagrid: {0}", contextMenu.Name);
                throw new Exception("Unsupported datagrid: " + contextMenu.Name);
            }

            // PlacementTarget must be a DataGrid. A selected item that is not a
            // NotificationDisplay is treated like no selection and hides both items.
            NotificationDisplay selectedNotification = ((DataGrid)contextMenu.PlacementTarget).SelectedItem as NotificationDisplay;
            if (selectedNotification != null)
            {
                // A notification whose source equals the all-allowed-devices text has no single
                // source to open, so its jump-to-source item is hidden. Any other source is shown
                // in the header as the JumpToSource text, a colon and the source name.
                if (selectedNotification.NotificationSource != Common.Resources.GUIStrings.AllAllowedDevices)
                {
                    jumpToSourceItem.Visibility = System.Windows.Visibility.Visible;
                    jumpToSourceItem.Header = Common.Resources.GUIStrings.JumpToSource + ": " + selectedNotification.NotificationSource;
                }
                else
                {
                    jumpToSourceItem.Visibility = System.Windows.Visibility.Collapsed;
                }
                // Whenever a row is selected, the destination item is always shown, with the
                // destination name in its header.
                jumpToDestinationItem.Header = Common.Resources.GUIStrings.JumpToDestination + ": " + selectedNotification.Destination;
                jumpToDestinationItem.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                jumpToSourceItem.Visibility = System.Windows.Visibility.Collapsed;
                jumpToDestinationItem.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Opens the source of the selected notification. A device takes priority, and the device
        /// group is used only when no device is set; with neither set, nothing happens. The sender
        /// must be a MenuItem directly under a ContextMenu placed on a DataGrid, or one of the
        /// casts throws.
        /// </summary>
        private void NotificationOnJumpToSourceClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            NotificationDisplay selectedNotification = (NotificationDisplay)((DataGrid)((ContextMenu)((MenuItem)sender).Parent).PlacementTarget).SelectedItem;
            if (selectedNotification != null)
            {
                if (selectedNotification.AssociatedDevice != null)
                {
                    DevicesJumpToSelectedDevice(selectedNotification.AssociatedDevice);
                }
                else if (selectedNotification.AssociatedDeviceGroup != null)
                {
                    GroupsJumpToSelectedGroup(selectedNotification.AssociatedDeviceGroup);
                }
            }
        }

        /// <summary>
        /// Same lookup as NotificationOnJumpToSourceClick, applied to the destination: an
        /// associated employee wins over an employee group.
        /// </summary>
        private void NotificationOnJumpToDestinationClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            NotificationDisplay selectedNotification = (NotificationDisplay)((DataGrid)((ContextMenu)((MenuItem)sender).Parent).PlacementTarget).SelectedItem;
            if (selectedNotification != null)
            {
                if (selectedNotification.AssociatedEmployee != null)
                {
                    EmployeesJumpToSelectedEmployee(selectedNotification.AssociatedEmployee);
                }
                else if (selectedNotification.AssociatedEmployeeGroup != null)
                {
                    GroupsJumpToSelectedGroup(selectedNotification.AssociatedEmployeeGroup);
                }
            }
        }
        /// <summary>
        /// Every edit in a filter box updates the clear button at once. The view refresh goes
        /// through StartFilterDelay, and only while the tab is visible; edits made while it is
        /// hidden are picked up by the refresh in NotificationOnTabSelected.
        /// </summary>
        private void NotificationOnFiltersTextChanged(object sender, TextChangedEventArgs e)
        {
            NotificationRefreshClearFilterButton();
            if (NotificationsTab.IsSelected)
            {
                StartFilterDelay();
            }
        }

        // "Filter" that will be called for each row in the list in order to determine if its valid to show
        private bool NotificationTabFilter(object item)
        {
            // A row must pass every non-blank text filter and then at least one visibility rule.
            // The text tests are case-insensitive substring matches: with "pump" in the source
            // box, a source of "Pump 3" passes and "Valve 1" is dropped. Boxes that are empty or
            // hold only whitespace are skipped.
            NotificationDisplay notificationDisplay = item as NotificationDisplay;
            if (notificationDisplay == null)
            {
                return false;
            }
            // Each ToLower call needs the row's text property to be non-null whenever its box has
            // text.
            if (!string.IsNullOrWhiteSpace(NotificationsTabSourceFilterBox.Text) && !notificationDisplay.NotificationSource.ToLower().Contains(NotificationsTabSourceFilterBox.Text.ToLower()))
            {
                return false;
            }
            if (!string.IsNullOrWhiteSpace(NotificationsTabDestinationFilterBox.Text) && !notificationDisplay.Destination.ToLower().Contains(NotificationsTabDestinationFilterBox.Text.ToLower()))
            {
                return false;
            }
            if (!string.IsNullOrWhiteSpace(NotificationsTabEmailFilterBox.Text) && !notificationDisplay.EventsToEmail.ToLower().Contains(NotificationsTabEmailFilterBox.Text.ToLower()))
            {
                return false;
            }
            if (!string.IsNullOrWhiteSpace(NotificationsTabTextFilterBox.Text) && !notificationDisplay.EventsToText.ToLower().Contains(NotificationsTabTextFilterBox.Text.ToLower()))
            {
                return false;
            }
            // Full viewers can always see all notifications
            if (mMediator.EmployeeCurrent.FullBoxViewer)
            {
                return true;
            }
            // Check the employee is the current employee
            if (notificationDisplay.AssociatedEmployee == mMediator.EmployeeCurrent.EmployeeCurrent)
            {
                return true;
            }
            // Check if its for a group they can see
            if (notificationDisplay.AssociatedEmployeeGroup != null && notificationDisplay.AssociatedEmployeeGroup.ViewableToCurrentEmployee)
            {
                return true;
            }
            // Check if its for a device they can see
            if (notificationDisplay.AssociatedDevice != null && notificationDisplay.AssociatedDevice.ViewableToCurrentEmployee)
            {
                return true;
            }
            // Check if its for a device group they can see the device group.
            if (notificationDisplay.AssociatedDeviceGroup != null && notificationDisplay.AssociatedDeviceGroup.ViewableToCurrentEmployee)
            {
                return true;
            }
            // We got this far, its not one of the notifications for the user.
            return false;
        }

        /// <summary>
        /// Button handler; the work is done in NotificationClearFilter.
        /// </summary>
        private void NotificationOnClearFilter(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            NotificationClearFilter();
        }

        /// <summary>
        /// If every box is already blank, it only updates the button and, when the tab is shown,
        /// refreshes the view. Otherwise it just empties the four boxes. This branch does neither
        /// the button update nor the refresh itself, so both then depend on the boxes' text-change
        /// handling.
        /// </summary>
        private void NotificationClearFilter()
        {
            if (string.IsNullOrWhiteSpace(NotificationsTabSourceFilterBox.Text) &&
                string.IsNullOrWhiteSpace(NotificationsTabEmailFilterBox.Text) &&
                string.IsNullOrWhiteSpace(NotificationsTabTextFilterBox.Text) &&
                string.IsNullOrWhiteSpace(NotificationsTabDestinationFilterBox.Text))
            {
                NotificationRefreshClearFilterButton();
                if (NotificationsTab.IsSelected)
                {
                    NotificationList.Refresh();
                }
            }
            else
            {
                NotificationsTabSourceFilterBox.Text = "";
                NotificationsTabEmailFilterBox.Text = "";
                NotificationsTabTextFilterBox.Text = "";
                NotificationsTabDestinationFilterBox.Text = "";
            }
        }

        /// <summary>
        /// Shows the clear button when any box holds text. Unlike the filter, which ignores
        /// whitespace-only text, this compares each box to an exact empty string, so a box holding
        /// one space shows the button while filtering nothing.
        /// </summary>
        private void NotificationRefreshClearFilterButton()
        {
            try
            {
                if (NotificationsTabSourceFilterBox.Text == "" &&
                    NotificationsTabEmailFilterBox.Text == "" &&
                    NotificationsTabTextFilterBox.Text == "" &&
                    NotificationsTabDestinationFilterBox.Text == "")
                {
                    NotificationsTabClearFilterButton.Visibility = Visibility.Hidden;
                }
                else
                {
                    NotificationsTabClearFilterButton.Visibility = Visibility.Visible;
                }
            }
            catch (Exception exc)
            {
                Log.Write(Log.Type.Error, "Failed: {0}", exc);
                MessageBox.Show(Common.Resources.GUIStrings.UnhandledError);
            }
        }
        #endregion

        #region Preferences Tab
        /// <summary>
        /// Views bound on the preferences tab. Each setter raises PropertyChanged with a literal
        /// name that must match its property.
        /// </summary>
        public ICollectionView ListOfZones
        {
            get { return mListOfZones; }
            set
            {
                mListOfZones = value;
                OnPropertyChanged("ListOfZones");
            }
        }

        public ICollectionView ListOfLocalFileServers
        {
            get { return mListOfLocalFileServers; }
            set
            {
                mListOfLocalFileServers = value;
                OnPropertyChanged("ListOfLocalFileServers");
            }
        }

        public ICollectionView SelectableLocalFileServers
        {
            get { return mSelectableLocalFileServers; }
            set
            {
                mSelectableLocalFileServers = value;
                OnPropertyChanged("SelectableLocalFileServers");
            }
        }

        public ICollectionView ListOfLocalFileServersForAdmin
        {
            get { return mListOfLocalFileServersForAdmin; }
            set
            {
                mListOfLocalFileServersForAdmin = value;
                OnPropertyChanged("ListOfLocalFileServersForAdmin");
            }
        }

        /// <summary>
        /// One-time setup of the preferences tab on its first selection. It creates the three log
        /// request objects, the devices list view, a view over the admin file servers and the
        /// profile editor, then makes a first copy of the startup preferences. Later selections do
        /// nothing here; updates arrive through OnPreferencesUpdated instead.
        /// </summary>
        private void OnPreferencesPageSelected()
        {
            Log.Write("Page Selected");
            if (mFirstTimePreferencesTab)
            {
                // Cleared first, so every later selection skips the whole block.
                mFirstTimePreferencesTab = false;

                // Three separate request objects, one each for system, service and admin logs, all
                // built over the same mediator.
                SystemLogsPendingRequest = new SystemLogRequest(mMediator);
                ServiceLogsPendingRequest = new SystemLogRequest(mMediator);
                AdminLogsPendingRequest = new SystemLogRequest(mMediator);

                DevicesListViewInitialize();
                ListOfLocalFileServersForAdmin = new CollectionViewSource { Source = mMediator.LocalFileServersForAdmin }.View;
                if (ListOfLocalFileServersForAdmin != null)
                {
                    ListOfLocalFileServersForAdmin.SortDescriptions.Add(new SortDescription());
                }

                SetupProfileEditor();
                RefreshPreferencesTab();
            }
        }

        /// <summary>
        /// Marking the event handled stops SelectionChanged from the tabs nested in the preferences
        /// tab here, so it does not bubble on to the handlers of the outer tab controls.
        /// </summary>
        private void OnPreferencesTabControlSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // if we don't do this then the inner most tab control doesn't work right.
            e.Handled = true;
        }

        /// <summary>
        /// Copies the mediator's startup preferences into the existing CurrentPreferences object
        /// rather than replacing it, and records the admin language for OnLanguageSelectionChanged
        /// to compare against. Nothing happens when no user is logged in, and any exception is
        /// logged and reported with the generic error box.
        /// </summary>
        private void RefreshPreferencesTab()
        {
            try
            {
                if (!UserLoggedIn)
                {
                    return;
                }

                // The target is changed in place, so CurrentPreferences must already be set. Its
                // setter, and so its change notice, is not used here.
                CopyPreferences(mMediator.StartupPreferences, CurrentPreferences);

                // The language comes from CurrentAdminPreferences, which CopyPreferences does not
                // touch. Each refresh resets this baseline.
                mOriginalAdminLanguage = CurrentAdminPreferences.AdminLanguageSafe;
            }
            catch (Exception exc)
            {
                Log.Write(Log.Type.Error, "RefreshPreferencesTab failed: {0}", exc);
                MessageBox.Show(Common.Resources.GUIStrings.UnhandledError);
            }
        }

        /// <summary>
        /// Copies twelve fields one by one. A field added to Preferences reaches the tab only if it
        /// is also added here.
        /// </summary>
        private static void CopyPreferences(Preferences from, Preferences to)
        {
            to.CalibrationLeadTime = from.CalibrationLeadTime;
            to.InspectionLeadTime = from.InspectionLeadTime;
            to.ServiceId = from.ServiceId;
            to.ServiceName = from.ServiceName;
            to.DatabaseServer = from.DatabaseServer;
            to.DatabaseName = from.DatabaseName;
            to.DatabaseUser = from.DatabaseUser;
            to.DatabasePassword = from.DatabasePassword;
            to.IsServiceConnectedToDb = from.IsServiceConnectedToDb;
            to.FileServerPath = from.FileServerPath;
            to.ServiceVersion = from.ServiceVersion;
            to.UseServiceAsTimeServer = from.UseServiceAsTimeServer;
        }

        public AdminPreferences CurrentAdminPreferences
        {
            get { return mCurrentAdminPreferences; }
            set
            {
                mCurrentAdminPreferences = value;
                OnPropertyChanged("CurrentAdminPreferences");
            }
        }
        /// <summary>
        /// Handles a language pick. A change away from the recorded language asks for confirmation;
        /// on OK the admin preferences are saved and the application restarts. A failed save or a
        /// cancel puts the recorded language back, which makes the selection equal to
        /// mOriginalAdminLanguage again, so a repeat call of this handler does nothing.
        /// </summary>
        private void OnLanguageSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (LanguageComboBox.SelectedItem != null && CurrentAdminPreferences.AdminLanguageSafe != mOriginalAdminLanguage)
                {
                    if (MessageBox.Show(Common.Resources.GUIStrings.LanguagechangePrompt, "", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                    {
                        Log.Write(Log.Type.Information, "User has requested language change to {0}", CurrentAdminPreferences.AdminLanguageSafe);
                        if (AdminPreferencesManager.SaveAdminPreferences(CurrentAdminPreferences))
                        {
                            // mMutex is disposed here, before Restart is asked for a new instance
                            // and Shutdown ends this one.
                            mMutex.Dispose();

                            // Give the service a small amount of time to shut down.
                            Thread.Sleep(1000);

                            Log.Write(Log.Type.Information, "Application is now restarting");
                            // Flushed so the restart entry is written before the process exits.
                            Log.Flush();
                            // Restart is asked to start a new instance first; the WPF Shutdown on
                            // the next line then ends the current application.
                            System.Windows.Forms.Application.Restart();
                            System.Windows.Application.Current.Shutdown();
                        }
                        else
                        {
                            MessageBox.Show(Common.Resources.GUIStrings.FailedToSaveAdminPreferences);
                            CurrentAdminPreferences.AdminLanguageSafe = mOriginalAdminLanguage;
                        }
                    }
                    else
                    {   //User cancelled
                        CurrentAdminPreferences.AdminLanguageSafe = mOriginalAdminLanguage;
                    }
                }
            }
            catch (Exception exc)
            {
                Log.Write(Log.Type.Error, "OnLanguageSelectionChanged failed: {0}", exc);
                MessageBox.Show(Common.Resources.GUIStrings.UnhandledError);
            }
        }

        public Preferences CurrentPreferences
        {
            get { return mCurrentPreferences; }
            set
            {
                mCurrentPreferences = value;
                OnPropertyChanged("CurrentPreferences");
            }
        }

        /// <summary>
        /// Preferences-update callback: logs the new startup values and copies them into the tab
        /// again, which also resets the recorded language.
        /// </summary>
        private void OnPreferencesUpdated(Object obj)
        {
            Log.Write(Log.Type.Information, "Updated Preferences: {0}", mMediator.StartupPreferences.LogInfo());
            RefreshPreferencesTab();
        }
        #endregion

        #region System Updates Group

        /// <summary>
        /// Picks a single .atc file and routes it by its name. A name starting with the database
        /// header goes to UploadSystemFiles. A name starting with the shorter firmware header is
        /// treated as a software update: it is checked against the running service's version and
        /// the active devices, then sent to UpdateSystemSoftware. Both branches ask for
        /// confirmation, and any other name is rejected.
        /// </summary>
        private void OnUpdateSystemSoftwareClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            try
            {
                OpenFileDialog openFileDialog1 = new OpenFileDialog();
                openFileDialog1.DefaultExt = ".atc";
                openFileDialog1.Filter = "ATC Update File (.atc)|*.atc";
                openFileDialog1.Multiselect = false;
                openFileDialog1.RestoreDirectory = true;
                if (openFileDialog1.ShowDialog() == true)
                {
                    // Takes the text after the last backslash. With no backslash, LastIndexOf
                    // gives -1, so headStart is 0 and the whole string is kept.
                    int headStart = openFileDialog1.FileName.LastIndexOf('\\') + 1;
                    string fileName = openFileDialog1.FileName.Substring(headStart);
                    const string firmwareHeader = "ATC-";
                    const string databaseHeader = "ATC-P";
                    const string fileFooter = ".atc";
                    // The longer header must be tested first: every name that starts with it also
                    // starts with the firmware header, so swapping the tests would send database
                    // files down the update path.
                    if (fileName.StartsWith(databaseHeader) && fileName.EndsWith(fileFooter))
                    {
                        if (MessageBox.Show(Common.Resources.GUIStrings.SystemUploadAreYouSure, "", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        {
                            try
                            {
                                // A failure here is reported as a load failure and does not reach
                                // the outer catch.
                                mMediator.mAdminUpdater.UploadSystemFiles(new SystemUploadData
                                {
                                    Path = openFileDialog1.FileName,
                                    CurrentEmployeeId = mMediator.EmployeeCurrent.EmployeeCurrent.Id,
                                });
                            }
                            catch (Exception exc)
                            {
                                Log.Write(Log.Type.Error, "Failed: {0}", exc);
                                MessageBox.Show(Common.Resources.GUIStrings.FailedToLoadSystemUpdateFile);
                            }
                        }
                    }
                    else if (fileName.StartsWith(firmwareHeader) && fileName.EndsWith(fileFooter))
                    {   // System Update
                        AtcSoftwareVersion updateVer;
                        AtcSoftwareVersion currentVer;
                        try
                        {
                            // The version is the text between header and footer. For a
                            // 13-character name such as ATC-2.1.0.atc, this is Substring(4, 13 - 4
                            // - 4), which is 2.1.0. Text that AtcSoftwareVersion cannot read
                            // throws and ends in the catch below, before any confirmation.
                            updateVer = new AtcSoftwareVersion(fileName.Substring(firmwareHeader.Length, fileName.Length - fileFooter.Length - firmwareHeader.Length));
                            currentVer = new AtcSoftwareVersion(mMediator.StartupPreferences.ServiceVersion.ToString());
                            // The running service's version must accept the update as a target, or
                            // the request stops here with a log entry and a message.
                            if (!currentVer.CanUpdateTo(updateVer))
                            {
                                Log.Write(Log.Type.Error, "Software version not compatible; Current Version = {0}, Update Version = {1}", currentVer.ToString(), updateVer.ToString());
                                MessageBox.Show(Common.Resources.GUIStrings.SoftwareNotCompatibleWithSystem);
                                return;
                            }
                            // For each hardware type that UnsupportedHardware reports for the
                            // target, any device of that type that is not deactivated blocks the
                            // update; deactivated devices do not count.
                            foreach (DeviceHardwareTypes type in currentVer.UnsupportedHardware(updateVer))
                            {
                                if (mMediator.DevicesInSystemDisplay.Any(d => !d.Deactivated && d.DeviceHardwareType == type))
                                {
                                    Log.Write("Attempt to downgrade to version {0} blocked because it is not compatible with all of the devices in your system: Type = {1}", updateVer.ToString(), type.ToString());
                                    MessageBox.Show(Common.Resources.GUIStrings.SoftwareNotCompatibleWithDevices);
                                    return; // there's no need to confirm or pass this along, the service will just spit it back if it's not okay.
                                }
                            }
                        }
                        catch (Exception exc)
                        {
                            Log.Write(Log.Type.Error, "Failed to parse System Update filename ({0}): {1}", openFileDialog1.FileName, exc);
                            MessageBox.Show(Common.Resources.GUIStrings.FailedToLoadSystemUpdateFile);
                            return; // catch and exit here before typical confirmation window.
                        }
                        // The confirmation lists the current and target versions on separate
                        // indented lines; only Yes sends the request.
                        if (MessageBox.Show(Common.Resources.GUIStrings.SystemUpdateAreYouSure + "\n     " + Common.Resources.GUIStrings.CurrentVersion + ": " + currentVer.ToString() + "\n     " + Common.Resources.GUIStrings.UpdateVersion + ": " + updateVer.ToString(), Common.Resources.GUIStrings.ConfirmSystemUpdate, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        {
                            try
                            {
                                // The version sent is the parsed version's ToString, not the raw
                                // text cut from the file name.
                                mMediator.mAdminUpdater.UpdateSystemSoftware(new SystemUpdateData
                                {
                                    Version = updateVer.ToString(),
                                    Path = openFileDialog1.FileName,
                                    CurrentEmployeeId = mMediator.EmployeeCurrent.EmployeeCurrent.Id,
                                });
                            }
                            catch (Exception exc)
                            {
                                Log.Write(Log.Type.Error, "Failed: {0}", exc);
                                MessageBox.Show(Common.Resources.GUIStrings.FailedToLoadSystemUpdateFile);
                            }
                        }
                    }
                    else
                    {
                        Log.Write(Log.Type.Error, "Failed to parse header or footer in System Update filename ({0})", openFileDialog1.FileName);
                        MessageBox.Show(Common.Resources.GUIStrings.FailedToLoadSystemUpdateFile);
                    }

                }
            }
            catch (Exception exc)
            {
                Log.Write(Log.Type.Error, "Failed to update system software: {0}", exc);
                MessageBox.Show(Common.Resources.GUIStrings.FailedToUpdateSystem);
            }
        }
        #endregion

        #region Email Parameters Group
        /// <summary>
        /// Bound edit copy of the SMTP settings; CancelSmtpEdits replaces it with a fresh copy from
        /// the mediator.
        /// </summary>
        public SmtpParameters EmailAccessParameters
        {
            get { return mEmailAccessParameters; }
            set
            {
                mEmailAccessParameters = value;
                OnPropertyChanged("EmailAccessParameters");
            }
        }
        /// <summary>
        /// Bound edit copy of the device service access settings; CancelDeviceServiceAccessEdits
        /// replaces it with a fresh copy.
        /// </summary>
        public DeviceServiceAccessDisplay ServiceAccessParameters
        {
            get { return mServiceAccessParameters; }
            set
            {
                mServiceAccessParameters = value;
                OnPropertyChanged("ServiceAccessParameters");
            }
        }
        #endregion

        #region Device Global Settings Group
        /// <summary>
        /// Bound edit copy of the global device settings; CancelDeviceGlobalParametersEdits
        /// replaces it with a fresh copy.
        /// </summary>
        public DeviceGlobalSettingsDisplay DeviceGlobalParameters
        {
            get { return mDeviceGlobalParameters; }
            set
            {
                mDeviceGlobalParameters = value;
                OnPropertyChanged("DeviceGlobalParameters");
            }
        }

        private void OnDeviceGlobalSettingsSaveChangesClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            SaveDeviceGlobalSettings();
        }

        private void OnDeviceGlobalSettingsClearChangesClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            CancelDeviceGlobalParametersEdits();
        }

        private void OnDeviceServiceAccessSaveChangesClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            SaveDeviceServiceAccessEdits();
        }

        private void OnDeviceServiceAccessClearChangesClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            CancelDeviceServiceAccessEdits();
        }

        #endregion

        #region Misc

        /// <summary>
        /// Sends the global device settings only when every control in their group box validates. A
        /// successful update clears IsChanged, so the edit no longer counts as pending. A failed
        /// update keeps the flag and shows a message, while invalid input returns false with no
        /// message from this method.
        /// </summary>
        private bool SaveDeviceGlobalSettings()
        {
            if (IsValidAllChildren(DeviceGlobalSettingsGroupBox))
            {
                var results = DeviceGlobalParameters.ToWcf();
                if (mMediator.mAdminUpdater.UpdateDeviceGlobalSettings(results))
                {
                    DeviceGlobalParameters.IsChanged = false;
                    return true;
                }
                MessageBox.Show(Common.Resources.GUIStrings.FailedToSaveChanges);
            }
            return false;
        }

        /// <summary>
        /// Order matters: the mediator's current edit is closed with DoneWithEdits before
        /// GetEditCopy hands out a new copy. Assigning that copy through the property rebinds the
        /// form and drops the discarded edits.
        /// </summary>
        private void CancelDeviceGlobalParametersEdits()
        {
            // Clean up existing edits.
            mMediator.DeviceGlobalSettings.DoneWithEdits();

            // Restore the form with the value off the shared storage.
            DeviceGlobalParameters = (DeviceGlobalSettingsDisplay)mMediator.DeviceGlobalSettings.GetEditCopy();
        }

        /// <summary>
        /// Saves the service access settings after group validation. The access code is checked and
        /// sent only when AccessCodeChanged is set: both boxes must match and hold text that
        /// uint.TryParse accepts. So "0123" passes, while "-5", "12a" and "4294967296" fail.
        /// </summary>
        private bool SaveDeviceServiceAccessEdits()
        {
            if (IsValidAllChildren(DeviceServiceAccessCodeGroupBox))
            {
                if (ServiceAccessParameters.AccessCodeChanged)
                {
                    if (ServicePwBox1.Password != ServicePwBox2.Password)
                    {
                        MessageBox.Show(Common.Resources.GUIStrings.PasswordsDontMatch);
                        return false;
                    }
                    uint value;
                    if (ServicePwBox1.Password == string.Empty || !uint.TryParse(ServicePwBox1.Password, out value))
                    {
                        Log.Write(Log.Type.Error, "Non-positive integer device service access.");
                        MessageBox.Show(Common.Resources.GUIStrings.DeviceServiceAccessCodeInteger);
                        return false;
                    }
                }
                Log.Write(Log.Type.Information, "User saved updated Device Service Access parameters");
                // save if anything was changed
                var results = ServiceAccessParameters.ToWcfDeviceServiceAccess();
                if (ServiceAccessParameters.AccessCodeChanged)
                {
                    // The code is sent as typed, not as the parsed number, so "0123" keeps its
                    // leading zero.
                    results.ServiceAccess = ServicePwBox1.Password;
                }
                if (mMediator.mAdminUpdater.UpdateDeviceServiceAccess(results))
                {
                    // On success both flags and both boxes are reset; on failure they keep their
                    // values so the user can retry.
                    ServiceAccessParameters.AccessCodeChanged = false;
                    ServiceAccessParameters.IsChanged = false;
                    ServicePwBox1.Password = string.Empty;
                    ServicePwBox2.Password = string.Empty;
                    return true;
                }
                MessageBox.Show(Common.Resources.GUIStrings.FailedToSaveChanges);
            }
            return false;
        }

        private void OnSmtpParametersSaveChangesClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            SaveSmtpParams();
        }

        /// <summary>
        /// Trims every string property before validation, so a host of only spaces counts as blank
        /// and skips the port check. The SMTP key is set on the request only when the key box has
        /// text, encrypted with Common.Encryption.DesEncrypt; an empty box leaves the key as ToWcf
        /// built it. The box is cleared only after a successful update.
        /// </summary>
        private bool SaveSmtpParams()
        {
            EmailAccessParameters.TrimAllStringProperties();
            string strmsg = SmtpParamsValidateError();
            if (string.IsNullOrEmpty(strmsg))
            {
                Log.Write(Log.Type.Information, "User saved updated SMTP parameters");
                var parameters = EmailAccessParameters.ToWcf();

                if (!string.IsNullOrEmpty(SmtpKeyPwBox.Password))
                {
                    parameters.SmtpKey = Common.Encryption.DesEncrypt(SmtpKeyPwBox.Password);
                }

                var result = mMediator.mAdminUpdater.UpdateSmtpParameters(parameters);

                if (!result)
                {
                    MessageBox.Show(Common.Resources.GUIStrings.FailedToSaveChanges);
                    return result;
                }
                
                EmailAccessParameters.IsChanged = false;
                SmtpKeyPwBox.Password = string.Empty;

                return result;
            }
            MessageBox.Show(strmsg);
            return false;

        }

        /// <summary>
        /// Returns an empty string when the settings are valid, or else the port error text. The
        /// port is checked only when a host is set: with host "mail", port 25 passes, while 0,
        /// 65536 or no port at all fail. With no host, any port value passes.
        /// </summary>
        private string SmtpParamsValidateError()
        {
            if (!string.IsNullOrWhiteSpace(EmailAccessParameters.SmtpHost))
            {
                if (EmailAccessParameters.SmtpPort != null)
                {
                    int num = (int)EmailAccessParameters.SmtpPort;
                    if (num < 1 || num > 65535)
                    {
                        return Common.Resources.GUIStrings.InvalidPortNumber;
                    }
                }
                else
                {
                    return Common.Resources.GUIStrings.InvalidPortNumber;                    
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Drops SMTP edits the same way CancelDeviceGlobalParametersEdits does, and also empties
        /// the key box, which is not part of the bound copy.
        /// </summary>
        private void CancelSmtpEdits()
        {
            // Clean up existing edits.
            mMediator.EmailAccessParameters.DoneWithEdits();

            // Restore the form with the value off the shared storage.
            EmailAccessParameters = (SmtpParameters)mMediator.EmailAccessParameters.GetEditCopy();

            // clear passwords
            SmtpKeyPwBox.Password = string.Empty;
        }

        /// <summary>
        /// Same pattern for service access, also emptying both code boxes.
        /// </summary>
        private void CancelDeviceServiceAccessEdits()
        {
            // Clean up existing edits.
            mMediator.ServiceAccessParameters.DoneWithEdits();

            // Restore the form with the value off the shared storage.
            ServiceAccessParameters = (DeviceServiceAccessDisplay)mMediator.ServiceAccessParameters.GetEditCopy();

            // clear passwords
            ServicePwBox1.Password = string.Empty;
            ServicePwBox2.Password = string.Empty;
        }

        /// <summary>
        /// Any text in the key box marks the SMTP settings changed. Emptying the box again does not
        /// clear the flag; only a save or a cancel resets it.
        /// </summary>
        private void OnSmtpParametersTextChanged(object sender, EventArgs e)
        {
            if (SmtpKeyPwBox.Password != String.Empty)
            {
                EmailAccessParameters.IsChanged = true;
            }
        }

        /// <summary>
        /// Only the first code box sets AccessCodeChanged. Typing in the second box alone leaves
        /// the flag unset, and then SaveDeviceServiceAccessEdits skips its match and number checks.
        /// </summary>
        private void OnServicePasswordTextChanged(object sender, EventArgs e)
        {
            if (ServicePwBox1.Password != String.Empty)
            {
                ServiceAccessParameters.AccessCodeChanged = true;
            }
        }

        private void OnSmtpParametersClearChangesClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            CancelSmtpEdits();
        }

        #endregion

        #region Unsaved Changes Checks

        /// <summary>
        /// Returns true when some preference group still has unresolved edits, meaning the caller
        /// should not go on. Groups are checked in this fixed order and the first unresolved one
        /// stops the scan, so later groups are not prompted until it is settled.
        /// </summary>
        private bool CheckForUnsavedChangesPrefTab()
        {
            if (!AreSmtpParameterEditsResolved())
            {
                return true;
            }
            if (!AreDeviceServiceAccessEditsResolved())
            {
                return true;
            }
            if (!AreUserDefinedFieldTitlesEditsResolved())
            {
                return true;
            }
            if (!AreUserAuthenticationEditsResolved())
            {
                return true;
            }
            if (!AreBannerEditsResolved())
            {
                return true;
            }
            if (!ProfileAreEditsResolved())
            {
                return true;
            }
            if (!StatusAreEditsResolved())
            {
                return true;
            }
            if (!AreDeviceGlobalParametersEditsResolved())
            {
                return true;
            }
            if (!ZonesAreEditsResolved())
            {
                return true;
            }
            if (!AreIssuedToolsPastDueTimeLengthEditsResolved())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true when nothing is pending or the user settles it. Changed or invalid settings
        /// bring up a Yes/No/Cancel prompt. Yes returns the save result, so a failed save counts as
        /// unresolved. No discards the edits and continues, and Cancel or closing the box returns
        /// false. A null EmailAccessParameters counts as resolved.
        /// </summary>
        private bool AreSmtpParameterEditsResolved()
        {
            if (EmailAccessParameters != null)
            {
                if (EmailAccessParameters.IsChanged || !IsValidAllChildren(SmtpParamsGroupBox))
                {
                    switch (MessageBox.Show(Common.Resources.GUIStrings.SaveSMTPChangesPrompt, Common.Resources.GUIStrings.SmtpMailServerConfiguration, MessageBoxButton.YesNoCancel))
                    {
                        case MessageBoxResult.Yes:
                            //save
                            return SaveSmtpParams();
                        case MessageBoxResult.No:
                            //clear changes but continue
                            CancelSmtpEdits();
                            break;
                        default:
                            //Do nothing, don't continue
                            return false;
                    }
                }
            }
            return true;
        }
        #endregion
    }
}
