/*
 * Maps an employee row in the AtcAdminDbModel to an Entity Framework entity. Each column is a
 * field behind a property whose setter tells the context before and after the write, so the change
 * is tracked. Each relationship is a property that reaches related rows through the
 * RelationshipManager by association name. The conversion methods copy the entity to and from WCF
 * contract types: a full employee with box and group links, a smaller device record, and the
 * reverse load. ToString builds a display name, which the device record uses, and LogInfo builds a
 * one-line field dump; relationship data in either is limited to what the context has loaded.
 */
using System;
using System.ComponentModel;
using System.Data.Objects;
using System.Data.Objects.DataClasses;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Serialization;
using AtcDataContracts;

namespace AtcAdminDatabase
{
	
	#region Entities
	
	/// <summary>
	/// No Metadata Documentation available.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
	[Serializable()]
	[EdmEntityTypeAttribute(NamespaceName="AtcAdminDbModel", Name="Employee")]
	public class Employee : EntityObject
	{
		#region Factory Method
		
		/// <summary>
		/// Create a new Employee object.
		/// </summary>
		/// <param name="employeeId">Initial value of the EmployeeId property.</param>
		/// <param name="employeeNumber">Initial value of the EmployeeNumber property.</param>
		/// <param name="forcePasswordChange">Initial value of the ForcePasswordChange property.</param>
		/// <param name="lastName">Initial value of the LastName property.</param>
		/// <param name="deactivated">Initial value of the Deactivated property.</param>
		/// <param name="profileId">Initial value of the ProfileId property.</param>
		public static Employee CreateEmployee(int employeeId, string employeeNumber, bool forcePasswordChange, string lastName, bool deactivated, int profileId)
		{
			// Only the non-nullable columns are filled here. Each value goes through its property
			// setter, so a null employeeNumber or lastName throws ConstraintException from
			// SetValidValue before anything is returned. The nullable strings, dates, Carrier and
			// ZoneId stay null.
			var employee = new Employee
				{
					EmployeeId = employeeId, 
					EmployeeNumber = employeeNumber, 
					ForcePasswordChange = forcePasswordChange, 
					LastName = lastName, 
					Deactivated = deactivated, 
					ProfileId = profileId
				};
			// The new object is not attached to any context; it is tracked only after the caller
			// adds or attaches it.
			return employee;
		}
		#endregion
		#region Primitive Properties and extension methods to facilitate wcf conversion
		
		/// <summary>
		/// Holds the entity key (EntityKeyProperty=true); the context identifies the tracked row by
		/// this value.
		/// </summary>
		private int _EmployeeId;
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
		[DataMemberAttribute()]
		public int EmployeeId 
		{
			get
			{
				return _EmployeeId;
			}
			set
			{
				// Only the key setter compares first. Assigning the same id does nothing and
				// reports nothing, while a different id on an entity already tracked by a context
				// is refused by Entity Framework, because key members cannot change once tracked.
				if (_EmployeeId != value)
				{
					// The changing report must come before the write and the changed report after
					// it. Together they let the state manager capture the original value and mark
					// the property modified, and they raise the property-change events for bound
					// listeners.
					this.ReportPropertyChanging("EmployeeId");
					// For a value type, SetValidValue hands the value straight back; it keeps the
					// pattern the same as the string setters.
					this._EmployeeId = StructuralObject.SetValidValue(value);
					this.ReportPropertyChanged("EmployeeId");
				}
			}
		}
		
		/// <summary>
		/// Required column (IsNullable=false); the value is stored as given, with no trimming or
		/// length check in this class.
		/// </summary>
		private string _EmployeeNumber;
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
		[DataMemberAttribute()]
		public string EmployeeNumber 
		{
			get
			{
				return _EmployeeNumber;
			}
			set
			{
				// Unlike EmployeeId, this setter reports a change even when the new value equals
				// the old one, so re-assigning the same number still marks the property modified
				// on a tracked entity.
				this.ReportPropertyChanging("EmployeeNumber");
				// The false argument makes SetValidValue throw ConstraintException on null; an
				// empty string is accepted.
				this._EmployeeNumber = StructuralObject.SetValidValue(value, false);
				this.ReportPropertyChanged("EmployeeNumber");
			}
		}
		
		/// <summary>
		/// Stored exactly as assigned; nothing in this class transforms it, and both WCF
		/// conversions carry it through unchanged.
		/// </summary>
		private string _Password;
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public string Password 
		{
			get
			{
				return _Password;
			}
			set
			{
				this.ReportPropertyChanging("Password");
				// Passing true allows null, so clearing the value stores null instead of throwing;
				// the same holds for every nullable string below.
				this._Password = StructuralObject.SetValidValue(value, true);
				this.ReportPropertyChanged("Password");
			}
		}
		
		private bool _ForcePasswordChange;
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
		[DataMemberAttribute()]
		public bool ForcePasswordChange 
		{
			get
			{
				return _ForcePasswordChange;
			}
			set
			{
				this.ReportPropertyChanging("ForcePasswordChange");
				// Stored as-is; LogInfo prints it with the other fields.
				this._ForcePasswordChange = StructuralObject.SetValidValue(value);
				this.ReportPropertyChanged("ForcePasswordChange");
			}
		}
		
		private string _BadgeNumber;
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public string BadgeNumber 
		{
			get
			{
				return _BadgeNumber;
			}
			set
			{
				this.ReportPropertyChanging("BadgeNumber");
				this._BadgeNumber = StructuralObject.SetValidValue(value, true);
				this.ReportPropertyChanged("BadgeNumber");
			}
		}
		
		private string _Title;
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public string Title 
		{
			get
			{
				return _Title;
			}
			set
			{
				this.ReportPropertyChanging("Title");
				this._Title = StructuralObject.SetValidValue(value, true);
				this.ReportPropertyChanged("Title");
			}
		}
		
		private string _FirstName;
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public string FirstName 
		{
			get
			{
				return _FirstName;
			}
			set
			{
				this.ReportPropertyChanging("FirstName");
				this._FirstName = StructuralObject.SetValidValue(value, true);
				this.ReportPropertyChanged("FirstName");
			}
		}
		
		private string _MiddleInitial;
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public string MiddleInitial 
		{
			get
			{
				return _MiddleInitial;
			}
			set
			{
				this.ReportPropertyChanging("MiddleInitial");
				this._MiddleInitial = StructuralObject.SetValidValue(value, true);
				this.ReportPropertyChanged("MiddleInitial");
			}
		}
		
		private string _LastName;
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
		[DataMemberAttribute()]
		public string LastName 
		{
			get
			{
				return _LastName;
			}
			set
			{
				this.ReportPropertyChanging("LastName");
				// Same rule as EmployeeNumber: null throws ConstraintException. LastName also
				// leads the text ToString builds.
				this._LastName = StructuralObject.SetValidValue(value, false);
				this.ReportPropertyChanged("LastName");
			}
		}
		
		private string _Photo;
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public string Photo 
		{
			get
			{
				return _Photo;
			}
			set
			{
				this.ReportPropertyChanging("Photo");
				this._Photo = StructuralObject.SetValidValue(value, true);
				this.ReportPropertyChanged("Photo");
			}
		}
		
		private bool _Deactivated;
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
		[DataMemberAttribute()]
		public bool Deactivated 
		{
			get
			{
				return _Deactivated;
			}
			set
			{
				this.ReportPropertyChanging("Deactivated");
				this._Deactivated = StructuralObject.SetValidValue(value);
				this.ReportPropertyChanged("Deactivated");
			}
		}
		
		private string _Email;
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public string Email 
		{
			get
			{
				return _Email;
			}
			set
			{
				this.ReportPropertyChanging("Email");
				this._Email = StructuralObject.SetValidValue(value, true);
				this.ReportPropertyChanged("Email");
			}
		}
		
		private string _CellPhone;
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public string CellPhone 
		{
			get
			{
				return _CellPhone;
			}
			set
			{
				this.ReportPropertyChanging("CellPhone");
				this._CellPhone = StructuralObject.SetValidValue(value, true);
				this.ReportPropertyChanged("CellPhone");
			}
		}
		
		/// <summary>
		/// Nullable int; null round-trips unchanged through ToWcfEmployeeNoRelationships and
		/// LoadFromWcfEmployee.
		/// </summary>
		private Nullable<int> _Carrier;
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public Nullable<int> Carrier 
		{
			get
			{
				return _Carrier;
			}
			set
			{
				this.ReportPropertyChanging("Carrier");
				this._Carrier = StructuralObject.SetValidValue(value);
				this.ReportPropertyChanged("Carrier");
			}
		}
		
		/// <summary>
		/// This scalar is separate from the AdminProfile reference. The WCF conversion takes the
		/// profile id from AdminProfile.ProfileId, not from this field.
		/// </summary>
		private int _ProfileId;
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
		[DataMemberAttribute()]
		public int ProfileId 
		{
			get
			{
				return _ProfileId;
			}
			set
			{
				this.ReportPropertyChanging("ProfileId");
				this._ProfileId = StructuralObject.SetValidValue(value);
				this.ReportPropertyChanged("ProfileId");
			}
		}
		
		private string _UserName;
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public string UserName 
		{
			get
			{
				return _UserName;
			}
			set
			{
				this.ReportPropertyChanging("UserName");
				this._UserName = StructuralObject.SetValidValue(value, true);
				this.ReportPropertyChanged("UserName");
			}
		}

		/// <summary>
		/// This and the two biometrics timestamps below are nullable and are copied unchanged into
		/// both WCF shapes and into ShallowCopy.
		/// </summary>
		private Nullable<System.DateTime> _ImageUpdated;
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public Nullable<System.DateTime> ImageUpdated 
		{
			get
			{
				return _ImageUpdated;
			}
			set
			{
				this.ReportPropertyChanging("ImageUpdated");
				this._ImageUpdated = StructuralObject.SetValidValue(value);
				this.ReportPropertyChanged("ImageUpdated");
			}
		}
                
		/// <summary>
		/// ZoneId is written by LoadFromWcfEmployee and read by ToWcfEmployeeNoRelationships, while
		/// ShallowCopy and LogInfo go through the Zone navigation property instead.
		/// </summary>
		private Nullable<int> _ZoneId;
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = true)]
		[DataMemberAttribute()]
		public Nullable<int> ZoneId
		{
			get
			{
				return _ZoneId;
			}
			set
			{
				this.ReportPropertyChanging("ZoneId");
				this._ZoneId = StructuralObject.SetValidValue(value);
				this.ReportPropertyChanged("ZoneId");
			}
		}

		private Nullable<System.DateTime> _BiometricsUpdated;
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = true)]
		[DataMemberAttribute()]
		public Nullable<System.DateTime> BiometricsUpdated
		{
			get
			{
				return _BiometricsUpdated;
			}
			set
			{
				this.ReportPropertyChanging("BiometricsUpdated");
				this._BiometricsUpdated = StructuralObject.SetValidValue(value);
				this.ReportPropertyChanged("BiometricsUpdated");
			}
		}

		private Nullable<System.DateTime> _BiometricsFaceUpdated;
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = true)]
		[DataMemberAttribute()]
		public Nullable<System.DateTime> BiometricsFaceUpdated
		{
			get
			{
				return _BiometricsFaceUpdated;
			}
			set
			{
				this.ReportPropertyChanging("BiometricsFaceUpdated");
				this._BiometricsFaceUpdated = StructuralObject.SetValidValue(value);
				this.ReportPropertyChanged("BiometricsFaceUpdated");
			}
		}

		
		#endregion
		#region Navigation Properties
		
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[XmlIgnore]
		[SoapIgnore()]
		[DataMemberAttribute()]
		[EdmRelationshipNavigationPropertyAttribute("AtcAdminDbModel", "FK__Boxes__EmployeeI__02084FDA", "Box")]
		public EntityCollection<Box> Boxes
		{
			get
			{
				// GetRelatedCollection finds the association by its full name, the model namespace
				// plus the constraint, and by the target role. These strings must match the
				// attribute above; a mismatch fails at run time, not at compile time.
				return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<Box>("AtcAdminDbModel.FK__Boxes__EmployeeI__02084FDA", "Box");
			}
			set
			{
				// A null assignment is ignored, so the collection cannot be cleared through this
				// setter. A non-null collection goes to InitializeRelatedCollection; the setter
				// exists so the DataMember can be assigned on deserialization.
				if ((value != null))
				{
					((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<Box>("AtcAdminDbModel.FK__Boxes__EmployeeI__02084FDA", "Box", value);
				}
			}
		}
		
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[XmlIgnore]
		[SoapIgnore()]
		[DataMemberAttribute()]
		[EdmRelationshipNavigationPropertyAttribute("AtcAdminDbModel", "FK_Employees_Boxes_Employees", "Employees_Boxes")]
		public EntityCollection<Employees_Boxes> Employees_Boxes
		{
			get
			{
				// Link rows that CopyToWcfEmployee reads and that LoadFromWcfEmployee appends to.
				return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<Employees_Boxes>("AtcAdminDbModel.FK_Employees_Boxes_Employees", "Employees_Boxes");
			}
			set
			{
				if ((value != null))
				{
					((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<Employees_Boxes>("AtcAdminDbModel.FK_Employees_Boxes_Employees", "Employees_Boxes", value);
				}
			}
		}
		
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[XmlIgnore]
		[SoapIgnore()]
		[DataMemberAttribute()]
		[EdmRelationshipNavigationPropertyAttribute("AtcAdminDbModel", "FK_Employees_Groups_Employees", "Employees_Groups")]
		public EntityCollection<Employees_Groups> Employees_Groups
		{
			get
			{
				// Group link rows, read and appended in the same way as Employees_Boxes.
				return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<Employees_Groups>("AtcAdminDbModel.FK_Employees_Groups_Employees", "Employees_Groups");
			}
			set
			{
				if ((value != null))
				{
					((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<Employees_Groups>("AtcAdminDbModel.FK_Employees_Groups_Employees", "Employees_Groups", value);
				}
			}
		}
		
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[XmlIgnore]
		[SoapIgnore()]
		[DataMemberAttribute()]
		[EdmRelationshipNavigationPropertyAttribute("AtcAdminDbModel", "FK_EventLog_Employees", "EventLog")]
		public EntityCollection<EventLog> EventLogs
		{
			get
			{
				// EventLogs and EventLogs_AffectedEmployee both hold EventLog rows but through two
				// different associations, so a log row appears in whichever collection matches the
				// foreign key that points to this employee.
				return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<EventLog>("AtcAdminDbModel.FK_EventLog_Employees", "EventLog");
			}
			set
			{
				if ((value != null))
				{
					((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<EventLog>("AtcAdminDbModel.FK_EventLog_Employees", "EventLog", value);
				}
			}
		}
		
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[XmlIgnore]
		[SoapIgnore()]
		[DataMemberAttribute()]
		[EdmRelationshipNavigationPropertyAttribute("AtcAdminDbModel", "FK_EventLog_Employees1", "EventLog")]
		public EntityCollection<EventLog> EventLogs_AffectedEmployee
		{
			get
			{
				// Second EventLog association; it is kept apart from EventLogs by its own
				// constraint name.
				return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<EventLog>("AtcAdminDbModel.FK_EventLog_Employees1", "EventLog");
			}
			set
			{
				if ((value != null))
				{
					((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<EventLog>("AtcAdminDbModel.FK_EventLog_Employees1", "EventLog", value);
				}
			}
		}
		
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[XmlIgnore]
		[SoapIgnore()]
		[DataMemberAttribute()]
		[EdmRelationshipNavigationPropertyAttribute("AtcAdminDbModel", "FK_IssuedTools_Employees", "IssuedTool")]
		public EntityCollection<IssuedTool> IssuedTools
		{
			get
			{
				// CopyToWcfDeviceEmployee scans this collection. It holds rows only if the context
				// has loaded them, through Load, Include or lazy loading when that is enabled.
				return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<IssuedTool>("AtcAdminDbModel.FK_IssuedTools_Employees", "IssuedTool");
			}
			set
			{
				if ((value != null))
				{
					((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<IssuedTool>("AtcAdminDbModel.FK_IssuedTools_Employees", "IssuedTool", value);
				}
			}
		}
		
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[XmlIgnore]
		[SoapIgnore()]
		[DataMemberAttribute()]
		[EdmRelationshipNavigationPropertyAttribute("AtcAdminDbModel", "FK_Notifications_Employees", "Notification")]
		public EntityCollection<Notification> Notifications
		{
			get
			{
				return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<Notification>("AtcAdminDbModel.FK_Notifications_Employees", "Notification");
			}
			set
			{
				if ((value != null))
				{
					((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<Notification>("AtcAdminDbModel.FK_Notifications_Employees", "Notification", value);
				}
			}
		}
		
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[XmlIgnore]
		[SoapIgnore()]
		[DataMemberAttribute()]
		[EdmRelationshipNavigationPropertyAttribute("AtcAdminDbModel", "FK_ToolStatuses_Employees", "ToolStatus")]
		public EntityCollection<ToolStatus> ToolStatuses
		{
			get
			{
				return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<ToolStatus>("AtcAdminDbModel.FK_ToolStatuses_Employees", "ToolStatus");
			}
			set
			{
				if ((value != null))
				{
					((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<ToolStatus>("AtcAdminDbModel.FK_ToolStatuses_Employees", "ToolStatus", value);
				}
			}
		}
		
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[XmlIgnore]
        [SoapIgnore()]
        [DataMemberAttribute()]
		[EdmRelationshipNavigationPropertyAttribute("AtcAdminDbModel", "FK_Employees_Zones", "Zone")]
		public Zone Zone
		{
			get
			{
				// Reads Value from the EntityReference; the result is null when no Zone is related
				// or the related row has not been loaded.
				return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Zone>("AtcAdminDbModel.FK_Employees_Zones", "Zone").Value;
			}
			// Assigning null here removes the relationship; unlike the collection setters, this
			// one does not skip null.
			set
			{
				((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Zone>("AtcAdminDbModel.FK_Employees_Zones", "Zone").Value = value;
			}
		}
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[BrowsableAttribute(false)]
		[DataMemberAttribute()]
		public EntityReference<Zone> ZoneReference
		{
			get
			{
				// Returns the same EntityReference that Zone reads through, so calling Load on it
				// fills Zone.
				return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Zone>("AtcAdminDbModel.FK_Employees_Zones", "Zone");
			}
			set
			{
				// As with the collections, null is ignored and a non-null reference is handed to
				// InitializeRelatedReference.
				if ((value != null))
				{
					((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Zone>("AtcAdminDbModel.FK_Employees_Zones", "Zone", value);
				}
			}
		}

		
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[XmlIgnore]
		[SoapIgnore()]
		[DataMemberAttribute()]
		[EdmRelationshipNavigationPropertyAttribute("AtcAdminDbModel", "FK_ScheduledReports_EmployeesAfFilter", "ScheduledReport")]
		public EntityCollection<ScheduledReport> ScheduledReports_AffEmpFilter
		{
			get
			{
				// One of four distinct ScheduledReport associations; each collection is keyed by
				// its own constraint name and holds only the reports linked through that key.
				return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<ScheduledReport>("AtcAdminDbModel.FK_ScheduledReports_EmployeesAfFilter", "ScheduledReport");
			}
			set
			{
				if ((value != null))
				{
					((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<ScheduledReport>("AtcAdminDbModel.FK_ScheduledReports_EmployeesAfFilter", "ScheduledReport", value);
				}
			}
		}
		
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[XmlIgnore]
		[SoapIgnore()]
		[DataMemberAttribute()]
		[EdmRelationshipNavigationPropertyAttribute("AtcAdminDbModel", "FK_ScheduledReports_EmployeesFilter", "ScheduledReport")]
		public EntityCollection<ScheduledReport> ScheduledReports_EmpFilter
		{
			get
			{
				return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<ScheduledReport>("AtcAdminDbModel.FK_ScheduledReports_EmployeesFilter", "ScheduledReport");
			}
			set
			{
				if ((value != null))
				{
					((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<ScheduledReport>("AtcAdminDbModel.FK_ScheduledReports_EmployeesFilter", "ScheduledReport", value);
				}
			}
		}
		
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[XmlIgnore]
		[SoapIgnore()]
		[DataMemberAttribute()]
		[EdmRelationshipNavigationPropertyAttribute("AtcAdminDbModel", "FK_ScheduledReports_EmployeesSched", "ScheduledReport")]
		public EntityCollection<ScheduledReport> ScheduledReports_EmpScheduler
		{
			get
			{
				return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<ScheduledReport>("AtcAdminDbModel.FK_ScheduledReports_EmployeesSched", "ScheduledReport");
			}
			set
			{
				if ((value != null))
				{
					((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<ScheduledReport>("AtcAdminDbModel.FK_ScheduledReports_EmployeesSched", "ScheduledReport", value);
				}
			}
		}
		
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[XmlIgnore]
		[SoapIgnore()]
		[DataMemberAttribute()]
		[EdmRelationshipNavigationPropertyAttribute("AtcAdminDbModel", "FK_ScheduledReports_EmployeesTo", "ScheduledReport")]
		public EntityCollection<ScheduledReport> ScheduledReports_EmpDest
		{
			get
			{
				return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<ScheduledReport>("AtcAdminDbModel.FK_ScheduledReports_EmployeesTo", "ScheduledReport");
			}
			set
			{
				if ((value != null))
				{
					((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<ScheduledReport>("AtcAdminDbModel.FK_ScheduledReports_EmployeesTo", "ScheduledReport", value);
				}
			}
		}
		
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[XmlIgnore]
		[SoapIgnore()]
		[DataMemberAttribute()]
		[EdmRelationshipNavigationPropertyAttribute("AtcAdminDbModel", "FK_Employees_AdminProfiles", "AdminProfile")]
		public AdminProfile AdminProfile
		{
			get
			{
				// Null when no profile is related or loaded. ToWcfEmployeeNoRelationships maps
				// that case to -1, and LogInfo skips the profile segment.
				return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<AdminProfile>("AtcAdminDbModel.FK_Employees_AdminProfiles", "AdminProfile").Value;
			}
			set
			{
				((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<AdminProfile>("AtcAdminDbModel.FK_Employees_AdminProfiles", "AdminProfile").Value = value;
			}
		}
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[BrowsableAttribute(false)]
		[DataMemberAttribute()]
		public EntityReference<AdminProfile> AdminProfileReference
		{
			get
			{
				return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<AdminProfile>("AtcAdminDbModel.FK_Employees_AdminProfiles", "AdminProfile");
			}
			set
			{
				if ((value != null))
				{
					((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<AdminProfile>("AtcAdminDbModel.FK_Employees_AdminProfiles", "AdminProfile", value);
				}
			}
		}
		
		#endregion

        #region Operations
        #region Copy/Load
        /// <summary>
        /// Returns a new, untracked Employee with the scalar values and the same Zone and
        /// AdminProfile instances, which are not cloned. ProfileId and ZoneId are not assigned, and
        /// the copy's collections start empty.
        /// </summary>
        public Employee ShallowCopy()
        {
            var copy = new Employee()
                           {
                               AdminProfile = AdminProfile,
                               EmployeeId = EmployeeId,
                               EmployeeNumber = EmployeeNumber,
                               UserName = UserName,
                               Password = Password,
                               ForcePasswordChange = ForcePasswordChange,

                               BadgeNumber = BadgeNumber,
                               Title = Title,
                               FirstName = FirstName,
                               MiddleInitial = MiddleInitial,
                               LastName = LastName,
                               Photo = Photo,
                               Deactivated = Deactivated,
                               Email = Email,
                               CellPhone = CellPhone,
                               Carrier = Carrier,
                               ImageUpdated = ImageUpdated,
                               BiometricsUpdated = BiometricsUpdated,
                               BiometricsFaceUpdated = BiometricsFaceUpdated,
                               Zone = Zone
                           };
            // The copy shares its related objects with the source, so changes made through
            // copy.Zone or copy.AdminProfile reach the same instances.
            return copy;
        }
        
        /// <summary>
        /// Builds the reduced employee record for a device, using ToString as the name. The
        /// optional scan decides whether the employee currently holds qualifying issued tools.
        /// </summary>
        public WcfDeviceEmployee CopyToWcfDeviceEmployee(bool includeHasIssuedToolsFromToolboxes)
        {
            // Stays false when the flag is false; IssuedTools is then never read, so no loading of
            // that collection is triggered.
            bool hasIssuedTools = false;

            if (includeHasIssuedToolsFromToolboxes)
            {
                // A tool counts if its Box is null or has HardwareConfig == 1, and its Tool is
                // null or not Deactivated. For example, Box null with an active Tool gives true; a
                // Box with HardwareConfig 2 is skipped; HardwareConfig 1 with a deactivated Tool
                // is skipped. Any stops at the first match and runs in memory over the loaded
                // rows.
                hasIssuedTools = IssuedTools.Any(it => (it.Box == null || it.Box.HardwareConfig == 1) && (it.Tool == null || !it.Tool.Deactivated));
            }
            // The name field is ToString(), so the device receives forms such as "Lee, Ann B. ,
            // Clerk" built there.
            var wcfDeviceEmployee = new WcfDeviceEmployee(EmployeeId, ToString(), BadgeNumber, Deactivated, ImageUpdated, BiometricsUpdated, BiometricsFaceUpdated, hasIssuedTools);
            return wcfDeviceEmployee;
        }
        /// <summary>
        /// Wcf conversion utility function
        /// </summary>
        /// <returns></returns>
        public WcfEmployee ToWcfEmployeeNoRelationships()
        {
            // Copies scalars only. AdminProfileId becomes AdminProfile.ProfileId, or -1 when the
            // reference is null. Photo and the ProfileId scalar are not mapped, and Boxes and
            // Groups keep WcfEmployee's own defaults.
            var wcfEmployee = new WcfEmployee
            {
                EmployeeId = EmployeeId,
                EmployeeNumber = EmployeeNumber,
                UserName = UserName,
                Password = Password,
                ForcePasswordChange = ForcePasswordChange,
                Title = Title,
                FirstName = FirstName,
                MiddleInitial = MiddleInitial,
                LastName = LastName,
                BadgeNumber = BadgeNumber,
                Deactivated = Deactivated,
                Email = Email,
                CellPhone = CellPhone,
                Carrier = Carrier,
                ImageUpdated = ImageUpdated,
                BiometricsUpdated = BiometricsUpdated,
                BiometricsFaceUpdated = BiometricsFaceUpdated,
                AdminProfileId = AdminProfile == null ? -1 : AdminProfile.ProfileId,
                ZoneId = ZoneId
            };
            return wcfEmployee;
        }
        /// <summary>
        /// Wcf conversion utility function
        /// </summary>
        /// <returns></returns>
        public WcfEmployee CopyToWcfEmployee()
        {
            // Starts from the scalar copy, then fills the two relationship arrays from the link
            // rows in memory.
            var wcfEmployee = ToWcfEmployeeNoRelationships();
            if (Employees_Boxes != null)
            {
                // One WcfEmployeeBoxes per link row, carrying only SerialNumber and ProfileId.
                // ToArray takes the values now, and an empty collection gives an empty array.
                wcfEmployee.Boxes = Employees_Boxes.Select(box => new WcfEmployeeBoxes() {SerialNumber = box.SerialNumber, ProfileId = box.ProfileId}).ToArray();
            }
            // Same as for boxes: GroupId and ProfileId from each group link row, as an array.
            if (Employees_Groups != null)
                wcfEmployee.Groups = Employees_Groups.Select(group => new WcfEmployeeGroups() { GroupId = group.GroupId, ProfileId = group.ProfileId }).ToArray();

            return wcfEmployee;
        }
        /// <summary>
        /// Wcf conversion utility function, throws exceptions if any reference collection is null since the contructors aren't called from the Framework
        /// </summary>
        /// <param name="wcfEmployee"></param>
        /// <param name="adminProfile"></param>
        public void LoadFromWcfEmployee(WcfEmployee wcfEmployee, AdminProfile adminProfile)
        {
            // Assignments run in this order and each setter acts at once, so a failure partway
            // leaves earlier fields changed. For example, a null LastName throws at its assignment
            // after BadgeNumber through MiddleInitial are already written. A null wcfEmployee
            // throws NullReferenceException here.
            BadgeNumber = wcfEmployee.BadgeNumber;
            // Set before the two loops so every new link row takes this id. On a tracked entity, a
            // different id is refused because it is the key.
            EmployeeId = wcfEmployee.EmployeeId; 
            UserName = wcfEmployee.UserName;
            // On a tracked entity every setter in this block marks its property modified, even
            // when the incoming value equals the current one, so the update writes all of these
            // columns.
            Password = wcfEmployee.Password;
            ForcePasswordChange = wcfEmployee.ForcePasswordChange;
            Title = wcfEmployee.Title;
            FirstName = wcfEmployee.FirstName;
            MiddleInitial = wcfEmployee.MiddleInitial;
            LastName = wcfEmployee.LastName;
            EmployeeNumber = wcfEmployee.EmployeeNumber;
            Email = wcfEmployee.Email;
            CellPhone = wcfEmployee.CellPhone;
            Carrier = wcfEmployee.Carrier;
            Deactivated = wcfEmployee.Deactivated;
            ImageUpdated = wcfEmployee.ImageUpdated;
            BiometricsUpdated = wcfEmployee.BiometricsUpdated;
            BiometricsFaceUpdated = wcfEmployee.BiometricsFaceUpdated;
            // The profile comes from the parameter, not from wcfEmployee.AdminProfileId; passing
            // null removes the relationship.
            AdminProfile = adminProfile;
            // Only the ZoneId scalar is set; the Zone reference property is not touched here.
            ZoneId = wcfEmployee.ZoneId;

            // New link rows are added to whatever Employees_Boxes already holds. Nothing is
            // removed, so after the call the collection contains the old rows plus these.
            foreach (var box in wcfEmployee.Boxes)
            {
                // Each link row takes EmployeeId from this entity, as assigned above, together
                // with the box's SerialNumber and ProfileId.
                Employees_Boxes.Add(new Employees_Boxes() {SerialNumber = box.SerialNumber, EmployeeId = EmployeeId, ProfileId = box.ProfileId});
            }
            foreach (var group in wcfEmployee.Groups)
            {
                // Group links are built the same way, taking EmployeeId from this entity and
                // GroupId and ProfileId from the contract.
                Employees_Groups.Add(new Employees_Groups() { GroupId = group.GroupId, EmployeeId = EmployeeId, ProfileId = group.ProfileId });
            }
        }
        /// <summary>
        /// Builds one line of "Name = value; " pairs in a fixed order; Password and Photo are not
        /// written.
        /// </summary>
        public string LogInfo()
        {
            var result = new StringBuilder();
            // String.Format renders null as empty text, so a null BadgeNumber logs "BadgeNumber =
            // ; ".
            result.Append(String.Format("BadgeNumber = {0}; ", BadgeNumber));
            result.Append(String.Format("Carrier = {0}; ", Carrier));
            result.Append(String.Format("CellPhone = {0}; ", CellPhone));
            result.Append(String.Format("Deactivated = {0}; ", Deactivated));
            result.Append(String.Format("Email = {0}; ", Email));
            result.Append(String.Format("EmployeeId = {0}; ", EmployeeId));
            result.Append(String.Format("EmployeeNumber = {0}; ", EmployeeNumber));
            result.Append(String.Format("FirstName = {0}; ", FirstName));
            result.Append(String.Format("ForcePasswordChange = {0}; ", ForcePasswordChange));
            result.Append(String.Format("LastName = {0}; ", LastName));
            result.Append(String.Format("MiddleInitial = {0}; ", MiddleInitial));
            result.Append(String.Format("Title = {0}; ", Title));
            result.Append(String.Format("UserName = {0}; ", UserName));
            // ImageUpdated is always written, as empty text when null, whereas the two biometrics
            // dates below appear only when they have a value.
            result.Append(String.Format("ImageUpdated = {0}; ", ImageUpdated));
            if(BiometricsUpdated != null)
                result.Append(String.Format("BiometricsUpdated = {0}; ", BiometricsUpdated.Value));
            if (BiometricsFaceUpdated != null)
                result.Append(String.Format("BiometricsFaceUpdated = {0}; ", BiometricsFaceUpdated.Value));
            // Zone is formatted with its own ToString and as empty text when null. This segment
            // ends in ";" with no space, so the profile segment follows it directly. Reading Zone
            // or AdminProfile may load them if lazy loading is on.
            result.Append(String.Format("Zone = {0};", Zone));

            if (AdminProfile != null)
            {
                // Writes the profile id and name separated by " / ", e.g. "AdminProfile.Name = 3 /
                // Operators; ".
                result.Append(String.Format("AdminProfile.Name = {0} / {1}; ", AdminProfile.ProfileId, AdminProfile.Name));
            }

            return result.ToString();
        }

        /// <summary>
        /// Display name built from the name fields and Title, skipping any that are null or empty;
        /// CopyToWcfDeviceEmployee uses it as the employee name.
        /// </summary>
        public override string ToString()
        {
            var ret = new StringBuilder();
            // LastName always comes first; if it is null, StringBuilder.Append adds nothing and
            // the result starts with whatever follows.
            ret.Append(LastName);
            // The first name is followed by a trailing space, ready for an initial; when no
            // initial follows, that space stays in the result.
            if (!String.IsNullOrEmpty(FirstName))
            {
                ret.Append(", ");
                ret.Append(FirstName);
                ret.Append(" ");
            }
            // The initial gets ". " after it, so it also ends in a space.
            if (!String.IsNullOrEmpty(MiddleInitial))
            {
                ret.Append(MiddleInitial);
                ret.Append(". ");
            }
            // Title is always added with a ", " separator. Tracing LastName "Lee", FirstName
            // "Ann", MiddleInitial "B", Title "Clerk" gives "Lee" → "Lee, Ann " → "Lee, Ann B. " →
            // "Lee, Ann B. , Clerk". With only LastName and Title the result is "Lee, Clerk".
            if (!String.IsNullOrEmpty(Title))
            {
                ret.Append(", ");
                ret.Append(Title);
            }

            // An employee with every name field empty and no Title yields an empty string.
            return ret.ToString();
        }
        #endregion
        #endregion
	}
	
	#endregion
	
}
