using System.Data.SqlClient;
using System.Linq;
using AtcAdminDatabase;

namespace ServiceConfig
{
    /// <summary>
    /// Schema questions ServiceConfig asks of the ATC-Administrator database through an EF context's
    /// store connection (the connection test's TestTable).
    /// </summary>
    public class EfDbOperator
    {
        public bool DoesDbTableExist(AtcAdminDatabaseEntities context, string tableName)
        {
            return context.ExecuteStoreQuery<int>(
                "SELECT COUNT(*) FROM sys.tables WHERE name = @tableName",
                new SqlParameter("@tableName", tableName)).Single() > 0;
        }
    }
}
