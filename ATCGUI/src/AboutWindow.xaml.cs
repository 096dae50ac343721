/*
 * Shows an about screen whose bindings read from the shared MediatorGUI. Back hides the window
 * instead of closing it, and any mouse press inside it calls LogoutMonitor.ResetAutoLogoffTimer.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ATCGUI.BusinessClasses;

namespace ATCGUI
{
    public partial class AboutWindow : Window, INotifyPropertyChanged
    {
        private MediatorGUI mMediator;

        public AboutWindow(MediatorGUI mediator)
        {
            mMediator = mediator;

            InitializeComponent();
            // The mediator is the binding source, so bindings in this window resolve against its
            // members rather than the window's own.
            DataContext = mMediator;
        }

        /// <summary>
        /// A collapsed window can be shown again by whoever holds it, whereas a closed WPF window
        /// cannot be reopened.
        /// </summary>
        private void OnBackClick(object sender, RoutedEventArgs e)
        {
            // hide screen
            Visibility = Visibility.Collapsed;
            return;
        }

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

        private void WindowMouseDown(object sender, MouseButtonEventArgs e)
        {
            LogoutMonitor.ResetAutoLogoffTimer();
        }
    }
}
