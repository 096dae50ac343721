using System;
using System.Reflection;
using System.Windows;

namespace ATC_Admin
{
    public partial class MainWindow
    {
        /// <summary>
        /// The developers' tabs, shown in debug builds only.
        /// </summary>
        internal System.Windows.Controls.TabItem DevelTabs;

        /// <summary>
        /// The main window's markup is MainWindowLayout.xaml, which has no x:Class: it is loaded here, each
        /// named layout element declared in MainWindow.Layout.cs is assigned from it by name, the layout
        /// becomes the window's content, and ConnectLayoutEvents attaches the handlers (it needs every
        /// element set).
        /// </summary>
        private void InitializeComponent()
        {
            var layout = (FrameworkElement)Application.LoadComponent(new Uri("/ATC Admin;component/src/ATC_Admin/MainWindowLayout.xaml", UriKind.Relative));
            foreach (FieldInfo field in typeof(MainWindow).GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (field.IsAssembly && typeof(DependencyObject).IsAssignableFrom(field.FieldType))
                {
                    field.SetValue(this, layout.FindName(field.Name));
                }
            }

            Title = "ATC Admin";
            Content = layout;
            ConnectLayoutEvents();
        }
    }
}
