/*
 * Runs the history tab of the main window. The bindable properties expose the event list view, the
 * open and closed drawer images, the messages shown when an image is missing, and the forensic
 * settings, and each setter raises a change notification. Changing a date reloads events through
 * the mediator and refreshes the view, while the text filters only refresh the view and show or
 * hide the clear-filter button. Selecting a grid row finds that drawer's archive images between
 * the box-unlock events around it, fetches them from the service, and can outline a region on
 * them. The two image panes zoom and pan together, and either image can be exported to a JPG file.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;

using AtcDataContracts;

using ATC_Admin.BusinessClasses;


namespace ATC_Admin
{
    public partial class MainWindow
    {
        #region Image Properties

        public string HistoryTabNoOpenImageMessage
        {
            get => mHistoryTabNoOpenImageMessage;
            set
            {
                mHistoryTabNoOpenImageMessage = value;
                OnPropertyChanged(nameof(HistoryTabNoOpenImageMessage));
            }
        }

        public string HistoryTabNoCloseImageMessage
        {
            get => mHistoryTabNoCloseImageMessage;
            set
            {
                mHistoryTabNoCloseImageMessage = value;
                OnPropertyChanged(nameof(HistoryTabNoCloseImageMessage));
            }
        }

        public ImageSource HistoryTabOpenImage
        {
            get => mHistoryTabOpenImage;
            set
            {
                mHistoryTabOpenImage = value;
                OnPropertyChanged(nameof(HistoryTabOpenImage));
            }
        }

        public ImageSource HistoryTabClosedImage
        {
            get => mHistoryTabClosedImage;
            set
            {
                mHistoryTabClosedImage = value;
                OnPropertyChanged(nameof(HistoryTabClosedImage));
            }
        }

        #endregion

        #region History Properties

        public ICollectionView ListOfEvents
        {
            get => mListOfEvents;
            set
            {
                mListOfEvents = value;
                OnPropertyChanged(nameof(ListOfEvents));
            }
        }

        /// <summary>
        /// Unlike the plain setters above, this one raises a notification only when the value
        /// actually changes.
        /// </summary>
        public bool ClosedImageNotAvailable
        {
            get => mClosedImageNotAvailable;
            set
            {
                if (mClosedImageNotAvailable != value)
                {
                    mClosedImageNotAvailable = value;
                    OnPropertyChanged(nameof(ClosedImageNotAvailable));
                }
            }
        }

        public bool OpenImageNotAvailable
        {
            get => mOpenImageNotAvailable;
            set
            {
                if (mOpenImageNotAvailable != value)
                {
                    mOpenImageNotAvailable = value;
                    OnPropertyChanged(nameof(OpenImageNotAvailable));
                }
            }
        }

        public bool IsForensicModeOn
        {
            get => mIsForensicModeOn;
            set
            {
                mIsForensicModeOn = value;
                OnPropertyChanged(nameof(IsForensicModeOn));
            }
        }

        public DranoRio.DisplayClasses.InventoryDisplay ForensicsSelection
        {
            get => mForensicsSelection;
            set
            {
                mForensicsSelection = value;
                OnPropertyChanged(nameof(ForensicsSelection));
            }
        }

        public WcfRoiCoordinates ToolLocation
        {
            get => mToolLocation;
            set
            {
                mToolLocation = value;
                OnPropertyChanged(nameof(ToolLocation));
            }
        }

        #endregion

        #region History Events

        /// <summary>
        /// Runs when the history tab becomes active. The first visit sets the defer flag so the
        /// view is refreshed once, and later visits refresh only if mHistoryTabDeferRefresh was set
        /// elsewhere. The selected row is scrolled back into view, and the elapsed time is logged.
        /// </summary>
        private void HistoryOnPageSelected()
        {
            DateTime ticks = DateTime.UtcNow;
            if (mFirstTimeHistoryTab)
            {
                // Clearing this flag also lets HistoryOnDateFilterChanged run; it does nothing
                // while the flag is true.
                mFirstTimeHistoryTab = false;
                mHistoryTabDeferRefresh = true;
            }
            
            if (mHistoryTabDeferRefresh)
            {
                mHistoryTabDeferRefresh = false;

                ListOfEvents.Refresh();
            }
            if (HistoryPageDataGrid.SelectedItem != null)
            {
                HistoryPageDataGrid.ScrollIntoView(HistoryPageDataGrid.SelectedItem);
            }

            AlriTra.Common.Log.Write("--- Selecting history tab took {0}", DateTime.UtcNow - ticks);
        }

        private void HistoryOnClearFilterClick(object sender, System.Windows.RoutedEventArgs e)
        {
            AlriTra.Common.Log.Write("User input");

            HistoryTabClearFilter();
        }

        private void HistoryOnExportOpenImageClick(object sender, System.Windows.RoutedEventArgs e)
        {
            AlriTra.Common.Log.Write("User input");

            HistoryExportImageToFile(mCurrentOpenImage);
        }

        private void HistoryOnExportCloseImageClick(object sender, System.Windows.RoutedEventArgs e)
        {
            AlriTra.Common.Log.Write("User input");

            HistoryExportImageToFile(mCurrentCloseImage);
        }

        /// <summary>
        /// imageName is the archive path stored in mCurrentOpenImage or mCurrentCloseImage. It is
        /// used as the suggested file name and to fetch the picture again from the service, which
        /// happens only if the user confirms the dialog.
        /// </summary>
        private void HistoryExportImageToFile(string imageName)
        {
            try
            {
                var fileSave = new Microsoft.Win32.SaveFileDialog
                {
                    DefaultExt = ".jpg",
                    Filter = "JPG files (.jpg)|*.jpg",
                    FileName = imageName,
                    RestoreDirectory = true
                };
                var result = fileSave.ShowDialog();

                if (result == true)
                {
                    var picture = mMediator.mAdminUpdater.GetArchiveImage(imageName, out var reason);
                    
                    if (picture != null)
                    { 
                        picture.Save(fileSave.FileName);
                        picture.Dispose();
                    }
                    else
                    {
                        // When the service returns no picture, its reason text is shown instead.
                        MessageBox.Show(reason);
                    }
                }
            }
            catch (Exception ex)
            {
                AlriTra.Common.Log.Write(AlriTra.Common.Log.Type.Error, "Failed to export image {0}: {1}", imageName, ex);
                MessageBox.Show(Common.Resources.GUIStrings.UnhandledError);
            }
        }
        /// <summary>
        /// Work that must follow a sort is put off to the next LayoutUpdated by subscribing
        /// OnListOfEventsSorted, which removes itself after one run.
        /// </summary>
        private void OnListOfEventsSort(object sender, EventArgs e)
        {
            HistoryPageDataGrid.LayoutUpdated += OnListOfEventsSorted;
        }

        private void OnListOfEventsSorted(object sender, EventArgs e)
        {
            // events seem to lose the "sort by Id" stamp after being sorted by some other column...
            ListOfEvents.SortDescriptions.Add(new SortDescription("Id", ListSortDirection.Descending));

            // also need to make sure the currently selected item is still in view...
            if (HistoryPageDataGrid.SelectedIndex >= 0)
            {
                HistoryPageDataGrid.ScrollIntoView(HistoryPageDataGrid.Items[HistoryPageDataGrid.SelectedIndex]);
            }

            // Unsubscribing makes the handler run once per sort, so each sort adds one Id sort
            // description, not one per layout pass.
            HistoryPageDataGrid.LayoutUpdated -= OnListOfEventsSorted;
            // After a sort, the clear-filter button is shown even if every filter box is empty.
            HistoryTabClearFilterButton.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Keeps the filter header strip horizontally aligned with the grid. A vertical-only scroll
        /// has HorizontalChange 0 and is ignored.
        /// </summary>
        private void HistoryOnDataGridScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (e.HorizontalChange != 0)
            {
                // This sets the other viewer to the offset it is being matched to. Once the two
                // offsets agree, no further change event bounces back.
                HistoryPageFilterScroll.ScrollToHorizontalOffset(e.HorizontalOffset);
            }
        }

        private void HistoryOnFilterScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (e.HorizontalChange != 0)
            {
                ScrollViewerFromFrameworkElement(HistoryPageDataGrid).ScrollToHorizontalOffset(e.HorizontalOffset);
            }
        }

        /// <summary>
        /// The button is hidden only when all thirteen filter boxes are empty. The view is
        /// refreshed whether it is shown or hidden.
        /// </summary>
        private void HistoryOnFilterTextChanged(object sender, TextChangedEventArgs e)
        {
            if (HistoryTabActionFilterBox.Text == ""
                && HistoryTabPartNumberFilterBox.Text == ""
                && HistoryTabToolNameFilterBox.Text == ""
                && HistoryTabEmployeeFilterBox.Text == ""
                && HistoryTabAffectedEmployeeFilterBox.Text == ""
                && HistoryTabBoxNameFilterBox.Text == ""
                && HistoryTabBoxIdFilterBox.Text == ""
                && HistoryTabDrawerFilterBox.Text == ""
                && HistoryTabParentFilterBox.Text == ""
                && HistoryTabChildFilterBox.Text == ""
                && HistoryTabWorkOrderFilterBox.Text == ""
                && HistoryTabGroupFilterBox.Text == ""
                && HistoryTabDataFilterBox.Text == "")
            {
                HistoryTabClearFilterButton.Visibility = Visibility.Hidden;
            }
            else
            {
                HistoryTabClearFilterButton.Visibility = Visibility.Visible;
            }

            RefreshListOfEvents();
        }

        private void HistoryOnFromDateFilterChanged(object sender, SelectionChangedEventArgs e)
        {
            // Prevent duplication of calls not by user input
            if (sender.ToString() != mLastFromDateChange)
            {
                // The sender's string form is remembered, and a later event whose sender string
                // matches it is skipped.
                mLastFromDateChange = sender.ToString();
                HistoryOnDateFilterChanged();
            }
        }

        private void HistoryOnToDateFilterChanged(object sender, SelectionChangedEventArgs e)
        {
            // Prevent duplication of calls not by user input
            if (sender.ToString() != mLastToDateChange)
            {
                mLastToDateChange = sender.ToString();
                HistoryOnDateFilterChanged();
            }
        }

        /// <summary>
        /// Does nothing while mIgnoreDateChange is set or before the tab's first visit. Otherwise
        /// it shows the wait indicator, reloads events for the range and refreshes the view, and
        /// every path through the method hides the indicator again.
        /// </summary>
        private void HistoryOnDateFilterChanged()
        {
            try
            {
                if (!mIgnoreDateChange && !mFirstTimeHistoryTab)
                {
                    PleaseWaitRequest(true, Common.Resources.GUIStrings.UpdatingHistory);
                    
                    this.Refresh();

                    // A missing date falls back to today's local midnight. The picked local date
                    // is then converted to UTC; for example, in a zone at UTC+2, a day's local
                    // midnight becomes 22:00 UTC on the previous day.
                    var timeFrom = TimeZoneInfo.ConvertTimeToUtc(FromHistoryTabTimeFilterBox.SelectedDate ?? System.DateTime.Now.Date);
                    var timeTo = TimeZoneInfo.ConvertTimeToUtc(ToHistoryTabTimeFilterBox.SelectedDate ?? System.DateTime.Now.Date);

                    mMediator.EventDisplayLoad(timeFrom, timeTo);

                    RefreshListOfEvents();
                    HistoryTabClearFilterButton.Visibility = Visibility.Visible;

                    PleaseWaitRequest(false, Common.Resources.GUIStrings.UpdatingHistory);
                }
            }
            catch (OutOfMemoryException ex)
            {
                AlriTra.Common.Log.Write(AlriTra.Common.Log.Type.Error, "Out of Memory: {0}", ex);
                MessageBox.Show(Common.Resources.GUIStrings.HistoryLoadOutOfMemory);
                mMediator.EventsInSystemDisplay.Clear();
                RefreshListOfEvents();
                HistoryTabClearFilterButton.Visibility = Visibility.Visible;
                PleaseWaitRequest(false, Common.Resources.GUIStrings.UpdatingHistory);
            }
            catch (Exception ex)
            {
                AlriTra.Common.Log.Write(AlriTra.Common.Log.Type.Error, "OnHistoryDateFilterChanged failed: {0}", ex);
                MessageBox.Show(Common.Resources.GUIStrings.UnhandledError);
                PleaseWaitRequest(false, Common.Resources.GUIStrings.UpdatingHistory);
            }
        }

        private void HistoryOnGridSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // With no grid or no selection, the method returns early, so the images from the
                // previous selection stay displayed.
                var currentSelectedEvent = HistoryPageDataGrid == null ? null : (DranoRio.DisplayClasses.EventDisplay)HistoryPageDataGrid.SelectedItem;
                if (currentSelectedEvent == null)
                {
                    if (e != null)
                    {
                        e.Handled = true;
                    }
                    return;
                }

                DranoRio.DisplayClasses.EventDisplay openDrawerImageEvent = null;
                DranoRio.DisplayClasses.EventDisplay closedDrawerImageEvent = null;

                // Both export buttons and stored paths are reset before the lookup, so they stay
                // cleared if any later step throws.
                HistoryTabExportOpenImageButton.Visibility = Visibility.Hidden;
                HistoryTabExportCloseImageButton.Visibility = Visibility.Hidden;
                mCurrentOpenImage = null;
                mCurrentCloseImage = null;

                WcfRoiCoordinates roi;
                // Only events with a positive drawer number look for images. For any other event
                // both image events stay null and get the not-associated message.
                if (currentSelectedEvent.Drawer > 0)
                {
                    // Determine the image events we need to display for the latest box unlock (access) event
                    var allEventsForDevice = mMediator.EventsInSystemDisplay.Where(evt => evt.Device == currentSelectedEvent.Device).ToList();
                    var allEventsForDrawer = allEventsForDevice.Where(evt => evt.Drawer == currentSelectedEvent.Drawer && evt.Action == DranoRio.LogActions.ArchiveImage).ToList();
                    // The Data text of an archive image event tells which of the two shots it is.
                    var openImageEvents = allEventsForDrawer.Where(evt => evt.Data == "Open").ToList();
                    var closeImageEvents = allEventsForDrawer.Where(evt => evt.Data == "Closed").ToList();

                    // Box unlock events on the same device mark the bounds of a session. Min and
                    // Max here depend on how EventDisplay orders itself, and over an empty
                    // sequence of objects they return null, which is why the null checks follow.
                    var futureWallEvent = allEventsForDevice.Where(evt => evt.Action == DranoRio.LogActions.BoxUnlocked && evt.EventTime > currentSelectedEvent.EventTime).Min();
                    // This is the unlock at or before the selected event; the query above picks
                    // the first unlock after it.
                    var latestWallEvent = allEventsForDevice.Where(evt => evt.Action == DranoRio.LogActions.BoxUnlocked && evt.EventTime <= currentSelectedEvent.EventTime).Max();

                    // Example: unlocks at 10:00 and 10:30 with the selected event at 10:10 give
                    // the window strictly between them. With only an earlier unlock, the window is
                    // open-ended after it; with only a later one, Max of the images before it is
                    // used. With neither, both image events stay null.
                    if (latestWallEvent != null && futureWallEvent != null)
                    {
                        openDrawerImageEvent = openImageEvents.Where(evt => evt.EventTime > latestWallEvent.EventTime && evt.EventTime < futureWallEvent.EventTime).Min();
                        closedDrawerImageEvent = closeImageEvents.Where(evt => evt.EventTime > latestWallEvent.EventTime && evt.EventTime < futureWallEvent.EventTime).Min();
                    }
                    else if (latestWallEvent != null)
                    {
                        openDrawerImageEvent = openImageEvents.Where(evt => evt.EventTime > latestWallEvent.EventTime).Min();
                        closedDrawerImageEvent = closeImageEvents.Where(evt => evt.EventTime > latestWallEvent.EventTime).Min();
                    }
                    else if (futureWallEvent != null)
                    {
                        openDrawerImageEvent = openImageEvents.Where(evt => evt.EventTime < futureWallEvent.EventTime).Max();
                        closedDrawerImageEvent = closeImageEvents.Where(evt => evt.EventTime < futureWallEvent.EventTime).Max();
                    }
                }

                roi = null;
                // An outline is drawn only when the checkbox is checked. In forensic mode the
                // region comes from the mediator for the selection and falls back to ToolLocation.
                // Otherwise a region is looked up only when an image event exists and the event
                // has inventory.
                if (DrawBoxOnImages.IsChecked.HasValue && DrawBoxOnImages.IsChecked.Value)
                {
                    if (IsForensicModeOn)
                    {
                        roi = mMediator.RoiCoordinatesForForensicsEvent(currentSelectedEvent, ForensicsSelection);
                        if (roi == null)
                        {
                            roi = ToolLocation;
                        }
                    }
                    else if (openDrawerImageEvent != null || closedDrawerImageEvent != null)
                    {
                        if (currentSelectedEvent.Inventory != null)
                        {
                            roi = mMediator.RoiCoordinatesFromEvent(currentSelectedEvent);
                        }
                    }
                }


                // Load Open Image
                if (openDrawerImageEvent != null)
                {
                    // The reason returned by the fetch becomes the message for this pane, whether
                    // or not an image came back.
                    HistoryTabOpenImage = CreateArchiveImageSourceFromString(openDrawerImageEvent.ImagePath, roi, out var reason);
                    HistoryTabNoOpenImageMessage = reason;
                }
                else
                {
                    HistoryTabOpenImage = null;
                    HistoryTabNoOpenImageMessage = currentSelectedEvent.Drawer > 0 ? Common.Resources.GUIStrings.ImageWasNotRecorded : Common.Resources.GUIStrings.ImageNotAssociatedWithEvent;
                }

                // This tests the resulting image, not the event. So an event whose image failed to
                // load still counts as unavailable, and its export stays hidden.
                if (HistoryTabOpenImage == null)
                {
                    OpenImageNotAvailable = true;
                    mCurrentOpenImage = null;
                }
                else
                {
                    OpenImageNotAvailable = false;
                    mCurrentOpenImage = openDrawerImageEvent.ImagePath;
                    HistoryTabExportOpenImageButton.Visibility = Visibility.Visible;
                }


                // Load Closed image
                if (closedDrawerImageEvent != null)
                {
                    HistoryTabClosedImage = CreateArchiveImageSourceFromString(closedDrawerImageEvent.ImagePath, roi, out var reason);
                    HistoryTabNoCloseImageMessage = reason;
                }
                else
                {
                    HistoryTabClosedImage = null;
                    HistoryTabNoCloseImageMessage = currentSelectedEvent.Drawer > 0 ? Common.Resources.GUIStrings.ImageWasNotRecorded : Common.Resources.GUIStrings.ImageNotAssociatedWithEvent;
                }
                
                if (HistoryTabClosedImage == null)
                {
                    ClosedImageNotAvailable = true;
                    mCurrentCloseImage = null;
                }
                else
                {
                    ClosedImageNotAvailable = false;
                    mCurrentCloseImage = closedDrawerImageEvent.ImagePath;
                    HistoryTabExportCloseImageButton.Visibility = Visibility.Visible;
                }


                // Marks the event handled once both panes are updated.
                if (e != null)
                {
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                AlriTra.Common.Log.Write(AlriTra.Common.Log.Type.Error, "OnHistoryGridSelectionChanged failed: {0}", ex);
                MessageBox.Show(Common.Resources.GUIStrings.UnhandledError);
            }
        }

        /// <summary>
        /// Fetches the archive bitmap, draws a red 10-pixel rectangle at the region in the image's
        /// own pixel coordinates, and converts the result to a WPF image through an HBITMAP.
        /// GetHbitmap creates a GDI object that the caller must free, so it is deleted in the
        /// finally block.
        /// </summary>
        private ImageSource CreateArchiveImageSourceFromString(string imageName, WcfRoiCoordinates roi, out string errorMessage)
        {
            try
            {
                var picture = mMediator.mAdminUpdater.GetArchiveImage(imageName, out errorMessage);
                if (picture != null)
                {
                    if (roi != null)
                    {
                        var g = System.Drawing.Graphics.FromImage(picture);
                        g.DrawRectangle(new System.Drawing.Pen(System.Drawing.Color.Red, 10), roi.X, roi.Y, roi.Width, roi.Height);
                    }
                    using (picture)
                    {
                        var imageHandle = picture.GetHbitmap();
                        try
                        {
                            return System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(imageHandle, System.IntPtr.Zero, System.Windows.Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                        }
                        finally
                        {
                            DeleteObject(imageHandle);
                        }
                    }
                }
                // If the service returned no picture, errorMessage keeps the service's reason.
                // Only an exception replaces it with the generic text below.
                return null;
            }
            catch (Exception ex)
            {
                AlriTra.Common.Log.Write(ex);
            }
            errorMessage = Common.Resources.GUIStrings.FailedToLoadImageFromService;
            return null;
        }

        /// <summary>
        /// A right click resets the zoom and pan of both panes together.
        /// </summary>
        private void HistoryOnImagePreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            OpenDrawerImage.Reset();
            ClosedDrawerImage.Reset();
        }

        /// <summary>
        /// Each wheel notch changes the scale by 0.2, whatever the size of Delta. Zooming out stops
        /// once either axis is at or below 1.0.
        /// </summary>
        private void HistoryOnImageMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var zb = (DranoRio.ZoomBorder)sender;
            var element = zb.Child;
            if (element != null)
            {
                var st = DranoRio.ZoomBorder.GetScaleTransform(element);
                var tt = DranoRio.ZoomBorder.GetTranslateTransform(element);

                var zoom = e.Delta > 0 ? .2 : -.2;
                if (!(e.Delta > 0) && (st.ScaleX <= 1.0 || st.ScaleY <= 1.0))
                    return;

                // Keeps the content point under the cursor fixed. For example, with the cursor at
                // relative X 100, scale 1 and translate 0, rx is 100. After zooming, the scale is
                // 1.2 and tt.X becomes 100 − 120 = −20, which puts that point back at 100.
                var relative = e.GetPosition(element);
                var rx = relative.X * st.ScaleX + tt.X;
                var ry = relative.Y * st.ScaleY + tt.Y;

                st.ScaleX += zoom;
                st.ScaleY += zoom;

                tt.X = rx - relative.X * st.ScaleX;
                tt.Y = ry - relative.Y * st.ScaleY;

                ScaleTransform otherST;
                TranslateTransform otherTT;
                // The other pane gets the same scale step and a copy of this pane's translation.
                // This keeps the two panes in step as long as they started equal.
                if (((System.Windows.FrameworkElement)sender).Name == "OpenDrawerImage")
                {
                    otherST = DranoRio.ZoomBorder.GetScaleTransform(ClosedDrawerImage.Child);
                    otherTT = DranoRio.ZoomBorder.GetTranslateTransform(ClosedDrawerImage.Child);
                }
                else
                {
                    otherST = DranoRio.ZoomBorder.GetScaleTransform(OpenDrawerImage.Child);
                    otherTT = DranoRio.ZoomBorder.GetTranslateTransform(OpenDrawerImage.Child);
                }

                otherST.ScaleX += zoom;
                otherST.ScaleY += zoom;
                otherTT.X = tt.X;
                otherTT.Y = tt.Y;
            }
        }

        private void HistoryOnImageMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var zb = (DranoRio.ZoomBorder)sender;
            var element = zb.Child;

            if (element != null)
            {
                var tt = DranoRio.ZoomBorder.GetTranslateTransform(element);

                // The pointer position relative to the window and the current translation are
                // stored as the starting point of a drag. Capturing the mouse keeps input going to
                // the element even when the pointer leaves it.
                mStart = e.GetPosition(this);
                mOrigin = new System.Windows.Point(tt.X, tt.Y);
                Cursor = System.Windows.Input.Cursors.Hand;
                element.CaptureMouse();
            }
        }

        private void HistoryOnImageMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var zb = (DranoRio.ZoomBorder)sender;
            var element = zb.Child;

            if (element != null)
            {
                // Ends the drag: releases the capture and restores the arrow cursor.
                element.ReleaseMouseCapture();
                Cursor = System.Windows.Input.Cursors.Arrow;
            }
        }

        #endregion
    }
}
