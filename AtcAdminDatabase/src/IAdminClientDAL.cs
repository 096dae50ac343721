/*
 * Declares the data-access contracts for the admin side. IAdminClientDal holds read queries that
 * return contract-typed lists and objects. IReadWriteDal joins it with IReadOnlyDal and
 * IServiceReadOnlyDal and adds mutation methods, grouped by region. Many of those mutations take a
 * responsible employee id, a log statement or change symbol, and a caller-supplied current time.
 * Every interface here is IDisposable, so callers can release an instance with a using block
 * whichever interface they hold it through.
 */
using AtcDataContracts;
using AlriTra.Common;
using System;
using System.Collections.Generic;
namespace AtcAdminDatabase
{
    #region Interface

    /// <summary>
    /// Query contract for the admin client; apart from GetEventLogs, GetTools(string) and the three
    /// ROI lookups, each member takes no arguments and returns the whole set of one kind of record.
    /// </summary>
    public interface IAdminClientDal : IDisposable
    {
        List<WcfEmployee> GetEmployees();
        List<WcfEmployee> GetEmployeesNoRelationships();
        List<WcfEmployeeBoxes> GetEmployeesBoxesInSystem();
        List<WcfEmployeeGroups> GetEmployeesGroupsInSystem();
        List<WcfTool> GetTools();
        /// <summary>
        /// Overload of the parameterless GetTools; a bare null argument binds here, since the
        /// string overload is the only one that accepts an argument.
        /// </summary>
        List<WcfTool> GetTools(string serialNumber);
        List<WcfDevice> GetDevices();
        List<WcfGroup> GetGroups();
        List<WcfLocation> GetParentLocations();
        List<WcfLocation> GetChildLocations();
        List<WcfToolAlias> GetToolAliases();
        /// <summary>
        /// Both bounds are nullable, so either can be omitted by passing null; how an absent bound
        /// narrows the result is left to the implementation.
        /// </summary>
        List<WcfEventLog> GetEventLogs(DateTime? startDate, DateTime? endDate);
        /// <summary>
        /// Returns a single parameters object rather than a list; the individual values are written
        /// through the Update*Parameter methods of IReadWriteDal.
        /// </summary>
        WcfAdminParameters GetAdminParameters();
        List<WcfLocationDeviceAssociation> GetLocationDeviceAssociations();
        List<WcfLocationGroupAssociation> GetLocationGroupAssociations();
        List<WcfLocationLocationAssociation> GetLocationLocationAssociations();
        List<WcfGroupDeviceAssociation> GetGroupDeviceAssociations();
        List<WcfProfileData> GetDeviceProfiles();
        List<WcfProfileData> GetAdminProfiles();
        List<WcfNotification> GetNotifications();
        /// <summary>
        /// Three ROI lookups take a request-parameter object, an event id or a tool identifier, and
        /// each returns one WcfRoiCoordinates.
        /// </summary>
        WcfRoiCoordinates GetRoiForForensics(RoiRequestParams roi);
        WcfRoiCoordinates GetRoiFromEventId(int eventId);
        WcfRoiCoordinates GetRoiFromToolIdentifier(ToolIdentifier tool);
        List<string> GetDomainsInSystem();
        List<WcfLocalFileServer> GetLocalFileServers();
        List<WcfToolOriginalPartNumbers> GetWcfOriginalPartNumbers();
        List<WcfStatusType> GetStatusTypes();
        List<WcfReport> GetReports();
        List<WcfZone> GetZones();
        List<WcfScheduledReport> GetScheduledReports();
    }

    /// <summary>
    /// An implementer must supply every member of all four base interfaces, and a single Dispose
    /// method satisfies IDisposable for all of them.
    /// </summary>
    public interface IReadWriteDal : IReadOnlyDal, IAdminClientDal, IDisposable, IServiceReadOnlyDal
    {
        #region Database

        int VerifyDatabaseFields();

        #endregion

        #region Apply To All Parts

        /// <summary>
        /// Add takes the ApplyToAllPart entity and returns an int, update takes the WcfToolAlias
        /// contract type, and remove needs only the int alias id.
        /// </summary>
        int AddApplyToAllPart(ApplyToAllPart part);
        void UpdateApplyToAllPart(WcfToolAlias update);
        void RemoveApplyToAllPart(int aliasId);

        #endregion

        #region Tool Original Part Numbers

        bool AddToolOriginalPartNumber(ToolOriginalPartNumber part);
        void RemoveToolOriginalPartNumber(ToolOriginalPartNumber part);
        void ToolAliasRemoveAssociations(List<string> defaultPartNumbersToRemove);
        /// <summary>
        /// Unlike the removal overload, adding takes the single target partNumber together with the
        /// list of default part numbers.
        /// </summary>
        void ToolAliasAddAssociations(List<string> defaultPartNumbersToAdd, string partNumber);

        #endregion

        #region Admin Parameters

        /// <summary>
        /// Typed setters keyed by AdminDbParameterNames, paired with the Load*Parameter readers in
        /// IServiceReadOnlyDal; the int setter's counterpart there is LoadLongParameter, which
        /// returns int?.
        /// </summary>
        void UpdateTextParameter(AdminDbParameterNames adminParam, string value);
        void UpdateIntParameter(AdminDbParameterNames adminParam, int value);
        void UpdateBoolParameter(AdminDbParameterNames adminParam, bool value);

        #endregion

        #region Device (Box)

        /// <summary>
        /// zoneId is nullable, so a box can be added without a zone.
        /// </summary>
        bool AddBox(string serialNumber, string softwareVersion, int? zoneId);
        bool ActivateBox(string serialNumber, DeviceHardwareTypes hardware);
        /// <summary>
        /// UpdateBox returns a list of event logs and takes the id of the responsible employee.
        /// </summary>
        List<WcfEventLog> UpdateBox(WcfDeviceUpdateData data, int responsibleEmployeeId);
        void UpdateBoxVersion(string serialNumber, string version);

        #endregion

        #region Employees

        int AddEmployee(Employee employee);
        void UpdateEmployee(WcfEmployee employee);
        void UpdateUserAuthentication(WcfUserAuthenticationUpdate authenticationData);

        #endregion

        #region Groups

        /// <summary>
        /// Add and Update take the same permissions, device serial and location id arrays; only Add
        /// returns an int.
        /// </summary>
        int AddGroup(Group group, WcfEmployeeProfiles[] groupEmployeePermissions, string[] deviceSerialNumbers, int[] locationIds);
        void UpdateGroup(Group group, WcfEmployeeProfiles[] groupEmployeePermissions, string[] deviceSerialNumbers, int[] locationIds);
        /// <summary>
        /// The timestamp and change symbol are parameters, so the caller fixes the values that the
        /// update receives.
        /// </summary>
        List<string> UpdateDevicesToInheritOptions(WcfGroup group, int currentEmployeeId, string changeSymbol, DateTime currentTime);
        void GroupRemoveDevices(WcfGroup group);
        IEnumerable<string> GroupAddInheritingDevices(int groupId, IEnumerable<string> devices);

        #endregion

        #region Locations

        //Parent locations
        int AddParentLocation(string location, bool workOrderEntryEnabled, WcfLocation[] children, string[] boxes, int[] groups, int? zoneId);
        /// <summary>
        /// The update forms take the existing id and a deactivated flag on top of the add
        /// arguments; parent locations take children as an array, and child locations take parents
        /// as a List.
        /// </summary>
        void UpdateParentLocation(int parentId, string location, bool deactivated, bool workOrderEntryEnabled, WcfLocation[] children, string[] boxes, int[] groups, int? zoneId);

        //Child locations
        int AddChildLocation(string location, bool workOrderEntryEnabled, List<WcfLocation> parents, int? zoneId);
        void UpdateChildLocation(int childId, string location, bool deactivated, bool workOrderEntryEnabled, List<WcfLocation> parents, int? zoneId);

        #endregion

        #region Tool Inventory (setup only, no transfer, issue, or drops)

        int InventorySkeletonAdd(WcfTool inventory);
        bool AddTools(IEnumerable<WcfTool> tools);
        WcfTool UpdateTool(WcfTool tool);
        void ToolImageUpdatedClear(List<Tool> tools);
        void DeactivateTools(List<Tool> tools, string serialNumber);
        void ToolPocketSwap(int toolIdA, int toolIdB, string serialNumber);
        void InventoryRestoreDefaults(string serialNumber, DateTime currentTime, string changeSymbol, int responsibleEmployeeId);

        #endregion

        #region Notifications

        void NotificationsUpdate(WcfNotification notification, List<int> emailAdding, List<int> emailRemoving, List<int> textAdding, List<int> textRemoving);

        #endregion

        #region Issued Tools

        /// <summary>
        /// Both the add and the remove return int?, so callers have to test HasValue before using
        /// the result.
        /// </summary>
        int? AddIssuedTool(IssuedTool tool);
        bool AddIssuedTools(List<IssuedTool> tools);
        /// <summary>
        /// The three transfers cover a whole box, all of an employee's tools, or a single tool;
        /// they return int ids, ToolIdentifier values and nothing, respectively.
        /// </summary>
        List<int> ToolTransferWholeBox(int oldEmployeeId, int newEmployeeId, int responsibleEmployeeId, string serialNumber,
            string logStatement, DateTime currentTime);
        List<ToolIdentifier> ToolTransferAllEmployeeTools(int oldEmployeeId, int newEmployeeId, int responsibleEmployeeId,
            string logStatement, DateTime currentTime);
        void ToolTransferSingleTool(int toolId, int oldEmployeeId, int newEmployeeId, int responsibleEmployeeId, string serialNumber,
            string logStatement, DateTime currentTime);
        void UpdateIssuedTool(IssuedTool tool);
        int? RemoveIssuedTool(string serialNumber, int toolId);
        void IssuedToolsSetPastDueSent(List<IssuedTool> issuedTools);

        #endregion

        #region Event Logs

        int SaveLogEvent(WcfEventLog wcfLog);

        #endregion

        #region Service Things

        /// <summary>
        /// Members that queue pending updates for devices, and members that return the serial
        /// numbers of the matching devices.
        /// </summary>
        bool AddPendingUpdates(List<PendingUpdate> updates);
        void RemovePendingUpdateForBox(PendingUpdate update);
        void AddPendingUpdateAllToolsWithDefaultPartNumber(string defaultPartNumber);
        List<string> GetSerialNumbersForDefaultPartNumber(string defaultPartNumber);
        void AddPendingBoxUpdateToAllActiveDevices();
        List<string> AddPendingBoxUpdateForDevicesAssociatedWithLFS(WcfLocalFileServer lfs);
        List<string> GetSerialNumbersForActiveDevices();
        List<string> GetSerialNumbersForAccessibleDevices(int employeeId);
        void AddPendingEmployeeUpdateToAllActiveDevices(int employeeId);
        void AddPendingEmployeeUpdateToAccessibleDevices(int employeeId);
        void AddPendingUpdateAllToolsInDrawer(string serialNumber, int drawer);
        void AddPendingUpdateAllToolsInDevice(string serialNumber);
        List<WcfTool> RemoveOrphanedOverdueToolStatuses();

        #endregion

        #region Status Updates

        /// <summary>
        /// Takes a status change and returns a WcfToolStatusChange.
        /// </summary>
        WcfToolStatusChange InventoryStatusUpdateFromDevice(WcfToolStatusChange change);
        bool InventoryStatusSyncWithService(string serialNumber, List<WcfTool> toolsToSynchronize);
        /// <summary>
        /// Takes the hardware type, status id, responsible employee and time, and returns the
        /// affected tools as WcfTool values.
        /// </summary>
        List<WcfTool> ClearStatusesFromHardwareType(DeviceHardwareTypes type, int statusId, int responsibleEmployeeId,
            DateTime currentTime);

        #endregion

        #region Local File Servers

        void RemoveLocalFileServer(int lfsId);
        int AddLocalFileServer(WcfLocalFileServer lfs);
        void UpdateLocalFileServer(WcfLocalFileServer lfs);

        #endregion

        #region Profiles

        int UpdateProfile(WcfProfileData profile);
        /// <summary>
        /// Admin profile migration returns int ids, while device profile migration returns event
        /// logs; both take the same five arguments.
        /// </summary>
        List<int> MigrateAdminProfile(int oldProfileId, int newProfileId, int responsibleEmployeeId, string logStatement, DateTime currentTime);
        List<WcfEventLog> MigrateDeviceProfile(int oldProfileId, int newProfileId, int responsibleEmployeeId, string logStatement, DateTime currentTime);

        #endregion

        #region Status Types

        void StatusTypeUpdate(WcfStatusType update);

        #endregion

        #region ROI

        void UpdateRoiCoordinates(List<WcfTool> wcfTools, string serialNumber, int drawer);

        #endregion

        #region Reports

        int AddCustomReport(WcfReport report);
        /// <summary>
        /// respEmpId is nullable here, unlike the responsible employee id parameters elsewhere in
        /// this interface.
        /// </summary>
        List<WcfEventLog> RemoveCustomReport(int id, int? respEmpId);
        WcfScheduledReport UpdateScheduledReport(WcfScheduledReport report);
        List<int> DeleteScheduledReportsForEmployee(int employeeId);
        List<int> DeleteScheduledReportsForGroup(int groupId);

        #endregion

        #region Zones

        WcfZone UpdateZone(WcfZone update);

        #endregion
    }

    /// <summary>
    /// Mutable struct with public fields; default(SystemUpdateData) leaves Version and Path null
    /// and CurrentEmployeeId at 0.
    /// </summary>
    public struct SystemUpdateData
    {
        public string Version;
        public string Path;
        public int CurrentEmployeeId;
    }
    public struct SystemUploadData
    {
        public string Path;
        public int CurrentEmployeeId;
    }
    public struct SystemStreamUploadData
    {
        /// <summary>
        /// Copying the struct copies only the Stream reference, so every copy reads from and
        /// advances the same stream.
        /// </summary>
        public System.IO.Stream StreamData;
        public int CurrentEmployeeId;
    }
    #endregion
}
