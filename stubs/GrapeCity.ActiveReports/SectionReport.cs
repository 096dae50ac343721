// Stand-in for the report engine's SectionReport: written from the reports (004), the scheduled report creator, the
// viewer window and the designer host (011). Not an engine: Run walks the sections over the data and records the
// text each printed section shows, raising the events the reports' own code hangs on.
namespace GrapeCity.ActiveReports
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Globalization;
    using System.Linq;
    using System.Xml;
    using System.Xml.Linq;
    using GrapeCity.ActiveReports.Document;
    using GrapeCity.ActiveReports.Document.Section;
    using GrapeCity.ActiveReports.SectionReportModel;

    /// <summary>
    /// A banded report. Run raises ReportStart and DataInitialize, then fetches records one by
    /// one (from DataSource/DataMember where one is set, with FetchData raised for each record;
    /// without one, FetchData alone supplies them until it sets EOF), printing the report header
    /// once, page headers and footers per page, the detail per record and the report footer
    /// last, then raises ReportEnd. Each printed section gets its bound text boxes filled from
    /// Fields and its Format event raised; what it then shows goes to Document's pages.
    /// </summary>
    public class SectionReport : IDisposable, ISupportInitialize
    {
        public class FetchEventArgs : EventArgs
        {
            public bool EOF { get; set; }
        }

        public delegate void FetchEventHandler(object sender, FetchEventArgs eArgs);

        private Page mPage;
        private float mPageUsed;
        private float mPageHeadersEnd;
        private int mPageNumber;

        public SectionReport()
        {
            Sections = new SectionCollection(this);
        }

        public event EventHandler ReportStart;

        public event EventHandler ReportEnd;

        public event EventHandler DataInitialize;

        public event FetchEventHandler FetchData;

        /// <summary>
        /// Raised when LoadLayout replaced the layout, so a designer showing it can refresh.
        /// </summary>
        internal event EventHandler LayoutLoaded;

        public string Name { get; set; }

        public SectionCollection Sections { get; }

        public FieldCollection Fields { get; } = new FieldCollection();

        public StyleSheet StyleSheet { get; } = new StyleSheet();

        public PageSettings PageSettings { get; } = new PageSettings();

        public SectionDocument Document { get; } = new SectionDocument();

        public float PrintWidth { get; set; } = 6.5f;

        public bool MasterReport { get; set; }

        /// <summary>
        /// A DataSet (with DataMember naming the table, else its first), a DataTable or DataView,
        /// or any IEnumerable of objects whose public properties are the fields.
        /// </summary>
        public object DataSource { get; set; }

        public string DataMember { get; set; }

        public void Run()
        {
            Document.Pages.Clear();
            mPage = null;
            mPageNumber = 0;

            ReportStart?.Invoke(this, EventArgs.Empty);
            DataInitialize?.Invoke(this, EventArgs.Empty);

            IEnumerator<Action> records = OpenDataSource();

            StartPage(true);

            while (true)
            {
                var args = new FetchEventArgs();
                if (records != null)
                {
                    if (!records.MoveNext())
                    {
                        break;
                    }
                    records.Current();
                    args.EOF = false;
                }
                else
                {
                    args.EOF = true;
                }
                FetchData?.Invoke(this, args);
                if (args.EOF)
                {
                    break;
                }
                foreach (Section section in SectionsOf(SectionType.Detail))
                {
                    PrintSection(section);
                }
            }

            foreach (Section section in SectionsOf(SectionType.ReportFooter))
            {
                PrintSection(section);
            }
            EndPage();

            ReportEnd?.Invoke(this, EventArgs.Empty);
        }

        private IEnumerable<Section> SectionsOf(SectionType type)
        {
            return Sections.Where(s => s.Type == type).ToList();
        }

        /// <summary>
        /// One step per record: each step copies that record into Fields. Null without a data source.
        /// </summary>
        private IEnumerator<Action> OpenDataSource()
        {
            object source = DataSource;
            var dataSet = source as DataSet;
            if (dataSet != null)
            {
                source = !string.IsNullOrEmpty(DataMember) && dataSet.Tables.Contains(DataMember)
                    ? dataSet.Tables[DataMember]
                    : (dataSet.Tables.Count > 0 ? dataSet.Tables[0] : null);
            }
            var table = source as DataTable;
            if (table != null)
            {
                source = table.DefaultView;
            }
            var view = source as DataView;
            if (view != null)
            {
                foreach (DataColumn column in view.Table.Columns)
                {
                    Fields.Add(column.ColumnName);
                }
                return view.Cast<DataRowView>().Select(row => (Action)(() =>
                {
                    foreach (DataColumn column in view.Table.Columns)
                    {
                        Fields[column.ColumnName].Value = row[column.ColumnName];
                    }
                })).GetEnumerator();
            }
            var items = source as IEnumerable;
            if (items != null && !(source is string))
            {
                return items.Cast<object>().Select(item => (Action)(() =>
                {
                    if (item == null)
                    {
                        return;
                    }
                    foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(item))
                    {
                        Fields.Add(property.Name).Value = property.GetValue(item);
                    }
                })).GetEnumerator();
            }
            return null;
        }

        /// <summary>
        /// Opens a page: the report header first on the first page, then the page headers.
        /// </summary>
        private void StartPage(bool first)
        {
            mPage = new Page();
            Document.Pages.Add(mPage);
            mPageNumber++;
            mPageUsed = 0;
            if (first)
            {
                foreach (Section section in SectionsOf(SectionType.ReportHeader))
                {
                    Print(section);
                }
            }
            foreach (Section section in SectionsOf(SectionType.PageHeader))
            {
                Print(section);
            }
            mPageHeadersEnd = mPageUsed;
        }

        private void EndPage()
        {
            foreach (Section section in SectionsOf(SectionType.PageFooter))
            {
                foreach (TextBox box in section.Controls.OfType<TextBox>().Where(t => t.SummaryType == SummaryType.PageCount))
                {
                    box.Text = mPageNumber.ToString(CultureInfo.CurrentCulture);
                }
                Print(section);
            }
        }

        /// <summary>
        /// Prints a body section, first starting a new page when it would not fit on this one.
        /// </summary>
        private void PrintSection(Section section)
        {
            float footers = SectionsOf(SectionType.PageFooter).Sum(s => s.PrintedHeight);
            float height = section.PrintedHeight;
            if (mPageUsed > mPageHeadersEnd && mPageUsed + height + footers > PageSettings.PrintableHeight)
            {
                EndPage();
                StartPage(false);
            }
            Print(section);
        }

        private void Print(Section section)
        {
            foreach (ARControl control in section.Controls)
            {
                (control as TextBox)?.Bind(Fields);
                (control as RichTextBox)?.Bind(Fields);
            }
            section.OnFormat();
            mPageUsed += section.PrintedHeight;

            // Controls whose tops lie within a tenth of an inch of each other form one line,
            // written left to right.
            List<ARControl> shown = section.Controls.Where(c => c.DisplayText != null).OrderBy(c => c.Top).ToList();
            while (shown.Count > 0)
            {
                float top = shown[0].Top;
                List<ARControl> row = shown.Where(c => c.Top - top < 0.1f).OrderBy(c => c.Left).ToList();
                shown.RemoveAll(row.Contains);
                string text = string.Join("\t", row.Select(c => c.DisplayText));
                string link = row.OfType<ARTextControl>().Select(c => c.HyperLink).FirstOrDefault(h => !string.IsNullOrEmpty(h));
                if (text.Trim().Length > 0)
                {
                    mPage.Lines.Add(new PageLine(text, link));
                }
            }
        }

        //---------------------------------------------------------------------
        // Layout files (.rpx): plain XML of the page settings, sections and controls.
        //---------------------------------------------------------------------

        /// <summary>
        /// Replaces the sections and page settings with those of a layout written by SaveLayout.
        /// </summary>
        public void LoadLayout(XmlReader reader)
        {
            XElement root = XDocument.Load(reader).Root;
            if (root == null || root.Name != "ActiveReportsLayout")
            {
                throw new XmlException("Not a report layout");
            }
            Name = (string)root.Attribute("Name");
            PrintWidth = ReadFloat(root, "PrintWidth", PrintWidth);
            XElement page = root.Element("PageSettings");
            if (page != null)
            {
                PageSettings.Orientation = (PageOrientation)Enum.Parse(typeof(PageOrientation), (string)page.Attribute("Orientation") ?? "Default");
                PageSettings.PaperWidth = ReadFloat(page, "PaperWidth", PageSettings.PaperWidth);
                PageSettings.PaperHeight = ReadFloat(page, "PaperHeight", PageSettings.PaperHeight);
                PageSettings.Margins.Top = ReadFloat(page, "MarginTop", PageSettings.Margins.Top);
                PageSettings.Margins.Bottom = ReadFloat(page, "MarginBottom", PageSettings.Margins.Bottom);
                PageSettings.Margins.Left = ReadFloat(page, "MarginLeft", PageSettings.Margins.Left);
                PageSettings.Margins.Right = ReadFloat(page, "MarginRight", PageSettings.Margins.Right);
            }

            Sections.Clear();
            foreach (XElement sectionElement in root.Elements("Section"))
            {
                Section section = CreateSection((string)sectionElement.Attribute("Type"));
                section.Name = (string)sectionElement.Attribute("Name");
                section.Height = ReadFloat(sectionElement, "Height", 0f);
                section.CanShrink = (bool?)sectionElement.Attribute("CanShrink") ?? false;
                foreach (XElement controlElement in sectionElement.Elements("Control"))
                {
                    section.Controls.Add(ReadControl(controlElement));
                }
                Sections.Add(section);
            }
            LayoutLoaded?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Writes the page settings, sections and controls as XML.
        /// </summary>
        public void SaveLayout(XmlWriter writer)
        {
            var root = new XElement("ActiveReportsLayout",
                new XAttribute("Name", Name ?? ""),
                new XAttribute("PrintWidth", PrintWidth),
                new XElement("PageSettings",
                    new XAttribute("Orientation", PageSettings.Orientation),
                    new XAttribute("PaperWidth", PageSettings.PaperWidth),
                    new XAttribute("PaperHeight", PageSettings.PaperHeight),
                    new XAttribute("MarginTop", PageSettings.Margins.Top),
                    new XAttribute("MarginBottom", PageSettings.Margins.Bottom),
                    new XAttribute("MarginLeft", PageSettings.Margins.Left),
                    new XAttribute("MarginRight", PageSettings.Margins.Right)),
                Sections.Select(s => new XElement("Section",
                    new XAttribute("Type", s.Type),
                    new XAttribute("Name", s.Name ?? ""),
                    new XAttribute("Height", s.Height),
                    new XAttribute("CanShrink", s.CanShrink),
                    s.Controls.Select(WriteControl))));
            new XDocument(root).Save(writer);
        }

        internal static Section CreateSection(string type)
        {
            switch ((SectionType)Enum.Parse(typeof(SectionType), type))
            {
                case SectionType.ReportHeader: return new ReportHeader();
                case SectionType.PageHeader: return new PageHeader();
                case SectionType.PageFooter: return new PageFooter();
                case SectionType.ReportFooter: return new ReportFooter();
                default: return new Detail();
            }
        }

        private static XElement WriteControl(ARControl control)
        {
            var element = new XElement("Control",
                new XAttribute("Type", control.GetType().Name),
                new XAttribute("Name", control.Name ?? ""),
                new XAttribute("Left", control.Left),
                new XAttribute("Top", control.Top),
                new XAttribute("Width", control.Width),
                new XAttribute("Height", control.Height));
            var text = control as ARTextControl;
            if (text != null)
            {
                AddIfSet(element, "Text", text.Text);
                AddIfSet(element, "Style", text.Style);
                AddIfSet(element, "HyperLink", text.HyperLink);
                element.Add(new XAttribute("CanGrow", text.CanGrow), new XAttribute("CanShrink", text.CanShrink));
            }
            var box = control as TextBox;
            if (box != null)
            {
                AddIfSet(element, "DataField", box.DataField);
                AddIfSet(element, "OutputFormat", box.OutputFormat);
                element.Add(new XAttribute("SummaryType", box.SummaryType), new XAttribute("SummaryRunning", box.SummaryRunning));
            }
            var rich = control as RichTextBox;
            if (rich != null)
            {
                AddIfSet(element, "DataField", rich.DataField);
            }
            return element;
        }

        private static ARControl ReadControl(XElement element)
        {
            ARControl control = CreateControl((string)element.Attribute("Type"));
            control.Name = (string)element.Attribute("Name");
            control.Left = ReadFloat(element, "Left", 0f);
            control.Top = ReadFloat(element, "Top", 0f);
            control.Width = ReadFloat(element, "Width", 0f);
            control.Height = ReadFloat(element, "Height", 0f);
            var text = control as ARTextControl;
            if (text != null)
            {
                text.Text = (string)element.Attribute("Text");
                text.Style = (string)element.Attribute("Style");
                text.HyperLink = (string)element.Attribute("HyperLink");
                text.CanGrow = (bool?)element.Attribute("CanGrow") ?? true;
                text.CanShrink = (bool?)element.Attribute("CanShrink") ?? false;
            }
            var box = control as TextBox;
            if (box != null)
            {
                box.DataField = (string)element.Attribute("DataField");
                box.OutputFormat = (string)element.Attribute("OutputFormat");
                box.SummaryType = (SummaryType)Enum.Parse(typeof(SummaryType), (string)element.Attribute("SummaryType") ?? "None");
                box.SummaryRunning = (SummaryRunning)Enum.Parse(typeof(SummaryRunning), (string)element.Attribute("SummaryRunning") ?? "None");
            }
            var rich = control as RichTextBox;
            if (rich != null)
            {
                rich.DataField = (string)element.Attribute("DataField");
            }
            return control;
        }

        internal static ARControl CreateControl(string type)
        {
            switch (type)
            {
                case "Label": return new Label();
                case "RichTextBox": return new RichTextBox();
                case "ReportInfo": return new ReportInfo();
                case "TextBox": return new TextBox();
                default: throw new XmlException("Unknown report control type " + type);
            }
        }

        private static void AddIfSet(XElement element, string name, string value)
        {
            if (value != null)
            {
                element.Add(new XAttribute(name, value));
            }
        }

        private static float ReadFloat(XElement element, string name, float fallback)
        {
            XAttribute attribute = element.Attribute(name);
            return attribute == null ? fallback : float.Parse(attribute.Value, CultureInfo.InvariantCulture);
        }

        void ISupportInitialize.BeginInit()
        {
        }

        void ISupportInitialize.EndInit()
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Document.Dispose();
            }
        }
    }
}
