// Stand-in for the report engine's WinForms designer, toolbox, report explorer and designer images
// (GrapeCity.ActiveReports.Design.Win.v7): written from the custom report designer form (011). Not a designer: it shows
// the report's sections and controls as a tree, edits the selected one in the host's PropertyGrid, adds a control
// of the kind double-clicked in the toolbox to the selected section, and deletes the selected control.
namespace GrapeCity.ActiveReports.Design
{
    using System;
    using System.Linq;
    using System.Windows.Forms;
    using GrapeCity.ActiveReports.SectionReportModel;

    public enum DesignerAction
    {
        NewStdReport,
        Save
    }

    public enum DesignerToolStrips
    {
        File,
        Edit,
        Format,
        Report,
        TextFormat,
        Zoom
    }

    public class LayoutChangedArgs : EventArgs
    {
    }

    public delegate void LayoutChangedEventHandler(object sender, LayoutChangedArgs e);

    public class Designer : UserControl
    {
        private readonly TreeView mTree = new TreeView();
        private SectionReport mReport;
        private PropertyGrid mPropertyGrid;
        private global::GrapeCity.ActiveReports.Design.Toolbox.Toolbox mToolbox;

        public Designer()
        {
            mTree.Dock = DockStyle.Fill;
            mTree.HideSelection = false;
            mTree.AfterSelect += (s, e) =>
            {
                if (mPropertyGrid != null)
                {
                    mPropertyGrid.SelectedObject = e.Node.Tag;
                }
            };
            Controls.Add(mTree);
            NewReport();
        }

        public event LayoutChangedEventHandler LayoutChanged;

        /// <summary>
        /// The report being designed (a SectionReport).
        /// </summary>
        public object Report => mReport;

        public bool IsDirty { get; set; }

        public bool LockControls { get; set; }

        public int PreviewPages { get; set; }

        public bool PromptUser { get; set; }

        public bool ReportTabsVisible { get; set; }

        public bool ShowDataSourceIcon { get; set; }

        public object ToolBoxItem { get; set; }

        public PropertyGrid PropertyGrid
        {
            get { return mPropertyGrid; }
            set
            {
                if (mPropertyGrid != null)
                {
                    mPropertyGrid.PropertyValueChanged -= OnPropertyValueChanged;
                }
                mPropertyGrid = value;
                if (mPropertyGrid != null)
                {
                    mPropertyGrid.PropertyValueChanged += OnPropertyValueChanged;
                }
            }
        }

        public global::GrapeCity.ActiveReports.Design.Toolbox.Toolbox Toolbox
        {
            get { return mToolbox; }
            set
            {
                if (mToolbox != null)
                {
                    mToolbox.ItemActivated -= OnToolboxItemActivated;
                }
                mToolbox = value;
                if (mToolbox != null)
                {
                    mToolbox.ItemActivated += OnToolboxItemActivated;
                }
            }
        }

        /// <summary>
        /// Starts an empty report with a page header, a detail and a page footer.
        /// </summary>
        public void NewReport()
        {
            mReport = new SectionReport();
            mReport.LayoutLoaded += (s, e) => OnLayoutChanged();
            mReport.Sections.Add(new PageHeader { Name = "pageHeader", Height = 0.25f });
            mReport.Sections.Add(new Detail { Name = "detail", Height = 2f });
            mReport.Sections.Add(new PageFooter { Name = "pageFooter", Height = 0.25f });
            IsDirty = false;
            OnLayoutChanged();
        }

        public void ExecuteAction(DesignerAction action)
        {
            switch (action)
            {
                case DesignerAction.NewStdReport:
                    NewReport();
                    break;
                case DesignerAction.Save:
                    using (var dialog = new SaveFileDialog { Filter = "RPX|*.rpx" })
                    {
                        if (dialog.ShowDialog() == DialogResult.OK)
                        {
                            using (var writer = System.Xml.XmlWriter.Create(dialog.FileName, new System.Xml.XmlWriterSettings { Indent = true }))
                            {
                                mReport.SaveLayout(writer);
                            }
                            IsDirty = false;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// One tool strip per group. The File strip holds a File menu, New and Save; an item
        /// added to it by text becomes a drop-down button.
        /// </summary>
        public ToolStrip[] CreateToolStrips(DesignerToolStrips kind)
        {
            ToolStrip strip;
            switch (kind)
            {
                case DesignerToolStrips.File:
                    strip = new DropDownToolStrip();
                    var fileMenu = new ToolStripDropDownButton("File");
                    fileMenu.DropDownItems.Add(new ToolStripMenuItem("New", null, (s, e) => ExecuteAction(DesignerAction.NewStdReport)));
                    fileMenu.DropDownItems.Add(new ToolStripMenuItem("Save", null, (s, e) => ExecuteAction(DesignerAction.Save)));
                    strip.Items.Add(fileMenu);
                    strip.Items.Add(new ToolStripButton("New", null, (s, e) => ExecuteAction(DesignerAction.NewStdReport)));
                    strip.Items.Add(new ToolStripButton("Save", null, (s, e) => ExecuteAction(DesignerAction.Save)));
                    break;
                case DesignerToolStrips.Edit:
                    strip = new ToolStrip();
                    strip.Items.Add(new ToolStripButton("Delete", null, (s, e) => DeleteSelectedControl()));
                    break;
                default:
                    strip = new ToolStrip();
                    break;
            }
            return new[] { strip };
        }

        private void OnToolboxItemActivated(object sender, string controlType)
        {
            if (LockControls)
            {
                return;
            }
            Section section = SelectedSection() ?? mReport.Sections.FirstOrDefault(s => s is Detail);
            if (section == null)
            {
                return;
            }
            ARControl control = SectionReport.CreateControl(controlType);
            control.Name = controlType.ToLowerInvariant() + (section.Controls.Count + 1);
            control.Top = section.Controls.Count == 0 ? 0f : section.Controls.Max(c => c.Top + c.Height);
            control.Width = 1f;
            control.Height = 0.2f;
            var text = control as ARTextControl;
            if (text != null)
            {
                text.Text = control.Name;
            }
            section.Controls.Add(control);
            Changed();
        }

        private void DeleteSelectedControl()
        {
            var control = mTree.SelectedNode?.Tag as ARControl;
            var section = mTree.SelectedNode?.Parent?.Tag as Section;
            if (control != null && section != null && !LockControls)
            {
                section.Controls.Remove(control);
                Changed();
            }
        }

        private Section SelectedSection()
        {
            TreeNode node = mTree.SelectedNode;
            return (node?.Tag as Section) ?? (node?.Parent?.Tag as Section);
        }

        private void OnPropertyValueChanged(object sender, PropertyValueChangedEventArgs e)
        {
            Changed();
        }

        private void Changed()
        {
            IsDirty = true;
            OnLayoutChanged();
        }

        internal void OnLayoutChanged()
        {
            mTree.Nodes.Clear();
            foreach (Section section in mReport.Sections)
            {
                TreeNode sectionNode = mTree.Nodes.Add(section.Name ?? section.Type.ToString());
                sectionNode.Tag = section;
                foreach (ARControl control in section.Controls)
                {
                    sectionNode.Nodes.Add(new TreeNode(control.GetType().Name + " " + control.Name) { Tag = control });
                }
            }
            mTree.ExpandAll();
            LayoutChanged?.Invoke(this, new LayoutChangedArgs());
        }

        /// <summary>
        /// A tool strip whose items added by text are drop-down buttons.
        /// </summary>
        private class DropDownToolStrip : ToolStrip
        {
            protected override ToolStripItem CreateDefaultItem(string text, System.Drawing.Image image, EventHandler onClick)
            {
                return new ToolStripDropDownButton(text, image, onClick);
            }
        }
    }
}

namespace GrapeCity.ActiveReports.Design.Toolbox
{
    using System;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Windows.Forms;

    /// <summary>
    /// The kinds of control the designer can add; double-clicking one asks the designer to add it.
    /// </summary>
    public class Toolbox : UserControl, ISupportInitialize
    {
        private readonly ListBox mItems = new ListBox();

        public Toolbox()
        {
            mItems.Dock = DockStyle.Fill;
            mItems.Items.AddRange(new object[] { "Label", "TextBox", "RichTextBox", "ReportInfo" });
            mItems.DoubleClick += (s, e) =>
            {
                if (mItems.SelectedItem != null)
                {
                    ItemActivated?.Invoke(this, (string)mItems.SelectedItem);
                }
            };
            Controls.Add(mItems);
        }

        internal event EventHandler<string> ItemActivated;

        public IDesignerHost DesignerHost { get; set; }

        void ISupportInitialize.BeginInit()
        {
        }

        void ISupportInitialize.EndInit()
        {
        }
    }
}

namespace GrapeCity.ActiveReports.Design.ReportExplorer
{
    using System.Windows.Forms;
    using GrapeCity.ActiveReports.SectionReportModel;

    /// <summary>
    /// Lists the designed report's sections and the fields its data source gives.
    /// </summary>
    public class ReportExplorer : UserControl
    {
        private readonly ListBox mItems = new ListBox();
        private Designer mDesigner;

        public ReportExplorer()
        {
            mItems.Dock = DockStyle.Fill;
            Controls.Add(mItems);
        }

        public Designer ReportDesigner
        {
            get { return mDesigner; }
            set
            {
                if (mDesigner != null)
                {
                    mDesigner.LayoutChanged -= OnLayoutChanged;
                }
                mDesigner = value;
                if (mDesigner != null)
                {
                    mDesigner.LayoutChanged += OnLayoutChanged;
                    OnLayoutChanged(mDesigner, null);
                }
            }
        }

        private void OnLayoutChanged(object sender, LayoutChangedArgs e)
        {
            mItems.Items.Clear();
            var report = (SectionReport)mDesigner.Report;
            foreach (Section section in report.Sections)
            {
                mItems.Items.Add(section.Type + ": " + section.Name);
            }
            foreach (Field field in report.Fields)
            {
                mItems.Items.Add("Field: " + field.Name);
            }
        }
    }
}

namespace GrapeCity.ActiveReports.Design.Resources
{
    using System.Drawing;

    /// <summary>
    /// Small command images for the host's menus, drawn on first use.
    /// </summary>
    public static class Images
    {
        private static Image sNewReport, sOpen, sSave;

        public static Image CmdNewReport => sNewReport ?? (sNewReport = Draw(Color.White, Color.SteelBlue));

        public static Image CmdOpen => sOpen ?? (sOpen = Draw(Color.Khaki, Color.DarkGoldenrod));

        public static Image CmdSave => sSave ?? (sSave = Draw(Color.SteelBlue, Color.Navy));

        private static Image Draw(Color fill, Color border)
        {
            var bitmap = new Bitmap(16, 16);
            using (Graphics g = Graphics.FromImage(bitmap))
            using (var brush = new SolidBrush(fill))
            using (var pen = new Pen(border))
            {
                g.FillRectangle(brush, 2, 2, 12, 12);
                g.DrawRectangle(pen, 2, 2, 12, 12);
            }
            return bitmap;
        }
    }
}
