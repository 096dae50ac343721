using System.Collections.Generic;
using System.Windows;
using ATCGUI.BusinessClasses;

namespace ATCGUI
{
    /// <summary>
    /// Asks which of several identical tools was returned into a pocket: the user picks the
    /// candidate (shown by who had it); OK with a choice gives DialogResult true.
    /// </summary>
    public partial class PocketChooserWindow : Window
    {
        private readonly MediatorGUI mMediator;

        public BoxToolDisplay SelectedTool { get; private set; }

        public PocketChooserWindow(BoxToolDisplay returnedTool, List<BoxToolDisplay> candidates, MediatorGUI mediator)
        {
            mMediator = mediator;
            InitializeComponent();
            ToolText.Text = string.Format("{0} {1}", returnedTool.PartNumber, returnedTool.ToolName);
            CandidateList.ItemsSource = candidates;
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            SelectedTool = CandidateList.SelectedItem as BoxToolDisplay;
            if (SelectedTool != null)
            {
                DialogResult = true;
            }
        }

        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
