/*
 * Defines the Entity Framework entity for a child location. Each scalar setter wraps the write in
 * ReportPropertyChanging and ReportPropertyChanged, so the object context records the edit. Each
 * navigation property reads and writes through the RelationshipManager, keyed by a relationship
 * name and a role name. The custom section builds a log line and copies the entity into a
 * WcfLocation data contract. That copy can include the parent locations, each converted by its own
 * CopyToWcf with false.
 */
namespace AtcAdminDatabase
{
    using System;
    using System.ComponentModel;
    using System.Data.EntityClient;
    using System.Data.Objects;
    using System.Data.Objects.DataClasses;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;
    using System.Text;

    using AtcDataContracts;
    
    /// <summary>
    /// There are no comments for AtcAdminDbModel.ChildLocation in the schema.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="AtcAdminDbModel", Name="ChildLocation")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class ChildLocation : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new ChildLocation object.
        /// </summary>
        /// <param name="childId">Initial value of the ChildId property.</param>
        /// <param name="location">Initial value of the Location property.</param>
        /// <param name="deactivated">Initial value of the Deactivated property.</param>
        /// <param name="workOrderEntryEnabled">Initial value of the WorkOrderEntryEnabled property.</param>
        public static ChildLocation CreateChildLocation(int childId, string location, bool deactivated, bool workOrderEntryEnabled)
        {
            // The factory fills only the four non-nullable columns. ZoneId stays null and no
            // relationships are attached until the caller sets them.
            ChildLocation childLocation = new ChildLocation();
            childLocation.ChildId = childId;
            childLocation.Location = location;
            childLocation.Deactivated = deactivated;
            childLocation.WorkOrderEntryEnabled = workOrderEntryEnabled;
            return childLocation;
        }

        #endregion

        #region Primitive Properties
    
        /// <summary>
        /// There are no comments for ChildId in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public int ChildId
        {
            get
            {
                return _ChildId;
            }
            set
            {
                // ChildId is the entity key. The equality check means assigning the same value
                // raises no change notifications. The non-key setters below report a change even
                // when the value is unchanged.
                if (_ChildId != value)
                {
                    this.ReportPropertyChanging("ChildId");
                    // SetValidValue returns the value it is given, so the field ends up holding
                    // exactly what was assigned.
                    _ChildId = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("ChildId");
                }
            }
        }
        private int _ChildId;
    
        /// <summary>
        /// There are no comments for Location in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public string Location
        {
            get
            {
                return _Location;
            }
            set
            {
                this.ReportPropertyChanging("Location");
                // The false argument declares the column non-nullable, so SetValidValue rejects a
                // null Location instead of storing it.
                _Location = StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("Location");
            }
        }
        private string _Location;
    
        /// <summary>
        /// There are no comments for Deactivated in the schema.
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
                _Deactivated = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Deactivated");
            }
        }
        private bool _Deactivated;
    
        /// <summary>
        /// There are no comments for WorkOrderEntryEnabled in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool WorkOrderEntryEnabled
        {
            get
            {
                return _WorkOrderEntryEnabled;
            }
            set
            {
                this.ReportPropertyChanging("WorkOrderEntryEnabled");
                _WorkOrderEntryEnabled = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("WorkOrderEntryEnabled");
            }
        }
        private bool _WorkOrderEntryEnabled;
    
        /// <summary>
        /// There are no comments for ZoneId in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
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
                // ZoneId is copied as-is into every WcfLocation built below. The Zone navigation
                // property is not consulted by the copy methods.
                _ZoneId = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("ZoneId");
            }
        }
        private Nullable<int> _ZoneId;

        #endregion

        #region Navigation Properties
    
        /// <summary>
        /// There are no comments for AtcAdminDbModel.FK_EventLog_ChildLocations in the schema.
        /// </summary>
        [XmlIgnore]
        [SoapIgnore]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("AtcAdminDbModel", "FK_EventLog_ChildLocations", "EventLog")]
        public EntityCollection<EventLog> EventLogs
        {
            get
            {
                // The collection is owned by the relationship manager under the
                // FK_EventLog_ChildLocations relationship. Each get returns that same tracked
                // collection rather than a snapshot.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<EventLog>("AtcAdminDbModel.FK_EventLog_ChildLocations", "EventLog");
            }
            set
            {
                // Assigning null is ignored and leaves the current collection in place. A non-null
                // value is installed as the related collection.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<EventLog>("AtcAdminDbModel.FK_EventLog_ChildLocations", "EventLog", value);
                }
            }
        }
    
        /// <summary>
        /// There are no comments for AtcAdminDbModel.FK_IssuedTools_ChildLocations in the schema.
        /// </summary>
        [XmlIgnore]
        [SoapIgnore]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("AtcAdminDbModel", "FK_IssuedTools_ChildLocations", "IssuedTool")]
        public EntityCollection<IssuedTool> IssuedTools
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<IssuedTool>("AtcAdminDbModel.FK_IssuedTools_ChildLocations", "IssuedTool");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<IssuedTool>("AtcAdminDbModel.FK_IssuedTools_ChildLocations", "IssuedTool", value);
                }
            }
        }
    
        /// <summary>
        /// There are no comments for AtcAdminDbModel.ParentLocations_ChildLocations in the schema.
        /// </summary>
        [XmlIgnore]
        [SoapIgnore]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("AtcAdminDbModel", "ParentLocations_ChildLocations", "ParentLocation")]
        public EntityCollection<ParentLocation> ParentLocations
        {
            get
            {
                // Holds the parents of this location. CopyToWcf enumerates it when parents are
                // requested.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<ParentLocation>("AtcAdminDbModel.ParentLocations_ChildLocations", "ParentLocation");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<ParentLocation>("AtcAdminDbModel.ParentLocations_ChildLocations", "ParentLocation", value);
                }
            }
        }
    
        /// <summary>
        /// There are no comments for AtcAdminDbModel.FK_ChildLocations_Zones in the schema.
        /// </summary>
        [XmlIgnore]
        [SoapIgnore]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("AtcAdminDbModel", "FK_ChildLocations_Zones", "Zone")]
        public Zone Zone
        {
            get
            {
                // Value is null when no Zone has been set or loaded for this location.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Zone>("AtcAdminDbModel.FK_ChildLocations_Zones", "Zone").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Zone>("AtcAdminDbModel.FK_ChildLocations_Zones", "Zone").Value = value;
            }
        }
        /// <summary>
        /// There are no comments for AtcAdminDbModel.FK_ChildLocations_Zones in the schema.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<Zone> ZoneReference
        {
            get
            {
                // Exposes the EntityReference itself rather than the Zone, for work on the
                // reference such as loading it. BrowsableAttribute(false) hides it from designer
                // property grids.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Zone>("AtcAdminDbModel.FK_ChildLocations_Zones", "Zone");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Zone>("AtcAdminDbModel.FK_ChildLocations_Zones", "Zone", value);
                }
            }
        }

        #endregion


        #region custom code

        /// <summary>
        /// Get a string with member and values for logging purposes.
        /// </summary>
        /// <returns>a string of the form keyword = value</returns>
        public string LogInfo()
        {
            // WorkOrderEntryEnabled is not logged. For example, ChildId 7, Location "Bay A",
            // Deactivated false and a null ZoneId produce "ChildId = 7; Location = Bay A;
            // Deactivated = False; ZoneId = ; ", because a null nullable interpolates as an empty
            // string.
            StringBuilder sb = new StringBuilder();
            sb.Append( $"ChildId = {ChildId}; " );
            sb.Append( $"Location = {Location}; " );
            sb.Append( $"Deactivated = {Deactivated}; " );
            sb.Append( $"ZoneId = {ZoneId}; " );
            return sb.ToString();
        }

        public WcfLocation CopyToWcf()
        {
            // The parameterless form always includes parents.
            return CopyToWcf( true );
        }

        public WcfLocation CopyToWcf( bool addParents )
        {
            // When parents are skipped, the contract gets null for them, not an empty array.
            WcfLocation[ ] wcfPar = null;
            if ( addParents && ParentLocations != null ) {
                // Each parent is converted with CopyToWcf(false). Only the parents already present
                // in the ParentLocations collection are included.
                wcfPar = ParentLocations.Select( l => l.CopyToWcf( false ) ).ToArray();
            }
            // A child location supplies no needed tool ids, no crumbs and a tag id of -1.
            // CopyToWcfNoRelationships passes the same -1.
            string[ ] neededToolIds = null;
            int[ ] crumbs = null;
            int tagId = -1;
            // The LocType.child value, cast to int, is the location-type argument that
            // distinguishes this contract from other location kinds.
            return new WcfLocation( ChildId, (int)LocType.child, Location, Deactivated,
                WorkOrderEntryEnabled,
                wcfPar, neededToolIds, crumbs, tagId, ZoneId );
        }

        public WcfLocation CopyToWcfNoRelationships()
        {
            // Produces the same arguments as CopyToWcf(false), without reading ParentLocations at
            // all.
            return new WcfLocation( ChildId, (int)LocType.child, Location, Deactivated,
                WorkOrderEntryEnabled,
                null, null, null, -1, ZoneId );
        }


#endregion

        public override string ToString()
        {
            // Returns Location alone, so two locations with the same name print identically. It is
            // null only if Location was never assigned, because the setter rejects null.
            return Location;
        }

      }
}
