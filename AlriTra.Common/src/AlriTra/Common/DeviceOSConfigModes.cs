namespace AlriTra.Common
{
    /// <summary>
    /// The modes DeviceConfig.exe takes as its first argument, as a number. The kiosk's service
    /// window sends them; the numbers follow the op code list it documents (2 is a registry
    /// change, used there to set or delete the keyboard scancode map).
    /// </summary>
    public enum DeviceOSConfigModes
    {
        NetworkChange = 1,
        RegistryChange = 2,
        HookTimeoutConfig = 4,
        DiskWriteCacheSetup = 5
    }
}
