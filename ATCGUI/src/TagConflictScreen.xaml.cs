/*
 * Steps through a list of conflicting tools one at a time and asks the user to confirm or cancel.
 * The constructor wraps the list in a collection view and makes it both the exposed property and
 * the DataContext, so the XAML bindings follow the view's current item. The previous and next
 * handlers move that item and wrap around at either end. The remove and cancel handlers only set
 * DialogResult, which leaves the caller to act on the answer.
 */
using ATCGUI.BusinessClasses;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

namespace ATCGUI
{
    /// <summary>
    /// Interaction logic for TagConflictScreen.xaml
    /// </summary>
    public partial class TagConflictScreen : Window, INotifyPropertyChanged
    {
        public ICollectionView ConflictToolsView { get; set; }

        public TagConflictScreen( List<BoxToolDisplay> conflictTools )
        {
            ConflictToolsView = new CollectionViewSource { Source = conflictTools }.View;
            DataContext = ConflictToolsView;
            
            InitializeComponent();
        }

        private void OnPreviousToolClick( object sender, RoutedEventArgs e )
        {
            ConflictToolsView.MoveCurrentToPrevious();

            // Stepping back from the first tool puts the view before the first item, so it jumps
            // to the last; with three tools, Previous from index 0 lands on index 2.
            if( ConflictToolsView.IsCurrentBeforeFirst )
            {
                ConflictToolsView.MoveCurrentToLast();
            }
        }

        private void OnNextToolClick( object sender, RoutedEventArgs e )
        {
            ConflictToolsView.MoveCurrentToNext();

            // Stepping past the last tool wraps around to the first one.
            if( ConflictToolsView.IsCurrentAfterLast )
            {
                ConflictToolsView.MoveCurrentToFirst();
            }
        }

        private void OnRemoveTagsClick( object sender, RoutedEventArgs e )
        {
            // Setting DialogResult closes the dialog, and the caller of ShowDialog sees true.
            DialogResult = true;
        }

        private void OnCancelClick( object sender, RoutedEventArgs e )
        {
            DialogResult = false;
        }

        private void WindowMouseDown( object sender, MouseButtonEventArgs e )
        {
            // Any mouse press in the window counts as user activity for the auto-logoff timer.
            LogoutMonitor.ResetAutoLogoffTimer();
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged( string propertyName )
        {
            if(PropertyChanged != null)
            {
                PropertyChanged( this, new PropertyChangedEventArgs( propertyName ) );
            }
        }

    }
}
