/*
 * Decides when the History tab's event list and the Dashboard's device and inventory views are
 * rebuilt after data changes. Each refresh runs only while its tab is selected; otherwise the
 * matching defer flag is set instead. The History handler also skips changes that cannot affect
 * the list's current sort or filters. Dashboard counts are exposed as properties, and
 * OnPropertyChanged raises the notification event for bindings.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using ATC_Admin.BusinessClasses;
using Microsoft.Practices.Composite.Events;
using DranoRio.DisplayClasses;
using AlriTra.Common;

namespace ATC_Admin
{
    /// <summary>
    ///     Interaction logic for MainWindowLayout.xaml
    /// </summary>
    public partial class MainWindow : INotifyPropertyChanged
    {
        /// <summary>
        /// Called with the kind of data that changed. It refreshes ListOfEvents only when that kind
        /// is part of a current sort description or one of its filter boxes has text, because a
        /// change elsewhere cannot reorder or refilter the list.
        /// </summary>
        private void HistoryTabUpdateHandler(ViewRefreshTarget target)
        {
            // Once a deferred refresh is pending, later changes add nothing, so they return at
            // once; a null view has nothing to refresh.
            if (mHistoryTabDeferRefresh || ListOfEvents == null)
                return;

            switch (target)
            {
                case ViewRefreshTarget.ParentLocation:
                    // Example: with the list sorted by "ParentLocation.Name", or text in the
                    // parent filter box, a renamed parent location may move or hide rows, so it
                    // needs a refresh.
                    if (ListOfEvents.SortDescriptions.Any(sd => sd.PropertyName == "ParentLocation.Name") || !string.IsNullOrEmpty(HistoryTabParentFilterBox.Text))
                    {
                        // Refresh at once only if the History tab is visible; otherwise just mark
                        // the list stale.
                        if (HistoryPage.IsSelected)
                            ListOfEvents.Refresh();
                        else
                            mHistoryTabDeferRefresh = true;
                    }
                    break;
                case ViewRefreshTarget.ChildLocation:
                    if (ListOfEvents.SortDescriptions.Any(sd => sd.PropertyName == "ChildLocation.Name") || !string.IsNullOrEmpty(HistoryTabChildFilterBox.Text))
                    {
                        if (HistoryPage.IsSelected)
                            ListOfEvents.Refresh();
                        else
                            mHistoryTabDeferRefresh = true;
                    }
                    break;
                case ViewRefreshTarget.Device:
                    if (ListOfEvents.SortDescriptions.Any(sd => sd.PropertyName == "Device.Name" || sd.PropertyName == "Device.DeviceId") || !string.IsNullOrEmpty(HistoryTabBoxNameFilterBox.Text) || !string.IsNullOrEmpty(HistoryTabBoxIdFilterBox.Text))
                    {
                        if (HistoryPage.IsSelected)
                            ListOfEvents.Refresh();
                        else
                            mHistoryTabDeferRefresh = true;
                    }
                    break;
                case ViewRefreshTarget.Inventory:
                // Alias falls through to the Inventory case and uses the same sort and filter
                // checks.
                case ViewRefreshTarget.Alias:
                    if (ListOfEvents.SortDescriptions.Any(sd => sd.PropertyName == "Inventory.PartNumber" || sd.PropertyName == "Inventory.Description") || !string.IsNullOrEmpty(HistoryTabToolNameFilterBox.Text) || !string.IsNullOrEmpty(HistoryTabPartNumberFilterBox.Text))
                    {
                        if (HistoryPage.IsSelected)
                            ListOfEvents.Refresh();
                        else
                            mHistoryTabDeferRefresh = true;
                    }
                    break;
                case ViewRefreshTarget.Employee:
                    // Changes count whether the sort or filter is on the acting employee or on the
                    // affected employee.
                    if (ListOfEvents.SortDescriptions.Any(sd => sd.PropertyName == "Employee.Name" || sd.PropertyName == "AffectedEmployee.Name") || !string.IsNullOrEmpty(HistoryTabEmployeeFilterBox.Text) || !string.IsNullOrEmpty(HistoryTabAffectedEmployeeFilterBox.Text))
                    {
                        if (HistoryPage.IsSelected)
                            ListOfEvents.Refresh();
                        else
                            mHistoryTabDeferRefresh = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// Recomputes the dashboard's device totals and refreshes the online and offline lists, or
        /// sets the dashboard defer flag when that tab is hidden.
        /// </summary>
        private void RefreshAllDevicesOnlineViews()
        {
            if (DashboardPage.IsSelected)
            {
                // Deactivated devices are left out of all three counts.
                AllBoxesCount = mMediator.DevicesInSystemDisplay.Count(dev => !dev.Deactivated);
                AllBoxesOnlineCount = mMediator.DevicesInSystemDisplay.Count(dev => dev.Online && !dev.Deactivated);
                // Derived rather than counted again: 10 active devices with 7 online gives 3
                // offline.
                AllBoxesOfflineCount = AllBoxesCount - AllBoxesOnlineCount;
                BoxesOnlineView.Refresh();
                BoxesOfflineView.Refresh();
            }
            else
                mDashboardTabDeferRefresh = true;
        }

        private void RefreshAllInventoryViews()
        {
            if (DashboardPage.IsSelected)
            {
                var startTime = DateTime.UtcNow;
                // ToList runs the filter once, so all three dashboard refreshes below work on the
                // same snapshot of issued, viewable, active inventory.
                var inventoryWithEmployees = mMediator.InventoryInSystemDisplay.Where(t => t.IssuedToEmployee != null && t.Device.ViewableToCurrentEmployee && !t.Deactivated).ToList();
                DashboardRefreshEmployeeWithToolsBarChart(inventoryWithEmployees);

                DashboardRefreshBoxesWithToolsBarChart(inventoryWithEmployees);

                DashboardRefreshToolStatus(inventoryWithEmployees);
                // Logs how long the three dashboard refreshes took together.
                Log.Write("REFRESH TOOK {0}", DateTime.UtcNow - startTime);
            }
            else
                mDashboardTabDeferRefresh = true;
        }

        #region INotifyPropertyChanged Code

        //This function let the viewmodel know that something in it's stuff has changed
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The null check avoids invoking the event when nothing has subscribed to it.
            if (PropertyChanged != null) PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
        
    }
}
