using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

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
            ConnectInnerEvents();
        }

        /// <summary>
        /// The profile combo boxes and check boxes in grid rows and the colour buttons in the status background
        /// popup have no name: their events are taken where they bubble to (the named grid, tab control or popup)
        /// and handed on with the inner control as sender. Click, unlike Checked, comes from the user only.
        /// </summary>
        private void ConnectInnerEvents()
        {
            foreach (var (grid, handler) in new (DataGrid, SelectionChangedEventHandler)[] {
                (BoxesPageEmployeesGrid, DeviceOnEmployeeProfileRelationshipEdit), (GroupsPageEmployeesGrid, GroupOnEmployeeProfileRelationshipEdit),
                (EmployeePageBoxesGrid, EmployeeOnDeviceProfileRelationshipEdit), (EmployeePageGroupsGrid, EmployeeOnGroupProfileRelationshipEdit) })
            {
                grid.AddHandler(Selector.SelectionChangedEvent, new SelectionChangedEventHandler((s, e) => { if (e.OriginalSource is ComboBox) handler(e.OriginalSource, e); }));
            }
            ConnectInnerClicks<CheckBox>(BoxesPageGroupsGrid, DeviceOnGroupRelationshipEdit);
            ConnectInnerClicks<CheckBox>(BoxesPageLocationsGrid, DeviceOnLocationPermissionsEdit);
            ConnectInnerClicks<CheckBox>(GroupsPageBoxesGrid, GroupOnDeviceRelationshipEdit);
            ConnectInnerClicks<CheckBox>(GroupsPageLocationsGrid, GroupOnLocationPermissionsEdit);
            ConnectInnerClicks<CheckBox>(LocationsTabControl, LocationOnRelationshipEdit);
            ConnectInnerClicks<CheckBox>(LocalFileServerGrid, OnLocalFileServersForAdminSelectedClick);
            ConnectInnerClicks<Button>(StatusBackgroundPopup, StatusOnNewBackgroundClick);
        }

        private static void ConnectInnerClicks<T>(UIElement container, RoutedEventHandler handler) where T : ButtonBase
        {
            container.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler((s, e) => { if (e.OriginalSource is T) handler(e.OriginalSource, e); }));
        }
    }
}
