/*
 * Defines the fixed profile names and, for each built-in role, a default on/off value for every
 * box task and every admin task. The names sit in two string arrays: five admin-side names and
 * four device-side names, with "System User" in both. Each box table maps the same 52
 * BoxProfileTasks keys to a bool, and each admin table maps the same 20 AdminProfileTasks keys, so
 * any two tables of a kind can be compared or copied key by key. All members are static readonly
 * and are built once, top to bottom, when the class is first used; nothing in this class reads or
 * changes them afterwards.
 */
using System.Collections.Generic;

namespace AlriTra.Common
{
    /// <summary>
    /// Every member is set by the type initializer before first use. Readonly fixes only the field
    /// reference, so the arrays and dictionaries themselves stay mutable, and an element or entry
    /// changed through any of them is seen by every caller in the process.
    /// </summary>
    public static class ProfileConsts
    {
        public static readonly string ToolBoxOnlyAccess = "ToolBoxOnlyAccess";
        public static readonly string SuperUser = "SuperUser";
        public static readonly string SuperViewer = "SuperViewer";
        /// <summary>
        /// Profile names are matched as exact strings. Three of them contain a space ("Zone
        /// Administrator", "System User", "No Access"), while ToolBoxOnlyAccess, SuperUser and
        /// SuperViewer do not, so a name built or trimmed elsewhere must keep that spacing to
        /// compare equal.
        /// </summary>
        public static readonly string ZoneAdministrator = "Zone Administrator";
        /// <summary>
        /// SystemUser is listed in both AdminProtectedNames and DeviceProtectedNames, so a lookup
        /// in either array finds "System User".
        /// </summary>
        public static readonly string SystemUser = "System User";
        /// <summary>
        /// Five names, in an order that differs from the declarations above: SystemUser comes
        /// before ZoneAdministrator. Static field initializers run in textual order, so this array
        /// must stay below the five string fields; placed above them, it would capture null for
        /// each. Only the reference is readonly, so assigning to an element such as
        /// AdminProtectedNames[0] would still change it for every caller.
        /// </summary>
        public static readonly string[] AdminProtectedNames = new string[] {ToolBoxOnlyAccess, SuperUser, SuperViewer, SystemUser, ZoneAdministrator };

        public static readonly string NoAccess = "No Access";
        public static readonly string Maintenance = "Maintenance";
        public static readonly string Administrator = "Administrator";
        
        /// <summary>
        /// Four device-side names. Like the admin array, it relies on NoAccess, SystemUser,
        /// Maintenance and Administrator already being set, which holds only while this line stays
        /// below all four declarations.
        /// </summary>
        public static readonly string[] DeviceProtectedNames = new string[] {NoAccess, SystemUser,Maintenance,Administrator};

        /// <summary>
        /// 52 entries, with the same keys in the same order as the other four box tables. PowerOff
        /// is the only true value, and the other 51 are false. The collection initializer calls Add
        /// for each pair, so listing a key twice throws ArgumentException during type
        /// initialization, which surfaces as TypeInitializationException on first use of any
        /// ProfileConsts member. Reading an unlisted key through the indexer throws
        /// KeyNotFoundException, while TryGetValue returns false instead.
        /// </summary>
        public static readonly Dictionary<BoxProfileTasks, bool> NoAccessDefault = new Dictionary<BoxProfileTasks, bool>()
            {
                {BoxProfileTasks.BoxAudit, false},
                {BoxProfileTasks.DateTimeSettings, false},
                {BoxProfileTasks.DrawerTraining, false},
                {BoxProfileTasks.GenerateValidScan, false},
                {BoxProfileTasks.NetworkSettings, false},
                {BoxProfileTasks.Options, false},
                {BoxProfileTasks.PowerOff, true},
                {BoxProfileTasks.ToolTolerances, false},
                {BoxProfileTasks.TouchscreenCalibration, false},
                {BoxProfileTasks.SingleToolTraining, false},  
                {BoxProfileTasks.AllowMultipleBoxIssuedTools, false},
                {BoxProfileTasks.BypassBiometricScan, false},
                {BoxProfileTasks.Set1, false},
                {BoxProfileTasks.Clear1, false},
                {BoxProfileTasks.Set2, false},
                {BoxProfileTasks.Clear2, false},
                {BoxProfileTasks.Set3, false},
                {BoxProfileTasks.Clear3, false},
                {BoxProfileTasks.Set4, false},
                {BoxProfileTasks.Clear4, false},
                {BoxProfileTasks.Set5, false},
                {BoxProfileTasks.Clear5, false},
                {BoxProfileTasks.Set6, false},
                {BoxProfileTasks.Clear6,false},
                {BoxProfileTasks.Set7, false},
                {BoxProfileTasks.Clear7,false},
                {BoxProfileTasks.Set8, false},
                {BoxProfileTasks.Clear8,false},
                {BoxProfileTasks.Set12, false},
                {BoxProfileTasks.Clear12, false},
                {BoxProfileTasks.Set13, false},
                {BoxProfileTasks.Clear13, false},
                {BoxProfileTasks.Set14, false},
                {BoxProfileTasks.Clear14, false},
                {BoxProfileTasks.Set15, false},
                {BoxProfileTasks.Clear15, false},
                {BoxProfileTasks.Clear16, false},
                {BoxProfileTasks.ChangeStatusForOtherUserIssuedTool, false},
                {BoxProfileTasks.BypassBadgeVerify, false},
                {BoxProfileTasks.ViewInfo, false},
                {BoxProfileTasks.ChangeToolInfo, false},
                {BoxProfileTasks.ChangeCalibrationDate, false},
                {BoxProfileTasks.ChangeInspectionDate, false},
                {BoxProfileTasks.TransferCustody, false},
                {BoxProfileTasks.ChangeBoxGroupInfo, false},
                {BoxProfileTasks.ChangeBoxGroupOptions, false},
                {BoxProfileTasks.ChangeBoxGroupPermissions, false},
                {BoxProfileTasks.PerformBoxMaintenance, false},
                {BoxProfileTasks.TroubleshootService, false},
                {BoxProfileTasks.LeaveService, false},
                {BoxProfileTasks.OperatingSystemAccess, false},
                {BoxProfileTasks.NotificationsEdit, false}
            };
        
        /// <summary>
        /// True for BoxAudit, GenerateValidScan, PowerOff, AllowMultipleBoxIssuedTools,
        /// BypassBiometricScan, ViewInfo and Clear16, and for both Set and Clear of slots 1, 2, 3,
        /// 5, 6, 7, 13 and 14. Slots 4, 8, 12 and 15 are false in both directions. For every slot
        /// that has both a Set and a Clear key, the two values match. All remaining configuration
        /// and editing tasks are false.
        /// </summary>
        public static readonly Dictionary<BoxProfileTasks, bool> SystemUserDefault = new Dictionary<BoxProfileTasks, bool>()
            {
                {BoxProfileTasks.BoxAudit, true },
                {BoxProfileTasks.DateTimeSettings, false},
                {BoxProfileTasks.DrawerTraining, false},
                {BoxProfileTasks.GenerateValidScan, true},
                {BoxProfileTasks.NetworkSettings, false },
                {BoxProfileTasks.Options, false},
                {BoxProfileTasks.PowerOff, true},
                {BoxProfileTasks.ToolTolerances, false},
                {BoxProfileTasks.TouchscreenCalibration, false },
                {BoxProfileTasks.SingleToolTraining, false},  
                {BoxProfileTasks.AllowMultipleBoxIssuedTools, true},
                {BoxProfileTasks.BypassBiometricScan, true},
                {BoxProfileTasks.Set1,true},
                {BoxProfileTasks.Clear1,true},
                {BoxProfileTasks.Set2,true},
                {BoxProfileTasks.Clear2,true},
                {BoxProfileTasks.Set3, true},
                {BoxProfileTasks.Clear3,true},
                {BoxProfileTasks.Set4,false},
                {BoxProfileTasks.Clear4,false},
                {BoxProfileTasks.Set5,true},
                {BoxProfileTasks.Clear5,true},
                {BoxProfileTasks.Set6,true},
                {BoxProfileTasks.Clear6,true},
                {BoxProfileTasks.Set7,true},
                {BoxProfileTasks.Clear7,true},
                {BoxProfileTasks.Set8,false},
                {BoxProfileTasks.Clear8,false},
                {BoxProfileTasks.Set12,false},
                {BoxProfileTasks.Clear12,false},
                {BoxProfileTasks.Set13,true},
                {BoxProfileTasks.Clear13,true},
                {BoxProfileTasks.Set14,true},
                {BoxProfileTasks.Clear14,true},
                {BoxProfileTasks.Set15,false},
                {BoxProfileTasks.Clear15,false},
                {BoxProfileTasks.Clear16,true},
                {BoxProfileTasks.ChangeStatusForOtherUserIssuedTool,false},
                {BoxProfileTasks.BypassBadgeVerify,false},
                {BoxProfileTasks.ViewInfo,true},
                {BoxProfileTasks.ChangeToolInfo,false},
                {BoxProfileTasks.ChangeCalibrationDate,false},
                {BoxProfileTasks.ChangeInspectionDate,false},
                {BoxProfileTasks.TransferCustody,false},
                {BoxProfileTasks.ChangeBoxGroupInfo,false},
                {BoxProfileTasks.ChangeBoxGroupOptions,false},
                {BoxProfileTasks.ChangeBoxGroupPermissions,false},
                {BoxProfileTasks.PerformBoxMaintenance,false},
                {BoxProfileTasks.TroubleshootService,false},
                {BoxProfileTasks.LeaveService,false},
                {BoxProfileTasks.OperatingSystemAccess,false},
                {BoxProfileTasks.NotificationsEdit,false}
            };

        /// <summary>
        /// 39 of the 52 tasks are true, including every Set and Clear key, DrawerTraining,
        /// SingleToolTraining, Options, ToolTolerances, ChangeCalibrationDate,
        /// ChangeInspectionDate, ChangeStatusForOtherUserIssuedTool and TroubleshootService. The 13
        /// false ones are DateTimeSettings, NetworkSettings, TouchscreenCalibration,
        /// BypassBadgeVerify, ChangeToolInfo, TransferCustody, the three ChangeBoxGroup tasks,
        /// PerformBoxMaintenance, LeaveService, OperatingSystemAccess and NotificationsEdit.
        /// </summary>
        public static readonly Dictionary<BoxProfileTasks, bool> MaintenanceDefault = new Dictionary<BoxProfileTasks, bool>()
            {
                {BoxProfileTasks.BoxAudit, true},
                {BoxProfileTasks.DateTimeSettings, false},
                {BoxProfileTasks.DrawerTraining, true},
                {BoxProfileTasks.GenerateValidScan, true},
                {BoxProfileTasks.NetworkSettings, false},
                {BoxProfileTasks.Options, true},
                {BoxProfileTasks.PowerOff, true},
                {BoxProfileTasks.ToolTolerances, true},
                {BoxProfileTasks.TouchscreenCalibration, false},
                {BoxProfileTasks.SingleToolTraining, true},  
                {BoxProfileTasks.AllowMultipleBoxIssuedTools, true},
                {BoxProfileTasks.BypassBiometricScan, true},
                {BoxProfileTasks.Set1,true},
                {BoxProfileTasks.Clear1,true},
                {BoxProfileTasks.Set2,true},
                {BoxProfileTasks.Clear2,true},
                {BoxProfileTasks.Set3,true},
                {BoxProfileTasks.Clear3,true},
                {BoxProfileTasks.Set4,true},
                {BoxProfileTasks.Clear4,true},
                {BoxProfileTasks.Set5,true},
                {BoxProfileTasks.Clear5,true},
                {BoxProfileTasks.Set6,true},
                {BoxProfileTasks.Clear6,true},
                {BoxProfileTasks.Set7,true},
                {BoxProfileTasks.Clear7,true},
                {BoxProfileTasks.Set8,true},
                {BoxProfileTasks.Clear8,true},
                {BoxProfileTasks.Set12,true},
                {BoxProfileTasks.Clear12,true},
                {BoxProfileTasks.Set13,true},
                {BoxProfileTasks.Clear13,true},
                {BoxProfileTasks.Set14,true},
                {BoxProfileTasks.Clear14,true},
                {BoxProfileTasks.Set15,true},
                {BoxProfileTasks.Clear15,true},
                {BoxProfileTasks.Clear16,true},
                {BoxProfileTasks.ChangeStatusForOtherUserIssuedTool,true},
                {BoxProfileTasks.BypassBadgeVerify,false},
                {BoxProfileTasks.ViewInfo,true},
                {BoxProfileTasks.ChangeToolInfo,false},
                {BoxProfileTasks.ChangeCalibrationDate,true},
                {BoxProfileTasks.ChangeInspectionDate,true},
                {BoxProfileTasks.TransferCustody,false},
                {BoxProfileTasks.ChangeBoxGroupInfo,false},
                {BoxProfileTasks.ChangeBoxGroupOptions,false},
                {BoxProfileTasks.ChangeBoxGroupPermissions,false},
                {BoxProfileTasks.PerformBoxMaintenance,false},
                {BoxProfileTasks.TroubleshootService,true},
                {BoxProfileTasks.LeaveService,false},
                {BoxProfileTasks.OperatingSystemAccess,false},
                {BoxProfileTasks.NotificationsEdit,false}
            };

        /// <summary>
        /// All 52 tasks are true. This makes it the only box table that grants DateTimeSettings,
        /// NetworkSettings, TouchscreenCalibration, BypassBadgeVerify, ChangeToolInfo,
        /// TransferCustody, the ChangeBoxGroup tasks, PerformBoxMaintenance, LeaveService,
        /// OperatingSystemAccess and NotificationsEdit. When a key is added to one box table,
        /// adding it here and to the other three keeps all five on the same key set.
        /// </summary>
        public static readonly Dictionary<BoxProfileTasks, bool> AdministratorDefault = new Dictionary<BoxProfileTasks, bool>()
            {
                {BoxProfileTasks.BoxAudit, true},
                {BoxProfileTasks.DateTimeSettings, true},
                {BoxProfileTasks.DrawerTraining, true},
                {BoxProfileTasks.GenerateValidScan, true},
                {BoxProfileTasks.NetworkSettings, true},
                {BoxProfileTasks.Options, true},
                {BoxProfileTasks.PowerOff, true},
                {BoxProfileTasks.ToolTolerances, true},
                {BoxProfileTasks.TouchscreenCalibration, true},
                {BoxProfileTasks.SingleToolTraining, true},  
                {BoxProfileTasks.AllowMultipleBoxIssuedTools, true},
                {BoxProfileTasks.BypassBiometricScan, true},
                {BoxProfileTasks.Set1,true},
                {BoxProfileTasks.Clear1,true},
                {BoxProfileTasks.Set2,true},
                {BoxProfileTasks.Clear2,true},
                {BoxProfileTasks.Set3,true},
                {BoxProfileTasks.Clear3,true},
                {BoxProfileTasks.Set4,true},
                {BoxProfileTasks.Clear4,true},
                {BoxProfileTasks.Set5,true},
                {BoxProfileTasks.Clear5,true},
                {BoxProfileTasks.Set6,true},
                {BoxProfileTasks.Clear6,true},
                {BoxProfileTasks.Set7,true},
                {BoxProfileTasks.Clear7,true},
                {BoxProfileTasks.Set8,true},
                {BoxProfileTasks.Clear8,true},
                {BoxProfileTasks.Set12,true},
                {BoxProfileTasks.Clear12,true},
                {BoxProfileTasks.Set13,true},
                {BoxProfileTasks.Clear13,true},
                {BoxProfileTasks.Set14,true},
                {BoxProfileTasks.Clear14,true},
                {BoxProfileTasks.Set15,true},
                {BoxProfileTasks.Clear15,true},
                {BoxProfileTasks.Clear16,true},
                {BoxProfileTasks.ChangeStatusForOtherUserIssuedTool,true},
                {BoxProfileTasks.BypassBadgeVerify,true},
                {BoxProfileTasks.ViewInfo,true},
                {BoxProfileTasks.ChangeToolInfo,true},
                {BoxProfileTasks.ChangeCalibrationDate,true},
                {BoxProfileTasks.ChangeInspectionDate,true},
                {BoxProfileTasks.TransferCustody,true},
                {BoxProfileTasks.ChangeBoxGroupInfo,true},
                {BoxProfileTasks.ChangeBoxGroupOptions,true},
                {BoxProfileTasks.ChangeBoxGroupPermissions,true},
                {BoxProfileTasks.PerformBoxMaintenance,true},
                {BoxProfileTasks.TroubleshootService,true},
                {BoxProfileTasks.LeaveService,true},
                {BoxProfileTasks.OperatingSystemAccess,true},
                {BoxProfileTasks.NotificationsEdit,true}
            };

        /// <summary>
        /// Matches NoAccessDefault except that AllowMultipleBoxIssuedTools and BypassBiometricScan
        /// are also true, giving three true entries in all: PowerOff plus those two. Every Set,
        /// Clear, training, settings and editing task is false.
        /// </summary>
        public static readonly Dictionary<BoxProfileTasks, bool> CustomDefault = new Dictionary<BoxProfileTasks, bool>()
            {
                {BoxProfileTasks.BoxAudit, false},
                {BoxProfileTasks.DateTimeSettings, false},
                {BoxProfileTasks.DrawerTraining, false},
                {BoxProfileTasks.GenerateValidScan, false},
                {BoxProfileTasks.NetworkSettings, false},
                {BoxProfileTasks.Options, false},
                {BoxProfileTasks.PowerOff, true},
                {BoxProfileTasks.ToolTolerances, false},
                {BoxProfileTasks.TouchscreenCalibration, false},
                {BoxProfileTasks.SingleToolTraining, false},  
                {BoxProfileTasks.AllowMultipleBoxIssuedTools, true},
                {BoxProfileTasks.BypassBiometricScan, true},
                {BoxProfileTasks.Set1,false},
                {BoxProfileTasks.Clear1,false},
                {BoxProfileTasks.Set2,false},
                {BoxProfileTasks.Clear2,false},
                {BoxProfileTasks.Set3,false},
                {BoxProfileTasks.Clear3,false},
                {BoxProfileTasks.Set4,false},
                {BoxProfileTasks.Clear4,false},
                {BoxProfileTasks.Set5,false},
                {BoxProfileTasks.Clear5,false},
                {BoxProfileTasks.Set6,false},
                {BoxProfileTasks.Clear6,false},
                {BoxProfileTasks.Set7,false},
                {BoxProfileTasks.Clear7,false},
                {BoxProfileTasks.Set8, false},
                {BoxProfileTasks.Clear8,false},
                {BoxProfileTasks.Set12, false},
                {BoxProfileTasks.Clear12, false},
                {BoxProfileTasks.Set13,false},
                {BoxProfileTasks.Clear13,false},
                {BoxProfileTasks.Set14,false},
                {BoxProfileTasks.Clear14,false},
                {BoxProfileTasks.Set15,false},
                {BoxProfileTasks.Clear15,false},
                {BoxProfileTasks.Clear16,false},
                {BoxProfileTasks.ChangeStatusForOtherUserIssuedTool,false},
                {BoxProfileTasks.BypassBadgeVerify,false},
                {BoxProfileTasks.ViewInfo,false},
                {BoxProfileTasks.ChangeToolInfo,false},
                {BoxProfileTasks.ChangeCalibrationDate,false},
                {BoxProfileTasks.ChangeInspectionDate,false},
                {BoxProfileTasks.TransferCustody,false},
                {BoxProfileTasks.ChangeBoxGroupInfo,false},
                {BoxProfileTasks.ChangeBoxGroupOptions,false},
                {BoxProfileTasks.ChangeBoxGroupPermissions,false},
                {BoxProfileTasks.PerformBoxMaintenance,false},
                {BoxProfileTasks.TroubleshootService,false},
                {BoxProfileTasks.LeaveService,false},
                {BoxProfileTasks.OperatingSystemAccess,false},
                {BoxProfileTasks.NotificationsEdit,false}
            };

        /// <summary>
        /// Each of the five admin tables lists the same 20 AdminProfileTasks keys in the same
        /// order, and the same duplicate-key rule as the box tables applies. Here all 20 values are
        /// false, so this table grants no admin task.
        /// </summary>
        public static readonly Dictionary<AdminProfileTasks, bool> ToolBoxAccessOnlyAdminDefault = new Dictionary<AdminProfileTasks, bool>()
        {
            { AdminProfileTasks.CreateToolAlias, false },
            { AdminProfileTasks.AddRemoveBox, false},
            { AdminProfileTasks.AddRemoveEmployee, false},
            { AdminProfileTasks.UpdateEmployeeInfo, false},
            { AdminProfileTasks.DisplayEmployeeList, false},
            { AdminProfileTasks.AddRemoveGroup, false},
            { AdminProfileTasks.AddRemoveLocation,false},
            { AdminProfileTasks.UpdateLocations, false},
            { AdminProfileTasks.ReportsTab,false},
            { AdminProfileTasks.PreferencesTab,false},
            { AdminProfileTasks.FullBoxAccess,false },
            { AdminProfileTasks.FullBoxCalibration, false },
            { AdminProfileTasks.FullBoxInspection, false },
            { AdminProfileTasks.FullBoxViewer, false },
            { AdminProfileTasks.CreateProfiles, false},
            { AdminProfileTasks.AdminEventsViewer, false},
            { AdminProfileTasks.ZoneAdmin, false},
            { AdminProfileTasks.EditZones, false},
            { AdminProfileTasks.LocationsViewAll, false},
            { AdminProfileTasks.EditScheduledReports, false}
        };
/// <summary>
/// Only ReportsTab and EditScheduledReports are true. The other 18 are false, including
/// PreferencesTab, DisplayEmployeeList and every FullBox task.
/// </summary>
public static readonly Dictionary<AdminProfileTasks, bool> SystemUserAdminDefault = new Dictionary<AdminProfileTasks, bool>()
        {
            { AdminProfileTasks.CreateToolAlias, false },
            { AdminProfileTasks.AddRemoveBox, false},
            { AdminProfileTasks.AddRemoveEmployee, false},
            { AdminProfileTasks.UpdateEmployeeInfo, false},
            { AdminProfileTasks.DisplayEmployeeList, false},
            { AdminProfileTasks.AddRemoveGroup, false},
            { AdminProfileTasks.AddRemoveLocation,false},
            { AdminProfileTasks.UpdateLocations, false},
            { AdminProfileTasks.ReportsTab,true},
            { AdminProfileTasks.PreferencesTab,false},
            { AdminProfileTasks.FullBoxAccess,false },
            { AdminProfileTasks.FullBoxCalibration, false },
            { AdminProfileTasks.FullBoxInspection, false },
            { AdminProfileTasks.FullBoxViewer, false },
            { AdminProfileTasks.CreateProfiles, false},
            { AdminProfileTasks.AdminEventsViewer, false},
            { AdminProfileTasks.ZoneAdmin, false},
            { AdminProfileTasks.EditZones, false},
            { AdminProfileTasks.LocationsViewAll, false},
            { AdminProfileTasks.EditScheduledReports, true}
        };
        
        /// <summary>
        /// Five tasks are true: DisplayEmployeeList, ReportsTab, FullBoxViewer, AdminEventsViewer
        /// and LocationsViewAll. Every AddRemove, Update, Create and Edit task is false, as are
        /// FullBoxAccess, FullBoxCalibration, FullBoxInspection, PreferencesTab and ZoneAdmin.
        /// </summary>
        public static readonly Dictionary<AdminProfileTasks, bool> SuperViewerAdminDefault = new Dictionary<AdminProfileTasks, bool>()
        {
            { AdminProfileTasks.CreateToolAlias, false },
            { AdminProfileTasks.AddRemoveBox, false},
            { AdminProfileTasks.AddRemoveEmployee, false},
            { AdminProfileTasks.UpdateEmployeeInfo, false},
            { AdminProfileTasks.DisplayEmployeeList, true},
            { AdminProfileTasks.AddRemoveGroup, false},
            { AdminProfileTasks.AddRemoveLocation,false},
            { AdminProfileTasks.UpdateLocations, false},
            { AdminProfileTasks.ReportsTab, true},
            { AdminProfileTasks.PreferencesTab,false},
            { AdminProfileTasks.FullBoxAccess,false },
            { AdminProfileTasks.FullBoxCalibration, false },
            { AdminProfileTasks.FullBoxInspection, false },
            { AdminProfileTasks.FullBoxViewer, true },
            { AdminProfileTasks.CreateProfiles, false},
            { AdminProfileTasks.AdminEventsViewer, true},
            { AdminProfileTasks.ZoneAdmin, false},
            { AdminProfileTasks.EditZones, false},
            { AdminProfileTasks.LocationsViewAll, true},
            { AdminProfileTasks.EditScheduledReports, false}
        };

        /// <summary>
        /// All 20 tasks are true. It is the only admin table that sets CreateToolAlias,
        /// PreferencesTab, CreateProfiles, EditZones, FullBoxAccess, FullBoxCalibration and
        /// FullBoxInspection.
        /// </summary>
        public static readonly Dictionary<AdminProfileTasks, bool> SuperUserAdminDefault = new Dictionary<AdminProfileTasks, bool>()
        {
            { AdminProfileTasks.CreateToolAlias, true },
            { AdminProfileTasks.AddRemoveBox, true},
            { AdminProfileTasks.AddRemoveEmployee, true},
            { AdminProfileTasks.UpdateEmployeeInfo, true},
            { AdminProfileTasks.DisplayEmployeeList, true},
            { AdminProfileTasks.AddRemoveGroup, true},
            { AdminProfileTasks.AddRemoveLocation,true},
            { AdminProfileTasks.UpdateLocations, true},
            { AdminProfileTasks.ReportsTab, true},
            { AdminProfileTasks.PreferencesTab,true},
            { AdminProfileTasks.FullBoxAccess,true },
            { AdminProfileTasks.FullBoxCalibration, true },
            { AdminProfileTasks.FullBoxInspection, true },
            { AdminProfileTasks.FullBoxViewer, true },
            { AdminProfileTasks.CreateProfiles, true},
            { AdminProfileTasks.AdminEventsViewer, true},
            { AdminProfileTasks.ZoneAdmin, true},
            { AdminProfileTasks.EditZones, true},
            { AdminProfileTasks.LocationsViewAll, true},
            { AdminProfileTasks.EditScheduledReports, true}
        };
        
        /// <summary>
        /// Ten true and ten false. The true ones are AddRemoveBox, AddRemoveEmployee,
        /// UpdateEmployeeInfo, AddRemoveGroup, AddRemoveLocation, UpdateLocations, ReportsTab,
        /// AdminEventsViewer, ZoneAdmin and EditScheduledReports. ZoneAdmin is true while EditZones
        /// is false, and DisplayEmployeeList and LocationsViewAll are false even though employee
        /// and location add and update are granted, so a check on one of these flags cannot stand
        /// in for another.
        /// </summary>
        public static readonly Dictionary<AdminProfileTasks, bool> ZoneAdminDefault = new Dictionary<AdminProfileTasks, bool>()
        {
            { AdminProfileTasks.CreateToolAlias, false },
            { AdminProfileTasks.AddRemoveBox, true},
            { AdminProfileTasks.AddRemoveEmployee, true},
            { AdminProfileTasks.UpdateEmployeeInfo, true},
            { AdminProfileTasks.DisplayEmployeeList, false},
            { AdminProfileTasks.AddRemoveGroup, true},
            { AdminProfileTasks.AddRemoveLocation,true},
            { AdminProfileTasks.UpdateLocations, true},
            { AdminProfileTasks.ReportsTab,true},
            { AdminProfileTasks.PreferencesTab,false},
            { AdminProfileTasks.FullBoxAccess,false },
            { AdminProfileTasks.FullBoxCalibration, false },
            { AdminProfileTasks.FullBoxInspection, false },
            { AdminProfileTasks.FullBoxViewer, false },
            { AdminProfileTasks.CreateProfiles, false},
            { AdminProfileTasks.AdminEventsViewer, true},
            { AdminProfileTasks.ZoneAdmin, true},
            { AdminProfileTasks.EditZones, false},
            { AdminProfileTasks.LocationsViewAll, false},
            { AdminProfileTasks.EditScheduledReports, true}
        };
    }
}
