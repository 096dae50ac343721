namespace AtcSystemService
{
    /// <summary>
    /// The AuthenticateType system parameter (AdminDbParameterNames.AuthenticateType): with
    /// Advanced, devices may not join with a user name and password. Unset (0) is ordinary
    /// authentication.
    /// </summary>
    public enum AuthenticateType
    {
        Advanced = 1
    }
}
