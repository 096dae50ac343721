/*
 * Maps an original part number, the entity key, to the current part number it stands for in the
 * AtcAdminDbModel, and links the row to an ApplyToAllPart entity through one relationship. The
 * setters report changes to the Entity Framework change tracker in the same way as Tool.
 */
using System;
using System.ComponentModel;
using System.Data.Objects.DataClasses;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace AtcAdminDatabase {
    [Serializable]
    [EdmEntityType(NamespaceName = "AtcAdminDbModel", Name = "ToolOriginalPartNumber")]
    [DataContract(IsReference = true)]
    public class ToolOriginalPartNumber : System.Data.Objects.DataClasses.EntityObject {
        /// <summary>
        /// Must match the association name in the model exactly, or the relationship manager cannot
        /// resolve the ApplyToAllPart reference.
        /// </summary>
        private const string PartRelationship = "AtcAdminDbModel.FK__ToolOrigi__PartN__7B5B524B";

        private string _OriginalPartNumber;
        private string _PartNumber;

        /// <summary>
        /// Creates a new ToolOriginalPartNumber with the required values set.
        /// </summary>
        public static ToolOriginalPartNumber CreateToolOriginalPartNumber(string originalPartNumber, string partNumber) {
            return new ToolOriginalPartNumber {OriginalPartNumber = originalPartNumber, PartNumber = partNumber};
        }

        [EdmScalarProperty(EntityKeyProperty = true, IsNullable = false)]
        [DataMember]
        public string OriginalPartNumber {
            get { return _OriginalPartNumber; }
            set {
                // The key setter returns early on an equal value, so reassigning the same key on a
                // tracked row reports no key change.
                if (_OriginalPartNumber == value) {
                    return;
                }
                ReportPropertyChanging("OriginalPartNumber");
                _OriginalPartNumber = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("OriginalPartNumber");
            }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        [DataMember]
        public string PartNumber {
            get { return _PartNumber; }
            set {
                // No equality check, so the same value still marks the property modified; null
                // throws because SetValidValue is given false.
                ReportPropertyChanging("PartNumber");
                _PartNumber = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("PartNumber");
            }
        }

        [XmlIgnore]
        [SoapIgnore]
        [DataMember]
        [EdmRelationshipNavigationProperty("AtcAdminDbModel", "FK__ToolOrigi__PartN__7B5B524B", "ApplyToAllPart")]
        public ApplyToAllPart ApplyToAllPart {
            // Reads and writes through the reference's Value, which is null until a related
            // ApplyToAllPart is loaded.
            get { return ApplyToAllPartReference.Value; }
            set { ApplyToAllPartReference.Value = value; }
        }

        [Browsable(false)]
        [DataMember]
        public EntityReference<ApplyToAllPart> ApplyToAllPartReference {
            get {
                return ((IEntityWithRelationships)this).RelationshipManager
                    .GetRelatedReference<ApplyToAllPart>(PartRelationship, "ApplyToAllPart");
            }
            set {
                // A null reference is ignored rather than detaching, so the relation is cleared
                // through ApplyToAllPart instead.
                if (value != null) {
                    ((IEntityWithRelationships)this).RelationshipManager
                        .InitializeRelatedReference(PartRelationship, "ApplyToAllPart", value);
                }
            }
        }
    }
}
