using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Korzh.EasyQuery;
using Korzh.EasyQuery.Db;
using AlriTra.Common;

namespace ObmeNia
{
    /// <summary>
    /// Builds the query a custom report runs: the columns it shows and the conditions its rows
    /// meet, from the attributes of the ATC data model (AtcReportDataModel.xml). Load Query hands
    /// the query to the designer through LoadNewQueryEvent.
    /// </summary>
    public partial class QueryBuilderForm : Form
    {
        public event Action<Query> LoadNewQueryEvent;

        /// <summary>
        /// The data model the queries are built on, with its connection string set to the
        /// designer's.
        /// </summary>
        public DbModel DradetoDbModel { get; }

        public QueryBuilderForm(string connectionString) : this(connectionString, null)
        {
        }

        /// <summary>
        /// Starts from the given query when there is one: its columns come first and checked, in
        /// its order, with their captions and sort; its conditions and match are kept.
        /// </summary>
        public QueryBuilderForm(string connectionString, Query query)
        {
            InitializeComponent();
            DradetoDbModel = new DbModel();
            DradetoDbModel.LoadFromString(LoadDbModel(connectionString));

            var attributes = DradetoDbModel.Entities.SelectMany(en => en.Attributes).ToList();
            if (query != null)
            {
                foreach (QueryColumn column in query.Columns)
                {
                    columnsListBox.Items.Add(new ColumnItem(column), true);
                }
                foreach (QueryCondition condition in query.Conditions)
                {
                    conditionsListBox.Items.Add(new ConditionItem(condition));
                }
            }
            foreach (EntityAttr attribute in attributes)
            {
                if (query == null || query.Columns.All(c => c.Attribute.Id != attribute.Id))
                {
                    columnsListBox.Items.Add(new ColumnItem(new QueryColumn { Attribute = attribute }), false);
                }
                conditionAttributeComboBox.Items.Add(new ColumnItem(new QueryColumn { Attribute = attribute }));
            }
            conditionOperatorComboBox.Items.AddRange(Enum.GetValues(typeof(ConditionOperator)).Cast<object>().ToArray());
            conditionOperatorComboBox.SelectedIndex = 0;
            matchComboBox.Items.AddRange(Enum.GetValues(typeof(MatchMode)).Cast<object>().ToArray());
            matchComboBox.SelectedItem = query != null ? query.Match : MatchMode.All;
        }

        /// <summary>
        /// The folder report layouts and queries are opened from and saved to first: the user's
        /// documents folder, ending in a separator.
        /// </summary>
        public static string GetStartingDirectory()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// The SQL the query runs, or null when it cannot be built (no columns, or tables the model
        /// does not link).
        /// </summary>
        public static string GetSqlFromQuery(Query query)
        {
            try
            {
                SqlQueryBuilder builder = new SqlQueryBuilder(query as DbQuery);
                if (builder.CanBuild)
                {
                    builder.BuildSQL();
                    return builder.Result.SQL;
                }
            }
            catch (Exception ex)
            {
                Log.Write("Unable to parse query into SQL string. {0}", ex);
            }
            return null;
        }

        /// <summary>
        /// Reads AtcReportDataModel.xml from the working directory and sets every
        /// DataModel/DBParams/ConnectionString in it to the given connection.
        /// </summary>
        private static string LoadDbModel(string connection)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(".\\AtcReportDataModel.xml");
            XmlNode dbInfoNode = xmlDoc.SelectSingleNode("//DataModel//DBParams");
            if (dbInfoNode != null)
            {
                foreach (XmlNode childNode in dbInfoNode)
                {
                    if (childNode.Name == "ConnectionString")
                    {
                        childNode.InnerText = connection;
                    }
                }
            }
            return xmlDoc.InnerXml;
        }

        private void OnAddCondition(object sender, EventArgs e)
        {
            var attribute = conditionAttributeComboBox.SelectedItem as ColumnItem;
            if (attribute == null)
            {
                return;
            }
            conditionsListBox.Items.Add(new ConditionItem(new QueryCondition
            {
                Attribute = attribute.Column.Attribute,
                Operator = (ConditionOperator)conditionOperatorComboBox.SelectedItem,
                Value = conditionValueTextBox.Text
            }));
        }

        private void OnRemoveCondition(object sender, EventArgs e)
        {
            if (conditionsListBox.SelectedIndex >= 0)
            {
                conditionsListBox.Items.RemoveAt(conditionsListBox.SelectedIndex);
            }
        }

        private void OnLoadQuery(object sender, EventArgs e)
        {
            var query = new DbQuery { Model = DradetoDbModel, Match = (MatchMode)matchComboBox.SelectedItem };
            query.Columns.AddRange(columnsListBox.CheckedItems.Cast<ColumnItem>().Select(c => c.Column));
            query.Conditions.AddRange(conditionsListBox.Items.Cast<ConditionItem>().Select(c => c.Condition));
            if (query.Columns.Count == 0)
            {
                MessageBox.Show("Choose at least one column");
                return;
            }
            LoadNewQueryEvent?.Invoke(query);
        }

        private void OnCancel(object sender, EventArgs e)
        {
            Close();
        }

        private class ColumnItem
        {
            public ColumnItem(QueryColumn column)
            {
                Column = column;
            }

            public QueryColumn Column { get; }

            public override string ToString()
            {
                return Column.Attribute.Entity.Name + " - " + (Column.Caption ?? Column.Attribute.Caption);
            }
        }

        private class ConditionItem
        {
            public ConditionItem(QueryCondition condition)
            {
                Condition = condition;
            }

            public QueryCondition Condition { get; }

            public override string ToString()
            {
                return string.Format("{0}.{1} {2} {3}", Condition.Attribute.Entity.Name, Condition.Attribute.Caption, Condition.Operator, Condition.Value);
            }
        }
    }
}
