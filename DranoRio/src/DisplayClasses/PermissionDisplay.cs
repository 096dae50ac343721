/*
 * Wraps one task number and its granted flag for data binding, and raises PropertyChanged only
 * when a setter actually changes a value. All three constructors pass through the (task,
 * permission) one, so a WCF contract or another instance is copied by value.
 */
using System.ComponentModel;

namespace DranoRio.DisplayClasses
{
    //This class stores information about a specific permission listed within a profile
    public class PermissionDisplay : INotifyPropertyChanged
    {
        private int mTask;
        private bool mPermission;

        /// <summary>
        /// Unpacks the service contract into plain int and bool fields, so the display object keeps
        /// no reference to the contract.
        /// </summary>
        public PermissionDisplay(AtcDataContracts.WcfPermission permission)
            : this(permission.Task, permission.Permission)
        {
        }

        public PermissionDisplay(int task, bool permission)
        {
            mTask = task;
            mPermission = permission;
        }

        public PermissionDisplay(PermissionDisplay copyFrom)
            : this(copyFrom.Task, copyFrom.Permission)
        {
        }

        public int Task
        {
            get
            {
                return mTask;
            }
            set
            {
                // Assigning the same value does nothing, so bound views are not refreshed
                // needlessly.
                if (value != mTask)
                {
                    mTask = value;
                    OnPropertyChanged("Task");
                }
            }
        }


        public bool Permission
        {
            get
            {
                return mPermission;
            }
            set
            {
                if (value != mPermission)
                {
                    mPermission = value;
                    OnPropertyChanged("Permission");
                }
            }
        }

        //Contains boiler-plate code for triggering a property change event
        //Saves typing out this code for each bindable property
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the event is null, so raising it is skipped.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));

        }
    }
}
