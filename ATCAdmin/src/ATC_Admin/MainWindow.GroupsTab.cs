/*
 * Drives the Groups tab of the admin main window, where the user creates, copies, edits,
 * deactivates and saves groups. Edits go into SelectedGroupEditCopy, a separate copy of
 * SelectedGroup, so they can be saved or thrown away. Event handlers call GroupAreEditsResolved
 * before navigating; it asks the user to save, discard or cancel.
 * GroupUpdateDisplayForSelectionChanged then swaps in the new group and tells the mediator. Saving
 * validates, checks for duplicate names and lost tools, then calls GroupSendUpdateToService, which
 * builds the service object from the edit copy plus per-item membership flags on the mediator's
 * collections. The flags AddingNewGroup, SelectedGroupRelationshipsEdited,
 * mGroupPreviousNavigationWasCancelled and mGroupIgnoreSelectionChanged coordinate re-entrant
 * selection events.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using DranoRio.DisplayClasses;
using AlriTra.Common;
using DranoRio;
using AtcDataContracts;
using Common.Resources;

namespace ATC_Admin
{
    public partial class MainWindow
    {
        /// <summary>
        /// Filter for the notifications view: shows notifications whose device group or employee
        /// group is the selected group, plus those with neither a device nor a device group. While
        /// no group is selected it hides everything.
        /// </summary>
        private bool GroupTabNotificationsFilter(object item)
        {
            var note = item as NotificationDisplay;
            if (null == note)
                return false;

            if (null == SelectedGroup)
                return false;

            if (note.AssociatedDeviceGroup == SelectedGroup)
                return true;
            if (note.AssociatedEmployeeGroup == SelectedGroup)
                return true;
            //If notification is not associated with a group show it as well.
            if ((null == note.AssociatedDevice) && (null == note.AssociatedDeviceGroup))
                return true;

            return false;
        }

        /// <summary>
        /// Raises the property change so bindings pick up the view that GroupOnPageSelected assigns
        /// on the first visit.
        /// </summary>
        public ICollectionView GroupZonesView
        { 
            get { return mGroupZonesView; }
            set { mGroupZonesView = value; OnPropertyChanged("GroupZonesView"); }
        }

        #region traffic control

        /// <summary>
        /// The save result is not used here; GroupSaveChanges shows its own messages when it fails.
        /// </summary>
        private void GroupOnSaveChangesClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            GroupSaveChanges();
        }

        private void GroupOnClearChangesClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            GroupClearChanges();
        }

        /// <summary>
        /// Does nothing while a new group is already being added, or when the user cancels or fails
        /// to resolve pending edits. The id -1 marks a group not yet stored;
        /// GroupSendUpdateToService replaces it with the id the service returns. The defaults use
        /// the minimum timeouts, English and no local file server, and take the zone of the current
        /// employee.
        /// </summary>
        private void GroupOnNewClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            if (AddingNewGroup || !GroupAreEditsResolved()) return;
            GroupNew(new GroupDisplay(
                    -1,
                    false,
                    String.Empty,
                    new DeviceConfigDisplay(
                        AudioAlertLevel.Off,
                        ImageStorageOptions.StoreAll,
                        TimeoutConsts.MinInactivityTimeoutSeconds,
                        true,
                        TimeoutConsts.MinDrawerOpenTimeoutSeconds,
                        DrawerOpenTimeoutBehavior.AutoLock,
                        BoxAuditConfirmOptions.None,
                        false,
                        false,
                        75,
                        Languages.English,
                        (LocalFileServerDisplay)null,
                        false,
                        false,
                        false,
                        false
                        ),
                    mMediator.EmployeeCurrent,
                    false,
                    EmployeeCurrent.EmployeeCurrent.Zone
                    ));
        }

        /// <summary>
        /// If a list item was selected, clearing it raises the list's selection-changed handler,
        /// which finds nothing added and resets the display to no group. Only after that is the new
        /// group shown and add mode switched on.
        /// </summary>
        private void GroupNew(GroupDisplay newGroup)
        {
            GroupsListBox.SelectedItem = null;
            if (null != newGroup)
            {
                mMediator.UpdateGroupForCurrentEmployee(newGroup);
            }
            GroupUpdateDisplayForSelectionChanged(newGroup);
            // GroupUpdateDisplayForSelectionChanged does not touch AddingNewGroup, so it is set
            // afterwards. Marking the copy changed makes leaving the untouched new group prompt
            // for a save.
            AddingNewGroup = true;
            SelectedGroupEditCopy.IsChanged = true;
            GroupNameBox.Focus();
        }

        /// <summary>
        /// Needs a list selection, a Yes to the deactivate prompt, and confirmation when devices
        /// inherit config from this group. The save that follows writes the whole edit copy, so any
        /// other pending edits are saved along with the deactivation.
        /// </summary>
        private void GroupOnDeactivateClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            if ((null != GroupsListBox.SelectedItem) && 
                (MessageBox.Show(
                    GUIStrings.DeactivateGroupPrompt,
                    GUIStrings.Warning,
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Question)
                 == MessageBoxResult.Yes))
            {
                if (GroupAskUserToConfirmInheritanceChanges())
                {
                    SelectedGroupEditCopy.Deactivated = true;
                    GroupSaveChanges();
                }
            }
        }

        /// <summary>
        /// Guards against re-entry. When edits stay unresolved, the handler sets the cancel flag
        /// and puts the old selection back, which raises this handler again; that second call sees
        /// the flag, clears it and returns without prompting. Example: group A has unsaved changes,
        /// the user clicks B and chooses Cancel, so A is reselected and the echo event is consumed.
        /// </summary>
        private void GroupOnListboxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (mGroupPreviousNavigationWasCancelled)
                {
                    mGroupPreviousNavigationWasCancelled = false;
                    return;
                }

                if (!GroupAreEditsResolved())
                {
                    mGroupPreviousNavigationWasCancelled = true;
                    var lb = e.Source as ListBox;
                    //If in the "Add New" state, reset the list to have nothing selected since the result of the question was "No" to leaving Add View.  
                    if (AddingNewGroup)
                    {
                        lb.SelectedItem = null;
                        return; 
                    }

                    // The first removed item is the group that was shown before the click; with
                    // none, the list is left empty.
                    if ((null != e.RemovedItems) && (e.RemovedItems.Count > 0))
                    {
                        lb.SelectedItem = e.RemovedItems[0];
                    }
                    else
                    {
                        lb.SelectedItem = null;
                    }
                    return;
                }

                // Passes on only the first added item; with nothing added the display resets to no
                // group.
                GroupDisplay newSelection = null;
                if ((null != e) && (null != e.AddedItems) && (e.AddedItems.Count > 0))
                    newSelection = (GroupDisplay)e.AddedItems[0];

                GroupUpdateDisplayForSelectionChanged(newSelection);
            }
            catch (Exception ex)
            {
                // Any exception during navigation is logged and reported, not passed on.
                Log.Write(Log.Type.Crash, "Failed: {0}", ex);
                MessageBox.Show(GUIStrings.UnhandledError);
            }
        }

        /// <summary>
        /// Marks selection changes that come from an inner tab control as handled, so the routed
        /// event does not bubble on to ancestor handlers.
        /// </summary>
        private void GroupOnTabControlSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.Source is TabControl)
                e.Handled = true;
        }

        /// <summary>
        /// The list filter is re-evaluated only while the Groups page is the selected tab.
        /// </summary>
        private void GroupOnFilterTextChanged(object sender, TextChangedEventArgs e)
        {
            if (GroupsPage.IsSelected)
                GroupsListView.Refresh();
        }

        /// <summary>
        /// Relationship edits are tracked apart from the edit copy's IsChanged;
        /// GroupAreEditsResolved and the save path both read this flag.
        /// </summary>
        private void GroupOnLocationPermissionsEdit(object sender, EventArgs e)
        {
            SelectedGroupRelationshipsEdited = true;
        }

        private void GroupOnDeviceRelationshipEdit(object sender, EventArgs e)
        {
            SelectedGroupRelationshipsEdited = true;
        }

        /// <summary>
        /// Ignored while mGroupIgnoreSelectionChanged is set, so combo boxes rebinding during a
        /// group switch are not counted as edits. The employee is found through the grid row
        /// holding the combo box. Only a profile that really differs marks relationships as edited.
        /// </summary>
        private void GroupOnEmployeeProfileRelationshipEdit(object sender, SelectionChangedEventArgs e)
        {
            if (!mGroupIgnoreSelectionChanged)
            {
                if (e.AddedItems.Count > 0)
                {
                    ComboBox box = (ComboBox)sender;
                    DataGridRow row = (DataGridRow)GroupsPageEmployeesGrid.ContainerFromElement(box);
                    if (null != row)
                    {
                        int index = row.GetIndex();
                        var employee = (EmployeeDisplay)GroupsPageEmployeesGrid.Items[index];
                        if (employee.SelectedGroupProfile != ((ProfileDisplay)e.AddedItems[0]))
                        {
                            SelectedGroupRelationshipsEdited = true;
                            employee.SelectedGroupProfile = ((ProfileDisplay)e.AddedItems[0]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The source group is read from the list box that the context menu is placed on. Copying
        /// is blocked in add mode and when pending edits stay unresolved.
        /// </summary>
        private void GroupOnMakeNewCopy(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            var selection = (GroupDisplay)((ListBox)((ContextMenu)((MenuItem)sender).Parent).PlacementTarget).SelectedItem;
            if (AddingNewGroup || !GroupAreEditsResolved()) return;

            if (null != selection)
            {
                // Builds a unique name from the source name, a hyphen and the copy label, then
                // appends 1, 2 and so on. Example: if the base name and the base plus "1" both
                // belong to active groups, the counter stops at 2. Only active groups count, so a
                // name can match a deactivated group; GroupSaveChanges offers to reactivate that
                // group.
                string copyName = String.Format("{0}-{1}", selection.Name, GUIStrings.Copy);
                string addition = String.Empty;
                int counter = 0;
                while (mMediator.GroupsInSystemDisplay.Any(g => ((!g.Deactivated) && (g.Name == String.Format("{0}{1}", copyName, addition)))))
                {
                    counter++;
                    addition = counter.ToString();
                    // Gives up after more than 1000 attempts, without creating a group.
                    if (counter > 1000)
                    {
                        Log.Write("Too many copies of this have been made!!! {0}", counter);
                        MessageBox.Show("Too many copies of this have been made!!!");
                        return;
                    }
                }
                copyName += addition;
                // The new group takes Config, ConfigEnabled and Zone from the source. Its id is
                // -1, so saving creates it.
                GroupNew(
                    new GroupDisplay(
                    -1,
                    false,
                    copyName,
                    selection.Config,
                    mMediator.EmployeeCurrent,
                    selection.ConfigEnabled,
                    selection.Zone)
                    );

                // Membership is copied by setting the selected-group flags on the source's
                // assigned devices, locations and employees, and these flags are what the save
                // step reads. Items the current user may not change are skipped and counted, so
                // the user gets one warning.
                bool noPermissions = false;

                //Replicate group membership
                selection.DevicesAssigned.ForEach(d =>
                    {
                        if (d.CanUserChangePermissions)
                        {
                            d.IsMemberOfSelectedGroup = true;
                        }
                        else
                        {
                            noPermissions = true;
                        }
                    });
                selection.LocationsAssigned.ForEach(loc =>
                {
                    if (loc.ViewableToCurrentEmployee)
                    {
                        loc.IsAssignedToSelectedGroup = true;
                    }
                    else
                    {
                        noPermissions = true;
                    }
                });
                selection.EmployeeAccess.ForEach(ea =>
                    {
                        if (ea.Employee.ViewableToCurrentEmployee)
                        {
                            ea.Employee.SelectedGroupProfile = ea.Profile;
                        }
                        else
                        {
                            // Employees the user cannot view get no access. They only trigger the
                            // warning when they had a real profile in the source.
                            ea.Employee.SelectedGroupProfile = DefaultProfile.NoAccessProfile;
                            if (ea.Profile != DefaultProfile.NoAccessProfile)
                            {
                                noPermissions = true;
                            }
                        }
                    });
                if (noPermissions)
                    MessageBox.Show(GUIStrings.GroupMembersNotCopiedBecausePermissions);
            }
        }

        /// <summary>
        /// Pushes the checkbox value to its source by hand. Unchecking takes effect only after the
        /// inheritance prompt; declining re-checks the box and leaves the source alone. Checking is
        /// always pushed.
        /// </summary>
        private void GroupOnEnableOptionsClick(object sender, EventArgs e)
        {
            var cb = sender as CheckBox;
            var bindingExpr = BindingOperations.GetBindingExpression(cb, CheckBox.IsCheckedProperty);
            if (cb.IsChecked == false)
            {
                if (GroupAskUserToConfirmInheritanceChanges())
                    bindingExpr.UpdateSource();
                else
                    cb.IsChecked = true;
            }
            else
                bindingExpr.UpdateSource();
        }

        /// <summary>
        /// Returns true when no device inherits config from the selected group, or when the user
        /// answers Yes; any other answer returns false and is logged.
        /// </summary>
        private bool GroupAskUserToConfirmInheritanceChanges()
        {
            //Ask user to confirm inheritance changes
            if (mMediator.DevicesInSystemDisplay.Any(d => d.InheritedConfigGroup == SelectedGroup))
            {
                if (MessageBox.Show(
                    String.Format("{0}{1}{2}{3}", GUIStrings.InheritanceAffectedWarning, Environment.NewLine, Environment.NewLine, GUIStrings.AreYouSure),
                    String.Empty,
                    MessageBoxButton.YesNo)
                    != MessageBoxResult.Yes)
                {
                    Log.Write("User declined to make inheritance affecting change");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Ignores events with no added or no removed item, such as the first binding when nothing
        /// was selected before. Only a real change of server is written to the edit copy's config.
        /// </summary>
        private void GroupOnLocalFileServerSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count == 0 || e.RemovedItems.Count == 0)
            {
                return;
            }
            var newFileServer = e.AddedItems[0] as LocalFileServerDisplay;
            if (newFileServer == null ||
                SelectedGroupEditCopy == null ||
                SelectedGroupEditCopy.Config == null)
            {
                return;
            }
            if (SelectedGroupEditCopy.Config.LocalFileServer != newFileServer)
            {
                SelectedGroupEditCopy.Config.LocalFileServer = newFileServer;
            }
        }

        /// <summary>
        /// Unlike the file server handler, a first selection with nothing removed still sets the
        /// zone.
        /// </summary>
        private void GroupOnZoneChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count == 0)
            {
                return;
            }
            var newZone = e.AddedItems[0] as ZoneDisplay;
            if (newZone == null ||
                SelectedGroupEditCopy == null)
            {
                return;
            }
            if (SelectedGroupEditCopy.Zone != newZone)
            {
                SelectedGroupEditCopy.Zone = newZone;
            }
        }

        private void GroupOnZoneClearClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            if (null != SelectedGroupEditCopy)
            {
                SelectedGroupEditCopy.Zone = null;
            }
        }

	    /// <summary>
	    /// Asks once; only Yes proceeds, and a closed box does nothing. Saves with
	    /// forceMemberInheritance, which goes to ToWcfNoRelationships. The inheritance warning from
	    /// GroupAskUserToConfirmInheritanceChanges is not shown here.
	    /// </summary>
	    private void GroupOnForceMemberInheritClick(object sender, RoutedEventArgs e)
        {
            var doIt = false;
            if (null != SelectedGroupEditCopy)
            {
                switch (System.Windows.MessageBox.Show(GUIStrings.AreYouSure, "", MessageBoxButton.YesNo))
                {
                    case MessageBoxResult.Yes:
                        doIt = true;
                        Log.Write("User applying group inheritance to all member boxes");
                        break;

                    case MessageBoxResult.No:
                        Log.Write("User canceld applying group inheritance to all member boxes");
                        break;
                }
            }

            if (doIt)
            {
                GroupSaveChanges(true);
            }
        }

        /// <summary>
        /// Steps, in order: trim the strings, stop on validation errors, check for a name clash,
        /// warn about issued tools, then send. Any step can return false and leave the edits
        /// pending.
        /// </summary>
        private bool GroupSaveChanges(bool forceMemberInheritance = false)
        {
            SelectedGroupEditCopy.TrimAllStringProperties();
            if (GroupAnyValidationErrors())
            {
                MessageBox.Show(GetGroupValidationErrors());
                return false;
            }

            // A clash is a case-insensitive name match with a group that has another id. Example:
            // saving "lab" while a group named "Lab" exists.
            var existingGroup = mMediator.GroupsInSystemDisplay.FirstOrDefault(grp => grp.Name.Equals(SelectedGroupEditCopy.Name, StringComparison.OrdinalIgnoreCase) && grp.Id != SelectedGroupEditCopy.Id);
            if (existingGroup != null)
            {
                if (existingGroup.Deactivated)
                {
                    if (MessageBox.Show(GUIStrings.DeactivatedGroupExists, "", MessageBoxButton.YesNo) == MessageBoxResult.No)
                    {
                        return false;
                    }
                    var modifiedGroup = SelectedGroupEditCopy;
                    SelectedGroup.DoneWithEdits();
                    SelectedGroupEditCopy = (GroupDisplay)existingGroup.GetEditCopy();
                    SelectedGroupEditCopy.Deactivated = false;
                    SelectedGroupEditCopy.Update(modifiedGroup);
                    AddingNewGroup = false;
                }
                else
                {
                    MessageBox.Show(GUIStrings.ActiveGroupExists, "", MessageBoxButton.OK);
                    return false;
                }
            }

            // Despite its name, the list holds locations flagged GroupIsAssignedFreeze that are no
            // longer assigned to the selected group, which are the locations being removed. If the
            // mediator counts tools issued through them, the user must confirm.
            var newlyAssignedActiveLocations = mMediator.ParentLocationsInSystemDisplay.Where(l => l.GroupIsAssignedFreeze && !l.IsAssignedToSelectedGroup).ToList();
            if (newlyAssignedActiveLocations.Count > 0)
            {
                var lostTools = mMediator.LocationsIssuedToolsFromGroupCount(newlyAssignedActiveLocations, SelectedGroup);
                if (lostTools > 0)
                {
                    var toolLossString = string.Format(GUIStrings.LocationsRemovedWithIssuedTools, newlyAssignedActiveLocations.Count, lostTools);
                    if (MessageBoxResult.Yes != MessageBox.Show(toolLossString, GUIStrings.Warning, MessageBoxButton.YesNo, MessageBoxImage.Question))
                    {
                        Log.Write("Save cancelled by user after LocationsIssuedToolsFromGroupCount Are You Sure prompt");
                        return false;
                    }
                }
            }

            if (GroupSendUpdateToService(forceMemberInheritance))
            {
                return true;
            }
            MessageBox.Show(GUIStrings.FailedToSaveChanges);
            return false;
        }

        private void GroupClearChanges()
        {
            if (AddingNewGroup)
            {
                AddingNewGroup = false;
                GroupUpdateDisplayForSelectionChanged(null);
            }
            else
            {
                GroupUpdateDisplayForSelectionChanged(SelectedGroup);
            }
        }

        /// <summary>
        /// Builds the service object from the edit copy and fills membership from the mediator's
        /// collections: serial numbers of active member devices, ids of active assigned locations,
        /// and an employee/profile pair for each active employee whose profile is not NoAccess. The
        /// service returns -1 on failure, and the exception path sets -1 too, so the result is
        /// false in both cases.
        /// </summary>
        private bool GroupSendUpdateToService(bool forceMemberInheritance)
        {
            PleaseWaitRequest(true, GUIStrings.UpdatingGroup);
            var resultId = 0;
            try
            {
            
                var currentEmployeeId = mMediator.EmployeeCurrent.EmployeeCurrent.Id;
                var wcfGroup = SelectedGroupEditCopy.ToWcfNoRelationships(currentEmployeeId, forceMemberInheritance);

                wcfGroup.DeviceSerialNumbers =
                    mMediator.DevicesInSystemDisplay.Where(dev => dev.IsMemberOfSelectedGroup && !dev.Deactivated).Select(dev => dev.SerialNumber).ToArray();

                wcfGroup.LocationIds = mMediator.ParentLocationsInSystemDisplay.Where(loc => loc.IsAssignedToSelectedGroup && !loc.Deactivated).Select(loc => loc.Id).ToArray();
                wcfGroup.GroupEmployeeProfiles = mMediator.EmployeesInSystemDisplay
                    .Where(emp => emp.SelectedGroupProfile != DefaultProfile.NoAccessProfile && !emp.Deactivated)
                    .Select(emp => new WcfEmployeeProfiles(emp.Id, emp.SelectedGroupProfile.Id)).ToArray();
                resultId = mMediator.mAdminUpdater.UpdateGroupToService(wcfGroup);
                if (resultId != -1)
                {
                    bool newGroup = false;
                    // Id -1 means the group was created by this call, so the service's id is
                    // written back into the object and add mode ends.
                    if (wcfGroup.Group.Id == -1)
                    {
                        SelectedGroup.DoneWithEdits();
                        AddingNewGroup = false;
                        newGroup = true;
                        wcfGroup.Group.Id = resultId;
                    }
                    // Clearing the change flags before the list selection below means
                    // GroupAreEditsResolved has nothing pending to prompt about, unless validation
                    // errors remain.
                    SelectedGroupEditCopy.IsChanged = false;
                    SelectedGroupRelationshipsEdited = false;
                    // Runs before the lookup below, which searches the mediator's group list for
                    // the new id to select it.
                    mMediator.GroupUpdated(wcfGroup);
                    if (newGroup)
                    {
                        var g = mMediator.GroupsInSystemDisplay.FirstOrDefault(grp => grp.Id == wcfGroup.Group.Id);
                        GroupsListBox.SelectedItem = g;
                    }
                }
                else
                {
                    Log.Write("Failed to update group to service");
                    MessageBox.Show(GUIStrings.FailedToSaveChanges);
                }
            
            }
            catch (Exception ex)
            {
                Log.Write("Failed to update group to service: {0}", ex);
                MessageBox.Show(GUIStrings.FailedToSaveChanges);
                resultId = -1;
            }
            // The wait indicator is cleared here whether or not the service call succeeded.
            PleaseWaitRequest(false, GUIStrings.UpdatingGroup);
            return resultId != -1;
        }

        /// <summary>
        /// Builds the views once, on the first visit. GroupsListView is the default view of the
        /// mediator's group collection, so other bindings to that collection share its filter and
        /// sort; the other views come from new CollectionViewSources and are private to this tab.
        /// Refreshes deferred while the tab was hidden run on later visits.
        /// </summary>
        private void GroupOnPageSelected()
        {
            Log.Write("Page Selected");
            if (mFirstTimeGroupTab)
            {
                mFirstTimeGroupTab = false;
                // The deferred flag is cleared on the first visit because the views have just been
                // built.
                mGroupTabDeferRefresh = false;
                GroupsListView = CollectionViewSource.GetDefaultView(mMediator.GroupsInSystemDisplay);
                GroupsListView.Filter = GroupsListViewFilter;
                GroupsListView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
                GroupsListBox.SelectedItem = null;

                GroupDevicesListView = new CollectionViewSource { Source = mMediator.DevicesInSystemDisplay }.View;
                GroupDevicesListView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
                GroupEmployeesListView = new CollectionViewSource { Source = mMediator.EmployeesInSystemDisplay }.View;
                GroupEmployeesListView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
                GroupEmployeesListView.Filter = ActiveEmployeesFilter;
                GroupLocationsListView = new CollectionViewSource { Source = mMediator.ParentLocationsInSystemDisplay }.View;
                GroupLocationsListView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
                GroupLocationsListView.Filter = LocationsListViewFilter;
                GroupNotificationsList = new CollectionViewSource { Source = mMediator.NotificationsInSystemDisplay }.View;
                GroupNotificationsList.Filter = GroupTabNotificationsFilter;
                GroupNotificationsList.SortDescriptions.Add(new SortDescription("NotificationSource", ListSortDirection.Ascending));
                GroupZonesView = new CollectionViewSource { Source = mMediator.ZonesInSystemDisplay }.View;
                GroupZonesView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
                // A group stored by GroupsJumpToSelectedGroup before the first visit wins.
                // Otherwise the source collection's first group is chosen, which need not be the
                // first one shown after sorting.
                if (null != mPendingSelectedGroup)
                {
                    GroupsListBox.SelectedItem = mPendingSelectedGroup;
                }
                else
                {
                    GroupsListBox.SelectedItem = mMediator.GroupsInSystemDisplay.FirstOrDefault();
                }
            }

            if (mGroupTabDeferRefresh)
            {
                mGroupTabDeferRefresh = false;
                GroupsListView.Refresh();
                GroupDevicesListView.Refresh();
                GroupEmployeesListView.Refresh();
                GroupLocationsListView.Refresh();
            }
        }
        /// <summary>
        /// Called from GroupUpdateDisplayForSelectionChanged every time a group is shown.
        /// </summary>
        private void GroupRefreshAltViews()
        {
            RefreshIfViewIsAltSorted(GroupDevicesListView);
            RefreshIfViewIsAltSorted(GroupEmployeesListView);
            RefreshIfViewIsAltSorted(GroupLocationsListView);
            RefreshIfViewIsAltSorted(GroupNotificationsList);
        }

        /// <summary>
        /// Returns true when there is no edit copy, nothing is pending, or the user saves or
        /// discards. Cancel, closing the box and a failed save all return false. Validation errors
        /// alone trigger the prompt, and answering Yes to it then fails in GroupSaveChanges.
        /// </summary>
        private bool GroupAreEditsResolved()
        {
            if (null != SelectedGroupEditCopy)
            {
                if (SelectedGroupEditCopy.IsChanged || SelectedGroupRelationshipsEdited || AddingNewGroup || GroupAnyValidationErrors())
                {
                    switch (MessageBox.Show(GUIStrings.SaveChangesPrompt, "", MessageBoxButton.YesNoCancel))
                    {
                        case MessageBoxResult.Yes:
                            if (!GroupSaveChanges())
                            {
                                return false;
                            }
                            break;
                        case MessageBoxResult.No:
                            GroupClearChanges();
                            break;
                        case MessageBoxResult.Cancel:
                        default:
                            return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Checks the four bound input boxes whose validation rules can block a save.
        /// </summary>
        private bool GroupAnyValidationErrors()
        {
            return (Validation.GetHasError(GroupNameBox)
                || Validation.GetHasError(GroupOptionsAutoLogoutTextBox)
                || Validation.GetHasError(GroupImageQualityTextBox)
                || Validation.GetHasError(GroupDrawerOpenTimeoutBox));
        }

        /// <summary>
        /// Returns the first error of the first box that has one, checking in the same order as
        /// GroupAnyValidationErrors; empty when none has errors.
        /// </summary>
        private string GetGroupValidationErrors()
        {
            ReadOnlyObservableCollection<ValidationError> validationErrors = Validation.GetErrors(GroupNameBox);
            if (validationErrors.Count > 0)
            {
                return (string)validationErrors[0].ErrorContent;
            }

            validationErrors = Validation.GetErrors(GroupOptionsAutoLogoutTextBox);
            if (validationErrors.Count > 0)
            {
                return (string)validationErrors[0].ErrorContent;
            }

            validationErrors = Validation.GetErrors(GroupImageQualityTextBox);
            if (validationErrors.Count > 0)
            {
                return (string)validationErrors[0].ErrorContent;
            }

            validationErrors = Validation.GetErrors(GroupDrawerOpenTimeoutBox);
            if (validationErrors.Count > 0)
            {
                return (string)validationErrors[0].ErrorContent;
            }

            return String.Empty;
        }

        /// <summary>
        /// Sets mGroupIgnoreSelectionChanged for the whole swap, so profile combo boxes rebinding
        /// to the new group are not taken as edits. The previous group's edits end before a fresh
        /// edit copy is made; a null selection clears the group, the copy and the flags.
        /// </summary>
        private void GroupUpdateDisplayForSelectionChanged(GroupDisplay selection)
        {
            mGroupIgnoreSelectionChanged = true;
            if (null != SelectedGroup)
            {
                SelectedGroup.DoneWithEdits();
            }
            if (null != selection)
            {
                SelectedGroup = selection;
                SelectedGroupEditCopy = (GroupDisplay)selection.GetEditCopy();
                SelectedGroupRelationshipsEdited = false;

                mMediator.ChangeSelectedGroup(SelectedGroup);
                GroupSelected = true;
                GroupRefreshAltViews();
            }
            else
            {
                SelectedGroup = null;
                SelectedGroupEditCopy = null;
                SelectedGroupRelationshipsEdited = false;
                GroupSelected = false;
            }
            mGroupIgnoreSelectionChanged = false;
        }

        /// <summary>
        /// Clears the text filter first, then selects the group only if it passes the list filter.
        /// It is also stored as pending, so the first-visit setup selects it before the Groups page
        /// is shown.
        /// </summary>
        private void GroupsJumpToSelectedGroup(GroupDisplay group)
        {
            if (null != group)
            {
                GroupFilterBox.Text = "";
                if (GroupsListViewFilter(group))
                {
                    GroupsListBox.SelectedItem = group;
                    mPendingSelectedGroup = group;
                    GroupsPage.IsSelected = true;
                }
            }
        }

        #endregion
    }
}
