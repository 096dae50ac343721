using AtcDataContracts;
using DranoRio;
using DranoRio.DisplayClasses;
using Microsoft.Practices.Composite.Presentation.Events;

namespace ATC_Admin.BusinessClasses
{
    // The events the admin publishes and subscribes to through AdminMediator.BoxEventAggregator.

    /// <summary>
    /// The service changed the admin parameters (banner, SMTP, service access, user fields ...).
    /// </summary>
    public class AdminParametersUpdated : CompositePresentationEvent<WcfAdminParameters>
    {
    }

    /// <summary>
    /// The serial numbers of the devices now online.
    /// </summary>
    public class BoxesOnlineUpdated : CompositePresentationEvent<string[]>
    {
    }

    /// <summary>
    /// The description typed in the report description window.
    /// </summary>
    public class CustomDescriptionUpdated : CompositePresentationEvent<string>
    {
    }

    /// <summary>
    /// A custom status was changed in the status editor.
    /// </summary>
    public class CustomStatusUpdated : CompositePresentationEvent<object>
    {
    }

    /// <summary>
    /// The service changed a device.
    /// </summary>
    public class DeviceUpdated : CompositePresentationEvent<WcfDeviceUpdateData>
    {
    }

    /// <summary>
    /// An employee's photo changed.
    /// </summary>
    public class EmployeeImageRefresh : CompositePresentationEvent<EmployeeDisplay>
    {
    }

    /// <summary>
    /// The service changed an employee.
    /// </summary>
    public class EmployeeUpdated : CompositePresentationEvent<WcfEmployee>
    {
    }

    /// <summary>
    /// The service changed a group.
    /// </summary>
    public class GroupUpdated : CompositePresentationEvent<WcfGroupUpdateData>
    {
    }

    /// <summary>
    /// The service changed a tool alias.
    /// </summary>
    public class InventoryAliasUpdated : CompositePresentationEvent<WcfToolAlias>
    {
    }

    /// <summary>
    /// The service changed tools (null: only the queued tools are applied).
    /// </summary>
    public class InventoryUpdated : CompositePresentationEvent<WcfTool[]>
    {
    }

    /// <summary>
    /// The service changed a local file server.
    /// </summary>
    public class LocalFileServerUpdated : CompositePresentationEvent<WcfLocalFileServer>
    {
    }

    /// <summary>
    /// The service changed a parent or child location.
    /// </summary>
    public class LocationUpdated : CompositePresentationEvent<WcfLocation>
    {
    }

    /// <summary>
    /// Play the sounds queued in AdminMediator.SoundQueue.
    /// </summary>
    public class MediatorPlaySound : CompositePresentationEvent<object>
    {
    }

    /// <summary>
    /// An error to show to the admin user.
    /// </summary>
    public class MediatorReportAdminError : CompositePresentationEvent<MsgResponse>
    {
    }

    /// <summary>
    /// The service reported pending system issues (AdminMediator.CurrentSystemIssues).
    /// </summary>
    public class NewSystemIssue : CompositePresentationEvent<object>
    {
    }

    /// <summary>
    /// The service changed notifications.
    /// </summary>
    public class NotificationUpdated : CompositePresentationEvent<WcfNotification[]>
    {
    }

    /// <summary>
    /// The service's preferences changed (read AdminMediator.StartupPreferences).
    /// </summary>
    public class PreferencesUpdated : CompositePresentationEvent<object>
    {
    }

    /// <summary>
    /// A profile was removed: [0] the removed profile, [1] the profile its users move to.
    /// </summary>
    public class ProfileRemoved : CompositePresentationEvent<WcfProfileData[]>
    {
    }

    /// <summary>
    /// The profile lists were rebuilt.
    /// </summary>
    public class ProfilesRefreshed : CompositePresentationEvent<object>
    {
    }

    /// <summary>
    /// The service changed profiles.
    /// </summary>
    public class ProfilesUpdated : CompositePresentationEvent<WcfProfileData[]>
    {
    }

    /// <summary>
    /// The service logged new events.
    /// </summary>
    public class ReportEventLogEvent : CompositePresentationEvent<WcfEventLog[]>
    {
    }

    /// <summary>
    /// A report was added, changed or removed.
    /// </summary>
    public class ReportUpdated : CompositePresentationEvent<WcfReportUpdatedData>
    {
    }

    /// <summary>
    /// A file requested from a device or the service is ready to pull.
    /// </summary>
    public class RequestedFileReady : CompositePresentationEvent<WcfFileTransferInfo>
    {
    }

    /// <summary>
    /// The service changed a scheduled report.
    /// </summary>
    public class ScheduledReportUpdated : CompositePresentationEvent<WcfScheduledReport>
    {
    }

    /// <summary>
    /// A call to the service failed; the connection is lost.
    /// </summary>
    public class ServiceFailure : CompositePresentationEvent<object>
    {
    }

    /// <summary>
    /// The service answered the heartbeat.
    /// </summary>
    public class ServiceHeartbeatSuccess : CompositePresentationEvent<object>
    {
    }

    /// <summary>
    /// The connection to the service was made again.
    /// </summary>
    public class ServiceReconnect : CompositePresentationEvent<object>
    {
    }

    /// <summary>
    /// The service changed a status type.
    /// </summary>
    public class StatusTypeUpdated : CompositePresentationEvent<WcfStatusType>
    {
    }

    /// <summary>
    /// The login window asks for a user to be authenticated.
    /// </summary>
    public class UserAuthenticationRequested : CompositePresentationEvent<WcfUserAuthenticationData>
    {
    }

    /// <summary>
    /// The result of an authentication request.
    /// </summary>
    public class UserAuthenticationResult : CompositePresentationEvent<UserAuthenticationResultCodes>
    {
    }

    /// <summary>
    /// A badge or tag was read by the admin's reader or typed as a scan.
    /// </summary>
    public class UserScanReceived : CompositePresentationEvent<string>
    {
    }

    /// <summary>
    /// A scan handed on to the window waiting for it (null: none).
    /// </summary>
    public class UserScanResult : CompositePresentationEvent<string>
    {
    }

    /// <summary>
    /// A view must be refreshed after an update.
    /// </summary>
    public class ViewRefreshForUpdate : CompositePresentationEvent<ViewRefreshTarget>
    {
    }

    /// <summary>
    /// The service changed a zone.
    /// </summary>
    public class ZoneUpdated : CompositePresentationEvent<WcfZone>
    {
    }
}
