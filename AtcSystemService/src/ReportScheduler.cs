/*
 * Runs scheduled reports and emails them. A scan reads the enabled schedules through the mediator,
 * queues every occurrence due within the next 90 seconds, and arms a timer to wake 10 seconds
 * before the earliest later occurrence. A single background worker drains the queue one report per
 * run: it sets the report's culture, fetches data by report type, renders a file through the
 * report creator, and mails it. Scans, worker launches and queue access share mLockObject, and the
 * worker's completion handler relaunches it while items remain. If a required library fails to
 * load at construction, the timer is never wired and every scan returns at once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Timers;

using AtcAdminDatabase;
using ElnoNia;
using AtcDataContracts;

using DranoRio;

using Common.Resources;

using AlriTra.Common;

namespace AtcSystemService
{
    internal class ReportScheduler : IDisposable
    {
        private readonly Mediator mMediator;
        /// <summary>
        /// Each scan stops this timer and starts it again with a fresh Interval, so a repeated
        /// elapse only triggers another scan.
        /// </summary>
        private readonly System.Timers.Timer mTimer = new System.Timers.Timer();
        /// <summary>
        /// Guards mReportQueue, the busy check before starting the flusher, and the whole scan,
        /// including the timer rearm.
        /// </summary>
        private object mLockObject = new object();

        /// <summary>
        /// Set only in the constructor, when a library check fails. In that case no Elapsed
        /// handler, email support or report creator is created, and scans return right after
        /// logging.
        /// </summary>
        private bool mNoReportDlls;

        /// <summary>
        /// Rebuilt by RefreshSmtpParams. It stays null when the SMTP parameters cannot be read, and
        /// sending then throws inside the worker, which logs the failure.
        /// </summary>
        private EmailSupport mEmailSupport;

        /// <summary>
        /// Renders a queued report to a file and returns its path, which becomes the email
        /// attachment.
        /// </summary>
        private ScheduledReportCreator mReportCreator;

        // The base UTC time used to generate reports.  All report scheduled times
        // are derived by taking this base time and adding ticks to it 
        private DateTime mLastReportSendTime;
        // The UTC time that the timer should expire to run the next report.  It should usually be
        // 10 seconds or so before the next report is scheduled to run.
        private DateTime? mScheduledRunTime;

        /// <summary>
        /// Scans append pending runs here. The flusher reads the head entry and removes it by
        /// reference only after its attempt ends.
        /// </summary>
        private List<RunReportData> mReportQueue;
        /// <summary>
        /// One long-lived worker, so at most one report renders or sends at a time.
        /// </summary>
        private BackgroundWorker mBackgroundReportFlusher;

        public ReportScheduler(Mediator mediator)
        {
            mMediator = mediator;

            // Seeding the send watermark with the start time means the first scan never searches
            // for occurrences earlier than service startup.
            mLastReportSendTime = DateTime.UtcNow;

            mReportQueue = new List<RunReportData>();
            // The queue and flusher are wired before the library check, so they exist even when
            // reporting is disabled.
            mBackgroundReportFlusher = new BackgroundWorker();
            mBackgroundReportFlusher.DoWork += FlushReportQueue;
            mBackgroundReportFlusher.RunWorkerCompleted += OnBackgroundWorkerCompleted;

            // On failure the rest of setup is skipped. Without the Elapsed handler the timer can
            // never trigger a scan.
            if (!VerifyReportDlls())
            {
                mNoReportDlls = true;
                return;
            }

            mTimer.Elapsed += OnNextReportTimerElapsed;

            // A failure to read SMTP settings is only logged, and construction still goes on to
            // build the report creator.
            EmailSupportInitialize();

            // The report creator works from the admin database built from preferences plus the
            // file server path.
            string connStr = AdminConnectionStringFactory.CreateSqlDatabaseConnection(
                mMediator.Preferences.DatabaseServer,
                mMediator.Preferences.DatabaseName,
                mMediator.Preferences.AdminDatabaseUser,
                mMediator.Preferences.AdminDatabasePassword);

            mReportCreator = new ScheduledReportCreator(connStr, mediator.Preferences.FileServerPath);
        }

        /// <summary>
        /// Fired by the ReportScheduleTimer.  If someone modifies a scheduled report, then this timer
        /// must be stopped and started over.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void FireTheReportScheduler(object sender, DoWorkEventArgs e)
        {
            // The whole scan runs under the lock. Monitor is re-entrant, so the LaunchReportWorker
            // calls made inside it proceed, while the flusher's queue access waits until the scan
            // finishes.
            lock (mLockObject)
            {
                Log.Write("Checking for scheduled reports");

                if (mNoReportDlls)
                {
                    return;
                }

                // Hold off all scheduled reports while we look 
                // for new ones that need to run
                mTimer.Stop();

                // The base is the earlier of now and the planned run time. For example, if the
                // timer was planned for 12:00:00 but fires at 12:00:02, the base is 12:00:00. If a
                // manual rescan happens at 11:58 with a run planned for 12:00, the base is 11:58.
                DateTime generationBase;
                if (mScheduledRunTime.HasValue)
                    generationBase = mScheduledRunTime.Value > DateTime.UtcNow ? DateTime.UtcNow : mScheduledRunTime.Value;
                else
                    generationBase = DateTime.UtcNow;

                // Taking the later of the watermark and the base means the search never starts
                // before the latest occurrence already queued. For example, with a watermark of
                // 12:00:10 and a base of 12:00:00, the search looks after 12:00:10.
                DateTime lookAfterTime = mLastReportSendTime > generationBase ? mLastReportSendTime : generationBase;

                // Pull the list of enabled scheduled reports from the db
                List<ScheduledReport> scheduledReports = mMediator.ReportsGetScheduledReports();

                // The scan's own timer.Stop above already ran, so an empty list leaves the timer
                // stopped. No further scan happens until something calls FireTheReportScheduler
                // again.
                Log.Write("Found {0} scheduled reports", scheduledReports.Count);

                if (scheduledReports.Count == 0)
                {
                    mScheduledRunTime = null;
                    return;
                }

                // Reports due within the next 90 seconds are queued now.
                DateTime lookAheadTime = DateTime.UtcNow.AddSeconds(90);

                // Starts at MaxValue so the first schedule always lowers it. Every schedule,
                // queued or not, contributes its next occurrence.
                DateTime earliestNextGenerationTime = DateTime.MaxValue;
                foreach (ScheduledReport scheduledReport in scheduledReports)
                {
                    // The next occurrence after lookAfterTime. An occurrence earlier than the
                    // 90-second window is queued, and one later than it only influences the timer.
                    DateTime nextGenerationTime = scheduledReport.GetNextScheduledTime(lookAfterTime);
                    if (nextGenerationTime < lookAheadTime)
                    {
                        // Note - this value is never decremented, except at restart - no reports are sent for conditions in the past.
                        if (mLastReportSendTime < nextGenerationTime)
                            mLastReportSendTime = nextGenerationTime;

                        // Create a list of reports
                        var report = scheduledReport.ToWcf();
                        // Custom reports get their stored name from the mediator. Others get the
                        // localized type name, and an unknown type throws NotSupportedException
                        // out of the scan.
                        var data = new RunReportData
                        {
                            WcfReport = report, 
                            ScheduledTime = nextGenerationTime,
                            CustomReportName = report.Custom ? mMediator.ReportsGetCustomReportName(report.ReportId) : GetReportName(report.ReportId, report.Custom),
                        };
                        
                        // The report is queued while the lock is held and a worker launch is
                        // requested for each item. If the flusher is busy the request does
                        // nothing, and the completion handler picks the item up later.
                        mReportQueue.Add(data);
                        LaunchReportWorker();

                        // For queued schedules the timer targets the first occurrence after the
                        // look-ahead window, so it is not aimed at the occurrence just queued.
                        nextGenerationTime = scheduledReport.GetNextScheduledTime(lookAheadTime);
                    }

                    // Only the earliest occurrence across all schedules decides when the timer
                    // wakes.
                    if (earliestNextGenerationTime > nextGenerationTime)
                        earliestNextGenerationTime = nextGenerationTime;
                }

                // Now we need to see when the next earliest report will run so that we can set the timer approriately.
                mScheduledRunTime = earliestNextGenerationTime - TimeSpan.FromSeconds(10);

                // The run time is 10 seconds before the earliest occurrence. For example, with the
                // earliest at 12:05:00 and now at 12:00:00, it is 12:04:50 and the interval is
                // 290000 ms.
                TimeSpan timeUntilNextReport = mScheduledRunTime.Value - DateTime.UtcNow;
                // A run time already in the past gives a 1-second wait. Waits longer than
                // Int32.MaxValue ms (about 24.8 days) are clamped, so the timer wakes early and
                // the scan simply reschedules.
                if (timeUntilNextReport.TotalMilliseconds <= 0)
                    mTimer.Interval = 1000;
                else if (timeUntilNextReport.TotalMilliseconds > Int32.MaxValue)
                    mTimer.Interval = Int32.MaxValue;
                else
                    mTimer.Interval = timeUntilNextReport.TotalMilliseconds;

                Log.Write("Report timer will expire in {0} seconds", mTimer.Interval / 1000);
                // The timer was stopped at the start of the scan and is restarted only here. The
                // early returns above leave it stopped.
                mTimer.Start();
            }
        }

        /// <summary>
        /// Starts the background worker to run reports.  If the background worker is already busy,
        /// then this does nothing.  The running background worker eventually checks the report queue 
        /// again to see if there are reports to run and runs them if it finds any.
        /// </summary>
        private void LaunchReportWorker()
        {
            lock (mLockObject)
            {
                // RunWorkerAsync throws InvalidOperationException on a busy worker, so the busy
                // check under the lock avoids that.
                if (!mBackgroundReportFlusher.IsBusy)
                    mBackgroundReportFlusher.RunWorkerAsync(false);
            }
        }

        /// <summary>
        /// Sends a scheduled report.  To keep things simple, only one report is run/emailed from any
        /// given invovation of the emailer.  If more reports need to be run, the emailer is invoked
        /// again.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FlushReportQueue(object sender, DoWorkEventArgs e)
        {
            // Runs on the flusher's thread and handles exactly the head entry, one report per run.
            Log.Write("FlushReportQueue size = {0}", mReportQueue.Count);

            try
            {
                RunReportData data;
                lock (mLockObject)
                {
                    // The entry is read but not removed, so it stays queued until its attempt
                    // completes. An empty queue throws here, and the outer catch logs it.
                    data = mReportQueue[0];
                }

                try
                {
                    // Dates and numbers in the rendered report and email follow the report's own
                    // culture, and the localized strings follow its language through the UI
                    // culture.
                    Thread.CurrentThread.CurrentCulture = new CultureInfo(data.WcfReport.CultureInfo);
                    Thread.CurrentThread.CurrentUICulture = GetUiCulture(data.WcfReport.Language);
                    RunScheduledReport(data);
                }
                catch (Exception ex)
                {
                    // Any failure while fetching, rendering or sending, including a bad culture or
                    // time zone name, is logged and recorded as an EmailFailed event. The entry is
                    // still removed below, so there is no retry.
                    Log.Write(ex);
                    mMediator.EventLogCreate(new WcfEventLog
                    {
                        ActionId = (int)LogActions.EmailFailed,
                        EventTime = DateTime.UtcNow,
                        Data = string.Format("{0}: {1}", GUIStrings.EmailFailed, data.WcfReport.Description)
                    });
                }

                // The report email attempt is complete
                lock (mLockObject)
                {
                    // Removal happens after success or failure alike, so one bad report cannot
                    // block the queue.
                    mReportQueue.Remove(data);
                }
            }
            catch (Exception ex)
            {
                Log.Write("FlushReportQueue failed to run scheduled report: {0}", ex);
            }
        }

        /// <summary>
        /// Chains flusher runs one report at a time until the queue is empty.
        /// </summary>
        private void OnBackgroundWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (mReportQueue.Count > 0)
                LaunchReportWorker();
        }

        /// <summary>
        /// The argument must be a RunReportData, otherwise the cast throws InvalidCastException.
        /// </summary>
        public void RunScheduledReport(object data)
        {
            RunReportData reportData = (RunReportData)data;

            Log.Write("Running scheduled report {0}", reportData.WcfReport.LogInfo());

            // Custom reports have no data that needs to be generated
            if (!reportData.WcfReport.Custom)
            {
                // Converts the UTC occurrence into the report's configured zone. An unknown zone
                // id throws, and FlushReportQueue logs that as an email failure. Only the box
                // inspection, calibration status and inspection status cases use this local time.
                DateTime localGeneratedTime = TimeZoneInfo.ConvertTimeFromUtc(reportData.ScheduledTime, TimeZoneInfo.FindSystemTimeZoneById(reportData.WcfReport.TimeZone));

                // Tool usage, access summary and event history take the UTC occurrence and set
                // StartTime. Box inspection, calibration status and inspection status take the
                // local time and set EndTime. The remaining types fetch without a time.
                switch ((ReportTypes)reportData.WcfReport.ReportId)
                {
                    case ReportTypes.ToolInventory:
                        // Get the inventory data for the report
                        reportData.ToolInventoryData = mMediator.ReportsGetInventoryData(reportData.WcfReport);
                        break;

                    case ReportTypes.ToolUsage:
                        // Get tool's issued data for the report
                        reportData.ToolUsageData = mMediator.ReportsGetToolUsageData(reportData.WcfReport, reportData.ScheduledTime);
                        reportData.StartTime = reportData.WcfReport.CalculateDurationDate(reportData.ScheduledTime, false);
                        break;

                    case ReportTypes.ToolsIssued:
                        // Get tool's current issued data for the report
                        reportData.ToolsIssuedData = mMediator.ReportsGetToolsIssuedData(reportData.WcfReport);
                        break;

                    case ReportTypes.AccessSummary:
                        // Get the access summary data for the report
                        reportData.AccessSummaryData = mMediator.ReportsGetAccessSummaryData(reportData.WcfReport, reportData.ScheduledTime);
                        reportData.StartTime = reportData.WcfReport.CalculateDurationDate(reportData.ScheduledTime, false);
                        break;

                    case ReportTypes.ToolStatus:
                        // Get tool's current status data for the report
                        reportData.ToolStatusData = mMediator.ReportsGetToolStatusData(reportData.WcfReport);
                        break;

                    case ReportTypes.BoxInspection:
                        // Get the box inspection data for the report
                        reportData.BoxInspectionData = mMediator.ReportsGetBoxInspectionData(reportData.WcfReport, localGeneratedTime);
                        reportData.EndTime = reportData.WcfReport.CalculateDurationDate(localGeneratedTime, true);
                        break;

                    case ReportTypes.CalibrationStatus:
                        // Get the calibration/inspection type report
                        reportData.CalibrationStatusData = mMediator.ReportsGetCalibrationStatusData(reportData.WcfReport, localGeneratedTime);
                        reportData.EndTime = reportData.WcfReport.CalculateDurationDate(localGeneratedTime, true);
                        break;

                    case ReportTypes.InspectionStatus:
                        // Get the calibration/inspection type report
                        reportData.InspectionStatusData = mMediator.ReportsGetInspectionStatusData(reportData.WcfReport, localGeneratedTime);
                        reportData.EndTime = reportData.WcfReport.CalculateDurationDate(localGeneratedTime, true);
                        break;

                    case ReportTypes.EventHistory:
                        // Get the event history data for the report
                        reportData.EventHistoryData = mMediator.ReportsGetEventHistoryData(reportData.WcfReport, reportData.ScheduledTime);
                        reportData.StartTime = reportData.WcfReport.CalculateDurationDate(reportData.ScheduledTime, false);
                        break;

                    case ReportTypes.DeviceAccess:
                        reportData.DeviceAccessData = mMediator.ReportsGetDeviceAccessData(reportData.WcfReport);
                        break;
                    default:
                        // An unknown report type ends the run silently: nothing is rendered, sent
                        // or logged, and the flusher still removes the entry.
                        return;
                }

                // Don't bother parsing it for a custom report because it won't be shown anywhere.
                reportData.FilteredBy = GetFilteredByString(reportData.WcfReport);
            }

            // Custom reports reach this point directly, with only the queued name and report
            // settings.
            Log.Write("Got data for scheduled report");

            // Generate the report into a file.
            string reportPath = mReportCreator.RunScheduledReport(reportData);

            // The returned file path is both the email attachment and, for text attachments, the
            // source of the message body.
            Log.Write("Sending scheduled report {0}", reportData.CustomReportName);

            // Email the report
            SendScheduledReport(reportData.WcfReport, reportPath);
        }

        /// <summary>
        /// The mediator supplies the address list for the report. GetReportName yields the generic
        /// custom-report string for every custom report.
        /// </summary>
        private void SendScheduledReport(WcfScheduledReport wcfReport, string attachmentPath)
        {
            string[] senderAddress = mMediator.ReportsGetScheduledReportAddresses(wcfReport);

            // For text attachments the body is the file contents, each line indented by
            // ReadAttachment. Other attachment types use the report description as the body.
            if (wcfReport.AttachmentType == ReportAttachmentType.Text)
                mEmailSupport.SendEmail(GetReportName(wcfReport.ReportId, wcfReport.Custom), ReadAttachment(attachmentPath), senderAddress, attachmentPath, true, true);
            else
                mEmailSupport.SendEmail(GetReportName(wcfReport.ReportId, wcfReport.Custom), wcfReport.Description, senderAddress, attachmentPath, true, false);
        }

        /// <summary>
        /// A missing file gives an empty body rather than an exception.
        /// </summary>
        private string ReadAttachment(string attachmentPath)
        {
            if (!File.Exists(attachmentPath))
                return string.Empty;

            StringBuilder builder = new StringBuilder();

            using (StreamReader sr = new StreamReader(attachmentPath))
            {
                string line;
                // Each line is prefixed with two spaces and ended with "\n". For example, a file
                // holding "A" and "B" gives "  A\n  B\n".
                while ((line = sr.ReadLine()) != null)
                {
                    builder.Append("  ");
                    builder.Append(line);
                    builder.Append("\n");
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// Builds a "label = value" part for each non-null filter, in this fixed order, joined by
        /// ", ". For example, part number P1 and drawer 3 give "&lt;part number label&gt; = P1,
        /// &lt;drawer abbreviation&gt; = 3". With no filters the result is empty.
        /// </summary>
        private string GetFilteredByString(WcfScheduledReport rpt)
        {
            // Despite its name, this flag means "a part has already been written" and controls the
            // ", " separator.
            bool first = false;
            StringBuilder filterBuilder = new StringBuilder();
            if (rpt.SerialNumberFilter != null)
            {
                first = true;
                filterBuilder.Append(GUIStrings.BoxName);
                filterBuilder.Append(" = ");
                // The box, employee, parent, group and status lookups use their results directly.
                // A missing record throws, and the whole report is logged as an email failure.
                var box = mMediator.GetBox(rpt.SerialNumberFilter);
                filterBuilder.Append(box.BoxName);
            }

            if (rpt.PartNumberFilter != null)
            {
                if (first) filterBuilder.Append(", ");
                first = true;
                filterBuilder.Append(GUIStrings.PartNumber);
                filterBuilder.Append(" = ");
                filterBuilder.Append(rpt.PartNumberFilter);
            }

            if (rpt.DrawerFilter != null)
            {
                if (first) filterBuilder.Append(", ");
                first = true;
                filterBuilder.Append(GUIStrings.DrawerAbbrev);
                filterBuilder.Append(" = ");
                filterBuilder.Append(rpt.DrawerFilter);
            }

            if (rpt.EmployeeIdFilter != null)
            {
                if (first) filterBuilder.Append(", ");
                first = true;
                filterBuilder.Append(GUIStrings.EmployeeName);
                filterBuilder.Append(" = ");
                var emp = mMediator.EmployeeGet((int)rpt.EmployeeIdFilter);
                filterBuilder.Append(GetName(emp));
            }

            if (rpt.AffectedEmployeeIdFilter != null)
            {
                if (first) filterBuilder.Append(", ");
                first = true;
                filterBuilder.Append(GUIStrings.AffectedEmployee);
                filterBuilder.Append(" = ");
                var emp = mMediator.EmployeeGet((int)rpt.AffectedEmployeeIdFilter);
                filterBuilder.Append(GetName(emp));
            }

            if (rpt.ParentIdFilter != null)
            {
                if (first) filterBuilder.Append(", ");
                first = true;
                filterBuilder.Append(GUIStrings.ParentLocationHeader);
                filterBuilder.Append(" = ");
                var parent = mMediator.GetParentLocation((int)rpt.ParentIdFilter);
                filterBuilder.Append(parent.Location);
            }

            if (rpt.ToolStatusFilter != null)
            {
                if (first) filterBuilder.Append(", ");
                first = true;
                filterBuilder.Append(GUIStrings.Status);
                filterBuilder.Append(" = ");
                var statuses = mMediator.GetToolStatuses();
                filterBuilder.Append(statuses.FirstOrDefault(t => t.Id == (int)rpt.ToolStatusFilter).NameCommon);
            }

            if (rpt.LogActionFilter != null)
            {
                if (first) filterBuilder.Append(", ");
                first = true;
                filterBuilder.Append(GUIStrings.ActionHeader);
                filterBuilder.Append(" = ");
                TypeConverter converter = TypeDescriptor.GetConverter(typeof(LogActions));
                // Formats the action using the UI culture that FlushReportQueue set from the
                // report's language.
                filterBuilder.Append(converter.ConvertToString(null, CultureInfo.CurrentUICulture, (LogActions)rpt.LogActionFilter));
            }

            if (rpt.WorkOrderFilter != null)
            {
                if (first) filterBuilder.Append(", ");
                first = true;
                filterBuilder.Append(GUIStrings.WorkOrder);
                filterBuilder.Append(" = ");
                filterBuilder.Append(rpt.WorkOrderFilter);
            }

            if (rpt.GroupIdFilter != null)
            {
                if (first) filterBuilder.Append(", ");
                first = true;
                filterBuilder.Append(GUIStrings.Group);
                filterBuilder.Append(" = ");
                var group = mMediator.GetGroup((int)rpt.GroupIdFilter);
                filterBuilder.Append(group.Name);
            }

            return filterBuilder.ToString();
        }

        /// <summary>
        /// Builds "Last, First M. " followed by ", Title" when a title is present. For example,
        /// last name L, first name F and initial M give "L, F M. ".
        /// </summary>
        private static string GetName(WcfEmployee emp)
        {
            var nameBuilder = new StringBuilder();
            nameBuilder.Append(emp.LastName);

            if (!string.IsNullOrEmpty(emp.FirstName))
            {
                nameBuilder.Append(", ");
                nameBuilder.Append(emp.FirstName);
                nameBuilder.Append(" ");
            }

            if (!string.IsNullOrEmpty(emp.MiddleInitial))
            {
                nameBuilder.Append(emp.MiddleInitial);
                nameBuilder.Append(". ");
            }

            if (!string.IsNullOrEmpty(emp.Title))
            {
                nameBuilder.Append(", ");
                nameBuilder.Append(emp.Title);
            }

            return nameBuilder.ToString();
        }

        /// <summary>
        /// Re-triggers the scheduler when the timer for the next scheduled report expires.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnNextReportTimerElapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                // Runs on the timer's thread, so it can overlap the flusher. The shared lock keeps
                // the two from touching the queue at the same time.
                FireTheReportScheduler(this, null);
            }
            catch (Exception ex)
            {
                // The scan stopped the timer before failing, so re-arm it with the last interval.
                Log.Write(Log.Type.Error, ex);
                mTimer.Start();
            }
        }


        // Gets the UI Culture for the given language.
        private static CultureInfo GetUiCulture(Languages language)
        {
            // Maps the language enum to a culture name and builds the CultureInfo used for the UI
            // culture.
            return new CultureInfo(LanguagesExtensions.ToCultureString(language));
        }

        // Gets the localized report name from the report id
        private static string GetReportName(int reportId, bool custom)
        {
            // Custom reports all share one generic name, whatever their id.
            if (custom)
                return GUIStrings.CustomReport;

            switch ((ReportTypes)reportId)
            {
                case ReportTypes.AccessSummary:
                    return GUIStrings.AccessSummary;
                case ReportTypes.BoxInspection:
                    return GUIStrings.BoxInspection;
                case ReportTypes.CalibrationStatus:
                    return GUIStrings.CalibrationStatus;
                case ReportTypes.DeviceAccess:
                    return GUIStrings.DeviceAccess;
                case ReportTypes.EventHistory:
                    return GUIStrings.EventHistory;
                case ReportTypes.InspectionStatus:
                    return GUIStrings.InspectionStatus;
                case ReportTypes.ToolInventory:
                    return GUIStrings.ToolInventory;
                case ReportTypes.ToolsIssued:
                    return GUIStrings.ToolsIssued;
                case ReportTypes.ToolStatus:
                    return GUIStrings.ToolStatus;
                case ReportTypes.ToolUsage:
                    return GUIStrings.ToolUsage;
            }

            // Every id not listed above throws, and this exception can abort a scan as well as a
            // send.
            throw new NotSupportedException(string.Format("The report type was not valid! {0}", reportId));
        }

        /// <summary>
        /// Only detaches the elapsed handler. The timer, flusher and email support are left as they
        /// are.
        /// </summary>
        public void Dispose()
        {
            mTimer.Elapsed -= OnNextReportTimerElapsed;
        }

        /// <summary>
        /// Lets a caller start a scan without blocking. Each call gets its own throwaway worker.
        /// </summary>
        public void FireTheReportSchedulerInBackground()
        {
            // Check for first scheduled reports in a background thread.
            BackgroundWorker backgroundWorker = new BackgroundWorker();
            backgroundWorker.DoWork += FireTheReportScheduler;
            backgroundWorker.RunWorkerCompleted += OnBackgroundFireCompleted;
            backgroundWorker.RunWorkerAsync();
        }

        /// <summary>
        /// An exception thrown by the scan shows up here in e.Error and is only logged.
        /// </summary>
        private void OnBackgroundFireCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e != null && e.Error != null)
            {
                Log.Write(Log.Type.Error, e.Error);
            }

            BackgroundWorker worker = sender as BackgroundWorker;
            if (worker != null)
            {
                // Remove the event handlers, because the worker is about to get disposed
                worker.DoWork -= FireTheReportScheduler;
                // Both handlers are detached before disposal so the worker holds no references
                // back to this scheduler.
                worker.RunWorkerCompleted -= OnBackgroundFireCompleted;
                worker.Dispose();
            }
        }

        /// <summary>
        /// Any previous email support is disposed before it is replaced, so only one instance is
        /// alive at a time.
        /// </summary>
        private void EmailSupportInitialize()
        {
            if (mEmailSupport != null)
            {
                mEmailSupport.Dispose();
                mEmailSupport = null;
            }

            // A null result leaves mEmailSupport null until a later refresh succeeds.
            WcfSmtpParameters smtpData = mMediator.SmtpParametersGet();
            if (smtpData != null)
            {
                mEmailSupport = new EmailSupport(smtpData, mMediator);
            }
            else
            {
                Log.Write(Log.Type.Error, "Failed to pull SMTP parameters.  Scheduled reports not possible.");

            }
        }

        /// <summary>
        /// Call this after SMTP settings change. It rebuilds email support with no lock held.
        /// </summary>
        public void RefreshSmtpParams()
        {
            EmailSupportInitialize();
        }

        /// <summary>
        /// Win32 LoadLibrary returns a null handle when the module cannot be loaded.
        /// </summary>
        [DllImport("kernel32", SetLastError = true)]
        private static extern IntPtr LoadLibrary(string lpFileName);

        // Ensures we have the right dlls to run reports.  If they are missing,
        // it will disable all report processing.
        private bool VerifyReportDlls()
        {
            // Check to ensure the install is valid
            foreach (string dll in new List<string> {
                @".\DocumentFormat.OpenXml.dll",
                @".\GrapeCity.ActiveReports.Document.v7.dll",
                @".\GrapeCity.ActiveReports.Export.Excel.v7.dll",
                @".\GrapeCity.ActiveReports.Export.Html.v7.dll",
                @".\GrapeCity.ActiveReports.Export.Pdf.v7.dll",
                @".\GrapeCity.ActiveReports.Export.Word.v7.dll",
                @".\GrapeCity.ActiveReports.Export.Xml.v7.dll",
                @".\GrapeCity.ActiveReports.Extensibility.v7.dll",
                @".\GrapeCity.ActiveReports.v7.dll",
                @".\Korzh.EasyQuery.Db.NET40.dll",
                @".\Korzh.EasyQuery.NET40.dll",
                @".\Korzh.EasyQuery.WinControls.NET40.dll"
            })
            {
                // The first library that fails is logged by name and ends the check. The libraries
                // after it are not tried.
                if (!VerifyLibrary(dll))
                {
                    Log.Write("Could not find {0} file.  Scheduled reports disabled!", dll);
                    return false;
                }
            }
            return true;
        }

        private static bool VerifyLibrary(string fileName)
        {
            // A successful check also leaves the module loaded in the process.
            return LoadLibrary(fileName) != IntPtr.Zero;
        }
    }
}
