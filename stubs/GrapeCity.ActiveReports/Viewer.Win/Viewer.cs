// Stand-in for the report engine's WinForms viewer (GrapeCity.ActiveReports.Viewer.Win.v7): written from the report
// viewing window (004). No page renderer: it lists the document's lines; double-clicking a line that carries a
// hyperlink raises HyperLink.
namespace GrapeCity.ActiveReports.Viewer.Win
{
    using System;
    using System.Windows.Forms;
    using GrapeCity.ActiveReports.Document;

    public class HyperLinkEventArgs : EventArgs
    {
        public HyperLinkEventArgs(string hyperLink)
        {
            HyperLink = hyperLink;
        }

        public string HyperLink { get; }

        public bool Handled { get; set; }
    }

    public delegate void HyperLinkEventHandler(object sender, HyperLinkEventArgs e);

    /// <summary>
    /// The viewer's tool bar: first page, previous page, next page, then what the host adds.
    /// </summary>
    public class ViewerToolbar
    {
        internal ViewerToolbar(Viewer viewer)
        {
            ToolStrip = new ToolStrip();
            ToolStrip.Items.Add(new ToolStripButton("|<", null, (s, e) => viewer.ShowPage(0)));
            ToolStrip.Items.Add(new ToolStripButton("<", null, (s, e) => viewer.ShowPage(viewer.CurrentPage - 1)));
            ToolStrip.Items.Add(new ToolStripButton(">", null, (s, e) => viewer.ShowPage(viewer.CurrentPage + 1)));
        }

        public ToolStrip ToolStrip { get; }
    }

    public class Viewer : UserControl
    {
        private readonly ListBox mLines = new ListBox();
        private SectionDocument mDocument;

        public Viewer()
        {
            Toolbar = new ViewerToolbar(this);
            mLines.Dock = DockStyle.Fill;
            mLines.Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 9f);
            mLines.DoubleClick += OnLineDoubleClick;
            Toolbar.ToolStrip.Dock = DockStyle.Top;
            Controls.Add(mLines);
            Controls.Add(Toolbar.ToolStrip);
        }

        public event HyperLinkEventHandler HyperLink;

        public ViewerToolbar Toolbar { get; }

        internal int CurrentPage { get; private set; }

        /// <summary>
        /// The document shown; it may still be filled by a report run after being set.
        /// </summary>
        public SectionDocument Document
        {
            get { return mDocument; }
            set
            {
                mDocument = value;
                ShowPage(0);
            }
        }

        public void LoadDocument(SectionDocument document)
        {
            Document = document;
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            ShowPage(CurrentPage);
        }

        internal void ShowPage(int index)
        {
            mLines.Items.Clear();
            if (mDocument == null || mDocument.Pages.Count == 0)
            {
                CurrentPage = 0;
                return;
            }
            CurrentPage = Math.Max(0, Math.Min(index, mDocument.Pages.Count - 1));
            foreach (PageLine line in mDocument.Pages[CurrentPage].Lines)
            {
                mLines.Items.Add(line);
            }
        }

        private void OnLineDoubleClick(object sender, EventArgs e)
        {
            var line = mLines.SelectedItem as PageLine;
            if (line != null && !string.IsNullOrEmpty(line.HyperLink))
            {
                HyperLink?.Invoke(this, new HyperLinkEventArgs(line.HyperLink));
            }
        }
    }
}
