/*
 * Applies a batch of notification definitions and returns the audit entries that describe what
 * changed. Each notification is first checked for a null batch or a missing source, so bad input
 * fails before any database work. Each notification's email and text event sets are then compared
 * with the stored definition, and only the added and removed events are sent to the adapter. Audit
 * entries are collected for every change and passed through HandleEventLogEvent. All of this runs
 * inside one TransactionScope, so a failure on any notification leaves the scope incomplete and
 * discards the whole batch.
 */
namespace AtcSystemService
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Data;
	using System.Linq.Expressions;
	using System.ServiceModel;
	using System.Text;
	using DranoRio;
	using AtcDataContracts;
	using AlriTra.Common;

	public partial class Mediator
	{
        /// <summary>
        /// Update the Notifications for a group or an employee
        /// </summary>
        /// <param name="notifications">Notification Definitions</param>
        List<WcfEventLog> NotificationsUpdate(WcfNotification[] notifications, int responsibleEmployeeId)
        {
			// Reassigned only after every notification succeeds; an empty array skips the loop, so
			// an empty list comes back.
			var returnValues = new List<WcfEventLog>();

            if (notifications == null)
            {
                Log.Write(Log.Type.Warning, "Null notifications");
                throw new FaultException<AtcFault>(
                        new AtcFault(ExceptionTypes.InvalidInput)
                        {
                            Message = string.Format("Null parameter")
                        });
            }

            // A notification that names neither an employee nor an employee group rejects the
            // whole batch, even when the others are valid.
            if (notifications.Any(n => n.AssociatedEmployeeId == null && n.AssociatedEmployeeGroupId == null))
            {
                Log.Write(Log.Type.Warning, "Null notification sources");
                throw new FaultException<AtcFault>(
                        new AtcFault(ExceptionTypes.InvalidInput)
                        {
                            Message = string.Format("Null notification sources")
                        });
            }

            // Transation scope should be added to Notifications Update but it isn't there so this will do.
            using (var trx = new System.Transactions.TransactionScope())
            {
                // The adapter is opened inside the scope and disposed before the scope ends.
                using (var adapter = this.GetServiceDataAdapterLibrary())
                {
                    try
                    {
                        // Entries collect in a temporary list and replace returnValues only after
                        // the loop finishes, so a partly built list is never returned.
                        var returnValuesTmp = new List<WcfEventLog>();

                        // this collects all of the info for the logs so it can be logged after all the business logic is done (not written to log file yet)
                        foreach (var notification in notifications)
                        {
                            Log.Write("Notification Update request: {0}", notification.LogInfo());
                            // Returns the stored definition for this notification, or null when
                            // there is none yet, which selects the branch below.
                            var old = adapter.NotificationGet(notification);
                            // Events are cast to int so that plain integer set differences can be
                            // taken with Except.
                            var newEmailEvents = notification.EmailEvents.Select(e => (int)e).ToList();
                            var newTextEvents = notification.TextEvents.Select(e => (int)e).ToList();

                            List<int> emailAdded, emailRemoved, textAdded, textRemoved;
                            if (old != null)
                            {
                                Log.Write("old Notif exists: {0}", old.LogInfo());
                                var oldEmailEvents = old.EmailEvents.Select(e => (int)e).ToList();
                                var oldTextEvents = old.TextEvents.Select(e => (int)e).ToList();
                                Log.Write("oldemailids: {0}", oldEmailEvents.Count());
                                // Set differences, for example old email {1,2,3} against new
                                // {2,3,4} gives added {4} and removed {1}; Except also drops
                                // duplicates.
                                emailAdded = newEmailEvents.Except(oldEmailEvents).ToList();
                                textAdded = newTextEvents.Except(oldTextEvents).ToList();
                                emailRemoved = oldEmailEvents.Except(newEmailEvents).ToList();
                                textRemoved = oldTextEvents.Except(newTextEvents).ToList();
                            }
                            else
                            {
                                // these collect the data for the log of newly added events
                                emailAdded = newEmailEvents;
                                // With no stored definition every requested event counts as added,
                                // and these lists are not de-duplicated the way Except output is.
                                textAdded = newTextEvents;
                                emailRemoved = new List<int>();
                                textRemoved = new List<int>();
                            }

                            Log.Write("Email: A {0}, R {1}; Text: A {2}, R {3}", emailAdded.Count, emailRemoved.Count, textAdded.Count, textRemoved.Count);

                            // The adapter receives only the deltas, not the full event lists.
                            adapter.NotificationsUpdate(notification, emailAdded, emailRemoved, textAdded, textRemoved);

                            // The group text is appended to the Data of every entry built for this
                            // notification, for example "Src Grp: A; Dest Grp: B;".
                            var groupLogData = new StringBuilder();
                            if (notification.AssociatedDeviceGroupId.HasValue)
                            {
                                var group = adapter.GroupGetNoRelationships(notification.AssociatedDeviceGroupId.Value);
                                // A group id that matches no group adds nothing, so the entry
                                // simply lacks that part.
                                if (group != null)
                                {
                                    groupLogData.Append(string.Format("{0}: {1}; ", "Src Grp", group.Name));
                                }
                            }

                            if (notification.AssociatedEmployeeGroupId.HasValue)
                            {
                                var group = adapter.GroupGetNoRelationships(notification.AssociatedEmployeeGroupId.Value);
                                if (group != null)
                                {
                                    groupLogData.Append(string.Format("{0}: {1};", "Dest Grp", group.Name));
                                }
                            }

                            // cache the Status Types for the conversions below
                            var statusTypes = adapter.GetStatusTypes();

                            // created the log data for the email and text events added 
                            returnValuesTmp.AddRange(emailAdded.Select(a => new WcfEventLog
                            {
                                ActionId = (int)DranoRio.LogActions.NotificationEmailAdded,
                                EventTime = DateTime.UtcNow,
                                EmployeeId = responsibleEmployeeId,
                                AffectedEmployeeId = notification.AssociatedEmployeeId,
                                SerialNumber = notification.AssociatedDeviceSerialNumber,
                                Data = string.Format("{0}; {1}",
                                            NotificationSupport.ConvertEventToLocalizedString((NotificationEvents)a, statusTypes),
                                            groupLogData)
                            }));

                            // Removed email events get their own action id. Data has the same
                            // shape as for added ones: the localized event name, then the group
                            // text.
                            returnValuesTmp.AddRange(emailRemoved.Select(a => new WcfEventLog
                            {
                                ActionId = (int)DranoRio.LogActions.NotificationEmailRemoved,
                                EventTime = DateTime.UtcNow,
                                EmployeeId = responsibleEmployeeId,
                                AffectedEmployeeId = notification.AssociatedEmployeeId,
                                SerialNumber = notification.AssociatedDeviceSerialNumber,
                                Data = string.Format("{0}; {1}",
                                            NotificationSupport.ConvertEventToLocalizedString((NotificationEvents)a, statusTypes),
                                            groupLogData)
                            }));

                            // Text channel additions, which use the same shape as the email
                            // entries.
                            returnValuesTmp.AddRange(textAdded.Select(a => new WcfEventLog
                            {
                                ActionId = (int)DranoRio.LogActions.NotificationTextAdded,
                                EventTime = DateTime.UtcNow,
                                EmployeeId = responsibleEmployeeId,
                                AffectedEmployeeId = notification.AssociatedEmployeeId,
                                SerialNumber = notification.AssociatedDeviceSerialNumber,
                                Data = string.Format("{0}; {1}",
                                            NotificationSupport.ConvertEventToLocalizedString((NotificationEvents)a, statusTypes),
                                            groupLogData)
                            }));

                            // Text channel removals. The four AddRange calls enumerate their lists
                            // right away, so each entry's EventTime is taken as it is built.
                            returnValuesTmp.AddRange(textRemoved.Select(a => new WcfEventLog
                            {
                                ActionId = (int)DranoRio.LogActions.NotificationTextRemoved,
                                EventTime = DateTime.UtcNow,
                                EmployeeId = responsibleEmployeeId,
                                AffectedEmployeeId = notification.AssociatedEmployeeId,
                                SerialNumber = notification.AssociatedDeviceSerialNumber,
                                Data = string.Format("{0}; {1}",
                                            NotificationSupport.ConvertEventToLocalizedString((NotificationEvents)a, statusTypes),
                                            groupLogData)
                            }));
                        }

                        // Each collected entry goes through HandleEventLogEvent before Complete,
                        // so an exception from any of them skips Complete and rolls back the
                        // notification updates.
                        returnValues = returnValuesTmp.Select(e => this.HandleEventLogEvent(e)).ToList();

                        // Commits the scope only when every notification and every log entry
                        // succeeded.
                        trx.Complete();
                    }
                    catch (Exception e)
                    {
                        Log.Write(Log.Type.Error, "Failed: {0}", e);
                        // Logged and rethrown. Because Complete was never reached, disposing the
                        // scope discards the work.
                        throw;
                    }
				}
			}
			// Reached only on success, with the handled entries in the order the notifications
			// came in.
			return returnValues;
        }
	}
}
