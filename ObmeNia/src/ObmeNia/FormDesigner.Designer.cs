namespace ObmeNia
{
    partial class FormDesigner
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormDesigner));
            this.ToolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.arToolbox = new GrapeCity.ActiveReports.Design.Toolbox.Toolbox();
            this.arPropertyGrid = new System.Windows.Forms.PropertyGrid();
            this.arReportExplorer = new GrapeCity.ActiveReports.Design.ReportExplorer.ReportExplorer();
            this.arDesigner = new GrapeCity.ActiveReports.Design.Designer();
            this.pdfExport1 = new GrapeCity.ActiveReports.Export.Pdf.Section.PdfExport();
            this.ToolStripContainer1.ContentPanel.SuspendLayout();
            this.ToolStripContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.arToolbox)).BeginInit();
            this.SuspendLayout();
            // 
            // ToolStripContainer1
            // 
            this.ToolStripContainer1.ContentPanel.Controls.Add(this.splitContainer1);
            this.ToolStripContainer1.ContentPanel.Size = new System.Drawing.Size(1190, 602);
            this.ToolStripContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ToolStripContainer1.Location = new System.Drawing.Point(0, 0);
            this.ToolStripContainer1.Name = "ToolStripContainer1";
            this.ToolStripContainer1.Size = new System.Drawing.Size(1190, 627);
            this.ToolStripContainer1.TabIndex = 0;
            this.ToolStripContainer1.Text = "toolStripContainer1";
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Panel1.Controls.Add(this.arToolbox);
            this.splitContainer1.Panel2.Controls.Add(this.arPropertyGrid);
            this.splitContainer1.Panel2.Controls.Add(this.arReportExplorer);
            this.splitContainer1.Panel2.Controls.Add(this.arDesigner);
            this.splitContainer1.Size = new System.Drawing.Size(1190, 602);
            this.splitContainer1.SplitterDistance = 189;
            this.splitContainer1.TabIndex = 0;
            // 
            // arToolbox
            // 
            this.arToolbox.DesignerHost = null;
            this.arToolbox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.arToolbox.Location = new System.Drawing.Point(0, 0);
            this.arToolbox.Name = "arToolbox";
            this.arToolbox.Size = new System.Drawing.Size(189, 602);
            this.arToolbox.TabIndex = 4;
            // 
            // arPropertyGrid
            // 
            this.arPropertyGrid.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.arPropertyGrid.Location = new System.Drawing.Point(799, 297);
            this.arPropertyGrid.Name = "arPropertyGrid";
            this.arPropertyGrid.Size = new System.Drawing.Size(195, 265);
            this.arPropertyGrid.TabIndex = 3;
            this.arPropertyGrid.CommandsVisibleIfAvailable = false;
            // 
            // arReportExplorer
            // 
            this.arReportExplorer.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.arReportExplorer.Location = new System.Drawing.Point(799, 25);
            this.arReportExplorer.Name = "arReportExplorer";
            this.arReportExplorer.ReportDesigner = this.arDesigner;
            this.arReportExplorer.Size = new System.Drawing.Size(195, 266);
            this.arReportExplorer.TabIndex = 2;
            // 
            // arDesigner
            // 
            this.arDesigner.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.arDesigner.IsDirty = false;
            this.arDesigner.Location = new System.Drawing.Point(3, 3);
            this.arDesigner.LockControls = false;
            this.arDesigner.Name = "arDesigner";
            this.arDesigner.PreviewPages = 10;
            this.arDesigner.PromptUser = true;
            this.arDesigner.PropertyGrid = this.arPropertyGrid;
            this.arDesigner.ReportTabsVisible = true;
            this.arDesigner.ShowDataSourceIcon = true;
            this.arDesigner.Size = new System.Drawing.Size(991, 587);
            this.arDesigner.TabIndex = 1;
            this.arDesigner.Toolbox = null;
            this.arDesigner.ToolBoxItem = null;
            // 
            // FormDesigner
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1190, 627);
            this.Controls.Add(this.ToolStripContainer1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "FormDesigner";
            this.Load += new System.EventHandler(this.FormDesignerLoad);
            this.ToolStripContainer1.ContentPanel.ResumeLayout(false);
            this.ToolStripContainer1.ResumeLayout(false);
            this.ToolStripContainer1.PerformLayout();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.arToolbox)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.ToolStripContainer ToolStripContainer1;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private GrapeCity.ActiveReports.Design.Toolbox.Toolbox arToolbox;
        private System.Windows.Forms.PropertyGrid arPropertyGrid;
        private GrapeCity.ActiveReports.Design.ReportExplorer.ReportExplorer arReportExplorer;
        private GrapeCity.ActiveReports.Design.Designer arDesigner;
        private GrapeCity.ActiveReports.Export.Pdf.Section.PdfExport pdfExport1;
    }
}
