/*
 * Drives a three-level manufacturing menu (mode selection, custom selection and per-drawer
 * selection) by switching panel visibility. It starts calibration work by constructing a
 * CalibrationWindow owned by this window and publishing a CalMessage on the mediator's event
 * aggregator. ShowWindow publishes a login-block request before showing. OnDoneClicked steps back
 * one panel level per click, and only at the top level does it publish the matching unblock
 * request and hide the window. The drawer panel builds one toggle button per drawer from the box's
 * drawer count, and the start handler turns the checked buttons into a comma-separated list of
 * drawer numbers.
 */
using System;
using System.ComponentModel;
using System.Windows;
using ATCGUI.BusinessClasses;
using DranoRio;
using Common.Resources;

namespace ATCGUI
{
    /// <summary>
    /// Interaction logic for ManufacturingWindow.xaml
    /// </summary>
    public partial class ManufacturingWindow : INotifyPropertyChanged
    {

        /// <summary>
        /// Mediator supplying the event aggregator, box data, serial number and logging that the
        /// handlers use.
        /// </summary>
        private readonly MediatorGUI mMediator;

        /// <summary>
        /// Decides what the next select-all click does: true checks every drawer button and false
        /// clears them. It starts true, so the first click selects all, and it flips after each
        /// click.
        /// </summary>
        private bool mSelectAllIfTrue = true;

        public ManufacturingWindow(MediatorGUI mediator)
        {
            mMediator = mediator;
            InitializeComponent();
            // Binding expressions in the XAML resolve against this window itself.
            DataContext = this;
        }

        public void ShowWindow()
        {
            // Asks for new user logins to be blocked while the window is open. OnDoneClicked
            // publishes the matching WillBlock = false request, from the same requestor, when the
            // window is left.
            mMediator.BoxEventAggregator.GetEvent<MediatorBlockNewUser>().Publish(new UserLogInBlockRequest { Requestor = "ManufacturingWindow", WillBlock = true });
            Show();
        }

        private void OnDoneClicked(object sender, RoutedEventArgs e)
        {
            // Done acts as a back button: from the drawer grid it returns to the custom panel, and
            // from the custom panel to the mode panel. Only from the mode panel does it close the
            // window, and the early returns keep one click from stepping back more than one level.
            if (DrawerCalSelectGrid.Visibility == Visibility.Visible)
            {
                DrawerCalSelectGrid.Visibility = Visibility.Hidden;
                CustomSelectPanel.Visibility = Visibility.Visible;
                return;
            }
            if (CustomSelectPanel.Visibility == Visibility.Visible)
            {
                CustomSelectPanel.Visibility = Visibility.Hidden;
                ModeSelectPanel.Visibility = Visibility.Visible;
                return;
            }

            // Reached only from the mode panel. It lifts the block set by ShowWindow before
            // hiding, and hiding rather than closing lets ShowWindow show the same instance again.
            mMediator.BoxEventAggregator.GetEvent<MediatorBlockNewUser>().Publish(new UserLogInBlockRequest { Requestor = "ManufacturingWindow", WillBlock = false });
            Visibility = Visibility.Hidden;
        }

        private void OnDefineSystemClick(object sender, RoutedEventArgs e)
        {
            DefineSystemWindow win = new DefineSystemWindow(default(SystemDefinition), mMediator) { Owner = this };
        }

        private void OnFullCalibrationClick(object sender, RoutedEventArgs e)
        {
            // The calibration window is constructed with this window as owner before the message
            // is published. The message requests a full calibration and carries the box serial
            // number as its text.
            CalibrationWindow win = new CalibrationWindow(mMediator) {Owner = this};
            mMediator.BoxEventAggregator.GetEvent<SendCalMessageToMW>()
                .Publish(new AlriTra.Common.CalMessage()
                {
                    Type = AlriTra.Common.CalMessageType.Full,
                    Message = mMediator.SerialNumber
                });
            // Formatting with an empty second argument leaves just the full-calibration text as
            // the log detail.
            mMediator.CreateLogEvent(LogActions.SystemCalibrationStarted, String.Format("{0}{1}", GUIStrings.FullCalibration, ""));
        }

        private void OnCustomClick(object sender, RoutedEventArgs e)
        {
            ModeSelectPanel.Visibility = Visibility.Hidden;
            CustomSelectPanel.Visibility = Visibility.Visible;
        }

        private void OnLockTestClick(object sender, RoutedEventArgs e)
        {
            LockTestDraw win = new LockTestDraw(mMediator) { Owner = this };
        }

        private void  OnSkipToHorizontalClick(object sender, RoutedEventArgs e)
        {
            // Same pattern as full calibration, except the message type starts at the horizontal
            // alignment step and the text is a fixed string rather than the serial number.
            CalibrationWindow win = new CalibrationWindow(mMediator) { Owner = this };
            mMediator.BoxEventAggregator.GetEvent<SendCalMessageToMW>()
                .Publish(new AlriTra.Common.CalMessage()
                {
                    Type = AlriTra.Common.CalMessageType.StartHorzCalibration,
                    Message = String.Format("Skip to horizontal alignment!")
                });
            mMediator.CreateLogEvent(LogActions.SystemCalibrationStarted, String.Format("{0}{1}", GUIStrings.HorizontalAlignment, ""));
        }

        private void  OnSkipToDewarpClick(object sender, RoutedEventArgs e)
        {
            CalibrationWindow win = new CalibrationWindow(mMediator) { Owner = this };
            mMediator.BoxEventAggregator.GetEvent<SendCalMessageToMW>()
                .Publish(new AlriTra.Common.CalMessage()
                {
                    Type = AlriTra.Common.CalMessageType.StartDewarpCalibration,
                    Message = String.Format("Skip to dewarp!")
                });
            mMediator.CreateLogEvent(LogActions.SystemCalibrationStarted, String.Format("{0}{1}", GUIStrings.DewarpCameras, ""));
        }

        private void OnDebugDataClick(object sender, RoutedEventArgs e)
        {
            // Passes true to the two-argument CalibrationWindow constructor and requests debug
            // data mode. As with white balance, no log event is written.
            CalibrationWindow win = new CalibrationWindow(mMediator, true) { Owner = this };
            mMediator.BoxEventAggregator.GetEvent<SendCalMessageToMW>()
                .Publish(new AlriTra.Common.CalMessage()
                {
                    Type = AlriTra.Common.CalMessageType.DebugDataMode,
                    Message = String.Format("Just debug")
                });
        }

        private void OnWhiteBalanceClick(object sender, RoutedEventArgs e)
        {
            CalibrationWindow win = new CalibrationWindow(mMediator) { Owner = this };
            mMediator.BoxEventAggregator.GetEvent<SendCalMessageToMW>()
                .Publish(new AlriTra.Common.CalMessage()
                {
                    Type = AlriTra.Common.CalMessageType.WhiteBalanceCalibration,
                    Message = String.Format("White Balance")
                });
        }

        private void OnSelectDrawersClick(object sender, RoutedEventArgs e)
        {
            // Buttons are rebuilt only when their count differs from the box's drawer count, so
            // reopening the panel with an unchanged count keeps the earlier selections.
            if (DrawerGrid.Children.Count != mMediator.Box.NumDrawers)
            {
                DrawerGrid.Children.Clear();
                for (var i = 0; i < mMediator.Box.NumDrawers; i++)
                {
                    var button = new System.Windows.Controls.Primitives.ToggleButton();
                    button.Style = (Style)FindResource("ToggleButtonStyle");
                    button.FontSize = 24;
                    // NaN width and height let WPF size each button automatically within the grid.
                    button.Width = Double.NaN;
                    button.Height = Double.NaN;
                    // Labels are 1-based, so the first child shows 1. This matches the numbering
                    // that OnStartDrawersClick derives from child position.
                    button.Content = i + 1;
                    button.Margin = new Thickness(0);

                    DrawerGrid.Children.Add(button);
                }
            }

            CustomSelectPanel.Visibility = Visibility.Hidden;
            DrawerCalSelectGrid.Visibility = Visibility.Visible;
        }

        private void OnSelectAllDrawersClick(object sender, RoutedEventArgs e)
        {
            bool toChecked;
            
            if (mSelectAllIfTrue)
            {
                toChecked = true;
                SelectAllDrawersButton.Content = "Select none";
            }
            else
            {
                toChecked = false;
                SelectAllDrawersButton.Content = "Select all";
            }

            // Applies the chosen state to every drawer button, overriding any individual toggles.
            foreach (var child in DrawerGrid.Children)
            {
                (child as System.Windows.Controls.Primitives.ToggleButton).IsChecked = toChecked;
            }

            mSelectAllIfTrue = !mSelectAllIfTrue;
        }

        private void OnStartDrawersClick(object sender, RoutedEventArgs e)
        {
            // Builds a comma-separated, 1-based list of checked drawers by grid position. For
            // example, with five buttons where the second and fourth are checked, i is 2 and 4 at
            // those children and drawers becomes "2,4".
            var drawers = "";
            int i = 1;
            foreach (var child in DrawerGrid.Children)
            {
                if ((child as System.Windows.Controls.Primitives.ToggleButton).IsChecked == true)
                {
                    // A comma goes only before the second and later numbers, so the list has no
                    // leading separator.
                    if (drawers != "")
                    {
                        drawers += ",";
                    }
                    // drawers are 1-based
                    drawers += i.ToString();
                }
                // i advances for every child, checked or not, so each number is the button's grid
                // position.
                i++;
            }

            // With no drawer checked, nothing is started or logged and the window stays on the
            // drawer grid.
            if (drawers != "")
            {
                CalibrationWindow win = new CalibrationWindow(mMediator) { Owner = this };

                mMediator.BoxEventAggregator.GetEvent<SendCalMessageToMW>()
                    .Publish(new AlriTra.Common.CalMessage()
                    {
                        Type = AlriTra.Common.CalMessageType.UpdateSelectedDrawers,
                        Message = drawers
                    });
                // Log detail is the custom label, a space, then the drawer list, for example the
                // custom text followed by " 2,4".
                mMediator.CreateLogEvent(LogActions.SystemCalibrationStarted, String.Format("{0} {1}", GUIStrings.Custom, drawers));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
