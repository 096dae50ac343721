using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;


namespace ATCGUI
{
    public partial class ToolBoxIndicator : UserControl
    {

        public ToolBoxIndicator()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A null default leaves the control with nothing to show until a collection is bound or
        /// assigned.
        /// </summary>
        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        // Using a DependencyProperty as the backing store for ItemsSource.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(ToolBoxIndicator), new UIPropertyMetadata(null));

    }
}
