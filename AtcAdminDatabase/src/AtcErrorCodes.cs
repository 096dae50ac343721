namespace AtcAdminDatabase
{
    /// <summary>
    /// Outcome of the administrator-database checks: AdminDbUpdater.UpdateAdminDatabase and the
    /// service's and ServiceConfig's connection tests.
    /// </summary>
    public enum AtcErrorCodes
    {
        NoError = 0,
        Ok = NoError,
        FailedToVerifyDatabaseFields,
        AdminDbCannotFindServer,
        AdminDbCannotOpenDb,
        AdminDbRejectedUser,
        AdminDbPermissionFailure,
        AdminDbError,
        SystemError,
    }
}
