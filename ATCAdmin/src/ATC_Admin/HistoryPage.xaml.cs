/*
 * Handles the history page: HistoryPageDataGrid shows ATCEvent rows from EventClientSide and asks
 * the service for a new slice whenever the filter boxes or dates settle. Activation seeds the date
 * pickers and makes sure the History tab is selected. It then reads the next chunk when nothing is
 * loaded and every filter is at its match-all default, and otherwise discards the cached events
 * through SliceChanged. Scrolling to the exact top or bottom merges events waiting in
 * EventClientSideAfterVisibleSlice or EventClientSideBeforeVisibleSlice into the shown collection
 * under a lock, then reselects and scrolls so the user keeps their place. The context-menu jumps
 * write anchored ^...$ filters for the box, employee, tool or location named in the selected event
 * before switching tabs.
 */
using System;
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Controls;
using System.ServiceModel;
using System.Linq;

using AtcDataContracts;
using Common;
using AtcAdminDatabase;
using ATC_Admin.Controls;
using ATC_Admin.Utility;

namespace ATC_Admin
{
    /// <summary>
    /// Interaction logic for MainWindowLayout.xaml
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        /// Can be reached by a tab change or by code that opens the history page directly, so it
        /// selects the page itself before loading data.
        /// </summary>
        private void HistoryOnActivate()
        {
            DateTime                    InitialFromDate;
            DateTime                    InitialToDate;
            Int32                       Year;

            // The grid is bound to the shared EventClientSide collection, which SliceChanged and
            // the scroll merges change in place.
            HistoryPageDataGrid.ItemsSource = EventClientSide;

            #region FilterIntializingBlock

            //
            // Initial these as correctly offset as possible, so that the
            // filter values are initially non-empty, so that filters can be
            // made to timeout properly. Thus, there is no repeated query triggered
            // simply by showing the history page for the first time and then refreshing
            // it.
            //
            InitialFromDate = DateTime.Now;
            // The year is taken from the current time and used below for the end of the range.
            Year = InitialFromDate.Year;
            // The From date is the start of today at midnight, with the time of day dropped.
            InitialFromDate = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 0, 0, 0);
            // The To date is a fixed month and day of the captured year, at midnight.
            InitialToDate = new DateTime(Year, 12, 12, 0, 0, 0);
            // Setting SelectedDate raises SelectedDateChanged, which restarts
            // HistoryTimeFilterTimer through the wired handlers.
            FromHistoryTabTimeFilterBox.SelectedDate = InitialFromDate;
            ToHistoryTabTimeFilterBox.SelectedDate = InitialToDate;

            #endregion

            #region DataSourceChangedBlock

            //
            // This is intentional because HistoryOnActivate() not only can be triggered by
            // changing tabs to it, but also by something pulling up a history page directly,
            // by path through the primary proxy for Administrator/Device purposes.
            //
            if (MainWindowTabControl.SelectedItem != HistoryPage)
            {
                // Selecting the page from inside its own activation makes the History tab current
                // even when activation was triggered from elsewhere.
                MainWindowTabControl.SelectedItem = HistoryPage;
            }

            // A first load is chosen only when the grid is empty, every text filter still holds
            // the "^.*$" match-all default, and the From picker's text is one of its two initial
            // forms. Any other state counts as a new search.
            if (HistoryPageDataGrid.Items.Count == 0
                    &&
                    HistoryTabDataFilterBox.Text == "^.*$"
                    &&
                    (
                        FromHistoryTabTimeFilterBox.Text == "Wednesday, May 14, 1978"
                        ||
                        FromHistoryTabTimeFilterBox.Text == String.Empty
                    )
                    &&
                    HistoryTabActionFilterBox.Text == "^.*$"
                    &&
                    HistoryTabToolNameFilterBox.Text == "^.*$"
                    &&
                    HistoryTabPartNumberFilterBox.Text == "^.*$"
                    &&
                    HistoryTabEmployeeFilterBox.Text == "^.*$"
                    &&
                    HistoryTabAffectedEmployeeFilterBox.Text == "^.*$"
                    &&
                    HistoryTabBoxNameFilterBox.Text == "^.*$"
                    &&
                    HistoryTabBoxIdFilterBox.Text == "^.*$"
                    &&
                    HistoryTabDrawerFilterBox.Text == "^.*$"
                    &&
                    HistoryTabParentFilterBox.Text == "^.*$"
                    &&
                    HistoryTabChildFilterBox.Text == "^.*$"
                    &&
                    HistoryTabWorkOrderFilterBox.Text == "^.*$"
                    &&
                    HistoryTabGroupFilterBox.Text == "^.*$"
                )
            {
                // Reads the next chunk of events for HistoryTab without clearing what is cached.
                ReadNextDataChunk (HistoryTab);
            }
            else
            {
                // Any non-default filter, or rows already in the grid, discard the cached events
                // and request a fresh slice.
                SliceChanged();
            }

            #endregion
        }

        private void HistoryOnFilterScrollChanged (Object sender, ScrollChangedEventArgs ScrollEvent)
        {
            // The dummy filter box spans the visible width minus its left margin on both sides. A
            // viewport of 800 with a margin of 5 gives 790.
            HistoryTabDummyFilterBox.Width = HistoryPageFilterScroll.ViewportWidth - 2.0 * HistoryTabDummyFilterBox.Margin.Left;
        }

        private void HistoryOnFromDateFilterChanged (Object sender, SelectionChangedEventArgs RoutedEventArgs)
        {
            // Date changes share HistoryTimeFilterTimer, separate from FilterTimer for the text
            // boxes, and each change restarts the interval.
            HistoryTimeFilterTimer.Stop();
            HistoryTimeFilterTimer.Start();
        }

        private void HistoryOnToDateFilterChanged (Object sender, SelectionChangedEventArgs RoutedEventArgs)
        {
            HistoryTimeFilterTimer.Stop();
            HistoryTimeFilterTimer.Start();
        }

        private void HistoryOnFilterTextChanged (Object sender, TextChangedEventArgs Args)
        {
            // All thirteen history text filter boxes are wired to this handler, so they share one
            // FilterTimer debounce.
            FilterTimer.Stop();
            FilterTimer.Start();
        }

        private void HistoryOnDrawBoxOnImagesChecked (Object sender, RoutedEventArgs RoutedEventArgs)
        {
            // Wired to both Checked and Unchecked, so redrawing the selected event's images
            // follows either state of the check box.
            HistoryGridNoDevice(HistoryPageDataGrid.SelectedItem);
        }

        private void HistoryOnCreateTime (Object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Fetches more events when the grid is scrolled to an end. The handler is attached through
        /// AddHandler for the routed ScrollChanged event, so it sees scrolls of the grid's inner
        /// ScrollViewer.
        /// </summary>
        private void HistoryOnDataGridScrollChanged (Object sender, ScrollChangedEventArgs ScrollEvent)
        {
            DataGrid                    Control;
            DataGridRow                 FirstVisibleRow;
            Boolean                     ReadHistoricalEvents;
            Boolean                     ReadFutureEvents;
            Int32                       LogPriorToFirstVisible;
            Int32                       OrdinalPosition;

            //
            // See notes on OnScrollChanged() for why we don't execute if the sender
            // isn't the datagrid, but, after that, the same high level behavior
            // applies - trigger a log fetch (and resultant GUI repopulation) when
            // close enough to the end of the visible list of events.

            Control = (DataGrid) sender;

            // Control already holds the sender cast to DataGrid, so this test is true whenever the
            // line above has completed.
            if (Control is DataGrid)
            {
                // The container for item 0 is null when that row is not generated or the grid is
                // empty, and then nothing is merged.
                FirstVisibleRow = (DataGridRow) HistoryPageDataGrid.ItemContainerGenerator.ContainerFromIndex (0);

                if (FirstVisibleRow != null)
                {
                    // A zero extent means nothing has been laid out yet, so the end positions
                    // below would have no meaning.
                    if (ScrollEvent.ExtentHeight != 0.0)
                    {
                        // Exactly at the top: offset 0.
                        ReadFutureEvents = ScrollEvent.VerticalOffset == 0.0;

                        // Exactly at the bottom: offset plus viewport equals extent. For example,
                        // offset 400 with viewport 200 and extent 600. The comparison is exact
                        // floating-point equality.
                        ReadHistoricalEvents = (ScrollEvent.VerticalOffset + ScrollEvent.ViewportHeight) == ScrollEvent.ExtentHeight;

                        // The top end checks the after list first. A scroll that is at both ends
                        // at once takes this branch.
                        if (ReadFutureEvents)
                        {
                            #region Grab_Events_Sequenced_Before_Topmost_Rows
                            //
                            // Simply skip the code the first time around, since there are no
                            // events intentionally stored in the "after" vector until the first
                            // forward read.
                            //

                            if (EventClientSideAfterVisibleSlice != null && EventClientSideAfterVisibleSlice.Count != 0)
                            {
                                // While the visible slice is empty, the pending events go into the
                                // slice. Otherwise they go into EventClientSide, the grid's
                                // source.
                                if (EventClientSideVisibleSlice.Count == 0)
                                {
                                    // The lock is taken on the collection being changed, and the
                                    // reselect and scroll happen while it is held.
                                    lock (EventClientSideVisibleSlice)
                                    {
                                        // Merges the pending events into the slice, skipping ones
                                        // it already holds.
                                        AddEventsWithoutRedundancy (EventClientSideVisibleSlice, EventClientSideAfterVisibleSlice);

                                        //
                                        // Do this, in case the slice has shifted (that is, what was visible at page bottom is now at
                                        // page top). Always go to the relevant page, not to what was previously used.
                                        //
                                        LogPriorToFirstVisible = VipersCommonLibrary.Log.Log.BinarySearch<ATCEvent> (EventClientSideVisibleSlice, EventClientSideVisibleSlice.Last());
                                        // Maps the grid's current SelectedIndex to a position in
                                        // the merged slice, so the same event stays selected after
                                        // new rows shift the indices.
                                        OrdinalPosition = VipersCommonLibrary.Log.Log.FindInLog<ATCEvent> (EventClientSideVisibleSlice, HistoryPageDataGrid.SelectedIndex);

                                        HistoryPageDataGrid.SelectedItem = EventClientSideVisibleSlice[OrdinalPosition];
                                        HistoryPageDataGrid.ScrollIntoView (EventClientSideVisibleSlice.Last().Id, null);
                                    }

                                    // The pending list is emptied after the merge, so the same
                                    // events are not merged again on the next scroll to the top.
                                    EventClientSideAfterVisibleSlice.Clear();
                                }
                                else
                                {
                                    // Same merge into the grid's own source, locked on
                                    // EventClientSide, which SliceChanged also locks.
                                    lock (EventClientSide)
                                    {
                                        // Merges the pending events into EventClientSide, skipping
                                        // duplicates.
                                        AddEventsWithoutRedundancy (EventClientSide, EventClientSideAfterVisibleSlice);

                                        //
                                        // Do this, in case the slice has shifted (that is, what was visible has shifted by
                                        // the number of events retrieved with this scroll operation).
                                        //
                                        LogPriorToFirstVisible = VipersCommonLibrary.Log.Log.BinarySearch<ATCEvent> (EventClientSide, (ATCEvent) FirstVisibleRow.Item);
                                        // The selection is re-found by position after the merge,
                                        // because the inserted events change the indices.
                                        OrdinalPosition = VipersCommonLibrary.Log.Log.FindInLog<ATCEvent> (EventClientSide, HistoryPageDataGrid.SelectedIndex);

                                        HistoryPageDataGrid.SelectedItem = EventClientSide[OrdinalPosition];
                                        // Scrolls to the index the binary search found for the
                                        // previous first row, keeping that event in view after
                                        // rows are added above or below it.
                                        HistoryPageDataGrid.ScrollIntoView (EventClientSide[LogPriorToFirstVisible], null);
                                    }

                                    // Cleared after merging, so the same events are not added
                                    // again.
                                    EventClientSideAfterVisibleSlice.Clear();
                                }
                            }
                            #endregion
                        }
                        else if (ReadHistoricalEvents)
                        {
                            #region Grab_Events_Sequenced_After_Bottom_Most_Rows_In_Visible_Slice
                            // The bottom end uses the before list, with the same two paths as the
                            // top: into the slice when it is empty, otherwise into
                            // EventClientSide.
                            if (EventClientSideBeforeVisibleSlice != null && EventClientSideBeforeVisibleSlice.Count != 0)
                            {
                                if (EventClientSideVisibleSlice.Count == 0)
                                {
                                    lock (EventClientSideVisibleSlice)
                                    {
                                        // Merges the pending older events into the empty slice
                                        // without duplicates.
                                        AddEventsWithoutRedundancy (EventClientSideVisibleSlice, EventClientSideBeforeVisibleSlice);

                                        //
                                        // Do this, in case the slice has shifted (that is, what was visible at page bottom is now at
                                        // page top). Always go to the relevant page, not to what was previously used.
                                        //
                                        LogPriorToFirstVisible = VipersCommonLibrary.Log.Log.BinarySearch<ATCEvent> (EventClientSideVisibleSlice, EventClientSideVisibleSlice.Last());
                                        OrdinalPosition = VipersCommonLibrary.Log.Log.FindInLog<ATCEvent> (EventClientSideVisibleSlice, HistoryPageDataGrid.SelectedIndex);

                                        HistoryPageDataGrid.SelectedItem = EventClientSideVisibleSlice[OrdinalPosition];
                                        HistoryPageDataGrid.ScrollIntoView (EventClientSideVisibleSlice.Last().Id, null);
                                    }

                                    // Emptied after the merge, so the next scroll to the bottom
                                    // does not repeat these events.
                                    EventClientSideBeforeVisibleSlice.Clear();
                                }
                                else
                                {
                                    lock (EventClientSide)
                                    {
                                        // Older events are merged into the grid's source under the
                                        // EventClientSide lock.
                                        AddEventsWithoutRedundancy (EventClientSide, EventClientSideBeforeVisibleSlice);

                                        //
                                        // Do this, in case the slice has shifted (that is, what was visible has shifted by
                                        // the number of events retrieved with this scroll operation).
                                        //
                                        LogPriorToFirstVisible = VipersCommonLibrary.Log.Log.BinarySearch<ATCEvent> (EventClientSide, (ATCEvent) FirstVisibleRow.Item);
                                        OrdinalPosition = VipersCommonLibrary.Log.Log.FindInLog<ATCEvent> (EventClientSide, HistoryPageDataGrid.SelectedIndex);

                                        HistoryPageDataGrid.SelectedItem = EventClientSide[OrdinalPosition];
                                        HistoryPageDataGrid.ScrollIntoView (EventClientSide[LogPriorToFirstVisible], null);
                                    }

                                    // Cleared after the merge to avoid adding them again.
                                    EventClientSideBeforeVisibleSlice.Clear();
                                }
                            }
                            #endregion
                        }
                    }
                }
            }
        }

        /// <summary>
        ///
        /// Called when history search values are submitted. Discard any currently
        /// stored events and get the first slice of new events that match the
        /// criteria. Reinitialize the slice into the events and history log to be the
        /// beginning and end of the list.
        ///
        /// </summary>
        private void SliceChanged()
        {
            // The shown collection and both pending lists are cleared under one lock on
            // EventClientSide, the same lock the scroll merges take.
            lock (EventClientSide)
            {
                EventClientSide.Clear();
                EventClientSideBeforeVisibleSlice.Clear();
                EventClientSideAfterVisibleSlice.Clear();
            }

            // The visible slice has its own lock and is cleared only when it holds events.
            if (EventClientSideVisibleSlice.Count != 0)
            {
                lock (EventClientSideVisibleSlice)
                {
                    EventClientSideVisibleSlice.Clear();
                }
            }

            // One awaited event is counted per request, and the reply handler is assigned before
            // the request is sent, so the reply is routed to EventPopulate_GetNextDataChunk.
            ExpectedAdminEvents++;
            AdminCallBacks.FilteredEventRequests_ClientUpdated = EventPopulate_GetNextDataChunk;
            // The dates, which may be null, and the thirteen filter texts are passed by position
            // in a fixed order: Data, Action, ToolName, PartNumber, Employee, AffectedEmployee,
            // BoxName, BoxId, Drawer, Parent, Child, WorkOrder, Group.
            AdminCallBacks.FilteredEventRequests_GetNewValues (FromHistoryTabTimeFilterBox.SelectedDate, ToHistoryTabTimeFilterBox.SelectedDate,
                                                               HistoryTabDataFilterBox.Text,
                                                               HistoryTabActionFilterBox.Text,
                                                               HistoryTabToolNameFilterBox.Text,
                                                               HistoryTabPartNumberFilterBox.Text,
                                                               HistoryTabEmployeeFilterBox.Text,
                                                               HistoryTabAffectedEmployeeFilterBox.Text,
                                                               HistoryTabBoxNameFilterBox.Text,
                                                               HistoryTabBoxIdFilterBox.Text,
                                                               HistoryTabDrawerFilterBox.Text,
                                                               HistoryTabParentFilterBox.Text,
                                                               HistoryTabChildFilterBox.Text,
                                                               HistoryTabWorkOrderFilterBox.Text,
                                                               HistoryTabGroupFilterBox.Text);
        }

        #region HistoryDropDownOptions

        /// <summary>
        /// Enables each jump entry only when the data it needs is loaded and, for locations, only
        /// when the selected event's parent and child names resolve to list items.
        /// </summary>
        private void HistoryOnContextOpened (Object sender, RoutedEventArgs RoutedEventArgs)
        {
            Location                            Parent;
            Location                            Child;

            // The tool and box jumps need the devices to be loaded, shown by DevicesAlreadyLoaded
            // equalling DevicesLoaded.
            ToolTabContext.IsEnabled = DevicesAlreadyLoaded == DevicesLoaded;
            BoxTabContext.IsEnabled = DevicesAlreadyLoaded == DevicesLoaded;
            // The employee jump needs the employees to be loaded.
            EmployeeTabContext.IsEnabled = EmployeesAlreadyLoaded == EmployeesLoaded;

            // The parent is the single list location whose Name equals the event's Parent text, or
            // null when no event is selected or nothing matches. SingleOrDefault throws if two
            // locations share that name.
            Parent = HistoryPageDataGrid.SelectedItem == null ? null : ParentLocationsListBox.Items.Cast<Location>().SingleOrDefault (CurrentParent => CurrentParent.Name == ((ATCEvent) HistoryPageDataGrid.SelectedItem).Parent);

            // The parent jump needs the groups loaded and a resolved parent.
            LocationParentTabContext.IsEnabled = GroupsAlreadyLoaded == GroupsLoaded ? Parent != null : false;

            // The child jump starts disabled and is enabled only when a matching child is found
            // below.
            LocationChildTabContext.IsEnabled = false;

            // With no parent locations in the list, the child jump stays disabled.
            if (ParentLocationsListBox.Items.Count > 0)
            {
                //
                // Evaluate based on whether or not the parent location guy was null, which should settle
                // all of it.
                //
                if (Parent != null)
                {
                    // The child must belong to the resolved parent by ParentId and match the
                    // event's Child text. Two children of one parent with the same name make
                    // SingleOrDefault throw.
                    Child = ChildLocationsListBox.Items.Cast<Location>().SingleOrDefault (CurrentParent => CurrentParent.ParentId == Parent.Id && CurrentParent.Name == ((ATCEvent) HistoryPageDataGrid.SelectedItem).Child);

                    LocationChildTabContext.IsEnabled = Child != null;
                }
            }
        }

        private void HistoryOnGoToBoxTabClick (Object sender, RoutedEventArgs RoutedEventArgs)
        {
            // Writes the event's box name as an anchored filter. Calling the tick handler directly
            // filters at once instead of waiting for BoxFilterTimer, so the box's container can be
            // found and selected on the next line.
            BoxFilterBox.Text = "^" + ((ATCEvent) HistoryPageDataGrid.SelectedItem).BoxName + "$";
            DeviceOnFilterTimerTick (null, null);
            ((ListBoxItem) DevicesListBox.ItemContainerGenerator.ContainerFromIndex(DevicesListBox.Items.IndexOf (GetDeviceById (((ATCEvent) HistoryPageDataGrid.SelectedItem).BoxId)))).IsSelected = true;
            // The history selection is cleared before the tab switch, so the grid shows no
            // selected row when the user returns.
            HistoryPageDataGrid.SelectedIndex = -1;

            ((Action) (() => {MainWindowTabControl.SelectedIndex = (Int32) TabIndexes.Boxes;})) ();
        }

        private void HistoryOnGoToEmployeeTabClick (Object sender, RoutedEventArgs RoutedEventArgs)
        {
            // Anchors the employee name in the filter and filters at once through the tick
            // handler. The row is then located by the event's EmployeeId in the employee list.
            EmployeeFilterBox.Text = "^" + ((ATCEvent) HistoryPageDataGrid.SelectedItem).Employee + "$";
            EmployeeOnFilterTimerTick (null, null);
            ((ListBoxItem) EmployeesListBox.ItemContainerGenerator.ContainerFromIndex(EmployeesListBox.Items.IndexOf (((ATCEvent) HistoryPageDataGrid.SelectedItem).EmployeeId))).IsSelected = true;
            HistoryPageDataGrid.SelectedIndex = -1;

            ((Action) (() => {MainWindowTabControl.SelectedIndex = (Int32) TabIndexes.Employees;})) ();
        }

        private void HistoryOnGoToToolTabClick (Object sender, RoutedEventArgs RoutedEventArgs)
        {
            // Only the part number is set, anchored. The zone and custom tool filters are then
            // refreshed and the inventory filter rerun before the tab changes.
            ToolsTabPartNumberFilterBox.Text = "^" + ((ATCEvent) HistoryPageDataGrid.SelectedItem).PartNumber + "$";
            UpdateToolFilterFromZone();
            SetCustomToolFilters();
            InventoryOnFilterTextChanged (null, null);

            ((Action) (() => {MainWindowTabControl.SelectedIndex = (Int32) TabIndexes.Tools;})) ();
        }

        private void HistoryOnGoToToolOptionsClick (Object sender, RoutedEventArgs RoutedEventArgs)
        {
            ((Action) (() => {MainWindowTabControl.SelectedIndex = (Int32) TabIndexes.ToolOptions;})) ();
        }

        private void HistoryOnGoToLocationParentTabClick (Object sender, RoutedEventArgs RoutedEventArgs)
        {
            // Anchors the parent name and filters at once. Single then needs exactly one parent
            // location with that name.
            ParentLocationFilterBox.Text = "^" + ((ATCEvent) HistoryPageDataGrid.SelectedItem).Parent + "$";
            LocationOnParentFilterTimerTick (null, null);
            ParentLocationsListBox.SelectedItem = ParentLocationsListBox.Items.Cast<Location>().Where (CurrentLocation => CurrentLocation.Name == ((ATCEvent) HistoryPageDataGrid.SelectedItem).Parent).Single();
            HistoryPageDataGrid.SelectedIndex = -1;

            ((Action) (() => {MainWindowTabControl.SelectedIndex = (Int32) TabIndexes.Locations;})) ();
        }

        private void HistoryOnGoToLocationChildTabClick (Object sender, RoutedEventArgs RoutedEventArgs)
        {
            // Both filters are set before UpdateLocationFilterLists, so the parent and child lists
            // are refiltered together.
            ParentLocationFilterBox.Text = "^" + ((ATCEvent) HistoryPageDataGrid.SelectedItem).Parent + "$";
            ChildLocationFilterBox.Text = "^" + ((ATCEvent) HistoryPageDataGrid.SelectedItem).Child + "$";

            UpdateLocationFilterLists();

            if (ChildLocationsListBox.Items.Count > 0)
            {
                // A parent must be selected in ParentLocationsListBox here, because its Id narrows
                // the child search. First needs at least one child with that parent id and name.
                ChildLocationsListBox.SelectedItem = AllChildLocations.Where (Child => Child.ParentId == ((Location) ParentLocationsListBox.SelectedItem).Id && Child.Name == ((ATCEvent) HistoryPageDataGrid.SelectedItem).Child).First();
            }

            // The history selection is cleared before the switch to the Locations tab.
            HistoryPageDataGrid.SelectedIndex = -1;

            ((Action) (() => {MainWindowTabControl.SelectedIndex = (Int32) TabIndexes.Locations;})) ();
        }

        #endregion

        private void HistorySetVisibleSlice()
        {
        }
    }
}
