// Stand-in for the query library's data model (Korzh.EasyQuery): written from the custom report template (004) and
// the report designer (011), which load a model from the XML of AtcReportDataModel.xml. The model lists entities
// (one table each) and their attributes (one column each):
//
//   <DataModel>
//     <DBParams><ConnectionString>...</ConnectionString></DBParams>
//     <Entities>
//       <Entity Name="Tools" Table="dbo.Inventory">
//         <Attribute Id="Tools.PartNumber" Caption="Part Number" Column="PartNumber" Type="String" />
//       </Entity>
//     </Entities>
//     <Links>
//       <Link Left="Tools" LeftColumn="BoxId" Right="Devices" RightColumn="Id" Join="Left" />
//     </Links>
//   </DataModel>
//
// Type is one of String, Int, Float, Bool, DateTime (String when left out); Caption defaults to the column name;
// Join is Inner or Left (Inner when left out). Links are read by the Db model (Korzh.EasyQuery.Db.DbModel).
namespace Korzh.EasyQuery
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;

    public enum DataType
    {
        String,
        Int,
        Float,
        Bool,
        DateTime
    }

    /// <summary>
    /// One column of an entity's table that a query can show or test.
    /// </summary>
    public class EntityAttr
    {
        public string Id { get; set; }

        public string Caption { get; set; }

        public string Column { get; set; }

        public DataType DataType { get; set; }

        public Entity Entity { get; internal set; }
    }

    /// <summary>
    /// One table of the database as the model names it.
    /// </summary>
    public class Entity
    {
        public string Name { get; set; }

        public string Table { get; set; }

        public List<EntityAttr> Attributes { get; } = new List<EntityAttr>();
    }

    public class DataModel
    {
        public List<Entity> Entities { get; } = new List<Entity>();

        /// <summary>
        /// The attribute with that id, or null.
        /// </summary>
        public EntityAttr FindAttribute(string id)
        {
            return Entities.SelectMany(e => e.Attributes).FirstOrDefault(a => string.Equals(a.Id, id, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Replaces the model with the one in the XML (format at the top of this file).
        /// </summary>
        public void LoadFromString(string xml)
        {
            if (xml == null)
            {
                throw new ArgumentNullException("xml", "No data model");
            }
            Load(XDocument.Parse(xml).Root);
        }

        public void LoadFromFile(string fileName)
        {
            LoadFromString(File.ReadAllText(fileName));
        }

        protected virtual void Load(XElement root)
        {
            if (root == null || root.Name != "DataModel")
            {
                throw new FormatException("Not a data model");
            }
            Entities.Clear();
            foreach (XElement entityElement in root.Elements("Entities").Elements("Entity"))
            {
                var entity = new Entity
                {
                    Name = Required(entityElement, "Name"),
                    Table = Required(entityElement, "Table")
                };
                foreach (XElement attributeElement in entityElement.Elements("Attribute"))
                {
                    string column = Required(attributeElement, "Column");
                    entity.Attributes.Add(new EntityAttr
                    {
                        Id = (string)attributeElement.Attribute("Id") ?? entity.Name + "." + column,
                        Caption = (string)attributeElement.Attribute("Caption") ?? column,
                        Column = column,
                        DataType = (DataType)Enum.Parse(typeof(DataType), (string)attributeElement.Attribute("Type") ?? "String", true),
                        Entity = entity
                    });
                }
                Entities.Add(entity);
            }
        }

        protected static string Required(XElement element, string name)
        {
            string value = (string)element.Attribute(name);
            if (string.IsNullOrEmpty(value))
            {
                throw new FormatException(string.Format("<{0}> has no {1}", element.Name, name));
            }
            return value;
        }
    }
}
