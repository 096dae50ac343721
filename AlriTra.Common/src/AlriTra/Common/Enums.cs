using System;
using System.ComponentModel;

namespace AlriTra.Common
{
    /// <summary>
    /// Device-side permissions a box profile grants; the members are the keys of ProfileConsts'
    /// box tables.
    /// </summary>
    [TypeConverter(typeof(BoxProfileTasksEnumConverter))]
    public enum BoxProfileTasks
    {
        BoxAudit,
        DateTimeSettings,
        DrawerTraining,
        GenerateValidScan,
        NetworkSettings,
        Options,
        PowerOff,
        ToolTolerances,
        TouchscreenCalibration,
        SingleToolTraining,
        AllowMultipleBoxIssuedTools,
        BypassBiometricScan,
        Set1,
        Clear1,
        Set2,
        Clear2,
        Set3,
        Clear3,
        Set4,
        Clear4,
        Set5,
        Clear5,
        Set6,
        Clear6,
        Set7,
        Clear7,
        Set8,
        Clear8,
        Set12,
        Clear12,
        Set13,
        Clear13,
        Set14,
        Clear14,
        Set15,
        Clear15,
        Clear16,
        ChangeStatusForOtherUserIssuedTool,
        BypassBadgeVerify,
        ViewInfo,
        ChangeToolInfo,
        ChangeCalibrationDate,
        ChangeInspectionDate,
        TransferCustody,
        ChangeBoxGroupInfo,
        ChangeBoxGroupOptions,
        ChangeBoxGroupPermissions,
        PerformBoxMaintenance,
        TroubleshootService,
        LeaveService,
        OperatingSystemAccess,
        NotificationsEdit,
        Open,
    }

    /// <summary>
    /// Admin-side permissions an admin profile grants; the members are the keys of ProfileConsts'
    /// admin tables.
    /// </summary>
    [TypeConverter(typeof(AdminProfileTasksEnumConverter))]
    public enum AdminProfileTasks
    {
        CreateToolAlias,
        AddRemoveBox,
        AddRemoveEmployee,
        UpdateEmployeeInfo,
        DisplayEmployeeList,
        AddRemoveGroup,
        AddRemoveLocation,
        UpdateLocations,
        ReportsTab,
        PreferencesTab,
        FullBoxAccess,
        FullBoxCalibration,
        FullBoxInspection,
        FullBoxViewer,
        CreateProfiles,
        AdminEventsViewer,
        ZoneAdmin,
        EditZones,
        LocationsViewAll,
        EditScheduledReports,
        MultipleBoxIssuedToolCheck,
    }

    /// <summary>
    /// The nine UI languages, in the order ToCultureString lists them.
    /// </summary>
    [TypeConverter(typeof(LanguagesLocalizedEnumConverter))]
    public enum Languages
    {
        English,
        French,
        German,
        Italian,
        Portuguese,
        Spanish,
        Korean,
        Japanese,
        Chinese
    }

    /// <summary>
    /// Hardware kinds. WcfStatusType.GetRemovedFromHardware has a case for every member, so the
    /// set is exactly these four.
    /// </summary>
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum DeviceHardwareTypes
    {
        Toolbox,
        RFID_Toolbox,
        Locker,
        Tool_Crib
    }

    /// <summary>
    /// How a device detects its tools; a device may combine several.
    /// </summary>
    [Flags]
    public enum DetectionTypeFlags
    {
        Invalid = 0,
        CameraSystem = 1,
        RFIDSystem = 2,
        SolidStateSystem = 4,
        ExtendedCameraSystem = 8,
        Attached = 16,
        // Shorter spellings other parts use for the same flags.
        Camera = CameraSystem,
        Vision = CameraSystem,
        Rfid = RFIDSystem
    }

    [TypeConverter(typeof(BiometricsResultLocalizedEnumConverter))]
    public enum BiometricsResult
    {
        OK,
        // The same result: the face login reports OK for a match, the kiosk waits for Success.
        Success = OK,
        Failed,
        Failure,
        Canceled,
        Cancelled,
        HardwareError,
        MissingComponents,
        NeurotecLibrariesMissing,
        NoReferenceSubject,
        NoTemplateAvailable,
        NotAvailable,
        UnknownError
    }

    [TypeConverter(typeof(ImageStorageOptionsLocalizedEnumConverter))]
    public enum ImageStorageOptions
    {
        NoImages,
        CompressedOnly,
        RawAndCompressed,
        StoreAll,
        StoreInTrainingFull
    }

    [TypeConverter(typeof(BoxAuditConfirmOptionsLocalizedEnumConverter))]
    public enum BoxAuditConfirmOptions
    {
        None,
        DrawerOpenOnly,
        IssuedToolsOnly,
        Both
    }

    [TypeConverter(typeof(ReportAttachmentTypeLocalizedEnumConverter))]
    public enum ReportAttachmentType
    {
        Pdf,
        Excel,
        CommaDelimited,
        Html,
        Rtf,
        Text
    }

    /// <summary>
    /// Licensed features; Level5License.IsLicensed matches a member's name against a feature's
    /// Name in the licence file.
    /// </summary>
    public enum FeatureNames
    {
    }

    public enum Direction
    {
        Clockwise,
        CounterClockwise
    }

    /// <summary>
    /// Kinds of file the device and admin exchange or store. Each spelling the parts use is a
    /// member of its own.
    /// </summary>
    public enum FileTypes
    {
        Sound_En,
        Sound_Fr,
        Sound_De,
        Sound_It,
        Sound_Pt,
        Sound_Es,
        Sound_Ko,
        Sound_Ja,
        Sound_Zh,
        ADMIN_UPDATE_ZIP,
        ALIAS_IMAGE,
        AdSim,
        AdminFiles,
        Administrator,
        AliasAvatar,
        ApplicationUpdate,
        ArchiveImageCompressed,
        ArchiveImageNormal,
        ArchivedImage,
        ArchivedImages,
        Avatar,
        BOX_UPDATE_ZIP,
        Biometrics,
        BoardImage,
        Box,
        CompiledVbScript,
        ConfirmedTransactionReport,
        Csf,
        CustomReport,
        CustomReportArchive,
        CustomReportDefinitionZipFile,
        DRAWER_FOAM,
        DRAWER_TRAINING,
        DailyTransactionReportZip,
        DatabaseBackup,
        DatabaseMysql,
        DeviceDatabaseBackup,
        DeviceFile,
        DeviceFileRequest,
        DeviceFiles,
        DeviceUpload,
        DrawerImage,
        EMPLOYEE_BIOMETRICS,
        EMPLOYEE_BIOMETRICS_FACE,
        EMPLOYEE_IMAGE,
        EmployeeBiometrics,
        EmployeeFace,
        EmployeeFingerprint,
        EmployeeImage,
        EnglishBeepAllowed,
        EnglishBeepLeft,
        EnglishBeepRight,
        EnglishLeft,
        EnglishRight,
        EnglishWarn,
        EventLogReport,
        Faces,
        FlatTransaction_TransactionReport,
        Foam,
        FoamData,
        FoamFile,
        INVENTORY_IMAGE,
        Image,
        InvalidFile,
        InventoryReport,
        ItemAliasImage,
        ItemImages,
        ItemImagesNew,
        ItemInventoryImage,
        Jpeg,
        Kit_TransactionReport,
        License,
        LogFile,
        LowerAuditImage,
        MonthlyTransactionReportZip,
        REPORT,
        Report,
        SavedReport,
        ScheduledReport,
        ServiceCode,
        ServiceLogFiles,
        ServiceProcessorCode,
        Software,
        SpanishLeft,
        SpanishRight,
        SpanishWarn,
        SystemFiles,
        SystemUpload,
        TempFile,
        TemporaryStorage,
        ToolImage,
        ToolTransactionReport,
        TrainingImage,
        TransactionReportExcelArchiveImage,
        TransactionReportExcelNormalImage,
        UpdateFile,
        UpdateSoftwareFiles,
        UpdateSystemFiles,
        UpperAuditImage,
        VendTransactionReport,
        WarnFoamImage,
        WeeklyTransactionReportZip,
        Zip
    }

    /// <summary>
    /// Tool status types; a member's value is the status type id (StatusTypeConsts.IdMin is 1).
    /// </summary>
    [TypeConverter(typeof(ToolStateLocalizedEnumConverter))]
    public enum ToolState
    {
        NOT_AVAILABLE = 1,
        NOT_ISSUED,
        NOT_RECEIVED,
        NOT_RETURNED,
        LOST,
        OUT_FOR_CALIBRATION,
        OUT_FOR_INSPECTION,
        OUT_FOR_REPLACE_OR_REPAIR,
        CALIBRATION_OVERDUE = 9,
        INSPECTION_OVERDUE = 10,
        WRONG_TOOL = 11,
        USER_DID_NOT_CONFIRM,
        CALIBRATION_REQUESTED,
        INSPECTION_REQUESTED,
        REPAIR_REQUESTED,
        REPLACEMENT_REQUESTED,
        AvailableLocked,
        CheckedIn,
        CheckedOut,
        Cleared,
        ExistanceProven,
        IncorrectPocketVerification,
        ManualDatabaseChange,
        Missing,
        MissingTool,
        RemovalRequired,
        ReplacementRequired,
        ScanFailure,
        Staged,
        ToolInserted,
        WrongLocation,
        WrongPocket
    }
}
