/*
 * Handles the reports tab of the main window: running built-in and custom reports, managing custom
 * report files, and editing scheduled reports. When a report runs, the selected report and its
 * filter controls are read into a FilterSelectDisplay, which is copied onto one
 * ReportViewingWindow that is created on first use and then reused. RunReportButton acts as a busy
 * flag: it is disabled while a report window is in progress and re-enabled only by that window's
 * closing event. Scheduled report editing works on SelectedScheduledReportEditCopy, which the
 * filter, day and time handlers mark as changed. The collection views set up here filter the
 * mediator's shared lists for the current employee.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using ATC_Admin;
using AtcAdminDatabase;
using AtcDataContracts;
using ElnoNia;
using DranoRio;
using DranoRio.DisplayClasses;
using Common;
using Common.Resources;
using AlriTra.Common;
using Ionic.Zip;
using Microsoft.Win32;

namespace ATC_Admin
{
    public partial class MainWindow
    {
        /// <summary>
        /// Runs the report selected in ReportTypeListBox. It checks for a selection, a busy button
        /// and the database mode, shows the please-wait indicator, and prepares the viewing window.
        /// Built-in reports then get their filters copied onto the window; custom reports have
        /// their two files pulled from the service instead.
        /// </summary>
        private void ReportsOnRunReport(object sender, RoutedEventArgs e)
        {
            var report = ReportTypeListBox.SelectedItem as ReportDisplay;
            if (report == null)
            {
                Log.Write("User input: User tried to run a report with no report selected");
                MessageBox.Show(Common.Resources.GUIStrings.ReportsNoReportSelected);
                return;
            }
            Log.Write("User input running {0} report", report.Name);
            // The button stays disabled from the start of a run until the viewing window closes,
            // so a second click during a run is ignored here.
            if(!RunReportButton.IsEnabled)
            {
                Log.Write("No double click for you!");
                return;
            }
            // Custom reports query the database directly through BuildDbConnection, so they are
            // refused when database calls go through the service.
            if (report.Custom && mMediator.StartupPreferences.UseServiceForDbCalls)
            {
                Log.Write(Log.Type.WARNING, "running custom report blocked due to lack of client db credentials");
                MessageBox.Show(GUIStrings.CustomReportDesignerCannotUseDatabase);
                return;
            }

            PleaseWaitRequest(true, Common.Resources.GUIStrings.LoadingReport);
            // Called synchronously on the dispatcher at Render priority, before the window below
            // is created or reused. On the first run mReportViewingWindow is still null here.
            Dispatcher.Invoke(DispatcherPriority.Render, new Action(() => ParentLayoutInvalidated(mReportViewingWindow)));

			// One viewing window is kept and reused across runs; its events are wired only when it
			// is created, so the handlers are attached once.
			if (null == mReportViewingWindow)
			{
				mReportViewingWindow = new ReportViewingWindow(
					mMediator.InventoryInSystemDisplay,
					mMediator.DevicesInSystemDisplay,
					mMediator.ReportEventsInSystemDisplay,
					mMediator.EmployeesInSystemDisplay,
					mMediator.ParentLocationsInSystemDisplay,
					mMediator.GroupsInSystemDisplay,
					mMediator.StatusTypeArray)
				{
					Owner = this,
					CurrentEmployee = mMediator.EmployeeCurrent
				};

				mReportViewingWindow.ReportViewingWindowClosing += ReportsOnReportViewingWindowClosing;
				mReportViewingWindow.DoneCreatingReport += ReportsOnDoneCreatingReport;
				mReportViewingWindow.Show();
			}
            // Disabled only after the window exists; ReportsOnReportViewingWindowClosing turns it
            // back on.
            RunReportButton.IsEnabled = false;

            if (!report.Custom)
            {
                var reportId = (ReportTypes)report.Id;

                switch (reportId)
                {
                    case ReportTypes.ToolUsage:
                    case ReportTypes.EventHistory:
                    case ReportTypes.AccessSummary:
                        // These three event-based reports need their events loaded first. A day is
                        // added to the end date so the whole picked end day is covered: picking
                        // the same day for start and end loads from that day's midnight to the
                        // next midnight. With either date missing, nothing is loaded.
                        if (ReportStartDate.SelectedDate != null && ReportEndDate.SelectedDate != null)
                        {
                            mMediator.ReportEventDisplayLoad((DateTime)ReportStartDate.SelectedDate, ((DateTime)ReportEndDate.SelectedDate).AddDays(1));
                        }
                        break;

                    default:
                        break;
                }
                // Collects the current state of the filter controls; the report's interval
                // behaviour is passed in so the start and end times are taken in the right sense.
                var chosenKnobs = new FilterSelectDisplay(report.IntervalBehavior);
                ReportsScreenFiltersToDisplay(chosenKnobs);
                chosenKnobs.GetFilterDisplayString(false);

                // Each filter below is copied to the viewing window. Object filters pass their Id
                // and value filters are cast to int, with -1 standing for "no filter"; box name,
                // part number and work order use null or the raw value instead.
                if (null != chosenKnobs.DeviceTarget)
                {
                    mReportViewingWindow.ReportBoxNameFilter = chosenKnobs.DeviceTarget.Name;
                }
                else
                {
                    mReportViewingWindow.ReportBoxNameFilter = null;
                }

                mReportViewingWindow.ReportPartNumberFilter = chosenKnobs.PartNumberTarget;

                if (chosenKnobs.DrawerTarget != null)
                {
                    mReportViewingWindow.ReportDrawerFilter = (int)chosenKnobs.DrawerTarget;
                }
                else
                {
                    mReportViewingWindow.ReportDrawerFilter = -1;
                }

                if (null != chosenKnobs.EmployeeTarget)
                {
                    mReportViewingWindow.ReportEmployeeIdFilter = chosenKnobs.EmployeeTarget.Id;
                }
                else
                {
                    mReportViewingWindow.ReportEmployeeIdFilter = -1;
                }

                if (null != chosenKnobs.AffectedEmployeeTarget)
                {
                    mReportViewingWindow.ReportAffectedEmployeeIdFilter = chosenKnobs.AffectedEmployeeTarget.Id;
                }
                else
                {
                    mReportViewingWindow.ReportAffectedEmployeeIdFilter = -1;
                }

                if (null != chosenKnobs.ParentLocationTarget)
                {
                    mReportViewingWindow.ReportParentIdFilter = chosenKnobs.ParentLocationTarget.Id;
                }
                else
                {
                    mReportViewingWindow.ReportParentIdFilter = -1;
                }

                if (null != chosenKnobs.StatusTarget)
                {
                    mReportViewingWindow.ReportToolStatusFilter = chosenKnobs.StatusTarget.Id;
                }
                else
                {
                    mReportViewingWindow.ReportToolStatusFilter = -1;
                }

                if (chosenKnobs.ActionTarget != null)
                {
                    mReportViewingWindow.ReportLogActionFilter = (int)chosenKnobs.ActionTarget;
                }
                else
                {
                    mReportViewingWindow.ReportLogActionFilter = -1;
                }

                if (null != chosenKnobs.GroupTarget)
                {
                    mReportViewingWindow.ReportGroupFilter = chosenKnobs.GroupTarget.Id;
                }
                else
                {
                    mReportViewingWindow.ReportGroupFilter = -1;
                }

                mReportViewingWindow.ReportWorkOrderFilter = chosenKnobs.WorkOrderTarget;

                // Backward-looking reports send times as UTC. The end gets a day added so the
                // chosen end day is included, then is capped at the current time: an end day of
                // today becomes now, not tomorrow's midnight.
                if (report.IntervalBehavior == ReportIntervalOptions.BackwardLooking)
                {
                    if (chosenKnobs.StartTime != null)
                    {
                        mReportViewingWindow.StartDateValid = true;
                        mReportViewingWindow.ReportStartDate = ((DateTime) chosenKnobs.StartTime).ToUniversalTime();
                    }
                    else
                    {
                        // With no start time the window is told the start is invalid;
                        // ReportStartDate keeps whatever it held from an earlier run.
                        mReportViewingWindow.StartDateValid = false;
                    }

					if (chosenKnobs.EndTime != null)
					{
						DateTime endTime = ((DateTime) chosenKnobs.EndTime).AddDays(1);
						if (endTime > DateTime.Now) { endTime = DateTime.Now; }

					    mReportViewingWindow.ReportEndDate = endTime.ToUniversalTime();
					}
				}
                else if (report.IntervalBehavior == ReportIntervalOptions.ForwardLooking)
                {
                    // Only these three forward-looking reports are handled; any other
                    // forward-looking report throws here after the please-wait indicator is
                    // already showing.
                    if (!(reportId == ReportTypes.BoxInspection ||
                        reportId == ReportTypes.CalibrationStatus ||
                        reportId == ReportTypes.InspectionStatus))
                        throw new NotImplementedException("Check if this forward looking report behaves like the existing ones");

                    // Unlike the backward-looking case, forward-looking times are passed as local
                    // times with no extra day added.
                    if (chosenKnobs.StartTime != null)
                    {
                        mReportViewingWindow.StartDateValid = true;
                        mReportViewingWindow.ReportStartDate = (DateTime)chosenKnobs.StartTime;
                    }
                    else
                    {
                        mReportViewingWindow.StartDateValid = false;
                    }

                    if (chosenKnobs.EndTime != null)
                    {
                        mReportViewingWindow.ReportEndDate = (DateTime)chosenKnobs.EndTime;
                    }
                }

                mReportViewingWindow.ReportName = report.Name;
                // The filter summary string is built again here and handed to the window together
                // with the report type.
                mReportViewingWindow.LoadReport(reportId, chosenKnobs.GetFilterDisplayString(false));
            }
            else
            {
                Stream xmlFile, rdlcFile;
                // Two streams come back for a custom report, the query definition and the report
                // layout; if either is null the report cannot run.
                mMediator.mAdminUpdater.PullCustomReport(report.Id, out xmlFile, out rdlcFile);
                if (null != xmlFile && null != rdlcFile)
                {
                    mReportViewingWindow.ReportName = report.Name;
                    // On success the window raises DoneCreatingReport, whose handler hides the
                    // please-wait indicator; on failure it is hidden here and the window closed.
                    // Both streams are disposed after the load either way.
                    if (!mReportViewingWindow.LoadCustomReport(xmlFile, rdlcFile, BuildDbConnection()))
                    {
                        PleaseWaitRequest(false, Common.Resources.GUIStrings.LoadingReport);
                        mReportViewingWindow.Close();
                        MessageBox.Show(Common.Resources.GUIStrings.ReportsProblemRunningReport);
                    }
                    xmlFile.Dispose();
                    rdlcFile.Dispose();
                }
                else
                {
                    PleaseWaitRequest(false, Common.Resources.GUIStrings.LoadingReport);
                    mReportViewingWindow.Close();
                    MessageBox.Show(Common.Resources.GUIStrings.ReportsCouldNotRetrieveReportFiles);
                }
            }
        }

        /// <summary>
        /// Resets every filter control to empty: -1 clears a combo box selection and null clears a
        /// date picker. The editable work order box also needs its text cleared, since clearing its
        /// selection leaves typed text in place. Visibility is then recomputed for the selected
        /// report.
        /// </summary>
        private void ClearFilters()
        {
            ReportBoxName.SelectedIndex = -1;
            ReportPartNumber.SelectedIndex = -1;
            ReportDrawer.SelectedIndex = -1;
            ReportEmployeeId.SelectedIndex = -1;
            ReportAffectedEmployee.SelectedIndex = -1;
            ReportParentLocation.SelectedIndex = -1;
            ReportToolStatus.SelectedIndex = -1;
            ReportWorkOrder.SelectedIndex = -1;
            ReportWorkOrder.Text = string.Empty;
            ReportLogAction.SelectedIndex = -1;
            ReportGroup.SelectedIndex = -1;
            ReportZone.SelectedIndex = -1;
            ReportStartDate.SelectedDate = null;
            ReportEndDate.SelectedDate = null;

            ReportsSetFilterVisibility(SelectedReport);
        }

        /// <summary>
        /// Ends the please-wait state that ReportsOnRunReport started.
        /// </summary>
        private void ReportsOnDoneCreatingReport(object sender, EventArgs e)
        {
            PleaseWaitRequest(false, Common.Resources.GUIStrings.LoadingReport);
        }

        /// <summary>
        /// The only place the run button is re-enabled after a run starts.
        /// </summary>
        private void ReportsOnReportViewingWindowClosing(object sender, EventArgs e)
        {
            RunReportButton.IsEnabled = true;
        }

        /// <summary>
        /// Typing a work order counts as an edit only while a scheduled report is being edited and
        /// an edit copy exists.
        /// </summary>
        private void ReportsWorkOrderTextChanged(object sender, TextChangedEventArgs e)
        {
            if (EditingScheduledReport)
                if (SelectedScheduledReportEditCopy != null)
                    SelectedScheduledReportEditCopy.IsChanged = true;
        }

        /// <summary>
        /// The editable combo box's inner text box exists only once its template is applied, so it
        /// is looked up by its template part name on Loaded and limited to 50 characters.
        /// </summary>
        private void ReportsWorkOrderComboBoxLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            var cmb = sender as ComboBox;
            if (cmb != null)
            {
                var textBox = (TextBox)cmb.Template.FindName("PART_EditableTextBox", cmb);
                if (textBox != null)
                {
                    textBox.MaxLength = 50;
                }
            }
        }

        /// <summary>
        /// Starts an external designer process with the connection string as its command-line
        /// argument. It is blocked in service mode because that string needs local database
        /// credentials.
        /// </summary>
        private void ReportsOnCreateCustomReport(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            if (mMediator.StartupPreferences.UseServiceForDbCalls)
            {
                Log.Write(Log.Type.WARNING, "Launch of custom report designer blocked due to lack of client db credentials");
                MessageBox.Show(GUIStrings.CustomReportDesignerCannotUseDatabase);
                return;
            }
            // Exited designer processes are dropped before a new one is added, so the list holds
            // only processes that had not exited at this point.
            mCustomReportDesigners.RemoveAll(r => r.HasExited);
            mCustomReportDesigners.Add(Process.Start("ObmeNia.exe", BuildDbConnection()));
        }

        /// <summary>
        /// Deletes the selected custom report after confirmation. RemoveCustomReport returning -1
        /// means the removal failed.
        /// </summary>
        private void ReportsOnDeleteCustomReport(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            var report = ReportTypeListBox.SelectedItem as ReportDisplay;

            if (null != report)
            {
                // When any scheduled report uses this custom report, an extra warning appears
                // first; answering No to it or to the general confirmation cancels the delete.
                if (mMediator.ScheduledReportsInSystemDisplay.Any(sr => sr.Report.Custom && sr.Report.Id == report.Id)
                    && MessageBox.Show(GUIStrings.CustomReportDeleteWarning, GUIStrings.AreYouSure,
                        MessageBoxButton.YesNo) == MessageBoxResult.No) return;

                if (MessageBox.Show(GUIStrings.AreYouSure, GUIStrings.AreYouSure,
                    MessageBoxButton.YesNo) == MessageBoxResult.No) return;

                if (-1 == mMediator.mAdminUpdater.RemoveCustomReport(report.Id))
                {
                    MessageBox.Show(GUIStrings.FailedToSaveChanges);
                }
            }
            else
            {
                MessageBox.Show(Common.Resources.GUIStrings.ReportsNoReportSelected);
            }
        }

        /// <summary>
        /// Picks a .rpx file and opens the description window. The chosen path is kept in
        /// mCustomReportName, which ReportsOnCustomDescriptionUpdated later reads to upload the
        /// report.
        /// </summary>
        private void ReportsOnShareCustomReport(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            // Create OpenFileDialog 
            var dlg = new OpenFileDialog
            {
                DefaultExt = ".rpx",
                Filter = "Custom Report File (.rpx)|*.rpx",
                Multiselect = false,
                RestoreDirectory = true
            };

            bool? result = dlg.ShowDialog();
            if (result == false) return;

            mCustomReportName = dlg.FileName;

            // Make sure this custom report isn't going to be a duplicate
            if (ReportsListView.Cast<object>().Select(rep => rep as ReportDisplay).
                Any(report => report != null && report.Name.Equals(Path.GetFileNameWithoutExtension(dlg.FileName), StringComparison.OrdinalIgnoreCase)))
            {
                Log.Write("User tried to add a custom report with a name already in the report list. {0}", Path.GetFileNameWithoutExtension(dlg.FileName));
                MessageBox.Show(GUIStrings.DuplicateReportName);
                return;
            }
            // The description window is created once and reused for later shares.
            if (mReportDescriptionWindow == null)
            {
                mReportDescriptionWindow = new ReportDescriptionWindow(mMediator) {Owner = this};
            }
            mReportDescriptionWindow.ShowDialog();      // Modal
        }

        /// <summary>
        /// Builds a SQL Server connection string from the startup preferences. An empty user or
        /// password selects Windows integrated security; otherwise a SQL login is used with the
        /// stored password run through Encryption.DesDecrypt.
        /// </summary>
        private string BuildDbConnection()
        {
            string dbConnection;
            if (mMediator.StartupPreferences.DatabaseUser == string.Empty ||
                mMediator.StartupPreferences.DatabasePassword == string.Empty)
            {
                dbConnection = string.Format("Initial Catalog={0};Data Source={1};Integrated Security=SSPI;",
                                             mMediator.StartupPreferences.DatabaseName,
                                             mMediator.StartupPreferences.DatabaseServer);
            }
            else
            {
                var decryptPassword = Encryption.DesDecrypt(mMediator.StartupPreferences.DatabasePassword);

                dbConnection = string.Format("Initial Catalog={0};Data Source={1};User Id={2};Password={3};",
                                             mMediator.StartupPreferences.DatabaseName,
                                             mMediator.StartupPreferences.DatabaseServer,
                                             mMediator.StartupPreferences.DatabaseUser,
                                             decryptPassword);
            }
            return dbConnection;
        }

        /// <summary>
        /// Creates the default view of the mediator's report list once, with the list filter and an
        /// ascending sort by Name; later calls keep the existing view.
        /// </summary>
        private void ReportsListViewInitialize()
        {
            if (ReportsListView == null)
            {
                ReportsListView = CollectionViewSource.GetDefaultView(mMediator.ReportsInSystemDisplay);
                ReportsListView.Filter = ReportsListViewFilter;
                ReportsListView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
            }
        }

        /// <summary>
        /// Finishes adding a custom report: checks the files, registers the report with the service
        /// to get its id, then uploads both files zipped together.
        /// </summary>
        private void ReportsOnCustomDescriptionUpdated(string description)
        {
            // Descriptions longer than 255 characters are cut to their first 255; null or empty
            // ones pass through unchanged.
            if (!string.IsNullOrEmpty(description))
            {
                description = description.Length <= 255 ? description : description.Substring(0, 255);
            }

            // The extension comparison is exact and case-sensitive, so only a lowercase .rpx
            // passes.
            if (Path.GetExtension(mCustomReportName) != ".rpx")
            {
                Log.Write("The specified file does not have an rpx extenstion: {0}", mCustomReportName);
                MessageBox.Show(string.Format("{0}: {1}", Common.Resources.GUIStrings.FileTypeInvalid, mCustomReportName));
                return;
            }

            // add the report to the database and the list
            string queryFile = Path.ChangeExtension(mCustomReportName, ".xml");
            if (!File.Exists(queryFile))
            {
                Log.Write("Could not find the associated query xml file for {0}", mCustomReportName);
                MessageBox.Show(string.Format("{0}: {1}", Common.Resources.GUIStrings.ReportsNoQueryFile, mCustomReportName));
                return;
            }

            var wcfReport = new WcfReport
            {
                Name = Path.GetFileNameWithoutExtension(mCustomReportName),
                Description = description
            };
            // The service assigns the report's id; -1 means no row was created, and nothing is
            // uploaded in that case.
            var reportId = mMediator.mAdminUpdater.AddCustomReport(wcfReport);
            if (-1 == reportId)
            {
                Log.Write(Log.Type.ERROR, "The service failed to provide a valid report table ID.");
                MessageBox.Show(Common.Resources.GUIStrings.ReportsServiceCreationFailed);
                return;
            }

            // The zip is written only to the memory stream; the name given to ZipFile is not saved
            // to disk here. Both entries are renamed after the report id, so a report given id 42
            // is stored as 42.rpx and 42.xml. The upload happens inside the using block while the
            // stream is still open.
            using (var ms = new MemoryStream())
            {
                using (var zip = new ZipFile("customReport.zip"))
                {
                    ZipEntry e = zip.AddFile(mCustomReportName, @".\");
                    e.FileName = string.Format("{0}{1}", reportId, Path.GetExtension(mCustomReportName));
                    e = zip.AddFile(queryFile, @".\");
                    e.FileName = string.Format("{0}{1}", reportId, Path.GetExtension(queryFile));
                    zip.Save(ms);
                }
                mMediator.mAdminUpdater.UploadFiles(FileTypes.CustomReportDefinitionZipFile,
                                                    new SystemStreamUploadData
                                                    {
                                                        StreamData = ms,
                                                        CurrentEmployeeId = mMediator.EmployeeCurrent.EmployeeCurrent.Id
                                                    });
            }
        }

        /// <summary>
        /// Passing null opens the editor for a new scheduled report of the selected report; the
        /// double-click handler passes an existing one.
        /// </summary>
        private void ReportsOnScheduleReport(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            if (SelectedReport != null)
            {
                ReportsEnterScheduledReportEditMode(null);
            }
        }

        public bool EditingScheduledReport
        {
            get { return mEditingScheduledReport; }
            set
            {
                mEditingScheduledReport = value;
                OnPropertyChanged("EditingScheduledReport");
            }
        }

        /// <summary>
        /// Setting a different copy also resets the time-of-day control to the copy's time in
        /// minutes since midnight: 14:30 gives 870. Assigning the same object again does nothing
        /// and raises no notification.
        /// </summary>
        public ScheduledReportDisplay SelectedScheduledReportEditCopy
        {
            get
            {
                return mSelectedScheduledReportEditCopy;
            }
            set
            {
                if (mSelectedScheduledReportEditCopy != value)
                {
                    mSelectedScheduledReportEditCopy = value;
                    if (value != null)
                        ReportTimeOfDay.Reset((int)value.TimeOfDay.TotalMinutes);
                    OnPropertyChanged("SelectedScheduledReportEditCopy");
                }
            }
        }

        public string ReportsUserClue
        {
            get { return mReportsUserClue; }
            set
            {
                mReportsUserClue = value;
                OnPropertyChanged("ReportsUserClue");
            }
        }

        public ICollectionView ScheduledReportsListView
        {
            get { return mScheduledReportsListView; }
            set
            {
                mScheduledReportsListView = value;
                OnPropertyChanged("ScheduledReportsListView");
            }
        }

        /// <summary>
        /// Shows only scheduled reports of the currently selected report. Among those, full box
        /// viewers see all of them, and other employees see the ones they created or the ones whose
        /// zone filter equals their own zone.
        /// </summary>
        public bool ScheduledReportsListViewFilter(object item)
        {
            var sr = item as ScheduledReportDisplay;
            if (SelectedReport != sr.Report)
                return false;
            else if (EmployeeCurrent.FullBoxViewer )
                return true;
            else if (sr.CreatedBy == EmployeeCurrent.EmployeeCurrent)
                return true;
            else if (sr.Filters.ZoneTarget == EmployeeCurrent.EmployeeCurrent.Zone)
                return true;
            else
                return false;
        }

        public ICollectionView ReportsDestEmployeeListView
        {
            get { return mReportsDestEmployeeListView; }
            set
            {
                mReportsDestEmployeeListView = value;
                OnPropertyChanged("ReportsDestEmployeeListView");
            }
        }

        /// <summary>
        /// The edit copy's current recipient is always kept, so an existing destination stays
        /// visible even if it would fail the later checks. Other employees must be viewable to the
        /// current employee, not be the web service account, and have a non-blank email address.
        /// </summary>
        public bool ReportsDestEmployeeFilter(object item)
        {
            var emp = item as EmployeeDisplay;
            if (item == null) return false;
            if (SelectedScheduledReportEditCopy != null && SelectedScheduledReportEditCopy.DestEmployee == item) return true;

            return emp.ViewableToCurrentEmployee && emp.Number != AdminConsts.WebService && !string.IsNullOrWhiteSpace(emp.EmailAddress);
        }

        public ICollectionView ReportsDestGroupListView
        {
            get { return mReportsDestGroupListView; }
            set
            {
                mReportsDestGroupListView = value;
                OnPropertyChanged("ReportsDestGroupListView");
            }
        }

        /// <summary>
        /// Keeps only groups that are viewable to the current employee and not deactivated.
        /// </summary>
        private bool ReportsDestGroupFilter(object item)
        {
            var group = item as GroupDisplay;
            if (!group.ViewableToCurrentEmployee || group.Deactivated) return false;
            return true;
        }

        public bool ReportSelected
        {
            get { return mReportSelected; }
            set
            {
                if (mReportSelected != value)
                {
                    mReportSelected = value;
                    OnPropertyChanged("ReportSelected");
                }
            }
        }

        public ReadOnlyCollection<TimeZoneInfo> SystemTimeZones
        {
            get { return mSystemTimeZones; }
            set
            {
                mSystemTimeZones = value;
                OnPropertyChanged("SystemTimeZones");
            }
        }

        public List<CultureInfo> SystemCultures
        {
            get { return mSystemCultures; }
            set
            {
                mSystemCultures = value;
                OnPropertyChanged("SystemCultures");
            }
        }

        /// <summary>
        /// The employee and group destination views use new CollectionViewSource objects, so their
        /// filters and sorting apply only to these views. The scheduled reports view is the
        /// collection's default view instead, which is shared by anything else bound to that
        /// collection.
        /// </summary>
        private void ScheduledReportsViewsInitialize()
        {
            ReportsDestEmployeeListView = new CollectionViewSource
            {
                Source = mMediator.EmployeesInSystemDisplay
            }.View;
            ReportsDestEmployeeListView.Filter = ReportsDestEmployeeFilter;
            ReportsDestEmployeeListView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));

            ReportsDestGroupListView = new CollectionViewSource
            {
                Source = mMediator.GroupsInSystemDisplay
            }.View;
            ReportsDestGroupListView.Filter = ReportsDestGroupFilter;
            ReportsDestGroupListView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));

            SystemTimeZones = TimeZoneInfo.GetSystemTimeZones();
            // get the culture info for all the supported languages, sorted by display name
            SystemCultures = CultureInfo.GetCultures(CultureTypes.SpecificCultures).OrderBy(t => t.DisplayName).ToList();
            // set the current culture by default
            RegionsComboBox.SelectedItem = CultureInfo.CurrentCulture;

            // populate the days of the week
            FillDaysOfWeek();

            var dateTimeInfo = CultureInfo.CurrentUICulture.DateTimeFormat;
            Log.Write("Short date pattern {0}, long time pattern {1}", dateTimeInfo.ShortDatePattern, dateTimeInfo.LongTimePattern);

            ScheduledReportsListView = CollectionViewSource.GetDefaultView(mMediator.ScheduledReportsInSystemDisplay);
            ScheduledReportsListView.Filter = ScheduledReportsListViewFilter;
        }

        /// <summary>
        /// Builds one label and check box per weekday, starting at the culture's first day of the
        /// week. It returns early if the panel already has children, so calling it again adds no
        /// duplicates.
        /// </summary>
        private void FillDaysOfWeek()
        {
            if (ReportsDaysOfWeekStackPanel.Children.Count > 0) return;

            DayOfWeek dayOfWeek = CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
            string[] weekDays = CultureInfo.CurrentCulture.DateTimeFormat.AbbreviatedDayNames;

            for (int d = 0; d < 7; d++)
            {
                StackPanel dayPanel = new StackPanel();
                dayPanel.Orientation = Orientation.Vertical;
                dayPanel.Margin = new Thickness(5);

                TextBlock dayLabel = new TextBlock();
                // Labels are indexed by DayOfWeek, where Sunday is 0 and Saturday 6, so the names
                // match whatever day the loop starts on.
                dayLabel.Text = weekDays[(int)dayOfWeek];
                dayLabel.FontWeight = FontWeights.Normal;
                dayLabel.HorizontalAlignment = HorizontalAlignment.Center;
                dayPanel.Children.Add(dayLabel);

                CheckBox dayChecked = new CheckBox();
                dayChecked.HorizontalAlignment = HorizontalAlignment.Center;
                // Each check box binds to the edit copy's WeekDays entry by DayOfWeek number, so
                // the stored index stays the same whatever order the days are shown in.
                Binding isCheckedBinding = new Binding(string.Format("SelectedScheduledReportEditCopy.WeekDays[{0}]", ((int)dayOfWeek)));
                isCheckedBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                dayChecked.SetBinding(CheckBox.IsCheckedProperty, isCheckedBinding);
                dayChecked.Click += ReportsDayOfWeekClick;
                dayPanel.Children.Add(dayChecked);

                // Steps to the next day and wraps after Saturday: with Monday first, the days
                // shown are Monday through Saturday and then Sunday.
                dayOfWeek = (DayOfWeek)((int)dayOfWeek + 1);
                if ((int)dayOfWeek > (int)DayOfWeek.Saturday)
                    dayOfWeek = DayOfWeek.Sunday;

                ReportsDaysOfWeekStackPanel.Children.Add(dayPanel);
            }
        }

        private void ReportsDayOfWeekClick(object sender, RoutedEventArgs e)
        {
            if (SelectedScheduledReportEditCopy != null)
                SelectedScheduledReportEditCopy.IsChanged = true;
        }

        private void ReportsIntervalSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (SelectedScheduledReportEditCopy != null)
                SelectedScheduledReportEditCopy.IsChanged = true;
        }

        /// <summary>
        /// Enter pushes the typed text to the bound source at once instead of waiting for the usual
        /// update. Space is swallowed so it cannot enter the box; other characters are checked in
        /// the text-input handler.
        /// </summary>
        private void ReportsOnTimeNumberBoxPreviewKeyDown(object sender, KeyEventArgs e)
        {
            var targetTextBox = sender as TextBox;
            if (targetTextBox != null)
            {
                if (e.Key == Key.Return)
                {
                    var bindingExpr = BindingOperations.GetBindingExpression(targetTextBox, TextBox.TextProperty);
                    if (bindingExpr != null) bindingExpr.UpdateSource();
                    return;
                }

                if (e.Key == Key.Space)
                {
                    e.Handled = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Any character that is not a digit rejects the whole input. Digit input marks the edit
        /// copy as changed.
        /// </summary>
        private void ReportsOnTimeNumberBoxPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            string newText = e.Text;
            for (int i = 0; i < newText.Length; i++)
            {
                if (!char.IsDigit(newText[i]))
                {
                    e.Handled = true;
                    return;
                }
                else if (this.SelectedScheduledReportEditCopy != null)
                {
                    this.SelectedScheduledReportEditCopy.IsChanged = true;
                }
            }
        }

        /// <summary>
        /// Any selection change marks the edit copy as changed during editing. Choosing the first
        /// entry clears the selection to -1, so that entry works as "no filter".
        /// </summary>
        private void ReportsComboBoxNullClear(object sender, SelectionChangedEventArgs e)
        {
            ComboBox s = e.Source as ComboBox;
            if (s != null)
            {
                if (EditingScheduledReport && SelectedScheduledReportEditCopy != null)
                    SelectedScheduledReportEditCopy.IsChanged = true;

                if (s.SelectedIndex == 0)
                {
                    s.SelectedIndex = -1;   // Allow empty
                }
            }
        }

        private void ReportsOnSaveChangesClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            ReportsSaveChanges();
        }

        private void ReportsOnClearChangesClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            ReportsClearChanges();
        }

        /// <summary>
        /// Opens the scheduled report editor only when the double-click lands inside a data row;
        /// clicks on headers or empty space return early. With no original source, the check is
        /// skipped and the selected item is used.
        /// </summary>
        private void OnScheduledReportsMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.OriginalSource != null)
            {
                if (!(System.Windows.Controls.ItemsControl.ContainerFromElement((System.Windows.Controls.DataGrid)sender, e.OriginalSource as System.Windows.DependencyObject) is System.Windows.Controls.DataGridRow))
                {
                    return;
                }
            }
            var dataGrid = sender as DataGrid;
            var sr = (ScheduledReportDisplay) dataGrid.SelectedItem;
            
            if (sr != null)
            {
                ReportsEnterScheduledReportEditMode(sr);
            }
        }
    }
}
