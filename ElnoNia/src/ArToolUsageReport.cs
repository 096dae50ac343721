/*
 * Lays out a landscape tool-usage listing (box id, part number, quantity, tool name, times issued)
 * from an in-memory sequence and, when asked, copies it into a one-sheet SpreadBuilder workbook.
 * The constructor sets the captions and creates a measuring Graphics. ReportStart writes the title
 * and sort marker, builds the column-order lookup and writes the sheet's title and header rows.
 * DataInitialize takes an enumerator that FetchData advances once per record, and each detail
 * Format then copies that row's text boxes into the next sheet row. mRowIndex, mColumnIndex and
 * mOrderLookup carry the sheet position between these handlers.
 */
namespace ElnoNia
{
	using Common;
	using Common.Constants;
	using GrapeCity.ActiveReports;
	using GrapeCity.ActiveReports.SectionReportModel;
	using System;
	using System.Collections.Generic;
	using System.Collections;
	using System.ComponentModel;
	using DranoRio.Reports;
	using System.Resources;
	using System.Linq;

	using System.Drawing;

	/// <summary>
	/// Tool usage report.
	/// </summary>
	public class ArToolUsageReport : GrapeCity.ActiveReports.SectionReport
	{
		/// <summary>
		/// This will hold the datasource when the report is filled.
		/// </summary>
		IEnumerator<ToolUsageData> mDatasource;

		/// <summary>
		/// Sequence given to the constructor; a new enumerator over it is taken in
		/// OnDataInitialize.
		/// </summary>
		IEnumerable<ToolUsageData> mToolUsageData;

		String mFilteredBy;

		// Excel Spreadsheet Variables
		private bool mGenerateExcel = false;
		/// <summary>
		/// Next sheet row to write; set to 3 for the header in OnReportStart and advanced after
		/// each detail row.
		/// </summary>
		private int mRowIndex = 0;
		/// <summary>
		/// Position of the current text box among the detail text boxes, in Controls order; reset
		/// to 0 after every row.
		/// </summary>
		private int mColumnIndex = 0;
		private const int SHEET_INDEX = 0;
		/// <summary>
		/// Pixel-unit Graphics taken from a temporary label, used only to measure text widths for
		/// column sizing.
		/// </summary>
		private System.Drawing.Graphics g;
		/// <summary>
		/// For each detail text box, in Controls order, the sheet column it is written to, ranked
		/// by its left edge; built in OnReportStart.
		/// </summary>
		private int[] mOrderLookup;

		/// <summary>
		/// Class constructor
		/// </summary>
		public ArToolUsageReport(IEnumerable<ToolUsageData> data, string filteredBy, TimeZoneInfo timeZone)
				: this(data, filteredBy, timeZone, true)
		{
		}

		/// <summary>
		/// With generateExcel false, no workbook or Graphics is created, and the start and detail
		/// handlers skip all sheet work.
		/// </summary>
		public ArToolUsageReport(IEnumerable<ToolUsageData> data, string filteredBy, TimeZoneInfo timeZone, bool generateExcel)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			mToolUsageData = data;
			mFilteredBy = filteredBy;

			// Each caption goes on both the page-header box and the matching detail box; at
			// ReportStart the detail box still holds the caption, and that text is what the sheet
			// header row copies.
			boxIdHeader.Text = Common.Resources.GUIStrings.BoxID;
			BoxId.Text = Common.Resources.GUIStrings.BoxID;

			partNumberHeader.Text = Common.Resources.GUIStrings.PartNumber;
			PartNumber1.Text = Common.Resources.GUIStrings.PartNumber;

			quantityHeader.Text = Common.Resources.GUIStrings.QuantityHeader;
			Quantity.Text = Common.Resources.GUIStrings.QuantityHeader;

			toolNameHeader.Text = Common.Resources.GUIStrings.ToolName;
			ToolName1.Text = Common.Resources.GUIStrings.ToolName;

			timesIssuedHeader.Text = Common.Resources.GUIStrings.TimesIssuedHeader;
			TimesIssued1.Text = Common.Resources.GUIStrings.TimesIssuedHeader;

			// The run time is shown in the given zone and labelled with that zone's standard-time
			// name, even during daylight saving.
			this.dateRun.Text = $"{TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, timeZone)} : {timeZone.StandardName}";
			this.mGenerateExcel = generateExcel;

			if (this.mGenerateExcel)
			{
				// This workbook is replaced by a new one at each ReportStart.
				this.SpreadBuilderExcelWorkBook = new GrapeCity.SpreadBuilder.Workbook();
				var tempLabel = new System.Windows.Forms.Label();
				this.g = tempLabel.CreateGraphics();
				this.g.PageUnit = GraphicsUnit.Pixel;
			}
		}

		//---------------------------------------------------------------------
		// Public Properties
		//---------------------------------------------------------------------

		public GrapeCity.SpreadBuilder.Workbook SpreadBuilderExcelWorkBook { get; protected set; }

		public DateTime StartDate { get; set; }

		public DateTime EndDate { get; set; }

		public string Sort { get; set; }

		public string Column { get; set; }

		//---------------------------------------------------------------------
		// Event Handlers
		//---------------------------------------------------------------------
		private void OnDetailFormat(object sender, EventArgs e)
		{
			if (this.mGenerateExcel)
			{
				foreach (ARControl item in this.detail.Controls)
				{
					if (item is TextBox)
					{
						// Sends this box to its sheet column, so the columns follow left-to-right
						// page order rather than Controls order.
						int currentColumn = this.mOrderLookup[this.mColumnIndex];

						// Let's grab the column width and see if we need to update it
						// based off the length of the current text
						//
						// 14.4 - 7.2 columns per inch in reports, based off 96 pixels per inch
						// but 14.4 seem to non cause word wrap at 72pt per inch size
						int colWidth = this.SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX]
							.Columns((short)currentColumn).Width;
						var currentTextBox = ((TextBox)item);
						// The text width in pixels times 14.4 gives the SpreadBuilder width; for
						// example, a 50-pixel string gives 720.
						int strWidth = (int)(this.g.MeasureString(currentTextBox.Text, currentTextBox.Font).Width * 14.4);

						// Cap the width at the maximum Excel column width.
						if (strWidth > ReportConstants.MAX_EXCEL_COL_WIDTH)
						{
							strWidth = ReportConstants.MAX_EXCEL_COL_WIDTH;
						}

						// A column's width only grows, so each column ends as wide as its widest
						// capped cell.
						colWidth = colWidth > strWidth ? colWidth : strWidth;

						this.SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX]
							.Columns((short)currentColumn).Width = colWidth;

						this.SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX]
							.Cell(this.mRowIndex, currentColumn)
							.SetValue(((TextBox)item).Text);
						this.mColumnIndex++;
					}
				}

				// Moves to the next sheet row and restarts the column counter so the next record
				// begins at its first box.
				this.mRowIndex++;
				this.mColumnIndex = 0;
			}
		}

		/// <summary>
		/// Gets the datasource.
		/// </summary>
		private IEnumerable<ToolUsageData> GetIEnumerableData()
		{
			return this.mToolUsageData;
		}
		/// <summary>
		/// This method is run once before the first page of the report is generated.
		/// </summary>
		/// <remarks>
		/// Initialization of the Data Source and Active Report's Fields collection is done here.
		/// </remarks>
		private void OnDataInitialize(object sender, EventArgs e)
		{
			//
			// Add any calculated fields that this report may need to the
			// fields collection.
			//
			this.Fields.Add("BoxId");
			// These names must match the DataField of the detail text boxes for the values to
			// appear.
			this.Fields.Add("PartNumber");
			this.Fields.Add("Quantity");
			this.Fields.Add("ToolName");
			this.Fields.Add("TimesIssued");

			// Takes a new enumerator for each run; FetchData consumes one item per call.
			this.mDatasource = this.GetIEnumerableData().GetEnumerator();
		}

		/// <summary>
		/// Fetch data and place in fields.  This will be run before each detail record
		/// is to be printed.
		/// </summary>
		private void OnFetchData(object sender, GrapeCity.ActiveReports.SectionReport.FetchEventArgs eArgs)
		{
			// With an empty sequence, EOF is set on the first call, so no detail rows print and
			// the sheet keeps only its title and header.
			if (this.mDatasource.MoveNext())
			{
				this.Fields["BoxId"].Value = this.mDatasource.Current.BoxId;
				this.Fields["PartNumber"].Value = this.mDatasource.Current.PartNumber;
				this.Fields["Quantity"].Value = this.mDatasource.Current.Quantity;
				this.Fields["ToolName"].Value = this.mDatasource.Current.ToolName;
				this.Fields["TimesIssued"].Value = this.mDatasource.Current.TimesIssued;
				//
				// Notify the Reporting Engine that there is data for the fields.
				// It is important to set this to false if there is valid data!
				//
				eArgs.EOF = false;
			}
			else
			{
				//
				// Notify the Reporting Engine that there are no more records to
				// retrieve.
				//
				eArgs.EOF = true;
			}
		}

		/// <summary>
		/// Requires Column to name a page-header box called "txt" + Column + "Sort" (only
		/// txtTimesIssuedSort exists here). That box gets "^" when Sort is "Asc" and "v" for any
		/// other value, plus the hyperlink "Column:Sort".
		/// </summary>
		private void OnReportStart(object sender, EventArgs e)
		{
			// The start and end dates are shown in the machine's local time with the "g" short
			// date-and-time pattern, while dateRun uses the supplied zone.
			this.reportTitle.Text = string.Format("{0}: {1} = {2}, {3} = {4}",
				Common.Resources.GUIStrings.ToolUsageReportTitle,
				Common.Resources.GUIStrings.StartDate,
				this.StartDate.ToLocalTime().ToString("g"),
				Common.Resources.GUIStrings.EndDate,
				this.EndDate.ToLocalTime().ToString("g"));

			this.filteringBy.Text = mFilteredBy;

			Document.Printer.PrinterName = "";
			((TextBox)this.pageHeader.Controls["txt" + this.Column + "Sort"]).Text = (this.Sort == "Asc" ? "^" : "v");
			((TextBox)this.pageHeader.Controls["txt" + this.Column + "Sort"]).HyperLink = this.Column + ":" + this.Sort;


			// Setup the Excel Spreadsheet
			if (this.mGenerateExcel)
			{
				// The controls do not move between runs, so the lookup is built only once per
				// instance.
				if (this.mOrderLookup == null)
				{
					var colPositions = new List<float>();
					foreach (ARControl item in this.detail.Controls)
					{
						if (item is TextBox)
						{
							colPositions.Add(item.Location.X);
						}
					}
					var data = from x in colPositions
							   select x;

					// Trace: the X positions in Controls order are [1.261, 9.357, 3.719, 0,
					// 3.011]. Pairing them with their index, sorting by X, ranking, then sorting
					// back by index gives [1, 4, 3, 0, 2], so BoxId lands in column 0 and
					// TimesIssued1 in column 4.
					this.mOrderLookup = data
						.Select((x, i) => new KeyValuePair<float, int>(x, i))
						.OrderBy(t => t.Key)
						.Select((t, i) => new KeyValuePair<int, int>(t.Value, i))
						.OrderBy(s => s.Key)
						.Select(s => s.Value)
						.ToArray();
				}

				// Each run starts a new workbook, so Sheets only ever has the sheet added here and
				// SHEET_INDEX 0 refers to it.
				this.SpreadBuilderExcelWorkBook = new GrapeCity.SpreadBuilder.Workbook();
				this.SpreadBuilderExcelWorkBook.Sheets.AddNew();
				this.mRowIndex = 0;

				// Row 0 holds the title in bold 14pt and row 1 holds the filter text, both in
				// column 0.
				this.SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX]
					.Cell(this.mRowIndex, 0).FontBold = true;
				this.SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX]
					.Cell(this.mRowIndex, 0).FontSize = 14;
				this.SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX]
					.Cell(this.mRowIndex, 0).SetValue(this.reportTitle.Text);
				this.SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX]
					.Cell(1, 0).SetValue(this.filteringBy.Text);

				// Row 2 stays blank; the column headings go in row 3 and the data starts at row 4.
				this.mRowIndex = 3;
				// Write our our header
				foreach (ARControl item in this.detail.Controls)
				{
					if (item is TextBox)
					{
						int indexLocation = this.mOrderLookup[this.mColumnIndex];
                        int colWidth = this.SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX]
                            .Columns((short)indexLocation).Width;
						var currentTextBox = ((TextBox)item);

						this.SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX]
                            .Cell(this.mRowIndex, indexLocation).FontBold = true;
						this.SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX]
                            .Cell(this.mRowIndex, indexLocation).FontSize = 12;

						// Measures with the cell's own font at 12pt bold so the width fits the
						// header as it appears in the sheet.
						Font font = new Font(
							 this.SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX]
								 .Cell(this.mRowIndex, indexLocation).FontName, 12, FontStyle.Bold);

						// Uses the same 14.4 factor as the detail rows, but header widths are not
						// capped.
						int strWidth = (int)(this.g.MeasureString(currentTextBox.Text, font).Width * 14.4);

						colWidth = colWidth > strWidth ? colWidth : strWidth;

						this.SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX]
							.Columns((short)indexLocation).Width = colWidth;

						this.SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX]
							.Cell(this.mRowIndex, indexLocation)
							.SetValue(((TextBox)item).Text);
						this.mColumnIndex++;
					}
				}

				// Leaves mRowIndex at 4 for the first detail row.
				this.mRowIndex++;
				this.mColumnIndex = 0;
			}
		}

		//---------------------------------------------------------------------
		// Dispose
		//---------------------------------------------------------------------
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		#region ActiveReports Designer generated code
		private PageHeader pageHeader;
		private Detail detail;
		private PageFooter pageFooter;
		private TextBox reportTitle;
		private ReportHeader reportHeader1;
		private ReportFooter reportFooter1;
		private TextBox partNumberHeader;
		private TextBox toolNameHeader;
		private TextBox timesIssuedHeader;
		private TextBox PartNumber1;
		private TextBox TimesIssued1;
		private TextBox ToolName1;
		private TextBox PageNumber1;
		private TextBox txtTimesIssuedSort;
		private TextBox dateRun;
		private TextBox quantityHeader;
		private TextBox boxIdHeader;
		private TextBox BoxId;
		private TextBox Quantity;
		private TextBox filteringBy;
		/// <summary>
		/// The order in the detail AddRange sets the order mColumnIndex walks. Each detail box's
		/// Left sets its sheet column through mOrderLookup, and its DataField links it to a field
		/// registered in OnDataInitialize.
		/// </summary>
		private void InitializeComponent()
		{
			//----------------------
			// Class Constructor
			//----------------------
			ResourceManager reportResourceManager = new ResourceManager(typeof(ArToolUsageReport));

			//--------------
			// Sections
			//--------------
			this.pageHeader = new PageHeader();
			this.detail = new Detail();
			this.pageFooter = new PageFooter();
			this.reportHeader1 = new ReportHeader();
			this.reportFooter1 = new ReportFooter();

			//---------------------------------------------------
			// Players (Whose sections are different from the
			// parent section)
			//---------------------------------------------------
			this.reportTitle = new TextBox();
			this.filteringBy = new TextBox();

			//------------------------
			// Page Header Controls
			//------------------------
			this.partNumberHeader = new TextBox();
			this.toolNameHeader = new TextBox();
			this.timesIssuedHeader = new TextBox();
			this.txtTimesIssuedSort = new TextBox();
			this.dateRun = new TextBox();
			this.quantityHeader = new TextBox();
			this.boxIdHeader = new TextBox();

			//--------------------
			// Detail Controls
			//--------------------
			this.PartNumber1 = new TextBox();
			this.TimesIssued1 = new TextBox();
			this.ToolName1 = new TextBox();
			this.BoxId = new TextBox();
			this.Quantity = new TextBox();

			//-----------------
			// Page Footer
			//----------------
			this.PageNumber1 = new TextBox();

			((System.ComponentModel.ISupportInitialize)(this.partNumberHeader)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.toolNameHeader)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.timesIssuedHeader)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.txtTimesIssuedSort)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.dateRun)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.quantityHeader)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.boxIdHeader)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.PartNumber1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.TimesIssued1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ToolName1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.BoxId)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.Quantity)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.PageNumber1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.reportTitle)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.filteringBy)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();

			//------------------------
			// Page Header
			//------------------------
			this.pageHeader.Controls.AddRange(new ARControl[] { this.partNumberHeader, this.toolNameHeader, this.timesIssuedHeader, this.txtTimesIssuedSort, this.dateRun, this.quantityHeader, this.boxIdHeader });
			this.pageHeader.Height = 0.5520833F;
			this.pageHeader.Name = "pageHeader";

			//-------------------------------
			// Page Header Section Controls
			//-------------------------------
			this.partNumberHeader.Height = 0.1979167F;
			this.partNumberHeader.Left = 1.261F;
			this.partNumberHeader.Name = "partNumberHeader";
			this.partNumberHeader.Style = "background-color: LightGrey";
			this.partNumberHeader.Text = "textBox1";
			this.partNumberHeader.Top = 0.333F;
			this.partNumberHeader.Width = 1.75F;

			this.toolNameHeader.Height = 0.1979167F;
			this.toolNameHeader.Left = 3.719F;
			this.toolNameHeader.Name = "toolNameHeader";
			this.toolNameHeader.Style = "background-color: LightGrey";
			this.toolNameHeader.Text = "textBox2";
			this.toolNameHeader.Top = 0.333F;
			this.toolNameHeader.Width = 5.638F;

			this.timesIssuedHeader.Height = 0.1979167F;
			this.timesIssuedHeader.Left = 9.357F;
			this.timesIssuedHeader.Name = "timesIssuedHeader";
			this.timesIssuedHeader.Style = "background-color: LightGrey";
			this.timesIssuedHeader.Text = "textBox3";
			this.timesIssuedHeader.Top = 0.333F;
			this.timesIssuedHeader.Width = 0.875F;

			this.txtTimesIssuedSort.Height = 0.2F;
			this.txtTimesIssuedSort.HyperLink = "TimesIssued:Asc";
			this.txtTimesIssuedSort.Left = 10.356F;
			this.txtTimesIssuedSort.Name = "txtTimesIssuedSort";
			this.txtTimesIssuedSort.Style = "font-size: 18pt; font-weight: bold; text-align: center";
			this.txtTimesIssuedSort.Text = "^";
			this.txtTimesIssuedSort.Top = 0.331F;
			this.txtTimesIssuedSort.Width = 0.1570001F;

			this.dateRun.Height = 0.1979167F;
			this.dateRun.Left = 0F;
			this.dateRun.Name = "dateRun";
			this.dateRun.Text = "textBox1";
			this.dateRun.Top = 0.07300001F;
			this.dateRun.Width = 6.01F;

			this.quantityHeader.Height = 0.1979167F;
			this.quantityHeader.Left = 3.011F;
			this.quantityHeader.Name = "quantityHeader";
			this.quantityHeader.Style = "background-color: LightGrey";
			this.quantityHeader.Text = "textBox1";
			this.quantityHeader.Top = 0.333F;
			this.quantityHeader.Width = 0.7080002F;

			this.boxIdHeader.Height = 0.1979167F;
			this.boxIdHeader.Left = 0F;
			this.boxIdHeader.Name = "boxIdHeader";
			this.boxIdHeader.Style = "background-color: LightGrey";
			this.boxIdHeader.Text = "textBox1";
			this.boxIdHeader.Top = 0.333F;
			this.boxIdHeader.Width = 1.261F;

			//----------------
			// Detail
			//----------------
			this.detail.CanShrink = true;
			this.detail.Controls.AddRange(new ARControl[] { this.PartNumber1, this.TimesIssued1, this.ToolName1, this.BoxId, this.Quantity });
			this.detail.Name = "detail";
			this.detail.Format += OnDetailFormat;

			//---------------------
			// Detail Controls
			//---------------------
			this.PartNumber1.CanShrink = true;
			this.PartNumber1.DataField = "PartNumber";
			this.PartNumber1.Height = 0.25F;
			this.PartNumber1.Left = 1.261F;
			this.PartNumber1.Name = "PartNumber1";
			this.PartNumber1.Style = "color: Black; text-align: left";
			this.PartNumber1.Text = "PartNumber";
			this.PartNumber1.Top = 0F;
			this.PartNumber1.Width = 1.75F;

			this.TimesIssued1.CanShrink = true;
			this.TimesIssued1.DataField = "TimesIssued";
			this.TimesIssued1.Height = 0.25F;
			this.TimesIssued1.Left = 9.357F;
			this.TimesIssued1.Name = "TimesIssued1";
			this.TimesIssued1.Style = "color: Black; text-align: center";
			this.TimesIssued1.Text = "TimesIssued";
			this.TimesIssued1.Top = 0F;
			this.TimesIssued1.Width = 0.875F;

			this.ToolName1.CanShrink = true;
			this.ToolName1.DataField = "ToolName";
			this.ToolName1.Height = 0.25F;
			this.ToolName1.Left = 3.719F;
			this.ToolName1.Name = "ToolName1";
			this.ToolName1.Style = "color: Black; text-align: left";
			this.ToolName1.Text = "ToolName";
			this.ToolName1.Top = 0F;
			this.ToolName1.Width = 5.638F;

			this.BoxId.CanShrink = true;
			this.BoxId.DataField = "BoxId";
			this.BoxId.Height = 0.25F;
			this.BoxId.Left = 0F;
			this.BoxId.Name = "BoxId";
			this.BoxId.Text = "BoxId";
			this.BoxId.Top = 0F;
			this.BoxId.Width = 1.261F;

			this.Quantity.CanShrink = true;
			this.Quantity.DataField = "Quantity";
			this.Quantity.Height = 0.25F;
			this.Quantity.Left = 3.011F;
			this.Quantity.Name = "Quantity";
			this.Quantity.Text = "Quantity";
			this.Quantity.Top = 0F;
			this.Quantity.Width = 0.7080002F;


			//---------------
			// Page Footer
			//---------------
			this.pageFooter.Controls.AddRange(new ARControl[] { this.PageNumber1 });
			this.pageFooter.Height = 0.2504722F;
			this.pageFooter.Name = "pageFooter";

			//----------------------------------
			// Page Footer Controls
			//----------------------------------
			this.PageNumber1.CanGrow = false;
			this.PageNumber1.Height = 0.1534722F;
			this.PageNumber1.Left = 6.186F;
			this.PageNumber1.Name = "PageNumber1";
			this.PageNumber1.Style = "background-color: White; color: Black; text-align: left";
			this.PageNumber1.SummaryRunning = SummaryRunning.All;
			this.PageNumber1.SummaryType = SummaryType.PageCount;
			this.PageNumber1.Text = "PageNumber";
			this.PageNumber1.Top = 0F;
			this.PageNumber1.Width = 0.6597222F;

			//-----------------------
			// Player Controls
			//-----------------------
			this.reportTitle.Height = 0.2F;
			this.reportTitle.Left = 0F;
			this.reportTitle.Name = "reportTitle";
			this.reportTitle.Text = "textBox1";
			this.reportTitle.Top = 0.05F;
			this.reportTitle.Width = 9.51F;

			// 
			// Document Header: 
			// 
			this.reportHeader1.Height = 0.5629167F;
			this.reportHeader1.Name = "reportHeader1";
			this.reportHeader1.Controls.AddRange(new ARControl[] { this.reportTitle, this.filteringBy });

			this.filteringBy.Height = 0.1979167F;
			this.filteringBy.Left = 0.479F;
			this.filteringBy.Name = "filteringBy";
			this.filteringBy.Text = "textBox1";
			this.filteringBy.Top = 0.365F;
			this.filteringBy.Width = 9.031F;

			// 
			// Document Footer: 
			// 
			this.reportFooter1.Name = "reportFooter1";

			//-----------------------
			// Report-Level Settings
			//-----------------------
			this.MasterReport = false;
			this.PageSettings.Margins.Bottom = 0.5F;
			this.PageSettings.Margins.Left = 0.25F;
			this.PageSettings.Margins.Right = 0.25F;
			this.PageSettings.Margins.Top = 0.5F;
			this.PageSettings.Orientation = GrapeCity.ActiveReports.Document.Section.PageOrientation.Landscape;
			this.PageSettings.PaperHeight = 11F;
			this.PageSettings.PaperWidth = 8.5F;
			this.PrintWidth = 10.513F;
			this.Sections.Add(this.reportHeader1);
			this.Sections.Add(this.pageHeader);
			this.Sections.Add(this.detail);
			this.Sections.Add(this.pageFooter);
			this.Sections.Add(this.reportFooter1);

			//-------------------
			// Stylesheets
			//-------------------
			this.StyleSheet.Add(new DDCssLib.StyleSheetRule("font-family: Arial; font-style: normal; text-decoration: none; font-weight: normal; font-size: 10pt; color: Black", "Normal"));
			this.StyleSheet.Add(new DDCssLib.StyleSheetRule("font-size: 16pt; font-weight: bold", "Heading1", "Normal"));
			this.StyleSheet.Add(new DDCssLib.StyleSheetRule("font-family: Times New Roman; font-size: 14pt; font-weight: bold; font-style: italic", "Heading2", "Normal"));
			this.StyleSheet.Add(new DDCssLib.StyleSheetRule("font-size: 13pt; font-weight: bold", "Heading3", "Normal"));

			//------------------------
			// Event Handlers
			//------------------------
			this.FetchData += new GrapeCity.ActiveReports.SectionReport.FetchEventHandler(this.OnFetchData);
			this.ReportStart += new EventHandler(this.OnReportStart);

			this.DataInitialize += OnDataInitialize;
			((System.ComponentModel.ISupportInitialize)(this.partNumberHeader)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.toolNameHeader)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.timesIssuedHeader)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.txtTimesIssuedSort)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dateRun)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.quantityHeader)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.boxIdHeader)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.PartNumber1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.TimesIssued1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ToolName1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.BoxId)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.Quantity)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.PageNumber1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.reportTitle)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.filteringBy)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}
		#endregion
	}
}
