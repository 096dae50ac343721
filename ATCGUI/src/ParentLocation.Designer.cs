namespace ATCGUI
{
    #region Entities
    
    /// <summary>
    /// No Metadata Documentation available.
    /// EdmEntityType=&quot;AtcBoxModel.ParentLocation&quot;
    /// </summary>
    [global::System.Serializable()]
    [global::System.Data.Objects.DataClasses.EdmEntityType(NamespaceName="AtcBoxModel", Name="ParentLocation")]
    [global::System.Runtime.Serialization.DataContract(IsReference=true)]
    public class ParentLocation : global::System.Data.Objects.DataClasses.EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new ParentLocation object.
        /// </summary>
        /// <param name="parentId">Initial value of the ParentId property.</param>
        /// <param name="location">Initial value of the Location property.</param>
        /// <param name="deactivated">Initial value of the Deactivated property.</param>
        /// <param name="workOrderEntryEnabled">Initial value of the WorkOrderEntryEnabled property.</param>
        public static ParentLocation CreateParentLocation(int parentId, string location, bool deactivated, bool workOrderEntryEnabled)
        {
            ParentLocation parentLocation = new ParentLocation();
            parentLocation.ParentId = parentId;
            parentLocation.Location = location;
            parentLocation.Deactivated = deactivated;
            parentLocation.WorkOrderEntryEnabled = workOrderEntryEnabled;
            return parentLocation;
        }

        #endregion

        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarProperty(EntityKeyProperty=true, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMember()]
        public int ParentId
        {
            get
            {
                return _ParentId;
            }
            set
            {
                if (_ParentId != value)
                {
                    ReportPropertyChanging("ParentId");
                    _ParentId = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("ParentId");
                }
            }
        }
        private int _ParentId;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMember()]
        public string Location
        {
            get
            {
                return _Location;
            }
            set
            {
                ReportPropertyChanging("Location");
                _Location = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("Location");
            }
        }
        private string _Location;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMember()]
        public bool Deactivated
        {
            get
            {
                return _Deactivated;
            }
            set
            {
                ReportPropertyChanging("Deactivated");
                _Deactivated = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Deactivated");
            }
        }
        private bool _Deactivated;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMember()]
        public bool WorkOrderEntryEnabled
        {
            get
            {
                return _WorkOrderEntryEnabled;
            }
            set
            {
                ReportPropertyChanging("WorkOrderEntryEnabled");
                _WorkOrderEntryEnabled = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                ReportPropertyChanged("WorkOrderEntryEnabled");
            }
        }
        private bool _WorkOrderEntryEnabled;

        #endregion

        #region Navigation Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnore()]
        [global::System.Xml.Serialization.SoapIgnore()]
        [global::System.Runtime.Serialization.DataMember()]
        [global::System.Data.Objects.DataClasses.EdmRelationshipNavigationProperty("AtcBoxModel", "FK_IssuedTools_ParentLocations", "IssuedTool")]
        public global::System.Data.Objects.DataClasses.EntityCollection<IssuedTool> IssuedTools
        {
            get
            {
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<IssuedTool>("AtcBoxModel.FK_IssuedTools_ParentLocations", "IssuedTool");
            }
            set
            {
                if ((value != null))
                {
                    ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<IssuedTool>("AtcBoxModel.FK_IssuedTools_ParentLocations", "IssuedTool", value);
                }
            }
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnore()]
        [global::System.Xml.Serialization.SoapIgnore()]
        [global::System.Runtime.Serialization.DataMember()]
        [global::System.Data.Objects.DataClasses.EdmRelationshipNavigationProperty("AtcBoxModel", "ParentLocations_ChildLocations", "ChildLocation")]
        public global::System.Data.Objects.DataClasses.EntityCollection<ChildLocation> ChildLocations
        {
            get
            {
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<ChildLocation>("AtcBoxModel.ParentLocations_ChildLocations", "ChildLocation");
            }
            set
            {
                if ((value != null))
                {
                    ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<ChildLocation>("AtcBoxModel.ParentLocations_ChildLocations", "ChildLocation", value);
                }
            }
        }

        #endregion

    }

    #endregion

    
}
