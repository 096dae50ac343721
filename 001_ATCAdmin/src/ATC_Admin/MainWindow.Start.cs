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
        /// The main window has no markup: each named layout element declared in MainWindow.Layout.cs
        /// is created here, the tab control becomes the window's content, and ConnectLayoutEvents
        /// attaches the handlers (it needs every element set).
        /// </summary>
        private void InitializeComponent()
        {
            foreach (FieldInfo field in typeof(MainWindow).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
            {
                if (!field.IsAssembly || field.GetValue(this) != null
                    || !typeof(DependencyObject).IsAssignableFrom(field.FieldType)
                    || field.FieldType.IsAbstract || field.FieldType.GetConstructor(Type.EmptyTypes) == null)
                {
                    continue;
                }

                object element = Activator.CreateInstance(field.FieldType);
                var frameworkElement = element as FrameworkElement;
                if (frameworkElement != null)
                {
                    frameworkElement.Name = field.Name;
                }
                field.SetValue(this, element);
            }

            Title = "ATC Admin";
            Content = MainWindowTabControl;
            ConnectLayoutEvents();
        }
    }
}
