using DranoRio.DisplayClasses;
using GUILookup;
using GUILookup.AdvancedDataGrid;
using DradetoDataContracts;
using AlriTra.Common;
using GUIStrings = Common.Resources.GUIStrings;

namespace DraveLin.BusinessClasses
{
    /// <summary>
    /// Names the view or data set that a refresh applies to.
    /// </summary>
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
