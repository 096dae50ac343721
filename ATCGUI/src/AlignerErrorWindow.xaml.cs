/*
 * Shows an aligner error message together with either a list of foam items or a zoomable view of
 * the ROI image with the audit image laid over it. When both are available, the user can switch
 * between them. The constructor filters the items and loads the images, while the zoom limits wait
 * for the Loaded event, when the canvas has a real size. Every ScaleFactor change calls
 * ZoomChangeCenterOffset, which moves XOffset and YOffset so that the whole image is centred at
 * minimum zoom and the target rectangle is centred at maximum zoom. RoiFoamItemDisplay exposes
 * each FoamItemRoi's fields for the list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ATCGUI.BusinessClasses;
using Common;
using Common.FoamFile;

namespace ATCGUI
{
    public partial class AlignerErrorWindow : Window, INotifyPropertyChanged
    {
        // The "item" view or the overlay view?
        private bool mShowingItems;
        /// <summary>
        /// False when either the images or the item list are missing, which leaves the switch
        /// button inactive.
        /// </summary>
        private bool mSwitchingEnabled;

        private System.Drawing.Rectangle mTargetOutline;
        private double mScaleFactor = 1.0;
        private double mMaxZoom = 1.0;
        private double mMinZoom = 1.0;
        private double mXOffset;
        private double mYOffset;
        /// <summary>
        /// The overlay starts half transparent.
        /// </summary>
        private double mOverlayOpacity = 0.5;

        // Screen Text
        private string mErrorText;
        
        // Images
        BitmapImage mAuditImage;
        
        public AlignerErrorWindow(string errorMessage, List<FoamItemRoi> items, bool imagesAvailable, string auditImagePath, string roiImagePath, System.Drawing.Rectangle targetRectangle)
        {
            // Keeps only items of type Item or Specimen, plus any item that has an error. This is
            // set before InitializeComponent because ItemList raises no change notification, so
            // bindings must find it on their first read. With null items, ItemList stays null and
            // switching is disabled.
            if (items != null)
                ItemList = items.Where(i => i.type == FoamObject.Item || i.type == FoamObject.Specimen || i.HasError).Select(i => new RoiFoamItemDisplay(i)).ToList();
            
            InitializeComponent();
            DataContext = this;
            ErrorText = errorMessage;

            if (imagesAvailable)
            {
                var imBrush = new ImageBrush(ImageOps.GetImageSourceFromRelativeFilePath(roiImagePath));

                FoamImage.Background = imBrush;

                // FoamImage takes the image's size so that OnLoaded can treat it as the full-image
                // rectangle when computing MinZoom.
                FoamImage.Height = imBrush.ImageSource.Height;
                FoamImage.Width = imBrush.ImageSource.Width;

                AuditImage = ImageOps.GetImageSourceFromRelativeFilePath(auditImagePath);
                TargetOutline = targetRectangle;

                // Canvas sizes are zero until layout, so the zoom limits are computed in OnLoaded.
                Loaded += OnLoaded;
                ShowingItems = false;
                SwitchingEnabled = ItemList != null;
            }
            else
            {
                // Without images there is nothing to overlay, so the item list is shown and kept.
                SwitchingEnabled = false;
                ShowingItems = true;
            }
        }

        public void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Detached so that the zoom limits are computed only on the first load.
            Loaded -= OnLoaded;
            
            // Example: an 800x600 canvas and a 1600x1200 image give MinZoom 0.5, and a 200x150
            // target gives MaxZoom min(4, 4) = 4. ScaleFactor is set last because its setter reads
            // both limits.
            MinZoom = SetTargetZoom(new System.Drawing.Rectangle(0, 0, (int)FoamImage.Width, (int)FoamImage.Height));
            MaxZoom = SetTargetZoom(TargetOutline);
            ScaleFactor = MinZoom;
        }

        #region Screen Modes
        // Should we show the corresponding list of items?
        public bool ShowingItems
        {
            get { return mShowingItems;}
            set
            {
                mShowingItems = value;
                OnPropertyChanged("ShowingItems");
            }
        }

        public bool SwitchingEnabled
        {
            get { return mSwitchingEnabled; }
            set 
            {
                mSwitchingEnabled = value; 
                OnPropertyChanged("SwitchingEnabled"); 
            }
        }

        public List<RoiFoamItemDisplay> ItemList { get; private set; }

        #endregion

        #region Graphics Display Properties

        public System.Drawing.Rectangle TargetOutline
        {
            get
            {
                return mTargetOutline;
            }
            set
            {
                mTargetOutline = value;
                OnPropertyChanged("TargetOutline");
            } 
        }
        public double XOffset
        {
            get
            {
                return mXOffset;
            }
            set
            {
                mXOffset = value;
                OnPropertyChanged("XOffset");
            }
        }

        public double YOffset
        {
            get
            {
                return mYOffset;
            }
            set
            {
                mYOffset = value;
                OnPropertyChanged("YOffset");
            }
        }

        public double ScaleFactor // Scale factor for the on screen slider ("zoom")
        {
            get
            {
                return mScaleFactor;
            }
            set
            {
                mScaleFactor = value;
                // Offsets are recomputed before the notification, so any set, from code or a
                // binding, moves the view together with the zoom.
                ZoomChangeCenterOffset(TargetOutline, mScaleFactor);
                OnPropertyChanged("ScaleFactor");
            }
        }

        public double MaxZoom
        {
            get
            {
                return mMaxZoom;
            }
            set
            {
                mMaxZoom = value;
                OnPropertyChanged("MaxZoom");
            }
        }

        public double MinZoom
        {
            get
            {
                return mMinZoom;
            }
            set
            {
                mMinZoom = value;
                OnPropertyChanged("MinZoom");
            }
        }
        #endregion

        #region Display Text

        public string ErrorText // This is the message above the Exit button that is not part of the display list.
        {
            get
            {
                return mErrorText;
            }
            set
            {
                mErrorText = value;
                OnPropertyChanged("ErrorText");
            }
        }

        #endregion

        #region Images

        public double OverlayOpacity
        {
            get
            {
                return mOverlayOpacity;
            }
            set
            {
                mOverlayOpacity = value;
                OnPropertyChanged("OverlayOpacity");
            }
        }

        public BitmapImage AuditImage
        {
            get { return mAuditImage; }
            set
            {
                mAuditImage = value;
                OnPropertyChanged("AuditImage");
            }
        }

        #endregion

        #region Methods

        // Layout function for sofeware ZoomIn/Out work
        public void ZoomChangeCenterOffset(System.Drawing.Rectangle roi, double zoom)
        {
            // The ROI centre comes from TargetOutline. For example, a target at (400,300) sized
            // 200x150 has its centre at (500,375).
            int centerOfRoiWidth = TargetOutline.Width / 2 + TargetOutline.X;
            int centerOfRoiHeight = TargetOutline.Height / 2 + TargetOutline.Y;

            double centerOfCanvasWidth = CanvasBorder.ActualWidth / 2.0;
            double canvasWidthDifferenceFromRoi =
                ((CanvasBorder.ActualWidth / (MinZoom * 2.0)) - FoamImage.Width / 2.0);
            double centerOfScaledCanvasWidth = ((centerOfRoiWidth + canvasWidthDifferenceFromRoi) * MinZoom);

            double centerOfCanvasHeight = CanvasBorder.ActualHeight / 2.0;
            double canvasHeightDifferenceFromRoi =
                ((CanvasBorder.ActualHeight / (MinZoom * 2.0)) - FoamImage.Height / 2.0);
            double centerOfScaledCanvasHeight = ((centerOfRoiHeight + canvasHeightDifferenceFromRoi) * MinZoom);

            double zoomDiff = MaxZoom - MinZoom;

            double percentToMin;
            double percentToMax;

            // When target and image give equal zoom limits, the minimum-zoom centring is used
            // alone and no division by zero occurs.
            if (zoomDiff == 0.0)
            {
                percentToMin = 0.0;
                percentToMax = 1.0;
            }
            else
            {
                // These are the linear position of ScaleFactor between the two limits, and the two
                // weights always sum to 1. Example: ScaleFactor 2.25 between 0.5 and 4 gives 0.5
                // and 0.5.
                percentToMin = (ScaleFactor - MinZoom) / zoomDiff;
                percentToMax = (MaxZoom - ScaleFactor) / zoomDiff;
            }

            double weightedAverageWidth =
                percentToMax * centerOfScaledCanvasWidth + percentToMin * centerOfCanvasWidth;
            double weightedAverageHeight =
                percentToMax * centerOfScaledCanvasHeight + percentToMin * centerOfCanvasHeight;

            // Dividing by ScaleFactor turns the target canvas point back into image units. At
            // MinZoom this gives XOffset = 250/0.5 - 500 = 0, so the 1600-wide image fills the
            // 800-wide canvas. At MaxZoom 4 it gives 400/4 - 500 = -400, so the ROI centre maps to
            // (500 - 400) * 4 = 400, the canvas centre.
            XOffset = weightedAverageWidth / ScaleFactor - centerOfRoiWidth;
            YOffset = weightedAverageHeight / ScaleFactor - centerOfRoiHeight;
        }

        /// <summary>
        /// Returns the largest scale at which the whole rectangle fits inside CanvasBorder in both
        /// directions, which is the smaller of the two ratios.
        /// </summary>
        private double SetTargetZoom(System.Drawing.Rectangle target)
        {
            double widthRatio = CanvasBorder.ActualWidth / target.Width;
            double heightRatio = CanvasBorder.ActualHeight / target.Height;
            return Math.Min(widthRatio, heightRatio);
        }

        #endregion

        #region UI Events

        private void OnExitButtonClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OnSwitchViewButtonClick(object sender, RoutedEventArgs e)
        {
            // Clicks are ignored while switching is disabled.
            if (SwitchingEnabled)
            {
                ShowingItems = !ShowingItems;
            }
        }

        #endregion

        #region INotifyPropertyChanged Implementation

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }

    // A class to display information about a foam item in the ListBox in the error window
    public class RoiFoamItemDisplay
    {
        // The ROI Item this displays and gets the info from.
        private FoamItemRoi mItem;

        /// <summary>
        /// Every property reads the wrapped item live, so later changes to it show on the next
        /// read, though no change notification is raised.
        /// </summary>
        public RoiFoamItemDisplay(FoamItemRoi item)
        {
            mItem = item;
        }

        public string Description
        {
            get { return mItem.description; }
        }

        public string PartNumber
        {
            get { return mItem.id; }
        }

        public int Position
        {
            get { return mItem.position; }
        }

        public int LineNumber
        {
            get { return mItem.LineNumber; }
        }

        public string ErrorDisplay
        {
            get { return mItem.ErrorDisplay; }
        }

        public bool HasError
        {
            get { return mItem.HasError; }
        }
    }
}
