/*
 * Writes a section report document to a file in one of six formats. Choosing a format in the combo
 * box creates a matching exporter, shows its settings in the property grid and sets the file-type
 * filter for the save dialog. Browsing for a target file locks the format and browse controls and
 * enables Export, so the exporter and the chosen format stay in step until Reset. Export writes
 * the document with the held exporter and closes the form.
 */
using System;
using System.IO;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Export.Excel.Section;
using GrapeCity.ActiveReports.Export.Html.Section;
using GrapeCity.ActiveReports.Export.Image.Tiff.Section;
using GrapeCity.ActiveReports.Export.Pdf.Section;
using GrapeCity.ActiveReports.Export.Word.Section;
using GrapeCity.ActiveReports.Export.Xml.Section;

namespace ObmeNia
{
	public partial class ExportProperties : System.Windows.Forms.Form
    {
        /// <summary>
        /// Holds whichever exporter the last format choice created. ExportbuttonClick casts it back
        /// by the combo box text, so both must come from the same selection.
        /// </summary>
        private object mExport;
        private readonly SectionDocument mDocument;
        /// <summary>
        /// Save dialog filter for the current format. It stays empty until a format is chosen, so
        /// browsing before that shows no filter.
        /// </summary>
        private string mFilter = "";
        public ExportProperties(SectionDocument document)
        {
            InitializeComponent();
            mDocument = document;
        }

        private void BrowsebuttonClick(object sender, EventArgs e)
        {
            using (var dialog = new SaveFileDialog())
            {
                dialog.Filter = mFilter;
                // Starts in the parent of the application's startup folder, for example C:\App\bin
                // gives C:\App.
                dialog.InitialDirectory = Path.GetDirectoryName(Application.StartupPath);
                dialog.RestoreDirectory = true;
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    exportbutton.Enabled = true;
                    resetbutton.Enabled = true;
                    exportfiletextBox.Text = dialog.FileName;
                    // Locking the format here keeps mExport matching the selected item that
                    // ExportbuttonClick later switches on.
                    exporttypecomboBox.Enabled = false;
                    browsebutton.Enabled = false;
                }
            }
        
        }

        private void ExportbuttonClick(object sender, EventArgs e)
        {
            // With no format chosen the form stays open and nothing is written.
            if (exporttypecomboBox.SelectedItem == null)
            {
                return;
            }
            switch (exporttypecomboBox.SelectedItem.ToString())
            {
                case "Excel":
                    ((XlsExport)mExport).Export(mDocument, exportfiletextBox.Text);
                    break;
                
                case "Html":
                    ((HtmlExport)mExport).Export(mDocument, exportfiletextBox.Text);
                    break;
                
                case "Pdf":
                    ((PdfExport)mExport).Export(mDocument, exportfiletextBox.Text);
                    break;
                
                case "Rtf":
                    ((RtfExport)mExport).Export(mDocument, exportfiletextBox.Text);
                    break;
                
                case "Text":
                    ((TextExport)mExport).Export(mDocument, exportfiletextBox.Text);
                    break;

                case "Tiff":
                    ((TiffExport) mExport).Export(mDocument, exportfiletextBox.Text);
                    break;
                
            }
            // Runs after any matched export. An exception thrown by an exporter skips it and
            // leaves the form open.
            Close();
        }

        private void ExporttypecomboBoxSelectedIndexChanged(object sender, EventArgs e)
        {
            // Each choice replaces mExport with a new exporter, so settings edited in the grid for
            // the previous one are dropped.
            switch (exporttypecomboBox.SelectedItem.ToString())
            {
                case "Excel":
                    mExport = new XlsExport();
                    exportpropertyGrid.SelectedObject = mExport;
                    mFilter = "excel files (*.xls)|*.xls|All files (*.*)|*.*";
                    break;
                
                case "Html":
                    mExport = new HtmlExport();
                    mFilter = "html files (*.htm)|*.html|All files (*.*)|*.*";
                    break;
                
                case "Pdf":
                    mExport = new PdfExport();
                    mFilter = "pdf files (*.pdf)|*.pdf|All files (*.*)|*.*";
                    break;
                
                case "Rtf":
                    mExport = new RtfExport();
                    mFilter = "rtf files (*.rtf)|*.rtf|All files (*.*)|*.*";
                    break;
                
                case "Text":
                    mExport = new TextExport();
                    mFilter = "txt files (*.txt)|*.txt|All files (*.*)|*.*";
                    break;

                case "Tiff":
                    mExport = new TiffExport();
                    mFilter = "tiff files (*.tiff)|*.tiff|All files (*.*)|*.*";
                    break;

            }
            exportpropertyGrid.SelectedObject = mExport;
        }

        private void ResetbuttonClick(object sender, EventArgs e)
        {
            // Reopens format and file choice. mExport and mFilter keep the earlier format until a
            // new one is selected, and Reset itself stays enabled.
            exportbutton.Enabled = false;
            exporttypecomboBox.Enabled = true;
            browsebutton.Enabled = true;
            exportfiletextBox.Text = "";
        }
	}
}
