/*
 * Turns ids carried by service and database records into the display objects already held in
 * memory, and merges device and employee change callbacks into those collections. Lookups such as
 * DeviceGet, EmployeeGet and GroupGet feed the builders for scheduled reports, devices, groups and
 * events. DeviceUpdated and EmployeeUpdated share mUpdateLock and the mQueueCallback flag. Each
 * one enqueues its incoming data and, unless queuing is switched on, drains its whole queue. It
 * then publishes view refresh events through BoxEventAggregator. Database reads open a connection
 * with GetDbConnection, make one call and dispose it, and report events are cached by their UTC
 * date range.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.ServiceModel;
using System.Windows;
using AtcAdminDatabase;
using ElnoNia;
using AtcDataContracts;
using AlriTra.Common;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Events;
using Microsoft.Win32;
using DranoRio;
using DranoRio.DisplayClasses;
using Ionic.Zip;
using System.Security;
using Common;
using Common.Resources;

#endregion

namespace ATC_Admin.BusinessClasses
{
    public partial class AdminMediator : INotifyPropertyChanged
    {
        /// <summary>
        /// Find the report
        /// </summary>
        /// <param name="isCustom"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        private ReportDisplay GetReport(bool isCustom, int id)
        {
            // Both Id and Custom must match, so a custom report and a built-in report that share
            // an Id stay apart; null when nothing matches.
            return mReportsInSystemDisplay.FirstOrDefault(r => r.Id == id && r.Custom == isCustom);
        }

        /// <summary>
        /// Create a scheduled report display
        /// </summary>
        /// <param name="wcf"></param>
        /// <returns></returns>
        private ScheduledReportDisplay BuildScheduledReportDisplay(WcfScheduledReport wcf)
        {
            // ToId is read as an employee id or as a group id depending on SendToGroup, and the
            // other recipient slot gets null. Each filter is resolved through its own lookup, and
            // a missing ToolStatusFilter becomes null instead of going through StatusGet, which
            // would index with id - 1.
            return new ScheduledReportDisplay(wcf,
                GetReport(wcf.Custom, wcf.ReportId),
                EmployeeGet(wcf.SchedulerId),
                wcf.SendToGroup ? null : EmployeeGet(wcf.ToId),
                wcf.SendToGroup ? GroupGet(wcf.ToId) : null,
                DeviceGet(wcf.SerialNumberFilter),
                GroupGet(wcf.GroupIdFilter),
                EmployeeGet(wcf.EmployeeIdFilter),
                EmployeeGet(wcf.AffectedEmployeeIdFilter),
                LocationGet(wcf.ParentIdFilter, ParentLocationsInSystemDisplay),
                (!wcf.ToolStatusFilter.HasValue) ? null : StatusGet(wcf.ToolStatusFilter.Value),
                ZoneGet(wcf.ZoneIdFilter)
                );
        }


        /// <summary>
        /// Builds the status filter buttons with the "All" entry first, followed by one button per
        /// StatusTypeArray entry in array order. The property is then replaced with the finished
        /// collection.
        /// </summary>
        private void CreateStatusButtonCollection()
        {
            var statusButtons = new ObservableCollection<StatusCounterDisplay>();

            // "All" button:
            var localizedAllString = new LocalizedStringDisplay(GUIStrings.ShowAll);
            // Status id 0 marks the "All" button. InitializeStatusButtonCounts checks for this id
            // to count every eligible tool instead of matching a status.
            var allStatus = new StatusTypeDisplay(0, "#FFFFFFFF",
                true, true, true, true,
                 false, false, false, false, false, false, null, localizedAllString);

            statusButtons.Add(new StatusCounterDisplay(allStatus));

            foreach (var regularStatus in StatusTypeArray)
                statusButtons.Add(new StatusCounterDisplay(regularStatus));

            // The collection is assigned only once it is complete, so readers of
            // StatusButtonCollection never see a half-filled list.
            StatusButtonCollection = statusButtons;
        }

        /// <summary>
        /// Does nothing until both the inventory and the buttons exist, so it can be called before
        /// either has loaded.
        /// </summary>
        private void InitializeStatusButtonCounts()
        {
            if (InventoryInSystemDisplay == null || StatusButtonCollection == null)
                return;

            //Filter out tools on admin controlled (i.e. deactivated) boxes:
            var tools = InventoryInSystemDisplay.Where(
                t => !t.Deactivated && t.Statuses != null &&
                 t.Statuses.Count() > 0 && t.Device.ViewableToCurrentEmployee).ToList();

            // A tool with several statuses counts toward each of them. For example, tool A with
            // statuses {1,2} and tool B with {2} give All = 2, status 1 = 1 and status 2 = 2, so
            // the per-status counts need not add up to All.
            foreach (var statusButton in StatusButtonCollection)
            {
                if (statusButton.Status.Id == 0)
                {
                    statusButton.Count = tools.Count();
                }
                else
                {
                    statusButton.Count = tools.Count(t => t.Statuses.Any(s => s.Status.Id ==
                        statusButton.Status.Id));
                }
            }
        }

        /// <summary>
        /// Returns the stored domains that are not in the given list, without duplicates. Except is
        /// evaluated lazily against the already fetched list, so changes to the domains collection
        /// before the result is enumerated still affect it. On any failure it logs and returns null
        /// instead of throwing.
        /// </summary>
        public IEnumerable<string> DetermineDeletedDomains(ObservableCollection<string> domains)
        {
            var dal = GetDbConnection();
            IEnumerable<string> deletedDomains=null;
            try
            {
                deletedDomains = dal.GetDomainsInSystem().Except(domains);
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.ERROR, "Failed: {0}", e);
                return null;
            }
            finally
            {
                dal.Dispose();
            }

            return deletedDomains;
        }

       /// <summary>
       /// Read-only access to mAuthenticationParams; this class has no setter for it.
       /// </summary>
       public AuthenticationParameters AuthenticationParams
       {
           get
           {
               return mAuthenticationParams;
           }
       }

       /// <summary>
        /// Retreives current authentication url domain names
        /// </summary>
        /// <returns></returns>
        public List<string> AuthenticationDomainsGetCurrent()
        {
            // Unlike DetermineDeletedDomains, this logs and rethrows on failure. The finally block
            // disposes the connection on both paths.
            List<string> domains = null;
            var dal = GetDbConnection();
            try
            {
                domains = dal.GetDomainsInSystem();
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.ERROR, "Failed: {0}", e);
                throw;
            }
            finally
            {
                dal.Dispose();
            }

            return domains;
        }


        /// <summary>
        /// Find a device display by serial number
        /// </summary>
        /// <param name="deviceSerialNumber"></param>
        /// <returns></returns>
        public DeviceDisplay DeviceGet(string deviceSerialNumber)
        {
            // A null serial returns null without scanning. Otherwise the first device whose serial
            // matches, ignoring case, is returned.
            if(deviceSerialNumber == null)
                return null;

            return DevicesInSystemDisplay.FirstOrDefault(d => d.SerialNumber.Equals(deviceSerialNumber,StringComparison.OrdinalIgnoreCase));
        }

        private List<DeviceDisplay> DevicesGet(string[] deviceSerialNumbers)
        {
            if (deviceSerialNumbers == null)
                return null;

            // Contains here compares serials case-sensitively, unlike DeviceGet. The result
            // follows the order of DevicesInSystemDisplay, not the input array, and serials with
            // no match are dropped.
            return DevicesInSystemDisplay.Where(dev => deviceSerialNumbers.Contains(dev.SerialNumber)).ToList();
        }

        private List<DeviceProfileDisplay> DeviceProfilesGet(WcfEmployeeBoxes[] deviceProfiles)
        {
            if (deviceProfiles == null)
                return null;

            // Produces one entry per input record. The device part is null when DeviceGet finds no
            // matching serial.
            return (from p in deviceProfiles
                let device = DeviceGet(p.SerialNumber)
                let deviceProfile = DeviceProfileGet(p.ProfileId)
                select new DeviceProfileDisplay(device, deviceProfile)).ToList();
        }

        private DeviceDisplay DeviceDisplayCreate(WcfDevice device)
        {

            // When the box configuration has no local file server, the id -1 is looked up in place
            // of a real server id. The zone, group and owning employee are also resolved from the
            // in-memory collections.
            var display = new DeviceDisplay(
                device,
                EmployeeGet(device.EmployeeId),
                device.BoxConfiguration.LocalFileServer == null ?  LocalFileServerGet(-1) : LocalFileServerGet(device.BoxConfiguration.LocalFileServer.Id),
                EmployeeCurrent,
                GroupGet(device.InheritedGroupId),
                ZoneGet(device.ZoneId));
            
            return display;
        }

        private GroupDisplay GroupDisplayCreate(WcfGroup group)
        {
            // Uses the same -1 lookup as DeviceDisplayCreate when the group's box configuration
            // has no local file server.
            var display = new GroupDisplay(
                group,
                group.BoxConfiguration.LocalFileServer == null ? LocalFileServerGet(-1) : LocalFileServerGet(group.BoxConfiguration.LocalFileServer.Id),
                EmployeeCurrent,
                ZoneGet(group.ZoneId));
            
            return display;
        }

        /// <summary>
        /// Callback entry point; all the work happens in DeviceUpdated, which can also be called
        /// directly.
        /// </summary>
        private void OnDeviceUpdated(WcfDeviceUpdateData data)
        {
            DeviceUpdated(data);
        }

        public void DeviceUpdated(WcfDeviceUpdateData data)
        {
            // mUpdateLock is also taken by EmployeeUpdated, so device and employee updates never
            // interleave.
            lock (mUpdateLock)
            {
                // A null argument adds nothing to the queue but still drains whatever is pending.
                // This lets a caller flush queued updates after mQueueCallback is cleared.
                if (data != null)
                {
                    Log.Write(Log.Type.INFO, "Received Device Update Callback - data: {0}", data.LogInfo());
                    mDeviceUpdateQueue.Enqueue(data);
                }

                // While mQueueCallback is set, updates only accumulate, and they are applied on
                // the next call made with the flag cleared.
                if(mQueueCallback)
                    return;

                var deviceRenamed = false;
                var deactivatedChanged = false;
                while (mDeviceUpdateQueue.Count > 0)
                {
                    var update = mDeviceUpdateQueue.Dequeue();

                    var locations = LocationsGet(update.LocationIds, ParentLocationsInSystemDisplay);
                    var profiles = EmployeeProfilesGet(update.BoxEmployeeProfiles);
                    var groups = GroupsGet(update.GroupIds);

                    // A fresh display is built for every update. It becomes the new entry for an
                    // unknown serial, or the source that device.Update copies from for a known
                    // one.
                    DeviceDisplay temp = DeviceDisplayCreate(update.Device);

                    var device = DeviceGet(update.Device.SerialNumber);
                    if (device == null)
                    {
                        // A new device is added to the collection first, then given its
                        // associations, current employee and the current selections. Only after
                        // that is its whole inventory queued.
                        DevicesInSystemDisplay.Add(temp);
                        temp.InitializeAssociations(groups, locations, profiles, true);
                        UpdateDeviceForCurrentEmployee(temp);
                        temp.SelectedEmployee = mSelectedEmployee;
                        temp.SelectedGroup = mSelectedGroup;
                        temp.SelectedLocation = mSelectedParentLocation;
                        UpdateAllInventoryForDevice(temp);
                    }
                    else
                    {
                        temp.InitializeAssociations(groups, locations, profiles, false);
                        // The comparison has to happen before device.Update overwrites the
                        // existing values. The flag accumulates over the whole batch.
                        var deviceDeactivatedChanged = device.Deactivated != temp.Deactivated;
                        deactivatedChanged |= deviceDeactivatedChanged;
                        
                        // The tools are reloaded only when the deactivated state flips or the
                        // update forces it. This avoids a database query for every ordinary
                        // change.
                        if (deviceDeactivatedChanged || update.ForceInventoryUpdate)
                        {
                            UpdateAllInventoryForDevice(temp);
                        }

                        // Either a changed DeviceId or a changed Name counts as a rename for the
                        // Device view refresh.
                        if (device.DeviceId != temp.DeviceId
                            || device.Name != temp.Name)
                        {
                            deviceRenamed = true;
                        }

                        device.Update(temp);
                        UpdateDeviceForCurrentEmployee(device);
                        DevicesInSystemDisplay.RefreshSingleItem(device);
                    }
                }

                // A deactivation change takes precedence and returns early, so a batch containing
                // both a rename and a deactivation publishes only DeviceDeactivatedChange.
                if (deactivatedChanged)
                {
                    BoxEventAggregator.GetEvent<ViewRefreshForUpdate>().Publish(ViewRefreshTarget.DeviceDeactivatedChange);
                    return;
                }

                if (deviceRenamed)
                {
                    BoxEventAggregator.GetEvent<ViewRefreshForUpdate>().Publish(ViewRefreshTarget.Device);
                }
            }
        }

        /// <summary>
        /// Only queues the device's tools onto mInventoryUpdateQueue and does not apply them.
        /// InventoryUpdated is published with null from the finally block, so it fires even when
        /// the query throws. If GetDbConnection returns null, nothing happens at all.
        /// </summary>
        private void UpdateAllInventoryForDevice(DeviceDisplay device)
        {
            Log.Write("Updating all inventory for device {0}", device.SerialNumber);

            var dal = GetDbConnection();
            if (dal != null)
                try
                {
                    var tools = dal.GetTools(device.SerialNumber);

                    foreach (var tool in tools)
                        mInventoryUpdateQueue.Enqueue(tool);
                }
                catch (Exception e)
                {
                    Log.Write("Failed to update tools for device {0} : {1}", device.SerialNumber, e);
                    Log.Flush();
                    throw;
                }
                finally
                {
                    dal.Dispose();
                    BoxEventAggregator.GetEvent<InventoryUpdated>().Publish(null);
                }
        }

        /// <summary>
        /// The three overloads apply the same projection to different input types. Each yields one
        /// pairing per record, and a null input yields null.
        /// </summary>
        private List<EmployeeProfileDisplay> EmployeeProfilesGet(WcfEmployeeProfiles[] empProfs)
        {
            if (empProfs == null)
                return null;

            return (from p in empProfs
                let emp = EmployeeGet(p.EmployeeId)
                let profile = DeviceProfileGet(p.ProfileId)
                select new EmployeeProfileDisplay(emp, profile)).ToList();
        }

        private List<EmployeeProfileDisplay> EmployeeProfilesGet(List<WcfEmployeeBoxes> empProfs)
        {
            if (empProfs == null)
                return null;

            return (from p in empProfs
                    let emp = EmployeeGet(p.EmployeeId)
                    let profile = DeviceProfileGet(p.ProfileId)
                    select new EmployeeProfileDisplay(emp, profile)).ToList();
        }

        private List<EmployeeProfileDisplay> EmployeeProfilesGet(List<WcfEmployeeGroups> empProfs)
        {
            if (empProfs == null)
                return null;

            return (from p in empProfs
                    let emp = EmployeeGet(p.EmployeeId)
                    let profile = DeviceProfileGet(p.ProfileId)
                    select new EmployeeProfileDisplay(emp, profile)).ToList();
        }

        /// <summary>
        /// Find the employee display instance by id
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public EmployeeDisplay EmployeeGet(int? id)
        {
            // A null id gives null without touching the dictionary.
            if (!id.HasValue)
                return null;

            EmployeeDisplay ret ;
            try
            {
                // The dictionary indexer throws on a missing key, and the catch falls back to a
                // linear search of EmployeesInSystemDisplay. It logs only when that search
                // succeeds, otherwise it returns null.
                ret = mEmployeesInSystemDictionary[id.Value];
            }
            catch (Exception e)
            {
                ret = EmployeesInSystemDisplay.FirstOrDefault(i => i.Id == id);
                if (ret != null)
                {
                    Log.Write(Log.Type.ERROR, "Employee not found in dictionary.  Loaded from collection instead: {0}", e.Message);
                }
            }

            return ret;
        }

        public StatusTypeDisplay StatusGet(int id)
        {
            // Status ids are treated as one-based positions, so id 1 maps to element 0. Id 0, the
            // "All" button, or an id past the end throws IndexOutOfRangeException.
            return StatusTypeArray[id - 1];
        }


        private void OnEmployeeUpdated(WcfEmployee data)
        {
            EmployeeUpdated(data);
        }

        /// <summary>
        /// Holds the same lock and queuing rules as DeviceUpdated, including draining the queue on
        /// a null argument.
        /// </summary>
        public void EmployeeUpdated(WcfEmployee data)
        {
            lock (mUpdateLock)
            {
                if (data != null)
                {
                    Log.Write(Log.Type.INFO, "Received Employee Update Callback - employee: {0}", data.LogInfo());
                    mEmployeeUpdateQueue.Enqueue(data);
                }
                if (mQueueCallback)
                    return;

                var localizeStatuses = false;
                var refreshEmployeeImages = false;
                // Declared outside the loop, so after the loop it holds the existing employee
                // matched by the last dequeued update, or null if that update was new. The image
                // refresh event publishes this value.
                EmployeeDisplay employee = null;
                while (mEmployeeUpdateQueue.Count > 0)
                {
                    var employeeUpdate = mEmployeeUpdateQueue.Dequeue();

                    var groups = GroupProfilesGet(employeeUpdate.Groups);
                    var boxes = DeviceProfilesGet(employeeUpdate.Boxes);

                    var empTemp = new EmployeeDisplay(employeeUpdate,
                                                        AdminProfilesInSystemDisplay.FirstOrDefault(p => p.Id == employeeUpdate.AdminProfileId),
                                                        ZoneGet(employeeUpdate.ZoneId),
                                                        EmployeeCurrent);

                    employee = EmployeesInSystemDisplay.FirstOrDefault(l => l.Id == employeeUpdate.EmployeeId);
                    if (employee == null)
                    {
                        EmployeesInSystemDisplay.Add(empTemp);
                        // The employee is added to both the collection and the dictionary so that
                        // EmployeeGet finds it through the fast path.
                        mEmployeesInSystemDictionary.Add(empTemp.Id, empTemp);
                        empTemp.InitializeAssociations(groups, boxes, true);
                        empTemp.SelectedDevice = mSelectedDevice;
                        empTemp.SelectedGroup = mSelectedGroup;
                    }
                    else
                    {
                        empTemp.InitializeAssociations(groups, boxes, false);

                        // A name change triggers the Employee view refresh once the whole batch
                        // has been applied.
                        if(employee.Name != empTemp.Name)
                        {
                            localizeStatuses = true;
                        }

                        if (employee.ImageUpdateTime != empTemp.ImageUpdateTime)
                            refreshEmployeeImages = true;

                        employee.Update(empTemp);
                        EmployeesInSystemDisplay.RefreshSingleItem(employee);
                    }
                }

                if (refreshEmployeeImages)
                {
                    BoxEventAggregator.GetEvent<EmployeeImageRefresh>().Publish(employee);
                }

                if (localizeStatuses)
                {
                    BoxEventAggregator.GetEvent<ViewRefreshForUpdate>().Publish(ViewRefreshTarget.Employee);
                }
            }
        }

        public void UpdateEmployeeForCurrentEmployee(EmployeeDisplay employee)
        {
            employee.EmployeeCurrent = EmployeeCurrent;
        }

        /// <summary>
        /// Opens a connection, loads the events and then disposes the connection.
        /// </summary>
        public void EventDisplayLoad(DateTime? startDate, DateTime? endDate)
        {
            var dal = GetDbConnection();
            EventDisplayLoad(dal, startDate,endDate);
            dal.Dispose();
        }

        private void EventDisplayLoad(IAdminClientDal dal, DateTime? startDate, DateTime? endDate)
        {
            // The queue is cleared before the query, so anything in it afterwards arrived while
            // GetEventLogs was running. Those events are removed from the database results below.
            mEventUpdateQueue.Clear();

            var loadEvents = dal.GetEventLogs(startDate, endDate);
            Log.Write("We received {0} event updates while loading events from the db.", mEventUpdateQueue.Count());

            // The loop iterates a ToList copy of the queue, so callbacks enqueuing during the loop
            // do not affect the enumeration.
            foreach (var evt in mEventUpdateQueue.ToList())
            {
                var queueEvent = loadEvents.FirstOrDefault(e => e.Eventid == evt.Eventid);
                if (queueEvent != null)
                {
                    Log.Write("Removing event id {0} from the database results because it is in the update queue", queueEvent.Eventid);
                    loadEvents.Remove(queueEvent);
                }
            }
            Log.Write("Event list had {0} members", loadEvents.Count );
            // The displayed list is replaced wholesale with the filtered database results.
            EventsInSystemDisplay.Clear();
            EventsInSystemDisplay.AddRange(loadEvents.Select(e => EventDisplayCreate(e)));
        }

        /// <summary>
        /// Local times are converted to UTC, and the cache is keyed on the UTC range. The reload is
        /// skipped only when both cached bounds are set and equal to the requested ones.
        /// </summary>
        public void ReportEventDisplayLoad(DateTime startDateLocal, DateTime endDateLocal)
        {
            var startDate = startDateLocal.ToUniversalTime();
            var endDate = endDateLocal.ToUniversalTime();

            // Reuse the cached report events when the requested range is unchanged
            if (mReportEventsInSystemStartDate.HasValue && mReportEventsInSystemEndDate.HasValue
                && startDate == mReportEventsInSystemStartDate && endDate == mReportEventsInSystemEndDate)
                return;

            Log.Write("Refreshing Report Events cache: {0} to {1}", startDate, endDate);
            var dal = GetDbConnection();
            var reportEvents = dal.GetEventLogs(startDate, endDate);
            Log.Write(" Report event list had {0} members", reportEvents.Count);
            ReportEventsInSystemDisplay.Clear();
            ReportEventsInSystemDisplay.AddRange(reportEvents.Select(EventDisplayCreate));
            dal.Dispose();
            // The range is recorded only after the list has been loaded, so an exception during
            // the load leaves the old keys in place.
            mReportEventsInSystemStartDate = startDate;
            mReportEventsInSystemEndDate = endDate;
        }

        /// <summary>
        /// Resetting both keys to null makes the next ReportEventDisplayLoad query the database,
        /// whatever range it asks for.
        /// </summary>
        public void ReportEventsInSystemClear()
        {
            ReportEventsInSystemDisplay.Clear();
            mReportEventsInSystemStartDate = null;
            mReportEventsInSystemEndDate = null;
        }

   

        /// <summary>
        /// The LogActions converter is created on first use and reused afterwards. ConvertToString
        /// with CurrentUICulture supplies the action text, and a null Drawer becomes 0.
        /// </summary>
        private EventDisplay EventDisplayCreate(WcfEventLog evt)
        {
            if (mLogActionConverter == null)
                mLogActionConverter = TypeDescriptor.GetConverter(typeof(LogActions));

            return new EventDisplay(evt.Eventid,
                (LogActions)evt.ActionId,
                mLogActionConverter.ConvertToString(null, CultureInfo.CurrentUICulture, (LogActions)evt.ActionId),
                evt.EventTime, DeviceGet(evt.SerialNumber), InventoryGet(evt.ToolId,evt.SerialNumber),
                EmployeeGet(evt.EmployeeId), EmployeeGet(evt.AffectedEmployeeId),
                ParentLocationGet(evt.ParentId), ChildLocationGet(evt.ChildId), GroupGet(evt.GroupId),
                evt.Drawer.GetValueOrDefault(), evt.WorkOrder, evt.Image, evt.Data);
        }





    }
}
