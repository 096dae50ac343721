// Stand-in for the report engine's style sheet rule (DDCssLib): written from the reports' generated code (004).
namespace DDCssLib
{
    /// <summary>
    /// A named CSS-like style ("font-size: 10pt; font-weight: bold"), optionally based on another.
    /// </summary>
    public class StyleSheetRule
    {
        public StyleSheetRule(string style, string name)
            : this(style, name, null)
        {
        }

        public StyleSheetRule(string style, string name, string baseName)
        {
            Style = style;
            Name = name;
            BaseName = baseName;
        }

        public string Style { get; }

        public string Name { get; }

        public string BaseName { get; }
    }
}
