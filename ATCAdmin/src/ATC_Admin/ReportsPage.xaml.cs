/*
 * Handles the reports page. Activation takes the Reporting object for the report selected in
 * CustomReportSelector from the CustomReports cache, creating and caching a ReportClass on first
 * use and using a Clone of the cached one otherwise. It then builds that report's option pane and
 * reloads saved configuration. GetReportFilterValue is handed to CreateCustomReportOptions as a
 * delegate that turns the current choice in a named report combo into a UInt64. Other handlers set
 * button availability by permission, report type and SMTP settings, refresh drawers when the box
 * changes, save options and open the schedule editor on a double-click.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ServiceModel;
using Microsoft.Win32;
using Microsoft.Practices.Composite.Events;
using ElnoNia;

using AtcDataContracts;
using Common;
using AtcAdminDatabase;
using DranoRio.AtcAdminService;
using ATC_Admin.Controls;

namespace ATC_Admin
{
    /// <summary>
    /// Interaction logic for MainWindowLayout.xaml
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        /// ScheduledReportList is checked for membership before a double-clicked schedule is
        /// edited.
        /// </summary>
        private List<ReportSchedule>            ScheduledReportList;
        private List<CustomReport>              CustomReportList;

        /// <summary>
        /// Rebuilds the option pane for the currently selected custom report each time the page is
        /// shown.
        /// </summary>
        private void ReportsOnActivate()
        {
            //
            // Populates the comboboxes to the values they should have on activation
            //
            ReportsSetAvailability();
            ReportsSetOptions();

            // The cache key is the selector's SelectedValue as text, so a null SelectedValue
            // throws here.
            string sReport = CustomReportSelector.SelectedValue.ToString();
            Reporting R;
            // The first visit for a key creates a report, loads its first options from this window
            // and caches it.
            if (!CustomReports.ContainsKey(sReport))
            {
                R = new ATC_Admin.ReportClass();
                R.LoadFirstOptions(this);
                CustomReports.Add(sReport, R);
            }
            else
                R = (Reporting) ((Reporting) CustomReports[sReport]).Clone();

            // Later visits work on a Clone of the cached report rather than the cached instance
            // itself.
            ReportManager = R;
            // Builds the option layout into CustomReportLayout, passing GetReportFilterValue for
            // reading the filter combos.
            ReportManager.CreateCustomReportOptions(out CustomReportLayout, GetReportFilterValue);
            SetCustomReportButtonsAccessible();
            // The new layout replaces the option pane's content.
            CustomReportOptionPane.Content = CustomReportLayout;
            // The selector's font is reduced until its text fits the selector's current width.
            Utility.Utilities.ReduceFontSizeUntilTextFitsInBounds (CustomReportSelector, CustomReportSelector.ActualWidth);

            //
            // Load any configuration that was saved to disk previously and show to the user
            //
            LoadConfigurationFromFile(CustomReports);
        }

        #region Report_Popup_Attributes

        private void SaveReportOptions (String ReportName, Reporting Manager)
        {
            // Sends an empty ReportSchedule list under the report's name.
            AdminCallBacks.ClientModifiedReportingOptions (new List<ReportSchedule>(), ReportName);
        }

        #endregion

        #region Report_Controls

        /// <summary>
        /// Returns the selected id for a named filter, or 0 when that filter has no selection or
        /// the name is unknown. For example, "Box" with no box chosen returns 0.
        /// </summary>
        private UInt64 GetReportFilterValue(string s, bool max = true)
        {
            switch (s)
            {
                case "Zone":
                    // SelectedIndex -1 means no choice, so the null falls through to the final
                    // return of 0.
                    LocationZone SelectedZone = ReportZone.SelectedIndex == -1 ? null : (LocationZone) ReportZone.SelectedValue;
                    if (SelectedZone != null)
                        return SelectedZone.Id;
                    break;
                case "Box":
                    TALTENIA_CommonUtilities.Device SelectedDevice = ReportBoxName.SelectedIndex == -1 ? null : (TALTENIA_CommonUtilities.Device) ReportBoxName.SelectedValue;
                    if (SelectedDevice != null)
                        return SelectedDevice.Id;
                    break;
                case "Parent":
                    Location SelectedParent = ReportParentLocation.SelectedIndex == -1 ? null : (Location) ReportParentLocation.SelectedValue;
                    if (SelectedParent != null)
                        return SelectedParent.Id;
                    break;
                case "Employee":
                    TALTENIA_CommonUtilities.Employee SelectedEmployee = ReportEmployeeId.SelectedIndex == -1 ? null : (TALTENIA_CommonUtilities.Employee) ReportEmployeeId.SelectedValue;
                    if (SelectedEmployee != null)
                        return SelectedEmployee.Id;
                    break;
                case "Group":
                    TALTENIA_CommonUtilities.Group SelectedGroup = ReportGroup.SelectedIndex == -1 ? null : (TALTENIA_CommonUtilities.Group) ReportGroup.SelectedValue;
                    if (SelectedGroup != null)
                        return SelectedGroup.Id;
                    break;
                case "Name":
                    String SelectedString = ReportLogAction.SelectedIndex == -1 ? null : (String) ReportLogAction.SelectedValue;
                    if (!String.IsNullOrEmpty (SelectedString))
                        return SelectedString == "---- All Actions ----" ? UInt64.MaxValue : (ulong)LogActionStrings.StringToAction(SelectedString);
                    break;
                case "Status":
                    ItemStatus SelectedStatus = ReportToolStatus.SelectedIndex == -1 ? null : (ItemStatus) ReportToolStatus.SelectedValue;
                    if (SelectedStatus != null)
                        return SelectedStatus.Status;
                    break;
                case "worder":
                    String SelectedWorkOrder = ReportWorkOrder.SelectedIndex == -1 ? null : (String) ReportWorkOrder.SelectedValue;
                    if (!String.IsNullOrEmpty (SelectedWorkOrder))
                        return Constants.All.Equals(SelectedWorkOrder) ? UInt64.MaxValue : (ulong)int.Parse(ReportWorkOrder.SelectedValue.ToString());
                    break;
                case "maxmin":
                    // Index -1 or 12 gives no range. Any other item's value must be a DateRange
                    // inside a KeyValuePair.
                    DateRange SelectedRange = REV_DateRange.SelectedIndex == -1 || REV_DateRange.SelectedIndex == 12 ? null : (DateRange) ((KeyValuePair<string, object>) REV_DateRange.SelectedItem).Value;
                    // max selects MaxDate and false selects MinDate, so one filter name serves
                    // both ends.
                    if (SelectedRange != null)
                        return max ? SelectedRange.MaxDate : SelectedRange.MinDate;
                    break;
                default:
                    // An unknown filter name returns 0 at once.
                    return 0;
            }

            return (ulong)0;
        }

        #region Preferences Page

        /// <summary>
        /// Sets create, delete and schedule availability for the current user and report.
        /// </summary>
        private void SetCustomReportButtonsAccessible()
        {
            // Creating custom reports needs SuperAdministrator permission.
            CreateCustomReportButton.IsEnabled = AtcDatabaseUtilities_User.EmployeeIdentifiedHasPermissionFor (AccessLevels.SuperAdministrator);
            // Delete is available whenever the selector has any reports.
            DeleteCustomReportButton.IsEnabled = CustomReportSelector.HasItems;

            // Historical reports cannot be scheduled, and every other report type can.
            switch((TALTENIA_CommonUtilities.ReportType) RECustomSelector.SelectedIndex)
            {
                case TALTENIA_CommonUtilities.ReportType.Historical:
                    ScheduleReportButton.IsEnabled = false;
                    ScheduleReportButton.ToolTip = "Presently scheduling can only run current data";
                    break;

                default:
                    ScheduleReportButton.IsEnabled = true;
                    ScheduleReportButton.ToolTip = "Schedules a report to run at specified times";
                    break;
            }
        }

        private void ReportOnDeviceFilterChange (Object Sender, SelectionChangedEventArgs SelectionEvent)
        {
            TALTENIA_CommonUtilities.Device          CurrentSelection;

            // A null selection is sent as UInt64.MaxValue, otherwise the box's Id, to
            // UpdateDrawersCollection.
            CurrentSelection = (TALTENIA_CommonUtilities.Device) ReportBoxName.SelectedItem;

            UpdateDrawersCollection (CurrentSelection == null ? UInt64.MaxValue : CurrentSelection.Id);
        }

        private void ReportsOnSaveChangesClick (Object sender, RoutedEventArgs RoutedEventArgs)
        {
            // Saves under the selected report's name, using the cached report for that key.
            SaveReportOptions (CustomReportSelector.SelectedValue.ToString(), ((Reporting)CustomReports[CustomReportSelector.SelectedValue.ToString()]));
        }

        private void OnScheduledReportsMouseDoubleClick (Object sender, MouseButtonEventArgs E)
        {
            DataGridRow                         Row;
            ReportSchedule                      EditedSchedule;

            // The grid is focused first so the click's selection is applied.
            FilterExclusiveReportsGrid.Focus();

            // The selected row must be one of the known schedules before the editor opens.
            if (ScheduledReportList.Count != 0 && ScheduledReportList.Contains ((ReportSchedule) FilterExclusiveReportsGrid.SelectedItem))
            {
                // A row without a generated container is ignored.
                Row = (DataGridRow) FilterExclusiveReportsGrid.ItemContainerGenerator.ContainerFromItem (FilterExclusiveReportsGrid.SelectedItem);

                if (Row != null)
                {
                    EditedSchedule = ((ReportSchedule) FilterExclusiveReportsGrid.SelectedItem);

                    SetScheduledReportDialog SetScheduleDialog = new SetScheduledReportDialog(() => {});

                    // The editor gets a Clone of the schedule, and its close callback does
                    // nothing.
                    SetScheduleDialog.ModifiedSchedule = (ReportSchedule) EditedSchedule.Clone();
                    // The window owns the modal dialog, and focus returns to the row afterwards.
                    SetScheduleDialog.Owner = this;

                    SetScheduleDialog.ShowDialog();
                    Row.Focus();
                }
            }
            else if (ScheduledReportList.Count != 0)
            {
                // Shown when schedules exist but the selection is not one of them.
                ShowMessageBox (MessageStrings.ListSelectionRequiredMessage, MessageStrings.EditRecordTitle, MessageBoxButton.OK, MessageBoxImage.Information);
            }

            // The grid is focused again after the dialog or message.
            FilterExclusiveReportsGrid.Focus();
            // Work-around for a longstanding WPF DataGrid bug where simple clicking
            // won't cause the selection that should accompany it if the datagrid
            // hasn't been given focus.
            FilterExclusiveReportsGrid.Focus();
        }

        /// <summary>
        /// Convert.ToBoolean is true for any non-zero count, so delete, schedule and edit are
        /// enabled with one or more selected rows and disabled with none.
        /// </summary>
        private void ReportsOnContextOpened (Object sender, RoutedEventArgs RoutedEventArgs)
        {
            ((MenuItem) FilterExclusiveReportsGridContextMenu.Items[Constants.ContextMenuIndexes.DELETE]).IsEnabled = Convert.ToBoolean (FilterExclusiveReportsGrid.SelectedItems.Count);
            ((MenuItem) FilterExclusiveReportsGridContextMenu.Items[Constants.ContextMenuIndexes.SCHEDULE]).IsEnabled = Convert.ToBoolean (FilterExclusiveReportsGrid.SelectedItems.Count);
            ((MenuItem) FilterExclusiveReportsGridContextMenu.Items[Constants.ContextMenuIndexes.EDIT]).IsEnabled = Convert.ToBoolean (FilterExclusiveReportsGrid.SelectedItems.Count);
        }
        #endregion

        #region Admin Page
        private void PopulateUi_Reports()
        {
            // Scheduling and mailing are enabled only when both an SMTP host and a non-zero port
            // are stored, and the warning is shown otherwise.
            switch (CurrentInfo.SmtpHost != String.Empty && CurrentInfo.SmtpPort != 0)
            {
                case true:
                    ScheduleReportButton.IsEnabled = true;
                    ScheduleReportButton.ToolTip = "Schedules a report to run at specified times";
                    // The mail button's tooltip and enabled state follow the same SMTP test as the
                    // schedule button.
                    REMailCommandButton.ToolTip = "Sends the report as data attached to an email";
                    REMailCommandButton.IsEnabled = true;
                    ReportsEmailNotConfiguredWarning.Visibility = System.Windows.Visibility.Hidden;
                    break;

                case false:
                    ScheduleReportButton.ToolTip = "Email parameters have not been configured";
                    ScheduleReportButton.IsEnabled = false;
                    REMailCommandButton.ToolTip = "Email parameters have not been configured";
                    REMailCommandButton.IsEnabled = false;
                    ReportsEmailNotConfiguredWarning.Visibility = System.Windows.Visibility.Visible;
                    break;
            }
        }

        #endregion

        #endregion
    }
}
