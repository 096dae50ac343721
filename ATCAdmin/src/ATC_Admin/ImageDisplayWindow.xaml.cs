using System.Windows;

namespace ATC_Admin
{
    /// <summary>
    /// Shows an image (the caller sets DisplayImage.Source) under a message and asks the user to
    /// accept it: ShowDialog returns true for OK, false for Cancel.
    /// </summary>
    public partial class ImageDisplayWindow : Window
    {
        public ImageDisplayWindow(string message)
        {
            InitializeComponent();
            MessageText.Text = message;
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
