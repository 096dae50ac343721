using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using ATCGUI.BusinessClasses;
using DranoRio;
using AlriTra.Common;
using Common.Resources;

namespace ATCGUI
{
    /// <summary>
    /// Interaction logic for WorkLocationWindow.xaml
    /// </summary>
    public partial class WorkLocationWindow : Window
    {
        #region Public Methods

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="mediator"></param>
        /// 
        public WorkLocationWindow(MediatorGUI mediator)
        {
            mMediator = mediator;

            InitializeComponent();
            mWorkLocations = new ObservableCollection<Button>();
            mIsLoaded = false;

            DataContext = this;
        }

        public void InitializeAndShow()
        {
            
            WorkOrderEntryBlock.Text = "";
            Keyboard.Focus(WorkOrderEntryBlock);
            

            // Selections from any previous use are cleared, so an unlock only ever reports what
            // was picked on this pass.
            mMediator.CurrentChildLocation = null;
            mMediator.CurrentParentLocation = null;
            mMediator.CurrentWorkOrder = null;

            //populate with work locations info
            if (mMediator.DbConnection != null)
            {
                using (var context = new AtcBoxEntities(mMediator.DbConnection))
                {
                    //hide or show work order entry box
                    if (mMediator.WorkOrderEntryEnabled)
                    {
                        WorkOrderEntryBlock.Visibility = Visibility.Visible;
                        WorkOrderInstructionsBlock.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        WorkOrderEntryBlock.Visibility = Visibility.Collapsed;
                        WorkOrderInstructionsBlock.Visibility = Visibility.Collapsed;
                    }

                    //get the list of work locations from the database
                    var workLocations = from x in context.ParentLocations where x.Deactivated == false select x.Location;
                    
                    //close window and end edit operation if there is no location to show
                    if (workLocations.Count() == 0 && !mMediator.WorkOrderEntryEnabled)
                    {
                        mMediator.UnlockBox(true);
                        return;
                    }

                    mWorkLocations.Clear();

                    //add a button for each work location
                    foreach (string workLocation in workLocations.OrderBy(x => x))
                    {
                        //create visual button to show in grid
                        var buttonText = new TextBlock
                                            {
                                                TextWrapping = TextWrapping.Wrap,
                                                Style = (Style)FindResource("TextStyle"),
                                                FontSize = 18,
                                                Text = workLocation
                                            };

                        var button = new Button
                                            {
                                                Style = (Style)FindResource("GeneratedButtonStyle"),
                                                Width = WORK_LOCATION_BUTTON_WIDTH,
                                                Height = WORK_LOCATION_BUTTON_HEIGHT,
                                                Focusable = false,
                                                Margin = new Thickness(WORK_LOCATION_BUTTON_MARGIN)
                                            };

                        button.Click += OnLocationClick;
                        button.Content = buttonText;

                        mWorkLocations.Add(button);
                    }
                }
            }

            btnBack.Visibility = Visibility.Hidden;
            btnNext.Visibility = Visibility.Hidden;

            mPagingPressed = 1;            

            //bind DataContext to the collection of current worklocations buttons
            LocationsContainer.DataContext = mWorkLocations;

            mChildScreenShown = false;

            mMediator.PlaySound(SoundFiles.WelcomeResponsibleAgent);

            //auto-close timer
            if (mCloseTimer == null)
            {
                mCloseTimer = new DispatcherTimer();
                mCloseTimer.Interval = TimeSpan.FromSeconds(TIMEOUT_SECONDS);
                mCloseTimer.Tick += OnCloseTimerElapsed;
            }
            mCloseTimer.Start();

            //need to set it again in the 2nd + attempt, as the buttons are defined already and not recalculated by the Loaded event handler
            if (mAlreadyShown)
            {
                SetRowsControlsToShow();
                SetPagingInfo();
            }

            mAlreadyShown = true;

            Show();

            // Keyboard capture stays off while this screen is open. CloseWindow turns it back on.
            mMediator.KeyCaptureActive = false;
        }

        /// <summary>
        /// Calculates the number of rows that fit in the visible part of the screen
        /// </summary>
        /// <returns>Number of rows that the LocationsContainer can show</returns>
        public int RowsToShow()
        {
	        int result;
	        
	        int buttonHeight = WORK_LOCATION_BUTTON_HEIGHT;
	        int buttonMargin = WORK_LOCATION_BUTTON_MARGIN;

	        if(buttonHeight + buttonMargin != 0)
	        {
		        // Each cell is the button size plus one margin. For example, a height of 400 gives
		        // floor(400 / (75 + 3)) = 5 rows.
		        result = (int) Math.Floor((decimal) LocationsContainer.ActualHeight / (buttonHeight + buttonMargin));
            }
	        else
	        {
		        result = 0;
	        }
	
	        return result;
        }

        /// <summary>
        /// Calculates the number of columns that fit in the visible part of the screen
        /// </summary>
        /// <returns>Number of columns that the LocationsContainer can show</returns>
        public int ColumnsToShow()
        {
	        int result;
	        
	        int buttonWidth = WORK_LOCATION_BUTTON_WIDTH;
	        int buttonMargin = WORK_LOCATION_BUTTON_MARGIN;
	
	        if(buttonWidth + buttonMargin != 0)
	        {
		        // For example, a width of 1000 gives floor(1000 / (245 + 3)) = 4 columns. Zero
		        // columns or rows makes qtyToShow 0.
		        result = (int) Math.Floor((decimal) LocationsContainer.ActualWidth/ (buttonWidth + buttonMargin));
            }
	        else
	        {
		        result = 0;
	        }
	
	        return result;
        }

        /// <summary>
        /// Determines which rows to show
        /// </summary>
        public void SetRowsControlsToShow()
        {
	        bool reachedEnd = false;
	        bool reachedStart = false;
	        bool calcMiddle = false;
	        bool pagePressed = false;

	        int qtyToShow = RowsToShow() * ColumnsToShow();
	        int total = mWorkLocations.Count;
            
            // Walks three levels down the ItemsControl's visual tree to reach its WrapPanel. This
            // only works after the template has been applied, which is why the callers wait for
            // the Loaded event (mIsLoaded).
            WrapPanel wrapPanel = VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(LocationsContainer, 0), 0), 0) as WrapPanel;

	        if(LocationsContainer.Items.Count > 0)
	        {
		        int startFrom = StartFromIndex(qtyToShow, mPagingPressed);
		        int endIn = EndInIndex(startFrom, qtyToShow);
		
		        // This handles a page number that points past the last item, for example after a
		        // resize leaves fewer pages. With total 10, qtyToShow 4 and page 4, startFrom is
		        // 12, so endIn becomes 9 and startFrom becomes 6. The page counter is then stepped
		        // back by one below.
		        if(startFrom > (total - 1))
		        {
			        endIn = total - 1;
			        startFrom = Math.Max(0, total - qtyToShow);
			        pagePressed = true;
		        }
		
		        if(startFrom == 0)
		        {
			        reachedStart = true;
		        }
		
		        if(endIn >= (total - 1))
		        {
			        endIn = total - 1;
			        reachedEnd = true;
		        }
		        else if (!reachedStart && !reachedEnd)
		        {
			        calcMiddle = true;
		        }
		
		        for(int i = 0; i <= total - 1; i++)
		        {
			        // Children of the WrapPanel are indexed in the same order as mWorkLocations.
			        // Visibility is toggled on each button rather than removing it, so paging
			        // never rebuilds the list.
			        Button button = wrapPanel.Children[i] as Button;
			        if(i < startFrom || i > endIn)
			        {
				        if(button != null)
				        {
					        button.Visibility = Visibility.Collapsed;
				        }
			        }
                    else 
                    {
				        if(button != null)
				        {
					        button.Visibility = Visibility.Visible;
				        }
			        }        

		        }
		
		        if(reachedEnd)
		        {
			        btnNext.Visibility = Visibility.Hidden;
			        // On the last page, Back appears only when there is an earlier page to return
			        // to.
			        if(mPagingPressed > 1)
			        {
				        btnBack.Visibility = Visibility.Visible;
			        }
		        }
		        else
                {
			        btnNext.Visibility = Visibility.Visible;
		        }
		
		        if(calcMiddle)
		        {
			        if(endIn <= (total - 1))
			        {
				        btnBack.Visibility = Visibility.Visible;
			        }
		        }
		
		        if(reachedStart)
		        {
			        // The start check runs after the middle check, so the first page always hides
			        // Back. It shows Next only if not every item fits.
			        btnBack.Visibility = Visibility.Hidden;
			        if(qtyToShow < total)
			        {
				        btnNext.Visibility = Visibility.Visible;
			        }
		        }
		
		        if(pagePressed)
		        {
			        btnNext.Visibility = Visibility.Hidden;
			        // Decrementing here keeps mPagingPressed in step with the clamped window.
			        // SetPagingInfo, which runs next, then reports that page.
			        mPagingPressed--;
		        }
	        }
	        else
	        {
		        btnNext.Visibility = Visibility.Hidden;
		        btnBack.Visibility = Visibility.Hidden;
	        }
        }

        /// <summary>
        /// Fills prev/next page info
        /// </summary>
        public void SetPagingInfo()
        {
	        int total = mWorkLocations.Count;
	        int numToFit = RowsToShow() * ColumnsToShow();
	        int pages = 0;

	        if(numToFit != 0)
	        {
		        // This rounds up so a partial last page still counts. For example, 23 locations
		        // with 20 fitting gives 2 pages. When nothing fits, pages stays 0 and is then
		        // forced to 1.
		        pages = (int) Math.Ceiling(((double) total / (double) numToFit));
            }

	        if(pages <= 1)
	        {
		        pages = 1;
		        btnNext.Visibility = Visibility.Hidden;
		        btnBack.Visibility = Visibility.Hidden;
		        label1.Visibility = Visibility.Hidden;
	        }
	        else
            {
		        label1.Visibility = Visibility.Visible;
            }

            // The label never shows a page number higher than the page count, even if
            // mPagingPressed has run past it.
            if (mPagingPressed <= pages)
            {
                label1.Content = GUIStrings.Page + " " + mPagingPressed + " " + GUIStrings.of + " " + pages;
            }
            else
            {
                label1.Content = GUIStrings.Page + " " + pages + " " + GUIStrings.of + " " + pages;
            }
        }

	    /// <summary>
	    /// Calculates the starting index where user will see in the next/prev page
	    /// </summary>
	    /// <param name="qtyToShow">The number of columns/rows that fit in the visible area</param>
	    /// <param name="page">Current page</param>
	    /// <returns>Starting index</returns>
        private static int StartFromIndex(int qtyToShow,int page)
        {
	        // Page 1 always starts at index 0. Later pages start at (page - 1) * qtyToShow, so
	        // page 3 with 8 per page starts at 16.
	        if(page == 1)
		        return 0;

	        return (page - 1) * qtyToShow;
        }

	    /// <summary>
	    /// Calculates the end index where user will see in the next/prev page
	    /// </summary>
	    /// <param name="start">The starting index</param>
	    /// <param name="qtyToShow">The number of columns/rows that fit in the visible area</param>
	    /// <returns>The end index</returns>
	    private static int EndInIndex(int start,int qtyToShow)
	    {
		    // This is an inclusive end index. It may pass the last item, and the caller clamps it
		    // to total - 1.
		    return start + qtyToShow - 1;
	    }
        #endregion

        #region Button Click Handling
        /// <summary>
        /// Sends the work order to the service if ENTER key was pressed
        /// </summary>
        /// <param name="sender">work order entry text box</param>
        /// <param name="e">Event information</param>
        private void OnWorkOrderEntryBlock(object sender, KeyEventArgs e)
        {
            if(e.Key != Key.Return)
            {
                return;
            }
            
            TextBox textBox = (TextBox)sender;
            // An Enter press on empty or blank text is ignored, and the window stays open.
            if (!string.IsNullOrWhiteSpace(textBox.Text))
            {
                // A work order unlocks the box straight away, whichever location level is showing.
                mMediator.CurrentWorkOrder = textBox.Text;
                textBox.Text = "";
                mMediator.WorkOrderOrLocationString = GUIStrings.WorkOrder;
                CloseWindow(true);
            }
        }
        
        /// <summary>
        /// Handle the button press for a parent location and lead to a new screen in case of child locations
        /// </summary>
        /// <param name="sender">work location button</param>
        /// <param name="e">Event information</param>
        private void OnLocationClick(object sender, RoutedEventArgs e)
        {
            mMediator.WorkOrderOrLocationString = GUIStrings.WorkLocation;

            // Parent and child buttons share this handler. The mChildScreenShown flag tells which
            // list was clicked.
            if (mChildScreenShown)
            {
                mChildScreenShown = false;

                var button = sender as Button;
                if (button != null)
                {
                    var childText = button.Content as TextBlock;

                    //populate mMediator with location information
                    if (mMediator.DbConnection != null)
                    {
                        using (var context = new AtcBoxEntities(mMediator.DbConnection))
                        {
                            // Child locations are looked up by their displayed text. If none
                            // matches, this behaves like Cancel.
                            var values = context.ChildLocations.Where(d => d.Location == childText.Text).FirstOrDefault();

                            //close window and end edit operation
                            if (values == null)
                            {
                                OnCancelButtonClick(new object(), new RoutedEventArgs());
                                return;
                            }
                            
                            mMediator.CurrentChildLocation = values;
                            mMediator.ChildLocationString = values.Location;
                            // When the child allows work orders, the window stays open with an
                            // empty list and only the entry box. mSubChildScreenShown lets Cancel
                            // return to the child list.
                            if (values.WorkOrderEntryEnabled)
                            {
                                WorkOrderEntryBlock.Visibility = Visibility.Visible;
                                WorkOrderInstructionsBlock.Visibility = Visibility.Visible;
                                //clear the list of locations
                                mWorkLocations.Clear();
                                SetRowsControlsToShow();
                                SetPagingInfo();
                                mSubChildScreenShown = true;
                                mMediator.PlaySound(SoundFiles.WelcomeResponsibleAgent);

                                Keyboard.Focus(WorkOrderEntryBlock);
                                return;
                            }
                            else
                            {
                                WorkOrderEntryBlock.Visibility = Visibility.Collapsed;
                                WorkOrderInstructionsBlock.Visibility = Visibility.Collapsed;
                            }
                        }
                    }
                }

                //close window and end edit operation
                CloseWindow(true);

                return;
            }

            {
                var button = sender as Button;
                if (button != null)
                {
                    // The parent button is kept so Cancel can replay this click and rebuild the
                    // child list.
                    mParentButton = sender;

                    var callerText = button.Content as TextBlock;

                    //populate mMediator with location information
                    if (mMediator.DbConnection != null)
                    {
                        using (var context = new AtcBoxEntities(mMediator.DbConnection))
                        {
                            //parent location information
                            var values = context.ParentLocations.Where(d => d.Location == callerText.Text).FirstOrDefault();

                            //close window and end edit operation
                            if (values == null)
                            {
                                OnCancelButtonClick(new object(), new RoutedEventArgs());
                                return;
                            }
                            mMediator.CurrentParentLocation = values;
                            mMediator.ParentLocationString = values.Location;

                            //loc without child and work order button disabled
                            if (values.ChildLocations.Count == 0 && !values.WorkOrderEntryEnabled)
                            {
                                mMediator.CurrentChildLocation = null;
                                CloseWindow(true);
                                return;
                            }
                            if (values.WorkOrderEntryEnabled)
                            {
                                WorkOrderEntryBlock.Visibility = Visibility.Visible;
                                WorkOrderInstructionsBlock.Visibility = Visibility.Visible;
                                Keyboard.Focus(WorkOrderEntryBlock);
                                
                            
                            }
                            else
                            {
                                WorkOrderEntryBlock.Visibility = Visibility.Collapsed;
                                WorkOrderInstructionsBlock.Visibility = Visibility.Collapsed;
                            }
                            //clear the list of locations
                            mWorkLocations.Clear();

                            //for each child location
                            foreach (var childLocation in values.ChildLocations.OrderBy(x => x.Location))
                            {
                                if (!childLocation.Deactivated)
                                {
                                    var buttonText = new TextBlock
                                                        {
                                                            TextWrapping = TextWrapping.Wrap,
                                                            Style = (Style) FindResource("TextStyle"),
                                                            FontSize = 18,
                                                            Text = childLocation.Location
                                                        };

                                    var childButton = new Button
                                                        {
                                                            Style = (Style) FindResource("GeneratedButtonStyle"),
                                                            Focusable = false,
                                                            Width = WORK_LOCATION_BUTTON_WIDTH
                                                        };

                                    childButton.Click += OnLocationClick;
                                    childButton.Content = buttonText;

                                    mWorkLocations.Add(childButton);
                                }
                            }
                            SetRowsControlsToShow();
                            SetPagingInfo();
                            // This flag is set after the list is built, so the next click on a
                            // child button takes the child branch.
                            mChildScreenShown = true;
                            mMediator.PlaySound(SoundFiles.WelcomeResponsibleAgent);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Update of number of buttons to show in the new size of the window
        /// </summary>
        /// <param name="sender">LocationsPanel</param>
        /// <param name="e">Event information</param>
        private void LocationsContainerSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if(mIsLoaded)
            {
                SetRowsControlsToShow();
                SetPagingInfo();
            }
        }
        
        /// <summary>
        /// Increases the page number and update of number of buttons to show
        /// </summary>
        /// <param name="sender">Next page button</param>
        /// <param name="e">Event information</param>
        private void OnNextButtonClick(object sender, RoutedEventArgs e)
        {
	        mPagingPressed++;
	        SetRowsControlsToShow();
	        SetPagingInfo();
        }
        
        /// <summary>
        /// Decreases the page number and update of number of buttons to show
        /// </summary>
        /// <param name="sender">Previous page button</param>
        /// <param name="e">Event information</param>
        private void OnBackButtonClick(object sender, RoutedEventArgs e)
        {
	        mPagingPressed--;
	        SetRowsControlsToShow();
	        SetPagingInfo();
        }

        /// <summary>
        /// Button cancel has been pressed, close window and stop web service's operation
        /// </summary>
        /// <param name="sender">cancel button</param>
        /// <param name="e">Event information</param>
        private void OnCancelButtonClick(object sender, RoutedEventArgs e)
        {
            if (mSubChildScreenShown)
            {
                mSubChildScreenShown = false;

                mMediator.CurrentChildLocation = null;

                // mChildScreenShown was cleared when the child was clicked. Replaying the stored
                // parent button therefore takes the parent branch and shows the child list again.
                OnLocationClick(mParentButton, null);
                return;
            }

            // From the child list, Cancel rebuilds the parent list and restarts the timer instead
            // of closing.
            if (mChildScreenShown)
            {
                //go to parent location selection screen
                InitializeAndShow();
            }
            else
            {
                CloseWindow(false);
            }            
        }

        /// <summary>
        /// Close the window
        /// </summary>
        private void CloseWindow(bool unlock)
        {
            // Hiding rather than closing keeps the window reusable through InitializeAndShow.
            mMediator.KeyCaptureActive = true;

            mChildScreenShown = false;
            mSubChildScreenShown = false;

            WorkOrderEntryBlock.Text = "";

            //close window
            Visibility = Visibility.Collapsed;

            if(unlock == true)
            {
                AlriTra.Common.Log.Write(" Parent location: {0}\n Child Location: {1}\n Work Order: {2}",
                   (mMediator.CurrentParentLocation == null) ? "null" : String.Format("{0} {1}", mMediator.CurrentParentLocation.ParentId, mMediator.CurrentParentLocation.Location),
                   (mMediator.CurrentChildLocation == null) ? "null" : String.Format("{0} {1}", mMediator.CurrentChildLocation.ChildId, mMediator.CurrentChildLocation.Location),
                   mMediator.CurrentWorkOrder);
                // An unlock is logged with whatever parent, child and work order are currently
                // set. Any of them may be null.
                mMediator.UnlockBox(true);
            }
            else
            {
                // A non-unlocking close reports a user cancel to the login flow. This is the same
                // path the timeout takes.
                mMediator.BoxEventAggregator.GetEvent<MediatorLogInComplete>().Publish(
                                                new MsgResponse
                                                {
                                                    Value = ReturnValue.UserCancel,
                                                    Description = "User cancelled login at work location screen"
                                                });
            }

            //turn auto-close timer off
            mCloseTimer.Stop();
            // The handler is detached and the reference dropped, so a late tick cannot close the
            // window a second time. WindowMouseDown checks for null for this reason.
            mCloseTimer.Tick -= OnCloseTimerElapsed;
            mCloseTimer = null;
        }
        #endregion

        #region Private Members

        private readonly MediatorGUI mMediator;
        private bool mChildScreenShown;
	    private bool mSubChildScreenShown;
	    private object mParentButton;
        private readonly ObservableCollection<Button> mWorkLocations;
        private int mPagingPressed;
        private const int WORK_LOCATION_BUTTON_WIDTH = 245;
        private const int WORK_LOCATION_BUTTON_HEIGHT = 75;
        private const int WORK_LOCATION_BUTTON_MARGIN = 3;
        private const int TIMEOUT_SECONDS = 15;
        
        private DispatcherTimer mCloseTimer;

        /// <summary>
        /// flag to indicate whether the window has already shown its finished state
        /// some controls values are only defined in when the Loaded is raised for the first time
        /// in cases where the window shows after being hidden, this Loaded is not raised again
        /// in this cases, the RowsToShow() controls need to be set again, for the proper initial information
        /// </summary>
        private bool mIsLoaded;
        private bool mAlreadyShown;
        #endregion


        private void OnCloseTimerElapsed(object sender, EventArgs e)
        {
			// A timeout also clears the chosen parent before the cancel is reported.
			mMediator.CurrentParentLocation = null;
			mMediator.ParentLocationString = "";
			CloseWindow(false);
        }

        private void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            Keyboard.Focus(WorkOrderEntryBlock);//give keyboard focus to the edit box for scan codes
            SetRowsControlsToShow();
            SetPagingInfo();
            mIsLoaded = true;
        }

        private void WindowMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (mCloseTimer != null)
            {
                // Any mouse press restarts the full countdown. Key presses do not, so a slow
                // typist can still time out.
                mCloseTimer.Stop();
                mCloseTimer.Start();
            }
        }

        private void Window_GotFocus(object sender, RoutedEventArgs e)
        {
            // Focus is pulled back to the entry box so barcode scans always land there. The
            // buttons are non-focusable so they do not take it.
            Keyboard.Focus(WorkOrderEntryBlock);//give keyboard focus to the edit box for scan codes
        }
    }
}
