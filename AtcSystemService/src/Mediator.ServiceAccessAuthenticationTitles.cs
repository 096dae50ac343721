/*
 * Handles three administrator requests: device service access settings, user authentication
 * settings, and the user defined field titles. Each one reads the current values through the data
 * adapter and writes the new values inside a TransactionScope. It creates audit entries through
 * HandleEventLogEvent inside that scope. Only after the commit does it send the entries to admins
 * through EventLogAdminsUpdate and push a WcfAdminParameters update to each admin connection; a
 * failure on one connection is logged and skipped. Secrets are stripped from the request object
 * before it is broadcast. DeviceServiceUnlock does not follow this pattern: it logs an unlock for
 * an online device and then asks that device to remove its lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.ServiceModel;
using System.Text;
using System.Transactions;
using DranoRio;

namespace AtcSystemService
{
	using AtcDataContracts;
	using AtcAdminDatabase;
	using AlriTra.Common;
	using Common;
	using Common.Resources;

	public partial class Mediator
	{
	    #region Device Service Access

        /// <summary>
        /// Update the settings for device service access
        /// </summary>
        /// <param name="serviceAccessData">The new password and lock out policies for device service access</param>
        public void DeviceServiceAccessUpdate(WcfDeviceServiceAccess serviceAccessData, int employeeIdRequest)
        {
            Log.Write(Log.Type.Info, "Got request to update device service access from employee {0}", employeeIdRequest);

            // The new service access value must parse as an integer, for example "1234" passes and
            // "12a4" throws. This is checked before the adapter opens, so nothing is read or
            // written on bad input.
            if (serviceAccessData.AccessChanged)
            {
                int x;
                if (!int.TryParse(serviceAccessData.ServiceAccess, out x))
                {
                    Log.Write(Log.Type.Error, "Employee {0} sent a non-integer device service access.", employeeIdRequest);
                    throw new ArgumentException("Device Service Access must parse to integer.");
                }
            }

            using (var adapter = this.GetServiceDataAdapterLibrary())
            {
                try
                {
                    // Current values are read before any write so the change text below can
                    // compare old with new.
                    var currentLockoutEnabled = adapter.LoadBooleanParameter(AdminDbParameterNames.DeviceAccessEnableLockOut);
                    var currentAttempts = adapter.LoadLongParameter(AdminDbParameterNames.DeviceAccessLockOutAttempts);
                    var currentDuration = adapter.LoadLongParameter(AdminDbParameterNames.DeviceAccessLockOutDurationMinutes);

                    var sb = new StringBuilder();
                    // The audit Data holds one line per change, for example "lockoutEnabled: True
                    // -> False". The password value itself is never recorded, only the fact that
                    // it changed.
                    if (serviceAccessData.AccessChanged)
                    {
                        sb.AppendLine("Service password changed");
                    }

                    if (currentLockoutEnabled != serviceAccessData.EnableLockOut)
                    {
                        sb.AppendLine(string.Format("{0}: {1} -> {2}", "lockoutEnabled", currentLockoutEnabled, serviceAccessData.EnableLockOut));
                    }

                    if (serviceAccessData.EnableLockOut)
                    {
                        if (currentAttempts != serviceAccessData.LockOutAttempts)
                        {
                            sb.AppendLine(string.Format("{0}: {1} -> {2}", "allowedAttempts", currentAttempts, serviceAccessData.LockOutAttempts));
                        }

                        if (currentDuration != serviceAccessData.LockOutDurationMinutes)
                        {
                            sb.AppendLine(string.Format("{0}: {1} -> {2}", "lockoutDuration", currentDuration, serviceAccessData.LockOutDurationMinutes));
                        }
                    }

                    var ev = new WcfEventLog
                    {
                        ActionId = (int)LogActions.DeviceServiceAccessChange,
                        EventTime = DateTime.UtcNow,
                        EmployeeId = employeeIdRequest,
                        Data = sb.ToString()
                    };

                    WcfEventLog loggedEvent;
                    // The parameter writes, the optional password write, the event handling and
                    // the box update queueing commit together. An exception anywhere before
                    // Complete rolls all of them back.
                    using (var trx = new TransactionScope())
                    {
                        adapter.UpdateBoolParameter(AdminDbParameterNames.DeviceAccessEnableLockOut, serviceAccessData.EnableLockOut);
                        adapter.UpdateIntParameter(AdminDbParameterNames.DeviceAccessLockOutAttempts, serviceAccessData.LockOutAttempts);
                        adapter.UpdateIntParameter(AdminDbParameterNames.DeviceAccessLockOutDurationMinutes, serviceAccessData.LockOutDurationMinutes);

                        if (serviceAccessData.AccessChanged)
                        {
                            // The stored value is the DesEncrypt output of the new access string,
                            // not the string as sent.
                            var encryptedPwd = Encryption.DesEncrypt(serviceAccessData.ServiceAccess);
                            adapter.UpdateTextParameter(AdminDbParameterNames.ServiceAccess, encryptedPwd);
                            loggedEvent = this.HandleEventLogEvent(ev);
                        }
                        else
                        {
                            loggedEvent = this.HandleEventLogEvent(ev);
                        }

                        // Runs before Complete, so a failure here also discards the parameter
                        // writes.
                        this.QueueBoxUpdatesForAllActiveBoxes(adapter);
                        trx.Complete();
                    }

                    // The event is broadcast only after the commit, so admins never see a change
                    // that was rolled back.
                    this.EventLogAdminsUpdate(loggedEvent);

                    var admins = this.GetAdminConnections();
                    // Blanks the access value on the caller's object before it is sent to admin
                    // clients.
                    serviceAccessData.ServiceAccess = string.Empty;
                    var parms = new WcfAdminParameters
                    {
                        DeviceServiceAccessParams = serviceAccessData
                    };

                    // Each admin is notified separately, so one broken connection neither stops
                    // the others nor fails the request.
                    foreach (var admin in admins)
                    {
                        try
                        {
                            admin.AdminParametersUpdated(parms);
                        }
                        catch (Exception e)
                        {
                            Log.Write(Log.Type.Error, "Failed to send update to admin ... moving on: {0}", e);
                        }
                    }
                }
                catch (Exception e)
                {
                    Log.Write(Log.Type.Error, "failed: {0}", e);
                    // Setup and database failures are logged and rethrown to the caller, unlike
                    // the per-admin failures above.
                    throw;
                }
            }

            Log.Write("Successfully completed request from employee {0}", employeeIdRequest);
        }

        /// <summary>
        /// We are going to require the user to be online to unlock the service lock out. We do this so we can log that event in the service.
        /// </summary>
        public void DeviceServiceUnlock(string serialNumber, int currentEmployeeId)
        {
            if (serialNumber == null)
            {
                Log.Write(Log.Type.Error, "Serial number cannot be NULL");
                throw new ArgumentNullException("Serial number cannot be NULL");
            }

            Log.Write("Received request to remove service lock on box {0} from employeeid {1}", serialNumber, currentEmployeeId);

            // A null instance means the box is not online, and the request is refused before
            // anything is logged.
            var device = this.GetDeviceInstance(serialNumber);
            if (device == null)
            {
                Log.Write(Log.Type.Error, "Serial number {0} is not online", serialNumber);
                throw new ArgumentException("Serial number must be online");
            }

            var ev = new WcfEventLog
            {
                ActionId = (int)LogActions.ServiceAccessUnlocked,
                EventTime = DateTime.UtcNow,
                EmployeeId = currentEmployeeId,
                SerialNumber = serialNumber
            };

            // The unlock is logged and broadcast before the device is asked to unlock, so the
            // event is recorded even if that request then throws.
            this.EventLogAdminsUpdate(this.HandleEventLogEvent(ev));
            device.RequestRemoveServiceAccessLock();
        }

		#endregion
		
		#region User Authentication
		/// <summary>
		/// This is called by another Admin to update all Users (from a device perspective) that they need 
		/// to update the User authentication parameters in the ATC Service consumer.
		/// </summary>
		public bool UserAuthenticationUpdate(WcfUserAuthenticationUpdate authenticationData, int employeeIdRequest)
		{
		    // Collects employee change events and authentication change events, which are
		    // broadcast together after the commit.
		    var events = new List<WcfEventLog>();

            var doms = new StringBuilder();
            // A null domain list is logged as empty. Each domain is followed by ", ", so {"A","B"}
            // logs as "A, B, ".
            foreach (var u in authenticationData.UserDomains ?? new string[0])
            {
                doms.Append(u);
                doms.Append(", ");
            }

            Log.Write("Got request to update user authentication data by employee ID {0}. Mode = {1} Domains = {2}",
                employeeIdRequest,
                (AuthenticationMode)authenticationData.AuthenticationMode,
                doms.ToString());

		    using (var adapter = this.GetServiceDataAdapterLibrary())
		    {
		        try
		        {
		            // Any "return false" inside this scope leaves it without Complete, so the
		            // employee writes already made are rolled back.
		            using (var trx = new TransactionScope())
		            {
		                // Domains and mode are captured before the update so
		                // ReportAuthenticationDataChanges can compare them with what is stored
		                // afterward.
		                var domains = adapter.GetDomainsInSystem();
		                var mode = adapter.LoadLongParameter(AdminDbParameterNames.UserAuthenticationMode);

		                // The per-mode employee checks run only when the mode changes; a request
		                // that keeps the mode goes straight to the domain check. The requesting
		                // employee must exist in either case.
		                if (mode != authenticationData.AuthenticationMode)
		                {
		                    var employee = adapter.GetEmployeeByEmployeeId(employeeIdRequest);
		                    if (employee == null)
		                    {
		                        return false;
		                    }

		                    var wcfEmployee = employee.CopyToWcfEmployee();

		                    // Switching to NtAuth: the given credentials must authenticate against
		                    // the new domain list, where a required password change also counts as
		                    // success. The requester's user name then becomes the given name.
		                    if (authenticationData.AuthenticationMode == (int)AuthenticationMode.NtAuth)
		                    {
		                        var aD = new WcfUserAuthenticationData
		                        {
		                            Name = authenticationData.AuthenticationData.Name,
		                            Password = authenticationData.AuthenticationData.Password
		                        };
		                        var authenticationResult = this.AuthenticateUser(aD, authenticationData.UserDomains, AuthenticationMode.NtAuth);
		                        if (authenticationResult != UserAuthenticationResultCodes.AcceptedUser && authenticationResult != UserAuthenticationResultCodes.UserPasswordChangeRequired)
		                        {
		                            return false;
		                        }

		                        wcfEmployee.UserName = authenticationData.AuthenticationData.Name;
		                        // The renamed employee must stay unique, or the request fails and
		                        // the rename is never written.
		                        if (adapter.IsEmployeeInfoNotUnique(wcfEmployee))
		                        {
		                            Log.Write(Log.Type.Warning, "Employee was not unique, update failed");
		                            return false;
		                        }

		                        adapter.UpdateEmployee(wcfEmployee);

		                        var admins = this.GetAdminConnections();
		                        foreach (var admin in admins)
		                        {
		                            try
		                            {
		                                admin.EmployeeUpdated(wcfEmployee);
		                            }
		                            catch (Exception e)
		                            {
		                                Log.Write(Log.Type.Error, "Failed to send update to admin ... moving on: {0}", e);
		                            }
		                        }

		                        // Adds the events that describe the requester's employee changes.
		                        events = events.Union(ReportEmployeeChanges(adapter, wcfEmployee, employeeIdRequest)).ToList();
		                    }

		                    // Switching to AtcAuth: the given name and the DES-encrypted password
		                    // are stored on the requester's record, with no authentication call.
		                    if (authenticationData.AuthenticationMode == (int)AuthenticationMode.AtcAuth)
                            {
                                wcfEmployee.UserName = authenticationData.AuthenticationData.Name;
                                wcfEmployee.Password = Encryption.DesEncrypt(authenticationData.AuthenticationData.Password);
                                if (adapter.IsEmployeeInfoNotUnique(wcfEmployee))
                                {
                                    Log.Write(Log.Type.Warning, "Employee was not unique, update failed");
                                    return false;
                                }

                                adapter.UpdateEmployee(wcfEmployee);

                                var admins = this.GetAdminConnections();
                                foreach (var admin in admins)
                                {
                                    try
                                    {
                                        admin.EmployeeUpdated(wcfEmployee);
                                    }
                                    catch (Exception e)
                                    {
                                        Log.Write(Log.Type.Error, "Failed to send update to admin ... moving on: {0}", e);
                                    }
                                }

                                events = events.Union(ReportEmployeeChanges(adapter, wcfEmployee, employeeIdRequest)).ToList();
		                    }

		                    // Switching to NoAuth changes no employee. It requires an existing,
		                    // active employee with an admin profile under the given name, so some
		                    // administrator can still get in.
		                    if (authenticationData.AuthenticationMode == (int)AuthenticationMode.NoAuth)
                            {
                                var employeeByUserNameWithAdminProfile = adapter.GetEmployeeByUserNameWithAdminProfile(authenticationData.AuthenticationData.Name);
                                if (employeeByUserNameWithAdminProfile == null ||
                                    employeeByUserNameWithAdminProfile.Deactivated)
                                {
                                    return false;
                                }
		                    }
                        }
					
		                // This runs whether or not the mode changed. Example: the system holds
		                // {A,B} and the new list is {B,C}, so A is dropped and the credentials
		                // must pass; with {A,B,C} nothing is dropped and no check runs. Here only
		                // AcceptedUser passes.
		                if (authenticationData.UserDomains != null && // null domains specifies no change
                            authenticationData.AuthenticationMode == (int)AuthenticationMode.NtAuth)
                        {
                            // if any domain now in the system is left out of the new list, the set credentials must validate against the new domains, else nothing is stored
                            if (domains.Except(authenticationData.UserDomains).Count() > 0)
		                    {
		                        var aD = new WcfUserAuthenticationData
		                        {
		                            Name = authenticationData.AuthenticationData.Name,
		                            Password = authenticationData.AuthenticationData.Password
		                        };
		                        var authenticationResult = this.AuthenticateUser(aD, authenticationData.UserDomains, AuthenticationMode.NtAuth);
		                        if (authenticationResult != UserAuthenticationResultCodes.AcceptedUser)
		                        {
		                            return false;
		                        }
		                    }
                        }

                        // Writes the new mode and domains. Everything above has to pass before
                        // this line is reached.
                        adapter.UpdateUserAuthentication(authenticationData);

                        // The name and password are cleared on the caller's object once the update
                        // is stored.
                        authenticationData.AuthenticationData.Name = null;
                        authenticationData.AuthenticationData.Password = null;

                        events = events.Union(this.ReportAuthenticationDataChanges(adapter, domains, mode, employeeIdRequest)).ToList();
                        trx.Complete();
                    }

                    this.EventLogAdminsUpdate(events);

                    var allAdmins = this.GetAdminConnections();
                    // AuthenticationData is removed entirely, so admins receive the mode and
                    // domains without any credentials.
                    authenticationData.AuthenticationData = null;
                    var parms = new WcfAdminParameters
                    {
                        UserAuthenticationParams = authenticationData
                    };

                    foreach (var admin in allAdmins)
                    {
                        try
                        {
                            admin.AdminParametersUpdated(parms);
                        }
                        catch (Exception e)
                        {
                            Log.Write(Log.Type.Error, "Failed to send update to admin ... moving on: {0}", e);
                        }
                    }
                }
                catch (Exception e)
                {
                    // Any exception is logged and turned into false rather than rethrown. An
                    // exception inside the scope also skips Complete and rolls back.
                    Log.Write("Failed to update user authentication: {0}", e);
                    return false;
                }
            }

		    Log.Write("Successfully updated user authentication.");
            return true;
        }

        /// <summary>
        /// Reads back the current domains and mode from the data access layer and compares them
        /// with the old values given. Each difference becomes an event passed through
        /// HandleEventLogEvent, and the handled events are returned.
        /// </summary>
        WcfEventLog[] ReportAuthenticationDataChanges(IReadWriteDal dal, IEnumerable<string> oldDomains, int? oldMode, int employeeId)
        {
            var returnValues = new List<WcfEventLog>();

            var newDomains = dal.GetDomainsInSystem();
            var newAuthMode = dal.LoadLongParameter(AdminDbParameterNames.UserAuthenticationMode);

            // A mode change is logged only when both the old and the new mode are present; a null
            // on either side yields no event.
            if (newAuthMode.HasValue && oldMode.HasValue)
            {
                if (newAuthMode != oldMode)
                {
                    var dataChangedEvent = new WcfEventLog
                    {
                        ActionId = (int)LogActions.AuthenticationModeChange,
                        EventTime = DateTime.UtcNow,
                        EmployeeId = employeeId,
                    };

                    // The change text is built from the enum names of the old and new modes, not
                    // from their numbers.
                    dataChangedEvent.Data = EventLogDataChangeFieldCreate(((AuthenticationMode)oldMode).ToString(), ((AuthenticationMode)newAuthMode).ToString());
                    returnValues.Add(this.HandleEventLogEvent(dataChangedEvent));
                }
            }

            // Example: old {A,B} and new {B,C} give added "C" and removed "A". Several names join
            // with commas, as in "C,D". The Count guard matters because Aggregate throws on an
            // empty sequence.
            var addedDomains = newDomains.Except(oldDomains);
            if (addedDomains.Count() > 0)
            {
                var dataChangedEvent = new WcfEventLog
                {
                    ActionId = (int)LogActions.AuthenticationDomainAdded,
                    EventTime = DateTime.UtcNow,
                    EmployeeId = employeeId,
                    Data = addedDomains.Aggregate((a, b) => a + "," + b)
                };
                returnValues.Add(this.HandleEventLogEvent(dataChangedEvent));
            }

            var removedDomains = oldDomains.Except(newDomains);
            if (removedDomains.Count() > 0)
            {
                var dataChangedEvent = new WcfEventLog
                {
                    ActionId = (int)LogActions.AuthenticationDomainDeleted,
                    EventTime = DateTime.UtcNow,
                    EmployeeId = employeeId,
                    Data = removedDomains.Aggregate((a, b) => a + "," + b)
                };
                returnValues.Add(this.HandleEventLogEvent(dataChangedEvent));
            }

            return returnValues.ToArray();
        }
		#endregion User Authentication

        #region User Defined Fields

        /// <summary>
        /// Update the User defined parameters
        /// </summary>
        /// <param name="userDefinedTitles">The new user defined titles</param>
        public void UserDefinedFieldTitlesUpdate(WcfUserDefinedTitles userDefinedTitles, int employeeIdRequested)
        {
            var events = new List<WcfEventLog>();

			Log.Write(Log.Type.Info, "Got request by id {1} to update User Defined Field Titles: {0}", userDefinedTitles.LogInfo(), employeeIdRequested);

            using (var adapter = this.GetServiceDataAdapterLibrary())
			{
				try
				{
				    using (var trx = new TransactionScope())
				    {
                        // The two parameters are matched by position to Tool[0] and Tool[1]. Tool
                        // needs at least two entries, or the indexing throws, the scope rolls
                        // back, and the error is rethrown.
                        var titleParameters = new List<AdminDbParameterNames>();
                        titleParameters.Add(AdminDbParameterNames.UserDefinedName01);
                        titleParameters.Add(AdminDbParameterNames.UserDefinedName02);

                        int counter = 0;
                        // All events from one request share a single timestamp.
                        var timestamp = DateTime.UtcNow;
                        foreach (var item in titleParameters)
                        {
                            // Only titles that differ are written and logged. Example: stored
                            // "Drill" and "Hammer" against Tool {"Drill","Saw"} updates only the
                            // second. That gives one event whose Data is the localized Tool label
                            // followed by "2:Saw".
                            if (adapter.LoadTextParameter(item) != userDefinedTitles.Tool[counter])
                            {
                                adapter.UpdateTextParameter(item, userDefinedTitles.Tool[counter]);

                                var dataChangedEvent = new WcfEventLog
                                {
                                    ActionId = (int)LogActions.UserDefinedFieldTitleChange,
                                    EventTime = timestamp,
                                    EmployeeId = employeeIdRequested,
                                    Data = string.Format("{0}{2}:{1}", GUIStrings.Tool, userDefinedTitles.Tool[counter], counter + 1),
                                };
                                events.Add(this.HandleEventLogEvent(dataChangedEvent));
                            }
                            counter++;
                        }

                        // Box updates are queued even when no title changed.
                        this.QueueBoxUpdatesForAllActiveBoxes(adapter);
				        trx.Complete();
				    }

				    // Sent after the commit. When nothing changed, the list is empty.
				    this.EventLogAdminsUpdate(events);
					
					var admins = this.GetAdminConnections();
					// The full titles object is broadcast, including titles that did not change.
					var parms = new WcfAdminParameters
					{
						UserDefinedFields = userDefinedTitles,
					};

					foreach (var admin in admins)
					{
						try
						{
							admin.AdminParametersUpdated(parms);
						}
						catch (Exception e)
						{
							Log.Write(Log.Type.Error, "Failed to send update to admin ... moving on: {0}", e);
						}
					}
				}
				catch (Exception e)
				{
					Log.Write(Log.Type.Error, "UpdateUserDefinedFieldTitles failed: {0}", e);
					// Logged and rethrown. Per-admin send failures are already handled inside the
					// loop.
					throw;
				}
			}

			Log.Write("Successfully updated User defined field titles.");
        }
        #endregion
    }
}
