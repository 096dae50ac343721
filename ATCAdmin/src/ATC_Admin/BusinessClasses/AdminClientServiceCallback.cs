/*
 * Relays each push notification from the system service into the admin client's event aggregator,
 * so view models subscribe to typed events rather than to the WCF channel. Each callback method
 * takes the service payload, sometimes logs it, and publishes it unchanged through
 * mMediator.BoxEventAggregator. A few callbacks also update state on the mediator before they
 * publish. The mediator passed to the constructor is the only state the class holds.
 */
using AtcDataContracts;
using AlriTra.Common;
using System.Linq;
using System.ServiceModel;
using Log = AlriTra.Common.Log;

namespace ATC_Admin.BusinessClasses
{
	/// <summary>
	/// With UseSynchronizationContext off, WCF does not post these callbacks to the UI thread, so
	/// each Publish runs on the WCF thread that delivered the message.
	/// </summary>
	[CallbackBehavior(UseSynchronizationContext = false)]
	public class AdminClientServiceCallback : IAdminClientServiceCallback
	{
		/// <summary>
		/// Supplies the event aggregator, preferences, system issue list and current employee that
		/// the callbacks read or write.
		/// </summary>
		private readonly AdminMediator mMediator;

		public AdminClientServiceCallback(AdminMediator mediator)
		{
			mMediator = mediator;
		}

		public void OnToolUpdated(WcfTool[] data)
		{

			mMediator.BoxEventAggregator.GetEvent<InventoryUpdated>().Publish(data);
		}

		public void OnNotificationUpdated(WcfNotification[] data)
		{
			mMediator.BoxEventAggregator.GetEvent<NotificationUpdated>().Publish(data);
		}

		public void OnDeviceUpdated(WcfDeviceUpdateData device)
		{
			Log.Write("Got OnBoxUpdated event from the system service for device {0}.", device.Device.SerialNumber);
			mMediator.BoxEventAggregator.GetEvent<DeviceUpdated>().Publish(device);
		}

		public void OnEmployeeUpdated(WcfEmployee employee)
		{
			Log.Write("Got OnEmployeeUpdated event from the system service for {0}.", employee.EmployeeId);
			mMediator.BoxEventAggregator.GetEvent<EmployeeUpdated>().Publish(employee);
		}

		public void OnGroupUpdated(WcfGroupUpdateData group)
		{
			Log.Write("Got OnGroupUpdated event from the system service for {0}.", group.Group.Id);
			mMediator.BoxEventAggregator.GetEvent<GroupUpdated>().Publish(group);
		}

		public void OnParentLocationUpdated(WcfLocation location)
		{
			Log.Write("Got OnParentLocationUpdated event from the system service for {0}.", location.Name);
			mMediator.BoxEventAggregator.GetEvent<LocationUpdated>().Publish(location);
		}

		/// <summary>
		/// Parent and child location changes both publish LocationUpdated with the same payload
		/// type, so subscribers cannot tell which callback fired.
		/// </summary>
		public void OnChildLocationUpdated(WcfLocation location)
		{
			Log.Write("Got OnChildLocationUpdated event from the system service for {0}.", location.Name);
			mMediator.BoxEventAggregator.GetEvent<LocationUpdated>().Publish(location);
		}

		public void OnBoxesOnlineUpdate(string[] boxes)
		{
			Log.Write("Got OnBoxesOnlineUpdate event from the system service. There are now {0} boxes online.", boxes.Count());
			mMediator.BoxEventAggregator.GetEvent<BoxesOnlineUpdated>().Publish(boxes);
		}

		public void OnEventLogUpdated(WcfEventLog[] eventLogs)
		{
			mMediator.BoxEventAggregator.GetEvent<ReportEventLogEvent>().Publish(eventLogs);
		}

		public void OnPreferencesUpdated(WcfPreferences data)
		{
			// Preferences are loaded into StartupPreferences before publishing, so subscribers
			// that read the mediator on PreferencesUpdated see the new values; the published
			// payload is an empty object.
			mMediator.StartupPreferences.LoadFromWcfPreferences(data, null, null);
			Log.Write("Got OnPreferencesUpdated event from the system service.");
			mMediator.BoxEventAggregator.GetEvent<PreferencesUpdated>().Publish(new object());
		}

		public void OnPendingSystemIssues(SystemIssues[] issues)
		{
			// The stored list is replaced on every call. NewSystemIssue is published only when the
			// current employee's Id is not -1, while the list update and the log entry happen
			// regardless.
			mMediator.CurrentSystemIssues = issues.ToList();
			if (mMediator.EmployeeCurrent.EmployeeCurrent.Id != -1)
			{
				mMediator.BoxEventAggregator.GetEvent<NewSystemIssue>().Publish(new object());
			}
			Log.Write("Got OnPendingSystemIssues event from the system service.");
		}

		public void OnAdminParametersUpdated(WcfAdminParameters data)
		{
			// Only this callback checks its argument; a null payload is logged and nothing is
			// published.
			if (data == null)
			{
				Log.Write("Null args");
				return;
			}

			mMediator.BoxEventAggregator.GetEvent<AdminParametersUpdated>().Publish(data);
		}

		public void OnRequestedFileReady(WcfFileTransferInfo info)
		{
			mMediator.BoxEventAggregator.GetEvent<RequestedFileReady>().Publish(info);
		}

		public void OnToolAliasUpdated(WcfToolAlias toolAlias)
		{
			mMediator.BoxEventAggregator.GetEvent<InventoryAliasUpdated>().Publish(toolAlias);
		}

		public void OnLocalFileServerUpdated(WcfLocalFileServer lfs)
		{
			mMediator.BoxEventAggregator.GetEvent<LocalFileServerUpdated>().Publish(lfs);
		}

		public void OnProfilesUpdated(WcfProfileData[] profiles)
		{
			mMediator.BoxEventAggregator.GetEvent<ProfilesUpdated>().Publish(profiles);
		}

		public void OnProfileRemoved(WcfProfileData profileToRemove, WcfProfileData profileToMigrateTo)
		{
			// The two profiles travel as one array, with profileToRemove at index 0 and
			// profileToMigrateTo at index 1, so subscribers must read them in that order.
			mMediator.BoxEventAggregator.GetEvent<ProfileRemoved>().Publish(new WcfProfileData[] { profileToRemove, profileToMigrateTo });
		}

		public void OnStatusTypeUpdated(WcfStatusType update)
		{
			mMediator.BoxEventAggregator.GetEvent<StatusTypeUpdated>().Publish(update);
		}

		public void OnReportUpdated(WcfReportUpdatedData data)
		{
			mMediator.BoxEventAggregator.GetEvent<ReportUpdated>().Publish(data);
		}

		public void OnZoneUpdated(WcfZone update)
		{
			mMediator.BoxEventAggregator.GetEvent<ZoneUpdated>().Publish(update);
		}

		public void OnScheduledReportUpdated(WcfScheduledReport update)
		{
			mMediator.BoxEventAggregator.GetEvent<ScheduledReportUpdated>().Publish(update);
		}
	} // end class definition
} // end namespace definition
