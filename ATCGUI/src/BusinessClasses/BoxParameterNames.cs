namespace AlriTra.Common
{
    /// <summary>
    /// Names of the rows of the kiosk's Parameters table (the Name column holds the member name).
    /// Only the kiosk reads these, so the enum lives with it, in the namespace its callers name.
    /// </summary>
    public enum BoxParameterNames
    {
        AuditImageOption,
        AutoLogOffTimeout,
        BannerAfterLogin,
        BoxAuditDrawerConfirm,
        BoxAuditIssuedToolConfirm,
        BoxSerialNumber,
        ChargerConfiguration,
        DbSyncTimeStamp,
        DefaultTolerance,
        DeviceHardwareType,
        DrawerOpenTimeout,
        ForceDualAudit,
        HardwareRevision,
        ImageQuality,
        Locked,
        LockerReadTime,
        LogOutWarningOptions,
        LogoutAfterDrawerOpenTimeout,
        MSG_LockSettle,
        MSG_UnlockSettle,
        PlayAudioAfterDrawerOpenTimeout,
        PromptToReturnOthersTool,
        ServiceAccessBadAttempts,
        ServiceConnection,
        ServiceLockoutAllowedAttempts,
        ServiceLockoutDurationMinutes,
        ServiceLockoutEnabled,
        ServiceMenuAccess,
        ShowDrawerInfo,
        TargetIntensity,
        WorkOrderEntry,
    }

    /// <summary>
    /// Fixed sizes of the cabinet.
    /// </summary>
    public static class MachineInfo
    {
        /// <summary>
        /// Drawers a toolbox can have (file transfers and foam files number them 1..14).
        /// </summary>
        public const int NUMBER_OF_DRAWERS = 14;
    }

    /// <summary>
    /// ToolStatuses.State on the box: whether the status is in force. Unknown is a status kept
    /// through a resync until the next update decides it.
    /// </summary>
    public enum ToolStatusStates
    {
        Returned = 0,
        Present = 1,
        Unknown = 2,
    }

    /// <summary>
    /// ToolStatuses.Notify on the box: whether the user still has to be told of the status.
    /// </summary>
    public enum ToolStatusNotificationStates
    {
        NotifyAcknowledged = 0,
        NotifyPending = 1,
        NotifyUnacknowledged = 2,
    }

    /// <summary>
    /// Drawer heights in drawer slots (one slot is two inches), as the system definition counts them.
    /// </summary>
    public enum DrawerHeightPositions
    {
        TwoInchDrawerPosition = 1,
        FourInchDrawerPosition = 2,
        SixInchDrawerPosition = 3,
        EightInchDrawerPosition = 4,
        TenInchDrawerPosition = 5,
        TwelfeInchDrawerPosition = 6,
    }
}
