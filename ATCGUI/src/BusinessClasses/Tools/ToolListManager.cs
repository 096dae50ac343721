/*
 * Keeps an observable list of per-tool display objects in step with the local tool database and
 * with the mediator's system alerts. The constructor loads every tool, marks overdue calibration
 * and inspection, rebuilds tool-usage alerts and subscribes to five aggregator events; Dispose
 * must be called to drop those subscriptions. Incoming tool records go through UpdateTool, which
 * writes the database inside a transaction and then publishes UpdateTool so that OnUpdateTool
 * rebuilds that one display from the saved row. Issued counts live in TotalIssuedCount and in the
 * mediator's current employee; they are adjusted in place during updates and recounted from the
 * database on refreshes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Objects.DataClasses;
using System.Diagnostics;
using System.Linq;
using System.Transactions;
using System.Windows;
using System.Windows.Threading;
using ATCGUI.BusinessClasses.Tools;

using DranoRio;
using DranoRio.DisplayClasses;
using Microsoft.Practices.Composite.Presentation.Events;
using AtcDataContracts;
using System.Collections.ObjectModel;
using Common.Resources;
using AlriTra.Common;


namespace ATCGUI.BusinessClasses.Tools
{
    /// <summary>
    /// PropertyChanged is raised only for TotalIssuedCount; ToolDisplayList reports its own
    /// additions and removals because it is an ObservableCollection.
    /// </summary>
    public class ToolListManager : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Created once and never replaced: reloads clear and refill this same instance, so
        /// anything bound to ToolDisplayList stays attached across refreshes.
        /// </summary>
        private ObservableCollection<BoxToolDisplay> mToolDisplayList = new ObservableCollection<BoxToolDisplay>();
        /// <summary>
        /// Number of IssuedTools rows, recounted in RefreshIssuedToolCountsDisplay and stepped up
        /// or down in place by UpdateTool.
        /// </summary>
        private int mTotalIssuedCount;
        /// <summary>
        /// Supplies the database connection, event aggregator, status types, system alerts,
        /// hardware type and current employee that every method here relies on.
        /// </summary>
        private MediatorGUI mMediator;

        public ObservableCollection<BoxToolDisplay> ToolDisplayList
        {
            get
            {
                return mToolDisplayList;
            }
        }

        public int TotalIssuedCount
        {
            get
            {
                return mTotalIssuedCount;
            }
            set
            {
                // Every assignment raises PropertyChanged, even when the value is unchanged; the
                // ++ and -- in UpdateTool also pass through this setter.
                mTotalIssuedCount = value;
                OnPropertyChanged("TotalIssuedCount");
            }
        }

        /// <summary>
        /// Displays must be loaded before the overdue refresh, because HandleMaintenanceRefresh
        /// looks up a display for each overdue tool with First, which throws when no display
        /// matches.
        /// </summary>
        public ToolListManager(MediatorGUI mediator)
        {
            mMediator = mediator;
            InitializeToolDisplayCollection();
            RefreshDateSensitiveToolStatus();
            RefreshBadStatusSystemAlerts();

            // The third argument keeps a strong reference to this instance inside the aggregator,
            // so it stays alive until Dispose unsubscribes; every handler runs on a background
            // thread rather than the UI thread.
            mMediator.BoxEventAggregator.GetEvent<GhostToolCheckInSummary>().Subscribe(
                OnGhostToolCheckInSummary, ThreadOption.BackgroundThread, true);
            mMediator.BoxEventAggregator.GetEvent<MediatorReportToolStatusSummary>().Subscribe(
                OnMediatorReportToolStatusSummary, ThreadOption.BackgroundThread, true);
            mMediator.BoxEventAggregator.GetEvent<UpdateTool>().Subscribe(
                OnUpdateTool, ThreadOption.BackgroundThread, true);
            mMediator.BoxEventAggregator.GetEvent<SessionStatusSummary>().Subscribe(
                OnSessionStatusSummary, ThreadOption.BackgroundThread, true);
            mMediator.BoxEventAggregator.GetEvent<MediatorLongPollTimeout>().Subscribe(
                OnLongPollTimeout, ThreadOption.BackgroundThread, true);
        }

        /// <summary>
        /// Unsubscribes exactly the five handlers the constructor subscribed; after this,
        /// publications of those events no longer reach this instance.
        /// </summary>
        public void Dispose()
        {
            mMediator.BoxEventAggregator.GetEvent<GhostToolCheckInSummary>().Unsubscribe(OnGhostToolCheckInSummary);
            mMediator.BoxEventAggregator.GetEvent<MediatorReportToolStatusSummary>().Unsubscribe(OnMediatorReportToolStatusSummary);
            mMediator.BoxEventAggregator.GetEvent<UpdateTool>().Unsubscribe(OnUpdateTool);
            mMediator.BoxEventAggregator.GetEvent<SessionStatusSummary>().Unsubscribe(OnSessionStatusSummary);
            mMediator.BoxEventAggregator.GetEvent<MediatorLongPollTimeout>().Unsubscribe(OnLongPollTimeout);
        }

        /// <summary>
        /// Rebuilds the whole list: clears it, adds one display per Tool row when a connection
        /// exists, then recounts issued tools. With no connection the list stays empty but the
        /// recount still runs.
        /// </summary>
        private void InitializeToolDisplayCollection()
        {
            ToolDisplayList.Clear();
            if (mMediator.DbConnection != null)
            {
                using (AtcBoxEntities context = new AtcBoxEntities(mMediator.DbConnection))
                {
                    foreach (Tool dbTool in context.Tools.Select(t => t))
                    {
                        BoxToolDisplay display = new BoxToolDisplay();
                        display.PopulateBoxToolDisplay(dbTool, mMediator.StatusTypeArray);
                        ToolDisplayList.Add(display);
                    }
                }
            }
            RefreshIssuedToolCountsDisplay();
        }

        /// <summary>
        /// Replaces only one drawer's displays (drawer numbers start at 1) with fresh ones from the
        /// database and leaves other drawers untouched. The reloaded displays are appended, so they
        /// move to the end of the list.
        /// </summary>
        private void RefreshToolDisplayCollectionForDrawer(int drawerOneIndexed)
        {
            // ToList takes a snapshot first; removing items from the collection while enumerating
            // it directly would throw.
            foreach (BoxToolDisplay display in ToolDisplayList.Where(t => t.Drawer == drawerOneIndexed).ToList())
            {
                ToolDisplayList.Remove(display);
            }

            if (mMediator.DbConnection != null)
            {
                using (AtcBoxEntities context = new AtcBoxEntities(mMediator.DbConnection))
                {
                    foreach (Tool dbTool in context.Tools.Where(t => t.Drawer == drawerOneIndexed))
                    {
                        BoxToolDisplay display = new BoxToolDisplay();
                        display.PopulateBoxToolDisplay(dbTool, mMediator.StatusTypeArray);
                        ToolDisplayList.Add(display);
                    }
                }
            }
            RefreshIssuedToolCountsDisplay();
        }

        /// <summary>
        /// Recounts from the database rather than trusting the in-place counters: the total over
        /// all IssuedTools rows, and, when an employee is set and their id is not -1, that
        /// employee's own rows. Then publishes the total.
        /// </summary>
        private void RefreshIssuedToolCountsDisplay()
        {
            using (AtcBoxEntities context = new AtcBoxEntities(mMediator.DbConnection))
            {
                // Assigning through the property raises PropertyChanged for bindings before the
                // event below goes out.
                TotalIssuedCount = context.IssuedTools.Select(it => it).Count();

                if (mMediator.CurrentEmployee != null && mMediator.CurrentEmployee.EmployeeId != -1)
                {
                    mMediator.CurrentEmployee.IssuedTools = context.IssuedTools.Where(it => it.EmployeeId == mMediator.CurrentEmployee.EmployeeId).Count();
                }
            }

            IssuedToolDisplayRefreshEvent();
        }

        /// <summary>
        /// Publishes the current TotalIssuedCount on IssuedToolDisplayRefresh; UpdateTool calls it
        /// after adjusting counts in place, so listeners get the new total without a recount.
        /// </summary>
        private void IssuedToolDisplayRefreshEvent()
        {
            mMediator.BoxEventAggregator.GetEvent<IssuedToolDisplayRefresh>().Publish(TotalIssuedCount);
        }



        /// <summary>
        /// This handler and the next two ignore their payloads and only recount issued tools.
        /// </summary>
        void OnMediatorReportToolStatusSummary(ToolStatusSummary summary)
        {
            // Tool status change could mean issue status change or cal/inspect status change
            RefreshIssuedToolCountsDisplay();
        }



        private void OnSessionStatusSummary(SessionSummary summary)
        {
            RefreshIssuedToolCountsDisplay();
        }

        private void OnGhostToolCheckInSummary(int[] drawerArray)
        {
            RefreshIssuedToolCountsDisplay();
        }

        /// <summary>
        /// Runs on a background thread; any exception from the overdue refresh is logged as
        /// critical and swallowed, so one failed poll leaves later polls working.
        /// </summary>
        private void OnLongPollTimeout(object obj)
        {
            try
            {
                RefreshDateSensitiveToolStatus();
            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.Critical, ex);
            }
        }

        /// <summary>
        /// Calibration first, then inspection; each pass only touches alerts, statuses and flags of
        /// its own maintenance type.
        /// </summary>
        private void RefreshDateSensitiveToolStatus()
        {
            HandleMaintenanceRefresh(MaintenanceTypes.Calibration);
            HandleMaintenanceRefresh(MaintenanceTypes.Inspection);
        }

        /// <summary>
        /// Reconciles one maintenance type between the database and the alerts and displays: every
        /// overdue entry gets an alert, the overdue status and the out-of flag, and every existing
        /// alert of this type whose tool is no longer overdue is removed along with its status and
        /// flag. Any type other than calibration or inspection throws NotSupportedException.
        /// </summary>
        private void HandleMaintenanceRefresh(MaintenanceTypes targetType)
        {
            ReturnValue alertType;
            int targetStatusId;
            string toolProperty;

            switch (targetType)
            {
                case MaintenanceTypes.Calibration:
                    alertType = ReturnValue.CalibrationOverdue;
                    targetStatusId = (int)ToolState.CALIBRATION_OVERDUE; // 9
                    toolProperty = GUIStrings.ToolState_CalibrationOverdue;
                    break;
                case MaintenanceTypes.Inspection:
                    alertType = ReturnValue.InspectionOverdue;
                    targetStatusId = (int)ToolState.INSPECTION_OVERDUE; // 10
                    toolProperty = GUIStrings.ToolState_InspectionOverdue;
                    break;
                default:
                    throw new NotSupportedException(String.Format("Handler does not exist for MaintenanceType {0} in HandleMaintenanceRefresh", targetType));
            }

            // Display information for the overdue status, used both in the alert text and as the
            // status added to each display.
            StatusTypeDisplay statusTypeDisplay = mMediator.GetStatusType(targetStatusId);

            // Starts as every current alert of this type. Each alert matched by a still-overdue
            // tool is taken out, so what remains belongs to tools no longer overdue. Example:
            // alerts exist for tools 3 and 8 and the database shows 3 and 5 overdue; tool 5 gets a
            // new alert, tool 3 keeps its alert, tool 8's alert is removed.
            var nonStaleAlerts = mMediator.SystemAlerts.Where(a => a.AlertType == alertType).ToList();

            // Get out of date tools from db.
            using (AtcBoxEntities context = new AtcBoxEntities(mMediator.DbConnection))
            {
                // Only entries of this type whose due date is earlier than the local current time;
                // the date is turned into UTC below because alerts store UTC.
                foreach (CombinedMaintenance outOfDate in context.CombinedMaintenances.Where(maints => maints.Type == (int)targetType && maints.DueDate < DateTime.Now))
                {
                    // Verify we don't already have an alert in our list.
                    AlertItem matchingNonStaleAlert = nonStaleAlerts.Where(a => a.ToolID == outOfDate.ToolId).FirstOrDefault();
                    // Alerts are stored in UTC
                    var dueDateInUtc = (outOfDate.DueDate ?? DateTime.MaxValue).ToUniversalTime();

                    // Alerts don't currently exist, add one.
                    if (matchingNonStaleAlert == null)
                    {
                        // The new alert carries the drawer, no employee id, an empty string and
                        // the UTC due date; ToolID is set so later passes can match it against
                        // this same tool.
                        mMediator.SystemAlertsAdd(
                            new AlertItem(
                                alertType,
                                String.Format("{0} - ({1} = {2}/{3})", statusTypeDisplay.NameCommon, GUIStrings.Tool, outOfDate.ToolId, outOfDate.Tool.PartNumber),
                                outOfDate.Tool.Drawer,
                                null,
                                string.Empty,
                                dueDateInUtc)
                            {
                                ToolID = outOfDate.ToolId
                            }
                        );
                    }
                    else
                    {
                        // Alert still exists, leave it alone.
                        nonStaleAlerts.Remove(matchingNonStaleAlert);
                    }

                    // Update tool status display if not already done.
                    BoxToolDisplay display = ToolDisplayList.First(t => t.ToolId == outOfDate.ToolId);
                    // The overdue status is added only once per display, so repeated polls do not
                    // stack duplicates; the out-of flag below is set on every pass regardless.
                    if (!display.Statuses.Any(s => s.Status.Id == targetStatusId))
                    {
                        display.Statuses.Add(new InventoryStatusDisplay(statusTypeDisplay, null, dueDateInUtc));
                        display.RefreshStatusString();
                    }
                    if (targetType == MaintenanceTypes.Calibration)
                    {
                        display.OutOfCal = true;
                    }
                    else
                    {
                        display.OutOfInspection = true;
                    }
                }

                // Get rid of active alerts that are no longer stale.
                foreach (var nonStaleAlert in nonStaleAlerts)
                {
                    // Drops the alert first, then clears the matching flag and overdue status on
                    // the tool's display if it is still listed.
                    mMediator.SystemAlertsRemove(nonStaleAlert);

                    // FirstOrDefault rather than First: a tool whose alert remains may no longer
                    // have a display, for example after it was removed from the list.
                    var display = mToolDisplayList.FirstOrDefault(t => t.ToolId == nonStaleAlert.ToolID);
                    if (display != null)
                    {
                        if (targetType == MaintenanceTypes.Calibration)
                        {
                            display.OutOfCal = false;
                        }
                        else
                        {
                            display.OutOfInspection = false;
                        }

                        var status = display.Statuses.FirstOrDefault(s => s.Status.Id == targetStatusId);
                        if (status != null)
                        {
                            display.Statuses.Remove(status);
                            display.RefreshStatusString();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds one tool's display from the database and announces the change with
        /// ToolUpdateCompleted. A tool still in the database gets its display refreshed or created;
        /// a tool no longer there is treated as deactivated and its display is removed from the
        /// list.
        /// </summary>
        private void OnUpdateTool(int toolId)
        {
            bool partNumberChanged = false;
            string oldPartNumber = null;
            bool rfidTagChanged = false;
            bool deactivated = false;
            string oldRfidTag = null;

            using (AtcBoxEntities context = new AtcBoxEntities(mMediator.DbConnection))
            {
                BoxToolDisplay boxToolDisplay = mToolDisplayList.FirstOrDefault(t => t.ToolId == toolId);
                // Loads the tool together with its issued record and that record's employee and
                // two locations in one query, before the display is populated from it.
                Tool dbTool = context.Tools.Include("IssuedTool").Include("IssuedTool.Employee").Include("IssuedTool.ParentLocation").Include("IssuedTool.ChildLocation").Select(t => t).Where(t => t.ToolID == toolId).FirstOrDefault();

                if (dbTool != null)
                {
                    // A tool not yet shown gets a new display; its old part number and tag stay
                    // null, so for a new display both changed flags come out true unless the
                    // loaded value is null too.
                    if (boxToolDisplay == null)
                    {
                        boxToolDisplay = new BoxToolDisplay();
                        ToolDisplayList.Add(boxToolDisplay);
                    }
                    else
                    {
                        oldPartNumber = boxToolDisplay.PartNumber;
                        oldRfidTag = boxToolDisplay.Tag;
                    }

                    boxToolDisplay.PopulateBoxToolDisplay(dbTool, mMediator.StatusTypeArray);
                    partNumberChanged = (oldPartNumber != boxToolDisplay.PartNumber);
                    rfidTagChanged = (oldRfidTag != boxToolDisplay.Tag);
                }
                else
                {
                    // A tool missing from the database counts as deactivated: a tag it held is
                    // kept as the previous tag and cleared on the display before the display
                    // leaves the list.
                    partNumberChanged = false;
                    deactivated = true;
                    if (boxToolDisplay != null)
                    {
                        if (boxToolDisplay.Tag != null)
                        {
                            oldRfidTag = boxToolDisplay.Tag;
                            boxToolDisplay.Tag = null;
                            rfidTagChanged = true;
                        }
                        ToolDisplayList.Remove(boxToolDisplay);
                    }
                }

                // Nothing is published when the tool is absent from both the database and the
                // list.
                if (boxToolDisplay != null)
                {
                    mMediator.BoxEventAggregator.GetEvent<ToolUpdateCompleted>().Publish(new ToolUpdateNotice()
                    {
                        UpdatedTool = boxToolDisplay,
                        Deactivated = deactivated,
                        PartNumberChanged = partNumberChanged,
                        PrevPartNumber = oldPartNumber,
                        RfidTagChanged = rfidTagChanged,
                        PrevRfidTag = oldRfidTag
                    });
                }
            }
        }

        /// <summary>
        /// -1 reloads every drawer; any other value reloads just that one-indexed drawer. Either
        /// way overdue flags and usage alerts are derived again and RefreshToolList is published
        /// with the same argument.
        /// </summary>
        public void RefreshToolList(int drawerOneIndexed)
        {
            if (drawerOneIndexed == -1)
            {
                InitializeToolDisplayCollection();
            }
            else
            {
                RefreshToolDisplayCollectionForDrawer(drawerOneIndexed);
            }

            RefreshDateSensitiveToolStatus();
            RefreshBadStatusSystemAlerts();
            mMediator.BoxEventAggregator.GetEvent<RefreshToolList>().Publish(drawerOneIndexed);
        }

        /// <summary>
        /// Applies one tool record from the service: an unknown tool may be added, a deactivated
        /// one is deleted with its issued record, statuses and maintenance, and otherwise fields,
        /// image, issue, tag, statuses and maintenance are copied onto the row. All database work
        /// runs under the mediator's status lock inside one transaction; events go out only after
        /// commit.
        /// </summary>
        public void UpdateTool(WcfTool wcfTool)
        {
            bool issuedInfoChanged = false;
            bool statusUpdated = false;
            bool imageLocationUpdated = false;

            // Leaving this scope without Complete, through the early return or any exception,
            // rolls back everything written inside it.
            using (TransactionScope transaction = new TransactionScope())
            {
                // Any drawer changes (box notify) need to complete before we start
                // rationalizing with dB
                lock (mMediator.mStatusSyncLocker)
                {
                    using (AtcBoxEntities context = new AtcBoxEntities(mMediator.DbConnection))
                    {
                        // A tool missing from the database is created only when CanToolBeAdded
                        // passes; a missing tool flagged deactivated is logged and ignored.
                        Tool dbTool = context.Tools.Where(t => t.ToolID == wcfTool.ToolId).FirstOrDefault();

                        if (dbTool == null)
                        {
                            // Pretty unlikely, deactivated and not found.
                            if (wcfTool.Deactivated)
                            {
                                Log.Write(Log.Type.Diagnostic, "Got update with deactivated flag set for unknown tool (id {0})", wcfTool.ToolId);
                                return;
                            }

                            if (!CanToolBeAdded(wcfTool))
                            {
                                Log.Write(Log.Type.Critical, "Invalid add tool request:  {0}/{1}/{2}", wcfTool.ToolId, wcfTool.PartNumber, wcfTool.ToolName);
                                throw new ArgumentException("Tool cannot be updated or added");
                            }

                            Log.Write("Adding new tool to database {0}", wcfTool.ToolId);
                            // The new row gets only id, drawer and default names here; part
                            // number, name, tag and the rest are filled by the non-deactivated
                            // branch below, since a tool reaching this point is never deactivated.
                            dbTool = new Tool();
                            dbTool.ToolID = wcfTool.ToolId;
                            dbTool.Drawer = wcfTool.Drawer;
                            dbTool.DefaultPartNumber = wcfTool.DefaultPartNumber;
                            dbTool.DefaultToolName = wcfTool.DefaultToolName;
                            context.Tools.AddObject(dbTool);

                            if (wcfTool.IssuedTool != null)
                            {
                                Log.Write("Issuing new tool {0} to employee id {1}", wcfTool.ToolId, wcfTool.IssuedTool.EmployeeId);
                                IssuedTool issuedTool = new IssuedTool()
                                {
                                    ToolID = wcfTool.ToolId,
                                    DateIssued = wcfTool.IssuedTool.DateIssued,
                                    EmployeeId = wcfTool.IssuedTool.EmployeeId,
                                    ParentId = wcfTool.IssuedTool.ParentId,
                                    ChildId = wcfTool.IssuedTool.ChildId,
                                    WorkOrder = wcfTool.IssuedTool.WorkOrder
                                };
                                context.IssuedTools.AddObject(issuedTool);
                                // Counters move in place here; IssuedToolDisplayRefreshEvent later
                                // publishes the total because issuedInfoChanged is set.
                                TotalIssuedCount++;
                                issuedInfoChanged = true;
                                if (mMediator.CurrentEmployee != null && issuedTool.EmployeeId == mMediator.CurrentEmployee.EmployeeId)
                                {
                                    mMediator.CurrentEmployee.IssuedTools++;
                                }
                            }
                        }

                        // Deletion is allowed only where CanToolBeRemoved passes (supported
                        // hardware, drawer zero); otherwise the ArgumentException rolls the whole
                        // scope back.
                        if (wcfTool.Deactivated)
                        {
                            // Unlikely to happen, verify Endurance for this scenario
                            if (!CanToolBeRemoved(dbTool))
                            {
                                Log.Write(Log.Type.Critical, "Invalid remove tool request:  {0}/{1}/{2}", wcfTool.ToolId, wcfTool.PartNumber, wcfTool.ToolName);
                                throw new ArgumentException("Tool cannot be removed");
                            }
                            {
                                Log.Write("Deleting tool from database {0}", wcfTool.ToolId);
                                // Deleting the issued record lowers the total and, when it
                                // belonged to the current employee, that employee's count by one.
                                if (dbTool.IssuedTool != null)
                                {
                                    if (mMediator.CurrentEmployee != null && dbTool.IssuedTool.EmployeeId == mMediator.CurrentEmployee.EmployeeId)
                                    {
                                        mMediator.CurrentEmployee.IssuedTools--;
                                    }

                                    context.IssuedTools.DeleteObject(dbTool.IssuedTool);
                                    issuedInfoChanged = true;
                                    TotalIssuedCount--;
                                }

                                // ToList copies the statuses first, because DeleteObject alters
                                // the collection being walked.
                                foreach (ToolStatus ts in dbTool.ToolStatuses.ToList())
                                {
                                    context.ToolStatuses.DeleteObject(ts);
                                }

                                // Remove alerts - GUI Thread
                                var alerts = mMediator.SystemAlerts.Where(sa => sa.ToolID == dbTool.ToolID).ToList();
                                // The alert list is taken now on this thread; the removal itself
                                // runs later on the UI dispatcher, possibly after this method has
                                // returned.
                                Application.Current.Dispatcher.BeginInvoke(
                                    DispatcherPriority.Normal,
                                    new Action(
                                        delegate()
                                        {
                                            foreach (AlertItem alert in alerts)
                                            {
                                                mMediator.SystemAlertsRemove(alert);
                                            }
                                        }));
                            }

                            // A null due date removes the tool's calibration and inspection
                            // entries without adding new ones.
                            UpdateMaintenance(dbTool, MaintenanceTypes.Calibration, null);
                            UpdateMaintenance(dbTool, MaintenanceTypes.Inspection, null);

                            // This save writes the removal of the issued record, statuses and
                            // maintenance entries; the tool is then marked deleted and removed by
                            // the save at the end of the using block.
                            context.SaveChanges();
                            context.Tools.DeleteObject(dbTool);
                        }
                        else
                        {
                            // Fields are copied straight from the record, nulls included, with no
                            // comparison against the stored values.
                            dbTool.PartNumber = wcfTool.PartNumber;
                            dbTool.ToolName = wcfTool.ToolName;
                            dbTool.VerificationRequired = wcfTool.VerificationRequired;
                            dbTool.UserDefined01 = wcfTool.UserDefinedField01;
                            dbTool.UserDefined02 = wcfTool.UserDefinedField02;

                            // Prepare any image changes so they get carried in persist operation that follows
                            if (wcfTool.ImageUpdated != dbTool.ImageTimeStamp)
                            {
                                if (wcfTool.ImageUpdated != null)
                                {
                                    FileTransferRequest fileTransferImg = new FileTransferRequest
                                    {
                                        Type = FileTypes.ToolImage,
                                        DownloadFromService = true,
                                        Index = wcfTool.ToolId,
                                        FileTime = wcfTool.ImageUpdated.Value
                                    };

                                    fileTransferImg.AddToDbNoSave(context);
                                    imageLocationUpdated = true;
                                }
                            }
                            dbTool.ImageTimeStamp = wcfTool.ImageUpdated;

                            // UpdateRfidTag may also rewrite another tool's row; all of these
                            // changes are committed by the single save below.
                            UpdateIssuedInfo(dbTool, wcfTool);
                            UpdateRfidTag(dbTool, wcfTool, context);
                            // True when any change passed the filter in UpdateToolStatuses, even
                            // one that left its entry as it was.
                            statusUpdated = UpdateToolStatuses(wcfTool.StatusUpdates, dbTool, context);
                            UpdateMaintenance(dbTool, MaintenanceTypes.Calibration, wcfTool.CalibrationDate);
                            UpdateMaintenance(dbTool, MaintenanceTypes.Inspection, wcfTool.InspectionDate);
                        }

                        context.SaveChanges();
                    }
                }

                // Events below follow the commit, so a handler reading the database sees the
                // written row.
                transaction.Complete();

                // OnUpdateTool receives this and rebuilds the tool's display from the saved row;
                // for a deleted tool it removes the display.
                mMediator.BoxEventAggregator.GetEvent<UpdateTool>().Publish(wcfTool.ToolId);

                // Push our log table updates (if any) to AtcService
                if (statusUpdated)
                {
                    mMediator.BoxEventAggregator.GetEvent<ReportLogEvent>().Publish(
                        new EventLog()
                        {
                            ActionId = (int)LogActions.StatusSyncSignal,
                            EventTime = DateTime.UtcNow
                        });
                }
                else if (imageLocationUpdated)
                {
                    // Status update will dial home
                    mMediator.KickServiceUpdater();
                }

                // Only the add and delete paths set this flag; reassignment in UpdateIssuedInfo
                // changes per-employee counts without republishing.
                if (issuedInfoChanged)
                {
                    IssuedToolDisplayRefreshEvent();
                }

                Log.Write("UpdateTool complete for toolId {0}", wcfTool.ToolId);
            }
        }


        /// <summary>
        /// Both checks must pass; each failure is logged and returns false instead of throwing, and
        /// the caller turns false into an ArgumentException.
        /// </summary>
        private bool CanToolBeRemoved(Tool tool)
        {
            // Just the Duster2 at this stage
            if (!DeviceHardware.CanManuallyAddInventoryItem(mMediator.HardwareType))
            {
                Log.Write("Hardware type does not support manually removing a tool");
                return false;
            }

            // Must be in drawer zero
            if (tool.Drawer != 0)
            {
                Log.Write("Cannot remove a tool with non-zero {0} drawer", tool.Drawer);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks run in order and stop at the first failure: hardware support, non-null record,
        /// not deactivated, drawer zero, detection type equal to Rfid, non-blank part number,
        /// non-blank tool name. Detection type is compared by equality, so a value combining Rfid
        /// with another flag fails.
        /// </summary>
        private bool CanToolBeAdded(AtcDataContracts.WcfTool wcfTool)
        {
            // Just the Duster2 at this stage
            if (!DeviceHardware.CanManuallyAddInventoryItem(mMediator.HardwareType))
            {
                Log.Write("Hardware type does not support manually adding a tool");
                return false;
            }

            if (wcfTool == null)
            {
                Log.Write("Cannot add a null tool");
                return false;
            }

            // We should not have to worry about this one
            if (wcfTool.Deactivated)
            {
                Log.Write("Will not add a tool with deactivated flag set");
                return false;
            }

            // Must be in drawer zero
            if (wcfTool.Drawer != 0)
            {
                Log.Write("Cannot add a tool with non-zero {0} drawer", wcfTool.Drawer);
                return false;
            }

            // Verify this is an RFID tool
            if (wcfTool.DetectionType != DetectionTypeFlags.Rfid)
            {
                Log.Write("Cannot add a tool with non-RFID detection type");
                return false;
            }

            if (String.IsNullOrWhiteSpace(wcfTool.PartNumber))
            {
                Log.Write("Cannot add a tool with empty part number");
                return false;
            }

            if (String.IsNullOrWhiteSpace(wcfTool.ToolName))
            {
                Log.Write("Cannot add a tool with empty tool name");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Replaces the tool's entry of one maintenance type: the first existing entry of that type
        /// is taken off the tool, and a new one is added only when a due date is given. Example: a
        /// tool with a calibration entry and a null date ends with none, so the next calibration
        /// pass stops treating it as overdue.
        /// </summary>
        private void UpdateMaintenance(Tool dbTool, MaintenanceTypes type, DateTime? dueDate)
        {
            CombinedMaintenance thisMaintOnTool = dbTool.CombinedMaintenances.Where(cm => cm.Type == (int)type).FirstOrDefault();

            if (thisMaintOnTool != null)
            {
                dbTool.CombinedMaintenances.Remove(thisMaintOnTool);
            }

            if (dueDate != null)
            {
                thisMaintOnTool = new CombinedMaintenance()
                {
                    Type = (int)type,
                    DueDate = dueDate
                };

                dbTool.CombinedMaintenances.Add(thisMaintOnTool);
            }
        }

        /// <summary>
        /// Only moves an existing issued record to the incoming employee; it never creates or
        /// deletes one, and does nothing when the incoming record has no issue. Example: a record
        /// held by employee 5 moves to 7; if the current employee is 5 their count drops by one, if
        /// 7 it rises by one, and the total stays the same.
        /// </summary>
        private void UpdateIssuedInfo(Tool dbTool, WcfTool wcfTool)
        {
            if (wcfTool.IssuedTool != null)
            {
                // Some special handling in issued count manager
                int previousEmployeeId = -2;
                if (dbTool.IssuedTool != null)
                {
                    previousEmployeeId = dbTool.IssuedTool.EmployeeId;
                    if (dbTool.IssuedTool.EmployeeId != wcfTool.IssuedTool.EmployeeId)
                    {
                        dbTool.IssuedTool.EmployeeId = wcfTool.IssuedTool.EmployeeId;
                    }
                }

                if (mMediator.CurrentEmployee != null && dbTool.IssuedTool != null && previousEmployeeId != dbTool.IssuedTool.EmployeeId)
                {
                    if (previousEmployeeId == mMediator.CurrentEmployee.EmployeeId)
                    {
                        mMediator.CurrentEmployee.IssuedTools--;
                    }

                    if (dbTool.IssuedTool.EmployeeId == mMediator.CurrentEmployee.EmployeeId)
                    {
                        mMediator.CurrentEmployee.IssuedTools++;
                    }
                }
            }
        }

        /// <summary>
        /// Applies status changes from the service to the tool's status rows and returns whether
        /// any change went through. Overdue changes that set a status are skipped; new rows are
        /// added, existing rows are re-dated, promoted or cleared, and alerts are added or removed
        /// on the UI dispatcher to match.
        /// </summary>
        private bool UpdateToolStatuses(WcfToolStatusChange[] statusChanges, Tool dbTool, AtcBoxEntities context)
        {
            bool statusUpdated = false;

            if (statusChanges != null)
            {
                foreach (WcfToolStatusChange update in statusChanges)
                {
                    // these have special treatment
                    if ((update.Status.Status != (int)ToolState.CALIBRATION_OVERDUE) && (update.Status.Status != (int)ToolState.INSPECTION_OVERDUE) || !update.Effect)
                    {
                        statusUpdated = true;

                        // Matching is on status id alone, so a tool holds at most one row per
                        // status.
                        ToolStatus existingEntry = dbTool.ToolStatuses == null ? null : dbTool.ToolStatuses.FirstOrDefault(s => s.StatusId == update.Status.Status);
                        if (existingEntry == null)
                        {
                            ATCGUI.Employee statusEmployee = context.Employees.Where(d => d.EmployeeId == update.Status.EmployeeId).FirstOrDefault();
                            // An employee id not found in the Employees table is stored as null
                            // and shown with an empty name.
                            int? statusEmployeeId = statusEmployee == null ? (int?)null : update.Status.EmployeeId;

                            dbTool.ToolStatuses.Add(
                                new ToolStatus()
                                {
                                    EmployeeId = statusEmployeeId,
                                    StatusId = update.Status.Status,
                                    ToolId = update.ToolId,
                                    DateApplied = update.Status.DateEffective,
                                    Notify = (int)ToolStatusNotificationStates.NotifyAcknowledged,
                                    State = update.Effect ? (int)ToolStatusStates.Present : (int)ToolStatusStates.Returned
                                });

                            // A new row raises an alert only when its status type has
                            // GenerateAlert set; the add is queued to the UI thread.
                            if (mMediator.GetStatusType(update.Status.Status).GenerateAlert)
                            {
                                AddAlertDispatcher(new AlertItem(mMediator.GetStatusType(update.Status.Status), dbTool.Drawer, statusEmployeeId, statusEmployee == null ? "" : statusEmployee.EmployeeName, dbTool.PartNumber, dbTool.ToolID, update.Status.DateEffective));
                            }
                        }
                        else
                        {
                            // Effect true re-alerts an inactive entry with the new date and
                            // promotes an unknown one to Active. An Active entry is left as it is.
                            // Effect false clears an Active or Unknown entry.
                            if (update.Effect)
                            {
                                // A Returned row keeps its State here but gets the new date, an
                                // acknowledged notify and a fresh alert, added whatever the status
                                // type's GenerateAlert setting. A row in any state other than
                                // Returned or Unknown is left alone.
                                if (existingEntry.State == (int)ToolStatusStates.Returned)
                                {
                                    existingEntry.Notify = (int)ToolStatusNotificationStates.NotifyAcknowledged;
                                    existingEntry.DateApplied = update.Status.DateEffective;
                                    ATCGUI.Employee statusEmployee = context.Employees.Where(d => d.EmployeeId == update.Status.EmployeeId).FirstOrDefault();
                                    AddAlertDispatcher(new AlertItem(mMediator.GetStatusType(update.Status.Status), dbTool.Drawer, existingEntry.EmployeeId, existingEntry.EmployeeId == null || statusEmployee == null ? "" : statusEmployee.EmployeeName, dbTool.PartNumber, dbTool.ToolID, update.Status.DateEffective));
                                }
                                else if (existingEntry.State == (int)ToolStatusStates.Unknown)
                                {
                                    existingEntry.Notify = (int)ToolStatusNotificationStates.NotifyAcknowledged;
                                    existingEntry.State = (int)ToolStatusStates.Present;
                                }
                            }
                            else if (existingEntry.State != (int)ToolStatusStates.Returned)
                            {
                                // Was active - clear, inactivity notify service
                                existingEntry.State = (int)ToolStatusStates.Returned;
                                existingEntry.Notify = (int)ToolStatusNotificationStates.NotifyAcknowledged;

                                // Clear any alerts
                                var alertsToRemove = mMediator.SystemAlerts.Where(a => a.AlertType == ReturnValue.AlertToolUsageProblem && a.ToolID == update.ToolId && a.Status.Id == existingEntry.StatusId).ToList();
                                if (alertsToRemove.Count > 0)
                                {
                                    Application.Current.Dispatcher.BeginInvoke(
                                        DispatcherPriority.Normal,
                                        new Action(
                                            delegate()
                                            {
                                                foreach (AlertItem alert in alertsToRemove)
                                                {
                                                    mMediator.SystemAlertsRemove(alert);
                                                }
                                            }));
                                }


                                // This one is special
                                // Assume some intelligence that Tool would be removed promptly.
                                if (existingEntry.StatusId == (int)ToolState.NOT_RETURNED && mMediator.Box != null)
                                {
                                    mMediator.Box.DecrementWrongToolCount(dbTool.Drawer - 1);
                                }
                            }
                        }
                    }
                }
            }

            return statusUpdated;
        }

        /// <summary>
        /// Queues the add on the application dispatcher at normal priority and returns at once; the
        /// alert appears later on the UI thread.
        /// </summary>
        private void AddAlertDispatcher(AlertItem alert)
        {
            Application.Current.Dispatcher.BeginInvoke(
                DispatcherPriority.Normal,
                new Action(
                    delegate()
                    {
                        mMediator.SystemAlertsAdd(alert);
                    }));
        }

        /// <summary>
        /// Comparison is ordinal and case-insensitive: "ab12" and "AB12" count as the same tag and
        /// leave the row untouched. Any other difference, including a change to or from null,
        /// replaces the stored tag with the incoming one.
        /// </summary>
        private void UpdateRfidTag(Tool dbTool, WcfTool wcfTool, AtcBoxEntities context)
        {
            //  Tag is the "identity", only update dB if changed
            if (!String.Equals(dbTool.Tag, wcfTool.Tag, StringComparison.OrdinalIgnoreCase))
            {
                // If we're assigning a non-null tag to a tool in drawer zero, check for prior use of that tag.
                // This can occur when a tool with a weaker tag is issued and checked in (without a lockbox physical presence)
                // and then a tool physically assigned the same tag (like from the lanyard) is checked into the system.
                // This would rarely occur physically, since the tool would have had to be issued AND checked in without ever
                // being placed in the box.  It's more likely to occur in development testing.
                if ((dbTool.Drawer == 0) && !String.IsNullOrWhiteSpace(wcfTool.Tag))
                {
                    // Looks for a different tool row already holding the incoming tag.
                    Tool differentToolWithMatchingTag = context.Tools.Where(t => t.Tag == wcfTool.Tag && t.ToolID != dbTool.ToolID).FirstOrDefault();
                    if (differentToolWithMatchingTag != null)
                    {
                        // Bump rfid tag on this tool so that we avoid tag uniqueness
                        // exception, display correctly, etc.
                        Log.Write(Log.Type.Diagnostic, "ToolId {0} request tag of {1} matches existing toolId {2} tag, clearing existing entry", dbTool.ToolID, wcfTool.Tag, differentToolWithMatchingTag.ToolID);
                        // The other tool gets this literal marker instead of null.
                        differentToolWithMatchingTag.Tag = "*BUMPED*";

                        // Issued info will be updated (some time later) based on Endurance feedback.
                        // Update issued info here based on what we just replaced.
                        UpdateIssuedInfo(differentToolWithMatchingTag, wcfTool);
                        BoxToolDisplay boxToolDisplay = mToolDisplayList.FirstOrDefault(t => t.ToolId == differentToolWithMatchingTag.ToolID);
                        if (boxToolDisplay != null)
                        {
                            // Its display is updated in place and announced with the shared tag as
                            // the previous tag; nothing is published when that tool has no
                            // display.
                            boxToolDisplay.Tag = differentToolWithMatchingTag.Tag;
                            boxToolDisplay.UpdateIssuedToolInfo(differentToolWithMatchingTag.IssuedTool);
                            mMediator.BoxEventAggregator.GetEvent<ToolUpdateCompleted>().Publish(
                                new ToolUpdateNotice()
                                {
                                    PartNumberChanged = false,
                                    Deactivated = false,
                                    PrevRfidTag = wcfTool.Tag,
                                    RfidTagChanged = true,
                                    UpdatedTool = boxToolDisplay
                                });
                        }
                    }
                }

                // Set after any bump, so both rows change in the same save.
                dbTool.Tag = wcfTool.Tag;
            }
        }

        /// <summary>
        /// Clears the tag of each listed tool still in the database and issues any unissued one to
        /// the given employee at the current UTC time, in one transaction with one save. Counts are
        /// not stepped here; RefreshToolList(-1) after commit reloads every display and recounts
        /// from the database.
        /// </summary>
        public void StripRfidTagsFromTools(List<BoxToolDisplay> tools, int employeeIdToIssue)
        {
            Log.Write("Got request to strip rfid tags from {0} tools, assign to employee Id {1}", tools.Count, employeeIdToIssue);
            DateTime nowTime = DateTime.UtcNow;
            // We have about 50 of these to process, let's take the hit hitting dB and
            // triggering all procedural report events
            using (TransactionScope transaction = new TransactionScope())
            {
                using (AtcBoxEntities context = new AtcBoxEntities(mMediator.DbConnection))
                {
                    foreach (BoxToolDisplay tool in tools)
                    {
                        // One query per listed tool, all in the same context.
                        Tool dbTool = context.Tools.Where(t => t.ToolID == tool.ToolId).FirstOrDefault();

                        if (dbTool != null)
                        {
                            Log.Write("Stripping rfid tag of {0} from tool id {1} ({2})", dbTool.Tag, dbTool.ToolID, dbTool.PartNumber);

                            dbTool.Tag = null;

                            if (dbTool.IssuedTool == null)
                            {
                                Log.Write("Issuing tool {0} as part of tag strip operation", dbTool.ToolID);
                                // UPDATE box display for completeness
                                // Ensure consistency, the control will handle the rest
                                IssuedTool issuedTool = new IssuedTool()
                                {
                                    ToolID = tool.ToolId,
                                    DateIssued = nowTime,
                                    EmployeeId = employeeIdToIssue,
                                    ParentId = null,
                                    ChildId = null,
                                    WorkOrder = null
                                };
                                context.IssuedTools.AddObject(issuedTool);
                            }
                        }
                        else
                        {
                            // A listed tool missing from the database is logged and skipped, not
                            // treated as an error.
                            Log.Write(Log.Type.Diagnostic, "Got request to strip tag from toolId {0} that was not in db", tool.ToolId);
                        }
                    }

                    context.SaveChanges();
                }

                transaction.Complete();
            }
            Log.Write("Completed Rfid tag strip dB operations, about to refresh tool list");
            // Reached only after the transaction completed; an exception earlier leaves the
            // displays as they were.
            RefreshToolList(-1);
        }

        /// <summary>
        /// Removes every status (tool usage) alert, then adds an alert for each alerting status whose
        /// state is not NotActive, so Unknown states also produce alerts.
        /// </summary>
        private void RefreshBadStatusSystemAlerts()
        {
            // Clear out any stale alerts, this method is also used to refresh
            if (mMediator.SystemAlerts != null)
            {
                // ToList fixes the set of usage alerts before any is removed, so removal does not
                // disturb the query being walked. The whole method does nothing when SystemAlerts
                // is null.
                List<AlertItem> staleAlerts = mMediator.SystemAlerts.Where(sa => sa.AlertType == ReturnValue.AlertToolUsageProblem).ToList();

                foreach (AlertItem alert in staleAlerts)
                {
                    mMediator.SystemAlertsRemove(alert);
                }

                // Deactivated tools not handled here
                using (AtcBoxEntities context = new AtcBoxEntities(mMediator.DbConnection))
                {
                    // Keeps statuses whose type generates alerts and whose State is anything but
                    // Returned; Tool and Employee are included for the drawer, part number and
                    // name.
                    List<ToolStatus> toolStatuses = context.ToolStatuses.Include("Tool").Include("Employee").Where(s => s.StatusType.GenerateAlert && s.State != (int)ToolStatusStates.Returned).ToList();

                    foreach (ToolStatus toolStatus in toolStatuses)
                    {
                        // A status with no employee gets an empty name in its alert.
                        string employeeName = toolStatus.Employee != null ? toolStatus.Employee.EmployeeName : "";
                        mMediator.SystemAlertsAdd(new AlertItem(mMediator.GetStatusType(toolStatus.StatusId), toolStatus.Tool.Drawer, toolStatus.EmployeeId, employeeName, toolStatus.Tool.PartNumber, toolStatus.ToolId, toolStatus.DateApplied));
                    }
                }
            }
        }


        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises only when a handler is attached; virtual so a derived class can hook or replace
        /// the notification.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
