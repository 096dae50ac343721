-- ATC-Administrator database, part 2 of 4 (run on ATC-Administrator: the tables).
-- Written for the EF model of AtcAdminDatabase (AtcAdminDbModel.ssdl) and the SQL of AdminSqlDal.
-- ServiceConfig runs the four parts in order on the chosen server and splits each at its batch separator lines.
IF OBJECT_ID(N'dbo.ApplyToAllParts', N'U') IS NULL
CREATE TABLE [dbo].[ApplyToAllParts] (
    [PartNumber] nvarchar(50) NOT NULL,
    [ToolName] nvarchar(255) NOT NULL,
    [VerificationRequired] bit NOT NULL,
    [Id] int IDENTITY(1,1) NOT NULL,
    [ImageUpdated] datetime NULL,
    CONSTRAINT [PK_ApplyToAllParts] PRIMARY KEY ([PartNumber])
)
GO
IF OBJECT_ID(N'dbo.Boxes', N'U') IS NULL
CREATE TABLE [dbo].[Boxes] (
    [SerialNumber] nvarchar(50) NOT NULL,
    [BoxId] nvarchar(255) NOT NULL,
    [BoxName] nvarchar(255) NOT NULL,
    [SoftwareVersion] nvarchar(255) NOT NULL,
    [AuditImages] nvarchar(255) NOT NULL,
    [DualAudit] bit NOT NULL,
    [NotYourToolPrompt] bit NOT NULL,
    [AutoLogoutTime] float NOT NULL,
    [AutoLogoutEnabled] bit NOT NULL,
    [CompleteOpens] bit NOT NULL,
    [Deactivated] bit NOT NULL,
    [ComputerName] nvarchar(255) NOT NULL,
    [Language] nvarchar(255) NOT NULL,
    [WorkOrderEntryEnabled] bit NOT NULL,
    [Port] int NOT NULL,
    [EmployeeId] int NULL,
    [InspectionDate] datetime NULL,
    [Notes] nvarchar(max) NULL,
    [SecondLookKitVerify] bit NOT NULL,
    [BoxAuditDrawerConfirm] bit NOT NULL,
    [AudioAlertLevel] int NOT NULL,
    [BoxAuditToolConfirm] bit NOT NULL,
    [ImageQuality] int NOT NULL,
    [LocalFileServerId] int NULL,
    [HardwareConfig] int NOT NULL,
    [LogOutWarning] int NOT NULL,
    [InheritedOptions] int NULL,
    [ZoneId] int NULL,
    [InactivityTimeout] int NOT NULL,
    [DrawerOpenTimeout] int NOT NULL,
    [DrawerOpenLegacy] bit NOT NULL,
    CONSTRAINT [PK_Boxes] PRIMARY KEY ([SerialNumber])
)
GO
IF OBJECT_ID(N'dbo.ChildLocations', N'U') IS NULL
CREATE TABLE [dbo].[ChildLocations] (
    [ChildId] int IDENTITY(1,1) NOT NULL,
    [Location] nvarchar(255) NOT NULL,
    [Deactivated] bit NOT NULL,
    [WorkOrderEntryEnabled] bit NOT NULL,
    [ZoneId] int NULL,
    CONSTRAINT [PK_ChildLocations] PRIMARY KEY ([ChildId])
)
GO
IF OBJECT_ID(N'dbo.CombinedMaintenance', N'U') IS NULL
CREATE TABLE [dbo].[CombinedMaintenance] (
    [ToolId] int NOT NULL,
    [SerialNumber] nvarchar(50) NOT NULL,
    [Type] int NOT NULL,
    [DueDate] datetime NULL,
    [Interval] int NULL,
    [Uses] int NULL,
    [Interval2] int NULL,
    CONSTRAINT [PK_CombinedMaintenance] PRIMARY KEY ([ToolId], [SerialNumber], [Type])
)
GO
IF OBJECT_ID(N'dbo.Employees', N'U') IS NULL
CREATE TABLE [dbo].[Employees] (
    [EmployeeId] int IDENTITY(1,1) NOT NULL,
    [EmployeeNumber] nvarchar(255) NOT NULL,
    [Password] nvarchar(255) NULL,
    [ForcePasswordChange] bit NOT NULL,
    [BadgeNumber] nvarchar(255) NULL,
    [Title] nvarchar(255) NULL,
    [FirstName] nvarchar(255) NULL,
    [MiddleInitial] nvarchar(255) NULL,
    [LastName] nvarchar(255) NOT NULL,
    [Photo] nvarchar(max) NULL,
    [Deactivated] bit NOT NULL,
    [Email] nvarchar(255) NULL,
    [CellPhone] nvarchar(255) NULL,
    [Carrier] int NULL,
    [ProfileId] int NOT NULL,
    [UserName] nvarchar(255) NULL,
    [ImageUpdated] datetime NULL,
    [ZoneId] int NULL,
    [BiometricsUpdated] datetime NULL,
    [BiometricsFaceUpdated] datetime NULL,
    CONSTRAINT [PK_Employees] PRIMARY KEY ([EmployeeId])
)
GO
IF OBJECT_ID(N'dbo.Employees_Boxes', N'U') IS NULL
CREATE TABLE [dbo].[Employees_Boxes] (
    [EmployeeId] int NOT NULL,
    [SerialNumber] nvarchar(50) NOT NULL,
    [ProfileId] int NOT NULL,
    CONSTRAINT [PK_Employees_Boxes] PRIMARY KEY ([EmployeeId], [SerialNumber])
)
GO
IF OBJECT_ID(N'dbo.Employees_Groups', N'U') IS NULL
CREATE TABLE [dbo].[Employees_Groups] (
    [EmployeeId] int NOT NULL,
    [GroupId] int NOT NULL,
    [ProfileId] int NOT NULL,
    CONSTRAINT [PK_Employees_Groups] PRIMARY KEY ([EmployeeId], [GroupId])
)
GO
IF OBJECT_ID(N'dbo.EventLog', N'U') IS NULL
CREATE TABLE [dbo].[EventLog] (
    [EventId] int IDENTITY(1,1) NOT NULL,
    [EventTime] datetime NOT NULL,
    [ToolId] int NULL,
    [SerialNumber] nvarchar(50) NULL,
    [EmployeeId] int NULL,
    [ParentId] int NULL,
    [ChildId] int NULL,
    [Drawer] int NULL,
    [Image] nvarchar(max) NULL,
    [Data] nvarchar(max) NULL,
    [WorkOrder] nvarchar(255) NULL,
    [AffectedEmployeeId] int NULL,
    [ActionId] int NOT NULL,
    [RoiId] int NULL,
    [GroupId] int NULL,
    CONSTRAINT [PK_EventLog] PRIMARY KEY ([EventId])
)
GO
IF OBJECT_ID(N'dbo.Groups', N'U') IS NULL
CREATE TABLE [dbo].[Groups] (
    [GroupId] int IDENTITY(1,1) NOT NULL,
    [Name] nvarchar(255) NOT NULL,
    [AuditImages] nvarchar(255) NOT NULL,
    [DualAudit] bit NOT NULL,
    [NotYourToolPrompt] bit NOT NULL,
    [AutoLogoutTime] float NOT NULL,
    [CompleteOpens] bit NOT NULL,
    [Deactivated] bit NOT NULL,
    [AutoLogoutEnabled] bit NULL,
    [WorkOrderEntryEnabled] bit NOT NULL,
    [SecondLookKitVerify] bit NOT NULL,
    [BoxAuditDrawerConfirm] bit NOT NULL,
    [AudioAlertLevel] int NOT NULL,
    [BoxAuditToolConfirm] bit NOT NULL,
    [ImageQuality] int NOT NULL,
    [Language] nvarchar(255) NOT NULL,
    [OptionsEnabled] bit NOT NULL,
    [LocalFileServerId] int NULL,
    [LogOutWarning] int NOT NULL,
    [ZoneId] int NULL,
    [InactivityTimeout] int NOT NULL,
    [DrawerOpenTimeout] int NOT NULL,
    [DrawerOpenLegacy] bit NOT NULL,
    CONSTRAINT [PK_Groups] PRIMARY KEY ([GroupId])
)
GO
IF OBJECT_ID(N'dbo.IssuedTools', N'U') IS NULL
CREATE TABLE [dbo].[IssuedTools] (
    [SerialNumber] nvarchar(50) NOT NULL,
    [ToolID] int NOT NULL,
    [DateIssued] datetime NOT NULL,
    [EmployeeId] int NOT NULL,
    [ParentId] int NULL,
    [ChildId] int NULL,
    [WorkOrder] nvarchar(255) NULL,
    [PastDueSent] bit NOT NULL,
    CONSTRAINT [PK_IssuedTools] PRIMARY KEY ([SerialNumber], [ToolID])
)
GO
IF OBJECT_ID(N'dbo.LocalFileServers', N'U') IS NULL
CREATE TABLE [dbo].[LocalFileServers] (
    [Id] int IDENTITY(1,1) NOT NULL,
    [ServerPath] nvarchar(255) NOT NULL,
    [Notes] nvarchar(max) NULL,
    CONSTRAINT [PK_LocalFileServers] PRIMARY KEY ([Id])
)
GO
IF OBJECT_ID(N'dbo.Notifications', N'U') IS NULL
CREATE TABLE [dbo].[Notifications] (
    [NotificationId] int IDENTITY(1,1) NOT NULL,
    [EmployeeId] int NULL,
    [SerialNumber] nvarchar(50) NULL,
    [GroupId] int NULL,
    [Email] bit NOT NULL,
    [Text] bit NOT NULL,
    [EventId] int NOT NULL,
    [EmployeeGroupId] int NULL,
    CONSTRAINT [PK_Notifications] PRIMARY KEY ([NotificationId])
)
GO
IF OBJECT_ID(N'dbo.Parameters', N'U') IS NULL
CREATE TABLE [dbo].[Parameters] (
    [ParametersKey] int IDENTITY(1,1) NOT NULL,
    [Name] nvarchar(255) NULL,
    [ValueText] nvarchar(max) NULL,
    [ValueDateTime] datetime NULL,
    [ValueLong] int NULL,
    [ValueDouble] float NULL,
    [ValueBoolean] bit NULL,
    CONSTRAINT [PK_Parameters] PRIMARY KEY ([ParametersKey])
)
GO
IF OBJECT_ID(N'dbo.ParentLocations', N'U') IS NULL
CREATE TABLE [dbo].[ParentLocations] (
    [ParentId] int IDENTITY(1,1) NOT NULL,
    [Location] nvarchar(255) NOT NULL,
    [Deactivated] bit NOT NULL,
    [WorkOrderEntryEnabled] bit NOT NULL,
    [ZoneId] int NULL,
    CONSTRAINT [PK_ParentLocations] PRIMARY KEY ([ParentId])
)
GO
IF OBJECT_ID(N'dbo.PendingUpdates', N'U') IS NULL
CREATE TABLE [dbo].[PendingUpdates] (
    [UpdateId] int IDENTITY(1,1) NOT NULL,
    [BoxSerialNumber] nvarchar(50) NOT NULL,
    [ToolId] int NULL,
    [BoxUpdate] bit NULL,
    [EmployeeId] int NULL,
    [DateUpdated] datetime NOT NULL,
    CONSTRAINT [PK_PendingUpdates] PRIMARY KEY ([UpdateId])
)
GO
IF OBJECT_ID(N'dbo.ROICoordinates', N'U') IS NULL
CREATE TABLE [dbo].[ROICoordinates] (
    [x] int NOT NULL,
    [y] int NOT NULL,
    [width] int NOT NULL,
    [height] int NOT NULL,
    [RoiId] int IDENTITY(1,1) NOT NULL,
    CONSTRAINT [PK_ROICoordinates] PRIMARY KEY ([RoiId])
)
GO
IF OBJECT_ID(N'dbo.ToolOriginalPartNumbers', N'U') IS NULL
CREATE TABLE [dbo].[ToolOriginalPartNumbers] (
    [OriginalPartNumber] nvarchar(50) NOT NULL,
    [PartNumber] nvarchar(50) NOT NULL,
    CONSTRAINT [PK_ToolOriginalPartNumbers] PRIMARY KEY ([OriginalPartNumber])
)
GO
IF OBJECT_ID(N'dbo.Tools', N'U') IS NULL
CREATE TABLE [dbo].[Tools] (
    [ToolId] int NOT NULL,
    [SerialNumber] nvarchar(50) NOT NULL,
    [ToolName] nvarchar(255) NOT NULL,
    [PartNumber] nvarchar(50) NOT NULL,
    [Drawer] int NOT NULL,
    [TimesIssued] int NOT NULL,
    [VerificationRequired] bit NOT NULL,
    [Deactivated] bit NOT NULL,
    [DefaultPartNumber] nvarchar(50) NULL,
    [DefaultToolName] nvarchar(255) NULL,
    [UserDefined01] nvarchar(255) NULL,
    [UserDefined02] nvarchar(255) NULL,
    [RoiId] int NULL,
    [Tag] nvarchar(255) NULL,
    [DetectionType] int NOT NULL,
    [ImageUpdated] datetime NULL,
    [ColorTag] int NULL,
    CONSTRAINT [PK_Tools] PRIMARY KEY ([ToolId], [SerialNumber])
)
GO
IF OBJECT_ID(N'dbo.ToolStatuses', N'U') IS NULL
CREATE TABLE [dbo].[ToolStatuses] (
    [ToolId] int NOT NULL,
    [SerialNumber] nvarchar(50) NOT NULL,
    [StatusId] int NOT NULL,
    [State] int NOT NULL,
    [EmployeeId] int NULL,
    [DateApplied] datetime NOT NULL,
    CONSTRAINT [PK_ToolStatuses] PRIMARY KEY ([ToolId], [SerialNumber], [StatusId])
)
GO
IF OBJECT_ID(N'dbo.UserDomains', N'U') IS NULL
CREATE TABLE [dbo].[UserDomains] (
    [Domain] nvarchar(50) NOT NULL,
    CONSTRAINT [PK_UserDomains] PRIMARY KEY ([Domain])
)
GO
IF OBJECT_ID(N'dbo.Zones', N'U') IS NULL
CREATE TABLE [dbo].[Zones] (
    [Id] int IDENTITY(1,1) NOT NULL,
    [Name] nvarchar(255) NOT NULL,
    [Description] nvarchar(max) NULL,
    CONSTRAINT [PK_Zones] PRIMARY KEY ([Id])
)
GO
IF OBJECT_ID(N'dbo.Reports', N'U') IS NULL
CREATE TABLE [dbo].[Reports] (
    [Id] int IDENTITY(1,1) NOT NULL,
    [Name] nvarchar(255) NOT NULL,
    [Description] nvarchar(max) NULL,
    [LastUpdate] datetime NOT NULL,
    CONSTRAINT [PK_Reports] PRIMARY KEY ([Id])
)
GO
IF OBJECT_ID(N'dbo.ScheduledReports', N'U') IS NULL
CREATE TABLE [dbo].[ScheduledReports] (
    [Id] int IDENTITY(1,1) NOT NULL,
    [ReportId] int NULL,
    [CustomReportId] int NULL,
    [SchedulerId] int NOT NULL,
    [Description] nvarchar(max) NOT NULL,
    [AttachmentType] int NOT NULL,
    [CultureInfo] nvarchar(255) NOT NULL,
    [Language] int NOT NULL,
    [EmployeeId] int NULL,
    [GroupId] int NULL,
    [TimeZone] nvarchar(255) NOT NULL,
    [TimeOfDayMinutes] int NOT NULL,
    [CodeIsDate] bit NOT NULL,
    [DayCode] int NOT NULL,
    [SerialNumberFilter] nvarchar(50) NULL,
    [PartNumberFilter] nvarchar(255) NULL,
    [DrawerFilter] int NULL,
    [EmployeeIdFilter] int NULL,
    [AffectedEmployeeIdFilter] int NULL,
    [ParentIdFilter] int NULL,
    [TimeRangeType] int NULL,
    [TimeRangeMinutes] int NULL,
    [ToolStatusFilter] int NULL,
    [LogActionFilter] int NULL,
    [WorkOrderFilter] nvarchar(255) NULL,
    [GroupIdFilter] int NULL,
    [ZoneIdFilter] int NULL,
    CONSTRAINT [PK_ScheduledReports] PRIMARY KEY ([Id])
)
GO
IF OBJECT_ID(N'dbo.AdminProfiles', N'U') IS NULL
CREATE TABLE [dbo].[AdminProfiles] (
    [ProfileId] int IDENTITY(1,1) NOT NULL,
    [Name] nvarchar(255) NOT NULL,
    [CreateToolAlias] bit NOT NULL,
    [AddRemoveBox] bit NOT NULL,
    [AddRemoveEmployee] bit NOT NULL,
    [UpdateEmployeeInfo] bit NOT NULL,
    [DisplayEmployeeList] bit NOT NULL,
    [AddRemoveGroup] bit NOT NULL,
    [AddRemoveLocation] bit NOT NULL,
    [UpdateLocations] bit NOT NULL,
    [ReportsTab] bit NOT NULL,
    [PreferencesTab] bit NOT NULL,
    [FullBoxAccess] bit NOT NULL,
    [FullBoxCalibration] bit NOT NULL,
    [FullBoxInspection] bit NOT NULL,
    [FullBoxViewer] bit NOT NULL,
    [CreateProfiles] bit NOT NULL,
    [AdminEventsViewer] bit NOT NULL,
    [ZoneAdmin] bit NOT NULL,
    [EditZones] bit NOT NULL,
    [LocationsViewAll] bit NOT NULL,
    [EditScheduledReports] bit NOT NULL,
    CONSTRAINT [PK_AdminProfiles] PRIMARY KEY ([ProfileId])
)
GO
IF OBJECT_ID(N'dbo.BoxProfiles', N'U') IS NULL
CREATE TABLE [dbo].[BoxProfiles] (
    [ProfileId] int IDENTITY(1,1) NOT NULL,
    [Name] nvarchar(255) NOT NULL,
    [BoxAudit] bit NOT NULL,
    [DrawerTraining] bit NOT NULL,
    [GenerateValidScan] bit NOT NULL,
    [ToolTolerances] bit NOT NULL,
    [Options] bit NOT NULL,
    [DateTimeSettings] bit NOT NULL,
    [NetworkSettings] bit NOT NULL,
    [TouchscreenCalibration] bit NOT NULL,
    [PowerOff] bit NOT NULL,
    [SingleToolTraining] bit NOT NULL,
    [ChangeStatusForOtherUserIssuedTool] bit NOT NULL,
    [ViewInfo] bit NOT NULL,
    [ChangeToolInfo] bit NOT NULL,
    [ChangeCalibrationDate] bit NOT NULL,
    [ChangeInspectionDate] bit NOT NULL,
    [TransferCustody] bit NOT NULL,
    [ChangeBoxGroupInfo] bit NOT NULL,
    [ChangeBoxGroupOptions] bit NOT NULL,
    [ChangeBoxGroupPermissions] bit NOT NULL,
    [PerformBoxMaintenance] bit NOT NULL,
    [BypassBadgeVerify] bit NOT NULL,
    [TroubleshootService] bit NOT NULL,
    [LeaveService] bit NOT NULL,
    [OperatingSystemAccess] bit NOT NULL,
    [Set1] bit NOT NULL,
    [Set2] bit NOT NULL,
    [Set3] bit NOT NULL,
    [Set4] bit NOT NULL,
    [Set5] bit NOT NULL,
    [Set6] bit NOT NULL,
    [Set7] bit NOT NULL,
    [Set8] bit NOT NULL,
    [Set12] bit NOT NULL,
    [Set13] bit NOT NULL,
    [Set14] bit NOT NULL,
    [Set15] bit NOT NULL,
    [Clear1] bit NOT NULL,
    [Clear2] bit NOT NULL,
    [Clear3] bit NOT NULL,
    [Clear4] bit NOT NULL,
    [Clear5] bit NOT NULL,
    [Clear6] bit NOT NULL,
    [Clear7] bit NOT NULL,
    [Clear8] bit NOT NULL,
    [Clear12] bit NOT NULL,
    [Clear13] bit NOT NULL,
    [Clear14] bit NOT NULL,
    [Clear15] bit NOT NULL,
    [Clear16] bit NOT NULL,
    [NotificationsEdit] bit NOT NULL,
    [AllowMultipleBoxIssuedTools] bit NOT NULL,
    [BypassBiometricScan] bit NOT NULL,
    CONSTRAINT [PK_BoxProfiles] PRIMARY KEY ([ProfileId])
)
GO
IF OBJECT_ID(N'dbo.EventLogActions', N'U') IS NULL
CREATE TABLE [dbo].[EventLogActions] (
    [ActionId] int NOT NULL,
    [EN] nvarchar(255) NULL,
    [ES] nvarchar(255) NULL,
    [FR] nvarchar(255) NULL,
    [IT] nvarchar(255) NULL,
    [PT] nvarchar(255) NULL,
    [DE] nvarchar(255) NULL,
    [JA] nvarchar(255) NULL,
    [KO] nvarchar(255) NULL,
    [ZH] nvarchar(255) NULL,
    CONSTRAINT [PK_EventLogActions] PRIMARY KEY ([ActionId])
)
GO
IF OBJECT_ID(N'dbo.StatusTypes', N'U') IS NULL
CREATE TABLE [dbo].[StatusTypes] (
    [Id] int NOT NULL,
    [CommonNameEn] nvarchar(255) NOT NULL,
    [CommonNameEs] nvarchar(255) NOT NULL,
    [CommonNameFr] nvarchar(255) NOT NULL,
    [CommonNameIt] nvarchar(255) NOT NULL,
    [CommonNamePt] nvarchar(255) NOT NULL,
    [CommonNameDe] nvarchar(255) NOT NULL,
    [AbbrvNameEn] nvarchar(255) NOT NULL,
    [AbbrvNameEs] nvarchar(255) NOT NULL,
    [AbbrvNameFr] nvarchar(255) NOT NULL,
    [AbbrvNameIt] nvarchar(255) NOT NULL,
    [AbbrvNamePt] nvarchar(255) NOT NULL,
    [AbbrvNameDe] nvarchar(255) NOT NULL,
    [BackgroundColor] nvarchar(255) NOT NULL,
    [ToolboxEnabled] bit NOT NULL,
    [LockerEnabled] bit NOT NULL,
    [RfidToolboxEnabled] bit NOT NULL,
    [ToolCribEnabled] bit NOT NULL,
    [IssuedWarning] bit NOT NULL,
    [GenerateAlert] bit NOT NULL,
    [HideIssuedToolState] bit NOT NULL,
    [ReturnClearPrompt] bit NOT NULL,
    [BlockSetWhenPresent] bit NOT NULL,
    [ReturnWarning] bit NOT NULL,
    [CommonNameKo] nvarchar(255) NOT NULL,
    [CommonNameJa] nvarchar(255) NOT NULL,
    [CommonNameZh] nvarchar(255) NOT NULL,
    [AbbrvNameKo] nvarchar(255) NOT NULL,
    [AbbrvNameJa] nvarchar(255) NOT NULL,
    [AbbrvNameZh] nvarchar(255) NOT NULL,
    CONSTRAINT [PK_StatusTypes] PRIMARY KEY ([Id])
)
GO
IF OBJECT_ID(N'dbo.Boxes_ParentLocations', N'U') IS NULL
CREATE TABLE [dbo].[Boxes_ParentLocations] (
    [SerialNumber] nvarchar(50) NOT NULL,
    [ParentId] int NOT NULL,
    CONSTRAINT [PK_Boxes_ParentLocations] PRIMARY KEY ([SerialNumber], [ParentId])
)
GO
IF OBJECT_ID(N'dbo.Groups_ParentLocations', N'U') IS NULL
CREATE TABLE [dbo].[Groups_ParentLocations] (
    [GroupId] int NOT NULL,
    [ParentId] int NOT NULL,
    CONSTRAINT [PK_Groups_ParentLocations] PRIMARY KEY ([GroupId], [ParentId])
)
GO
IF OBJECT_ID(N'dbo.ParentLocations_ChildLocations', N'U') IS NULL
CREATE TABLE [dbo].[ParentLocations_ChildLocations] (
    [ParentId] int NOT NULL,
    [ChildId] int NOT NULL,
    CONSTRAINT [PK_ParentLocations_ChildLocations] PRIMARY KEY ([ParentId], [ChildId])
)
GO
IF OBJECT_ID(N'dbo.Boxes_Groups', N'U') IS NULL
CREATE TABLE [dbo].[Boxes_Groups] (
    [SerialNumber] nvarchar(50) NOT NULL,
    [GroupId] int NOT NULL,
    CONSTRAINT [PK_Boxes_Groups] PRIMARY KEY ([SerialNumber], [GroupId])
)
GO