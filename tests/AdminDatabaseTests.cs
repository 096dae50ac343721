using System;
using System.Collections.Generic;
using System.Data.Metadata.Edm;
using System.Data.Objects;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using AtcAdminDatabase;
using Xunit;

namespace AtcTests
{
    /// <summary>
    /// 003 AtcAdminDatabase: the EF model, AtcPreferences.xml, the connection strings and the
    /// schema updater. SQL Server is not on these machines: the contexts point at a closed local
    /// port and no test opens a connection.
    /// </summary>
    public class AdminDatabaseTests
    {
        private static Preferences SamplePreferences()
        {
            return new Preferences
            {
                ServiceName = "ATC",
                DatabaseServer = "127.0.0.1,1",
                DatabaseName = "ATC-Administrator",
                DatabaseUser = "atcservice",
                DatabasePassword = Common.Encryption.DesEncrypt("service-secret"),
                AdminDatabaseUser = "atcadmin",
                AdminDatabasePassword = Common.Encryption.DesEncrypt("admin-secret"),
                FileServerPath = "/tmp/atc-files",
                AtcServicePort = 8010,
                AtcServiceStreamingPort = 8011,
                AtcWebServicePort = 8013,
                UseServiceAsTimeServer = true,
            };
        }

        private static AtcAdminDatabaseEntities Context()
        {
            Preferences p = SamplePreferences();
            return new AtcAdminDatabaseEntities(AdminConnectionStringFactory.CreateDatabaseConnection(
                p.DatabaseServer, p.DatabaseName, p.DatabaseUser, p.DatabasePassword, AdminConsts.AdminServiceEntity));
        }

        private static string TestsFolder([System.Runtime.CompilerServices.CallerFilePath] string thisFile = "")
        {
            return Path.GetDirectoryName(thisFile);
        }

        private static MetadataWorkspace Workspace(AtcAdminDatabaseEntities db)
        {
            return ((System.Data.EntityClient.EntityConnection)db.Connection).GetMetadataWorkspace();
        }

        private static string Sql<T>(IQueryable<T> query)
        {
            return ((ObjectQuery)query).ToTraceString();
        }

        private static string SqlOfSet<T>(ObjectSet<T> set) where T : class
        {
            return Sql(set.Take(1));
        }

        [Fact]
        public void EveryEntitySetTranslatesToTSqlOnItsTable()
        {
            using (var db = Context())
            {
                var sets = typeof(AtcAdminDatabaseEntities).GetProperties()
                    .Where(p => p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(ObjectSet<>))
                    .ToList();
                Assert.Equal(27, sets.Count);

                var tables = Workspace(db).GetItems<EntityContainer>(DataSpace.SSpace).Single().BaseEntitySets.Select(s => s.Name).ToList();
                var method = typeof(AdminDatabaseTests).GetMethod("SqlOfSet", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
                foreach (var set in sets)
                {
                    string sql = (string)method.MakeGenericMethod(set.PropertyType.GetGenericArguments()[0]).Invoke(null, new[] { set.GetValue(db, null) });
                    Assert.StartsWith("SELECT TOP (1)", sql);
                    Assert.Contains(tables, t => sql.Contains("FROM [dbo].[" + t + "]"));
                }

                Assert.Contains("FROM [dbo].[EventLog]", SqlOfSet(db.EventLogs));
                Assert.Contains("FROM [dbo].[CombinedMaintenance]", SqlOfSet(db.CombinedMaintenances));
            }
        }

        [Fact]
        public void AssociationsMapOntoTheirKeysAndLinkTables()
        {
            using (var db = Context())
            {
                // many-to-many through the Boxes_Groups link table
                string boxesInGroup = Sql(db.Boxes.Where(b => b.Groups.Any(g => g.GroupId == 3)));
                Assert.Contains("[dbo].[Boxes_Groups]", boxesInGroup);

                // composite key association Tool -> ToolStatuses and the StatusType reference
                string hidden = Sql(db.IssuedTools.Where(i => !i.Tool.ToolStatuses.Any(s => s.StatusType.HideIssuedToolState)));
                Assert.Contains("[dbo].[ToolStatuses]", hidden);
                Assert.Contains("[dbo].[StatusTypes]", hidden);

                // Include of the tool's navigation properties, as GetToolsInBox asks for them
                string tools = Sql(db.Tools.Include("CombinedMaintenances").Include("IssuedTool").Include("ToolStatuses").Include("ToolStatuses.Employee")
                    .Where(t => t.SerialNumber == "Z6000001"));
                Assert.Contains("[dbo].[CombinedMaintenance]", tools);
                Assert.Contains("[dbo].[IssuedTools]", tools);
                Assert.Contains("[dbo].[Employees]", tools);
            }
        }

        [Fact]
        public void PreferencesSavedAsServiceConfigDoesLoadBackWithTheirProtectedPasswords()
        {
            string file = Path.Combine(Path.GetTempPath(), "AtcPreferences-" + Guid.NewGuid() + ".xml");
            try
            {
                // written the way ServiceConfig saves it
                var serializer = new XmlSerializer(typeof(Preferences));
                using (var writer = new StreamWriter(file))
                {
                    serializer.Serialize(writer, SamplePreferences());
                }

                Assert.DoesNotContain("service-secret", File.ReadAllText(file));

                Preferences loaded = Preferences.LoadFromXml(file);
                Assert.Equal("127.0.0.1,1", loaded.DatabaseServer);
                Assert.Equal(8011, loaded.AtcServiceStreamingPort);
                Assert.True(loaded.UseServiceAsTimeServer);
                Assert.Equal("service-secret", Common.Encryption.DesDecrypt(loaded.DatabasePassword));
                Assert.Equal("admin-secret", Common.Encryption.DesDecrypt(loaded.AdminDatabasePassword));
                Assert.DoesNotContain("secret", loaded.LogInfo());
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void ConnectionStringsAreBuiltFromThePreferences()
        {
            Preferences p = SamplePreferences();
            var sql = new SqlConnectionStringBuilder(AdminConnectionStringFactory.CreateSqlDatabaseConnection(
                p.DatabaseServer, p.DatabaseName, p.AdminDatabaseUser, p.AdminDatabasePassword));
            Assert.Equal("127.0.0.1,1", sql.DataSource);
            Assert.Equal("ATC-Administrator", sql.InitialCatalog);
            Assert.Equal("atcadmin", sql.UserID);
            Assert.Equal("admin-secret", sql.Password);
            Assert.True(sql.MultipleActiveResultSets);

            var entity = new System.Data.EntityClient.EntityConnectionStringBuilder(AdminConnectionStringFactory.CreateDatabaseConnection(
                p.DatabaseServer, p.DatabaseName, p.DatabaseUser, p.DatabasePassword, AdminConsts.AdminGuiEntity));
            Assert.Equal("System.Data.SqlClient", entity.Provider);
            Assert.Equal("res://*/AtcAdminDbModel.csdl|res://*/AtcAdminDbModel.ssdl|res://*/AtcAdminDbModel.msl", entity.Metadata);
            Assert.Equal("service-secret", new SqlConnectionStringBuilder(entity.ProviderConnectionString).Password);
        }

        [Fact]
        public void UpdaterAddsOnlyWhatTheDatabaseLacks()
        {
            var updater = new AdminDbUpdater();
            using (var db = Context())
            {
                EntityContainer store = Workspace(db).GetItems<EntityContainer>(DataSpace.SSpace).Single();
                var all = store.BaseEntitySets.OfType<EntitySet>()
                    .SelectMany(s => s.ElementType.Properties.Select(c => new AdminDbUpdater.TableColumn { TableName = s.Name, ColumnName = c.Name }))
                    .ToList();

                Assert.Empty(updater.GetSchemaChanges(Workspace(db), all));

                // an older database: no ToolStatuses table, Boxes without DrawerOpenLegacy
                var older = all.Where(c => c.TableName != "ToolStatuses" && !(c.TableName == "Boxes" && c.ColumnName == "DrawerOpenLegacy")).ToList();
                List<string> changes = updater.GetSchemaChanges(Workspace(db), older);

                Assert.Contains("ALTER TABLE [dbo].[Boxes] ADD [DrawerOpenLegacy] bit NOT NULL CONSTRAINT [DF_Boxes_DrawerOpenLegacy] DEFAULT 0", changes);
                Assert.Contains(changes, c => c.StartsWith("CREATE TABLE [dbo].[ToolStatuses] (") && c.Contains("PRIMARY KEY ([ToolId], [SerialNumber], [StatusId])"));
                Assert.Contains("ALTER TABLE [dbo].[ToolStatuses] ADD CONSTRAINT [FK_ToolStatuses_Tools] FOREIGN KEY ([ToolId], [SerialNumber]) REFERENCES [dbo].[Tools] ([ToolId], [SerialNumber])", changes);
                Assert.Equal(5, changes.Count); // the column, the table and its three foreign keys
            }

            Assert.Equal(new[] { "SmtpHost" }, updater.GetMissingParameters(Enum.GetNames(typeof(AdminDbParameterNames)).Where(n => n != "SmtpHost")));

            // status types: every default (a new database), or the one an older database lacks
            Assert.Equal(16, updater.GetMissingStatusTypes(new int[0]).Count);
            Assert.Equal("Calibration overdue", Assert.Single(updater.GetMissingStatusTypes(Enumerable.Range(1, 16).Where(id => id != 9))).CommonNameEn);
        }

        [Fact]
        public void CreateScriptBuildsEveryColumnTheModelMaps()
        {
            string script = File.ReadAllText(Path.Combine(TestsFolder(), "..", "AtcAdminDatabase", "src", "Resources", "ATC Create SQL dB (2 of 4).sql"));

            // the columns each CREATE TABLE of part 2 declares
            var created = new List<AdminDbUpdater.TableColumn>();
            foreach (System.Text.RegularExpressions.Match table in System.Text.RegularExpressions.Regex.Matches(script, @"CREATE TABLE \[dbo\]\.\[(\w+)\] \((.*?)\r?\n\)", System.Text.RegularExpressions.RegexOptions.Singleline))
            {
                foreach (System.Text.RegularExpressions.Match column in System.Text.RegularExpressions.Regex.Matches(table.Groups[2].Value, @"^\s+\[(\w+)\]", System.Text.RegularExpressions.RegexOptions.Multiline))
                {
                    created.Add(new AdminDbUpdater.TableColumn { TableName = table.Groups[1].Value, ColumnName = column.Groups[1].Value });
                }
            }

            using (var db = Context())
            {
                Assert.Empty(new AdminDbUpdater().GetSchemaChanges(Workspace(db), created));
            }

            // ServiceConfig splits the text at every "GO": it may only stand alone as a separator
            Assert.All(script.Split('\n'), line => Assert.True(!line.Contains("GO") || line.Trim() == "GO", line));
        }

        [Fact]
        public void ScheduledReportRunsNextOnItsDayAndTime()
        {
            // Mondays and Thursdays at 06:30 UTC
            var weekly = new ScheduledReport { TimeZone = "UTC", TimeOfDayMinutes = 6 * 60 + 30, CodeIsDate = false, DayCode = 2 | 16 };
            var monday = new DateTime(2026, 12, 14, 6, 30, 0, DateTimeKind.Utc);
            Assert.Equal(monday, weekly.GetNextScheduledTime(monday.AddMinutes(-1)));
            Assert.Equal(new DateTime(2026, 12, 17, 6, 30, 0), weekly.GetNextScheduledTime(monday));

            // the month's last day at midnight
            var monthly = new ScheduledReport { TimeZone = "UTC", TimeOfDayMinutes = 0, CodeIsDate = true, DayCode = -1 };
            Assert.Equal(new DateTime(2027, 2, 28), monthly.GetNextScheduledTime(new DateTime(2027, 1, 31, 0, 0, 1)));
        }
    }
}
