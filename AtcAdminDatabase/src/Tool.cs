/*
 * Maps a tool row of the AtcAdminDbModel to an Entity Framework entity whose scalar setters report
 * each change to the change tracker and whose navigation properties reach its box, issued tool,
 * ROI coordinate, maintenance entries, event logs and statuses through one relationship manager.
 * Tools are created by CreateTool or filled from a service message by LoadFromWcfTool before an
 * insert or update. They leave as service contracts through CopyToWcfTool, CopyToWcfToolForDevices
 * and ToToolIdentifier, or as a detached copy through ShallowCopy. CopyToWcfTool also reads the
 * related statuses, maintenance entries and issued tool, so its result reflects whichever related
 * entities are present. LogInfo flattens the scalars into one text line.
 */
using System;
using System.ComponentModel;
using System.Data.Objects.DataClasses;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace AtcAdminDatabase {
    /// <summary>
    /// Tools take the form Tool, Grasshopper, Gauge, Device, etc, Except they all have the costs
    /// of a tool.
    /// </summary>
    [Serializable]
    [EdmEntityType(NamespaceName = "AtcAdminDbModel", Name = "Tool")]
    [DataContract(IsReference = true)]
    public class Tool : EntityObject {
        private const string ModelName = "AtcAdminDbModel";
        /// <summary>
        /// Each relationship name is the model namespace plus an association name; the navigation
        /// getters pair it with the role name of the far end, and both strings must match the
        /// model, or the relationship manager cannot resolve the association.
        /// </summary>
        private const string BoxRelationship = "AtcAdminDbModel.FK_Tools_Boxes";
        private const string CombinedMaintenanceRelationship = "AtcAdminDbModel.FK_CombinedMaintenance_Tools";
        private const string EventLogRelationship = "AtcAdminDbModel.FK_EventLog_Tools";
        private const string IssuedToolRelationship = "AtcAdminDbModel.FK_IssuedTools_Tools";
        private const string RoiCoordinateRelationship = "AtcAdminDbModel.FK_Tools_ROICoordinates";
        private const string ToolStatusRelationship = "AtcAdminDbModel.FK_ToolStatuses_Tools";

        /// <summary>
        /// Backing fields for the scalar properties; the nullable types here line up with the
        /// IsNullable = true columns below.
        /// </summary>
        private int _ToolId;
        private string _SerialNumber;
        private string _ToolName;
        private string _PartNumber;
        private int _Drawer;
        private int _TimesIssued;
        private bool _VerificationRequired;
        private bool _Deactivated;
        private string _DefaultPartNumber;
        private string _DefaultToolName;
        private string _UserDefined01;
        private string _UserDefined02;
        private int? _RoiId;
        private string _Tag;
        private int _DetectionType;
        private DateTime? _ImageUpdated;
        private int? _ColorTag;

        /// <summary>
        /// Creates a new Tool with the required values set.
        /// </summary>
        public static Tool CreateTool(int toolId, string serialNumber, string toolName, string partNumber, int drawer, int timesIssued, bool verificationRequired, bool deactivated, int detectionType) {
            // Only the non-nullable columns are set; DefaultPartNumber, Tag, RoiId, ColorTag,
            // ImageUpdated and the user-defined fields stay null, and a null serialNumber,
            // toolName or partNumber throws from their setters' SetValidValue check.
            return new Tool {
                ToolId = toolId,
                SerialNumber = serialNumber,
                ToolName = toolName,
                PartNumber = partNumber,
                Drawer = drawer,
                TimesIssued = timesIssued,
                VerificationRequired = verificationRequired,
                Deactivated = deactivated,
                DetectionType = detectionType
            };
        }

        /// <summary>
        /// ToolId and SerialNumber together form the entity key, so a row is identified by the
        /// pair, not by ToolId alone.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty = true, IsNullable = false)]
        [DataMember]
        public int ToolId {
            get { return _ToolId; }
            set {
                // Equal values return before any change is reported, so reassigning the same key,
                // as LoadFromWcfTool does on an existing tool, does not count as a key change,
                // which the Entity Framework refuses on a tracked entity.
                if (_ToolId == value) {
                    return;
                }
                ReportPropertyChanging("ToolId");
                _ToolId = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ToolId");
            }
        }

        [EdmScalarProperty(EntityKeyProperty = true, IsNullable = false)]
        [DataMember]
        public string SerialNumber {
            get { return _SerialNumber; }
            set {
                if (_SerialNumber == value) {
                    return;
                }
                ReportPropertyChanging("SerialNumber");
                // Passing false makes SetValidValue throw a ConstraintException on null, enforcing
                // the non-nullable key column before it reaches the store.
                _SerialNumber = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("SerialNumber");
            }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        [DataMember]
        public string ToolName {
            get { return _ToolName; }
            set {
                // Unlike the key setters there is no equality check, so assigning the same name
                // still reports a change and marks the property modified for the next save.
                ReportPropertyChanging("ToolName");
                _ToolName = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("ToolName");
            }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        [DataMember]
        public string PartNumber {
            get { return _PartNumber; }
            set {
                ReportPropertyChanging("PartNumber");
                _PartNumber = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("PartNumber");
            }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        [DataMember]
        public int Drawer {
            get { return _Drawer; }
            set {
                ReportPropertyChanging("Drawer");
                _Drawer = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Drawer");
            }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        [DataMember]
        public int TimesIssued {
            get { return _TimesIssued; }
            set {
                ReportPropertyChanging("TimesIssued");
                _TimesIssued = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("TimesIssued");
            }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        [DataMember]
        public bool VerificationRequired {
            get { return _VerificationRequired; }
            set {
                ReportPropertyChanging("VerificationRequired");
                _VerificationRequired = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("VerificationRequired");
            }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        [DataMember]
        public bool Deactivated {
            get { return _Deactivated; }
            set {
                ReportPropertyChanging("Deactivated");
                _Deactivated = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Deactivated");
            }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true)]
        [DataMember]
        public string DefaultPartNumber {
            get { return _DefaultPartNumber; }
            set {
                ReportPropertyChanging("DefaultPartNumber");
                // Passing true lets null through, matching the nullable column; the same holds for
                // the other IsNullable = true string properties.
                _DefaultPartNumber = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("DefaultPartNumber");
            }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true)]
        [DataMember]
        public string DefaultToolName {
            get { return _DefaultToolName; }
            set {
                ReportPropertyChanging("DefaultToolName");
                _DefaultToolName = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("DefaultToolName");
            }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true)]
        [DataMember]
        public string UserDefined01 {
            get { return _UserDefined01; }
            set {
                ReportPropertyChanging("UserDefined01");
                _UserDefined01 = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("UserDefined01");
            }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true)]
        [DataMember]
        public string UserDefined02 {
            get { return _UserDefined02; }
            set {
                ReportPropertyChanging("UserDefined02");
                _UserDefined02 = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("UserDefined02");
            }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true)]
        [DataMember]
        public int? RoiId {
            // Null means the tool has no ROI id; ShallowCopy and LoadFromWcfTool both leave this
            // value untouched.
            get { return _RoiId; }
            set {
                ReportPropertyChanging("RoiId");
                _RoiId = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("RoiId");
            }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true)]
        [DataMember]
        public string Tag {
            get { return _Tag; }
            set {
                ReportPropertyChanging("Tag");
                _Tag = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Tag");
            }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        [DataMember]
        public int DetectionType {
            // Stored as a plain int; CopyToWcfTool casts it to DetectionTypeFlags, and
            // LoadFromWcfTool does not assign it, so it keeps its current value.
            get { return _DetectionType; }
            set {
                ReportPropertyChanging("DetectionType");
                _DetectionType = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("DetectionType");
            }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true)]
        [DataMember]
        public DateTime? ImageUpdated {
            get { return _ImageUpdated; }
            set {
                ReportPropertyChanging("ImageUpdated");
                _ImageUpdated = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ImageUpdated");
            }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true)]
        [DataMember]
        public int? ColorTag {
            // A null ColorTag is written as 0 by LogInfo through GetValueOrDefault.
            get { return _ColorTag; }
            set {
                ReportPropertyChanging("ColorTag");
                _ColorTag = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ColorTag");
            }
        }

        private RelationshipManager Relationships {
            // The explicit interface cast exposes the relationship manager that every navigation
            // getter and setter below goes through.
            get { return ((IEntityWithRelationships)this).RelationshipManager; }
        }

        [XmlIgnore]
        [SoapIgnore]
        [DataMember]
        [EdmRelationshipNavigationProperty(ModelName, "FK_Tools_Boxes", "Box")]
        public Box Box {
            // Reads through BoxReference, so the result is null while no related box is loaded;
            // assigning null here clears the relation.
            get { return BoxReference.Value; }
            set { BoxReference.Value = value; }
        }

        [Browsable(false)]
        [DataMember]
        public EntityReference<Box> BoxReference {
            get { return Relationships.GetRelatedReference<Box>(BoxRelationship, "Box"); }
            set {
                // Null is ignored, so setting the reference property to null keeps the current
                // relation; clearing it must go through Box instead.
                if (value != null) {
                    Relationships.InitializeRelatedReference(BoxRelationship, "Box", value);
                }
            }
        }

        [XmlIgnore]
        [SoapIgnore]
        [DataMember]
        [EdmRelationshipNavigationProperty(ModelName, "FK_CombinedMaintenance_Tools", "CombinedMaintenance")]
        public EntityCollection<CombinedMaintenance> CombinedMaintenances {
            // Returns the tracked collection for this association; the setter only attaches a
            // supplied collection and ignores null.
            get { return Relationships.GetRelatedCollection<CombinedMaintenance>(CombinedMaintenanceRelationship, "CombinedMaintenance"); }
            set {
                if (value != null) {
                    Relationships.InitializeRelatedCollection(CombinedMaintenanceRelationship, "CombinedMaintenance", value);
                }
            }
        }

        [XmlIgnore]
        [SoapIgnore]
        [DataMember]
        [EdmRelationshipNavigationProperty(ModelName, "FK_EventLog_Tools", "EventLog")]
        public EntityCollection<EventLog> EventLogs {
            get { return Relationships.GetRelatedCollection<EventLog>(EventLogRelationship, "EventLog"); }
            set {
                if (value != null) {
                    Relationships.InitializeRelatedCollection(EventLogRelationship, "EventLog", value);
                }
            }
        }

        [XmlIgnore]
        [SoapIgnore]
        [DataMember]
        [EdmRelationshipNavigationProperty(ModelName, "FK_IssuedTools_Tools", "IssuedTool")]
        public IssuedTool IssuedTool {
            // A tool has at most one issued-tool entry, which CopyToWcfTool converts with ToWcf
            // when present.
            get { return IssuedToolReference.Value; }
            set { IssuedToolReference.Value = value; }
        }

        [Browsable(false)]
        [DataMember]
        public EntityReference<IssuedTool> IssuedToolReference {
            get { return Relationships.GetRelatedReference<IssuedTool>(IssuedToolRelationship, "IssuedTool"); }
            set {
                if (value != null) {
                    Relationships.InitializeRelatedReference(IssuedToolRelationship, "IssuedTool", value);
                }
            }
        }

        [XmlIgnore]
        [SoapIgnore]
        [DataMember]
        [EdmRelationshipNavigationProperty(ModelName, "FK_Tools_ROICoordinates", "ROICoordinate")]
        public ROICoordinate ROICoordinate {
            // Same pattern as Box: the value is read and written through
            // ROICoordinateReference.Value.
            get { return ROICoordinateReference.Value; }
            set { ROICoordinateReference.Value = value; }
        }

        [Browsable(false)]
        [DataMember]
        public EntityReference<ROICoordinate> ROICoordinateReference {
            get { return Relationships.GetRelatedReference<ROICoordinate>(RoiCoordinateRelationship, "ROICoordinate"); }
            set {
                if (value != null) {
                    Relationships.InitializeRelatedReference(RoiCoordinateRelationship, "ROICoordinate", value);
                }
            }
        }

        [XmlIgnore]
        [SoapIgnore]
        [DataMember]
        [EdmRelationshipNavigationProperty(ModelName, "FK_ToolStatuses_Tools", "ToolStatus")]
        public EntityCollection<ToolStatus> ToolStatuses {
            // Statuses are filtered by State in CopyToWcfTool and CopyToWcfToolForDevices, so the
            // two methods expose different subsets of this collection.
            get { return Relationships.GetRelatedCollection<ToolStatus>(ToolStatusRelationship, "ToolStatus"); }
            set {
                if (value != null) {
                    Relationships.InitializeRelatedCollection(ToolStatusRelationship, "ToolStatus", value);
                }
            }
        }

        /// <summary>
        /// Shallows the copy.
        /// </summary>
        /// <returns></returns>
        public Tool ShallowCopy() {
            // Copies scalar values only; the new instance has no relationships, and RoiId and
            // DetectionType stay at their defaults of null and 0.
            return new Tool {
                ToolId = ToolId,
                SerialNumber = SerialNumber,
                Tag = Tag,
                ColorTag = ColorTag,
                ToolName = ToolName,
                PartNumber = PartNumber,
                Drawer = Drawer,
                TimesIssued = TimesIssued,
                VerificationRequired = VerificationRequired,
                Deactivated = Deactivated,
                DefaultPartNumber = DefaultPartNumber,
                DefaultToolName = DefaultToolName,
                UserDefined01 = UserDefined01,
                UserDefined02 = UserDefined02,
                ImageUpdated = ImageUpdated
            };
        }

        /// <summary>
        /// Copies the specified tool to the ObjectModels Tool that is meant to be edited and
        /// saved back into a DataBase by an insert or update.
        /// </summary>
        /// <param name="wcfTool">The wcf tool.</param>
        public void LoadFromWcfTool(AtcDataContracts.WcfTool wcfTool) {
            // Keys are assigned first; on a tracked tool with the same key the early return in the
            // key setters makes these assignments no-ops.
            ToolId = wcfTool.ToolId;
            SerialNumber = wcfTool.SerialNumber;
            ToolName = wcfTool.ToolName;
            PartNumber = wcfTool.PartNumber;
            DefaultPartNumber = wcfTool.DefaultPartNumber;
            DefaultToolName = wcfTool.DefaultToolName;
            Drawer = wcfTool.Drawer;
            // TimesIssued is not taken from the message and keeps its current value, so loading
            // into an existing tool preserves its issue count.
            VerificationRequired = wcfTool.VerificationRequired;
            // The message uses the names UserDefinedField01 and UserDefinedField02 for these two
            // columns.
            UserDefined01 = wcfTool.UserDefinedField01;
            UserDefined02 = wcfTool.UserDefinedField02;
            Deactivated = wcfTool.Deactivated;
            Tag = wcfTool.Tag;
            ColorTag = wcfTool.ColorTag;
            ImageUpdated = wcfTool.ImageUpdated;
        }

        /// <summary>
        /// Copies to ToolIdentifier.
        /// </summary>
        /// <returns></returns>
        public AtcDataContracts.ToolIdentifier ToToolIdentifier() {
            // Carries both parts of the composite key, so the receiver can identify the tool
            // without the other fields.
            return new AtcDataContracts.ToolIdentifier {SerialNumber = SerialNumber, ToolId = ToolId};
        }

        /// <summary>
        /// Copies to wcf tool.
        /// </summary>
        /// <returns></returns>
        public AtcDataContracts.WcfTool CopyToWcfTool() {
            // Statuses keeps every status whose State is not Added; for example, states Added,
            // OverdueAdded and one other yield two entries, with the Added one left out.
            var result = new AtcDataContracts.WcfTool {
                ToolId = ToolId,
                SerialNumber = SerialNumber,
                ToolName = ToolName,
                PartNumber = PartNumber,
                DefaultPartNumber = DefaultPartNumber,
                DefaultToolName = DefaultToolName,
                DetectionType = (AlriTra.Common.DetectionTypeFlags)DetectionType,
                Drawer = Drawer,
                Tag = Tag,
                ColorTag = ColorTag,
                VerificationRequired = VerificationRequired,
                UserDefinedField01 = UserDefined01,
                UserDefinedField02 = UserDefined02,
                IssuedTool = (IssuedTool == null) ? null : IssuedTool.ToWcf(),
                Deactivated = Deactivated,
                Statuses = (ToolStatuses == null)
                            ? null
                            : (from s in ToolStatuses where s.State != (int)ToolStatusState.Added select s.CopyToWcfToolStatus()).ToArray(),
                ImageUpdated = ImageUpdated
            };

            // Maintenance entries set at most the two dates; for several entries of the same type,
            // the last one enumerated wins, and other types are skipped.
            foreach (var item in CombinedMaintenances) {
                switch (item.Type) {
                    case (int)DranoRio.MaintenanceTypes.Calibration:
                        result.CalibrationDate = item.DueDate;
                        break;
                    case (int)DranoRio.MaintenanceTypes.Inspection:
                        result.InspectionDate = item.DueDate;
                        break;
                    default:
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// Copies to wcf tool for devices.
        /// </summary>
        /// <returns></returns>
        public AtcDataContracts.WcfTool CopyToWcfToolForDevices() {
            // Starts from the full CopyToWcfTool result and adds only the pending status changes
            // for device clients.
            AtcDataContracts.WcfTool result = CopyToWcfTool();
            // Selects both Added and OverdueAdded states, so an OverdueAdded status appears in
            // both Statuses and StatusUpdates, while an Added one appears only here; the first
            // argument is true only for OverdueAdded.
            result.StatusUpdates = (from ts in ToolStatuses
                                    where ts.State == (int)ToolStatusState.Added || ts.State == (int)ToolStatusState.OverdueAdded
                                    select ts.ToWcfToolStatusChange(ts.State == (int)ToolStatusState.OverdueAdded, false)).ToArray();
            return result;
        }

        /// <summary>
        /// Logs the info.
        /// </summary>
        /// <returns></returns>
        public string LogInfo() {
            // Builds one line of "Name = value; " pairs; null strings and a null ImageUpdated
            // format as empty text, while ColorTag falls back to 0.
            var sb = new System.Text.StringBuilder();
            sb.Append(string.Format("Deactivated = {0}; ", Deactivated));
            sb.Append(string.Format("DefaultPartNumber = {0}; ", DefaultPartNumber));
            sb.Append(string.Format("DefaultToolName = {0}; ", DefaultToolName));
            sb.Append(string.Format("Drawer = {0}; ", Drawer));
            sb.Append(string.Format("ImageUpdated = {0}; ", ImageUpdated));
            sb.Append(string.Format("PartNumber = {0}; ", PartNumber));
            sb.Append(string.Format("SerialNumber = {0}; ", SerialNumber));
            sb.Append(string.Format("Tag = {0}; ", Tag));
            sb.Append(string.Format("ColorTag = {0}; ", ColorTag.GetValueOrDefault()));
            sb.Append(string.Format("TimesIssued = {0}; ", TimesIssued));
            sb.Append(string.Format("ToolId = {0}; ", ToolId));
            sb.Append(string.Format("ToolName = {0}; ", ToolName));
            sb.Append(string.Format("UserDefined01 = {0}; ", UserDefined01));
            sb.Append(string.Format("VerificationRequired = {0}; ", VerificationRequired));
            return sb.ToString();
        }
    }
}
