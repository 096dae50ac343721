/*
 * Box is an Entity Framework entity of type Box in the AtcAdminDbModel model, keyed by
 * SerialNumber. Its scalar settings go through change-tracking setters, and its related rows are
 * reached through the entity's RelationshipManager. CreateBox fills every non-nullable column; the
 * nullable ones stay null until set. CopyToWcfDeviceUpdateData wraps CopyToWcfDevice, which embeds
 * GetBoxConfiguration, and adds employee profiles, group ids and location ids.
 * LoadBoxConfiguration goes the other way: it writes a BoxConfigurationData back onto the scalar
 * settings and derives the minute-based auto-logout fields from the timeout in seconds. LogInfo
 * and ToString give text forms for logging and display.
 */
namespace AtcAdminDatabase
{
    using System;
    using System.Data.Objects.DataClasses;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;
    using System.ComponentModel;
    using System.Text;
    
    using DranoRio;
    using AlriTra.Common;

    using AtcDataContracts;

    /// <summary>
    /// The EDM attribute ties this class to the Box entity type of the AtcAdminDbModel conceptual
    /// model, so property names here must keep matching that model. DataContract with
    /// IsReference=true makes the data contract serializer write a shared object once and refer
    /// back to it. That matters because the navigation properties are data members too, so a
    /// serialized graph can reach the same object more than once.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="AtcAdminDbModel", Name="Box")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class Box : EntityObject
    {
        #region Factory Method
        /// <summary>
        /// Create a new Box object.
        /// </summary>
        /// <param name="serialNumber">Initial value of the SerialNumber property.</param>
        /// <param name="boxId">Initial value of the BoxId property.</param>
        /// <param name="boxName">Initial value of the BoxName property.</param>
        /// <param name="softwareVersion">Initial value of the SoftwareVersion property.</param>
        /// <param name="auditImages">Initial value of the AuditImages property.</param>
        /// <param name="dualAudit">Initial value of the DualAudit property.</param>
        /// <param name="notYourToolPrompt">Initial value of the NotYourToolPrompt property.</param>
        /// <param name="autoLogoutTime">Initial value of the AutoLogoutTime property.</param>
        /// <param name="autoLogoutEnabled">Initial value of the AutoLogoutEnabled property.</param>
        /// <param name="completeOpens">Initial value of the CompleteOpens property.</param>
        /// <param name="deactivated">Initial value of the Deactivated property.</param>
        /// <param name="computerName">Initial value of the ComputerName property.</param>
        /// <param name="language">Initial value of the Language property.</param>
        /// <param name="workOrderEntryEnabled">Initial value of the WorkOrderEntryEnabled property.</param>
        /// <param name="port">Initial value of the Port property.</param>
        /// <param name="secondLookKitVerify">Initial value of the SecondLookKitVerify property.</param>
        /// <param name="boxAuditDrawerConfirm">Initial value of the BoxAuditDrawerConfirm property.</param>
        /// <param name="audioAlertLevel">Initial value of the AudioAlertLevel property.</param>
        /// <param name="boxAuditToolConfirm">Initial value of the BoxAuditToolConfirm property.</param>
        /// <param name="imageQuality">Initial value of the ImageQuality property.</param>
        /// <param name="hardwareConfig">Initial value of the HardwareConfig property.</param>
        /// <param name="logOutWarning">Initial value of the LogOutWarning property.</param>
        /// <param name="inactivityTimeout">Initial value of the InactivityTimeout property.</param>
        /// <param name="drawerOpenTimeout">Initial value of the DrawerOpenTimeout property.</param>
        /// <param name="drawerOpenLegacy">Initial value of the DrawerOpenLegacy property.</param>
        public static Box CreateBox(global::System.String serialNumber, global::System.String boxId, global::System.String boxName, global::System.String softwareVersion, global::System.String auditImages, global::System.Boolean dualAudit, global::System.Boolean notYourToolPrompt, global::System.Double autoLogoutTime, global::System.Boolean autoLogoutEnabled, global::System.Boolean completeOpens, global::System.Boolean deactivated, global::System.String computerName, global::System.String language, global::System.Boolean workOrderEntryEnabled, global::System.Int32 port, global::System.Boolean secondLookKitVerify, global::System.Boolean boxAuditDrawerConfirm, global::System.Int32 audioAlertLevel, global::System.Boolean boxAuditToolConfirm, global::System.Int32 imageQuality, global::System.Int32 hardwareConfig, global::System.Int32 logOutWarning, global::System.Int32 inactivityTimeout, global::System.Int32 drawerOpenTimeout, global::System.Boolean drawerOpenLegacy)
        {
            // Only the non-nullable columns are parameters, so EmployeeId, InspectionDate, Notes,
            // LocalFileServerId, InheritedOptions and ZoneId keep their null default. Each
            // assignment goes through the property setter, so a null for any required string
            // parameter is rejected by SetValidValue before a Box is returned. No relationship is
            // set, and the new object is not attached to any context.
            Box box = new Box();
            box.SerialNumber = serialNumber;
            box.BoxId = boxId;
            box.BoxName = boxName;
            box.SoftwareVersion = softwareVersion;
            box.AuditImages = auditImages;
            box.DualAudit = dualAudit;
            box.NotYourToolPrompt = notYourToolPrompt;
            box.AutoLogoutTime = autoLogoutTime;
            box.AutoLogoutEnabled = autoLogoutEnabled;
            box.CompleteOpens = completeOpens;
            box.Deactivated = deactivated;
            box.ComputerName = computerName;
            box.Language = language;
            box.WorkOrderEntryEnabled = workOrderEntryEnabled;
            box.Port = port;
            box.SecondLookKitVerify = secondLookKitVerify;
            box.BoxAuditDrawerConfirm = boxAuditDrawerConfirm;
            box.AudioAlertLevel = audioAlertLevel;
            box.BoxAuditToolConfirm = boxAuditToolConfirm;
            box.ImageQuality = imageQuality;
            box.HardwareConfig = hardwareConfig;
            box.LogOutWarning = logOutWarning;
            box.InactivityTimeout = inactivityTimeout;
            box.DrawerOpenTimeout = drawerOpenTimeout;
            box.DrawerOpenLegacy = drawerOpenLegacy;
            return box;
        }
        #endregion
        #region Primitive Properties
        private global::System.String _SerialNumber;

        /// <summary>
        /// SerialNumber is the entity key (EntityKeyProperty=true) and the only key member in this
        /// class, so it identifies the row and must be non-null.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String SerialNumber
        {
            // Getters only return the backing field; nothing is validated or loaded on read.
            get
            {
                return _SerialNumber;
            }
            set
            {
                // Unlike the other setters, this one compares first. Assigning the value it
                // already holds does nothing and raises no change notification, while a real
                // change goes through the full changing/changed pair.
                if (_SerialNumber != value)
                {
                    ReportPropertyChanging("SerialNumber");
                    // Passing false for isNullable makes SetValidValue throw on null instead of
                    // storing it.
                    _SerialNumber = StructuralObject.SetValidValue(value, false);
                    ReportPropertyChanged("SerialNumber");
                }
            }
        }

        /// <summary>
        /// BoxId is a required string separate from the key; it goes into WcfDevice and LogInfo but
        /// is not part of BoxConfigurationData.
        /// </summary>
        private global::System.String _BoxId;

        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = false)]
        [DataMemberAttribute()]
        public global::System.String BoxId
        {
            get
            {
                return _BoxId;
            }
            set
            {
                // ReportPropertyChanging must come before the field changes and
                // ReportPropertyChanged after it, so the change tracker sees the two states in
                // that order. This setter, like every one below it, reports even when the new
                // value equals the old.
                ReportPropertyChanging("BoxId");
                _BoxId = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("BoxId");
            }
        }
        /// <summary>
        /// BoxName is also what ToString returns, so it is the text shown wherever a Box is
        /// displayed through ToString.
        /// </summary>
        private global::System.String _BoxName;

        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = false)]
        [DataMemberAttribute()]
        public global::System.String BoxName
        {
            get
            {
                return _BoxName;
            }
            set
            {
                ReportPropertyChanging("BoxName");
                _BoxName = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("BoxName");
            }
        }
        /// <summary>
        /// SoftwareVersion is required and is sent in WcfDevice; LoadBoxConfiguration does not
        /// change it.
        /// </summary>
        private global::System.String _SoftwareVersion;

        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = false)]
        [DataMemberAttribute()]
        public global::System.String SoftwareVersion
        {
            get
            {
                return _SoftwareVersion;
            }
            set
            {
                ReportPropertyChanging("SoftwareVersion");
                _SoftwareVersion = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("SoftwareVersion");
            }
        }
        /// <summary>
        /// AuditImages is stored as text: LoadBoxConfiguration writes the string form of the
        /// incoming value, and GetBoxConfiguration hands this string back unchanged.
        /// </summary>
        private global::System.String _AuditImages;

        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = false)]
        [DataMemberAttribute()]
        public global::System.String AuditImages
        {
            get
            {
                return _AuditImages;
            }
            set
            {
                ReportPropertyChanging("AuditImages");
                _AuditImages = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("AuditImages");
            }
        }

        /// <summary>
        /// Value-type setters call the one-argument SetValidValue, which has no null case to check
        /// and stores the value as given.
        /// </summary>
        private global::System.Boolean _DualAudit;

        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = false)]
        [DataMemberAttribute()]
        public global::System.Boolean DualAudit
        {
            get
            {
                return _DualAudit;
            }
            set
            {
                ReportPropertyChanging("DualAudit");
                _DualAudit = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("DualAudit");
            }
        }
        /// <summary>
        /// NotYourToolPrompt is copied unchanged to and from BoxConfigurationData.
        /// </summary>
        private global::System.Boolean _NotYourToolPrompt;

        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = false)]
        [DataMemberAttribute()]
        public global::System.Boolean NotYourToolPrompt
        {
            get
            {
                return _NotYourToolPrompt;
            }
            set
            {
                ReportPropertyChanging("NotYourToolPrompt");
                _NotYourToolPrompt = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("NotYourToolPrompt");
            }
        }
        /// <summary>
        /// AutoLogoutTime holds minutes as a double, derived and clamped in LoadBoxConfiguration.
        /// GetBoxConfiguration never reads it, so it only reaches the database and LogInfo.
        /// </summary>
        private global::System.Double _AutoLogoutTime;

        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = false)]
        [DataMemberAttribute()]
        public global::System.Double AutoLogoutTime
        {
            get
            {
                return _AutoLogoutTime;
            }
            set
            {
                ReportPropertyChanging("AutoLogoutTime");
                _AutoLogoutTime = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("AutoLogoutTime");
            }
        }
        /// <summary>
        /// AutoLogoutEnabled is set in LoadBoxConfiguration to true only when the incoming timeout
        /// in seconds is above zero. Like AutoLogoutTime, it is not sent back in
        /// BoxConfigurationData.
        /// </summary>
        private global::System.Boolean _AutoLogoutEnabled;

        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = false)]
        [DataMemberAttribute()]
        public global::System.Boolean AutoLogoutEnabled
        {
            get
            {
                return _AutoLogoutEnabled;
            }
            set
            {
                ReportPropertyChanging("AutoLogoutEnabled");
                _AutoLogoutEnabled = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("AutoLogoutEnabled");
            }
        }
        /// <summary>
        /// CompleteOpens is exchanged unchanged with BoxConfigurationData in both directions.
        /// </summary>
        private global::System.Boolean _CompleteOpens;

        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = false)]
        [DataMemberAttribute()]
        public global::System.Boolean CompleteOpens
        {
            get
            {
                return _CompleteOpens;
            }
            set
            {
                ReportPropertyChanging("CompleteOpens");
                _CompleteOpens = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("CompleteOpens");
            }
        }
        /// <summary>
        /// Deactivated is passed to WcfDevice but is not part of BoxConfigurationData, so
        /// LoadBoxConfiguration leaves it as it was.
        /// </summary>
        private global::System.Boolean _Deactivated;

        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = false)]
        [DataMemberAttribute()]
        public global::System.Boolean Deactivated
        {
            get
            {
                return _Deactivated;
            }
            set
            {
                ReportPropertyChanging("Deactivated");
                _Deactivated = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Deactivated");
            }
        }
        /// <summary>
        /// ComputerName is set by CreateBox and printed by LogInfo, but none of the WCF copy
        /// methods here carry it.
        /// </summary>
        private global::System.String _ComputerName;

        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = false)]
        [DataMemberAttribute()]
        public global::System.String ComputerName
        {
            get
            {
                return _ComputerName;
            }
            set
            {
                ReportPropertyChanging("ComputerName");
                _ComputerName = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("ComputerName");
            }
        }
        /// <summary>
        /// Language is required, and LoadBoxConfiguration assigns it straight from the incoming
        /// data. A null there makes this setter throw after that method's earlier assignments have
        /// already been applied to the Box.
        /// </summary>
        private global::System.String _Language;

        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = false)]
        [DataMemberAttribute()]
        public global::System.String Language
        {
            get
            {
                return _Language;
            }
            set
            {
                ReportPropertyChanging("Language");
                _Language = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("Language");
            }
        }
        /// <summary>
        /// WorkOrderEntryEnabled passes through BoxConfigurationData unchanged in both directions.
        /// </summary>
        private global::System.Boolean _WorkOrderEntryEnabled;

        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = false)]
        [DataMemberAttribute()]
        public global::System.Boolean WorkOrderEntryEnabled
        {
            get
            {
                return _WorkOrderEntryEnabled;
            }
            set
            {
                ReportPropertyChanging("WorkOrderEntryEnabled");
                _WorkOrderEntryEnabled = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("WorkOrderEntryEnabled");
            }
        }
        /// <summary>
        /// Port is required but has no range check here, so any Int32 is stored; like ComputerName,
        /// it appears only in CreateBox and LogInfo.
        /// </summary>
        private global::System.Int32 _Port;

        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = false)]
        [DataMemberAttribute()]
        public global::System.Int32 Port
        {
            get
            {
                return _Port;
            }
            set
            {
                ReportPropertyChanging("Port");
                _Port = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Port");
            }
        }
        /// <summary>
        /// EmployeeId is a plain nullable column kept in its own field, apart from the Employee
        /// navigation property. CopyToWcfDevice sends this value, not the related entity.
        /// </summary>
        private Nullable<global::System.Int32> _EmployeeId;

        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Int32> EmployeeId
        {
            get
            {
                return _EmployeeId;
            }
            set
            {
                ReportPropertyChanging("EmployeeId");
                _EmployeeId = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("EmployeeId");
            }
        }
        /// <summary>
        /// InspectionDate and Notes are nullable and reach clients only through WcfDevice;
        /// LoadBoxConfiguration never changes them.
        /// </summary>
        private Nullable<global::System.DateTime> _InspectionDate;

        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = true)]
        [DataMemberAttribute()]
        public Nullable<global::System.DateTime> InspectionDate
        {
            get
            {
                return _InspectionDate;
            }
            set
            {
                ReportPropertyChanging("InspectionDate");
                _InspectionDate = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("InspectionDate");
            }
        }
        private global::System.String _Notes;

        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = true)]
        [DataMemberAttribute()]
        public global::System.String Notes
        {
            get
            {
                return _Notes;
            }
            set
            {
                ReportPropertyChanging("Notes");
                // Notes is the only string whose SetValidValue call passes true, so a null is
                // stored instead of being rejected.
                _Notes = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Notes");
            }
        }
        /// <summary>
        /// SecondLookKitVerify and BoxAuditDrawerConfirm travel unchanged through
        /// BoxConfigurationData.
        /// </summary>
        private global::System.Boolean _SecondLookKitVerify;

        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = false)]
        [DataMemberAttribute()]
        public global::System.Boolean SecondLookKitVerify
        {
            get
            {
                return _SecondLookKitVerify;
            }
            set
            {
                ReportPropertyChanging("SecondLookKitVerify");
                _SecondLookKitVerify = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("SecondLookKitVerify");
            }
        }
        private global::System.Boolean _BoxAuditDrawerConfirm;

        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = false)]
        [DataMemberAttribute()]
        public global::System.Boolean BoxAuditDrawerConfirm
        {
            get
            {
                return _BoxAuditDrawerConfirm;
            }
            set
            {
                ReportPropertyChanging("BoxAuditDrawerConfirm");
                _BoxAuditDrawerConfirm = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("BoxAuditDrawerConfirm");
            }
        }
        /// <summary>
        /// AudioAlertLevel is kept as an int with no range check on the way in; LogInfo casts it to
        /// DranoRio.AudioAlertLevel to print it.
        /// </summary>
        private global::System.Int32 _AudioAlertLevel;

        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = false)]
        [DataMemberAttribute()]
        public global::System.Int32 AudioAlertLevel
        {
            get
            {
                return _AudioAlertLevel;
            }
            set
            {
                ReportPropertyChanging("AudioAlertLevel");
                _AudioAlertLevel = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("AudioAlertLevel");
            }
        }
        /// <summary>
        /// The column is named BoxAuditToolConfirm, while the configuration contract calls it
        /// BoxAuditIssuedToolConfirm; both copy methods map one name to the other.
        /// </summary>
        private global::System.Boolean _BoxAuditToolConfirm;

        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = false)]
        [DataMemberAttribute()]
        public global::System.Boolean BoxAuditToolConfirm
        {
            get
            {
                return _BoxAuditToolConfirm;
            }
            set
            {
                ReportPropertyChanging("BoxAuditToolConfirm");
                _BoxAuditToolConfirm = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("BoxAuditToolConfirm");
            }
        }
        /// <summary>
        /// ImageQuality is an int copied straight through BoxConfigurationData with no range check.
        /// </summary>
        private global::System.Int32 _ImageQuality;

        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = false)]
        [DataMemberAttribute()]
        public global::System.Int32 ImageQuality
        {
            get
            {
                return _ImageQuality;
            }
            set
            {
                ReportPropertyChanging("ImageQuality");
                _ImageQuality = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ImageQuality");
            }
        }
        /// <summary>
        /// LocalFileServerId is the nullable id of the related file server. LoadBoxConfiguration
        /// sets only this id, and GetBoxConfiguration falls back to it when the LocalFileServer
        /// navigation property is null.
        /// </summary>
        private Nullable<global::System.Int32> _LocalFileServerId;

        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Int32> LocalFileServerId
        {
            get
            {
                return _LocalFileServerId;
            }
            set
            {
                ReportPropertyChanging("LocalFileServerId");
                _LocalFileServerId = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("LocalFileServerId");
            }
        }
        /// <summary>
        /// HardwareConfig is stored as an int and cast to DeviceHardwareTypes in CopyToWcfDevice. A
        /// C# enum cast does not fail, so a number with no matching member passes through as an
        /// unnamed enum value.
        /// </summary>
        private global::System.Int32 _HardwareConfig;

        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = false)]
        [DataMemberAttribute()]
        public global::System.Int32 HardwareConfig
        {
            get
            {
                return _HardwareConfig;
            }
            set
            {
                ReportPropertyChanging("HardwareConfig");
                _HardwareConfig = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("HardwareConfig");
            }
        }
        /// <summary>
        /// LogOutWarning is exchanged with the LogOutWarningOptions member of BoxConfigurationData
        /// in both directions.
        /// </summary>
        private global::System.Int32 _LogOutWarning;

        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = false)]
        [DataMemberAttribute()]
        public global::System.Int32 LogOutWarning
        {
            get
            {
                return _LogOutWarning;
            }
            set
            {
                ReportPropertyChanging("LogOutWarning");
                _LogOutWarning = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("LogOutWarning");
            }
        }
        /// <summary>
        /// InheritedOptions is nullable and is passed to WcfDevice and LogInfo as is; nothing in
        /// this class interprets it.
        /// </summary>
        private Nullable<global::System.Int32> _InheritedOptions;

        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Int32> InheritedOptions
        {
            get
            {
                return _InheritedOptions;
            }
            set
            {
                ReportPropertyChanging("InheritedOptions");
                _InheritedOptions = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("InheritedOptions");
            }
        }
        /// <summary>
        /// ZoneId, like EmployeeId, is a separate nullable column alongside the Zone navigation
        /// property, and WcfDevice gets the column.
        /// </summary>
        private Nullable<global::System.Int32> _ZoneId;

        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Int32> ZoneId
        {
            get
            {
                return _ZoneId;
            }
            set
            {
                ReportPropertyChanging("ZoneId");
                _ZoneId = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ZoneId");
            }
        }
        /// <summary>
        /// InactivityTimeout holds the raw seconds from BoxConfigurationData with no clamping, so
        /// it can differ from AutoLogoutTime. For 0 seconds it stays 0, while AutoLogoutTime
        /// becomes the minimum.
        /// </summary>
        private global::System.Int32 _InactivityTimeout;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 InactivityTimeout
        {
            get
            {
                return _InactivityTimeout;
            }
            set
            {
                ReportPropertyChanging("InactivityTimeout");
                _InactivityTimeout = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("InactivityTimeout");
            }
        }
        /// <summary>
        /// DrawerOpenTimeout is in seconds, exchanged with DrawerOpenTimeoutSeconds and stored
        /// without any range check.
        /// </summary>
        private global::System.Int32 _DrawerOpenTimeout;

        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = false)]
        [DataMemberAttribute()]
        public global::System.Int32 DrawerOpenTimeout
        {
            get
            {
                return _DrawerOpenTimeout;
            }
            set
            {
                ReportPropertyChanging("DrawerOpenTimeout");
                _DrawerOpenTimeout = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("DrawerOpenTimeout");
            }
        }
        /// <summary>
        /// DrawerOpenLegacy is a required flag copied to and from BoxConfigurationData unchanged.
        /// </summary>
        private global::System.Boolean _DrawerOpenLegacy;

        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = false)]
        [DataMemberAttribute()]
        public global::System.Boolean DrawerOpenLegacy
        {
            get
            {
                return _DrawerOpenLegacy;
            }
            set
            {
                ReportPropertyChanging("DrawerOpenLegacy");
                _DrawerOpenLegacy = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("DrawerOpenLegacy");
            }
        }
        #endregion

        #region Navigation Properties
        /// <summary>
        /// Gets or sets the Employee to which this Box is related.
        /// </summary>
        [XmlIgnore]
        [SoapIgnore]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("AtcAdminDbModel", "FK__Boxes__EmployeeI__02084FDA", "Employee")]
        public Employee Employee
        {
            get
            {
                // The getter asks the RelationshipManager for the reference of association
                // FK__Boxes__EmployeeI__02084FDA and returns its Value, which is null when that
                // reference holds no Employee. The association and role strings must match the
                // model exactly, in both getter and setter.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Employee>("AtcAdminDbModel.FK__Boxes__EmployeeI__02084FDA", "Employee").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Employee>("AtcAdminDbModel.FK__Boxes__EmployeeI__02084FDA", "Employee").Value = value;
            }
        }
        /// <summary>
        /// Gets or sets the EntityReference to Employee. This property is recommended in Plain Old CLR Object (POCO) scenarios to enable serialization of this object, because the Employee property will not be serialized.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<Employee> EmployeeReference
        {
            get
            {
                // EmployeeReference exposes the EntityReference itself; unlike Employee it is not
                // marked XmlIgnore or SoapIgnore, and Browsable(false) hides it from designers.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Employee>("AtcAdminDbModel.FK__Boxes__EmployeeI__02084FDA", "Employee");
            }
            set
            {
                // A null assignment is ignored, so the reference can't be replaced with null
                // through this setter. A non-null one is handed to InitializeRelatedReference to
                // bind it to this entity and association.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Employee>("AtcAdminDbModel.FK__Boxes__EmployeeI__02084FDA", "Employee", value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the Group to which this Box is related.
        /// </summary>
        [XmlIgnore]
        [SoapIgnore]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("AtcAdminDbModel", "FK_Boxes_Groups", "Group")]
        public Group Group
        {
            get
            {
                // Group is a single reference through FK_Boxes_Groups, distinct from the Groups
                // collection through Boxes_Groups. The device update data is built from the
                // collection, not from this reference.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Group>("AtcAdminDbModel.FK_Boxes_Groups", "Group").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Group>("AtcAdminDbModel.FK_Boxes_Groups", "Group").Value = value;
            }
        }
        /// <summary>
        /// Gets or sets the EntityReference to Group. This property is recommended in Plain Old CLR Object (POCO) scenarios to enable serialization of this object, because the Group property will not be serialized.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<Group> GroupReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Group>("AtcAdminDbModel.FK_Boxes_Groups", "Group");
            }
            set
            {
                // As with EmployeeReference, null is ignored, and a non-null reference is bound
                // through InitializeRelatedReference.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Group>("AtcAdminDbModel.FK_Boxes_Groups", "Group", value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the LocalFileServer to which this Box is related.
        /// </summary>
        [XmlIgnore]
        [SoapIgnore]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("AtcAdminDbModel", "FK_Boxes_LocalFileServers", "LocalFileServer")]
        public LocalFileServer LocalFileServer
        {
            get
            {
                // GetBoxConfiguration checks this property first and, when it is non-null, copies
                // the whole server through CopyToWcfLocalFileServer.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<LocalFileServer>("AtcAdminDbModel.FK_Boxes_LocalFileServers", "LocalFileServer").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<LocalFileServer>("AtcAdminDbModel.FK_Boxes_LocalFileServers", "LocalFileServer").Value = value;
            }
        }
        /// <summary>
        /// Gets or sets the EntityReference to LocalFileServer. This property is recommended in Plain Old CLR Object (POCO) scenarios to enable serialization of this object, because the LocalFileServer property will not be serialized.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<LocalFileServer> LocalFileServerReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<LocalFileServer>("AtcAdminDbModel.FK_Boxes_LocalFileServers", "LocalFileServer");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<LocalFileServer>("AtcAdminDbModel.FK_Boxes_LocalFileServers", "LocalFileServer", value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the CombinedMaintenance to which this Box is related.
        /// </summary>
        [XmlIgnore]
        [SoapIgnore]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("AtcAdminDbModel", "FK_CombinedMaintenance_Boxes", "CombinedMaintenance")]
        public EntityCollection<CombinedMaintenance> CombinedMaintenances
        {
            get
            {
                // Collection getters return the EntityCollection that the RelationshipManager
                // holds for the named association. Adding to or removing from it changes which
                // entities are related to this Box.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<CombinedMaintenance>("AtcAdminDbModel.FK_CombinedMaintenance_Boxes", "CombinedMaintenance");
            }
            set
            {
                // A null assignment is ignored; a non-null collection goes to
                // InitializeRelatedCollection, which binds it to this Box and association.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<CombinedMaintenance>("AtcAdminDbModel.FK_CombinedMaintenance_Boxes", "CombinedMaintenance", value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the Employees_Boxes to which this Box is related.
        /// </summary>
        [XmlIgnore]
        [SoapIgnore]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("AtcAdminDbModel", "FK_Employees_Boxes_Boxes", "Employees_Boxes")]
        public EntityCollection<Employees_Boxes> Employees_Boxes
        {
            get
            {
                // GetWcfEmployeeProfiles turns each Employees_Boxes entry here into a
                // WcfEmployeeProfiles through that entity's own copy method.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<Employees_Boxes>("AtcAdminDbModel.FK_Employees_Boxes_Boxes", "Employees_Boxes");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<Employees_Boxes>("AtcAdminDbModel.FK_Employees_Boxes_Boxes", "Employees_Boxes", value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the EventLog to which this Box is related.
        /// </summary>
        [XmlIgnore]
        [SoapIgnore]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("AtcAdminDbModel", "FK_EventLog_Boxes", "EventLog")]
        public EntityCollection<EventLog> EventLogs
        {
            get
            {
                // EventLogs, IssuedTools, Notifications, Tools, ScheduledReports and
                // CombinedMaintenances follow the same pattern and are not read by any method in
                // this class.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<EventLog>("AtcAdminDbModel.FK_EventLog_Boxes", "EventLog");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<EventLog>("AtcAdminDbModel.FK_EventLog_Boxes", "EventLog", value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the IssuedTools to which this Box is related.
        /// </summary>
        [XmlIgnore]
        [SoapIgnore]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("AtcAdminDbModel", "FK_IssuedTools_Boxes", "IssuedTool")]
        public EntityCollection<IssuedTool> IssuedTools
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<IssuedTool>("AtcAdminDbModel.FK_IssuedTools_Boxes", "IssuedTool");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<IssuedTool>("AtcAdminDbModel.FK_IssuedTools_Boxes", "IssuedTool", value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the Notifications to which this Box is related.
        /// </summary>
        [XmlIgnore]
        [SoapIgnore]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("AtcAdminDbModel", "FK_Notifications_Boxes", "Notification")]
        public EntityCollection<Notification> Notifications
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<Notification>("AtcAdminDbModel.FK_Notifications_Boxes", "Notification");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<Notification>("AtcAdminDbModel.FK_Notifications_Boxes", "Notification", value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the Tools to which this Box is related.
        /// </summary>
        [XmlIgnore]
        [SoapIgnore]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("AtcAdminDbModel", "FK_Tools_Boxes", "Tool")]
        public EntityCollection<Tool> Tools
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<Tool>("AtcAdminDbModel.FK_Tools_Boxes", "Tool");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<Tool>("AtcAdminDbModel.FK_Tools_Boxes", "Tool", value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the Groups to which this Box is related.
        /// </summary>
        [XmlIgnore]
        [SoapIgnore]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("AtcAdminDbModel", "Boxes_Groups", "Group")]
        public EntityCollection<Group> Groups
        {
            get
            {
                // CopyToWcfDeviceUpdateData reads this collection to fill GroupIds with each
                // group's GroupId.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<Group>("AtcAdminDbModel.Boxes_Groups", "Group");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<Group>("AtcAdminDbModel.Boxes_Groups", "Group", value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the ParentLocations to which this Box is related.
        /// </summary>
        [XmlIgnore]
        [SoapIgnore]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("AtcAdminDbModel", "Boxes_ParentLocations", "ParentLocation")]
        public EntityCollection<ParentLocation> ParentLocations
        {
            get
            {
                // CopyToWcfDeviceUpdateData fills LocationIds with the ParentId of each entry
                // here.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<ParentLocation>("AtcAdminDbModel.Boxes_ParentLocations", "ParentLocation");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<ParentLocation>("AtcAdminDbModel.Boxes_ParentLocations", "ParentLocation", value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the Zone to which this Box is related.
        /// </summary>
        [XmlIgnore]
        [SoapIgnore]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("AtcAdminDbModel", "FK_Boxes_Zones", "Zone")]
        public Zone Zone
        {
            get
            {
                // Zone is the related entity through FK_Boxes_Zones, while CopyToWcfDevice sends
                // the scalar ZoneId instead.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Zone>("AtcAdminDbModel.FK_Boxes_Zones", "Zone").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Zone>("AtcAdminDbModel.FK_Boxes_Zones", "Zone").Value = value;
            }
        }
        /// <summary>
        /// Gets or sets the EntityReference to Zone. This property is recommended in Plain Old CLR Object (POCO) scenarios to enable serialization of this object, because the Zone property will not be serialized.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<Zone> ZoneReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Zone>("AtcAdminDbModel.FK_Boxes_Zones", "Zone");
            }
            set
            {
                // Null is ignored here, as in the other reference setters.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Zone>("AtcAdminDbModel.FK_Boxes_Zones", "Zone", value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the ScheduledReports to which this Box is related.
        /// </summary>
        [XmlIgnore]
        [SoapIgnore]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("AtcAdminDbModel", "FK_ScheduledReports_Boxes", "ScheduledReport")]
        public EntityCollection<ScheduledReport> ScheduledReports
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<ScheduledReport>("AtcAdminDbModel.FK_ScheduledReports_Boxes", "ScheduledReport");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<ScheduledReport>("AtcAdminDbModel.FK_ScheduledReports_Boxes", "ScheduledReport", value);
                }
            }
        }

        #endregion

        #region Copy to Wcf

        /// <summary>
        /// Builds the full payload for one device: the WcfDevice with its configuration, the
        /// employee profiles, and the ids of the related groups and parent locations.
        /// </summary>
        public WcfDeviceUpdateData CopyToWcfDeviceUpdateData()
        {
            WcfDeviceUpdateData updateData = new WcfDeviceUpdateData();

            // The device and its configuration are rebuilt from the current property values on
            // every call; nothing is cached.
            updateData.Device = CopyToWcfDevice();
            // Profiles come from GetWcfEmployeeProfiles, so this member is null when
            // Employees_Boxes is null.
            updateData.BoxEmployeeProfiles = GetWcfEmployeeProfiles();
            // Each id array is null when its collection property is null, and otherwise has one
            // element per entry in enumeration order, so an empty collection gives an empty array.
            // For example, Groups holding groups with ids 3 and 8 sends GroupIds {3, 8}.
            updateData.GroupIds = Groups != null ? Groups.Select(g => g.GroupId).ToArray() : null;
            updateData.LocationIds = ParentLocations != null ? ParentLocations.Select(l => l.ParentId).ToArray() : null;

            return updateData;
        }

        public WcfDevice CopyToWcfDevice()
        {
            // The WcfDevice constructor takes its values by position, so neighbouring strings such
            // as SerialNumber, BoxName, BoxId and SoftwareVersion could be swapped without a
            // compile error. Keep this order in step with the constructor. GetBoxConfiguration
            // runs first, as the first argument.
            WcfDevice device = new WcfDevice(
                GetBoxConfiguration(),
                SerialNumber,
                BoxName,
                BoxId,
                SoftwareVersion,
                EmployeeId,
                InspectionDate,
                Notes,
                (DeviceHardwareTypes)HardwareConfig,
                InheritedOptions,
                ZoneId,
                Deactivated);

            return device;
        }

        /// <summary>
        /// Use to set box properties from this element of <see cref="BoxConfigurationData"/>.
        /// </summary>
        public void LoadBoxConfiguration(BoxConfigurationData data)
        {
            // Converts the incoming seconds to minutes with floating-point division, so 90 seconds
            // gives 1.5 and 600 gives 10. Dividing by 60.0 keeps the fraction.
            double AutoLogoutTimeMinutes = data.InactivityTimeoutSeconds / 60.0;
            // Zero is tested first, so a disabled timeout maps silently to the minimum instead of
            // reaching the logged minimum branch below. AutoLogoutEnabled, set further down, is
            // what records that it was disabled.
            if (AutoLogoutTimeMinutes == 0)
            {
                // Handle the case where autologout was disabled
                AutoLogoutTimeMinutes = TimeoutConsts.MinAutoLogoutTimeout;
            }
            else if (AutoLogoutTimeMinutes > TimeoutConsts.MaxAutoLogoutTimeout)
            {
                // Values above the maximum are capped and the adjustment is logged; the raw
                // seconds stored in InactivityTimeout are not capped.
                Log.Write("Adjusting AutoLogoutTime to maximum");
                AutoLogoutTimeMinutes = TimeoutConsts.MaxAutoLogoutTimeout;
            }
            else if (AutoLogoutTimeMinutes < TimeoutConsts.MinAutoLogoutTimeout)
            {
                // A nonzero value below the minimum is raised to it and the adjustment is logged.
                Log.Write("Adjusting AutoLogoutTime to minimum");
                AutoLogoutTimeMinutes = TimeoutConsts.MinAutoLogoutTimeout;
            }

            // Each setter below raises its own change notifications, so an attached Box is
            // reported changed field by field. None of these assignments depends on another,
            // except that a throwing setter stops the rest.
            this.AuditImages = data.AuditImages.ToString();
            this.DualAudit = data.DualAudit;
            this.NotYourToolPrompt = data.NotYourToolPrompt;
            this.AutoLogoutTime = AutoLogoutTimeMinutes;
            // Enabled is decided from the raw seconds, not the clamped minutes: 0 seconds gives
            // false with AutoLogoutTime at the minimum, while 30 seconds gives true.
            this.AutoLogoutEnabled = data.InactivityTimeoutSeconds > 0;
            this.InactivityTimeout = data.InactivityTimeoutSeconds;
            this.DrawerOpenTimeout = data.DrawerOpenTimeoutSeconds;
            this.DrawerOpenLegacy = data.DrawerOpenLegacy;
            this.CompleteOpens = data.CompleteOpens;
            this.Language = data.Language;
            this.WorkOrderEntryEnabled = data.WorkOrderEntryEnabled;
            this.SecondLookKitVerify = data.SecondLookKitVerify;
            this.BoxAuditDrawerConfirm = data.BoxAuditDrawerConfirm;
            this.BoxAuditToolConfirm = data.BoxAuditIssuedToolConfirm;
            this.AudioAlertLevel = data.AudioAlertLevel;
            this.ImageQuality = data.ImageQuality;
            // Only the server's Id is kept, and a null LocalFileServer clears LocalFileServerId.
            // The LocalFileServer navigation property is not changed here.
            this.LocalFileServerId = data.LocalFileServer == null ? null : (int?)data.LocalFileServer.Id;
            this.LogOutWarning = data.LogOutWarningOptions;
        }

        /// <summary>
        /// Returns null when Employees_Boxes is null, and otherwise one profile per entry, which
        /// may be an empty array.
        /// </summary>
        public WcfEmployeeProfiles[] GetWcfEmployeeProfiles()
        {
            if (this.Employees_Boxes == null)
            {
                return null;
            }

            // Each entry is converted by its own CopyToWcfEmployeeProfile, and ToArray runs the
            // conversion at once rather than leaving a deferred query over the collection.
            return this.Employees_Boxes.Select(eb => eb.CopyToWcfEmployeeProfile()).ToArray();
        }

        public BoxConfigurationData GetBoxConfiguration()
        {
            WcfLocalFileServer lfs = null;
            // The related entity wins over the scalar id: a present LocalFileServer is copied in
            // full, and otherwise a non-null LocalFileServerId yields a contract holding just that
            // Id. With neither, the configuration's LocalFileServer is null. So after
            // LoadBoxConfiguration sets only the id, a Box without the navigation entity still
            // sends that id back.
            if (this.LocalFileServer != null)
            {
                lfs = this.LocalFileServer.CopyToWcfLocalFileServer();
            }
            else if (LocalFileServerId.HasValue)
            {
                // This stub carries only the Id; every other WcfLocalFileServer member keeps its
                // default.
                lfs = new WcfLocalFileServer()
                {
                    Id = LocalFileServerId.Value
                };
            }

            // AutoLogoutTime and AutoLogoutEnabled are not sent; the receiver gets only
            // InactivityTimeoutSeconds, from which LoadBoxConfiguration can derive them again.
            // AuditImages goes out as the stored string.
            return new BoxConfigurationData()
            {
                AuditImages = this.AuditImages,
                DualAudit = this.DualAudit,
                NotYourToolPrompt = this.NotYourToolPrompt,
                InactivityTimeoutSeconds = this.InactivityTimeout,
                DrawerOpenTimeoutSeconds = this.DrawerOpenTimeout,
                DrawerOpenLegacy = this.DrawerOpenLegacy,
                CompleteOpens = this.CompleteOpens,
                Language = this.Language,
                WorkOrderEntryEnabled = this.WorkOrderEntryEnabled,
                SecondLookKitVerify = this.SecondLookKitVerify,
                BoxAuditDrawerConfirm = this.BoxAuditDrawerConfirm,
                BoxAuditIssuedToolConfirm = this.BoxAuditToolConfirm,
                AudioAlertLevel = this.AudioAlertLevel,
                ImageQuality = this.ImageQuality,
                LocalFileServer = lfs,
                LogOutWarningOptions = this.LogOutWarning
            };
        }

        #endregion

        /// <summary>
        /// Returns BoxName as stored, so a Box made with new Box() and never named returns null.
        /// </summary>
        public override string ToString()
        {
            return this.BoxName;
        }

        /// <summary>
        /// Produces one line of "Name = value; " pairs, each with a trailing "; ", covering every
        /// scalar column but no navigation property.
        /// </summary>
        public string LogInfo()
        {
            StringBuilder sb = new StringBuilder();

            // Casting to DranoRio.AudioAlertLevel prints the enum member's name when the value
            // matches a member; otherwise the number is printed.
            sb.Append(string.Format("AudioAlertLevel = {0}; ", (DranoRio.AudioAlertLevel)this.AudioAlertLevel));
            sb.Append(string.Format("AuditImages = {0}; ", this.AuditImages));
            sb.Append(string.Format("AutoLogoutEnabled (LEGACY) = {0}; ", this.AutoLogoutEnabled));
            sb.Append(string.Format("AutoLogoutTime (LEGACY) = {0}; ", this.AutoLogoutTime));
            sb.Append(string.Format("InactivityTimeout = {0}; ", this.InactivityTimeout));
            sb.Append(string.Format("DrawerOpenTimeout = {0}; ", this.DrawerOpenTimeout));
            sb.Append(string.Format("DrawerOpenLegacy = {0}; ", this.DrawerOpenLegacy));
            sb.Append(string.Format("BoxAuditDrawerConfirm = {0}; ", this.BoxAuditDrawerConfirm));
            sb.Append(string.Format("BoxAuditToolConfirm = {0}; ", this.BoxAuditToolConfirm));
            sb.Append(string.Format("BoxId = {0}; ", this.BoxId));
            sb.Append(string.Format("BoxName = {0}; ", this.BoxName));
            sb.Append(string.Format("CompleteOpens = {0}; ", this.CompleteOpens));
            sb.Append(string.Format("ComputerName = {0}; ", this.ComputerName));
            sb.Append(string.Format("Deactivated = {0}; ", this.Deactivated));
            sb.Append(string.Format("DualAudit = {0}; ", this.DualAudit));
            // string.Format writes a null nullable value as an empty string, so an unset
            // EmployeeId, InspectionDate, LocalFileServerId or ZoneId shows as, for example,
            // "EmployeeId = ; ".
            sb.Append(string.Format("EmployeeId = {0}; ", this.EmployeeId));
            sb.Append(string.Format("HardwareConfig = {0}; ", this.HardwareConfig));
            sb.Append(string.Format("ImageQuality = {0}; ", this.ImageQuality));
            sb.Append(string.Format("InheritedOptions = {0}; ", this.InheritedOptions));
            sb.Append(string.Format("InspectionDate = {0}; ", this.InspectionDate));
            sb.Append(string.Format("Language = {0}; ", this.Language));
            sb.Append(string.Format("LocalFileServerId = {0}; ", this.LocalFileServerId));
            sb.Append(string.Format("Notes = {0}; ", this.Notes));
            sb.Append(string.Format("NotYourToolPrompt = {0}; ", this.NotYourToolPrompt));
            sb.Append(string.Format("Port = {0}; ", this.Port));
            sb.Append(string.Format("SecondLookKitVerify = {0}; ", this.SecondLookKitVerify));
            sb.Append(string.Format("SerialNumber = {0}; ", this.SerialNumber));
            sb.Append(string.Format("SoftwareVersion = {0}; ", this.SoftwareVersion));
            sb.Append(string.Format("WorkOrderEntryEnabled = {0}; ", this.WorkOrderEntryEnabled));
            sb.Append(string.Format("ZoneId = {0}; ", this.ZoneId));

            // For example, with DualAudit false and Port 0, the result contains "DualAudit =
            // False; " and "Port = 0; ".
            return sb.ToString();
        }
    }
}
