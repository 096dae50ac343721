using System.Windows;
using ATCGUI.BusinessClasses;
using ATCGUI.BusinessClasses.Tools;

namespace ATCGUI
{
    /// <summary>
    /// The tools a locker session issued and returned.
    /// </summary>
    public partial class LockerSummaryWindow : Window
    {
        private readonly MediatorGUI mMediator;

        public LockerSummaryWindow(MediatorGUI mediator)
        {
            mMediator = mediator;
            InitializeComponent();
        }

        public void ShowSummary(SessionSummary summary)
        {
            IssuedText.Text = string.Format("{0} {1}", Common.Resources.GUIStrings.Issued, summary.IssuedThisScan);
            ReturnedText.Text = string.Format("{0} {1}", Common.Resources.GUIStrings.Returned, summary.ReturnedThisScan);
            Visibility = Visibility.Visible;
            Activate();
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            Visibility = Visibility.Collapsed;
        }
    }
}
