namespace DranoRio
{
    /// <summary>
    /// Simple class to use as a display item for the Version information tab.
    /// </summary>
    public class VersionDisplay
    {
        /// <summary>
        /// Name of the DLL or EXE
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Version number of the DLL or EXE
        /// </summary>
        public string Version { get; set; }
    }
}
