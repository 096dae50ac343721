using System.Data.EntityClient;
using System.Data.SqlClient;
using Common;

namespace AtcAdminDatabase
{
    /// <summary>
    /// Connection strings for the ATC-Administrator database, from the values AtcPreferences.xml
    /// holds: the password arrives DES-protected (Common.Encryption) and is opened here. An empty
    /// user means Windows authentication.
    /// </summary>
    public static class AdminConnectionStringFactory
    {
        public static string CreateSqlDatabaseConnection(string databaseServer, string databaseName, string databaseUser, string databasePassword)
        {
            var builder = new SqlConnectionStringBuilder
            {
                DataSource = databaseServer ?? string.Empty,
                InitialCatalog = databaseName ?? string.Empty,
                // EF reads navigation properties (lazy loading) while another query is still open.
                MultipleActiveResultSets = true,
            };

            if (string.IsNullOrEmpty(databaseUser))
            {
                builder.IntegratedSecurity = true;
            }
            else
            {
                builder.UserID = databaseUser;
                builder.Password = string.IsNullOrEmpty(databasePassword) ? string.Empty : Encryption.DesDecrypt(databasePassword);
            }

            return builder.ConnectionString;
        }

        /// <summary>
        /// An Entity Framework connection string over the SQL one, for the model named
        /// <paramref name="entityName"/> (AdminConsts.AdminGuiEntity / AdminServiceEntity), whose
        /// csdl/ssdl/msl are embedded in this assembly.
        /// </summary>
        public static string CreateDatabaseConnection(string databaseServer, string databaseName, string databaseUser, string databasePassword, string entityName)
        {
            var builder = new EntityConnectionStringBuilder
            {
                Provider = "System.Data.SqlClient",
                ProviderConnectionString = CreateSqlDatabaseConnection(databaseServer, databaseName, databaseUser, databasePassword),
                Metadata = string.Format("res://*/{0}.csdl|res://*/{0}.ssdl|res://*/{0}.msl", entityName),
            };

            return builder.ConnectionString;
        }
    }
}
