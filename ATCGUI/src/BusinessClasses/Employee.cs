/*
 * Holds one employee's identity, name parts, badge, task permissions, issued-tool data and three
 * optional timestamps, and notifies listeners through INotifyPropertyChanged whenever a property
 * is assigned. Each setter first stores the value in its backing field and then calls
 * OnPropertyChanged with the property's name, so a handler that reads the property sees the new
 * value. CopyTo pushes every property onto another instance through its setters, so that instance
 * raises its own change events.
 */
using AlriTra.Common;
using System.Collections.Generic;
using System.ComponentModel;

namespace ATCGUI.BusinessClasses
{
    public class Employee : INotifyPropertyChanged
    {
        private int mEmployeeId;
        private string mEmployeeNumber;
        private string mEmployeeName;
        private string mTitle;
        private string mFirstName;
        private string mMiddleInitial;
        private string mLastName;
        private string mBadgeNumber;
        /// <summary>
        /// Maps each BoxProfileTasks value to whether this employee may do it; the getter hands out
        /// this same dictionary, so changes made to its entries raise no PropertyChanged event.
        /// </summary>
        private Dictionary<BoxProfileTasks, bool> mTaskPermissions;
        /// <summary>
        /// Kept apart from mHasIssuedTools: setting one never updates the other, so callers must
        /// keep the count and the flag consistent.
        /// </summary>
        private int mIssuedTools;
        /// <summary>
        /// Null means no timestamp is recorded; the same holds for the biometric and face
        /// timestamps below.
        /// </summary>
        private System.Nullable<System.DateTime> mImageTimeStamp;
        private System.Nullable<System.DateTime> mBiometricTimeStamp;
        private System.Nullable<System.DateTime> mFaceTimeStamp;
        private bool mHasIssuedTools;

        public int EmployeeId
        {
            get{ return mEmployeeId;}
            set
            {
                mEmployeeId = value;
                // The event fires on every assignment, even when the new value equals the old one;
                // every other setter here behaves the same way.
                OnPropertyChanged("EmployeeId");
            }
        }

        public string EmployeeNumber
        {
            get{ return mEmployeeNumber;}
            set
            {
                mEmployeeNumber = value;
                OnPropertyChanged("EmployeeNumber");
            }
        }

        public string EmployeeName
        {
            get{ return mEmployeeName;}
            // Stored on its own and never built from FirstName, MiddleInitial and LastName, so
            // changing those parts leaves this value as it was.
            set
            {
                mEmployeeName = value;
                OnPropertyChanged("EmployeeName");
            }
        }

        
        public string Title
        {
            get{ return mTitle;}
            set
            {
                mTitle = value;
                OnPropertyChanged("Title");
            }
        }

        public string FirstName
        {
            get{ return mFirstName;}
            set
            {
                mFirstName = value;
                OnPropertyChanged("FirstName");
            }
        }

        public string MiddleInitial
        {
            get{ return mMiddleInitial;}
            set
            {
                mMiddleInitial = value;
                OnPropertyChanged("MiddleInitial");
            }
        }

        public string LastName
        {
            get{ return mLastName;}
            set
            {
                mLastName = value;
                OnPropertyChanged("LastName");
            }
        }

        
        public string BadgeNumber
        {
            get{ return mBadgeNumber;}
            set
            {
                mBadgeNumber = value;
                OnPropertyChanged("BadgeNumber");
            }
        }




        public Dictionary<BoxProfileTasks, bool> TaskPermissions
        {
            get { return mTaskPermissions; }
            // Only replacing the whole dictionary raises the event; adding or changing entries in
            // the current dictionary does not.
            set
            {
                mTaskPermissions = value;
                OnPropertyChanged("TaskPermissions");
            }
        }

        public int IssuedTools
        {
            get{ return mIssuedTools;}
            set
            {
                mIssuedTools = value;
                OnPropertyChanged("IssuedTools");
            }
        }

        public System.Nullable<System.DateTime> ImageTimeStamp
        {
            get => mImageTimeStamp;
            set
            {
                mImageTimeStamp = value;
                OnPropertyChanged("ImageTimeStamp");
            }
        }

        public System.Nullable<System.DateTime> BiometricTimeStamp
        {
            get => mBiometricTimeStamp;
            set
            {
                mBiometricTimeStamp = value;
                OnPropertyChanged("BiometricTimeStamp");
            }
        }
        public System.Nullable<System.DateTime> FaceTimeStamp
        {
            get => mFaceTimeStamp;
            set
            {
                mFaceTimeStamp = value;
                OnPropertyChanged("FaceTimeStamp");
            }
        }

        public bool HasIssuedTools
        {
            get => mHasIssuedTools;
            set
            {
                mHasIssuedTools = value;
                OnPropertyChanged("HasIssuedTools");
            }
        }
        
        /// <summary>
        /// Assigns all fourteen properties through the target's setters, so the target raises
        /// fourteen PropertyChanged events in the order written here. A null target throws
        /// NullReferenceException at the first assignment.
        /// </summary>
        public void CopyTo(Employee target)
        {
            target.BadgeNumber = BadgeNumber;
            target.EmployeeId = EmployeeId;
            target.EmployeeName = EmployeeName;
            target.EmployeeNumber = EmployeeNumber;
            target.FirstName = FirstName;
            target.IssuedTools = IssuedTools;
            target.LastName = LastName;
            target.MiddleInitial = MiddleInitial;
            // Copies the reference, not the entries: both employees then share one dictionary, so
            // a later edit to its entries shows in both.
            target.TaskPermissions = TaskPermissions;
            target.Title = Title;
            target.ImageTimeStamp = ImageTimeStamp;
            target.HasIssuedTools = HasIssuedTools;
            target.BiometricTimeStamp = BiometricTimeStamp;
            target.FaceTimeStamp = FaceTimeStamp;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // With no subscribers PropertyChanged is null and nothing is raised; the method is
            // virtual, so a derived class can override it to react to every property assignment.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
