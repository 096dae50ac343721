/*
 * Holds a tool alias for display and editing: its part number, description, verification flag,
 * image time, a collection of default part numbers and the inventory items linked to it. Assigning
 * InventoryAssigned notifies each added, kept or dropped inventory item, while
 * InitializeAssociations can also fill the lists without notifying them. Update merges server data
 * by first updating untouched fields of the open edit copy, then this object's scalars, then its
 * relationships. ToWcf turns the result back into a service object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AtcDataContracts;

namespace DranoRio.DisplayClasses
{
    #region InventoryAliasDisplay
    public class InventoryAliasDisplay : EditableCopy
    {
        #region Fields
        #region Continuously Observed Fields
        private int mId;
        private string mPartNumber;
        //! CAPTION #TOOL_DESCRIPTION
        private string mDescription;
        private bool mVerificationRequired;
        private DateTime? mImageUpdateTime;
        /// <summary>
        /// InitializeAssociations and the edit copy merge refill this collection in place, while
        /// the property setter replaces it with the assigned instance.
        /// </summary>
        private RangeObservableCollection<string> mDefaultPartNumbersAssigned = new RangeObservableCollection<string>();
        #endregion

        #region Relationship Fields
        private List<InventoryDisplay> mInventoryAssigned = new List<InventoryDisplay>();
        #endregion
        #endregion

        #region Properties
        #region Continuously Observed
        public int Id
        {
            get { return mId; }
        }

        //! CAPTION #TOOL_PART_NUMBER
        public string PartNumber
        {
            get { return mPartNumber; }
            set
            {
                if (value != mPartNumber)
                {
                    mPartNumber = value;
                    OnPropertyChanged("PartNumber");
                }
            }
        }

        public string Description
        {
            get { return mDescription; }
            set
            {
                if (value != mDescription)
                {
                    mDescription = value;
                    OnPropertyChanged("Description");
                }
            }
        }

        //! CAPTION #TOOL_VERIFICATION
        public bool VerificationRequired
        {
            get { return mVerificationRequired; }
            set
            {
                if (value != mVerificationRequired)
                {
                    mVerificationRequired = value;
                    OnPropertyChanged("VerificationRequired");
                }
            }
        }

        public DateTime? ImageUpdateTime
        {
            get { return mImageUpdateTime; }
            set
            {
                if (value != mImageUpdateTime)
                {
                    mImageUpdateTime = value;
                    OnPropertyChanged("ImageUpdateTime");
                }
            }
        }

        //! CAPTION #DEFAULT_PART_NUMBERS
        public RangeObservableCollection<string> DefaultPartNumbersAssigned
        {
            get { return mDefaultPartNumbersAssigned; }
            // Notifies even when the same collection is assigned again.
            set
            {
                mDefaultPartNumbersAssigned = value;
                OnPropertyChanged("DefaultPartNumbersAssigned", true);
            }
        }
        #endregion

        #region Relationship
        public List<InventoryDisplay> InventoryAssigned
        {
            get { return mInventoryAssigned; }
            set
            {
                // Every item in the new list is told it holds this alias, including ones already
                // present, then each item found only in the old list is told it no longer does.
                foreach (InventoryDisplay inventory in value)
                {
                    inventory.ChangeAliasAssociation(this, true);
                }
                foreach (InventoryDisplay inventoryDelta in mInventoryAssigned.Except(value))
                {
                    inventoryDelta.ChangeAliasAssociation(this, false);
                }
                mInventoryAssigned = value;
            }
        }
        #endregion
        #endregion

        #region Constructors
        /// <summary>
        /// The service ToolName becomes Description.
        /// </summary>
        public InventoryAliasDisplay(WcfToolAlias toolAlias)
            : this(toolAlias.Id, toolAlias.ToolName, toolAlias.PartNumber, toolAlias.VerificationRequired, toolAlias.ImageUpdated)
        { }

        public InventoryAliasDisplay(int id, string description, string partNumber, bool verificationRequired, DateTime? imageUpdateTime)
        {
            mId = id;
            mDescription = description;
            mPartNumber = partNumber;
            mVerificationRequired = verificationRequired;
            mImageUpdateTime = imageUpdateTime;
        }
        #endregion

        /// <summary>
        /// Default part numbers match case-insensitively, so "ab-1" matches "AB-1"; the result is
        /// false whenever InventoryAssigned is null.
        /// </summary>
        public bool IsAppliedToDefaultPartNumber(string defaultPartNumber)
        {
            return InventoryAssigned != null && mDefaultPartNumbersAssigned.Any(d => d.Equals(defaultPartNumber, StringComparison.OrdinalIgnoreCase));
        }

        #region Editing
        protected override object MakeEditCopy()
        {
            // The copy shares this object's inventory list instance, assigned without
            // notifications, but gets its own collection filled from a snapshot of the default
            // part numbers.
            InventoryAliasDisplay copy = new InventoryAliasDisplay(mId, mDescription, mPartNumber, mVerificationRequired, mImageUpdateTime);
            copy.InitializeAssociations(InventoryAssigned, mDefaultPartNumbersAssigned.ToList(), false);
            return copy;
        }

        /// <summary>
        /// Unlike group copying, Id is copied too; relationships and default part numbers are left
        /// untouched.
        /// </summary>
        protected override void ShallowCopyFrom(object copy)
        {
            InventoryAliasDisplay mCopy = (InventoryAliasDisplay)copy;
            mId = mCopy.mId;
            mDescription = mCopy.mDescription;
            mPartNumber = mCopy.mPartNumber;
            mVerificationRequired = mCopy.mVerificationRequired;
            mImageUpdateTime = mCopy.mImageUpdateTime;
        }
        #endregion

        #region WCF
        public WcfToolAlias ToWcf()
        {
            // OriginalId is set to the current Id, and default part numbers go out as an array
            // snapshot.
            return new WcfToolAlias() { Id = this.Id, OriginalId = this.Id, PartNumber = this.PartNumber, ToolName = this.Description, VerificationRequired = this.VerificationRequired, ImageUpdated = this.mImageUpdateTime, DefaultPartNumbers = mDefaultPartNumbersAssigned.ToArray() };
        }
        #endregion

        #region Specialized Use
        /// <summary>
        /// Required for Initializing/Updating Data
        /// </summary>
        public void InitializeAssociations(List<InventoryDisplay> inventory, List<string> defaultPartNumbers, bool addingNewItemToList)
        {
            // Both branches refill the existing part number collection rather than replacing it,
            // so anything bound to that collection keeps seeing it. Only this branch goes through
            // the InventoryAssigned setter and notifies the inventory items.
            if (addingNewItemToList)
            {
                mDefaultPartNumbersAssigned.Clear();
                mDefaultPartNumbersAssigned.AddRange(defaultPartNumbers);
                InventoryAssigned = inventory;
            }
            else
            {
                mInventoryAssigned = inventory;
                mDefaultPartNumbersAssigned.Clear();
                mDefaultPartNumbersAssigned.AddRange(defaultPartNumbers);
            }
        }
        #endregion

        #region Updating Methods
        /// <summary>
        /// Merges server values into the open edit copy only where the copy still equals this
        /// object's current value, keeping edits made in the copy. Id is the exception and is
        /// always overwritten.
        /// </summary>
        private void PostUpdatesToEditCopy(InventoryAliasDisplay update)
        {
            InventoryAliasDisplay mCopy = (InventoryAliasDisplay)EditCopy;

            if (mCopy != null)
            {
                mCopy.mId = update.mId;

                if (mCopy.mDescription == mDescription)
                {
                    mCopy.mDescription = update.mDescription;
                }

                if (mCopy.mPartNumber == mPartNumber)
                {
                    mCopy.mPartNumber = update.mPartNumber;
                }

                if (mCopy.mVerificationRequired == mVerificationRequired)
                {
                    mCopy.mVerificationRequired = update.mVerificationRequired;
                }

                if (mCopy.mImageUpdateTime == mImageUpdateTime)
                {
                    mCopy.mImageUpdateTime = update.mImageUpdateTime;
                }

                // The lists count as unchanged when each contains every item of the other. Order
                // and duplicate counts are ignored, so for example [A, B, B] matches [B, A]. The
                // copy's own collection is then refilled with the update's items.
                if (mCopy.mDefaultPartNumbersAssigned.Except(mDefaultPartNumbersAssigned).Count() == 0 && mDefaultPartNumbersAssigned.Except(mCopy.mDefaultPartNumbersAssigned).Count() == 0)
                {
                    // The update's items are snapshotted first, so clearing the copy's collection
                    // cannot lose them even if both refer to the same collection.
                    List<string> updatedPartNumbers = update.mDefaultPartNumbersAssigned.ToList();
                    mCopy.mDefaultPartNumbersAssigned.Clear();
                    mCopy.mDefaultPartNumbersAssigned.AddRange(updatedPartNumbers);
                }
                mCopy.Refresh();
            }
        }

        private void UpdateRelationshipsFrom(InventoryAliasDisplay update)
        {
            // Assigns the update's collection instance itself, so this object and the update share
            // it afterwards.
            DefaultPartNumbersAssigned = update.DefaultPartNumbersAssigned;
            InventoryAssigned = update.InventoryAssigned;
        }

        public void Update(InventoryAliasDisplay update)
        {
            // This step must come first because it compares the copy against this object's values
            // before ShallowCopyFrom overwrites them.
            PostUpdatesToEditCopy(update);
            ShallowCopyFrom(update);
            UpdateRelationshipsFrom(update);
            Refresh();
        }
        #endregion
    }
    #endregion
}
