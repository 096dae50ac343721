/*
 * Pairs a software name with its version string, both fixed at construction.
 */
namespace ATCGUI.BusinessClasses
{
    public class SoftwareVersionDisplay
    {
        public SoftwareVersionDisplay(string name, string version)
        {
            Name = name;
            Version = version;
        }

        public string Name { get; private set; }
        public string Version { get; private set; }
    }
}
