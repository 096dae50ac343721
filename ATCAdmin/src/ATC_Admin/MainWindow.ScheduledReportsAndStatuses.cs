/*
 * Drives three areas of the admin main window: editing scheduled reports, editing custom tool
 * statuses (including their alert sound), and the tool alias tab. A scheduled report edit starts
 * in ReportsEnterScheduledReportEditMode, which builds an edit copy and pushes its filters and
 * culture onto the screen controls. ReportsSaveChanges reads the controls back into the copy,
 * validates it and sends it to the service, and ReportsClearChanges then leaves edit mode. Status
 * edits follow the same copy, prompt, save and clear pattern through StatusSelectedForEditCallback
 * and StatusSaveChanges. The status sound upload and play handlers share mPreviousStatusId, where
 * -1 forces the next play to fetch the sound again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using AlriTra.Common;

using DranoRio.DisplayClasses;
using AtcDataContracts;

namespace ATC_Admin
{
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Does nothing unless the current employee may edit scheduled reports. A null argument
        /// starts a new scheduled report based on SelectedReport, and nothing happens if no report
        /// is selected either. A non-null argument loads that report's filters and culture onto the
        /// screen and edits a copy of it, leaving the original untouched until a save.
        /// </summary>
        private void ReportsEnterScheduledReportEditMode(ScheduledReportDisplay sr)
        {
            if (EmployeeCurrent.EditScheduledReports)
            {
                if (sr == null)
                {
                    if (SelectedReport != null)
                    {
                        Log.Write("User entered edit mode for new scheduled report, SelectedReport {0} {1}", SelectedReport.Id, SelectedReport.Custom);
                        // The new copy is built from the current employee, the selected report and
                        // the admin language. Its zone filter defaults to the employee's own zone,
                        // and it is flagged as changed so it counts as unsaved from the start.
                        SelectedScheduledReportEditCopy = new ScheduledReportDisplay(mMediator.EmployeeCurrent.EmployeeCurrent, SelectedReport, CurrentAdminPreferences.AdminLanguageSafe);
                        SelectedScheduledReportEditCopy.Filters.ZoneTarget = mMediator.EmployeeCurrent.EmployeeCurrent.Zone;
                        SelectedScheduledReportEditCopy.IsChanged = true;
                        // An unknown or null culture name leaves the regions combo with no
                        // selection rather than failing.
                        ReportsStringToSelectedCulture(SelectedScheduledReportEditCopy.CultureInfoName);
                        EditingScheduledReport = true;
                        ReportsUserClue = string.Format(Common.Resources.GUIStrings.SchedulingNewReport, SelectedReport.Name);
                    }
                }
                else
                {
                    Log.Write("User entered edit mode for scheduled report id {0}", sr.Id);
                    // The screen controls are filled from the stored report's filters, so the user
                    // starts from its saved values.
                    ReportsDisplayToScreenFilters(sr.Filters);
                    ReportsStringToSelectedCulture(sr.CultureInfoName);
                    SelectedScheduledReportEditCopy = (ScheduledReportDisplay)sr.GetEditCopy();
                    EditingScheduledReport = true;
                    ReportsUserClue = string.Format(Common.Resources.GUIStrings.EditingScheduledReport, SelectedReport.Name);
                }

                // Refreshed so the list reflects that a report is now being edited.
                ScheduledReportsListView.Refresh();
            }
        }

        private void ReportsRegionsComboBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The culture is written back only while a scheduled report is being edited.
            // Selections made in code outside edit mode therefore never reach an edit copy.
            if (SelectedScheduledReportEditCopy != null && EditingScheduledReport)
            {
                SelectedScheduledReportEditCopy.CultureInfoName = ReportsSelectedCultureToString();
            }
        }

        /// <summary>
        /// Returns the Name of the selected CultureInfo, or null when nothing is selected.
        /// </summary>
        private string ReportsSelectedCultureToString()
        {
            if (RegionsComboBox.SelectedItem != null)
            {
                return ((System.Globalization.CultureInfo)RegionsComboBox.SelectedItem).Name;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Selects the combo item equal to a CultureInfo newly built from the name, which relies on
        /// CultureInfo equality to match an existing item. A null or unrecognised name makes the
        /// constructor throw, and the catch clears the selection instead.
        /// </summary>
        private void ReportsStringToSelectedCulture(string cultureName)
        {
            try
            {
                var culture = new System.Globalization.CultureInfo(cultureName);
                RegionsComboBox.SelectedItem = culture;
            }
            catch (Exception)
            {
                RegionsComboBox.SelectedItem = null;
            }
        }

        private object GetComboBoxSelectedItemIfVisible(ComboBox cb)
        {
            // Hidden filter controls contribute null, so a filter that does not apply to the
            // current report is never saved with a stale value.
            if (cb.Visibility == Visibility.Visible)
            {
                return cb.SelectedItem;
            }

            return null;
        }

        /// <summary>
        /// Copies every visible filter control into the target, and each hidden one becomes null.
        /// The interval is kept only while a scheduled report is being edited and the interval
        /// control is shown; otherwise it is cleared to null and the default interval type.
        /// </summary>
        private void ReportsScreenFiltersToDisplay(FilterSelectDisplay target)
        {
            target.AffectedEmployeeTarget = (EmployeeDisplay)GetComboBoxSelectedItemIfVisible(ReportAffectedEmployee);
            target.DeviceTarget = (DeviceDisplay)GetComboBoxSelectedItemIfVisible(ReportBoxName);
            target.DrawerTarget = (int?)GetComboBoxSelectedItemIfVisible(ReportDrawer);
            target.EmployeeTarget = (EmployeeDisplay)GetComboBoxSelectedItemIfVisible(ReportEmployeeId);
            target.GroupTarget = (GroupDisplay)GetComboBoxSelectedItemIfVisible(ReportGroup);
            target.ParentLocationTarget = (LocationDisplay)GetComboBoxSelectedItemIfVisible(ReportParentLocation);
            target.PartNumberTarget = (string)GetComboBoxSelectedItemIfVisible(ReportPartNumber);
            target.StatusTarget = (StatusTypeDisplay)GetComboBoxSelectedItemIfVisible(ReportToolStatus);
            // The work order is stored only when its box is visible and holds non-blank text, so
            // whitespace alone becomes null.
            target.WorkOrderTarget = ReportWorkOrder.Visibility == Visibility.Visible && !string.IsNullOrWhiteSpace(ReportWorkOrder.Text) ? ReportWorkOrder.Text : null;
            target.ZoneTarget = (ZoneDisplay)GetComboBoxSelectedItemIfVisible(ReportZone);
            target.StartTime = ReportStartDate.Visibility == Visibility.Visible ? ReportStartDate.SelectedDate : default(DateTime?);
            target.EndTime = ReportEndDate.Visibility == Visibility.Visible ? ReportEndDate.SelectedDate : default(DateTime?);
            // The log action item's Index is cast straight to the LogActions enum. This assumes
            // the Index values equal the enum values, which ReportsDisplayToScreenFilters also
            // relies on when matching them back.
            target.ActionTarget = ReportLogAction.Visibility == Visibility.Visible && ReportLogAction.SelectedItem != null ? new DranoRio.LogActions?((DranoRio.LogActions)((ActionItem)ReportLogAction.SelectedItem).Index) : default(DranoRio.LogActions?);

            if (EditingScheduledReport)
            {
                if (ReportShowInterval)
                {
                    // The TimeSpan is rebuilt from the total minutes of the interval control, e.g.
                    // a length of 90 minutes gives 1:30:00.
                    target.Interval = TimeSpan.FromMinutes(Interval.TimeLength.TotalMinutes);
                    // The combo's index is cast to TimeSpanType, so the combo items must stay in
                    // enum order. The reverse cast in ReportsDisplayToScreenFilters depends on the
                    // same order.
                    target.IntervalType = (TimeSpanType)ReportIntervalType.SelectedIndex;
                }
                else
                {
                    target.Interval = null;
                    target.IntervalType = default(TimeSpanType);
                }
            }
            else
            {
                target.Interval = null;
                target.IntervalType = default(TimeSpanType);
            }
        }

        /// <summary>
        /// Reverse of ReportsScreenFiltersToDisplay: pushes a stored filter set onto the controls.
        /// Each visible combo is refilled with the stored value before it is selected, so the item
        /// exists in its list. The selection itself is assigned whether or not the control is
        /// visible.
        /// </summary>
        private void ReportsDisplayToScreenFilters(FilterSelectDisplay source)
        {
            if (ReportBoxName.IsVisible)
            {
                FillReportBoxName(source.DeviceTarget);
            }
            ReportBoxName.SelectedItem = source.DeviceTarget;

            if (ReportEmployeeId.IsVisible)
            {
                FillReportEmployeeId(source.EmployeeTarget);
            }
            ReportEmployeeId.SelectedItem = source.EmployeeTarget;

            if (ReportAffectedEmployee.IsVisible)
            {
                FillReportAffectedEmployee(source.AffectedEmployeeTarget);
            }
            ReportAffectedEmployee.SelectedItem = source.AffectedEmployeeTarget;

            // Drawer, zone and status are assigned without a refill, so the value only shows if it
            // is already among the combo's items.
            ReportDrawer.SelectedItem = source.DrawerTarget;

            if (ReportGroup.IsVisible)
            {
                FillReportGroup(source.GroupTarget);
            }
            ReportGroup.SelectedItem = source.GroupTarget;

            if (ReportParentLocation.IsVisible)
            {
                FillReportParentLocation(source.ParentLocationTarget);
            }
            ReportParentLocation.SelectedItem = source.ParentLocationTarget;

            if (ReportPartNumber.IsVisible)
            {
                FillReportPartNumber(source.PartNumberTarget);
            }
            ReportPartNumber.SelectedItem = source.PartNumberTarget;

            if (string.IsNullOrWhiteSpace(source.WorkOrderTarget))
            {
                ReportWorkOrder.Text = string.Empty;
            }
            else
            {
                ReportWorkOrder.Text = source.WorkOrderTarget;
            }

            ReportZone.SelectedItem = source.ZoneTarget;
            ReportToolStatus.SelectedItem = source.StatusTarget;

            if (source.ActionTarget == null)
            {
                ReportLogAction.SelectedItem = null;
            }
            else
            {
                FillLogAction();
                // The log action list is refilled and then matched by Index against the enum's
                // integer value. If nothing matches, the selection ends up null.
                ReportLogAction.SelectedItem = mLogActionFilters.FirstOrDefault(la => la.Index == (int)source.ActionTarget.Value);
            }

            // With the interval shown, the interval control is reset to whole minutes and any
            // fraction is dropped by the int cast, e.g. 90.5 minutes becomes 90. A missing
            // interval resets it to 0. Both dates are copied as stored.
            if (ReportShowInterval)
            {
                if (source.Interval != null)
                {
                    Interval.Reset((int)source.Interval.Value.TotalMinutes);
                }
                else
                {
                    Interval.Reset(0);
                }

                ReportStartDate.SelectedDate = source.StartTime;
                ReportEndDate.SelectedDate = source.EndTime;
                ReportIntervalType.SelectedIndex = (int)source.IntervalType;
            }
            else
            {
                // Without an interval, the type combo goes back to its first entry. Each date is
                // restored only when its date control is shown for this report.
                ReportIntervalType.SelectedIndex = 0;
                ReportStartDate.SelectedDate = ReportShowStartDate ? source.StartTime : null;
                ReportEndDate.SelectedDate = ReportShowEndDate ? source.EndTime : null;
            }
        }

        /// <summary>
        /// Raises PropertyChanged on every set, including when the same instance is assigned again.
        /// </summary>
        public ATC_Admin.BusinessClasses.TimeSpanDisplay Interval
        {
            get
            {
                return mInterval;
            }

            set
            {
                mInterval = value;
                OnPropertyChanged(nameof(Interval));
            }
        }

        /// <summary>
        /// The hour and minute boxes of the scheduled report's time of day (0:00 to 23:59): set from the
        /// edit copy's TimeOfDay when the edit copy is set, and read back into it when it is saved.
        /// </summary>
        public ATC_Admin.BusinessClasses.TimeSpanDisplay ReportTimeOfDay { get; } = new ATC_Admin.BusinessClasses.TimeSpanDisplay(0, 1439, 0);

        /// <summary>
        /// Bound flag with change notification; it is not read in this part of the class.
        /// </summary>
        public bool ReportIsForwardLooking
        {
            get
            {
                return mReportIsForwardLooking;
            }

            set
            {
                mReportIsForwardLooking = value;
                OnPropertyChanged(nameof(ReportIsForwardLooking));
            }
        }

        /// <summary>
        /// Returns true when the user may move away from the scheduled report being edited. That
        /// happens when nothing is being edited, when Yes is chosen and the save succeeds, or when
        /// No discards the edits. Cancel, closing the prompt, or a failed save return false and
        /// keep the edit in place. The prompt also appears in edit mode when nothing is flagged as
        /// changed.
        /// </summary>
        private bool ReportsAreEditsResolved()
        {
            if (SelectedScheduledReportEditCopy != null)
            {
                if (EditingScheduledReport || SelectedScheduledReportEditCopy.IsChanged)
                {
                    var r = MessageBox.Show(Common.Resources.GUIStrings.SaveChangesPrompt, string.Empty, MessageBoxButton.YesNoCancel);

                    switch (r)
                    {
                        case MessageBoxResult.Yes:
                            if (!ReportsSaveChanges())
                                return false;
                            break;
                        case MessageBoxResult.No:
                            ReportsClearChanges();
                            break;
                        default:
                            return false;
                    }
                }
            }

            return true;
        }

        private bool ReportsSaveChanges()
        {
            // Screen filters and the time of day are copied into the edit copy before validation,
            // so the checks see what is on screen.
            ReportsScreenFiltersToDisplay(SelectedScheduledReportEditCopy.Filters);
            SelectedScheduledReportEditCopy.TimeOfDay = ReportTimeOfDay.TimeLength;
            // A non-null message means the report cannot be scheduled as it stands. The save stops
            // and the edit copy stays open so the user can correct it.
            string errorMessage = SelectedScheduledReportEditCopy.CheckForNoExecuteCases();
            if (errorMessage != null)
            {
                MessageBox.Show(errorMessage);
                return false;
            }
            return ReportsSendUpdateToService(SelectedScheduledReportEditCopy.ToWcf(EmployeeCurrent.EmployeeCurrent.Id));
        }
        
        /// <summary>
        /// Shared by save and delete. The please-wait indicator is shown around the blocking
        /// service call. A non-null return means the service accepted the update: the mediator
        /// takes the service's returned copy and edit mode is cleared. A null return shows a
        /// failure and keeps the edit state.
        /// </summary>
        private bool ReportsSendUpdateToService(AtcDataContracts.WcfScheduledReport update)
        {
            PleaseWaitRequest(true, Common.Resources.GUIStrings.Updating);
            AtcDataContracts.WcfScheduledReport returnedScheduledReport = mMediator.mAdminUpdater.UpdateScheduledReportToService(update);
            PleaseWaitRequest(false, Common.Resources.GUIStrings.Updating);

            if (returnedScheduledReport != null)
            {
                mMediator.UpdateScheduledReport(returnedScheduledReport);
                ReportsClearChanges();
                return true;
            }
            else
            {
                MessageBox.Show(Common.Resources.GUIStrings.FailedToSaveChanges);
                return false;
            }
        }

        /// <summary>
        /// Also runs after every successful save. It ends the copy's edit session, drops the copy,
        /// leaves edit mode, resets the hint text and clears the screen filters.
        /// </summary>
        private void ReportsClearChanges()
        {
            if (SelectedScheduledReportEditCopy != null)
            {
                SelectedScheduledReportEditCopy.DoneWithEdits();
            }
            SelectedScheduledReportEditCopy = null;
            EditingScheduledReport = false;
            ReportsUserClue = Common.Resources.GUIStrings.RunReport;
            ClearFilters();
        }

        /// <summary>
        /// Sets the enabled state of the context menu buttons depending on if nothing or something is selected
        /// </summary>
        /// <param name="sender">The context menu to enumerate and change states of</param>
        /// <param name="e">The event arguments for the Context Opened event, these are not used here</param>
        private void ReportsOnContextOpened(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");

            // The menu's items must be in the order delete, refresh, edit. Its PlacementTarget
            // must be the scheduled reports DataGrid, or the casts below fail.
            ContextMenu menu = (ContextMenu)sender;

            MenuItem deleteScheduled = menu.Items[0] as MenuItem;
            MenuItem refreshScheduled = menu.Items[1] as MenuItem;
            MenuItem editScheduled = menu.Items[2] as MenuItem;

            // All three items are enabled together, and only when a row is selected and the
            // employee may edit scheduled reports.
            if (((DataGrid)menu.PlacementTarget).SelectedItem != null && EmployeeCurrent.EditScheduledReports)
            {
                deleteScheduled.IsEnabled = true;
                refreshScheduled.IsEnabled = true;
                editScheduled.IsEnabled = true;
            }
            else
            {
                deleteScheduled.IsEnabled = false;
                refreshScheduled.IsEnabled = false;
                editScheduled.IsEnabled = false;
            }
        }

        /// <summary>
        /// Deletes a scheduled report from the context menu
        /// </summary>
        /// <param name="sender">The context menu item to determine action target from</param>
        /// <param name="e">The event arguments of the context delete event, these are not used here</param>
        private void ReportsOnDeleteScheduled(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");

            MenuItem deleteButton = (MenuItem)sender;
            ScheduledReportDisplay target = ReportsGetScheduledReportFromContextMenu(deleteButton);
            ReportsDeleteScheduledReport(target);
        }

        /// <summary>
        /// Deletion is a soft delete. After the user confirms, the report is sent through the
        /// normal update path with Deactivated set, and the returned copy then replaces it in the
        /// mediator.
        /// </summary>
        private void ReportsDeleteScheduledReport(ScheduledReportDisplay deleteTarget)
        {
            if (deleteTarget != null && EmployeeCurrent.EditScheduledReports)
            {
                if (MessageBox.Show(Common.Resources.GUIStrings.DeleteAreYouSure, string.Empty, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    var deleted = deleteTarget.ToWcf(EmployeeCurrent.EmployeeCurrent.Id);
                    deleted.Deactivated = true;

                    if (!ReportsSendUpdateToService(deleted))
                    {
                        MessageBox.Show(Common.Resources.GUIStrings.FailedToSaveChanges);
                    }
                }
            }
        }

        /// <summary>
        /// Opens the relevent scheduled report to be edited from the context menu
        /// </summary>
        /// <param name="sender">The context menu item for edit to get the scheduled report from</param>
        /// <param name="e">The event arguments of the context menu event, these are not used here</param>
        private void ReportsOnContextMenuEditScheduled(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");

            MenuItem editButton = (MenuItem)sender;
            ScheduledReportDisplay editTarget = ReportsGetScheduledReportFromContextMenu(editButton);

            if (editTarget != null)
            {
                ReportsEnterScheduledReportEditMode(editTarget);
            }
        }

        /// <summary>
        /// Gets the, potential, scheduled report from the context menu event
        /// </summary>
        /// <param name="menu">The context menu target</param>
        /// <returns>The scheduled report if there is any, or null if not</returns>
        private ScheduledReportDisplay ReportsGetScheduledReportFromContextMenu(MenuItem menu)
        {
            // Walks from the clicked item to its ContextMenu, then to the DataGrid the menu opened
            // on, and returns that grid's selected row. The cast of a null selection yields null.
            return (ScheduledReportDisplay)((DataGrid)((ContextMenu)menu.Parent).PlacementTarget).SelectedItem;
        }

        public StatusTypeDisplay SelectedStatusForEdit
        {
            get
            {
                return mSelectedStatusForEdit;
            }

            set
            {
                mSelectedStatusForEdit = value;
                OnPropertyChanged(nameof(SelectedStatusForEdit));
            }
        }

        public bool StatusShowBackgroundPopup
        {
            get
            {
                return mStatusShowBackgroundPopup;
            }

            set
            {
                mStatusShowBackgroundPopup = value;
                OnPropertyChanged(nameof(StatusShowBackgroundPopup));
            }
        }

        public bool StatusSoundNotPlaying
        {
            get
            {
                return mStatusSoundNotPlaying;
            }

            set
            {
                mStatusSoundNotPlaying = value;
                OnPropertyChanged(nameof(StatusSoundNotPlaying));
            }
        }

        /// <summary>
        /// Built lazily on first read, which also means the status-updated event is subscribed only
        /// once. Both callbacks passed in are StatusSelectedForEditCallback. Every configured
        /// status type gets one active status entry with no tool data, and all user permissions are
        /// allowed. The subscription runs its handler on the UI thread and keeps a strong reference
        /// to it.
        /// </summary>
        public DranoRio.CustomStatusManager StatusManager
        {
            get
            {
                if (mStatusManager == null)
                {
                    mStatusManager = new DranoRio.CustomStatusManager(StatusSelectedForEditCallback, StatusSelectedForEditCallback, true)
                    {
                        StatusConfigArray = mMediator.StatusTypeArray
                    };

                    List<InventoryStatusDisplay> sds = new List<InventoryStatusDisplay>();

                    foreach (var status in mMediator.StatusTypeArray)
                    {
                        sds.Add(new InventoryStatusDisplay(status, null, null));
                    }

                    mStatusManager.ActiveStatuses = new ObservableCollection<InventoryStatusDisplay>(sds)
                    {
                    };

                    mStatusManager.SelectedHardwareType = null;
                    mStatusManager.AllowAllUserPermissions();
                    mStatusManager.UserDoesNotOwnTool = false;

                    mMediator.BoxEventAggregator.GetEvent<BusinessClasses.CustomStatusUpdated>().Subscribe(OnCustomStatusUpdated, Microsoft.Practices.Composite.Presentation.Events.ThreadOption.UIThread, true);
                }

                return mStatusManager;
            }
        }

        private void OnCustomStatusUpdated(object data)
        {
            // Rebuilds the manager's view whenever another part of the program reports a custom
            // status change.
            StatusManager.RefreshForStatusTypeChange();
        }

        /// <summary>
        /// The selected status replaces the edit copy only when there is none yet or the current
        /// one has no unsaved changes. Picking another status therefore never silently discards
        /// edits. When the id differs from the last one played, mPreviousStatusId becomes -1 so the
        /// next play fetches that status's sound.
        /// </summary>
        public void StatusSelectedForEditCallback(StatusTypeDisplay status)
        {
            if (SelectedStatusForEdit == null || !SelectedStatusForEdit.IsChanged)
            {
                SelectedStatusForEdit = (StatusTypeDisplay)status.GetEditCopy();

                if (mPreviousStatusId != SelectedStatusForEdit.Id)
                {
                    mPreviousStatusId = -1;
                }
            }
        }

        /// <summary>
        /// Returns true when the user may move on. That is the case with no unsaved status edits,
        /// after a successful save on Yes, or after a discard on No. Cancel, closing the prompt, or
        /// a failed save return false.
        /// </summary>
        private bool StatusAreEditsResolved()
        {
            if (SelectedStatusForEdit != null && SelectedStatusForEdit.IsChanged)
            {
                MessageBoxResult result = MessageBox.Show(Common.Resources.GUIStrings.SaveChangesPrompt, Common.Resources.GUIStrings.SaveChanges, MessageBoxButton.YesNoCancel);
                switch (result)
                {
                    case MessageBoxResult.Yes:
                        return StatusSaveChanges();
                    case MessageBoxResult.No:
                        StatusClearChanges();
                        break;
                    default:
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Checks run in order: trim the localized strings, reject blanks, reject duplicates among
        /// all known status types, then ask for confirmation when the common name changed or when
        /// hiding issued tools is newly turned on. Any refusal returns false with the edit kept.
        /// First throws if the edited id is not among the known status types.
        /// </summary>
        private bool StatusSaveChanges()
        {
            var update = SelectedStatusForEdit.ToWcf();
            update.TrimAllLocalizedStrings();

            if (!update.IsValid())
            {
                MessageBox.Show(Common.Resources.GUIStrings.ValueCannotBeBlank, string.Empty, MessageBoxButton.OK);
                return false;
            }
            
            if (!update.IsUnique(mMediator.StatusTypeArray.Select(st => st.ToWcf()).ToArray()))
            {
                MessageBox.Show(Common.Resources.GUIStrings.ValueMustBeUnique, string.Empty, MessageBoxButton.OK);
                return false;
            }

            var origStatus = mMediator.StatusTypeArray.First(t => t.Id == SelectedStatusForEdit.Id);
            if (!origStatus.NameCommon.IsEqual(SelectedStatusForEdit.NameCommon))
            {
                if (MessageBox.Show(Common.Resources.GUIStrings.CustomStatusWarning, string.Empty, MessageBoxButton.OKCancel) != MessageBoxResult.OK)
                {
                    Log.Write("User cancelled save after custom status warning message");
                    return false;
                }
            }

            if (SelectedStatusForEdit.HideIssuedToolState && !origStatus.HideIssuedToolState)
            {
                if (MessageBox.Show(Common.Resources.GUIStrings.HideIssuedToolStatusWarning, string.Empty, MessageBoxButton.OKCancel) != MessageBoxResult.OK)
                {
                    Log.Write("User cancelled save after hide issued status warning message");
                    return false;
                }
            }

            // A null reply from the service is treated as a failed save, and the change flags stay
            // set so the edit remains pending.
            if (mMediator.mAdminUpdater.UpdateStatusTypeToService(update, mMediator.EmployeeCurrent.EmployeeCurrent.Id) == null)
            {
                Log.Write("Failed to update status to service");
                MessageBox.Show(Common.Resources.GUIStrings.FailedToSaveChanges);
                return false;
            }

            // The change flags on the copy and on its two localized names are cleared, so
            // StatusAreEditsResolved no longer prompts for this edit.
            SelectedStatusForEdit.IsChanged = false;

            if (SelectedStatusForEdit.NameCommon != null)
            {
                SelectedStatusForEdit.NameCommon.IsChanged = false;
            }

            if (SelectedStatusForEdit.NameAbbreviation != null)
            {
                SelectedStatusForEdit.NameAbbreviation.IsChanged = false;
            }
            return true;
        }

        /// <summary>
        /// Discards edits by replacing the edit copy with a fresh copy of the stored status that
        /// has the same id.
        /// </summary>
        private void StatusClearChanges()
        {
            if (SelectedStatusForEdit != null)
            {
                var status = mMediator.StatusTypeArray.FirstOrDefault(st => st.Id == SelectedStatusForEdit.Id);
                SelectedStatusForEdit = (StatusTypeDisplay)status.GetEditCopy();
            }
        }

        private void StatusOnSaveChangesClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            StatusSaveChanges();
        }

        private void StatusOnClearChangesClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            StatusClearChanges();
        }

        private void StatusOnBackgroundClick(object sender, RoutedEventArgs e)
        {
            // Toggles the background colour popup open and closed.
            StatusShowBackgroundPopup = !StatusShowBackgroundPopup;
        }

        /// <summary>
        /// With no status being edited, the click is ignored. For example, a brush text of
        /// "#FF102030" becomes "#102030".
        /// </summary>
        private void StatusOnNewBackgroundClick(object sender, RoutedEventArgs e)
        {
            if (SelectedStatusForEdit != null)
            {
                Button clickedButton = sender as Button;

                // need to remove the first two charactors because they are the alpha which we don't use
                // the value provided by clickedButton is AARRGGBB and we need it just as #RRGGBB
                SelectedStatusForEdit.BackgroundColor = string.Format("#{0}", clickedButton.Background.ToString().Substring(3));
            }
        }

        private void StatusPopupOnPreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Mouse downs outside the open popup are marked handled so they do not reach the
            // controls underneath.
            if (!((System.Windows.Controls.Primitives.Popup)sender).IsMouseOver)
            {
                e.Handled = true;
            }
        }

        private void StatusOnViewerPreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Blocks clicks in the status viewer until unsaved status edits are saved or
            // discarded. This keeps the selection from moving while an edit is pending.
            if (!StatusAreEditsResolved())
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Uploads a .wav file as the alert sound of the status being edited. Files over 2,000,000
        /// bytes are refused. The same file is placed once per Languages value, each time in that
        /// language's sound folder under .\box, inside an in-memory zip that is uploaded as a Zip
        /// file. Any failure while reading, zipping or uploading is logged and reported to the user
        /// instead of being thrown.
        /// </summary>
        private void StatusOnUploadWavClick(object sender, RoutedEventArgs e)
        {
            var dialog = new Microsoft.Win32.OpenFileDialog()
            {
                DefaultExt = ".wav",
                Filter = "Sound File (.wav)|*.wav",
                Multiselect = false,
                RestoreDirectory = true
            };

            // A cancelled dialog returns quietly, and a file without a .wav extension is rejected
            // whatever its letter case.
            if (dialog.ShowDialog() != true)
            {
                return;
            }
            else if (dialog.FileName == null || !System.IO.Path.GetExtension(dialog.FileName).Equals(".wav", StringComparison.OrdinalIgnoreCase))
            {
                MessageBox.Show(Common.Resources.GUIStrings.PleaseSelectWavFile);
                return;
            }

            try
            {
                // now check it to be sure it isn't too big
                using (var ifs = new System.IO.FileStream(dialog.FileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
                {
                    if (ifs.Length > 2000000L)
                    {
                        MessageBox.Show(Common.Resources.GUIStrings.FileTooLarge);
                        return;
                    }
                }

                // now start the uploading process
                using (var ms = new System.IO.MemoryStream())
                {
                    // The name given here only labels the archive. It is saved to the memory
                    // stream, not to disk.
                    using (var zf = new Ionic.Zip.ZipFile("sound.zip"))
                    {
                        foreach (Languages language in System.Enum.GetValues(typeof(Languages)))
                        {
                            // what is the file name inside this language
                            string fileName = string.Format("CheckOutWarningStatus{0}.wav", SelectedStatusForEdit.Id);

                            // now what folder do we need to add this to
                            string folderName = SoundHelper.GetLocalizedSoundDirectory(language, ".\\box");

                            // now we have to add the file...
                            zf.AddFile(dialog.FileName, folderName).FileName = System.IO.Path.Combine(folderName, fileName);
                        }
                        zf.Save(ms);
                    }

                    mMediator.mAdminUpdater.UploadFiles(FileTypes.Zip, new AtcAdminDatabase.SystemStreamUploadData()
                    {
                        StreamData = ms,
                        CurrentEmployeeId = mMediator.EmployeeCurrent.EmployeeCurrent.Id
                    });
                }

                // Resets the cached sound id so the next play fetches the newly uploaded file
                // instead of reusing the old stream.
                mPreviousStatusId = -1;
                MessageBox.Show(Common.Resources.GUIStrings.Complete);
            }
            catch (Exception exception)
            {
                Log.Write("Failed to properly upload status alert wave file. {0}", exception);
                MessageBox.Show(Common.Resources.GUIStrings.FailedToUploadWavFile);
            }
        }

        /// <summary>
        /// StatusSoundNotPlaying is cleared while the sound plays on a background worker, and the
        /// completion handler sets it back.
        /// </summary>
        private void StatusOnPlayWavClick(object sender, RoutedEventArgs e)
        {
            StatusSoundNotPlaying = false;
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += PlayStatusSound;
            worker.RunWorkerCompleted += OnPlayStatusSoundComplete;
            worker.RunWorkerAsync();
        }

        private void OnPlayStatusSoundComplete(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs after playback ends, even if it failed. It re-enables play, unhooks both
            // handlers and disposes the worker, so each click uses a fresh worker.
            StatusSoundNotPlaying = true;
            BackgroundWorker worker = sender as BackgroundWorker;
            if (worker != null)
            {
                worker.RunWorkerCompleted -= OnPlayStatusSoundComplete;
                worker.DoWork -= PlayStatusSound;
                worker.Dispose();
            }
        }

        /// <summary>
        /// Runs on the worker thread, and PlaySync blocks it until the sound ends. The player's
        /// loaded stream is reused while mPreviousStatusId is not -1. Otherwise the sound for the
        /// status id and admin language is fetched from the service and the id is remembered.
        /// Errors are only logged.
        /// </summary>
        private void PlayStatusSound(object sender, DoWorkEventArgs e)
        {
            try
            {
                Languages culture = CurrentAdminPreferences.AdminLanguageSafe;
                string filename = string.Format("CheckOutWarningStatus{0}.wav", SelectedStatusForEdit.Id);
                
                if (mPreviousStatusId != -1 && mStatusPlayer.Stream != null)
                {
                    mStatusPlayer.PlaySync();
                }
                else
                {
                    mPreviousStatusId = SelectedStatusForEdit.Id;
                    mStatusPlayer.Stream = mMediator.mAdminUpdater.GetSoundFile(filename, culture.ToSoundFileType());
                    mStatusPlayer.PlaySync();
                }
            }
            catch (Exception ex)
            {
                Log.Write("Failed to play status sound: {0}", ex);
            }
        }

        public DranoRio.DisplayClasses.InventoryAliasDisplay CurrentSelectedToolAlias
        {
            get
            {
                return mCurrentSelectedToolAlias;
            }

            set
            {
                mCurrentSelectedToolAlias = value;
                OnPropertyChanged(nameof(CurrentSelectedToolAlias));
            }
        }

        /// <summary>
        /// On the first visit, builds a view over the mediator's alias collection with the tab's
        /// filter, sorted by part number ascending, and sets the verify checkbox to its
        /// indeterminate state. Every visit then refreshes the view and scrolls the selected row
        /// back into view.
        /// </summary>
        private void OnToolAliasTabSelected()
        {
            Log.Write("Page Selected");
            if (mFirstTimeToolAliasTab)
            {
                mFirstTimeToolAliasTab = false;
                Log.Write("Makin collection view source for tool aliases");
                ListOfToolAliases = new CollectionViewSource()
                {
                    Source = mMediator.InventoryAliasesInSystemDisplay
                }.View;

                if (ListOfToolAliases != null)
                {
                    Log.Write("Makin filter for tools");
                    ListOfToolAliases.Filter = ToolAliasesTabToolFilter;
                    ListOfToolAliases.SortDescriptions.Add(new SortDescription(nameof(InventoryAliasDisplay.PartNumber), ListSortDirection.Ascending));
                }

                if (ToolAliasesTabVerifyCheckBox != null)
                {
                    ToolAliasesTabVerifyCheckBox.IsChecked = null;
                }

                Log.Write("Refreshin done for tools list");
            }
            // Runs on every visit so the filter and sort reflect alias changes made since the tab
            // was last shown.
            ListOfToolAliases.Refresh();

            if (ToolAliasesPageDataGrid.SelectedItem != null)
            {
                ToolAliasesPageDataGrid.ScrollIntoView(ToolAliasesPageDataGrid.SelectedItem);
            }

            Log.Write("Done with tool alias tab selected");
        }

        private void OnToolAliasesTabCreate(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");

            // The alias window is created once, owned by the main window and reused on later
            // clicks. It shares the same alias view.
            if (mToolAliasWindow == null)
            {
                mToolAliasWindow = new ToolAliasWindow(mMediator, ListOfToolAliases, null)
                {
                    Owner = this
                };
            }

            mToolAliasWindow.Show(null);
        }

        public ICollectionView ListOfToolAliases
        {
            get
            {
                return mListOfToolAliases;
            }

            set
            {
                mListOfToolAliases = value;
                OnPropertyChanged(nameof(ListOfToolAliases));
            }
        }

        private void OnToolAliasesPageFilterScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Copies horizontal scrolling from the filter row to the alias grid so the filter
            // boxes stay aligned with their columns.
            if (e.HorizontalChange != 0)
            {
                ScrollViewerFromFrameworkElement(ToolAliasesPageDataGrid).ScrollToHorizontalOffset(e.HorizontalOffset);
            }
        }
    }
}
