/*
 * Handles the locations page: parent and child locations sit in two list boxes of UInt64 ids, each
 * with its own filter box and debounce timer, and on activation each list is filtered at once when
 * its box shows the hint text. One selection handler serves both lists and keeps a selection in
 * only one of them, clearing the other and loading the chosen location into the edit pane.
 * LocationNewParentClearing stops the "selection required" message while a new parent is being
 * started. Deactivate, save and clear go through AdminCallBacks and CurrentConfigBeingEdited as on
 * the other pages.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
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
    public partial class MainWindow
    {
        /// <summary>
        /// Set to true only while LocationOnNewParentClick clears the parent selection. The
        /// selection handler then skips the message it would otherwise show for an empty selection.
        /// </summary>
        private Boolean LocationNewParentClearing;

        /// <summary>
        /// Rebinds both lists and refilters each one, at once for hint text and through its own
        /// timer otherwise.
        /// </summary>
        private void LocationOnActivate()
        {
            UpdateActiveLocationButtons();
            ParentLocationsListBox.ItemsSource = ParentLocationListSublist;
            ChildLocationsListBox.ItemsSource = ChildLocationListSublist;

            // Parent and child filters are handled independently, so one can run at once while the
            // other waits for its timer.
            if (ParentLocationFilterBox.Text == hintText)
            {
                ParentLocationFilterList();
            }
            else
            {
                ParentLocationFilterTimer.Stop();
                ParentLocationFilterTimer.Start();
            }

            if (ChildLocationFilterBox.Text == hintText)
            {
                ChildLocationFilterList();
            }
            else
            {
                ChildLocationFilterTimer.Stop();
                ChildLocationFilterTimer.Start();
            }
        }

        private void LocationOnParentFilterBoxTextChanged (Object sender, TextChangedEventArgs Args)
        {
            // Restarting the interval defers the parent filter until the typing pauses.
            ParentLocationFilterTimer.Stop();
            ParentLocationFilterTimer.Start();
        }

        private void LocationOnParentFilterTimerTick (Object sender, EventArgs E)
        {
            // The timer stops before filtering, giving one pass per restart. The history jump also
            // calls this handler directly to filter at once.
            ParentLocationFilterTimer.Stop();
            ParentLocationFilterList();
        }

        private void LocationOnChildFilterBoxTextChanged (Object sender, TextChangedEventArgs Args)
        {
            ChildLocationFilterTimer.Stop();
            ChildLocationFilterTimer.Start();
        }

        private void LocationOnChildFilterTimerTick (Object sender, EventArgs E)
        {
            ChildLocationFilterTimer.Stop();
            ChildLocationFilterList();
        }

        /// <summary>
        /// Public entry that restarts both location timers, so both lists are refiltered once after
        /// the interval.
        /// </summary>
        public void SetLocationFilter()
        {
            ParentLocationFilterTimer.Stop();
            ParentLocationFilterTimer.Start();

            ChildLocationFilterTimer.Stop();
            ChildLocationFilterTimer.Start();
        }

        /// <summary>
        /// Recomputes FilteredParentLocations. Hint text or an empty box give the plain list
        /// subset, and other text gives a deferred, case-insensitive name-prefix query over
        /// AllParentLocations.
        /// </summary>
        private void ParentLocationFilterList()
        {
            if (ParentLocationFilterBox.Text != hintText)
            {
                // An empty box is treated like no filter.
                if (ParentLocationFilterBox.Text.Length == 0)
                {
                    FilteredParentLocations = GetListSubset (ParentLocationsListBox, ParentLocationListSublist);
                }
                else
                {
                    String[] SearchFilter = ParentLocationFilterBox.Text.Split (new Char[] {';'});

                    // For example, "wh;st" keeps parents whose names start with either part. A
                    // trailing semicolon matches every parent.
                    FilteredParentLocations = from Current in AllParentLocations
                                              where SearchFilter.Any (Filter => Current.Name.StartsWith (Filter, true, null))
                                              select Current;

                    // The parent list binding is restored if it was cleared.
                    if (ParentLocationsListBox.ItemsSource == null)
                    {
                        ParentLocationsListBox.ItemsSource = ParentLocationListSublist;
                    }
                }
            }
            else
            {
                FilteredParentLocations = GetListSubset (ParentLocationsListBox, ParentLocationListSublist);
            }
        }

        /// <summary>
        /// The child filter, with the same rules applied to AllChildLocations and
        /// ChildLocationListSublist.
        /// </summary>
        private void ChildLocationFilterList()
        {
            if (ChildLocationFilterBox.Text != hintText)
            {
                if (ChildLocationFilterBox.Text.Length == 0)
                {
                    FilteredChildLocations = GetListSubset (ChildLocationsListBox, ChildLocationListSublist);
                }
                else
                {
                    String[] SearchFilter = ChildLocationFilterBox.Text.Split (new Char[] {';'});

                    // The prefix match ignores case and uses the current culture. It runs when
                    // FilteredChildLocations is enumerated.
                    FilteredChildLocations = from Current in AllChildLocations
                                             where SearchFilter.Any (Filter => Current.Name.StartsWith (Filter, true, null))
                                             select Current;
                    
                    if (ChildLocationsListBox.ItemsSource == null)
                    {
                        ChildLocationsListBox.ItemsSource = ChildLocationListSublist;
                    }
                }
            }
            else
            {
                FilteredChildLocations = GetListSubset (ChildLocationsListBox, ChildLocationListSublist);
            }
        }

        /// <summary>
        /// Shared by both list boxes. It keeps at most one of them selected and loads whichever
        /// location was chosen.
        /// </summary>
        private void LocationOnListboxesSelectionChanged (Object sender, SelectionChangedEventArgs RoutedEventArgs)
        {
            UInt64                              LocationId;

            // Both lists being empty normally means the user must pick something, unless the
            // new-parent flow is clearing the selection on purpose.
            if (ParentLocationsListBox.SelectedItem == null && ChildLocationsListBox.SelectedItem == null && !LocationNewParentClearing)
            {
                ShowMessageBox (MessageStrings.ListSelectionRequiredMessage, MessageStrings.EditRecordTitle, MessageBoxButton.OK, MessageBoxImage.Information);
            }
            else if (ParentLocationsListBox.SelectedItem != null &&
                     (ChildLocationsListBox.SelectedItem == null || RoutedEventArgs.OriginalSource != ChildLocationsListBox))
            {
                // Reached when a parent is selected and either no child is selected or this event
                // did not come from the child list. The parent therefore wins unless the child
                // list raised the event.
                LocationId = (UInt64) ParentLocationsListBox.SelectedItem;

                if (ChildLocationsListBox.SelectedItem != null)
                {
                    // Clearing the child raises SelectionChanged again. With the child now null
                    // and the parent still set, that nested call takes this same branch.
                    ChildLocationsListBox.SelectedItem = null;
                }

                UpdateActiveLocationButtons();
                // The buttons are refreshed before the location is loaded into the edit pane.
                PopulateInfoForLocation (LocationId);
            }
            else if (ChildLocationsListBox.SelectedItem != null)
            {
                // Reached when the child list raised the event with a child selected.
                LocationId = (UInt64) ChildLocationsListBox.SelectedItem;

                if (ParentLocationsListBox.SelectedItem != null)
                {
                    // Clearing the parent re-enters this handler. With the parent now null, the
                    // nested call takes the child branch again.
                    ParentLocationsListBox.SelectedItem = null;
                }

                UpdateActiveLocationButtons();
                PopulateInfoForLocation (LocationId);
            }
        }

        /// <summary>
        /// Shared by the parent and child deactivate buttons. Each list that has a selection gets
        /// its own confirmation and request, whichever button was pressed.
        /// </summary>
        private void LocationOnDeactivateClick (Object sender, RoutedEventArgs RoutedEventArgs)
        {
            if (ParentLocationsListBox.SelectedItem != null)
            {
                // Deferred Cast: the parent ids are read when the request enumerates them.
                IEnumerable<UInt64> SelectedParentIds = ParentLocationsListBox.SelectedItems.Cast<UInt64>();

                if (ShowMessageBox (MessageStrings.DeactivateLocationMessage, MessageStrings.DeactivateLocationTitle, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    // Here the request is sent before LockLocationEdit, the reverse of the box and
                    // group pages.
                    ExpectedAdminEvents++;
                    AdminCallBacks.LocationModified_DeactivateLocations (SelectedParentIds, AdminCallBacks.LocationModified,
                                                                         AdminSessionId, AdminSessionToken);
                    // Location editing is locked only after a confirmed request.
                    LockLocationEdit();
                }
            }

            // The child list is checked separately. When both lists have a selection, the user is
            // asked twice.
            if (ChildLocationsListBox.SelectedItem != null)
            {
                IEnumerable<UInt64> SelectedChildIds = ChildLocationsListBox.SelectedItems.Cast<UInt64>();

                if (ShowMessageBox (MessageStrings.DeactivateLocationMessage, MessageStrings.DeactivateLocationTitle, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    ExpectedAdminEvents++;
                    AdminCallBacks.LocationModified_DeactivateLocations (SelectedChildIds, AdminCallBacks.LocationModified,
                                                                         AdminSessionId, AdminSessionToken);
                    LockLocationEdit();
                }
            }
        }

        /// <summary>
        /// Starts an unsaved new parent location by clearing the parent selection and putting a
        /// blank Location into the edit config.
        /// </summary>
        private void LocationOnNewParentClick (Object sender, RoutedEventArgs RoutedEventArgs)
        {
            Location                            NewLocation;

            // The flag is raised only around this clear, so the empty-selection message is
            // suppressed just for the SelectionChanged that this assignment fires.
            LocationNewParentClearing = true;
            ParentLocationsListBox.SelectedItem = null;
            LocationNewParentClearing = false;

            // The new location has an empty name and is not a child.
            NewLocation = new Location();

            NewLocation.Name = String.Empty;
            // Zone and parent ids start at 0.
            NewLocation.ZoneId = (UInt64) 0u;
            NewLocation.IsChild = false;
            NewLocation.ParentId = (UInt64) 0u;

            // Edit mode EditNewParent marks the edited location as a new parent.
            CurrentConfigBeingEdited.EditedLocation = NewLocation;
            CurrentConfigBeingEdited.LocationEditMode = LocationEditMode.EditNewParent;
        }

        private void LocationOnZoneChanged (Object sender, SelectionChangedEventArgs RoutedEventArgs)
        {
            UpdateLocationZoneButtons();
        }

        private void LocationOnZoneClearClick (Object sender, RoutedEventArgs RoutedEventArgs)
        {
            LocationZoneCombobox.SelectedItem = PleaseSelectString;
        }

        #region LocationConfigurationDynamicUiComponentHelpers

        /// <summary>
        /// Rebinds the current inner tab's page to its shared sublist. The index is cast to
        /// GroupTabs, so this tab control's order must follow that enum.
        /// </summary>
        private void LocationOnTabControlSelectionChanged (Object sender, SelectionChangedEventArgs SelectionArgs)
        {
            LocationsTabControl.SelectedIndex = (Int32) LocationsTabControl.SelectedIndex;

            switch ((GroupTabs) LocationsTabControl.SelectedIndex)
            {
                case GroupTabs.Employees:
                    ActiveEmployeesPage.ItemsSource = EmployeeListSublist;
                    break;

                case GroupTabs.Boxes:
                    ActiveDevicesPage.ItemsSource = DeviceListSublist;
                    break;
            }
        }

        #endregion

        #region CommandButtonHelpers

        /// <summary>
        /// Saves, then makes a fresh ConfigForEditing from CurrentInfo the baseline. Unlike the
        /// other pages, no list item is reselected.
        /// </summary>
        private void LocationOnSaveChangesClick (Object sender, RoutedEventArgs RoutedEventArgs)
        {
            SaveLocationInfoEdits();
            CurrentConfigBeingEdited = new ConfigForEditing (CurrentInfo);
        }

        private void LocationOnClearChangesClick (Object sender, RoutedEventArgs RoutedEventArgs)
        {
            // Reloads the edited location from its unedited copy by id, which discards the
            // changes.
            SelectLocationById (CurrentConfigBeingEdited.LocationToEdit.Id);
        }

        #endregion
    }
}
