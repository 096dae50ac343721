using System.ComponentModel;
using System.Windows;
using AlriTra.Common;
using ATCGUI.BusinessClasses;

namespace ATCGUI
{
    /// <summary>
    /// Details of one tool, stepping through the list it was chosen from. On an emulated box (tool
    /// crib) the tool is taken or returned from here.
    /// </summary>
    public partial class ToolOptionsWindow : Window
    {
        private readonly MediatorGUI mMediator;
        private readonly ICollectionView mView;

        public ToolOptionsWindow(MediatorGUI mediator, ICollectionView view, BoxToolDisplay tool)
        {
            mMediator = mediator;
            mView = view;
            InitializeComponent();
            TransactionButton.Visibility = mMediator.HardwareType == DeviceHardwareTypes.Tool_Crib ? Visibility.Visible : Visibility.Collapsed;
            DataContext = tool;
        }

        public void Show(BoxToolDisplay tool)
        {
            DataContext = tool;
            if (mView != null) { mView.MoveCurrentTo(tool); }
            UpdateTransactionButton();
            Visibility = Visibility.Visible;
            Activate();
        }

        private void UpdateTransactionButton()
        {
            BoxToolDisplay tool = DataContext as BoxToolDisplay;
            TransactionButton.Content = (tool != null && tool.EmployeeId != -1) ? Common.Resources.GUIStrings.Returned : Common.Resources.GUIStrings.Issued;
        }

        private void OnPreviousClick(object sender, RoutedEventArgs e)
        {
            if (mView != null && mView.MoveCurrentToPrevious() && mView.CurrentItem != null) { Show((BoxToolDisplay)mView.CurrentItem); }
        }

        private void OnNextClick(object sender, RoutedEventArgs e)
        {
            if (mView != null && mView.MoveCurrentToNext() && mView.CurrentItem != null) { Show((BoxToolDisplay)mView.CurrentItem); }
        }

        /// <summary>
        /// Emulated take or return of the shown tool (ToolMonitorEmulator records it); only a
        /// logged-in user may.
        /// </summary>
        private void OnTransactionClick(object sender, RoutedEventArgs e)
        {
            BoxToolDisplay tool = DataContext as BoxToolDisplay;
            if (tool != null && mMediator.UserLoggedIn)
            {
                mMediator.BoxEventAggregator.GetEvent<EmulatedToolTransaction>().Publish(tool);
                UpdateTransactionButton();
            }
        }

        private void OnBackClick(object sender, RoutedEventArgs e)
        {
            Visibility = Visibility.Collapsed;
        }
    }
}
