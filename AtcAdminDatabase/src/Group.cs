/*
 * Holds one group's settings as an Entity Framework entity and converts them to and from the WCF
 * box-configuration contracts. Scalar properties notify the change tracker when set, and
 * navigation properties resolve related rows through the relationship manager under a named
 * relationship. LoadBoxConfiguration takes seconds-based settings from a BoxConfigurationData and
 * also derives the minutes-based AutoLogoutTime and the AutoLogoutEnabled flag.
 * GetBoxConfiguration builds the reverse object, and CopyToWcf wraps it with the group's id, name,
 * state and zone. ShallowLoad and ShallowCopy copy only scalar values between Group instances, and
 * LogInfo renders those values as one line of text.
 */
namespace AtcAdminDatabase
{
    using AtcDataContracts;
    using AlriTra.Common;
    using System;
    using System.ComponentModel;
    using System.Data.Objects.DataClasses;
    using System.Runtime.Serialization;
    using System.Text;
    using System.Xml.Serialization;

    /// <summary>
    /// IsReference=true makes the DataContract serializer write each object once and refer back to
    /// it. Without it, the navigation collections, which are DataMembers and link back to this
    /// group, could not be serialized. The class derives from EntityObject, so Entity Framework
    /// tracks changes through the ReportPropertyChanging and ReportPropertyChanged calls made by
    /// every setter.
    /// </summary>
    [Serializable, EdmEntityType(NamespaceName="AtcAdminDbModel", Name="Group"), DataContract(IsReference=true)]
    public class Group : EntityObject, INotifyPropertyChanged
    {
        /// <summary>
        /// Backing fields mirror the table's columns. The nullable ones (_AutoLogoutEnabled,
        /// _LocalFileServerId, _ZoneId) stay null until they are set, and CreateGroup does not set
        /// them.
        /// </summary>
        private int _GroupId;
        private string _Name;
        private string _AuditImages;
        private bool _DualAudit;
        private bool _NotYourToolPrompt;
        /// <summary>
        /// Minutes, as a double: LoadBoxConfiguration fills it by dividing the incoming seconds by
        /// 60.0 and clamping the result, so 90 seconds is stored as 1.5.
        /// </summary>
        private double _AutoLogoutTime;
        private bool _CompleteOpens;
        private bool _Deactivated;
        private bool? _AutoLogoutEnabled;
        private bool _WorkOrderEntryEnabled;
        private bool _SecondLookKitVerify;
        private bool _BoxAuditDrawerConfirm;
        private int _AudioAlertLevel;
        private bool _BoxAuditToolConfirm;
        private int _ImageQuality;
        private string _Language;
        private bool _OptionsEnabled;
        private int? _LocalFileServerId;
        private int _LogOutWarning;
        private int? _ZoneId;
        /// <summary>
        /// Seconds, stored as received from BoxConfigurationData without clamping.
        /// GetBoxConfiguration sends this value back out, not AutoLogoutTime.
        /// </summary>
        private int _InactivityTimeout;
        /// <summary>
        /// Seconds, passed through unchanged in both directions.
        /// </summary>
        private int _DrawerOpenTimeout;
        private bool _DrawerOpenLegacy;

        /// <summary>
        /// Builds a new, detached Group from the columns the model marks non-nullable.
        /// AutoLogoutEnabled, LocalFileServerId and ZoneId are left null. Name, auditImages and
        /// language must not be null, because their setters pass false for the nullable flag and
        /// Entity Framework's SetValidValue rejects null in that case.
        /// </summary>
        public static Group CreateGroup(int groupId, string name, string auditImages, bool dualAudit, bool notYourToolPrompt, double autoLogoutTime, bool completeOpens, bool deactivated, bool workOrderEntryEnabled, bool secondLookKitVerify, bool boxAuditDrawerConfirm, int audioAlertLevel, bool boxAuditToolConfirm, int imageQuality, string language, bool optionsEnabled, int logOutWarning, int inactivityTimeout, int drawerOpenTimeout, bool drawerOpenLegacy)
        {
            return new Group { GroupId = groupId, Name = name, AuditImages = auditImages, DualAudit = dualAudit, NotYourToolPrompt = notYourToolPrompt, AutoLogoutTime = autoLogoutTime, CompleteOpens = completeOpens, Deactivated = deactivated, WorkOrderEntryEnabled = workOrderEntryEnabled, SecondLookKitVerify = secondLookKitVerify, BoxAuditDrawerConfirm = boxAuditDrawerConfirm, AudioAlertLevel = audioAlertLevel, BoxAuditToolConfirm = boxAuditToolConfirm, ImageQuality = imageQuality, Language = language, OptionsEnabled = optionsEnabled, LogOutWarning = logOutWarning, InactivityTimeout = inactivityTimeout, DrawerOpenTimeout = drawerOpenTimeout, DrawerOpenLegacy = drawerOpenLegacy };
        }

        /// <summary>
        /// Entity key. Unlike every other setter, this one reports a change only when the value
        /// differs. A same-value assignment, such as ShallowLoad or ShallowLoadFromWcfGroup loading
        /// a source with the same id, therefore reports nothing for the key.
        /// </summary>
        [DataMember, EdmScalarProperty(EntityKeyProperty=true, IsNullable=false)] 
        public int GroupId
        {
            get { return this._GroupId; }
            set
            {
                if (this._GroupId != value)
                {
                    this.ReportPropertyChanging("GroupId");
                    this._GroupId = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("GroupId");
                }
            }
        }

        /// <summary>
        /// Required column: SetValidValue(value, false) throws instead of storing null. ToString
        /// relies on this value.
        /// </summary>
        [DataMember, EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)] 
        public string Name
        {
            get { return this._Name; }
            set
            {
                this.ReportPropertyChanging("Name");
                this._Name = StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("Name");
            }
        }

        /// <summary>
        /// Required string, so a null assigned here is rejected the same way as for Name.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false), DataMember]
        public string AuditImages
        {
            get { return this._AuditImages; }
            set
            {
                this.ReportPropertyChanging("AuditImages");
                this._AuditImages = StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("AuditImages");
            }
        }

        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false), DataMember]
        public bool DualAudit
        {
            get { return this._DualAudit; }
            set
            {
                this.ReportPropertyChanging("DualAudit");
                this._DualAudit = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("DualAudit");
            }
        }

        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false), DataMember]
        public bool NotYourToolPrompt
        {
            get { return this._NotYourToolPrompt; }
            set
            {
                this.ReportPropertyChanging("NotYourToolPrompt");
                this._NotYourToolPrompt = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("NotYourToolPrompt");
            }
        }

        /// <summary>
        /// Always reports a change, even when the new value equals the old one.
        /// LoadBoxConfiguration writes the clamped minute value here; GetBoxConfiguration and
        /// CopyToWcf never read it.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false), DataMember]
        public double AutoLogoutTime
        {
            get { return this._AutoLogoutTime; }
            set
            {
                this.ReportPropertyChanging("AutoLogoutTime");
                this._AutoLogoutTime = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("AutoLogoutTime");
            }
        }

        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false), DataMember]
        public bool CompleteOpens
        {
            get { return this._CompleteOpens; }
            set
            {
                this.ReportPropertyChanging("CompleteOpens");
                this._CompleteOpens = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("CompleteOpens");
            }
        }

        [DataMember, EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)] 
        public bool Deactivated
        {
            get { return this._Deactivated; }
            set
            {
                this.ReportPropertyChanging("Deactivated");
                this._Deactivated = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Deactivated");
            }
        }

        /// <summary>
        /// Nullable column. LoadBoxConfiguration sets it to true only when the incoming seconds are
        /// greater than zero, so 0 or a negative value gives false.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true), DataMember]
        public bool? AutoLogoutEnabled
        {
            get { return this._AutoLogoutEnabled; }
            set
            {
                this.ReportPropertyChanging("AutoLogoutEnabled");
                this._AutoLogoutEnabled = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("AutoLogoutEnabled");
            }
        }

        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false), DataMember]
        public bool WorkOrderEntryEnabled
        {
            get { return this._WorkOrderEntryEnabled; }
            set
            {
                this.ReportPropertyChanging("WorkOrderEntryEnabled");
                this._WorkOrderEntryEnabled = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("WorkOrderEntryEnabled");
            }
        }

        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false), DataMember]
        public bool SecondLookKitVerify
        {
            get { return this._SecondLookKitVerify; }
            set
            {
                this.ReportPropertyChanging("SecondLookKitVerify");
                this._SecondLookKitVerify = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("SecondLookKitVerify");
            }
        }

        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false), DataMember]
        public bool BoxAuditDrawerConfirm
        {
            get { return this._BoxAuditDrawerConfirm; }
            set
            {
                this.ReportPropertyChanging("BoxAuditDrawerConfirm");
                this._BoxAuditDrawerConfirm = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("BoxAuditDrawerConfirm");
            }
        }

        /// <summary>
        /// Stored as a plain int. LogInfo casts it to DranoRio.AudioAlertLevel only for display.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false), DataMember]
        public int AudioAlertLevel
        {
            get { return this._AudioAlertLevel; }
            set
            {
                this.ReportPropertyChanging("AudioAlertLevel");
                this._AudioAlertLevel = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("AudioAlertLevel");
            }
        }

        [DataMember, EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)] 
        public bool BoxAuditToolConfirm
        {
            get { return this._BoxAuditToolConfirm; }
            set
            {
                this.ReportPropertyChanging("BoxAuditToolConfirm");
                this._BoxAuditToolConfirm = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("BoxAuditToolConfirm");
            }
        }

        [DataMember, EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)] 
        public int ImageQuality
        {
            get { return this._ImageQuality; }
            set
            {
                this.ReportPropertyChanging("ImageQuality");
                this._ImageQuality = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("ImageQuality");
            }
        }

        /// <summary>
        /// Required string, so assigning null is rejected.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false), DataMember]
        public string Language
        {
            get { return this._Language; }
            set
            {
                this.ReportPropertyChanging("Language");
                this._Language = StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("Language");
            }
        }

        [DataMember, EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)] 
        public bool OptionsEnabled
        {
            get { return this._OptionsEnabled; }
            set
            {
                this.ReportPropertyChanging("OptionsEnabled");
                this._OptionsEnabled = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("OptionsEnabled");
            }
        }

        /// <summary>
        /// Kept alongside the LocalFileServer navigation property. LoadBoxConfiguration sets only
        /// this id, and GetBoxConfiguration falls back to it when the navigation value is null.
        /// </summary>
        [DataMember, EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)] 
        public int? LocalFileServerId
        {
            get { return this._LocalFileServerId; }
            set
            {
                this.ReportPropertyChanging("LocalFileServerId");
                this._LocalFileServerId = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("LocalFileServerId");
            }
        }

        [DataMember, EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)] 
        public int LogOutWarning
        {
            get { return this._LogOutWarning; }
            set
            {
                this.ReportPropertyChanging("LogOutWarning");
                this._LogOutWarning = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("LogOutWarning");
            }
        }

        /// <summary>
        /// Nullable. CopyToWcf passes it through and ShallowLoadFromWcfGroup writes it back; the
        /// Zone navigation property is resolved separately.
        /// </summary>
        [DataMember, EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)] 
        public int? ZoneId
        {
            get { return this._ZoneId; }
            set
            {
                this.ReportPropertyChanging("ZoneId");
                this._ZoneId = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("ZoneId");
            }
        }

        /// <summary>
        /// Raw seconds from BoxConfigurationData.InactivityTimeoutSeconds, kept unclamped so the
        /// value can be sent back out unchanged.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false), DataMember]
        public int InactivityTimeout
        {
            get { return this._InactivityTimeout; }
            set
            {
                this.ReportPropertyChanging("InactivityTimeout");
                this._InactivityTimeout = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("InactivityTimeout");
            }
        }

        [DataMember, EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)] 
        public int DrawerOpenTimeout
        {
            get { return this._DrawerOpenTimeout; }
            set
            {
                this.ReportPropertyChanging("DrawerOpenTimeout");
                this._DrawerOpenTimeout = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("DrawerOpenTimeout");
            }
        }

        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false), DataMember]
        public bool DrawerOpenLegacy
        {
            get { return this._DrawerOpenLegacy; }
            set
            {
                this.ReportPropertyChanging("DrawerOpenLegacy");
                this._DrawerOpenLegacy = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("DrawerOpenLegacy");
            }
        }

        /// <summary>
        /// Boxes linked by the FK_Boxes_Groups relationship, which is separate from the
        /// Boxes_Groups relationship behind Boxes. XmlIgnore and SoapIgnore keep it out of XML and
        /// SOAP output, while DataMember still includes it in DataContract serialization.
        /// </summary>
        [SoapIgnore, XmlIgnore, DataMember, EdmRelationshipNavigationProperty("AtcAdminDbModel", "FK_Boxes_Groups", "Box")]
        public EntityCollection<Box> InheritedBoxes
        {
            get { return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<Box>("AtcAdminDbModel.FK_Boxes_Groups", "Box"); }
            set
            {
                // The setter ignores null, so assigning null neither clears nor detaches the
                // collection. A non-null value is attached through InitializeRelatedCollection,
                // which lets a serializer supply the collection.
                if (value != null)
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<Box>("AtcAdminDbModel.FK_Boxes_Groups", "Box", value);
                }
            }
        }

        /// <summary>
        /// Link rows between employees and this group. Null assignments are ignored, as with the
        /// other collections.
        /// </summary>
        [SoapIgnore, XmlIgnore, DataMember, EdmRelationshipNavigationProperty("AtcAdminDbModel", "FK_Employees_Groups_Groups", "Employees_Groups")]
        public EntityCollection<Employees_Groups> Employees_Groups
        {
            get { return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<Employees_Groups>("AtcAdminDbModel.FK_Employees_Groups_Groups", "Employees_Groups"); }
            set
            {
                if (value != null)
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<Employees_Groups>("AtcAdminDbModel.FK_Employees_Groups_Groups", "Employees_Groups", value);
                }
            }
        }

        /// <summary>
        /// The getter returns the reference's Value, which is null when no related server is loaded
        /// or none exists. GetBoxConfiguration checks this before falling back to
        /// LocalFileServerId.
        /// </summary>
        [SoapIgnore, DataMember, EdmRelationshipNavigationProperty("AtcAdminDbModel", "FK_Groups_LocalFileServers", "LocalFileServer"), XmlIgnore]
        public LocalFileServer LocalFileServer
        {
            get { return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<LocalFileServer>("AtcAdminDbModel.FK_Groups_LocalFileServers", "LocalFileServer").Value; }
            set { ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<LocalFileServer>("AtcAdminDbModel.FK_Groups_LocalFileServers", "LocalFileServer").Value = value; }
        }

        /// <summary>
        /// Exposes the reference object itself, so callers can load or inspect the relationship.
        /// Browsable(false) hides it from property grids, and a null assignment is ignored.
        /// </summary>
        [Browsable(false), DataMember]
        public EntityReference<LocalFileServer> LocalFileServerReference
        {
            get { return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<LocalFileServer>("AtcAdminDbModel.FK_Groups_LocalFileServers", "LocalFileServer"); }
            set
            {
                if (value != null)
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<LocalFileServer>("AtcAdminDbModel.FK_Groups_LocalFileServers", "LocalFileServer", value);
                }
            }
        }

        /// <summary>
        /// Notifications linked by FK_Notifications_EmployeeGroups. A second relationship to
        /// Notification is exposed as NotificationsSource, so the two collections are kept apart.
        /// </summary>
        [XmlIgnore, SoapIgnore, EdmRelationshipNavigationProperty("AtcAdminDbModel", "FK_Notifications_EmployeeGroups", "Notification"), DataMember]
        public EntityCollection<Notification> NotificationsDest
        {
            get { return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<Notification>("AtcAdminDbModel.FK_Notifications_EmployeeGroups", "Notification"); }
            set
            {
                if (value != null)
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<Notification>("AtcAdminDbModel.FK_Notifications_EmployeeGroups", "Notification", value);
                }
            }
        }

        /// <summary>
        /// Notifications linked by FK_Notifications_Groups, which is separate from
        /// NotificationsDest.
        /// </summary>
        [EdmRelationshipNavigationProperty("AtcAdminDbModel", "FK_Notifications_Groups", "Notification"), SoapIgnore, DataMember, XmlIgnore]
        public EntityCollection<Notification> NotificationsSource
        {
            get { return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<Notification>("AtcAdminDbModel.FK_Notifications_Groups", "Notification"); }
            set
            {
                if (value != null)
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<Notification>("AtcAdminDbModel.FK_Notifications_Groups", "Notification", value);
                }
            }
        }

        /// <summary>
        /// Boxes linked by the Boxes_Groups relationship, which is separate from InheritedBoxes.
        /// </summary>
        [SoapIgnore, XmlIgnore, DataMember, EdmRelationshipNavigationProperty("AtcAdminDbModel", "Boxes_Groups", "Box")]
        public EntityCollection<Box> Boxes
        {
            get { return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<Box>("AtcAdminDbModel.Boxes_Groups", "Box"); }
            set
            {
                if (value != null)
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<Box>("AtcAdminDbModel.Boxes_Groups", "Box", value);
                }
            }
        }

        /// <summary>
        /// Parent locations linked by the Groups_ParentLocations relationship.
        /// </summary>
        [EdmRelationshipNavigationProperty("AtcAdminDbModel", "Groups_ParentLocations", "ParentLocation"), XmlIgnore, SoapIgnore, DataMember]
        public EntityCollection<ParentLocation> ParentLocations
        {
            get { return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<ParentLocation>("AtcAdminDbModel.Groups_ParentLocations", "ParentLocation"); }
            set
            {
                if (value != null)
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<ParentLocation>("AtcAdminDbModel.Groups_ParentLocations", "ParentLocation", value);
                }
            }
        }

        /// <summary>
        /// Like LocalFileServer, the getter returns the reference's Value, and assigning sets the
        /// related Zone. Separately from this, ZoneId holds the scalar id.
        /// </summary>
        [SoapIgnore, DataMember, EdmRelationshipNavigationProperty("AtcAdminDbModel", "FK_Groups_Zones", "Zone"), XmlIgnore]
        public Zone Zone
        {
            get { return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Zone>("AtcAdminDbModel.FK_Groups_Zones", "Zone").Value; }
            set { ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Zone>("AtcAdminDbModel.FK_Groups_Zones", "Zone").Value = value; }
        }

        /// <summary>
        /// Gives direct access to the Zone reference. Assigning null is ignored.
        /// </summary>
        [DataMember, Browsable(false)]
        public EntityReference<Zone> ZoneReference
        {
            get { return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Zone>("AtcAdminDbModel.FK_Groups_Zones", "Zone"); }
            set
            {
                if (value != null)
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Zone>("AtcAdminDbModel.FK_Groups_Zones", "Zone", value);
                }
            }
        }

        /// <summary>
        /// Event log rows linked by FK_EventLog_Groups.
        /// </summary>
        [XmlIgnore, SoapIgnore, DataMember, EdmRelationshipNavigationProperty("AtcAdminDbModel", "FK_EventLog_Groups", "EventLog")]
        public EntityCollection<EventLog> EventLogs
        {
            get { return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<EventLog>("AtcAdminDbModel.FK_EventLog_Groups", "EventLog"); }
            set
            {
                if (value != null)
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<EventLog>("AtcAdminDbModel.FK_EventLog_Groups", "EventLog", value);
                }
            }
        }

        /// <summary>
        /// Scheduled reports linked through the filter relationship. ScheduledReports_DestGrp uses
        /// a different relationship to the same entity type.
        /// </summary>
        [SoapIgnore, EdmRelationshipNavigationProperty("AtcAdminDbModel", "FK_ScheduledReports_GroupsFilter", "ScheduledReport"), DataMember, XmlIgnore]
        public EntityCollection<ScheduledReport> ScheduledReports_GrpFilter
        {
            get { return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<ScheduledReport>("AtcAdminDbModel.FK_ScheduledReports_GroupsFilter", "ScheduledReport"); }
            set
            {
                if (value != null)
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<ScheduledReport>("AtcAdminDbModel.FK_ScheduledReports_GroupsFilter", "ScheduledReport", value);
                }
            }
        }

        /// <summary>
        /// Scheduled reports linked through FK_ScheduledReports_GroupsTo, kept apart from the
        /// filter collection.
        /// </summary>
        [XmlIgnore, EdmRelationshipNavigationProperty("AtcAdminDbModel", "FK_ScheduledReports_GroupsTo", "ScheduledReport"), SoapIgnore, DataMember]
        public EntityCollection<ScheduledReport> ScheduledReports_DestGrp
        {
            get { return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<ScheduledReport>("AtcAdminDbModel.FK_ScheduledReports_GroupsTo", "ScheduledReport"); }
            set
            {
                if (value != null)
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<ScheduledReport>("AtcAdminDbModel.FK_ScheduledReports_GroupsTo", "ScheduledReport", value);
                }
            }
        }


        /// <summary>
        /// Packs the id, deactivated flag, name, a freshly built BoxConfigurationData,
        /// OptionsEnabled and ZoneId into a WcfGroup. Because GetBoxConfiguration reads the
        /// LocalFileServer navigation property, the result carries full server data only if that
        /// relationship is loaded.
        /// </summary>
        public WcfGroup CopyToWcf()
        {
            return new WcfGroup(this.GroupId, this.Deactivated, this.Name, this.GetBoxConfiguration(), this.OptionsEnabled, this.ZoneId);
        }
        
        /// <summary>
        /// Returns a new, detached Group with every scalar value copied from this one. Navigation
        /// properties are not copied, so the copy has no related boxes, zone or server objects
        /// attached.
        /// </summary>
        public Group ShallowCopy()
        {
            var result = new Group();

            result.ShallowLoad(this);

            return result;
        }

        /// <summary>
        /// Assigns every scalar property from source through the normal setters, so each assignment
        /// reports a change; relationships are left alone. A null source throws on the first line.
        /// A null Name, AuditImages or Language in source is rejected by that property's setter.
        /// </summary>
        public void ShallowLoad(Group source)
        {
            this.AuditImages = source.AuditImages;
            this.AutoLogoutEnabled = source.AutoLogoutEnabled;
            this.AutoLogoutTime = source.AutoLogoutTime;
            this.InactivityTimeout = source.InactivityTimeout;

            this.DrawerOpenTimeout = source.DrawerOpenTimeout;
            this.DrawerOpenLegacy = source.DrawerOpenLegacy;

            this.BoxAuditDrawerConfirm = source.BoxAuditDrawerConfirm;
            this.BoxAuditToolConfirm = source.BoxAuditToolConfirm;
            this.CompleteOpens = source.CompleteOpens;
            this.Deactivated = source.Deactivated;
            this.DualAudit = source.DualAudit;
            // Goes through the equality-checked key setter, so loading a group with the same id
            // reports no change to the key.
            this.GroupId = source.GroupId;
            this.Name = source.Name;
            this.NotYourToolPrompt = source.NotYourToolPrompt;
            this.SecondLookKitVerify = source.SecondLookKitVerify;
            this.WorkOrderEntryEnabled = source.WorkOrderEntryEnabled;

            this.AudioAlertLevel = source.AudioAlertLevel;
            this.ImageQuality = source.ImageQuality;
            this.OptionsEnabled = source.OptionsEnabled;
            this.Language = source.Language;
            this.LocalFileServerId = source.LocalFileServerId;
            this.ZoneId = source.ZoneId;
            this.LogOutWarning = source.LogOutWarning;
        }

        /// <summary>
        /// Applies the box settings first through LoadBoxConfiguration, then the identity fields
        /// from source.Group. ConfigEnabled on the contract maps to OptionsEnabled here.
        /// AutoLogoutTime and AutoLogoutEnabled are derived from the incoming seconds rather than
        /// copied, and source.Group must not be null.
        /// </summary>
        public void ShallowLoadFromWcfGroup(WcfGroupUpdateData source)
        {
            this.LoadBoxConfiguration(source.Group.BoxConfiguration);
            this.GroupId = source.Group.Id;
            this.Deactivated = source.Group.Deactivated;
            this.Name = source.Group.Name;
            this.OptionsEnabled = source.Group.ConfigEnabled;
            this.ZoneId = source.Group.ZoneId;
        }

        /// <summary>
        /// Converts the incoming inactivity timeout from seconds to minutes for AutoLogoutTime and
        /// clamps it into the TimeoutConsts range. For example, 300 seconds gives 5.0 minutes,
        /// which is stored if it lies within the range. A value above the maximum or below the
        /// minimum is replaced by that limit and logged. The raw seconds are still stored unchanged
        /// in InactivityTimeout.
        /// </summary>
        public void LoadBoxConfiguration(BoxConfigurationData data)
        {
            double timeout = data.InactivityTimeoutSeconds / 60.0;
            // Zero seconds maps straight to the minimum without a log entry, while a nonzero value
            // below the minimum is logged. A negative value skips this branch and goes through the
            // range checks below.
            if (timeout == 0)
                timeout = AlriTra.Common.TimeoutConsts.MinAutoLogoutTimeout;
            else if (timeout > TimeoutConsts.MaxAutoLogoutTimeout)
            {
                Log.Write("Adjusting AutoLogoutTime to maximum");
                timeout = TimeoutConsts.MaxAutoLogoutTimeout;
            }
            else if (timeout < TimeoutConsts.MinAutoLogoutTimeout)
            {
                Log.Write("Adjusting AutoLogoutTime to minimum");
                timeout = TimeoutConsts.MinAutoLogoutTimeout;
            }

            this.AuditImages = data.AuditImages;
            this.DualAudit = data.DualAudit;
            this.NotYourToolPrompt = data.NotYourToolPrompt;
            this.AutoLogoutTime = timeout;
            // Derived from the raw seconds, not from the clamped minutes: 0 seconds yields
            // AutoLogoutTime at the minimum but AutoLogoutEnabled false.
            this.AutoLogoutEnabled = (data.InactivityTimeoutSeconds > 0);            
            // Keeps the unclamped seconds, so GetBoxConfiguration returns exactly what was
            // received. For example, 90 seconds comes back as 90, even though AutoLogoutTime holds
            // 1.5.
            this.InactivityTimeout = data.InactivityTimeoutSeconds;

            // These values come over in seconds, but if we lose
            // precision by using minutes... we'll have to use seconds.
            this.DrawerOpenTimeout = data.DrawerOpenTimeoutSeconds;
            this.DrawerOpenLegacy = data.DrawerOpenLegacy;

            this.CompleteOpens = data.CompleteOpens;
            this.WorkOrderEntryEnabled = data.WorkOrderEntryEnabled;
            this.SecondLookKitVerify = data.SecondLookKitVerify;
            this.BoxAuditDrawerConfirm = data.BoxAuditDrawerConfirm;
            // BoxAuditIssuedToolConfirm on the contract maps to BoxAuditToolConfirm here.
            this.BoxAuditToolConfirm = data.BoxAuditIssuedToolConfirm;
            this.AudioAlertLevel = data.AudioAlertLevel;
            this.ImageQuality = data.ImageQuality;
            // LogOutWarningOptions on the contract maps to LogOutWarning.
            this.LogOutWarning = data.LogOutWarningOptions;
            this.Language = data.Language;
            // Only the scalar id is taken from the contract; the LocalFileServer navigation
            // property is not set here. A null server gives a null id.
            this.LocalFileServerId = (data.LocalFileServer != null) ? data.LocalFileServer.Id : (int?)null;
        }

        /// <summary>
        /// Builds the contract from the stored values, sending InactivityTimeout in seconds and
        /// leaving out AutoLogoutTime and AutoLogoutEnabled. The local file server has three
        /// outcomes. A loaded navigation value gives a full copy; otherwise a non-null
        /// LocalFileServerId gives an object with only the Id set; otherwise the server is null.
        /// </summary>
        public BoxConfigurationData GetBoxConfiguration()
        {
            WcfLocalFileServer wcfLocalFileServer = null;
            if (this.LocalFileServer != null)
                wcfLocalFileServer = this.LocalFileServer.CopyToWcfLocalFileServer();
            else if (this.LocalFileServerId != null)
                wcfLocalFileServer = new WcfLocalFileServer() { Id=this.LocalFileServerId.Value };

            BoxConfigurationData result = new BoxConfigurationData
            {
                AuditImages = this.AuditImages,
                DualAudit = this.DualAudit,
                NotYourToolPrompt = this.NotYourToolPrompt,
                InactivityTimeoutSeconds = this.InactivityTimeout,
                DrawerOpenTimeoutSeconds = this.DrawerOpenTimeout,
                DrawerOpenLegacy = this.DrawerOpenLegacy,
                CompleteOpens = this.CompleteOpens,
                WorkOrderEntryEnabled = this.WorkOrderEntryEnabled,
                SecondLookKitVerify = this.SecondLookKitVerify,
                BoxAuditDrawerConfirm = this.BoxAuditDrawerConfirm,
                BoxAuditIssuedToolConfirm = this.BoxAuditToolConfirm,
                AudioAlertLevel = this.AudioAlertLevel,
                ImageQuality = this.ImageQuality,
                LogOutWarningOptions = this.LogOutWarning,
                Language = this.Language,
                LocalFileServer = wcfLocalFileServer
            };

            return result;
        }

        public string LogInfo()
        {
            StringBuilder sb = new StringBuilder();

            // The cast shows the level by its enum name. A number with no matching enum member
            // prints as the number.
            sb.Append(String.Format("AudioAlertLevel = {0}; ", (DranoRio.AudioAlertLevel) this.AudioAlertLevel));
            sb.Append(String.Format("AuditImages = {0}; ", this.AuditImages));
            // The two auto-logout values are labelled LEGACY because GetBoxConfiguration never
            // sends them out; the outgoing timeout is InactivityTimeout below.
            sb.Append(String.Format("AutoLogoutEnabled (LEGACY) = {0}; ", this.AutoLogoutEnabled));
            sb.Append(String.Format("AutoLogoutTime (LEGACY) = {0}; ", this.AutoLogoutTime));
            
            sb.Append(String.Format("InactivityTimeout = {0}; ", this.InactivityTimeout));
            sb.Append(String.Format("DrawerOpenTimeout = {0}; ", this.DrawerOpenTimeout));
            sb.Append(String.Format("DrawerOpenLegacy = {0}; ", this.DrawerOpenLegacy));

            sb.Append(String.Format("BoxAuditDrawerConfirm = {0}; ", this.BoxAuditDrawerConfirm));
            sb.Append(String.Format("BoxAuditToolConfirm = {0}; ", this.BoxAuditToolConfirm));
            sb.Append(String.Format("CompleteOpens = {0}; ", this.CompleteOpens));
            sb.Append(String.Format("Deactivated = {0}; ", this.Deactivated));
            sb.Append(String.Format("DualAudit = {0}; ", this.DualAudit));
            sb.Append(String.Format("GroupId) = {0}; ", this.GroupId));
            sb.Append(String.Format("ImageQuality = {0}; ", this.ImageQuality));
            sb.Append(String.Format("Language = {0}; ", this.Language));
            // A null nullable id formats as an empty string, and the same happens for
            // AutoLogoutEnabled and ZoneId.
            sb.Append(String.Format("LocalFileServerId = {0}; ", this.LocalFileServerId));
            sb.Append(String.Format("Name) = {0}; ", this.Name));
            sb.Append(String.Format("NotYourToolPrompt = {0}; ", this.NotYourToolPrompt));
            sb.Append(String.Format("OptionsEnabled = {0}; ", this.OptionsEnabled));
            sb.Append(String.Format("SecondLookKitVerify = {0}; ", this.SecondLookKitVerify));
            sb.Append(String.Format("WorkOrderEntryEnabled = {0}; ", this.WorkOrderEntryEnabled));
            sb.Append(String.Format("ZoneId = {0}; ", this.ZoneId));
            
            return sb.ToString();
        }

        /// <summary>
        /// Returns Name, which the Name setter keeps from being null once it has been assigned.
        /// </summary>
        public override string ToString()
        {
            return this.Name;
        }
    }
}
