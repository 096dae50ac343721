using AtcDataContracts;
using AlriTra.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using DranoRio;
using DranoRio.DisplayClasses;
using AtcAdminDatabase;
using Microsoft.Practices.Composite.Events;
using ATC_Admin.BusinessClasses;


namespace ATC_Admin
{
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        #region Employee Profiles

        // ---------------------------------------------------------------------------------
        // Here There Be Dragons
        // ---------------------------------------------------------------------------------
        //
        // Throughout the rest of this file you will encounter abbreviations with the
        // 'Profile' string. These abbreviations differ between Admins and Device Profiles
        // by replacing the 'A' with a 'D' and the 'Admin' with 'Device'
        //
        // For example, an Admin Profiles datagrid may be AdminProfileGrid while a Device
        // Profile datagrid may be DeviceProfileGrid
        // ---------------------------------------------------------------------------------

        /// <summary>
        /// For opening a group page when double clicked.
        /// </summary>
        private void GroupOnGridDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The event is marked handled so the double click does not bubble further.
            e.Handled = true;

            // Double clicks outside a row, such as on a header or scroll bar, are ignored.
            if ((e.OriginalSource != null) && ((ItemsControl.ContainerFromElement((DataGrid)sender,
                e.OriginalSource as DependencyObject)) is DataGridRow) == false)
            {
                return;
            }

            DataGrid grid = (DataGrid)sender;
            ICollectionView view = (ICollectionView)grid.ItemsSource;

            GroupDisplay row = (GroupDisplay)grid.SelectedItem;
            if (row != null)
            {
                GroupsJumpToSelectedGroup(row);
            }
        }

        /// <summary>
        /// Display Property for ProfileAdminSelected that shows an admin is selected
        /// </summary>
        public bool ProfileAdminSelected
        {
            get
            {
                return mProfileAdminSelected;
            }
            set
            {
                mProfileAdminSelected = value;
                OnPropertyChanged("ProfileAdminSelected");
            }
        }

        /// <summary>
        /// State of profiles that the user has edited. When true, the profile change bar is
        /// displayed.
        /// </summary>
        public bool ProfilesEdited
        {
            get
            {
                return mProfilesEdited;
            }
            set
            {
                // The notification is raised only on a real change, which avoids re-showing or
                // re-hiding the change bar.
                if (mProfilesEdited != value)
                {
                    mProfilesEdited = value;
                    OnPropertyChanged("ProfilesEdited");
                }
            }
        }

        /// <summary>
        /// Display property for DataGrid.ItemsSource that encapsulates filtering and sorting.
        /// </summary>
        public ICollectionView AdminProfilesListView
        {
            get
            {
                return mAdminProfilesListView;
            }
            set
            {
                mAdminProfilesListView = value;
                OnPropertyChanged("AdminProfilesListView");
            }
        }

        /// <summary>
        /// Resets the configurations between profile selections
        /// </summary>
        private void SetupProfileEditor()
        {
            ProfileCreateGrids();
        }

        /// <summary>
        /// Creates the custom columns of the admin and device profile grids
        /// </summary>
        private void ProfileCreateGrids()
        {
            // First() throws when the list is empty, so at least one admin profile and one device
            // profile must be loaded before this runs. The first profile decides the columns.
            CreateCustomProfileDataGridColumns(ProfileTypes.Admin, AdminProfilesDataGrid,
                mMediator.AdminProfilesInSystemDisplay.First());
            CreateCustomProfileDataGridColumns(ProfileTypes.Device, DeviceProfilesDataGrid,
                mMediator.DeviceProfilesInSystemDisplay.First());
        }

        /// <summary>
        /// Creates the Custom profile columns
        /// </summary>
        /// <param name="type"></param>
        /// <param name="targetGrid"></param>
        /// <param name="baseProfile"></param>
        private void CreateCustomProfileDataGridColumns(
            ProfileTypes type, DataGrid targetGrid, ProfileDisplay baseProfile)
        {
            // The columns are built only once per grid. Without this early return, a second call
            // would add a second set of columns and subscribe ProfileOnCellEditEnding to
            // CellEditEnding again.
            if (targetGrid.Columns.Count > 0)
            {
                return;
            }

            TypeConverter localizer;
            bool useAdminTasks;
            if (type == ProfileTypes.Admin)
            {
                localizer = TypeDescriptor.GetConverter(typeof(AdminProfileTasks));
                useAdminTasks = true;
            }
            else
            {
                localizer = TypeDescriptor.GetConverter(typeof(BoxProfileTasks));
                useAdminTasks = false;
            }

            targetGrid.Columns.Clear();

            // Constrains the edit box for profile name to 50 characters
            Style ts = new Style(typeof(TextBox));
            // This 50 matches the length check in ProfileSaveChanges, which still rejects longer
            // names that reach the model another way.
            ts.Setters.Add(new Setter(TextBox.MaxLengthProperty, 50));

            DataGridTextColumn nameColumn = new DataGridTextColumn();
            nameColumn.Header = Common.Resources.GUIStrings.Profile;
            nameColumn.Binding = new Binding("EditValues.Name")
            {
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };
            nameColumn.EditingElementStyle = ts;

            targetGrid.Columns.Add(nameColumn);
            targetGrid.CellEditEnding += this.ProfileOnCellEditEnding;

            int i = 0;
            foreach (PermissionDisplay permission in baseProfile.Permissions)
            {
                DataGridTemplateColumn column = new DataGridTemplateColumn();
                column.Width = DataGridLength.Auto;
                if (useAdminTasks)
                {
                    column.Header = localizer.ConvertToString(null, CultureInfo.CurrentUICulture,
                        (AdminProfileTasks)permission.Task);
                }
                else
                {
                    column.Header = BoxProfileTaskToHeaderString(localizer, (BoxProfileTasks)permission.Task);
                }

                DataTemplate template = new DataTemplate();

                FrameworkElementFactory factory = new FrameworkElementFactory(typeof(CheckBox));
                // Column i binds to Permissions[i] of every row. Every profile of this type must
                // therefore hold the same permissions in the same order as the base profile that
                // supplies the headers.
                Binding permissionPath = new Binding(
                    String.Format("EditValues.Permissions[{0}].Permission", i));
                permissionPath.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                factory.SetBinding(CheckBox.IsCheckedProperty, permissionPath);
                // FindResource throws if "CheckBoxBaseStyle" cannot be found from this window.
                factory.SetValue(TextBlock.StyleProperty, FindResource("CheckBoxBaseStyle"));
                // For checkbox edits, this Click handler is what sets IsChanged on the row.
                // ProfileOnCellEditEnding only reads IsChanged and never sets it.
                factory.AddHandler(CheckBox.ClickEvent, new RoutedEventHandler(ProfileOnPermissionsEdit));


                template.VisualTree = factory;
                column.CellTemplate = template;

                targetGrid.Columns.Add(column);

                ++i;
            }


            // fixes empty row highlight bug by always setting for 1st row
            try { targetGrid.SelectedIndex = 0; }
            catch (Exception)
            {
                Log.Write(Log.Type.ERROR, "Could not set selected index");
            }
        }

        /// <summary>
        /// Customize BoxProfileTasks to yield that correct Task title
        /// </summary>
        /// <param name="localizer"></param>
        /// <param name="task"></param>
        /// <returns></returns>
        private string BoxProfileTaskToHeaderString(TypeConverter localizer, BoxProfileTasks task)
        {
            try
            {
                string s = task.ToString();
                if (s.StartsWith("Clear"))
                {
                    // "Clear" is 5 characters, so the rest of the name is a 1-based status number.
                    // For example, Clear3 gives index 3 and reads StatusTypeArray[2]. A
                    // non-numeric suffix or an out-of-range index is caught and falls through to
                    // the localizer.
                    int index = Int32.Parse(s.Substring(5));
                    return Common.Resources.GUIStrings.Clear
                        + " " + mMediator.StatusTypeArray[index - 1].NameCommon.ToString();
                }
                else if (s.StartsWith("Set"))
                {
                    // "Set" is 3 characters, so Set2 gives index 2 and reads StatusTypeArray[1].
                    // The numbering is 1-based in the same way as the Clear branch.
                    int index = Int32.Parse(s.Substring(3));
                    return Common.Resources.GUIStrings.Set
                        + " " + mMediator.StatusTypeArray[index - 1].NameCommon.ToString();
                }
            }
            catch (Exception)
            {
                Log.Write(Log.Type.ERROR, "Failed to convert task {0} to header string",
                    task.ToString());
            }

            // This is reached for tasks without a Clear/Set prefix and whenever the status lookup
            // above throws.
            return localizer.ConvertToString(null, CultureInfo.CurrentUICulture, task);
        }

        /// <summary>
        /// Verifies that all employee profile creates makes the correct changes
        /// </summary>
        /// <returns>true if everything is handled correctly</returns>
        private bool ProfileAreEditsResolved()
        {
            if (ProfilesEdited)
            {
                switch (MessageBox.Show(Common.Resources.GUIStrings.SaveChangesPrompt,
                    Common.Resources.GUIStrings.Profile, MessageBoxButton.YesNoCancel))
                {
                    case MessageBoxResult.Yes:
                        // If the save fails, this returns false so the caller stays put and the
                        // edits are kept.
                        if (!ProfileSaveChanges())
                        {
                            return false;
                        }
                        break;
                    // Choosing No discards every pending edit before the caller continues.
                    case MessageBoxResult.No:
                        ProfileClearChanges();
                        break;
                    case MessageBoxResult.Cancel:
                    default:
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns the active datagrid for using shared profile control functions with
        /// admin and device
        /// </summary>
        /// <returns></returns>
        private DataGrid ProfileGetActiveDataGrid()
        {
            if (ProfileAdminSelected)
            {
                return AdminProfilesDataGrid;
            }
            else
            {
                return DeviceProfilesDataGrid;
            }
        }

        /// <summary>
        /// Returns the active collection view for using shared profile control functions
        /// with admin and device
        /// </summary>
        /// <returns></returns>
        private ICollectionView ProfileGetActiveCollectionView()
        {
            if (ProfileAdminSelected)
            {
                return AdminProfilesListView;
            }
            else
            {
                return ListOfDeviceProfiles;
            }
        }

        /// <summary>
        /// Returns the active profile copy example for using shared profile control functions
        /// with admin and device
        /// </summary>
        /// <returns></returns>
        private ProfileDisplay ProfileGetProfileExample()
        {
            if (ProfileAdminSelected)
            {
                return mMediator.AdminProfilesInSystemDisplay.First();
            }
            else
            {
                return mMediator.DeviceProfilesInSystemDisplay.First();
            }
        }

        /// <summary>
        /// Triggered when the UI commits a change to the current source profile.
        /// </summary>
        /// <param name="sender">profile list</param>
        /// <param name="e">event args</param>
        private void ProfileOnCellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            if (e != null && e.Row != null && e.Row.Item != null)
            {
                ProfileDisplay display = e.Row.Item as ProfileDisplay;
                if (display != null && display.EditValues != null && display.EditValues.IsChanged)
                {
                    ProfilesEdited = true;
                }
            }
        }

        /// <summary>
        /// Grabs which checkbox was clicked and assigns it appropriate values
        /// and moves on the the next
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ProfileOnPermissionsEdit(object sender, EventArgs e)
        {
            CheckBox handler = (CheckBox)sender;
            DataGrid activeGrid = ProfileGetActiveDataGrid();
            DataGridRow row = ((DataGridRow)activeGrid.ContainerFromElement(handler));
            if (row != null)
            {
                int index = row.GetIndex();
                ProfileDisplay view = (ProfileDisplay)activeGrid.Items[index];
                view.EditValues.IsChanged = true;
                ProfilesEdited = true;
            }
        }

        /// <summary>
        /// Save changes on button click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ProfileOnSaveChangesClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            ProfileSaveChanges();
        }

        /// <summary>
        /// Clears changes on button click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ProfileOnClearChangesClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            ProfileClearChanges();
        }
        
        /// <summary>
        /// Dynamicly create Profile context menu for profile removal item in the profile
        /// ctx menu.
        /// </summary>
        private void ProfileOnDeleteMouseOver(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            MenuItem handler = (MenuItem)sender;

            ProfileDisplay deleteTarget = ProfileGetProfileFromContextMenu(handler);

            RangeObservableCollection<ProfileDisplay> source =
                ProfileGetActiveCollectionView().SourceCollection
                as RangeObservableCollection<ProfileDisplay>;

            // Delete old menu contents
            foreach (object item in handler.Items)
            {
                MenuItem cast = item as MenuItem;
                if (cast != null)
                {
                    cast.Click -= ProfileOnMigrateSelection;
                }
            }
            handler.Items.Clear();

            // Id -1 marks a profile that has not been saved yet. Such a profile gets no migration
            // submenu, because ProfileOnRemove drops it locally.
            if (deleteTarget != null && deleteTarget.Id != -1)
            {
                // Construct new menu contents
                handler.Header = String.Format("{0}\n {1}",
                    Common.Resources.GUIStrings.RemoveProfile,
                    Common.Resources.GUIStrings.ChangeExistingValuesTo);

                // Migration targets exclude the profile being removed and any unsaved profile,
                // since users cannot be moved to something the service does not hold yet.
                foreach (ProfileDisplay profile in source.Where(
                    (p) => p.Id != deleteTarget.Id && p.Id != -1))
                {
                    MenuItem item = new MenuItem();
                    item.Header = profile.Name;
                    item.Click += ProfileOnMigrateSelection;
                    handler.Items.Add(item);
                }
            }
            else
            {
                handler.Header = Common.Resources.GUIStrings.RemoveProfile;
            }
        }

        /// <summary>
        /// Removes profiles locally
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ProfileOnRemove(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            MenuItem handler = (MenuItem)sender;
            ProfileDisplay deleteTarget = ProfileGetProfileFromContextMenu(handler);

            RangeObservableCollection<ProfileDisplay> source =
                ProfileGetActiveCollectionView().SourceCollection
                as RangeObservableCollection<ProfileDisplay>;

            // Only unsaved profiles are removed here. Saved profiles are removed through the
            // migration submenu and the service.
            if (deleteTarget.Id == -1)
            {
                source.Remove(deleteTarget);
            }
        }

        /// <summary>
        /// Handler for profile removal item in the profile ctx menu.
        /// </summary>
        /// <param name="sender">menu item which signalled this event</param>
        /// <param name="e">args</param>
        private void ProfileOnMigrateSelection(object sender, RoutedEventArgs e)
        {
            MenuItem migrateName = (MenuItem)sender;

            ProfileDisplay removeProfile = ProfileGetProfileFromContextMenu(
                (MenuItem)migrateName.Parent);
            ProfileDisplay migrateProfile =
                (ProfileGetActiveCollectionView().SourceCollection
                as RangeObservableCollection<ProfileDisplay>)
                .FirstOrDefault<ProfileDisplay>((p) => p.Name == (string)migrateName.Header);

            if ((removeProfile != null) && (migrateProfile != null)
                && (MessageBox.Show(String.Format(
                        Common.Resources.GUIStrings.RemoveProfileAreYouSure,
                        removeProfile.Name,
                        migrateProfile.Name),
                    Common.Resources.GUIStrings.AreYouSure,
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Warning)
                    == MessageBoxResult.Yes))
            {
                ProfileDeleteToService(
                    removeProfile.ToWcf(),
                    migrateProfile.ToWcf());
            }

            // The event is marked handled so the click does not also reach the parent removal
            // item.
            e.Handled = true;
        }


        /// <summary>
        /// Creates a new profile from a blank profile
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ProfileOnNewBlankClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            AddNewProfile(CreateBlankProfile());
        }


        /// <summary>
        /// Creates a new profile by copying permissions
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ProfileOnNewCopyClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            ProfileDisplay copyMe = ProfileGetProfileFromContextMenu((MenuItem)sender);
            if (copyMe != null)
            {
                AddNewProfile(CreateProfileCopy(copyMe));
            }
        }

        /// <summary>
        /// To do some checks of the selected item state before opening the context menu,
        /// to create UI state dependent operations
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ProfileOnContextOpened(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            ContextMenu menu = (ContextMenu)sender;
            // This assumes the removal item sits at position 3 in the context menu. Reordering the
            // menu in XAML changes which item gets enabled.
            MenuItem removeHandler = menu.Items[3] as MenuItem;

            DataGrid grid = (DataGrid)menu.PlacementTarget;

            if (grid.SelectedItem != null)
            {
                ProfileDisplay display = (ProfileDisplay)grid.SelectedItem;
                // System default profiles can never be removed from this menu.
                removeHandler.IsEnabled = !display.IsSystemDefault;
            }
            else
            {
                removeHandler.IsEnabled = false;
            }

        }

        /// <summary>
        /// Gets the profile from the context menu.
        /// </summary>
        /// <param name="menu"></param>
        /// <returns></returns>
        private ProfileDisplay ProfileGetProfileFromContextMenu(MenuItem menu)
        {
            // The sender must be a direct child of the grid's ContextMenu. Nested items pass their
            // parent instead, as ProfileOnMigrateSelection does.
            ContextMenu contextMenu = (ContextMenu)menu.Parent;
            DataGrid grid = (DataGrid)contextMenu.PlacementTarget;
            return (ProfileDisplay)grid.SelectedItem;
        }

        /// <summary>
        /// Adds a profile to the current profile visibility based on what the user's selection type is
        /// </summary>
        /// <param name="newProfile"></param>
        private void AddNewProfile(ProfileDisplay newProfile)
        {
            (ProfileGetActiveCollectionView().SourceCollection
                as RangeObservableCollection<ProfileDisplay>).Add(newProfile);
            newProfile.EditValues.IsChanged = true;

            DataGrid targetGrid = ProfileGetActiveDataGrid();
            targetGrid.SelectedItem = newProfile;

            // SelectedIndex is read after SelectedItem is set, so it points at the new row.
            // Columns[0] is the name column, so editing starts on the name.
            int row = targetGrid.SelectedIndex;
            targetGrid.CurrentCell = new DataGridCellInfo(
                targetGrid.Items[row],
                targetGrid.Columns[0]);
            targetGrid.BeginEdit();

            ProfilesEdited = true;
        }

        /// <summary>
        /// Creates a blank profile with the correcrt profile type
        /// </summary>
        private ProfileDisplay CreateBlankProfile()
        {
            // The blank profile is built from a copy of the first profile, so it inherits that
            // profile's type and permission layout. Its name and every permission are then
            // overwritten.
            ProfileDisplay newProfile = CreateProfileCopy(ProfileGetProfileExample());
            newProfile.Name = Common.Resources.GUIStrings.NewProfile;
            if (!ProfileAdminSelected)
            {
                bool state;
                foreach (PermissionDisplay perm in newProfile.Permissions)
                {
                    // Set default checkbox values
                    if (ProfileConsts.CustomDefault.TryGetValue((BoxProfileTasks)perm.Task, out state))
                    {
                        perm.Permission = state;
                    }
                    else
                    {
                        perm.Permission = false;
                    }
                }
            }
            else
            {
                foreach (PermissionDisplay perm in newProfile.Permissions)
                {
                    perm.Permission = false;
                }
            }


            newProfile.EditValues.IsChanged = true;
            return newProfile;
        }

        /// <summary>
        /// Creates a copy of an existing profile
        /// </summary>
        /// <param name="source"></param>
        private ProfileDisplay CreateProfileCopy(ProfileDisplay source)
        {
            // Id -1 marks the copy as unsaved. The permissions are deep cloned so that editing the
            // copy does not change the source. For example, a source named "Staff" becomes "Staff
            // (Copy)" in the current UI language.
            return new ProfileDisplay(
                -1,
                source.Type,
                String.Format("{0} ({1})", source.EditValues.Name, Common.Resources.GUIStrings.Copy),
                source.EditValues.PermissionsDeepClone());
        }

        /// <summary>
        /// When the reset button is clicked a full refresh is ran using the record set
        /// from the original
        /// </summary>
        private void ProfileClearChanges()
        {
            RangeObservableCollection<ProfileDisplay> profiles =
                ProfileGetActiveCollectionView().SourceCollection as RangeObservableCollection<ProfileDisplay>;

            // Remove new profiles before clearing back to master
            foreach (ProfileDisplay newProfile in profiles.Where((p) => p.Id == -1)
                .ToList<ProfileDisplay>())
            {
                profiles.Remove(newProfile);
            }

            // Profiles that already exist are reverted to their saved values, and any edit is
            // discarded.
            foreach (ProfileDisplay changed in profiles.Where(
                (p) => p.EditValues.IsChanged).ToList<ProfileDisplay>())
            {
                changed.ClearEdits();
            }
            ProfilesEdited = false;
        }

        /// <summary>
        /// Saving changes will compare the changes from master and save the changes,
        /// clearing the notification when done
        /// </summary>
        private bool ProfileSaveChanges()
        {
            RangeObservableCollection<ProfileDisplay> profiles =
                ProfileGetActiveCollectionView().SourceCollection as RangeObservableCollection<ProfileDisplay>;

            List<ProfileDisplay> listChanges = profiles.Where(
                (s) => s.EditValues.IsChanged).ToList<ProfileDisplay>();

            // Validate the data
            foreach (ProfileDisplay change in listChanges)
            {
                // Names are trimmed before validation, so "  " counts as blank and trailing spaces
                // do not count toward the 50 limit.
                change.EditValues.TrimAllStringProperties();

                // Check for blank profile name
                if (string.IsNullOrWhiteSpace(change.EditValues.Name))
                {
                    MessageBox.Show(Common.Resources.GUIStrings.BlankNameNotAllowed);
                    return false;
                }

                // Check for name exceeding length limit
                if (change.EditValues.Name.Length > 50)
                {
                    MessageBox.Show(Common.Resources.GUIStrings.NameExceedsMaximumLength);
                    return false;
                }

                // Check for duplicate profile names
                ProfileDisplay existingProfile = profiles.FirstOrDefault(
                    (similiar) => { return (similiar.Name == change.EditValues.Name) && (similiar.Id != change.Id); });
                ProfileDisplay editingProfile = listChanges.FirstOrDefault(
                    (similiar) => { return (similiar.EditValues.Name == change.EditValues.Name) && (similiar != change); });
                if ((existingProfile != null) || (editingProfile != null))
                {
                    MessageBox.Show(
                        String.Format(Common.Resources.GUIStrings.ProfileNameRepeatedWarning,
                        change.EditValues.Name));
                    return false;
                }
            }

            // Warn user about biometrics if needed
            if (listChanges.Any(
                (p => (p.Permissions.Any((perm => ((perm.Task == (int)BoxProfileTasks.BypassBiometricScan)
                    && perm.Permission == true)))
                 || p.Id == -1)
                 && p.EditValues.Permissions.Any(
                    (perm) => perm.Task == (int)BoxProfileTasks.BypassBiometricScan
                        && perm.Permission == false)))
                && !BiometricsEnabled)
            {
                Log.Write(Log.Type.WARNING,
                    "Warning user about biometrics being required due to custom profile change");

                TypeConverter localizer = TypeDescriptor.GetConverter(typeof(BoxProfileTasks));
                String headerString = BoxProfileTaskToHeaderString(localizer, BoxProfileTasks.BypassBiometricScan);

                MessageBoxResult result = MessageBox.Show(String.Format(
                    Common.Resources.GUIStrings.FingerprintRequiredWarning,
                    headerString),
                    Common.Resources.GUIStrings.AreYouSure, MessageBoxButton.OKCancel);

                Log.Write("User response {0}", result.ToString());
                if (result != MessageBoxResult.OK)
                {
                    return false;
                }
            }

            // All changed profiles are sent in one request. The profiles are only validated above;
            // they are not altered before sending.
            bool updateSent = ProfileSendUpdateToService(listChanges.Select(
                (s) => s.EditValues.ToWcf()).ToArray());

            // Flags are cleared only on success. After a failure the edits and the change bar
            // stay, so the save can be retried.
            if (updateSent)
            {
                ProfilesEdited = false;
                foreach (ProfileDisplay change in listChanges)
                {
                    change.EditValues.IsChanged = false;
                }
            }

            return updateSent;
        }


        /// <summary>
        /// Sends removal request to the AlriTra+ service.
        /// </summary>
        /// <param name="removeProfile">target to remove</param>
        /// <param name="migrateProfile">where to move affected devices, employees, etc.</param>
        /// <returns>True if the update was accepted by the service</returns>
        private bool ProfileDeleteToService(WcfProfileData removeProfile, WcfProfileData migrateProfile)
        {
            PleaseWaitRequest(true, Common.Resources.GUIStrings.Updating);
            bool result = mMediator.mAdminUpdater.RemoveProfileToService(
                removeProfile, migrateProfile, mMediator.EmployeeCurrent.EmployeeCurrent.Id);

            if (!result)
            {
                MessageBox.Show(Common.Resources.GUIStrings.FailedToSaveChanges);
            }
            // The wait indicator is turned off only after the failure message has been dismissed.
            PleaseWaitRequest(false, Common.Resources.GUIStrings.Updating);
            return result;
        }

        /// <summary>
        /// Sends changes to the alritra+ service and updates with the data returned by the
        /// request.
        /// </summary>
        /// <param name="updates">profiles that have changed since we last sent</param>
        /// <returns>True if the command was accepted</returns>
        private bool ProfileSendUpdateToService(WcfProfileData[] updates)
        {
            PleaseWaitRequest(true, Common.Resources.GUIStrings.Updating);
            int employeeId = mMediator.EmployeeCurrent.EmployeeCurrent.Id;
            WcfProfileData[] update = mMediator.mAdminUpdater.UpdateProfilesToService(updates, employeeId);

            if (update != null)
            {
                // The mediator is refreshed from the service's reply, so ids assigned to new
                // profiles come from the service.
                mMediator.UpdateProfiles(update);
            }
            else
            {
                Log.Write(Log.Type.ERROR, "Failed to update profiles to service");
                MessageBox.Show(Common.Resources.GUIStrings.FailedToSaveChanges);
            }
            PleaseWaitRequest(false, Common.Resources.GUIStrings.Updating);
            return update != null;
        }

        #endregion Employee Profiles

        #region Reporting

        /// <summary>
        /// Display property for DataGrid.ItemsSource that encapsulates filtering and sorting.
        /// </summary>
        public ICollectionView ReportsListView
        {
            get { return mReportsListView; }
            set
            {
                mReportsListView = value;
                OnPropertyChanged("ReportsListView");
            }
        }

        /// <summary>
        /// Filter for report display based on ReportFilterBox.Text and the case-insensitive
        /// content of ReportDisplay.Name
        /// </summary>
        /// <param name="item">ReportDisplay</param>
        /// <returns>false if not present in the report name</returns>
        public bool ReportsListViewFilter(object item)
        {
            ReportDisplay display = item as ReportDisplay;
            if (display == null)
            {
                return false;
            }
            // An empty filter text matches every report, because IndexOf returns 0 for an empty
            // string.
            return display.Name.IndexOf(ReportFilterBox.Text,
                StringComparison.OrdinalIgnoreCase) >= 0;
        }

        private void ReportOnFilterTextChanged(object sender, TextChangedEventArgs e)
        {
            // The view is refreshed only while the reports page is showing.
            if (ReportsPage.IsSelected)
            {
                ReportsListView.Refresh();
            }
        }

        /// <summary>
        /// Hold the current report that is being displayed to the user
        /// </summary>
        public ReportDisplay SelectedReport
        {
            get
            {
                return mSelectedReport;
            }
            set
            {
                if (mSelectedReport != value)
                {
                    mSelectedReport = value;
                    OnPropertyChanged("SelectedReport");
                }
            }
        }

        /// <summary>
        /// Gets and sets the report's custom status. If it is a custom report, it can't be
        /// edited (using the standard GUI)
        /// </summary>
        public bool IsReportCustom
        {
            get
            {
                return mIsReportCustom;
            }
            set
            {
                mIsReportCustom = value;
                OnPropertyChanged("IsReportCustom");
            }
        }

        /// <summary>
        /// Gets and sets whether to show the drawers filter (for reports with an item filter).
        /// </summary>
        public bool ReportFilteredDeviceHasDrawers
        {
            get
            {
                return mReportFilteredDeviceHasDrawers;
            }
            set
            {
                // Hiding the drawer filter resets it to the first entry, so a stale drawer choice
                // does not keep filtering.
                if (!value)
                {
                    ReportDrawer.SelectedIndex = 0;
                }
                mReportFilteredDeviceHasDrawers = value;
                OnPropertyChanged("ReportFilteredDeviceHasDrawers");
            }
        }

        /// <summary>
        /// Gets and sets whether to show the drawers filter.
        /// </summary>
        public bool ReportTypeDrawerFilterVisible
        {
            get
            {
                return mReportTypeDrawerFilterVisible;
            }
            set
            {
                mReportTypeDrawerFilterVisible = value;
                OnPropertyChanged("ReportTypeDrawerFilterVisible");
            }
        }

        /// <summary>
        /// Gets and sets whether to show starting date selection
        /// </summary>
        public bool ReportShowStartDate
        {
            get
            {
                return mReportShowStartDate;
            }
            set
            {
                if (mReportShowStartDate != value)
                {
                    mReportShowStartDate = value;
                    OnPropertyChanged("ReportShowStartDate");
                }
            }
        }

        /// <summary>
        /// Gets and sets whether to show ending date selection
        /// </summary>
        public bool ReportShowEndDate
        {
            get
            {
                return mReportShowEndDate;
            }
            set
            {
                if (mReportShowEndDate != value)
                {
                    mReportShowEndDate = value;
                    OnPropertyChanged("ReportShowEndDate");
                }
            }
        }
        #endregion Reporting
    }
}
