/*
 * Builds a new database Employee from an employee record received over WCF, copying the ID, name,
 * badge, known profiles, timestamps and the issued-tools flag.
 */
using System.Linq;
using AtcDataContracts;
using AlriTra.Common;

namespace ATCGUI.BusinessClasses
{
    /// <summary>
    /// Used to convert one type to another, but in the form of an extension method to make good use of intellisense.
    /// </summary>
    public static class ConverterExtensionMethods
    {
        public static ATCGUI.Employee ToDbEmployee(this WcfDeviceEmployee wcfEmployee, System.Collections.Generic.List<Profile> profiles)
        {
            ATCGUI.Employee emp = new ATCGUI.Employee();
            emp.EmployeeId = wcfEmployee.Id;
            // The employee number is not taken from the record and is always set to empty.
            emp.EmployeeNumber = "";
            // Names longer than 255 characters are cut to their first 255; a null name throws
            // here.
            if (wcfEmployee.Name.Length > 255)
            {
                emp.EmployeeName = wcfEmployee.Name.Substring(0, 255);
            }
            else
            {
                emp.EmployeeName = wcfEmployee.Name;
            }

            // A missing badge is stored as the deactivated-badge constant instead of null.
            if (wcfEmployee.Badge == null)
            {
                emp.BadgeNumber = DranoRio.WpfConsts.DeactivatedBadge;
            }
            else
            {
                emp.BadgeNumber = wcfEmployee.Badge;
            }

            // Only profiles found in the given list are linked; unknown IDs are logged and skipped
            // rather than failing the conversion.
            foreach (int profId in wcfEmployee.BoxProfileIds)
            {
                Profile profile = profiles.FirstOrDefault(p => p.ProfileId == profId);
                if (profile != null)
                {
                    emp.Profiles.Add(profile);
                }
                else
                {
                    Log.Write(Log.Type.RELEASE, "Profile {0} for employee id {1} did not exist in dB, ignoring", profId, wcfEmployee.Id);
                }
            }

            emp.ImageTimeStamp = wcfEmployee.ImageUpdated;
            emp.BiometricsTimeStamp = wcfEmployee.BiometricsUpdated;
            emp.FaceTimeStamp = wcfEmployee.BiometricsFaceUpdated;
            emp.HasIssuedTools = wcfEmployee.HasIssuedToolsFromToolbox;

            return emp;
        }
    }
}
