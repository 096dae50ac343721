using System.ComponentModel;
using System.Windows;
using ATC_Admin.BusinessClasses;

namespace ATC_Admin
{
    /// <summary>
    /// Shows a window that prompts the user to enter a new description for the saved file
    /// </summary>
    public partial class ReportDescriptionWindow : Window
    {
        private AdminMediator mMediator;

        /// <summary>
        /// Constructor that takes an Admin Mediator and implements the window.
        /// </summary>
        /// <param name="mediator"></param>
        public ReportDescriptionWindow(AdminMediator mediator)
        {
            this.mMediator = mediator;
            InitializeComponent();
        }

        /// <summary>
        /// When the user hits Save, this publishes the custom description which will modify the name of the file on save.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ReportsOnSaveDescription(object sender, RoutedEventArgs e)
        {
            // The text is published as entered, empty text included, before the window hides.
            mMediator.BoxEventAggregator.GetEvent<CustomDescriptionUpdated>().Publish(CustomDescription.Text);
            this.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// When the user dismisses the window, don't close it, just hide it. 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ReportOnDescriptionClosing(object sender, CancelEventArgs e)
        {
            // Cancelling keeps this instance usable, since WPF will not show a window again once
            // it has closed. Hiding it makes the dismissal look like a close.
            e.Cancel = true;
            this.Visibility = Visibility.Hidden;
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
