/*
 * Runs the dashboard and device tabs of the main window: mouse, menu and list handlers, refreshes
 * of the dashboard's views and charts, and the bindable properties and filter predicates behind
 * the device tab's lists. A dashboard refresh requested while the tab is hidden is not run at
 * once; it sets mDashboardTabDeferRefresh, and DashboardOnPageSelected runs the full view refresh
 * the next time the tab is shown. The two bar-chart methods count issued items per employee or per
 * device, keep the five largest counts and scale each bar against the largest, so the top bar is
 * always 150. The device-tab properties raise PropertyChanged so WPF bindings update. The filters
 * read SelectedDevice and the search controls, so their views need a Refresh after either changes.
 */
using AtcAdminDatabase;
using ATC_Admin.BusinessClasses;
using DranoRio;
using DranoRio.DisplayClasses;
using Common.Resources;
using AlriTra.Common;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Net.NetworkInformation;
using System.ServiceModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace ATC_Admin
{
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        //*************************************************************************
        // EVENT HANDLERS
        //*************************************************************************
        private void DashboardOnSystemsDataGridDoubleClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            if (e.OriginalSource != null)
            {
                var datagrid = (DataGrid)sender;
                // ContainerFromElement walks up from the clicked element to its DataGridRow,
                // giving null when the double-click landed on a header, scrollbar or empty space;
                // e.Handled is set before that check, so such clicks are still consumed.
                var row = ItemsControl.ContainerFromElement((DataGrid)sender, e.OriginalSource as DependencyObject) as DataGridRow;
                e.Handled = true;
                if (row == null)
                    return;
                // The device comes from SelectedItem, not from row.Item, and the cast assumes
                // every grid item is a DeviceDisplay.
                if (datagrid.SelectedItem != null)
                {
                    var device = (DeviceDisplay)datagrid.SelectedItem;
                    DevicesJumpToSelectedDevice(device);
                }
            }
        }

        private void DashboardSystemAlertsOnContextOpened(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            var menu = (ContextMenu)sender;
            // PlacementTarget is the grid the menu was opened on, so the same menu can serve any
            // grid it is attached to.
            var dg = (DataGrid)menu.PlacementTarget;
            var inv = (InventoryDisplay)dg.SelectedItem;
            // The alias item is enabled only when a row is selected and that inventory item has an
            // alias assigned; with no selection the cast yields null and the item is disabled.
            SystemAlertsInventoryAliasTabContext.IsEnabled = inv != null && inv.AliasAssigned != null;
        }

        private void DashboardOnSystemAlertsGoToToolTabClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            if (DashboardAlertDataGrid.SelectedItem != null)
                GoToToolsTabForSelectedTool((InventoryDisplay)DashboardAlertDataGrid.SelectedItem);
        }

        /// <summary>
        /// Keeps the "All Systems" entry (status Id 0) consistent with the individual statuses. The
        /// selection calls made here raise SelectionChanged again, so this handler re-enters
        /// itself. Whatever the selection ends up as, the filter inputs are rebuilt at the end.
        /// </summary>
        private void DashboardOnStatusButtonSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var s = sender as ListBox;
            // Only a change of exactly one item is interpreted; multi-item changes, such as the
            // one raised by SelectAll, go straight to rebuilding the filter.
            if (e.AddedItems.Count == 1)
            {
                var rem = (StatusCounterDisplay)e.AddedItems[0];
                if (rem.Status.Id == 0) //If "All Systems" is being selected
                    s.SelectAll(); //Select all system statuses in the list box
            }
            else if (e.RemovedItems.Count == 1)
            {
                // Despite its name, added holds the item that was just removed.
                var added = (StatusCounterDisplay)e.RemovedItems[0];
                if (added.Status.Id == 0) //If "All Systems" is being deselected
                {
                    // Clearing happens only when every other entry is still selected. Example with
                    // All plus three statuses: the user unticks All while the three stay selected,
                    // so 3 == 4 - 1 and everything is cleared. When the RemoveAt below drops All
                    // after a status was unticked, 2 selected != 3, so the remaining selection is
                    // kept.
                    if (s.SelectedItems.Count == s.Items.Count - 1)
                        s.SelectedItems.Clear(); //Then clear the entire selection
                }
                else
                {
                    // Once any single status is unticked, "All" no longer holds, so the All entry
                    // is found and deselected; break is needed because removing shifts the
                    // indexes.
                    for (int i = 0; i < s.SelectedItems.Count; i++)
                    {
                        var item = (StatusCounterDisplay)s.SelectedItems[i];
                        if (item.Status.Id == 0) //If we happened to deselect "All Status"...
                        {
                            s.SelectedItems.RemoveAt(i); // Then deselect the "All Status" option
                            break;
                        }
                    }
                }
            }
            // Collects the Ids of every selected status and flags whether All is among them; both
            // values are read when InventoryWithStatusView is refreshed.
            var l = new List<int>();
            var e_flag = false;
            foreach (StatusCounterDisplay item in StatusAlertsListBox.SelectedItems)
            {
                var id = item.Status.Id;
                if (id == 0)
                {
                    e_flag = true;
                }
                l.Add(id);
            }
            DashboardStatusFilterIncludedStatuses = l;
            DashboardFilterShowAllStatus = e_flag;
            InventoryWithStatusView.Refresh();
        }

        private void DashboardOnPageSelected()
        {
            var start = DateTime.UtcNow;
            // Set by DashboardRefresh when the dashboard was hidden; the costly online and
            // inventory refreshes run once here and the flag is cleared so later visits skip them.
            if (mDashboardTabDeferRefresh)
            {
                RefreshAllDevicesOnlineViews();
                RefreshAllInventoryViews();
                mDashboardTabDeferRefresh = false;
            }
            // These two views are refreshed on every visit, deferred or not.
            InventoryWithStatusView.Refresh();
            ListOfRecentEventsView.Refresh();

            Log.Write("--- Selecting dashboard took {0}", DateTime.UtcNow - start);
        }


        //*************************************************************************
        // HELPER FUNCTIONS
        //*************************************************************************
        private void DashboardInitialize()
        {
            Log.Write(Log.Type.Verbose, "InitializeDashboard");

            // Wraps the mediator's status button collection in a view so the status list box binds
            // to StatusButtonsView.
            var sdDash = new CollectionViewSource
            {
                Source = mMediator.StatusButtonCollection
            };
            StatusButtonsView = sdDash.View;
            StatusButtonsView.Refresh();

            // System alerts are set up first, then DashboardRefresh zeroes the counters and
            // refreshes the views, or defers them if the tab is hidden.
            DashboardInitializeSystemAlerts();
            Log.Write(Log.Type.Verbose, "About to refresh ListOfRecentEvents");
            DashboardRefresh();

        }

        private void DashboardRefresh()
        {
            Log.Write(Log.Type.Verbose, "RefreshDashboard");

            // Counters are zeroed on every call; DashboardRefreshToolStatus fills them in later
            // from the issued list.
            DashboardInitializeToolStatus();
            if (DashboardPage.IsSelected)
            {
                RefreshAllDevicesOnlineViews();
                RefreshAllInventoryViews();
                ListOfRecentEventsView.Refresh();
            }
            else
            {
                mDashboardTabDeferRefresh = true;
            }
        }

        private void DashboardInitializeSystemAlerts()
        {
            Log.Write(Log.Type.Verbose, "InitializeDashboardSystemAlerts");

            try
            {
                // Refreshes only while the dashboard is visible; any exception is logged and
                // reported with a generic message instead of being raised.
                if (DashboardPage.IsSelected)
                {
                    InventoryWithStatusView.Refresh();
                }
            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.Error, "InitializeDashboardSystemAlerts failed: {0}", ex);
                MessageBox.Show(GUIStrings.UnhandledError);
            }

        }

        private void DashboardRefreshEmployeeWithToolsBarChart(List<InventoryDisplay> issuedTools)
        {
            try
            {
                // When nobody is logged in the method returns early and the existing bars stay as
                // they were.
                if (!UserLoggedIn)
                    return;
                var empWithTools = new Dictionary<EmployeeDisplay, int>();
                // Counts issued items per distinct IssuedToEmployee by rescanning the list once
                // for each employee.
                foreach (var emp in issuedTools.Select(e => e.IssuedToEmployee).Distinct())
                {
                    empWithTools.Add(emp, issuedTools.Count(t => t.IssuedToEmployee == emp));
                }

                var list = new List<KeyValuePair<EmployeeDisplay, int>>();

                // Sorted by count, highest first, and cut to at most five bars.
                if (empWithTools.Count > 5)
                    list = empWithTools.OrderByDescending(d => d.Value).Take(5).ToList();
                else
                    list = empWithTools.OrderByDescending(d => d.Value).ToList();

                EmployeesWithTools.Clear();


                foreach (var item in list)
                {
                    var emp = item.Key;

                    // list[0] holds the largest count, so per lies in (0, 1] and it is never zero,
                    // because every key came from at least one item. Example: counts 8, 4, 3 give
                    // levels 150, 75 and 56, since (int) truncates 56.25.
                    double per = (double)item.Value / (double)list[0].Value;
                    var b = new Bar();

                    b.IsPresent = true;
                    b.Level = (int)(per * 150);
                    if (emp != null)
                    {
                        b.Name = emp.Name;
                    }
                    else
                    {
                        b.Name = GUIStrings.Error;
                    }
                    b.Value = item.Value.ToString();
                    EmployeesWithTools.Add(b);
                }
            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.Error, "RefreshDashboardEmployeeWithToolsBarChart failed: {0}", ex);
                MessageBox.Show(GUIStrings.UnhandledError);
            }

        }

        private void DashboardRefreshBoxesWithToolsBarChart(List<InventoryDisplay> issuedInventory)
        {
            // Same ranking as the employee chart, but per device.
            if (!UserLoggedIn)
                return;
            try
            {

                var boxesWithTools = new Dictionary<DeviceDisplay, int>();
                foreach (var device in issuedInventory.Select(b => b.Device).Distinct())
                {
                    var count = issuedInventory.Count(t => t.Device == device);
                    try
                    {
                        // Remove before Add overwrites any existing entry; a failing device is
                        // logged by the inner catch and skipped, and the loop goes on.
                        boxesWithTools.Remove(device);
                        boxesWithTools.Add(device, count);
                    }
                    catch (Exception ex)
                    {
                        Log.Write(Log.Type.Error, "Failed adding box to list of boxes with issued tools: {0}", ex);
                    }
                }

                var list = new List<KeyValuePair<DeviceDisplay, int>>();

                if (boxesWithTools.Count > 5)
                    list = boxesWithTools.OrderByDescending(d => d.Value).Take(5).ToList();
                else
                    list = boxesWithTools.OrderByDescending(d => d.Value).ToList();

                BoxesWithTools.Clear();
                foreach (var item in list)
                {
                    double per = (double)item.Value / (double)list[0].Value;
                    var b = new Bar();
                    b.IsPresent = true;
                    // Scaled against the largest count as in the employee chart, so the top box
                    // always reaches 150.
                    b.Level = (int)(per * 150);

                    var de = item.Key;
                    b.Name = de.Name;

                    b.Value = item.Value.ToString();
                    BoxesWithTools.Add(b);
                }
            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.Error, "RefreshDashboardBoxesWithToolsBarChart failed: {0}", ex);
                MessageBox.Show(GUIStrings.UnhandledError);
            }

        }

        private void DashboardInitializeToolStatus()
        {
            Log.Write(Log.Type.Verbose, "RefreshDashboardToolStatus");
            try
            {
                // Resets the five counters shown on the dashboard to zero.
                ToolsIssued = 0;
                ToolsIssuedWithStatus = 0;
                UsersWithTools = 0;
                SystemsWithTools = 0;
                ManagedTools = 0;
            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.Error, "InitializeDashboardToolStatus failed: {0}", ex);
                MessageBox.Show(GUIStrings.UnhandledError);
            }

        }

        private void DashboardRefreshToolStatus(List<InventoryDisplay> managedToolsIssued)
        {
            // ManagedTools counts the inventory items that are not deactivated and whose device
            // the current employee may view; the other four counters come from the passed issued
            // list.
            var inventoryInSystem = mMediator.InventoryInSystemDisplay.Where(t => t.Device.ViewableToCurrentEmployee && !t.Deactivated);

            ToolsIssued = managedToolsIssued.Count();
            // An item counts as having a status only when Statuses is non-null and not empty.
            ToolsIssuedWithStatus = managedToolsIssued.Count(t => t.Statuses != null && t.Statuses.Count() > 0);
            // Distinct employees and devices are counted, so one employee with three items adds
            // one to UsersWithTools.
            UsersWithTools = managedToolsIssued.Select(t => t.IssuedToEmployee).Distinct().Count();
            SystemsWithTools = managedToolsIssued.Select(t => t.Device).Distinct().Count();
            ManagedTools = inventoryInSystem.Count();
        }

        // Audit Tab 
        private void AuditOnPageSelected()
        {
            Log.Write("Page Selected");
            // The first-visit flag is cleared, and no further work is done on later visits.
            if (mFirstTimeAuditsTab)
            {
                mFirstTimeAuditsTab = false;
            }
        }


        public void GetRequiredFilesVersion()
        {
            // FileVersions is replaced by a new collection on each call, with one entry per listed
            // name in list order.
            FileVersions = new ObservableCollection<VersionDisplay>();
            var localFolderPath = Directory.GetCurrentDirectory();

            var neededFiles = new List<string> { "ATC Admin.exe", "Common.dll", "AtcAdminDatabase.dll", "ElnoNia.dll", "Microsoft.Practices.Composite.EventAggregator.dll", "DranoRio.dll", "pcProxAPI.dll", "ServiceModelEx.dll", "AtcDataContracts.dll", "Ionic.zip.dll", "ObmeNia.exe" };

            foreach (var item in neededFiles)
            {
                var file = new VersionDisplay();
                file.Name = item;
                try
                {
                    // The names are relative, so they are resolved against the current directory
                    // logged below. A missing file throws, and its entry shows the FileNotFound
                    // text instead of a version.
                    var myFile = FileVersionInfo.GetVersionInfo(item);
                    Log.Write("{0} version = {1}", item, myFile.FileVersion);
                    file.Version = myFile.FileVersion;
                }
                catch (Exception ex)
                {
                    Log.Write(Log.Type.Error, "Cannot find file {0} to determine version number.  Path = {1} : {2}", item, localFolderPath, ex);
                    file.Version = GUIStrings.FileNotFound;
                }

                FileVersions.Add(file);
            }

        }

        //*************************************************************************
        // ABOUT TAB HANDLERS
        //*************************************************************************
        private void AboutOnPageSelected()
        {
            Log.Write("Page Selected");
        }
        public ObservableCollection<VersionDisplay> FileVersions { get; set; }
        //**********************************************************************************
        // DEVICE TAB
        //**********************************************************************************
        public DeviceDisplay SelectedDevice
        {
            get { return mSelectedDevice; }
            set
            {
                // PropertyChanged is raised only when the value really changes; the Relationships,
                // AddingNewDevice and edit-copy setters follow the same rule.
                if (mSelectedDevice != value)
                {
                    mSelectedDevice = value;
                    OnPropertyChanged("SelectedDevice");
                }
            }
        }

        /// <summary>
        /// Edits and deactivation are written to this copy, and DeviceSaveChanges is what applies
        /// them.
        /// </summary>
        public DeviceDisplay SelectedDeviceEditCopy
        {
            get { return mSelectedDeviceEditCopy; }
            set
            {
                if (mSelectedDeviceEditCopy != value)
                {
                    mSelectedDeviceEditCopy = value;
                    OnPropertyChanged("SelectedDeviceEditCopy");
                }
            }
        }

        public bool SelectedDeviceRelationshipsEdited
        {
            get { return mSelectedDeviceRelationshipsEdited; }
            set
            {
                if (mSelectedDeviceRelationshipsEdited != value)
                {
                    mSelectedDeviceRelationshipsEdited = value;
                    OnPropertyChanged("SelectedDeviceRelationshipsEdited");
                }
            }
        }

        public bool AddingNewDevice
        {
            get { return mAddingNewDevice; }
            set
            {
                if (mAddingNewDevice != value)
                {
                    mAddingNewDevice = value;
                    OnPropertyChanged("AddingNewDevice");
                }
            }
        }

        public bool DeviceSelected
        {
            get { return mDeviceSelected; }
            set
            {
                // Unlike the setters above, this one and the following view setters raise
                // PropertyChanged on every assignment, even when the value is the same.
                mDeviceSelected = value;
                OnPropertyChanged("DeviceSelected");
            }
        }

        public BusinessClasses.SystemLogRequest DeviceLogsPendingRequest
        {
            get { return mDeviceLogsPendingRequest; }
            set
            {
                mDeviceLogsPendingRequest = value;
                OnPropertyChanged("DeviceLogsPendingRequest");
            }
        }

        public ICollectionView DevicesListView
        {
            get { return mDevicesListView; }
            set
            {
                mDevicesListView = value;
                OnPropertyChanged("DevicesListView");
            }
        }

        /// <summary>
        /// Hides devices the current employee may not view or that are deactivated, then matches
        /// the search text without regard to case on the field chosen in the combo box: 0 for name,
        /// 1 for device id, any other for serial number. Empty text matches every visible device,
        /// since IndexOf of an empty string returns 0.
        /// </summary>
        public bool DevicesListViewFilter(object item)
        {
            var d = item as DeviceDisplay;
            if (!d.ViewableToCurrentEmployee || d.Deactivated)
                return false;

            if (DeviceSearchSelectComboBox.SelectedIndex == 0)
                return d.Name.IndexOf(BoxFilterBox.Text, StringComparison.OrdinalIgnoreCase) >= 0;
            else if (DeviceSearchSelectComboBox.SelectedIndex == 1)
                return d.DeviceId.IndexOf(BoxFilterBox.Text, StringComparison.OrdinalIgnoreCase) >= 0;
            else
                return d.SerialNumber.IndexOf(BoxFilterBox.Text, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        public ICollectionView DeviceEmployeesListView
        {
            get { return mDeviceEmployeesListView; }
            set
            {
                mDeviceEmployeesListView = value;
                OnPropertyChanged("DeviceEmployeesListView");
            }
        }

        public ICollectionView DeviceResponsibleEmployeesListView
        {
            get { return mDeviceResponsibleEmployeesListView; }
            set
            {
                mDeviceResponsibleEmployeesListView = value;
                OnPropertyChanged("DeviceResponsibleEmployeesListView");
            }
        }

        public bool DeviceTabResponsibleEmployeesFilter(object item)
        {
            var e = item as EmployeeDisplay;
            // Deactivated employees and the web-service account are never offered; employees
            // allowed to see the full list get every other one.
            if (e.Deactivated || e.Number == AdminConsts.WebService)
                return false;
            if (EmployeeCurrent.DisplayEmployeeList)
                return true;

            // With a device selected, a device without a zone allows every employee; otherwise it
            // allows employees in the same zone plus the current responsible employee, so the
            // existing assignment stays visible. Without a device selected, nobody passes.
            if (SelectedDevice != null)
            {
                if (SelectedDevice.Zone == null)
                    return true;
                if (e.Zone == SelectedDevice.Zone)
                    return true;
                if (SelectedDevice.ResponsibleEmployee == e)
                    return true;
            }
            return false;

        }

        public ICollectionView DeviceGroupsListView
        {
            get { return mDeviceGroupsListView; }
            set
            {
                mDeviceGroupsListView = value;
                OnPropertyChanged("DeviceGroupsListView");
            }
        }

        public ICollectionView DeviceInheritConfigGroupsListView
        {
            get { return mDeviceInheritConfigGroupsListView; }
            set
            {
                mDeviceInheritConfigGroupsListView = value;
                OnPropertyChanged("DeviceInheritConfigGroupsListView");
            }
        }

        public bool DeviceInheritGroupFilter(object item)
        {
            var g = item as GroupDisplay;
            // Only groups that have configuration enabled and are active qualify.
            if (!g.ConfigEnabled || g.Deactivated)
                return false;
            if (SelectedDevice != null)
            {
                // A group in the device's zone, or the group it already inherits from (matched by
                // Id), is always listed; other groups need membership or viewing rights.
                if (SelectedDevice.Zone != null && SelectedDevice.Zone == g.Zone)
                    return true;
                if (SelectedDevice.InheritedConfigGroup != null && g.Id == SelectedDevice.InheritedConfigGroup.Id)
                    return true;
            }
            return g.IsSelectedDeviceMember || g.ViewableToCurrentEmployee;

        }

        public ICollectionView DeviceLocationsListView
        {
            get { return mDeviceLocationsListView; }
            set
            {
                mDeviceLocationsListView = value;
                OnPropertyChanged("DeviceLocationsListView");
            }
        }

        private bool LocationsListViewFilter(object obj)
        {
            var l = obj as LocationDisplay;
            // Anything that is not a LocationDisplay is hidden, as is any deactivated location.
            return l != null && !l.Deactivated;
        }

        public ICollectionView DeviceNotificationsList
        {
            get { return mDeviceNotificationsList; }
            set
            {
                mDeviceNotificationsList = value;
                OnPropertyChanged("DeviceNotificationsList");
            }
        }

        private bool DeviceTabNotificationsFilter(object item)
        {
            var notification = item as NotificationDisplay;
            // Shows nothing until a device is selected; then shows notifications tied to that
            // device, to any group it belongs to, or tied to neither device nor group.
            if (notification == null)
                return false;
            if (SelectedDevice == null)
                return false;
            if (notification.AssociatedDevice == SelectedDevice)
                return true;
            if (SelectedDevice.GroupMemberships.Any(g => g == notification.AssociatedDeviceGroup))
                return true;
            if (notification.AssociatedDevice == null && notification.AssociatedDeviceGroup == null)
                return true;
            return false;
        }

        public ICollectionView DeviceZonesView
        {
            get { return mDeviceZonesView; }
            set
            {
                mDeviceZonesView = value;
                OnPropertyChanged("DeviceZonesView");
            }
        }

        // Event Handlers 
        private void DeviceOnSearchSelectModeChanged(object sender, SelectionChangedEventArgs e)
        {
            // With empty search text every device matches whatever the mode is, so the list is
            // refreshed only when there is text and the device tab is open.
            if (DevicePage.IsSelected && BoxFilterBox.Text.Length > 0)
                DevicesListView.Refresh();
        }
        private void DeviceOnSaveChangesClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            DeviceSaveChanges();
        }
        private void DeviceOnClearChangesClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            DeviceClearChanges();
        }
        private void DeviceOnDeactivateClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            // Prompt User (deactivateing not  undoable action)
            if (DevicesListBox.SelectedItem != null && MessageBox.Show(GUIStrings.DeactivateBoxPrompt, GUIStrings.Warning, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                // Deactivation goes through the same edit copy and save path as any other change,
                // so it is stored by DeviceSaveChanges.
                SelectedDeviceEditCopy.Deactivated = true;
                DeviceSaveChanges();
            }
        }
    }
}
