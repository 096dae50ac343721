using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using AlriTra.Common;
using DranoRio.DisplayClasses;

namespace DranoRio
{
    /// <summary>
    /// The custom statuses a tool can be given, as a CustomStatusViewer shows them: which statuses
    /// the selected hardware supports, which the tool has (ActiveStatuses), and which the current
    /// user may set or clear (the profile's Set{id}/Clear{id} permissions). Choosing a status calls
    /// the set or clear callback; in select mode (the status editor) it only calls the select callback.
    /// </summary>
    public class CustomStatusManager : INotifyPropertyChanged
    {
        /// <summary>
        /// One status as the viewer shows it.
        /// </summary>
        public class StatusItem : INotifyPropertyChanged
        {
            private bool mIsActive;
            private bool mCanChange;

            public StatusItem(StatusTypeDisplay status)
            {
                Status = status;
            }

            public StatusTypeDisplay Status { get; private set; }

            public bool IsActive
            {
                get { return mIsActive; }
                set { mIsActive = value; OnPropertyChanged("IsActive"); }
            }

            public bool CanChange
            {
                get { return mCanChange; }
                set { mCanChange = value; OnPropertyChanged("CanChange"); }
            }

            public event PropertyChangedEventHandler PropertyChanged;

            private void OnPropertyChanged(string name)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(name));
                }
            }
        }

        private readonly Action<StatusTypeDisplay> mSetStatus;
        private readonly Action<StatusTypeDisplay> mClearStatus;
        private readonly bool mSelectOnly;
        private StatusTypeDisplay[] mStatusConfigArray = new StatusTypeDisplay[0];
        private DeviceHardwareTypes? mSelectedHardwareType;
        private ObservableCollection<InventoryStatusDisplay> mActiveStatuses = new ObservableCollection<InventoryStatusDisplay>();
        private ProfileDisplay mProfile;
        private bool mAllowAll;
        private bool mAnotherUserOwnsTool;

        public CustomStatusManager(Action<StatusTypeDisplay> setStatus, Action<StatusTypeDisplay> clearStatus)
            : this(setStatus, clearStatus, false)
        {
        }

        public CustomStatusManager(Action<StatusTypeDisplay> setStatus, Action<StatusTypeDisplay> clearStatus, bool selectOnly)
        {
            mSetStatus = setStatus;
            mClearStatus = clearStatus;
            mSelectOnly = selectOnly;
            Items = new ObservableCollection<StatusItem>();
        }

        public ObservableCollection<StatusItem> Items { get; private set; }

        public StatusTypeDisplay[] StatusConfigArray
        {
            get { return mStatusConfigArray; }
            set { mStatusConfigArray = value ?? new StatusTypeDisplay[0]; RefreshForStatusTypeChange(); }
        }

        public DeviceHardwareTypes? SelectedHardwareType
        {
            get { return mSelectedHardwareType; }
            set { mSelectedHardwareType = value; RefreshForStatusTypeChange(); }
        }

        public ObservableCollection<InventoryStatusDisplay> ActiveStatuses
        {
            get { return mActiveStatuses; }
            set { mActiveStatuses = value ?? new ObservableCollection<InventoryStatusDisplay>(); RefreshStates(); }
        }

        /// <summary>
        /// Another user holds the tool: its statuses change only with ChangeStatusForOtherUserIssuedTool.
        /// </summary>
        public bool AnotherUserOwnsTool
        {
            get { return mAnotherUserOwnsTool; }
            set { mAnotherUserOwnsTool = value; RefreshStates(); }
        }

        public bool UserDoesNotOwnTool
        {
            get { return AnotherUserOwnsTool; }
            set { AnotherUserOwnsTool = value; }
        }

        public void AllowAllUserPermissions()
        {
            mAllowAll = true;
            mProfile = null;
            RefreshStates();
        }

        public void ApplyUserPermissions(ProfileDisplay profile)
        {
            mAllowAll = false;
            mProfile = profile;
            RefreshStates();
        }

        /// <summary>
        /// Rebuilds the list after the statuses (or the hardware) changed.
        /// </summary>
        public void RefreshForStatusTypeChange()
        {
            Items.Clear();
            foreach (var status in mStatusConfigArray.Where(IsEnabledForHardware))
            {
                Items.Add(new StatusItem(status));
            }
            RefreshStates();
        }

        /// <summary>
        /// The viewer's click on a status.
        /// </summary>
        public void Choose(StatusItem item)
        {
            if (mSelectOnly)
            {
                mSetStatus(item.Status);
                return;
            }
            if (!item.CanChange)
            {
                return;
            }
            if (item.IsActive)
            {
                mClearStatus(item.Status);
            }
            else
            {
                mSetStatus(item.Status);
            }
            RefreshStates();
        }

        private bool IsEnabledForHardware(StatusTypeDisplay status)
        {
            if (!mSelectedHardwareType.HasValue)
            {
                return true;
            }
            switch (mSelectedHardwareType.Value)
            {
                case DeviceHardwareTypes.Toolbox:
                    return status.ToolboxEnabled;
                case DeviceHardwareTypes.RFID_Toolbox:
                    return status.RfidToolboxEnabled;
                case DeviceHardwareTypes.Locker:
                    return status.LockerEnabled;
                case DeviceHardwareTypes.Tool_Crib:
                    return status.ToolCribEnabled;
                default:
                    return true;
            }
        }

        private void RefreshStates()
        {
            foreach (var item in Items)
            {
                item.IsActive = mActiveStatuses.Any(s => s.Status != null && s.Status.Id == item.Status.Id);
                item.CanChange = mSelectOnly || mAllowAll || CanChange(item);
            }
        }

        private bool CanChange(StatusItem item)
        {
            if (mProfile == null)
            {
                return false;
            }
            if (mAnotherUserOwnsTool && !mProfile.GetPermission(BoxProfileTasks.ChangeStatusForOtherUserIssuedTool))
            {
                return false;
            }
            BoxProfileTasks task;
            string name = (item.IsActive ? "Clear" : "Set") + item.Status.Id;
            return Enum.TryParse(name, out task) && mProfile.GetPermission(task);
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
