using System.Collections.Generic;
using System.Linq;
using System.Windows;
using ATCGUI.BusinessClasses;
using DranoRio;

namespace ATCGUI
{
    /// <summary>
    /// Asks whether tools of another user were returned on their behalf. Yes/No set DialogResult;
    /// closing without an answer leaves WasCancelled set.
    /// </summary>
    public partial class ConfirmOtherUserToolWindow : Window
    {
        private readonly MediatorGUI mMediator;

        public bool WasCancelled { get; private set; }

        public ConfirmOtherUserToolWindow(MediatorGUI mediator, int drawer, string userName, IEnumerable<RoiCoordinateDisplay> rois)
        {
            mMediator = mediator;
            WasCancelled = true;
            InitializeComponent();
            QuestionText.Text = string.Format("{0}: {1}", Common.Resources.GUIStrings.Returned, userName);
            DrawerText.Text = string.Format("{0} {1} ({2})", Common.Resources.GUIStrings.Drawer, drawer, rois.Count());
        }

        private void OnYesClick(object sender, RoutedEventArgs e)
        {
            WasCancelled = false;
            DialogResult = true;
        }

        private void OnNoClick(object sender, RoutedEventArgs e)
        {
            WasCancelled = false;
            DialogResult = false;
        }
    }
}
