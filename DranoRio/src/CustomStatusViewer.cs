using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace DranoRio
{
    /// <summary>
    /// Shows the statuses of the CustomStatusManager in its DataContext as toggle buttons (checked:
    /// the tool has the status; disabled: the user may not change it); a click hands the status to
    /// the manager.
    /// </summary>
    public class CustomStatusViewer : ItemsControl
    {
        public CustomStatusViewer()
        {
            SetBinding(ItemsSourceProperty, new Binding("Items"));
            ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(WrapPanel)));

            var button = new FrameworkElementFactory(typeof(ToggleButton));
            button.SetValue(MarginProperty, new Thickness(2));
            button.SetValue(PaddingProperty, new Thickness(6, 2, 6, 2));
            button.SetBinding(ContentControl.ContentProperty, new Binding("Status.NameCommon"));
            button.SetBinding(ToggleButton.IsCheckedProperty, new Binding("IsActive") { Mode = BindingMode.OneWay });
            button.SetBinding(IsEnabledProperty, new Binding("CanChange"));
            button.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(OnStatusClick));
            ItemTemplate = new DataTemplate { VisualTree = button };
        }

        private void OnStatusClick(object sender, RoutedEventArgs e)
        {
            var manager = DataContext as CustomStatusManager;
            var item = ((FrameworkElement)sender).DataContext as CustomStatusManager.StatusItem;
            if (manager != null && item != null)
            {
                manager.Choose(item);
                // The button shows the manager's state, not its own toggle.
                ((ToggleButton)sender).IsChecked = item.IsActive;
            }
        }

        /// <summary>
        /// Takes the keyboard focus off the status buttons.
        /// </summary>
        public void ResetFocus()
        {
            Keyboard.ClearFocus();
        }
    }
}
