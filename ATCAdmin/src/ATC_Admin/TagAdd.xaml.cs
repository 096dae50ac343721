/*
 * Lets the user assign RFID tags to a list of inventory items one at a time and then saves the
 * changed tags through the mediator's admin updater. The constructor wraps each item in an
 * InventoryTagChange that remembers its list index and holds an editable copy of its tag, and
 * exposes them through a filtered collection view. Scanning or typing into the tag box, then
 * pressing Return or Next or Previous, runs TagValidityCheck before the selection moves. Saving
 * runs on a BackgroundWorker, reports progress back to the UI thread, and closes the window when
 * it finishes. The mEditing flag decides whether closing the window asks to save.
 */
using DranoRio.DisplayClasses;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Media;
using System.Text;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using AlriTra.Common;
using Common.Resources;
using ATC_Admin.BusinessClasses;
using System.ServiceModel;
using AtcDataContracts;

namespace ATC_Admin
{
    /// <summary>
    /// A window to allow a user to enter tags to assign to all tools in a group of tools.
    /// </summary>
    public partial class TagAdd : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Supplies the current employee, the system-wide inventory used for duplicate checks, the
        /// user defined fields and the updater that sends saves to the service.
        /// </summary>
        private AdminMediator mMediator;
        private ICollectionView mTagCollectionView;
        /// <summary>
        /// Holds every item passed in, in the original order; the collection view filters this list
        /// but never reorders or removes from it.
        /// </summary>
        private List<InventoryTagChange> mInventoryList;
        /// <summary>
        /// Becomes true on the first key press after an item is selected, so only that first key
        /// clears the old tag; it is reset when the selection changes or a conflict is found.
        /// </summary>
        private bool mScanningTag = false;
        /// <summary>
        /// The item's NewTag at the moment it was selected, used to restore the tag after a
        /// conflict and to detect that the last blank tag was just filled.
        /// </summary>
        private string mSavedTag = null;
        /// <summary>
        /// Set by any accepted edit or clear; while true, closing the window asks whether to save.
        /// </summary>
        private bool mEditing = false;
        private bool mSavingChanges = false;
        private string mTotalItems = null;

        #region Public properties

        /// <summary>
        /// When a user chooses to save changes while in this window, this will show the current status of the save while it's taking place. 
        /// </summary>
        public bool SavingChanges
        {
            get { return mSavingChanges; }
            set
            {
                mSavingChanges = value;
                OnPropertyChanged("SavingChanges");
            }
        }

        /// <summary>
        /// A display for X of Y in the UI so the user knows their progress through the list of items
        /// </summary>
        public string TotalItems
        {
            get
            {
                return mTotalItems;
            }
            set
            {
                mTotalItems = value;
                OnPropertyChanged("TotalItems");
            }
        }

        private bool mAssignedItemSkip = false;
        /// <summary>
        /// Changing this refreshes the view so InventoryFilter is reapplied at once.
        /// </summary>
        public bool AssignedItemSkip
        {
            get { return mAssignedItemSkip; }
            set
            {
                mAssignedItemSkip = value;
                mTagCollectionView.Refresh();
                OnPropertyChanged("AssignedItemSkip");
            }
        }

        /// <summary>
        /// Computed on every read, so code that changes a NewTag raises a change notification for
        /// this property by hand.
        /// </summary>
        public bool UnassignedTagExists
        {
            get
            {
                return mInventoryList.Any(i => string.IsNullOrWhiteSpace(i.NewTag));
            }
        }

        private InventoryTagChange mSelectedInventory = null;
        /// <summary>
        /// Selecting an item ends any scan in progress, clears the error text, records the item's
        /// tag for later restore and puts the keyboard focus in the tag box ready for the next
        /// scan.
        /// </summary>
        public InventoryTagChange SelectedInventory
        {
            get { return mSelectedInventory; }
            set
            {
                mSelectedInventory = value;
                mScanningTag = false;
                ErrorMessage = null;
                mSavedTag = SelectedInventory.NewTag;
                OnPropertyChanged("SelectedInventory");
                RfidTag.Focus();
            }
        }

        private string mErrorMessage = null;
        public string ErrorMessage
        {
            get { return mErrorMessage; }
            set
            {
                mErrorMessage = value;
                OnPropertyChanged("ErrorMessage");
            }
        }
        #endregion

        #region Construction
        public TagAdd(AdminMediator mediator, List<InventoryDisplay> inventoryList)
        {
            // The input list is wrapped item by item, so position i in mInventoryList matches
            // index i of inventoryList.
            Log.Write("Launching with {0} items to assign to RFID tags", inventoryList.Count());
            mMediator = mediator;
            mInventoryList = new List<InventoryTagChange>();
            for (int i = 0; i < inventoryList.Count; ++i)
            {
                mInventoryList.Add(new InventoryTagChange(inventoryList[i], i));
            }
            this.mTagCollectionView = new CollectionViewSource() { Source = mInventoryList }.View;
            this.mTagCollectionView.Filter = InventoryFilter;
            this.TotalItems = mInventoryList.Count().ToString();
            InitializeComponent();
            DataContext = this;
            // The title and border elements bind to the mediator's user defined field definitions,
            // while the field values themselves bind back to this window.
            UserDefinedFieldTitleTool01Border.DataContext = mMediator.UserDefinedFields;
            UserDefinedFieldTool01Border.DataContext = mMediator.UserDefinedFields;
            UserDefinedFieldTool01.DataContext = this;
            UserDefinedFieldTitleTool02Border.DataContext = mMediator.UserDefinedFields;
            UserDefinedFieldTool02Border.DataContext = mMediator.UserDefinedFields;
            UserDefinedFieldTool02.DataContext = this;
            // The first selection is made after InitializeComponent, because the SelectedInventory
            // setter focuses the RfidTag element that InitializeComponent creates.
            mTagCollectionView.MoveCurrentToFirst();
            SelectedInventory = (InventoryTagChange)mTagCollectionView.CurrentItem;
        }
        #endregion

        #region Event handlers
        /// <summary>
        /// Handle the visible items to show just those that do not have a tag only if the Skip Assigned Items checkbox has been checked,
        /// otherwise this will show all items in the list.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private bool InventoryFilter(object item)
        {
            InventoryTagChange i = item as InventoryTagChange;
            // With the skip box unchecked every item passes; with it checked only items whose
            // NewTag is null, empty or whitespace stay visible.
            return (!AssignedItemSkip || string.IsNullOrWhiteSpace(i.NewTag));
        }

        private void OnSaveChangesClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            SaveChanges();
        }

        private void SaveChanges()
        {
            // The wait screen and SavingChanges flag cover the window while the worker runs;
            // SaveChangesOnFinished collapses the screen and closes the window.
            this.PleaseWaitScreen.Visibility = Visibility.Visible;
            this.SavingChanges = true;
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += SaveChangesWorker;
            worker.RunWorkerCompleted += SaveChangesOnFinished;
            worker.RunWorkerAsync();
        }

        private void SaveChangesWorker(object sender, DoWorkEventArgs e)
        {
            // Read once so every update in this save is recorded against the same employee.
            int userId = mMediator.EmployeeCurrent.EmployeeCurrent.Id;
            foreach (InventoryTagChange change in mInventoryList)
            {
                string tag = change.NewTag;
                InventoryDisplay inventory = change.Item;
                // Items whose original and new tags are both blank are skipped, so a null tag and
                // an empty tag never cause an update.
                if (!string.IsNullOrWhiteSpace(tag) || !string.IsNullOrWhiteSpace(inventory.RfidTag))
                {
                    // Uses an ordinal, case-sensitive compare: an original tag "ABC" with a new
                    // tag "abc" is sent, and an original "X" with a new tag of null is sent with a
                    // null Tag.
                    if (!string.Equals(tag, inventory.RfidTag))
                    {
                        WcfTool tool = inventory.ToWcf();
                        tool.Tag = tag;
                        try
                        {
                            Log.Write("Saving inventory item {0}", tool.LogInfo());
                            mMediator.mAdminUpdater.UpdateInventoryToService(tool, userId);
                        }
                        catch (FaultException<AtcFault> ex)
                        {
                            Log.Write(AlriTra.Common.Log.Type.Critical, ex);
                            MessageBox.Show(string.Format("{0}: {1} => {2}/{3}/{4}", GUIStrings.FailedToSaveChanges, ex.Detail.Message,
                                inventory.Device.DeviceId, inventory.PartNumber, inventory.Id));
                        }
                        catch (Exception ex)
                        {
                            Log.Write(AlriTra.Common.Log.Type.Critical, ex);
                            MessageBox.Show(GUIStrings.FailedToSaveTagChanges);
                            // Any other exception stops the loop and reaches SaveChangesOnFinished
                            // through e.Error.
                            throw;
                        }
                    }
                }
                // The worker runs off the UI thread, so the progress bar update is queued to the
                // dispatcher.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Gives the share of the whole list done so far; for example the item at
                    // Position 1 of 3 gives 100 * 2 / 3, about 66.7.
                    this.ScanProgressBar.Value = (double)(100 * (change.Position + 1)) / (mInventoryList.Count);
                }));
            }
        }

        private void SaveChangesOnFinished(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                Log.Write(AlriTra.Common.Log.Type.Critical, "Error from background: {0}", e.Error);
            }
            else
            {
                Log.Write("Save changes completed");
            }
            // The handlers are detached before Dispose so the worker holds no references back to
            // this window.
            BackgroundWorker worker = sender as BackgroundWorker;
            if (worker != null)
            {
                worker.RunWorkerCompleted -= SaveChangesOnFinished;
                worker.DoWork -= SaveChangesWorker;
                worker.Dispose();
            }
            this.PleaseWaitScreen.Visibility = Visibility.Collapsed;
            // Cleared before Close so OnClosing does not ask the save question a second time.
            mEditing = false;
            Close();
        }

        private void OnBackClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            // Close goes through OnClosing, which asks to save if anything was edited.
            Close();
        }

        private void OnTagClearClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            mEditing = true;
            SelectedInventory.NewTag = null;
            // UnassignedTagExists is computed, so clearing a tag has to announce the change
            // itself.
            OnPropertyChanged("UnassignedTagExists");
        }

        /// <summary>
        /// User clicked next button.  Move to the next piece of equipment in the view. 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnNextClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            NextItem();
        }

        private void OnPreviousClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User input");
            // If the current tag conflicts, the selection stays on this item and shows the error.
            if (TagValidityCheck())
            {
                mTagCollectionView.MoveCurrentToPrevious();
                // Moving back from the first visible item wraps to the last one.
                if (mTagCollectionView.IsCurrentBeforeFirst)
                {
                    mTagCollectionView.MoveCurrentToLast();
                }
                SelectedInventory = (InventoryTagChange)mTagCollectionView.CurrentItem;
            }
        }

        /// <summary>
        /// Move to the next item in the list, cycling back to the first when we hit the end. 
        /// </summary>
        private void NextItem()
        {
            if (TagValidityCheck())
            {
                mTagCollectionView.MoveCurrentToNext();
                // Moving past the last visible item wraps to the first one.
                if (mTagCollectionView.IsCurrentAfterLast)
                {
                    mTagCollectionView.MoveCurrentToFirst();
                }
                SelectedInventory = (InventoryTagChange)mTagCollectionView.CurrentItem;
            }
        }

        /// <summary>
        /// Check the user scanned tag to see if it is valid.  This can be called to save typing overhead for user input validity checking.
        /// </summary>
        /// <returns>a boolean to check if the tag is valid for entry.</returns>
        private bool TagValidityCheck()
        {
            return TagValidityCheck(false);
        }

        /// <summary>
        /// Check the user scanned tag to see if it is valid.
        /// </summary>
        /// <returns>a boolean to check if the tag is valid for entry.</returns>
        private bool TagValidityCheck(bool overrideCheckForLastOne)
        {
            Log.Write("Validating tag {0} for tool {1}/{2}/{3}", SelectedInventory.NewTag, SelectedInventory.Item.Device.DeviceId, SelectedInventory.Item.PartNumber, SelectedInventory.Item.Id);
            // This function returns true if [OK], or false if [NOT OK]
            bool retVal = false;

            // Check All currently assigned tags for a duplicate
            InventoryDisplay conflictingInventory = mMediator.InventoryInSystemDisplay.FirstOrDefault(i => !string.IsNullOrWhiteSpace(i.RfidTag)
                && i.RfidTag.Equals(SelectedInventory.NewTag, StringComparison.OrdinalIgnoreCase) && i != SelectedInventory.Item);
            if (conflictingInventory != null)
            {
                Log.Write("Tag {0} was already assigned to another tool. {1} / {2} / {3}", SelectedInventory.NewTag,
                    conflictingInventory.Device.DeviceId, conflictingInventory.PartNumber, conflictingInventory.Id);
            }


            // If we didn't find a conflict with the existing tags,
            // Check Changed tags for a duplicate
            if (conflictingInventory == null && !string.IsNullOrWhiteSpace(SelectedInventory.NewTag))
            {
                // Compares against the other items' NewTag values from this session, so two items
                // given the same new tag are caught before anything is saved.
                conflictingInventory = mInventoryList
                    .Where(i => i != SelectedInventory && i.NewTag != null && i.NewTag.Equals(SelectedInventory.NewTag, StringComparison.OrdinalIgnoreCase))
                    .Select(i => i.Item).FirstOrDefault();
                if (conflictingInventory != null)
                {
                    Log.Write("Tag {0} was already entered during this session. {1} / {2} / {3}", SelectedInventory.NewTag,
                        conflictingInventory.Device.DeviceId, conflictingInventory.PartNumber, conflictingInventory.Id);
                }
            }

            if (conflictingInventory != null)
            {
                StringBuilder errorText = new StringBuilder();
                errorText.AppendLine(GUIStrings.TagAlreadyAssigned);
                errorText.AppendLine(string.Format("{0} = {1}", GUIStrings.TagScanned, SelectedInventory.NewTag));
                errorText.AppendLine(string.Format("{0} = {1} / {2} / {3}", GUIStrings.ConflictingTool, conflictingInventory.Device.DeviceId, conflictingInventory.PartNumber, conflictingInventory.Id));
                ErrorMessage = errorText.ToString();
                Log.Write("User scanned a tag that has been previously assigned: Tag={0}; Conflicting Tool={1}/{2}/{3}",
                    SelectedInventory.NewTag, conflictingInventory.Device.DeviceId, conflictingInventory.PartNumber, conflictingInventory.Id);
                SystemSounds.Hand.Play();
                // Puts back the tag the item had when it was selected, not the last good scan.
                SelectedInventory.NewTag = mSavedTag;
                mScanningTag = false;
            }
            else
            {
                mEditing = true;
                if (!overrideCheckForLastOne)
                {
                    // Runs only when no item has a blank tag left.
                    if (!mInventoryList.Any(i => string.IsNullOrWhiteSpace(i.NewTag)))
                    {
                        // The prompt appears only when this item had no tag when selected, meaning
                        // this check just filled the last gap; for example, with A tagged and B
                        // blank, scanning a tag for B triggers it, while later editing A does not.
                        if (string.IsNullOrWhiteSpace(mSavedTag))
                        {
                            SystemSounds.Exclamation.Play();
                            MessageBoxResult createResult = MessageBox.Show(GUIStrings.TagAssignedToAll, "", MessageBoxButton.YesNo);
                            if (createResult == MessageBoxResult.Yes)
                            {
                                Log.Write("User chose to save changes");
                                SaveChanges();
                            }
                            else
                            {
                                Log.Write("User chose not to save changes");
                            }
                        }
                        // Turns the filter off once nothing is blank, so the view shows all items
                        // again.
                        AssignedItemSkip = false;
                    }
                    OnPropertyChanged("UnassignedTagExists");
                    if (AssignedItemSkip)
                    {
                        // Refreshing with the filter on removes the item that was just tagged from
                        // the visible list.
                        mTagCollectionView.Refresh();
                    }
                }
                retVal = true;
            }
            return retVal;
        }

        private void RfidTag_KeyDown(object sender, KeyEventArgs e)
        {
            // Return ends a scan, since a scanner types the tag and then Return; this validates
            // and moves to the next item.
            if (e.Key == Key.Return)
            {
                NextItem();
            }
            else
            {
                // Only the first key of a new scan clears the old tag, so the scanned text
                // replaces the stored tag instead of being added to it.
                if (!mScanningTag)
                {
                    SelectedInventory.NewTag = null;
                    mScanningTag = true;
                    mEditing = true;
                }
            }
        }

        private void OnClosing(object sender, CancelEventArgs e)
        {
            // Closing without any edit closes at once without asking.
            if (mEditing)
            {
                MessageBoxResult result = MessageBox.Show(GUIStrings.SaveChangesPrompt, "", MessageBoxButton.YesNoCancel);
                if (result == MessageBoxResult.Yes)
                {
                    Log.Write("User chose to save their changes");
                    // The current tag is checked only if a scan was in progress; after a failed
                    // check nothing is saved and the window stays open with the error shown.
                    if (!mScanningTag || TagValidityCheck(true))
                    {
                        SaveChanges();
                    }
                    else
                    {
                        Log.Write("Current tag failed validity check.  Cancelling save.");
                    }
                    // This close is always cancelled after Yes, because SaveChangesOnFinished
                    // closes the window again once the save ends.
                    e.Cancel = true;
                }
                else if (result == MessageBoxResult.Cancel)
                {
                    Log.Write("User chose to cancel");
                    e.Cancel = true;
                }
                else
                {
                    // Choosing No lets the window close and the changes are lost.
                    Log.Write("User chose to not save changes");
                }
            }
        }
        #endregion
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Pairs one inventory display item with its position in the input list and the tag being
        /// edited for it, starting from the item's stored RfidTag.
        /// </summary>
        public class InventoryTagChange : INotifyPropertyChanged
        {
            private readonly InventoryDisplay mItem;
            private readonly int mPosition;
            private string mNewTag;

            public InventoryDisplay Item
            {
                get { return mItem; }
            }
            /// <summary>
            /// Zero-based index into the input list, used by the save worker to compute progress.
            /// </summary>
            public int Position
            {
                get { return mPosition; }
            }

            /// <summary>
            /// One-based form of Position for display, so the first item shows "1".
            /// </summary>
            public string PositionString
            {
                get { return (mPosition + 1).ToString(); }
            }
            /// <summary>
            /// Raises a change notification so the bound tag box follows scans, clears and
            /// restores.
            /// </summary>
            public string NewTag
            {
                get { return mNewTag; }
                set
                {
                    mNewTag = value;
                    OnPropertyChanged("NewTag");
                }
            }
            public InventoryTagChange(InventoryDisplay item, int position)
            {
                mItem = item;
                mPosition = position;
                mNewTag = item.RfidTag;

            }

            public event PropertyChangedEventHandler PropertyChanged;

            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
        }
    }
}
