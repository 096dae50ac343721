/*
 * Handles the groups page: GroupsListBox holds UInt64 group ids, and GroupFilterTimer debounces a
 * name filter over AllGroups. Unlike the box and employee pages, activation filters at once when
 * the box still shows the hint text. Copy-to-new and deactivate each lock group editing, count one
 * more awaited admin event and send an asynchronous request with GroupModified as the completion
 * callback. Save and clear work through CurrentConfigBeingEdited. The option helpers write
 * straight into CurrentConfigBeingEdited.EditedGroup.Options and flag the options as changed.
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
        /// Rebinds the group list on activation, refreshes the group action buttons, refilters, and
        /// replays the inner tab selection.
        /// </summary>
        private void GroupOnActivate()
        {
            UpdateActiveGroupGroupButtons();
            GroupsListBox.ItemsSource = GroupListSublist;

            // With only hint text there is nothing to wait for, so the list is filtered at once.
            // Typed text goes through the debounce timer instead.
            if (GroupFilterBox.Text == hintText)
            {
                GroupFilterList();
            }
            else
            {
                GroupFilterTimer.Stop();
                GroupFilterTimer.Start();
            }

            // GroupOnTabControlSelectionChanged reads only GroupListTabControl, so null arguments
            // are enough to rebind the current inner tab.
            GroupOnTabControlSelectionChanged (null, null);
        }

        private void GroupOnFilterTextChanged (Object sender, TextChangedEventArgs Args)
        {
            // Restarting the interval delays filtering until the typing pauses.
            GroupFilterTimer.Stop();
            GroupFilterTimer.Start();
        }

        private void GroupOnFilterTimerTick (Object sender, EventArgs E)
        {
            // The timer stops before filtering so that each restart yields one filter pass.
            GroupFilterTimer.Stop();
            GroupFilterList();
        }

        /// <summary>
        /// Recomputes FilteredGroups. Hint text or an empty box use the plain list subset, and
        /// other text gives a deferred, case-insensitive prefix match on group names.
        /// </summary>
        private void GroupFilterList()
        {
            if (GroupFilterBox.Text != hintText)
            {
                if (GroupFilterBox.Text.Length == 0)
                {
                    FilteredGroups = GetListSubset (GroupsListBox, GroupListSublist);
                }
                else
                {
                    // For example, "ops;lab" keeps groups whose names start with either part. A
                    // trailing semicolon matches every group.
                    String[] SearchFilter = GroupFilterBox.Text.Split (new Char[] {';'});

                    FilteredGroups = from Current in AllGroups
                                     where SearchFilter.Any (Filter => Current.Name.StartsWith (Filter, true, null))
                                     select Current;
                    
                    // The list binding is restored if it has been cleared, so the filtered groups
                    // can show.
                    if (GroupsListBox.ItemsSource == null)
                    {
                        GroupsListBox.ItemsSource = GroupListSublist;
                    }
                }
            }
            else
            {
                FilteredGroups = GetListSubset (GroupsListBox, GroupListSublist);
            }
        }

        private void GroupOnListboxSelectionChanged (Object sender, SelectionChangedEventArgs RoutedEventArgs)
        {
            UInt64                              GroupId;

            // A null selection, including one cleared by code, produces the "selection required"
            // message.
            if (GroupsListBox.SelectedItem == null)
            {
                ShowMessageBox (MessageStrings.ListSelectionRequiredMessage, MessageStrings.EditRecordTitle, MessageBoxButton.OK, MessageBoxImage.Information);
            }
            else
            {
                // Items are boxed UInt64 group ids. The buttons are updated before the group's
                // info is loaded.
                GroupId = (UInt64) GroupsListBox.SelectedItem;

                UpdateActiveGroupGroupButtons();
                PopulateInfoForGroup (GroupId);
            }
        }

        private void GroupOnMakeNewCopy (Object sender, RoutedEventArgs RoutedEventArgs)
        {
            // The && short-circuits, so the confirmation prompt appears only when a group is
            // selected.
            if (GroupsListBox.SelectedItem != null &&
                ShowMessageBox (MessageStrings.CopyGroupConfigToNewMessage, MessageStrings.CopyGroupConfigToNewTitle, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                // Locks group editing and counts one awaited event before the asynchronous copy of
                // the selected group's configuration.
                LockGroupEdit();
                ExpectedAdminEvents++;

                // The condition above ensures a group is selected before this cast.
                AdminCallBacks.CopyGroupConfigurationToNew ((UInt64) GroupsListBox.SelectedItem, AdminCallBacks.GroupModified,
                                                                AdminSessionId, AdminSessionToken);
            }
        }

        private void GroupOnDeactivateClick (Object sender, RoutedEventArgs RoutedEventArgs)
        {
            // Deferred Cast: the ids are read when the deactivation request enumerates them.
            IEnumerable<UInt64> SelectedGroupIds = GroupsListBox.SelectedItems.Cast<UInt64>();

            if (ShowMessageBox (MessageStrings.DeactivateGroupMessage, MessageStrings.DeactivateGroupMessageTitle, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                LockGroupEdit();
                ExpectedAdminEvents++;

                // GroupModified is the completion callback, the same one used by copy-to-new.
                AdminCallBacks.GroupModified_DeactivateGroups (SelectedGroupIds, AdminCallBacks.GroupModified,
                                                               AdminSessionId, AdminSessionToken);
            }
        }

        private void GroupOnZoneChanged (Object sender, SelectionChangedEventArgs RoutedEventArgs)
        {
            UpdateGroupZoneButtons();
        }

        private void GroupOnZoneClearClick (Object sender, RoutedEventArgs RoutedEventArgs)
        {
            // Choosing the placeholder fires GroupOnZoneChanged, which refreshes the zone buttons.
            GroupZoneCombobox.SelectedItem = PleaseSelectString;
        }

        #region GroupConfigurationDynamicUiComponentHelpers

        private void GroupOnTabControlSelectionChanged (Object sender, SelectionChangedEventArgs SelectionArgs)
        {
            GroupListTabControl.SelectedIndex = (Int32) GroupListTabControl.SelectedIndex;

            // Casts the inner tab index to GroupTabs and points that tab's grid at the matching
            // shared sublist. Tabs without a case keep their current DataContext.
            switch ((GroupTabs) GroupListTabControl.SelectedIndex)
            {
                case GroupTabs.Employees:
                    GroupsPageEmployeesGrid.DataContext = EmployeeListSublist;
                    break;

                case GroupTabs.Boxes:
                    GroupsPageBoxesGrid.DataContext = DeviceListSublist;
                    break;

                case GroupTabs.Locations:
                    GroupsPageLocationsGrid.DataContext = LocationListSublist;
                    break;
            }
        }

        #endregion

        #region CommandButtonHelpers
        private void GroupOnSaveChangesClick (Object sender, RoutedEventArgs RoutedEventArgs)
        {
            // Info is saved before options. A fresh ConfigForEditing built from CurrentInfo
            // becomes the baseline, and the group is reselected by id.
            SaveGroupInfoEdits();
            SaveGroupOptionEdits();
            CurrentConfigBeingEdited = new ConfigForEditing(CurrentInfo);
            GroupsListBox.SelectedItem = CurrentConfigBeingEdited.EditedGroup.Id;
        }

        private void GroupOnClearChangesClick (Object sender, RoutedEventArgs RoutedEventArgs)
        {
            // Reloads the group from its unedited copy, which drops the edits, and reselects it.
            SelectGroupById (CurrentConfigBeingEdited.GroupToEdit.Id);
            GroupsListBox.SelectedItem = CurrentConfigBeingEdited.GroupToEdit.Id;
        }

        #endregion

        #region GroupConfigurationDynamicUiComponentHelpers

        private void GroupOnEnableOptionsClick (Object sender, RoutedEventArgs RoutedEventArgs)
        {
            // The option controls' enable state is updated first. The check box value is then
            // copied into the edited group's Options.Enabled and the change is flagged.
            UpdateGroupOptionsEnable();
            CurrentConfigBeingEdited.EditedGroup.Options.Enabled = (Boolean) GroupEnabledOptionsCheckBox.IsChecked;
            SetOptionsConfigurationChanged();
        }

        private void GroupOnForceMemberInheritClick (Object sender, RoutedEventArgs RoutedEventArgs)
        {
            // Forcing member inheritance is delegated to DoForceMemberInherit, which is called on
            // every click.
            DoForceMemberInherit();
        }

        private void GroupOnLocalFileServerSelectionChanged (Object sender, SelectionChangedEventArgs RoutedEventArgs)
        {
            // A null selection, for example while the combo's items are replaced, changes nothing.
            if (GroupLocalFileServerCombobox.SelectedItem != null)
            {
                // Only the chosen server's Id is stored in the edited options, and the options are
                // then flagged as changed.
                CurrentConfigBeingEdited.EditedGroup.Options.LocalFileServerId = ((LocalFileServerListItem) GroupLocalFileServerCombobox.SelectedItem).Id;
                SetOptionsConfigurationChanged();
            }
        }

        #endregion
    }
}
