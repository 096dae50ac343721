using System.Linq;
using AtcDataContracts;
using DranoRio.DisplayClasses;

namespace ATC_Admin.BusinessClasses
{
    /// <summary>
    /// One line of an employee import file (MainWindow's "import employees from file").
    /// </summary>
    public static class EmployeeCsvImport
    {
        /// <summary>
        /// The line is read as badge,employee number,last name, then optional first name, middle
        /// initial and title. A line with fewer than three fields throws IndexOutOfRange.
        /// </summary>
        public static WcfEmployee ParseLine(string line)
        {
            string[] items = line.Split(',');
            // A blank badge is sent as null rather than as whitespace.
            if (string.IsNullOrWhiteSpace(items[0]))
            {
                items[0] = null;
            }

            int itemLength = items.Count();

            // The employee number doubles as the user name. Every imported
            // employee gets admin-toolbox-only access and no password.
            WcfEmployee temp = new WcfEmployee
            {
                EmployeeId = -1,
                BadgeNumber = items[0],
                EmployeeNumber = items[1],
                UserName = items[1],
                LastName = items[2],
                FirstName = (itemLength > 3 ? items[3] : ""),
                MiddleInitial = (itemLength > 4 ? items[4] : ""),
                Title = (itemLength > 5 ? items[5] : ""),
                Deactivated = false,
                Password = null,
                AdminProfileId = DefaultProfile.AdminToolboxOnlyAccessProfile.Id,
                ImageUpdated = null
            };
            return temp;
        }
    }
}
