/*
 * Drives the admin window's dashboard and history pages. Dashboard counts, bar collections and
 * filtered collection views are exposed as properties that raise change notifications for binding.
 * Context-menu and double-click handlers on the recent-events grid and the history grid read the
 * selected EventDisplay and jump to the matching tool, box, employee or location, or into
 * forensics mode. HistoryTabEventFilter decides which events the history view shows, using the
 * filter text boxes, the date pickers and the forensics selection. The Excel export copies that
 * same filtered view on a BackgroundWorker and writes it to the file the user picks.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Resources;
using System.Xml.Linq;
using AtcDataContracts;
using AlriTra.Common;
using DranoRio;
using DranoRio.DisplayClasses;
using Common;
using Common.Resources;
using Microsoft.Win32;
using Microsoft.Practices.Composite.Events;

namespace ATC_Admin
{
	/// <summary>
	/// Interaction logic for MainWindowLayout.xaml
	/// </summary>
	public partial class MainWindow : Window, INotifyPropertyChanged
	{
		/// <summary>
		/// Each setter stores the new value and raises PropertyChanged with the property's own
		/// name, so bound counters and views refresh whenever a new value or view object is
		/// assigned.
		/// </summary>
		public int AllBoxesOfflineCount { get { return mAllBoxesOfflineCount; } set { mAllBoxesOfflineCount = value; OnPropertyChanged("AllBoxesOfflineCount"); } }
		public int AllBoxesOnlineCount { get { return mAllBoxesOnlineCount; } set { mAllBoxesOnlineCount = value; OnPropertyChanged("AllBoxesOnlineCount"); } }
		public int AllBoxesCount { get { return mAllBoxesCount; } set { mAllBoxesCount = value; OnPropertyChanged("AllBoxesCount"); } }
		public int ToolsIssued { get { return mToolsIssued; } set { mToolsIssued = value; OnPropertyChanged("ToolsIssued"); } }
		public int ToolsIssuedWithStatus { get { return mToolsIssuedWithStatus; } set { mToolsIssuedWithStatus = value; OnPropertyChanged("ToolsIssuedWithStatus"); } }
		public int UsersWithTools { get { return mUsersWithTools; } set { mUsersWithTools = value; OnPropertyChanged("UsersWithTools"); } }
		public int SystemsWithTools { get { return mSystemsWithTools; } set { mSystemsWithTools = value; OnPropertyChanged("SystemsWithTools"); } }
		public int ManagedTools { get { return mManagedTools; } set { mManagedTools = value; OnPropertyChanged("ManagedTools"); } }

		public ObservableCollection<Bar> EmployeesWithTools { get { return mEmployeesWithTools; } set { mEmployeesWithTools = value; OnPropertyChanged("EmployeesWithTools"); } }
		public ObservableCollection<Bar> BoxesWithTools { get { return mBoxesWithTools; } set { mBoxesWithTools = value; OnPropertyChanged("BoxesWithTools"); } }

		public List<int> DashboardStatusFilterIncludedStatuses { get { return mDashboardStatusFilterIncludedStatuses; } set { mDashboardStatusFilterIncludedStatuses = value; OnPropertyChanged("DashboardStatusFilterIncludedStatuses"); } }
		public bool DashboardFilterShowAllStatus { get { return mDashboardFilterShowAllStatus; } set { mDashboardFilterShowAllStatus = value; OnPropertyChanged("DashboardFilterShowAllStatus"); } }
		public ICollectionView StatusButtonsView { get { return mStatusButtonsView; } set { mStatusButtonsView = value; OnPropertyChanged("StatusButtonsView"); } }

		public ICollectionView ListOfRecentEventsView { get { return mListOfRecentEventsView; } set { mListOfRecentEventsView = value; OnPropertyChanged("ListOfRecentEventsView"); } }
		/// <summary>
		/// Keeps a recent event only when the current employee may view it.
		/// </summary>
		private bool ListOfRecentEventsViewFilter(object item) { return (item as EventDisplay).ViewableByCurrentEmployee(EmployeeCurrent); }

		public ICollectionView BoxesOnlineView { get { return mBoxesOnlineView; } set { mBoxesOnlineView = value; OnPropertyChanged("BoxesOnlineView"); } }
		public ICollectionView BoxesOfflineView { get { return mBoxesOfflineView; } set { mBoxesOfflineView = value; OnPropertyChanged("BoxesOfflineView"); } }
		/// <summary>
		/// The online and offline filters differ only in the Online test. Both drop deactivated
		/// boxes and boxes the current employee cannot see, and both show nothing while no user is
		/// logged in.
		/// </summary>
		bool BoxesOnlineViewFilter(object item)
		{
			DeviceDisplay dev = item as DeviceDisplay;
			return dev != null && dev.Online && !dev.Deactivated && UserLoggedIn && dev.ViewableToCurrentEmployee;
		}
		bool BoxesOfflineViewFilter(object item)
		{
			DeviceDisplay dev = item as DeviceDisplay;
			return dev != null && !dev.Online && !dev.Deactivated && UserLoggedIn && dev.ViewableToCurrentEmployee;
		}

		public ICollectionView InventoryWithStatusView { get { return mInventoryWithStatusView; } set { mInventoryWithStatusView = value; OnPropertyChanged("InventoryWithStatusView"); } }
		/// <summary>
		/// Keeps an inventory item only if it has at least one status and, unless show-all is set,
		/// at least one status whose Id is in the included list. For example, with included ids {2,
		/// 5}, an item with statuses 1 and 5 passes and an item with only status 1 is dropped.
		/// </summary>
		private bool DashboardInventoryAlertsFilter(object item)
		{
			InventoryDisplay dev = item as InventoryDisplay;
			return dev != null && UserLoggedIn && !dev.Deactivated && dev.Device != null && dev.Device.ViewableToCurrentEmployee
				&& dev.Statuses != null && dev.Statuses.Count > 0
				&& (DashboardFilterShowAllStatus || dev.Statuses.Any(s => { return DashboardStatusFilterIncludedStatuses.Contains(s.Status.Id); }));
		}

		/// <summary>
		/// Enables each context item only when the selected event links to the object that item
		/// needs. Unlike the history page menu, deactivated targets are not checked here.
		/// </summary>
		private void DashboardOnRecentEventsContextOpened(object sender, RoutedEventArgs e)
		{
			Log.Write("User input");
			EventDisplay selected = DashboardHistoryDataGrid.SelectedItem as EventDisplay;
			if (selected != null)
			{
				RecentEventsForensicsOnContext.IsEnabled = selected.Inventory != null;
				RecentEventsToolTabContext.IsEnabled = selected.Inventory != null;
				RecentEventsBoxTabContext.IsEnabled = selected.Device != null;
				RecentEventsEmployeeTabContext.IsEnabled = selected.Employee != null;
			}
		}
		/// <summary>
		/// Selects the same event on the history page after entering forensics mode, so the row
		/// stays highlighted there.
		/// </summary>
		private void DashboardOnRecentEventsForensicModeOnClick(object sender, RoutedEventArgs e)
		{
			Log.Write("User input");
			EventDisplay selected = DashboardHistoryDataGrid.SelectedItem as EventDisplay;
			if (selected != null && selected.Inventory != null)
			{
				EnterForensicsMode(selected.Inventory);
				HistoryPageDataGrid.SelectedItem = selected;
			}
		}
		/// <summary>
		/// Turns forensics off and resets every history filter before switching tabs, so the
		/// history view shows the unfiltered default range.
		/// </summary>
		private void DashboardOnRecentEventsGoToHistoryTabClick(object sender, RoutedEventArgs e)
		{
			Log.Write("User input");
			IsForensicModeOn = false;
			HistoryPageDataGrid.SelectedItem = DashboardHistoryDataGrid.SelectedItem as EventDisplay;
			HistoryTabClearFilter();
			HistoryPage.IsSelected = true;
		}
		private void DashboardOnRecentEventsGoToToolTabClick(object sender, RoutedEventArgs e)
		{
			Log.Write("User input");
			EventDisplay selected = (EventDisplay)DashboardHistoryDataGrid.SelectedItem;
			if (selected != null)
			{
				GoToToolsTabForSelectedTool(selected.Inventory);
			}
		}
		private void DashboardOnRecentEventsGoToBoxTabClick(object sender, RoutedEventArgs e)
		{
			Log.Write("User input");
			if (DashboardHistoryDataGrid.SelectedItem != null)
			{
				EventDisplay selected = (EventDisplay)DashboardHistoryDataGrid.SelectedItem;
				if (selected.Device != null)
				{
					DevicesJumpToSelectedDevice(selected.Device);
				}
			}
		}
		private void DashboardOnRecentEventsGoToEmployeeTabClick(object sender, RoutedEventArgs e)
		{
			Log.Write("User input");
			if (DashboardHistoryDataGrid.SelectedItem != null)
			{
				EventDisplay selected = (EventDisplay)DashboardHistoryDataGrid.SelectedItem;
				if (selected.Employee != null)
				{
					EmployeesJumpToSelectedEmployee(selected.Employee);
				}
			}
		}
		/// <summary>
		/// ContainerFromElement returns the row that holds the clicked element. Clicks on headers
		/// yield no DataGridRow, so they return without marking the event handled.
		/// </summary>
		private void DashboardOnRecentEventsDoubleClick(object sender, RoutedEventArgs e)
		{
			Log.Write("User input");
			if (e.OriginalSource != null && !(ItemsControl.ContainerFromElement(sender as DataGrid, e.OriginalSource as DependencyObject) is DataGridRow))
			{
				return; // Avoid the header row
			}
			e.Handled = true;

			// Clears forensics mode and its selection before switching, so the history page opens
			// on the normal filtered list instead of one tool's events.
			IsForensicModeOn = false;
			ForensicsSelection = null;
			if (DashboardHistoryDataGrid.SelectedItem != null)
			{
				EventDisplay selected = (EventDisplay)DashboardHistoryDataGrid.SelectedItem;
				HistoryPageDataGrid.SelectedItem = selected;
			}
			HistoryPage.IsSelected = true;
		}

		private void DashboardOnBoxesOnlineTabControlSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Marking the event handled stops this SelectionChanged from bubbling up to enclosing
			// selectors, such as the main tab control.
			e.Handled = true;
		}

		/// <summary>
		/// Pans the dragged image and mirrors the same offset onto the other drawer image, so the
		/// open and closed images stay aligned.
		/// </summary>
		private void HistoryOnImageMouseMove(object sender, MouseEventArgs e)
		{
			UIElement content = (sender as ZoomBorder).Child;
			if (content != null && content.IsMouseCaptured)
			{
				var tt = ZoomBorder.GetTranslateTransform(content);

				// The translation becomes mOrigin plus the pointer's movement from mStart. For
				// example, mOrigin (10,0), mStart (100,100) and a pointer at (130,90) give v
				// (-30,10) and a translation of (40,-10).
				Vector v = mStart - e.GetPosition(this);
				tt.X = mOrigin.X - v.X;
				tt.Y = mOrigin.Y - v.Y;

				TranslateTransform ttSecondary;
				if ((sender as ZoomBorder).Name == "OpenDrawerImage")
					ttSecondary = ZoomBorder.GetTranslateTransform(ClosedDrawerImage.Child);
				else
					ttSecondary = ZoomBorder.GetTranslateTransform(OpenDrawerImage.Child);
				ttSecondary.X = mOrigin.X - v.X;
				ttSecondary.Y = mOrigin.Y - v.Y;
			}
		}

		/// <summary>
		/// Menu items are enabled only when the selected event has a target and that target is not
		/// deactivated. With no selection, everything is disabled except forensics-off, which still
		/// follows the current mode.
		/// </summary>
		private void HistoryOnContextOpened(object sender, RoutedEventArgs e)
		{
			Log.Write("User input");
			EventDisplay selected = HistoryPageDataGrid.SelectedItem as EventDisplay;
			if (selected != null)
			{
				ToolOptionsContext.IsEnabled = selected.Inventory != null && !selected.Inventory.Deactivated;
				ToolTabContext.IsEnabled = selected.Inventory != null && !selected.Inventory.Deactivated;
				BoxTabContext.IsEnabled = selected.Device != null && !selected.Device.Deactivated;
				EmployeeTabContext.IsEnabled = selected.Employee != null;
				LocationParentTabContext.IsEnabled = selected.ParentLocation != null && !selected.ParentLocation.Deactivated;
				LocationChildTabContext.IsEnabled = selected.ChildLocation != null && !selected.ChildLocation.Deactivated;
				// Forensics-on stays disabled while forensics mode is already active or when the
				// event has no tool.
				if (IsForensicModeOn || selected.Inventory == null)
				{
					ForensicsOnContext.IsEnabled = false;
				}
				else
				{
					ForensicsOnContext.IsEnabled = true;
				}
				ForensicsOffContext.IsEnabled = IsForensicModeOn;
			}
			else
			{
				ToolOptionsContext.IsEnabled = false;
				ToolTabContext.IsEnabled = false;
				BoxTabContext.IsEnabled = false;
				EmployeeTabContext.IsEnabled = false;
				LocationParentTabContext.IsEnabled = false;
				LocationChildTabContext.IsEnabled = false;
				ForensicsOnContext.IsEnabled = false;
				ForensicsOffContext.IsEnabled = IsForensicModeOn;
			}
		}
		private void HistoryOnForensicModeOnClick(object sender, RoutedEventArgs e)
		{
			Log.Write("User input");
			EventDisplay selected = HistoryPageDataGrid.SelectedItem as EventDisplay;
			if (selected.Inventory != null)
			{
				EnterForensicsMode(selected.Inventory);
			}
		}
		private void HistoryOnForensicModeOffClick(object sender, RoutedEventArgs e)
		{
			Log.Write("User input");
			ExitForensicsMode();
		}
		private void HistoryOnGoToToolOptionsClick(object sender, RoutedEventArgs e)
		{
			Log.Write("User input");
			EventDisplay selected = (EventDisplay)HistoryPageDataGrid.SelectedItem;
			if (selected != null)
			{
				// A single InventoryOptions window is created once and reused. Later calls only
				// rebind its collection view to the new tool before showing it.
				if (mInventoryOptions == null)
				{
					mInventoryOptions = new InventoryOptions(mMediator, null, selected.Inventory, mInputMonitor) { Owner = this };
				}
				else
				{
					mInventoryOptions.SetupCollectionView(null, selected.Inventory);
				}
				mInventoryOptions.Show(selected.Inventory);
			}
		}
		private void HistoryOnGoToToolTabClick(object sender, RoutedEventArgs e)
		{
			Log.Write("User input");
			EventDisplay selected = (EventDisplay)HistoryPageDataGrid.SelectedItem;
			if (selected != null)
			{
				GoToToolsTabForSelectedTool(selected.Inventory);
			}
		}
		private void HistoryOnGoToBoxTabClick(object sender, RoutedEventArgs e)
		{
			Log.Write("User input");
			EventDisplay selected = (EventDisplay)HistoryPageDataGrid.SelectedItem;
			if (selected != null)
			{
				DevicesJumpToSelectedDevice(selected.Device);
			}
		}
		private void HistoryOnGoToEmployeeTabClick(object sender, RoutedEventArgs e)
		{
			Log.Write("User input");
			if (HistoryPageDataGrid.SelectedItem != null)
			{
				EventDisplay selected = (EventDisplay)HistoryPageDataGrid.SelectedItem;
				if (selected.Employee != null)
				{
					EmployeesJumpToSelectedEmployee(selected.Employee);
				}
			}
		}
		private void HistoryOnGoToLocationParentTabClick(object sender, RoutedEventArgs e)
		{
			Log.Write("User input");
			if (HistoryPageDataGrid.SelectedItem != null)
			{
				EventDisplay selected = (EventDisplay)HistoryPageDataGrid.SelectedItem;
				if (selected.ParentLocation != null)
				{
					LocationJumpToSelectedLocation(selected.ParentLocation);
				}
			}
		}
		private void HistoryOnGoToLocationChildTabClick(object sender, RoutedEventArgs e)
		{
			Log.Write("User input");
			if (HistoryPageDataGrid.SelectedItem != null)
			{
				EventDisplay selected = (EventDisplay)HistoryPageDataGrid.SelectedItem;
				if (selected.ChildLocation != null)
				{
					LocationJumpToSelectedLocation(selected.ChildLocation);
				}
			}
		}

		/// <summary>
		/// Reruns the grid selection handler with null arguments so the images are redrawn with the
		/// new checkbox state.
		/// </summary>
		private void HistoryOnDrawBoxOnImagesChecked(object sender, RoutedEventArgs e)
		{
			Log.Write("User input");
			HistoryOnGridSelectionChanged(this, null);
		}

		/// <summary>
		/// GetDefaultView returns the view shared by every binding to EventsInSystemDisplay, so
		/// this filter and sort apply to all of them. Sorting is newest first, with Id descending
		/// breaking ties between events that share a time.
		/// </summary>
		private void HistoryPageInit()
		{
			ListOfEvents = CollectionViewSource.GetDefaultView(mMediator.EventsInSystemDisplay);
			ListOfEvents.Filter = HistoryTabEventFilter;
			ListOfEvents.SortDescriptions.Add(new SortDescription("EventTime", ListSortDirection.Descending));
			ListOfEvents.SortDescriptions.Add(new SortDescription("Id", ListSortDirection.Descending));
		}

		/// <summary>
		/// Sets the tool selection and its ROI coordinates before raising the mode flag, so the
		/// filter sees a complete selection. If the history tab is hidden, the refresh is deferred
		/// through mHistoryTabDeferRefresh and the tab is selected, instead of refreshing
		/// immediately.
		/// </summary>
		private void EnterForensicsMode(InventoryDisplay inventory)
		{
			if (inventory != null)
			{
				Log.Write("Entering forensics mode");
				ForensicsSelection = inventory;
				ToolLocation = mMediator.RoiCoordinatesFromInventory(inventory);
				IsForensicModeOn = true;
				if (!HistoryPage.IsSelected)
				{
					mHistoryTabDeferRefresh = true;
					HistoryPage.IsSelected = true;
				}
				else if (ListOfEvents != null)
				{
					ListOfEvents.Refresh();
				}
			}
		}
		/// <summary>
		/// The view is refreshed only when the history page is visible. The selection handler then
		/// reruns so the images reflect the cleared forensics state.
		/// </summary>
		private void ExitForensicsMode()
		{
			IsForensicModeOn = false;
			ForensicsSelection = null;
			if (ListOfEvents != null && HistoryPage.IsSelected)
			{
				ListOfEvents.Refresh();
			}
			HistoryOnGridSelectionChanged(this, null);
		}

		private void HistoryTabClearFilter()
		{
			HistoryTabActionFilterBox.Text = "";
			HistoryTabPartNumberFilterBox.Text = "";
			HistoryTabToolNameFilterBox.Text = "";
			HistoryTabEmployeeFilterBox.Text = "";
			HistoryTabAffectedEmployeeFilterBox.Text = "";
			HistoryTabBoxNameFilterBox.Text = "";
			HistoryTabBoxIdFilterBox.Text = "";
			HistoryTabDrawerFilterBox.Text = "";
			HistoryTabParentFilterBox.Text = "";
			HistoryTabChildFilterBox.Text = "";
			HistoryTabWorkOrderFilterBox.Text = "";
			HistoryTabGroupFilterBox.Text = "";
			HistoryTabDataFilterBox.Text = "";
			// mIgnoreDateChange is raised only around the From assignment on this path, so the To
			// assignment that follows runs with the flag cleared. In the else path, both
			// assignments run with it cleared.
			if (FromHistoryTabTimeFilterBox.SelectedDate != DateTime.Now.Date.AddDays(-7) && ToHistoryTabTimeFilterBox.SelectedDate != null)
			{
				mIgnoreDateChange = true;
				FromHistoryTabTimeFilterBox.SelectedDate = DateTime.Now.Date.AddDays(-7);
				mIgnoreDateChange = false;
				ToHistoryTabTimeFilterBox.SelectedDate = null;
			}
			else
			{
				FromHistoryTabTimeFilterBox.SelectedDate = DateTime.Now.Date.AddDays(-7);
				ToHistoryTabTimeFilterBox.SelectedDate = null;
			}
			// Resets the sort to the same newest-first order set in HistoryPageInit, discarding
			// any column sort the user applied.
			HistoryTabClearFilterButton.Visibility = Visibility.Hidden;
			if (ListOfEvents != null)
			{
				ListOfEvents.SortDescriptions.Clear();
				ListOfEvents.SortDescriptions.Add(new SortDescription("EventTime", ListSortDirection.Descending));
				ListOfEvents.SortDescriptions.Add(new SortDescription("Id", ListSortDirection.Descending));
			}
		}
		private bool HistoryTabEventFilter(object item)
		{
			EventDisplay evt = item as EventDisplay;

			if (!evt.ViewableByCurrentEmployee(EmployeeCurrent))
			{
				return false;
			}
			// In forensics mode, an event is kept only if it is on the selected tool's box and
			// either concerns that tool or is a DrawerOpen on the tool's drawer. For example, with
			// a tool in drawer 3, a DrawerOpen on drawer 3 for another tool passes, but other
			// actions on drawer 3 for other tools are dropped.
			if (IsForensicModeOn)
			{
				if (mForensicsSelection.Device != evt.Device
					|| (mForensicsSelection != evt.Inventory && (mForensicsSelection.Drawer != evt.Drawer || evt.Action != LogActions.DrawerOpen)))
				{
					return false;
				}
			}
			// An empty picker defaults to today. The picker dates are local and converted to UTC,
			// so the comparison treats EventTime as UTC, matching the export's ToLocalTime.
			var dateFrom = FromHistoryTabTimeFilterBox.SelectedDate ?? DateTime.Now.Date;
			var dateTo = ToHistoryTabTimeFilterBox.SelectedDate ?? DateTime.Now.Date;
			var dFrom = TimeZoneInfo.ConvertTimeToUtc(dateFrom);
			var dTo = TimeZoneInfo.ConvertTimeToUtc(dateTo);
			// Adding one day to the To date makes that whole local day inclusive. A To of day D
			// keeps events up to the start of day D+1.
			if (evt.EventTime < dFrom || evt.EventTime > dTo.AddDays(1))
			{
				return false;
			}
			// Text filters match case-insensitive substrings, and an event lacking the filtered
			// object fails whenever that box has text. Only the action box ignores whitespace-only
			// text; in the other boxes, spaces are part of the search term.
			if (!string.IsNullOrWhiteSpace(HistoryTabActionFilterBox.Text) && !evt.ActionLocalized.ToLower().Contains(HistoryTabActionFilterBox.Text.ToLower()))
			{
				return false;
			}
			if (!string.IsNullOrEmpty(HistoryTabPartNumberFilterBox.Text) && (evt.Inventory == null || !evt.Inventory.PartNumber.ToLower().Contains(HistoryTabPartNumberFilterBox.Text.ToLower())))
			{
				return false;
			}
			if (!string.IsNullOrEmpty(HistoryTabToolNameFilterBox.Text) && (evt.Inventory == null || !evt.Inventory.Description.ToLower().Contains(HistoryTabToolNameFilterBox.Text.ToLower())))
			{
				return false;
			}
			if (!string.IsNullOrEmpty(HistoryTabEmployeeFilterBox.Text) && (evt.Employee == null || !evt.Employee.Name.ToLower().Contains(HistoryTabEmployeeFilterBox.Text.ToLower())))
			{
				return false;
			}
			if (!string.IsNullOrEmpty(HistoryTabAffectedEmployeeFilterBox.Text) && (evt.AffectedEmployee == null || !evt.AffectedEmployee.Name.ToLower().Contains(HistoryTabAffectedEmployeeFilterBox.Text.ToLower())))
			{
				return false;
			}
			if (!string.IsNullOrEmpty(HistoryTabBoxNameFilterBox.Text) && (evt.Device == null || !evt.Device.Name.ToLower().Contains(HistoryTabBoxNameFilterBox.Text.ToLower())))
			{
				return false;
			}
			if (!string.IsNullOrEmpty(HistoryTabBoxIdFilterBox.Text) && (evt.Device == null || !evt.Device.DeviceId.ToLower().Contains(HistoryTabBoxIdFilterBox.Text.ToLower())))
			{
				return false;
			}
			// The drawer filter needs an exact integer. "3" keeps only drawer 3, while text that
			// does not parse, such as "3a", hides every event.
			if (!string.IsNullOrEmpty(HistoryTabDrawerFilterBox.Text))
			{
				int numTest;
				if (!int.TryParse(HistoryTabDrawerFilterBox.Text, out numTest))
				{
					return false;
				}
				if (evt.Drawer != numTest)
				{
					return false;
				}
			}
			if (!string.IsNullOrEmpty(HistoryTabParentFilterBox.Text) && (evt.ParentLocation == null || !evt.ParentLocation.Name.ToLower().Contains(HistoryTabParentFilterBox.Text.ToLower())))
			{
				return false;
			}
			if (!string.IsNullOrEmpty(HistoryTabChildFilterBox.Text) && (evt.ChildLocation == null || !evt.ChildLocation.Name.ToLower().Contains(HistoryTabChildFilterBox.Text.ToLower())))
			{
				return false;
			}
			if (!string.IsNullOrEmpty(HistoryTabDataFilterBox.Text) && (evt.Data == null || !evt.Data.ToLower().Contains(HistoryTabDataFilterBox.Text.ToLower())))
			{
				return false;
			}
			if (!string.IsNullOrEmpty(HistoryTabGroupFilterBox.Text) && (evt.Group == null || !evt.Group.Name.ToLower().Contains(HistoryTabGroupFilterBox.Text.ToLower())))
			{
				return false;
			}
			if (!string.IsNullOrEmpty(HistoryTabWorkOrderFilterBox.Text) && (evt.WorkOrder == null || !evt.WorkOrder.ToLower().Contains(HistoryTabWorkOrderFilterBox.Text.ToLower())))
			{
				return false;
			}
			return true;
		}
		private void RefreshListOfEvents()
		{
			try
			{
				// Does nothing while logged out. Any exception is logged and reported with a
				// generic message instead of propagating.
				if (!UserLoggedIn) { return; }
				this.StartFilterDelay();
			}
			catch (Exception e) { Log.Write(Log.Type.Error, "RefreshListOfEvents failed: {0}", e);
				MessageBox.Show(GUIStrings.UnhandledError);
			}

		}

		private void OnHistoryTabExportToExcel(object sender, RoutedEventArgs e)
		{
			Log.Write("User input");
			// The export button stays disabled until the worker finishes, or is re-enabled right
			// away if the dialog is cancelled, so only one export runs at a time.
			HistoryTabExportToExcel.IsEnabled = false;

			SaveFileDialog SFD = new SaveFileDialog()
			{
				DefaultExt = ".xlsx",
				Filter = "Excel files (.xlsx)|*.xlsx",
				RestoreDirectory = true
			};
			if (SFD.ShowDialog() != true)
			{
				HistoryTabExportToExcel.IsEnabled = true;
				return;
			}
			PleaseWaitText.Text = GUIStrings.PleaseWait;
			PleaseWaitScreen.Visibility = Visibility.Visible;

			var exportWorker = new BackgroundWorker();
			exportWorker.DoWork += new DoWorkEventHandler(ExportHistoryToExcel);
			exportWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(OnExportHistoryToExcelCompleted);
			// The chosen path is passed as the worker argument and read back from e.Argument in
			// ExportHistoryToExcel.
			exportWorker.RunWorkerAsync(SFD.FileName);
		}
		/// <summary>
		/// Runs after the worker ends. It detaches itself and disposes the worker, then hides the
		/// wait screen and re-enables the button whether or not an error was reported.
		/// </summary>
		private void OnExportHistoryToExcelCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			if (e.Error != null)
			{
				Log.Write(Log.Type.Error, "Error from background: {0}", e.Error);
			}
			else
			{
				Log.Write("Completed!");
			}
			(sender as BackgroundWorker).RunWorkerCompleted -= new RunWorkerCompletedEventHandler(OnExportHistoryToExcelCompleted);
			(sender as BackgroundWorker).Dispose();
			PleaseWaitScreen.Visibility = Visibility.Hidden;
			HistoryTabExportToExcel.IsEnabled = true;
		}
		/// <summary>
		/// Runs on a BackgroundWorker thread, reading the GUIStrings there and ListOfEvents on the UI thread.
		/// Failures are caught here and only reported, so the completed handler sees no error for
		/// them.
		/// </summary>
		private void ExportHistoryToExcel(object sender, DoWorkEventArgs e)
		{
			string fileName = (string)e.Argument;
			try
			{
				List<string> fields = new List<string>()
				{
					GUIStrings.DateTime,
					GUIStrings.Action,
					GUIStrings.PartNumber,
					GUIStrings.ToolName,
					GUIStrings.Employee,
					GUIStrings.AffectedEmployee,
					GUIStrings.BoxName,
					GUIStrings.BoxID,
					GUIStrings.Drawer,
					GUIStrings.ParentLocation,
					GUIStrings.ChildLocation,
					GUIStrings.WorkOrder,
					GUIStrings.Group,
					GUIStrings.Info
				};
				int i = 0;
				// The view's current filtered rows are copied once on the UI thread, and the array
				// is sized from and filled with that copy, so rows follow the on-screen filter and
				// sort.
				List<EventDisplay> events = (List<EventDisplay>)Dispatcher.Invoke(new Func<List<EventDisplay>>(() => ListOfEvents.Cast<EventDisplay>().ToList()));
				// One row per filtered event and one column per header. The column index j walks
				// the header order: time 0, action 1, part 2, tool 3, employee 4, affected 5, box
				// name 6, box id 7, drawer 8, parent 9, child 10, work order 11, group 12 and info
				// 13.
				string[,] values = new string[events.Count, fields.Count];
				foreach (EventDisplay evt in events)
				{
					int j = 0;
					values[i, j++] = evt.EventTime.ToLocalTime().ToString();
					values[i, j++] = evt.ActionLocalized;
					if (evt.Inventory != null)
					{
						values[i, j++] = evt.Inventory.PartNumber;
						values[i, j++] = evt.Inventory.Description;
					}
					else { j += 2; }
					if (evt.Employee != null)
					{
						values[i, j++] = evt.Employee.Name;
					}
					else { j++; }
					if (evt.AffectedEmployee != null)
					{
						values[i, j++] = evt.AffectedEmployee.Name;
					}
					else { j++; }
					if (evt.Device != null)
					{
						values[i, j++] = evt.Device.Name;
						values[i, j++] = evt.Device.DeviceId;
					}
					else { j += 2; }
					// Drawer numbers of zero or less are left blank instead of written out.
					if (evt.Drawer > 0)
					{
						values[i, j++] = evt.Drawer.ToString();
					}
					else { j++; }
					if (evt.ParentLocation != null)
					{
						values[i, j++] = evt.ParentLocation.Name;
					}
					else { j++; }
					if (evt.ChildLocation != null)
					{
						values[i, j++] = evt.ChildLocation.Name;
					}
					else { j++; }
					values[i, j++] = evt.WorkOrder;
					if (evt.Group != null)
					{
						values[i, j++] = evt.Group.Name;
					}
					else { j++; }
					// No increment here, since info is the last column, index 13, of the 14
					// headers.
					values[i, j] = evt.Data;
					i++;
				}
				ExcelTools.ExportToExcel(GUIStrings.HistoryTabExportTitle, fields, values, fileName);
			}
			catch (Exception ex)
			{
				MessageBox.Show(GUIStrings.FailedToSaveExportedFile);
				Log.Write("Failed to export to excel file. {0}", ex);
			}
		}
	}
}
