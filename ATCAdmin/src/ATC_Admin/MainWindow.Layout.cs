/*
 * Declares the main window's named controls as internal fields grouped by tab, and
 * ConnectLayoutEvents subscribes the window's handlers to them. Every subscription dereferences a
 * field, so all of them must be assigned before ConnectLayoutEvents runs. Handlers are shared
 * where controls behave alike. Every sortable sub-grid uses OnDataGridColumnSort, the box,
 * employee, group, location and notification grids on several pages reuse the same double-click
 * handlers, and each list page's filter box, search-mode box and list box feed the debounce and
 * selection handlers in the page files. Several context-menu items share one handler that tells
 * them apart by the sender's Name, so those names must stay in step with the string cases in the
 * handlers.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

using DranoRio;

namespace ATC_Admin
{
    /// <summary>
    /// Named elements and event wiring of the main window layout.
    /// </summary>
    public partial class MainWindow
    {
        #region Dashboard

        /// <summary>
        /// The page files switch pages by setting MainWindowTabControl.SelectedIndex to a
        /// TabIndexes value cast to Int32, so the order of its tab items must match that enum.
        /// BoxesOnlineControl holds the dashboard's online and offline box grids.
        /// </summary>
        internal TabControl             MainWindowTabControl, BoxesOnlineControl;
        internal TabItem                DashboardPage;
        /// <summary>
        /// Both InitializeUiPopulation methods make the logout button and prompt visible.
        /// </summary>
        internal Border                 LogoutButton, LogoutPrompt;
        internal Button                 LogoutCommandButton;
        internal Image                  EmployeeImage;
        /// <summary>
        /// InitializeUiPopulation fills these from CurrentInfo: name, decimal id, and the
        /// access-level name at index AccessLevel minus one.
        /// </summary>
        internal TextBlock              UserName, UserId, Permission;
        /// <summary>
        /// Both initializers hide these three grids.
        /// </summary>
        internal Grid                   DashboardStatusGrid, SystemAlertsGrid, RecentEventsGrid;
        /// <summary>
        /// DashboardAlertDataGrid is read by column position: column 11 is toggled, and columns 0,
        /// 1 and 3 are parsed through ListParser clipboard bindings. Reordering its columns changes
        /// what those handlers read. Column 8 of DashboardHistoryDataGrid is toggled the same way.
        /// </summary>
        internal DataGrid               DashboardBoxesOnlineDataGrid, DashboardBoxesOfflineDataGrid, DashboardAlertDataGrid, DashboardHistoryDataGrid;
        internal DataGridTextColumn     DashboardBoxesOnlineBoxNameColumn, DashboardBoxesOnlineBoxIdColumn,
                                        DashboardBoxesOfflineBoxNameColumn, DashboardBoxesOfflineBoxIdColumn,
                                        DashboardAlertStatusColumn, DashboardAlertBoxNameColumn, DashboardAlertPartNumberColumn,
                                        DashboardAlertToolNameColumn, DashboardAlertToolEmployeeColumn, DashboardAlertToolDateAddedColumn,
                                        DashboardHistoryTimeColumn, DashboardHistoryActionColumn, DashboardHistoryPartNumberColumn,
                                        DashboardHistoryEmployeeColumn, DashboardHistoryBoxNameColumn, DashboardHistoryDrawerColumn,
                                        DashboardHistoryParentColumn, DashboardHistoryChildColumn;
        /// <summary>
        /// Its selection changes go to DashboardOnStatusButtonSelectionChanged.
        /// </summary>
        internal ListBox                StatusAlertsListBox;
        /// <summary>
        /// The system-alert menu is positioned at the mouse and has its items enabled each time it
        /// opens.
        /// </summary>
        internal ContextMenu            SystemAlertsGridContextMenu, RecentEventsGridContextMenu;
        /// <summary>
        /// The SystemAlerts item names are matched as strings in the jump handlers, so renaming one
        /// changes which case the handler takes.
        /// </summary>
        internal MenuItem               SystemAlertsBoxTabContext, SystemAlertsToolTabContext, SystemAlertsInventoryAliasTabContext, SystemAlertsForensicsOnContext,
                                        RecentEventsHistoryTabContext, RecentEventsToolTabContext, RecentEventsBoxTabContext,
                                        RecentEventsEmployeeTabContext, RecentEventsForensicsOnContext;
        internal ItemsControl           EmployeesWithToolsChart, SystemsWithToolsChart;

        #endregion

        #region Tools

        /// <summary>
        /// The Tools page controls. ToolsPageDataGrid and its filter boxes are also targets of
        /// jumps from the dashboard and history pages.
        /// </summary>
        internal TabItem                ToolSearchPage;
        internal Grid                   ToolsTabGrid;
        internal ScrollViewer           ToolsPageFilterScroll;
        internal WrapPanel              ToolsTabDateIssuedFilterWrapPanel;
        /// <summary>
        /// All six tool date pickers share OnToolDateFilterChanged.
        /// </summary>
        internal DatePicker             FromToolsTabDateIssuedFilterBox, FromToolsTabCalDateFilterBox, FromToolsTabInspDateFilterBox,
                                        ToToolsTabDateIssuedFilterBox, ToToolsTabCalDateFilterBox, ToToolsTabInspDateFilterBox;
        /// <summary>
        /// Nineteen of these boxes feed OnToolFiltersTextChanged. The alert-to-tools jump writes
        /// the status, anchored part number, anchored box name and plain box id into the matching
        /// boxes. The two dummy boxes are not wired.
        /// </summary>
        internal TextBox                ToolsTabPartNumberColumnDummy, ToolsTabPartNumberFilterBox, ToolsTabToolNameFilterBox, ToolsTabBoxNameFilterBox,
                                        ToolsTabBoxIdFilterBox, ToolsTabToolIdFilterBox, ToolsTabStatusFilterBox, ToolsTabEmployeeFilterBox,
                                        ToolsTabDrawerFilterBox, ToolsTabVerifyFilterBox, ToolsTabTagFilterBox, ToolsTabColorTagFilterBox,
                                        ToolsTabUserDefined01FilterBox, ToolsTabUserDefined02FilterBox, ToolsTabParentFilterBox, ToolsTabChildFilterBox,
                                        ToolsTabWorkOrderFilterBox, ToolsTabDetectionTypeFilterBox, ToolsTabDefaultPartNumberFilterBox,
                                        ToolsTabDefaultNameFilterBox, ToolsTabDummyFilterBox;
        /// <summary>
        /// Each tool button has its own click handler in ConnectLayoutEvents.
        /// </summary>
        internal Button                 ToolsTabTagSearchButton, ToolsTabExportToExcel, ToolsTabClearFilterButton, ToolsTabInventoryAddButton, ToolsTabTransferToolsButton;
        /// <summary>
        /// InventoryOnGridDoubleClick matches the name "ToolsPageDataGrid" to pick this grid as its
        /// source.
        /// </summary>
        internal DataGrid               ToolsPageDataGrid;
        internal ContextMenu            ToolsGridContextMenu;
        /// <summary>
        /// ToolsBoxTabContext and InventoryInventoryAliasTabContext are matched by name in the jump
        /// handlers, so these names must stay as declared.
        /// </summary>
        internal MenuItem               ToolsBoxTabContext, ToolsEmployeeTabContext, InventoryInventoryAliasTabContext, ToolsForensicsOnContext, ToolsCopyContext;
        internal DataGridTextColumn     ToolsTabPartNumberColumn, ToolsTabToolNameColumn, ToolsTabBoxNameColumn, ToolsTabBoxIdColumn, ToolsTabToolIdColumn,
                                        ToolsTabStatusColumn, ToolsGridEmployeeColumn, ToolsGridIssuedDateColumn, ToolsTabCalDateColumn, ToolsTabInspDateColumn,
                                        ToolsTabDrawerColumn, ToolsGridVerifyColumn, ToolsGridTagColumn, ToolsGridColorTagColumn, ToolsGridUserDefined01Column,
                                        ToolsGridUserDefined02Column, ToolsGridParentColumn, ToolsGridChildColumn, ToolsGridWorkOrderColumn,
                                        ToolsGridDetectionTypeColumn, ToolsGridDefaultPartNumberColumn, ToolsGridDefaultDescriptionColumn;
        /// <summary>
        /// Only Checked is wired for these toggles, so their handlers run when a toggle turns on,
        /// not when it turns off.
        /// </summary>
        internal ToggleButton           ToolsTabShowAllButton, ToolsTabToolsOutButton;

        /// <summary>
        /// Tool alias page controls, with their own filter boxes, scroll handling and create and
        /// clear buttons.
        /// </summary>
        internal TabItem                ToolAliasTab;
        internal Grid                   ToolAliasesTabGrid;
        internal Button                 ToolAliasesTabCreateButton, ToolAliasesTabClearFilterButton;
        internal ScrollViewer           ToolAliasesPageFilterScroll;
        internal TextBox                ToolAliasesTabPartNumberFilterBox, ToolAliasesTabNameFilterBox, ToolAliasesTabDefaultPartNumbersFilterBox, ToolAliasesTabDummyFilterBox;
        internal ToggleButton           ToolAliasesTabVerifyCheckBox;
        internal DataGrid               ToolAliasesPageDataGrid;
        internal DataGridTextColumn     ToolAliasesTabPartNumberColumn, ToolAliasesTabNameColumn, ToolAliasesTabDefaultPartNumbersColumn;
        /// <summary>
        /// The verify filter is a toggle button whose Click is wired, while the verify column shows
        /// check boxes.
        /// </summary>
        internal DataGridCheckBoxColumn ToolAliasesGridVerifyColumn;

        #endregion

        #region Devices

        /// <summary>
        /// Box page controls.
        /// </summary>
        internal TabItem                DevicePage;
        /// <summary>
        /// DeviceFilterList unboxes DeviceSearchSelectComboBox.SelectedItem to DeviceSearchMode.
        /// Clearing the responsible employee or zone selects PleaseSelectString in its combo.
        /// </summary>
        internal ComboBox               DeviceSearchSelectComboBox, ResponsibleEmployeeCombobox, BoxZoneCombobox, InheritConfigFromComboBox, LocalFileServerCombobox;
        internal ComboBoxItem           DeviceSearchByName, DeviceSearchById, DeviceSearchBySerial;
        /// <summary>
        /// BoxFilterBox is compared against hintText and receives anchored ^name$ filters from the
        /// history and dashboard jumps.
        /// </summary>
        internal TextBox                BoxFilterBox, DeviceNameTextBox, DeviceIdTextBox, BoxNotes, BoxHardware,
                                        DeviceAutoLogoutTimeBox, DeviceDrawerTimerBox, DeviceImageQualityBox;
        /// <summary>
        /// DevicesListBox items are boxed UInt64 ids. Its multi-selection feeds deactivate,
        /// copy-to-group and the log requests.
        /// </summary>
        internal ListBox                DevicesListBox;
        internal ContextMenu            DevicesListContextMenu, DeviceNotificationGridContextMenu;
        internal MenuItem               CopyToGroupContext, DeviceNotificationJumpToSource, DeviceNotificationJumpToDestination;
        /// <summary>
        /// DeactivateBoxButton's label shows the selected count, and the button is enabled only
        /// with a selection. The three log buttons start, start current, and cancel.
        /// </summary>
        internal Button                 DeactivateBoxButton, BoxInspectionDateClearButton, ResponsibleEmployeeClearButton, BoxZoneClearButton,
                                        DeviceSaveChangesButton, DeviceClearChangesButton, ChangeFoamButton, RefreshToolsInBoxButton,
                                        RestoreInventoryDefaultsButton, UnlockBoxServiceAccessButton, ScanTagsForUnassignedToolsButton,
                                        DeviceLicenseUploadButton, GetLogFilesButton, GetCurrentLogFilesButton, CancelGetLogFilesButton;
        /// <summary>
        /// Clearing the inspection date sets this picker's SelectedDate to null.
        /// </summary>
        internal DatePicker             BoxInspectionDatePicker;
        internal CheckBox               EnableInheritConfigCheckBox;
        /// <summary>
        /// Its index is cast to DeviceTabs to choose which sub-grids to rebind.
        /// </summary>
        internal TabControl             DeviceMainTabControl;
        /// <summary>
        /// These grids reuse handlers from other pages for double-click and sorting.
        /// </summary>
        internal DataGrid               BoxesPageEmployeesGrid, BoxesPageGroupsGrid, BoxesPageLocationsGrid, DevicePageNotificationsGrid;
        internal DataGridTextColumn     DeviceNotificationsTabSourceColumn, DeviceNotificationsTabEmailColumn, DeviceNotificationsTabTextColumn, DeviceNotificationsTabDestinationColumn;

        #endregion

        #region Employees

        /// <summary>
        /// Employee page controls.
        /// </summary>
        internal TabItem                EmployeesPage;
        /// <summary>
        /// EmployeeSearchSelectComboBox's item is unboxed to EmployeeSearchMode.
        /// AdminProfileCombobox's index plus one becomes the access level. CarrierComboBox items
        /// are CarrierListItem objects.
        /// </summary>
        internal ComboBox               EmployeeSearchSelectComboBox, AdminProfileCombobox, EmployeeZoneCombobox, CarrierComboBox;
        internal ComboBoxItem           EmployeeSearchByName, EmployeeSearchByNumber, None, ATT, Verizon, Sprint, TMobile;
        /// <summary>
        /// NewBadgeButton runs EmployeeOnUpdateBadgeClick, and the reset and remove buttons ask for
        /// confirmation first.
        /// </summary>
        internal Button                 BadgeSearchButton, DeactivateUserButton, NewUserButton, NewBadgeButton, ChangeFingerprintButton, ChangeFaceButton,
                                        RemoveBadgeButton, ResetFingerprintButton, ResetFaceButton, EmployeeZoneClearButton, EmployeeClearChangesButton,
                                        EmployeeSaveChangesButton, ChangePhotoButton, ResetPhotoButton;
        /// <summary>
        /// Selecting an employee fills UserNameBox but hides it in favour of the last-name element.
        /// The new-user button writes sample values into the name, title and number boxes.
        /// </summary>
        internal TextBox                EmployeeFilterBox, LastNameBox, InitialBox, FirstNameBox, TitleBox, EmployeeNumberBox, UserNameBox, EmailBox, CellPhoneBox;
        /// <summary>
        /// EmployeesListBox items are boxed UInt64 ids.
        /// </summary>
        internal ListBox                EmployeesListBox;
        /// <summary>
        /// Only AdminPasswordBox is wired, and editing it empties AdminPasswordBox2.
        /// </summary>
        internal PasswordBox            AdminPasswordBox, AdminPasswordBox2;
        internal Border                 EmployeeTabPhoto;
        /// <summary>
        /// Its index is cast to EmployeeTabs to choose which grids to rebind.
        /// </summary>
        internal TabControl             EmployeePageTabControl;
        internal DataGrid               EmployeePageBoxesGrid, EmployeePageGroupsGrid, EmployeePageNotificationsGrid;
        internal DataGridTextColumn     EmployeeNotificationsTabSourceColumn, EmployeeNotificationsTabEmailColumn, EmployeeNotificationsTabTextColumn, EmployeeNotificationsTabDestinationColumn;
        internal ContextMenu            EmployeeNotificationGridContextMenu;
        internal MenuItem               EmployeeNotificationJumpToSource, EmployeeNotificationJumpToDestination;

        #endregion

        #region Groups

        /// <summary>
        /// Group page controls.
        /// </summary>
        internal TabItem                GroupsPage, GroupEmployeeTab;
        internal TextBox                GroupFilterBox, GroupNameBox, GroupOptionsAutoLogoutTextBox, GroupDrawerOpenTimeoutBox, GroupImageQualityTextBox;
        internal ListBox                GroupsListBox;
        /// <summary>
        /// GroupMakeNewCopyContext triggers the copy-to-new request after confirmation.
        /// </summary>
        internal MenuItem               GroupMakeNewCopyContext, GroupNotificationJumpToSource, GroupNotificationJumpToDestination;
        internal Button                 DeactivateGroupButton, NewGroupButton, GroupZoneClearButton, GroupSaveChangesButton, GroupClearChangesButton, GroupForceMemberInheritButton;
        internal ComboBox               GroupZoneCombobox, GroupLocalFileServerCombobox;
        /// <summary>
        /// Its index is cast to GroupTabs when rebinding the employees, boxes and locations grids.
        /// </summary>
        internal TabControl             GroupListTabControl;
        /// <summary>
        /// These grids get their DataContext from shared sublists when their tab is selected.
        /// </summary>
        internal DataGrid               GroupsPageEmployeesGrid, GroupsPageBoxesGrid, GroupsPageLocationsGrid, GroupPageNotificationsGrid;
        internal DataGridTextColumn     GroupNotificationsTabSourceColumn, GroupNotificationsTabEmailColumn, GroupNotificationsTabTextColumn, GroupNotificationsTabDestinationColumn;
        internal ContextMenu            GroupNotificationGridContextMenu;
        /// <summary>
        /// Its IsChecked value is copied into the edited group's Options.Enabled.
        /// </summary>
        internal CheckBox               GroupEnabledOptionsCheckBox;

        #endregion

        #region Locations

        /// <summary>
        /// Location page controls.
        /// </summary>
        internal TabItem                WorkLocationsPage;
        /// <summary>
        /// Both filter boxes receive anchored names from the history jumps. The child filter from
        /// the dashboard double-click is written without anchors.
        /// </summary>
        internal TextBox                ParentLocationFilterBox, LocationNameBox, ChildLocationFilterBox;
        /// <summary>
        /// The two list boxes share one selection handler, which keeps only one of them selected.
        /// </summary>
        internal ListBox                ParentLocationsListBox, ChildLocationsListBox;
        /// <summary>
        /// The parent and child deactivate buttons share one handler.
        /// </summary>
        internal Button                 DeactivateParentLocationButton, NewLocationButton, LocationZoneClearButton, LocationSaveChangesButton,
                                        LocationClearChangesButton, DeactivateChildLocationButton, NewChildLocationButton;
        internal ComboBox               LocationZoneCombobox;
        /// <summary>
        /// Its index is cast to GroupTabs, the same enum as the groups page.
        /// </summary>
        internal TabControl             LocationsTabControl;
        internal DataGrid               LocationsPageToolsGrid, LocationsPageBoxesGrid, LocationsPageGroupsGrid, LocationsPageEmployeesGrid;

        #endregion

        #region Notifications

        /// <summary>
        /// Notification page controls, wired to handlers not included in these page files.
        /// </summary>
        internal TabItem                NotificationsTab;
        internal Grid                   NotificationsTabGrid;
        internal Button                 NotificationsTabCreateButton, NotificationsTabClearFilterButton;
        internal TextBlock              EmailNotConfiguredWarning;
        internal ScrollViewer           NotificationsPageFilterScroll;
        internal TextBox                NotificationsTabSourceFilterBox, NotificationsTabEmailFilterBox, NotificationsTabTextFilterBox,
                                        NotificationsTabDestinationFilterBox, NotificationsTabDummyFilterBox;
        internal DataGrid               NotificationTabDataGrid;
        internal DataGridTextColumn     NotificationsTabSourceColumn, NotificationsTabEmailColumn, NotificationsTabTextColumn, NotificationsTabDestinationColumn;
        internal ContextMenu            NotificationsGridContextMenu;
        internal MenuItem               NotificationsJumpToSource, NotificationsJumpToDestination;

        #endregion

        #region History

        /// <summary>
        /// HistoryOnActivate compares MainWindowTabControl.SelectedItem with this tab and selects
        /// it when they differ.
        /// </summary>
        internal TabItem                HistoryPage;
        /// <summary>
        /// Both drawer images get the same five mouse handlers.
        /// </summary>
        internal ZoomBorder             OpenDrawerImage, ClosedDrawerImage;
        internal Canvas                 OpenImageCanvas, ClosedImageCanvas;
        internal ScrollViewer           HistoryPageFilterScroll;
        /// <summary>
        /// Setting either picker restarts HistoryTimeFilterTimer through its SelectedDateChanged
        /// handler.
        /// </summary>
        internal DatePicker             FromHistoryTabTimeFilterBox, ToHistoryTabTimeFilterBox;
        /// <summary>
        /// Both Checked and Unchecked call HistoryOnDrawBoxOnImagesChecked.
        /// </summary>
        internal CheckBox               DrawBoxOnImages;
        internal Button                 HistoryTabClearFilterButton, HistoryTabExportOpenImageButton, HistoryTabExportCloseImageButton, HistoryTabExportToExcel;
        /// <summary>
        /// Thirteen of these boxes share the FilterTimer debounce and are passed by position to the
        /// filtered event request. HistoryTabDummyFilterBox is only resized by the filter scroll
        /// handler.
        /// </summary>
        internal TextBox                HistoryTabActionFilterBox, HistoryTabPartNumberFilterBox, HistoryTabToolNameFilterBox, HistoryTabEmployeeFilterBox,
                                        HistoryTabAffectedEmployeeFilterBox, HistoryTabBoxNameFilterBox, HistoryTabBoxIdFilterBox, HistoryTabDrawerFilterBox,
                                        HistoryTabParentFilterBox, HistoryTabChildFilterBox, HistoryTabWorkOrderFilterBox, HistoryTabGroupFilterBox,
                                        HistoryTabDataFilterBox, HistoryTabDummyFilterBox;
        /// <summary>
        /// Bound to EventClientSide. Its scroll, sort, selection and context-menu handlers are
        /// wired below.
        /// </summary>
        internal DataGrid               HistoryPageDataGrid;
        internal DataGridTextColumn     HistoryTimeColumn, HistoryActionColumn, HistoryPartNumberColumn, HistoryToolNameColumn, HistoryEmployeeColumn,
                                        HistoryAffectedEmployeeColumn, HistoryBoxNameColumn, HistoryBoxIdColumn, HistoryDrawerColumn, HistoryParentColumn,
                                        HistoryChildColumn, HistoryWorkOrderColumn, HistoryGroupColumn, HistoryDataColumn;
        internal ContextMenu            HistoryGridContextMenu;
        /// <summary>
        /// HistoryOnContextOpened enables the tool, box, employee and location entries according to
        /// what is loaded and resolvable.
        /// </summary>
        internal MenuItem               ToolOptionsContext, ToolTabContext, BoxTabContext, EmployeeTabContext, LocationParentTabContext,
                                        LocationChildTabContext, ForensicsOnContext, ForensicsOffContext;

        #endregion

        #region Reports

        /// <summary>
        /// Report page controls.
        /// </summary>
        internal TabItem                AuditsPage, ReportsPage;
        /// <summary>
        /// The four numeric boxes get key and text-input preview handlers, and the day-of-month box
        /// also has its paste command intercepted.
        /// </summary>
        internal TextBox                ReportFilterBox, ReportHourBox, ReportMinuteBox, ReportIntervalLengthBox, ReportsDayOfMonthBox;
        internal ListBox                ReportTypeListBox;
        internal Button                 RunReportButton, ScheduleReportButton, ReportsSaveChangesButton, ReportsClearChangesButton,
                                        CreateCustomReportButton, DeleteCustomReportButton, UploadCustomReportButton;
        internal DatePicker             ReportStartDate, ReportEndDate;
        /// <summary>
        /// GetReportFilterValue reads the zone, box, parent, employee, group, action, status and
        /// work-order combos to turn their selections into UInt64 values.
        /// </summary>
        internal ComboBox               ReportIntervalType, ReportBoxName, ReportPartNumber, ReportDrawer, ReportEmployeeId, ReportAffectedEmployee,
                                        ReportLogAction, ReportToolStatus, ReportParentLocation, ReportWorkOrder, ReportGroup, ReportZone,
                                        ReportDestEmployeeComboBox, ReportDestGroupComboBox, RegionsComboBox, ReportsDateTypeSelector;
        internal StackPanel             ReportsDaysOfWeekStackPanel;
        internal TextBlock              ReportsEmailNotConfiguredWarning;
        /// <summary>
        /// Its context menu enables delete, schedule and edit only while at least one row is
        /// selected.
        /// </summary>
        internal DataGrid               FilterExclusiveReportsGrid;
        internal ContextMenu            FilterExclusiveReportsGridContextMenu;
        /// <summary>
        /// ScheduledReportsScheduleContext shares ReportsOnScheduleReport with
        /// ScheduleReportButton.
        /// </summary>
        internal MenuItem               ScheduledReportsScheduleContext, ScheduledReportsDeleteContext, ScheduledReportsEditContext;

        #endregion

        #region Preferences

        /// <summary>
        /// Preferences tabs and the controls of each settings group.
        /// </summary>
        internal TabItem                PreferencesPage, SystemConfiguration, ServiceConfiguration, DeviceConfiguration, AdminConfiguration,
                                        Profiles, CustomToolStatuses, Zones, AboutPage;
        internal TabControl             PreferencesTabControl;
        internal Grid                   PreferencesSystemGrid, PreferencesServiceGrid, PreferencesDeviceGrid, PreferencesAdminClientGrid;
        /// <summary>
        /// The past-due boxes hold the days, hours and minutes that are combined into seconds when
        /// saved. SmtpHost1 must hold host:port.
        /// </summary>
        internal TextBox                UserDefinedFieldTitleTool01, UserDefinedFieldTitleTool02, IssuedToolsPastDueDays, IssuedToolsPastDueHours,
                                        IssuedToolsPastDueMinutes, ServiceName, DatabaseServer, DatabaseUser, FileServerPath, SmtpHost1,
                                        BannerText, ZoneNameTextBox;
        internal WrapPanel              UserDefinedFieldTitlesButtons;
        internal Button                 UserDefinedFieldTitlesSaveButton, UserDefinedFieldTitlesClearButton, IssuedToolsPastDueSaveButton,
                                        IssuedToolsPastDueClearButton, ImportLicenseFile, ImportRfidInventoryFromFile, ImportEmployeesFromFile,
                                        LocalFileServerAddButton, SystemLogsBrowseButton, SystemLogsGetLogsButton, SystemLogsCancelButton,
                                        SystemUpdateButton, ConfigureDomainsButton, AuthenticationSaveButton, AuthenticationClearButton,
                                        SmtpSaveButton, SmtpClearButton, ServiceGetLogButton, ServiceCancelButton, ServiceGetCurrentLogButton,
                                        ServiceSaveChangesButton, ServiceClearChangesButton, DeviceGlobalSettingsSaveButton, DeviceGlobalSettingsClearButton,
                                        BannerSaveButton, BannerClearButton, AdminRequestLogFileButton, AdminCancelButton, AdminRequestCurrentLogFileButton,
                                        ProfileSaveChangesButton, ProfileClearChangesButton, StatusBackgroundButton, StatusUploadWavButton,
                                        StatusPlayWavButton, StatusSaveChangesButton, StatusClearChangesButton, ZoneAddButton, ZoneDeleteButton,
                                        ZoneSaveChangesButton, ZoneClearChangesButton;
        internal GroupBox               IssuedToolsGlobalSettingsGroupBox, SmtpParamsGroupBox, DeviceServiceAccessCodeGroupBox, DeviceGlobalSettingsGroupBox,
                                        DeviceBannerGroupBox, ZoneEditGroupBox;
        /// <summary>
        /// LockoutEnableCheckBox decides whether the service password boxes are validated on save.
        /// </summary>
        internal CheckBox               IssuedToolsPastDueCheckBox, SmtpSsl, LockoutEnableCheckBox, BannerCheckBox;
        internal DataGrid               LocalFileServerGrid, AdminProfilesDataGrid, DeviceProfilesDataGrid, ZonesGrid, FileVersionDataGrid;
        internal ComboBox               SystemLogsDevice, AuthenticationMode, LanguageComboBox;
        /// <summary>
        /// SmtpKeyPwBox is stored base-64 encoded. ServicePwBox1 and ServicePwBox2 must match when
        /// lockout is enabled.
        /// </summary>
        internal PasswordBox            SmtpKeyPwBox, ServicePwBox1, ServicePwBox2;
        internal ContextMenu            ProfileContextMenu;
        internal MenuItem               ProfileNewCopyContext, ProfileNewBlankContext, ProfileRemoveContext;
        internal Popup                  StatusBackgroundPopup;
        internal CustomStatusViewer     StatusViewer;
        /// <summary>
        /// InitializeUiPopulation fills the version texts from the first two delimited parts of
        /// VersionInfo.
        /// </summary>
        internal TextBlock              SoftwareVersionDisplay, ServiceMachineDisplay, PleaseWaitText;
        internal DataGridTextColumn     FileNameColumn, FileVersionColumn;
        /// <summary>
        /// Both initializers hide the please-wait overlay.
        /// </summary>
        internal Border                 PleaseWaitScreen;

        #endregion

        /// <summary>
        ///
        /// Attach the window's event handlers to the named layout elements.
        ///
        /// </summary>
        private void ConnectLayoutEvents()
        {
            // Window-level size and closing events are wired first, before the per-tab controls.
            SizeChanged += OnSizeChanged;
            Closing += OnClosing;

            #region Dashboard

            // The top-level tab change goes to OnTabControlSelectionChanged.
            MainWindowTabControl.SelectionChanged += OnTabControlSelectionChanged;
            LogoutCommandButton.Click += OnLogoutClick;
            BoxesOnlineControl.SelectionChanged += DashboardOnBoxesOnlineTabControlSelectionChanged;
            // The online and offline grids share one double-click handler, which acts only when
            // the selected item is a Device.
            DashboardBoxesOnlineDataGrid.MouseDoubleClick += DashboardOnSystemsDataGridDoubleClick;
            DashboardBoxesOfflineDataGrid.MouseDoubleClick += DashboardOnSystemsDataGridDoubleClick;
            // Status list selection changes are forwarded to StatusAlertsListBox_SelectionChanged.
            StatusAlertsListBox.SelectionChanged += DashboardOnStatusButtonSelectionChanged;
            // Shares InventoryOnGridDoubleClick with ToolsPageDataGrid, and the handler tells the
            // grids apart by Name.
            DashboardAlertDataGrid.MouseDoubleClick += InventoryOnGridDoubleClick;
            // The alert menu's Opened handler positions it at the mouse and enables entries by
            // selection.
            SystemAlertsGridContextMenu.Opened += DashboardSystemAlertsOnContextOpened;
            // The box jump is shared with ToolsBoxTabContext and routed by the menu item's Name.
            SystemAlertsBoxTabContext.Click += InventoryOnGoToDeviceClick;
            SystemAlertsToolTabContext.Click += DashboardOnSystemAlertsGoToToolTabClick;
            // The alias jump is shared with InventoryInventoryAliasTabContext and routed by the
            // item's Name.
            SystemAlertsInventoryAliasTabContext.Click += InventoryOnGoToAliasClick;
            // The forensics entry shares InventoryOnForensicModeOnClick with
            // ToolsForensicsOnContext.
            SystemAlertsForensicsOnContext.Click += InventoryOnForensicModeOnClick;
            // Recent-event double-clicks fill filters on several tabs and open Inventory.
            DashboardHistoryDataGrid.MouseDoubleClick += DashboardOnRecentEventsDoubleClick;
            // The recent-events menu has its own Opened and jump handlers.
            RecentEventsGridContextMenu.Opened += DashboardOnRecentEventsContextOpened;
            RecentEventsHistoryTabContext.Click += DashboardOnRecentEventsGoToHistoryTabClick;
            RecentEventsToolTabContext.Click += DashboardOnRecentEventsGoToToolTabClick;
            RecentEventsBoxTabContext.Click += DashboardOnRecentEventsGoToBoxTabClick;
            RecentEventsEmployeeTabContext.Click += DashboardOnRecentEventsGoToEmployeeTabClick;
            RecentEventsForensicsOnContext.Click += DashboardOnRecentEventsForensicModeOnClick;

            #endregion

            #region Tools

            // The tool filter scroll handler is wired separately from the grid's own scrolling.
            ToolsPageFilterScroll.ScrollChanged += OnToolsPageFilterScrollChanged;
            // All six date pickers, issued, calibration and inspection from and to, share one
            // handler.
            FromToolsTabDateIssuedFilterBox.SelectedDateChanged += OnToolDateFilterChanged;
            FromToolsTabCalDateFilterBox.SelectedDateChanged += OnToolDateFilterChanged;
            FromToolsTabInspDateFilterBox.SelectedDateChanged += OnToolDateFilterChanged;
            ToToolsTabDateIssuedFilterBox.SelectedDateChanged += OnToolDateFilterChanged;
            ToToolsTabCalDateFilterBox.SelectedDateChanged += OnToolDateFilterChanged;
            ToToolsTabInspDateFilterBox.SelectedDateChanged += OnToolDateFilterChanged;

            // The nineteen tool filter boxes are subscribed in a loop to OnToolFiltersTextChanged.
            // A box missing from this array gets no filter handler.
            foreach (TextBox FilterBox in new TextBox[] {ToolsTabPartNumberFilterBox, ToolsTabToolNameFilterBox, ToolsTabBoxNameFilterBox,
                                                         ToolsTabBoxIdFilterBox, ToolsTabToolIdFilterBox, ToolsTabStatusFilterBox,
                                                         ToolsTabEmployeeFilterBox, ToolsTabDrawerFilterBox, ToolsTabVerifyFilterBox,
                                                         ToolsTabTagFilterBox, ToolsTabColorTagFilterBox, ToolsTabUserDefined01FilterBox,
                                                         ToolsTabUserDefined02FilterBox, ToolsTabParentFilterBox, ToolsTabChildFilterBox,
                                                         ToolsTabWorkOrderFilterBox, ToolsTabDetectionTypeFilterBox,
                                                         ToolsTabDefaultPartNumberFilterBox, ToolsTabDefaultNameFilterBox})
            {
                FilterBox.TextChanged += OnToolFiltersTextChanged;
            }

            // The tag search button starts InventoryOnTagSearchClick.
            ToolsTabTagSearchButton.Click += InventoryOnTagSearchClick;
            ToolsPageDataGrid.MouseDoubleClick += InventoryOnGridDoubleClick;
            // Column sorting goes through the shared OnDataGridColumnSort.
            ToolsPageDataGrid.Sorting += OnDataGridColumnSort;
            // DataGrid has no ScrollChanged CLR event, so the routed
            // ScrollViewer.ScrollChangedEvent raised by its inner ScrollViewer is caught with
            // AddHandler.
            ToolsPageDataGrid.AddHandler (ScrollViewer.ScrollChangedEvent, new ScrollChangedEventHandler (OnToolsPageDataGrid_ScrollChanged));
            // Selection changes in the tools grid go to InventoryOnSelectionChanged.
            ToolsPageDataGrid.SelectionChanged += InventoryOnSelectionChanged;
            // The tools menu's Opened handler and its five items are wired below.
            ToolsGridContextMenu.Opened += InventoryOnContextOpened;
            // Shares InventoryOnGoToDeviceClick with the alert menu.
            ToolsBoxTabContext.Click += InventoryOnGoToDeviceClick;
            ToolsEmployeeTabContext.Click += InventoryOnGoToEmployeeClick;
            // Shares InventoryOnGoToAliasClick with the alert menu.
            InventoryInventoryAliasTabContext.Click += InventoryOnGoToAliasClick;
            ToolsForensicsOnContext.Click += InventoryOnForensicModeOnClick;
            ToolsCopyContext.Click += InventoryCopyClick;
            // Checked only: the show-all and issued-only views load when their toggle turns on.
            ToolsTabShowAllButton.Checked += OnToolsTabShowAllTools;
            ToolsTabToolsOutButton.Checked += OnToolsTabShowIssuedTools;
            // Export, clear filter, inventory add and transfer each have their own handler.
            ToolsTabExportToExcel.Click += OnToolsTabExportToExcel;
            ToolsTabClearFilterButton.Click += OnToolsTabClearFilter;
            ToolsTabInventoryAddButton.Click += OnToolsTabInventoryAddClick;
            ToolsTabTransferToolsButton.Click += OnToolsTabTransferToolClick;

            // Tool alias page wiring.
            ToolAliasesTabCreateButton.Click += OnToolAliasesTabCreate;
            ToolAliasesPageFilterScroll.ScrollChanged += OnToolAliasesPageFilterScrollChanged;
            // Three alias text filters share one TextChanged handler, and the verify toggle uses
            // Click.
            ToolAliasesTabPartNumberFilterBox.TextChanged += OnToolAliasFiltersTextChanged;
            ToolAliasesTabNameFilterBox.TextChanged += OnToolAliasFiltersTextChanged;
            ToolAliasesTabVerifyCheckBox.Click += OnToolAliasFiltersCheckChanged;
            ToolAliasesTabDefaultPartNumbersFilterBox.TextChanged += OnToolAliasFiltersTextChanged;
            ToolAliasesPageDataGrid.MouseDoubleClick += OnToolAliasesGridDoubleClick;
            ToolAliasesPageDataGrid.Sorting += OnDataGridColumnSort;
            // Catches the routed scroll event of the alias grid's inner ScrollViewer, as for the
            // tools grid.
            ToolAliasesPageDataGrid.AddHandler (ScrollViewer.ScrollChangedEvent, new ScrollChangedEventHandler (OnToolAliasesPageDataGrid_ScrollChanged));
            ToolAliasesTabClearFilterButton.Click += OnToolAliasesTabClearFilter;

            #endregion

            #region Devices

            // Both the search-mode combo and the filter box restart BoxFilterTimer, so either
            // change leads to one DeviceFilterList pass.
            DeviceSearchSelectComboBox.SelectionChanged += DeviceOnSearchSelectModeChanged;
            BoxFilterBox.TextChanged += DeviceOnFilterTextChanged;
            // Selecting a box loads it into the edit pane.
            DevicesListBox.SelectionChanged += DeviceOnListboxSelectionChanged;
            // The list's context menu copy item runs the copy-to-group flow.
            CopyToGroupContext.Click += DevicesOnCopyToGroupClick;
            // Deactivate acts on every selected box after confirmation.
            DeactivateBoxButton.Click += DeviceOnDeactivateClick;
            BoxInspectionDateClearButton.Click += DeviceOnAuditDateClearClick;
            // The clear buttons select PleaseSelectString, which raises SelectionChanged on the
            // combo, so the update handler wired just before each one also runs.
            ResponsibleEmployeeCombobox.SelectionChanged += DeviceOnResponsibleEmployeeSelectionChanged;
            ResponsibleEmployeeClearButton.Click += DeviceOnResponsibleEmployeeClearClick;
            BoxZoneCombobox.SelectionChanged += DeviceOnZoneChanged;
            BoxZoneClearButton.Click += DeviceOnZoneClearClick;
            // The inherit check box changes only the enable state of the inherit combo.
            EnableInheritConfigCheckBox.Click += DeviceOnInheritConfigClick;
            // The drop-down is refilled each time it opens, and a selection stores the chosen
            // source id.
            InheritConfigFromComboBox.SelectionChanged += DeviceOnInheritConfigSelectionChanged;
            InheritConfigFromComboBox.DropDownOpened += DeviceInheritConfigDropDownOpened;
            // Save and clear for the edited box.
            DeviceSaveChangesButton.Click += DeviceOnSaveChangesClick;
            DeviceClearChangesButton.Click += DeviceOnClearChangesClick;
            // Inner tab changes rebind the sub-grids of the selected tab.
            DeviceMainTabControl.SelectionChanged += DeviceOnTabControlSelectionChanged;
            // The box page's sub-grids reuse the employee, group and location double-click
            // handlers from their own pages.
            BoxesPageEmployeesGrid.MouseDoubleClick += EmployeeOnGridDoubleClick;
            BoxesPageEmployeesGrid.Sorting += OnDataGridColumnSort;
            BoxesPageGroupsGrid.MouseDoubleClick += GroupOnGridDoubleClick;
            BoxesPageGroupsGrid.Sorting += OnDataGridColumnSort;
            BoxesPageLocationsGrid.MouseDoubleClick += LocationOnGridDoubleClick;
            BoxesPageLocationsGrid.Sorting += OnDataGridColumnSort;
            // The box's local file server choice goes to its own handler.
            LocalFileServerCombobox.SelectionChanged += DeviceOnLocalFileServerSelectionChanged;
            // The notification grid and menu use the shared notification handlers.
            DevicePageNotificationsGrid.MouseDoubleClick += NotificationOnGridDoubleClick;
            DevicePageNotificationsGrid.Sorting += OnDataGridColumnSort;
            DeviceNotificationGridContextMenu.Opened += NotificationOnContextOpened;
            DeviceNotificationJumpToSource.Click += NotificationOnJumpToSourceClick;
            DeviceNotificationJumpToDestination.Click += NotificationOnJumpToDestinationClick;
            // Foam change, tool refresh, inventory reset, service unlock, tag scan and license
            // upload each have a dedicated handler.
            ChangeFoamButton.Click += OnPushChangeFoamClick;
            RefreshToolsInBoxButton.Click += OnRefreshToolsInBoxClick;
            RestoreInventoryDefaultsButton.Click += DeviceOnRestoreInventoryDefaults;
            UnlockBoxServiceAccessButton.Click += OnUnlockBoxServiceAccessClick;
            ScanTagsForUnassignedToolsButton.Click += DeviceOnScanTagsForUnassignedToolsClick;
            // Shares OnLicenseUploadClick with the Preferences import button.
            DeviceLicenseUploadButton.Click += OnLicenseUploadClick;
            // Full and current log requests share DeviceLogFileCts, which the cancel button uses.
            GetLogFilesButton.Click += DevicesOnGetLogFilesClick;
            GetCurrentLogFilesButton.Click += DevicesOnGetCurrentLogFileClick;
            CancelGetLogFilesButton.Click += DevicesOnCancelGetLogFileClick;

            #endregion

            #region Employees

            // The employee search mode, filter box and list follow the same debounce and selection
            // pattern as boxes.
            EmployeeSearchSelectComboBox.SelectionChanged += EmployeeOnSearchSelectModeChanged;
            // The badge search enrolls with no specific employee.
            BadgeSearchButton.Click += EmployeeOnBadgeSearchClick;
            EmployeeFilterBox.TextChanged += EmployeeOnFilterTextChanged;
            EmployeesListBox.SelectionChanged += EmployeeOnListboxSelectionChanged;
            // Deactivate, new user, new badge and the biometric buttons each have one handler.
            DeactivateUserButton.Click += EmployeeOnDeactivateClick;
            NewUserButton.Click += EmployeeOnNewUserClick;
            // The new-badge button runs EmployeeOnUpdateBadgeClick.
            NewBadgeButton.Click += EmployeeOnUpdateBadgeClick;
            ChangeFingerprintButton.Click += EmployeeOnChangeFingerprintClick;
            ChangeFaceButton.Click += EmployeeOnChangeFaceClick;
            RemoveBadgeButton.Click += EmployeeOnRemoveBadgeClick;
            ResetFingerprintButton.Click += EmployeeOnResetFingerprintClick;
            ResetFaceButton.Click += EmployeeOnResetFaceClick;
            // Only the first password box is wired, and its change clears the second.
            AdminPasswordBox.PasswordChanged += EmployeeOnPasswordEdit;
            // Zone selection and zone clear follow the same placeholder pattern as on the box
            // page.
            EmployeeZoneCombobox.SelectionChanged += EmployeeOnZoneChanged;
            EmployeeZoneClearButton.Click += EmployeeOnZoneClearClick;
            // Save and clear for the edited employee.
            EmployeeClearChangesButton.Click += EmployeeOnClearChangesClick;
            EmployeeSaveChangesButton.Click += EmployeeOnSaveChangesClick;
            // The photo buttons load a new image or reset and reload the current one.
            ChangePhotoButton.Click += EmployeeOnChangePhotoClick;
            ResetPhotoButton.Click += EmployeeOnResetPhotoClick;
            // Inner tab changes rebind the boxes, groups and notifications grids.
            EmployeePageTabControl.SelectionChanged += EmployeeOnTabControlSelectionChanged;
            // The employee page's sub-grids reuse the box, group and notification double-click
            // handlers.
            EmployeePageBoxesGrid.MouseDoubleClick += DeviceOnGridDoubleClick;
            EmployeePageBoxesGrid.Sorting += OnDataGridColumnSort;
            EmployeePageGroupsGrid.MouseDoubleClick += GroupOnGridDoubleClick;
            EmployeePageGroupsGrid.Sorting += OnDataGridColumnSort;
            EmployeePageNotificationsGrid.MouseDoubleClick += NotificationOnGridDoubleClick;
            EmployeePageNotificationsGrid.Sorting += OnDataGridColumnSort;
            // The employee notification menu uses the shared notification handlers.
            EmployeeNotificationGridContextMenu.Opened += NotificationOnContextOpened;
            EmployeeNotificationJumpToSource.Click += NotificationOnJumpToSourceClick;
            EmployeeNotificationJumpToDestination.Click += NotificationOnJumpToDestinationClick;

            #endregion

            #region Groups

            // The group filter box feeds GroupFilterTimer, and list selection loads the group.
            GroupFilterBox.TextChanged += GroupOnFilterTextChanged;
            GroupsListBox.SelectionChanged += GroupOnListboxSelectionChanged;
            // The list's copy item creates a new group from the selected one.
            GroupMakeNewCopyContext.Click += GroupOnMakeNewCopy;
            // Deactivate, new, zone, save and clear for groups.
            DeactivateGroupButton.Click += GroupOnDeactivateClick;
            NewGroupButton.Click += GroupOnNewClick;
            GroupZoneCombobox.SelectionChanged += GroupOnZoneChanged;
            GroupZoneClearButton.Click += GroupOnZoneClearClick;
            GroupSaveChangesButton.Click += GroupOnSaveChangesClick;
            GroupClearChangesButton.Click += GroupOnClearChangesClick;
            // Inner tab changes rebind the employees, boxes and locations grids.
            GroupListTabControl.SelectionChanged += GroupOnTabControlSelectionChanged;
            // The group page sub-grids reuse the employee, box, location and notification
            // double-click handlers.
            GroupsPageEmployeesGrid.MouseDoubleClick += EmployeeOnGridDoubleClick;
            GroupsPageEmployeesGrid.Sorting += OnDataGridColumnSort;
            GroupsPageBoxesGrid.MouseDoubleClick += DeviceOnGridDoubleClick;
            GroupsPageBoxesGrid.Sorting += OnDataGridColumnSort;
            GroupsPageLocationsGrid.MouseDoubleClick += LocationOnGridDoubleClick;
            GroupsPageLocationsGrid.Sorting += OnDataGridColumnSort;
            GroupPageNotificationsGrid.MouseDoubleClick += NotificationOnGridDoubleClick;
            GroupPageNotificationsGrid.Sorting += OnDataGridColumnSort;
            GroupNotificationGridContextMenu.Opened += NotificationOnContextOpened;
            GroupNotificationJumpToSource.Click += NotificationOnJumpToSourceClick;
            GroupNotificationJumpToDestination.Click += NotificationOnJumpToDestinationClick;
            // The options check box, the force-inherit button and the local file server combo
            // write into the edited group's options.
            GroupEnabledOptionsCheckBox.Click += GroupOnEnableOptionsClick;
            GroupForceMemberInheritButton.Click += GroupOnForceMemberInheritClick;
            GroupLocalFileServerCombobox.SelectionChanged += GroupOnLocalFileServerSelectionChanged;

            #endregion

            #region Locations

            // Parent filter and parent list wiring. The child list below shares the same selection
            // handler.
            ParentLocationFilterBox.TextChanged += LocationOnParentFilterBoxTextChanged;
            ParentLocationsListBox.SelectionChanged += LocationOnListboxesSelectionChanged;
            // The parent and child deactivate buttons (2452) share one handler, which checks both
            // lists.
            DeactivateParentLocationButton.Click += LocationOnDeactivateClick;
            // The new-location button starts a blank new parent.
            NewLocationButton.Click += LocationOnNewParentClick;
            LocationZoneCombobox.SelectionChanged += LocationOnZoneChanged;
            LocationZoneClearButton.Click += LocationOnZoneClearClick;
            LocationSaveChangesButton.Click += LocationOnSaveChangesClick;
            LocationClearChangesButton.Click += LocationOnClearChangesClick;
            // Inner tab changes use LocationOnTabControlSelectionChanged.
            LocationsTabControl.SelectionChanged += LocationOnTabControlSelectionChanged;
            // The tools and employees grids on this page sort but get no double-click handler.
            LocationsPageToolsGrid.Sorting += OnDataGridColumnSort;
            LocationsPageBoxesGrid.MouseDoubleClick += DeviceOnGridDoubleClick;
            LocationsPageBoxesGrid.Sorting += OnDataGridColumnSort;
            LocationsPageGroupsGrid.MouseDoubleClick += GroupOnGridDoubleClick;
            LocationsPageGroupsGrid.Sorting += OnDataGridColumnSort;
            LocationsPageEmployeesGrid.Sorting += OnDataGridColumnSort;
            // The child filter box has its own TextChanged handler and timer.
            ChildLocationFilterBox.TextChanged += LocationOnChildFilterBoxTextChanged;
            // Wired to the same handler as the parent list, which makes the two selections
            // exclusive.
            ChildLocationsListBox.SelectionChanged += LocationOnListboxesSelectionChanged;
            DeactivateChildLocationButton.Click += LocationOnDeactivateClick;
            // A separate handler starts a new child location.
            NewChildLocationButton.Click += LocationOnNewChildClick;

            #endregion

            #region Notifications

            // Notification page wiring: create, clear, filters, grid and menu.
            NotificationsTabCreateButton.Click += NotificationOnCreate;
            NotificationsTabClearFilterButton.Click += NotificationOnClearFilter;
            NotificationsPageFilterScroll.ScrollChanged += NotificationOnPageFilterScrollChanged;
            // Four notification filter boxes share one TextChanged handler.
            NotificationsTabSourceFilterBox.TextChanged += NotificationOnFiltersTextChanged;
            NotificationsTabEmailFilterBox.TextChanged += NotificationOnFiltersTextChanged;
            NotificationsTabTextFilterBox.TextChanged += NotificationOnFiltersTextChanged;
            NotificationsTabDestinationFilterBox.TextChanged += NotificationOnFiltersTextChanged;
            NotificationTabDataGrid.MouseDoubleClick += NotificationOnGridDoubleClick;
            NotificationTabDataGrid.Sorting += OnDataGridColumnSort;
            // Catches the routed scroll event from the notification grid's inner ScrollViewer.
            NotificationTabDataGrid.AddHandler (ScrollViewer.ScrollChangedEvent, new ScrollChangedEventHandler (NotificationOnPageDataGrid_ScrollChanged));
            NotificationsGridContextMenu.Opened += NotificationOnContextOpened;
            NotificationsJumpToSource.Click += NotificationOnJumpToSourceClick;
            NotificationsJumpToDestination.Click += NotificationOnJumpToDestinationClick;

            #endregion

            #region History

            // Both drawer images get the same right-click, wheel, left-button and move handlers.
            OpenDrawerImage.PreviewMouseRightButtonDown += HistoryOnImagePreviewMouseRightButtonDown;
            OpenDrawerImage.MouseWheel += HistoryOnImageMouseWheel;
            OpenDrawerImage.MouseLeftButtonDown += HistoryOnImageMouseLeftButtonDown;
            OpenDrawerImage.MouseLeftButtonUp += HistoryOnImageMouseLeftButtonUp;
            OpenDrawerImage.MouseMove += HistoryOnImageMouseMove;
            ClosedDrawerImage.PreviewMouseRightButtonDown += HistoryOnImagePreviewMouseRightButtonDown;
            ClosedDrawerImage.MouseWheel += HistoryOnImageMouseWheel;
            ClosedDrawerImage.MouseMove += HistoryOnImageMouseMove;
            ClosedDrawerImage.MouseLeftButtonUp += HistoryOnImageMouseLeftButtonUp;
            ClosedDrawerImage.MouseLeftButtonDown += HistoryOnImageMouseLeftButtonDown;
            // Resizes the dummy filter box to the filter row's viewport width.
            HistoryPageFilterScroll.ScrollChanged += HistoryOnFilterScrollChanged;
            // The From and To pickers (2495) both restart HistoryTimeFilterTimer.
            FromHistoryTabTimeFilterBox.SelectedDateChanged += HistoryOnFromDateFilterChanged;
            // Checked and Unchecked share a handler, so turning the option off also redraws.
            DrawBoxOnImages.Checked += HistoryOnDrawBoxOnImagesChecked;
            DrawBoxOnImages.Unchecked += HistoryOnDrawBoxOnImagesChecked;
            // Clear filter, image export and the history export each have their own handler.
            HistoryTabClearFilterButton.Click += HistoryOnClearFilterClick;
            HistoryTabExportOpenImageButton.Click += HistoryOnExportOpenImageClick;
            HistoryTabExportCloseImageButton.Click += HistoryOnExportCloseImageClick;
            HistoryTabExportToExcel.Click += OnHistoryTabExportToExcel;
            ToHistoryTabTimeFilterBox.SelectedDateChanged += HistoryOnToDateFilterChanged;

            // The thirteen history filter boxes are subscribed in a loop to
            // HistoryOnFilterTextChanged, which restarts FilterTimer.
            foreach (TextBox FilterBox in new TextBox[] {HistoryTabActionFilterBox, HistoryTabPartNumberFilterBox, HistoryTabToolNameFilterBox,
                                                         HistoryTabEmployeeFilterBox, HistoryTabAffectedEmployeeFilterBox, HistoryTabBoxNameFilterBox,
                                                         HistoryTabBoxIdFilterBox, HistoryTabDrawerFilterBox, HistoryTabParentFilterBox,
                                                         HistoryTabChildFilterBox, HistoryTabWorkOrderFilterBox, HistoryTabGroupFilterBox,
                                                         HistoryTabDataFilterBox})
            {
                FilterBox.TextChanged += HistoryOnFilterTextChanged;
            }

            // The history grid sorts through OnListOfEventsSort rather than the shared column
            // sort.
            HistoryPageDataGrid.Sorting += OnListOfEventsSort;
            // The routed scroll event drives HistoryOnDataGridScrollChanged, which merges pending
            // events at the top or bottom.
            HistoryPageDataGrid.AddHandler (ScrollViewer.ScrollChangedEvent, new ScrollChangedEventHandler (HistoryOnDataGridScrollChanged));
            HistoryPageDataGrid.SelectionChanged += HistoryOnGridSelectionChanged;
            // The history menu's Opened handler enables the jump items wired below.
            HistoryGridContextMenu.Opened += HistoryOnContextOpened;
            ToolOptionsContext.Click += HistoryOnGoToToolOptionsClick;
            ToolTabContext.Click += HistoryOnGoToToolTabClick;
            BoxTabContext.Click += HistoryOnGoToBoxTabClick;
            EmployeeTabContext.Click += HistoryOnGoToEmployeeTabClick;
            LocationParentTabContext.Click += HistoryOnGoToLocationParentTabClick;
            LocationChildTabContext.Click += HistoryOnGoToLocationChildTabClick;
            // Forensic mode on and off each have their own handler.
            ForensicsOnContext.Click += HistoryOnForensicModeOnClick;
            ForensicsOffContext.Click += HistoryOnForensicModeOffClick;

            #endregion

            #region Reports

            // Report filter, type selection, run and schedule wiring.
            ReportFilterBox.TextChanged += ReportOnFilterTextChanged;
            ReportTypeListBox.SelectionChanged += ReportsOnReportTypeSelectionChanged;
            RunReportButton.Click += ReportsOnRunReport;
            ScheduleReportButton.Click += ReportsOnScheduleReport;

            // The four numeric boxes get PreviewKeyDown and PreviewTextInput, which run before the
            // text changes and can block the input.
            foreach (TextBox TimeBox in new TextBox[] {ReportHourBox, ReportMinuteBox, ReportIntervalLengthBox, ReportsDayOfMonthBox})
            {
                TimeBox.PreviewKeyDown += ReportsOnTimeNumberBoxPreviewKeyDown;
                TimeBox.PreviewTextInput += ReportsOnTimeNumberBoxPreviewTextInput;
            }

            // CommandManager.PreviewExecutedEvent fires before a command such as paste executes,
            // so TextBoxPreviewExecutedDisablePaste can stop it on the day-of-month box.
            ReportsDayOfMonthBox.AddHandler (CommandManager.PreviewExecutedEvent, new ExecutedRoutedEventHandler (TextBoxPreviewExecutedDisablePaste));

            // The interval type combo has its own selection handler.
            ReportIntervalType.SelectionChanged += ReportsIntervalSelectionChanged;
            // A box choice refreshes the drawer list for that box.
            ReportBoxName.SelectionChanged += ReportOnDeviceFilterChange;

            // Seven report combos share ReportsComboBoxNullClear for selection changes.
            foreach (ComboBox FilterBox in new ComboBox[] {ReportPartNumber, ReportDrawer, ReportEmployeeId, ReportAffectedEmployee, ReportLogAction,
                                                           ReportToolStatus, ReportParentLocation})
            {
                FilterBox.SelectionChanged += ReportsComboBoxNullClear;
            }

            // Typing in the work-order combo raises TextBoxBase.TextChangedEvent from its inner
            // text box, caught here as a routed event.
            ReportWorkOrder.AddHandler (TextBoxBase.TextChangedEvent, new TextChangedEventHandler (ReportsWorkOrderTextChanged));
            // The work-order combo also handles Loaded and selection changes.
            ReportWorkOrder.Loaded += ReportsWorkOrderComboBoxLoaded;
            ReportWorkOrder.SelectionChanged += ReportsComboBoxNullClear;
            // Group and zone combos share the same null-clear handler.
            ReportGroup.SelectionChanged += ReportsComboBoxNullClear;
            ReportZone.SelectionChanged += ReportsComboBoxNullClear;
            // Region selection has its own handler.
            RegionsComboBox.SelectionChanged += ReportsRegionsComboBoxSelectionChanged;
            // Save and clear for the report options.
            ReportsSaveChangesButton.Click += ReportsOnSaveChangesClick;
            ReportsClearChangesButton.Click += ReportsOnClearChangesClick;
            // Double-clicking a scheduled report opens the schedule editor on a copy of it.
            FilterExclusiveReportsGrid.MouseDoubleClick += OnScheduledReportsMouseDoubleClick;
            // The scheduled-reports menu enables its items by selection count when it opens.
            FilterExclusiveReportsGridContextMenu.Opened += ReportsOnContextOpened;
            // The schedule item shares ReportsOnScheduleReport with the schedule button.
            ScheduledReportsScheduleContext.Click += ReportsOnScheduleReport;
            ScheduledReportsDeleteContext.Click += ReportsOnDeleteScheduled;
            ScheduledReportsEditContext.Click += ReportsOnContextMenuEditScheduled;
            // Custom report create, delete and share each have one handler.
            CreateCustomReportButton.Click += ReportsOnCreateCustomReport;
            DeleteCustomReportButton.Click += ReportsOnDeleteCustomReport;
            UploadCustomReportButton.Click += ReportsOnShareCustomReport;

            #endregion

            #region Preferences

            // Preferences tab changes go to OnPreferencesTabControlSelectionChanged.
            PreferencesTabControl.SelectionChanged += OnPreferencesTabControlSelectionChanged;
            // Each settings group has a save handler that writes CurrentInfo and a clear handler
            // that restores it.
            UserDefinedFieldTitlesSaveButton.Click += OnUserDefinedFieldTitlesSaveChangesClick;
            UserDefinedFieldTitlesClearButton.Click += OnUserDefinedFieldTitlesClearChangesClick;
            IssuedToolsPastDueSaveButton.Click += OnIssuedToolsPastDueTimeLengthSaveChangesClick;
            IssuedToolsPastDueClearButton.Click += OnIssuedToolsPastDueTimeLengthClearChangesClick;
            // Shares OnLicenseUploadClick with the box page's license button.
            ImportLicenseFile.Click += OnLicenseUploadClick;
            // RFID inventory import and employee import each have their own handler.
            ImportRfidInventoryFromFile.Click += OnImportRfidInventoryFromFile;
            ImportEmployeesFromFile.Click += OnImportEmployeesFromFile;
            // A double-click edits the selected local file server, and the add button opens the
            // same dialog with id 0.
            LocalFileServerGrid.MouseDoubleClick += OnLocalFileServersGridDoubleClick;
            LocalFileServerAddButton.Click += OnLocalFileServersAddClick;
            // System log browse, get and cancel handlers.
            SystemLogsBrowseButton.Click += SystemLogsOnDirectoryBrowseClick;
            SystemLogsGetLogsButton.Click += SystemLogsOnGetLogsClick;
            SystemLogsCancelButton.Click += SystemLogsOnCancelClick;

            // Update upload, domain configuration and authentication-mode handlers.
            SystemUpdateButton.Click += OnUpdateSystemSoftwareClick;
            ConfigureDomainsButton.Click += OnConfigureDomainsClick;
            AuthenticationMode.SelectionChanged += OnUserAuthenticationChanged;
            AuthenticationSaveButton.Click += OnUserAuthenticationSaveChangesClick;
            AuthenticationClearButton.Click += OnUserAuthenticationClearChangesClick;
            // TextChanged takes a TextChangedEventHandler and PasswordChanged a
            // RoutedEventHandler, so each binds to the matching OnSmtpParametersTextChanged
            // overload.
            SmtpHost1.TextChanged += OnSmtpParametersTextChanged;
            SmtpKeyPwBox.PasswordChanged += OnSmtpParametersTextChanged;
            // SMTP save validates host:port, and clear blanks the fields.
            SmtpSaveButton.Click += OnSmtpParametersSaveChangesClick;
            SmtpClearButton.Click += OnSmtpParametersClearChangesClick;
            // Service log get, cancel and get-current share ServiceLogFileCts.
            ServiceGetLogButton.Click += ServiceOnGetLogClick;
            ServiceCancelButton.Click += ServiceOnCancelClick;
            ServiceGetCurrentLogButton.Click += ServiceOnGetCurrentLogClick;

            // Only the first service password box recolours on change.
            ServicePwBox1.PasswordChanged += OnServicePasswordTextChanged;
            // Save and clear for service access, device global settings and the banner.
            ServiceSaveChangesButton.Click += OnDeviceServiceAccessSaveChangesClick;
            ServiceClearChangesButton.Click += OnDeviceServiceAccessClearChangesClick;
            DeviceGlobalSettingsSaveButton.Click += OnDeviceGlobalSettingsSaveChangesClick;
            DeviceGlobalSettingsClearButton.Click += OnDeviceGlobalSettingsClearChangesClick;
            BannerSaveButton.Click += OnDeviceBannerSaveChangesClick;
            BannerClearButton.Click += OnDeviceBannerClearChangesClick;

            // Language selection and the admin client's log request, cancel and current-log
            // handlers.
            LanguageComboBox.SelectionChanged += OnLanguageSelectionChanged;
            AdminRequestLogFileButton.Click += AdminOnRequestLogFile;
            AdminCancelButton.Click += AdminOnCancelClick;
            AdminRequestCurrentLogFileButton.Click += AdminOnRequestCurrentLogFile;

            // Profile menu, item and button wiring. The remove item also reacts to MouseEnter.
            ProfileContextMenu.Opened += ProfileOnContextOpened;
            ProfileNewCopyContext.Click += ProfileOnNewCopyClick;
            ProfileNewBlankContext.Click += ProfileOnNewBlankClick;
            ProfileRemoveContext.MouseEnter += ProfileOnDeleteMouseOver;
            ProfileRemoveContext.Click += ProfileOnRemove;
            ProfileSaveChangesButton.Click += ProfileOnSaveChangesClick;
            ProfileClearChangesButton.Click += ProfileOnClearChangesClick;

            // Custom status popup, background, sound and save and clear wiring.
            StatusBackgroundPopup.PreviewMouseDown += StatusPopupOnPreviewMouseDown;
            StatusBackgroundButton.Click += StatusOnBackgroundClick;
            StatusUploadWavButton.Click += StatusOnUploadWavClick;
            StatusPlayWavButton.Click += StatusOnPlayWavClick;
            StatusSaveChangesButton.Click += StatusOnSaveChangesClick;
            StatusClearChangesButton.Click += StatusOnClearChangesClick;
            // The status viewer gets a PreviewMouseDown handler, as the popup does.
            StatusViewer.PreviewMouseDown += StatusOnViewerPreviewMouseDown;

            // Zone grid selection, add, delete, save and clear.
            ZonesGrid.SelectionChanged += ZoneOnGridSelectionChanged;
            ZoneAddButton.Click += ZoneOnAddClick;
            ZoneDeleteButton.Click += ZoneOnDeleteClick;
            ZoneSaveChangesButton.Click += ZoneOnSaveChangesClick;
            ZoneClearChangesButton.Click += ZoneOnClearChangesClick;

            #endregion
        }
    }
}
