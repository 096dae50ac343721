using System.Collections.Generic;
using System.Linq;
using System.Windows;
using ATCGUI.BusinessClasses;
using DranoRio;
using Microsoft.Practices.Composite.Presentation.Events;

namespace ATCGUI
{
    /// <summary>
    /// Returned tools that need verification: a second employee verifies by scanning a badge
    /// (DialogResult true, VerifyingEmployee set) or declines with No; closing without an answer
    /// leaves WasCancelled set.
    /// </summary>
    public partial class VerifyToolsWindow : Window
    {
        private readonly MediatorGUI mMediator;

        public bool WasCancelled { get; private set; }

        public BusinessClasses.Employee VerifyingEmployee { get; private set; }

        public VerifyToolsWindow(MediatorGUI mediator, int drawer, IEnumerable<RoiCoordinateDisplay> rois)
        {
            mMediator = mediator;
            WasCancelled = true;
            InitializeComponent();
            QuestionText.Text = Common.Resources.GUIStrings.ScanBadge;
            DrawerText.Text = string.Format("{0} {1} ({2})", Common.Resources.GUIStrings.Drawer, drawer, rois.Count());
            mMediator.BoxEventAggregator.GetEvent<ValidBadgeScanned>().Subscribe(OnValidBadgeScanned, ThreadOption.UIThread, true);
            Closed += (s, e) => mMediator.BoxEventAggregator.GetEvent<ValidBadgeScanned>().Unsubscribe(OnValidBadgeScanned);
        }

        private void OnValidBadgeScanned(BusinessClasses.Employee employee)
        {
            VerifyingEmployee = employee;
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
