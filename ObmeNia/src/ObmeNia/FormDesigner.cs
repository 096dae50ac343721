/*
 * Hosts a section-report designer that keeps each .rpx layout paired with a query file of the same
 * base name and an .xml extension. FormDesignerLoad builds the toolbars and File menu, and
 * CreateFileMenu attaches the dialogs' FileOk handlers, so opening and saving only work after the
 * form has loaded. Opening reads the layout, then the query, turns the query into SQL and runs it
 * against ConnectionString, binding the result to the report. The query builder window hands back
 * new queries through LoadNewQueryEvent, which goes through the same binding path. Every layout
 * change sets CanShrink on detail sections and on text, rich text and report info controls.
 */
using System;
using System.ComponentModel;
using System.Data.SqlClient;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Korzh.EasyQuery;
using Korzh.EasyQuery.Db;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.ReportExplorer;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Toolbox;
using GrapeCity.ActiveReports.SectionReportModel;
using AlriTra.Common;
using Common.Resources;

namespace ObmeNia
{
    public partial class FormDesigner : Form
    {
        /// <summary>
        /// Replaced by a new instance each time a query is created or modified;
        /// FileOpenDialogFileOk reads DradetoDbModel from whichever instance is current.
        /// </summary>
        private QueryBuilderForm mQueryBuilderForm;
        /// <summary>
        /// Null until a query is created or opened; mQueryText holds the SQL built from it and is
        /// what LoadQueryIntoReport runs.
        /// </summary>
        private Query mQuery = null;
        private string mQueryText = null;
        /// <summary>
        /// Only the file name part of this path is used, to prefill the save dialog in OnSave.
        /// </summary>
        private string mFullReportName = null;
        /// <summary>
        /// Created in the constructor, but their filters and FileOk handlers are set later, in
        /// CreateFileMenu.
        /// </summary>
        private readonly OpenFileDialog mFileOpenDialog = null;
        private readonly SaveFileDialog mFileSaveDialog = null;

        public string ConnectionString { get; set; }

        public FormDesigner(string connection)
        {
            InitializeComponent();
            ConnectionString = connection;
            // Created here so an opened query file can be read against its model before the user
            // has opened the query builder.
            mQueryBuilderForm = new QueryBuilderForm(ConnectionString);

            mFileOpenDialog = new OpenFileDialog { InitialDirectory = QueryBuilderForm.GetStartingDirectory() };
            mFileSaveDialog = new SaveFileDialog { InitialDirectory = QueryBuilderForm.GetStartingDirectory() };
        }

        private void OnOpenFile(object sender, EventArgs e)
        {
            // The result of ShowDialog is ignored; the loading work runs in FileOpenDialogFileOk,
            // which is raised only when the user confirms a file.
            mFileOpenDialog.ShowDialog();
        }

        void FileOpenDialogFileOk(object sender, CancelEventArgs e)
        {
            // Layout and query load in separate try blocks, so a layout that fails to load still
            // lets the query be read, and the reverse.
            try
            {
                //load report
                mFullReportName = mFileOpenDialog.FileName;
                Text = GUIStrings.DesignerTitle + ":  " + Path.GetFileName(mFullReportName);
                using (XmlTextReader layoutReader = new XmlTextReader(mFullReportName))
                {
                    // A fresh report is created first so the layout loads into an empty report;
                    // the SectionReport cast throws if the designer holds another report type,
                    // which lands in the catch below.
                    arDesigner.NewReport();
                    ((SectionReport)arDesigner.Report).LoadLayout(layoutReader);
                }
            }
            catch (Exception ex)
            {
                var error = $"{GUIStrings.FailedToOpenReport}: {ex}";
                Log.Write(error);
                MessageBox.Show(error);
            }

            try
            {
                //load query
                DbQuery query = new DbQuery { Model = mQueryBuilderForm.DradetoDbModel };
                // For example C:\Reports\sales.rpx gives C:\Reports\sales.xml.
                string queryFileName = GetQueryNameFromReportName(mFileOpenDialog.FileName);
                query.LoadFromFile(queryFileName);
                mQuery = query;
                mQueryText = QueryBuilderForm.GetSqlFromQuery(mQuery);
                // LoadQueryIntoReport catches its own errors, so the catch below only sees
                // failures in reading the file or building the SQL.
                LoadQueryIntoReport();
            }
            catch (Exception ex)
            {
                var error = $"{GUIStrings.FailedToOpenQuery}:  {ex}";
                Log.Write(error);
                MessageBox.Show(error);
            }
        }

        void FileSaveDialogFileOk(object sender, CancelEventArgs e)
        {
            string fileName = mFileSaveDialog.FileName;

            try
            {
                if (!String.IsNullOrEmpty(fileName))
                {
                    // OpenFile opens the path chosen in the dialog, and the layout XML is written
                    // straight into that stream.
                    Stream outputStream = mFileSaveDialog.OpenFile();
                    XmlTextWriter layoutWriter = new XmlTextWriter(outputStream, null);
                    ((SectionReport)arDesigner.Report).SaveLayout(layoutWriter);
                    layoutWriter.Close();
                    outputStream.Close();

                    //save query
                    string queryFilePath = GetQueryNameFromReportName(mFileSaveDialog.FileName);
                    // The query file sits beside the report, so this folder normally exists
                    // already; CreateDirectory does nothing in that case.
                    Directory.CreateDirectory(Path.GetDirectoryName(queryFilePath));
                    // mQuery stays null until a query has been created or opened, so saving a
                    // layout alone writes no query file.
                    mQuery?.SaveToFile(queryFilePath);
                }
                else
                {
                    MessageBox.Show(GUIStrings.NoFileNameProvided);
                }
            }
            catch (Exception ex)
            {
                var error = $"{GUIStrings.FailedToSaveReport}: {ex.Message}";
                Log.Write(error);
                MessageBox.Show(error);
            }
        }

        /// <summary>
        /// Swaps the extension for .xml, so "sales.rpx" becomes "sales.xml"; a name with no
        /// extension comes back unchanged.
        /// </summary>
        string GetQueryNameFromReportName(string reportName)
        {
            string extension = Path.GetExtension(reportName);
            if (!String.IsNullOrEmpty(extension))
            {
                return reportName.Substring(0, reportName.Length - extension.Length) + ".xml";
            }
            return reportName;
        }

        private void OnCreateQuery(object sender, EventArgs e)
        {
            // Each call builds a new builder window and subscribes to its event, so only this
            // newest window is tracked in mQueryBuilderForm.
            mQueryBuilderForm = new QueryBuilderForm(ConnectionString);
            mQueryBuilderForm.Owner = this;
            mQueryBuilderForm.LoadNewQueryEvent += OnLoadNewQueryEvent;
            mQueryBuilderForm.Show();
        }

        private void OnModifyCurrentQuery(object sender, EventArgs e)
        {
            // Passes the current query, which is still null when no query has been created or
            // opened.
            mQueryBuilderForm = new QueryBuilderForm(ConnectionString, mQuery);
            mQueryBuilderForm.Owner = this;
            mQueryBuilderForm.LoadNewQueryEvent += OnLoadNewQueryEvent;
            mQueryBuilderForm.Show();
        }

        private void OnLoadNewQueryEvent(Query data)
        {
            mQuery = data;
            mQueryText = QueryBuilderForm.GetSqlFromQuery(data);
            // Closes the window held in mQueryBuilderForm, which is the most recently opened
            // builder.
            mQueryBuilderForm.Close();
            LoadQueryIntoReport();
        }

        /// <summary>
        /// Runs mQueryText against SQL Server, fills a DataSet table named "Temp" and binds it as
        /// the report's data source; it does nothing when ConnectionString is null, and errors are
        /// logged and shown, not rethrown.
        /// </summary>
        private void LoadQueryIntoReport()
        {
            try
            {
                if (ConnectionString != null)
                {
                    System.Data.DataSet dataSet = new System.Data.DataSet();
                    using (SqlConnection connection = new SqlConnection(ConnectionString))
                    using (SqlDataAdapter dataAdapter = new SqlDataAdapter(mQueryText, connection))
                    {
                        connection.Open();
                        dataAdapter.Fill(dataSet, "Temp");
                    }
                    SectionReport report = (SectionReport)arDesigner.Report;
                    report.DataSource = dataSet;
                    // DataTable.ToString returns the table name when no display expression is set,
                    // so DataMember becomes "Temp".
                    report.DataMember = dataSet.Tables[0].ToString();
                }
            }
            catch (Exception e)
            {
                Log.Write("Unable to load query into report. {0}", e);
                MessageBox.Show(GUIStrings.FailedToAddQueryToReport);
            }
        }

        private void OnNew(object sender, EventArgs e)
        {
            // ConfirmSaveChanges returns false only when the user cancels, in which case the
            // current report is kept.
            if (ConfirmSaveChanges())
            {
                // Sets a suggested name for the unsaved report; OnSave later keeps only the file
                // name part.
                mFullReportName = mFileSaveDialog.InitialDirectory + "\\" + GUIStrings.NewReport + ".rpx";
                Text = GUIStrings.DesignerTitle + ":  " + GUIStrings.NewReport + ".rpx";
                arDesigner.ExecuteAction(DesignerAction.NewStdReport);
            }
        }

        private void OnExport(object sender, EventArgs e)
        {
            try
            {
                SectionReport report = (SectionReport)arDesigner.Report;
                // Run renders the report with its current data source so that Document holds pages
                // before it is handed to the export window.
                report.Run();
                ExportProperties exportProperties = new ExportProperties(report.Document);
                exportProperties.Show();
            }
            catch (Exception ex)
            {
                string error = string.Format("{0}: {1}", GUIStrings.FailedToExportReport, ex);
                MessageBox.Show(error);
            }
        }

        private void OnSave(object sender, EventArgs e)
        {
            // The dialog gets only the file name; its folder comes from InitialDirectory.
            mFileSaveDialog.FileName = Path.GetFileName(mFullReportName);
            mFileSaveDialog.ShowDialog();
        }

        private void OnExit(object sender, EventArgs e)
        {
            Close();
        }

        private void FormDesignerLoad(object sender, EventArgs e)
        {
            Text = GUIStrings.DesignerTitle + ":  " + GUIStrings.NewReport + ".rpx";
            // Gives the unsaved report a default name before anything is opened.
            mFullReportName = mFileSaveDialog.InitialDirectory + GUIStrings.NewReport + ".rpx";

            // set the designer toolbox
            arDesigner.Toolbox = arToolbox;
            arDesigner.ShowDataSourceIcon = false;

            var toolStrips = arDesigner.CreateToolStrips(DesignerToolStrips.File);
            var toolbar = toolStrips[0];
            // The Query item is added at the end of the File tool strip.
            toolbar.Items.Add("Query");

            // Relies on the File strip holding three items before the added Query item, so that
            // index 3 is that item and it is a drop-down; index 0 is taken as the File drop-down.
            var toolbarItem = (ToolStripDropDownItem)toolbar.Items[3];
            toolbarItem.DropDownItems.Add(new ToolStripMenuItem("Create Query", null, OnCreateQuery));
            toolbarItem.DropDownItems.Add(new ToolStripMenuItem("Modfiy Current Query", null, OnModifyCurrentQuery));
            var firstToolBarItem = (ToolStripDropDownItem)toolbar.Items[0];
            // Must run here because it also sets up the open and save dialogs' filters and FileOk
            // handlers.
            CreateFileMenu(firstToolBarItem);

            ToolStripPanel topToolStripPanel = ToolStripContainer1.TopToolStripPanel;
            // The second argument of Join is the row: File on row 0, Edit, Format and Report on
            // row 1, TextFormat and Zoom on row 2.
            topToolStripPanel.Join(toolbar, 0);
            topToolStripPanel.Join(arDesigner.CreateToolStrips(DesignerToolStrips.Edit)[0], 1);
            topToolStripPanel.Join(arDesigner.CreateToolStrips(DesignerToolStrips.Format)[0], 1);
            topToolStripPanel.Join(arDesigner.CreateToolStrips(DesignerToolStrips.Report)[0], 1);
            topToolStripPanel.Join(arDesigner.CreateToolStrips(DesignerToolStrips.TextFormat)[0], 2);
            topToolStripPanel.Join(arDesigner.CreateToolStrips(DesignerToolStrips.Zoom)[0], 2);
            // Subscribed so the shrink settings are applied again after every layout change.
            arDesigner.LayoutChanged += OnDesignerLayoutChanged;
        }

        void CreateFileMenu(ToolStripDropDownItem fileMenu)
        {
            // Removes the designer's own File entries, so New, Open, Export, Save and Exit all run
            // this form's handlers.
            fileMenu.DropDownItems.Clear();
            fileMenu.DropDownItems.Add(new ToolStripMenuItem("New", Images.CmdNewReport, OnNew, Keys.Control | Keys.N));
            fileMenu.DropDownItems.Add(new ToolStripMenuItem("Open", Images.CmdOpen, OnOpenFile, Keys.Control | Keys.O));
            fileMenu.DropDownItems.Add(new ToolStripMenuItem("Export", null, OnExport, Keys.Control | Keys.P));
            fileMenu.DropDownItems.Add(new ToolStripMenuItem("Save", Images.CmdSave, OnSave, Keys.Control | Keys.S));
            fileMenu.DropDownItems.Add(new ToolStripSeparator());
            fileMenu.DropDownItems.Add(new ToolStripButton("Exit", null, OnExit));
            mFileOpenDialog.InitialDirectory = QueryBuilderForm.GetStartingDirectory();
            mFileOpenDialog.Filter = "RPX|*.rpx";
            // Called once from FormDesignerLoad; each further call would add another FileOk
            // subscription, so open or save would run again.
            mFileOpenDialog.FileOk += FileOpenDialogFileOk;
            mFileSaveDialog.InitialDirectory = QueryBuilderForm.GetStartingDirectory();
            mFileSaveDialog.Filter = "RPX|*.rpx";
            mFileSaveDialog.FileOk += FileSaveDialogFileOk;
        }

        /// <summary>
        /// Returns true when the report is unchanged or the user answers Yes or No, and false only
        /// on Cancel; Yes runs the designer's own Save action, not this form's save dialog.
        /// </summary>
        private bool ConfirmSaveChanges()
        {
            if (arDesigner.IsDirty)
            {
                DialogResult result = MessageBox.Show(GUIStrings.ReportChanged, "", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                if (result == DialogResult.Cancel) return false;
                else if (result == DialogResult.Yes)
                {
                    arDesigner.ExecuteAction(DesignerAction.Save);
                }
            }
            return true;
        }

        private void OnDesignerLayoutChanged(object sender, LayoutChangedArgs e)
        {
            try
            {
                SectionReport report = (SectionReport)arDesigner.Report;
                // Visits every control of every section; a detail section only gets CanShrink
                // inside the inner loop, so a detail section with no controls is left as it is.
                for (int i = 0; i < report.Sections.Count; i++)
                {
                    for (int j = 0; j < report.Sections[i].Controls.Count; j++)
                    {
                        //setting detail section to shrink and hide when the field hides
                        if (report.Sections[i] is Detail) report.Sections[i].CanShrink = true;

                        //setting textboxes, richtextboxes, and report fields to shrink and hide when the field hides
                        if (report.Sections[i].Controls[j] is GrapeCity.ActiveReports.SectionReportModel.TextBox)
                        {
                            GrapeCity.ActiveReports.SectionReportModel.TextBox textBox = (GrapeCity.ActiveReports.SectionReportModel.TextBox)report.Sections[i].Controls[j];
                            textBox.CanShrink = true;
                        }
                        if (report.Sections[i].Controls[j] is GrapeCity.ActiveReports.SectionReportModel.RichTextBox)
                        {
                            GrapeCity.ActiveReports.SectionReportModel.RichTextBox richTextBox = (GrapeCity.ActiveReports.SectionReportModel.RichTextBox)report.Sections[i].Controls[j];
                            richTextBox.CanShrink = true;
                        }
                        if (report.Sections[i].Controls[j] is GrapeCity.ActiveReports.SectionReportModel.ReportInfo)
                        {
                            GrapeCity.ActiveReports.SectionReportModel.ReportInfo reportInfo = (GrapeCity.ActiveReports.SectionReportModel.ReportInfo)report.Sections[i].Controls[j];
                            reportInfo.CanShrink = true;
                        }
                    }
                }
            }
            catch (InvalidCastException)
            {
                // Raised by the SectionReport cast when the designer holds a report of another
                // type.
                Log.Write(GUIStrings.NoPageReports);
                MessageBox.Show("The custom report designer only supports section reports");
            }
            catch (Exception ex)
            {
                // Any other failure is only logged, with no message to the user.
                Log.Write("OnDesignerLayoutChanged failed: {0}", ex);
            }
        }
    }
}
