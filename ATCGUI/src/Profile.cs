using System.Data.Objects.DataClasses;
using System.Runtime.Serialization;
using AlriTra.Common;

namespace ATCGUI
{
    /// <summary>
    /// A box profile (Profiles table): a named set of task permissions, one bool column per
    /// BoxProfileTasks member (the column is named as the task). Employees hold profiles through
    /// Employees_Profiles.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="AtcBoxModel", Name="Profile")]
    [DataContractAttribute(IsReference=true)]
    public partial class Profile : EntityObject
    {
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public int ProfileId
        {
            get { return _ProfileId; }
            set
            {
                ReportPropertyChanging("ProfileId");
                _ProfileId = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ProfileId");
            }
        }
        private int _ProfileId;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public string Name
        {
            get { return _Name; }
            set
            {
                ReportPropertyChanging("Name");
                _Name = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("Name");
            }
        }
        private string _Name;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool BoxAudit
        {
            get { return _BoxAudit; }
            set
            {
                ReportPropertyChanging("BoxAudit");
                _BoxAudit = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("BoxAudit");
            }
        }
        private bool _BoxAudit;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool DateTimeSettings
        {
            get { return _DateTimeSettings; }
            set
            {
                ReportPropertyChanging("DateTimeSettings");
                _DateTimeSettings = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("DateTimeSettings");
            }
        }
        private bool _DateTimeSettings;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool DrawerTraining
        {
            get { return _DrawerTraining; }
            set
            {
                ReportPropertyChanging("DrawerTraining");
                _DrawerTraining = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("DrawerTraining");
            }
        }
        private bool _DrawerTraining;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool GenerateValidScan
        {
            get { return _GenerateValidScan; }
            set
            {
                ReportPropertyChanging("GenerateValidScan");
                _GenerateValidScan = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("GenerateValidScan");
            }
        }
        private bool _GenerateValidScan;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool NetworkSettings
        {
            get { return _NetworkSettings; }
            set
            {
                ReportPropertyChanging("NetworkSettings");
                _NetworkSettings = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("NetworkSettings");
            }
        }
        private bool _NetworkSettings;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool Options
        {
            get { return _Options; }
            set
            {
                ReportPropertyChanging("Options");
                _Options = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Options");
            }
        }
        private bool _Options;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool PowerOff
        {
            get { return _PowerOff; }
            set
            {
                ReportPropertyChanging("PowerOff");
                _PowerOff = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("PowerOff");
            }
        }
        private bool _PowerOff;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool ToolTolerances
        {
            get { return _ToolTolerances; }
            set
            {
                ReportPropertyChanging("ToolTolerances");
                _ToolTolerances = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ToolTolerances");
            }
        }
        private bool _ToolTolerances;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool TouchscreenCalibration
        {
            get { return _TouchscreenCalibration; }
            set
            {
                ReportPropertyChanging("TouchscreenCalibration");
                _TouchscreenCalibration = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("TouchscreenCalibration");
            }
        }
        private bool _TouchscreenCalibration;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool SingleToolTraining
        {
            get { return _SingleToolTraining; }
            set
            {
                ReportPropertyChanging("SingleToolTraining");
                _SingleToolTraining = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("SingleToolTraining");
            }
        }
        private bool _SingleToolTraining;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool AllowMultipleBoxIssuedTools
        {
            get { return _AllowMultipleBoxIssuedTools; }
            set
            {
                ReportPropertyChanging("AllowMultipleBoxIssuedTools");
                _AllowMultipleBoxIssuedTools = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("AllowMultipleBoxIssuedTools");
            }
        }
        private bool _AllowMultipleBoxIssuedTools;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool BypassBiometricScan
        {
            get { return _BypassBiometricScan; }
            set
            {
                ReportPropertyChanging("BypassBiometricScan");
                _BypassBiometricScan = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("BypassBiometricScan");
            }
        }
        private bool _BypassBiometricScan;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool Set1
        {
            get { return _Set1; }
            set
            {
                ReportPropertyChanging("Set1");
                _Set1 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Set1");
            }
        }
        private bool _Set1;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool Clear1
        {
            get { return _Clear1; }
            set
            {
                ReportPropertyChanging("Clear1");
                _Clear1 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Clear1");
            }
        }
        private bool _Clear1;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool Set2
        {
            get { return _Set2; }
            set
            {
                ReportPropertyChanging("Set2");
                _Set2 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Set2");
            }
        }
        private bool _Set2;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool Clear2
        {
            get { return _Clear2; }
            set
            {
                ReportPropertyChanging("Clear2");
                _Clear2 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Clear2");
            }
        }
        private bool _Clear2;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool Set3
        {
            get { return _Set3; }
            set
            {
                ReportPropertyChanging("Set3");
                _Set3 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Set3");
            }
        }
        private bool _Set3;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool Clear3
        {
            get { return _Clear3; }
            set
            {
                ReportPropertyChanging("Clear3");
                _Clear3 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Clear3");
            }
        }
        private bool _Clear3;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool Set4
        {
            get { return _Set4; }
            set
            {
                ReportPropertyChanging("Set4");
                _Set4 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Set4");
            }
        }
        private bool _Set4;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool Clear4
        {
            get { return _Clear4; }
            set
            {
                ReportPropertyChanging("Clear4");
                _Clear4 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Clear4");
            }
        }
        private bool _Clear4;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool Set5
        {
            get { return _Set5; }
            set
            {
                ReportPropertyChanging("Set5");
                _Set5 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Set5");
            }
        }
        private bool _Set5;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool Clear5
        {
            get { return _Clear5; }
            set
            {
                ReportPropertyChanging("Clear5");
                _Clear5 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Clear5");
            }
        }
        private bool _Clear5;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool Set6
        {
            get { return _Set6; }
            set
            {
                ReportPropertyChanging("Set6");
                _Set6 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Set6");
            }
        }
        private bool _Set6;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool Clear6
        {
            get { return _Clear6; }
            set
            {
                ReportPropertyChanging("Clear6");
                _Clear6 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Clear6");
            }
        }
        private bool _Clear6;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool Set7
        {
            get { return _Set7; }
            set
            {
                ReportPropertyChanging("Set7");
                _Set7 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Set7");
            }
        }
        private bool _Set7;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool Clear7
        {
            get { return _Clear7; }
            set
            {
                ReportPropertyChanging("Clear7");
                _Clear7 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Clear7");
            }
        }
        private bool _Clear7;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool Set8
        {
            get { return _Set8; }
            set
            {
                ReportPropertyChanging("Set8");
                _Set8 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Set8");
            }
        }
        private bool _Set8;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool Clear8
        {
            get { return _Clear8; }
            set
            {
                ReportPropertyChanging("Clear8");
                _Clear8 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Clear8");
            }
        }
        private bool _Clear8;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool Set12
        {
            get { return _Set12; }
            set
            {
                ReportPropertyChanging("Set12");
                _Set12 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Set12");
            }
        }
        private bool _Set12;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool Clear12
        {
            get { return _Clear12; }
            set
            {
                ReportPropertyChanging("Clear12");
                _Clear12 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Clear12");
            }
        }
        private bool _Clear12;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool Set13
        {
            get { return _Set13; }
            set
            {
                ReportPropertyChanging("Set13");
                _Set13 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Set13");
            }
        }
        private bool _Set13;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool Clear13
        {
            get { return _Clear13; }
            set
            {
                ReportPropertyChanging("Clear13");
                _Clear13 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Clear13");
            }
        }
        private bool _Clear13;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool Set14
        {
            get { return _Set14; }
            set
            {
                ReportPropertyChanging("Set14");
                _Set14 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Set14");
            }
        }
        private bool _Set14;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool Clear14
        {
            get { return _Clear14; }
            set
            {
                ReportPropertyChanging("Clear14");
                _Clear14 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Clear14");
            }
        }
        private bool _Clear14;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool Set15
        {
            get { return _Set15; }
            set
            {
                ReportPropertyChanging("Set15");
                _Set15 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Set15");
            }
        }
        private bool _Set15;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool Clear15
        {
            get { return _Clear15; }
            set
            {
                ReportPropertyChanging("Clear15");
                _Clear15 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Clear15");
            }
        }
        private bool _Clear15;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool Clear16
        {
            get { return _Clear16; }
            set
            {
                ReportPropertyChanging("Clear16");
                _Clear16 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Clear16");
            }
        }
        private bool _Clear16;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool ChangeStatusForOtherUserIssuedTool
        {
            get { return _ChangeStatusForOtherUserIssuedTool; }
            set
            {
                ReportPropertyChanging("ChangeStatusForOtherUserIssuedTool");
                _ChangeStatusForOtherUserIssuedTool = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ChangeStatusForOtherUserIssuedTool");
            }
        }
        private bool _ChangeStatusForOtherUserIssuedTool;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool BypassBadgeVerify
        {
            get { return _BypassBadgeVerify; }
            set
            {
                ReportPropertyChanging("BypassBadgeVerify");
                _BypassBadgeVerify = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("BypassBadgeVerify");
            }
        }
        private bool _BypassBadgeVerify;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool ViewInfo
        {
            get { return _ViewInfo; }
            set
            {
                ReportPropertyChanging("ViewInfo");
                _ViewInfo = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ViewInfo");
            }
        }
        private bool _ViewInfo;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool ChangeToolInfo
        {
            get { return _ChangeToolInfo; }
            set
            {
                ReportPropertyChanging("ChangeToolInfo");
                _ChangeToolInfo = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ChangeToolInfo");
            }
        }
        private bool _ChangeToolInfo;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool ChangeCalibrationDate
        {
            get { return _ChangeCalibrationDate; }
            set
            {
                ReportPropertyChanging("ChangeCalibrationDate");
                _ChangeCalibrationDate = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ChangeCalibrationDate");
            }
        }
        private bool _ChangeCalibrationDate;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool ChangeInspectionDate
        {
            get { return _ChangeInspectionDate; }
            set
            {
                ReportPropertyChanging("ChangeInspectionDate");
                _ChangeInspectionDate = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ChangeInspectionDate");
            }
        }
        private bool _ChangeInspectionDate;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool TransferCustody
        {
            get { return _TransferCustody; }
            set
            {
                ReportPropertyChanging("TransferCustody");
                _TransferCustody = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("TransferCustody");
            }
        }
        private bool _TransferCustody;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool ChangeBoxGroupInfo
        {
            get { return _ChangeBoxGroupInfo; }
            set
            {
                ReportPropertyChanging("ChangeBoxGroupInfo");
                _ChangeBoxGroupInfo = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ChangeBoxGroupInfo");
            }
        }
        private bool _ChangeBoxGroupInfo;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool ChangeBoxGroupOptions
        {
            get { return _ChangeBoxGroupOptions; }
            set
            {
                ReportPropertyChanging("ChangeBoxGroupOptions");
                _ChangeBoxGroupOptions = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ChangeBoxGroupOptions");
            }
        }
        private bool _ChangeBoxGroupOptions;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool ChangeBoxGroupPermissions
        {
            get { return _ChangeBoxGroupPermissions; }
            set
            {
                ReportPropertyChanging("ChangeBoxGroupPermissions");
                _ChangeBoxGroupPermissions = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ChangeBoxGroupPermissions");
            }
        }
        private bool _ChangeBoxGroupPermissions;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool PerformBoxMaintenance
        {
            get { return _PerformBoxMaintenance; }
            set
            {
                ReportPropertyChanging("PerformBoxMaintenance");
                _PerformBoxMaintenance = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("PerformBoxMaintenance");
            }
        }
        private bool _PerformBoxMaintenance;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool TroubleshootService
        {
            get { return _TroubleshootService; }
            set
            {
                ReportPropertyChanging("TroubleshootService");
                _TroubleshootService = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("TroubleshootService");
            }
        }
        private bool _TroubleshootService;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool LeaveService
        {
            get { return _LeaveService; }
            set
            {
                ReportPropertyChanging("LeaveService");
                _LeaveService = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("LeaveService");
            }
        }
        private bool _LeaveService;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool OperatingSystemAccess
        {
            get { return _OperatingSystemAccess; }
            set
            {
                ReportPropertyChanging("OperatingSystemAccess");
                _OperatingSystemAccess = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("OperatingSystemAccess");
            }
        }
        private bool _OperatingSystemAccess;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool NotificationsEdit
        {
            get { return _NotificationsEdit; }
            set
            {
                ReportPropertyChanging("NotificationsEdit");
                _NotificationsEdit = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("NotificationsEdit");
            }
        }
        private bool _NotificationsEdit;

        /// <summary>
        /// Whether this profile permits the task.
        /// </summary>
        public bool Permits(BoxProfileTasks task)
        {
            switch (task)
            {
                case BoxProfileTasks.BoxAudit: return BoxAudit;
                case BoxProfileTasks.DateTimeSettings: return DateTimeSettings;
                case BoxProfileTasks.DrawerTraining: return DrawerTraining;
                case BoxProfileTasks.GenerateValidScan: return GenerateValidScan;
                case BoxProfileTasks.NetworkSettings: return NetworkSettings;
                case BoxProfileTasks.Options: return Options;
                case BoxProfileTasks.PowerOff: return PowerOff;
                case BoxProfileTasks.ToolTolerances: return ToolTolerances;
                case BoxProfileTasks.TouchscreenCalibration: return TouchscreenCalibration;
                case BoxProfileTasks.SingleToolTraining: return SingleToolTraining;
                case BoxProfileTasks.AllowMultipleBoxIssuedTools: return AllowMultipleBoxIssuedTools;
                case BoxProfileTasks.BypassBiometricScan: return BypassBiometricScan;
                case BoxProfileTasks.Set1: return Set1;
                case BoxProfileTasks.Clear1: return Clear1;
                case BoxProfileTasks.Set2: return Set2;
                case BoxProfileTasks.Clear2: return Clear2;
                case BoxProfileTasks.Set3: return Set3;
                case BoxProfileTasks.Clear3: return Clear3;
                case BoxProfileTasks.Set4: return Set4;
                case BoxProfileTasks.Clear4: return Clear4;
                case BoxProfileTasks.Set5: return Set5;
                case BoxProfileTasks.Clear5: return Clear5;
                case BoxProfileTasks.Set6: return Set6;
                case BoxProfileTasks.Clear6: return Clear6;
                case BoxProfileTasks.Set7: return Set7;
                case BoxProfileTasks.Clear7: return Clear7;
                case BoxProfileTasks.Set8: return Set8;
                case BoxProfileTasks.Clear8: return Clear8;
                case BoxProfileTasks.Set12: return Set12;
                case BoxProfileTasks.Clear12: return Clear12;
                case BoxProfileTasks.Set13: return Set13;
                case BoxProfileTasks.Clear13: return Clear13;
                case BoxProfileTasks.Set14: return Set14;
                case BoxProfileTasks.Clear14: return Clear14;
                case BoxProfileTasks.Set15: return Set15;
                case BoxProfileTasks.Clear15: return Clear15;
                case BoxProfileTasks.Clear16: return Clear16;
                case BoxProfileTasks.ChangeStatusForOtherUserIssuedTool: return ChangeStatusForOtherUserIssuedTool;
                case BoxProfileTasks.BypassBadgeVerify: return BypassBadgeVerify;
                case BoxProfileTasks.ViewInfo: return ViewInfo;
                case BoxProfileTasks.ChangeToolInfo: return ChangeToolInfo;
                case BoxProfileTasks.ChangeCalibrationDate: return ChangeCalibrationDate;
                case BoxProfileTasks.ChangeInspectionDate: return ChangeInspectionDate;
                case BoxProfileTasks.TransferCustody: return TransferCustody;
                case BoxProfileTasks.ChangeBoxGroupInfo: return ChangeBoxGroupInfo;
                case BoxProfileTasks.ChangeBoxGroupOptions: return ChangeBoxGroupOptions;
                case BoxProfileTasks.ChangeBoxGroupPermissions: return ChangeBoxGroupPermissions;
                case BoxProfileTasks.PerformBoxMaintenance: return PerformBoxMaintenance;
                case BoxProfileTasks.TroubleshootService: return TroubleshootService;
                case BoxProfileTasks.LeaveService: return LeaveService;
                case BoxProfileTasks.OperatingSystemAccess: return OperatingSystemAccess;
                case BoxProfileTasks.NotificationsEdit: return NotificationsEdit;
                default: return false;
            }
        }

        [EdmRelationshipNavigationPropertyAttribute("AtcBoxModel", "Employees_Profiles", "Employee")]
        public EntityCollection<Employee> Employees
        {
            get { return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<Employee>("AtcBoxModel.Employees_Profiles", "Employee"); }
            set
            {
                if (value != null)
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<Employee>("AtcBoxModel.Employees_Profiles", "Employee", value);
                }
            }
        }
    }
}
