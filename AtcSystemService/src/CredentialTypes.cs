namespace AtcSystemService
{
    /// <summary>
    /// JoinService's credentialType: what credential1/credential2 hold. The kiosk's Assimilator
    /// sends 0 for a badge, 1 for a user name and password, 2 to finalize the add of a device.
    /// </summary>
    public enum CredentialTypes
    {
        Badge = 0,
        UsernamePassword = 1,
        FinalizeBoxAdd = 2
    }
}
