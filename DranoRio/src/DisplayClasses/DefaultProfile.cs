/*
 * Holds three static, settable ProfileDisplay values shared across the process; each stays null
 * until a caller assigns it.
 */
using AtcDataContracts;

namespace DranoRio.DisplayClasses
{
    public static class DefaultProfile
    {
        public static ProfileDisplay NoAccessProfile { get; set; }
        public static ProfileDisplay AdministratorProfile { get; set; }
        public static ProfileDisplay AdminToolboxOnlyAccessProfile { get; set; }
    }
}
