/*
 * Gives every kind of logged event a fixed int code, and no two members share a value, so a code
 * read back as an int maps to at most one name. General system events use 0 to 30. Every later
 * block starts at a multiple of 0x800 and counts up in hex, so integer division by 0x800 gives the
 * block: ToolAdded 0x2009 / 0x800 = 4, the tool-record block. Source order does not set any value,
 * so the members declared at the end still fall inside their blocks. Conversions that go through
 * TypeDescriptor, such as bindings, use the converter named on the enum instead of the default
 * EnumConverter.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using AlriTra.Common;

namespace DranoRio
{
    /// <summary>
    /// Silences the StyleCop rule that names must start with an upper-case letter, so members such
    /// as CONFIRM_LOAD_ERROR_MAG stay as written.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1300:ElementMustBeginWithUpperCaseLetter", Justification = "Should be camel cased.")]
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum LogActions
    {
        /// <summary>
        /// As the zero value, this is also default(LogActions), so an unset field of this type,
        /// such as EventHistoryData.Action, reads as LogError.
        /// </summary>
        LogError = 0,
        SmtpParameterChange = 1,
        SystemError = 2,
        SystemSoftwareUpdated = 3,

        /// <summary>
        /// With the error flag set, any code reference to this member fails to compile, yet the
        /// number 4 stays defined, so an int 4 cast to LogActions still has a name.
        /// </summary>
        [Obsolete("Not used for new events", true)]
        LegacyAction = 4,               //Obsolete.  Was replaced with the other grouped actions       

        UserDefinedFieldTitleChange = 5,
        AuthenticationModeChange = 6,
        AuthenticationDomainAdded = 7,
        AuthenticationDomainDeleted = 8,
        MaintenanceDateEditLocked = 9,
        MaintenanceDateEditUnlocked = 10,
        DeviceBannerChange = 11,
        DeviceBannerOnChange = 12,
        DeviceBannerOffChange = 13,
        StatusSyncSignal = 14,
        SystemFilesUpdated = 15,
        ManualSystemSoftwareUpdate = 16,
        DeviceChargerShutdownDelayChange = 17,
        IssuedToolPastDueTimeLengthChange = 18,
        LicenseFileImportFromAdmin = 19,
        LicenseFileImportFromDevice = 20,
        LicenseFileImportFromAdminFail = 21,
        LicenseFileImportFromDeviceFail = 22,
        /// <summary>
        /// The general block runs 0 to 26 here and is carried on with 27 to 30 near the end of the
        /// enum.
        /// </summary>
        L5ConnectMigrationReadinessInfo = 23,
        EmailFailed = 24,
        InvalidFileRequest = 25,
        LoginFailed = 26,
        #region device events
        /// <summary>
        /// Device block, index 1 under division by 0x800; its codes run from 0x800 to 0x84C, with
        /// some numbers left without a member.
        /// </summary>
        BoxUnlocked = 0x00000800, //2048
        BoxLocked = 0x00000801,
        DrawerOpen = 0x00000802,
        DrawerClosed = 0x00000803,
        BadScan = 0x00000804,
        UnauthorizedUser = 0x00000805,
        DrawerTrainingStart = 0x00000806,
        DrawerTrainingComplete = 0x00000807,
        DrawerTrainingFailed = 0x00000808,
        BoxAuditStart = 0x00000809,
        BoxAuditcomplete = 0x0000080A,
        BoxAuditFailed = 0x0000080B,
        ServicePassword = 0x0000080C,
        Startup = 0x0000080D,
        Shutdown = 0x0000080E,
        SpontaneousLock = 0x0000080F,
        SpontaneousUnlock = 0x00000810,
        LockFail = 0x00000811,
        UnlockFail = 0x00000812,
        AutoLogout = 0x00000813,
        ArchiveImage = 0x00000814,
        BoxAdded = 0x00000815,
        DrawerTrainingNewTools = 0x00000816,
        ImproperShutdownDetected = 0x00000817,
        SystemConfigurationStarted = 0x00000818,
        SystemCalibrationStarted = 0x00000819,

        /// <summary>
        /// Retired but kept in place, so the codes after it keep their values:
        /// BoxAuditToolConfirmed stays 0x81B.
        /// </summary>
        [Obsolete("Not used for new events", true)]
        EmployeeToolTransfer = 0x0000081A,
        BoxAuditToolConfirmed = 0x0000081B,
        BoxAuditToolNotConfirmed = 0x0000081C,
        BoxAuditDrawerConfirmed = 0x0000081D,
        BoxAuditDrawerNotConfirmed = 0x0000081E,
        SystemCalibrationCompleted = 0x0000081F,
        SystemCalibrationCanceled = 0x00000820,
        SystemConfigurationCompleted = 0x00000821,
        SystemConfigurationCanceled = 0x00000822,

        /// <summary>
        /// Two retired codes in a row, 0x823 and 0x824; ToolToleranceChanged carries on at 0x825.
        /// </summary>
        [Obsolete("Not used for new events", true)]
        WindowsUpdateApplied = 0x00000823,
        [Obsolete("Not used for new events", true)]
        WindowsUpdateFailed = 0x00000824,
        ToolToleranceChanged = 0x00000825,
        DefaultToleranceChanged = 0x00000826,
        IncompleteDrawerScanUnresolved = 0x00000827,
        DoorOpened = 0x00000828,
        DoorClosed = 0x00000829,
        FileTransferRequest = 0x0000082A,
        DrawerInventoryUpdated = 0x0000082B,
        RfidInventoryUpdated = 0x0000082C,
        ServicePasswordFailed = 0x0000082D,
        ServiceAccessUnlocked = 0x0000082E,
        WindowsShutdown = 0x0000082F,
        BoxAuditUserTwo = 0x00000830,
        AccessDeniedIssuedTools = 0x00000831,
        /// <summary>
        /// The numbers jump here: 0x832 to 0x836 have no member, so such an int still casts to
        /// LogActions, but Enum.ToString gives the bare number.
        /// </summary>
        AccessDeniedBiometrics = 0x00000837, //2103
        AccessDeniedBiometricsError = 0x00000838,
        AccessDeniedBiometricsNoFile = 0x00000839,
        /// <summary>
        /// 0x83A has no member between AccessDeniedBiometricsNoFile and this one.
        /// </summary>
        DefineSystemCompleteDeleteDrawer = 0x0000083B,
        DefineSystemWindowProcessError = 0x0000083C,
        UpdateStatusNotifications = 0x0000083D,
        /// <summary>
        /// 0x83E has no member; the block resumes at 0x83F.
        /// </summary>
        AuditCancelled = 0x0000083F,
        BadAuthenticationPacketClosingSocket = 0x00000840,
        BadCompletionSessionUnauthenticated = 0x00000841,
        DropConnectionAfterBadCompletionSessionResultCode = 0x00000842,
        DropConnectionAfterBadPacketAuthenticationResultCode = 0x00000843,
        SocketClosedManually = 0x00000844,
        UserReportedCsi = 0x00000845,
        UserLoggedOutWithIds = 0x00000846,
        AssetScan = 0x00000847,
        DataImportBoxProfile = 0x00000848,
        DataImportBoxShadow = 0x00000849,
        DataImportBoxShadowDrawers = 0x0000084A,
        CONFIRM_LOAD_ERROR_MAG = 0x0000084B,
        CONFIRM_LOAD_ERROR_TOOL = 0x0000084C,
        #endregion
        #region box events
        /// <summary>
        /// Box-settings block, index 2; it ends at 0x1026 here and gains 0x1027 further down.
        /// </summary>
        BoxAddedChange = 0x00001000, //4096
        BoxNameChange = 0x00001001,
        BoxIdChange = 0x00001002,
        BoxEmployeeChange = 0x00001003,
        BoxGroupChange = 0x00001004,
        BoxLocationChange = 0x00001005,
        AuditImageChange = 0x00001006,
        DualAuditChange = 0x00001007,
        PromptOnCheckInChange = 0x00001008,

        /// <summary>
        /// Retired with a compile error on use; CompleteOpenChange keeps 0x100A after it.
        /// </summary>
        [Obsolete("Not used for new events", true)]
        AutoLogoutChange = 0x00001009,

        CompleteOpenChange = 0x0000100A,
        WorkOrderChange = 0x0000100B,
        BoxLanguageChange = 0x0000100C,
        BoxDeactivated = 0x0000100D,
        BoxResponsibleEmployeeChange = 0x0000100E,
        BoxInspectionDateChange = 0x0000100F,
        BoxNotesChange = 0x00001010,
        BoxSecondLookKitVerifyChange = 0x00001011,
        BoxAuditDrawerConfirmChange = 0x00001012,
        BoxAuditIssuedToolConfirmChange = 0x00001013,
        BoxAudioAlertLevelChange = 0x00001014,
        BoxImageQualityChange = 0x00001015,
        DeviceServiceAccessChange = 0x00001016,
        DeviceLocalFileServerChange = 0x00001017,
        /// <summary>
        /// Each on/off option in this block has its own pair of codes, enabled then disabled,
        /// instead of one code with a value.
        /// </summary>
        LogOutWarningEnabled = 0x00001018,
        LogOutWarningDisabled = 0x00001019,
        BoxInheritOptionsChange = 0x0000101A,
        BoxZoneChange = 0x0000101B,
        DrawerOpenTimeoutAudioWarningEnabled = 0x0000101C,
        DrawerOpenTimeoutAudioWarningDisabled = 0x0000101D,
        DrawerOpenTimeoutAudioWarningChanged = 0x0000101E,
        DrawerOpenTimeoutLockBoxEnabled = 0x0000101F,
        DrawerOpenTimeoutLockBoxDisabled = 0x00001020,
        DrawerOpenTimeoutLockBoxChanged = 0x00001021,
        InactivityTimeoutEnabled = 0x00001022,
        InactivityTimeoutDisabled = 0x00001023,
        InactivityTimeoutChanged = 0x00001024,
        BoxConfigUpdated = 0x00001025,
        BoxActinvatedChange = 0x00001026,
        #endregion
        #region tool events
        /// <summary>
        /// Tool-event block, index 3; its last code here is 0x1817, with 0x1818 added near the end
        /// of the enum.
        /// </summary>
        ToolIssued = 0x00001800, //6144
        ToolReturned = 0x00001801,
        WrongTool = 0x00001802,
        WrongToolCleared = 0x00001803,
        SingleToolTrainingStart = 0x00001804,
        SingleToolTrainingComplete = 0x00001805,
        SingleToolTrainingFailed = 0x00001806,
        ToolIssuedBadStatus = 0x00001807,
        ToolReturnVerified = 0x00001808,
        ToolAliasCreated = 0x00001809,
        ToolAliasChanged = 0x0000180A,
        ToolAliasDeleted = 0x0000180B,
        OtherUserToolReturnDeclined = 0x0000180C,
        OtherUserToolReturnAccepted = 0x0000180D,
        ToolReturnNotVerified = 0x0000180E,
        ToolAliasDefaultAdded = 0x0000180F,
        ToolAliasDefaultRemoved = 0x00001810,
        TagConflictDuringAdd = 0x00001811,
        IncorrectTag = 0x00001812,
        MissingTag = 0x00001813,
        DuplicateTag = 0x00001814,
        ToolTakenOut = 0x00001815,
        ItemRemoved = 0x00001816,
        ToolReassigned = 0x00001817,
        #endregion
        #region Tool CRUD
        /// <summary>
        /// Tool-record block, index 4; its codes run from 0x2000 to 0x201A, with 0x201B added near
        /// the end.
        /// </summary>
        StatusChange = 0x00002000, //8192
        ToolNameChange = 0x00002001,
        PartNumberChange = 0x00002002,
        ToolVerificationChange = 0x00002003,
        CalibrationChange = 0x00002004,
        InspectionChange = 0x00002005,
        AdminStatusChange = 0x00002006,
        ToolPocketSwap = 0x00002007,
        ToolCustodyChange = 0x00002008,
        ToolAdded = 0x00002009,
        ToolDeactivated = 0x0000200A,
        /// <summary>
        /// The two user-defined field codes are not adjacent: field 01 is 0x200B and field 02 is
        /// 0x2010.
        /// </summary>
        ToolUserDefinedField01Change = 0x0000200B,
        StatusSet = 0x0000200C,
        StatusCleared = 0x0000200D,
        StatusUpdateSet = 0x0000200E,
        StatusUpdateClear = 0x0000200F,
        ToolUserDefinedField02Change = 0x00002010,
        ToolTagChange = 0x00002011,
        StatusUpdateAdminSet = 0x00002012,
        StatusUpdateAdminClear = 0x00002013,
        InventoryPhotoChange = 0x00002014,
        AliasPhotoChange = 0x00002015,
        ToolPocketSwapPair = 0x00002016,
        AddedColorTag = 0x00002017,
        DeletedColorTag = 0x00002018,
        FailedToAddDuplicateColorTag = 0x00002019,
        DeviceStorageChange = 0x0000201A,
        #endregion
        #region Employee CRUD
        /// <summary>
        /// Employee block, index 5.
        /// </summary>
        EmployeeAddedChange = 0x00002800, //10240
        EmployeeNameChange = 0x00002801,

        /// <summary>
        /// This code and the next are retired with a compile error on use; EmployeeNumberChange
        /// keeps 0x2804.
        /// </summary>
        [Obsolete("Not used for new events", true)]
        EmployeeSuperViewerChange = 0x00002802,

        [Obsolete("Not used for new events", true)]
        EmployeeSuperUserChange = 0x00002803,

        EmployeeNumberChange = 0x00002804,
        EmployeeUserNameChange = 0x00002805,
        EmployeePasswordChange = 0x00002806,
        EmployeeBadgeChange = 0x00002807,
        EmployeeBoxChange = 0x00002808,
        EmployeeGroupChange = 0x00002809,
        EmployeePhotoChange = 0x0000280A,
        EmployeeDeactivated = 0x0000280B,
        EmployeeReactivated = 0x0000280C,
        EmployeeEmailChange = 0x0000280D,
        EmployeeCellPhoneChange = 0x0000280E,
        EmployeeCarrierChange = 0x0000280F,
        EmployeeAdminProfileChange = 0x00002810,
        EmployeeZoneChange = 0x00002811,
        /// <summary>
        /// The numbers jump from 0x2811 to 0x2825, so 0x2812 to 0x2824 have no member.
        /// </summary>
        EmployeeBiometricsUpdated = 0x00002825,
        EmployeeBiometricsRemoved = 0x00002826,
        EmployeeBiometricsFaceUpdated = 0x00002827,
        EmployeeBiometricsFaceRemoved = 0x00002828,
        #endregion
        #region Group CRUD
        /// <summary>
        /// Group block, index 6; offsets do not match the box block, so a group code cannot be
        /// worked out from its box code: DualAuditChange is 0x1007 but GroupDualAuditChange is
        /// 0x3006.
        /// </summary>
        GroupAddedChange = 0x00003000, //12288
        GroupNameChange = 0x00003001,
        GroupEmployeeChange = 0x00003002,
        GroupBoxChange = 0x00003003,
        GroupLocationChange = 0x00003004,
        GroupAuditImageChange = 0x00003005,
        GroupDualAuditChange = 0x00003006,
        GroupPromptOnCheckInChange = 0x00003007,

        /// <summary>
        /// Retired; GroupCompleteOpenChange keeps 0x3009.
        /// </summary>
        [Obsolete("Not used for new events", true)]
        GroupAutoLogoutChange = 0x00003008,

        GroupCompleteOpenChange = 0x00003009,
        GroupWorkOrderChange = 0x0000300A,
        GroupDeactivated = 0x0000300B,
        GroupReactivated = 0x0000300C,
        GroupSecondLookKitVerifyChange = 0x0000300D,
        GroupBoxAuditDrawerConfirmChange = 0x0000300E,
        GroupBoxAuditIssuedToolConfirmChange = 0x0000300F,
        GroupAudioAlertLevelChange = 0x00003010,
        GroupImageQualityChange = 0x00003011,
        GroupLogOutWarningEnabled = 0x00003012,
        GroupLogOutWarningDisabled = 0x00003013,
        GroupUpdateDevicesToInheritOptions = 0x00003014,
        GroupFileServerChange = 0x00003015,
        GroupLanguageChange = 0x00003016,
        GroupOptionsEnabled = 0x00003017,
        GroupOptionsDisabled = 0x00003018,
        GroupZoneChange = 0x00003019,
        #endregion Group
        #region Location CRUD
        /// <summary>
        /// Parent-location block, index 7.
        /// </summary>
        ParentAddedChange = 0x00003800, //14336
        ParentNameChange = 0x00003801,
        ParentChildChange = 0x00003802,
        ParentBoxChange = 0x00003803,

        /// <summary>
        /// Retired with a compile error on use, as is ParentLocationAdded at 0x3807; the codes
        /// around them keep their numbers.
        /// </summary>
        [Obsolete("Redundant", true)]
        ParentGroupChange = 0x00003804,

        ParentDeactivated = 0x00003805,
        ParentReactivated = 0x00003806,
        [Obsolete("Redundant", true)]
        ParentLocationAdded = 0x00003807,
        ParentWorkOrderEnabled = 0x00003808,
        ParentWorkOrderDisabled = 0x00003809,
        ParentLocationZoneChanged = 0x0000380A,

        /// <summary>
        /// Child locations share the region with parents but start a block of their own, index 8.
        /// </summary>
        ChildAddedChange = 0x00004000, //16384
        ChildNameChange = 0x00004001,

        /// <summary>
        /// Retired; ChildDeactivated keeps 0x4003.
        /// </summary>
        [Obsolete("Redundant", true)]
        ChildParentChange = 0x00004002,

        ChildDeactivated = 0x00004003,
        ChildReactivated = 0x00004004,
        ChildLocationAdded = 0x00004005,
        ChildWorkOrderEnabled = 0x00004006,
        ChildWorkOrderDisabled = 0x00004007,
        ChildLocationZoneChanged = 0x00004008,
        #endregion
        #region battery actions
        /// <summary>
        /// Battery block, index 9.
        /// </summary>
        BatteryEjected = 0x00004800, //18432
        BatteryInserted = 0x00004801,
        LowBatteryShutdown = 0x00004802,
        LowBatteryEmergencyShutdown = 0x00004803,
        Battery = 0x00004804,
        #endregion
        #region local file server actions
        /// <summary>
        /// Local file server block, index 10.
        /// </summary>
        LocalFileServerDeleted = 0x00005000, //20480
        LocalFileServerAdded = 0x00005001,
        LocalFileServerPathChanged = 0x00005002,
        LocalFileServerNotesChanged = 0x00005003,
        #endregion
        #region property access
        /// <summary>
        /// Profile block, index 11: 0x5800 to 0x5809, with admin and device variants mixed.
        /// </summary>
        ProfileAdminAdded = 0x00005800, //22528
        ProfileDeviceAdded = 0x00005801,
        ProfileAdminNameChanged = 0x00005802,
        ProfileDeviceNameChanged = 0x00005803,
        ProfileAdminPermissionAdded = 0x00005804,
        ProfileAdminPermissionRemoved = 0x00005805,
        ProfileDevicePermissionAdded = 0x00005806,
        ProfileDevicePermissionRemoved = 0x00005807,
        ProfileAdminRemoved = 0x00005808,
        ProfileDeviceRemoved = 0x00005809,
        #endregion
        #region notifications
        /// <summary>
        /// Notification block, index 12: 0x6000 to 0x6003.
        /// </summary>
        NotificationEmailAdded = 0x00006000,
        NotificationEmailRemoved = 0x00006001,
        NotificationTextAdded = 0x00006002,
        NotificationTextRemoved = 0x00006003,

        #endregion
        #region states
        /// <summary>
        /// Status-type block, index 13; from 0x6803 to 0x6816 each Enabled member has an odd code
        /// and the Disabled member after it the next even code, for example 0x6803 and 0x6804.
        /// </summary>
        StatusTypeNameCommonChanged = 0x00006800,
        StatusTypeNameAbbreviationChanged = 0x00006801,
        StatusTypeBackgroundColorChanged = 0x00006802,
        StatusTypeToolboxEnabled = 0x00006803,
        StatusTypeToolboxDisabled = 0x00006804,
        StatusTypeLockerEnabled = 0x00006805,
        StatusTypeLockerDisabled = 0x00006806,
        StatusTypeRfidToolboxEnabled = 0x00006807,
        StatusTypeRfidToolboxDisabled = 0x00006808,
        StatusTypeToolCribEnabled = 0x00006809,
        StatusTypeToolCribDisabled = 0x0000680A,
        StatusTypeIssuedWarningEnabled = 0x0000680B,
        StatusTypeIssuedWarningDisabled = 0x0000680C,
        StatusTypeGenerateAlertEnabled = 0x0000680D,
        StatusTypeGenerateAlertDisabled = 0x0000680E,
        StatusTypeHideIssuedToolStateEnabled = 0x0000680F,
        StatusTypeHideIssuedToolStateDisabled = 0x00006810,
        StatusTypeReturnClearPromptEnabled = 0x00006811,
        StatusTypeReturnClearPromptDisabled = 0x00006812,
        StatusTypeBlockSetWhenPresentEnabled = 0x00006813,
        StatusTypeBlockSetWhenPresentDisabled = 0x00006814,
        StatusTypeReturnWarningEnabled = 0x00006815,
        StatusTypeReturnWarningDisabled = 0x00006816,
        #endregion states
        #region zones

        /// <summary>
        /// Zone block, index 14: 0x7000 to 0x7003.
        /// </summary>
        ZoneAdded = 0x00007000,
        ZoneDeleted = 0x00007001,
        ZoneNameChanged = 0x00007002,
        ZoneDescriptionChanged = 0x00007003,
        #endregion
        #region reports
        /// <summary>
        /// Report block, index 15; the scheduled-report codes follow the two custom-report ones.
        /// </summary>
        CustomReportAdded = 0x00007800,  //30720
        CustomReportDeleted = 0x00007801,  //30721
        ScheduledReportAdded = 0x00007802,
        ScheduledReportDeleted = 0x00007803,
        ScheduledReportDescriptionChanged = 0x00007804,
        ScheduledReportReportChanged = 0x00007805,
        ScheduledReportRecipientChanged = 0x00007806,
        ScheduledReportTimeChanged = 0x00007807,
        ScheduledReportFilterChanged = 0x00007808,
        #endregion reports
        // Members the service (007) logs that had no code yet, each given an unused value in its group.
        LicenseFileUploadedSuccessfully = 27,
        /// <summary>
        /// Together with the member above, these take 27 to 30, the next numbers after LoginFailed
        /// = 26 in the general block.
        /// </summary>
        LicenseFileModifiedSuccessfully = 28,
        LicenseFileUploadFailure = 29,
        LicenseFileModifiedFailure = 30,
        /// <summary>
        /// 0x1027 follows BoxActinvatedChange 0x1026, so it sorts with the box codes in
        /// Enum.GetValues.
        /// </summary>
        BoxLogOutWarningChanged = 0x00001027,
        /// <summary>
        /// 0x1818 follows ToolReassigned 0x1817.
        /// </summary>
        ToolTagConflict = 0x00001818,
        /// <summary>
        /// 0x201B follows DeviceStorageChange 0x201A.
        /// </summary>
        ToolColorTagRemove = 0x0000201B,
        /// <summary>
        /// 0x2829 follows EmployeeBiometricsFaceRemoved 0x2828.
        /// </summary>
        EditEmployeeGeneral = 0x00002829,
        /// <summary>
        /// 0x301A follows GroupZoneChange 0x3019.
        /// </summary>
        UserGroupLogOutWarningChanged = 0x0000301A,
    }
}
