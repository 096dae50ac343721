/*
 * Represents one AtcBoxModel EventLog row as an Entity Framework EntityObject. Only EventId,
 * EventTime and ActionId are required. Every other member is a nullable integer or a nullable
 * string that the factory leaves unset. Related items such as the tool, employee, drawer and the
 * parent and child ids are held as bare integers, not navigation properties, so nothing in this
 * class loads or checks the rows they refer to. Each setter reports its change to the change
 * tracker, and the four Roi values are stored independently with no cross-check.
 */
using System.Data.Objects.DataClasses;

namespace ATCGUI
{
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [global::System.Serializable()]
    [global::System.Data.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="AtcBoxModel", Name="EventLog")]
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    public class EventLog : global::System.Data.Objects.DataClasses.EntityObject
    {
        #region Factory Method
        
        /// <summary>
        /// Create a new EventLog object.
        /// </summary>
        /// <param name="eventId">Initial value of the EventId property.</param>
        /// <param name="eventTime">Initial value of the EventTime property.</param>
        /// <param name="actionId">Initial value of the ActionId property.</param>
        public static EventLog CreateEventLog(global::System.Int32 eventId, global::System.DateTime eventTime, global::System.Int32 actionId)
        {
            // Fills the three non-nullable members through their setters. ToolId, EmployeeId,
            // ParentId, ChildId, Drawer, the three strings and the four Roi values all start as
            // null on the returned object.
            EventLog eventLog = new EventLog();
            eventLog.EventId = eventId;
            eventLog.EventTime = eventTime;
            eventLog.ActionId = actionId;
            return eventLog;
        }
        #endregion
        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Int32 EventId
        {
            get
            {
                return _EventId;
            }
            set
            {
                // The key setter raises events only when the id actually changes. Assigning 0 on a
                // fresh object, as a factory call with eventId 0 would, causes no notifications.
                if (_EventId != value)
                {
                    ReportPropertyChanging("EventId");
                    _EventId = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("EventId");
                }
            }
        }
        private global::System.Int32 _EventId;
        #endregion
    
        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.DateTime EventTime
        {
            get
            {
                return _EventTime;
            }
            set
            {
                ReportPropertyChanging("EventTime");
                // A non-nullable DateTime with no equality check, so every write is reported. The
                // setter does not convert or validate the value's time zone kind.
                _EventTime = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("EventTime");
            }
        }
        private global::System.DateTime _EventTime;
        #endregion
    
        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<global::System.Int32> ToolId
        {
            get
            {
                return _ToolId;
            }
            set
            {
                ReportPropertyChanging("ToolId");
                // The tool reference is a plain nullable integer. Null means no tool is attached
                // to the event, and the setter does not check that any tool with this id exists.
                _ToolId = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ToolId");
            }
        }
        private global::System.Nullable<global::System.Int32> _ToolId;
        #endregion
    
        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<global::System.Int32> EmployeeId
        {
            get
            {
                return _EmployeeId;
            }
            set
            {
                ReportPropertyChanging("EmployeeId");
                // Unlike Employee.EmployeeId, which is a required key, this copy is nullable, so
                // an event need not name an employee.
                _EmployeeId = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("EmployeeId");
            }
        }
        private global::System.Nullable<global::System.Int32> _EmployeeId;
        #endregion
    
        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<global::System.Int32> ParentId
        {
            get
            {
                return _ParentId;
            }
            set
            {
                ReportPropertyChanging("ParentId");
                // ParentId and ChildId are plain nullable integers. The code neither links them to
                // other EventLog rows nor keeps them consistent with each other.
                _ParentId = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ParentId");
            }
        }
        private global::System.Nullable<global::System.Int32> _ParentId;
        #endregion
    
        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<global::System.Int32> ChildId
        {
            get
            {
                return _ChildId;
            }
            set
            {
                ReportPropertyChanging("ChildId");
                _ChildId = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ChildId");
            }
        }
        private global::System.Nullable<global::System.Int32> _ChildId;
        #endregion
    
        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<global::System.Int32> Drawer
        {
            get
            {
                return _Drawer;
            }
            set
            {
                ReportPropertyChanging("Drawer");
                // A nullable integer drawer reference with no relationship attached, so any value,
                // including null, is stored as given.
                _Drawer = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Drawer");
            }
        }
        private global::System.Nullable<global::System.Int32> _Drawer;
        #endregion
    
        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.String Image
        {
            get
            {
                return _Image;
            }
            set
            {
                ReportPropertyChanging("Image");
                // The true argument lets SetValidValue accept null here. The string is stored as
                // given, without any parsing or size check in this class.
                _Image = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Image");
            }
        }
        private global::System.String _Image;
        #endregion
    
        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.String Data
        {
            get
            {
                return _Data;
            }
            set
            {
                ReportPropertyChanging("Data");
                // Also nullable, and opaque to this class: nothing here reads or interprets its
                // content.
                _Data = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Data");
            }
        }
        private global::System.String _Data;
        #endregion
    
        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.String WorkOrder
        {
            get
            {
                return _WorkOrder;
            }
            set
            {
                ReportPropertyChanging("WorkOrder");
                // Nullable free text; null and the empty string remain distinct values.
                _WorkOrder = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("WorkOrder");
            }
        }
        private global::System.String _WorkOrder;
        #endregion
    
        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Int32 ActionId
        {
            get
            {
                return _ActionId;
            }
            set
            {
                // A required integer with no nullable form. If it is never assigned, it holds 0,
                // the Int32 default, and that value is stored along with the rest.
                ReportPropertyChanging("ActionId");
                _ActionId = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ActionId");
            }
        }
        private global::System.Int32 _ActionId;
        #endregion
    
        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<global::System.Int32> RoiX
        {
            get
            {
                return _RoiX;
            }
            set
            {
                ReportPropertyChanging("RoiX");
                // RoiX, RoiY, RoiW and RoiH are four separately nullable integers. Setting one
                // does not require the others, and no code here checks, for example, that width
                // and height are positive.
                _RoiX = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("RoiX");
            }
        }
        private global::System.Nullable<global::System.Int32> _RoiX;
        #endregion
    
        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<global::System.Int32> RoiY
        {
            get
            {
                return _RoiY;
            }
            set
            {
                ReportPropertyChanging("RoiY");
                // Same pattern as RoiX, with its own change notifications.
                _RoiY = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("RoiY");
            }
        }
        private global::System.Nullable<global::System.Int32> _RoiY;
        #endregion
    
        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<global::System.Int32> RoiW
        {
            get
            {
                return _RoiW;
            }
            set
            {
                ReportPropertyChanging("RoiW");
                // Stored as given; nothing checks its sign or its relation to RoiX.
                _RoiW = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("RoiW");
            }
        }
        private global::System.Nullable<global::System.Int32> _RoiW;
        #endregion
    
        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<global::System.Int32> RoiH
        {
            get
            {
                return _RoiH;
            }
            set
            {
                ReportPropertyChanging("RoiH");
                // Stored as given, like RoiW, and set independently of the other three.
                _RoiH = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("RoiH");
            }
        }
        private global::System.Nullable<global::System.Int32> _RoiH;
        #endregion

    }

}
