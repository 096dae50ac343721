// Stand-in for the report engine's Fields collection: written from the reports (004), which add fields in
// DataInitialize and fill their values in FetchData.
namespace GrapeCity.ActiveReports
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// One named value of the current record; text boxes whose DataField names it show it.
    /// </summary>
    public class Field
    {
        internal Field(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public object Value { get; set; }
    }

    /// <summary>
    /// The report's fields, by name (names compare without case).
    /// </summary>
    public class FieldCollection : IEnumerable<Field>
    {
        private readonly Dictionary<string, Field> mFields = new Dictionary<string, Field>(StringComparer.OrdinalIgnoreCase);
        private readonly List<Field> mOrder = new List<Field>();

        public Field Add(string name)
        {
            Field field;
            if (!mFields.TryGetValue(name, out field))
            {
                field = new Field(name);
                mFields.Add(name, field);
                mOrder.Add(field);
            }
            return field;
        }

        public Field this[string name]
        {
            get { return mFields[name]; }
        }

        internal bool Contains(string name)
        {
            return name != null && mFields.ContainsKey(name);
        }

        public IEnumerator<Field> GetEnumerator()
        {
            return mOrder.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
