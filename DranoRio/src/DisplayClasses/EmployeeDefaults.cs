using DranoRio.DisplayClasses;
using AlriTra.Common;
using System.Collections.Generic;

namespace DranoRio.DisplayClasses
{
    /// <summary>
    /// Shared fallback employee built from -1 and empty values with an admin-type profile holding
    /// no permissions. As one static instance, any change to it is seen everywhere.
    /// </summary>
    public static class EmployeeDefaults
    {
        /// <summary>
        /// Default Employee if cannot connect to DB and view employee names.
        /// </summary>
        public static readonly EmployeeDisplay EmployeeLocked =
            new EmployeeDisplay(-1, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, "-1", false, string.Empty, string.Empty, string.Empty, null,
            new ProfileDisplay(-1, ProfileTypes.Admin, string.Empty, new List<PermissionDisplay>()), null, null, null, null, null);
    }
}
