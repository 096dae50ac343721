/*
 * Shows a question and returns the user's answer through DialogResult, with OK giving true and
 * Cancel giving false. While open, it listens for user logout and answers true by itself when a
 * logout is published. It removes that subscription both when answered and when closed.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ATCGUI.BusinessClasses;

namespace ATCGUI
{
    /// <summary>
    /// Interaction logic for ModalDialogWindow.xaml
    /// </summary>
    public partial class ModalDialogWindow
    {
        private readonly MediatorGUI mMediator;
        private string mDialogText = "";

        public ModalDialogWindow(MediatorGUI mediator, string questionText)
        {
            mMediator = mediator;
            // The final true keeps a strong reference to the handler, so the subscription lasts
            // until it is removed explicitly. The handler runs on the UI thread.
            mMediator.BoxEventAggregator.GetEvent<MediatorUserLoggingOut>().Subscribe(OnUserLoggingOut, Microsoft.Practices.Composite.Presentation.Events.ThreadOption.UIThread, true);   
 
            // Removes the subscription however the window closes, including closes that never pass
            // through Responded.
            Closed += (sender, e) => mMediator.BoxEventAggregator.GetEvent<MediatorUserLoggingOut>().Unsubscribe(OnUserLoggingOut);
            InitializeComponent();
            DataContext = this;
            // Set after DataContext, so the change notification updates the bound text.
            DialogText = questionText;
        }

        public string DialogText
        {
            get { return mDialogText; }
            set
            {
                mDialogText = value;
                OnPropertyChanged("DialogText");
            }
        }

        private void OnUserLoggingOut(object obj)
        {
            // A logout dismisses the dialog as if OK were pressed.
            Responded(true);
        }

        private void Responded(bool result)
        {
            mMediator.BoxEventAggregator.GetEvent<MediatorUserLoggingOut>().Unsubscribe(OnUserLoggingOut);
            // For a window opened with ShowDialog, setting DialogResult closes it and hands this
            // value back to the caller.
            DialogResult = result;
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            Responded(true);
        }

        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            Responded(false);
        }

        private void WindowMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Any mouse press on the dialog counts as activity and postpones automatic logoff.
            LogoutMonitor.ResetAutoLogoffTimer();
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
