// Stand-in for the report engine's style sheet: written from the reports' generated code (004).
namespace GrapeCity.ActiveReports
{
    using System.Collections.Generic;
    using DDCssLib;

    /// <summary>
    /// The report's named styles; the "Normal" rule gives the default font of its text controls.
    /// </summary>
    public class StyleSheet
    {
        private readonly List<StyleSheetRule> mRules = new List<StyleSheetRule>();

        public void Add(StyleSheetRule rule)
        {
            mRules.RemoveAll(r => r.Name == rule.Name);
            mRules.Add(rule);
        }

        internal string GetStyle(string name)
        {
            StyleSheetRule rule = mRules.Find(r => r.Name == name);
            if (rule == null)
            {
                return "";
            }
            return (rule.BaseName == null ? "" : GetStyle(rule.BaseName) + ";") + rule.Style;
        }
    }
}
