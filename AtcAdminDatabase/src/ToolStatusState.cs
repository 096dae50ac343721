namespace AtcAdminDatabase
{
    /// <summary>
    /// ToolStatuses.State: where a tool status stands between the service and the device that
    /// holds the tool.
    /// </summary>
    public enum ToolStatusState
    {
        /// <summary>The device and the service agree.</summary>
        Synchronized = 0,

        /// <summary>Kept through a device resync; the device's next report decides it.</summary>
        Unconfirmed = 1,

        /// <summary>Cleared on the service; the device still has to clear it (reports skip these).</summary>
        Deleted = 2,

        /// <summary>Set on the service; still to be sent to the device.</summary>
        Added = 3,

        /// <summary>Set by the service's overdue-maintenance check; still to be sent to the device.</summary>
        OverdueAdded = 4,

        ClearPending = Deleted,
    }
}
