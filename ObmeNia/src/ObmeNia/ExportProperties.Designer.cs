namespace ObmeNia
{
	public partial class ExportProperties
	{
		/// <summary>
		/// Designer variable used to keep track of non-visual components.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		
		/// <summary>
		/// Disposes resources used by the form.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// This method is required for Windows Forms designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		private void InitializeComponent()
		{
			splitContainer1 = new System.Windows.Forms.SplitContainer();
			exportfiletextBox = new System.Windows.Forms.TextBox();
			browsebutton = new System.Windows.Forms.Button();
			browselabel = new System.Windows.Forms.Label();
			exporttypecomboBox = new System.Windows.Forms.ComboBox();
			exportTypelabel = new System.Windows.Forms.Label();
			splitContainer2 = new System.Windows.Forms.SplitContainer();
			exportpropertyGrid = new System.Windows.Forms.PropertyGrid();
			exportbutton = new System.Windows.Forms.Button();
			resetbutton = new System.Windows.Forms.Button();
			splitContainer1.Panel1.SuspendLayout();
			splitContainer1.Panel2.SuspendLayout();
			splitContainer1.SuspendLayout();
			splitContainer2.Panel1.SuspendLayout();
			splitContainer2.Panel2.SuspendLayout();
			splitContainer2.SuspendLayout();
			SuspendLayout();
			// 
			// splitContainer1
			// 
			splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
			splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
			splitContainer1.Location = new System.Drawing.Point(0, 0);
			splitContainer1.Name = "splitContainer1";
			splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
			// 
			// splitContainer1.Panel1
			// 
			splitContainer1.Panel1.Controls.Add(exportfiletextBox);
			splitContainer1.Panel1.Controls.Add(browsebutton);
			splitContainer1.Panel1.Controls.Add(browselabel);
			splitContainer1.Panel1.Controls.Add(exporttypecomboBox);
			splitContainer1.Panel1.Controls.Add(exportTypelabel);
			// 
			// splitContainer1.Panel2
			// 
			splitContainer1.Panel2.Controls.Add(splitContainer2);
			splitContainer1.Size = new System.Drawing.Size(512, 452);
			splitContainer1.SplitterDistance = 100;
			splitContainer1.TabIndex = 0;
			// 
			// exportfiletextBox
			// 
			exportfiletextBox.BackColor = System.Drawing.SystemColors.MenuBar;
			exportfiletextBox.Enabled = false;
			exportfiletextBox.Location = new System.Drawing.Point(140, 59);
			exportfiletextBox.Name = "exportfiletextBox";
			exportfiletextBox.Size = new System.Drawing.Size(295, 20);
			exportfiletextBox.TabIndex = 4;
			// 
			// browsebutton
			// 
			browsebutton.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
			browsebutton.Location = new System.Drawing.Point(441, 57);
			browsebutton.Name = "browsebutton";
			browsebutton.Size = new System.Drawing.Size(68, 23);
			browsebutton.TabIndex = 3;
			browsebutton.Text = "Browse";
			browsebutton.UseVisualStyleBackColor = true;
			browsebutton.Click += new System.EventHandler(BrowsebuttonClick);
			// 
			// browselabel
			// 
			browselabel.AutoSize = true;
			browselabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
			browselabel.Location = new System.Drawing.Point(15, 62);
			browselabel.Name = "browselabel";
			browselabel.Size = new System.Drawing.Size(119, 13);
			browselabel.TabIndex = 2;
			browselabel.Text = "File To Be Exported";
			// 
			// exporttypecomboBox
			// 
			exporttypecomboBox.FormattingEnabled = true;
			exporttypecomboBox.Items.AddRange(new object[] { "Excel", "Html", "Tiff", "Pdf", "Rtf", "Text" });
			exporttypecomboBox.Location = new System.Drawing.Point(168, 12);
			exporttypecomboBox.Name = "exporttypecomboBox";
			exporttypecomboBox.Size = new System.Drawing.Size(121, 21);
			exporttypecomboBox.TabIndex = 1;
			exporttypecomboBox.Text = "---Select Export Type---";
			exporttypecomboBox.SelectedIndexChanged += new System.EventHandler(ExporttypecomboBoxSelectedIndexChanged);
			// 
			// exportTypelabel
			// 
			exportTypelabel.AutoSize = true;
			exportTypelabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
			exportTypelabel.Location = new System.Drawing.Point(12, 18);
			exportTypelabel.Name = "exportTypelabel";
			exportTypelabel.Size = new System.Drawing.Size(115, 13);
			exportTypelabel.TabIndex = 0;
			exportTypelabel.Text = "Select Export Type";
			// 
			// splitContainer2
			// 
			splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
			splitContainer2.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
			splitContainer2.Location = new System.Drawing.Point(0, 0);
			splitContainer2.Name = "splitContainer2";
			splitContainer2.Orientation = System.Windows.Forms.Orientation.Horizontal;
			// 
			// splitContainer2.Panel1
			// 
			splitContainer2.Panel1.Controls.Add(exportpropertyGrid);
			// 
			// splitContainer2.Panel2
			// 
			splitContainer2.Panel2.Controls.Add(resetbutton);
			splitContainer2.Panel2.Controls.Add(exportbutton);
			splitContainer2.Size = new System.Drawing.Size(512, 348);
			splitContainer2.SplitterDistance = 300;
			splitContainer2.TabIndex = 0;
			// 
			// exportpropertyGrid
			// 
			exportpropertyGrid.Dock = System.Windows.Forms.DockStyle.Fill;
			exportpropertyGrid.Location = new System.Drawing.Point(0, 0);
			exportpropertyGrid.Name = "exportpropertyGrid";
			exportpropertyGrid.Size = new System.Drawing.Size(512, 300);
			exportpropertyGrid.TabIndex = 0;
			// 
			// exportbutton
			// 
			exportbutton.Enabled = false;
			exportbutton.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
			exportbutton.Location = new System.Drawing.Point(302, 9);
			exportbutton.Name = "exportbutton";
			exportbutton.Size = new System.Drawing.Size(75, 23);
			exportbutton.TabIndex = 0;
			exportbutton.Text = "Export";
			exportbutton.UseVisualStyleBackColor = true;
			exportbutton.Click += new System.EventHandler(ExportbuttonClick);
			// 
			// resetbutton
			// 
			resetbutton.Enabled = false;
			resetbutton.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
			resetbutton.Location = new System.Drawing.Point(383, 9);
			resetbutton.Name = "resetbutton";
			resetbutton.Size = new System.Drawing.Size(75, 23);
			resetbutton.TabIndex = 2;
			resetbutton.Text = "Reset";
			resetbutton.UseVisualStyleBackColor = true;
			resetbutton.Click += new System.EventHandler(ResetbuttonClick);
			// 
			// ExportProperties
			// 
			AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			ClientSize = new System.Drawing.Size(512, 452);
			Controls.Add(splitContainer1);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			Name = "ExportProperties";
			Text = "Export";
			splitContainer1.Panel1.ResumeLayout(false);
			splitContainer1.Panel1.PerformLayout();
			splitContainer1.Panel2.ResumeLayout(false);
			splitContainer1.ResumeLayout(false);
			splitContainer2.Panel1.ResumeLayout(false);
			splitContainer2.Panel2.ResumeLayout(false);
			splitContainer2.ResumeLayout(false);
			ResumeLayout(false);
		}
		private System.Windows.Forms.SplitContainer splitContainer1;
		private System.Windows.Forms.ComboBox exporttypecomboBox;
		private System.Windows.Forms.Label exportTypelabel;
		private System.Windows.Forms.TextBox exportfiletextBox;
		private System.Windows.Forms.Button browsebutton;
		private System.Windows.Forms.Label browselabel;
		private System.Windows.Forms.SplitContainer splitContainer2;
		private System.Windows.Forms.PropertyGrid exportpropertyGrid;
		private System.Windows.Forms.Button exportbutton;
		private System.Windows.Forms.Button resetbutton;
	}
}
