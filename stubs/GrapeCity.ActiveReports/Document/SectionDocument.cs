// Stand-in for the report engine's rendered document (GrapeCity.ActiveReports.Document): written from the viewer
// window (004), the exporters and the export form (011). A page holds the text the report printed on it, one line per
// row of controls of each printed section.
namespace GrapeCity.ActiveReports.Document
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    /// <summary>
    /// One printed line and the hyperlink of the control that carries one, if any.
    /// </summary>
    internal class PageLine
    {
        public PageLine(string text, string hyperLink)
        {
            Text = text;
            HyperLink = hyperLink;
        }

        public string Text { get; }

        public string HyperLink { get; }

        public override string ToString()
        {
            return Text;
        }
    }

    public class Page
    {
        internal IList<PageLine> Lines { get; } = new List<PageLine>();
    }

    public class PagesCollection : Collection<Page>
    {
    }

    /// <summary>
    /// The printer the document is laid out for; an empty name means none.
    /// </summary>
    public class Printer
    {
        public string PrinterName { get; set; } = "";
    }

    /// <summary>
    /// The pages a section report produced.
    /// </summary>
    public class SectionDocument : IDisposable
    {
        public string Name { get; set; }

        public PagesCollection Pages { get; } = new PagesCollection();

        public Printer Printer { get; } = new Printer();

        /// <summary>
        /// Every line of every page, pages separated by a form feed line.
        /// </summary>
        internal IEnumerable<PageLine> AllLines()
        {
            for (int i = 0; i < Pages.Count; i++)
            {
                if (i > 0)
                {
                    yield return new PageLine("\f", null);
                }
                foreach (PageLine line in Pages[i].Lines)
                {
                    yield return line;
                }
            }
        }

        public void Dispose()
        {
            Pages.Clear();
        }
    }
}
