using System;
using System.Windows;
using System.Windows.Controls;
using DranoRio;
using ATCGUI.BusinessClasses;
using Microsoft.Practices.Composite.Presentation.Events;

namespace ATCGUI
{
    /// <summary>
    /// Interaction logic for ShutdownWindow.xaml
    /// </summary>
    public partial class ShutdownWindow : Window
    {
        /// <summary>
        /// Raised with the option the user picked or with Cancel when the window is closed
        /// automatically; every raise checks for null first, so without a subscriber the window
        /// does nothing.
        /// </summary>
        public event ShutdownDelegate ShutdownResponse;

        private readonly MediatorGUI mMediator;

        public ShutdownWindow(MediatorGUI mediator)
        {
            mMediator = mediator;
            // UIThread delivery lets the handlers read Visibility safely; true keeps a strong
            // reference, so the aggregator keeps this window alive.
            mMediator.BoxEventAggregator.GetEvent<MediatorBoxStateChanged>().Subscribe(OnBoxStateChanged, ThreadOption.UIThread, true);
            mMediator.BoxEventAggregator.GetEvent<MediatorUserLoggingOut>().Subscribe(OnUserLoggingOut, ThreadOption.UIThread, true);
            InitializeComponent();
            DataContext = this;
        }

        private void OnBoxStateChanged(BoxStateMsg boxState)
        {
            // Cancels only while the window is shown and the box reports any state other than
            // Present.
            if (Visibility == Visibility.Visible && boxState.State != AlriTra.Common.BoxState.Present)
            {
                if (ShutdownResponse != null)
                {
                    // Set only on these automatic cancels, not on the Cancel button, and set
                    // before the event is raised so subscribers already see it.
                    mMediator.ClearUserPrompts = true;

                    ShutdownResponse(ShutdownOptions.Cancel);
                }
            }
        }

        private void OnUserLoggingOut(Object obj)
        {
            // Any logout cancels a visible prompt, whatever the box state.
            if (Visibility == Visibility.Visible)
            {
                if (ShutdownResponse != null)
                {
                    mMediator.ClearUserPrompts = true;

                    ShutdownResponse(ShutdownOptions.Cancel);
                }
            }
        }

        private void OnPowerdownClick(object sender, RoutedEventArgs e)
        {
            if (ShutdownResponse != null)
            {
                ShutdownResponse(ShutdownOptions.Powerdown);
            }
        }

        private void OnRestartClick(object sender, RoutedEventArgs e)
        {
            if (ShutdownResponse != null)
            {
                ShutdownResponse(ShutdownOptions.Restart);
            }
        }

        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            // A user cancel leaves ClearUserPrompts unchanged.
            if (ShutdownResponse != null)
            {
                ShutdownResponse(ShutdownOptions.Cancel);
            }
        }
    }
}
