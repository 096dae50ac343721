using System;
using System.Collections.Generic;
using System.Data.EntityClient;
using System.Data.Metadata.Edm;
using System.Linq;
using AlriTra.Common;
using AtcDataContracts;

namespace AtcAdminDatabase
{
    /// <summary>
    /// Brings an existing ATC-Administrator database up to what this build's model maps: creates
    /// the tables it lacks, adds the columns it lacks (a NOT NULL one with a DEFAULT so existing rows
    /// stay valid), adds the foreign keys of the tables it created, and adds a Parameters row for
    /// each AdminDbParameterNames member (the DAL only updates rows that exist) and a StatusTypes row
    /// for each default status type (ToolStatuses and the DAL look them up by id). Nothing is dropped
    /// or altered.
    /// </summary>
    public class AdminDbUpdater
    {
        private const string ExistingColumnsQuery =
            "SELECT TABLE_NAME AS TableName, COLUMN_NAME AS ColumnName FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_SCHEMA = 'dbo'";

        /// <summary>
        /// One column of the database as INFORMATION_SCHEMA.COLUMNS lists it.
        /// </summary>
        public class TableColumn
        {
            public string TableName { get; set; }
            public string ColumnName { get; set; }
        }

        public AtcErrorCodes UpdateAdminDatabase(AtcAdminDatabaseEntities context)
        {
            try
            {
                List<TableColumn> existing = context.ExecuteStoreQuery<TableColumn>(ExistingColumnsQuery).ToList();
                List<string> changes = GetSchemaChanges(((EntityConnection)context.Connection).GetMetadataWorkspace(), existing);
                foreach (string change in changes)
                {
                    Log.Write("AdminDbUpdater: {0}", change);
                    context.ExecuteStoreCommand(change);
                }

                List<string> names = context.Parameters.Select(p => p.Name).ToList();
                foreach (string name in GetMissingParameters(names))
                {
                    Log.Write("AdminDbUpdater: adding parameter {0}", name);
                    context.Parameters.AddObject(new Parameter { Name = name });
                }

                foreach (StatusType status in GetMissingStatusTypes(context.StatusTypes.Select(s => s.Id).ToList()))
                {
                    Log.Write("AdminDbUpdater: adding status type {0}", status.Id);
                    context.StatusTypes.AddObject(status);
                }

                context.SaveChanges();
                return AtcErrorCodes.NoError;
            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.ERROR, "AdminDbUpdater failed to update the database: {0}", ex);
                return AtcErrorCodes.FailedToVerifyDatabaseFields;
            }
        }

        /// <summary>
        /// The T-SQL statements the database needs, given the columns it has: CREATE TABLE for each
        /// mapped table that has no column at all, ALTER TABLE ... ADD for each missing column of the
        /// others, then the foreign keys whose dependent table is created here. Empty when the
        /// database has everything. The workspace must hold the storage model (an EntityConnection's
        /// GetMetadataWorkspace() does).
        /// </summary>
        public List<string> GetSchemaChanges(MetadataWorkspace workspace, IEnumerable<TableColumn> existingColumns)
        {
            var existing = new HashSet<string>(existingColumns.Select(c => Key(c.TableName, c.ColumnName)), StringComparer.OrdinalIgnoreCase);
            var existingTables = new HashSet<string>(existingColumns.Select(c => c.TableName), StringComparer.OrdinalIgnoreCase);

            EntityContainer store = workspace.GetItems<EntityContainer>(DataSpace.SSpace).Single();
            var changes = new List<string>();
            var createdTables = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            foreach (EntitySet set in store.BaseEntitySets.OfType<EntitySet>())
            {
                string table = TableName(set);
                if (!existingTables.Contains(table))
                {
                    changes.Add(CreateTable(set));
                    createdTables.Add(table);
                    continue;
                }

                foreach (EdmProperty column in set.ElementType.Properties)
                {
                    if (!existing.Contains(Key(table, column.Name)))
                    {
                        changes.Add(string.Format("ALTER TABLE [dbo].[{0}] ADD {1}", table, ColumnDefinition(column, true, table)));
                    }
                }
            }

            foreach (AssociationSet association in store.BaseEntitySets.OfType<AssociationSet>())
            {
                ReferentialConstraint constraint = association.ElementType.ReferentialConstraints.Single();
                EntitySet dependent = association.AssociationSetEnds[constraint.ToRole.Name].EntitySet;
                if (createdTables.Contains(TableName(dependent)))
                {
                    changes.Add(ForeignKey(association.Name, constraint, association.AssociationSetEnds[constraint.FromRole.Name].EntitySet, dependent));
                }
            }

            return changes;
        }

        /// <summary>
        /// The AdminDbParameterNames members that have no Parameters row yet.
        /// </summary>
        public List<string> GetMissingParameters(IEnumerable<string> existingNames)
        {
            var existing = new HashSet<string>(existingNames.Where(n => n != null));
            return Enum.GetNames(typeof(AdminDbParameterNames)).Where(n => !existing.Contains(n)).ToList();
        }

        /// <summary>
        /// The default status types (StatusTypeConsts.GetDefault of the ToolState ids NOT_AVAILABLE
        /// to REPLACEMENT_REQUESTED) that have no StatusTypes row yet.
        /// </summary>
        public List<StatusType> GetMissingStatusTypes(IEnumerable<int> existingIds)
        {
            var existing = new HashSet<int>(existingIds);
            return Enumerable.Range((int)ToolState.NOT_AVAILABLE, (int)ToolState.REPLACEMENT_REQUESTED)
                .Where(id => !existing.Contains(id)).Select(id => new StatusType(StatusTypeConsts.GetDefault(id))).ToList();
        }

        private static string Key(string table, string column)
        {
            return table + "." + column;
        }

        private static string TableName(EntitySet set)
        {
            MetadataProperty table = set.MetadataProperties.FirstOrDefault(p => p.Name == "Table");
            return (table != null && table.Value != null) ? (string)table.Value : set.Name;
        }

        private static string CreateTable(EntitySet set)
        {
            string table = TableName(set);
            IEnumerable<string> columns = set.ElementType.Properties.Select(p => ColumnDefinition(p, false, table));
            string key = string.Join(", ", set.ElementType.KeyMembers.Select(k => "[" + k.Name + "]"));
            return string.Format("CREATE TABLE [dbo].[{0}] ({1}, CONSTRAINT [PK_{0}] PRIMARY KEY ({2}))", table, string.Join(", ", columns), key);
        }

        private static string ForeignKey(string name, ReferentialConstraint constraint, EntitySet principal, EntitySet dependent)
        {
            return string.Format("ALTER TABLE [dbo].[{0}] ADD CONSTRAINT [{1}] FOREIGN KEY ({2}) REFERENCES [dbo].[{3}] ({4})",
                TableName(dependent), name,
                string.Join(", ", constraint.ToProperties.Select(p => "[" + p.Name + "]")),
                TableName(principal),
                string.Join(", ", constraint.FromProperties.Select(p => "[" + p.Name + "]")));
        }

        /// <summary>
        /// "[Name] type NULL|NOT NULL"; an identity column gets IDENTITY(1,1); a NOT NULL column (not an
        /// identity) added to an existing table gets a DEFAULT (0, empty text or the current date).
        /// </summary>
        private static string ColumnDefinition(EdmProperty column, bool addedToExistingTable, string table)
        {
            string type = column.TypeUsage.EdmType.Name;
            Facet maxLength;
            if (type == "nvarchar" && column.TypeUsage.Facets.TryGetValue("MaxLength", false, out maxLength) && maxLength.Value != null)
            {
                type = string.Format("nvarchar({0})", maxLength.Value);
            }

            var definition = string.Format("[{0}] {1}", column.Name, type);
            Facet storeGenerated;
            bool identity = column.TypeUsage.Facets.TryGetValue("StoreGeneratedPattern", false, out storeGenerated)
                            && storeGenerated.Value != null && storeGenerated.Value.ToString() == "Identity";
            if (identity)
            {
                definition += " IDENTITY(1,1)";
            }

            if (column.Nullable)
            {
                return definition + " NULL";
            }

            definition += " NOT NULL";
            if (addedToExistingTable && !identity)
            {
                definition += string.Format(" CONSTRAINT [DF_{0}_{1}] DEFAULT {2}", table, column.Name, DefaultValue(type));
            }

            return definition;
        }

        private static string DefaultValue(string type)
        {
            if (type.StartsWith("nvarchar"))
            {
                return "N''";
            }

            return type == "datetime" ? "GETDATE()" : "0";
        }
    }
}
