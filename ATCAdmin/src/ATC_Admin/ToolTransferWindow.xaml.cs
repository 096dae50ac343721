/*
 * Runs a window that moves issued tools from one employee to another, optionally narrowed to one
 * box (a DeviceDisplay) and one tool within it. The constructor builds sorted, filtered collection
 * views over the mediator's employee and device lists and over a local issued-inventory
 * collection. Show takes a snapshot of transferable issued inventory, refreshes the views and
 * applies any preselected values. Each filter reads the current combobox selections and the
 * snapshot, so every selection handler recomputes the destination access list and then calls
 * RefreshComboboxes to re-run all filters. The transfer click packs the selections into a
 * ToolTransferData and hands it to the mediator's updater.
 */
using ATC_Admin.BusinessClasses;
using DranoRio;
using DranoRio.DisplayClasses;
using Common.Resources;
using AlriTra.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace ATC_Admin
{
    /// <summary>
    /// Interaction logic for ToolTransfer.xaml
    /// </summary>
    public partial class ToolTransferWindow : Window
    {
        /// <summary>
        /// Supplies the employee, device and inventory lists, the access-list builder, the current
        /// user and the updater used for the transfer.
        /// </summary>
        private AdminMediator mMediator = null;

        /// <summary>
        /// Distinct employees and devices holding items in the snapshot taken by Show;
        /// DevicesFilter reads the device list.
        /// </summary>
        List<EmployeeDisplay> mEmployeesWithIssuedInventory = new List<EmployeeDisplay>();
        List<DeviceDisplay> mDevicesWithIssuedInventory = new List<DeviceDisplay>();

        /// <summary>
        /// Snapshot of transferable issued inventory taken in Show; the source, device and
        /// inventory filters test against it rather than against the mediator's live list.
        /// </summary>
        List<InventoryDisplay> mIssuedInventory = new List<InventoryDisplay>();

        /// <summary>
        /// Employees allowed as destination; DestinationEmployeesFilter excludes anyone not in it,
        /// and the selection handlers rebuild it for the chosen box or source.
        /// </summary>
        List<EmployeeDisplay> mEmployeeAccessList = new List<EmployeeDisplay>();

        /// <summary>
        /// Views bound by the XAML through DataContext = this; each setter raises PropertyChanged
        /// so a replaced view reaches the bindings.
        /// </summary>
        private ICollectionView mListOfSourceEmployees = null;

        public ICollectionView ListOfSourceEmployees
        {
            get { return mListOfSourceEmployees; }
            set { mListOfSourceEmployees = value; OnPropertyChanged("ListOfSourceEmployees"); }
        }

        private ICollectionView mListOfDestinationEmployees = null;

        public ICollectionView ListOfDestinationEmployees
        {
            get { return mListOfDestinationEmployees; }
            set { mListOfDestinationEmployees = value; OnPropertyChanged("ListOfDestinationEmployees"); }
        }

        private ICollectionView mListOfDevices = null;

        public ICollectionView ListOfDevices
        {
            get { return mListOfDevices; }
            set { mListOfDevices = value; OnPropertyChanged("ListOfDevices"); }
        }

        private ICollectionView mListOfInventory = null;

        public ICollectionView ListOfInventory
        {
            get { return mListOfInventory; }
            set { mListOfInventory = value; OnPropertyChanged("ListOfInventory"); }
        }

        /// <summary>
        /// Backing list for ListOfInventory; Show clears and refills it so the view keeps the same
        /// source instance.
        /// </summary>
        private RangeObservableCollection<InventoryDisplay> mIssuedInventoryInSystem = new RangeObservableCollection<InventoryDisplay>();

        public RangeObservableCollection<InventoryDisplay> IssuedInventoryInSystem
        {
            get { return mIssuedInventoryInSystem; }
            set { mIssuedInventoryInSystem = value; OnPropertyChanged("IssuedInventoryInSystem"); }
        }
        /// <summary>
        /// All set up for the window so the appropriate lists can be used to populate the comboboxes
        /// </summary>
        /// <param name="mediator"></param>
        public ToolTransferWindow(AdminMediator mediator)
        {
            mMediator = mediator;

            // Binding paths in the XAML resolve against this window's properties.
            DataContext = this;

            mEmployeeAccessList = mMediator.CreateEmployeeAccessList(null);

            // Source and destination views share one collection but get separate views, so each
            // can carry its own filter and the current item of one does not move the other.
            ListOfSourceEmployees = new CollectionViewSource() { Source = mMediator.EmployeesInSystemDisplay }.View;
            ListOfSourceEmployees.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
            ListOfSourceEmployees.Filter = SourceEmployeesFilter;

            ListOfDestinationEmployees = new CollectionViewSource() { Source = mMediator.EmployeesInSystemDisplay }.View;
            ListOfDestinationEmployees.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
            ListOfDestinationEmployees.Filter = DestinationEmployeesFilter;

            ListOfDevices = new CollectionViewSource() { Source = mMediator.DevicesInSystemDisplay }.View;
            ListOfDevices.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
            ListOfDevices.Filter = DevicesFilter;


            // Starts empty, so InventoryFilter, which does not null-check the comboboxes, is not
            // called before InitializeComponent creates them.
            ListOfInventory = new CollectionViewSource() { Source = IssuedInventoryInSystem }.View;
            ListOfInventory.SortDescriptions.Add(new SortDescription("PartNumber", ListSortDirection.Ascending));
            ListOfInventory.Filter = InventoryFilter;

            // Runs after the views exist; until it runs the combobox fields are null, which is why
            // most filters check them for null.
            InitializeComponent();
        }

        /// <summary>
        /// Null arguments leave the matching combobox unset; a tool is only preselected when a
        /// device is also given.
        /// </summary>
        public void Show(EmployeeDisplay sourceEmployee, EmployeeDisplay destinationEmployee, DeviceDisplay selectedDevice, InventoryDisplay selectedInventory)
        {
            // Resets the access list and selections left over from a previous Show of the same
            // instance.
            ClearChanges();

            // An item qualifies only if it is issued to someone, not deactivated, and on a device
            // whose CanUserTransferCustody is true; the query is deferred and is re-run by each
            // later use.
            IEnumerable<InventoryDisplay> intermediary = mMediator.InventoryInSystemDisplay.Where(
                        t => (t.IssuedToEmployee != null) && !t.Deactivated && t.Device.CanUserTransferCustody);

            mIssuedInventory = intermediary.ToList();

            ((System.Collections.ObjectModel.Collection<InventoryDisplay>)IssuedInventoryInSystem).Clear();

            IssuedInventoryInSystem.AddRange(mIssuedInventory);

            //mIssuedInventory and IssuedInventoryInSystem will have the same information

            mEmployeesWithIssuedInventory = intermediary.Select(t => t.IssuedToEmployee).Distinct().ToList();

            // Devices outside this list never appear in the box combobox.
            mDevicesWithIssuedInventory = intermediary.Select(t => t.Device).Distinct().ToList();

            // The first refresh puts the new snapshot into the views before the preselected items
            // are assigned; the second re-runs the filters against those selections.
            RefreshComboboxes();

            if (sourceEmployee != null)
            {
                SourceEmployeeCombobox.SelectedItem = sourceEmployee;
            }

            if (destinationEmployee != null)
            {
                DestinationEmployeeCombobox.SelectedItem = destinationEmployee;
            }

            if (selectedDevice != null)
            {
                BoxesCombobox.SelectedItem = selectedDevice;

                if (selectedInventory != null)
                {
                    ToolsCombobox.SelectedItem = selectedInventory;
                }
            }

            RefreshComboboxes();           

            base.Show();
        }

        /// <summary>
        /// Cancels the close and collapses the window, keeping this instance and its views for the
        /// next Show; Close in the transfer handler goes through here as well if this is attached
        /// to Closing.
        /// </summary>
        private void OnClosingTransferTool(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
            Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Keeps employees who hold snapshot items on the selected box, or any snapshot item when
        /// no box is chosen, and who are not deactivated. Example: if Ann holds tools only in box A
        /// and box B is selected, Ann is hidden.
        /// </summary>
        public bool SourceEmployeesFilter(object item)
        {
            EmployeeDisplay sourceEmployee = item as EmployeeDisplay;

            //First, we check what is selected, a device or not
            //if a device, then we check whether any inventory objects
            //within the system exist for that device and the given employee
            if (BoxesCombobox != null && BoxesCombobox.SelectedItem != null)
            {
                var device = BoxesCombobox.SelectedItem as DeviceDisplay;
                if (!mIssuedInventory.Any(it => it.IssuedToEmployee == sourceEmployee && it.Device == device))
                {
                    return false;
                }
            }
            else if (!mIssuedInventory.Any(it => it.IssuedToEmployee == sourceEmployee))
            {
                return false;
            }
            return !sourceEmployee.Deactivated;
        }

        /// <summary>
        /// Hides every destination until a source is picked, then requires membership in the access
        /// list, a different employee from the source, a non-blank Badge and an active record.
        /// </summary>
        public bool DestinationEmployeesFilter(object item)
        {
            if (SourceEmployeeCombobox == null) return false;
            if ((EmployeeDisplay)SourceEmployeeCombobox.SelectedItem == null ) return false;
            EmployeeDisplay destinationEmployee = item as EmployeeDisplay;

            //1. If either the box or source has been selected, the destination must be on list of employee access
            if ((BoxesCombobox != null && BoxesCombobox.SelectedItem != null) ||
                (SourceEmployeeCombobox != null && SourceEmployeeCombobox.SelectedItem != null))
            {
                if (!mEmployeeAccessList.Any(eal => eal == destinationEmployee))
                {
                    return false;
                }
            }
            //2. If both the box or source have been selected, the destination must be not the same
            if (SourceEmployeeCombobox != null && SourceEmployeeCombobox.SelectedItem != null &&
                SourceEmployeeCombobox.SelectedItem as EmployeeDisplay == destinationEmployee)
            {
                return false;
            }
            if (string.IsNullOrWhiteSpace(destinationEmployee.Badge)) return false;
            return !destinationEmployee.Deactivated;
        }


        /// <summary>
        /// Shows only active devices in the snapshot and, once a source is picked, only those where
        /// that source holds at least one snapshot item.
        /// </summary>
        public bool DevicesFilter(object item)
        {
            DeviceDisplay device = item as DeviceDisplay;

            if (!mDevicesWithIssuedInventory.Contains(device))
            {
                return false;
            }

            if (SourceEmployeeCombobox != null && SourceEmployeeCombobox.SelectedItem != null)
            {
                var sourceEmployee = SourceEmployeeCombobox.SelectedItem as EmployeeDisplay;

                if (!mIssuedInventory.Any(it => it.IssuedToEmployee == sourceEmployee && it.Device == device))
                {
                    return false;
                }
            }

            return !device.Deactivated;
        }

        /// <summary>
        /// Lists nothing until a box is chosen, then only items on that box, further limited to the
        /// source's items when a source is picked.
        /// </summary>
        public bool InventoryFilter(object item)
        {
            InventoryDisplay filteredInventory = item as InventoryDisplay;

            if (BoxesCombobox.SelectedItem == null)
            {
                return false;
            }

            if ((SourceEmployeeCombobox.SelectedItem != null) &&
                ((EmployeeDisplay)SourceEmployeeCombobox.SelectedItem) != filteredInventory.IssuedToEmployee)
            {
                return false;
            }

            if (((DeviceDisplay)BoxesCombobox.SelectedItem) != filteredInventory.Device)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Shared handler that only re-runs the filters without touching the access list.
        /// </summary>
        void OnSelectionChange(object sender, EventArgs e)
        {
            RefreshComboboxes();
        }

        /// <summary>
        /// Only when no box is selected, rebuilds the access list as the intersection of the lists
        /// for every device on which the source holds items. Example: source holds items in boxes A
        /// and B, so the list becomes access(A) ∩ access(B). If the source holds nothing, the loop
        /// does not run and the list is unchanged.
        /// </summary>
        void OnSourceSelectionChange(object sender, EventArgs e) //if source box has changed, we should update list of destination employees and any devices
        {
            if (SourceEmployeeCombobox != null && SourceEmployeeCombobox.SelectedItem != null && (BoxesCombobox == null || BoxesCombobox.SelectedItem == null))
            {
                var sourceEmployee = SourceEmployeeCombobox.SelectedItem as EmployeeDisplay;

                var intermediary = mIssuedInventory.Where(it => it.IssuedToEmployee == sourceEmployee).Select(it => it.Device).Distinct();

                bool first = true;
                foreach (var potentialConstraints in intermediary)
                {
                    //find the employees capable to take this bag for destination
                    var temp = mMediator.CreateEmployeeAccessList(potentialConstraints);
                    if (first)
                    {
                        mEmployeeAccessList = temp;
                        first = false;
                    }
                    else
                    {
                        // Intersect compares using EmployeeDisplay's equality, so the result
                        // depends on that type's Equals.
                        mEmployeeAccessList = mEmployeeAccessList.Intersect(temp).ToList();
                    }
                }
                
            }

            RefreshComboboxes();
        }

        void OnDeviceSelectionChange(object sender, EventArgs e) //if bag has changed, we should update list of destination employees and inventory
        {
            if (BoxesCombobox != null && BoxesCombobox.SelectedItem != null)
            {
                var selectedDevice = BoxesCombobox.SelectedItem as DeviceDisplay;
                // This replaces any intersection built from the source employee, so the
                // destination list now follows only the chosen box. Clearing the box rebuilds the
                // list from the source employee.
                mEmployeeAccessList = mMediator.CreateEmployeeAccessList(selectedDevice);
            }
            else
            {
                mEmployeeAccessList = mMediator.CreateEmployeeAccessList(null);
                // Re-applies the source-based intersection on top of the freshly reset list.
                OnSourceSelectionChange(sender, e);
            }

            RefreshComboboxes();
        }
        
        void OnInventorySelectionChange(object sender, EventArgs e)
        {
            RefreshComboboxes();
        }

        /// <summary>
        /// Returns silently without saving if either employee is missing; box and tool are optional
        /// and are sent as null when unselected.
        /// </summary>
        void OnTransferInventoryClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");

            ToolTransferData transfer = new ToolTransferData();

            // Records which signed-in user performed the transfer.
            transfer.CurrentEmployeeId = mMediator.EmployeeCurrent.EmployeeCurrent.Id;

            if (SourceEmployeeCombobox != null && SourceEmployeeCombobox.SelectedItem != null)
            {
                transfer.SourceEmployeeId = (SourceEmployeeCombobox.SelectedItem as EmployeeDisplay).Id;
            }
            else
            {
                return;
            }

            if (DestinationEmployeeCombobox != null && DestinationEmployeeCombobox.SelectedItem != null)
            {
                transfer.DestinationEmployeeId = (DestinationEmployeeCombobox.SelectedItem as EmployeeDisplay).Id;
            }
            else
            {
                return;
            }

            if (BoxesCombobox != null && BoxesCombobox.SelectedItem != null)
            {
                transfer.SerialNumber = (BoxesCombobox.SelectedItem as DeviceDisplay).SerialNumber;
            }
            else
            {             
                transfer.SerialNumber = null;
            }

            if (ToolsCombobox != null && ToolsCombobox.SelectedItem != null)
            {
                transfer.ToolId = (ToolsCombobox.SelectedItem as InventoryDisplay).Id;
            }
            else
            {
                transfer.ToolId = null;
            }

            try
            {
                // On failure the error is logged and shown, but the window still closes below.
                mMediator.mAdminUpdater.TransferTools(transfer);
            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.Error, "Failed: {0}", ex);

                MessageBox.Show(GUIStrings.FailedToSaveChanges);
            }

            Close();
        }

        void OnClearChangesClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            ClearChanges();
        }

        /// <summary>
        /// Called from Show and from the clear button; restores the access list for no device
        /// before clearing selections.
        /// </summary>
        void ClearChanges()
        {
            mEmployeeAccessList = mMediator.CreateEmployeeAccessList(null);

            // Clear combobox selections
            SourceEmployeeCombobox.SelectedItem = null;
            DestinationEmployeeCombobox.SelectedItem = null;
            BoxesCombobox.SelectedItem = null;
            ToolsCombobox.SelectedItem = null;
        }

        /// <summary>
        /// Each refresh re-runs that view's filter, so the lists follow the latest selections and
        /// access list.
        /// </summary>
        private void RefreshComboboxes()
        {
            ListOfSourceEmployees.Refresh();
            ListOfDestinationEmployees.Refresh();
            ListOfDevices.Refresh();

            RefreshInventoryCombobox();
        }

        /// <summary>
        /// The tool combobox and its title are shown only while a box is selected; the inventory
        /// view is only refreshed then, since InventoryFilter rejects everything with no box.
        /// </summary>
        private void RefreshInventoryCombobox()
        {
            if (ToolsCombobox != null)
            {
                if (BoxesCombobox.SelectedItem != null)
                {
                    ToolsCombobox.Visibility = Visibility.Visible;
                    ToolsTitle.Visibility = Visibility.Visible;
                    ListOfInventory.Refresh();
                }
                else
                {
                    ToolsCombobox.Visibility = Visibility.Collapsed;
                    ToolsTitle.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Raised by the view and collection property setters so bindings pick up replaced values.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the handler to a local first avoids invoking a delegate that another thread
            // removed after the null check.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
