/*
 * Defines the enumerations shared by the admin and device contracts: fault codes, authentication
 * outcomes, kinds of pending system issue and the kinds of database stream. Every member takes an
 * implicit sequential number from zero unless it is set explicitly. Several extra names are
 * aliases set equal to an earlier member, so any code that matches on the number treats an alias
 * and its target as the same value.
 */
using System.ServiceModel;

namespace AtcDataContracts
{
    /// <summary>
    /// Codes are numbered 0, 1, 2 and so on in declaration order, so inserting or reordering a
    /// member shifts the number of every later code and of any alias bound to it. New codes keep
    /// the existing numbers intact only if they are added after ATC_FAULT_INVALID_TOOL_IDENTIFIER.
    /// </summary>
    public enum ExceptionTypes
    {
        None = 0,
        AssimilateBoxMsgSecurityException,
        AssimilateBoxBoxException,
        AssimilateBoxProxyException,
        AssimilateBoxDbException,
        AssimilateBoxEndPointNotFoundException,
        AssimilateBoxUserLoggedInException,
        AssimilateBoxAlreadyExistsException,
        AssimilateBoxFileServerException,
        FileServerDirectoryNotFoundException,
        FileServerUnauthorizedAccessException,
        InvalidCredentials,
        InsufficientPermission,
        InvalidArgument,
        ImproperConnectionState,
        NoBadgeForUser,
        ExpiredCredentials,
        CannotDowngradeSoftwareVersion,
        FileDoesNotExist,
        DatabaseError,
        UnsupportedAuthenticationType,
        WhiteSpaceNotAllowed,
        FieldMustBeUnique,
        FieldIsProtected,   // generic errors for field modification / removal
        InvalidEmployeeId,
        UnhandledException,
        FileTypeInvalid,
        MessageOnly,
        AddDeviceFailed,
        AdvancedAuthenticationInUse,
        ArgumentNullException,
        CredentialsNeedUpdate,
        DeviceDalDatabaseFailure,
        DrawerUpdate,
        ElementExceedsMaxLength,
        EmployeeBadgeMissing,
        EmployeeDeactivated,
        EmployeeNotRecognizedOrActive,
        FileInvalidExtension,
        IncorrectDeviceState,
        InvalidInput,
        InvalidParameterValue,
        Invalidated_ScheduledReport,
        NotUnique,
        ProtectedStatusTypeUpdateException,
        RequestProcessingFailed,
        StatusTypeNotUniqueException,
        StatusTypeNotValidException,
        ToolUpdate,
        ATC_FAULT_ACCESS_DENIED,
        ATC_FAULT_INVALID_ATTRIBUTE_CHANGE,
        ATC_FAULT_INVALID_TOOL_IDENTIFIER,
        // The service's (007) names for the same codes.
        Unhandled = UnhandledException,
        InvalidCredential = InvalidCredentials,
        InsufficientPrivileges = InsufficientPermission,
        DatabaseFailure = DatabaseError,
    }

    /// <summary>
    /// Numbered 0 through 8 in declaration order, from Authenticated (0) to NoAdminAccess (8).
    /// </summary>
    public enum UserAuthenticationResultCodes
    {
        Authenticated = 0,
        AuthenticatedButNotInSystem,
        BadNameOrPassword,
        EmployeeIsDeactivated,
        ForcePasswordChange,
        ExceptionThrown,
        InvalidPassword,
        NoDomains,
        NoAdminAccess,
        // The service's (007) names for the same results, and one of its own.
        Success = Authenticated,
        AcceptedUser = Authenticated,
        AuthenticationSuccessful = Authenticated,
        BadPass = BadNameOrPassword,
        BadUser = AuthenticatedButNotInSystem,
        Deactivated = EmployeeIsDeactivated,
        PasswordChangeRequired = ForcePasswordChange,
        UserPasswordChangeRequired = ForcePasswordChange,
        Unknown = ExceptionThrown,
        CommunicationError = NoDomains,
        ToolOuttOnlyUser = NoAdminAccess,
        /// <summary>
        /// 9 is the first number after NoAdminAccess (8), so this result stays distinct from every
        /// earlier member, while each other alias here collapses onto one. For example, Success,
        /// AcceptedUser and AuthenticationSuccessful all equal Authenticated (0).
        /// </summary>
        ChangePasswordDenied = 9,
        ChangeCurrentPassword = ForcePasswordChange,
    }

    /// <summary>
    /// None is 0, the default of an uninitialised field, and the three issues follow as 1 to 3.
    /// </summary>
    public enum SystemIssues
    {
        None = 0,
        FileServerUnavailable,
        NetworkAccessError,
        InventoryImageArchiveError
    }

    /// <summary>
    /// Tools is 0 and each later kind counts up by one, ending with ScheduledReports at 29, so a
    /// member's position fixes its numeric value.
    /// </summary>
    public enum DbStreamDataType
    {
        Tools = 0,
        ToolsForSerialNumber,
        Employees,
        Devices,
        Groups,
        ParentLocations,
        ChildLocations,
        AdminProfiles,
        DeviceProfiles,
        ToolAliases,
        Events,
        Notifications,
        Employees_Boxes,
        Employees_Groups,
        Locations_Devices,
        Locations_Groups,
        Locations_Locations,
        Groups_Devices,
        OriginalPartNumbers,
        RoiForEventId,
        RoiForToolIdentifier,
        RoiForForensics,
        Domains,
        LocalFileServers,
        AdminParameters,
        StatusTypes,
        Reports,
        GetReport,
        Zones,
        ScheduledReports,
    }
}
