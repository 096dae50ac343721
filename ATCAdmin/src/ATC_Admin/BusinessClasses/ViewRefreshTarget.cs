/*
 * Declares nine named refresh targets, covering locations, devices, employees, inventory, aliases,
 * groups, the dashboard and device deactivation changes.
 */
using DranoRio.DisplayClasses;
using AtcDataContracts;
using AlriTra.Common;
using GUIStrings = Common.Resources.GUIStrings;

namespace ATC_Admin.BusinessClasses
{
    public enum ViewRefreshTarget
    {
        ParentLocation,
        ChildLocation,
        Device,
        Employee,
        Inventory,
        Alias,
        Group,
        DashboardInventory,
        DeviceDeactivatedChange
    }
}
