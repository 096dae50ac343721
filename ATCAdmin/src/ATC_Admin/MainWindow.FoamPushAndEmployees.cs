/*
 * Pushes edited foam layout files for a box's drawers to the service and backs the employee tab's
 * bindings, filters and edit commands. For foam, the click handler parses and previews each chosen
 * drawer file on the UI thread and collects the accepted ones. It then hands the list to a
 * BackgroundWorker, which renumbers tool positions against the inventory already on the device,
 * zips each rewritten file and pushes it by serial number. Restoring inventory defaults uses the
 * same pattern of wait indicator, worker and completion handler. The employee members are
 * properties that raise PropertyChanged, collection-view filters that read the editor's rights and
 * the selected employee, and handlers that create a new employee or toggle deactivation before
 * saving.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections.ObjectModel;
using System.ServiceModel;
using System.ComponentModel;
using System.IO;
using System.Data.SqlClient;
using Ionic.Zip;
using Microsoft.Win32;
using Common.Resources;
using AlriTra.Common;
using DranoRio.DisplayClasses;
using AtcAdminDatabase;
using System.Windows.Threading;
using ATC_Admin.BusinessClasses;
using System.ComponentModel.Design;
using System.Xml.Linq;
using Common.FoamFile;
using ElnoNia;

namespace ATC_Admin
{
    /// <summary>
    /// Interaction logic for MainWindowLayout.xaml
    /// </summary>
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Runs when the foam push worker finishes. It closes the wait indicator opened by the
        /// click handler whether or not the push worked, and shows a generic failure message if any
        /// drawer push threw.
        /// </summary>
        private void OnPushFoamCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            PleaseWaitRequest(false, GUIStrings.UploadingFoamFile);

            if (e.Error != null)
            {
                MessageBox.Show(GUIStrings.FailedToExecute);
            }
        }

        /// <summary>
        /// Lets the user pick one or more drawer files, checks and previews each one, and starts
        /// the background push only if every previewed file was accepted. Any exception thrown
        /// while reading names or parsing files lands in the catch below, so one bad file abandons
        /// the whole selection and nothing is pushed.
        /// </summary>
        private void OnPushChangeFoamClick(object sender, RoutedEventArgs e)
        {
            List<FoamFilePushData> data;

            Log.Write("User input");

            try
            {
                // The push goes straight to the selected box, so an offline box stops here before
                // any dialog opens.
                if (!SelectedDevice.Online)
                {
                    MessageBox.Show("This function currently requires box to be online.");
                    return;
                }

                // Create OpenFileDialog for foam file
                var dlg = new OpenFileDialog();
                dlg.DefaultExt = ".txt";
                dlg.Filter = "Drawer files (.txt)|drawer*.txt";
                // Multiselect lets several drawers go out in one batch; the loop below handles the
                // files in the order the dialog returns them.
                dlg.Multiselect = true;
                dlg.RestoreDirectory = true;

                // Display OpenFileDialog by calling ShowDialog method
                var result = dlg.ShowDialog();
                if (result == true)
                {
                    data = new List<FoamFilePushData>();

                    var accepted = true;


                    // this dialogs loops thru the foam files so we can parse, display and get user resposne. 
                    // if user accepts, we save the all the data into a list for foamfiles to post to the server in 
                    // the seperate thread.

                    foreach (var file in dlg.FileNames)
                    {
                        // Extract drawer number from file name
                        var drawerIndex = file.ToLower().LastIndexOf("drawer");
                        // The drawer number is the text between the last "drawer" in the
                        // lowercased full path and the next dot, so a file named Drawer12.txt
                        // gives 12. A path without either marker, digits that don't parse, or a
                        // number outside 1 to 14 throws.
                        if (drawerIndex == -1) throw new ArgumentException("File name is not correct format");
                        var drawerNumString = file.Substring(drawerIndex + 6);
                        var dotIndex = drawerNumString.IndexOf(".");
                        if (dotIndex == -1) throw new ArgumentException("File name is not correct format");
                        var drawerNumDigits = drawerNumString.Substring(0, dotIndex);
                        var drawerNum = -1;
                        if (!Int32.TryParse(drawerNumDigits, out drawerNum)) throw new ArgumentException("File name is not correct format, could not parse number from " + drawerNumDigits);
                        if (drawerNum < 1 || drawerNum > 14) throw new ArgumentException("Invalid drawer number: " + drawerNum);

                        // Make sure user is ok with the new foam file displayed
                        var window = new ImageDisplayWindow(GUIStrings.ConfirmNewFoam + "\n" + GUIStrings.BoxName + ": " + SelectedDevice.Name + " " + 
                            GUIStrings.BoxID + ": " + SelectedDevice.SerialNumber + " " + 
                            GUIStrings.Drawer + ": " + drawerNum);

                        // Parse foam file
                        var foamKitReader = new AlriTra.Parser();
                        // The parser instance is stored with the drawer's data because the worker
                        // later calls WriteFoamFile on this same object.
                        var newFoamData = foamKitReader.ParseFoamFile(file);
                        var newItems = newFoamData.FoamItems;
                        var roiInfo = newFoamData.FileInfo;

                        // Make sure there are no ROIs in new foam that are outside the bounds of the spreadsheet
                        var errors = newItems.Where(roi => roi.type == FoamObject.gridText);
                        // Items of type gridText mark ROIs outside the spreadsheet bounds. Their
                        // descriptions are shown one at a time and the method returns, so files
                        // accepted earlier in this batch are not pushed either.
                        if (errors.Count() > 0)
                        {
                            foreach (FoamItemRoi x in errors)
                            {
                                MessageBox.Show(x.description);
                            }

                            return;
                        }

                        // Display new foam file
                        window.DisplayImage.Source = Painter.PaintFoamFileObjects(newItems);
                        // The preview is modal. Declining any file ends the loop and cancels the
                        // whole batch, rather than pushing only the files accepted so far.
                        result = window.ShowDialog();
                        if (result == true)
                        {
                            data.Add(new FoamFilePushData()
                            {
                                DrawerNum = drawerNum,
                                FoamReader = foamKitReader,
                                RoiItems = newItems,
                                RoiInfo = roiInfo
                            });
                        }
                        else
                        {
                            accepted = false;
                            break;
                        }
                    }

                    if (accepted)
                    {
                        // OnPushFoamCompleted closes this indicator again, on success or failure.
                        PleaseWaitRequest(true, Common.Resources.GUIStrings.UploadingFoamFile);

                        BackgroundWorker worker = new BackgroundWorker();
                        // The delegate captures the collected list; FoamFilePushToService runs on
                        // the worker thread and pushes the drawers in selection order.
                        worker.DoWork += delegate(object s, DoWorkEventArgs args) { FoamFilePushToService(data); };
                        worker.RunWorkerCompleted += OnPushFoamCompleted;
                        worker.RunWorkerAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.ERROR, "Failed to push foam file to box: {0}", ex);
                MessageBox.Show(Common.Resources.GUIStrings.CouldNotOpenFile);
            }
        }

        /// <summary>
        /// For each accepted drawer, aligns the tool positions in the new foam with the active
        /// inventory on the device, so tools already known keep their records, then writes, zips
        /// and pushes the file. Position changes are made on the FoamItemRoi objects themselves,
        /// which are the same objects held in newItems, so the changes reach the written file. A
        /// failed push rethrows, which stops the remaining drawers and reaches OnPushFoamCompleted
        /// as e.Error.
        /// </summary>
        private void FoamFilePushToService(List<FoamFilePushData> foamPushData)
        {
            foreach (FoamFilePushData data in foamPushData)
            {
                var drawerNum = data.DrawerNum;
                var foamKitReader = data.FoamReader;
                var newItems = data.RoiItems;
                var roiInfo = data.RoiInfo;
                Log.Write("Preparing to push foam file for drawer {0} to serial number {1}", drawerNum, SelectedDevice.SerialNumber);

                // Get active tools in current drawer retrieved from service
                var activeTools = mMediator.InventoryInSystemDisplay.Where(i => i.Device == SelectedDevice && i.Drawer == drawerNum);
                // activeTools is a lazy query that still includes deactivated tools and is used
                // again later for free positions. remainingActiveTools holds only active tools and
                // shrinks as each one is matched, so no inventory tool is claimed twice.
                var remainingActiveTools = activeTools.Where(t => !t.Deactivated).ToList();

                // Compare this with foam file being pushed
                var newTools = newItems.Where(item => item.type == FoamObject.roi || item.type == FoamObject.cutout).ToList();
                // Only roi and cutout items count as tools. unmatchedTools starts as a copy of
                // them and loses every tool that matches in the first pass.
                var unmatchedTools = new List<FoamItemRoi>(newTools);
                var removedTools = new List<FoamItemRoi>();
                var addedParts = new List<FoamItemRoi>();

                // Because the top shadow tool is drawer[num]kk0, we need to remove the k for drawer 10 - 14
                var drawer = "";
                if (drawerNum > 10) drawer = ((drawerNum - 9) * 10).ToString(); // 11 becomes 20, 12 becomes 30, etc.
                else drawer = drawerNum.ToString();

                foreach (var newTool in unmatchedTools)
                {
                    // The id is built by joining strings, not by arithmetic: prefix "3" and
                    // position 5 give 35, and prefix "20" with position 7 gives 207, not 27.
                    var newToolId = int.Parse(drawer + newTool.position.ToString());

                    // A tool only counts as already in place when both its computed id and its
                    // part number match an active tool. Each match is removed from remainingActiveTools so
                    // the same active tool cannot match a second time.
                    var idMatch = remainingActiveTools.Where(active => active.Id == newToolId && active.DefaultPartNumber == newTool.id);
                    if (idMatch.Count() > 0)
                    {
                        // Tool was found in same position
                        var matchId = idMatch.First().Id;
                        removedTools.Add(newTool);
                        remainingActiveTools.Remove(remainingActiveTools.Single(t => t.Id == matchId));
                    }
                }

                // Remove all tools from list that were succuessfully matched above
                // It is easier to make a list here and then remove them outside of for-loop because
                //   you cannot add or remove from a list being used in a foreach loop
                foreach (var removedTool in removedTools) unmatchedTools.Remove(removedTool);

                // Second pass: a tool whose id did not match, but whose part number is still
                // active on the device, is moved to that inventory tool's position so the existing
                // record keeps tracking it.
                foreach (FoamItemRoi newTool in unmatchedTools)
                {
                    // First, find if there already exists an InventoryDisplay with the same name
                    var nameMatch = remainingActiveTools.Where(active => active.DefaultPartNumber == newTool.id);
                    // No active tool with this part number is left, so the tool is new to the
                    // drawer and gets a free position in the step after this loop.
                    if (nameMatch.Count() == 0)
                    {
                        addedParts.Add(newTool);
                        continue; // Can't continue using the below logic
                    }

                    var matchId = nameMatch.First().Id;
                    // Strips the drawer prefix from the matched id to get its position; for
                    // example, id 207 with prefix "20" gives 7.
                    int matchPosition = int.Parse(matchId.ToString().Substring(drawer.Length));
                    var matchChildren = new List<FoamItemRoi>();
                    var newChildren = new List<FoamItemRoi>();

                    // FoamLibrary thinks we want to make this change: The first tool being swapped with a parent that is also switching, the new tool's children (if any) need to be updated.  
                    if (newTools.Any(i => i.position == matchPosition))
                    {
                        // Another new tool already sits at the target position, so it takes this
                        // tool's current position in exchange. Its children are collected before
                        // any parent value changes.
                        var newToolMatch = newTools.Single(roi => roi.position == matchPosition);

                        // newToolMatch is the problem.  Which children (if any) does it have? We'll need this below
                        if (newToolMatch.type == FoamObject.cutout)
                        {
                            matchChildren = newItems.Where(i => i.parent == newToolMatch.position).ToList();
                        }
                        // Swap position with matching tool
                        newToolMatch.position = newTool.position;
                    }
                    // This change doesn't exist outside of the if-block above, but it is still relevent because the new tool being swapping with must be taken into account as well. 
                    if (newTool.type == FoamObject.cutout)
                    {
                        // Both child lists are finished lists before either one is rewritten;
                        // otherwise children just moved to one position would be caught again by
                        // the other query. With this tool at 4 and the target at 9, children of 9
                        // move to 4 and children of 4 move to 9.
                        newChildren = newItems.Where(i => i.parent == newTool.position).ToList();
                    }
                    matchChildren.ForEach(ok => ok.parent = newTool.position);
                    newChildren.ForEach(nk => { nk.parent = matchPosition; });

                    newTool.position = matchPosition;
                    removedTools.Add(newTool);
                    // The matched inventory tool leaves the pool, so a later tool with the same
                    // part number goes to a different record or becomes an added part.
                    remainingActiveTools.Remove(remainingActiveTools.Single(at => at.Id == matchId));
                }

                var movedToolCount = addedParts.Count();
                if (movedToolCount > 0)
                {
                    // Determine unused positions
                    var allFoundPositions = activeTools.OrderBy(t => t.Id).Select(t => int.Parse(t.Id.ToString().Substring(drawer.Length))).ToArray();
                    // Positions of every tool in the drawer, deactivated ones included, sorted
                    // ascending. The loop walks i upward and compares it with the next used
                    // position. i - adjust is that index because no free position assigned so far
                    // appears in the array. With used positions [0,1,3] and two added parts, 0 and
                    // 1 are taken, 2 goes to the first part, 3 is taken, and 4 lies past the end
                    // of the array and goes to the second part.
                    int adjust = 0, i = 0;
                    var count = allFoundPositions.Count();
                    while(movedToolCount > adjust)
                    {
                        var index = i - adjust;
                        if (index >= count || allFoundPositions[index] != i)
                        {
                            // i is an unused position
                            if (addedParts[adjust].type == FoamObject.cutout)
                            {
                                // A cutout's children still hold its old position as their parent,
                                // so they are moved before the cutout's own position is
                                // overwritten on the next line.
                                var newKks = newItems.Where(k => k.parent == addedParts[adjust].position);
                                foreach (var item in newKks) item.parent = i;
                            }
                            addedParts[adjust++].position = i;
                        }
                        i++;
                    }
                }

                // Posting the foam file to service in form of streams below
                MemoryStream foamFileStream = new MemoryStream();
                MemoryStream zipStream = new MemoryStream();

                // The rewritten drawer file is written into memory. The stream is rewound before
                // zipping because writing leaves it at the end.
                foamKitReader.WriteFoamFile(foamFileStream, roiInfo, newItems, drawerNum);

                // Write string written in .txt drawer format 
                string DrawerNameHold = string.Format("Box_Config\\pending foam files\\drawer{0}.txt", drawerNum);

                // One zip per drawer, holding a single entry whose path sits under the Box_Config
                // pending foam files folder. The zip is saved into zipStream, which is what gets
                // pushed.
                using (ZipFile zip = new ZipFile())
                {
                    foamFileStream.Seek(0, SeekOrigin.Begin);
                    zip.AddEntry(DrawerNameHold, foamFileStream);
                    zip.Save(zipStream);
                }
                foamFileStream.Close();
                // The zip stream is closed whether or not the push succeeds. A failure is logged
                // and rethrown, so the worker reports it and later drawers are not pushed.
                try
                {
                    // Post single existing/first foam file from dialog to service
                    mMediator.mAdminUpdater.PushStreamToDevice(zipStream, SelectedDevice.SerialNumber);
                }
                catch (Exception ex)
                {
                    Log.Write(Log.Type.ERROR, "Failed to push stream to file: {0}", ex);
                    throw;
                }
                finally
                {
                    zipStream.Close();
                }
            }
        }
      
        /// <summary>
        /// Asks the service to refresh tool data for the selected box. A failure is logged and
        /// shown with the save-failure message.
        /// </summary>
        private void OnRefreshToolsInBoxClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            try
            {
                mMediator.mAdminUpdater.RefreshToolsInBox(SelectedDevice.SerialNumber);
            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.ERROR,"Failed: {0}", ex);
                MessageBox.Show(GUIStrings.FailedToSaveChanges);
            }
        }

        /// <summary>
        /// Restores the selected box's inventory to defaults only after a Yes answer; No and Cancel
        /// both stop here. The work runs on a BackgroundWorker behind the wait indicator.
        /// </summary>
        private void DeviceOnRestoreInventoryDefaults(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");

            if (SelectedDevice == null)
            {
                Log.Write("No device selected");
                return;
            }

            if (MessageBox.Show(Common.Resources.GUIStrings.InventoryDefaultRestoreWarning, "", MessageBoxButton.YesNoCancel) != MessageBoxResult.Yes)
            {
                Log.Write("Operation cancelled by user for device {0}", SelectedDevice == null ? "null" : SelectedDevice.SerialNumber);
                return;
            }

            // Block other actives in the admin gui and show please wait window
            PleaseWaitRequest(true, GUIStrings.InventoryDefaultRestoring);

            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += DeviceRestoreInventoryDefaultsWorker;
            worker.RunWorkerCompleted += DeviceOnRestoreInventoryDefaultsCompleted;
            // The serial number is passed as the worker argument, so the worker acts on the box
            // confirmed here even if the selection changes while it runs.
            worker.RunWorkerAsync(SelectedDevice.SerialNumber);
        }

        private void DeviceRestoreInventoryDefaultsWorker(object sender, DoWorkEventArgs e)
        {
            var serialNumber = (string)e.Argument;
            // The restore is recorded against the id of the employee logged in to this admin tool.
            var employeeId = mMediator.EmployeeCurrent.EmployeeCurrent.Id;

            mMediator.mAdminUpdater.InventoryRestoreDefaultsToService(serialNumber, employeeId);
        }

        private void DeviceOnRestoreInventoryDefaultsCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Application.Current.Dispatcher.BeginInvoke(
                new Action(() =>
                {
                    PleaseWaitRequest(false, GUIStrings.InventoryDefaultRestoring);
                }));

            // An exception thrown in the worker arrives here as e.Error. It is logged in full and
            // the user sees a generic failure message.
            if (e.Error != null)
            {
                Log.Write(Log.Type.ERROR, e.Error);
                MessageBox.Show(GUIStrings.FailedToExecute);
            }
            else
            {
                Log.Write("Completed");
            }
        }

        /// <summary>
        /// Opens the tag assignment window for every active tool on the selected box whose RFID tag
        /// is empty or whitespace, but only after checking that the user may edit tool info on that
        /// box.
        /// </summary>
        private void DeviceOnScanTagsForUnassignedToolsClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            if (!SelectedDevice.CanUserChangeToolInfo)
            {
                Log.Write("User did not have permissions to change tool info on selected device {0}", SelectedDevice.SerialNumber);
                MessageBox.Show(GUIStrings.ToolInfoEditPermissionWarning);
                return;
            }
            // Will want all tools that have no RFID Tag on the device
            var unassignedTags = mMediator.InventoryInSystemDisplay.Where(i => !i.Deactivated && i.Device == SelectedDevice && string.IsNullOrWhiteSpace(i.RfidTag)).ToList();

            if (unassignedTags.Count == 0)
            {
                Log.Write("There are no tools with unassigned tags on device {0}", SelectedDevice.SerialNumber);
                MessageBox.Show(GUIStrings.NoToolsWithUnassignedTagsWarning);
                return;
            }

            // The window opens modeless, with this window as its owner, and works on the list
            // built here.
            var reassignTags = new TagAdd(mMediator, unassignedTags) { Owner = this };
            reassignTags.Show();
        }

        /// <summary>
        /// Unlike the setters that compare first, this one raises PropertyChanged on every
        /// assignment, even when the value is unchanged.
        /// </summary>
        public bool BiometricEnrollmentActive
        {
            get { return mBiometricEnrollmentActive; }
            set 
            { 
                mBiometricEnrollmentActive = value;
                OnPropertyChanged("BiometricEnrollmentActive");
            }
        }
        #region Editing Employee Data

        public DranoRio.DisplayClasses.EmployeeDisplay SelectedEmployee
        {
            get { return mSelectedEmployee; }
            set
            {
                // Notification is raised only when the new value differs, so assigning the same
                // employee again does not trigger bound updates.
                if (mSelectedEmployee != value)
                {
                    mSelectedEmployee = value;
                    OnPropertyChanged("SelectedEmployee");
                }
            }
        }
        
        /// <summary>
        /// The handlers below read and modify this copy, not SelectedEmployee, when deactivating or
        /// starting a new employee.
        /// </summary>
        public DranoRio.DisplayClasses.EmployeeDisplay SelectedEmployeeEditCopy
        {
            get { return mSelectedEmployeeEditCopy; }
            set
            {
                if (mSelectedEmployeeEditCopy != value)
                {
                    mSelectedEmployeeEditCopy = value;
                    OnPropertyChanged("SelectedEmployeeEditCopy");
                }
            }
        }

        public bool SelectedEmployeeRelationshipsEdited
        {
            get { return mSelectedEmployeeRelationshipsEdited; }
            set
            {
                if (mSelectedEmployeeRelationshipsEdited != value)
                {
                    mSelectedEmployeeRelationshipsEdited = value;
                    OnPropertyChanged("SelectedEmployeeRelationshipsEdited");
                }
            }
        }

        public bool AddingNewEmployee
        {
            get { return mAddingNewEmployee; }
            set
            {
                if (mAddingNewEmployee != value)
                {
                    mAddingNewEmployee = value;
                    OnPropertyChanged("AddingNewEmployee");
                }
            }
        }

        /// <summary>
        /// Raises PropertyChanged on every assignment, without comparing to the old value.
        /// </summary>
        public bool EmployeeSelected
        {
            get { return mEmployeeSelected; }
            set
            {
                mEmployeeSelected = value;
                OnPropertyChanged("EmployeeSelected");
            }
        }

        public ImageSource EmployeeImageSource
        {
            get { return mEmployeeImageSource; }
            set
            {
                if (mEmployeeImageSource != value)
                {
                    mEmployeeImageSource = value;
                    OnPropertyChanged("EmployeeImageSource");
                }
            }
        }

        public bool EmployeeShowDeactivated
        {
            get { return mEmployeeShowDeactivated; }
            set
            {
                if (mEmployeeShowDeactivated != value)
                {
                    mEmployeeShowDeactivated = value;
                    OnPropertyChanged("EmployeeShowDeactivated");
                    // Changing the toggle re-runs EmployeeListViewFilter, which then shows either
                    // the deactivated employees or the active ones, never both.
                    EmployeeListView.Refresh();
                }
            }
        }

        /// <summary>
        /// Raises PropertyChanged on every assignment, without comparing to the old value.
        /// </summary>
        public bool BiometricsEnabled
        {
            get { return mBiometricsEnabled; }
            set 
            { 
                mBiometricsEnabled = value;
                OnPropertyChanged("BiometricsEnabled");
            }
        }

        #region Collection Views

        public System.ComponentModel.ICollectionView EmployeeListView
        {
            get { return mEmployeeListView; }
            set
            {
                mEmployeeListView = value;
                OnPropertyChanged("EmployeeListView");
            }
        }

        /// <summary>
        /// Filter for the employee list. It rejects non-employees, the web service account and
        /// employees whose deactivated state differs from the toggle, then applies the search text,
        /// then the visibility rules. An empty search box matches everyone because IndexOf with an
        /// empty string returns 0.
        /// </summary>
        public bool EmployeeListViewFilter(object item)
        {
            EmployeeDisplay employee = item as EmployeeDisplay;
            if (employee == null || 
                employee.Number == AdminConsts.WebService ||
                employee.Deactivated != EmployeeShowDeactivated)
            {
                return false;
            }

            // Index 0 of the search combo box searches names; any other index searches employee
            // numbers. Both searches ignore case.
            if (EmployeeSearchSelectComboBox.SelectedIndex == 0)
            {
                // Search by name
                if (employee.Name.IndexOf(EmployeeFilterBox.Text, StringComparison.OrdinalIgnoreCase) < 0)
                {
                    return false;
                }
            }
            else
            {
                // Search by number
                if (employee.Number.IndexOf(EmployeeFilterBox.Text, StringComparison.OrdinalIgnoreCase) < 0)
                {
                    return false;
                }
            }

            // A matching employee is shown if the editor may see the whole list, is that employee,
            // or shares a zone with them. A null zone never counts as shared.
            return mMediator.EmployeeCurrent.DisplayEmployeeList ||      // Can see the whole employee list
                mMediator.EmployeeCurrent.EmployeeCurrent == employee || // this employee is a partial restriction profile that has been opted out AND I AM THE EMPLOYEE, still see me
                (employee.Zone != null && employee.Zone == mMediator.EmployeeCurrent.EmployeeCurrent.Zone); // Employee is another user in the same zone as the editor.
        }

        public System.ComponentModel.ICollectionView EmployeeDeviceListView
        {
            get { return mEmployeeDeviceListView; }
            set
            {
                mEmployeeDeviceListView = value;
                OnPropertyChanged("EmployeeDeviceListView");
            }
        }

        /// <summary>
        /// Shows only device entries flagged as viewable to the current employee; anything that is
        /// not a DeviceDisplay is hidden.
        /// </summary>
        public bool EmployeeDeviceListViewFilter(object item)
        {
            DeviceDisplay device = item as DeviceDisplay;
            return (device != null && device.ViewableToCurrentEmployee);
        }

        public System.ComponentModel.ICollectionView EmployeeGroupListView
        {
            get { return mEmployeeGroupListView; }
            set
            {
                mEmployeeGroupListView = value;
                OnPropertyChanged("EmployeeGroupListView");
            }
        }

        public System.ComponentModel.ICollectionView EmployeeAdminProfilesListView
        {
            get { return mEmployeeAdminProfilesListView; }
            set
            {
                mEmployeeAdminProfilesListView = value;
                OnPropertyChanged("EmployeeAdminProfilesListView");
            }
        }

        public System.ComponentModel.ICollectionView EmployeeNotificationsList
        {
            get { return mEmployeeNotificationsList; }
            set
            {
                mEmployeeNotificationsList = value;
                OnPropertyChanged("EmployeeNotificationsList");
            }
        }

        /// <summary>
        /// Shows notifications tied to the selected employee directly, or to any group that
        /// employee has access to. With no employee selected, the list is empty.
        /// </summary>
        private bool EmployeeTabNotificationsFilter(object item)
        {
            NotificationDisplay notification = item as NotificationDisplay;
            if (notification == null)
            {
                return false;
            }

            if (SelectedEmployee == null)
            {
                return false;
            }

            if (notification.AssociatedEmployee == SelectedEmployee)
            {
                return true;
            }

            if (SelectedEmployee.GroupAccess.Any(g => g.Group == notification.AssociatedEmployeeGroup))
            {
                return true;
            }

            return false;
        }

        public System.ComponentModel.ICollectionView EmployeeZonesView
        {
            get { return mEmployeeZonesView; }
            set
            {
                mEmployeeZonesView = value;
                OnPropertyChanged("EmployeeZonesView");
                
            }
        }


        #endregion

        private void EmployeeOnSaveChangesClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            EmployeeSaveChanges();
        }

        private void EmployeeOnClearChangesClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            EmployeeClearChanges();
        }

        /// <summary>
        /// Starts a blank employee record, unless one is already being added or pending edits have
        /// not been resolved.
        /// </summary>
        private void EmployeeOnNewUserClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            if (AddingNewEmployee ||
                !EmployeeAreEditsResolved())
            {
                return;
            }

            EmployeesListBox.SelectedItem = null;
            // Id -1 marks an employee with no saved record yet. It starts with the
            // admin-toolbox-only profile and the editor's own zone.
            EmployeeDisplay newEmployee = new EmployeeDisplay(-1,
                              string.Empty,
                              string.Empty,
                              string.Empty,
                              string.Empty,
                              string.Empty,
                              null,
                              false,
                              string.Empty,
                              null,
                              null,
                              null,
                              DefaultProfile.AdminToolboxOnlyAccessProfile,
                              null,
                              null,
                              null,
                              EmployeeCurrent.EmployeeCurrent.Zone, // Will be default
                              EmployeeCurrent);

            EmployeeUpdateDisplayForSelectionChanged(newEmployee);
            AddingNewEmployee = true;
            // The edit copy is flagged as changed before anything is typed, so the blank record
            // counts as an unsaved edit.
            SelectedEmployeeEditCopy.IsChanged = true;

            LastNameBox.Focus();
        }

        /// <summary>
        /// Toggles the selected employee's active state and saves at once. Deactivating needs
        /// confirmation and clears the badge; reactivating has no prompt and does not set a badge
        /// back.
        /// </summary>
        private void EmployeeOnDeactivateClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            if (EmployeesListBox.SelectedItem != null)
            {
                // The logged-in employee can neither deactivate nor reactivate their own record;
                // the check runs before either branch.
                if (SelectedEmployeeEditCopy.Id == mMediator.EmployeeCurrent.EmployeeCurrent.Id)
                {
                    MessageBox.Show(GUIStrings.CantDeleteYourself);
                    return;
                }

                if (!SelectedEmployeeEditCopy.Deactivated)
                {
                    if (MessageBox.Show(GUIStrings.DeactivateEmployeePrompt, GUIStrings.Warning,
                        MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        SelectedEmployeeEditCopy.Deactivated = true;
                        SelectedEmployeeEditCopy.Badge = null;
                        EmployeeSaveChanges();
                    }
                }
                else
                {
                    SelectedEmployeeEditCopy.Deactivated = false;
                    EmployeeSaveChanges();
                }
            }
        }

        #endregion
    }
}
