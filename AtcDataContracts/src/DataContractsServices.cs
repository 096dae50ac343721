/*
 * Declares the WCF contracts between the service and its two kinds of client, admin consoles and
 * devices, with a legacy device contract set alongside the current one. A contract that names a
 * CallbackContract is duplex: the client must connect over a session-capable binding and supply an
 * object that implements the matching callback interface, and the service calls it on that
 * channel. Operations marked with FaultContract can return a typed AtcFault. Bulk files and
 * database extracts travel through separate streaming contracts that have no callbacks.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.IO;

namespace AtcDataContracts
{
    /// <summary>
    /// Admins and boxes each have a plain connect and a versioned connect, and the versioned forms
    /// send the client's version string along with its id.
    /// </summary>
    [ServiceContract(CallbackContract = typeof(IAtcSystemServiceCallback))]
    public interface IAtcSystemService
    {
        [OperationContract]
        WcfPreferences AdminConnect(string adminId);

        [OperationContract]
        WcfPreferences AdminConnectWithVersion(string adminId, string versionNumber);
        
        [OperationContract]
        void AdminDisconnect(string adminId);
        
        [OperationContract]
        void BoxConnect(string boxId);
        
        [OperationContract]
        void BoxConnectWithVersion(string serialNumber, string versionNumber);
    }

    /// <summary>
    /// Declares no operations, so nothing can flow back through the duplex channel that
    /// IAtcSystemService requires.
    /// </summary>
    public interface IAtcSystemServiceCallback
    {
    }

    /// <summary>
    /// Where an operation declares FaultContract(typeof(AtcFault)), the client can catch the error
    /// as FaultException&lt;AtcFault&gt;. AdminConnectWithVersion, AdminDisconnect,
    /// CheckHeartBeatWithId and AssimilateBox declare no fault type.
    /// </summary>
    [ServiceContract(CallbackContract = typeof(IAdminClientServiceCallback))]
    public interface IAdminClientService
    {
        [OperationContract]
        WcfPreferences AdminConnectWithVersion(string adminId, string versionNumber);

        [OperationContract]
        void AdminDisconnect(string adminId);

        [OperationContract]
        void CheckHeartBeatWithId(string adminId);

        [OperationContract]
        [FaultContract(typeof(AtcFault))]
        List<WcfFileTransferInfo> GetAdminFileList();

        /// <summary>
        /// Only toolId is nullable, so the call can be made without naming a single tool.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(AtcFault))]
        void TransferTools(int sourceEmployeeId, int destinationEmployeeId, string serialNumber, int? toolId, int currentEmployeeId);
        [OperationContract]
        [FaultContract(typeof(AtcFault))]
        bool UpdateBox(WcfDeviceUpdateData data, int currentEmployeeId);
        [OperationContract]
        [FaultContract(typeof(AtcFault))]
        int UpdateGroup(WcfGroupUpdateData data);
        [OperationContract]
        [FaultContract(typeof(AtcFault))]
        void RefreshToolsInBox(string serialNumber);
        /// <summary>
        /// Ordinary outcomes come back as a UserAuthenticationResultCodes value, so a caller must
        /// compare against the aliases' shared numbers, and AtcFault is still declared.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(AtcFault))]
        UserAuthenticationResultCodes AuthenticateUser(WcfUserAuthenticationData data);
        [OperationContract]
        [FaultContract(typeof(AtcFault))]
        string RequestZippedFileFromBox(WcfFileTransferInfo fileInfo);
        [OperationContract]
        [FaultContract(typeof(AtcFault))]
        WcfToolAlias RequestUpdateToolAlias(WcfToolAlias newAlias, int currentEmployeeId);
        [OperationContract]
        [FaultContract(typeof(AtcFault))]
        WcfTool UpdateTool(WcfTool wcfTool, int currentEmployeeId);
        [OperationContract]
        [FaultContract(typeof(AtcFault))]
        int UpdateEmployee(WcfEmployee employee, int currentEmployeeId, bool photoChanged);
        [OperationContract]
        [FaultContract(typeof(AtcFault))]
        void RemoveServiceAccessLock(string serialNumber, int currentEmployeeId);
        [OperationContract]
        [FaultContract(typeof(AtcFault))]
        int LocalFileServerUpdate(WcfLocalFileServer lfs, int responsibleEmpId);
        [OperationContract]
        NewBoxData AssimilateBox(string computerName, int port, int language, int currentEmployeeId);
        [OperationContract]
        [FaultContract(typeof(AtcFault))]
        int UpdateLocation(WcfLocation location);
        [OperationContract]
        [FaultContract(typeof(AtcFault))]
        WcfProfileData[] ProfilesUpdate(WcfProfileData[] profileData, int responsibleEmployeeId);
        /// <summary>
        /// Takes the profile to remove and a second profile to migrate to, the same pair that the
        /// OnProfileRemoved callback carries.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(AtcFault))]
        void ProfileRemove(WcfProfileData profileToRemove, WcfProfileData profileToMigrateTo, int currentEmployeeId);
        [OperationContract]
        [FaultContract(typeof(AtcFault))]
        bool UpdateAdminParameters(WcfAdminParameters parameters);
        [OperationContract]
        [FaultContract(typeof(AtcFault))]
        void NotificationUpdate(WcfNotification[] notifications, int responsibleEmployeeId);
        [OperationContract]
        [FaultContract(typeof(AtcFault))]
        void InventoryRestoreDefaults(string serialNumber, int respEmpId);
        [OperationContract]
        [FaultContract(typeof(AtcFault))]
        WcfStatusType StatusTypeUpdate(WcfStatusType update, int responsibleEmployeeId);
        [OperationContract]
        [FaultContract(typeof(AtcFault))]
        List<WcfReport> GetReports();
        [OperationContract]
        [FaultContract(typeof(AtcFault))]
        int AddCustomReport(WcfReport report, int responsibleEmployeeId);
        [OperationContract]
        [FaultContract(typeof(AtcFault))]
        void RemoveCustomReport(int id, int responsibleEmployeeId);
        [OperationContract]
        [FaultContract(typeof(AtcFault))]
        WcfZone ZoneUpdate(WcfZone update, int responsibleEmployeeId);
        [OperationContract]
        [FaultContract(typeof(AtcFault))]
        WcfScheduledReport ScheduledReportUpdate(WcfScheduledReport update, int responsibleEmployeeId);
    }

    /// <summary>
    /// Every callback here is one-way, so the service gets no reply, return value or fault back
    /// from the console. Several callbacks carry the same data types as the update operations
    /// above, for example WcfGroupUpdateData in both UpdateGroup and OnGroupUpdated.
    /// </summary>
    public interface IAdminClientServiceCallback
    {
        [OperationContract(IsOneWay = true)]
        void OnBoxesOnlineUpdate(string[] boxes);
        [OperationContract(IsOneWay = true)]
        void OnEventLogUpdated(WcfEventLog[] logs);
        [OperationContract(IsOneWay = true)]
        void OnPreferencesUpdated(WcfPreferences data);
        [OperationContract(IsOneWay = true)]
        void OnPendingSystemIssues(SystemIssues[] issues);
        [OperationContract(IsOneWay = true)]
        void OnRequestedFileReady(WcfFileTransferInfo info);
        [OperationContract(IsOneWay = true)]
        void OnParentLocationUpdated(WcfLocation location);
        [OperationContract(IsOneWay = true)]
        void OnChildLocationUpdated(WcfLocation location);
        [OperationContract(IsOneWay = true)]
        void OnGroupUpdated(WcfGroupUpdateData group);
        [OperationContract(IsOneWay = true)]
        void OnDeviceUpdated(WcfDeviceUpdateData device);
        [OperationContract(IsOneWay = true)]
        void OnEmployeeUpdated(WcfEmployee employee);
        [OperationContract(IsOneWay = true)]
        void OnToolAliasUpdated(WcfToolAlias toolAlias);
        [OperationContract(IsOneWay = true)]
        void OnToolUpdated(WcfTool[] data);
        [OperationContract(IsOneWay = true)]
        void OnLocalFileServerUpdated(WcfLocalFileServer lfs);
        [OperationContract(IsOneWay = true)]
        void OnProfilesUpdated(WcfProfileData[] data);
        [OperationContract(IsOneWay = true)]
        void OnProfileRemoved(WcfProfileData profileToRemove, WcfProfileData profileToMigrateTo);
        [OperationContract(IsOneWay = true)]
        void OnAdminParametersUpdated(WcfAdminParameters data);
        [OperationContract(IsOneWay = true)]
        void OnNotificationUpdated(WcfNotification[] data);
        [OperationContract(IsOneWay = true)]
        void OnStatusTypeUpdated(WcfStatusType update);
        [OperationContract(IsOneWay = true)]
        void OnReportUpdated(WcfReportUpdatedData data);
        [OperationContract(IsOneWay = true)]
        void OnZoneUpdated(WcfZone update);
        [OperationContract(IsOneWay = true)]
        void OnScheduledReportUpdated(WcfScheduledReport data);
    }

    /// <summary>
    /// JoinService takes a credential type number and two credential strings in addition to the
    /// device's serial and version. DeviceConnect takes only the serial and version, and both
    /// return DeviceConnectionInfo.
    /// </summary>
    [ServiceContract(CallbackContract = typeof(IDeviceServiceCallback))]
    public interface IDeviceService
    {
        [OperationContract]
        DeviceConnectionInfo DeviceConnect(string serialNumber, string versionNumber);
        [OperationContract]
        [FaultContract(typeof(AtcFault))]
        DeviceConnectionInfo JoinService(string serialNumber, string versionNumber, int credentialType, string credential1, string credential2);
        [OperationContract]
        [FaultContract(typeof(AtcFault))]
        WcfRemap[] UpdateInventoryStorage(WcfTool[] newInventory, int drawer, int employeeId);
        /// <summary>
        /// DeviceDisconnect and DeviceHeartBeat take no serial number, unlike the legacy
        /// BoxDisconnect and BoxCheckHeartBeatAndTime, so their arguments carry nothing that names
        /// the device.
        /// </summary>
        [OperationContract]
        void DeviceDisconnect();
        [OperationContract]
        string DeviceHeartBeat();
        [OperationContract]
        void ReportEvent(WcfEventLog logData);
        [OperationContract]
        WcfFileTransferInfo[] GetDeviceSystemFileList();
    }

    /// <summary>
    /// None of these callbacks is one-way, so each call from the service waits for the device to
    /// reply, and an exception thrown on the device returns to the service as a fault.
    /// </summary>
    public interface IDeviceServiceCallback
    {
        /// <summary>
        /// startTime and endTime are nullable, so a request can leave either end of the time range
        /// unset.
        /// </summary>
        [OperationContract]
        void RequestFile(int fileType, int[] fileIndeces, string trackingTicket, DateTime? startTime, DateTime? endTime, bool downloadFromService);
        [OperationContract]
        void UpdateEmployee(WcfDeviceEmployee employee);
        [OperationContract]
        void UpdateBox(UpdateBoxData data);
        [OperationContract]
        void UpdateTool(WcfTool wcfTool);
        [OperationContract]
        void RemoveServiceLockout();
    }

    /// <summary>
    /// Older device contract. Its callback mixes two one-way file operations with request-reply
    /// updates that mirror those of IDeviceServiceCallback under OnBox names.
    /// </summary>
    [ServiceContract(CallbackContract = typeof(ILegacyDeviceServiceCallback))]
    public interface ILegacyDeviceService
    {
        // BOX-STUFF

        [OperationContract]
        string BoxConnectWithVersionReturn(string serialNumber, string versionNumber);

        [OperationContract]
        void BoxDisconnect(string boxId);

        [OperationContract]
        WcfHeartBeatData BoxCheckHeartBeatAndTime(string serialNumber);

        [OperationContract]
        List<WcfFileTransferInfo> GetBoxFileList();

        [OperationContract]
        void ReportEventLogEvent(WcfEventLog logData);

        [OperationContract]
        int RequestStreamingPort();

        // update the tools in a box to the Admin's preference
        [OperationContract]
        void UpdateToolsForDrawer(int drawer, string boxSerialNumber, int? employeeId, WcfTool[] newToolList);

        [OperationContract]
        WcfToolStatusChange ReportInventoryStatusChange(WcfToolStatusChange change);

        [OperationContract]
        int? UpdateColorTag(WcfColorTagUpdate data);
    }

    /// <summary>
    /// UploadZippedFile and DownloadZippedFileFromBox are one-way, so the service's call returns
    /// once the message is sent. The remaining callbacks wait for the device's reply, as in
    /// IDeviceServiceCallback.
    /// </summary>
    public interface ILegacyDeviceServiceCallback
    {
        [OperationContract(IsOneWay = true)]
        void UploadZippedFile(string filename);
        [OperationContract(IsOneWay = true)]
        void DownloadZippedFileFromBox(WcfFileTransferInfo fileInfo, string destinationFilename);
        [OperationContract]
        void UpdateEmployeeOnBox(WcfDeviceEmployee wcfEmployee);
        [OperationContract]
        void UpdateBoxOnBox(UpdateBoxData data);
        [OperationContract]
        void UpdateToolOnBox(WcfTool wcfTool);
        [OperationContract]
        void RemoveServiceLockout();
    }

    /// <summary>
    /// Each operation that returns a Stream hands the receiver a stream to read to its end.
    /// PushFile takes a Stream as its only parameter, which streamed WCF transfer requires when the
    /// message body is a stream, so any file details have to travel inside the stream or in
    /// headers.
    /// </summary>
    [ServiceContract]
    public interface IAdminClientStreamService
    {
        [OperationContract]
        Stream DownloadAdminUpdate();

        [OperationContract]
        Stream PullFile(WcfFileTransferInfo info);

        [OperationContract]
        bool PushFile(Stream data);

        /// <summary>
        /// Answers a DbStreamRequest with raw bytes rather than typed objects, so the receiver must
        /// know the layout it asked for.
        /// </summary>
        [OperationContract]
        Stream DbStream(DbStreamRequest data);
    }

    /// <summary>
    /// Holds only DownloadAdminUpdate, with the same signature it has on IAdminClientStreamService.
    /// </summary>
    [ServiceContract]
    public interface IAtcStreamService
    {
        [OperationContract]
        Stream DownloadAdminUpdate();
    }

    /// <summary>
    /// Device-side counterpart of IAdminClientStreamService. DownloadBoxUpdate takes the place of
    /// the admin update, and here PullFile and PushFile declare AtcFault.
    /// </summary>
    [ServiceContract]
    public interface ILegacyDeviceStreamService
    {
        [OperationContract]
        Stream DownloadBoxUpdate();
        [OperationContract]
        [FaultContract(typeof(AtcFault))]
        Stream PullFile(WcfFileTransferInfo info);
        [OperationContract]
        [FaultContract(typeof(AtcFault))]
        bool PushFile(Stream data);
    }
}
