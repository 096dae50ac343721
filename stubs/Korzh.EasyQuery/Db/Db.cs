// Stand-in for the query library's database part (Korzh.EasyQuery.Db): written from the custom report template (004)
// and the report designer (011). DbModel adds the links between entities' tables to the model; SqlQueryBuilder turns
// a DbQuery into one SELECT over the linked tables. The callers run the SQL text as it is (no parameters can be
// handed on), so condition values are written as literals: numbers checked as numbers, booleans as 1/0, text and
// dates quoted with their quotes doubled.
namespace Korzh.EasyQuery.Db
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using System.Xml.Linq;

    /// <summary>
    /// Left.LeftColumn = Right.RightColumn, joined inner or left.
    /// </summary>
    public class EntityLink
    {
        public Entity Left { get; set; }

        public string LeftColumn { get; set; }

        public Entity Right { get; set; }

        public string RightColumn { get; set; }

        public bool LeftJoin { get; set; }
    }

    public class DbModel : DataModel
    {
        public List<EntityLink> Links { get; } = new List<EntityLink>();

        protected override void Load(XElement root)
        {
            base.Load(root);
            Links.Clear();
            foreach (XElement link in root.Elements("Links").Elements("Link"))
            {
                Links.Add(new EntityLink
                {
                    Left = FindEntity(Required(link, "Left")),
                    LeftColumn = Required(link, "LeftColumn"),
                    Right = FindEntity(Required(link, "Right")),
                    RightColumn = Required(link, "RightColumn"),
                    LeftJoin = string.Equals((string)link.Attribute("Join"), "Left", StringComparison.OrdinalIgnoreCase)
                });
            }
        }

        private Entity FindEntity(string name)
        {
            Entity entity = Entities.FirstOrDefault(e => e.Name == name);
            if (entity == null)
            {
                throw new FormatException(string.Format("A link names the unknown entity {0}", name));
            }
            return entity;
        }
    }

    public class DbQuery : Query
    {
    }

    public class SqlResult
    {
        internal SqlResult(string sql)
        {
            SQL = sql;
        }

        public string SQL { get; }
    }

    public class SqlQueryBuilder
    {
        private readonly DbQuery mQuery;

        public SqlQueryBuilder(DbQuery query)
        {
            mQuery = query;
        }

        /// <summary>
        /// True when there is a query on a Db model with at least one column.
        /// </summary>
        public bool CanBuild
        {
            get { return mQuery != null && mQuery.Model is DbModel && mQuery.Columns.Count > 0; }
        }

        public SqlResult Result { get; private set; }

        /// <summary>
        /// Builds the SELECT into Result. The first column's entity is the FROM table; every other
        /// entity used is joined through the model's links, each by a link to a table already in.
        /// </summary>
        public void BuildSQL()
        {
            if (!CanBuild)
            {
                throw new InvalidOperationException("The query cannot be built");
            }
            var model = (DbModel)mQuery.Model;
            List<Entity> used = mQuery.Columns.Select(c => c.Attribute.Entity)
                .Concat(mQuery.Conditions.Select(c => c.Attribute.Entity))
                .Distinct().ToList();

            var aliases = new Dictionary<Entity, string>();
            Entity first = used[0];
            aliases.Add(first, "T0");
            var from = new StringBuilder(QuoteTable(first.Table) + " AS T0");
            List<Entity> missing = used.Skip(1).ToList();
            while (missing.Count > 0)
            {
                // A link from a table already in to one not yet in; links may lead through
                // entities no column uses.
                EntityLink link = FindPath(model, aliases.Keys.ToList(), missing);
                if (link == null)
                {
                    throw new InvalidOperationException(string.Format("The model links no table of the query to {0}", missing[0].Name));
                }
                bool leftIn = aliases.ContainsKey(link.Left);
                Entity joined = leftIn ? link.Right : link.Left;
                string alias = "T" + aliases.Count;
                aliases.Add(joined, alias);
                from.AppendFormat(" {0} JOIN {1} AS {2} ON {3}.{4} = {5}.{6}",
                    link.LeftJoin ? "LEFT" : "INNER", QuoteTable(joined.Table), alias,
                    aliases[link.Left], Quote(link.LeftColumn), aliases[link.Right], Quote(link.RightColumn));
                missing.Remove(joined);
            }

            var sql = new StringBuilder("SELECT ");
            sql.Append(string.Join(", ", mQuery.Columns.Select(c =>
                Column(aliases, c.Attribute) + " AS " + Quote(c.Caption ?? c.Attribute.Caption))));
            sql.Append(" FROM ").Append(from);
            if (mQuery.Conditions.Count > 0)
            {
                sql.Append(" WHERE ").Append(string.Join(mQuery.Match == MatchMode.Any ? " OR " : " AND ",
                    mQuery.Conditions.Select(c => "(" + Condition(aliases, c) + ")")));
            }
            List<QueryColumn> sorted = mQuery.Columns.Where(c => c.Sort != SortDirection.None).ToList();
            if (sorted.Count > 0)
            {
                sql.Append(" ORDER BY ").Append(string.Join(", ", sorted.Select(c =>
                    Column(aliases, c.Attribute) + (c.Sort == SortDirection.Descending ? " DESC" : " ASC"))));
            }
            Result = new SqlResult(sql.ToString());
        }

        /// <summary>
        /// The first link of a shortest path of links from the tables in to any table missing.
        /// </summary>
        private static EntityLink FindPath(DbModel model, List<Entity> inside, List<Entity> missing)
        {
            var firstStep = new Dictionary<Entity, EntityLink>();
            var queue = new Queue<Entity>(inside);
            var seen = new HashSet<Entity>(inside);
            while (queue.Count > 0)
            {
                Entity current = queue.Dequeue();
                foreach (EntityLink link in model.Links.Where(l => l.Left == current || l.Right == current))
                {
                    Entity next = link.Left == current ? link.Right : link.Left;
                    if (!seen.Add(next))
                    {
                        continue;
                    }
                    EntityLink step;
                    firstStep[next] = firstStep.TryGetValue(current, out step) ? step : link;
                    if (missing.Contains(next))
                    {
                        return firstStep[next];
                    }
                    queue.Enqueue(next);
                }
            }
            return null;
        }

        private static string Column(Dictionary<Entity, string> aliases, EntityAttr attribute)
        {
            return aliases[attribute.Entity] + "." + Quote(attribute.Column);
        }

        private static string Condition(Dictionary<Entity, string> aliases, QueryCondition condition)
        {
            string column = Column(aliases, condition.Attribute);
            switch (condition.Operator)
            {
                case ConditionOperator.IsNull: return column + " IS NULL";
                case ConditionOperator.IsNotNull: return column + " IS NOT NULL";
                case ConditionOperator.Contains: return column + " LIKE " + TextLiteral("%" + EscapeLike(condition.Value) + "%") + " ESCAPE '\\'";
                case ConditionOperator.StartsWith: return column + " LIKE " + TextLiteral(EscapeLike(condition.Value) + "%") + " ESCAPE '\\'";
            }
            string op;
            switch (condition.Operator)
            {
                case ConditionOperator.NotEqual: op = "<>"; break;
                case ConditionOperator.Greater: op = ">"; break;
                case ConditionOperator.GreaterOrEqual: op = ">="; break;
                case ConditionOperator.Less: op = "<"; break;
                case ConditionOperator.LessOrEqual: op = "<="; break;
                default: op = "="; break;
            }
            return column + " " + op + " " + Literal(condition.Attribute.DataType, condition.Value);
        }

        private static string Literal(DataType type, string value)
        {
            if (value == null)
            {
                throw new FormatException("A condition has no value");
            }
            switch (type)
            {
                case DataType.Int:
                    return long.Parse(value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
                case DataType.Float:
                    return decimal.Parse(value.Trim(), NumberStyles.Number, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
                case DataType.Bool:
                    return bool.Parse(value.Trim()) ? "1" : "0";
                case DataType.DateTime:
                    return "'" + DateTime.Parse(value, CultureInfo.InvariantCulture).ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture) + "'";
                default:
                    return TextLiteral(value);
            }
        }

        private static string TextLiteral(string value)
        {
            return "N'" + value.Replace("'", "''") + "'";
        }

        private static string EscapeLike(string value)
        {
            return (value ?? "").Replace("\\", "\\\\").Replace("%", "\\%").Replace("_", "\\_").Replace("[", "\\[");
        }

        private static string Quote(string name)
        {
            return "[" + name.Replace("]", "]]") + "]";
        }

        private static string QuoteTable(string table)
        {
            return string.Join(".", table.Split('.').Select(Quote));
        }
    }
}
