/*
 * Declares the read-only query contract that IReadWriteDal inherits. It covers part aliases, admin
 * parameters, boxes, employees, groups, locations, tools, issued tools, event logs, profiles,
 * zones and report data. Several set queries return IQueryable, which defers execution to the
 * caller; the rest return materialised lists, single entities, or nullable scalars. The report
 * methods all take a WcfScheduledReport, and some also take a scheduledTime.
 */
using AtcDataContracts;
using AlriTra.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using DranoRio;
using DranoRio.Reports;

namespace AtcAdminDatabase
{
    public interface IServiceReadOnlyDal : IDisposable
    {
        /// <summary>
        /// Part-number lookups come in pairs: a single object by one key, and a list by another or
        /// for the whole table.
        /// </summary>
        ApplyToAllPart GetApplyToAllPartByPartNumber(string partNumber);
        List<ApplyToAllPart> GetApplyToAllParts();
        List<ToolOriginalPartNumber> GetToolOriginalPartNumbersByPartNumber(string partNumber);
        ToolOriginalPartNumber GetToolOriginalPartNumberByOriginalPartNumber(string originalPartNumber);
        List<ToolOriginalPartNumber> GetToolOriginalPartNumbers();
        WcfToolAlias GetAliasFromOriginalPartNumber(string originalPartNumber);
        UserDefinedFieldTitles GetUserDefinedFieldTitles();
        /// <summary>
        /// The text reader returns string, which is a reference type and can be null; the other
        /// readers return nullable values, so an absent parameter is representable in each case.
        /// </summary>
        string LoadTextParameter(AdminDbParameterNames adminParam);
        int? LoadLongParameter(AdminDbParameterNames adminParam);
        bool? LoadBooleanParameter(AdminDbParameterNames adminParam);
        DateTime? LoadDateTimeParameter(AdminDbParameterNames paramName);
        bool DoesBoxesTableExist();
        WcfDevice DeviceGet(string serialNumber);
        /// <summary>
        /// IQueryable results may run their query only when enumerated, possibly after this call
        /// has returned, so enumerate them before disposing the DAL.
        /// </summary>
        IQueryable<Box> GetBoxesInSystem();
        List<Box> GetBoxesInSystemNoLinks();
        List<Box> GetBoxesInSystemWithIssuedTools();
        Box DeviceWithGroupsLocationsConfig(string serialNumber);
        Box GetBoxBySerialNumber(string serialNumber);
        Box GetBoxBySerialNumberNoRelationships(string serialNumber);
        /// <summary>
        /// Boxes are addressed by a string serial number or a string box id;
        /// GetSerialNumberForBoxId converts from the second key to the first.
        /// </summary>
        Box GetBoxByBoxIdNoRelationships(string boxId);
        string GetSerialNumberForBoxId(string boxId);
        string GetBoxNameFromSerialNumber(string serialNumber);
        string GetBoxComputerNameFromSerialNumber(string serialNumber);
        /// <summary>
        /// Returns a plain int, so this contract has no null to signal a missing port.
        /// </summary>
        int GetBoxPortFromSerialNumber(string serialNumber);
        bool IsBoxInSystem(string serialNumber);
        bool IsSerialNumberActiveDevice(string serialNumber);
        bool IsBoxIdActiveDevice(string boxId);
        bool IsBoxIdInSystem(string boxId);
        bool GetAreAnyDevicesVersion3b();
        IQueryable<Employee> GetEmployeesInSystem();
        /// <summary>
        /// The dictionary is keyed by int; building it lets callers look up names without a query
        /// per id.
        /// </summary>
        Dictionary<int, string> EmployeeNameDictionaryGet();
        List<WcfEmployee> EmployeesWithEmailOrTextGet();
        /// <summary>
        /// The name is negated, so true means the employee's information is not unique.
        /// </summary>
        bool IsEmployeeInfoNotUnique(WcfEmployee employee);
        Employee GetEmployeeByEmployeeNumber(string employeeNumber);
        Employee GetEmployeeByUserNameWithAdminProfile(string userName);
        Employee GetEmployeeByBadgeWithAdminProfile(string badge);
        Employee GetEmployeeByEmployeeId(int employeeId);
        Employee GetEmployeeByEmployeeIdForDevice(int employeeId, bool includeIssuedToolInfo);
        List<WcfEmployee> GetEmployeesWithIssuedTools();
        List<Employee> EmployeesWithFullBoxAccess();
        List<Employees_Boxes> EmployeesWithDeviceProfile(string serialNumber);
        int GetCountOfSuperusers();
        bool IsEmployeeInSystem(int employeeId);
        bool IsEmployeeNumberInSystem(string employeeNumber);
        bool IsEmployeeIdActive(int employeeId);
        bool IsEmployeeNumberActive(string employeeNumber);
        /// <summary>
        /// Returns a non-nullable int; calling IsEmployeeNumberInSystem first lets a caller
        /// distinguish a missing employee.
        /// </summary>
        int GetEmployeeIdByEmployeeNumber(string employeeNumber);
        List<WcfEmployeeBoxes> EmployeesDevicesWithViewingPermissionGet();
        List<WcfEmployeeBoxes> EmployeesDevicesForNotificationsGet();
        List<int> EmployeesWithToolsIssuedFromToolboxes();
        IQueryable<Group> GetGroupsInSystem();
        List<Group> GetGroupsForBox(string serialNumber);
        Group GetGroupFromGroupId(int groupId);
        WcfGroup GroupGetNoRelationships(int groupId);
        bool IsGroupInSystem(int groupId);
        bool IsGroupNameInSystem(string groupName);
        IQueryable<ParentLocation> GetParentWorkLocationsInSystem();
        ParentLocation GetParentLocationFromId(int locationId);
        bool IsParentLocationInSystem(int locationId);
        IQueryable<ChildLocation> GetChildWorkLocationsInSystem();
        ChildLocation GetChildLocationFromId(int locationId);
        bool IsChildLocationInSystem(int locationId);
        /// <summary>
        /// Maps a string key to a ToolIdentifier for one box's serial number.
        /// </summary>
        Dictionary<string, ToolIdentifier> GetToolsWithTags(string serialNumber);
        List<int> GetToolsOutsideDeviceWithColorTags(string serialNumber);
        List<Tool> GetToolsInBox(string serialNumber);
        List<Tool> GetToolsInDrawer(string serialNumber, int drawer);
        /// <summary>
        /// GetTool and GetToolNoIncludes share the same composite key of tool id plus box serial
        /// number.
        /// </summary>
        Tool GetTool(int toolId, string serialNumber);
        Tool GetToolNoIncludes(int toolId, string serialNumber);
        Tool GetToolByColorTag(int colorTag);
        List<Tool> GetToolsByDefaultPartNumber(string partNumber);
        ToolIdentifier InventoryIdGetByTag(string tag);
        /// <summary>
        /// includeDeactivate chooses whether deactivated tools are returned as well.
        /// </summary>
        List<Tool> GetToolsByDisplayedPartNumber(string partNumber, bool includeDeactivate);
        List<Tool> GetToolsWithImages();
        bool IsToolInSystem(string serialNumber, int toolId);
        int GetHighestActiveDrawerNum(string serialNumber);
        List<int> GetDrawersWithActiveNullDefaultPartNumbers(string serialNumber);
        WcfNotification NotificationGet(WcfNotification notification);
        /// <summary>
        /// The overload that takes serialNumber limits the system-wide issued-tool list to a single
        /// box.
        /// </summary>
        List<IssuedTool> GetIssuedToolsInSystem();
        List<IssuedTool> IssuedToolsPastDueUnsentGet(DateTime overdueDate);
        List<IssuedTool> IssuedInventoryInDrawerGet(string serialNumber, int drawer);
        List<IssuedTool> GetIssuedToolsForEmployeeId(int employeeId);
        List<IssuedTool> GetIssuedToolsInSystem(string serialNumber);
        IssuedTool GetIssuedTool(int toolID, string serialNumber);
        int IssuedToolCountFromCameraSystemForEmployee(int empId);
        /// <summary>
        /// Event logs can be read by an int id range or by a date range, each with an int[] filter;
        /// GetMaxEventLogId gives the current top of the id range.
        /// </summary>
        List<EventLog> GetEventLogRange(int from, int to, int[] filter);
        int GetMaxEventLogId();
        List<EventLog> GetEventLogRangeByDates(DateTime fromTime, DateTime toTime, int[] filter);
        List<CombinedMaintenance> GetAllOverdueMaintenanceDates();
        List<PendingUpdate> GetPendingUpdatesForBox(string serialNumber);
        List<ToolStatus> GetToolStatusesForBox(string serialNumber);
        List<ToolStatus> GetToolStatuses();
        string GetToolStatusName(int statusId);
        bool DoesAnyBoxProfileNotAllowMultipleBoxIssuedTools();
        bool VerifyBoxProfileExists(string profileName);
        bool VerifyAdminProfileExists(string profileName);
        BoxProfile GetBoxProfileByProfileId(int profileId);
        BoxProfile GetBoxProfileByName(string name);
        /// <summary>
        /// The ProfileTypes argument selects which kind of profile the id refers to.
        /// </summary>
        WcfProfileData GetProfileByProfileId(int profileId, ProfileTypes type);
        AdminProfile GetAdminProfileByProfileId(int profileId);
        AdminProfile GetAdminProfileByName(string name);
        List<WcfEmployeeBoxProfileData> GetEmployeeBoxProfileData(WcfEmployeeBoxProfileData filter);
        List<int> AdminProfileIdsWithViewAllPermissionGet();
        List<int> DeviceProfileIdsWithViewPermissionGet();
        WcfLocalFileServer GetLocalFileServer(int id);
        bool IsZoneNameUnique(string name, int id);
        /// <summary>
        /// The id parameter is nullable, so a record with no zone can pass its zone id straight
        /// through.
        /// </summary>
        Zone GetZoneById(int? id);
        WcfReport GetReport(int id);
        WcfScheduledReport GetScheduledReport(int id);
        List<ScheduledReport> ReportsGetAllScheduled();
        List<ToolInventoryData> ReportsGetInventoryData(WcfScheduledReport report);
        /// <summary>
        /// Report readers that take scheduledTime as well as the report are given the scheduled run
        /// time.
        /// </summary>
        List<ToolUsageData> ReportsGetToolUsageData(WcfScheduledReport report, DateTime scheduledTime);
        List<ToolsIssuedData> ReportsGetToolsIssuedData(WcfScheduledReport report);
        List<AccessSummaryData> ReportsGetAccessSummaryData(WcfScheduledReport report, DateTime scheduledTime);
        List<ToolStatusData> ReportsGetToolStatusData(WcfScheduledReport report);
        List<BoxInspectionData> ReportsGetBoxInspectionData(WcfScheduledReport report, DateTime scheduledTime);
        List<CalibrationStatusData> ReportsGetCalibrationStatusData(WcfScheduledReport report,
            DateTime scheduledTime);
        List<InspectionStatusData> ReportsGetInspectionStatusData(WcfScheduledReport report, DateTime scheduledTime);
        List<EventHistoryData> ReportsGetEventHistoryData(WcfScheduledReport report, DateTime scheduledTime);
        List<DeviceAccessData> ReportsGetDeviceAccessData(WcfScheduledReport report);

        /// <summary>
        /// Returns a string array, unlike the List results elsewhere in this interface.
        /// </summary>
        string[] ReportsGetScheduledReportAddresses(WcfScheduledReport report);
    }
}
