/*
 * Both methods create a fresh AdminSqlDal from the four connection strings, keeping no shared
 * state.
 */
namespace AtcAdminDatabase
{
    public static class SimpleAdminDalFactory
    {
        /// <summary>
        /// This differs from the read-write method only in the interface type it returns.
        /// </summary>
        public static IReadOnlyDal GetReadOnlyDataAdapterLibrary(string databaseServer, string databaseName, string databaseUser, string databasePassword)
        {
            return new AdminSqlDal(databaseServer, databaseName, databaseUser, databasePassword);
        }

        public static IReadWriteDal GetDataAdapterLibrary(string databaseServer, string databaseName, string databaseUser, string databasePassword)
        {
            return new AdminSqlDal(databaseServer, databaseName, databaseUser, databasePassword);
        }
    }
}
