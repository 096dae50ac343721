using AlriTra.Common;

namespace ATCGUI.BusinessClasses
{
    /// <summary>
    /// Database changes a software update needs before the new version starts.
    /// </summary>
    public class DbUpdater
    {
        /// <summary>
        /// Older versions do not know the employee number column: its values are cleared so the
        /// older software does not read stale numbers.
        /// </summary>
        public void RemoveEmployeesTableColumnsForBackwardsCompatibility(string dbConnection)
        {
            using (AtcBoxEntities db = new AtcBoxEntities(dbConnection))
            {
                int rows = db.ExecuteStoreCommand("UPDATE Employees SET EmployeeNumber = ''");
                Log.Write("Cleared employee numbers of {0} employees for the older software", rows);
            }
        }
    }
}
