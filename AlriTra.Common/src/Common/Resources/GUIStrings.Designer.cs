namespace Common.Resources {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    public partial class GUIStrings {
        
        public static string CameraTimeout {
            get {
                return ResourceManager.GetString("CameraTimeout", resourceCulture);
            }
        }
        
        public static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        public static string CannotLoadAuditImage {
            get {
                return ResourceManager.GetString("CannotLoadAuditImage", resourceCulture);
            }
        }
        
        public static string CannotRemoveAllSuperusers {
            get {
                return ResourceManager.GetString("CannotRemoveAllSuperusers", resourceCulture);
            }
        }
        
        public static string CantChangeUserName {
            get {
                return ResourceManager.GetString("CantChangeUserName", resourceCulture);
            }
        }
        
        public static string CantDeleteYourself {
            get {
                return ResourceManager.GetString("CantDeleteYourself", resourceCulture);
            }
        }
        
        public static string CapturingFace {
            get {
                return ResourceManager.GetString("CapturingFace", resourceCulture);
            }
        }
        
        public static string Carrier {
            get {
                return ResourceManager.GetString("Carrier", resourceCulture);
            }
        }
        
        public static string CellPhone {
            get {
                return ResourceManager.GetString("CellPhone", resourceCulture);
            }
        }
        
        public static string CellphoneAndCarrierRequired {
            get {
                return ResourceManager.GetString("CellphoneAndCarrierRequired", resourceCulture);
            }
        }
        
        public static string CertificateFailure {
            get {
                return ResourceManager.GetString("CertificateFailure", resourceCulture);
            }
        }
        
        public static string Change {
            get {
                return ResourceManager.GetString("Change", resourceCulture);
            }
        }
        
        public static string ChangeDeviceServiceAccessCode {
            get {
                return ResourceManager.GetString("ChangeDeviceServiceAccessCode", resourceCulture);
            }
        }
        
        public static string ChangeExistingValuesTo {
            get {
                return ResourceManager.GetString("ChangeExistingValuesTo", resourceCulture);
            }
        }
        
        public static string ChangePasswordPrompt {
            get {
                return ResourceManager.GetString("ChangePasswordPrompt", resourceCulture);
            }
        }
        
        public static string ChangesImplementedAfterPowerCycle {
            get {
                return ResourceManager.GetString("ChangesImplementedAfterPowerCycle", resourceCulture);
            }
        }
        
        public static string ChargeLevel {
            get {
                return ResourceManager.GetString("ChargeLevel", resourceCulture);
            }
        }
        
        public static string Charger {
            get {
                return ResourceManager.GetString("Charger", resourceCulture);
            }
        }
        
        public static string ChargerCommunicationFailed {
            get {
                return ResourceManager.GetString("ChargerCommunicationFailed", resourceCulture);
            }
        }
        
        public static string ChargerHardwareFailedToInitialize {
            get {
                return ResourceManager.GetString("ChargerHardwareFailedToInitialize", resourceCulture);
            }
        }
        
        public static string ChargerInitializeTimeout {
            get {
                return ResourceManager.GetString("ChargerInitializeTimeout", resourceCulture);
            }
        }
        
        public static string Charging {
            get {
                return ResourceManager.GetString("Charging", resourceCulture);
            }
        }
        
        public static string CheckForOpenDrawer {
            get {
                return ResourceManager.GetString("CheckForOpenDrawer", resourceCulture);
            }
        }
        
        public static string CheckoutInfo {
            get {
                return ResourceManager.GetString("CheckoutInfo", resourceCulture);
            }
        }
        
        public static string Child {
            get {
                return ResourceManager.GetString("Child", resourceCulture);
            }
        }
        
        public static string ChildLocation {
            get {
                return ResourceManager.GetString("ChildLocation", resourceCulture);
            }
        }
        
        public static string ChildLocationHeader {
            get {
                return ResourceManager.GetString("ChildLocationHeader", resourceCulture);
            }
        }
        
        public static string ChildLocations {
            get {
                return ResourceManager.GetString("ChildLocations", resourceCulture);
            }
        }
        
        public static string Clear {
            get {
                return ResourceManager.GetString("Clear", resourceCulture);
            }
        }
        
        public static string ClearChanges {
            get {
                return ResourceManager.GetString("ClearChanges", resourceCulture);
            }
        }
        
        public static string ClearFilter {
            get {
                return ResourceManager.GetString("ClearFilter", resourceCulture);
            }
        }
        
        public static string ClearImage {
            get {
                return ResourceManager.GetString("ClearImage", resourceCulture);
            }
        }
        
        public static string CloseAllDrawers {
            get {
                return ResourceManager.GetString("CloseAllDrawers", resourceCulture);
            }
        }
        
        public static string CloseBiometricEnrollmentWindow {
            get {
                return ResourceManager.GetString("CloseBiometricEnrollmentWindow", resourceCulture);
            }
        }
        
        public static string CLR {
            get {
                return ResourceManager.GetString("CLR", resourceCulture);
            }
        }
        
        public static string ColorTag {
            get {
                return ResourceManager.GetString("ColorTag", resourceCulture);
            }
        }
        
        public static string ColorTagsTrained {
            get {
                return ResourceManager.GetString("ColorTagsTrained", resourceCulture);
            }
        }
        
        public static string ColumnHeaderDuplicateFound {
            get {
                return ResourceManager.GetString("ColumnHeaderDuplicateFound", resourceCulture);
            }
        }
        
        public static string ColumnHeaderMissingRequired {
            get {
                return ResourceManager.GetString("ColumnHeaderMissingRequired", resourceCulture);
            }
        }
        
        public static string ColumnHeaderNoValidFound {
            get {
                return ResourceManager.GetString("ColumnHeaderNoValidFound", resourceCulture);
            }
        }
        
        public static string CommandPrompt {
            get {
                return ResourceManager.GetString("CommandPrompt", resourceCulture);
            }
        }
        
        public static string CommonName {
            get {
                return ResourceManager.GetString("CommonName", resourceCulture);
            }
        }
        
        public static string CommunicationFailure {
            get {
                return ResourceManager.GetString("CommunicationFailure", resourceCulture);
            }
        }
        
        public static string Complete {
            get {
                return ResourceManager.GetString("Complete", resourceCulture);
            }
        }
        
        public static string CompleteDrawerOpens {
            get {
                return ResourceManager.GetString("CompleteDrawerOpens", resourceCulture);
            }
        }
        
        public static string CompletelyCloseDrawer {
            get {
                return ResourceManager.GetString("CompletelyCloseDrawer", resourceCulture);
            }
        }
        
        public static string CompletelyOpenDrawer {
            get {
                return ResourceManager.GetString("CompletelyOpenDrawer", resourceCulture);
            }
        }
        
        public static string CompleteTraining {
            get {
                return ResourceManager.GetString("CompleteTraining", resourceCulture);
            }
        }
        
        public static string CompleteTrainingDescription {
            get {
                return ResourceManager.GetString("CompleteTrainingDescription", resourceCulture);
            }
        }
        
        public static string ComputerName {
            get {
                return ResourceManager.GetString("ComputerName", resourceCulture);
            }
        }
        
        public static string ConfigBadDrawerArray {
            get {
                return ResourceManager.GetString("ConfigBadDrawerArray", resourceCulture);
            }
        }
        
        public static string ConfigCamera {
            get {
                return ResourceManager.GetString("ConfigCamera", resourceCulture);
            }
        }
        
        public static string ConfigComplete {
            get {
                return ResourceManager.GetString("ConfigComplete", resourceCulture);
            }
        }
        
        public static string ConfigDone {
            get {
                return ResourceManager.GetString("ConfigDone", resourceCulture);
            }
        }
        
        public static string ConfigFail {
            get {
                return ResourceManager.GetString("ConfigFail", resourceCulture);
            }
        }
        
        public static string ConfigPrep {
            get {
                return ResourceManager.GetString("ConfigPrep", resourceCulture);
            }
        }
        
        public static string ConfigRestore {
            get {
                return ResourceManager.GetString("ConfigRestore", resourceCulture);
            }
        }
        
        public static string ConfigSendConfig {
            get {
                return ResourceManager.GetString("ConfigSendConfig", resourceCulture);
            }
        }
        
        public static string ConfigSendID {
            get {
                return ResourceManager.GetString("ConfigSendID", resourceCulture);
            }
        }
        
        public static string ConfigSendSerialNumber {
            get {
                return ResourceManager.GetString("ConfigSendSerialNumber", resourceCulture);
            }
        }
        
        public static string ConfigStart {
            get {
                return ResourceManager.GetString("ConfigStart", resourceCulture);
            }
        }
        
        public static string ConfigTurnOff {
            get {
                return ResourceManager.GetString("ConfigTurnOff", resourceCulture);
            }
        }
        
        public static string ConfigTurnOn {
            get {
                return ResourceManager.GetString("ConfigTurnOn", resourceCulture);
            }
        }
        
        public static string ConfigurationRequired {
            get {
                return ResourceManager.GetString("ConfigurationRequired", resourceCulture);
            }
        }
        
        public static string ConfigureDomains {
            get {
                return ResourceManager.GetString("ConfigureDomains", resourceCulture);
            }
        }
        
        public static string ConfigureGlobalIssuedTools {
            get {
                return ResourceManager.GetString("ConfigureGlobalIssuedTools", resourceCulture);
            }
        }
        
        public static string Confirm {
            get {
                return ResourceManager.GetString("Confirm", resourceCulture);
            }
        }
        
        public static string ConfirmCheckIn {
            get {
                return ResourceManager.GetString("ConfirmCheckIn", resourceCulture);
            }
        }
        
        public static string ConfirmDeclineAbbr {
            get {
                return ResourceManager.GetString("ConfirmDeclineAbbr", resourceCulture);
            }
        }
        
        public static string ConfirmDefaultEmployeeAdminPassword {
            get {
                return ResourceManager.GetString("ConfirmDefaultEmployeeAdminPassword", resourceCulture);
            }
        }
        
        public static string ConfirmNewFoam {
            get {
                return ResourceManager.GetString("ConfirmNewFoam", resourceCulture);
            }
        }
        
        public static string ConfirmOtherUserTools {
            get {
                return ResourceManager.GetString("ConfirmOtherUserTools", resourceCulture);
            }
        }
        
        public static string ConfirmPassword {
            get {
                return ResourceManager.GetString("ConfirmPassword", resourceCulture);
            }
        }
        
        public static string ConfirmSystemUpdate {
            get {
                return ResourceManager.GetString("ConfirmSystemUpdate", resourceCulture);
            }
        }
        
        public static string ConfirmUniquePocket {
            get {
                return ResourceManager.GetString("ConfirmUniquePocket", resourceCulture);
            }
        }
        
        public static string ConflictingTool {
            get {
                return ResourceManager.GetString("ConflictingTool", resourceCulture);
            }
        }
        
        public static string Connect {
            get {
                return ResourceManager.GetString("Connect", resourceCulture);
            }
        }
        
        public static string Connected {
            get {
                return ResourceManager.GetString("Connected", resourceCulture);
            }
        }
        
        public static string ConnectingToServiceAtcUserStatus {
            get {
                return ResourceManager.GetString("ConnectingToServiceAtcUserStatus", resourceCulture);
            }
        }
        
        public static string ConnectingToServiceBadgeStatus {
            get {
                return ResourceManager.GetString("ConnectingToServiceBadgeStatus", resourceCulture);
            }
        }
        
        public static string ConnectingToServiceCertificateErrorStatus {
            get {
                return ResourceManager.GetString("ConnectingToServiceCertificateErrorStatus", resourceCulture);
            }
        }
        
        public static string ConnectingToServiceDNSErrorStatus {
            get {
                return ResourceManager.GetString("ConnectingToServiceDNSErrorStatus", resourceCulture);
            }
        }
        
        public static string ConnectingToServiceMessageSecurityErrorStatus {
            get {
                return ResourceManager.GetString("ConnectingToServiceMessageSecurityErrorStatus", resourceCulture);
            }
        }
        
        public static string ConnectingToServiceMessageSecurityErrorSuggestedFix {
            get {
                return ResourceManager.GetString("ConnectingToServiceMessageSecurityErrorSuggestedFix", resourceCulture);
            }
        }
        
        public static string ConnectingToServiceReceivedInfoStatus {
            get {
                return ResourceManager.GetString("ConnectingToServiceReceivedInfoStatus", resourceCulture);
            }
        }
        
        public static string ConnectingToServiceRefusedErrorStatus {
            get {
                return ResourceManager.GetString("ConnectingToServiceRefusedErrorStatus", resourceCulture);
            }
        }
        
        public static string ConnectingToServiceRefusedErrorSuggestedFix {
            get {
                return ResourceManager.GetString("ConnectingToServiceRefusedErrorSuggestedFix", resourceCulture);
            }
        }
        
        public static string ConnectingToServiceSavedInfoStatus {
            get {
                return ResourceManager.GetString("ConnectingToServiceSavedInfoStatus", resourceCulture);
            }
        }
        
        public static string ConnectingToServiceTimeoutStatus {
            get {
                return ResourceManager.GetString("ConnectingToServiceTimeoutStatus", resourceCulture);
            }
        }
        
        public static string ConnectingToServiceUnknownEndpointNotFoundException {
            get {
                return ResourceManager.GetString("ConnectingToServiceUnknownEndpointNotFoundException", resourceCulture);
            }
        }
        
        public static string ConnectingToServiceUnknownSocketException {
            get {
                return ResourceManager.GetString("ConnectingToServiceUnknownSocketException", resourceCulture);
            }
        }
        
        public static string ConnectTimeOut {
            get {
                return ResourceManager.GetString("ConnectTimeOut", resourceCulture);
            }
        }
        
        public static string ConnectToServiceMsgSecurityException {
            get {
                return ResourceManager.GetString("ConnectToServiceMsgSecurityException", resourceCulture);
            }
        }
        
        public static string ContactServiceRep {
            get {
                return ResourceManager.GetString("ContactServiceRep", resourceCulture);
            }
        }
        
        public static string ControlPanel {
            get {
                return ResourceManager.GetString("ControlPanel", resourceCulture);
            }
        }
        
        public static string Copy {
            get {
                return ResourceManager.GetString("Copy", resourceCulture);
            }
        }
        
        public static string CopyCreate {
            get {
                return ResourceManager.GetString("CopyCreate", resourceCulture);
            }
        }
        
        public static string CopyToNewGroup {
            get {
                return ResourceManager.GetString("CopyToNewGroup", resourceCulture);
            }
        }
        
        public static string CopyToNewProfile {
            get {
                return ResourceManager.GetString("CopyToNewProfile", resourceCulture);
            }
        }
        
        public static string CorrectErrors {
            get {
                return ResourceManager.GetString("CorrectErrors", resourceCulture);
            }
        }
        
        public static string CouldNotFindDatabase {
            get {
                return ResourceManager.GetString("CouldNotFindDatabase", resourceCulture);
            }
        }
        
        public static string CouldNotFindDatabaseServer {
            get {
                return ResourceManager.GetString("CouldNotFindDatabaseServer", resourceCulture);
            }
        }
        
        public static string CouldNotFindHoleLocations {
            get {
                return ResourceManager.GetString("CouldNotFindHoleLocations", resourceCulture);
            }
        }
        
        public static string CouldNotLogIntoDatabase {
            get {
                return ResourceManager.GetString("CouldNotLogIntoDatabase", resourceCulture);
            }
        }
        
        public static string CouldNotOpenFile {
            get {
                return ResourceManager.GetString("CouldNotOpenFile", resourceCulture);
            }
        }
        
        public static string CouldNotVerifyDatabase {
            get {
                return ResourceManager.GetString("CouldNotVerifyDatabase", resourceCulture);
            }
        }
        
        public static string Create {
            get {
                return ResourceManager.GetString("Create", resourceCulture);
            }
        }
        
        public static string CreateAlias {
            get {
                return ResourceManager.GetString("CreateAlias", resourceCulture);
            }
        }
        
        public static string CreateAliasAreYouSure {
            get {
                return ResourceManager.GetString("CreateAliasAreYouSure", resourceCulture);
            }
        }
        
        public static string CreateCustomReport {
            get {
                return ResourceManager.GetString("CreateCustomReport", resourceCulture);
            }
        }
        
        public static string CreateNewBlankProfile {
            get {
                return ResourceManager.GetString("CreateNewBlankProfile", resourceCulture);
            }
        }
        
        public static string CreatingNewEntry {
            get {
                return ResourceManager.GetString("CreatingNewEntry", resourceCulture);
            }
        }
        
        public static string CurrentlyModifying {
            get {
                return ResourceManager.GetString("CurrentlyModifying", resourceCulture);
            }
        }
        
        public static string CurrentSession {
            get {
                return ResourceManager.GetString("CurrentSession", resourceCulture);
            }
        }
        
        public static string CurrentState {
            get {
                return ResourceManager.GetString("CurrentState", resourceCulture);
            }
        }
        
        public static string CurrentVersion {
            get {
                return ResourceManager.GetString("CurrentVersion", resourceCulture);
            }
        }
        
        public static string CurrentWindowsUser {
            get {
                return ResourceManager.GetString("CurrentWindowsUser", resourceCulture);
            }
        }
        
        public static string Custom {
            get {
                return ResourceManager.GetString("Custom", resourceCulture);
            }
        }
        
        public static string CustomReport {
            get {
                return ResourceManager.GetString("CustomReport", resourceCulture);
            }
        }
        
        public static string CustomReportDeleteWarning {
            get {
                return ResourceManager.GetString("CustomReportDeleteWarning", resourceCulture);
            }
        }
        
        public static string CustomReportDescription {
            get {
                return ResourceManager.GetString("CustomReportDescription", resourceCulture);
            }
        }
        
        public static string CustomReportDesignerCannotUseDatabase {
            get {
                return ResourceManager.GetString("CustomReportDesignerCannotUseDatabase", resourceCulture);
            }
        }
        
        public static string CustomStatusWarning {
            get {
                return ResourceManager.GetString("CustomStatusWarning", resourceCulture);
            }
        }
        
        public static string Dashboard {
            get {
                return ResourceManager.GetString("Dashboard", resourceCulture);
            }
        }
        
        public static string Data {
            get {
                return ResourceManager.GetString("Data", resourceCulture);
            }
        }
        
        public static string DatabaseConnectionError {
            get {
                return ResourceManager.GetString("DatabaseConnectionError", resourceCulture);
            }
        }
        
        public static string DatabaseFailure {
            get {
                return ResourceManager.GetString("DatabaseFailure", resourceCulture);
            }
        }
        
        public static string DatabasePassword {
            get {
                return ResourceManager.GetString("DatabasePassword", resourceCulture);
            }
        }
        
        public static string DatabasePermissionError {
            get {
                return ResourceManager.GetString("DatabasePermissionError", resourceCulture);
            }
        }
        
        public static string DatabaseServer {
            get {
                return ResourceManager.GetString("DatabaseServer", resourceCulture);
            }
        }
        
        public static string DatabaseServerNotFound {
            get {
                return ResourceManager.GetString("DatabaseServerNotFound", resourceCulture);
            }
        }
        
        public static string DatabaseUser {
            get {
                return ResourceManager.GetString("DatabaseUser", resourceCulture);
            }
        }
        
        public static string Date {
            get {
                return ResourceManager.GetString("Date", resourceCulture);
            }
        }
        
        public static string DateIssued {
            get {
                return ResourceManager.GetString("DateIssued", resourceCulture);
            }
        }
        
        public static string DateRangeSelect {
            get {
                return ResourceManager.GetString("DateRangeSelect", resourceCulture);
            }
        }
        
        public static string DateTime {
            get {
                return ResourceManager.GetString("DateTime", resourceCulture);
            }
        }
        
        public static string DateTimeSettingsButton {
            get {
                return ResourceManager.GetString("DateTimeSettingsButton", resourceCulture);
            }
        }
        
        public static string DateTimeSettingsFailed {
            get {
                return ResourceManager.GetString("DateTimeSettingsFailed", resourceCulture);
            }
        }
        
        public static string Days {
            get {
                return ResourceManager.GetString("Days", resourceCulture);
            }
        }
        
        public static string Deactivate {
            get {
                return ResourceManager.GetString("Deactivate", resourceCulture);
            }
        }
        
        public static string DeactivateBox {
            get {
                return ResourceManager.GetString("DeactivateBox", resourceCulture);
            }
        }
        
        public static string DeactivateBoxPrompt {
            get {
                return ResourceManager.GetString("DeactivateBoxPrompt", resourceCulture);
            }
        }
        
        public static string DeactivateChildLocation {
            get {
                return ResourceManager.GetString("DeactivateChildLocation", resourceCulture);
            }
        }
        
        public static string DeactivatedEmployee {
            get {
                return ResourceManager.GetString("DeactivatedEmployee", resourceCulture);
            }
        }
        
        public static string DeactivatedGroupExists {
            get {
                return ResourceManager.GetString("DeactivatedGroupExists", resourceCulture);
            }
        }
        
        public static string DeactivatedLocationExists {
            get {
                return ResourceManager.GetString("DeactivatedLocationExists", resourceCulture);
            }
        }
        
        public static string DeactivatedToolNoSave {
            get {
                return ResourceManager.GetString("DeactivatedToolNoSave", resourceCulture);
            }
        }
        
        public static string DeactivateEmployeePrompt {
            get {
                return ResourceManager.GetString("DeactivateEmployeePrompt", resourceCulture);
            }
        }
        
        public static string DeactivateGroup {
            get {
                return ResourceManager.GetString("DeactivateGroup", resourceCulture);
            }
        }
        
        public static string DeactivateGroupPrompt {
            get {
                return ResourceManager.GetString("DeactivateGroupPrompt", resourceCulture);
            }
        }
        
        public static string DeactivateInventoryWarning {
            get {
                return ResourceManager.GetString("DeactivateInventoryWarning", resourceCulture);
            }
        }
        
        public static string DeactivateLocation {
            get {
                return ResourceManager.GetString("DeactivateLocation", resourceCulture);
            }
        }
        
        public static string DeactivateParentLocation {
            get {
                return ResourceManager.GetString("DeactivateParentLocation", resourceCulture);
            }
        }
        
        public static string DeactivateUser {
            get {
                return ResourceManager.GetString("DeactivateUser", resourceCulture);
            }
        }
        
        public static string Decline {
            get {
                return ResourceManager.GetString("Decline", resourceCulture);
            }
        }
        
        public static string Default {
            get {
                return ResourceManager.GetString("Default", resourceCulture);
            }
        }
        
        public static string DefaultAlreadyAssociated {
            get {
                return ResourceManager.GetString("DefaultAlreadyAssociated", resourceCulture);
            }
        }
        
        public static string DefaultEmployeeAdminPassword {
            get {
                return ResourceManager.GetString("DefaultEmployeeAdminPassword", resourceCulture);
            }
        }
        
        public static string DefaultName {
            get {
                return ResourceManager.GetString("DefaultName", resourceCulture);
            }
        }
        
        public static string DefaultPartNumber {
            get {
                return ResourceManager.GetString("DefaultPartNumber", resourceCulture);
            }
        }
        
        public static string DefaultPartNumberRequired {
            get {
                return ResourceManager.GetString("DefaultPartNumberRequired", resourceCulture);
            }
        }
        
        public static string DefaultPartNumberToolName {
            get {
                return ResourceManager.GetString("DefaultPartNumberToolName", resourceCulture);
            }
        }
        
        public static string DefineSystem {
            get {
                return ResourceManager.GetString("DefineSystem", resourceCulture);
            }
        }
        
        public static string Delete {
            get {
                return ResourceManager.GetString("Delete", resourceCulture);
            }
        }
        
        public static string DeleteAbsentDescription {
            get {
                return ResourceManager.GetString("DeleteAbsentDescription", resourceCulture);
            }
        }
        
        public static string DeleteAbsentSignatures {
            get {
                return ResourceManager.GetString("DeleteAbsentSignatures", resourceCulture);
            }
        }
        
        public static string DeleteAlias {
            get {
                return ResourceManager.GetString("DeleteAlias", resourceCulture);
            }
        }
        
        public static string DeleteAliasAreYouSure {
            get {
                return ResourceManager.GetString("DeleteAliasAreYouSure", resourceCulture);
            }
        }
        
        public static string DeleteAreYouSure {
            get {
                return ResourceManager.GetString("DeleteAreYouSure", resourceCulture);
            }
        }
        
        public static string DeleteLastPartNumberFromAliasWarning {
            get {
                return ResourceManager.GetString("DeleteLastPartNumberFromAliasWarning", resourceCulture);
            }
        }
        
        public static string DeleteTag {
            get {
                return ResourceManager.GetString("DeleteTag", resourceCulture);
            }
        }
        
        public static string DeleteTimeoutError {
            get {
                return ResourceManager.GetString("DeleteTimeoutError", resourceCulture);
            }
        }
        
        public static string Description {
            get {
                return ResourceManager.GetString("Description", resourceCulture);
            }
        }
        
        public static string DesignerTitle {
            get {
                return ResourceManager.GetString("DesignerTitle", resourceCulture);
            }
        }
        
        public static string Destination {
            get {
                return ResourceManager.GetString("Destination", resourceCulture);
            }
        }
        
        public static string DestinationSelect {
            get {
                return ResourceManager.GetString("DestinationSelect", resourceCulture);
            }
        }
        
        public static string Detection {
            get {
                return ResourceManager.GetString("Detection", resourceCulture);
            }
        }
        
        public static string DetectionMethod {
            get {
                return ResourceManager.GetString("DetectionMethod", resourceCulture);
            }
        }
        
        public static string DetectionStatus {
            get {
                return ResourceManager.GetString("DetectionStatus", resourceCulture);
            }
        }
        
        public static string DetectionTypeCameraSystem {
            get {
                return ResourceManager.GetString("DetectionTypeCameraSystem", resourceCulture);
            }
        }
        
        public static string DetectionTypeRfidSystem {
            get {
                return ResourceManager.GetString("DetectionTypeRfidSystem", resourceCulture);
            }
        }
        
        public static string Device {
            get {
                return ResourceManager.GetString("Device", resourceCulture);
            }
        }
        
        public static string DeviceAccess {
            get {
                return ResourceManager.GetString("DeviceAccess", resourceCulture);
            }
        }
        
        public static string DeviceAccessDescription {
            get {
                return ResourceManager.GetString("DeviceAccessDescription", resourceCulture);
            }
        }
        
        public static string DeviceAccessTitle {
            get {
                return ResourceManager.GetString("DeviceAccessTitle", resourceCulture);
            }
        }
        
        public static string DeviceBanner {
            get {
                return ResourceManager.GetString("DeviceBanner", resourceCulture);
            }
        }
        
        public static string DeviceConfigInherit {
            get {
                return ResourceManager.GetString("DeviceConfigInherit", resourceCulture);
            }
        }
        
        public static string DeviceHardware {
            get {
                return ResourceManager.GetString("DeviceHardware", resourceCulture);
            }
        }
        
        public static string DeviceHardwareTypes_Emulator {
            get {
                return ResourceManager.GetString("DeviceHardwareTypes_Emulator", resourceCulture);
            }
        }
        
        public static string DeviceHardwareTypes_Locker {
            get {
                return ResourceManager.GetString("DeviceHardwareTypes_Locker", resourceCulture);
            }
        }
        
        public static string DeviceHardwareTypes_RfidToolbox {
            get {
                return ResourceManager.GetString("DeviceHardwareTypes_RfidToolbox", resourceCulture);
            }
        }
        
        public static string DeviceHardwareTypes_Toolbox {
            get {
                return ResourceManager.GetString("DeviceHardwareTypes_Toolbox", resourceCulture);
            }
        }
        
        public static string DeviceIncludeLogs {
            get {
                return ResourceManager.GetString("DeviceIncludeLogs", resourceCulture);
            }
        }
        
        public static string DeviceInfoTabHeader {
            get {
                return ResourceManager.GetString("DeviceInfoTabHeader", resourceCulture);
            }
        }
        
        public static string DeviceInvalid {
            get {
                return ResourceManager.GetString("DeviceInvalid", resourceCulture);
            }
        }
        
        public static string DeviceMustBeOnlineError {
            get {
                return ResourceManager.GetString("DeviceMustBeOnlineError", resourceCulture);
            }
        }
        
        public static string DeviceName {
            get {
                return ResourceManager.GetString("DeviceName", resourceCulture);
            }
        }
        
        public static string Devices {
            get {
                return ResourceManager.GetString("Devices", resourceCulture);
            }
        }
        
        public static string DevicesActive {
            get {
                return ResourceManager.GetString("DevicesActive", resourceCulture);
            }
        }
        
        public static string DeviceSelect {
            get {
                return ResourceManager.GetString("DeviceSelect", resourceCulture);
            }
        }
        
        public static string DeviceSelectValidError {
            get {
                return ResourceManager.GetString("DeviceSelectValidError", resourceCulture);
            }
        }
        
        public static string DeviceServiceAccessCode {
            get {
                return ResourceManager.GetString("DeviceServiceAccessCode", resourceCulture);
            }
        }
        
        public static string DeviceServiceAccessCodeInteger {
            get {
                return ResourceManager.GetString("DeviceServiceAccessCodeInteger", resourceCulture);
            }
        }
        
        public static string DevicesOffline {
            get {
                return ResourceManager.GetString("DevicesOffline", resourceCulture);
            }
        }
        
        public static string DevicesOnline {
            get {
                return ResourceManager.GetString("DevicesOnline", resourceCulture);
            }
        }
        
        public static string DevicesRemainOffline {
            get {
                return ResourceManager.GetString("DevicesRemainOffline", resourceCulture);
            }
        }
        
        public static string DevicesRemovedFromLocationWithIssuedTools {
            get {
                return ResourceManager.GetString("DevicesRemovedFromLocationWithIssuedTools", resourceCulture);
            }
        }
        
        public static string DeviceStatuses {
            get {
                return ResourceManager.GetString("DeviceStatuses", resourceCulture);
            }
        }
        
        public static string DewarpCameras {
            get {
                return ResourceManager.GetString("DewarpCameras", resourceCulture);
            }
        }
        
        public static string Diagnostics {
            get {
                return ResourceManager.GetString("Diagnostics", resourceCulture);
            }
        }
        
        public static string DiagnosticsTagNotFound {
            get {
                return ResourceManager.GetString("DiagnosticsTagNotFound", resourceCulture);
            }
        }
        
        public static string DiagnosticTagFound {
            get {
                return ResourceManager.GetString("DiagnosticTagFound", resourceCulture);
            }
        }
        
        public static string Disabled {
            get {
                return ResourceManager.GetString("Disabled", resourceCulture);
            }
        }
        
        public static string DisableKeyboardRemapping {
            get {
                return ResourceManager.GetString("DisableKeyboardRemapping", resourceCulture);
            }
        }
        
        public static string Discharging {
            get {
                return ResourceManager.GetString("Discharging", resourceCulture);
            }
        }
        
        public static string Disconnected {
            get {
                return ResourceManager.GetString("Disconnected", resourceCulture);
            }
        }
        
        public static string DiskWriteCacheConfigure {
            get {
                return ResourceManager.GetString("DiskWriteCacheConfigure", resourceCulture);
            }
        }
        
        public static string DisplaysAs {
            get {
                return ResourceManager.GetString("DisplaysAs", resourceCulture);
            }
        }
        
        public static string DomainBased {
            get {
                return ResourceManager.GetString("DomainBased", resourceCulture);
            }
        }
        
        public static string DomainMatchFailed {
            get {
                return ResourceManager.GetString("DomainMatchFailed", resourceCulture);
            }
        }
        
        public static string DomainRemoved {
            get {
                return ResourceManager.GetString("DomainRemoved", resourceCulture);
            }
        }
        
        public static string DomainsRequired {
            get {
                return ResourceManager.GetString("DomainsRequired", resourceCulture);
            }
        }
        
        public static string DomainToAtcAuthentication {
            get {
                return ResourceManager.GetString("DomainToAtcAuthentication", resourceCulture);
            }
        }
        
        public static string DoneWithEdits {
            get {
                return ResourceManager.GetString("DoneWithEdits", resourceCulture);
            }
        }
        
        public static string DoorOpen {
            get {
                return ResourceManager.GetString("DoorOpen", resourceCulture);
            }
        }
        
        public static string DotFindError {
            get {
                return ResourceManager.GetString("DotFindError", resourceCulture);
            }
        }
        
        public static string DotShot {
            get {
                return ResourceManager.GetString("DotShot", resourceCulture);
            }
        }
        
        public static string DownloadCompleteRestarting {
            get {
                return ResourceManager.GetString("DownloadCompleteRestarting", resourceCulture);
            }
        }
        
        public static string DownloadingImages {
            get {
                return ResourceManager.GetString("DownloadingImages", resourceCulture);
            }
        }
        
        public static string DownloadingSoftwareUpdate {
            get {
                return ResourceManager.GetString("DownloadingSoftwareUpdate", resourceCulture);
            }
        }
        
        public static string DrawBoxOnImages {
            get {
                return ResourceManager.GetString("DrawBoxOnImages", resourceCulture);
            }
        }
        
        public static string Drawer {
            get {
                return ResourceManager.GetString("Drawer", resourceCulture);
            }
        }
    }
}
