/*
 * Defines the BoxProfile entity: a named profile keyed by ProfileId that holds one Boolean
 * permission flag per box task, plus links to the employee–box and employee–group rows that use
 * it. Every property setter reports the change before and after the write, so Entity Framework
 * change tracking sees edits made through the factory, through direct assignment or through
 * reflection. LoadProfileDictionary and CopyToWcfProfileData move flags in and out by matching
 * BoxProfileTasks member names to Boolean property names, and a member with no matching property
 * is skipped. CopyToWcfProfileData also builds the device-profile data contract, while LogInfo,
 * StringProperty and ToString give text forms for logs and display.
 */
#pragma warning disable 1591

namespace AtcAdminDatabase
{
    using System;
    using System.Collections.Generic;
    using System.Collections;
    using System.Data.Objects.DataClasses;
    using System.Data.EntityClient;
    using System.Data.Objects;
    using System.Xml.Serialization;
    using System.Runtime.Serialization;
    using System.Linq;
    using System.Reflection;
    using AtcDataContracts;
    using System.Text;
    using AlriTra.Common;
    
    /// <summary>
    /// IsReference=true makes the DataContract serializer write shared objects once and refer back
    /// to them. This lets the profile and the employee link rows that point back at it serialize
    /// without looping forever.
    /// </summary>
    [DataContract(IsReference=true)]
    [Serializable()]
    [EdmEntityTypeAttribute(NamespaceName="AtcAdminDbModel", Name="BoxProfile")]
    public class BoxProfile : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new BoxProfile object.
        /// </summary>
        public static BoxProfile CreateBoxProfile(global::System.Int32 profileId, global::System.String name, global::System.Boolean boxAudit, global::System.Boolean drawerTraining, global::System.Boolean generateValidScan, global::System.Boolean toolTolerances, global::System.Boolean options, global::System.Boolean dateTimeSettings, global::System.Boolean networkSettings, global::System.Boolean touchscreenCalibration, global::System.Boolean powerOff, global::System.Boolean singleToolTraining, global::System.Boolean changeStatusForOtherUserIssuedTool, global::System.Boolean viewInfo, global::System.Boolean changeToolInfo, global::System.Boolean changeCalibrationDate, global::System.Boolean changeInspectionDate, global::System.Boolean transferCustody, global::System.Boolean changeBoxGroupInfo, global::System.Boolean changeBoxGroupOptions, global::System.Boolean changeBoxGroupPermissions, global::System.Boolean performBoxMaintenance, global::System.Boolean bypassBadgeVerify, global::System.Boolean troubleshootService, global::System.Boolean leaveService, global::System.Boolean operatingSystemAccess, global::System.Boolean set1, global::System.Boolean set2, global::System.Boolean set3, global::System.Boolean set4, global::System.Boolean set5, global::System.Boolean set6, global::System.Boolean set7, global::System.Boolean set8, global::System.Boolean set12, global::System.Boolean set13, global::System.Boolean set14, global::System.Boolean set15, global::System.Boolean clear1, global::System.Boolean clear2, global::System.Boolean clear3, global::System.Boolean clear4, global::System.Boolean clear5, global::System.Boolean clear6, global::System.Boolean clear7, global::System.Boolean clear8, global::System.Boolean clear12, global::System.Boolean clear13, global::System.Boolean clear14, global::System.Boolean clear15, global::System.Boolean clear16, global::System.Boolean notificationsEdit, global::System.Boolean allowMultipleBoxIssuedTools, global::System.Boolean bypassBiometricScan)
        {
            // Each value goes through its property setter rather than straight into the field, so
            // the setter checks and change notifications also run on this new instance. No Boolean
            // is checked against any other, so any mix of flags is accepted.
            BoxProfile boxProfile = new BoxProfile();
            boxProfile.ProfileId = profileId;
            // The Name setter rejects null, so a null name makes the factory throw before it
            // returns a profile.
            boxProfile.Name = name;
            boxProfile.BoxAudit = boxAudit;
            boxProfile.DrawerTraining = drawerTraining;
            boxProfile.GenerateValidScan = generateValidScan;
            boxProfile.ToolTolerances = toolTolerances;
            boxProfile.Options = options;
            boxProfile.DateTimeSettings = dateTimeSettings;
            boxProfile.NetworkSettings = networkSettings;
            boxProfile.TouchscreenCalibration = touchscreenCalibration;
            boxProfile.PowerOff = powerOff;
            boxProfile.SingleToolTraining = singleToolTraining;
            boxProfile.ChangeStatusForOtherUserIssuedTool = changeStatusForOtherUserIssuedTool;
            boxProfile.ViewInfo = viewInfo;
            boxProfile.ChangeToolInfo = changeToolInfo;
            boxProfile.ChangeCalibrationDate = changeCalibrationDate;
            boxProfile.ChangeInspectionDate = changeInspectionDate;
            boxProfile.TransferCustody = transferCustody;
            boxProfile.ChangeBoxGroupInfo = changeBoxGroupInfo;
            boxProfile.ChangeBoxGroupOptions = changeBoxGroupOptions;
            boxProfile.ChangeBoxGroupPermissions = changeBoxGroupPermissions;
            boxProfile.PerformBoxMaintenance = performBoxMaintenance;
            boxProfile.BypassBadgeVerify = bypassBadgeVerify;
            boxProfile.TroubleshootService = troubleshootService;
            boxProfile.LeaveService = leaveService;
            boxProfile.OperatingSystemAccess = operatingSystemAccess;
            // Each numbered Set and Clear argument goes to the property with the same number. This
            // class has no Set or Clear properties numbered 9 to 11, so those numbers cannot be
            // set here.
            boxProfile.Set1 = set1;
            boxProfile.Set2 = set2;
            boxProfile.Set3 = set3;
            boxProfile.Set4 = set4;
            boxProfile.Set5 = set5;
            boxProfile.Set6 = set6;
            boxProfile.Set7 = set7;
            boxProfile.Set8 = set8;
            boxProfile.Set12 = set12;
            boxProfile.Set13 = set13;
            boxProfile.Set14 = set14;
            boxProfile.Set15 = set15;
            boxProfile.Clear1 = clear1;
            boxProfile.Clear2 = clear2;
            boxProfile.Clear3 = clear3;
            boxProfile.Clear4 = clear4;
            boxProfile.Clear5 = clear5;
            boxProfile.Clear6 = clear6;
            boxProfile.Clear7 = clear7;
            boxProfile.Clear8 = clear8;
            boxProfile.Clear12 = clear12;
            boxProfile.Clear13 = clear13;
            boxProfile.Clear14 = clear14;
            boxProfile.Clear15 = clear15;
            boxProfile.Clear16 = clear16;
            boxProfile.NotificationsEdit = notificationsEdit;
            boxProfile.AllowMultipleBoxIssuedTools = allowMultipleBoxIssuedTools;
            boxProfile.BypassBiometricScan = bypassBiometricScan;
            // The profile is returned detached, and nothing is saved until a caller adds it to an
            // object context.
            return boxProfile;
        }

        #endregion
        #region Primitive Properties
    
        /// <summary>
        /// EntityKeyProperty=true makes ProfileId the key that identifies the row.
        /// CopyToWcfProfileData sends this value to clients as the profile Id.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=true, IsNullable=false)]
        [DataMember()]
        public global::System.Int32 ProfileId
        {
            get
            {
                return _ProfileId;
            }
            set
            {
                // This is the only setter with an equality guard. Assigning the current key again
                // raises no notifications, so the entity is not marked as changed.
                if (_ProfileId != value)
                {
                    // The Changing call must come before the field write and the Changed call
                    // after it. Entity Framework uses the pair to capture the old value and record
                    // the new one.
                    ReportPropertyChanging("ProfileId");
                    // For an Int32, SetValidValue only returns the value, so the guard above is
                    // what decides whether anything happens.
                    _ProfileId = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("ProfileId");
                }
            }
        }
        /// <summary>
        /// Holds 0 until the factory or a materializing query assigns the key.
        /// </summary>
        private global::System.Int32 _ProfileId;
    
        /// <summary>
        /// IsNullable=false here matches the setter below, which refuses null.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.String Name
        {
            get
            {
                return _Name;
            }
            set
            {
                // There is no equality check, so assigning the same name still raises both
                // notifications and marks the property as modified on a tracked entity.
                ReportPropertyChanging("Name");
                // The false argument means not nullable. A null value throws ConstraintException,
                // and the old name is kept because the field is never written.
                _Name = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("Name");
            }
        }
        /// <summary>
        /// Stays null until the factory or the database sets it, so ToString and StringProperty
        /// return null or " / " on a bare new BoxProfile().
        /// </summary>
        private global::System.String _Name;
    
        /// <summary>
        /// BoxAudit is the first permission flag. It and every later Boolean property are found by
        /// name through reflection in LoadProfileDictionary, CopyToWcfProfileData and LogInfo, so
        /// renaming one breaks that match without a compile error.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.Boolean BoxAudit
        {
            get
            {
                return _BoxAudit;
            }
            set
            {
                // Boolean setters always report the change, so setting a flag to the value it
                // already holds still counts as a modification when tracked.
                ReportPropertyChanging("BoxAudit");
                // SetValidValue returns a Boolean unchanged, and it is called here to keep the
                // pattern the same across all scalar setters.
                _BoxAudit = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("BoxAudit");
            }
        }
        /// <summary>
        /// Defaults to false, so a profile made with new instead of the factory starts with every
        /// permission off.
        /// </summary>
        private global::System.Boolean _BoxAudit;
    
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.Boolean DrawerTraining
        {
            get
            {
                return _DrawerTraining;
            }
            set
            {
                ReportPropertyChanging("DrawerTraining");
                _DrawerTraining = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("DrawerTraining");
            }
        }
        private global::System.Boolean _DrawerTraining;
    
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.Boolean GenerateValidScan
        {
            get
            {
                return _GenerateValidScan;
            }
            set
            {
                ReportPropertyChanging("GenerateValidScan");
                _GenerateValidScan = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("GenerateValidScan");
            }
        }
        private global::System.Boolean _GenerateValidScan;
    
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.Boolean ToolTolerances
        {
            get
            {
                return _ToolTolerances;
            }
            set
            {
                ReportPropertyChanging("ToolTolerances");
                _ToolTolerances = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ToolTolerances");
            }
        }
        private global::System.Boolean _ToolTolerances;
    
        /// <summary>
        /// Options is a plain Boolean flag like the rest. Its name is matched to a BoxProfileTasks
        /// member name in the same way as every other flag.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.Boolean Options
        {
            get
            {
                return _Options;
            }
            set
            {
                ReportPropertyChanging("Options");
                _Options = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Options");
            }
        }
        private global::System.Boolean _Options;
    
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.Boolean DateTimeSettings
        {
            get
            {
                return _DateTimeSettings;
            }
            set
            {
                ReportPropertyChanging("DateTimeSettings");
                _DateTimeSettings = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("DateTimeSettings");
            }
        }
        private global::System.Boolean _DateTimeSettings;
    
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.Boolean NetworkSettings
        {
            get
            {
                return _NetworkSettings;
            }
            set
            {
                ReportPropertyChanging("NetworkSettings");
                _NetworkSettings = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("NetworkSettings");
            }
        }
        private global::System.Boolean _NetworkSettings;
    
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.Boolean TouchscreenCalibration
        {
            get
            {
                return _TouchscreenCalibration;
            }
            set
            {
                ReportPropertyChanging("TouchscreenCalibration");
                _TouchscreenCalibration = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("TouchscreenCalibration");
            }
        }
        private global::System.Boolean _TouchscreenCalibration;
    
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.Boolean PowerOff
        {
            get
            {
                return _PowerOff;
            }
            set
            {
                ReportPropertyChanging("PowerOff");
                _PowerOff = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("PowerOff");
            }
        }
        private global::System.Boolean _PowerOff;
    
        /// <summary>
        /// Each flag follows one pattern: attribute, getter, reporting setter and backing field. A
        /// new permission must keep a property name equal to its BoxProfileTasks member name to be
        /// loaded and exported.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.Boolean SingleToolTraining
        {
            get
            {
                return _SingleToolTraining;
            }
            set
            {
                ReportPropertyChanging("SingleToolTraining");
                _SingleToolTraining = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("SingleToolTraining");
            }
        }
        private global::System.Boolean _SingleToolTraining;
    
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.Boolean ChangeStatusForOtherUserIssuedTool
        {
            get
            {
                return _ChangeStatusForOtherUserIssuedTool;
            }
            set
            {
                ReportPropertyChanging("ChangeStatusForOtherUserIssuedTool");
                _ChangeStatusForOtherUserIssuedTool = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ChangeStatusForOtherUserIssuedTool");
            }
        }
        private global::System.Boolean _ChangeStatusForOtherUserIssuedTool;
    
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.Boolean ViewInfo
        {
            get
            {
                return _ViewInfo;
            }
            set
            {
                ReportPropertyChanging("ViewInfo");
                _ViewInfo = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ViewInfo");
            }
        }
        private global::System.Boolean _ViewInfo;
    
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.Boolean ChangeToolInfo
        {
            get
            {
                return _ChangeToolInfo;
            }
            set
            {
                ReportPropertyChanging("ChangeToolInfo");
                _ChangeToolInfo = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ChangeToolInfo");
            }
        }
        private global::System.Boolean _ChangeToolInfo;
    
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.Boolean ChangeCalibrationDate
        {
            get
            {
                return _ChangeCalibrationDate;
            }
            set
            {
                ReportPropertyChanging("ChangeCalibrationDate");
                _ChangeCalibrationDate = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ChangeCalibrationDate");
            }
        }
        private global::System.Boolean _ChangeCalibrationDate;
    
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.Boolean ChangeInspectionDate
        {
            get
            {
                return _ChangeInspectionDate;
            }
            set
            {
                ReportPropertyChanging("ChangeInspectionDate");
                _ChangeInspectionDate = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ChangeInspectionDate");
            }
        }
        private global::System.Boolean _ChangeInspectionDate;
    
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.Boolean TransferCustody
        {
            get
            {
                return _TransferCustody;
            }
            set
            {
                ReportPropertyChanging("TransferCustody");
                _TransferCustody = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("TransferCustody");
            }
        }
        private global::System.Boolean _TransferCustody;
    
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.Boolean ChangeBoxGroupInfo
        {
            get
            {
                return _ChangeBoxGroupInfo;
            }
            set
            {
                ReportPropertyChanging("ChangeBoxGroupInfo");
                _ChangeBoxGroupInfo = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ChangeBoxGroupInfo");
            }
        }
        private global::System.Boolean _ChangeBoxGroupInfo;
    
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.Boolean ChangeBoxGroupOptions
        {
            get
            {
                return _ChangeBoxGroupOptions;
            }
            set
            {
                ReportPropertyChanging("ChangeBoxGroupOptions");
                _ChangeBoxGroupOptions = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ChangeBoxGroupOptions");
            }
        }
        private global::System.Boolean _ChangeBoxGroupOptions;
    
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.Boolean ChangeBoxGroupPermissions
        {
            get
            {
                return _ChangeBoxGroupPermissions;
            }
            set
            {
                ReportPropertyChanging("ChangeBoxGroupPermissions");
                _ChangeBoxGroupPermissions = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ChangeBoxGroupPermissions");
            }
        }
        private global::System.Boolean _ChangeBoxGroupPermissions;
    
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.Boolean PerformBoxMaintenance
        {
            get
            {
                return _PerformBoxMaintenance;
            }
            set
            {
                ReportPropertyChanging("PerformBoxMaintenance");
                _PerformBoxMaintenance = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("PerformBoxMaintenance");
            }
        }
        private global::System.Boolean _PerformBoxMaintenance;
    
        /// <summary>
        /// Like every flag, BypassBadgeVerify only stores a value. Nothing in this class checks it
        /// against other flags such as BypassBiometricScan.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.Boolean BypassBadgeVerify
        {
            get
            {
                return _BypassBadgeVerify;
            }
            set
            {
                ReportPropertyChanging("BypassBadgeVerify");
                _BypassBadgeVerify = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("BypassBadgeVerify");
            }
        }
        private global::System.Boolean _BypassBadgeVerify;
    
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.Boolean TroubleshootService
        {
            get
            {
                return _TroubleshootService;
            }
            set
            {
                ReportPropertyChanging("TroubleshootService");
                _TroubleshootService = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("TroubleshootService");
            }
        }
        private global::System.Boolean _TroubleshootService;
    
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.Boolean LeaveService
        {
            get
            {
                return _LeaveService;
            }
            set
            {
                ReportPropertyChanging("LeaveService");
                _LeaveService = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("LeaveService");
            }
        }
        private global::System.Boolean _LeaveService;
    
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.Boolean OperatingSystemAccess
        {
            get
            {
                return _OperatingSystemAccess;
            }
            set
            {
                ReportPropertyChanging("OperatingSystemAccess");
                _OperatingSystemAccess = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("OperatingSystemAccess");
            }
        }
        private global::System.Boolean _OperatingSystemAccess;
    
        /// <summary>
        /// Set1 starts the numbered Set flags. Their names must match enum member names exactly,
        /// including case, for LoadProfileDictionary and CopyToWcfProfileData to reach them.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.Boolean Set1
        {
            get
            {
                return _Set1;
            }
            set
            {
                ReportPropertyChanging("Set1");
                _Set1 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Set1");
            }
        }
        private global::System.Boolean _Set1;
    
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.Boolean Set2
        {
            get
            {
                return _Set2;
            }
            set
            {
                ReportPropertyChanging("Set2");
                _Set2 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Set2");
            }
        }
        private global::System.Boolean _Set2;
    
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.Boolean Set3
        {
            get
            {
                return _Set3;
            }
            set
            {
                ReportPropertyChanging("Set3");
                _Set3 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Set3");
            }
        }
        private global::System.Boolean _Set3;
    
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.Boolean Set4
        {
            get
            {
                return _Set4;
            }
            set
            {
                ReportPropertyChanging("Set4");
                _Set4 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Set4");
            }
        }
        private global::System.Boolean _Set4;
    
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.Boolean Set5
        {
            get
            {
                return _Set5;
            }
            set
            {
                ReportPropertyChanging("Set5");
                _Set5 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Set5");
            }
        }
        private global::System.Boolean _Set5;
    
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.Boolean Set6
        {
            get
            {
                return _Set6;
            }
            set
            {
                ReportPropertyChanging("Set6");
                _Set6 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Set6");
            }
        }
        private global::System.Boolean _Set6;
    
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.Boolean Set7
        {
            get
            {
                return _Set7;
            }
            set
            {
                ReportPropertyChanging("Set7");
                _Set7 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Set7");
            }
        }
        private global::System.Boolean _Set7;
    
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.Boolean Set8
        {
            get
            {
                return _Set8;
            }
            set
            {
                ReportPropertyChanging("Set8");
                _Set8 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Set8");
            }
        }
        private global::System.Boolean _Set8;
    
        /// <summary>
        /// After Set8 the numbering jumps to Set12. Any BoxProfileTasks member named Set9 to Set11
        /// would find no property, so CopyToWcfProfileData would log a warning and leave it out.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.Boolean Set12
        {
            get
            {
                return _Set12;
            }
            set
            {
                ReportPropertyChanging("Set12");
                _Set12 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Set12");
            }
        }
        private global::System.Boolean _Set12;
    
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.Boolean Set13
        {
            get
            {
                return _Set13;
            }
            set
            {
                ReportPropertyChanging("Set13");
                _Set13 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Set13");
            }
        }
        private global::System.Boolean _Set13;
    
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.Boolean Set14
        {
            get
            {
                return _Set14;
            }
            set
            {
                ReportPropertyChanging("Set14");
                _Set14 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Set14");
            }
        }
        private global::System.Boolean _Set14;
    
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.Boolean Set15
        {
            get
            {
                return _Set15;
            }
            set
            {
                ReportPropertyChanging("Set15");
                _Set15 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Set15");
            }
        }
        private global::System.Boolean _Set15;
    
        /// <summary>
        /// Clear1 starts the numbered Clear flags, which are kept separate from the Set flags with
        /// the same numbers.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.Boolean Clear1
        {
            get
            {
                return _Clear1;
            }
            set
            {
                ReportPropertyChanging("Clear1");
                _Clear1 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Clear1");
            }
        }
        private global::System.Boolean _Clear1;
    
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.Boolean Clear2
        {
            get
            {
                return _Clear2;
            }
            set
            {
                ReportPropertyChanging("Clear2");
                _Clear2 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Clear2");
            }
        }
        private global::System.Boolean _Clear2;
    
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.Boolean Clear3
        {
            get
            {
                return _Clear3;
            }
            set
            {
                ReportPropertyChanging("Clear3");
                _Clear3 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Clear3");
            }
        }
        private global::System.Boolean _Clear3;
    
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.Boolean Clear4
        {
            get
            {
                return _Clear4;
            }
            set
            {
                ReportPropertyChanging("Clear4");
                _Clear4 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Clear4");
            }
        }
        private global::System.Boolean _Clear4;
    
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.Boolean Clear5
        {
            get
            {
                return _Clear5;
            }
            set
            {
                ReportPropertyChanging("Clear5");
                _Clear5 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Clear5");
            }
        }
        private global::System.Boolean _Clear5;
    
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.Boolean Clear6
        {
            get
            {
                return _Clear6;
            }
            set
            {
                ReportPropertyChanging("Clear6");
                _Clear6 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Clear6");
            }
        }
        private global::System.Boolean _Clear6;
    
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.Boolean Clear7
        {
            get
            {
                return _Clear7;
            }
            set
            {
                ReportPropertyChanging("Clear7");
                _Clear7 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Clear7");
            }
        }
        private global::System.Boolean _Clear7;
    
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.Boolean Clear8
        {
            get
            {
                return _Clear8;
            }
            set
            {
                ReportPropertyChanging("Clear8");
                _Clear8 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Clear8");
            }
        }
        private global::System.Boolean _Clear8;
    
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.Boolean Clear12
        {
            get
            {
                return _Clear12;
            }
            set
            {
                ReportPropertyChanging("Clear12");
                _Clear12 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Clear12");
            }
        }
        private global::System.Boolean _Clear12;
    
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.Boolean Clear13
        {
            get
            {
                return _Clear13;
            }
            set
            {
                ReportPropertyChanging("Clear13");
                _Clear13 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Clear13");
            }
        }
        private global::System.Boolean _Clear13;
    
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.Boolean Clear14
        {
            get
            {
                return _Clear14;
            }
            set
            {
                ReportPropertyChanging("Clear14");
                _Clear14 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Clear14");
            }
        }
        private global::System.Boolean _Clear14;
    
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.Boolean Clear15
        {
            get
            {
                return _Clear15;
            }
            set
            {
                ReportPropertyChanging("Clear15");
                _Clear15 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Clear15");
            }
        }
        private global::System.Boolean _Clear15;
    
        /// <summary>
        /// Clear16 has no matching Set16 in this class, so the Clear flags reach one number past
        /// the Set flags.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.Boolean Clear16
        {
            get
            {
                return _Clear16;
            }
            set
            {
                ReportPropertyChanging("Clear16");
                _Clear16 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Clear16");
            }
        }
        private global::System.Boolean _Clear16;
    
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.Boolean NotificationsEdit
        {
            get
            {
                return _NotificationsEdit;
            }
            set
            {
                ReportPropertyChanging("NotificationsEdit");
                _NotificationsEdit = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("NotificationsEdit");
            }
        }
        private global::System.Boolean _NotificationsEdit;
    
        /// <summary>
        /// AllowMultipleBoxIssuedTools is stored like the other flags and needs a same-named enum
        /// member to take part in reflection-based loading and export.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.Boolean AllowMultipleBoxIssuedTools
        {
            get
            {
                return _AllowMultipleBoxIssuedTools;
            }
            set
            {
                ReportPropertyChanging("AllowMultipleBoxIssuedTools");
                _AllowMultipleBoxIssuedTools = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("AllowMultipleBoxIssuedTools");
            }
        }
        private global::System.Boolean _AllowMultipleBoxIssuedTools;
    
        /// <summary>
        /// BypassBiometricScan is the last Boolean column. LogInfo still reads it even with no
        /// matching enum member, because it lists properties by type, not by enum.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.Boolean BypassBiometricScan
        {
            get
            {
                return _BypassBiometricScan;
            }
            set
            {
                ReportPropertyChanging("BypassBiometricScan");
                _BypassBiometricScan = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("BypassBiometricScan");
            }
        }
        private global::System.Boolean _BypassBiometricScan;

        #endregion
        #region Navigation Properties
    
        /// <summary>
        /// XmlIgnore and SoapIgnore leave this collection out of XML and SOAP output, while
        /// DataMemberAttribute keeps it in DataContract output. IsReference on the class handles
        /// the back-references this brings in.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnore()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationProperty("AtcAdminDbModel", "FK_Employees_Boxes_BoxProfiles", "Employees_Boxes")]
        public EntityCollection<Employees_Boxes> Employees_Boxes
        {
            get
            {
                // The RelationshipManager gives back the collection for the
                // FK_Employees_Boxes_BoxProfiles relationship. Reading the property therefore
                // never yields a collection from a field of this class.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<Employees_Boxes>("AtcAdminDbModel.FK_Employees_Boxes_BoxProfiles", "Employees_Boxes");
            }
            set
            {
                // Null assignments are ignored, so a serializer that writes null leaves the
                // current collection in place instead of clearing it.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<Employees_Boxes>("AtcAdminDbModel.FK_Employees_Boxes_BoxProfiles", "Employees_Boxes", value);
                }
            }
        }
    
        /// <summary>
        /// Works like Employees_Boxes, but for the FK_Employees_Groups_BoxProfiles relationship to
        /// Employees_Groups rows.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnore()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationProperty("AtcAdminDbModel", "FK_Employees_Groups_BoxProfiles", "Employees_Groups")]
        public EntityCollection<Employees_Groups> Employees_Groups
        {
            get
            {
                // Returns the collection that the RelationshipManager tracks for the group
                // relationship, which may be empty.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<Employees_Groups>("AtcAdminDbModel.FK_Employees_Groups_BoxProfiles", "Employees_Groups");
            }
            set
            {
                // As with Employees_Boxes, null is skipped and only a non-null collection is
                // passed to InitializeRelatedCollection.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<Employees_Groups>("AtcAdminDbModel.FK_Employees_Groups_BoxProfiles", "Employees_Groups", value);
                }
            }
        }

        #endregion
        

        /// <summary>
        /// Copies each dictionary entry onto the Boolean property whose name equals the key's enum
        /// name. Flags with no entry keep their current values, so a partial dictionary only
        /// updates the tasks it contains. An empty dictionary changes nothing.
        /// </summary>
        public void LoadProfileDictionary(Dictionary<BoxProfileTasks, bool> taskPermissions)
        {
            // The Where query is deferred, so each FirstOrDefault below runs GetProperties and the
            // filter again. It only keeps public Boolean properties that have a getter.
            IEnumerable<PropertyInfo> validPropertyDefinitions = GetType().GetProperties().Where(pi => pi.PropertyType == typeof(bool) && pi.GetGetMethod() != null);
            // A dictionary cannot hold duplicate keys, so each property is written at most once
            // per call.
            foreach (BoxProfileTasks task in taskPermissions.Keys)
            {
                // The lambda on the next line captures this per-iteration local rather than the
                // loop variable.
                BoxProfileTasks taskCalled = task;
                // Matching uses case-sensitive string equality on the enum name. For example, a
                // member named BoxAudit with value true finds the BoxAudit property, while a
                // member named boxaudit would find nothing.
                PropertyInfo validProfileTask = validPropertyDefinitions.FirstOrDefault(b => b.Name == (taskCalled.ToString()));

                // Keys with no matching property are skipped without logging, unlike
                // CopyToWcfProfileData, which warns.
                if (validProfileTask != null)
                {
                    // Invoking the public setter instead of writing the field keeps the change
                    // notifications, so a tracked profile is marked modified and saved later. The
                    // Boolean is boxed into the argument array that Invoke needs.
                    validProfileTask.GetSetMethod().Invoke(this, new object[] {taskPermissions[task]});
                }
            }
        }

        /// <summary>
        /// Builds the device-profile data contract: one WcfPermission for each BoxProfileTasks
        /// member that has a same-named Boolean property, plus the key and name. The entity itself
        /// is not changed.
        /// </summary>
        public WcfProfileData CopyToWcfProfileData()
        {
            // Gets one entry per matched enum member, so its final length can be smaller than the
            // number of enum names.
            List<WcfPermission> permissions = new List<WcfPermission>();

            // The same getter-only Boolean filter as in LoadProfileDictionary. It is deferred too,
            // so reflection runs again for each enum name.
            IEnumerable<PropertyInfo> validPropertyDefinitions = GetType().GetProperties().Where(pi => pi.PropertyType == typeof(bool) && pi.GetGetMethod() != null);
            // Enum.GetNames returns names sorted by their underlying values, so the permissions
            // array comes out in enum value order.
            string[] names = Enum.GetNames(typeof (BoxProfileTasks));
            for (int index = 0; index < names.Length; index++)
            {
                string name = names[index];
                // Parsing the name back gives the enum member whose integer value becomes the Task
                // code.
                BoxProfileTasks task = (BoxProfileTasks) Enum.Parse(typeof (BoxProfileTasks), name);
                PropertyInfo property = validPropertyDefinitions.FirstOrDefault(b => b.Name == (name.ToString()));
                if (property != null)
                {
                    // For example, if BoxProfileTasks had a member BoxAudit with value 3 and the
                    // BoxAudit property were true, this would add Task = 3, Permission = true.
                    // GetValue returns a boxed Boolean, which is unboxed here.
                    permissions.Add(new WcfPermission
                        {
                            Task = (int) task, 
                            Permission = (bool) property.GetValue(this, null)
                        });
                }
                else
                {
                    // An enum member with no matching property is logged as a warning and left out
                    // of the array, and the export goes on instead of failing.
                    Log.Write(Log.Type.Warning, @"Box Profile Permission {0} not found in database", name);
                }
            }

            // Type marks this as a device profile. Id and Name come straight from the entity, and
            // the list is copied into the array that the contract carries.
            WcfProfileData profileData = new WcfProfileData
                {
                    Type = (int) ProfileTypes.Device, 
                    Id = ProfileId,
                    Name = Name, 
                    Permissions = permissions.ToArray()
                };

            return profileData;
        }

        /// <summary>
        /// Builds a one-line text dump for logs: name and key first, then every public Boolean
        /// property with a getter. Unlike the task methods, no enum is involved, so every such flag
        /// appears.
        /// </summary>
        public string LogInfo()
        {
            StringBuilder sb = new StringBuilder();

            // A null Name formats as an empty string, so the output begins "Name = ; " rather than
            // throwing.
            sb.Append(string.Format(@"Name = {0}; ", Name));
            sb.Append(string.Format(@"ProfileId = {0}; ", ProfileId));

            // Reflection does not promise any property order, so the order of flags in the log
            // line is not a stable format to parse.
            var propList = this.GetType().GetProperties().Where(pi => pi.PropertyType == typeof(bool) && pi.GetGetMethod() != null);
            foreach (PropertyInfo property in propList)
            {
                // The boxed Boolean is formatted as True or False. For example, with Name "Bench",
                // ProfileId 7 and BoxAudit set, the text begins "Name = Bench; ProfileId = 7;
                // BoxAudit = True; ".
                object o = property.GetGetMethod().Invoke(this, null);
                sb.Append(string.Format(@"{0} = {1}; ", property.Name, o));
            }

            // Every entry, the last one included, ends with "; ".
            return sb.ToString();
        }

        /// <summary>
        /// Because ToString returns Name, this gives the name twice. A profile named "Bench" shows
        /// as "Bench / Bench", and a profile with no name shows as " / ".
        /// </summary>
        public string StringProperty
        {
            get
            {
                return string.Format("{0} / {1}", ToString(), Name);
            }
        }

        /// <summary>
        /// Returns only Name, so lists and log lines that call ToString show the profile name. It
        /// returns null when no name is set.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }}

#pragma warning restore 1591
