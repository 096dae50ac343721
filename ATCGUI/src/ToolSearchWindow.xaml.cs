using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using ATCGUI.BusinessClasses;
using Microsoft.Practices.Composite.Presentation.Events;

namespace ATCGUI
{
    /// <summary>
    /// Searches the box's tools by part number or name, optionally only those issued; refreshed
    /// when tools change (MediatorUpdateToolSearchScreen).
    /// </summary>
    public partial class ToolSearchWindow : Window
    {
        private readonly MediatorGUI mMediator;
        private readonly ICollectionView mView;

        public ToolSearchWindow(MediatorGUI mediator)
        {
            mMediator = mediator;
            InitializeComponent();
            mView = new CollectionViewSource { Source = mMediator.ToolDisplayList }.View;
            mView.Filter = Matches;
            ToolGrid.ItemsSource = mView;
            mMediator.BoxEventAggregator.GetEvent<MediatorUpdateToolSearchScreen>().Subscribe(OnUpdate, ThreadOption.UIThread, true);
        }

        public void TurnOnToolsOutFilter()
        {
            ToolsOutFilter.IsChecked = true;
            mView.Refresh();
        }

        private bool Matches(object item)
        {
            BoxToolDisplay tool = (BoxToolDisplay)item;
            if (ToolsOutFilter.IsChecked == true && tool.EmployeeId == -1)
            {
                return false;
            }
            string text = SearchBox.Text;
            return string.IsNullOrWhiteSpace(text)
                || (tool.PartNumber ?? "").IndexOf(text, System.StringComparison.OrdinalIgnoreCase) >= 0
                || (tool.ToolName ?? "").IndexOf(text, System.StringComparison.OrdinalIgnoreCase) >= 0;
        }

        private void OnUpdate(object obj)
        {
            mView.Refresh();
        }

        private void OnSearchTextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            if (mView != null) { mView.Refresh(); }
        }

        private void OnFilterClick(object sender, RoutedEventArgs e)
        {
            mView.Refresh();
        }

        private void OnBackClick(object sender, RoutedEventArgs e)
        {
            Visibility = Visibility.Collapsed;
        }
    }
}
