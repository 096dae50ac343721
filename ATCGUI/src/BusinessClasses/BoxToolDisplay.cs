using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using AlriTra.Common;
using AtcDataContracts;
using DranoRio;
using DranoRio.DisplayClasses;

namespace ATCGUI.BusinessClasses
{
    /// <summary>
    /// Employee ids a tool can carry besides a real employee's.
    /// </summary>
    public static class BoxTool
    {
        /// <summary>
        /// The employee id a tool carries while no one holds it (in the box).
        /// </summary>
        public const int AnonymousEmployee = -1;
    }

    /// <summary>
    /// One tool of the box as the screens, the tool monitors and the service exchange show it: its
    /// identity, where it sits, who has it and its statuses.
    /// </summary>
    public class BoxToolDisplay : INotifyPropertyChanged
    {
        public BoxToolDisplay()
        {
            EmployeeId = -1;
            Statuses = new List<InventoryStatusDisplay>();
            RoiCoordinates = new RoiCoordinateDisplay();
        }

        /// <summary>
        /// The tool's statuses (status type, who set it, when).
        /// </summary>
        public List<InventoryStatusDisplay> Statuses { get; private set; }

        private int mToolId;
        public int ToolId
        {
            get { return mToolId; }
            set { mToolId = value; OnPropertyChanged("ToolId"); }
        }

        private string mPartNumber;
        public string PartNumber
        {
            get { return mPartNumber; }
            set { mPartNumber = value; OnPropertyChanged("PartNumber"); }
        }

        private string mToolName;
        public string ToolName
        {
            get { return mToolName; }
            set { mToolName = value; OnPropertyChanged("ToolName"); }
        }

        private int mDrawer;
        public int Drawer
        {
            get { return mDrawer; }
            set { mDrawer = value; OnPropertyChanged("Drawer"); }
        }

        private int? mPocketId;
        public int? PocketId
        {
            get { return mPocketId; }
            set { mPocketId = value; OnPropertyChanged("PocketId"); }
        }

        private int mEmployeeId;
        public int EmployeeId
        {
            get { return mEmployeeId; }
            set { mEmployeeId = value; OnPropertyChanged("EmployeeId"); }
        }

        private string mEmployeeName;
        public string EmployeeName
        {
            get { return mEmployeeName; }
            set { mEmployeeName = value; OnPropertyChanged("EmployeeName"); OnPropertyChanged("Employee"); }
        }

        /// <summary>
        /// The main screen's Employee column: the name of the employee holding the tool.
        /// </summary>
        public string Employee { get { return mEmployeeName; } }

        private string mTag;
        public string Tag
        {
            get { return mTag; }
            set { mTag = value; OnPropertyChanged("Tag"); }
        }

        private int? mColorTag;
        public int? ColorTag
        {
            get { return mColorTag; }
            set { mColorTag = value; OnPropertyChanged("ColorTag"); }
        }

        private bool mVerificationRequired;
        public bool VerificationRequired
        {
            get { return mVerificationRequired; }
            set { mVerificationRequired = value; OnPropertyChanged("VerificationRequired"); }
        }

        private DateTime? mCalibrationDate;
        public DateTime? CalibrationDate
        {
            get { return mCalibrationDate; }
            set { mCalibrationDate = value; OnPropertyChanged("CalibrationDate"); }
        }

        private DateTime? mInspectionDate;
        public DateTime? InspectionDate
        {
            get { return mInspectionDate; }
            set { mInspectionDate = value; OnPropertyChanged("InspectionDate"); }
        }

        private bool mOutOfCal;
        public bool OutOfCal
        {
            get { return mOutOfCal; }
            set { mOutOfCal = value; OnPropertyChanged("OutOfCal"); }
        }

        private bool mOutOfInspection;
        public bool OutOfInspection
        {
            get { return mOutOfInspection; }
            set { mOutOfInspection = value; OnPropertyChanged("OutOfInspection"); }
        }

        private bool mConfirmed;
        public bool Confirmed
        {
            get { return mConfirmed; }
            set { mConfirmed = value; OnPropertyChanged("Confirmed"); }
        }

        private string mWorkOrder;
        public string WorkOrder
        {
            get { return mWorkOrder; }
            set { mWorkOrder = value; OnPropertyChanged("WorkOrder"); }
        }

        private string mParentLocation;
        public string ParentLocation
        {
            get { return mParentLocation; }
            set { mParentLocation = value; OnPropertyChanged("ParentLocation"); }
        }

        private string mChildLocation;
        public string ChildLocation
        {
            get { return mChildLocation; }
            set { mChildLocation = value; OnPropertyChanged("ChildLocation"); }
        }

        private RoiCoordinateDisplay mRoiCoordinates;
        public RoiCoordinateDisplay RoiCoordinates
        {
            get { return mRoiCoordinates; }
            set { mRoiCoordinates = value; OnPropertyChanged("RoiCoordinates"); }
        }

        private string mStatusString;
        public string StatusString
        {
            get { return mStatusString; }
            set { mStatusString = value; OnPropertyChanged("StatusString"); }
        }

        /// <summary>
        /// Fills the display from the tool's database row (with its issue and statuses).
        /// </summary>
        public void PopulateBoxToolDisplay(Tool tool, StatusTypeDisplay[] statusTypes)
        {
            ToolId = tool.ToolID;
            PartNumber = tool.PartNumber;
            ToolName = tool.ToolName;
            Drawer = tool.Drawer;
            PocketId = tool.PocketId;
            Tag = tool.Tag;
            ColorTag = tool.ColorTag;
            VerificationRequired = tool.VerificationRequired;
            UpdateIssuedToolInfo(tool.IssuedTool);
            UpdateToolStatusDisplay(tool.ToolStatuses, statusTypes);
        }

        /// <summary>
        /// Takes who has the tool from its issue row; no row means the tool is in the box.
        /// </summary>
        public void UpdateIssuedToolInfo(IssuedTool issued)
        {
            if (issued == null)
            {
                ReturnTool();
                return;
            }
            EmployeeId = issued.EmployeeId;
            EmployeeName = issued.Employee == null ? "" : issued.Employee.EmployeeName;
            WorkOrder = issued.WorkOrder;
            ParentLocation = issued.ParentLocation == null ? null : issued.ParentLocation.Location;
            ChildLocation = issued.ChildLocation == null ? null : issued.ChildLocation.Location;
        }

        /// <summary>
        /// Rebuilds the statuses from the tool's status rows that are in force.
        /// </summary>
        public void UpdateToolStatusDisplay(IEnumerable<ToolStatus> toolStatuses, StatusTypeDisplay[] statusTypes)
        {
            Statuses.Clear();
            foreach (ToolStatus status in toolStatuses.Where(s => s.State != (int)ToolStatusStates.Returned))
            {
                StatusTypeDisplay type = statusTypes.FirstOrDefault(t => t.Id == status.StatusId);
                if (type != null)
                {
                    Statuses.Add(new InventoryStatusDisplay(type, null, status.DateApplied));
                }
            }
            RefreshStatusString();
        }

        public void RefreshStatusString()
        {
            StatusString = string.Join(", ", Statuses.Select(s => s.Status.NameAbbreviation.ToString()));
        }

        /// <summary>
        /// The tool is back in the box.
        /// </summary>
        public void ReturnTool()
        {
            EmployeeId = -1;
            EmployeeName = "";
            WorkOrder = null;
            ParentLocation = null;
            ChildLocation = null;
        }

        /// <summary>
        /// Marks the tool issued to the employee and returns the issue row to store.
        /// </summary>
        public IssuedTool IssueToolToEmployee(Employee employee, ParentLocation parent, ChildLocation child, string workOrder, DateTime time)
        {
            EmployeeId = employee.EmployeeId;
            EmployeeName = employee.EmployeeName;
            ParentLocation = parent == null ? null : parent.Location;
            ChildLocation = child == null ? null : child.Location;
            WorkOrder = workOrder;
            return new IssuedTool
            {
                ToolID = ToolId,
                EmployeeId = employee.EmployeeId,
                DateIssued = time,
                ParentId = parent == null ? (int?)null : parent.ParentId,
                ChildId = child == null ? (int?)null : child.ChildId,
                WorkOrder = workOrder
            };
        }

        public IssuedTool IssueToolToEmployee(SessionValues session, DateTime time)
        {
            return IssueToolToEmployee(session.Employee, session.ParentLocation, session.ChildLocation, session.WorkOrder, time);
        }

        /// <summary>
        /// A log row for this tool in the session.
        /// </summary>
        public EventLog LogEvent(LogActions action, SessionValues session, string data, DateTime time)
        {
            return new EventLog
            {
                EventTime = time,
                ActionId = (int)action,
                ToolId = ToolId,
                Drawer = Drawer,
                EmployeeId = session.EmployeeId,
                ParentId = session.ParentLocationId,
                ChildId = session.ChildLocationId,
                WorkOrder = session.WorkOrder,
                Data = data
            };
        }

        /// <summary>
        /// The tool as the service exchanges it.
        /// </summary>
        public WcfTool ToWcf()
        {
            return new WcfTool
            {
                ToolId = ToolId,
                PartNumber = PartNumber,
                ToolName = ToolName,
                Drawer = Drawer,
                VerificationRequired = VerificationRequired,
                CalibrationDate = CalibrationDate,
                InspectionDate = InspectionDate,
                Tag = Tag,
                ColorTag = ColorTag,
                Statuses = Statuses.Select(s => s.ToWcf()).ToArray()
            };
        }
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) { handler(this, new PropertyChangedEventArgs(name)); }
        }
    }
}
