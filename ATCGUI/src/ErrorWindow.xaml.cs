using System.Windows;
using ATCGUI.BusinessClasses;
using DranoRio;

namespace ATCGUI
{
    /// <summary>
    /// Shows box errors (MediatorReportBoxError); one window is reused and hidden by OK.
    /// </summary>
    public partial class ErrorWindow : Window
    {
        private readonly MediatorGUI mMediator;

        public ErrorWindow(MediatorGUI mediator)
        {
            mMediator = mediator;
            InitializeComponent();
        }

        public void OnBoxErrorReported(MsgResponse error)
        {
            ErrorText.Text = error.Description;
            Show();
            Activate();
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            Hide();
        }
    }
}
