-- ATC-Administrator database, part 4 of 4 (run on ATC-Administrator: foreign keys, the Parameters rows, the protected profiles and the web service employee).
-- Written for the EF model of AtcAdminDatabase (AtcAdminDbModel.ssdl) and the SQL of AdminSqlDal.
-- ServiceConfig runs the four parts in order on the chosen server and splits each at its batch separator lines.
IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = N'FK_Employees_AdminProfiles')
ALTER TABLE [dbo].[Employees] ADD CONSTRAINT [FK_Employees_AdminProfiles] FOREIGN KEY ([ProfileId]) REFERENCES [dbo].[AdminProfiles] ([ProfileId])
GO
IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = N'FK__ToolOrigi__PartN__7B5B524B')
ALTER TABLE [dbo].[ToolOriginalPartNumbers] ADD CONSTRAINT [FK__ToolOrigi__PartN__7B5B524B] FOREIGN KEY ([PartNumber]) REFERENCES [dbo].[ApplyToAllParts] ([PartNumber])
GO
IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = N'FK_Employees_Boxes_Boxes')
ALTER TABLE [dbo].[Employees_Boxes] ADD CONSTRAINT [FK_Employees_Boxes_Boxes] FOREIGN KEY ([SerialNumber]) REFERENCES [dbo].[Boxes] ([SerialNumber])
GO
IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = N'FK_Employees_Boxes_Employees')
ALTER TABLE [dbo].[Employees_Boxes] ADD CONSTRAINT [FK_Employees_Boxes_Employees] FOREIGN KEY ([EmployeeId]) REFERENCES [dbo].[Employees] ([EmployeeId])
GO
IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = N'FK_Employees_Boxes_BoxProfiles')
ALTER TABLE [dbo].[Employees_Boxes] ADD CONSTRAINT [FK_Employees_Boxes_BoxProfiles] FOREIGN KEY ([ProfileId]) REFERENCES [dbo].[BoxProfiles] ([ProfileId])
GO
IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = N'FK_Employees_Groups_Employees')
ALTER TABLE [dbo].[Employees_Groups] ADD CONSTRAINT [FK_Employees_Groups_Employees] FOREIGN KEY ([EmployeeId]) REFERENCES [dbo].[Employees] ([EmployeeId])
GO
IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = N'FK_Employees_Groups_Groups')
ALTER TABLE [dbo].[Employees_Groups] ADD CONSTRAINT [FK_Employees_Groups_Groups] FOREIGN KEY ([GroupId]) REFERENCES [dbo].[Groups] ([GroupId])
GO
IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = N'FK_Employees_Groups_BoxProfiles')
ALTER TABLE [dbo].[Employees_Groups] ADD CONSTRAINT [FK_Employees_Groups_BoxProfiles] FOREIGN KEY ([ProfileId]) REFERENCES [dbo].[BoxProfiles] ([ProfileId])
GO
IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = N'FK_EventLog_ParentLocations')
ALTER TABLE [dbo].[EventLog] ADD CONSTRAINT [FK_EventLog_ParentLocations] FOREIGN KEY ([ParentId]) REFERENCES [dbo].[ParentLocations] ([ParentId])
GO
IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = N'FK_IssuedTools_ParentLocations')
ALTER TABLE [dbo].[IssuedTools] ADD CONSTRAINT [FK_IssuedTools_ParentLocations] FOREIGN KEY ([ParentId]) REFERENCES [dbo].[ParentLocations] ([ParentId])
GO
IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = N'FK_ParentLocations_Zones')
ALTER TABLE [dbo].[ParentLocations] ADD CONSTRAINT [FK_ParentLocations_Zones] FOREIGN KEY ([ZoneId]) REFERENCES [dbo].[Zones] ([Id])
GO
IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = N'FK_ScheduledReports_ParentLocations')
ALTER TABLE [dbo].[ScheduledReports] ADD CONSTRAINT [FK_ScheduledReports_ParentLocations] FOREIGN KEY ([ParentIdFilter]) REFERENCES [dbo].[ParentLocations] ([ParentId])
GO
IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = N'FK_ScheduledReports_Reports')
ALTER TABLE [dbo].[ScheduledReports] ADD CONSTRAINT [FK_ScheduledReports_Reports] FOREIGN KEY ([CustomReportId]) REFERENCES [dbo].[Reports] ([Id])
GO
IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = N'FK_EventLog_ROICoordinates')
ALTER TABLE [dbo].[EventLog] ADD CONSTRAINT [FK_EventLog_ROICoordinates] FOREIGN KEY ([RoiId]) REFERENCES [dbo].[ROICoordinates] ([RoiId])
GO
IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = N'FK_Tools_ROICoordinates')
ALTER TABLE [dbo].[Tools] ADD CONSTRAINT [FK_Tools_ROICoordinates] FOREIGN KEY ([RoiId]) REFERENCES [dbo].[ROICoordinates] ([RoiId])
GO
IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = N'FK_IssuedTools_Boxes')
ALTER TABLE [dbo].[IssuedTools] ADD CONSTRAINT [FK_IssuedTools_Boxes] FOREIGN KEY ([SerialNumber]) REFERENCES [dbo].[Boxes] ([SerialNumber])
GO
IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = N'FK_IssuedTools_ChildLocations')
ALTER TABLE [dbo].[IssuedTools] ADD CONSTRAINT [FK_IssuedTools_ChildLocations] FOREIGN KEY ([ChildId]) REFERENCES [dbo].[ChildLocations] ([ChildId])
GO
IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = N'FK_IssuedTools_Employees')
ALTER TABLE [dbo].[IssuedTools] ADD CONSTRAINT [FK_IssuedTools_Employees] FOREIGN KEY ([EmployeeId]) REFERENCES [dbo].[Employees] ([EmployeeId])
GO
IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = N'FK_IssuedTools_Tools')
ALTER TABLE [dbo].[IssuedTools] ADD CONSTRAINT [FK_IssuedTools_Tools] FOREIGN KEY ([ToolID], [SerialNumber]) REFERENCES [dbo].[Tools] ([ToolId], [SerialNumber])
GO
IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = N'FK_Boxes_LocalFileServers')
ALTER TABLE [dbo].[Boxes] ADD CONSTRAINT [FK_Boxes_LocalFileServers] FOREIGN KEY ([LocalFileServerId]) REFERENCES [dbo].[LocalFileServers] ([Id])
GO
IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = N'FK_Groups_LocalFileServers')
ALTER TABLE [dbo].[Groups] ADD CONSTRAINT [FK_Groups_LocalFileServers] FOREIGN KEY ([LocalFileServerId]) REFERENCES [dbo].[LocalFileServers] ([Id])
GO
IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = N'FK_Notifications_Boxes')
ALTER TABLE [dbo].[Notifications] ADD CONSTRAINT [FK_Notifications_Boxes] FOREIGN KEY ([SerialNumber]) REFERENCES [dbo].[Boxes] ([SerialNumber])
GO
IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = N'FK_Notifications_Employees')
ALTER TABLE [dbo].[Notifications] ADD CONSTRAINT [FK_Notifications_Employees] FOREIGN KEY ([EmployeeId]) REFERENCES [dbo].[Employees] ([EmployeeId])
GO
IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = N'FK_Notifications_EmployeeGroups')
ALTER TABLE [dbo].[Notifications] ADD CONSTRAINT [FK_Notifications_EmployeeGroups] FOREIGN KEY ([EmployeeGroupId]) REFERENCES [dbo].[Groups] ([GroupId])
GO
IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = N'FK_Notifications_Groups')
ALTER TABLE [dbo].[Notifications] ADD CONSTRAINT [FK_Notifications_Groups] FOREIGN KEY ([GroupId]) REFERENCES [dbo].[Groups] ([GroupId])
GO
IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = N'FK__Boxes__EmployeeI__02084FDA')
ALTER TABLE [dbo].[Boxes] ADD CONSTRAINT [FK__Boxes__EmployeeI__02084FDA] FOREIGN KEY ([EmployeeId]) REFERENCES [dbo].[Employees] ([EmployeeId])
GO
IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = N'FK_Boxes_Groups')
ALTER TABLE [dbo].[Boxes] ADD CONSTRAINT [FK_Boxes_Groups] FOREIGN KEY ([InheritedOptions]) REFERENCES [dbo].[Groups] ([GroupId])
GO
IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = N'FK_CombinedMaintenance_Boxes')
ALTER TABLE [dbo].[CombinedMaintenance] ADD CONSTRAINT [FK_CombinedMaintenance_Boxes] FOREIGN KEY ([SerialNumber]) REFERENCES [dbo].[Boxes] ([SerialNumber])
GO
IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = N'FK_EventLog_Boxes')
ALTER TABLE [dbo].[EventLog] ADD CONSTRAINT [FK_EventLog_Boxes] FOREIGN KEY ([SerialNumber]) REFERENCES [dbo].[Boxes] ([SerialNumber])
GO
IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = N'FK_Tools_Boxes')
ALTER TABLE [dbo].[Tools] ADD CONSTRAINT [FK_Tools_Boxes] FOREIGN KEY ([SerialNumber]) REFERENCES [dbo].[Boxes] ([SerialNumber])
GO
IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = N'FK_Boxes_Zones')
ALTER TABLE [dbo].[Boxes] ADD CONSTRAINT [FK_Boxes_Zones] FOREIGN KEY ([ZoneId]) REFERENCES [dbo].[Zones] ([Id])
GO
IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = N'FK_ScheduledReports_Boxes')
ALTER TABLE [dbo].[ScheduledReports] ADD CONSTRAINT [FK_ScheduledReports_Boxes] FOREIGN KEY ([SerialNumberFilter]) REFERENCES [dbo].[Boxes] ([SerialNumber])
GO
IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = N'FK_EventLog_ChildLocations')
ALTER TABLE [dbo].[EventLog] ADD CONSTRAINT [FK_EventLog_ChildLocations] FOREIGN KEY ([ChildId]) REFERENCES [dbo].[ChildLocations] ([ChildId])
GO
IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = N'FK_ChildLocations_Zones')
ALTER TABLE [dbo].[ChildLocations] ADD CONSTRAINT [FK_ChildLocations_Zones] FOREIGN KEY ([ZoneId]) REFERENCES [dbo].[Zones] ([Id])
GO
IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = N'FK_CombinedMaintenance_Tools')
ALTER TABLE [dbo].[CombinedMaintenance] ADD CONSTRAINT [FK_CombinedMaintenance_Tools] FOREIGN KEY ([ToolId], [SerialNumber]) REFERENCES [dbo].[Tools] ([ToolId], [SerialNumber])
GO
IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = N'FK_EventLog_Employees')
ALTER TABLE [dbo].[EventLog] ADD CONSTRAINT [FK_EventLog_Employees] FOREIGN KEY ([EmployeeId]) REFERENCES [dbo].[Employees] ([EmployeeId])
GO
IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = N'FK_EventLog_Employees1')
ALTER TABLE [dbo].[EventLog] ADD CONSTRAINT [FK_EventLog_Employees1] FOREIGN KEY ([AffectedEmployeeId]) REFERENCES [dbo].[Employees] ([EmployeeId])
GO
IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = N'FK_ToolStatuses_Employees')
ALTER TABLE [dbo].[ToolStatuses] ADD CONSTRAINT [FK_ToolStatuses_Employees] FOREIGN KEY ([EmployeeId]) REFERENCES [dbo].[Employees] ([EmployeeId])
GO
IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = N'FK_Employees_Zones')
ALTER TABLE [dbo].[Employees] ADD CONSTRAINT [FK_Employees_Zones] FOREIGN KEY ([ZoneId]) REFERENCES [dbo].[Zones] ([Id])
GO
IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = N'FK_ScheduledReports_EmployeesAfFilter')
ALTER TABLE [dbo].[ScheduledReports] ADD CONSTRAINT [FK_ScheduledReports_EmployeesAfFilter] FOREIGN KEY ([AffectedEmployeeIdFilter]) REFERENCES [dbo].[Employees] ([EmployeeId])
GO
IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = N'FK_ScheduledReports_EmployeesFilter')
ALTER TABLE [dbo].[ScheduledReports] ADD CONSTRAINT [FK_ScheduledReports_EmployeesFilter] FOREIGN KEY ([EmployeeIdFilter]) REFERENCES [dbo].[Employees] ([EmployeeId])
GO
IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = N'FK_ScheduledReports_EmployeesSched')
ALTER TABLE [dbo].[ScheduledReports] ADD CONSTRAINT [FK_ScheduledReports_EmployeesSched] FOREIGN KEY ([SchedulerId]) REFERENCES [dbo].[Employees] ([EmployeeId])
GO
IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = N'FK_ScheduledReports_EmployeesTo')
ALTER TABLE [dbo].[ScheduledReports] ADD CONSTRAINT [FK_ScheduledReports_EmployeesTo] FOREIGN KEY ([EmployeeId]) REFERENCES [dbo].[Employees] ([EmployeeId])
GO
IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = N'FK_Groups_Zones')
ALTER TABLE [dbo].[Groups] ADD CONSTRAINT [FK_Groups_Zones] FOREIGN KEY ([ZoneId]) REFERENCES [dbo].[Zones] ([Id])
GO
IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = N'FK_EventLog_Groups')
ALTER TABLE [dbo].[EventLog] ADD CONSTRAINT [FK_EventLog_Groups] FOREIGN KEY ([GroupId]) REFERENCES [dbo].[Groups] ([GroupId])
GO
IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = N'FK_ScheduledReports_GroupsFilter')
ALTER TABLE [dbo].[ScheduledReports] ADD CONSTRAINT [FK_ScheduledReports_GroupsFilter] FOREIGN KEY ([GroupIdFilter]) REFERENCES [dbo].[Groups] ([GroupId])
GO
IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = N'FK_ScheduledReports_GroupsTo')
ALTER TABLE [dbo].[ScheduledReports] ADD CONSTRAINT [FK_ScheduledReports_GroupsTo] FOREIGN KEY ([GroupId]) REFERENCES [dbo].[Groups] ([GroupId])
GO
IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = N'FK_EventLog_Tools')
ALTER TABLE [dbo].[EventLog] ADD CONSTRAINT [FK_EventLog_Tools] FOREIGN KEY ([ToolId], [SerialNumber]) REFERENCES [dbo].[Tools] ([ToolId], [SerialNumber])
GO
IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = N'FK_ScheduledReports_StatusTypes')
ALTER TABLE [dbo].[ScheduledReports] ADD CONSTRAINT [FK_ScheduledReports_StatusTypes] FOREIGN KEY ([ToolStatusFilter]) REFERENCES [dbo].[StatusTypes] ([Id])
GO
IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = N'FK_ToolStatuses_StatusTypes')
ALTER TABLE [dbo].[ToolStatuses] ADD CONSTRAINT [FK_ToolStatuses_StatusTypes] FOREIGN KEY ([StatusId]) REFERENCES [dbo].[StatusTypes] ([Id])
GO
IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = N'FK_ToolStatuses_Tools')
ALTER TABLE [dbo].[ToolStatuses] ADD CONSTRAINT [FK_ToolStatuses_Tools] FOREIGN KEY ([ToolId], [SerialNumber]) REFERENCES [dbo].[Tools] ([ToolId], [SerialNumber])
GO
IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = N'FK_Boxes_ParentLocations_Boxes')
ALTER TABLE [dbo].[Boxes_ParentLocations] ADD CONSTRAINT [FK_Boxes_ParentLocations_Boxes] FOREIGN KEY ([SerialNumber]) REFERENCES [dbo].[Boxes] ([SerialNumber])
GO
IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = N'FK_Boxes_ParentLocations_ParentLocations')
ALTER TABLE [dbo].[Boxes_ParentLocations] ADD CONSTRAINT [FK_Boxes_ParentLocations_ParentLocations] FOREIGN KEY ([ParentId]) REFERENCES [dbo].[ParentLocations] ([ParentId])
GO
IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = N'FK_Groups_ParentLocations_Groups')
ALTER TABLE [dbo].[Groups_ParentLocations] ADD CONSTRAINT [FK_Groups_ParentLocations_Groups] FOREIGN KEY ([GroupId]) REFERENCES [dbo].[Groups] ([GroupId])
GO
IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = N'FK_Groups_ParentLocations_ParentLocations')
ALTER TABLE [dbo].[Groups_ParentLocations] ADD CONSTRAINT [FK_Groups_ParentLocations_ParentLocations] FOREIGN KEY ([ParentId]) REFERENCES [dbo].[ParentLocations] ([ParentId])
GO
IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = N'FK_ParentLocations_ChildLocations_ParentLocations')
ALTER TABLE [dbo].[ParentLocations_ChildLocations] ADD CONSTRAINT [FK_ParentLocations_ChildLocations_ParentLocations] FOREIGN KEY ([ParentId]) REFERENCES [dbo].[ParentLocations] ([ParentId])
GO
IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = N'FK_ParentLocations_ChildLocations_ChildLocations')
ALTER TABLE [dbo].[ParentLocations_ChildLocations] ADD CONSTRAINT [FK_ParentLocations_ChildLocations_ChildLocations] FOREIGN KEY ([ChildId]) REFERENCES [dbo].[ChildLocations] ([ChildId])
GO
IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = N'FK_Boxes_Groups_Boxes')
ALTER TABLE [dbo].[Boxes_Groups] ADD CONSTRAINT [FK_Boxes_Groups_Boxes] FOREIGN KEY ([SerialNumber]) REFERENCES [dbo].[Boxes] ([SerialNumber])
GO
IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = N'FK_Boxes_Groups_Groups')
ALTER TABLE [dbo].[Boxes_Groups] ADD CONSTRAINT [FK_Boxes_Groups_Groups] FOREIGN KEY ([GroupId]) REFERENCES [dbo].[Groups] ([GroupId])
GO
-- one row per AdminDbParameterNames member: the DAL only updates rows that exist
IF NOT EXISTS (SELECT * FROM [dbo].[Parameters] WHERE [Name] = N'DeviceBannerUseCompanyText') INSERT INTO [dbo].[Parameters] ([Name]) VALUES (N'DeviceBannerUseCompanyText')
IF NOT EXISTS (SELECT * FROM [dbo].[Parameters] WHERE [Name] = N'DeviceBannerCompanyText') INSERT INTO [dbo].[Parameters] ([Name]) VALUES (N'DeviceBannerCompanyText')
IF NOT EXISTS (SELECT * FROM [dbo].[Parameters] WHERE [Name] = N'SmtpFromAddress') INSERT INTO [dbo].[Parameters] ([Name]) VALUES (N'SmtpFromAddress')
IF NOT EXISTS (SELECT * FROM [dbo].[Parameters] WHERE [Name] = N'SmtpFromName') INSERT INTO [dbo].[Parameters] ([Name]) VALUES (N'SmtpFromName')
IF NOT EXISTS (SELECT * FROM [dbo].[Parameters] WHERE [Name] = N'SmtpHost') INSERT INTO [dbo].[Parameters] ([Name]) VALUES (N'SmtpHost')
IF NOT EXISTS (SELECT * FROM [dbo].[Parameters] WHERE [Name] = N'SmtpPort') INSERT INTO [dbo].[Parameters] ([Name]) VALUES (N'SmtpPort')
IF NOT EXISTS (SELECT * FROM [dbo].[Parameters] WHERE [Name] = N'SmtpSsl') INSERT INTO [dbo].[Parameters] ([Name]) VALUES (N'SmtpSsl')
IF NOT EXISTS (SELECT * FROM [dbo].[Parameters] WHERE [Name] = N'SmtpUserName') INSERT INTO [dbo].[Parameters] ([Name]) VALUES (N'SmtpUserName')
IF NOT EXISTS (SELECT * FROM [dbo].[Parameters] WHERE [Name] = N'SmtpKey') INSERT INTO [dbo].[Parameters] ([Name]) VALUES (N'SmtpKey')
IF NOT EXISTS (SELECT * FROM [dbo].[Parameters] WHERE [Name] = N'DeviceAccessEnableLockOut') INSERT INTO [dbo].[Parameters] ([Name]) VALUES (N'DeviceAccessEnableLockOut')
IF NOT EXISTS (SELECT * FROM [dbo].[Parameters] WHERE [Name] = N'DeviceAccessLockOutAttempts') INSERT INTO [dbo].[Parameters] ([Name]) VALUES (N'DeviceAccessLockOutAttempts')
IF NOT EXISTS (SELECT * FROM [dbo].[Parameters] WHERE [Name] = N'DeviceAccessLockOutDurationMinutes') INSERT INTO [dbo].[Parameters] ([Name]) VALUES (N'DeviceAccessLockOutDurationMinutes')
IF NOT EXISTS (SELECT * FROM [dbo].[Parameters] WHERE [Name] = N'ServiceAccess') INSERT INTO [dbo].[Parameters] ([Name]) VALUES (N'ServiceAccess')
IF NOT EXISTS (SELECT * FROM [dbo].[Parameters] WHERE [Name] = N'UserDefinedName01') INSERT INTO [dbo].[Parameters] ([Name]) VALUES (N'UserDefinedName01')
IF NOT EXISTS (SELECT * FROM [dbo].[Parameters] WHERE [Name] = N'UserDefinedName02') INSERT INTO [dbo].[Parameters] ([Name]) VALUES (N'UserDefinedName02')
IF NOT EXISTS (SELECT * FROM [dbo].[Parameters] WHERE [Name] = N'UserAuthenticationMode') INSERT INTO [dbo].[Parameters] ([Name]) VALUES (N'UserAuthenticationMode')
IF NOT EXISTS (SELECT * FROM [dbo].[Parameters] WHERE [Name] = N'AuthenticateType') INSERT INTO [dbo].[Parameters] ([Name]) VALUES (N'AuthenticateType')
IF NOT EXISTS (SELECT * FROM [dbo].[Parameters] WHERE [Name] = N'CardScannerConfiguration') INSERT INTO [dbo].[Parameters] ([Name]) VALUES (N'CardScannerConfiguration')
IF NOT EXISTS (SELECT * FROM [dbo].[Parameters] WHERE [Name] = N'DeviceChargerDelay') INSERT INTO [dbo].[Parameters] ([Name]) VALUES (N'DeviceChargerDelay')
IF NOT EXISTS (SELECT * FROM [dbo].[Parameters] WHERE [Name] = N'IssuedToolPastDueLength') INSERT INTO [dbo].[Parameters] ([Name]) VALUES (N'IssuedToolPastDueLength')
IF NOT EXISTS (SELECT * FROM [dbo].[Parameters] WHERE [Name] = N'AllowAtcMaintenanceDateEdit') INSERT INTO [dbo].[Parameters] ([Name]) VALUES (N'AllowAtcMaintenanceDateEdit')
IF NOT EXISTS (SELECT * FROM [dbo].[Parameters] WHERE [Name] = N'IsToolMaintenanceEditableThroughWebService') INSERT INTO [dbo].[Parameters] ([Name]) VALUES (N'IsToolMaintenanceEditableThroughWebService')
IF NOT EXISTS (SELECT * FROM [dbo].[Parameters] WHERE [Name] = N'SystemFileUpdateDate') INSERT INTO [dbo].[Parameters] ([Name]) VALUES (N'SystemFileUpdateDate')
GO
-- the protected profiles the code looks up by name, with the permissions of AlriTra.Common.ProfileConsts
IF NOT EXISTS (SELECT * FROM [dbo].[BoxProfiles] WHERE [Name] = N'No Access')
    INSERT INTO [dbo].[BoxProfiles] ([Name], [BoxAudit], [DateTimeSettings], [DrawerTraining], [GenerateValidScan], [NetworkSettings], [Options], [PowerOff], [ToolTolerances], [TouchscreenCalibration], [SingleToolTraining], [AllowMultipleBoxIssuedTools], [BypassBiometricScan], [Set1], [Clear1], [Set2], [Clear2], [Set3], [Clear3], [Set4], [Clear4], [Set5], [Clear5], [Set6], [Clear6], [Set7], [Clear7], [Set8], [Clear8], [Set12], [Clear12], [Set13], [Clear13], [Set14], [Clear14], [Set15], [Clear15], [Clear16], [ChangeStatusForOtherUserIssuedTool], [BypassBadgeVerify], [ViewInfo], [ChangeToolInfo], [ChangeCalibrationDate], [ChangeInspectionDate], [TransferCustody], [ChangeBoxGroupInfo], [ChangeBoxGroupOptions], [ChangeBoxGroupPermissions], [PerformBoxMaintenance], [TroubleshootService], [LeaveService], [OperatingSystemAccess], [NotificationsEdit])
    VALUES (N'No Access', 0, 0, 0, 0, 0, 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0)
IF NOT EXISTS (SELECT * FROM [dbo].[BoxProfiles] WHERE [Name] = N'System User')
    INSERT INTO [dbo].[BoxProfiles] ([Name], [BoxAudit], [DateTimeSettings], [DrawerTraining], [GenerateValidScan], [NetworkSettings], [Options], [PowerOff], [ToolTolerances], [TouchscreenCalibration], [SingleToolTraining], [AllowMultipleBoxIssuedTools], [BypassBiometricScan], [Set1], [Clear1], [Set2], [Clear2], [Set3], [Clear3], [Set4], [Clear4], [Set5], [Clear5], [Set6], [Clear6], [Set7], [Clear7], [Set8], [Clear8], [Set12], [Clear12], [Set13], [Clear13], [Set14], [Clear14], [Set15], [Clear15], [Clear16], [ChangeStatusForOtherUserIssuedTool], [BypassBadgeVerify], [ViewInfo], [ChangeToolInfo], [ChangeCalibrationDate], [ChangeInspectionDate], [TransferCustody], [ChangeBoxGroupInfo], [ChangeBoxGroupOptions], [ChangeBoxGroupPermissions], [PerformBoxMaintenance], [TroubleshootService], [LeaveService], [OperatingSystemAccess], [NotificationsEdit])
    VALUES (N'System User', 1, 0, 0, 1, 0, 0, 1, 0, 0, 0, 1, 1, 1, 1, 1, 1, 1, 1, 0, 0, 1, 1, 1, 1, 1, 1, 0, 0, 0, 0, 1, 1, 1, 1, 0, 0, 1, 0, 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0)
IF NOT EXISTS (SELECT * FROM [dbo].[BoxProfiles] WHERE [Name] = N'Maintenance')
    INSERT INTO [dbo].[BoxProfiles] ([Name], [BoxAudit], [DateTimeSettings], [DrawerTraining], [GenerateValidScan], [NetworkSettings], [Options], [PowerOff], [ToolTolerances], [TouchscreenCalibration], [SingleToolTraining], [AllowMultipleBoxIssuedTools], [BypassBiometricScan], [Set1], [Clear1], [Set2], [Clear2], [Set3], [Clear3], [Set4], [Clear4], [Set5], [Clear5], [Set6], [Clear6], [Set7], [Clear7], [Set8], [Clear8], [Set12], [Clear12], [Set13], [Clear13], [Set14], [Clear14], [Set15], [Clear15], [Clear16], [ChangeStatusForOtherUserIssuedTool], [BypassBadgeVerify], [ViewInfo], [ChangeToolInfo], [ChangeCalibrationDate], [ChangeInspectionDate], [TransferCustody], [ChangeBoxGroupInfo], [ChangeBoxGroupOptions], [ChangeBoxGroupPermissions], [PerformBoxMaintenance], [TroubleshootService], [LeaveService], [OperatingSystemAccess], [NotificationsEdit])
    VALUES (N'Maintenance', 1, 0, 1, 1, 0, 1, 1, 1, 0, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 0, 1, 0, 1, 1, 0, 0, 0, 0, 0, 1, 0, 0, 0)
IF NOT EXISTS (SELECT * FROM [dbo].[BoxProfiles] WHERE [Name] = N'Administrator')
    INSERT INTO [dbo].[BoxProfiles] ([Name], [BoxAudit], [DateTimeSettings], [DrawerTraining], [GenerateValidScan], [NetworkSettings], [Options], [PowerOff], [ToolTolerances], [TouchscreenCalibration], [SingleToolTraining], [AllowMultipleBoxIssuedTools], [BypassBiometricScan], [Set1], [Clear1], [Set2], [Clear2], [Set3], [Clear3], [Set4], [Clear4], [Set5], [Clear5], [Set6], [Clear6], [Set7], [Clear7], [Set8], [Clear8], [Set12], [Clear12], [Set13], [Clear13], [Set14], [Clear14], [Set15], [Clear15], [Clear16], [ChangeStatusForOtherUserIssuedTool], [BypassBadgeVerify], [ViewInfo], [ChangeToolInfo], [ChangeCalibrationDate], [ChangeInspectionDate], [TransferCustody], [ChangeBoxGroupInfo], [ChangeBoxGroupOptions], [ChangeBoxGroupPermissions], [PerformBoxMaintenance], [TroubleshootService], [LeaveService], [OperatingSystemAccess], [NotificationsEdit])
    VALUES (N'Administrator', 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1)
IF NOT EXISTS (SELECT * FROM [dbo].[AdminProfiles] WHERE [Name] = N'ToolBoxOnlyAccess')
    INSERT INTO [dbo].[AdminProfiles] ([Name], [CreateToolAlias], [AddRemoveBox], [AddRemoveEmployee], [UpdateEmployeeInfo], [DisplayEmployeeList], [AddRemoveGroup], [AddRemoveLocation], [UpdateLocations], [ReportsTab], [PreferencesTab], [FullBoxAccess], [FullBoxCalibration], [FullBoxInspection], [FullBoxViewer], [CreateProfiles], [AdminEventsViewer], [ZoneAdmin], [EditZones], [LocationsViewAll], [EditScheduledReports])
    VALUES (N'ToolBoxOnlyAccess', 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0)
IF NOT EXISTS (SELECT * FROM [dbo].[AdminProfiles] WHERE [Name] = N'System User')
    INSERT INTO [dbo].[AdminProfiles] ([Name], [CreateToolAlias], [AddRemoveBox], [AddRemoveEmployee], [UpdateEmployeeInfo], [DisplayEmployeeList], [AddRemoveGroup], [AddRemoveLocation], [UpdateLocations], [ReportsTab], [PreferencesTab], [FullBoxAccess], [FullBoxCalibration], [FullBoxInspection], [FullBoxViewer], [CreateProfiles], [AdminEventsViewer], [ZoneAdmin], [EditZones], [LocationsViewAll], [EditScheduledReports])
    VALUES (N'System User', 0, 0, 0, 0, 0, 0, 0, 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 1)
IF NOT EXISTS (SELECT * FROM [dbo].[AdminProfiles] WHERE [Name] = N'SuperViewer')
    INSERT INTO [dbo].[AdminProfiles] ([Name], [CreateToolAlias], [AddRemoveBox], [AddRemoveEmployee], [UpdateEmployeeInfo], [DisplayEmployeeList], [AddRemoveGroup], [AddRemoveLocation], [UpdateLocations], [ReportsTab], [PreferencesTab], [FullBoxAccess], [FullBoxCalibration], [FullBoxInspection], [FullBoxViewer], [CreateProfiles], [AdminEventsViewer], [ZoneAdmin], [EditZones], [LocationsViewAll], [EditScheduledReports])
    VALUES (N'SuperViewer', 0, 0, 0, 0, 1, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 1, 0, 0, 1, 0)
IF NOT EXISTS (SELECT * FROM [dbo].[AdminProfiles] WHERE [Name] = N'SuperUser')
    INSERT INTO [dbo].[AdminProfiles] ([Name], [CreateToolAlias], [AddRemoveBox], [AddRemoveEmployee], [UpdateEmployeeInfo], [DisplayEmployeeList], [AddRemoveGroup], [AddRemoveLocation], [UpdateLocations], [ReportsTab], [PreferencesTab], [FullBoxAccess], [FullBoxCalibration], [FullBoxInspection], [FullBoxViewer], [CreateProfiles], [AdminEventsViewer], [ZoneAdmin], [EditZones], [LocationsViewAll], [EditScheduledReports])
    VALUES (N'SuperUser', 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1)
IF NOT EXISTS (SELECT * FROM [dbo].[AdminProfiles] WHERE [Name] = N'Zone Administrator')
    INSERT INTO [dbo].[AdminProfiles] ([Name], [CreateToolAlias], [AddRemoveBox], [AddRemoveEmployee], [UpdateEmployeeInfo], [DisplayEmployeeList], [AddRemoveGroup], [AddRemoveLocation], [UpdateLocations], [ReportsTab], [PreferencesTab], [FullBoxAccess], [FullBoxCalibration], [FullBoxInspection], [FullBoxViewer], [CreateProfiles], [AdminEventsViewer], [ZoneAdmin], [EditZones], [LocationsViewAll], [EditScheduledReports])
    VALUES (N'Zone Administrator', 0, 1, 1, 1, 0, 1, 1, 1, 1, 0, 0, 0, 0, 0, 0, 1, 1, 0, 0, 1)
GO
-- the employee the integration web service acts as (AdminConsts.WebService); it has no password or badge, so no one signs in as it
IF NOT EXISTS (SELECT * FROM [dbo].[Employees] WHERE [EmployeeNumber] = N'WebService')
    INSERT INTO [dbo].[Employees] ([EmployeeNumber], [LastName], [ForcePasswordChange], [Deactivated], [ProfileId])
    SELECT N'WebService', N'WebService', 0, 0, [ProfileId] FROM [dbo].[AdminProfiles] WHERE [Name] = N'System User'
GO