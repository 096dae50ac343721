/*
 * Applies administrator changes to stored system parameters (SMTP settings, device banner, charger
 * shutdown delay, the maintenance-date edit flag and the issued-tool past-due length) and creates
 * or edits parent locations, all through a data adapter from GetServiceDataAdapterLibrary. Most
 * methods follow one path: inside a TransactionScope they read the current values, write only what
 * differs, turn each change into an event through HandleEventLogEvent and complete the scope.
 * After the commit they pass the collected events to EventLogAdminsUpdate and push the new values
 * to each connection from GetAdminConnections, logging and skipping any connection that fails.
 * Banner, charger and parent location changes also queue updates for boxes inside the same
 * transaction.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Linq;
using System.Net.NetworkInformation;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Transactions;
using AlriTra.Common;
using Common.Resources;
using AtcAdminDatabase;
using AtcDataContracts;
using Common;
using Group = AtcAdminDatabase.Group;

namespace AtcSystemService
{
    /// <summary>
    /// This partial class holds everything that is centralized so can be called from either the connection
    /// or the main system.
    /// </summary>
    public partial class Mediator
    {
        /// <summary>
        /// called when one or more SMTP parameters are set in the admin GUI. Remember, these values should probably also be used as
        /// sender's information when e-mails are sent to users in the future.
        /// </summary>
        /// <param name="smtpParms">The SMTP parms.</param>
        /// <param name="employeeIdRequest">The employee id of the person requesting this change.</param>
        public void SmtpParametersUpdate(WcfSmtpParameters smtpParms, int employeeIdRequest)
        {
            // Holds the events produced inside the transaction so they are sent to admins only
            // after the scope has completed; if a write throws, the list is dropped with the rest
            // of the work.
            var nNewEvents = new List<WcfEventLog>();
            // The user name and key are left out of this log line; only host and sender details
            // are written.
            Log.Write(Log.Type.FINE, "Got request to update SMTP mail server parameters. SmtpHost={0}, FromAddress={1}, FromName={2}", smtpParms.SmtpHost,
                smtpParms.SmtpFromAddress, smtpParms.SmtpFromName);
            // The adapter is disposed when the method leaves, on the success path and on the
            // rethrow path alike.
            using (var dal = GetServiceDataAdapterLibrary())
            {
                try
                {
                    DateTime now = DateTime.UtcNow;
                    // All loads and updates below run in one ambient transaction; if an exception
                    // leaves the block before scope.Complete, disposing the scope rolls back the
                    // enlisted writes, so a partly written SMTP configuration is not committed.
                    using (TransactionScope scope = new TransactionScope())
                    {
                        // the only thing we might want to log extensively is the SMTP host, but the rest is included in the other value 
                        // and logged as one, so that's the only one we need to care about here
                        var currentSmtpHost = dal.LoadTextParameter(AdminDbParameterNames.SmtpHost);
                        // Host and port are compared as a pair, so a change to either one rewrites
                        // both and logs a single host change event.
                        var currentSmtpPort = dal.LoadLongParameter(AdminDbParameterNames.SmtpPort);
                        // A null port skips this block entirely, even when the host differs, and
                        // the null check is what makes the int cast below valid. For example, with
                        // host "mail" and port 25 stored, a request for host "smtp" with port null
                        // leaves both stored values unchanged.
                        if (smtpParms.SmtpPort != null && (currentSmtpHost != smtpParms.SmtpHost || currentSmtpPort != smtpParms.SmtpPort))
                        {
                            dal.UpdateTextParameter(AdminDbParameterNames.SmtpHost, smtpParms.SmtpHost);
                            dal.UpdateIntParameter(AdminDbParameterNames.SmtpPort, (int)smtpParms.SmtpPort);
                            // The event data is the host change text followed by host:port, for
                            // example "mail:587".
                            nNewEvents.Add(HandleEventLogEvent(new WcfEventLog()
                            {
                                ActionId = 1,
                                EventTime = DateTime.UtcNow,
                                EmployeeId = employeeIdRequest,
                                Data = String.Format("{0} {1}:{2}", GUIStrings.SmtpServerHostChange, smtpParms.SmtpHost, smtpParms.SmtpPort)
                            }));
                        }

                        var smtpSslState = dal.LoadBooleanParameter(AdminDbParameterNames.SmtpSsl);
                        // SmtpSsl is nullable here; a stored false and a requested null count as
                        // different, and the else branch then writes false, so a null request is
                        // stored as SSL off and logged as a deactivation.
                        if (smtpSslState != smtpParms.SmtpSsl)
                        {
                            if (smtpParms.SmtpSsl != null && (bool)smtpParms.SmtpSsl)
                            {
                                dal.UpdateBoolParameter(AdminDbParameterNames.SmtpSsl, (bool)smtpParms.SmtpSsl);
                                nNewEvents.Add(HandleEventLogEvent(new WcfEventLog()
                                {
                                    ActionId = 1,
                                    EventTime = DateTime.UtcNow,
                                    EmployeeId = employeeIdRequest,
                                    Data = GUIStrings.SmtpSslActive
                                }));
                            }
                            else
                            {
                                // Reached for both an explicit false and a null request; either
                                // way SSL is stored as off.
                                dal.UpdateBoolParameter(AdminDbParameterNames.SmtpSsl, false);
                                nNewEvents.Add(HandleEventLogEvent(new WcfEventLog()
                                {
                                    ActionId = 1,
                                    EventTime = DateTime.UtcNow,
                                    EmployeeId = employeeIdRequest,
                                    Data = GUIStrings.SmtpSslDeactive
                                }));
                            }
                        }

                        var tUserName = dal.LoadTextParameter(AdminDbParameterNames.SmtpUserName);
                        // Plain string comparison: a stored null and a requested empty string
                        // count as different and cause a write and an event.
                        if (tUserName != smtpParms.SmtpUserName)
                        {
                            dal.UpdateTextParameter(AdminDbParameterNames.SmtpUserName, smtpParms.SmtpUserName);
                            nNewEvents.Add(HandleEventLogEvent(new WcfEventLog()
                            {
                                ActionId = 1,
                                EventTime = DateTime.UtcNow,
                                EmployeeId = employeeIdRequest,
                                Data = String.Format("{0} {1}", GUIStrings.SmtpUserNameChanged, smtpParms.SmtpUserName)
                            }));

                        }

                        var currentSmtpKey = dal.LoadTextParameter(AdminDbParameterNames.SmtpKey);
                        // A null, empty or whitespace-only key never overwrites the stored one, so
                        // the other settings can be sent with a blank key and the current key
                        // stays in place.
                        if (!String.IsNullOrEmpty(smtpParms.SmtpKey) && !String.IsNullOrWhiteSpace(smtpParms.SmtpKey) &&
                            smtpParms.SmtpKey != currentSmtpKey)
                        {
                            dal.UpdateTextParameter(AdminDbParameterNames.SmtpKey, smtpParms.SmtpKey);
                            // The event records only that the key changed; the key itself is not
                            // put into the event data.
                            nNewEvents.Add(HandleEventLogEvent(new WcfEventLog()
                            {
                                ActionId = 1,
                                EventTime = DateTime.UtcNow,
                                EmployeeId = employeeIdRequest,
                                Data = String.Format("{0}", GUIStrings.SmtpPasswordChanged)
                            }));
                        }

                        var currentSmtpFromAddress = dal.LoadTextParameter(AdminDbParameterNames.SmtpFromAddress);
                        var currentSmtpFromName = dal.LoadTextParameter(AdminDbParameterNames.SmtpFromName);
                        // Address and name are handled as a pair, like host and port: a change to
                        // either rewrites both and produces one event whose data ends with
                        // address/name.
                        if (currentSmtpFromAddress != smtpParms.SmtpFromAddress || currentSmtpFromName != smtpParms.SmtpFromName)
                        {
                            dal.UpdateTextParameter(AdminDbParameterNames.SmtpFromAddress, smtpParms.SmtpFromAddress);
                            dal.UpdateTextParameter(AdminDbParameterNames.SmtpFromName, smtpParms.SmtpFromName);
                            nNewEvents.Add(HandleEventLogEvent(new WcfEventLog()
                            {
                                ActionId = 1,
                                EventTime = DateTime.UtcNow,
                                EmployeeId = employeeIdRequest,
                                Data = String.Format("{0} {1}/{2}", GUIStrings.SmtpServerFromChange, smtpParms.SmtpFromAddress, smtpParms.SmtpFromName)
                            }));
                        }
                        // Marks the transaction for commit; the commit itself happens when the
                        // using block disposes the scope.
                        scope.Complete();
                    }

                    // Updates the SMTP settings on the service.
                    mNotifications.RefreshSmtpParams();
                    // These refreshes run after the commit, so they see the values just written;
                    // they sit inside the outer try, so a failure here is logged and rethrown
                    // although the database change is already committed.
                    mReportScheduler.RefreshSmtpParams();
                    // Events reach the admins only once the transaction has committed.
                    EventLogAdminsUpdate(nNewEvents);
                    AtcSystemService[] adminConnections = GetAdminConnections();
                    // The whole request object is pushed as SmtpParams, including the fields that
                    // did not change.
                    var updates = new WcfAdminParameters() { SmtpParams = smtpParms };
                    foreach (AtcSystemService tmpService in adminConnections)
                    {
                        // Each admin connection has its own try/catch, so one failed delivery is
                        // logged and neither stops the remaining connections nor fails the
                        // request.
                        try
                        {
                            tmpService.AdminParametersUpdated(updates);
                        }
                        catch (Exception tX)
                        {
                            Log.Write(Log.Type.ERROR, "Failed to send update to admin ... moving on: {0}", tX);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Write(Log.Type.ERROR, "UpdateSmtpParameters failed: {0}", ex);
                    // Rethrows the original exception after logging it, so the caller sees it
                    // unchanged.
                    throw;
                }
            }
            // Reached only when no exception escaped the try block.
            Log.Write("Successfully updated SMTP parameters.");
        }

        /// <summary>
        /// Called when one or more toolbox's banner setting is updated.
        /// </summary>
        /// <param name="parms">Updated banner parameters</param>
        /// <param name="employeeIdRequesting">The employee id of the person requesting this change.</param>
        public void BannerParametersUpdate(WcfBannerData parms, int employeeIdRequesting)
        {
            // Stores the toolbox banner switch and text, logs a change event for each value that
            // differs, queues updates for all active boxes and pushes the banner settings to
            // admins.
            var newEvents = new List<WcfEventLog>();
            Log.Write(Log.Type.FINE, "Got request to update device banner parameters. UserBanner={0}, BannerText={1} employeeId={2}", parms.UseToolboxBanner,
                parms.ToolboxBannerText, employeeIdRequesting);
            using (var dal = GetServiceDataAdapterLibrary())
            {
                try
                {
                    // One event object serves both changes below; its ActionId, and for the text
                    // its Data, are set just before each hand-off to HandleEventLogEvent, so when
                    // only the switch changes, Data stays null.
                    var eventItem = new WcfEventLog
                    {
                        EventTime = DateTime.UtcNow,
                        EmployeeId = employeeIdRequesting
                    };
                    using (TransactionScope scope = new TransactionScope())
                    {
                        var currentUseToolboxBanner = dal.LoadBooleanParameter(AdminDbParameterNames.DeviceBannerUseCompanyText);
                        if (currentUseToolboxBanner != parms.UseToolboxBanner)
                        {
                            // Action id 12 when the banner is switched on, 13 when it is switched
                            // off.
                            eventItem.ActionId = parms.UseToolboxBanner ? 12 : 13;
                            dal.UpdateBoolParameter(AdminDbParameterNames.DeviceBannerUseCompanyText, parms.UseToolboxBanner);
                            newEvents.Add(HandleEventLogEvent(eventItem));
                        }

                        // Null coalescing used here since we don't want it to trigger DB write if old value was null and new is empty string
                        if (!(dal.LoadTextParameter(AdminDbParameterNames.DeviceBannerCompanyText) ?? string.Empty).Equals(parms.ToolboxBannerText, StringComparison.Ordinal))
                        {
                            // Text longer than 4000 characters is cut to its first 4000 before the
                            // event and the write; 4500 characters, for example, become 4000. The
                            // shortened text is written back into parms, so admins later receive
                            // the stored version.
                            if (parms.ToolboxBannerText.Length > 4000)
                            {
                                parms.ToolboxBannerText = parms.ToolboxBannerText.Substring(0, 4000);
                                Log.Write("BannerText truncated due to excess length. {0}", parms.ToolboxBannerText);
                            }
                            eventItem.Data = parms.ToolboxBannerText;
                            dal.UpdateTextParameter(AdminDbParameterNames.DeviceBannerCompanyText, parms.ToolboxBannerText);
                            // Text changes are logged with action id 11, with the new text as
                            // data.
                            eventItem.ActionId = 11;
                            newEvents.Add(HandleEventLogEvent(eventItem));
                        }

                        // Box updates are queued on every call, whether or not either value
                        // changed, and this happens inside the same transaction scope as the
                        // parameter writes.
                        QueueBoxUpdatesForAllActiveBoxes(dal);
                        scope.Complete();
                    }

                    EventLogAdminsUpdate(newEvents);
                    AtcSystemService[] adminConnections = GetAdminConnections();
                    // parms is sent as it stands after any truncation above.
                    var updates = new WcfAdminParameters() { DeviceBannerParams = parms };
                    foreach (AtcSystemService tmpService in adminConnections)
                    {
                        try
                        {
                            tmpService.AdminParametersUpdated(updates);
                        }
                        catch (Exception tX)
                        {
                            Log.Write(Log.Type.ERROR, "Failed to send update to admin ... moving on: {0}", tX);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Write(Log.Type.ERROR, "UpdateBannerParameters failed: {0}", ex);
                    throw;
                }
            }
            Log.Write("Successfully updated device banner parameters.");
        }

        /// <summary>
        /// Called when one or more toolbox's device global config parameter  setting is updated.
        /// </summary>
        /// <param name="parms">Updated deviceGlobalConfig parameters</param>
        /// <param name="employeeIdRequesting">The employee id of the person requesting this change.</param>
        public void DeviceGlobalParametersUpdate(WcfDeviceGlobalConfigParams parms, int employeeIdRequesting)
        {
            // Validates and stores the charger shutdown delay; unlike the banner method, box
            // updates, event delivery and the admin broadcast happen only when the stored delay
            // actually changed.
            var newEvents = new List<WcfEventLog>();
            // The null-conditional access lets this log line run before the null check below
            // without throwing.
            Log.Write(Log.Type.FINE, "Got request to update device global parameters. employeeId={0} chargerShutdownDelay = {1}", employeeIdRequesting,
                parms?.ChargerShutdownDelay);

            // Both argument checks run before the data adapter is opened and outside the try
            // block, so these faults reach the caller as thrown and nothing is written.
            if (parms == null)
            {
                throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.RequestProcessingFailed)
                {
                    Message = "Null WcfDeviceGlobalConfigParams argument"
                });
            }

            // The allowed range is decided by EEConsts.IsChargerShutdownDelayValid; any value it
            // rejects ends the request here.
            if (!EEConsts.IsChargerShutdownDelayValid(parms.ChargerShutdownDelay))
            {
                throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.RequestProcessingFailed)
                {
                    Message = "Invalid charger shutdown delay"
                });
            }
           
            using (var dal = GetServiceDataAdapterLibrary())
            {
                try
                {
                    var eventItem = new WcfEventLog
                    {
                        EventTime = DateTime.UtcNow,
                        EmployeeId = employeeIdRequesting
                    };
                    using (TransactionScope scope = new TransactionScope())
                    {
                        // The value is loaded as a long, compared with the requested delay and, if
                        // different, written back with UpdateIntParameter.
                        var currentChargerShutdownDelay = dal.LoadLongParameter(AdminDbParameterNames.DeviceChargerDelay);
                        if (currentChargerShutdownDelay != parms.ChargerShutdownDelay)
                        {
                            eventItem.ActionId = 17;
                            // Data is the old value, CHANGE_SYMBOL and the new value in one
                            // string; a change from 30 to 60 gives "30", then the symbol, then
                            // "60".
                            eventItem.Data = string.Format("{0}{1}{2}", currentChargerShutdownDelay, CHANGE_SYMBOL, parms.ChargerShutdownDelay);
                            dal.UpdateIntParameter(AdminDbParameterNames.DeviceChargerDelay, parms.ChargerShutdownDelay);
                            newEvents.Add(HandleEventLogEvent(eventItem)); 
                        }

                        // Box updates are queued only when the delay changed, so repeating a
                        // request with the same value writes nothing.
                        if (newEvents.Count > 0)
                        {
                            QueueBoxUpdatesForAllActiveBoxes(dal);
                        }

                        scope.Complete();
                    }

                    // Without a change no events are sent and no admin is notified.
                    if (newEvents.Count > 0)
                    {
                        EventLogAdminsUpdate(newEvents);
                        AtcSystemService[] adminConnections = GetAdminConnections();
                        var updates = new WcfAdminParameters() {DeviceGlobalParams = parms};
                        foreach (AtcSystemService tmpService in adminConnections)
                        {
                            try
                            {
                                tmpService.AdminParametersUpdated(updates);
                            }
                            catch (Exception tX)
                            {
                                Log.Write(Log.Type.ERROR, "Failed to send update to admin ... moving on: {0}", tX);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Write(Log.Type.ERROR, "Update deviceGlobalParams failed: {0}", ex);
                    // Unlike the SMTP and banner methods, the original exception is not rethrown
                    // here; the caller receives a generic fault and the details stay in the log.
                    throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.UnhandledException));
                }
            }
            Log.Write("Successfully updated deviceGlobalParams.");
        }

        /// <summary>
        /// Sets the flag for whether the maintenance dates are editable in the GUI separately to the API
        /// </summary>
        /// <param name="value">The bool to set the flag</param>
        /// <param name="employeeId">The id of user who is setting this parameter.</param>
        /// <returns>A bool of whether it saved correctly</returns>
        public bool SetAtcEditableMaintenanceDates(bool value, int employeeId)
        {
            // Writes the flag on every call, even when it is unchanged, logs event 9 for true or
            // 10 for false, and reports failure through the return value instead of an exception.
            using (var dal = GetServiceDataAdapterLibrary())
            {
                try
                {
                    WcfEventLog newEvent;
                    using (TransactionScope scope = new TransactionScope())
                    {
                        dal.UpdateBoolParameter(AdminDbParameterNames.AllowAtcMaintenanceDateEdit, value);
                        var eventLog = new WcfEventLog()
                        {
                            ActionId = value ? 9 : 10,
                            EmployeeId = employeeId,
                            EventTime = DateTime.UtcNow
                        };
                        // The event is created inside the transaction, next to the write it
                        // describes.
                        newEvent = HandleEventLogEvent(eventLog);
                        scope.Complete();
                    }
                    // Only the event is sent to admins; no parameter update is pushed to admin
                    // connections from here.
                    EventLogAdminsUpdate(newEvent);
                    return true;
                }
                catch (Exception e)
                {
                    Log.Write("Failed to save the editable maintenance dates flag in the database: {0}", e);
                    // Any exception in the try block, from the write or from the event delivery
                    // after the commit, is logged and turned into false.
                    return false;
                }
            }
        }

        /// <summary>
        /// Sets the parameter for the Issued Tool To Late alert time length.
        /// </summary>
        /// <param name="issuedToolsPastDueTimeLength">The time allowed before an alert sends</param>
        /// <param name="employeeIdRequested">The id of user who is setting this parameter.</param>
        public void IssuedToolsPastDueTimeLengthUpdate(int issuedToolsPastDueTimeLength, int employeeIdRequested)
        {
            // Validates the past-due length, stores it on every call with action id 18 and pushes
            // only that value to admins.
            var newEvents = new List<WcfEventLog>();
            Log.Write(Log.Type.FINE, "Got request by id {1} to update issuedToolsPastDueTimeLength={0}", issuedToolsPastDueTimeLength, employeeIdRequested);
            // The value is accepted only when EEConsts.IssuedToolPastDueTimelengthValidate returns
            // it unchanged; any other result is treated as out of range, and the fault is thrown
            // before the database is opened.
            if (issuedToolsPastDueTimeLength != EEConsts.IssuedToolPastDueTimelengthValidate(issuedToolsPastDueTimeLength))
            {
                Log.Write(Log.Type.ERROR, "issuedToolsPastDueTimeLength out of range");
                throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.RequestProcessingFailed)
                {
                    Message = $"Out of range"
                });
            }
            using (var dal = GetServiceDataAdapterLibrary())
            {
                try
                {
                    WcfAdminParameters updateWcf;
                    using (TransactionScope scope = new TransactionScope())
                    {
                        var now = DateTime.UtcNow;
                        // Written even when the stored value is the same, so each accepted request
                        // produces an event.
                        dal.UpdateIntParameter(AdminDbParameterNames.IssuedToolPastDueLength, issuedToolsPastDueTimeLength);
                        // The value is read as minutes and logged as days:hours:minutes; 1500
                        // minutes is one day and one hour, which gives "01:01:00".
                        var eventLog = new WcfEventLog
                        {
                            ActionId = 18,
                            EventTime = now,
                            EmployeeId = employeeIdRequested,
                            Data = (TimeSpan.FromMinutes(issuedToolsPastDueTimeLength)).ToString(@"dd\:hh\:mm"),
                        };
                        newEvents.Add(HandleEventLogEvent(eventLog));
                        scope.Complete();
                    }

                    EventLogAdminsUpdate(newEvents);
                    AtcSystemService[] adminConnections = GetAdminConnections();
                    // Only IssuedToolPastDueTimeLength is set on the update object, so admins
                    // receive this one value.
                    updateWcf = new WcfAdminParameters() {IssuedToolPastDueTimeLength = issuedToolsPastDueTimeLength};
                    foreach (var tmpService in adminConnections)
                    {
                        try
                        {
                            tmpService.AdminParametersUpdated(updateWcf);
                        }
                        catch (Exception tX)
                        {
                            Log.Write(Log.Type.ERROR, "Failed to send update to admin ... moving on: {0}", tX);
                        }
                    }
                }
                catch (Exception fe)
                {
                    Log.Write(fe);
                    // Logs the exception and rethrows it unchanged; the range fault above is
                    // thrown outside this try and is not logged here.
                    throw;
                }
            }
            Log.Write("Success");
        }

        /// <summary>
        /// Creates or updates a location, handing it to the parent or child handler depending on its type.
        /// </summary>
        /// <returns>The id of the location, or -1 if its type is unknown.</returns>
        public int LocationUpdate(WcfLocation location)
        {
            // decide what kind of location we got as input argument. Type conversion will be done in the following specific functions.
            if (location.Type == (int)DranoRio.LocationTypes.Parent)
            {
                // Dispatches on location.Type: parent and child types go to their own handlers,
                // and any other value returns -1 without touching the database.
                ParentLocationUpdate(location);
                // ParentLocationUpdate writes a newly assigned id back into location.Id, so a new
                // parent location returns its database id, not the id it came in with.
                return location.Id;
            }
            if (location.Type == (int)DranoRio.LocationTypes.Child)
            {
                ChildLocationUpdate(location);
                return location.Id;
            }
            return -1;
        }

        /// <summary>
        /// Create new or update existing parent location entry in database
        /// </summary>
        /// <param name="location">The parent location</param>
        public void ParentLocationUpdate(WcfLocation location)
        {
            // Determines whether an ID needs to be assigned or not.
            var parentLocationAdded = false;
            // Rejects duplicate names, adds the location when its id is not yet stored and updates
            // it otherwise, reports the changes as events and queues updates for each box tied to
            // it, all in one transaction; admins then receive the location with its final id.
            Log.Write("Got request to update parent location {0}", location.LogInfo());

            using (var dal = GetServiceDataAdapterLibrary())
            {
                try
                {
                    // Loaded outside the transaction and used only for the name check below.
                    var parentLocations = dal.GetParentWorkLocationsInSystem();

                    // Null here means no loaded parent location has this id, so the request is
                    // treated as a new entry for the name check.
                    var matchingParent = parentLocations.FirstOrDefault(l => l.ParentId == location.Id);
                    // new parent location or a renamed one
                    if (matchingParent == null || matchingParent.Location != location.Name)
                    {
                        // check if a parentLocation with the same name already exists
                        if (parentLocations.Any(pl => pl.Location == location.Name && pl.ParentId != location.Id))
                        {
                            // Names are compared with ordinal string equality, so "Hall" and
                            // "hall" count as different; the entry with the same id is skipped, so
                            // saving a location under its own unchanged name passes.
                            Log.Write("UpdateParentLocationOnBoxes got a request to update a parent location to a value that already exists. {0}", location.Name);
                            // Thrown before the transaction starts, so a duplicate name leaves the
                            // database unchanged; the catch below logs it again and rethrows it.
                            throw new ArgumentException("Parent location already exists");
                        }
                    }

                    var newEvents = new List<WcfEventLog>();
                    using (TransactionScope scope = new TransactionScope())
                    {
                        // Table doesn't have the location currently so it will be a new entry. Insert it in database.
                        if (dal.IsParentLocationInSystem(location.Id) == false)
                        {
                            // The id returned by the database replaces the caller's id on the same
                            // object, and that id then feeds the events, the box queueing and the
                            // admin broadcast. Deactivated is not passed when adding.
                            location.Id = dal.AddParentLocation(location.Name, location.WorkOrderEntryEnabled, location.Locations, location.Devices, location.Groups, location.ZoneId);
                            parentLocationAdded = true;
                            Log.Write("Successfully stored new parent location {0} in database.", location.Id);
                        }
                        // The flag tells ReportParentLocationChanges whether this is a new entry;
                        // for an existing location it runs before UpdateParentLocation, so the
                        // database still holds the previous values when it is called.
                        newEvents = newEvents.Union(ReportParentLocationChanges(dal, location, parentLocationAdded)).ToList();
                        // Computed before the update below; its serials are added to the boxes
                        // queued for update, so boxes taken off the location are refreshed too.
                        var unusedDevices = CreateListOfRemovedBoxes(location).ToList();

                        // Location already existed so this is an edit... Update it in database.
                        if (!parentLocationAdded)
                        {
                            // Deactivated is passed only on this path, so it takes effect for
                            // edits of existing locations.
                            dal.UpdateParentLocation(location.Id, location.Name, location.Deactivated, location.WorkOrderEntryEnabled, location.Locations,
                                location.Devices, location.Groups, location.ZoneId);
                            Log.Write("Successfully updated parent location {0} in database.", location.Id);
                        }
                        
                        // generate list of boxes that will be affected regardless whether this is an added or existing parent location
                        // include both the boxes specified directly and the ones belonging to the groups
                        var allChildBoxSerials = dal.GetGroupsInSystem().ToList()
                            .Where(g => location.Groups.Any(lg => lg == g.GroupId))
                            .SelectMany(g => g.Boxes).Select(b => b.SerialNumber);

                        // also include those directly assigned
                        allChildBoxSerials = allChildBoxSerials.Union(location.Devices);
                        // Serials from the location's groups, its direct devices and the removed
                        // devices are merged; groups holding A and B, devices B and C and removed
                        // D give A, B, C and D, each once.
                        allChildBoxSerials = allChildBoxSerials.Union(unusedDevices).Distinct();

                        // queue updates for the boxes since the topmost layer is addressed
                        QueueBoxUpdatesForBox(allChildBoxSerials.ToList(), dal);

                        // Count enumerates the deferred query again, over the group list already
                        // loaded into memory above.
                        Log.Write("Finished queueing parent location {0} changes for {1} boxes.", location.Id, allChildBoxSerials.Count());
                        // The box queue entries are part of the same transaction scope as the
                        // location write.
                        scope.Complete();
                    }
                    // Events and the broadcast go out only after the scope has completed.
                    EventLogAdminsUpdate(newEvents);
                    var adminsToUpdate = GetAdminConnections();
                    foreach (AtcSystemService tmpService in adminsToUpdate)
                    {
                        try
                        {
                            // The location is sent with any id assigned during an insert, so
                            // admins see the stored id.
                            tmpService.ParentLocationUpdated(location);
                        }
                        catch (Exception tX)
                        {
                            Log.Write(Log.Type.ERROR, "Failed to send update to admin ... moving on: {0}", tX);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Write(Log.Type.ERROR, "Failed: {0}", ex);
                    // Rethrows after logging, so the duplicate-name ArgumentException also reaches
                    // the caller this way.
                    throw;
                }

                // Reached only when the try block finished without an exception.
                Log.Write("Completed request to update parent location {0}", location.LogInfo());
            }
            Log.Write("Successfully completed update of parent location {0}/{1}", location.Id, location.Name);

        }

        /// <summary>
        /// Called from web service when user explicitly wants a new, editable parent location ID
        /// </summary>
        /// <returns></returns>
        public int CheckOutParentId()
        {
            // Inserts a placeholder parent location named "blank" with work order entry off, an
            // empty location list and null devices, groups and zone, and returns the new id; no
            // transaction scope, event or admin notification is involved.
            using (var dal = GetServiceDataAdapterLibrary())
            {
                return dal.AddParentLocation("blank", false, (new List<WcfLocation>()).ToArray(), null, null, null);
            }
        }
    }
}
