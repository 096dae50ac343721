// Stand-in for the report engine's section controls (GrapeCity.ActiveReports.SectionReportModel): written from the
// members the reports' generated InitializeComponent code (004), the custom report template and the designer host
// (011) use. Sizes and positions are in inches.
namespace GrapeCity.ActiveReports.SectionReportModel
{
    using System;
    using System.ComponentModel;
    using System.Drawing;

    public enum SummaryType
    {
        None,
        PageCount
    }

    public enum SummaryRunning
    {
        None,
        All
    }

    /// <summary>
    /// A control placed in a section.
    /// </summary>
    public abstract class ARControl : ISupportInitialize
    {
        public string Name { get; set; }

        public float Left { get; set; }

        public float Top { get; set; }

        public float Width { get; set; }

        public float Height { get; set; }

        public PointF Location
        {
            get { return new PointF(Left, Top); }
            set { Left = value.X; Top = value.Y; }
        }

        public SizeF Size
        {
            get { return new SizeF(Width, Height); }
            set { Width = value.Width; Height = value.Height; }
        }

        /// <summary>
        /// The section holding the control, set when it is added.
        /// </summary>
        internal Section Section { get; set; }

        /// <summary>
        /// The text the control shows on a page, or null for a control that shows none.
        /// </summary>
        internal virtual string DisplayText
        {
            get { return null; }
        }

        void ISupportInitialize.BeginInit()
        {
        }

        void ISupportInitialize.EndInit()
        {
        }
    }

    /// <summary>
    /// A control with text, a CSS-like style and a font taken from that style.
    /// </summary>
    public abstract class ARTextControl : ARControl
    {
        private Font mFont;

        public string Text { get; set; }

        public string Style { get; set; }

        public string HyperLink { get; set; }

        public bool CanGrow { get; set; } = true;

        public bool CanShrink { get; set; }

        /// <summary>
        /// The font set here, else the one the style (over the report's "Normal" style) names.
        /// </summary>
        public Font Font
        {
            get { return mFont ?? StyleParser.ToFont(BaseStyle() + ";" + Style); }
            set { mFont = value; }
        }

        private string BaseStyle()
        {
            SectionReport report = Section == null ? null : Section.Report;
            return report == null ? "" : report.StyleSheet.GetStyle("Normal");
        }

        internal override string DisplayText
        {
            get { return Text; }
        }
    }

    /// <summary>
    /// A text box; with a DataField it shows that field's value for each record, written with
    /// OutputFormat where one is set.
    /// </summary>
    public class TextBox : ARTextControl
    {
        public string DataField { get; set; }

        public string OutputFormat { get; set; }

        public SummaryType SummaryType { get; set; }

        public SummaryRunning SummaryRunning { get; set; }

        internal void Bind(FieldCollection fields)
        {
            if (fields.Contains(DataField))
            {
                Text = Format(fields[DataField].Value, OutputFormat);
            }
        }

        internal static string Format(object value, string format)
        {
            if (value == null || value == DBNull.Value)
            {
                return "";
            }
            var formattable = value as IFormattable;
            if (formattable != null && !string.IsNullOrEmpty(format))
            {
                return formattable.ToString(format, null);
            }
            return value.ToString();
        }
    }

    public class Label : ARTextControl
    {
    }

    public class RichTextBox : ARTextControl
    {
        public string DataField { get; set; }

        internal void Bind(FieldCollection fields)
        {
            if (fields.Contains(DataField))
            {
                Text = TextBox.Format(fields[DataField].Value, null);
            }
        }
    }

    /// <summary>
    /// Shows report information such as the page number.
    /// </summary>
    public class ReportInfo : ARTextControl
    {
    }

    internal static class StyleParser
    {
        /// <summary>
        /// Reads font-family, font-size (pt), font-weight and font-style from a style string; the
        /// last setting of each wins. Defaults: Arial 10pt regular.
        /// </summary>
        public static Font ToFont(string style)
        {
            string family = "Arial";
            float size = 10f;
            FontStyle fontStyle = FontStyle.Regular;
            foreach (string part in (style ?? "").Split(';'))
            {
                int colon = part.IndexOf(':');
                if (colon < 0)
                {
                    continue;
                }
                string key = part.Substring(0, colon).Trim().ToLowerInvariant();
                string value = part.Substring(colon + 1).Trim();
                switch (key)
                {
                    case "font-family":
                        family = value.Trim('\'', '"');
                        break;
                    case "font-size":
                        float parsed;
                        if (float.TryParse(value.Replace("pt", "").Trim(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out parsed))
                        {
                            size = parsed;
                        }
                        break;
                    case "font-weight":
                        fontStyle = value.Equals("bold", StringComparison.OrdinalIgnoreCase) ? fontStyle | FontStyle.Bold : fontStyle & ~FontStyle.Bold;
                        break;
                    case "font-style":
                        fontStyle = value.Equals("italic", StringComparison.OrdinalIgnoreCase) ? fontStyle | FontStyle.Italic : fontStyle & ~FontStyle.Italic;
                        break;
                }
            }
            return new Font(family, size, fontStyle, GraphicsUnit.Point);
        }
    }
}
