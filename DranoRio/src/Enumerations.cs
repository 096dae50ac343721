using System;
using System.Diagnostics.CodeAnalysis;
using AlriTra.Common;

namespace DranoRio
{
    /// <summary>
    /// Handler for a reply to a message; the type of the response object is left to whoever raises
    /// it.
    /// </summary>
    public delegate void MsgResponseDelegate(object response);

    /// <summary>
    /// Values are implicit, starting at 0 for Powerdown, so inserting or reordering a member
    /// changes the number of every member after it.
    /// </summary>
    public enum ShutdownOptions
    {
        Powerdown,
        Restart,
        Cancel,
        SoftwareUpdate,
        LowBattery,
        EmergencyPowerShutdown,
        ServiceOpenShutdown
    }

    /// <summary>
    /// Numbering starts at 1, so default(TagColors), which is 0, names no colour and can serve as
    /// "no tag" when checked.
    /// </summary>
    public enum TagColors
    {
        Red = 1,
        Yellow,
        Green,
        Cyan,
        Blue,
        Magenta
    }

    /// <summary>
    /// A bit set: each new option needs its own unused power of two, next 0x00000002, so options
    /// can be combined with |.
    /// </summary>
    [Flags]
    public enum OperationalOptions
    {
        EnableColorTags = 0x00000001
    }

    /// <summary>
    /// Implicit values from 0; adding a report type anywhere but the end renumbers the ones after
    /// it.
    /// </summary>
    public enum ReportTypes
    {
        ToolInventory,
        ToolUsage,
        ToolsIssued,
        AccessSummary,
        ToolStatus,
        BoxInspection,
        CalibrationStatus,
        InspectionStatus,
        EventHistory,
        DeviceAccess
    }

    public enum MaintenanceTypes
    {
        Calibration,
        Inspection
    }

    /// <summary>
    /// WcfLocation.Type values: 0 for a parent location, 1 for a child. UNUSED marks a placeholder
    /// entry that is no location (the "All" choice of a filter).
    /// </summary>
    public enum LocationTypes
    {
        UNUSED = -1,
        Parent = 0,
        Child = 1
    }

    /// <summary>
    /// Device alarm volume, stored as an int in BoxConfigurationData.AudioAlertLevel.
    /// </summary>
    public enum AudioAlertLevel
    {
        Off = 0
    }

    /// <summary>
    /// What a device does when a drawer stays open: nothing (drawer-open timeout 0), lock after
    /// the legacy warning (DrawerOpenLegacy), or close the session when the timer runs out.
    /// </summary>
    public enum DrawerOpenTimeoutBehavior
    {
        AlwaysOpen,
        AutoLock,
        TimedClose,
        // The service's (007) names for the same three behaviours.
        Off = AlwaysOpen,
        LegacyWarning = AutoLock,
        SkipQuestions = TimedClose,
    }

    /// <summary>
    /// BoxConfigurationData.LogOutWarningOptions: 0 gives no warning before an automatic logout.
    /// </summary>
    public enum LogOutWarningOptions
    {
        None = 0,
        AllLogout = 1
    }

    /// <summary>
    /// How users sign in to the admin (the UserAuthenticationMode parameter, and the index in the
    /// admin's mode list): local ATC user names and passwords, domain accounts checked against the
    /// configured domains, or the current Windows user.
    /// </summary>
    public enum AuthenticationMode
    {
        ATC = 0,
        DOMAIN = 1,
        WINDOWS = 2,
        // The service's (007) names: AtcAuth and the domain (AD/NT) and Windows modes, and NoAuth (no password).
        AtcAuth = ATC,
        Ad = DOMAIN,
        NtAuth = DOMAIN,
        WindowsAuthentication = WINDOWS,
        NoAuth = 3,
    }

    namespace DisplayClasses
    {
        /// <summary>
        /// Implicit values from 0, so the first member, Snapshot, is what a default field holds.
        /// </summary>
        public enum ReportIntervalOptions
        {
            Snapshot,
            ForwardLooking,
            BackwardLooking
        }
    }

}
