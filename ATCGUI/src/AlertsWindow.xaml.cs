/*
 * Lists the mediator's SystemAlerts in a grid and opens a ToolOptionsWindow when a row is
 * double-clicked or held down for one second. The options window lists the tools of all alerts
 * that share the selected alert's type, with the selected alert's tool preselected. After a column
 * sort, the selected row is scrolled back into view once layout has finished. Any mouse press in
 * the window resets the auto-logoff timer through LogoutMonitor.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using ATCGUI.BusinessClasses;
using AlriTra.Common;

namespace ATCGUI
{
    public partial class AlertsWindow : Window, INotifyPropertyChanged
    {
        private readonly MediatorGUI mMediator;
        private ToolOptionsWindow mToolOptions;
        /// <summary>
        /// One timer serves every press. Tick is attached on press and detached on release or
        /// launch, so only a row held for the whole interval launches the options window.
        /// </summary>
        private readonly DispatcherTimer mLongPressTimer = new DispatcherTimer();

        public AlertsWindow(MediatorGUI mediator)
        {
            mMediator = mediator;

            InitializeComponent();
            // The grid shows the mediator's collection itself, not a copy.
            AlertGrid.ItemsSource = mMediator.SystemAlerts;
            DataContext = this;
        }

        private void OnTableSort(object sender, EventArgs e)
        {
            // When the sort event fires the rows are not yet rearranged, so the scroll waits for
            // the next layout pass.
            AlertGrid.LayoutUpdated += OnTableSorted;
        }

        private void OnTableSorted(object sender, EventArgs e)
        {
            if (AlertGrid.SelectedIndex >= 0)
                AlertGrid.ScrollIntoView(AlertGrid.Items[AlertGrid.SelectedIndex]);

            // Unsubscribing makes this a one-shot handler instead of one that runs on every later
            // layout.
            AlertGrid.LayoutUpdated -= OnTableSorted;
        }

        //Use this method when actions should only occur when an item in the list is 'clicked'
        private void OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Log.Write("User Input");

            // ContainerFromElement finds the row that holds the clicked element. Clicks on headers
            // or empty space yield no DataGridRow and open nothing.
            var isListItemClicked =
                (sender as DataGrid).ContainerFromElement(e.OriginalSource as DependencyObject) is DataGridRow;
            if (isListItemClicked)
                LaunchToolOptions();
        }

        //Use this method when you want to capture 'long' presses
        private void OnMouseDownClick(object sender, MouseButtonEventArgs e)
        {
            Log.Write("User Input");

            var isListItemClicked =
                (sender as DataGrid).ContainerFromElement(e.OriginalSource as DependencyObject) is DataGridRow;
            if (isListItemClicked)
            {
                // Stopping first restarts the one-second count from this press.
                mLongPressTimer.Stop();
                mLongPressTimer.Interval = TimeSpan.FromSeconds(1.0);
                mLongPressTimer.Tick += OnLongPressTimerElapsed;
                mLongPressTimer.Start();
            }
        }

        private void OnMouseUpClick(object sender, MouseButtonEventArgs e)
        {
            Log.Write("User Input");

            // Releasing before the second has elapsed cancels the pending launch.
            mLongPressTimer.Stop();
            mLongPressTimer.Tick -= OnLongPressTimerElapsed;
        }

        private void OnLongPressTimerElapsed(object sender, EventArgs e)
        {
            Log.Write("Timer Expired");

            LaunchToolOptions();
        }

        private void LaunchToolOptions()
        {
            // Both entry paths stop the timer here; otherwise it would keep ticking every second
            // and relaunch the window.
            mLongPressTimer.Stop();
            mLongPressTimer.Tick -= OnLongPressTimerElapsed;

            if (AlertGrid.SelectedItem == null)
                return;

            // Example: selecting an alert of type T gathers all alerts of type T, and each one is
            // then matched to its tool by ToolID.
            var alerts = mMediator.SystemAlerts.Where(t => t.AlertType == ((AlertItem)AlertGrid.SelectedItem).AlertType);
            
            if (alerts != null)
            {
                var itemsToDisplay = new System.Collections.ObjectModel.ObservableCollection<BoxToolDisplay>();
                BoxToolDisplay selectedTool = null;

                foreach (var alert in alerts)
                {
                    // Alerts whose ToolID has no entry in ToolDisplayList are skipped.
                    var boxTool = mMediator.ToolDisplayList.FirstOrDefault(u => u.ToolId == alert.ToolID);
                    if (boxTool != null)
                    {
                        itemsToDisplay.Add(boxTool);

                        if (boxTool.ToolId == ((AlertItem) AlertGrid.SelectedItem).ToolID)
                            selectedTool = boxTool;
                    }
                }

                if (mToolOptions != null)
                {
                    // Only the newest options window stays open.
                    mToolOptions.Close();
                }

                var viewFromList = new CollectionViewSource() { Source = itemsToDisplay }.View;
                // If the selected alert's own tool is not in ToolDisplayList, no window opens,
                // even when other tools matched.
                if (selectedTool != null)
                {
                    mToolOptions = new ToolOptionsWindow(mMediator, viewFromList, selectedTool)
                    {
                        Owner = this
                    };

                    mToolOptions.Show(selectedTool);
                }
            }
        }

        private void OnBackClick(object sender, RoutedEventArgs e)
        {
            // hide screen
            Visibility = Visibility.Collapsed;
        }

        #region INotifyPropertyChanged Implementation

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        private void WindowMouseDown(object sender, MouseButtonEventArgs e)
        {
            LogoutMonitor.ResetAutoLogoffTimer();
        }
    }
}
