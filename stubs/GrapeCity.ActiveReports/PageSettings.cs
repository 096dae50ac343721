// Stand-in for the report engine's page settings: written from the reports' generated code (004).
namespace GrapeCity.ActiveReports
{
    using GrapeCity.ActiveReports.Document.Section;

    /// <summary>
    /// Page margins in inches.
    /// </summary>
    public class Margins
    {
        public float Top { get; set; } = 1f;

        public float Bottom { get; set; } = 1f;

        public float Left { get; set; } = 1f;

        public float Right { get; set; } = 1f;
    }

    /// <summary>
    /// Paper size (inches, portrait), orientation and margins; Landscape swaps the paper's sides.
    /// </summary>
    public class PageSettings
    {
        public Margins Margins { get; } = new Margins();

        public PageOrientation Orientation { get; set; }

        public float PaperHeight { get; set; } = 11f;

        public float PaperWidth { get; set; } = 8.5f;

        public bool DefaultPaperSize { get; set; } = true;

        /// <summary>
        /// The height left for sections on one page.
        /// </summary>
        internal float PrintableHeight
        {
            get
            {
                float height = Orientation == PageOrientation.Landscape ? PaperWidth : PaperHeight;
                return height - Margins.Top - Margins.Bottom;
            }
        }
    }
}
