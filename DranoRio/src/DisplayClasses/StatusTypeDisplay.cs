using System;
using AtcDataContracts;

namespace DranoRio.DisplayClasses
{
    /// <summary>
    /// Screen model of a tool status type (see WcfStatusType): its names, colour, the hardware it
    /// applies to and the workflow it triggers.
    /// </summary>
    public class StatusTypeDisplay : EditableCopy
    {
        readonly int mId;
        public int Id { get { return mId; } }

        LocalizedStringDisplay mNameCommon;
        public LocalizedStringDisplay NameCommon
        {
            get { return mNameCommon; }
            set
            {
                if (mNameCommon != value)
                {
                    mNameCommon = value;
                    OnPropertyChanged("NameCommon");
                }
            }
        }

        LocalizedStringDisplay mNameAbbreviation;
        public LocalizedStringDisplay NameAbbreviation
        {
            get { return mNameAbbreviation; }
            set
            {
                if (mNameAbbreviation != value)
                {
                    mNameAbbreviation = value;
                    OnPropertyChanged("NameAbbreviation");
                }
            }
        }

        string mBackgroundColor;
        public string BackgroundColor
        {
            get { return mBackgroundColor; }
            set
            {
                if (mBackgroundColor != value)
                {
                    mBackgroundColor = value;
                    OnPropertyChanged("BackgroundColor");
                }
            }
        }

        bool mToolboxEnabled;
        public bool ToolboxEnabled
        {
            get { return mToolboxEnabled; }
            set
            {
                if (mToolboxEnabled != value)
                {
                    mToolboxEnabled = value;
                    OnPropertyChanged("ToolboxEnabled");
                }
            }
        }
        bool mLockerEnabled;
        public bool LockerEnabled
        {
            get { return mLockerEnabled; }
            set
            {
                if (mLockerEnabled != value)
                {
                    mLockerEnabled = value;
                    OnPropertyChanged("LockerEnabled");
                }
            }
        }
        bool mRfidToolboxEnabled;
        public bool RfidToolboxEnabled
        {
            get { return mRfidToolboxEnabled; }
            set
            {
                if (mRfidToolboxEnabled != value)
                {
                    mRfidToolboxEnabled = value;
                    OnPropertyChanged("RfidToolboxEnabled");
                }
            }
        }
        bool mToolCribEnabled;
        public bool ToolCribEnabled
        {
            get { return mToolCribEnabled; }
            set
            {
                if (mToolCribEnabled != value)
                {
                    mToolCribEnabled = value;
                    OnPropertyChanged("ToolCribEnabled");
                }
            }
        }
        bool mIssuedWarning;
        public bool IssuedWarning
        {
            get { return mIssuedWarning; }
            set
            {
                if (mIssuedWarning != value)
                {
                    mIssuedWarning = value;
                    OnPropertyChanged("IssuedWarning");
                }
            }
        }
        bool mGenerateAlert;
        public bool GenerateAlert
        {
            get { return mGenerateAlert; }
            set
            {
                if (mGenerateAlert != value)
                {
                    mGenerateAlert = value;
                    OnPropertyChanged("GenerateAlert");
                }
            }
        }
        bool mHideIssuedToolState;
        public bool HideIssuedToolState
        {
            get { return mHideIssuedToolState; }
            set
            {
                if (mHideIssuedToolState != value)
                {
                    mHideIssuedToolState = value;
                    OnPropertyChanged("HideIssuedToolState");
                }
            }
        }
        bool mReturnClearPrompt;
        public bool ReturnClearPrompt
        {
            get { return mReturnClearPrompt; }
            set
            {
                if (mReturnClearPrompt != value)
                {
                    mReturnClearPrompt = value;
                    OnPropertyChanged("ReturnClearPrompt");
                }
            }
        }
        bool mBlockSetWhenPresent;
        public bool BlockSetWhenPresent
        {
            get { return mBlockSetWhenPresent; }
            set
            {
                if (mBlockSetWhenPresent != value)
                {
                    mBlockSetWhenPresent = value;
                    OnPropertyChanged("BlockSetWhenPresent");
                }
            }
        }
        bool mReturnWarning;
        public bool ReturnWarning
        {
            get { return mReturnWarning; }
            set
            {
                if (mReturnWarning != value)
                {
                    mReturnWarning = value;
                    OnPropertyChanged("ReturnWarning");
                }
            }
        }

        public StatusTypeDisplay(int id, string backgroundColor, bool toolboxEnabled, bool lockerEnabled, bool rfidToolboxEnabled, bool toolCribEnabled, bool issuedWarning, bool generateAlert, bool hideIssuedToolState, bool returnClearPrompt, bool blockSetWhenPresent, bool returnWarning,
            LocalizedStringDisplay nameAbbreviation, LocalizedStringDisplay nameCommon)
        {
            mId = id;
            mBackgroundColor = backgroundColor;
            mToolboxEnabled = toolboxEnabled;
            mLockerEnabled = lockerEnabled;
            mRfidToolboxEnabled = rfidToolboxEnabled;
            mToolCribEnabled = toolCribEnabled;
            mIssuedWarning = issuedWarning;
            mGenerateAlert = generateAlert;
            mHideIssuedToolState = hideIssuedToolState;
            mReturnClearPrompt = returnClearPrompt;
            mBlockSetWhenPresent = blockSetWhenPresent;
            mReturnWarning = returnWarning;
            mNameAbbreviation = nameAbbreviation;
            mNameCommon = nameCommon;
        }

        /// <summary>
        /// A placeholder entry (id 0) that only shows a name, such as "All" in a filter list.
        /// </summary>
        public StatusTypeDisplay(LocalizedStringDisplay nameCommon)
        {
            mNameCommon = nameCommon;
        }

        public StatusTypeDisplay(WcfStatusType wcf)
            : this(wcf.Id, wcf.BackgroundColor, wcf.ToolboxEnabled, wcf.LockerEnabled, wcf.RfidToolboxEnabled, wcf.ToolCribEnabled, wcf.IssuedWarning, wcf.GenerateAlert, wcf.HideIssuedToolState, wcf.ReturnClearPrompt, wcf.BlockSetWhenPresent, wcf.ReturnWarning,
                wcf.NameAbbreviation == null ? null : new LocalizedStringDisplay(wcf.NameAbbreviation),
                wcf.NameCommon == null ? null : new LocalizedStringDisplay(wcf.NameCommon))
        {
        }

        public WcfStatusType ToWcf()
        {
            return new WcfStatusType
            {
                Id = mId,
                NameCommon = mNameCommon == null ? null : mNameCommon.ToWcf(),
                NameAbbreviation = mNameAbbreviation == null ? null : mNameAbbreviation.ToWcf(),
                BackgroundColor = mBackgroundColor,
                ToolboxEnabled = mToolboxEnabled,
                LockerEnabled = mLockerEnabled,
                RfidToolboxEnabled = mRfidToolboxEnabled,
                ToolCribEnabled = mToolCribEnabled,
                IssuedWarning = mIssuedWarning,
                GenerateAlert = mGenerateAlert,
                HideIssuedToolState = mHideIssuedToolState,
                ReturnClearPrompt = mReturnClearPrompt,
                BlockSetWhenPresent = mBlockSetWhenPresent,
                ReturnWarning = mReturnWarning
            };
        }

        /// <summary>
        /// The copy gets its own copies of the two names, so editing them leaves this object as it
        /// is.
        /// </summary>
        protected override object MakeEditCopy()
        {
            return new StatusTypeDisplay(mId, mBackgroundColor, mToolboxEnabled, mLockerEnabled, mRfidToolboxEnabled, mToolCribEnabled, mIssuedWarning, mGenerateAlert, mHideIssuedToolState, mReturnClearPrompt, mBlockSetWhenPresent, mReturnWarning,
                mNameAbbreviation == null ? null : new LocalizedStringDisplay(mNameAbbreviation),
                mNameCommon == null ? null : new LocalizedStringDisplay(mNameCommon));
        }

        protected override void ShallowCopyFrom(object copy)
        {
            var src = (StatusTypeDisplay)copy;
            if (this.Id != src.Id)
                throw new Exception(String.Format("Request to copy StatusType with non-matched id fields: {0} to {1}", src.Id, this.Id));
            mBackgroundColor = src.mBackgroundColor;
            mToolboxEnabled = src.mToolboxEnabled;
            mLockerEnabled = src.mLockerEnabled;
            mRfidToolboxEnabled = src.mRfidToolboxEnabled;
            mToolCribEnabled = src.mToolCribEnabled;
            mIssuedWarning = src.mIssuedWarning;
            mGenerateAlert = src.mGenerateAlert;
            mHideIssuedToolState = src.mHideIssuedToolState;
            mReturnClearPrompt = src.mReturnClearPrompt;
            mBlockSetWhenPresent = src.mBlockSetWhenPresent;
            mReturnWarning = src.mReturnWarning;
            if (src.mNameCommon != null)
            {
                if (mNameCommon == null)
                    mNameCommon = new LocalizedStringDisplay(src.mNameCommon);
                else
                    mNameCommon.Update(src.mNameCommon);
            }
            if (src.mNameAbbreviation != null)
            {
                if (mNameAbbreviation == null)
                    mNameAbbreviation = new LocalizedStringDisplay(src.mNameAbbreviation);
                else
                    mNameAbbreviation.Update(src.mNameAbbreviation);
            }
        }

        void PostUpdatesToEditCopy(StatusTypeDisplay update)
        {
            var editCopy = (StatusTypeDisplay)this.EditCopy;
            if (editCopy != null)
            {
                // Update only if not changed in the editCopy
                if (editCopy.mBackgroundColor == mBackgroundColor)
                    editCopy.mBackgroundColor = update.mBackgroundColor;
                if (editCopy.mToolboxEnabled == mToolboxEnabled)
                    editCopy.mToolboxEnabled = update.mToolboxEnabled;
                if (editCopy.mLockerEnabled == mLockerEnabled)
                    editCopy.mLockerEnabled = update.mLockerEnabled;
                if (editCopy.mRfidToolboxEnabled == mRfidToolboxEnabled)
                    editCopy.mRfidToolboxEnabled = update.mRfidToolboxEnabled;
                if (editCopy.mToolCribEnabled == mToolCribEnabled)
                    editCopy.mToolCribEnabled = update.mToolCribEnabled;
                if (editCopy.mIssuedWarning == mIssuedWarning)
                    editCopy.mIssuedWarning = update.mIssuedWarning;
                if (editCopy.mGenerateAlert == mGenerateAlert)
                    editCopy.mGenerateAlert = update.mGenerateAlert;
                if (editCopy.mHideIssuedToolState == mHideIssuedToolState)
                    editCopy.mHideIssuedToolState = update.mHideIssuedToolState;
                if (editCopy.mReturnClearPrompt == mReturnClearPrompt)
                    editCopy.mReturnClearPrompt = update.mReturnClearPrompt;
                if (editCopy.mBlockSetWhenPresent == mBlockSetWhenPresent)
                    editCopy.mBlockSetWhenPresent = update.mBlockSetWhenPresent;
                if (editCopy.mReturnWarning == mReturnWarning)
                    editCopy.mReturnWarning = update.mReturnWarning;
                editCopy.Refresh();
            }
        }

        public void Update(StatusTypeDisplay update)
        {
            PostUpdatesToEditCopy(update);
            ShallowCopyFrom(update);
            Refresh();
        }
    }
}
