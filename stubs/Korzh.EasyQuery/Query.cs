// Stand-in for the query library's Query (Korzh.EasyQuery): written from the custom report template (004) and the
// report designer (011), which load a saved query next to each .rpx layout and save it again. A query is the columns
// it shows (with their sort) and the conditions rows must meet, all naming attributes of its model:
//
//   <Query Match="All">
//     <Columns>
//       <Column Attribute="Tools.PartNumber" Caption="Part Number" Sort="Ascending" />
//     </Columns>
//     <Conditions>
//       <Condition Attribute="Tools.Drawer" Operator="Equal" Value="3" />
//     </Conditions>
//   </Query>
//
// Match is All (every condition) or Any; Sort is None, Ascending or Descending; Operator is one of ConditionOperator.
namespace Korzh.EasyQuery
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;

    public enum SortDirection
    {
        None,
        Ascending,
        Descending
    }

    public enum ConditionOperator
    {
        Equal,
        NotEqual,
        Greater,
        GreaterOrEqual,
        Less,
        LessOrEqual,
        Contains,
        StartsWith,
        IsNull,
        IsNotNull
    }

    public enum MatchMode
    {
        All,
        Any
    }

    public class QueryColumn
    {
        public EntityAttr Attribute { get; set; }

        /// <summary>
        /// The result column's name; the attribute's caption when not set.
        /// </summary>
        public string Caption { get; set; }

        public SortDirection Sort { get; set; }
    }

    public class QueryCondition
    {
        public EntityAttr Attribute { get; set; }

        public ConditionOperator Operator { get; set; }

        /// <summary>
        /// The value compared with, as text (unused by IsNull and IsNotNull).
        /// </summary>
        public string Value { get; set; }
    }

    public class Query
    {
        public DataModel Model { get; set; }

        public List<QueryColumn> Columns { get; } = new List<QueryColumn>();

        public List<QueryCondition> Conditions { get; } = new List<QueryCondition>();

        public MatchMode Match { get; set; }

        public void LoadFromFile(string fileName)
        {
            LoadFromString(File.ReadAllText(fileName));
        }

        public void LoadFromStream(Stream stream)
        {
            LoadFromString(new StreamReader(stream).ReadToEnd());
        }

        /// <summary>
        /// Replaces the query with the one in the XML; the model must be set first, since every
        /// attribute named must be in it.
        /// </summary>
        public void LoadFromString(string xml)
        {
            if (Model == null)
            {
                throw new InvalidOperationException("The query has no model");
            }
            XElement root = XDocument.Parse(xml).Root;
            if (root == null || root.Name != "Query")
            {
                throw new FormatException("Not a query");
            }
            Columns.Clear();
            Conditions.Clear();
            Match = (MatchMode)Enum.Parse(typeof(MatchMode), (string)root.Attribute("Match") ?? "All", true);
            foreach (XElement column in root.Elements("Columns").Elements("Column"))
            {
                Columns.Add(new QueryColumn
                {
                    Attribute = Attribute(column),
                    Caption = (string)column.Attribute("Caption"),
                    Sort = (SortDirection)Enum.Parse(typeof(SortDirection), (string)column.Attribute("Sort") ?? "None", true)
                });
            }
            foreach (XElement condition in root.Elements("Conditions").Elements("Condition"))
            {
                Conditions.Add(new QueryCondition
                {
                    Attribute = Attribute(condition),
                    Operator = (ConditionOperator)Enum.Parse(typeof(ConditionOperator), (string)condition.Attribute("Operator") ?? "Equal", true),
                    Value = (string)condition.Attribute("Value")
                });
            }
        }

        public string SaveToString()
        {
            var root = new XElement("Query",
                new XAttribute("Match", Match),
                new XElement("Columns", Columns.Select(c => new XElement("Column",
                    new XAttribute("Attribute", c.Attribute.Id),
                    c.Caption == null ? null : new XAttribute("Caption", c.Caption),
                    new XAttribute("Sort", c.Sort)))),
                new XElement("Conditions", Conditions.Select(c => new XElement("Condition",
                    new XAttribute("Attribute", c.Attribute.Id),
                    new XAttribute("Operator", c.Operator),
                    c.Value == null ? null : new XAttribute("Value", c.Value)))));
            return new XDocument(root).ToString();
        }

        public void SaveToFile(string fileName)
        {
            File.WriteAllText(fileName, SaveToString());
        }

        private EntityAttr Attribute(XElement element)
        {
            string id = (string)element.Attribute("Attribute");
            EntityAttr attribute = Model.FindAttribute(id);
            if (attribute == null)
            {
                throw new FormatException(string.Format("The model has no attribute {0}", id));
            }
            return attribute;
        }
    }
}
