/*
 * Drives the filter panel on the main window's reports page. Selecting the page checks the report
 * DLL files and runs one-time setup, and choosing a report type updates the selection state; both
 * then call ReportsSetFilterVisibility. That method switches on the selected report's Id to refill
 * the relevant combo boxes from the mediator's collections and to show or hide every filter
 * control and date/interval flag. Custom, missing or unrecognized reports fall back to
 * DisableAllFilters. Most Fill methods clear and rebuild their box, keep items viewable to the
 * current employee plus an optional already-selected item, and add an all-values entry built from
 * the resource string.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using ATC_Admin.BusinessClasses;

using DranoRio;
using DranoRio.DisplayClasses;

using AlriTra.Common;
using System.IO;
using Common;

namespace ATC_Admin
{
    public partial class MainWindow
    {
        #region Reports Elements
        /// <summary>
        /// Bindable flag for whether the interval filter is shown. Setting the same value again
        /// raises no PropertyChanged, so the repeated assignments in ReportsSetFilterVisibility
        /// only notify when the flag actually flips.
        /// </summary>
        public bool ReportShowInterval
        {
            get { return mReportShowInterval; }
            set
            {
                if (mReportShowInterval != value)
                {
                    mReportShowInterval = value;
                    OnPropertyChanged("ReportShowInterval");
                }
            }
        }
        #endregion
        
        #region Reports Events
        /// <summary>
        /// Runs on every visit to the reports page. It checks the report DLLs until one pass finds
        /// all of them, initializes the report views and Interval on the first visit only, and
        /// always ends by reapplying the filter layout for the current SelectedReport.
        /// </summary>
        private void ReportsOnReportsPageSelected()
        {
            Log.Write("Page Selected");

            //check to makes sure Factory Patch file exists
            if (!mReportDLLVerified)
            {
                // The flag collects results over the whole list instead of stopping at the first
                // gap, so every missing file is logged before the single message box appears.
                bool missingFile = false;
                foreach(string dll in mReportDlls)
                {
                    if(!File.Exists(dll))
                    {
                        missingFile = true;
                        Log.Write(Log.Type.ERROR, "Could not find file {0}", dll);
                    }
                }
                if (missingFile)
                {
                    // On failure, mReportDLLVerified stays false and the user is sent to the
                    // dashboard, so the check runs again on the next visit to this page.
                    MessageBox.Show(Common.Resources.GUIStrings.MissingReportsPatch);
                    DashboardPage.IsSelected = true;
                }
                else { mReportDLLVerified = true; }
            }
            // mFirstTimeReportsTab is cleared before the setup calls, so the view initialization
            // and the Interval assignment happen only once per window.
            if (mFirstTimeReportsTab)
            {
                mFirstTimeReportsTab = false;

                ScheduledReportsViewsInitialize();
                ReportsListViewInitialize();
                Interval = new TimeSpanDisplay(0, 44640, 1440);

                //IT0018467; When first shown, the combo box should show this label (on its second use, the focused value will retain)
                ReportTypeListBox.SelectedItem = null;
            }
            // Runs on every visit, so the visible filter boxes are refilled from the mediator's
            // current collections. With no report selected it hides all filters.
            ReportsSetFilterVisibility(this.SelectedReport);
        }
        /// <summary>
        /// A non-empty AddedItems means a report was picked, and its first item becomes
        /// SelectedReport. A cleared selection, such as the one forced on the first page visit,
        /// hides all filters, resets the custom flag and asks the user to select a report.
        /// </summary>
        private void ReportsOnReportTypeSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e != null && e.AddedItems != null && e.AddedItems.Count > 0)
            {
                // The cast assumes every item in the report type list is a ReportDisplay. Any
                // other item type would throw InvalidCastException here.
                this.SelectedReport = (ReportDisplay)e.AddedItems[0];
                this.IsReportCustom = this.SelectedReport.Custom;
                ReportsSetFilterVisibility(this.SelectedReport);
                this.ReportSelected = true;
                this.ReportsUserClue = Common.Resources.GUIStrings.RunReport;
            }
            else
            {
                this.ReportSelected = false;
                DisableAllFilters();
                this.IsReportCustom = false;
                this.ReportsUserClue = Common.Resources.GUIStrings.SelectReport;
            }
            //we need to refree the commands again
            ScheduledReportsListView.Refresh();
        }
        /// <summary>
        /// Only non-custom reports get built-in filters. A null or custom report goes straight to
        /// DisableAllFilters. Every case sets all three show flags and the visibility of all eleven
        /// filter controls, so nothing keeps the state left by the previously chosen report type.
        /// The zone filter is hidden in every case.
        /// </summary>
        private void ReportsSetFilterVisibility(DranoRio.DisplayClasses.ReportDisplay selectedReport)
        {
            if (selectedReport != null && !selectedReport.Custom)
            {
                // Set before the switch so each case keeps it. The default case goes through
                // DisableAllFilters, which clears it again.
                ReportIsForwardLooking = (selectedReport.IntervalBehavior == ReportIntervalOptions.ForwardLooking);
                // Resets the interval type box to its first entry each time a built-in report is
                // chosen.
                ReportIntervalType.SelectedIndex = 0;
                // The numeric Id is cast to ReportTypes. An Id that matches no case, including a
                // value outside the enum, reaches the default branch.
                switch ((ReportTypes)selectedReport.Id)
                {
                    // No date or interval inputs. It filters only by box, part number and drawer.
                    case ReportTypes.ToolInventory:
                        {
                            // Passing null adds no extra item to keep, so only entries viewable to
                            // the current employee are listed. Every call in this method passes
                            // null.
                            FillReportBoxName(null);
                            FillReportPartNumber(null);
                            FillReportDrawer();
                            ReportShowStartDate = false;
                            ReportShowEndDate = false;
                            ReportShowInterval = false;
                            ReportBoxName.Visibility = System.Windows.Visibility.Visible;
                            ReportPartNumber.Visibility = System.Windows.Visibility.Visible;
                            ReportTypeDrawerFilterVisible = true;
                            ReportEmployeeId.Visibility = System.Windows.Visibility.Hidden;
                            ReportAffectedEmployee.Visibility = System.Windows.Visibility.Hidden;
                            ReportLogAction.Visibility = System.Windows.Visibility.Hidden;
                            ReportParentLocation.Visibility = System.Windows.Visibility.Hidden;
                            ReportWorkOrder.Visibility = System.Windows.Visibility.Hidden;
                            ReportToolStatus.Visibility = System.Windows.Visibility.Hidden;
                            ReportGroup.Visibility = System.Windows.Visibility.Hidden;
                            ReportZone.Visibility = System.Windows.Visibility.Hidden;
                            break;
                        }
                    // The only case with dates that also offers part number and parent location.
                    // FillReportDateTime resets the range to the last seven days whenever this
                    // report is chosen.
                    case ReportTypes.ToolUsage:
                        {
                            FillReportDateTime();
                            FillReportBoxName(null);
                            FillReportPartNumber(null);
                            FillReportDrawer();
                            FillReportEmployeeId(null);
                            FillReportParentLocation(null);
                            ReportShowStartDate = true;
                            ReportShowEndDate = true;
                            ReportShowInterval = true;
                            ReportBoxName.Visibility = System.Windows.Visibility.Visible;
                            ReportPartNumber.Visibility = System.Windows.Visibility.Visible;
                            ReportTypeDrawerFilterVisible = true;
                            ReportEmployeeId.Visibility = System.Windows.Visibility.Visible;
                            ReportAffectedEmployee.Visibility = System.Windows.Visibility.Hidden;
                            ReportLogAction.Visibility = System.Windows.Visibility.Hidden;
                            ReportParentLocation.Visibility = System.Windows.Visibility.Visible;
                            ReportWorkOrder.Visibility = System.Windows.Visibility.Hidden;
                            ReportToolStatus.Visibility = System.Windows.Visibility.Hidden;
                            ReportGroup.Visibility = System.Windows.Visibility.Hidden;
                            ReportZone.Visibility = System.Windows.Visibility.Hidden;
                            break;
                        }
                    // No date inputs. Work orders are taken from inventory, and group and parent
                    // location are also offered.
                    case ReportTypes.ToolsIssued:
                        {
                            FillReportBoxName(null);
                            FillReportPartNumber(null);
                            FillReportDrawer();
                            FillReportEmployeeId(null);
                            FillReportParentLocation(null);
                            FillReportWorkOrder(ReportTypes.ToolsIssued);
                            FillReportGroup(null);
                            ReportShowStartDate = false;
                            ReportShowEndDate = false;
                            ReportShowInterval = false;
                            ReportBoxName.Visibility = System.Windows.Visibility.Visible;
                            ReportPartNumber.Visibility = System.Windows.Visibility.Visible;
                            ReportTypeDrawerFilterVisible = true;
                            ReportEmployeeId.Visibility = System.Windows.Visibility.Visible;
                            ReportAffectedEmployee.Visibility = System.Windows.Visibility.Hidden;
                            ReportLogAction.Visibility = System.Windows.Visibility.Hidden;
                            ReportParentLocation.Visibility = System.Windows.Visibility.Visible;
                            ReportWorkOrder.Visibility = System.Windows.Visibility.Visible;
                            ReportToolStatus.Visibility = System.Windows.Visibility.Hidden;
                            ReportGroup.Visibility = System.Windows.Visibility.Visible;
                            ReportZone.Visibility = System.Windows.Visibility.Hidden;
                            break;
                        }
                    // Date range with only box and employee filters. Drawer and part number stay
                    // hidden even though they are filled for other reports.
                    case ReportTypes.AccessSummary:
                        {
                            FillReportDateTime();
                            FillReportBoxName(null);
                            FillReportEmployeeId(null);
                            ReportShowStartDate = true;
                            ReportShowEndDate = true;
                            ReportShowInterval = true;
                            ReportBoxName.Visibility = System.Windows.Visibility.Visible;
                            ReportPartNumber.Visibility = System.Windows.Visibility.Hidden;
                            ReportTypeDrawerFilterVisible = false;
                            ReportEmployeeId.Visibility = System.Windows.Visibility.Visible;
                            ReportAffectedEmployee.Visibility = System.Windows.Visibility.Hidden;
                            ReportLogAction.Visibility = System.Windows.Visibility.Hidden;
                            ReportParentLocation.Visibility = System.Windows.Visibility.Hidden;
                            ReportWorkOrder.Visibility = System.Windows.Visibility.Hidden;
                            ReportToolStatus.Visibility = System.Windows.Visibility.Hidden;
                            ReportGroup.Visibility = System.Windows.Visibility.Hidden;
                            ReportZone.Visibility = System.Windows.Visibility.Hidden;
                            break;
                        }
                    // Box and status only. FillReportToolStatus fills its box only while it is
                    // empty, so a status chosen earlier is kept when this report is picked again.
                    case ReportTypes.ToolStatus:
                        {
                            FillReportBoxName(null);
                            FillReportToolStatus();
                            ReportShowStartDate = false;
                            ReportShowEndDate = false;
                            ReportShowInterval = false;
                            ReportBoxName.Visibility = System.Windows.Visibility.Visible;
                            ReportPartNumber.Visibility = System.Windows.Visibility.Hidden;
                            ReportTypeDrawerFilterVisible = false;
                            ReportEmployeeId.Visibility = System.Windows.Visibility.Hidden;
                            ReportAffectedEmployee.Visibility = System.Windows.Visibility.Hidden;
                            ReportLogAction.Visibility = System.Windows.Visibility.Hidden;
                            ReportParentLocation.Visibility = System.Windows.Visibility.Hidden;
                            ReportWorkOrder.Visibility = System.Windows.Visibility.Hidden;
                            ReportToolStatus.Visibility = System.Windows.Visibility.Visible;
                            ReportGroup.Visibility = System.Windows.Visibility.Hidden;
                            ReportZone.Visibility = System.Windows.Visibility.Hidden;
                            break;
                        }
                    case ReportTypes.BoxInspection:
                        {
                            // The box inspection report uses only an end date, defaulting to one week
                            // ahead, which fits its forward-looking interval rather than the usual
                            // last seven days.
                            ReportEndDate.SelectedDate = DateTime.Now.AddDays(7).Date;
                            ReportShowStartDate = false;
                            ReportShowEndDate = true;
                            ReportShowInterval = true;
                            // With start date and box hidden, the end date and the interval are
                            // this report's only inputs.
                            ReportBoxName.Visibility = System.Windows.Visibility.Hidden;
                            ReportPartNumber.Visibility = System.Windows.Visibility.Hidden;
                            ReportTypeDrawerFilterVisible = false;
                            ReportEmployeeId.Visibility = System.Windows.Visibility.Hidden;
                            ReportAffectedEmployee.Visibility = System.Windows.Visibility.Hidden;
                            ReportLogAction.Visibility = System.Windows.Visibility.Hidden;
                            ReportParentLocation.Visibility = System.Windows.Visibility.Hidden;
                            ReportWorkOrder.Visibility = System.Windows.Visibility.Hidden;
                            ReportToolStatus.Visibility = System.Windows.Visibility.Hidden;
                            ReportGroup.Visibility = System.Windows.Visibility.Hidden;
                            ReportZone.Visibility = System.Windows.Visibility.Hidden;
                            break;
                        }
                    // Uses the same filter set as InspectionStatus: box, drawer and a date range
                    // starting seven days back.
                    case ReportTypes.CalibrationStatus:
                        {
                            FillReportBoxName(null);
                            FillReportDrawer();
                            FillReportDateTime();
                            ReportShowStartDate = true;
                            ReportShowEndDate = true;
                            ReportShowInterval = true;
                            ReportBoxName.Visibility = System.Windows.Visibility.Visible;
                            ReportPartNumber.Visibility = System.Windows.Visibility.Hidden;
                            ReportTypeDrawerFilterVisible = true;
                            ReportEmployeeId.Visibility = System.Windows.Visibility.Hidden;
                            ReportAffectedEmployee.Visibility = System.Windows.Visibility.Hidden;
                            ReportLogAction.Visibility = System.Windows.Visibility.Hidden;
                            ReportParentLocation.Visibility = System.Windows.Visibility.Hidden;
                            ReportWorkOrder.Visibility = System.Windows.Visibility.Hidden;
                            ReportToolStatus.Visibility = System.Windows.Visibility.Hidden;
                            ReportGroup.Visibility = System.Windows.Visibility.Hidden;
                            ReportZone.Visibility = System.Windows.Visibility.Hidden;
                            break;

                        }
                    case ReportTypes.InspectionStatus:
                        {
                            FillReportBoxName(null);
                            FillReportDrawer();
                            FillReportDateTime();
                            ReportShowStartDate = true;
                            ReportShowEndDate = true;
                            ReportShowInterval = true;
                            ReportBoxName.Visibility = System.Windows.Visibility.Visible;
                            ReportPartNumber.Visibility = System.Windows.Visibility.Hidden;
                            ReportTypeDrawerFilterVisible = true;
                            ReportEmployeeId.Visibility = System.Windows.Visibility.Hidden;
                            ReportAffectedEmployee.Visibility = System.Windows.Visibility.Hidden;
                            ReportLogAction.Visibility = System.Windows.Visibility.Hidden;
                            ReportParentLocation.Visibility = System.Windows.Visibility.Hidden;
                            ReportWorkOrder.Visibility = System.Windows.Visibility.Hidden;
                            ReportToolStatus.Visibility = System.Windows.Visibility.Hidden;
                            ReportGroup.Visibility = System.Windows.Visibility.Hidden;
                            ReportZone.Visibility = System.Windows.Visibility.Hidden;
                            break;
                        }
                    // The widest filter set, and the only case that shows the affected employee
                    // and log action boxes. Work orders here come from events rather than
                    // inventory.
                    case ReportTypes.EventHistory:
                        {
                            FillReportDateTime();
                            FillReportBoxName(null);
                            FillReportPartNumber(null);
                            FillReportDrawer();
                            FillReportEmployeeId(null);
                            FillReportAffectedEmployee(null);
                            FillLogAction();
                            FillReportWorkOrder(ReportTypes.EventHistory);
                            ReportShowStartDate = true;
                            ReportShowEndDate = true;
                            ReportShowInterval = true;
                            ReportBoxName.Visibility = System.Windows.Visibility.Visible;
                            ReportPartNumber.Visibility = System.Windows.Visibility.Visible;
                            ReportTypeDrawerFilterVisible = true;
                            ReportEmployeeId.Visibility = System.Windows.Visibility.Visible;
                            ReportAffectedEmployee.Visibility = System.Windows.Visibility.Visible;
                            ReportLogAction.Visibility = System.Windows.Visibility.Visible;
                            ReportParentLocation.Visibility = System.Windows.Visibility.Hidden;
                            ReportWorkOrder.Visibility = System.Windows.Visibility.Visible;
                            ReportToolStatus.Visibility = System.Windows.Visibility.Hidden;
                            ReportGroup.Visibility = System.Windows.Visibility.Hidden;
                            ReportZone.Visibility = System.Windows.Visibility.Hidden;
                            break;
                        }
                    // No date inputs. It filters by box, employee and group.
                    case ReportTypes.DeviceAccess:
                        {
                            FillReportBoxName(null);
                            FillReportEmployeeId(null);
                            FillReportGroup(null);
                            this.ReportShowStartDate = false;
                            this.ReportShowEndDate = false;
                            this.ReportShowInterval = false;
                            ReportBoxName.Visibility = System.Windows.Visibility.Visible;
                            ReportPartNumber.Visibility = System.Windows.Visibility.Hidden;
                            ReportTypeDrawerFilterVisible = false;
                            ReportEmployeeId.Visibility = System.Windows.Visibility.Visible;
                            this.ReportAffectedEmployee.Visibility = System.Windows.Visibility.Hidden;
                            this.ReportLogAction.Visibility = System.Windows.Visibility.Hidden;
                            ReportParentLocation.Visibility = System.Windows.Visibility.Hidden;
                            ReportWorkOrder.Visibility = System.Windows.Visibility.Hidden;
                            ReportToolStatus.Visibility = System.Windows.Visibility.Hidden;
                            ReportGroup.Visibility = System.Windows.Visibility.Visible;
                            ReportZone.Visibility = System.Windows.Visibility.Hidden;
                            break;
                        }
                    // Logs the unmatched Id and hides everything, which also clears the
                    // forward-looking flag set before the switch.
                    default:
                        {
                            Log.Write(Log.Type.ERROR, "Unexpected default case for {0}", selectedReport.Id);
                            DisableAllFilters();
                            break;
                        }
                }
            }
            else { DisableAllFilters();}
        }

        /// <summary>
        /// Hides every filter control and clears the three show flags and the forward-looking flag.
        /// It does not touch items or selections, so values chosen earlier stay in the hidden
        /// boxes.
        /// </summary>
        private void DisableAllFilters()
        {
            this.ReportShowStartDate = false;
            this.ReportShowEndDate = false;
            this.ReportShowInterval = false;
            this.ReportIsForwardLooking = false;
            ReportBoxName.Visibility = System.Windows.Visibility.Hidden;
            ReportPartNumber.Visibility = System.Windows.Visibility.Hidden;
            ReportTypeDrawerFilterVisible = false;
            ReportEmployeeId.Visibility = System.Windows.Visibility.Hidden;
            ReportAffectedEmployee.Visibility = System.Windows.Visibility.Hidden;
            ReportLogAction.Visibility = System.Windows.Visibility.Hidden;
            ReportParentLocation.Visibility = System.Windows.Visibility.Hidden;
            ReportWorkOrder.Visibility = System.Windows.Visibility.Hidden;
            ReportToolStatus.Visibility = System.Windows.Visibility.Hidden;
            ReportGroup.Visibility = System.Windows.Visibility.Hidden;
            ReportZone.Visibility = System.Windows.Visibility.Hidden;
        }
        /// <summary>
        /// Rebuilds the box list from DevicesInSystemDisplay. A device not viewable to the current
        /// employee is still kept when its SerialNumber matches currentSelected. For example, a box
        /// chosen earlier whose visibility was later removed can still be listed. The last step
        /// adds an all-values DeviceDisplay to the collection.
        /// </summary>
        private void FillReportBoxName(DeviceDisplay currentSelected)
        {
            ReportBoxName.Items.Clear();
            foreach (DeviceDisplay device in mMediator.DevicesInSystemDisplay.Where(x => x.ViewableToCurrentEmployee || (currentSelected != null && x.SerialNumber == currentSelected.SerialNumber)))
            {
                ReportBoxName.Items.Add(device);
            }
            ReportBoxName.DisplayMemberPath = "Name";
            // A sort description is added on each call. The items are shown ordered by their Name
            // property.
            ReportBoxName.Items.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
            ReportBoxName.Items.Insert(0, new DeviceDisplay(Common.Resources.GUIStrings.AllValues));
        }
        /// <summary>
        /// Lists each part number once across tools whose device is viewable. For example, tools
        /// with part numbers A, B and A give the entries A and B. A non-null currentSelected that
        /// is not already present is appended, so it remains selectable.
        /// </summary>
        private void FillReportPartNumber(string currentSelected)
        {
            ReportPartNumber.Items.Clear();
            foreach (string partNumber in mMediator.InventoryInSystemDisplay.Where(tool => tool.Device.ViewableToCurrentEmployee).Select(tool => tool.PartNumber).Distinct())
            {
                ReportPartNumber.Items.Add(partNumber);
            }
            if(currentSelected != null && !(ReportPartNumber.Items.Contains(currentSelected)))
                ReportPartNumber.Items.Add(currentSelected);

            ReportPartNumber.Items.SortDescriptions.Add(new SortDescription("", ListSortDirection.Ascending));
            ReportPartNumber.Items.Insert(0, Common.Resources.GUIStrings.AllValues);
        }
        /// <summary>
        /// Offers "all" followed by drawer numbers 1 through the highest Drawer value found in the
        /// whole inventory. Devices are not filtered by viewability here. For example, drawers 2, 5
        /// and 3 give the entries all, 1, 2, 3, 4, 5.
        /// </summary>
        private void FillReportDrawer()
        {
            ReportDrawer.Items.Clear();
            try
            {
                int max = 0;
                // Max over an empty sequence would throw, so an empty inventory leaves max at 0
                // and the box holds only the all-values entry.
                if (mMediator.InventoryInSystemDisplay.Count > 0)
                {
                    max = mMediator.InventoryInSystemDisplay.Select(i => i.Drawer).Max();
                }
                ReportDrawer.Items.Add(Common.Resources.GUIStrings.AllValues);
                for (int i = 1; i <= max; i++)
                {
                    ReportDrawer.Items.Add(i);
                }
            }
            catch (Exception ex)
            {
                Log.Write("FillReportDrawer could not get maximum drawer in system: {0}", ex);
            }
        }
        /// <summary>
        /// Employee filter built from EmployeesInSystemDisplay. Entries are kept when viewable to
        /// the current employee or when their Id matches currentSelected, and are shown by Name.
        /// </summary>
        private void FillReportEmployeeId(EmployeeDisplay currentSelected)
        {
            ReportEmployeeId.Items.Clear();
            foreach (EmployeeDisplay employee in mMediator.EmployeesInSystemDisplay.Where(emp => emp.ViewableToCurrentEmployee || (currentSelected != null && currentSelected.Id == emp.Id)))
            {
                ReportEmployeeId.Items.Add(employee);
            }
            ReportEmployeeId.DisplayMemberPath = "Name";
            ReportEmployeeId.Items.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
            ReportEmployeeId.Items.Insert(0, new EmployeeDisplay(Common.Resources.GUIStrings.AllValues));
        }
        /// <summary>
        /// Built the same way as the employee filter from the same employee collection, but it
        /// fills the separate affected-employee box used only by the event history report.
        /// </summary>
        private void FillReportAffectedEmployee(EmployeeDisplay currentSelected)
        {
            ReportAffectedEmployee.Items.Clear();
            foreach (EmployeeDisplay employee in mMediator.EmployeesInSystemDisplay.Where(emp => emp.ViewableToCurrentEmployee || (currentSelected != null && currentSelected.Id == emp.Id)))
            {
                ReportAffectedEmployee.Items.Add(employee);
            }
            ReportAffectedEmployee.DisplayMemberPath = "Name";
            ReportAffectedEmployee.Items.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
            ReportAffectedEmployee.Items.Insert(0, new EmployeeDisplay(Common.Resources.GUIStrings.AllValues));
        }
        /// <summary>
        /// Resets the range so it ends today and starts seven days earlier, both at midnight
        /// because DateTime.Today has no time part.
        /// </summary>
        private void FillReportDateTime()
        {
            //fill in dates
            ReportEndDate.SelectedDate = DateTime.Today;
            ReportStartDate.SelectedDate = DateTime.Today.AddDays(-7);
        }
        /// <summary>
        /// Builds the log action list once and caches it in mLogActionFilters. Later calls only
        /// clear the selection, so the entries are not re-localized after the first build.
        /// </summary>
        private void FillLogAction()
        {
            if (mLogActionFilters == null)
            {
                var convert = TypeDescriptor.GetConverter(typeof(LogActions));
                // Returning here leaves mLogActionFilters null, so the next call tries to build
                // the list again.
                if (convert == null)
                {
                    return ;
                }

                mLogActionFilters = new List<ActionItem>();

                foreach (LogActions log in Enum.GetValues(typeof(LogActions)))
                {
                    // These two actions are never offered as filter choices.
                    if ((log == LogActions.CONFIRM_LOAD_ERROR_MAG) || (log == LogActions.CONFIRM_LOAD_ERROR_TOOL))
                    {
                        continue;
                    }
                    // The enum's type converter supplies the display text for the current UI
                    // culture. That text is used both for display and for sorting.
                    string localized = convert.ConvertToString(null, System.Globalization.CultureInfo.CurrentUICulture, log); ;
                    mLogActionFilters.Add(new ActionItem((int)log, localized));
                }
                // Sorted by localized text before the all-values entry is inserted. Because this
                // is a plain List, that entry really sits first, and it carries -1.
                mLogActionFilters.Sort(delegate(ActionItem a1, ActionItem a2) { return a1.Localized.CompareTo(a2.Localized); });
                mLogActionFilters.Insert(0, new ActionItem(-1, Common.Resources.GUIStrings.AllValues));

                // With SelectedValuePath set to Index, the box's SelectedValue is the numeric
                // LogActions value, or -1 for the all-values entry.
                ReportLogAction.ItemsSource = mLogActionFilters;
                this.ReportLogAction.DisplayMemberPath = "Localized";
                this.ReportLogAction.SelectedValuePath = "Index";
            }
            else
            {
                // Cached path. Only the previous choice is cleared, and the existing ItemsSource
                // is kept.
                ReportLogAction.SelectedIndex = -1;
            }
        }
        /// <summary>
        /// Parent locations are kept when viewable or when their Id matches currentSelected, then
        /// sorted by Name. The all-values entry is created with LocationTypes.UNUSED.
        /// </summary>
        private void FillReportParentLocation(LocationDisplay currentSelected)
        {
            ReportParentLocation.Items.Clear();
            foreach (LocationDisplay location in mMediator.ParentLocationsInSystemDisplay.Where(x => x.ViewableToCurrentEmployee || (currentSelected != null && currentSelected.Id == x.Id)))
            {
                ReportParentLocation.Items.Add(location);
            }
            ReportParentLocation.Items.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
            ReportParentLocation.Items.Insert(0, new LocationDisplay(Common.Resources.GUIStrings.AllValues, LocationTypes.UNUSED));
        }
        private void FillReportWorkOrder(ReportTypes type)
        {
            ReportWorkOrder.Items.Clear();
            // Clearing Text as well as Items drops any value still showing from the previous fill.
            ReportWorkOrder.Text = string.Empty;
            // Work orders come from inventory for the tools-issued report and from events for
            // the event history report; any other type gets only the "All" entry.
            switch (type)
            {
                case ReportTypes.ToolsIssued:
                    {
                        // Null or empty work orders are skipped and duplicates are collapsed by
                        // Distinct, so each work order string appears once.
                        foreach (string value in mMediator.InventoryInSystemDisplay.Where(t => !(String.IsNullOrEmpty(t.WorkOrder))).Select(t => t.WorkOrder).Distinct())
                        {
                            ReportWorkOrder.Items.Add(value);
                        }
                        break;
                    }
                case ReportTypes.EventHistory:
                    {
                        foreach (string value in mMediator.EventsInSystemDisplay.Where(e => !(String.IsNullOrEmpty(e.WorkOrder))).Select(e => e.WorkOrder).Distinct())
                        {
                            ReportWorkOrder.Items.Add(value);
                        }
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
            // The all-values string is added after the switch, so it is present whatever the
            // report type.
            ReportWorkOrder.Items.SortDescriptions.Add(new SortDescription("", ListSortDirection.Ascending));
            ReportWorkOrder.Items.Insert(0, Common.Resources.GUIStrings.AllValues);
        }
        private void FillReportToolStatus()
        {
            //if empty, fill it, else leave it alone
            if (ReportToolStatus.Items.Count == 0)
            {
                // Statuses are ordered by the text of NameCommon, and ALL, CODE50 and DIPSWITCH
                // are skipped. Because this runs only while the box is empty, later changes to
                // StatusTypeArray do not reach an already filled box.
                foreach (StatusTypeDisplay status in mMediator.StatusTypeArray.OrderBy(t => t.NameCommon.ToString()))
                {
                    switch ((StatusType)status.Id)
                    {
                        case StatusType.ALL:
                        case StatusType.CODE50:
                        case StatusType.DIPSWITCH:               
                            break;
                        default:
                            {
                                ReportToolStatus.Items.Add(status);
                                break;
                            }

                    }
                }
                ReportToolStatus.DisplayMemberPath = "NameCommon";
                // The all-values entry wraps the resource string in a LocalizedStringDisplay so
                // that it exposes NameCommon like the real statuses.
                ReportToolStatus.Items.Insert(0, new StatusTypeDisplay(new LocalizedStringDisplay(Common.Resources.GUIStrings.AllValues)));
            }
        }
        /// <summary>
        /// Groups are kept when viewable or when their Id matches currentSelected, shown and sorted
        /// by Name, and followed by an all-values GroupDisplay.
        /// </summary>
        private void FillReportGroup(GroupDisplay currentSelected)
        {
            ReportGroup.Items.Clear();
            foreach (GroupDisplay group in mMediator.GroupsInSystemDisplay.Where(x => x.ViewableToCurrentEmployee || (currentSelected != null && x.Id == currentSelected.Id)))
            {
                ReportGroup.Items.Add(group);
            }
            ReportGroup.DisplayMemberPath = "Name";
            ReportGroup.Items.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
            ReportGroup.Items.Insert(0, new GroupDisplay(Common.Resources.GUIStrings.AllValues));
        }

        /// <summary>
        /// Handles a change in the box filter. After ReportsComboBoxNullClear runs, it sets
        /// ReportFilteredDeviceHasDrawers for the selected box.
        /// </summary>
        private void ReportOnDeviceFilterChange(object sender, SelectionChangedEventArgs e)
        {
            ReportsComboBoxNullClear(sender, e);

            // Defaults to true when nothing is selected or the selection is not a DeviceDisplay.
            // Any selected DeviceDisplay, including the all-values entry, is checked through
            // DeviceHardware.HasDrawers with its DeviceHardwareType.
            var hasDrawers = true;
            var currentBox = ReportBoxName.SelectedItem as DeviceDisplay;
            if(currentBox != null)
            {
                hasDrawers = DeviceHardware.HasDrawers(currentBox.DeviceHardwareType);
            }
            ReportFilteredDeviceHasDrawers = hasDrawers;
        }
        #endregion
    }
}
