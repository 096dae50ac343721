namespace ObmeNia.Properties
{
    /// <summary>
    /// The version of the installation package this designer ships in (the admin program's).
    /// </summary>
    internal static class PackageVersion
    {
        public const string Version = "8.10.2.0";
    }
}
