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
-- the default status types (AtcDataContracts.StatusTypeConsts.GetDefault, ids of AlriTra.Common.ToolState): ToolStatuses and the DAL look them up by id
IF NOT EXISTS (SELECT * FROM [dbo].[StatusTypes] WHERE [Id] = 1)
    INSERT INTO [dbo].[StatusTypes] ([Id], [CommonNameEn], [CommonNameEs], [CommonNameFr], [CommonNameIt], [CommonNamePt], [CommonNameDe], [AbbrvNameEn], [AbbrvNameEs], [AbbrvNameFr], [AbbrvNameIt], [AbbrvNamePt], [AbbrvNameDe], [BackgroundColor], [ToolboxEnabled], [LockerEnabled], [RfidToolboxEnabled], [ToolCribEnabled], [IssuedWarning], [GenerateAlert], [HideIssuedToolState], [ReturnClearPrompt], [BlockSetWhenPresent], [ReturnWarning], [CommonNameKo], [CommonNameJa], [CommonNameZh], [AbbrvNameKo], [AbbrvNameJa], [AbbrvNameZh])
    VALUES (1, N'Not available', N'No disponible', N'Indisponible', N'Non disponibile', N'Não disponível', N'Nicht verfügbar', N'Inact', N'No dispo', N'Indis', N'NDisp', N'Indis', N'N verf', N'', 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, N'사용할 수', N'入手できません', N'不提供', N'비활성', N'非アクティブ', N'關閉')
IF NOT EXISTS (SELECT * FROM [dbo].[StatusTypes] WHERE [Id] = 2)
    INSERT INTO [dbo].[StatusTypes] ([Id], [CommonNameEn], [CommonNameEs], [CommonNameFr], [CommonNameIt], [CommonNamePt], [CommonNameDe], [AbbrvNameEn], [AbbrvNameEs], [AbbrvNameFr], [AbbrvNameIt], [AbbrvNamePt], [AbbrvNameDe], [BackgroundColor], [ToolboxEnabled], [LockerEnabled], [RfidToolboxEnabled], [ToolCribEnabled], [IssuedWarning], [GenerateAlert], [HideIssuedToolState], [ReturnClearPrompt], [BlockSetWhenPresent], [ReturnWarning], [CommonNameKo], [CommonNameJa], [CommonNameZh], [AbbrvNameKo], [AbbrvNameJa], [AbbrvNameZh])
    VALUES (2, N'Not Issued', N'No Emitido', N'Non émis', N'Non emessa', N'Não emitido', N'Nicht ausgegebene', N'Not IS', N'No emit', N'N émi', N'Non e', N'N emit', N'Nicht a', N'', 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, N'발행되지 않음', N'発行されていません', N'不發行', N'아니 이슈', N'いない問題', N'不發行')
IF NOT EXISTS (SELECT * FROM [dbo].[StatusTypes] WHERE [Id] = 3)
    INSERT INTO [dbo].[StatusTypes] ([Id], [CommonNameEn], [CommonNameEs], [CommonNameFr], [CommonNameIt], [CommonNamePt], [CommonNameDe], [AbbrvNameEn], [AbbrvNameEs], [AbbrvNameFr], [AbbrvNameIt], [AbbrvNamePt], [AbbrvNameDe], [BackgroundColor], [ToolboxEnabled], [LockerEnabled], [RfidToolboxEnabled], [ToolCribEnabled], [IssuedWarning], [GenerateAlert], [HideIssuedToolState], [ReturnClearPrompt], [BlockSetWhenPresent], [ReturnWarning], [CommonNameKo], [CommonNameJa], [CommonNameZh], [AbbrvNameKo], [AbbrvNameJa], [AbbrvNameZh])
    VALUES (3, N'Not Received', N'No recibido', N'Non reçu', N'Non ricevuto', N'Não recebido', N'Nicht empfangen', N'Not Rec', N'No Rec', N'N Rçu', N'Non D', N'N Rec', N'Nicht e', N'', 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, N'받지', N'受け取られていません', N'沒收到', N'아니야 전', N'いない部', N'未領取')
IF NOT EXISTS (SELECT * FROM [dbo].[StatusTypes] WHERE [Id] = 4)
    INSERT INTO [dbo].[StatusTypes] ([Id], [CommonNameEn], [CommonNameEs], [CommonNameFr], [CommonNameIt], [CommonNamePt], [CommonNameDe], [AbbrvNameEn], [AbbrvNameEs], [AbbrvNameFr], [AbbrvNameIt], [AbbrvNamePt], [AbbrvNameDe], [BackgroundColor], [ToolboxEnabled], [LockerEnabled], [RfidToolboxEnabled], [ToolCribEnabled], [IssuedWarning], [GenerateAlert], [HideIssuedToolState], [ReturnClearPrompt], [BlockSetWhenPresent], [ReturnWarning], [CommonNameKo], [CommonNameJa], [CommonNameZh], [AbbrvNameKo], [AbbrvNameJa], [AbbrvNameZh])
    VALUES (4, N'Not Returned', N'No Devuelto', N'Pas de retour', N'Non restituito', N'Não retornado', N'Nicht zurückgegeben', N'Not Ret', N'No devo', N'N Ret', N'Non re', N'N retor', N'Nicht z', N'', 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, N'반품되지 않음', N'返されませんでした', N'不返回', N'아니 ​​회전', N'いない回転', N'未返回')
IF NOT EXISTS (SELECT * FROM [dbo].[StatusTypes] WHERE [Id] = 5)
    INSERT INTO [dbo].[StatusTypes] ([Id], [CommonNameEn], [CommonNameEs], [CommonNameFr], [CommonNameIt], [CommonNamePt], [CommonNameDe], [AbbrvNameEn], [AbbrvNameEs], [AbbrvNameFr], [AbbrvNameIt], [AbbrvNamePt], [AbbrvNameDe], [BackgroundColor], [ToolboxEnabled], [LockerEnabled], [RfidToolboxEnabled], [ToolCribEnabled], [IssuedWarning], [GenerateAlert], [HideIssuedToolState], [ReturnClearPrompt], [BlockSetWhenPresent], [ReturnWarning], [CommonNameKo], [CommonNameJa], [CommonNameZh], [AbbrvNameKo], [AbbrvNameJa], [AbbrvNameZh])
    VALUES (5, N'Lost', N'Perdido', N'Perdu', N'Perso', N'Perdido', N'Verloren', N'Lost', N'Pérd', N'Perd', N'Pers', N'Perd', N'Verl.', N'', 0, 0, 0, 0, 0, 1, 1, 0, 0, 0, N'실종', N'失われた', N'迷失', N'실종', N'失われた', N'迷失')
IF NOT EXISTS (SELECT * FROM [dbo].[StatusTypes] WHERE [Id] = 6)
    INSERT INTO [dbo].[StatusTypes] ([Id], [CommonNameEn], [CommonNameEs], [CommonNameFr], [CommonNameIt], [CommonNamePt], [CommonNameDe], [AbbrvNameEn], [AbbrvNameEs], [AbbrvNameFr], [AbbrvNameIt], [AbbrvNamePt], [AbbrvNameDe], [BackgroundColor], [ToolboxEnabled], [LockerEnabled], [RfidToolboxEnabled], [ToolCribEnabled], [IssuedWarning], [GenerateAlert], [HideIssuedToolState], [ReturnClearPrompt], [BlockSetWhenPresent], [ReturnWarning], [CommonNameKo], [CommonNameJa], [CommonNameZh], [AbbrvNameKo], [AbbrvNameJa], [AbbrvNameZh])
    VALUES (6, N'Calibration', N'Calibración', N'Calibrage', N'Calibramento', N'Calibração', N'Kalibrierung', N'Cal', N'Cal', N'Cal', N'Cal', N'Cal', N'Cal', N'', 0, 0, 0, 1, 0, 0, 0, 0, 0, 0, N'보정', N'較正', N'校準', N'Cal', N'カル', N'卡爾')
IF NOT EXISTS (SELECT * FROM [dbo].[StatusTypes] WHERE [Id] = 7)
    INSERT INTO [dbo].[StatusTypes] ([Id], [CommonNameEn], [CommonNameEs], [CommonNameFr], [CommonNameIt], [CommonNamePt], [CommonNameDe], [AbbrvNameEn], [AbbrvNameEs], [AbbrvNameFr], [AbbrvNameIt], [AbbrvNamePt], [AbbrvNameDe], [BackgroundColor], [ToolboxEnabled], [LockerEnabled], [RfidToolboxEnabled], [ToolCribEnabled], [IssuedWarning], [GenerateAlert], [HideIssuedToolState], [ReturnClearPrompt], [BlockSetWhenPresent], [ReturnWarning], [CommonNameKo], [CommonNameJa], [CommonNameZh], [AbbrvNameKo], [AbbrvNameJa], [AbbrvNameZh])
    VALUES (7, N'Inspection', N'Verificación', N'Inspection', N'Ispezione', N'Inspeção', N'Inspektion', N'Ins', N'Ins', N'Ins', N'Ins', N'Ins', N'Ins', N'', 0, 0, 0, 1, 0, 0, 0, 0, 0, 0, N'조사', N'検査', N'檢查', N'의', N'での', N'在')
IF NOT EXISTS (SELECT * FROM [dbo].[StatusTypes] WHERE [Id] = 8)
    INSERT INTO [dbo].[StatusTypes] ([Id], [CommonNameEn], [CommonNameEs], [CommonNameFr], [CommonNameIt], [CommonNamePt], [CommonNameDe], [AbbrvNameEn], [AbbrvNameEs], [AbbrvNameFr], [AbbrvNameIt], [AbbrvNamePt], [AbbrvNameDe], [BackgroundColor], [ToolboxEnabled], [LockerEnabled], [RfidToolboxEnabled], [ToolCribEnabled], [IssuedWarning], [GenerateAlert], [HideIssuedToolState], [ReturnClearPrompt], [BlockSetWhenPresent], [ReturnWarning], [CommonNameKo], [CommonNameJa], [CommonNameZh], [AbbrvNameKo], [AbbrvNameJa], [AbbrvNameZh])
    VALUES (8, N'Replacement or repair', N'Reemplazo o reparación', N'Remplacement ou réparation', N'Sostituzione o riparazione', N'Substituição ou reparação', N'Austauschen oder Reparatur', N'Repl', N'Repl', N'Repl', N'Repl', N'Repl', N'Repl', N'', 0, 0, 0, 1, 0, 0, 0, 0, 0, 0, N'교체 또는 수리', N'交換または修理', N'更換或維修', N'에서 인쇄 명령을 받을', N'にBB', N'添加新抽屜')
IF NOT EXISTS (SELECT * FROM [dbo].[StatusTypes] WHERE [Id] = 9)
    INSERT INTO [dbo].[StatusTypes] ([Id], [CommonNameEn], [CommonNameEs], [CommonNameFr], [CommonNameIt], [CommonNamePt], [CommonNameDe], [AbbrvNameEn], [AbbrvNameEs], [AbbrvNameFr], [AbbrvNameIt], [AbbrvNamePt], [AbbrvNameDe], [BackgroundColor], [ToolboxEnabled], [LockerEnabled], [RfidToolboxEnabled], [ToolCribEnabled], [IssuedWarning], [GenerateAlert], [HideIssuedToolState], [ReturnClearPrompt], [BlockSetWhenPresent], [ReturnWarning], [CommonNameKo], [CommonNameJa], [CommonNameZh], [AbbrvNameKo], [AbbrvNameJa], [AbbrvNameZh])
    VALUES (9, N'Calibration overdue', N'Calibración vencida', N'Calibrage en retard', N'Calibrazione in ritardo', N'Calibração vencida', N'Überfällige Kalibrierung', N'Over', N'Venc', N'Exp', N'Scad', N'Venc', N'Verf.', N'', 0, 0, 0, 0, 0, 1, 0, 1, 0, 0, N'Calibration 초과', N'延滞して校正', N'校準超期', N'오버', N'開催', N'上校')
IF NOT EXISTS (SELECT * FROM [dbo].[StatusTypes] WHERE [Id] = 10)
    INSERT INTO [dbo].[StatusTypes] ([Id], [CommonNameEn], [CommonNameEs], [CommonNameFr], [CommonNameIt], [CommonNamePt], [CommonNameDe], [AbbrvNameEn], [AbbrvNameEs], [AbbrvNameFr], [AbbrvNameIt], [AbbrvNamePt], [AbbrvNameDe], [BackgroundColor], [ToolboxEnabled], [LockerEnabled], [RfidToolboxEnabled], [ToolCribEnabled], [IssuedWarning], [GenerateAlert], [HideIssuedToolState], [ReturnClearPrompt], [BlockSetWhenPresent], [ReturnWarning], [CommonNameKo], [CommonNameJa], [CommonNameZh], [AbbrvNameKo], [AbbrvNameJa], [AbbrvNameZh])
    VALUES (10, N'Inspection overdue', N'Verificación vencida', N'Inspection en retard', N'Ispezione in ritardo', N'Inspeção vencida', N'Überfällige Inspektion', N'Insp', N'Verif', N'Insp', N'Insp', N'Inspe', N'Insp', N'', 0, 0, 0, 0, 0, 1, 0, 1, 0, 0, N'지연 조사', N'延滞して校正', N'延遲落成', N'조사', N'調査', N'檢查')
IF NOT EXISTS (SELECT * FROM [dbo].[StatusTypes] WHERE [Id] = 11)
    INSERT INTO [dbo].[StatusTypes] ([Id], [CommonNameEn], [CommonNameEs], [CommonNameFr], [CommonNameIt], [CommonNamePt], [CommonNameDe], [AbbrvNameEn], [AbbrvNameEs], [AbbrvNameFr], [AbbrvNameIt], [AbbrvNamePt], [AbbrvNameDe], [BackgroundColor], [ToolboxEnabled], [LockerEnabled], [RfidToolboxEnabled], [ToolCribEnabled], [IssuedWarning], [GenerateAlert], [HideIssuedToolState], [ReturnClearPrompt], [BlockSetWhenPresent], [ReturnWarning], [CommonNameKo], [CommonNameJa], [CommonNameZh], [AbbrvNameKo], [AbbrvNameJa], [AbbrvNameZh])
    VALUES (11, N'Wrong tool', N'Herramienta incorrecta', N'Outil erroné', N'Strumento errato', N'Ferramenta errada', N'Falsche Werkzeug', N'WT', N'HI', N'OE', N'SE', N'FE', N'FW', N'', 0, 0, 0, 0, 0, 0, 0, 0, 1, 1, N'잘못된 도구', N'不正なツール', N'錯誤的工具', N'잘못된 도구', N'不正なツール', N'錯誤的工具')
IF NOT EXISTS (SELECT * FROM [dbo].[StatusTypes] WHERE [Id] = 12)
    INSERT INTO [dbo].[StatusTypes] ([Id], [CommonNameEn], [CommonNameEs], [CommonNameFr], [CommonNameIt], [CommonNamePt], [CommonNameDe], [AbbrvNameEn], [AbbrvNameEs], [AbbrvNameFr], [AbbrvNameIt], [AbbrvNamePt], [AbbrvNameDe], [BackgroundColor], [ToolboxEnabled], [LockerEnabled], [RfidToolboxEnabled], [ToolCribEnabled], [IssuedWarning], [GenerateAlert], [HideIssuedToolState], [ReturnClearPrompt], [BlockSetWhenPresent], [ReturnWarning], [CommonNameKo], [CommonNameJa], [CommonNameZh], [AbbrvNameKo], [AbbrvNameJa], [AbbrvNameZh])
    VALUES (12, N'User did not confirm', N'Usuario no confirmado', N'Utilisateur n''a pas confirmé', N'Utente non ha confermato', N'Usuário não confirmado', N'Benutzer ist nicht bestätigt', N'Not conf', N'Sin conf', N'Non conf', N'Non conf', N'Não conf', N'Nicht best.', N'', 0, 0, 0, 0, 0, 1, 0, 0, 0, 0, N'사용자 확인되지 않음', N'ユーザーが確認されていません', N'使用者未確認', N'미인증', N'未認証', N'未確認')
IF NOT EXISTS (SELECT * FROM [dbo].[StatusTypes] WHERE [Id] = 13)
    INSERT INTO [dbo].[StatusTypes] ([Id], [CommonNameEn], [CommonNameEs], [CommonNameFr], [CommonNameIt], [CommonNamePt], [CommonNameDe], [AbbrvNameEn], [AbbrvNameEs], [AbbrvNameFr], [AbbrvNameIt], [AbbrvNamePt], [AbbrvNameDe], [BackgroundColor], [ToolboxEnabled], [LockerEnabled], [RfidToolboxEnabled], [ToolCribEnabled], [IssuedWarning], [GenerateAlert], [HideIssuedToolState], [ReturnClearPrompt], [BlockSetWhenPresent], [ReturnWarning], [CommonNameKo], [CommonNameJa], [CommonNameZh], [AbbrvNameKo], [AbbrvNameJa], [AbbrvNameZh])
    VALUES (13, N'Calibration requested', N'Se ha solicitado calibración', N'Calibrage demandé', N'Calibrazione richiesta', N'Calibração solicitada', N'Kalibrierung angefordert', N'Req', N'Solic', N'Dema', N'Richi', N'Solic', N'Angef.', N'', 0, 0, 0, 0, 1, 1, 0, 0, 0, 0, N'Calibration 요청', N'要求される校正', N'请求的校准', N'요청', N'要求', N'要求')
IF NOT EXISTS (SELECT * FROM [dbo].[StatusTypes] WHERE [Id] = 14)
    INSERT INTO [dbo].[StatusTypes] ([Id], [CommonNameEn], [CommonNameEs], [CommonNameFr], [CommonNameIt], [CommonNamePt], [CommonNameDe], [AbbrvNameEn], [AbbrvNameEs], [AbbrvNameFr], [AbbrvNameIt], [AbbrvNamePt], [AbbrvNameDe], [BackgroundColor], [ToolboxEnabled], [LockerEnabled], [RfidToolboxEnabled], [ToolCribEnabled], [IssuedWarning], [GenerateAlert], [HideIssuedToolState], [ReturnClearPrompt], [BlockSetWhenPresent], [ReturnWarning], [CommonNameKo], [CommonNameJa], [CommonNameZh], [AbbrvNameKo], [AbbrvNameJa], [AbbrvNameZh])
    VALUES (14, N'Inspection requested', N'Se ha solicitado verificación', N'Inspection demandée', N'Ispezione richiesta', N'Inspeção requerida', N'Inspektion angefordert', N'Req', N'Solic', N'Dema', N'Richi', N'Solic', N'Angef.', N'', 0, 0, 0, 0, 1, 1, 0, 0, 0, 0, N'요청된 조사', N'要求されて校正', N'請求落成', N'요청', N'要求', N'要求')
IF NOT EXISTS (SELECT * FROM [dbo].[StatusTypes] WHERE [Id] = 15)
    INSERT INTO [dbo].[StatusTypes] ([Id], [CommonNameEn], [CommonNameEs], [CommonNameFr], [CommonNameIt], [CommonNamePt], [CommonNameDe], [AbbrvNameEn], [AbbrvNameEs], [AbbrvNameFr], [AbbrvNameIt], [AbbrvNamePt], [AbbrvNameDe], [BackgroundColor], [ToolboxEnabled], [LockerEnabled], [RfidToolboxEnabled], [ToolCribEnabled], [IssuedWarning], [GenerateAlert], [HideIssuedToolState], [ReturnClearPrompt], [BlockSetWhenPresent], [ReturnWarning], [CommonNameKo], [CommonNameJa], [CommonNameZh], [AbbrvNameKo], [AbbrvNameJa], [AbbrvNameZh])
    VALUES (15, N'Repair requested', N'Se ha solicitado reparación', N'Réparation demandée', N'Riparazione richiesta', N'Reparação solicitada', N'Reparatur beantragt', N'Repair', N'Repar.', N'Repar.', N'Riape.', N'Repar.', N'Repar.', N'', 0, 0, 0, 0, 1, 1, 0, 0, 0, 0, N'필요한 수리', N'必要な修理', N'要求修復', N'수리', N'修理', N'修理')
IF NOT EXISTS (SELECT * FROM [dbo].[StatusTypes] WHERE [Id] = 16)
    INSERT INTO [dbo].[StatusTypes] ([Id], [CommonNameEn], [CommonNameEs], [CommonNameFr], [CommonNameIt], [CommonNamePt], [CommonNameDe], [AbbrvNameEn], [AbbrvNameEs], [AbbrvNameFr], [AbbrvNameIt], [AbbrvNamePt], [AbbrvNameDe], [BackgroundColor], [ToolboxEnabled], [LockerEnabled], [RfidToolboxEnabled], [ToolCribEnabled], [IssuedWarning], [GenerateAlert], [HideIssuedToolState], [ReturnClearPrompt], [BlockSetWhenPresent], [ReturnWarning], [CommonNameKo], [CommonNameJa], [CommonNameZh], [AbbrvNameKo], [AbbrvNameJa], [AbbrvNameZh])
    VALUES (16, N'Replacement requested', N'Se ha solicitado reemplazo', N'Remplacement demandé', N'Sostituzione richiesta', N'Substituição solicitada', N'Ersatz beantragt', N'Req', N'Solic', N'Dema', N'Richi', N'Solic', N'Angef.', N'', 0, 0, 0, 0, 1, 1, 0, 0, 0, 0, N'대체 필요', N'必须更换', N'必需更换', N'요청', N'要求', N'要求')
GO
