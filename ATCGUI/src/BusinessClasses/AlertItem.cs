/*
 * Holds one alert as a bindable display item, raising PropertyChanged when a settable property
 * such as Description, Occurrence or EmployeeName changes. One group of constructors is keyed by
 * an AlertTypes value and index and stamps the current UTC time. The other group is keyed by a
 * ReturnValue and takes the caller's time. Type, Index, AlertType, Status and Drawer can only be
 * set by a constructor.
 */
using AlriTra.Common;
using System;
using System.ComponentModel;
using Common.Resources;
using DranoRio.DisplayClasses;

namespace ATCGUI.BusinessClasses
{
    public class AlertItem : INotifyPropertyChanged
    {
        /// <summary>
        /// Set only by the AlertTypes constructors; the ReturnValue constructors leave these at
        /// their defaults.
        /// </summary>
        private readonly AlertTypes mType;
        private readonly int mIndex;

        /// <summary>
        /// Set only by the ReturnValue and status constructors; the AlertTypes constructors leave
        /// it at its default.
        /// </summary>
        private readonly ReturnValue mAlertType; 

        private string mDescription;
        private DateTime mOccurrence;
        private string mPartNumber;
        private int mToolID;
        private string mToolName;
        private string mEmployeeName;
        /// <summary>
        /// Only the status constructor sets this, so it is null for items built any other way.
        /// </summary>
        private readonly StatusTypeDisplay mStatus;
        private readonly int mDrawer;
        private int? mEmployeeId;

        public AlertItem(AlertTypes type, int index, string description)
        {
            mType = type;
            mIndex = index;
            mDescription = description;
            // The time is taken at construction in UTC, whereas the ReturnValue constructors store
            // whatever time they are given without converting it.
            mOccurrence = DateTime.UtcNow;
        }

        public AlertItem(AlertTypes type, int index, string description, int drawer, int? employeeId, string employeeName, string partNumber, int toolId)
        {
            mType = type;
            mIndex = index;
            mDescription = description;
            mOccurrence = DateTime.UtcNow;
            mDrawer = drawer;
            mEmployeeId = employeeId;
            mEmployeeName = employeeName;
            mPartNumber = partNumber;
            mToolID = toolId;
        }

        public AlertItem(ReturnValue alertType, string description, DateTime time)
        {
            mAlertType = alertType;
            // Assigning through the setter raises PropertyChanged, but no handler can be attached
            // during construction, so this acts like a plain field assignment.
            Description = description;
            Occurrence = time;
        }

        public AlertItem(ReturnValue alertType, string description, int drawer, int? employeeId, string employeeName, DateTime time)
        {
            mAlertType = alertType;
            Description = description;
            mDrawer = drawer;
            EmployeeId = employeeId;
            EmployeeName = employeeName;
            Occurrence = time;
        }

        public AlertItem(StatusTypeDisplay status, int drawer, int? employeeId, string employeeName, string partNumber, int toolId, DateTime time)
        {
            // Status-based items always get the tool-usage-problem alert type, whatever the status
            // is.
            mAlertType = ReturnValue.AlertToolUsageProblem;
            mStatus = status;
            mDrawer = drawer;
            EmployeeId = employeeId;
            EmployeeName = employeeName;
            PartNumber = partNumber;
            ToolID = toolId;
            Occurrence = time;

            // For example, a status whose NameCommon is "Broken", with ToolID 12 and PartNumber
            // "P-7", gives "Broken - (<GUIStrings.Tool> = 12/P-7)". The status must not be null
            // here, because its NameCommon is read.
            Description = string.Format("{0} - ({1} = {2}/{3})", mStatus.NameCommon, GUIStrings.Tool, ToolID, PartNumber);
        }

        public AlertTypes Type
        {
            get
            {
                return mType;
            }
        }

        public int Index
        {
            get
            {
                return mIndex;
            }
        }

        public ReturnValue AlertType
        {
            get
            {
                return mAlertType;
            }
        }

        public string Description
        {
            get
            {
                return mDescription;
            }

            set
            {
                mDescription = value;
                OnPropertyChanged("Description");
            }
        }

        public DateTime Occurrence
        {
            get
            {
                return mOccurrence;
            }

            set
            {
                mOccurrence = value;
                OnPropertyChanged("Occurrence");
            }
        }

        public string PartNumber
        {
            get { return mPartNumber; }
            set
            {
                mPartNumber = value;
                OnPropertyChanged("PartNumber");
            }
        }
        public int ToolID
        {
            get { return mToolID; }
            set
            {
                mToolID = value;
                OnPropertyChanged("ToolID");
            }
        }

        /// <summary>
        /// No constructor sets ToolName, so it stays null until it is assigned through this setter.
        /// </summary>
        public string ToolName
        {
            get { return mToolName; }
            set
            {
                mToolName = value;
                OnPropertyChanged("ToolName");
            }
        }
        public string EmployeeName
        {
            get { return mEmployeeName; }
            set
            {
                mEmployeeName = value;
                OnPropertyChanged("EmployeeName");
            }
        }

        public StatusTypeDisplay Status
        {
            get
            {
                return mStatus;
            }
        }

        public int Drawer
        {
            get
            {
                return mDrawer;
            }
        }
        public int? EmployeeId
        {
            get { return mEmployeeId; }
            // Unlike the other setters, this one raises no PropertyChanged, so bound views are not
            // told when EmployeeId changes.
            set { mEmployeeId = value; }
        }
        // Declare the event 
        public event PropertyChangedEventHandler PropertyChanged;

        // Create the OnPropertyChanged method to raise the event 
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The event is raised only when a handler is attached. The name passed in must match
            // the property name exactly for bindings to refresh.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
