/*
 * Represents one AtcBoxModel Employee row as an Entity Framework EntityObject, with scalar
 * identity and name fields, an optional photo string, three optional timestamps and four related
 * collections. Scalar setters report each change to the object's change tracker. SetValidValue
 * enforces the model's nullability, so assigning null to EmployeeNumber, BadgeNumber or
 * EmployeeName throws. The related IssuedTools, ToolStatuses, DrawerScans and Profiles collections
 * are not stored in fields. Each is fetched from the entity's RelationshipManager by relationship
 * and role name, and all four names must match the model.
 */
using System;
using System.Data.Objects.DataClasses;

namespace ATCGUI
{
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [global::System.Serializable()]
    [global::System.Data.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="AtcBoxModel", Name="Employee")]
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    public class Employee : global::System.Data.Objects.DataClasses.EntityObject
    {
        #region Factory Method
        
        /// <summary>
        /// Create a new Employee object.
        /// </summary>
        /// <param name="employeeId">Initial value of the EmployeeId property.</param>
        /// <param name="employeeNumber">Initial value of the EmployeeNumber property.</param>
        /// <param name="badgeNumber">Initial value of the BadgeNumber property.</param>
        /// <param name="employeeName">Initial value of the EmployeeName property.</param>
        /// <param name="hasIssuedTools">Initial value of the HasIssuedTools property.</param>
        public static Employee CreateEmployee(global::System.Int32 employeeId, global::System.String employeeNumber, global::System.String badgeNumber, global::System.String employeeName, global::System.Boolean hasIssuedTools)
        {
            // Sets only the members that the model marks non-nullable. Photo and the three
            // timestamps start as null, and the four related collections start empty. Each string
            // argument passes through a setter that rejects null, so a null employee number, badge
            // number or name makes this factory throw before it returns.
            Employee employee = new Employee();
            employee.EmployeeId = employeeId;
            employee.EmployeeNumber = employeeNumber;
            employee.BadgeNumber = badgeNumber;
            employee.EmployeeName = employeeName;
            employee.HasIssuedTools = hasIssuedTools;
            return employee;
        }
        #endregion
        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Int32 EmployeeId
        {
            get
            {
                return _EmployeeId;
            }
            set
            {
                // The equality check lets the factory assign an id of 0 to a new object without
                // raising any events. Any other value is reported to the change tracker before and
                // after the write.
                if (_EmployeeId != value)
                {
                    ReportPropertyChanging("EmployeeId");
                    _EmployeeId = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("EmployeeId");
                }
            }
        }
        private global::System.Int32 _EmployeeId;
        #endregion
    
        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.String EmployeeNumber
        {
            get
            {
                return _EmployeeNumber;
            }
            set
            {
                ReportPropertyChanging("EmployeeNumber");
                // The false argument tells SetValidValue that null is not allowed, and a null
                // value throws a constraint exception instead of being stored. An empty string is
                // still accepted. BadgeNumber and EmployeeName are guarded the same way.
                _EmployeeNumber = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("EmployeeNumber");
            }
        }
        private global::System.String _EmployeeNumber;
        #endregion
    
        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.String BadgeNumber
        {
            get
            {
                return _BadgeNumber;
            }
            set
            {
                ReportPropertyChanging("BadgeNumber");
                _BadgeNumber = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("BadgeNumber");
            }
        }
        private global::System.String _BadgeNumber;
        #endregion
    
        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.String EmployeeName
        {
            get
            {
                return _EmployeeName;
            }
            set
            {
                ReportPropertyChanging("EmployeeName");
                _EmployeeName = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("EmployeeName");
            }
        }
        private global::System.String _EmployeeName;
        #endregion
    
        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.String Photo
        {
            get
            {
                return _Photo;
            }
            set
            {
                ReportPropertyChanging("Photo");
                // The true argument allows null, so clearing the photo is valid. The value is kept
                // as a plain string, and nothing here reads or converts its contents.
                _Photo = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Photo");
            }
        }
        private global::System.String _Photo;
        #endregion
    
        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public Nullable<global::System.DateTime> ImageTimeStamp
        {
            get
            {
                return _ImageTimeStamp;
            }
            set
            {
                ReportPropertyChanging("ImageTimeStamp");
                // This property and the biometrics and face timestamps are each nullable and
                // independent. Null means no time was recorded, and none of the three setters
                // checks or updates the others.
                _ImageTimeStamp = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ImageTimeStamp");
            }
        }
        private Nullable<global::System.DateTime> _ImageTimeStamp;
        #endregion
    
        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Boolean HasIssuedTools
        {
            get
            {
                return _HasIssuedTools;
            }
            set
            {
                // A stored flag with a plain getter, not a value derived from the IssuedTools
                // collection. The code here does nothing to keep it in step with that collection.
                ReportPropertyChanging("HasIssuedTools");
                _HasIssuedTools = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("HasIssuedTools");
            }
        }
        private global::System.Boolean _HasIssuedTools;
        #endregion
    

        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public Nullable<global::System.DateTime> BiometricsTimeStamp
        {
            get
            {
                return _BiometricsTimeStamp;
            }
            set
            {
                ReportPropertyChanging("BiometricsTimeStamp");
                _BiometricsTimeStamp = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("BiometricsTimeStamp");
            }
        }
        private Nullable<global::System.DateTime> _BiometricsTimeStamp;
        #endregion
    
        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public Nullable<global::System.DateTime> FaceTimeStamp
        {
            get
            {
                return _FaceTimeStamp;
            }
            set
            {
                ReportPropertyChanging("FaceTimeStamp");
                _FaceTimeStamp = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("FaceTimeStamp");
            }
        }
        private Nullable<global::System.DateTime> _FaceTimeStamp;
       #endregion
    
        #region Navigation Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("AtcBoxModel", "FK_IssuedTools_Employees", "IssuedTool")]
        public global::System.Data.Objects.DataClasses.EntityCollection<IssuedTool> IssuedTools
        {
            get
            {
                // Each read asks the RelationshipManager for the collection under the
                // FK_IssuedTools_Employees relationship, with IssuedTool as the target role.
                // Adding or removing items there changes the relationship that the context tracks,
                // and the collection is not cached in a field of this class.
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<IssuedTool>("AtcBoxModel.FK_IssuedTools_Employees", "IssuedTool");
            }
            set
            {
                // A null assignment is silently ignored, so the current collection remains. A
                // non-null collection is handed to InitializeRelatedCollection under the same
                // relationship and role names as the getter, which lets a deserializer attach the
                // collection it built.
                if ((value != null))
                {
                    ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<IssuedTool>("AtcBoxModel.FK_IssuedTools_Employees", "IssuedTool", value);
                }
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("AtcBoxModel", "FK_ToolStatuses_Employees", "ToolStatus")]
        public global::System.Data.Objects.DataClasses.EntityCollection<ToolStatus> ToolStatuses
        {
            get
            {
                // Same pattern as IssuedTools, over FK_ToolStatuses_Employees with the ToolStatus
                // role. The getter and setter strings must match each other and the model.
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<ToolStatus>("AtcBoxModel.FK_ToolStatuses_Employees", "ToolStatus");
            }
            set
            {
                if ((value != null))
                {
                    ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<ToolStatus>("AtcBoxModel.FK_ToolStatuses_Employees", "ToolStatus", value);
                }
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("AtcBoxModel", "FK_DrawerScans_Employees", "DrawerScan")]
        public global::System.Data.Objects.DataClasses.EntityCollection<DrawerScan> DrawerScans
        {
            get
            {
                // Reaches DrawerScan rows through FK_DrawerScans_Employees, and the setter again
                // ignores null.
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<DrawerScan>("AtcBoxModel.FK_DrawerScans_Employees", "DrawerScan");
            }
            set
            {
                if ((value != null))
                {
                    ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<DrawerScan>("AtcBoxModel.FK_DrawerScans_Employees", "DrawerScan", value);
                }
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("AtcBoxModel", "Employees_Profiles", "Profile")]
        public global::System.Data.Objects.DataClasses.EntityCollection<Profile> Profiles
        {
            get
            {
                // This relationship name has no FK_ prefix, unlike the other three. The strings
                // must name the model's association exactly, and a mismatch fails when the
                // collection is requested.
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<Profile>("AtcBoxModel.Employees_Profiles", "Profile");
            }
            set
            {
                if ((value != null))
                {
                    ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<Profile>("AtcBoxModel.Employees_Profiles", "Profile", value);
                }
            }
        }
        #endregion
    }

}
