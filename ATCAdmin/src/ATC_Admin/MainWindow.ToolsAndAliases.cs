/*
 * Handles the tool-alias tab and the tools (inventory) search tab of the main window, with
 * filtering, Excel export and context-menu jumps to other tabs. Each grid shows an ICollectionView
 * whose Filter predicate reads the filter controls on the page directly. Checkbox changes refresh
 * the view at once, while text changes go through StartFilterDelay. The tools view is only built
 * the first time its tab is selected, so code that refreshes it must run after that. The export
 * reads the filtered view on a BackgroundWorker while the UI shows a wait screen.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using DranoRio;
using DranoRio.DisplayClasses;
using Common;
using Common.Resources;
using AlriTra.Common;
using Microsoft.Win32;
using MenuItem = System.Windows.Controls.MenuItem;
using MessageBox = System.Windows.MessageBox;
using Point = System.Windows.Point;

namespace ATC_Admin
{
	public partial class MainWindow : INotifyPropertyChanged
	{
		#region ToolAliasPageEvents

		/// <summary>
		/// Opens the alias editor for the clicked row. A single ToolAliasWindow is created on first
		/// use and reused, so later double-clicks only call Show with the new selection.
		/// </summary>
		private void OnToolAliasesGridDoubleClick( object sender, MouseButtonEventArgs e )
		{
			// ContainerFromElement walks up from the clicked element to the grid's item container.
			// Clicks on headers, scroll bars or empty space yield no DataGridRow and are ignored.
			// When OriginalSource is null the check is skipped.
			if(e.OriginalSource != null && !(ItemsControl.ContainerFromElement((DataGrid)sender, e.OriginalSource as DependencyObject) is DataGridRow))
			{
				return;
			}
			
			CurrentSelectedToolAlias = (InventoryAliasDisplay)ToolAliasesPageDataGrid.SelectedItem;
			// The click can land on a row while SelectedItem is still null, so there is nothing to
			// show.
			if(CurrentSelectedToolAlias == null) return;

			// Constructor arguments, including ListOfToolAliases, come only from the first
			// double-click; later calls reuse that instance.
			if( mToolAliasWindow == null )
			{
				mToolAliasWindow = new ToolAliasWindow(mMediator, ListOfToolAliases, CurrentSelectedToolAlias){ Owner = this };
			}
			mToolAliasWindow.Show(CurrentSelectedToolAlias);
		}

		private void OnToolAliasesPageDataGrid_ScrollChanged ( object sender, ScrollChangedEventArgs e )
		{
			// Only horizontal movement is mirrored, so the filter boxes stay lined up above their
			// columns; vertical scrolling leaves the filter row alone.
			if(e.HorizontalChange != 0)
			{
				ToolAliasesPageFilterScroll.ScrollToHorizontalOffset(e.HorizontalOffset);
			}
		}
		
		/// <summary>
		/// Called for the ToolAliases checkbox and text box filters on text changed
		/// </summary>
		private void OnToolAliasFiltersCheckChanged ( object sender, RoutedEventArgs e )
		{
			// Checkbox changes refresh immediately, but only while the alias tab is visible;
			// otherwise the view is left as is.
			ToolAliasFiltersChanged();

			if(ToolAliasTab.IsSelected)
			{
				ListOfToolAliases.Refresh();
			}
		}
		
		/// <summary>
		/// Called for the ToolAliases checkbox and text box filters on text changed
		/// </summary>
		private void OnToolAliasFiltersTextChanged ( object sender, TextChangedEventArgs e )
		{
			// Text changes go through StartFilterDelay instead of calling Refresh directly.
			ToolAliasFiltersChanged();

			if(ToolAliasTab.IsSelected)
			{
				StartFilterDelay();
			}
		}
		
		/// <summary>
		/// Things to execute on any checkbox or text box filter change on the ToolAlias tab
		/// </summary>
		private void ToolAliasFiltersChanged()
		{
			RefreshToolAliasesTabClearFilterButton();
		}
		
		/// <summary>
		/// Main filter function of toolaliases page grid.  Filter with and for all filter controls.
		/// </summary>
		private bool ToolAliasesTabToolFilter( object item )
		{
			// Items that are not InventoryAliasDisplay never show.
			var alias = item as InventoryAliasDisplay;
			if(alias == null) return false;

			// Case-insensitive substring match through ToLower on both sides. Empty filter text
			// matches everything because Contains("") is true. For example, part number "AB-12"
			// with filter "b-1" becomes "ab-12" containing "b-1" and passes.
			if(!alias.PartNumber.ToLower().Contains(ToolAliasesTabPartNumberFilterBox.Text.ToLower())) return false;

			if(!alias.Description.ToLower().Contains(ToolAliasesTabNameFilterBox.Text.ToLower())) return false;

			// The verify checkbox is three-state. Null means "any", while true or false must equal
			// VerificationRequired exactly.
			if(ToolAliasesTabVerifyCheckBox.IsChecked != null)
			{
				if(ToolAliasesTabVerifyCheckBox.IsChecked != alias.VerificationRequired)
				{
					return false;
				}
			}

			// Aliases with no default part numbers pass regardless of the default-part-number
			// text. Otherwise at least one of them must contain that text.
			if(alias.DefaultPartNumbersAssigned != null && alias.DefaultPartNumbersAssigned.Count > 0)
			{
				if(!alias.DefaultPartNumbersAssigned.Any(d => d.ToLower().Contains(ToolAliasesTabDefaultPartNumbersFilterBox.Text.ToLower())))
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Executed when toolaliases "clear filters" button is clicked
		/// </summary>
		private void OnToolAliasesTabClearFilter( object sender, RoutedEventArgs e )
		{
			Log.Write("User input");
			ToolAliasesTabClearFilter();
		}

		/// <summary>
		/// Resets the three-state checkbox to "any", then clears the text boxes.
		/// </summary>
		private void ToolAliasesTabClearFilter()
		{
			ToolAliasesTabVerifyCheckBox.IsChecked = null;

			// When every text box is already blank, clearing them would raise no TextChanged. The
			// button state and the view are therefore refreshed here directly. Otherwise, setting
			// the texts to "" raises TextChanged, which runs the usual filter-changed path.
			if(String.IsNullOrWhiteSpace(ToolAliasesTabPartNumberFilterBox.Text) &&
			   String.IsNullOrWhiteSpace(ToolAliasesTabNameFilterBox.Text) &&
			   String.IsNullOrWhiteSpace(ToolAliasesTabDefaultPartNumbersFilterBox.Text))
			{
				RefreshToolAliasesTabClearFilterButton();
				if(ToolAliasTab.IsSelected)
				{
					ListOfToolAliases.Refresh();
				}
			}
			else
			{
				ToolAliasesTabPartNumberFilterBox.Text = "";
				ToolAliasesTabNameFilterBox.Text = "";
				ToolAliasesTabDefaultPartNumbersFilterBox.Text = "";
			}
		}

		/// <summary>
		/// Refreshes the clear filters button on the tool aliases tab by showing and hiding it
		/// </summary>
		private void RefreshToolAliasesTabClearFilterButton()
		{
			try
			{
				// The button shows whenever any filter holds a value. Text is compared with "", so
				// a box holding only spaces still counts as set. Hidden, unlike Collapsed, keeps
				// the button's layout space.
				if(ToolAliasesTabPartNumberFilterBox.Text != "" ||
				   ToolAliasesTabNameFilterBox.Text != "" ||
				   ToolAliasesTabDefaultPartNumbersFilterBox.Text != "" ||
				   ToolAliasesTabVerifyCheckBox.IsChecked != null)
				{
					ToolAliasesTabClearFilterButton.Visibility = Visibility.Visible;
				}
				else
				{
					ToolAliasesTabClearFilterButton.Visibility = Visibility.Hidden;
				}
			}
			catch(Exception ex)
			{
				Log.Write(Log.Type.Warning, "RefreshToolsTabClearFilterButton failed: {0}", ex);
				MessageBox.Show(GUIStrings.UnhandledError);
			}
		}

		/// <summary>
		/// Filters are cleared first so the target alias cannot be filtered out before it is
		/// selected. The tab is selected even when alias is null.
		/// </summary>
		private void InventoryAliasJumpToSelected( InventoryAliasDisplay alias )
		{
			if(alias != null)
			{
				ToolAliasesTabClearFilter();

				ToolAliasesPageDataGrid.SelectedItem = alias;
			}

			ToolAliasTab.IsSelected = true;
		}
		#endregion ToolAliasPageEvents
		
		#region ToolSearchPageEvents
		/// <summary>
		/// On first selection, builds the filtered view over mMediator.InventoryInSystemDisplay,
		/// sorted by PartNumber. On later selections, it refreshes the view so the filter is
		/// reapplied to current data and control values. The elapsed time is logged.
		/// </summary>
		private void OnToolSearchPageSelected()
		{
			DateTime debugStartTime = DateTime.UtcNow;
			if(mFirstTimeToolTab)
			{
				mFirstTimeToolTab = false;
				Log.Write("Tools tab first time");
				ListOfInventoryView = new CollectionViewSource { Source = mMediator.InventoryInSystemDisplay }.View;
				// The filter is attached before the sort, and the setter of ListOfInventoryView
				// has already notified bindings of the new view.
				ListOfInventoryView.Filter = ToolsTabInventoryFilter;
				ListOfInventoryView.SortDescriptions.Add(new SortDescription("PartNumber", ListSortDirection.Ascending));
			}
			else
			{
				ListOfInventoryView.Refresh();
			}

			// After a refresh, the grid scrolls back to the selected tool, if there is one.
			if(ToolsPageDataGrid.SelectedItem != null)
			{
				ToolsPageDataGrid.ScrollIntoView(ToolsPageDataGrid.SelectedItem);
			}

			Log.Write("--- Selecting tools tab took {0}", DateTime.UtcNow - debugStartTime);
		}

		#region Tools Filtering

		/// <summary>
		/// Main filter function of tools page grid.  Filter with and for all filter controls.
		/// </summary>
		private bool ToolsTabInventoryFilter( object item )
		{
			// Deactivated tools, tools without a device and devices the current employee may not
			// view are always excluded, whatever the filter controls hold.
			var input = item as InventoryDisplay;
			if(input == null) return false;

			if(input.Deactivated) return false;
			if(input.Device == null) return false;
			if(!input.Device.ViewableToCurrentEmployee) return false;
			// When the "tools out" toggle is checked, only tools issued to an employee remain.
			if((input.IssuedToEmployee == null) && (ToolsTabToolsOutButton.IsChecked == true)) return false;
			// The clear-filter button's visibility acts as the switch for column filters. While it
			// is hidden, every check below is skipped and the tool passes.
			if(ToolsTabClearFilterButton.Visibility == Visibility.Visible)
			{

				// Each text check is skipped when its box is empty; otherwise it is a
				// case-insensitive substring test on that field.
				if(!string.IsNullOrEmpty(ToolsTabPartNumberFilterBox.Text) && !input.PartNumber.ToLower().Contains(ToolsTabPartNumberFilterBox.Text.ToLower())) return false;
				if(!string.IsNullOrEmpty(ToolsTabToolNameFilterBox.Text) && !input.Description.ToLower().Contains(ToolsTabToolNameFilterBox.Text.ToLower())) return false;
				if(!string.IsNullOrEmpty(ToolsTabBoxNameFilterBox.Text) && !input.Device.Name.ToLower().Contains(ToolsTabBoxNameFilterBox.Text.ToLower())) return false;
				if(!string.IsNullOrEmpty(ToolsTabBoxIdFilterBox.Text) && !input.Device.DeviceId.ToLower().Contains(ToolsTabBoxIdFilterBox.Text.ToLower())) return false;
				if(!string.IsNullOrEmpty(ToolsTabToolIdFilterBox.Text) && !input.Id.ToString().ToLower().Contains(ToolsTabToolIdFilterBox.Text.ToLower())) return false;
				// Status is matched against the localized status text shown in the grid, not the
				// enum name.
				if(!string.IsNullOrEmpty(ToolsTabStatusFilterBox.Text) && !input.StatusLocalized.ToLower().Contains(ToolsTabStatusFilterBox.Text.ToLower())) return false;
				if(!string.IsNullOrEmpty(ToolsTabDrawerFilterBox.Text) && !input.Drawer.ToString().ToLower().Contains(ToolsTabDrawerFilterBox.Text.ToLower())) return false;
				if(!string.IsNullOrWhiteSpace(ToolsTabTagFilterBox.Text))
				{
					if(input.RfidTag == null || !input.RfidTag.ToLower().Contains(ToolsTabTagFilterBox.Text.ToLower())) return false;
				}
				if(!string.IsNullOrWhiteSpace(ToolsTabColorTagFilterBox.Text))
				{
					// ColorTag is formatted as uppercase hex with no ToLower, so this match is
					// case-sensitive. For example, value 255 gives "FF": filter "F" passes, while
					// "ff" fails.
					if(!(input.ColorTag != null && input.ColorTag.Value.ToString("X").Contains(ToolsTabColorTagFilterBox.Text))) return false;
				}
				// Date range bounds are inclusive. A tool with no calibration or inspection date
				// is never excluded by these bounds.
				if(FromToolsTabCalDateFilterBox.SelectedDate != null && input.CalibrationDate != null && input.CalibrationDate < FromToolsTabCalDateFilterBox.SelectedDate) return false;
				if(ToToolsTabCalDateFilterBox.SelectedDate != null && input.CalibrationDate != null && input.CalibrationDate > ToToolsTabCalDateFilterBox.SelectedDate) return false;
				if(FromToolsTabInspDateFilterBox.SelectedDate != null && input.InspectionDate != null && input.InspectionDate < FromToolsTabInspDateFilterBox.SelectedDate) return false;
				if(ToToolsTabInspDateFilterBox.SelectedDate != null && input.InspectionDate != null && input.InspectionDate > ToToolsTabInspDateFilterBox.SelectedDate) return false;
				// VerificationRequired becomes "true" or "false" after ToLower, so typing "tr"
				// keeps only tools that need verification.
				if(!string.IsNullOrWhiteSpace(ToolsTabVerifyFilterBox.Text) && !input.VerificationRequired.ToString().ToLower().Contains(ToolsTabVerifyFilterBox.Text.ToLower())) return false;

				// Whitespace-only text skips the user-defined filters. A tool with a null value
				// fails once the filter has text.
				if(!string.IsNullOrEmpty(ToolsTabUserDefined01FilterBox.Text) && !string.IsNullOrWhiteSpace(ToolsTabUserDefined01FilterBox.Text))
				{
					if(input.UserDefined01 == null || !input.UserDefined01.ToLower().Contains(ToolsTabUserDefined01FilterBox.Text.ToLower())) return false;
				}
				if(!string.IsNullOrEmpty(ToolsTabUserDefined02FilterBox.Text) && !string.IsNullOrWhiteSpace(ToolsTabUserDefined02FilterBox.Text))
				{
					if(input.UserDefined02 == null || !input.UserDefined02.ToLower().Contains(ToolsTabUserDefined02FilterBox.Text.ToLower())) return false;
				}

				//Filter Issued to
				if(!string.IsNullOrEmpty(ToolsTabEmployeeFilterBox.Text))
				{
					if(input.IssuedToEmployee == null || !input.IssuedToEmployee.Name.ToLower().Contains(ToolsTabEmployeeFilterBox.Text.ToLower())) return false;
				}

				//Filter Issued On
				if(ToToolsTabDateIssuedFilterBox.SelectedDate != null)
				{
					// The picked date is local midnight, converted to UTC to match IssuedTime,
					// which the export turns to local time. One day is added so the whole end day
					// counts. For example, To = the 5th means a tool issued at 18:00 local on the
					// 5th still passes. Tools never issued pass.
					DateTime convertedTo = TimeZoneInfo.ConvertTimeToUtc(ToToolsTabDateIssuedFilterBox.SelectedDate ?? DateTime.Now.Date);
					if(input.IssuedTime != null  && input.IssuedTime > convertedTo.AddDays(1)) return false;
				}
				if(FromToolsTabDateIssuedFilterBox.SelectedDate != null)
				{
					// The start bound is the local midnight of the chosen day, converted to UTC.
					DateTime convertedFrom = TimeZoneInfo.ConvertTimeToUtc(FromToolsTabDateIssuedFilterBox.SelectedDate ?? DateTime.Now.Date);
					if(input.IssuedTime != null && input.IssuedTime < convertedFrom) return false;
				}
				//Fliter Parent Location
				if(input.ParentLocation == null && ToolsTabParentFilterBox.Text.Length > 0 || input.ParentLocation != null && !input.ParentLocation.Name.ToLower().Contains(ToolsTabParentFilterBox.Text.ToLower())) return false;
				
				//Fliter Child Location
				if(input.ChildLocation == null && ToolsTabChildFilterBox.Text.Length > 0 || input.ChildLocation != null && !input.ChildLocation.Name.ToLower().Contains(ToolsTabChildFilterBox.Text.ToLower())) return false;
				
				//Filter workorder
				if(input.WorkOrder == null && ToolsTabWorkOrderFilterBox.Text.Length > 0 || input.WorkOrder != null && !input.WorkOrder.ToLower().Contains(ToolsTabWorkOrderFilterBox.Text.ToLower()))	return false;

				//Filter detection type
				if(input.DetectionTypeLocalized == null && ToolsTabDetectionTypeFilterBox.Text.Length > 0 || input.DetectionTypeLocalized != null && !input.DetectionTypeLocalized.ToLower().Contains(ToolsTabDetectionTypeFilterBox.Text.ToLower())) return false;

				//Filter default part number
				if(input.DefaultPartNumber == null && ToolsTabDefaultPartNumberFilterBox.Text.Length > 0 ||
				   input.DefaultPartNumber != null && !input.DefaultPartNumber.ToLower().Contains(ToolsTabDefaultPartNumberFilterBox.Text.ToLower())) return false;

				//Filter default name
				if(input.DefaultDescription == null && ToolsTabDefaultNameFilterBox.Text.Length > 0 ||
				   input.DefaultDescription != null && !input.DefaultDescription.ToLower().Contains(ToolsTabDefaultNameFilterBox.Text.ToLower())) return false;
			}
			// Reached only when no check rejected the tool.
			return true;
		}

		/// <summary>
		/// Executed when tools "clear filter" button is clicked
		/// </summary>
		private void OnToolsTabClearFilter( object sender, RoutedEventArgs e )
		{
			Log.Write("User input");
			ToolsTabClearFilter();
		}

		/// <summary>
		/// Executed for the "Show All Tools" button on the tool page
		/// </summary>
		private void OnToolsTabShowAllTools( object sender, RoutedEventArgs e )
		{
			Log.Write("User input");
			// The two toggles act as a pair. The chosen one turns green, the other turns red and
			// is unchecked. The filter reads only ToolsTabToolsOutButton.IsChecked.
			ToolsTabShowAllButton.Background = (Brush)FindResource("GreenGradientBrush");
			ToolsTabToolsOutButton.Background = (Brush)FindResource("RedGradientBrush");
			ToolsTabToolsOutButton.IsChecked = false;
			if(ToolSearchPage.IsSelected)
			{
				ListOfInventoryView.Refresh();
			}
		}

		/// <summary>
		/// Executed for the "Show All Issued Tools" button on the tool page
		/// </summary>
		private void OnToolsTabShowIssuedTools( object sender, RoutedEventArgs e )
		{
			Log.Write("User input");
			ToolsTabToolsOutButton.Background = (Brush)FindResource("GreenGradientBrush");
			ToolsTabShowAllButton.Background = (Brush)FindResource("RedGradientBrush");
			ToolsTabShowAllButton.IsChecked = false;
			// The view is null until the tools tab has first been selected, so a refresh before
			// then is skipped.
			if(ListOfInventoryView != null && ToolSearchPage.IsSelected)
			{
				ListOfInventoryView.Refresh(); 
			}
		}

		/// <summary>
		/// Executed when tools export button is clicked
		/// </summary>
		private void OnToolsTabExportToExcel( object sender, RoutedEventArgs e )
		{
			Log.Write("User input");
			// The button stays disabled until the export finishes or the dialog is cancelled, so
			// only one export runs from this button at a time.
			ToolsTabExportToExcel.IsEnabled = false;

			var dlg = new Microsoft.Win32.SaveFileDialog {
				DefaultExt = ".xlsx",
				Filter = "Excel files (.xlsx)|*.xlsx",
				RestoreDirectory = true
			};

			// ShowDialog returns bool?; anything but true, including null, is treated as a cancel.
			bool? result = dlg.ShowDialog();
			if(result != true)
			{
				ToolsTabExportToExcel.IsEnabled = true;
				return;
			}
			PleaseWaitText.Text = Common.Resources.GUIStrings.PleaseWait;
			PleaseWaitScreen.Visibility = Visibility.Visible;
			// DoWork runs on a thread-pool thread, and RunWorkerCompleted is raised back on the UI
			// thread that started it. The chosen file name travels as the work argument.
			var background = new BackgroundWorker();
			background.DoWork += ExportToolsToExcel;
			background.RunWorkerCompleted += OnExportToolsToExcelCompleted;
			background.RunWorkerAsync(dlg.FileName);
		}
		
		private void OnExportToolsToExcelCompleted( object sender, RunWorkerCompletedEventArgs e )
		{
			// Exceptions that escape DoWork arrive here in e.Error and are only logged.
			if(e.Error != null)
			{
				Log.Write(Log.Type.Warning, "Error from background: {0}", e.Error);
			}
			else
			{
				Log.Write("Completed!");
			}
			(sender as BackgroundWorker).RunWorkerCompleted -= OnExportToolsToExcelCompleted;
			(sender as BackgroundWorker).Dispose();
			// The wait screen and the button are restored in both the error and success cases.
			PleaseWaitScreen.Visibility = Visibility.Hidden;
			ToolsTabExportToExcel.IsEnabled = true;
		}

		/// <summary>
		/// Exports tool page to excel file
		/// </summary>
		private void ExportToolsToExcel( object sender, DoWorkEventArgs e )
		{
			//Excel path/file name
			var fileName = (string)e.Argument;

			try
			{
				// Headers that are blank are dropped, which covers unset user-defined field names.
				// For example, with Tool01 named and Tool02 blank, 21 of the 22 headers remain.
				var headers = new List<string>
				{   GUIStrings.PartNumber, 
					GUIStrings.ToolName, 
					GUIStrings.BoxName, 
					GUIStrings.BoxID,
					GUIStrings.ToolID, 
					GUIStrings.Status, 
					GUIStrings.CalibrationDate, 
					GUIStrings.InspectionDate,
					GUIStrings.Drawer, 
					GUIStrings.VerificationRequired, 
					GUIStrings.RfidTag, 
					GUIStrings.ColorTag, 
					mMediator.UserDefinedFields.Tool01, // datagrid sets binding for additional user-defined colmuns
					mMediator.UserDefinedFields.Tool02, 
					GUIStrings.Employee, 
					GUIStrings.DateIssued,
					GUIStrings.ParentLocation,
					GUIStrings.ChildLocation,
					GUIStrings.WorkOrder,
					GUIStrings.DetectionMethod,
					GUIStrings.DefaultPartNumber,
					GUIStrings.DefaultName,
				}.Where(h => { return !string.IsNullOrWhiteSpace(h); }).ToList();

				// These flags use the same blank test as the header filter, so each row skips the
				// same user-defined columns and cells stay under their headers.
				var filterByUd01 = !string.IsNullOrWhiteSpace(mMediator.UserDefinedFields.Tool01);
				var filterByUd02 = !string.IsNullOrWhiteSpace(mMediator.UserDefinedFields.Tool02);

				// j is the row index across the view; i is the column index, reset for each row.
				var j = 0;
				// Enumerating the view yields only the filtered, sorted items, so the export
				// matches what the grid shows.
				var data = new string[ListOfInventoryView.Cast<InventoryDisplay>().Count(), headers.Count];
				foreach(var item in ListOfInventoryView)
				{
					var i = 0;
					var tool = (InventoryDisplay)item;
					data[j, i++] = tool.PartNumber;
					data[j, i++] = tool.Description;
					data[j, i++] = tool.Device.Name;
					data[j, i++] = tool.Device.DeviceId;
					data[j, i++] = tool.Id.ToString();
					data[j, i++] = tool.StatusLocalized;
					// A missing date still advances i and leaves the cell null, so later columns
					// keep their positions. "d" is the culture's short date format.
					if(tool.CalibrationDate != null) data[j, i++] = tool.CalibrationDate.Value.ToString("d");
					else i++;
					if(tool.InspectionDate != null) data[j, i++] = tool.InspectionDate.Value.ToString("d");
					else i++;
					data[j, i++] = tool.Drawer.ToString();
					data[j, i++] = tool.VerificationRequired.ToString();
					data[j, i++] = tool.RfidTag;
					// Written in the same uppercase hex form the color-tag filter matches against.
					data[j, i++] = !tool.ColorTag.HasValue ? string.Empty : tool.ColorTag.Value.ToString("X");

					// User-defined columns are written only when their header was kept.
					if(filterByUd01) data[j, i++] = tool.UserDefined01;
					if(filterByUd02) data[j, i++] = tool.UserDefined02;

					data[j, i++] = (tool.IssuedToEmployee != null ? tool.IssuedToEmployee.Name : string.Empty);
					// IssuedTime is converted to local time and written in the "G" general date
					// and long time format; a missing time leaves an empty cell.
					if(tool.IssuedTime != null) data[j, i++] = tool.IssuedTime.Value.ToLocalTime().ToString("G");
					else i++;

					if(tool.ParentLocation != null) data[j, i++] = tool.ParentLocation.Name;
					else i++;
					if(tool.ChildLocation != null) data[j, i++] = tool.ChildLocation.Name;
					else i++;
					data[j, i++] = tool.WorkOrder;
					data[j, i++] = tool.DetectionTypeLocalized;
					data[j, i++] = tool.DefaultPartNumber;
					// This is the last column, so i is not advanced.
					data[j, i] = tool.DefaultDescription;

					j++;
				}

				//Export the actual Excel File
				Common.ExcelTools.ExportToExcel(GUIStrings.ToolsTabExportTitle, headers, data, fileName);
			}
			catch(Exception ex)
			{
				// Failures here are shown and logged, so the completed handler sees no error.
				MessageBox.Show(GUIStrings.FailedToSaveExportedFile);
				Log.Write("Failed to export to excel file. {0}", ex);
			}
		}

		/// <summary>
		/// Called when the tools page scrolls, called for both scrollbars
		/// </summary>
		private void OnToolsPageDataGrid_ScrollChanged ( object sender, ScrollChangedEventArgs e )
		{
			// Mirrors grid scrolling into the filter row. With the next handler it forms a two-way
			// sync. Setting an offset the other viewer already has produces no horizontal change,
			// which stops the echo.
			if(e.HorizontalChange != 0)
			{
				ToolsPageFilterScroll.ScrollToHorizontalOffset(e.HorizontalOffset);
			}
		}

		/// <summary>
		/// Called when the tools page filter scroll area moves, called for both scroll bars
		/// </summary>
		private void OnToolsPageFilterScrollChanged( object sender, ScrollChangedEventArgs e )
		{
			if(e.HorizontalChange != 0)
			{
				// Mirrors filter-row scrolling back into the grid's scroll viewer.
				ScrollViewerFromFrameworkElement(ToolsPageDataGrid).ScrollToHorizontalOffset(e.HorizontalOffset);
			}
		}

		#endregion Tools Filtering

		/// <summary>
		/// The setter raises PropertyChanged, so bindings pick up the view created on first tab
		/// selection.
		/// </summary>
		public ICollectionView ListOfInventoryView
		{
			get { return mListOfInventoryView; }
			set
			{
				mListOfInventoryView = value;
				OnPropertyChanged("ListOfInventoryView");
			}
		}
		
		/// <summary>
		/// Used to bind the selection in the tools page, so the actions know what tool is selected
		/// </summary>
		public InventoryDisplay SelectedInventory
		{
			// Kept in step with the grid by InventoryOnSelectionChanged; it is null when no row is
			// selected.
			get { return mSelectedInventory; }
			set
			{
				mSelectedInventory = value;
				OnPropertyChanged("SelectedInventory");
			}
		}

		private void InventoryOnSelectionChanged( object sender, EventArgs e )
		{
			SelectedInventory = (InventoryDisplay)ToolsPageDataGrid.SelectedItem;
		}
		
		/// <summary>
		/// Tool grid double click event handler. Used to bring up InventoryOptions
		/// </summary>
		private void InventoryOnGridDoubleClick( object sender, MouseButtonEventArgs e )
		{
			// Same row-only check as the alias grid, so header or blank-area clicks do nothing.
			if(e.OriginalSource != null && !(ItemsControl.ContainerFromElement((DataGrid)sender, e.OriginalSource as DependencyObject) is DataGridRow))
			{
				return;
			}
			
			var datagrid = (DataGrid)sender;
			// The grid's ItemsSource is the filtered view, which is handed on so the options
			// window works over the same rows.
			var view = (ICollectionView)datagrid.ItemsSource;
			var selectedInventory = (InventoryDisplay)datagrid.SelectedItem;

			// The options window is created once. Later double-clicks rebind it to the current
			// view and selection before showing it.
			if(mInventoryOptions == null)
			{
				mInventoryOptions = new InventoryOptions(mMediator, view, selectedInventory, mInputMonitor) { Owner = this };
			}
			else
			{
				// Refresh collection so that array indices in Master Inventory window are accurate
				mInventoryOptions.SetupCollectionView(view, selectedInventory);
			}
			mInventoryOptions.Show(selectedInventory);
		}
		#endregion ToolSearchPageEvents

		#region InventoryMenuEvents

		private void InventoryOnContextOpened(object sender, RoutedEventArgs e)
		{
			Log.Write("User input");
			// PlacementTarget is the grid the menu was opened on, and its SelectedItem is the tool
			// the menu acts on.
			var tool = (InventoryDisplay)((DataGrid)((ContextMenu)sender).PlacementTarget).SelectedItem;
			// "Go to employee" is enabled only for issued tools, and "go to alias" only for tools
			// with an alias.
			ToolsEmployeeTabContext.IsEnabled = tool != null && tool.IssuedToEmployee != null;
			InventoryInventoryAliasTabContext.IsEnabled = tool != null && tool.AliasAssigned != null;
		}

		private void InventoryOnGoToDeviceClick(object sender, RoutedEventArgs e)
		{
			Log.Write("User input");
			// The sender is the MenuItem, whose Parent is the ContextMenu; from there the grid's
			// selected tool is read as in the open handler.
			var tool = (InventoryDisplay)((DataGrid)((ContextMenu)((MenuItem)sender).Parent).PlacementTarget).SelectedItem;
			if(tool != null)
			{
				DevicesJumpToSelectedDevice(tool.Device);
			}
		}

		private void InventoryOnGoToEmployeeClick(object sender, RoutedEventArgs e)
		{
			Log.Write("User input");
			var tool = (InventoryDisplay)((DataGrid)((ContextMenu)((MenuItem)sender).Parent).PlacementTarget).SelectedItem;
			if(tool != null)
			{
				EmployeesJumpToSelectedEmployee(tool.IssuedToEmployee);
			}
		}

		private void InventoryOnGoToAliasClick(object sender, RoutedEventArgs e)
		{
			Log.Write("User input");
			var tool = (InventoryDisplay)((DataGrid)((ContextMenu)((MenuItem)sender).Parent).PlacementTarget).SelectedItem;
			// Both null checks match the enabling rule used when the menu opened.
			if(tool != null && tool.AliasAssigned != null)
			{
				InventoryAliasJumpToSelected(tool.AliasAssigned);
			}
		}
		
		private void InventoryOnForensicModeOnClick(object sender, RoutedEventArgs e)
		{
			Log.Write("User input");
			var item = (DataGrid)((ContextMenu)((MenuItem)sender).Parent).PlacementTarget;
			// The selected item is passed as is and may be null.
			EnterForensicsMode((InventoryDisplay)item.SelectedItem);
		}
		#endregion InventoryMenuEvents

		#region ToolFilterEvents
		/// <summary>
		/// Updates the clear button, then rebuilds mFilterMatchingStates. The set is emptied on
		/// every change and refilled only while the tools tab is selected and the status text is
		/// not blank.
		/// </summary>
		private void OnToolFiltersTextChanged( object sender, TextChangedEventArgs e )
		{
			RefreshToolsTabClearFilterButton();

			//We always make a new filterby, even If the filter is cleared
			mFilterMatchingStates.Clear();
			if(ToolSearchPage.IsSelected)
			{
				if(!string.IsNullOrEmpty(ToolsTabStatusFilterBox.Text) && !string.IsNullOrWhiteSpace(ToolsTabStatusFilterBox.Text))
				{
					//Find all ToolStates with Localized versions containing Status Filter. We can filter by those ToolStates later
					var ts = TypeDescriptor.GetConverter(typeof(ToolState));
					// Each ToolState value is turned into its localized name through the type's
					// TypeConverter with CurrentUICulture. It is kept when that name contains the
					// status text, ignoring case. For example, "iss" keeps every state whose
					// localized name contains "iss".
					foreach(var state in Enum.GetValues(typeof(ToolState)))
					{
						if(ts.ConvertToString(null, CultureInfo.CurrentUICulture, state).ToLower().Contains(ToolsTabStatusFilterBox.Text.ToLower()))
							mFilterMatchingStates.Add((ToolState)state);
					}
				}

				// The delayed filter runs only while the tools tab is visible.
				StartFilterDelay();
			}
		}

		#endregion ToolFilterEvents
	}
}
