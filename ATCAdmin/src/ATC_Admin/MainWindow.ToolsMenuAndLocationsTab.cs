/*
 * Runs the Tools and Work Locations tabs of the main admin window. On the Tools side, a set of
 * filter boxes drives ListOfInventoryView, and the clear-filter button is shown whenever any box
 * holds a value. Context-menu and button handlers open the scan, transfer and inventory-options
 * windows; the transfer and options windows are created once and reused. The Excel import checks
 * tags and device serial numbers on the UI thread, then sends each tool to the service on a
 * BackgroundWorker behind a wait overlay. On the Locations side, bindable properties raise
 * PropertyChanged and predicates filter the collection views. Selection handlers also revert a
 * list selection while pending edits are unresolved, using a flag to skip the event that the
 * revert itself raises.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using AlriTra.Common;
using DranoRio.DisplayClasses;
using System.Linq;
using ElnoNia;
using Microsoft.Win32;
using System.Reflection;
using Ionic.Zip;
using System.Windows.Controls;
using System.ComponentModel;
using ATC_Admin.BusinessClasses;
using Microsoft.Practices.Composite.Presentation.Events;
using AtcAdminDatabase;
using AtcDataContracts;
using DranoRio;

namespace ATC_Admin
{
    /// <summary>
    /// Interaction logic for MainWindowLayout.xaml
    /// </summary>
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        #region Bindings

        #region Tools Page

        /// <summary>
        /// Resetting the filters applied in the TOOLS page
        /// </summary>
        private void ToolsTabClearFilter()
        {
            // Text boxes are set to "" and date pickers to null, which are the exact values
            // RefreshToolsTabClearFilterButton treats as "no filter".
            ToolsTabPartNumberFilterBox.Text = "";
            ToolsTabToolNameFilterBox.Text = "";
            ToolsTabBoxNameFilterBox.Text = "";
            ToolsTabBoxIdFilterBox.Text = "";
            ToolsTabToolIdFilterBox.Text = "";
            ToolsTabStatusFilterBox.Text = "";

            // Each date range has a From and a To picker, and both are nulled so no half-open
            // range is left behind.
            ToToolsTabCalDateFilterBox.SelectedDate = null;
            FromToolsTabCalDateFilterBox.SelectedDate = null;

            ToToolsTabInspDateFilterBox.SelectedDate = null;
            FromToolsTabInspDateFilterBox.SelectedDate = null;

            ToolsTabDrawerFilterBox.Text = "";
            ToolsTabVerifyFilterBox.Text = "";
            ToolsTabUserDefined01FilterBox.Text = "";
            ToolsTabUserDefined02FilterBox.Text = "";
            ToolsTabEmployeeFilterBox.Text = "";

            ToToolsTabDateIssuedFilterBox.SelectedDate = null;
            FromToolsTabDateIssuedFilterBox.SelectedDate = null;

            ToolsTabParentFilterBox.Text = "";
            ToolsTabChildFilterBox.Text = "";
            ToolsTabWorkOrderFilterBox.Text = "";
            ToolsTabDetectionTypeFilterBox.Text = "";
            ToolsTabDefaultPartNumberFilterBox.Text = "";
            ToolsTabDefaultNameFilterBox.Text = "";
            ToolsTabTagFilterBox.Text = "";
            ToolsTabColorTagFilterBox.Text = "";
        }

        /// <summary>
        /// Shared handler for the date pickers. It updates the clear button first, then re-runs the
        /// inventory view's filter only while the Tools page is selected.
        /// </summary>
        private void OnToolDateFilterChanged(object sender, SelectionChangedEventArgs e)
        {
            RefreshToolsTabClearFilterButton();

            if (ToolSearchPage.IsSelected)
            {
                ListOfInventoryView.Refresh();
            }
        }

        /// <summary>
        /// Refreshing the clear filter button because searching certain type of object will not bind to the filter boxes
        /// </summary>
        private void RefreshToolsTabClearFilterButton()
        {
            // The button is Visible as soon as any one box holds text or any picker holds a date.
            // It is Hidden, which keeps its layout space, only when every box is "" and every
            // picker is null. For example, if only the tag box holds "A1", the condition is false
            // and the button shows. A box holding only spaces also counts as a filter, because the
            // comparison is with "".
            try
            {
                if (ToolsTabPartNumberFilterBox.Text == "" &&
                    ToolsTabToolNameFilterBox.Text == "" &&
                    ToolsTabBoxNameFilterBox.Text == "" &&
                    ToolsTabBoxIdFilterBox.Text == "" &&
                    ToolsTabToolIdFilterBox.Text == "" &&
                    ToolsTabStatusFilterBox.Text == "" &&

                    ToToolsTabCalDateFilterBox.SelectedDate == null &&
                    FromToolsTabCalDateFilterBox.SelectedDate == null &&

                    ToToolsTabInspDateFilterBox.SelectedDate == null &&
                    FromToolsTabInspDateFilterBox.SelectedDate == null &&

                    ToolsTabDrawerFilterBox.Text == "" &&
                    ToolsTabVerifyFilterBox.Text == "" &&
                    ToolsTabUserDefined01FilterBox.Text == "" &&
                    ToolsTabUserDefined02FilterBox.Text == "" &&
                    ToolsTabEmployeeFilterBox.Text == "" &&

                    ToToolsTabDateIssuedFilterBox.SelectedDate == null &&
                    FromToolsTabDateIssuedFilterBox.SelectedDate == null &&

                    ToolsTabParentFilterBox.Text == "" &&
                    ToolsTabChildFilterBox.Text == "" &&
                    ToolsTabWorkOrderFilterBox.Text == "" &&
                    ToolsTabDetectionTypeFilterBox.Text == "" &&
                    ToolsTabDefaultPartNumberFilterBox.Text == "" &&
                    ToolsTabDefaultNameFilterBox.Text == "" &&
                    ToolsTabTagFilterBox.Text == "" &&     
                    ToolsTabColorTagFilterBox.Text == "")
                {
                    ToolsTabClearFilterButton.Visibility = Visibility.Hidden;
                }
                else
                {
                    ToolsTabClearFilterButton.Visibility = Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                // A failure is logged and shown as a generic error instead of escaping the UI
                // event handler.
                Log.Write(Log.Type.Exception, "RefreshToolsTabClearFilterButton failed: {0}", ex);
                MessageBox.Show(Common.Resources.GUIStrings.UnhandledError);
            }
        }

    #region Tool Search Right-click Menu Handlers

    /// <summary>
    /// The RFID INVENTORY menu item "Add..." handler.
    /// </summary>
    /// <param name="sender">(Ignore)</param>
    /// <param name="e">(Ignore)</param>
    private void InventoryOnTagSearchClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");

            // This wait overlay stays up until InventoryOnTagSearchScanned receives a result and
            // removes it.
            PleaseWaitRequest(true, Common.Resources.GUIStrings.WaitingForUserScanData );

            // ThreadOption.UIThread makes the callback run on the dispatcher thread, so it can set
            // control text. The callback unsubscribes itself, so each click consumes exactly one
            // scan result.
            mMediator.BoxEventAggregator.GetEvent<UserScanResult>().Subscribe(InventoryOnTagSearchScanned, ThreadOption.UIThread, true);
            new ScanBadgeWindow( mMediator, mInputMonitor ) { Owner = this }.Start( Common.Resources.GUIStrings.TagScan );
        }

        private void InventoryOnTagSearchScanned(string tag)
        {
            //set focus to something outside of search tag box to show a better quality scan
            ToolsTabPartNumberColumnDummy.Focus();

            // The input monitor is disconnected and the subscription dropped before anything else.
            // Without this, later scans would keep rewriting the tag filter.
            mInputMonitor.Disconnect();
            mMediator.BoxEventAggregator.GetEvent<UserScanResult>().Unsubscribe(InventoryOnTagSearchScanned);

            PleaseWaitRequest(false, Common.Resources.GUIStrings.WaitingForUserScanData );

            // A blank or whitespace-only result leaves the existing tag filter unchanged.
            if (! String.IsNullOrWhiteSpace(tag))
            {
                ToolsTabTagFilterBox.Text = tag;
            }
        }

        /// <summary>
        /// Go to the Tools page and view information about a particular tool
        /// </summary>
        private void GoToToolsTabForSelectedTool(InventoryDisplay inventory)
        {
            // With a null inventory only the page switch happens, and the filters and grid
            // selection stay as they are.
            if (inventory != null)
            {
                //reset filter view
                ToolsTabClearFilter();
                // Filters are cleared and Show All is checked before selecting, so the active
                // filters do not exclude the tool from the grid's view when it is selected.
                ToolsTabShowAllButton.IsChecked = true;

                //view outstanding tool
                ToolsPageDataGrid.SelectedItem = inventory;
            }

            //go to Tools page
            ToolSearchPage.IsSelected = true;
        }

        /// <summary>
        /// Transfer the selected tool
        /// </summary>
        private void OnToolsTabTransferToolClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            // The transfer window is built on first use and kept in mTransferWindow for later
            // clicks.
            if (mToolTransferWindow == null)
            {
                mToolTransferWindow = new ToolTransferWindow(mMediator) { Owner = this };
            }

            // The window is prefilled with the employee, device and item only when the selected
            // tool is issued to an employee. In every other case it opens with all four arguments
            // null.
            if (ToolsPageDataGrid.SelectedItem != null)
            {
                var inventory = (InventoryDisplay)ToolsPageDataGrid.SelectedItem;
                if(inventory.IssuedToEmployee != null)
                {
                    mToolTransferWindow.Show(inventory.IssuedToEmployee, null, inventory.Device, inventory );
                    return;
                }
            }

            mToolTransferWindow.Show(null, null, null, null);
        }

        /// <summary>
        /// Handler for 'Copy' context menu of RFID INVENTORY table.
        /// </summary>
        /// <param name="sender">(Ignore)</param>
        /// <param name="e">(Ignore)</param>
        private void InventoryCopyClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            // Walks from the clicked MenuItem to its ContextMenu, then to the DataGrid the menu
            // was opened on, and takes that grid's selected row. The casts throw if the menu is
            // attached to a different kind of control.
            var inventory = (
                    (InventoryDisplay)
                    (
                        (DataGrid)
                        (
                            (ContextMenu)
                            (((MenuItem)sender).Parent)
                        ).PlacementTarget
                    ).SelectedItem
                );

            if (inventory != null)
            {
                // Same create-or-reuse pattern as OnToolsTabInventoryAddClick. When the window is
                // reused, its collection view is reset to the current inventory view.
                if (mInventoryOptions == null)
                {
                    mInventoryOptions = new InventoryOptions(mMediator, ListOfInventoryView, null, mInputMonitor) { Owner = this };
                }
                else
                {
                    mInventoryOptions.SetupCollectionView(ListOfInventoryView, null);
                }

                // Builds an unsaved item that copies only descriptive data from the source:
                // descriptions, part numbers, user-defined fields, the verification flag, image
                // time, and calibration and inspection dates. It gets the current employee, the
                // current UTC time, RFID detection and an empty status collection. Identifying
                // arguments are fixed values such as -1, 0 and empty strings.
                InventoryDisplay temp = new InventoryDisplay(-1, 0, String.Empty, 0, DetectionTypeFlags.Rfid, inventory.Description, inventory.DefaultDescription, inventory.PartNumber, inventory.DefaultPartNumber,
                                        mMediator.EmployeeCurrent.EmployeeCurrent, DateTime.UtcNow, null, null, String.Empty, null, inventory.UserDefined01, inventory.UserDefined02, inventory.VerificationRequired, inventory.ImageUpdateTime, inventory.CalibrationDate, inventory.InspectionDate,
                                        false, null, new ObservableCollection<InventoryStatusDisplay>(), String.Empty);

                // The source device is preselected only when the user may change its tool info and
                // its hardware takes manually added items (Locker). Otherwise no device is preselected.
                mInventoryOptions.CreateNewAndShow( temp, inventory.Device.CanUserChangeToolInfo && inventory.Device.DeviceHardwareType == DeviceHardwareTypes.Locker ? inventory.Device : null );
            }
        }

        #endregion

        #region Tools Page Event Handler

        /// <summary>
        /// Handles the tool add event, which opens the tool options window.
        /// </summary>
        private void OnToolsTabInventoryAddClick(object sender, System.Windows.RoutedEventArgs e)
        {
            Log.Write("User input");

            // The options window is created once and reused; on reuse only its collection view is
            // reset.
            if (mInventoryOptions == null)
            {
                mInventoryOptions = new InventoryOptions(mMediator, ListOfInventoryView, null, mInputMonitor) { Owner = this };
            }
            else
            {
                mInventoryOptions.SetupCollectionView(ListOfInventoryView, null);
            }

            // The parameterless overload opens a blank item with no source tool and no preselected
            // device.
            mInventoryOptions.CreateNewAndShow();
        }

        /// <summary>
        /// Handles the import event for creating new RFID inventory from an excel file.
        /// </summary>
        private void OnImportRfidInventoryFromFile(object sender, RoutedEventArgs e)
        {
            try
            {
                Log.Write("User input");

                // A non-blank result from the permission check is the message to show the user; a
                // blank result means the user may add inventory.
                var permissionResult = mMediator.InventoryAddPermissionCheck();
                if (!String.IsNullOrWhiteSpace(permissionResult))
                {
                    MessageBox.Show(permissionResult);
                    return;
                }

                // Only a single Excel workbook can be picked. Cancelling or closing the dialog
                // ends the import with nothing changed.
                OpenFileDialog openFileDialog = new OpenFileDialog { Multiselect = false, RestoreDirectory = true };
                openFileDialog.Filter = "Excel Files|*.xls;*.xlsx;*.xlsm";

                if (openFileDialog.ShowDialog() != true)
                {
                    Log.Write("User cancelled at file dialog");
                    return;
                }

                Log.Write("User {0}/{1} requested import of {2}",
                    mMediator.EmployeeCurrent.EmployeeCurrent.Id,
                    mMediator.EmployeeCurrent.EmployeeCurrent.Name,
                    openFileDialog.FileName);

                List<WcfTool> newTools;

                try
                {
                    // The importer is disposed as soon as Import returns, before any validation
                    // runs.
                    using (var import = new RFIDInventoryImportFromExcel(openFileDialog.FileName))
                    {
                        newTools = import.Import(mMediator);
                    }
                }
                catch (Exception ex)
                {
                    // The load error is shown here and then rethrown. The outer catch therefore
                    // also logs it and shows FailedToImportData.
                    Log.Write(Log.Type.Exception, "Failed to load {0}: {1}", openFileDialog.FileName, ex);
                    MessageBox.Show(Common.Resources.GUIStrings.FileLoadFail);
                    throw;
                }

                // Nothing is sent to the service until every row has passed validation. A
                // non-blank tag must be absent from the database and unique within the file. The
                // first conflict shows InvalidRfid and throws, which aborts the whole import. Rows
                // with a blank tag skip both checks.
                foreach (WcfTool newTool in newTools)
                {
                    if (!String.IsNullOrWhiteSpace(newTool.Tag))
                    {
                        //validate a different tag is not already in the db
                        InventoryDisplay rfidDisplay = mMediator.InventoryGetByTag(newTool.Tag);
                        if (rfidDisplay != null)
                        {
                            MessageBox.Show(Common.Resources.GUIStrings.InvalidRfid);
                            throw new ArgumentException(
                                String.Format("{0}: {1}/{2}",
                                Common.Resources.GUIStrings.InvalidRfid,
                                rfidDisplay.Device.SerialNumber,
                                rfidDisplay.Id
                                ));
                        }

                        //validate a different tool in the csv being iterated doesn't have the same tag
                        WcfTool csvWcfTool = newTools.FirstOrDefault(nt => nt.ToolId != newTool.ToolId && !String.IsNullOrWhiteSpace(nt.Tag) && newTool.Tag.Equals(nt.Tag, StringComparison.OrdinalIgnoreCase));
                        if (csvWcfTool != null)
                        {
                            MessageBox.Show(Common.Resources.GUIStrings.InvalidRfid);
                            throw new ArgumentException(
                                String.Format("{0}: {1}/{2}",
                                Common.Resources.GUIStrings.InvalidRfid,
                                csvWcfTool.SerialNumber,
                                csvWcfTool.ToolId
                                ));
                        }
                    }
                }

                // Each distinct serial number is checked once, however many rows use it. The
                // device must exist, must allow tool-info changes and must have hardware that
                // supports manual adds; the first failure aborts the import.
                foreach (string serialNumber in newTools.Select(t => t.SerialNumber).Distinct().ToList())
                {
                    var device = mMediator.DeviceGet(serialNumber);

                    if (device == null)
                    {
                        MessageBox.Show(Common.Resources.GUIStrings.SerialNumberForInvalidDeviceDetected);
                        throw new ArgumentException(String.Format("{0}: {1}", Common.Resources.GUIStrings.SerialNumberForInvalidDeviceDetected, serialNumber));
                    }

                    if (!device.CanUserChangeToolInfo)
                    {
                        MessageBox.Show(Common.Resources.GUIStrings.InventoryAddInsufficientDevicePermissions);
                        throw new ArgumentException(String.Format("{0}: {1}", Common.Resources.GUIStrings.InventoryAddInsufficientDevicePermissions, serialNumber));
                    }

                    if (!DeviceHardware.CanManuallyAddInventoryItem(device.DeviceHardwareType))
                    {
                        MessageBox.Show(Common.Resources.GUIStrings.InventoryAddDeviceDoesNotSupport);
                        throw new ArgumentException(String.Format("{0}: {1}", Common.Resources.GUIStrings.InventoryAddDeviceDoesNotSupport, serialNumber));
                    }
                }

                if (newTools == null)
                {
                    return;
                }

                // A file with no rows passes both validation loops trivially, so it is caught here
                // and nothing is sent.
                if (newTools.Count == 0)
                {
                    Log.Write(Log.Type.Exception, "No inventory items detected in file.");
                    MessageBox.Show(String.Format(Common.Resources.GUIStrings.InventoryNoItemsDetectedInFile));
                    return;
                }

                // The overlay stays up until OnInventoryUpdateFromFileCompleted removes it. The
                // validated list is passed as the worker's argument, so the service calls run off
                // the UI thread.
                PleaseWaitRequest(true, Common.Resources.GUIStrings.InventoryImportingItemsFromFile);

                BackgroundWorker bWorker = new BackgroundWorker();
                bWorker.DoWork += new DoWorkEventHandler(InventoryUpdateFromFileWorker);
                bWorker.RunWorkerCompleted += OnInventoryUpdateFromFileCompleted;
                bWorker.RunWorkerAsync(newTools);
            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.Exception, ex);
                MessageBox.Show(Common.Resources.GUIStrings.FailedToImportData);
            }
        }

        private void InventoryUpdateFromFileWorker(object sender, DoWorkEventArgs e)
        {
            // Runs on a worker thread. The employee id is read once and stamped on every tool
            // sent.
            var newTools = (List<WcfTool>)e.Argument;
            var employeeId = mMediator.EmployeeCurrent.EmployeeCurrent.Id;
            // Progress counts from 1. Each posted update increments count when it runs on the UI
            // thread, so three tools show 1/3, 2/3 and 3/3.
            var count = 1;

            foreach (WcfTool newTool in newTools)
            {
                // BeginInvoke posts the overlay update without making the worker wait for the UI
                // before the service call.
                Application.Current.Dispatcher.BeginInvoke(new Action(() => PleaseWaitRequest(true, Common.Resources.GUIStrings.InventoryImportingItemsFromFile, String.Format("{0}: {1}/{2}", Common.Resources.GUIStrings.InventoryImportingItemsFromFile, count++, newTools.Count))));
                // An exception from a service call ends the loop, so the remaining tools are not
                // sent. The exception arrives as e.Error in the completion handler.
                mMediator.mAdminUpdater.UpdateInventoryToService(newTool, employeeId);
            }
        }

        private void OnInventoryUpdateFromFileCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The overlay is removed whether the worker succeeded or failed. Failures are then
            // logged and reported with FailedToExecute.
            Application.Current.Dispatcher.BeginInvoke(new Action(() => PleaseWaitRequest(false, Common.Resources.GUIStrings.InventoryImportingItemsFromFile)));

            if (e.Error != null)
            {
                Log.Write(Log.Type.Exception, e.Error);
                MessageBox.Show(Common.Resources.GUIStrings.FailedToExecute);
            }
            else
            {
                Log.Write("Completed");
            }
        }

        /// <summary>
        /// This function Release the Excel object 
        /// </summary>
        /// <param name="obj"></param>

        private void ReleaseObject(object obj)
        {
            // Releases a COM reference through Marshal.ReleaseComObject. A failure is logged
            // rather than thrown, and GC.Collect runs in the finally block in both cases.
            try
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(obj);
                obj = null;
            }
            catch (Exception ex)
            {
                obj = null;
                Log.Write(Log.Type.Exception, "Unable to release the Object " + ex.ToString());
            }
            finally
            {
                GC.Collect();
            }
        }

        #endregion

    #endregion

    #region Work Locations Page

        /// <summary>
        /// Edits such as deactivation and zone changes are applied to SelectedLocationEditCopy.
        /// SelectedLocation is the instance passed to LocationIssuedToolsCount. Both raise
        /// PropertyChanged only when the reference changes.
        /// </summary>
        public LocationDisplay SelectedLocation
        {
            get { return mSelectedLocation; }
            set
            {
                if (mSelectedLocation != value)
                {
                    mSelectedLocation = value;
                    OnPropertyChanged("SelectedLocation");
                }
            }
        }

        public LocationDisplay SelectedLocationEditCopy
        {
            get { return mSelectedLocationEditCopy; }
            set
            {
                if (mSelectedLocationEditCopy != value)
                {
                    mSelectedLocationEditCopy = value;
                    OnPropertyChanged("SelectedLocationEditCopy");
                }
            }
        }

        /// <summary>
        /// Set to true by LocationOnRelationshipEdit whenever a relationship control reports an
        /// edit.
        /// </summary>
        public bool SelectedLocationRelationshipsEdited
        {
            get { return mSelectedLocationRelationshipsEdited; }
            set
            {
                if (mSelectedLocationRelationshipsEdited != value)
                {
                    mSelectedLocationRelationshipsEdited = value;
                    OnPropertyChanged("SelectedLocationRelationshipsEdited");
                }
            }
        }

        /// <summary>
        /// The parent and child active flags are cleared by the list selection handler when an item
        /// of that type is deselected. Once both are false, the location display is reset to no
        /// selection.
        /// </summary>
        public bool ParentLocationItemsActive
        {
            get { return mParentLocationItemsActive; }
            set
            {
                if (value != mParentLocationItemsActive)
                {
                    mParentLocationItemsActive = value;
                    OnPropertyChanged("ParentLocationItemsActive");
                }
            }
        }


        public bool ChildLocationItemsActive
        {
            get { return mChildLocationItemsActive; }
            set
            {
                if (value != mChildLocationItemsActive)
                {
                    mChildLocationItemsActive = value;
                    OnPropertyChanged("ChildLocationItemsActive");
                }
            }
        }

        public bool AddingNewLocation
        {
            get { return mAddingNewLocation; }
            set
            {
                if (mAddingNewLocation != value)
                {
                    mAddingNewLocation = value;
                    OnPropertyChanged("AddingNewLocation");
                }
            }
        }

        /// <summary>
        /// Unlike the properties above, this one and the view properties below raise
        /// PropertyChanged on every assignment, even when the value is unchanged.
        /// </summary>
        public bool LocationSelected
        {
            get { return mLocationSelected; }
            set
            {
                mLocationSelected = value;
                OnPropertyChanged("LocationSelected");
            }
        }

        public ICollectionView LocationParentListView
        {
            get { return mLocationParentListView; }
            set
            {
                mLocationParentListView = value;
                OnPropertyChanged("LocationParentListView");
            }
        }

        /// <summary>
        /// Hides null entries, deactivated locations and locations not viewable to the current
        /// employee. It then keeps names that contain the filter text, ignoring case. Empty filter
        /// text keeps every remaining name, because IndexOf("") returns 0; the text "ware" keeps
        /// "Warehouse".
        /// </summary>
        private bool LocationParentListViewFilter(object obj)
        {
            var location = obj as LocationDisplay;
            if (location == null || location.Deactivated || !location.ViewableToCurrentEmployee)
            {
                return false;
            }

            return location.Name.IndexOf(ParentLocationFilterBox.Text, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        public ICollectionView LocationChildListView
        {
            get { return mLocationChildListView; }
            set
            {
                mLocationChildListView = value;
                OnPropertyChanged("LocationChildListView");
            }
        }

        /// <summary>
        /// Same rules as the parent filter, but the text comes from ChildLocationFilterBox.
        /// </summary>
        private bool LocationChildListViewFilter(object obj)
        {
            var location = obj as LocationDisplay;
            if (location == null || location.Deactivated || !location.ViewableToCurrentEmployee)
            {
                return false;
            }

            return location.Name.IndexOf(ChildLocationFilterBox.Text, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        public ICollectionView LocationDeviceListView
        {
            get { return mLocationDeviceListView; }
            set
            {
                mLocationDeviceListView = value;
                OnPropertyChanged("LocationDeviceListView");
            }
        }

        public ICollectionView LocationGroupListView
        {
            get { return mLocationGroupListView; }
            set
            {
                mLocationGroupListView = value;
                OnPropertyChanged("LocationGroupListView");
            }
        }

        public ICollectionView LocationListOfParentsForChildView
        {
            get { return mLocationListOfParentsForChildView; }
            set
            {
                mLocationListOfParentsForChildView = value;
                OnPropertyChanged("LocationListOfParentsForChildView");
            }
        }

        /// <summary>
        /// Used for the related-location lists. It only drops deactivated entries and applies no
        /// viewability or name check.
        /// </summary>
        private bool LocationListOfRelatedLocationsViewFilter(object obj)
        {
            var location = obj as LocationDisplay;
            return location != null && !location.Deactivated;
        }

        public ICollectionView LocationListOfChildrenForParentView
        {
            get { return mLocationListOfChildrenForParentView; }
            set
            {
                mLocationListOfChildrenForParentView = value;
                OnPropertyChanged("LocationListOfChildrenForParentView");
            }
        }

        public ICollectionView LocationZonesView
        {
            get { return mLocationZonesView; }
            set
            {
                mLocationZonesView = value;
                OnPropertyChanged("LocationZonesView");
            }
        }

        #region Work Locations Event Handlers

        private void LocationOnSaveChangesClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");

            LocationSaveChanges();
        }

        private void LocationOnClearChangesClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");

            LocationClearChanges();
        }

        /// <summary>
        /// This handler only ever sets the flag to true; it never clears it.
        /// </summary>
        private void LocationOnRelationshipEdit(object sender, System.EventArgs e)
        {
            SelectedLocationRelationshipsEdited = true;
        }

        private void LocationOnNewParentClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");

            // Ignored while a new location is already being added, or while
            // LocationAreEditsResolved reports unresolved edits.
            if (AddingNewLocation || !LocationAreEditsResolved())
            {
                return;
            }

            LocationStartAddingNew(LocationTypes.Parent);
        }

        private void LocationOnNewChildClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");

            if (AddingNewLocation || !LocationAreEditsResolved())
            {
                return;
            }

            LocationStartAddingNew(LocationTypes.Child);
        }

        private void LocationOnDeactivateClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");

            // The prompt wording depends on whether the edit copy is a parent or a child location.
            string selectionText = SelectedLocationEditCopy.Type == LocationTypes.Parent ? Common.Resources.GUIStrings.DeactivateParentLocation : Common.Resources.GUIStrings.DeactivateChildLocation;

            if (MessageBoxResult.Yes != MessageBox.Show(selectionText, Common.Resources.GUIStrings.Warning, MessageBoxButton.YesNo, MessageBoxImage.Question))
            {
                Log.Write("Deactivate cancelled by user after Are You Sure prompt");
                return;
            }

            // The second confirmation appears only when tools are still issued at the location,
            // with the count shown in the message, for example 3.
            int toolCount = mMediator.LocationIssuedToolsCount(SelectedLocation);
            if (toolCount > 0 && MessageBoxResult.Yes != MessageBox.Show(String.Format(Common.Resources.GUIStrings.LocationDeactivateWithIssuedTools, toolCount), Common.Resources.GUIStrings.Warning, MessageBoxButton.YesNo, MessageBoxImage.Question))
            {
                Log.Write("Deactivate cancelled by user after remaining issued tools Are You Sure prompt");
                return;
            }

            // Deactivation goes through the normal save path: the edit copy is flagged and then
            // saved at once.
            SelectedLocationEditCopy.Deactivated = true;
            LocationSaveChanges();
        }


        private void LocationOnListboxesSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Reverting the selection below raises this handler again. The flag makes that
                // follow-up event return without re-checking edits, and resets itself so the next
                // real selection is handled.
                if (mLocationPreviousNavigationWasCanceled)
                {
                    mLocationPreviousNavigationWasCanceled = false;
                    return;
                }

                if (!LocationAreEditsResolved())
                {
                    mLocationPreviousNavigationWasCanceled = true;

                    var listBox = e.Source as ListBox;

                    // While a new location is being added, the list is simply deselected.
                    // Otherwise the first previously selected item is restored, or nothing is
                    // selected if there was none.
                    if (AddingNewLocation)
                    {
                        listBox.SelectedItem = null;
                    }
                    else
                    {
                        if (e.RemovedItems != null && e.RemovedItems.Count > 0)
                        {
                            listBox.SelectedItem = e.RemovedItems[0];
                        }
                        else
                        {
                            listBox.SelectedItem = null;
                        }
                    }
                }
                else // updating for new selection or the deselect that comes after a multiple selection state
                {
                    // A newly added item updates the display for that location. When an item is
                    // only removed, the active flag for its type is cleared, and the display is
                    // reset only when neither list still has an active item. For example,
                    // deselecting a child while a parent is active leaves the display showing the
                    // parent.
                    if (e != null && e.AddedItems != null && e.AddedItems.Count > 0)
                    {
                        var ld = (LocationDisplay)e.AddedItems[0];
                        LocationUpdateDisplayForSelectionChanged(ld);
                    }
                    else if (e != null && e.RemovedItems != null && e.RemovedItems.Count > 0)
                    {
                        var ld = (LocationDisplay)e.RemovedItems[0];

                        if (ld.Type == LocationTypes.Parent)
                        {
                            ParentLocationItemsActive = false;
                        }
                        else if (ld.Type == LocationTypes.Child)
                        {
                            ChildLocationItemsActive = false;
                        }

                        if (ParentLocationItemsActive == false && ChildLocationItemsActive == false)
                        {
                            LocationUpdateDisplayForSelectionChanged(null);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.Exception, "OnParentLocationListboxSelectionChanged failed: {0}", ex);
                MessageBox.Show(Common.Resources.GUIStrings.UnhandledError);
            }
        }

        private void LocationOnTabControlSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Marking the event handled stops a TabControl's SelectionChanged from bubbling up and
            // reaching this list-selection logic or outer handlers. Events from other sources pass
            // through untouched.
            if (e.Source is TabControl)
            {
                e.Handled = true;
            }
        }


        private void LocationOnChildFilterBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            // The child list view is refreshed only while the Work Locations page is selected.
            if (WorkLocationsPage.IsSelected)
            {
                LocationChildListView.Refresh();
            }
        }

        private void LocationOnParentFilterBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            if (WorkLocationsPage.IsSelected)
            {
                LocationParentListView.Refresh();
            }
        }

        private void LocationOnZoneChanged(object sender, SelectionChangedEventArgs e)
        {
            // Deselection events carry no added item and are ignored. Clearing the zone goes
            // through LocationOnZoneClearClick instead.
            if (e.AddedItems.Count == 0)
            {
                return;
            }

            var zone = e.AddedItems[0] as ZoneDisplay;
            if (zone == null || SelectedLocationEditCopy == null)
            {
                return;
            }

            // The zone is assigned only when it differs from the current one, so the edit copy is
            // not set again on a redundant selection event.
            if (SelectedLocationEditCopy.Zone != zone)
            {
                SelectedLocationEditCopy.Zone = zone;
            }
        }

        private void LocationOnZoneClearClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");

            // Clearing the zone changes only the edit copy and does nothing when no location is
            // being edited.
            if(SelectedLocationEditCopy != null)
            {
                SelectedLocationEditCopy.Zone = null;
            }
        }

        #endregion
        #endregion
        #endregion
    }
}
