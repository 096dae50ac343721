namespace Common.Resources {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    ///   This part holds the strings the system reads that the other two parts do not declare.
    /// </summary>
    public partial class GUIStrings {
        
        /// <summary>
        ///   Looks up a localized string similar to ATC service machine.
        /// </summary>
        public static string ATCServiceMachine {
            get {
                return ResourceManager.GetString("ATCServiceMachine", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ATC software release version.
        /// </summary>
        public static string ATCSoftwareReleaseVersion {
            get {
                return ResourceManager.GetString("ATCSoftwareReleaseVersion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Accept.
        /// </summary>
        public static string Accept {
            get {
                return ResourceManager.GetString("Accept", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Access summary.
        /// </summary>
        public static string AccessSummary {
            get {
                return ResourceManager.GetString("AccessSummary", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Access summary description.
        /// </summary>
        public static string AccessSummaryDescription {
            get {
                return ResourceManager.GetString("AccessSummaryDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Access summary report title.
        /// </summary>
        public static string AccessSummaryReportTitle {
            get {
                return ResourceManager.GetString("AccessSummaryReportTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Accesses header.
        /// </summary>
        public static string AccessesHeader {
            get {
                return ResourceManager.GetString("AccessesHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Action.
        /// </summary>
        public static string Action {
            get {
                return ResourceManager.GetString("Action", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Action header.
        /// </summary>
        public static string ActionHeader {
            get {
                return ResourceManager.GetString("ActionHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Active group exists.
        /// </summary>
        public static string ActiveGroupExists {
            get {
                return ResourceManager.GetString("ActiveGroupExists", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Active location exists.
        /// </summary>
        public static string ActiveLocationExists {
            get {
                return ResourceManager.GetString("ActiveLocationExists", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Additional update files available.
        /// </summary>
        public static string AdditionalUpdateFilesAvailable {
            get {
                return ResourceManager.GetString("AdditionalUpdateFilesAvailable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Additional update files available preprompt.
        /// </summary>
        public static string AdditionalUpdateFilesAvailablePreprompt {
            get {
                return ResourceManager.GetString("AdditionalUpdateFilesAvailablePreprompt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Admin file IO exception error.
        /// </summary>
        public static string AdminFileIOExceptionError {
            get {
                return ResourceManager.GetString("AdminFileIOExceptionError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Admin profile tasks full box access.
        /// </summary>
        public static string AdminProfileTasks_FullBoxAccess {
            get {
                return ResourceManager.GetString("AdminProfileTasks_FullBoxAccess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Admin profile tasks zone admin.
        /// </summary>
        public static string AdminProfileTasks_ZoneAdmin {
            get {
                return ResourceManager.GetString("AdminProfileTasks_ZoneAdmin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Affected employee.
        /// </summary>
        public static string AffectedEmployee {
            get {
                return ResourceManager.GetString("AffectedEmployee", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to All allowed devices.
        /// </summary>
        public static string AllAllowedDevices {
            get {
                return ResourceManager.GetString("AllAllowedDevices", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to All values.
        /// </summary>
        public static string AllValues {
            get {
                return ResourceManager.GetString("AllValues", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Another instance already running.
        /// </summary>
        public static string AnotherInstanceAlreadyRunning {
            get {
                return ResourceManager.GetString("AnotherInstanceAlreadyRunning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Are you sure.
        /// </summary>
        public static string AreYouSure {
            get {
                return ResourceManager.GetString("AreYouSure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Atc system notification.
        /// </summary>
        public static string AtcSystemNotification {
            get {
                return ResourceManager.GetString("AtcSystemNotification", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Atc to domain authentication.
        /// </summary>
        public static string AtcToDomainAuthentication {
            get {
                return ResourceManager.GetString("AtcToDomainAuthentication", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Audit cancelled.
        /// </summary>
        public static string AuditCancelled {
            get {
                return ResourceManager.GetString("AuditCancelled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Audit complete.
        /// </summary>
        public static string AuditComplete {
            get {
                return ResourceManager.GetString("AuditComplete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Audit complete message.
        /// </summary>
        public static string AuditCompleteMessage {
            get {
                return ResourceManager.GetString("AuditCompleteMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Audit start locker.
        /// </summary>
        public static string AuditStartLocker {
            get {
                return ResourceManager.GetString("AuditStartLocker", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Authentication failed.
        /// </summary>
        public static string AuthenticationFailed {
            get {
                return ResourceManager.GetString("AuthenticationFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Back.
        /// </summary>
        public static string Back {
            get {
                return ResourceManager.GetString("Back", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Bad current windows user.
        /// </summary>
        public static string BadCurrentWindowsUser {
            get {
                return ResourceManager.GetString("BadCurrentWindowsUser", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Bad roi data.
        /// </summary>
        public static string BadRoiData {
            get {
                return ResourceManager.GetString("BadRoiData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Bad service path.
        /// </summary>
        public static string BadServicePath {
            get {
                return ResourceManager.GetString("BadServicePath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Badge not found.
        /// </summary>
        public static string BadgeNotFound {
            get {
                return ResourceManager.GetString("BadgeNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Badge number empty.
        /// </summary>
        public static string BadgeNumberEmpty {
            get {
                return ResourceManager.GetString("BadgeNumberEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Battery eject mode.
        /// </summary>
        public static string BatteryEjectMode {
            get {
                return ResourceManager.GetString("BatteryEjectMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Biometrics result no template available.
        /// </summary>
        public static string BiometricsResult_NoTemplateAvailable {
            get {
                return ResourceManager.GetString("BiometricsResult_NoTemplateAvailable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Blank name not allowed.
        /// </summary>
        public static string BlankNameNotAllowed {
            get {
                return ResourceManager.GetString("BlankNameNotAllowed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Bootloader failed.
        /// </summary>
        public static string BootloaderFailed {
            get {
                return ResourceManager.GetString("BootloaderFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Box ID.
        /// </summary>
        public static string BoxID {
            get {
                return ResourceManager.GetString("BoxID", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Box inspection.
        /// </summary>
        public static string BoxInspection {
            get {
                return ResourceManager.GetString("BoxInspection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Box inspection description.
        /// </summary>
        public static string BoxInspectionDescription {
            get {
                return ResourceManager.GetString("BoxInspectionDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Box inspection report title.
        /// </summary>
        public static string BoxInspectionReportTitle {
            get {
                return ResourceManager.GetString("BoxInspectionReportTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Box name.
        /// </summary>
        public static string BoxName {
            get {
                return ResourceManager.GetString("BoxName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Calibration date.
        /// </summary>
        public static string CalibrationDate {
            get {
                return ResourceManager.GetString("CalibrationDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Calibration date format invalid.
        /// </summary>
        public static string CalibrationDateFormatInvalid {
            get {
                return ResourceManager.GetString("CalibrationDateFormatInvalid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Calibration required.
        /// </summary>
        public static string CalibrationRequired {
            get {
                return ResourceManager.GetString("CalibrationRequired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Calibration status.
        /// </summary>
        public static string CalibrationStatus {
            get {
                return ResourceManager.GetString("CalibrationStatus", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Calibration status description.
        /// </summary>
        public static string CalibrationStatusDescription {
            get {
                return ResourceManager.GetString("CalibrationStatusDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Calibration status report title.
        /// </summary>
        public static string CalibrationStatusReportTitle {
            get {
                return ResourceManager.GetString("CalibrationStatusReportTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Camera.
        /// </summary>
        public static string Camera {
            get {
                return ResourceManager.GetString("Camera", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Camera bad drawer scan.
        /// </summary>
        public static string CameraBadDrawerScan {
            get {
                return ResourceManager.GetString("CameraBadDrawerScan", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Camera init failed.
        /// </summary>
        public static string CameraInitFailed {
            get {
                return ResourceManager.GetString("CameraInitFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Camera rescan drawer.
        /// </summary>
        public static string CameraRescanDrawer {
            get {
                return ResourceManager.GetString("CameraRescanDrawer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Drawer abbrev.
        /// </summary>
        public static string DrawerAbbrev {
            get {
                return ResourceManager.GetString("DrawerAbbrev", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Drawer not trained.
        /// </summary>
        public static string DrawerNotTrained {
            get {
                return ResourceManager.GetString("DrawerNotTrained", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Drawer open timeout invalid.
        /// </summary>
        public static string DrawerOpenTimeoutInvalid {
            get {
                return ResourceManager.GetString("DrawerOpenTimeoutInvalid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Drawer open warning.
        /// </summary>
        public static string DrawerOpenWarning {
            get {
                return ResourceManager.GetString("DrawerOpenWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Drawer train failed.
        /// </summary>
        public static string DrawerTrainFailed {
            get {
                return ResourceManager.GetString("DrawerTrainFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Duplicate box ID.
        /// </summary>
        public static string DuplicateBoxID {
            get {
                return ResourceManager.GetString("DuplicateBoxID", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Duplicate box name.
        /// </summary>
        public static string DuplicateBoxName {
            get {
                return ResourceManager.GetString("DuplicateBoxName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Duplicate employee badge.
        /// </summary>
        public static string DuplicateEmployeeBadge {
            get {
                return ResourceManager.GetString("DuplicateEmployeeBadge", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Duplicate employee number.
        /// </summary>
        public static string DuplicateEmployeeNumber {
            get {
                return ResourceManager.GetString("DuplicateEmployeeNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Duplicate report name.
        /// </summary>
        public static string DuplicateReportName {
            get {
                return ResourceManager.GetString("DuplicateReportName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Duplicate tool ID.
        /// </summary>
        public static string DuplicateToolID {
            get {
                return ResourceManager.GetString("DuplicateToolID", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Duplicate user name.
        /// </summary>
        public static string DuplicateUserName {
            get {
                return ResourceManager.GetString("DuplicateUserName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Editing.
        /// </summary>
        public static string Editing {
            get {
                return ResourceManager.GetString("Editing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Editing scheduled report.
        /// </summary>
        public static string EditingScheduledReport {
            get {
                return ResourceManager.GetString("EditingScheduledReport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Email failed.
        /// </summary>
        public static string EmailFailed {
            get {
                return ResourceManager.GetString("EmailFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Employee.
        /// </summary>
        public static string Employee {
            get {
                return ResourceManager.GetString("Employee", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Employee fields missing.
        /// </summary>
        public static string EmployeeFieldsMissing {
            get {
                return ResourceManager.GetString("EmployeeFieldsMissing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Employee has issued tools failed to update.
        /// </summary>
        public static string EmployeeHasIssuedToolsFailedToUpdate {
            get {
                return ResourceManager.GetString("EmployeeHasIssuedToolsFailedToUpdate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Employee image too large.
        /// </summary>
        public static string EmployeeImageTooLarge {
            get {
                return ResourceManager.GetString("EmployeeImageTooLarge", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Employee name.
        /// </summary>
        public static string EmployeeName {
            get {
                return ResourceManager.GetString("EmployeeName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enable keyboard remapping.
        /// </summary>
        public static string EnableKeyboardRemapping {
            get {
                return ResourceManager.GetString("EnableKeyboardRemapping", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to End date.
        /// </summary>
        public static string EndDate {
            get {
                return ResourceManager.GetString("EndDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enter serial number.
        /// </summary>
        public static string EnterSerialNumber {
            get {
                return ResourceManager.GetString("EnterSerialNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enter service screen password.
        /// </summary>
        public static string EnterServiceScreenPassword {
            get {
                return ResourceManager.GetString("EnterServiceScreenPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error.
        /// </summary>
        public static string Error {
            get {
                return ResourceManager.GetString("Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Event history.
        /// </summary>
        public static string EventHistory {
            get {
                return ResourceManager.GetString("EventHistory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Event history description.
        /// </summary>
        public static string EventHistoryDescription {
            get {
                return ResourceManager.GetString("EventHistoryDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Event history report title.
        /// </summary>
        public static string EventHistoryReportTitle {
            get {
                return ResourceManager.GetString("EventHistoryReportTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Exceeds size.
        /// </summary>
        public static string ExceedsSize {
            get {
                return ResourceManager.GetString("ExceedsSize", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Exception.
        /// </summary>
        public static string Exception {
            get {
                return ResourceManager.GetString("Exception", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Existing.
        /// </summary>
        public static string Existing {
            get {
                return ResourceManager.GetString("Existing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to External battery bays present query.
        /// </summary>
        public static string ExternalBatteryBaysPresentQuery {
            get {
                return ResourceManager.GetString("ExternalBatteryBaysPresentQuery", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to External duplicate tag.
        /// </summary>
        public static string ExternalDuplicateTag {
            get {
                return ResourceManager.GetString("ExternalDuplicateTag", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Extracting.
        /// </summary>
        public static string Extracting {
            get {
                return ResourceManager.GetString("Extracting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Face capture accept template instructions.
        /// </summary>
        public static string FaceCaptureAcceptTemplateInstructions {
            get {
                return ResourceManager.GetString("FaceCaptureAcceptTemplateInstructions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Face capture camera select instructions.
        /// </summary>
        public static string FaceCaptureCameraSelectInstructions {
            get {
                return ResourceManager.GetString("FaceCaptureCameraSelectInstructions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Face capture start instructions.
        /// </summary>
        public static string FaceCaptureStartInstructions {
            get {
                return ResourceManager.GetString("FaceCaptureStartInstructions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Face upload failed.
        /// </summary>
        public static string FaceUploadFailed {
            get {
                return ResourceManager.GetString("FaceUploadFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Facial recognition.
        /// </summary>
        public static string FacialRecognition {
            get {
                return ResourceManager.GetString("FacialRecognition", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed.
        /// </summary>
        public static string Failed {
            get {
                return ResourceManager.GetString("Failed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed to add query to report.
        /// </summary>
        public static string FailedToAddQueryToReport {
            get {
                return ResourceManager.GetString("FailedToAddQueryToReport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed to execute.
        /// </summary>
        public static string FailedToExecute {
            get {
                return ResourceManager.GetString("FailedToExecute", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed to export report.
        /// </summary>
        public static string FailedToExportReport {
            get {
                return ResourceManager.GetString("FailedToExportReport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed to import data.
        /// </summary>
        public static string FailedToImportData {
            get {
                return ResourceManager.GetString("FailedToImportData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed to load employee image.
        /// </summary>
        public static string FailedToLoadEmployeeImage {
            get {
                return ResourceManager.GetString("FailedToLoadEmployeeImage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed to load image.
        /// </summary>
        public static string FailedToLoadImage {
            get {
                return ResourceManager.GetString("FailedToLoadImage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed to load image from service.
        /// </summary>
        public static string FailedToLoadImageFromService {
            get {
                return ResourceManager.GetString("FailedToLoadImageFromService", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed to load system update file.
        /// </summary>
        public static string FailedToLoadSystemUpdateFile {
            get {
                return ResourceManager.GetString("FailedToLoadSystemUpdateFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed to open query.
        /// </summary>
        public static string FailedToOpenQuery {
            get {
                return ResourceManager.GetString("FailedToOpenQuery", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed to open report.
        /// </summary>
        public static string FailedToOpenReport {
            get {
                return ResourceManager.GetString("FailedToOpenReport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed to save admin preferences.
        /// </summary>
        public static string FailedToSaveAdminPreferences {
            get {
                return ResourceManager.GetString("FailedToSaveAdminPreferences", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed to save changes.
        /// </summary>
        public static string FailedToSaveChanges {
            get {
                return ResourceManager.GetString("FailedToSaveChanges", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed to save exported file.
        /// </summary>
        public static string FailedToSaveExportedFile {
            get {
                return ResourceManager.GetString("FailedToSaveExportedFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed to save report.
        /// </summary>
        public static string FailedToSaveReport {
            get {
                return ResourceManager.GetString("FailedToSaveReport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed to save tag changes.
        /// </summary>
        public static string FailedToSaveTagChanges {
            get {
                return ResourceManager.GetString("FailedToSaveTagChanges", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed to update software.
        /// </summary>
        public static string FailedToUpdateSoftware {
            get {
                return ResourceManager.GetString("FailedToUpdateSoftware", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed to update system.
        /// </summary>
        public static string FailedToUpdateSystem {
            get {
                return ResourceManager.GetString("FailedToUpdateSystem", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed to upload wav file.
        /// </summary>
        public static string FailedToUploadWavFile {
            get {
                return ResourceManager.GetString("FailedToUploadWavFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fatal error.
        /// </summary>
        public static string FatalError {
            get {
                return ResourceManager.GetString("FatalError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to File corrupted error.
        /// </summary>
        public static string FileCorruptedError {
            get {
                return ResourceManager.GetString("FileCorruptedError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to File load fail.
        /// </summary>
        public static string FileLoadFail {
            get {
                return ResourceManager.GetString("FileLoadFail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to File not found.
        /// </summary>
        public static string FileNotFound {
            get {
                return ResourceManager.GetString("FileNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to File not found error.
        /// </summary>
        public static string FileNotFoundError {
            get {
                return ResourceManager.GetString("FileNotFoundError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to File server not available.
        /// </summary>
        public static string FileServerNotAvailable {
            get {
                return ResourceManager.GetString("FileServerNotAvailable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to File too large.
        /// </summary>
        public static string FileTooLarge {
            get {
                return ResourceManager.GetString("FileTooLarge", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to File transfer type invalid.
        /// </summary>
        public static string FileTransferTypeInvalid {
            get {
                return ResourceManager.GetString("FileTransferTypeInvalid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to File type invalid.
        /// </summary>
        public static string FileTypeInvalid {
            get {
                return ResourceManager.GetString("FileTypeInvalid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to File upload complete.
        /// </summary>
        public static string FileUploadComplete {
            get {
                return ResourceManager.GetString("FileUploadComplete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fingerprint.
        /// </summary>
        public static string Fingerprint {
            get {
                return ResourceManager.GetString("Fingerprint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fingerprint did not match.
        /// </summary>
        public static string FingerprintDidNotMatch {
            get {
                return ResourceManager.GetString("FingerprintDidNotMatch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fingerprint not on file.
        /// </summary>
        public static string FingerprintNotOnFile {
            get {
                return ResourceManager.GetString("FingerprintNotOnFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fingerprint put on.
        /// </summary>
        public static string FingerprintPutOn {
            get {
                return ResourceManager.GetString("FingerprintPutOn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fingerprint quality feedback.
        /// </summary>
        public static string FingerprintQualityFeedback {
            get {
                return ResourceManager.GetString("FingerprintQualityFeedback", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fingerprint required warning.
        /// </summary>
        public static string FingerprintRequiredWarning {
            get {
                return ResourceManager.GetString("FingerprintRequiredWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fingerprint take off.
        /// </summary>
        public static string FingerprintTakeOff {
            get {
                return ResourceManager.GetString("FingerprintTakeOff", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fingerprint upload failed.
        /// </summary>
        public static string FingerprintUploadFailed {
            get {
                return ResourceManager.GetString("FingerprintUploadFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to From.
        /// </summary>
        public static string From {
            get {
                return ResourceManager.GetString("From", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Full calibration.
        /// </summary>
        public static string FullCalibration {
            get {
                return ResourceManager.GetString("FullCalibration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Global device save changes prompt.
        /// </summary>
        public static string GlobalDeviceSaveChangesPrompt {
            get {
                return ResourceManager.GetString("GlobalDeviceSaveChangesPrompt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Global issued tool settings.
        /// </summary>
        public static string GlobalIssuedToolSettings {
            get {
                return ResourceManager.GetString("GlobalIssuedToolSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Global issued tool settings save changes.
        /// </summary>
        public static string GlobalIssuedToolSettingsSaveChanges {
            get {
                return ResourceManager.GetString("GlobalIssuedToolSettingsSaveChanges", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Group.
        /// </summary>
        public static string Group {
            get {
                return ResourceManager.GetString("Group", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Group members not copied because permissions.
        /// </summary>
        public static string GroupMembersNotCopiedBecausePermissions {
            get {
                return ResourceManager.GetString("GroupMembersNotCopiedBecausePermissions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Group name missing.
        /// </summary>
        public static string GroupNameMissing {
            get {
                return ResourceManager.GetString("GroupNameMissing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Groups removed from location with issued tools.
        /// </summary>
        public static string GroupsRemovedFromLocationWithIssuedTools {
            get {
                return ResourceManager.GetString("GroupsRemovedFromLocationWithIssuedTools", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hide issued tool status warning.
        /// </summary>
        public static string HideIssuedToolStatusWarning {
            get {
                return ResourceManager.GetString("HideIssuedToolStatusWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to High.
        /// </summary>
        public static string High {
            get {
                return ResourceManager.GetString("High", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to History load out of memory.
        /// </summary>
        public static string HistoryLoadOutOfMemory {
            get {
                return ResourceManager.GetString("HistoryLoadOutOfMemory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to History tab export title.
        /// </summary>
        public static string HistoryTabExportTitle {
            get {
                return ResourceManager.GetString("HistoryTabExportTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Horizontal alignment.
        /// </summary>
        public static string HorizontalAlignment {
            get {
                return ResourceManager.GetString("HorizontalAlignment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hours.
        /// </summary>
        public static string Hours {
            get {
                return ResourceManager.GetString("Hours", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Illegal drawer.
        /// </summary>
        public static string IllegalDrawer {
            get {
                return ResourceManager.GetString("IllegalDrawer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Image not associated with event.
        /// </summary>
        public static string ImageNotAssociatedWithEvent {
            get {
                return ResourceManager.GetString("ImageNotAssociatedWithEvent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Image too large.
        /// </summary>
        public static string ImageTooLarge {
            get {
                return ResourceManager.GetString("ImageTooLarge", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Image was not recorded.
        /// </summary>
        public static string ImageWasNotRecorded {
            get {
                return ResourceManager.GetString("ImageWasNotRecorded", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Importing legacy data.
        /// </summary>
        public static string ImportingLegacyData {
            get {
                return ResourceManager.GetString("ImportingLegacyData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Inactivity timeout invalid.
        /// </summary>
        public static string InactivityTimeoutInvalid {
            get {
                return ResourceManager.GetString("InactivityTimeoutInvalid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Incompatible software version.
        /// </summary>
        public static string IncompatibleSoftwareVersion {
            get {
                return ResourceManager.GetString("IncompatibleSoftwareVersion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Incomplete scan.
        /// </summary>
        public static string IncompleteScan {
            get {
                return ResourceManager.GetString("IncompleteScan", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Incorrect tag.
        /// </summary>
        public static string IncorrectTag {
            get {
                return ResourceManager.GetString("IncorrectTag", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Info.
        /// </summary>
        public static string Info {
            get {
                return ResourceManager.GetString("Info", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Inheritance affected warning.
        /// </summary>
        public static string InheritanceAffectedWarning {
            get {
                return ResourceManager.GetString("InheritanceAffectedWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Inheritance no valid groups.
        /// </summary>
        public static string InheritanceNoValidGroups {
            get {
                return ResourceManager.GetString("InheritanceNoValidGroups", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Inheritance please select group.
        /// </summary>
        public static string InheritancePleaseSelectGroup {
            get {
                return ResourceManager.GetString("InheritancePleaseSelectGroup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Initialize failure.
        /// </summary>
        public static string InitializeFailure {
            get {
                return ResourceManager.GetString("InitializeFailure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Inspection date.
        /// </summary>
        public static string InspectionDate {
            get {
                return ResourceManager.GetString("InspectionDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Inspection date format invalid.
        /// </summary>
        public static string InspectionDateFormatInvalid {
            get {
                return ResourceManager.GetString("InspectionDateFormatInvalid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Inspection status.
        /// </summary>
        public static string InspectionStatus {
            get {
                return ResourceManager.GetString("InspectionStatus", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Inspection status description.
        /// </summary>
        public static string InspectionStatusDescription {
            get {
                return ResourceManager.GetString("InspectionStatusDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Inspection status report title.
        /// </summary>
        public static string InspectionStatusReportTitle {
            get {
                return ResourceManager.GetString("InspectionStatusReportTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Internal ups battery present query.
        /// </summary>
        public static string InternalUpsBatteryPresentQuery {
            get {
                return ResourceManager.GetString("InternalUpsBatteryPresentQuery", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid badge.
        /// </summary>
        public static string InvalidBadge {
            get {
                return ResourceManager.GetString("InvalidBadge", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid box ID.
        /// </summary>
        public static string InvalidBoxID {
            get {
                return ResourceManager.GetString("InvalidBoxID", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid box name.
        /// </summary>
        public static string InvalidBoxName {
            get {
                return ResourceManager.GetString("InvalidBoxName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid credentials.
        /// </summary>
        public static string InvalidCredentials {
            get {
                return ResourceManager.GetString("InvalidCredentials", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid employee number.
        /// </summary>
        public static string InvalidEmployeeNumber {
            get {
                return ResourceManager.GetString("InvalidEmployeeNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid image quality.
        /// </summary>
        public static string InvalidImageQuality {
            get {
                return ResourceManager.GetString("InvalidImageQuality", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid part number.
        /// </summary>
        public static string InvalidPartNumber {
            get {
                return ResourceManager.GetString("InvalidPartNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid password.
        /// </summary>
        public static string InvalidPassword {
            get {
                return ResourceManager.GetString("InvalidPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid port number.
        /// </summary>
        public static string InvalidPortNumber {
            get {
                return ResourceManager.GetString("InvalidPortNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid rfid.
        /// </summary>
        public static string InvalidRfid {
            get {
                return ResourceManager.GetString("InvalidRfid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid serial number.
        /// </summary>
        public static string InvalidSerialNumber {
            get {
                return ResourceManager.GetString("InvalidSerialNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid service password.
        /// </summary>
        public static string InvalidServicePassword {
            get {
                return ResourceManager.GetString("InvalidServicePassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid tool name.
        /// </summary>
        public static string InvalidToolName {
            get {
                return ResourceManager.GetString("InvalidToolName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Inventory add device does not support.
        /// </summary>
        public static string InventoryAddDeviceDoesNotSupport {
            get {
                return ResourceManager.GetString("InventoryAddDeviceDoesNotSupport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Inventory add insufficient device permissions.
        /// </summary>
        public static string InventoryAddInsufficientDevicePermissions {
            get {
                return ResourceManager.GetString("InventoryAddInsufficientDevicePermissions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Inventory default restore warning.
        /// </summary>
        public static string InventoryDefaultRestoreWarning {
            get {
                return ResourceManager.GetString("InventoryDefaultRestoreWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Inventory default restoring.
        /// </summary>
        public static string InventoryDefaultRestoring {
            get {
                return ResourceManager.GetString("InventoryDefaultRestoring", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Inventory importing items from file.
        /// </summary>
        public static string InventoryImportingItemsFromFile {
            get {
                return ResourceManager.GetString("InventoryImportingItemsFromFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Inventory invalid part number detected.
        /// </summary>
        public static string InventoryInvalidPartNumberDetected {
            get {
                return ResourceManager.GetString("InventoryInvalidPartNumberDetected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Inventory no items detected in file.
        /// </summary>
        public static string InventoryNoItemsDetectedInFile {
            get {
                return ResourceManager.GetString("InventoryNoItemsDetectedInFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Inventory part number exceeds max length.
        /// </summary>
        public static string InventoryPartNumberExceedsMaxLength {
            get {
                return ResourceManager.GetString("InventoryPartNumberExceedsMaxLength", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Inventory rfid tag exceed max length.
        /// </summary>
        public static string InventoryRfidTagExceedMaxLength {
            get {
                return ResourceManager.GetString("InventoryRfidTagExceedMaxLength", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Inventory rfid tag multiple quantities not allowed.
        /// </summary>
        public static string InventoryRfidTagMultipleQuantitiesNotAllowed {
            get {
                return ResourceManager.GetString("InventoryRfidTagMultipleQuantitiesNotAllowed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Inventory tool name exceed max length.
        /// </summary>
        public static string InventoryToolNameExceedMaxLength {
            get {
                return ResourceManager.GetString("InventoryToolNameExceedMaxLength", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Inventory user defined field exceeds max length.
        /// </summary>
        public static string InventoryUserDefinedFieldExceedsMaxLength {
            get {
                return ResourceManager.GetString("InventoryUserDefinedFieldExceedsMaxLength", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Issued.
        /// </summary>
        public static string Issued {
            get {
                return ResourceManager.GetString("Issued", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Issued tool past due email summary.
        /// </summary>
        public static string IssuedToolPastDueEmailSummary {
            get {
                return ResourceManager.GetString("IssuedToolPastDueEmailSummary", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Issued tool past due text summary.
        /// </summary>
        public static string IssuedToolPastDueTextSummary {
            get {
                return ResourceManager.GetString("IssuedToolPastDueTextSummary", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Join service success.
        /// </summary>
        public static string JoinServiceSuccess {
            get {
                return ResourceManager.GetString("JoinServiceSuccess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Jump to destination.
        /// </summary>
        public static string JumpToDestination {
            get {
                return ResourceManager.GetString("JumpToDestination", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Jump to source.
        /// </summary>
        public static string JumpToSource {
            get {
                return ResourceManager.GetString("JumpToSource", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Keyboard lower case symbol.
        /// </summary>
        public static string KeyboardLowerCaseSymbol {
            get {
                return ResourceManager.GetString("KeyboardLowerCaseSymbol", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Keyboard symbols symbol.
        /// </summary>
        public static string KeyboardSymbolsSymbol {
            get {
                return ResourceManager.GetString("KeyboardSymbolsSymbol", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Keyboard upper case symbol.
        /// </summary>
        public static string KeyboardUpperCaseSymbol {
            get {
                return ResourceManager.GetString("KeyboardUpperCaseSymbol", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Keypad row 1.
        /// </summary>
        public static string KeypadRow1 {
            get {
                return ResourceManager.GetString("KeypadRow1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Keypad row 1 alt.
        /// </summary>
        public static string KeypadRow1Alt {
            get {
                return ResourceManager.GetString("KeypadRow1Alt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Keypad row 2.
        /// </summary>
        public static string KeypadRow2 {
            get {
                return ResourceManager.GetString("KeypadRow2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Keypad row 2 alt.
        /// </summary>
        public static string KeypadRow2Alt {
            get {
                return ResourceManager.GetString("KeypadRow2Alt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Keypad row 3.
        /// </summary>
        public static string KeypadRow3 {
            get {
                return ResourceManager.GetString("KeypadRow3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Keypad row 3 alt.
        /// </summary>
        public static string KeypadRow3Alt {
            get {
                return ResourceManager.GetString("KeypadRow3Alt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Keypad row 4.
        /// </summary>
        public static string KeypadRow4 {
            get {
                return ResourceManager.GetString("KeypadRow4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Keypad row 4 alt.
        /// </summary>
        public static string KeypadRow4Alt {
            get {
                return ResourceManager.GetString("KeypadRow4Alt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Languagechange prompt.
        /// </summary>
        public static string LanguagechangePrompt {
            get {
                return ResourceManager.GetString("LanguagechangePrompt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Licenses not found.
        /// </summary>
        public static string LicensesNotFound {
            get {
                return ResourceManager.GetString("LicensesNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Load report failed.
        /// </summary>
        public static string LoadReportFailed {
            get {
                return ResourceManager.GetString("LoadReportFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Loading report.
        /// </summary>
        public static string LoadingReport {
            get {
                return ResourceManager.GetString("LoadingReport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Locate tool.
        /// </summary>
        public static string LocateTool {
            get {
                return ResourceManager.GetString("LocateTool", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Location.
        /// </summary>
        public static string Location {
            get {
                return ResourceManager.GetString("Location", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Location deactivate with issued tools.
        /// </summary>
        public static string LocationDeactivateWithIssuedTools {
            get {
                return ResourceManager.GetString("LocationDeactivateWithIssuedTools", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Locations removed from locations with issued tools.
        /// </summary>
        public static string LocationsRemovedFromLocationsWithIssuedTools {
            get {
                return ResourceManager.GetString("LocationsRemovedFromLocationsWithIssuedTools", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Locations removed with issued tools.
        /// </summary>
        public static string LocationsRemovedWithIssuedTools {
            get {
                return ResourceManager.GetString("LocationsRemovedWithIssuedTools", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Lock failure.
        /// </summary>
        public static string LockFailure {
            get {
                return ResourceManager.GetString("LockFailure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Lockboard pi present query.
        /// </summary>
        public static string LockboardPiPresentQuery {
            get {
                return ResourceManager.GetString("LockboardPiPresentQuery", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Locking toolbox.
        /// </summary>
        public static string LockingToolbox {
            get {
                return ResourceManager.GetString("LockingToolbox", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Login.
        /// </summary>
        public static string Login {
            get {
                return ResourceManager.GetString("Login", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Login prompt.
        /// </summary>
        public static string LoginPrompt {
            get {
                return ResourceManager.GetString("LoginPrompt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Low.
        /// </summary>
        public static string Low {
            get {
                return ResourceManager.GetString("Low", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Minutes.
        /// </summary>
        public static string Minutes {
            get {
                return ResourceManager.GetString("Minutes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Missing reports patch.
        /// </summary>
        public static string MissingReportsPatch {
            get {
                return ResourceManager.GetString("MissingReportsPatch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Missing tag.
        /// </summary>
        public static string MissingTag {
            get {
                return ResourceManager.GetString("MissingTag", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Missing updater file.
        /// </summary>
        public static string MissingUpdaterFile {
            get {
                return ResourceManager.GetString("MissingUpdaterFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Multiple users.
        /// </summary>
        public static string MultipleUsers {
            get {
                return ResourceManager.GetString("MultipleUsers", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Name exceeds maximum length.
        /// </summary>
        public static string NameExceedsMaximumLength {
            get {
                return ResourceManager.GetString("NameExceedsMaximumLength", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Name must be entered.
        /// </summary>
        public static string NameMustBeEntered {
            get {
                return ResourceManager.GetString("NameMustBeEntered", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Name must be unique.
        /// </summary>
        public static string NameMustBeUnique {
            get {
                return ResourceManager.GetString("NameMustBeUnique", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New.
        /// </summary>
        public static string New {
            get {
                return ResourceManager.GetString("New", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New profile.
        /// </summary>
        public static string NewProfile {
            get {
                return ResourceManager.GetString("NewProfile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New report.
        /// </summary>
        public static string NewReport {
            get {
                return ResourceManager.GetString("NewReport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New software available.
        /// </summary>
        public static string NewSoftwareAvailable {
            get {
                return ResourceManager.GetString("NewSoftwareAvailable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New software available preprompt.
        /// </summary>
        public static string NewSoftwareAvailablePreprompt {
            get {
                return ResourceManager.GetString("NewSoftwareAvailablePreprompt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No admin access.
        /// </summary>
        public static string NoAdminAccess {
            get {
                return ResourceManager.GetString("NoAdminAccess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No camera.
        /// </summary>
        public static string NoCamera {
            get {
                return ResourceManager.GetString("NoCamera", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No file name provided.
        /// </summary>
        public static string NoFileNameProvided {
            get {
                return ResourceManager.GetString("NoFileNameProvided", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No page reports.
        /// </summary>
        public static string NoPageReports {
            get {
                return ResourceManager.GetString("NoPageReports", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No permission to join service.
        /// </summary>
        public static string NoPermissionToJoinService {
            get {
                return ResourceManager.GetString("NoPermissionToJoinService", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No tools with unassigned tags warning.
        /// </summary>
        public static string NoToolsWithUnassignedTagsWarning {
            get {
                return ResourceManager.GetString("NoToolsWithUnassignedTagsWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to None.
        /// </summary>
        public static string None {
            get {
                return ResourceManager.GetString("None", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Not available.
        /// </summary>
        public static string NotAvailable {
            get {
                return ResourceManager.GetString("NotAvailable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Not found.
        /// </summary>
        public static string NotFound {
            get {
                return ResourceManager.GetString("NotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Not supported.
        /// </summary>
        public static string NotSupported {
            get {
                return ResourceManager.GetString("NotSupported", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Notch process failure.
        /// </summary>
        public static string NotchProcessFailure {
            get {
                return ResourceManager.GetString("NotchProcessFailure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Notification events box offline.
        /// </summary>
        public static string NotificationEvents_BoxOffline {
            get {
                return ResourceManager.GetString("NotificationEvents_BoxOffline", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Notification events box online.
        /// </summary>
        public static string NotificationEvents_BoxOnline {
            get {
                return ResourceManager.GetString("NotificationEvents_BoxOnline", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Notification events box system error.
        /// </summary>
        public static string NotificationEvents_BoxSystemError {
            get {
                return ResourceManager.GetString("NotificationEvents_BoxSystemError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Notification events past due issued tool.
        /// </summary>
        public static string NotificationEvents_PastDueIssuedTool {
            get {
                return ResourceManager.GetString("NotificationEvents_PastDueIssuedTool", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Notification events tool status.
        /// </summary>
        public static string NotificationEvents_ToolStatus {
            get {
                return ResourceManager.GetString("NotificationEvents_ToolStatus", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Open and close drawers.
        /// </summary>
        public static string OpenAndCloseDrawers {
            get {
                return ResourceManager.GetString("OpenAndCloseDrawers", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Out of memory.
        /// </summary>
        public static string OutOfMemory {
            get {
                return ResourceManager.GetString("OutOfMemory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to PCB command timeout.
        /// </summary>
        public static string PCBCommandTimeout {
            get {
                return ResourceManager.GetString("PCBCommandTimeout", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to PCB download failed.
        /// </summary>
        public static string PCBDownloadFailed {
            get {
                return ResourceManager.GetString("PCBDownloadFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Page.
        /// </summary>
        public static string Page {
            get {
                return ResourceManager.GetString("Page", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Parent location.
        /// </summary>
        public static string ParentLocation {
            get {
                return ResourceManager.GetString("ParentLocation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Parent location header.
        /// </summary>
        public static string ParentLocationHeader {
            get {
                return ResourceManager.GetString("ParentLocationHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Part num abbrev.
        /// </summary>
        public static string PartNumAbbrev {
            get {
                return ResourceManager.GetString("PartNumAbbrev", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Part number.
        /// </summary>
        public static string PartNumber {
            get {
                return ResourceManager.GetString("PartNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Partial ROI.
        /// </summary>
        public static string PartialROI {
            get {
                return ResourceManager.GetString("PartialROI", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Password too short.
        /// </summary>
        public static string PasswordTooShort {
            get {
                return ResourceManager.GetString("PasswordTooShort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Passwords dont match.
        /// </summary>
        public static string PasswordsDontMatch {
            get {
                return ResourceManager.GetString("PasswordsDontMatch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Photo upload failed.
        /// </summary>
        public static string PhotoUploadFailed {
            get {
                return ResourceManager.GetString("PhotoUploadFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please confirm drawer.
        /// </summary>
        public static string PleaseConfirmDrawer {
            get {
                return ResourceManager.GetString("PleaseConfirmDrawer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please select wav file.
        /// </summary>
        public static string PleaseSelectWavFile {
            get {
                return ResourceManager.GetString("PleaseSelectWavFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please wait.
        /// </summary>
        public static string PleaseWait {
            get {
                return ResourceManager.GetString("PleaseWait", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Process cancelled by user.
        /// </summary>
        public static string ProcessCancelledByUser {
            get {
                return ResourceManager.GetString("ProcessCancelledByUser", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Process error.
        /// </summary>
        public static string ProcessError {
            get {
                return ResourceManager.GetString("ProcessError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Process tool data.
        /// </summary>
        public static string ProcessToolData {
            get {
                return ResourceManager.GetString("ProcessToolData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Processing tool data.
        /// </summary>
        public static string ProcessingToolData {
            get {
                return ResourceManager.GetString("ProcessingToolData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Profile.
        /// </summary>
        public static string Profile {
            get {
                return ResourceManager.GetString("Profile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Profile name repeated warning.
        /// </summary>
        public static string ProfileNameRepeatedWarning {
            get {
                return ResourceManager.GetString("ProfileNameRepeatedWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Quantity header.
        /// </summary>
        public static string QuantityHeader {
            get {
                return ResourceManager.GetString("QuantityHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Quantity must be greater than zero.
        /// </summary>
        public static string QuantityMustBeGreaterThanZero {
            get {
                return ResourceManager.GetString("QuantityMustBeGreaterThanZero", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Quantity parse error.
        /// </summary>
        public static string QuantityParseError {
            get {
                return ResourceManager.GetString("QuantityParseError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Queue overflow.
        /// </summary>
        public static string QueueOverflow {
            get {
                return ResourceManager.GetString("QueueOverflow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ROI command timeout.
        /// </summary>
        public static string ROICommandTimeout {
            get {
                return ResourceManager.GetString("ROICommandTimeout", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reauthentication required.
        /// </summary>
        public static string ReauthenticationRequired {
            get {
                return ResourceManager.GetString("ReauthenticationRequired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reconnecting to service.
        /// </summary>
        public static string ReconnectingToService {
            get {
                return ResourceManager.GetString("ReconnectingToService", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reinitializing.
        /// </summary>
        public static string Reinitializing {
            get {
                return ResourceManager.GetString("Reinitializing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remove profile.
        /// </summary>
        public static string RemoveProfile {
            get {
                return ResourceManager.GetString("RemoveProfile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remove profile are you sure.
        /// </summary>
        public static string RemoveProfileAreYouSure {
            get {
                return ResourceManager.GetString("RemoveProfileAreYouSure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Report changed.
        /// </summary>
        public static string ReportChanged {
            get {
                return ResourceManager.GetString("ReportChanged", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reports could not retrieve report files.
        /// </summary>
        public static string ReportsCouldNotRetrieveReportFiles {
            get {
                return ResourceManager.GetString("ReportsCouldNotRetrieveReportFiles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reports no query file.
        /// </summary>
        public static string ReportsNoQueryFile {
            get {
                return ResourceManager.GetString("ReportsNoQueryFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reports no report selected.
        /// </summary>
        public static string ReportsNoReportSelected {
            get {
                return ResourceManager.GetString("ReportsNoReportSelected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reports problem running report.
        /// </summary>
        public static string ReportsProblemRunningReport {
            get {
                return ResourceManager.GetString("ReportsProblemRunningReport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reports service creation failed.
        /// </summary>
        public static string ReportsServiceCreationFailed {
            get {
                return ResourceManager.GetString("ReportsServiceCreationFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Resolving unconfirmed tools.
        /// </summary>
        public static string ResolvingUnconfirmedTools {
            get {
                return ResourceManager.GetString("ResolvingUnconfirmedTools", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Restart required.
        /// </summary>
        public static string RestartRequired {
            get {
                return ResourceManager.GetString("RestartRequired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returned.
        /// </summary>
        public static string Returned {
            get {
                return ResourceManager.GetString("Returned", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Rfid tag.
        /// </summary>
        public static string RfidTag {
            get {
                return ResourceManager.GetString("RfidTag", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Roi db insert failure.
        /// </summary>
        public static string RoiDbInsertFailure {
            get {
                return ResourceManager.GetString("RoiDbInsertFailure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Roi process failure.
        /// </summary>
        public static string RoiProcessFailure {
            get {
                return ResourceManager.GetString("RoiProcessFailure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Row.
        /// </summary>
        public static string Row {
            get {
                return ResourceManager.GetString("Row", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Run report.
        /// </summary>
        public static string RunReport {
            get {
                return ResourceManager.GetString("RunReport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SQL server mgmt studio failed.
        /// </summary>
        public static string SQLServerMgmtStudioFailed {
            get {
                return ResourceManager.GetString("SQLServerMgmtStudioFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save banner changes prompt.
        /// </summary>
        public static string SaveBannerChangesPrompt {
            get {
                return ResourceManager.GetString("SaveBannerChangesPrompt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save changes.
        /// </summary>
        public static string SaveChanges {
            get {
                return ResourceManager.GetString("SaveChanges", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save changes prompt.
        /// </summary>
        public static string SaveChangesPrompt {
            get {
                return ResourceManager.GetString("SaveChangesPrompt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save device service access changes prompt.
        /// </summary>
        public static string SaveDeviceServiceAccessChangesPrompt {
            get {
                return ResourceManager.GetString("SaveDeviceServiceAccessChangesPrompt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save SMTP changes prompt.
        /// </summary>
        public static string SaveSMTPChangesPrompt {
            get {
                return ResourceManager.GetString("SaveSMTPChangesPrompt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save user authentication changes prompt.
        /// </summary>
        public static string SaveUserAuthenticationChangesPrompt {
            get {
                return ResourceManager.GetString("SaveUserAuthenticationChangesPrompt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save user defined field title changes prompt.
        /// </summary>
        public static string SaveUserDefinedFieldTitleChangesPrompt {
            get {
                return ResourceManager.GetString("SaveUserDefinedFieldTitleChangesPrompt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Scan auditor badge.
        /// </summary>
        public static string ScanAuditorBadge {
            get {
                return ResourceManager.GetString("ScanAuditorBadge", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Scan auditor badge finalize.
        /// </summary>
        public static string ScanAuditorBadgeFinalize {
            get {
                return ResourceManager.GetString("ScanAuditorBadgeFinalize", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Scan badge.
        /// </summary>
        public static string ScanBadge {
            get {
                return ResourceManager.GetString("ScanBadge", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Scan second badge.
        /// </summary>
        public static string ScanSecondBadge {
            get {
                return ResourceManager.GetString("ScanSecondBadge", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Scanning for inventory.
        /// </summary>
        public static string ScanningForInventory {
            get {
                return ResourceManager.GetString("ScanningForInventory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Scheduling new report.
        /// </summary>
        public static string SchedulingNewReport {
            get {
                return ResourceManager.GetString("SchedulingNewReport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select audit type.
        /// </summary>
        public static string SelectAuditType {
            get {
                return ResourceManager.GetString("SelectAuditType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select box size.
        /// </summary>
        public static string SelectBoxSize {
            get {
                return ResourceManager.GetString("SelectBoxSize", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select drawer configuration.
        /// </summary>
        public static string SelectDrawerConfiguration {
            get {
                return ResourceManager.GetString("SelectDrawerConfiguration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select dual audit type.
        /// </summary>
        public static string SelectDualAuditType {
            get {
                return ResourceManager.GetString("SelectDualAuditType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select report.
        /// </summary>
        public static string SelectReport {
            get {
                return ResourceManager.GetString("SelectReport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sending service drawer inventory.
        /// </summary>
        public static string SendingServiceDrawerInventory {
            get {
                return ResourceManager.GetString("SendingServiceDrawerInventory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sending service remapped drawer inventory.
        /// </summary>
        public static string SendingServiceRemappedDrawerInventory {
            get {
                return ResourceManager.GetString("SendingServiceRemappedDrawerInventory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Serial num entry cancelled.
        /// </summary>
        public static string SerialNumEntryCancelled {
            get {
                return ResourceManager.GetString("SerialNumEntryCancelled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Serial number.
        /// </summary>
        public static string SerialNumber {
            get {
                return ResourceManager.GetString("SerialNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Serial number for invalid device detected.
        /// </summary>
        public static string SerialNumberForInvalidDeviceDetected {
            get {
                return ResourceManager.GetString("SerialNumberForInvalidDeviceDetected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Serial number hardware mismatch.
        /// </summary>
        public static string SerialNumberHardwareMismatch {
            get {
                return ResourceManager.GetString("SerialNumberHardwareMismatch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Serial number invalid detected.
        /// </summary>
        public static string SerialNumberInvalidDetected {
            get {
                return ResourceManager.GetString("SerialNumberInvalidDetected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Service connection failed.
        /// </summary>
        public static string ServiceConnectionFailed {
            get {
                return ResourceManager.GetString("ServiceConnectionFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Service inventory update after remap error.
        /// </summary>
        public static string ServiceInventoryUpdateAfterRemapError {
            get {
                return ResourceManager.GetString("ServiceInventoryUpdateAfterRemapError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Service requires inventory remap.
        /// </summary>
        public static string ServiceRequiresInventoryRemap {
            get {
                return ResourceManager.GetString("ServiceRequiresInventoryRemap", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Service restart for changes.
        /// </summary>
        public static string ServiceRestartForChanges {
            get {
                return ResourceManager.GetString("ServiceRestartForChanges", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Service side fault.
        /// </summary>
        public static string ServiceSideFault {
            get {
                return ResourceManager.GetString("ServiceSideFault", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Service timer error.
        /// </summary>
        public static string ServiceTimerError {
            get {
                return ResourceManager.GetString("ServiceTimerError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Service timer warning.
        /// </summary>
        public static string ServiceTimerWarning {
            get {
                return ResourceManager.GetString("ServiceTimerWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Set.
        /// </summary>
        public static string Set {
            get {
                return ResourceManager.GetString("Set", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Show all.
        /// </summary>
        public static string ShowAll {
            get {
                return ResourceManager.GetString("ShowAll", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Silhouette tuner exception.
        /// </summary>
        public static string SilhouetteTunerException {
            get {
                return ResourceManager.GetString("SilhouetteTunerException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Silhouettes too far back.
        /// </summary>
        public static string SilhouettesTooFarBack {
            get {
                return ResourceManager.GetString("SilhouettesTooFarBack", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Smtp mail server configuration.
        /// </summary>
        public static string SmtpMailServerConfiguration {
            get {
                return ResourceManager.GetString("SmtpMailServerConfiguration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Smtp password changed.
        /// </summary>
        public static string SmtpPasswordChanged {
            get {
                return ResourceManager.GetString("SmtpPasswordChanged", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Smtp server from change.
        /// </summary>
        public static string SmtpServerFromChange {
            get {
                return ResourceManager.GetString("SmtpServerFromChange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Smtp server host change.
        /// </summary>
        public static string SmtpServerHostChange {
            get {
                return ResourceManager.GetString("SmtpServerHostChange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Smtp ssl active.
        /// </summary>
        public static string SmtpSslActive {
            get {
                return ResourceManager.GetString("SmtpSslActive", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Smtp ssl deactive.
        /// </summary>
        public static string SmtpSslDeactive {
            get {
                return ResourceManager.GetString("SmtpSslDeactive", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Smtp user name changed.
        /// </summary>
        public static string SmtpUserNameChanged {
            get {
                return ResourceManager.GetString("SmtpUserNameChanged", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Software not compatible with devices.
        /// </summary>
        public static string SoftwareNotCompatibleWithDevices {
            get {
                return ResourceManager.GetString("SoftwareNotCompatibleWithDevices", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Software not compatible with system.
        /// </summary>
        public static string SoftwareNotCompatibleWithSystem {
            get {
                return ResourceManager.GetString("SoftwareNotCompatibleWithSystem", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sound not found.
        /// </summary>
        public static string SoundNotFound {
            get {
                return ResourceManager.GetString("SoundNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Source.
        /// </summary>
        public static string Source {
            get {
                return ResourceManager.GetString("Source", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Start date.
        /// </summary>
        public static string StartDate {
            get {
                return ResourceManager.GetString("StartDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Status.
        /// </summary>
        public static string Status {
            get {
                return ResourceManager.GetString("Status", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Stitching error.
        /// </summary>
        public static string StitchingError {
            get {
                return ResourceManager.GetString("StitchingError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Success.
        /// </summary>
        public static string Success {
            get {
                return ResourceManager.GetString("Success", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sync test failed.
        /// </summary>
        public static string SyncTestFailed {
            get {
                return ResourceManager.GetString("SyncTestFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to System error.
        /// </summary>
        public static string SystemError {
            get {
                return ResourceManager.GetString("SystemError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to System properties failed.
        /// </summary>
        public static string SystemPropertiesFailed {
            get {
                return ResourceManager.GetString("SystemPropertiesFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to System update are you sure.
        /// </summary>
        public static string SystemUpdateAreYouSure {
            get {
                return ResourceManager.GetString("SystemUpdateAreYouSure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to System upload are you sure.
        /// </summary>
        public static string SystemUploadAreYouSure {
            get {
                return ResourceManager.GetString("SystemUploadAreYouSure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tag already assigned.
        /// </summary>
        public static string TagAlreadyAssigned {
            get {
                return ResourceManager.GetString("TagAlreadyAssigned", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tag assigned to all.
        /// </summary>
        public static string TagAssignedToAll {
            get {
                return ResourceManager.GetString("TagAssignedToAll", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tag reader hardware failed to initialize.
        /// </summary>
        public static string TagReaderHardwareFailedToInitialize {
            get {
                return ResourceManager.GetString("TagReaderHardwareFailedToInitialize", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tag scan.
        /// </summary>
        public static string TagScan {
            get {
                return ResourceManager.GetString("TagScan", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tag scanned.
        /// </summary>
        public static string TagScanned {
            get {
                return ResourceManager.GetString("TagScanned", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Task manager failed.
        /// </summary>
        public static string TaskManagerFailed {
            get {
                return ResourceManager.GetString("TaskManagerFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Time span.
        /// </summary>
        public static string TimeSpan {
            get {
                return ResourceManager.GetString("TimeSpan", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Time span after report.
        /// </summary>
        public static string TimeSpanAfterReport {
            get {
                return ResourceManager.GetString("TimeSpanAfterReport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Time span before report.
        /// </summary>
        public static string TimeSpanBeforeReport {
            get {
                return ResourceManager.GetString("TimeSpanBeforeReport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Time span since last report.
        /// </summary>
        public static string TimeSpanSinceLastReport {
            get {
                return ResourceManager.GetString("TimeSpanSinceLastReport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Time span until next report.
        /// </summary>
        public static string TimeSpanUntilNextReport {
            get {
                return ResourceManager.GetString("TimeSpanUntilNextReport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Times issued header.
        /// </summary>
        public static string TimesIssuedHeader {
            get {
                return ResourceManager.GetString("TimesIssuedHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to To.
        /// </summary>
        public static string To {
            get {
                return ResourceManager.GetString("To", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to To current windows user authentication.
        /// </summary>
        public static string ToCurrentWindowsUserAuthentication {
            get {
                return ResourceManager.GetString("ToCurrentWindowsUserAuthentication", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tool.
        /// </summary>
        public static string Tool {
            get {
                return ResourceManager.GetString("Tool", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tool detector exception.
        /// </summary>
        public static string ToolDetectorException {
            get {
                return ResourceManager.GetString("ToolDetectorException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tool ID.
        /// </summary>
        public static string ToolID {
            get {
                return ResourceManager.GetString("ToolID", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tool info edit permission warning.
        /// </summary>
        public static string ToolInfoEditPermissionWarning {
            get {
                return ResourceManager.GetString("ToolInfoEditPermissionWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tool inventory.
        /// </summary>
        public static string ToolInventory {
            get {
                return ResourceManager.GetString("ToolInventory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tool inventory description.
        /// </summary>
        public static string ToolInventoryDescription {
            get {
                return ResourceManager.GetString("ToolInventoryDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tool inventory report.
        /// </summary>
        public static string ToolInventoryReport {
            get {
                return ResourceManager.GetString("ToolInventoryReport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tool name.
        /// </summary>
        public static string ToolName {
            get {
                return ResourceManager.GetString("ToolName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tool state calibration overdue.
        /// </summary>
        public static string ToolState_CalibrationOverdue {
            get {
                return ResourceManager.GetString("ToolState_CalibrationOverdue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tool state inspection overdue.
        /// </summary>
        public static string ToolState_InspectionOverdue {
            get {
                return ResourceManager.GetString("ToolState_InspectionOverdue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tool state wrong tool.
        /// </summary>
        public static string ToolState_WrongTool {
            get {
                return ResourceManager.GetString("ToolState_WrongTool", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tool status.
        /// </summary>
        public static string ToolStatus {
            get {
                return ResourceManager.GetString("ToolStatus", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tool status cleared.
        /// </summary>
        public static string ToolStatusCleared {
            get {
                return ResourceManager.GetString("ToolStatusCleared", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tool status description.
        /// </summary>
        public static string ToolStatusDescription {
            get {
                return ResourceManager.GetString("ToolStatusDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tool status report title.
        /// </summary>
        public static string ToolStatusReportTitle {
            get {
                return ResourceManager.GetString("ToolStatusReportTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tool status set.
        /// </summary>
        public static string ToolStatusSet {
            get {
                return ResourceManager.GetString("ToolStatusSet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tool usage.
        /// </summary>
        public static string ToolUsage {
            get {
                return ResourceManager.GetString("ToolUsage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tool usage description.
        /// </summary>
        public static string ToolUsageDescription {
            get {
                return ResourceManager.GetString("ToolUsageDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tool usage report title.
        /// </summary>
        public static string ToolUsageReportTitle {
            get {
                return ResourceManager.GetString("ToolUsageReportTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tools.
        /// </summary>
        public static string Tools {
            get {
                return ResourceManager.GetString("Tools", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tools issued.
        /// </summary>
        public static string ToolsIssued {
            get {
                return ResourceManager.GetString("ToolsIssued", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tools issued description.
        /// </summary>
        public static string ToolsIssuedDescription {
            get {
                return ResourceManager.GetString("ToolsIssuedDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tools issued report.
        /// </summary>
        public static string ToolsIssuedReport {
            get {
                return ResourceManager.GetString("ToolsIssuedReport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tools tab export title.
        /// </summary>
        public static string ToolsTabExportTitle {
            get {
                return ResourceManager.GetString("ToolsTabExportTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Trainer aborted.
        /// </summary>
        public static string TrainerAborted {
            get {
                return ResourceManager.GetString("TrainerAborted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Trainer comm error.
        /// </summary>
        public static string TrainerCommError {
            get {
                return ResourceManager.GetString("TrainerCommError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Trainer foam file failure.
        /// </summary>
        public static string TrainerFoamFileFailure {
            get {
                return ResourceManager.GetString("TrainerFoamFileFailure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Trainer lock failure.
        /// </summary>
        public static string TrainerLockFailure {
            get {
                return ResourceManager.GetString("TrainerLockFailure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Trainer sil tune error.
        /// </summary>
        public static string TrainerSilTuneError {
            get {
                return ResourceManager.GetString("TrainerSilTuneError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unexpected tool data.
        /// </summary>
        public static string UnexpectedToolData {
            get {
                return ResourceManager.GetString("UnexpectedToolData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unexpectedly locked.
        /// </summary>
        public static string UnexpectedlyLocked {
            get {
                return ResourceManager.GetString("UnexpectedlyLocked", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unexpectedly unlocked.
        /// </summary>
        public static string UnexpectedlyUnlocked {
            get {
                return ResourceManager.GetString("UnexpectedlyUnlocked", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unhandled error.
        /// </summary>
        public static string UnhandledError {
            get {
                return ResourceManager.GetString("UnhandledError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Universal card reader configurator failed.
        /// </summary>
        public static string UniversalCardReaderConfiguratorFailed {
            get {
                return ResourceManager.GetString("UniversalCardReaderConfiguratorFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unknown error.
        /// </summary>
        public static string UnknownError {
            get {
                return ResourceManager.GetString("UnknownError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unknown response.
        /// </summary>
        public static string UnknownResponse {
            get {
                return ResourceManager.GetString("UnknownResponse", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unsupported authentication type.
        /// </summary>
        public static string UnsupportedAuthenticationType {
            get {
                return ResourceManager.GetString("UnsupportedAuthenticationType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Update version.
        /// </summary>
        public static string UpdateVersion {
            get {
                return ResourceManager.GetString("UpdateVersion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Updating.
        /// </summary>
        public static string Updating {
            get {
                return ResourceManager.GetString("Updating", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Updating box.
        /// </summary>
        public static string UpdatingBox {
            get {
                return ResourceManager.GetString("UpdatingBox", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Updating employee.
        /// </summary>
        public static string UpdatingEmployee {
            get {
                return ResourceManager.GetString("UpdatingEmployee", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Updating group.
        /// </summary>
        public static string UpdatingGroup {
            get {
                return ResourceManager.GetString("UpdatingGroup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Updating history.
        /// </summary>
        public static string UpdatingHistory {
            get {
                return ResourceManager.GetString("UpdatingHistory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Updating preferences.
        /// </summary>
        public static string UpdatingPreferences {
            get {
                return ResourceManager.GetString("UpdatingPreferences", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Updating work location.
        /// </summary>
        public static string UpdatingWorkLocation {
            get {
                return ResourceManager.GetString("UpdatingWorkLocation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Uploading foam file.
        /// </summary>
        public static string UploadingFoamFile {
            get {
                return ResourceManager.GetString("UploadingFoamFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to User authentication.
        /// </summary>
        public static string UserAuthentication {
            get {
                return ResourceManager.GetString("UserAuthentication", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to User defined field titles.
        /// </summary>
        public static string UserDefinedFieldTitles {
            get {
                return ResourceManager.GetString("UserDefinedFieldTitles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to User name not current windows user.
        /// </summary>
        public static string UserNameNotCurrentWindowsUser {
            get {
                return ResourceManager.GetString("UserNameNotCurrentWindowsUser", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to User name required.
        /// </summary>
        public static string UserNameRequired {
            get {
                return ResourceManager.GetString("UserNameRequired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to User restart required.
        /// </summary>
        public static string UserRestartRequired {
            get {
                return ResourceManager.GetString("UserRestartRequired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Value cannot be blank.
        /// </summary>
        public static string ValueCannotBeBlank {
            get {
                return ResourceManager.GetString("ValueCannotBeBlank", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Value must be unique.
        /// </summary>
        public static string ValueMustBeUnique {
            get {
                return ResourceManager.GetString("ValueMustBeUnique", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Verification required.
        /// </summary>
        public static string VerificationRequired {
            get {
                return ResourceManager.GetString("VerificationRequired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Wait for config process.
        /// </summary>
        public static string WaitForConfigProcess {
            get {
                return ResourceManager.GetString("WaitForConfigProcess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Wait for last scan.
        /// </summary>
        public static string WaitForLastScan {
            get {
                return ResourceManager.GetString("WaitForLastScan", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Waiting for user scan data.
        /// </summary>
        public static string WaitingForUserScanData {
            get {
                return ResourceManager.GetString("WaitingForUserScanData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Warning.
        /// </summary>
        public static string Warning {
            get {
                return ResourceManager.GetString("Warning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Which foam.
        /// </summary>
        public static string WhichFoam {
            get {
                return ResourceManager.GetString("WhichFoam", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Windows explorer failed.
        /// </summary>
        public static string WindowsExplorerFailed {
            get {
                return ResourceManager.GetString("WindowsExplorerFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Work location.
        /// </summary>
        public static string WorkLocation {
            get {
                return ResourceManager.GetString("WorkLocation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Work location missing.
        /// </summary>
        public static string WorkLocationMissing {
            get {
                return ResourceManager.GetString("WorkLocationMissing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Work order.
        /// </summary>
        public static string WorkOrder {
            get {
                return ResourceManager.GetString("WorkOrder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Wrong drawer.
        /// </summary>
        public static string WrongDrawer {
            get {
                return ResourceManager.GetString("WrongDrawer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Wrong tool image failed.
        /// </summary>
        public static string WrongToolImageFailed {
            get {
                return ResourceManager.GetString("WrongToolImageFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Zone delete are you sure.
        /// </summary>
        public static string ZoneDeleteAreYouSure {
            get {
                return ResourceManager.GetString("ZoneDeleteAreYouSure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Zones.
        /// </summary>
        public static string Zones {
            get {
                return ResourceManager.GetString("Zones", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Zones save changes.
        /// </summary>
        public static string ZonesSaveChanges {
            get {
                return ResourceManager.GetString("ZonesSaveChanges", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Of.
        /// </summary>
        public static string of {
            get {
                return ResourceManager.GetString("of", resourceCulture);
            }
        }
    }
}
