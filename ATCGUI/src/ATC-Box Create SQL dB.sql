-- ATC-Box database: the kiosk's local database on the cabinet's SQL Server Express (run on master).
-- Written for the kiosk's EF model (AtcBoxModel.ssdl): its tables, keys and foreign keys, nothing more.
-- Run it with sqlcmd on the cabinet's SQL Server Express (README.md); GO separates its batches.
IF DB_ID(N'ATC-Box') IS NULL
    CREATE DATABASE [ATC-Box]
GO
USE [ATC-Box]
GO
IF OBJECT_ID(N'dbo.Batteries', N'U') IS NULL
CREATE TABLE [dbo].[Batteries] (
    [Slot] int NOT NULL,
    [SerialNumber] nvarchar(max) NULL,
    CONSTRAINT [PK_Batteries] PRIMARY KEY ([Slot])
)
GO
IF OBJECT_ID(N'dbo.ChildLocations', N'U') IS NULL
CREATE TABLE [dbo].[ChildLocations] (
    [ChildId] int NOT NULL,
    [Location] nvarchar(max) NOT NULL,
    [Deactivated] bit NOT NULL,
    [WorkOrderEntryEnabled] bit NOT NULL,
    CONSTRAINT [PK_ChildLocations] PRIMARY KEY ([ChildId])
)
GO
IF OBJECT_ID(N'dbo.Colors', N'U') IS NULL
CREATE TABLE [dbo].[Colors] (
    [colorID] int IDENTITY(1,1) NOT NULL,
    [hue] int NULL,
    [saturation] int NULL,
    [intensity] int NULL,
    [amount] int NULL,
    [Type] int NOT NULL,
    [ToolRegionId] int NOT NULL,
    CONSTRAINT [PK_Colors] PRIMARY KEY ([colorID])
)
GO
IF OBJECT_ID(N'dbo.CombinedMaintenance', N'U') IS NULL
CREATE TABLE [dbo].[CombinedMaintenance] (
    [ToolId] int NOT NULL,
    [Type] int NOT NULL,
    [DueDate] datetime NULL,
    [Interval] int NULL,
    [Uses] int NULL,
    [Interval2] int NULL,
    CONSTRAINT [PK_CombinedMaintenance] PRIMARY KEY ([ToolId], [Type])
)
GO
IF OBJECT_ID(N'dbo.DrawerScans', N'U') IS NULL
CREATE TABLE [dbo].[DrawerScans] (
    [Drawer] int NOT NULL,
    [State] int NOT NULL,
    [EmployeeId] int NULL,
    [Time] datetime NOT NULL,
    CONSTRAINT [PK_DrawerScans] PRIMARY KEY ([Drawer])
)
GO
IF OBJECT_ID(N'dbo.Tools', N'U') IS NULL
CREATE TABLE [dbo].[Tools] (
    [ToolID] int NOT NULL,
    [ToolName] nvarchar(max) NOT NULL,
    [PartNumber] nvarchar(max) NOT NULL,
    [Drawer] int NOT NULL,
    [VerificationRequired] bit NOT NULL,
    [UserDefined01] nvarchar(max) NULL,
    [UserDefined02] nvarchar(max) NULL,
    [DefaultPartNumber] nvarchar(max) NULL,
    [DefaultToolName] nvarchar(max) NULL,
    [PocketId] int NULL,
    [Tag] nvarchar(max) NULL,
    [ImageTimeStamp] datetime NULL,
    [ColorTag] int NULL,
    CONSTRAINT [PK_Tools] PRIMARY KEY ([ToolID])
)
GO
IF OBJECT_ID(N'dbo.ToolRegions', N'U') IS NULL
CREATE TABLE [dbo].[ToolRegions] (
    [cameraID] int NOT NULL,
    [camera] int NULL,
    [pixelCount] int NULL,
    [PocketId] int NULL,
    CONSTRAINT [PK_ToolRegions] PRIMARY KEY ([cameraID])
)
GO
IF OBJECT_ID(N'dbo.ToolStatuses', N'U') IS NULL
CREATE TABLE [dbo].[ToolStatuses] (
    [ToolId] int NOT NULL,
    [StatusId] int NOT NULL,
    [EmployeeId] int NULL,
    [DateApplied] datetime NOT NULL,
    [State] int NOT NULL,
    [Notify] int NOT NULL,
    CONSTRAINT [PK_ToolStatuses] PRIMARY KEY ([ToolId], [StatusId])
)
GO
IF OBJECT_ID(N'dbo.DrawersTrained', N'U') IS NULL
CREATE TABLE [dbo].[DrawersTrained] (
    [DrawerID] int NOT NULL,
    [CamerasTrained] bit NOT NULL,
    [AbsentSigTrained] bit NOT NULL,
    [PresentSigTrained] bit NOT NULL,
    [NumTools] int NULL,
    CONSTRAINT [PK_DrawersTrained] PRIMARY KEY ([DrawerID])
)
GO
IF OBJECT_ID(N'dbo.Employees', N'U') IS NULL
CREATE TABLE [dbo].[Employees] (
    [EmployeeId] int NOT NULL,
    [EmployeeNumber] nvarchar(max) NOT NULL,
    [BadgeNumber] nvarchar(max) NOT NULL,
    [EmployeeName] nvarchar(max) NOT NULL,
    [Photo] nvarchar(max) NULL,
    [ImageTimeStamp] datetime NULL,
    [HasIssuedTools] bit NOT NULL,
    [BiometricsTimeStamp] datetime NULL,
    [FaceTimeStamp] datetime NULL,
    CONSTRAINT [PK_Employees] PRIMARY KEY ([EmployeeId])
)
GO
IF OBJECT_ID(N'dbo.EventLog', N'U') IS NULL
CREATE TABLE [dbo].[EventLog] (
    [EventId] int IDENTITY(1,1) NOT NULL,
    [EventTime] datetime NOT NULL,
    [ToolId] int NULL,
    [EmployeeId] int NULL,
    [ParentId] int NULL,
    [ChildId] int NULL,
    [Drawer] int NULL,
    [Image] nvarchar(max) NULL,
    [Data] nvarchar(max) NULL,
    [WorkOrder] nvarchar(max) NULL,
    [ActionId] int NOT NULL,
    [RoiX] int NULL,
    [RoiY] int NULL,
    [RoiW] int NULL,
    [RoiH] int NULL,
    CONSTRAINT [PK_EventLog] PRIMARY KEY ([EventId])
)
GO
IF OBJECT_ID(N'dbo.FileTransfers', N'U') IS NULL
CREATE TABLE [dbo].[FileTransfers] (
    [FileId] int IDENTITY(1,1) NOT NULL,
    [Type] int NOT NULL,
    [Number] int NOT NULL,
    [Time] datetime NOT NULL,
    [DownloadFromService] bit NOT NULL,
    CONSTRAINT [PK_FileTransfers] PRIMARY KEY ([FileId])
)
GO
IF OBJECT_ID(N'dbo.IssuedTools', N'U') IS NULL
CREATE TABLE [dbo].[IssuedTools] (
    [ToolID] int NOT NULL,
    [DateIssued] datetime NOT NULL,
    [EmployeeId] int NOT NULL,
    [ParentId] int NULL,
    [ChildId] int NULL,
    [WorkOrder] nvarchar(max) NULL,
    CONSTRAINT [PK_IssuedTools] PRIMARY KEY ([ToolID])
)
GO
IF OBJECT_ID(N'dbo.Parameters', N'U') IS NULL
CREATE TABLE [dbo].[Parameters] (
    [ParametersKey] int IDENTITY(1,1) NOT NULL,
    [Name] nvarchar(max) NULL,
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
    [ParentId] int NOT NULL,
    [Location] nvarchar(max) NOT NULL,
    [Deactivated] bit NOT NULL,
    [WorkOrderEntryEnabled] bit NOT NULL,
    CONSTRAINT [PK_ParentLocations] PRIMARY KEY ([ParentId])
)
GO
IF OBJECT_ID(N'dbo.Pockets', N'U') IS NULL
CREATE TABLE [dbo].[Pockets] (
    [PocketId] int NOT NULL,
    [Drawer] int NOT NULL,
    [X] int NOT NULL,
    [Y] int NOT NULL,
    [Width] int NOT NULL,
    [Height] int NOT NULL,
    [Tolerance] int NULL,
    CONSTRAINT [PK_Pockets] PRIMARY KEY ([PocketId])
)
GO
IF OBJECT_ID(N'dbo.Profiles', N'U') IS NULL
CREATE TABLE [dbo].[Profiles] (
    [ProfileId] int NOT NULL,
    [Name] nvarchar(max) NOT NULL,
    [BoxAudit] bit NOT NULL,
    [DateTimeSettings] bit NOT NULL,
    [DrawerTraining] bit NOT NULL,
    [GenerateValidScan] bit NOT NULL,
    [NetworkSettings] bit NOT NULL,
    [Options] bit NOT NULL,
    [PowerOff] bit NOT NULL,
    [ToolTolerances] bit NOT NULL,
    [TouchscreenCalibration] bit NOT NULL,
    [SingleToolTraining] bit NOT NULL,
    [AllowMultipleBoxIssuedTools] bit NOT NULL,
    [BypassBiometricScan] bit NOT NULL,
    [Set1] bit NOT NULL,
    [Clear1] bit NOT NULL,
    [Set2] bit NOT NULL,
    [Clear2] bit NOT NULL,
    [Set3] bit NOT NULL,
    [Clear3] bit NOT NULL,
    [Set4] bit NOT NULL,
    [Clear4] bit NOT NULL,
    [Set5] bit NOT NULL,
    [Clear5] bit NOT NULL,
    [Set6] bit NOT NULL,
    [Clear6] bit NOT NULL,
    [Set7] bit NOT NULL,
    [Clear7] bit NOT NULL,
    [Set8] bit NOT NULL,
    [Clear8] bit NOT NULL,
    [Set12] bit NOT NULL,
    [Clear12] bit NOT NULL,
    [Set13] bit NOT NULL,
    [Clear13] bit NOT NULL,
    [Set14] bit NOT NULL,
    [Clear14] bit NOT NULL,
    [Set15] bit NOT NULL,
    [Clear15] bit NOT NULL,
    [Clear16] bit NOT NULL,
    [ChangeStatusForOtherUserIssuedTool] bit NOT NULL,
    [BypassBadgeVerify] bit NOT NULL,
    [ViewInfo] bit NOT NULL,
    [ChangeToolInfo] bit NOT NULL,
    [ChangeCalibrationDate] bit NOT NULL,
    [ChangeInspectionDate] bit NOT NULL,
    [TransferCustody] bit NOT NULL,
    [ChangeBoxGroupInfo] bit NOT NULL,
    [ChangeBoxGroupOptions] bit NOT NULL,
    [ChangeBoxGroupPermissions] bit NOT NULL,
    [PerformBoxMaintenance] bit NOT NULL,
    [TroubleshootService] bit NOT NULL,
    [LeaveService] bit NOT NULL,
    [OperatingSystemAccess] bit NOT NULL,
    [NotificationsEdit] bit NOT NULL,
    CONSTRAINT [PK_Profiles] PRIMARY KEY ([ProfileId])
)
GO
IF OBJECT_ID(N'dbo.StatusTypes', N'U') IS NULL
CREATE TABLE [dbo].[StatusTypes] (
    [Id] int NOT NULL,
    [CommonNameEn] nvarchar(max) NULL,
    [CommonNameDe] nvarchar(max) NULL,
    [CommonNameEs] nvarchar(max) NULL,
    [CommonNameFr] nvarchar(max) NULL,
    [CommonNameIt] nvarchar(max) NULL,
    [CommonNamePt] nvarchar(max) NULL,
    [CommonNameKo] nvarchar(max) NULL,
    [CommonNameJa] nvarchar(max) NULL,
    [CommonNameZh] nvarchar(max) NULL,
    [AbbrvNameEn] nvarchar(max) NULL,
    [AbbrvNameDe] nvarchar(max) NULL,
    [AbbrvNameEs] nvarchar(max) NULL,
    [AbbrvNameFr] nvarchar(max) NULL,
    [AbbrvNameIt] nvarchar(max) NULL,
    [AbbrvNamePt] nvarchar(max) NULL,
    [AbbrvNameKo] nvarchar(max) NULL,
    [AbbrvNameJa] nvarchar(max) NULL,
    [AbbrvNameZh] nvarchar(max) NULL,
    [BackgroundColor] nvarchar(max) NULL,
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
    CONSTRAINT [PK_StatusTypes] PRIMARY KEY ([Id])
)
GO
IF OBJECT_ID(N'dbo.ParentLocations_ChildLocations', N'U') IS NULL
CREATE TABLE [dbo].[ParentLocations_ChildLocations] (
    [ParentId] int NOT NULL,
    [ChildId] int NOT NULL,
    CONSTRAINT [PK_ParentLocations_ChildLocations] PRIMARY KEY ([ParentId], [ChildId])
)
GO
IF OBJECT_ID(N'dbo.Employees_Profiles', N'U') IS NULL
CREATE TABLE [dbo].[Employees_Profiles] (
    [EmployeeId] int NOT NULL,
    [ProfileId] int NOT NULL,
    CONSTRAINT [PK_Employees_Profiles] PRIMARY KEY ([EmployeeId], [ProfileId])
)
GO
IF OBJECT_ID(N'dbo.Pallets', N'U') IS NULL
CREATE TABLE [dbo].[Pallets] (
    [PalletPocketId] int NOT NULL,
    [PocketId] int NOT NULL,
    CONSTRAINT [PK_Pallets] PRIMARY KEY ([PocketId])
)
GO
IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = N'FK_IssuedTools_ChildLocations')
ALTER TABLE [dbo].[IssuedTools] ADD CONSTRAINT [FK_IssuedTools_ChildLocations] FOREIGN KEY ([ChildId]) REFERENCES [dbo].[ChildLocations] ([ChildId])
GO
IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = N'FK_ParentLocations_ChildLocations_ParentId')
ALTER TABLE [dbo].[ParentLocations_ChildLocations] ADD CONSTRAINT [FK_ParentLocations_ChildLocations_ParentId] FOREIGN KEY ([ParentId]) REFERENCES [dbo].[ParentLocations] ([ParentId])
GO
IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = N'FK_ParentLocations_ChildLocations_ChildId')
ALTER TABLE [dbo].[ParentLocations_ChildLocations] ADD CONSTRAINT [FK_ParentLocations_ChildLocations_ChildId] FOREIGN KEY ([ChildId]) REFERENCES [dbo].[ChildLocations] ([ChildId])
GO
IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = N'FK_Colors_ToolRegions')
ALTER TABLE [dbo].[Colors] ADD CONSTRAINT [FK_Colors_ToolRegions] FOREIGN KEY ([ToolRegionId]) REFERENCES [dbo].[ToolRegions] ([cameraID])
GO
IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = N'FK_PK_CombinedMaintenance_Tools')
ALTER TABLE [dbo].[CombinedMaintenance] ADD CONSTRAINT [FK_PK_CombinedMaintenance_Tools] FOREIGN KEY ([ToolId]) REFERENCES [dbo].[Tools] ([ToolID])
GO
IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = N'FK_DrawerScans_Employees')
ALTER TABLE [dbo].[DrawerScans] ADD CONSTRAINT [FK_DrawerScans_Employees] FOREIGN KEY ([EmployeeId]) REFERENCES [dbo].[Employees] ([EmployeeId])
GO
IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = N'FK_IssuedTools_Tools')
ALTER TABLE [dbo].[IssuedTools] ADD CONSTRAINT [FK_IssuedTools_Tools] FOREIGN KEY ([ToolID]) REFERENCES [dbo].[Tools] ([ToolID])
GO
IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = N'FK_ToolStatuses_Tools')
ALTER TABLE [dbo].[ToolStatuses] ADD CONSTRAINT [FK_ToolStatuses_Tools] FOREIGN KEY ([ToolId]) REFERENCES [dbo].[Tools] ([ToolID])
GO
IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = N'FK_Tools_PocketId')
ALTER TABLE [dbo].[Tools] ADD CONSTRAINT [FK_Tools_PocketId] FOREIGN KEY ([PocketId]) REFERENCES [dbo].[Pockets] ([PocketId])
GO
IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = N'FK_ToolRegions_Pockets')
ALTER TABLE [dbo].[ToolRegions] ADD CONSTRAINT [FK_ToolRegions_Pockets] FOREIGN KEY ([PocketId]) REFERENCES [dbo].[Pockets] ([PocketId])
GO
IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = N'FK_ToolStatuses_Employees')
ALTER TABLE [dbo].[ToolStatuses] ADD CONSTRAINT [FK_ToolStatuses_Employees] FOREIGN KEY ([EmployeeId]) REFERENCES [dbo].[Employees] ([EmployeeId])
GO
IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = N'FK_ToolStatuses_StatusTypes')
ALTER TABLE [dbo].[ToolStatuses] ADD CONSTRAINT [FK_ToolStatuses_StatusTypes] FOREIGN KEY ([StatusId]) REFERENCES [dbo].[StatusTypes] ([Id])
GO
IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = N'FK_IssuedTools_Employees')
ALTER TABLE [dbo].[IssuedTools] ADD CONSTRAINT [FK_IssuedTools_Employees] FOREIGN KEY ([EmployeeId]) REFERENCES [dbo].[Employees] ([EmployeeId])
GO
IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = N'FK_Employees_Profiles_EmployeeId')
ALTER TABLE [dbo].[Employees_Profiles] ADD CONSTRAINT [FK_Employees_Profiles_EmployeeId] FOREIGN KEY ([EmployeeId]) REFERENCES [dbo].[Employees] ([EmployeeId])
GO
IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = N'FK_Employees_Profiles_ProfileId')
ALTER TABLE [dbo].[Employees_Profiles] ADD CONSTRAINT [FK_Employees_Profiles_ProfileId] FOREIGN KEY ([ProfileId]) REFERENCES [dbo].[Profiles] ([ProfileId])
GO
IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = N'FK_IssuedTools_ParentLocations')
ALTER TABLE [dbo].[IssuedTools] ADD CONSTRAINT [FK_IssuedTools_ParentLocations] FOREIGN KEY ([ParentId]) REFERENCES [dbo].[ParentLocations] ([ParentId])
GO
IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = N'FK_Pallets_PalletPocketId')
ALTER TABLE [dbo].[Pallets] ADD CONSTRAINT [FK_Pallets_PalletPocketId] FOREIGN KEY ([PalletPocketId]) REFERENCES [dbo].[Pockets] ([PocketId])
GO
IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = N'FK_Pallets_PocketId')
ALTER TABLE [dbo].[Pallets] ADD CONSTRAINT [FK_Pallets_PocketId] FOREIGN KEY ([PocketId]) REFERENCES [dbo].[Pockets] ([PocketId])
GO