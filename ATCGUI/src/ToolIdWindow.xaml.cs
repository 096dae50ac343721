/*
 * Shows a drawer image with flashing rectangles around regions where tools were found, plus
 * optional captions, tool details and an OK/Cancel question panel. The mediator constructor builds
 * the whole display at once, shows the window, and closes it when a tool-detection-states event
 * arrives. The parameterless constructor leaves the window empty, to be filled later by
 * SetToolImage, AddRectangles and AskQuestion or AskToolQuestion, with DisplayDrawing making it
 * visible. SetToolImage increments mInProcess and DisplayDrawing decrements it, and Stop defers
 * hiding while that count is above zero. The buttons raise AreYouSureImageResponse with true for
 * OK and false for Cancel.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using AlriTra.Common;
using DranoRio;
using Common.Resources;
using ATCGUI.BusinessClasses;
using Microsoft.Practices.Composite.Presentation.Events;


namespace ATCGUI
{
    /// <summary>
    /// Signature of AreYouSureImageResponse: accept is true when OK is clicked and false when
    /// Cancel is clicked.
    /// </summary>
    public delegate void AreYouSureImageDelegate(bool accept);


    public partial class ToolIdWindow : Window, INotifyPropertyChanged
    {
        #region ToolName
        String mToolName = "";
        /// <summary>
        /// Bound from XAML through DataContext = this. The setter raises PropertyChanged only when
        /// the text actually changes, and the same pattern repeats for IssuedTo, Location and
        /// StatusId.
        /// </summary>
        public String ToolName
        {
            get { return mToolName; }
            set
            {
                if (mToolName != value)
                {
                    mToolName = value;
                    OnPropertyChanged("ToolName");
                }
            }
        }
        #endregion

        #region IssuedTo
        String mIssuedTo = "";
        public String IssuedTo
        {
            get { return mIssuedTo; }
            set
            {
                if (mIssuedTo != value)
                {
                    mIssuedTo = value;
                    OnPropertyChanged("IssuedTo");
                }
            }
        }
        #endregion

        #region Location
        String mLocation = "";
        public String Location
        {
            get { return mLocation; }
            set
            {
                if (mLocation != value)
                {
                    mLocation = value;
                    OnPropertyChanged("Location");
                }
            }
        }
        #endregion

        #region StatusId
        AlriTra.Common.ToolState mStatusId;
        public AlriTra.Common.ToolState StatusId
        {
            get { return mStatusId; }
            set
            {
                if (mStatusId != value)
                {
                    mStatusId = value;
                    OnPropertyChanged("StatusId");
                }
            }
        }
        #endregion
        /// <summary>
        /// Set only by the mediator constructor. OnClosing checks it so it unsubscribes only from
        /// an event it subscribed to.
        /// </summary>
        bool mDetectionStatesSubscribed = false;
        /// <summary>
        /// The parameterless constructor sets this to -1, while the mediator constructor leaves it
        /// at the default 0.
        /// </summary>
        public int Priority;


        /// <summary>
        /// Holds every storyboard started for a rectangle. ClearRectangles stops and removes each
        /// one before it empties the canvas, so no animation outlives its rectangle.
        /// </summary>
        List<Storyboard> flashyStoryboards = new List<Storyboard>();
        /// <summary>
        /// When true, an OK or Cancel click calls Stop after the response event is raised.
        /// </summary>
        bool mCloseOnAnswer = true;
        /// <summary>
        /// Incremented in SetToolImage, and Stop refuses to hide while it is positive.
        /// </summary>
        private int mInProcess = 0;                   // Decremented in DisplayDrawing, which is called primarily for the side effects of waking up the UI thread
        private bool mCloseDelayed = false;           // Cached here if tool ID detect shuts down while this window is still being continuously updated
        private MediatorGUI mMediator;
        /// <summary>
        /// True only on the mediator path, where a mouse click anywhere in the window closes it.
        /// </summary>
        private bool mDisposeAtHide = false;

        #region Construction

        public event AreYouSureImageDelegate AreYouSureImageResponse;

        public ToolIdWindow()
        {
            // DataContext is set before InitializeComponent so the XAML bindings resolve against
            // this window's properties.
            Priority = -1;
            this.DataContext = this;
            InitializeComponent();
        }

        /// <summary>
        /// Each display set adds one caption and one flashing rectangle per ROI. The window then
        /// shows itself and waits for the next detection-states event to close it.
        /// </summary>
        public ToolIdWindow(MediatorGUI mediator, int drawer, List<ToolIdDisplaySet> rois)
        {
            mMediator = mediator;
            this.DataContext = this;
            InitializeComponent();
            // If there is no image, the question grid is shown and the constructor returns early.
            // In that case no rectangles are drawn, Show is not called, no subscription is made
            // and mDisposeAtHide stays false.
            if (!SetDrawerImageBackground(drawer))
            {   // No image to show
                QuestionGrid.Visibility = System.Windows.Visibility.Visible;
                return;
            }

            foreach (ToolIdDisplaySet displaySet in rois)
            {
                SolidColorBrush colorBrush = displaySet.colorBrush;
                string caption = displaySet.caption;
                double offset = displaySet.offset;


                // Set color and name of each tool type
                var captionControl = new TextBlock
                {

                    FontSize = 20,
                    FontWeight = FontWeights.Bold,
                    Background = colorBrush,
                    Text = caption
                };
                CaptionBox.Children.Add(captionControl);

                // Add Rectangles to the Canvas where tools were identified
                foreach (RoiCoordinateDisplay roi in displaySet.rois)
                {
                    // The stroke thickness swings from 0 to 10 in 0.5 s, reverses, and repeats
                    // forever, which makes the outline pulse.
                    var storyboard = new Storyboard();
                    var rsb = new DoubleAnimation
                    {
                        From = 0,
                        To = 10,
                        Duration = TimeSpan.FromSeconds(.5),
                        AutoReverse = true,
                        RepeatBehavior = RepeatBehavior.Forever
                    };
                    Storyboard.SetTargetProperty(rsb, new PropertyPath(Rectangle.StrokeThicknessProperty));
                    storyboard.Children.Add(rsb);

                    // The rectangle grows by offset on every side. For example, ROI X=100, Y=50,
                    // W=40, H=20 with offset 5 gives a 50x30 rectangle at (95,45).
                    var rect = new Rectangle
                    {
                        Stroke = colorBrush,
                        StrokeThickness = 5,
                        Fill = Brushes.Transparent,
                        Width = roi.Width + 2 * offset,
                        Height = roi.Height + 2 * offset
                    };

                    // We offset the left and top by the offset, and position from there
                    Canvas.SetLeft(rect, roi.X - offset);
                    Canvas.SetTop(rect, roi.Y - offset);
                    ToolImage.Children.Add(rect);

                    Storyboard.SetTarget(storyboard, rect);
                    // The storyboard is begun as controllable with this window as its containing
                    // object, so ClearRectangles can later Stop and Remove it using the same
                    // object.
                    storyboard.Begin(this, true);
                    flashyStoryboards.Add(storyboard);
                }


            }

            CaptionBox.Visibility = System.Windows.Visibility.Visible;
            ToolInfoGrid.Visibility = System.Windows.Visibility.Hidden;
            mDisposeAtHide = true;
            Show();
            mDetectionStatesSubscribed = true;
            // The Composite event is subscribed on the UI thread with a strong subscriber
            // reference. OnClosing therefore has to unsubscribe, or the aggregator keeps this
            // window alive.
            mMediator.BoxEventAggregator.GetEvent<MediatorToolDetectionStates>().Subscribe(OnToolDetectionStart, ThreadOption.UIThread, true);
        }

        /// <summary>
        /// Any detection-states event closes the window, and the summary contents are ignored.
        /// </summary>
        private void OnToolDetectionStart(DrawerToolDetectionStates summary)
        {
            Close();
        }

        #endregion

        /// <summary>
        /// After the refresh, DisplayDrawing decrements the counter. If a Stop was deferred, it
        /// retries that Stop, which hides the window only once the count reaches zero. For example,
        /// two SetToolImage calls give a count of 2; a Stop is then deferred; the first
        /// DisplayDrawing brings the count to 1 and defers the Stop again; the second brings it to
        /// 0 and the window hides.
        /// </summary>
        public void DisplayDrawing()
        {
            Visibility = System.Windows.Visibility.Visible;    // Just in case it was auto closed
            // Enforce Update
            this.Refresh();
            // The guard keeps the counter from going negative when DisplayDrawing is reached
            // through AskQuestion without a matching SetToolImage.
            if (mInProcess > 0)
                mInProcess--;                             // May want to do better synchronization in the future, but as long as this is the only call that I expect to end up with 1<= the value, we should be safe
            if (mCloseDelayed)
            {
                Stop();
            }
        }

        #region Methods

        public void SetToolImage(int drawer)
        {
            // Only drawers 1 through 14 are accepted. Any other number is logged and rejected
            // before the counter changes.
            if ((drawer < 1) || (drawer > 14))
            {
                Log.Write(Log.Type.Error, "Invalid drawer # requested in ToolIdWindow.SetToolImage : {0}", drawer);
                return;
            }

            // Each increment here must be matched by a DisplayDrawing call, or every later Stop
            // stays deferred.
            mInProcess++;
            // A deferred Stop from an earlier drawer is cancelled so the next DisplayDrawing does
            // not hide the new image.
            mCloseDelayed = false;

            // Clear images
            ClearRectangles();
            CaptionBox.Children.Clear();
            CaptionBox.Visibility = System.Windows.Visibility.Hidden;

            ToolInfoGrid.Visibility = System.Windows.Visibility.Hidden;
            QuestionGrid.Visibility = System.Windows.Visibility.Hidden;

            // The result is ignored here. On failure the canvas is left zero-sized with no
            // background.
            SetDrawerImageBackground(drawer);
        }

        /// <summary>
        /// Loads the image that corresponds to the specified drawer for the identified box and displays it.
        /// </summary>
        /// <param name="drawer">The drawer for which the image is to be displayed</param>
        /// <returns>true if an image exists for the requested drawer, otherwise false</returns>
        private bool SetDrawerImageBackground(int drawer)
        {
            try
            {
                // The canvas takes the image's own size so rectangles positioned by ROI X and Y
                // land on the image.
                ImageBrush brush = FileConstants.GetTrainedDrawerImageBrush(drawer);
                ToolImage.Background =
                brush;
                ToolImage.Height = brush.ImageSource.Height;
                ToolImage.Width = brush.ImageSource.Width;
                return true;

            }
            catch (Exception ex)
            {
                // Any exception while loading, such as a missing image for the drawer, is logged
                // and the canvas is collapsed to zero size.
                Log.Write(AlriTra.Common.Log.Type.Error, ex);
                ToolImage.Height = 0;
                ToolImage.Width = 0;
                ToolImage.Background = null;

            }

            return false;
        }

        /// <summary>
        /// Every time this method is called new rectangles are drawn
        /// on top of previously drawn ones
        /// </summary>
        /// <param name="rois"></param>
        /// <param name="colorBrush"></param>
        public void AddRectangles(List<RoiCoordinateDisplay> rois, SolidColorBrush colorBrush, string caption, double offset = 0.0)
        {
            // Set color and name of each tool type
            var captionControl = new TextBlock
           {

               FontSize = 20,
               FontWeight = FontWeights.Bold,
               Background = colorBrush,
               Text = caption
           };
            // Captions are not cleared here, unlike in AskQuestion, so repeated calls stack one
            // caption per tool type. Showing the caption area and hiding ToolInfoGrid switches
            // away from the single-tool view.
            CaptionBox.Visibility = Visibility.Visible;
            ToolInfoGrid.Visibility = System.Windows.Visibility.Hidden;
            CaptionBox.Children.Add(captionControl);

            // Add Rectangles to the Canvas where tools were identified
            foreach (RoiCoordinateDisplay roi in rois)
            {
                // The animation and placement follow the same rules as in the mediator
                // constructor, including growing the rectangle by offset on each side.
                var storyboard = new Storyboard();
                var rsb = new DoubleAnimation();
                rsb.From = 0;
                rsb.To = 10;
                rsb.Duration = TimeSpan.FromSeconds(.5);
                rsb.AutoReverse = true;
                rsb.RepeatBehavior = RepeatBehavior.Forever;
                Storyboard.SetTargetProperty(rsb, new PropertyPath(Rectangle.StrokeThicknessProperty));
                storyboard.Children.Add(rsb);

                var rect = new Rectangle
                {
                    Stroke = colorBrush,
                    StrokeThickness = 5,
                    Fill = Brushes.Transparent
                };
                rect.Width = roi.Width + 2 * offset;
                rect.Height = roi.Height + 2 * offset;
                // We offset the left and top by the offset, and position from there
                Canvas.SetLeft(rect, roi.X - offset);
                Canvas.SetTop(rect, roi.Y - offset);
                ToolImage.Children.Add(rect);

                Storyboard.SetTarget(storyboard, rect);
                storyboard.Begin(this, true);
                flashyStoryboards.Add(storyboard);
            }
        }

        public void AskQuestion(String title, string okText, string cancelText, bool closeOnAnswer)
        {
            // Existing captions are replaced by the single title, then the question grid is shown.
            // DisplayDrawing makes the window visible and also decrements mInProcess if it is
            // positive.
            mCloseOnAnswer = closeOnAnswer;
            CaptionBox.Visibility = System.Windows.Visibility.Visible;
            ToolInfoGrid.Visibility = System.Windows.Visibility.Hidden;
            CaptionBox.Children.Clear();

            // Set color and name of each tool type
            var captionControl = new TextBlock
            {

                FontSize = 20,
                FontWeight = FontWeights.Bold,
                Text = title
            };
            CaptionBox.Children.Add(captionControl);
            OkButton.Content = okText;
            CancelButton.Content = cancelText;
            QuestionGrid.Visibility = System.Windows.Visibility.Visible;

            DisplayDrawing();
        }

        /// <summary>
        /// Show a BoxToolDisplay in a tiny window to the user
        /// and ask them if the tool is there or not.
        /// 
        /// </summary>
        /// <param name="tool">The tool. Null if outside a drawer </param>
        /// <param name="okText"></param>
        /// <param name="cancelText"></param>
        /// <param name="closeOnAnswer"></param>
        public void AskToolQuestion(BoxToolDisplay tool, string okText, string cancelText, bool closeOnAnswer)
        {
            // The caption area is hidden and the bound text fields are shown instead. A null tool
            // blanks all three fields.
            mCloseOnAnswer = closeOnAnswer;
            CaptionBox.Visibility = System.Windows.Visibility.Hidden;
            ToolInfoGrid.Visibility = System.Windows.Visibility.Visible;
            CaptionBox.Children.Clear();

            ToolName = tool == null ? "" : string.Format("{0} / {1}", tool.PartNumber, tool.ToolName);
            IssuedTo = tool == null ? "" : string.Format("{0}: {1}", GUIStrings.Employee, tool.EmployeeName);
            // Location uses the first non-blank choice among child location (shown with its
            // parent), parent location, and work order. For example, ParentLocation "A" with a
            // whitespace ChildLocation gives the Location label followed by ": A".
            if (tool == null)
            {
                Location = "";
            }
            else if (!String.IsNullOrEmpty(tool.ChildLocation) && !String.IsNullOrWhiteSpace(tool.ChildLocation))
            {
                Location = string.Format("{0}: {1}/{2}", GUIStrings.Location, tool.ParentLocation, tool.ChildLocation);
            }
            else if (!String.IsNullOrEmpty(tool.ParentLocation) && !String.IsNullOrWhiteSpace(tool.ParentLocation))
            {
                Location = string.Format("{0}: {1}", GUIStrings.Location, tool.ParentLocation);
            }
            else if (!String.IsNullOrEmpty(tool.WorkOrder) && !String.IsNullOrWhiteSpace(tool.WorkOrder))
            {
                Location = string.Format("{0}: {1}", GUIStrings.WorkOrder, tool.WorkOrder);
            }
            else
            {
                Location = "";
            }
            OkButton.Content = okText;
            CancelButton.Content = cancelText;
            QuestionGrid.Visibility = System.Windows.Visibility.Visible;

            DisplayDrawing();
        }

        /// <summary>
        /// Stop only hides the window rather than closing it, so the window can be reused by a
        /// later SetToolImage. While a drawing is in progress, it just sets mCloseDelayed for
        /// DisplayDrawing to act on.
        /// </summary>
        public void Stop()
        {
            if (mInProcess > 0)
            {
                mCloseDelayed = true;
                return;
            }
            mCloseDelayed = false;
            ClearRectangles();
            Visibility = System.Windows.Visibility.Hidden;    // Just in case it was auto closed
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // The window clears the mediator's ShowingBadToolStatus flag and stops all animations
            // before closing.
            if (mDetectionStatesSubscribed)
                mMediator.BoxEventAggregator.GetEvent<MediatorToolDetectionStates>().Unsubscribe(OnToolDetectionStart);
            // Reset on every close when a mediator is present, whichever way the window closes.
            if (mMediator != null)
                mMediator.ShowingBadToolStatus = false;
            ClearRectangles();
            base.OnClosing(e);
        }


        public void ClearRectangles()
        {
            // Stop and Remove take the same containing object that was passed to Begin. Clearing
            // the children detaches the animation from the storyboard.
            foreach (Storyboard storyboard in flashyStoryboards)
            {
                storyboard.Stop(this);
                storyboard.Remove(this);
                storyboard.Children.Clear();
            }
            flashyStoryboards.Clear();

            ToolImage.Children.Clear();
        }
        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        private void WindowMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Only windows built by the mediator constructor close on a click, but the auto-logoff
            // timer is reset on every click.
            if (mDisposeAtHide)
                Close();
            LogoutMonitor.ResetAutoLogoffTimer();                              // Should be an event, but this is easy, for the moment
        }

        private void OnOkClick(object sender, System.Windows.RoutedEventArgs e)
        {
            Log.Write(AlriTra.Common.Log.Type.Debug, "Got the OK click");
            // Subscribers get the answer before Stop runs, and that Stop may itself be deferred if
            // a drawing is still in progress.
            if (AreYouSureImageResponse != null)
            {
                Log.Write(AlriTra.Common.Log.Type.Debug, "Firing the AreYouSureResponse event.");
                AreYouSureImageResponse(true);
            }
            if (mCloseOnAnswer)
            {
                Stop();
            }
        }

        private void OnCancelClick(object sender, System.Windows.RoutedEventArgs e)
        {
            if (AreYouSureImageResponse != null)
            {
                AreYouSureImageResponse(false);
            }
            if (mCloseOnAnswer)
            {
                Stop();
            }
        }

    }
}
