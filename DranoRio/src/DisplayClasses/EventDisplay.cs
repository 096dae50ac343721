/*
 * Holds one row of a history log as a fixed snapshot: the constructor stores the action, time and
 * the related device, inventory, employee, location and group objects, and the getters only read
 * them back. CompareTo orders rows by EventTime, so sorting a list of them puts the earliest event
 * first. ViewableByCurrentEmployee decides whether a row may be shown. It lets the row through
 * when its device, either employee, either location or its group allows history viewing. A row
 * linked to none of those is shown only when the current employee has admin event viewing.
 */
using System;
using System.Windows;
using System.ComponentModel;
using DranoRio.DisplayClasses;

namespace DranoRio.DisplayClasses
{
    /// <summary>
    /// This is specific to a single row of a Log Table.
    ///
    /// This does not change, ever. The actual specific object at
    /// entry time is stored so that changes in the future (rename, edit, delete)
    /// do NOT change a history log.
    /// </summary>
    public class EventDisplay : INotifyPropertyChanged, IComparable
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /**************************************************************************************************************
        *  PRIVATE VARIABLES
        *************************************************************************************************************/
        #region PrivateVariables
        private readonly int mId;
        /// <summary>
        /// Set once in the constructor; most of these fields are readonly, so they cannot be
        /// reassigned after construction.
        /// </summary>
        private readonly DateTime mEventTime;
        private readonly LogActions mAction;
        private string mActionLocalized;
        private readonly InventoryDisplay mInventory;
        private readonly EmployeeDisplay mEmployee;
        private readonly EmployeeDisplay mAffectedEmployee;
        private readonly int mDrawer;
        private readonly LocationDisplay mParentLocation;
        private readonly LocationDisplay mChildLocation;
        private string mImagePath;
        private readonly string mWorkOrder;
        private readonly string mData;
        private readonly DeviceDisplay mDevice;
        private readonly GroupDisplay mGroup;
        #endregion
        /**************************************************************************************************************
         *  PUBLIC GETTERS
         **************************************************************************************************************/
        #region PublicGetters
        public int Id { get { return mId; } }
        public DateTime EventTime { get { return mEventTime; } }
        public LogActions Action { get { return mAction; } }
        public string ActionLocalized { get { return mActionLocalized; } }

        public InventoryDisplay Inventory { get { return mInventory; } }
        public EmployeeDisplay Employee { get { return mEmployee; } }
        public EmployeeDisplay AffectedEmployee { get { return mAffectedEmployee; } }
        public int Drawer { get { return mDrawer; } }
        public LocationDisplay ParentLocation { get { return mParentLocation; } }
        public LocationDisplay ChildLocation { get { return mChildLocation; } }
        public string ImagePath { get { return mImagePath; } }
        public string WorkOrder { get { return mWorkOrder; } }
        public string Data { get { return mData; } }
        public DeviceDisplay Device { get { return mDevice; } }
        public GroupDisplay Group { get { return mGroup; } }
        #endregion
        /**************************************************************************************************************
        *  PUBLIC METHODS
        *************************************************************************************************************/
        #region PublicMethods
        public EventDisplay(int id, LogActions action, string localizedAction, DateTime time, DeviceDisplay device,
            InventoryDisplay inventory, EmployeeDisplay employee, EmployeeDisplay affectedEmployee, LocationDisplay parentLocation,
            LocationDisplay childLocation, GroupDisplay group, int drawer, string workOrder, string imagePath, string data)
        {
            // Parameter order differs from field order: localizedAction comes before time, and
            // group comes before drawer, workOrder, imagePath and data, so positional callers must
            // follow the signature, not the field list.
            mId = id;
            mAction = action;
            mActionLocalized = localizedAction;
            mEventTime = time;

            // Related objects are stored as given and any of them may be null; the viewability
            // check below treats null as not linked.
            mDevice = device;
            mInventory = inventory;
            mEmployee = employee;
            mAffectedEmployee = affectedEmployee;
            mParentLocation = parentLocation;
            mChildLocation = childLocation;
            mGroup = group;
            mDrawer = drawer;
            mWorkOrder = workOrder;
            mImagePath = imagePath;
            mData = data;
        }

        public int CompareTo(object obj)
        {
            // The cast expects another EventDisplay; any other type throws InvalidCastException,
            // and a null argument fails when its EventTime is read.
            EventDisplay temp = (EventDisplay)obj;
            // An earlier time gives a negative result: a row at 09:00 compared with one at 10:00
            // returns less than zero, so it sorts first.
            return EventTime.CompareTo(temp.EventTime);
        }

        public bool ViewableByCurrentEmployee(EmployeeCurrentDisplay employeeCurrent)
        {
            // Checks run in this order and return at the first linked object whose HistoryViewable
            // is set. For example, a row with no device, an employee without the flag and a group
            // with it passes at the group check. Inventory is not consulted.
            if (Device != null && Device.HistoryViewable)
                return true;
            if (Employee != null && Employee.HistoryViewable)
                return true;
            if (AffectedEmployee != null && AffectedEmployee.HistoryViewable)
                return true;
            if (ParentLocation != null && ParentLocation.HistoryViewable)
                return true;
            if (ChildLocation != null && ChildLocation.HistoryViewable)
                return true;
            if (Group != null && Group.HistoryViewable)
                return true;
            // Only rows linked to none of the six objects fall back to the admin flag; a row with
            // only Inventory set is shown exactly when AdminEventsView is true. employeeCurrent is
            // first read here, so it is touched only when no earlier check succeeded.
            if (employeeCurrent.AdminEventsView && Device == null && Employee == null && AffectedEmployee == null && ParentLocation == null && ChildLocation == null && Group == null)
                return true;
            // A row whose linked objects all deny history viewing stays hidden, even for an
            // employee with AdminEventsView.
            return false;
        }
        #endregion
    }
}
