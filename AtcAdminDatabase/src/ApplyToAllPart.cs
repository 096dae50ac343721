/*
 * ApplyToAllPart is an Entity Framework entity for one part row: PartNumber is its entity key,
 * alongside a tool name, a verification flag, an integer Id and an optional image timestamp. Each
 * scalar setter wraps the write in ReportPropertyChanging/ReportPropertyChanged, so an attached
 * context sees the change. Copy, LoadFromWcfToolAlias and CopyToWcfToolAlias move the same five
 * scalar values between this entity, a new entity instance and the WcfToolAlias contract. LogInfo
 * flattens them into one text line. ToolOriginalPartNumbers reaches related rows through the
 * relationship manager.
 */
namespace AtcAdminDatabase
{
    using System;
    using System.Data.Objects.DataClasses;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;
    using AtcDataContracts;

    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [Serializable]
    [EdmEntityTypeAttribute(NamespaceName="AtcAdminDbModel", Name="ApplyToAllPart")]
    [DataContractAttribute(IsReference=true)]
    public class ApplyToAllPart : EntityObject
    {
        /// <summary>
        /// Only the five scalar values are copied. ToolOriginalPartNumbers is not carried over, and
        /// the new instance is not added to any context.
        /// </summary>
        public ApplyToAllPart Copy()
        {
            ApplyToAllPart copy = new ApplyToAllPart()
            {
                Id = Id,
                ToolName = ToolName,
                PartNumber = PartNumber,
                VerificationRequired = VerificationRequired,
                ImageUpdated = ImageUpdated
            };
            return copy;
        }

        /// <summary>
        /// Overwrites all five scalars in place, so a null argument throws on the first read. On a
        /// tracked entity, each setter call is reported to the change tracker. PartNumber reports
        /// only when it differs, so sending back the same part number leaves the key unchanged.
        /// </summary>
        public void LoadFromWcfToolAlias(WcfToolAlias wcfToolAlias)
        {
            Id = wcfToolAlias.Id;
            ToolName = wcfToolAlias.ToolName;
            PartNumber = wcfToolAlias.PartNumber;
            VerificationRequired = wcfToolAlias.VerificationRequired;
            ImageUpdated = wcfToolAlias.ImageUpdated;
        }

        /// <summary>
        /// Builds the service-contract form from the current values. Later edits to either object
        /// do not affect the other, apart from any reference-typed values they share.
        /// </summary>
        public WcfToolAlias CopyToWcfToolAlias()
        {
            WcfToolAlias wcfToolAlias = new WcfToolAlias()
            {
                Id = Id,
                ToolName = ToolName,
                PartNumber = PartNumber,
                VerificationRequired = VerificationRequired,
                ImageUpdated = ImageUpdated
            };
            return wcfToolAlias;
        }

        /// <summary>
        /// Fields are written in alphabetical order, each followed by "; ". For example, Id 7, no
        /// image date, part "P-1", tool "Drill" and no verification gives "Id = 7; ImageUpdated = ;
        /// PartNumber = P-1; ToolName = Drill; VerificationRequired = False; ". A null value prints
        /// as empty.
        /// </summary>
        public string LogInfo()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append($"Id = {Id}; ");
            sb.Append($"ImageUpdated = {ImageUpdated}; ");
            sb.Append($"PartNumber = {PartNumber}; ");
            sb.Append($"ToolName = {ToolName}; ");
            sb.Append($"VerificationRequired = {VerificationRequired}; ");
            return sb.ToString();
        }
        #region Factory Methods
        
        /// <summary>
        /// Create a new ApplyToAllPart object.
        /// </summary>
        /// <param name="partNumber">Initial value of the PartNumber property.</param>
        /// <param name="toolName">Initial value of the ToolName property.</param>
        /// <param name="verificationRequired">Initial value of the VerificationRequired property.</param>
        /// <param name="id">Initial value of the Id property.</param>
        public static ApplyToAllPart CreateApplyToAllPart(global::System.String partNumber, global::System.String toolName, global::System.Boolean verificationRequired, global::System.Int32 id)
        {
            // Sets only the four non-nullable properties, so ImageUpdated stays null. These
            // assignments go through the same setters, so a null partNumber or toolName is
            // rejected by SetValidValue.
            ApplyToAllPart applyToAllPart = new ApplyToAllPart();
            applyToAllPart.PartNumber = partNumber;
            applyToAllPart.ToolName = toolName;
            applyToAllPart.VerificationRequired = verificationRequired;
            applyToAllPart.Id = id;
            return applyToAllPart;
        }

        #endregion

        #region Primitive Properties
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String PartNumber
        {
            get
            {
                return _PartNumber;
            }
            set
            {
                // This is the only setter that skips unchanged values. Assigning an equal part
                // number raises no change events and leaves the key as it is.
                if (_PartNumber != value)
                {
                    ReportPropertyChanging("PartNumber");
                    // The false argument marks the value as non-nullable, so a null part number is
                    // rejected instead of stored.
                    _PartNumber = StructuralObject.SetValidValue(value, false);
                    ReportPropertyChanged("PartNumber");
                }
            }
        }
        private global::System.String _PartNumber;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String ToolName
        {
            get
            {
                return _ToolName;
            }
            set
            {
                // No equality check here: assigning the same tool name still raises both change
                // notifications.
                ReportPropertyChanging("ToolName");
                _ToolName = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("ToolName");
            }
        }
        private global::System.String _ToolName;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Boolean VerificationRequired
        {
            get
            {
                return _VerificationRequired;
            }
            set
            {
                ReportPropertyChanging("VerificationRequired");
                _VerificationRequired = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("VerificationRequired");
            }
        }
        private global::System.Boolean _VerificationRequired;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 Id
        {
            get
            {
                return _Id;
            }
            set
            {
                ReportPropertyChanging("Id");
                _Id = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Id");
            }
        }
        private global::System.Int32 _Id;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.DateTime> ImageUpdated
        {
            get
            {
                return _ImageUpdated;
            }
            set
            {
                ReportPropertyChanging("ImageUpdated");
                _ImageUpdated = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ImageUpdated");
            }
        }
        private Nullable<global::System.DateTime> _ImageUpdated;

        #endregion


        #region Navigation Properties
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("AtcAdminDbModel", "FK__ToolOrigi__PartN__7B5B524B", "ToolOriginalPartNumber")]
        public EntityCollection<ToolOriginalPartNumber> ToolOriginalPartNumbers
        {
            get
            {
                // The collection is looked up by relationship name and target role rather than
                // stored in a field. The context constructors turn lazy loading on, so related
                // rows can be loaded when the collection is first used.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<ToolOriginalPartNumber>("AtcAdminDbModel.FK__ToolOrigi__PartN__7B5B524B", "ToolOriginalPartNumber");
            }
            set
            {
                // A null assignment is ignored, and the existing related collection stays in
                // place.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<ToolOriginalPartNumber>("AtcAdminDbModel.FK__ToolOrigi__PartN__7B5B524B", "ToolOriginalPartNumber", value);
                }
            }
        }

        #endregion
    }
}
