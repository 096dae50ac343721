/*
 * Handles the dashboard: activation forces the four dashboard grids to redraw, two toggles flip
 * column visibility using a flag kept in the column header, and the system-alert grid's context
 * menu and double-click jump from a selected TALTENIA_CommonUtilities.Device row to other tabs.
 * Each jump handler picks its source grid from the sender's Name, falling back to
 * DashboardAlertDataGrid, reads the selected device and then sets
 * MainWindowTabControl.SelectedIndex to a TabIndexes value. Several jumps also write anchored
 * ^...$ text into the target tab's filter boxes, or clear the source grid's selection after taking
 * the device, before the tab changes.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ServiceModel;
using System.Linq;

using AtcDataContracts;
using Common;
using AtcAdminDatabase;
using DranoRio;
using ATC_Admin.AtcAdminService;
using ATC_Admin.Controls;
using ATC_Admin.Utility;


namespace ATC_Admin
{
    /// <summary>
    /// Interaction logic for MainWindowLayout.xaml
    /// </summary>
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Invalidating the four grids queues a fresh render, so rows that changed while the page
        /// was hidden are redrawn when it is shown.
        /// </summary>
        private void DashboardOnActivate()
        {
            DashboardBoxesOnlineDataGrid.InvalidateVisual();
            DashboardBoxesOfflineDataGrid.InvalidateVisual();
            DashboardAlertDataGrid.InvalidateVisual();
            DashboardHistoryDataGrid.InvalidateVisual();
        }

        private void DashboardOnStatusButtonSelectionChanged (Object sender, SelectionChangedEventArgs RoutedEvent)
        {
            // The handler receives the SelectionChangedEventArgs but forwards nothing to
            // StatusAlertsListBox_SelectionChanged, which reads the list box itself.
            StatusAlertsListBox_SelectionChanged();
        }
        #region DashboardUiComponentHelpers

        /// <summary>
        /// Flips the visibility of alert-grid column 11. The on/off state lives in the BaseValue of
        /// the BoolToVisibilityConverter stored as that column's Header, so the header must be of
        /// that type or the cast throws.
        /// </summary>
        private void OnRowFilterToggleOn (Object sender, Object E)
        {
            BoolToVisibilityConverter           Converter;

            // The column is found by position, so reordering DashboardAlertDataGrid's columns
            // changes which column this toggles.
            Converter = (BoolToVisibilityConverter) DashboardAlertDataGrid.Columns[11].Header;
            Converter.BaseValue = !Converter.BaseValue;
            DashboardAlertDataGrid.Columns[11].Header = Converter;

            // Visibility follows the flipped flag: true shows the column and false hides it. Two
            // calls in a row therefore restore the starting state.
            if ((Boolean) Converter.BaseValue)
            {
                DashboardAlertDataGrid.Columns[11].Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                DashboardAlertDataGrid.Columns[11].Visibility = System.Windows.Visibility.Hidden;
            }
        }

        /// <summary>
        /// Does the same flag flip for column 8 of DashboardHistoryDataGrid, again keeping the
        /// state in that column's Header converter.
        /// </summary>
        private void OnRowFilterToggleOff (Object sender, Object E)
        {
            BoolToVisibilityConverter           Converter;

            Converter = (BoolToVisibilityConverter) DashboardHistoryDataGrid.Columns[8].Header;
            Converter.BaseValue = !Converter.BaseValue;
            DashboardHistoryDataGrid.Columns[8].Header = Converter;

            if ((Boolean) Converter.BaseValue)
            {
                DashboardHistoryDataGrid.Columns[8].Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                DashboardHistoryDataGrid.Columns[8].Visibility = System.Windows.Visibility.Hidden;
            }
        }
        #endregion

        #region DashboardDropDownOptions

        /// <summary>
        /// Prepares the system-alert context menu each time it opens. It places the menu at the
        /// mouse position relative to the window and enables the entries based on the grid's
        /// current selection.
        /// </summary>
        private void DashboardSystemAlertsOnContextOpened (Object sender, RoutedEventArgs RoutedEventArgs)
        {
            TALTENIA_CommonUtilities.Device          Device;
            DataGrid                            Source;

            // Only the alert grid's own menu name is listed, and any other name falls back to the
            // same grid, so Source is always DashboardAlertDataGrid here.
            switch (((Control) sender).Name)
            {
                case "SystemAlertsGridContextMenu":
                {
                    Source = DashboardAlertDataGrid;
                    break;
                }

                default:
                {
                    //
                    // Should never be the case, but we do have to do something.
                    //
                    Source = DashboardAlertDataGrid;
                    break;
                }
            }

            ((ContextMenu) sender).HorizontalOffset = Mouse.GetPosition (this).X;
            ((ContextMenu) sender).VerticalOffset = Mouse.GetPosition (this).Y;

            // The box and tool jumps need a selected row, so both start disabled when nothing is
            // selected.
            SystemAlertsBoxTabContext.IsEnabled = Source.SelectedItem != null;
            SystemAlertsToolTabContext.IsEnabled = Source.SelectedItem != null;

            if (Source.SelectedItem != null)
            {
                try
                {
                    // If the selected item is not a Device, the cast throws and the catch below
                    // leaves Device as null.
                    Device = (TALTENIA_CommonUtilities.Device) Source.SelectedItem;
                }
                catch
                {
                    //
                    // Do something better here, maybe. We probably just shouldn't have created
                    // a context menu offered in this case.
                    //
                    Device = null;
                }

                // With a selection, the tool and alias jumps are enabled whatever the device type.
                SystemAlertsToolTabContext.IsEnabled = true;
                SystemAlertsInventoryAliasTabContext.IsEnabled = true;

                // The forensics entry is configured only for users at Administrator level or
                // above. For lower levels its enabled state and header keep whatever they already
                // were.
                if (CurrentInfo.AccessLevel >= AccessLevels.Administrator)
                {
                    // Forensics can be turned on only for devices whose Type is
                    // DeviceProperties.Profiler.
                    SystemAlertsForensicsOnContext.IsEnabled = Device.Type == DeviceProperties.Profiler;
                    // The header offers the "on" text while the ForensicsEnabled bit is clear in
                    // DeviceOptions and the "off" text once that bit is set.
                    SystemAlertsForensicsOnContext.Header = ((DeviceOptions & DeviceToEdit.ForensicsEnabled) == 0) ? MessageStrings.ToolPageTabContextForensicOn : MessageStrings.ToolPageTabContextForensicOff;
                }
            }
        }

        /// <summary>
        /// Double-click handler shared by the alert grid and ToolsPageDataGrid. The layout wires
        /// both to it, and the sender's Name decides which grid is read.
        /// </summary>
        private void InventoryOnGridDoubleClick (Object sender, System.Windows.Input.MouseButtonEventArgs E)
        {
            DataGridRow                         Row;
            DataGrid                            Source;
            UInt64                              BoxId;

            // The case strings must match the x:Name values of the two grids. Any other name falls
            // back to the alert grid.
            switch (((Control) sender).Name)
            {
                case "DashboardAlertDataGrid":
                {
                    Source = DashboardAlertDataGrid;
                    break;
                }

                case "ToolsPageDataGrid":
                {
                    Source = ToolsPageDataGrid;
                    break;
                }

                default:
                {
                    //
                    // Should never be the case, but we do have to do something.
                    //
                    Source = DashboardAlertDataGrid;

                    break;
                }
            }

            if (Source.SelectedItem != null)
            {
                // ContainerFromItem returns null when the row has no generated container, for
                // example when it is scrolled out of a virtualised grid. In that case the
                // double-click does nothing.
                Row = (DataGridRow) Source.ItemContainerGenerator.ContainerFromItem (((TALTENIA_CommonUtilities.Device) Source.SelectedItem));

                if (Row != null)
                {
                    // The first selected item supplies the id. The grid can hold several selected
                    // rows, but only this one is used.
                    BoxId = ((TALTENIA_CommonUtilities.Device) Source.SelectedItems[0]).Id;

                    ((Action) (() =>
                    {
                        // The type comes from GetDeviceById rather than the row object, so it
                        // reflects the device registry for that id.
                        switch (GetDeviceById (BoxId).Type)
                        {
                            case DeviceProperties.Electronic:
                            {
                                //
                                // There are not currently any options for Nest type boxes, so don't bother switching.
                                //
                                break;
                            }

                            default:
                            {
                                // Non-Electronic devices jump to the parent location whose Name
                                // equals the text ListParser parsed from column 1's clipboard
                                // binding. First needs at least one match.
                                ParentLocationsListBox.SelectedItem = ParentLocationsListBox.Items.Cast<Location>().Where (Current => Current.Name == ((ListParser) Source.Columns[1].ClipboardContentBinding).ParsedText).First();
                                MainWindowTabControl.SelectedIndex = (Int32) TabIndexes.Locations;
                                break;
                            }
                        }
                    })) ();

                    // Focus goes back to the clicked row after the jump has been set up.
                    Row.Focus();
                }
            }
        }

        /// <summary>
        /// Context-menu jump from a selected device to the Boxes tab. It is shared by the alert
        /// menu and the tools grid menu and tells them apart by the menu item's Name.
        /// </summary>
        private void InventoryOnGoToDeviceClick (Object sender, RoutedEventArgs RoutedEventArgs)
        {
            DataGrid                            Source;
            TALTENIA_CommonUtilities.Device          Device;

            switch (((Control) sender).Name)
            {
                case "SystemAlertsBoxTabContext":
                {
                    Source = DashboardAlertDataGrid;
                    break;
                }

                case "ToolsBoxTabContext":
                {
                    Source = ToolsPageDataGrid;
                    break;
                }

                default:
                {
                    //
                    // Technically could be one of the other two major data grids, but the fact that
                    // the inventory grid used different pane, should make this impossible, since one
                    // or the other fields would always be visible here in practical terms.
                    //
                    Source = DashboardAlertDataGrid;
                    break;
                }
            }

            // The cast runs before the null check, and a null SelectedItem simply casts to null.
            Device = (TALTENIA_CommonUtilities.Device) Source.SelectedItem;

            // Both conditions guard the Device.Id read below, so nothing happens without a current
            // row.
            if (Source.SelectedItem != null && Source.SelectedIndex != -1)
            {
                // The source selection is cleared before the jump, so the grid no longer shows a
                // selected row when the user returns.
                Source.SelectedIndex = -1;

                // The device is loaded into the edit pane before the tab changes, so the Boxes tab
                // opens already showing it.
                SelectDeviceById (Device.Id);
                MainWindowTabControl.SelectedIndex = (Int32) TabIndexes.Boxes;
            }
        }

        /// <summary>
        /// Opens the Tools tab filtered to the alert's status, part number and device. All values
        /// come from the selected alert row and its columns 0 and 3.
        /// </summary>
        private void DashboardOnSystemAlertsGoToToolTabClick (Object sender, RoutedEventArgs RoutedEventArgs)
        {
            ItemStatus                          ToolStatus;
            TALTENIA_CommonUtilities.Device          Device;

            // The ItemStatus is used only to carry the converted status between the two string
            // conversions below.
            ToolStatus = new ItemStatus();
            Device = (TALTENIA_CommonUtilities.Device) DashboardAlertDataGrid.SelectedItem;

            if (Device != null)
            {
                MainWindowTabControl.SelectedIndex = (Int32) TabIndexes.Tools;

                // Column 0's text is converted to an alert value and back, so the filter box
                // receives the exact text that AlertToString produces for that status.
                ToolStatus.Status = LogAlertStrings.StringToAlert (((ListParser) DashboardAlertDataGrid.Columns[0].ClipboardContentBinding).ParsedText);
                ToolsTabStatusFilterBox.Text = LogAlertStrings.AlertToString (ToolStatus.Status);
                // The part number is wrapped as ^text$, anchoring it at both ends so that only
                // that exact part number qualifies. For example, A-12 becomes ^A-12$.
                ToolsTabPartNumberFilterBox.Text = "^" + ((ListParser) DashboardAlertDataGrid.Columns[3].ClipboardContentBinding).ParsedText + "$";

                ToolsTabBoxNameFilterBox.Text = "^" + Device.OriginalName + "$";
                // The id filter is the plain decimal id and, unlike the name, is not anchored.
                ToolsTabBoxIdFilterBox.Text = Device.Id.ToString ("D");
            }
        }

        /// <summary>
        /// Same source-grid choice and selection clearing as the box jump, but it lands on the
        /// Inventory tab after loading the device.
        /// </summary>
        private void InventoryOnGoToAliasClick (Object sender, RoutedEventArgs RoutedEventArgs)
        {
            DataGrid                            Source;
            TALTENIA_CommonUtilities.Device          Device;

            switch (((Control) sender).Name)
            {
                case "SystemAlertsInventoryAliasTabContext":
                {
                    Source = DashboardAlertDataGrid;
                    break;
                }

                case "InventoryInventoryAliasTabContext":
                {
                    Source = ToolsPageDataGrid;
                    break;
                }

                default:
                {
                    //
                    // Technically could be one of the other two major data grids, but the fact that
                    // the inventory grid used different pane, should make this impossible, since one
                    // or the other fields would always be visible here in practical terms.
                    //
                    Source = DashboardAlertDataGrid;
                    break;
                }
            }

            Device = (TALTENIA_CommonUtilities.Device) Source.SelectedItem;

            if (Source.SelectedItem != null && Source.SelectedIndex != -1)
            {
                Source.SelectedIndex = -1;

                SelectDeviceById (Device.Id);
                // The device is selected first, so the Inventory tab opens with this device as the
                // current edit.
                MainWindowTabControl.SelectedIndex = (Int32) TabIndexes.Inventory;
            }
        }

        /// <summary>
        /// Switches the selected alert's device into forensic mode. Both switch branches end with
        /// DashboardAlertDataGrid as the source.
        /// </summary>
        private void InventoryOnForensicModeOnClick (Object sender, RoutedEventArgs RoutedEventArgs)
        {
            UInt64                              BoxId;
            DataGrid                            Source;

            switch (((Control) sender).Name)
            {
                case "SystemAlertsForensicsOnContext":
                {
                    Source = DashboardAlertDataGrid;
                    break;
                }

                default:
                {
                    //
                    // Should never be the case, but we do have to do something. Also
                    // note that the alert grid doesn't have the concept of "can be
                    // pressed" functionality that the others have. Let the user know
                    // they should have stopped in advance if they didn't stop.
                    //
                    Source = DashboardAlertDataGrid;
                    break;
                }
            }

            if (Source.SelectedItem != null && Source.SelectedIndex != -1)
            {
                // The id comes from the first selected row, and its stored options are looked up
                // by id before the call.
                BoxId = ((TALTENIA_CommonUtilities.Device) Source.SelectedItems[0]).Id;
                GoForensic (BoxId, GetDeviceOptionsById (BoxId));
            }
        }
        #endregion
    }
}
