using System.ComponentModel;

namespace AlriTra.Common
{
    /// <summary>
    /// Result of a device, hardware or GUI operation, as the mediators and windows hand it on.
    /// </summary>
    public enum ReturnValue
    {
        Ok,
        Failure,
        Failed,
        AlertToolUsageProblem,
        ALRITRA_TENSION_FAILURE,
        BoxControllerError,
        CALIBRATION_REQUIRED,
        CalibrationOverdue,
        CANBUS_ERROR_CONFIG_REQUIRED,
        CommError,
        DO_NOT_ISSUE,
        DrawerOpen,
        DrawersOpen,
        Error,
        FAIL,
        FailedScanFingerprints,
        Fault,
        GuiOnly,
        HW_TIMEOUT,
        InitStatus,
        InspectionOverdue,
        InstanceFailure,
        LOCKED_WHEN_UNLOCKED_EXPECTED,
        NoFile,
        NotInitialized,
        OperationSucceeded,
        PartialROIReported,
        PASS,
        RestartForPrivilegeChange,
        SerialNumberEntryCancelled,
        SerialNumberRecordNotFound,
        SYSINIT_NO,
        SYSTEM_INITIALIZE_FAILURE,
        TOOL_DETECTOR_EXCEPTION,
        ToolStateError,
        UNLOCKED_WHEN_LOCKED_EXPECTED,
        UserCancel,
        WARNING,
        WrongLocation,
        WrongToolRemoved,
        // Other spellings of the same results: the middleware reports Success, the lockers Ok and
        // the kiosk waits for OK or NoError, all for one successful result.
        OK = Ok,
        Success = Ok,
        NoError = Ok,
        SUCCESS = Success,
        FAILURE = Failure,
        FAILED = Failed
    }

    /// <summary>
    /// Buttons a message box offers.
    /// </summary>
    public enum ButtonOptions
    {
        Ok,
        Yes,
        // Other spellings of the single OK button.
        OK = Ok,
        OKButton = Ok,
        OkOnly = Ok
    }

    /// <summary>
    /// The device's spoken prompts; a member's name is its wav file's name (without ".wav") in the
    /// language folder, and its value is the file's index in file transfers.
    /// </summary>
    public enum SoundFiles
    {
        ATCFragmentMarkedDrawer,
        ATCFragmentScan2ndBadgeAudit,
        ATCFragmentScanToInitiate,
        ATCFragmentVerifyTool,
        BoxLocked,
        Goodbye,
        Issue_Tools,
        LogOut,
        Missing_Tool,
        NoColorMarkerFound01,
        READY,
        ReturnToolOfOtherEmployee,
        ScanBadge,
        ScanBadge2,
        Tag_Error,
        Take_Out_1,
        Tone1,
        Tool_Return_Count_1,
        Tools_Returned,
        TUT_LOCK_KEY_LOCK,
        TUT_LOCK_KEY_UNLOCK,
        UsbConnected,
        Wav_alarm_01,
        Wav_failure,
        Wav_into_a_pocket,
        WelcomeResponsibleAgent,
        WrongTagOrMissingTool01
    }

    /// <summary>
    /// Events a notification can be raised for. The members from EquipmentAcquired through
    /// ATC_Error are the tool status types NotificationSupport maps to status type ids 1 to 16;
    /// NotificationSupport relies on that block being contiguous.
    /// </summary>
    public enum NotificationEvents
    {
        BoxOffline,
        BoxOnline,
        BoxSystemError,
        ToolStatus,
        PastDueIssuedTool,
        StatusAlert,
        SystemError,
        DevicesAreOffline,
        DevicesAreOnline,
        EquipmentAcquired,
        AvailableOnCabinet,
        Calibrating,
        DueService,
        OutOfService,
        Configuration,
        Decommissioned,
        InTransitLost,
        InUse_IssuedAtCabinet,
        NotAudited,
        Quarantine,
        BoxOnlineStatus,
        MissingFromCabinet,
        SelfTest,
        BoxOfflineStatus,
        ATC_Error
    }

    /// <summary>
    /// Whether a profile grants admin-side tasks or device (box) tasks.
    /// </summary>
    public enum ProfileTypes
    {
        Admin,
        Device,
        // Other spellings of the same two kinds.
        Administrator = Admin,
        ADMIN_PROFILE = Admin,
        Box = Device,
        BOX_PROFILE = Device
    }
}
