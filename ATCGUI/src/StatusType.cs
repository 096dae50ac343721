using System.Data.Objects.DataClasses;
using System.Linq;
using System.Runtime.Serialization;
using AtcDataContracts;
using DranoRio.DisplayClasses;

namespace ATCGUI
{
    /// <summary>
    /// A tool status type (StatusTypes table): its names in each language, its colour and where and
    /// how it applies. ToolStatuses refer to it through FK_ToolStatuses_StatusTypes.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="AtcBoxModel", Name="StatusType")]
    [DataContractAttribute(IsReference=true)]
    public partial class StatusType : EntityObject
    {
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public int Id
        {
            get { return _Id; }
            set
            {
                ReportPropertyChanging("Id");
                _Id = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Id");
            }
        }
        private int _Id;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string CommonNameEn
        {
            get { return _CommonNameEn; }
            set
            {
                ReportPropertyChanging("CommonNameEn");
                _CommonNameEn = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("CommonNameEn");
            }
        }
        private string _CommonNameEn;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string CommonNameDe
        {
            get { return _CommonNameDe; }
            set
            {
                ReportPropertyChanging("CommonNameDe");
                _CommonNameDe = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("CommonNameDe");
            }
        }
        private string _CommonNameDe;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string CommonNameEs
        {
            get { return _CommonNameEs; }
            set
            {
                ReportPropertyChanging("CommonNameEs");
                _CommonNameEs = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("CommonNameEs");
            }
        }
        private string _CommonNameEs;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string CommonNameFr
        {
            get { return _CommonNameFr; }
            set
            {
                ReportPropertyChanging("CommonNameFr");
                _CommonNameFr = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("CommonNameFr");
            }
        }
        private string _CommonNameFr;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string CommonNameIt
        {
            get { return _CommonNameIt; }
            set
            {
                ReportPropertyChanging("CommonNameIt");
                _CommonNameIt = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("CommonNameIt");
            }
        }
        private string _CommonNameIt;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string CommonNamePt
        {
            get { return _CommonNamePt; }
            set
            {
                ReportPropertyChanging("CommonNamePt");
                _CommonNamePt = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("CommonNamePt");
            }
        }
        private string _CommonNamePt;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string CommonNameKo
        {
            get { return _CommonNameKo; }
            set
            {
                ReportPropertyChanging("CommonNameKo");
                _CommonNameKo = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("CommonNameKo");
            }
        }
        private string _CommonNameKo;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string CommonNameJa
        {
            get { return _CommonNameJa; }
            set
            {
                ReportPropertyChanging("CommonNameJa");
                _CommonNameJa = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("CommonNameJa");
            }
        }
        private string _CommonNameJa;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string CommonNameZh
        {
            get { return _CommonNameZh; }
            set
            {
                ReportPropertyChanging("CommonNameZh");
                _CommonNameZh = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("CommonNameZh");
            }
        }
        private string _CommonNameZh;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string AbbrvNameEn
        {
            get { return _AbbrvNameEn; }
            set
            {
                ReportPropertyChanging("AbbrvNameEn");
                _AbbrvNameEn = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("AbbrvNameEn");
            }
        }
        private string _AbbrvNameEn;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string AbbrvNameDe
        {
            get { return _AbbrvNameDe; }
            set
            {
                ReportPropertyChanging("AbbrvNameDe");
                _AbbrvNameDe = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("AbbrvNameDe");
            }
        }
        private string _AbbrvNameDe;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string AbbrvNameEs
        {
            get { return _AbbrvNameEs; }
            set
            {
                ReportPropertyChanging("AbbrvNameEs");
                _AbbrvNameEs = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("AbbrvNameEs");
            }
        }
        private string _AbbrvNameEs;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string AbbrvNameFr
        {
            get { return _AbbrvNameFr; }
            set
            {
                ReportPropertyChanging("AbbrvNameFr");
                _AbbrvNameFr = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("AbbrvNameFr");
            }
        }
        private string _AbbrvNameFr;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string AbbrvNameIt
        {
            get { return _AbbrvNameIt; }
            set
            {
                ReportPropertyChanging("AbbrvNameIt");
                _AbbrvNameIt = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("AbbrvNameIt");
            }
        }
        private string _AbbrvNameIt;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string AbbrvNamePt
        {
            get { return _AbbrvNamePt; }
            set
            {
                ReportPropertyChanging("AbbrvNamePt");
                _AbbrvNamePt = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("AbbrvNamePt");
            }
        }
        private string _AbbrvNamePt;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string AbbrvNameKo
        {
            get { return _AbbrvNameKo; }
            set
            {
                ReportPropertyChanging("AbbrvNameKo");
                _AbbrvNameKo = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("AbbrvNameKo");
            }
        }
        private string _AbbrvNameKo;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string AbbrvNameJa
        {
            get { return _AbbrvNameJa; }
            set
            {
                ReportPropertyChanging("AbbrvNameJa");
                _AbbrvNameJa = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("AbbrvNameJa");
            }
        }
        private string _AbbrvNameJa;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string AbbrvNameZh
        {
            get { return _AbbrvNameZh; }
            set
            {
                ReportPropertyChanging("AbbrvNameZh");
                _AbbrvNameZh = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("AbbrvNameZh");
            }
        }
        private string _AbbrvNameZh;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string BackgroundColor
        {
            get { return _BackgroundColor; }
            set
            {
                ReportPropertyChanging("BackgroundColor");
                _BackgroundColor = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("BackgroundColor");
            }
        }
        private string _BackgroundColor;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool ToolboxEnabled
        {
            get { return _ToolboxEnabled; }
            set
            {
                ReportPropertyChanging("ToolboxEnabled");
                _ToolboxEnabled = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ToolboxEnabled");
            }
        }
        private bool _ToolboxEnabled;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool LockerEnabled
        {
            get { return _LockerEnabled; }
            set
            {
                ReportPropertyChanging("LockerEnabled");
                _LockerEnabled = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("LockerEnabled");
            }
        }
        private bool _LockerEnabled;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool RfidToolboxEnabled
        {
            get { return _RfidToolboxEnabled; }
            set
            {
                ReportPropertyChanging("RfidToolboxEnabled");
                _RfidToolboxEnabled = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("RfidToolboxEnabled");
            }
        }
        private bool _RfidToolboxEnabled;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool ToolCribEnabled
        {
            get { return _ToolCribEnabled; }
            set
            {
                ReportPropertyChanging("ToolCribEnabled");
                _ToolCribEnabled = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ToolCribEnabled");
            }
        }
        private bool _ToolCribEnabled;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool IssuedWarning
        {
            get { return _IssuedWarning; }
            set
            {
                ReportPropertyChanging("IssuedWarning");
                _IssuedWarning = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("IssuedWarning");
            }
        }
        private bool _IssuedWarning;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool GenerateAlert
        {
            get { return _GenerateAlert; }
            set
            {
                ReportPropertyChanging("GenerateAlert");
                _GenerateAlert = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("GenerateAlert");
            }
        }
        private bool _GenerateAlert;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool HideIssuedToolState
        {
            get { return _HideIssuedToolState; }
            set
            {
                ReportPropertyChanging("HideIssuedToolState");
                _HideIssuedToolState = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("HideIssuedToolState");
            }
        }
        private bool _HideIssuedToolState;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool ReturnClearPrompt
        {
            get { return _ReturnClearPrompt; }
            set
            {
                ReportPropertyChanging("ReturnClearPrompt");
                _ReturnClearPrompt = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ReturnClearPrompt");
            }
        }
        private bool _ReturnClearPrompt;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool BlockSetWhenPresent
        {
            get { return _BlockSetWhenPresent; }
            set
            {
                ReportPropertyChanging("BlockSetWhenPresent");
                _BlockSetWhenPresent = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("BlockSetWhenPresent");
            }
        }
        private bool _BlockSetWhenPresent;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool ReturnWarning
        {
            get { return _ReturnWarning; }
            set
            {
                ReportPropertyChanging("ReturnWarning");
                _ReturnWarning = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ReturnWarning");
            }
        }
        private bool _ReturnWarning;

        [EdmRelationshipNavigationPropertyAttribute("AtcBoxModel", "FK_ToolStatuses_StatusTypes", "ToolStatus")]
        public EntityCollection<ToolStatus> ToolStatuses
        {
            get { return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<ToolStatus>("AtcBoxModel.FK_ToolStatuses_StatusTypes", "ToolStatus"); }
            set
            {
                if (value != null)
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<ToolStatus>("AtcBoxModel.FK_ToolStatuses_StatusTypes", "ToolStatus", value);
                }
            }
        }

        /// <summary>
        /// The status type as the screens show it.
        /// </summary>
        public StatusTypeDisplay ToDisplay()
        {
            return new StatusTypeDisplay(ToWcf());
        }

        public WcfStatusType ToWcf()
        {
            return new WcfStatusType
            {
                Id = Id,
                NameCommon = new LocalizedStringDisplay(CommonNameEn, CommonNameDe, CommonNameEs, CommonNameFr, CommonNameIt, CommonNamePt, CommonNameKo, CommonNameJa, CommonNameZh).ToWcf(),
                NameAbbreviation = new LocalizedStringDisplay(AbbrvNameEn, AbbrvNameDe, AbbrvNameEs, AbbrvNameFr, AbbrvNameIt, AbbrvNamePt, AbbrvNameKo, AbbrvNameJa, AbbrvNameZh).ToWcf(),
                BackgroundColor = BackgroundColor,
                ToolboxEnabled = ToolboxEnabled,
                LockerEnabled = LockerEnabled,
                RfidToolboxEnabled = RfidToolboxEnabled,
                ToolCribEnabled = ToolCribEnabled,
                IssuedWarning = IssuedWarning,
                GenerateAlert = GenerateAlert,
                HideIssuedToolState = HideIssuedToolState,
                ReturnClearPrompt = ReturnClearPrompt,
                BlockSetWhenPresent = BlockSetWhenPresent,
                ReturnWarning = ReturnWarning,
            };
        }

        /// <summary>
        /// Takes the service's names, colour and flags.
        /// </summary>
        public void UpdateFrom(WcfStatusType wcf)
        {
            var common = new LocalizedStringDisplay(wcf.NameCommon);
            var abbrv = new LocalizedStringDisplay(wcf.NameAbbreviation);
            CommonNameEn = common.English;
            CommonNameDe = common.German;
            CommonNameEs = common.Spanish;
            CommonNameFr = common.French;
            CommonNameIt = common.Italian;
            CommonNamePt = common.Portuguese;
            CommonNameKo = common.Korean;
            CommonNameJa = common.Japanese;
            CommonNameZh = common.Chinese;
            AbbrvNameEn = abbrv.English;
            AbbrvNameDe = abbrv.German;
            AbbrvNameEs = abbrv.Spanish;
            AbbrvNameFr = abbrv.French;
            AbbrvNameIt = abbrv.Italian;
            AbbrvNamePt = abbrv.Portuguese;
            AbbrvNameKo = abbrv.Korean;
            AbbrvNameJa = abbrv.Japanese;
            AbbrvNameZh = abbrv.Chinese;
            BackgroundColor = wcf.BackgroundColor;
            ToolboxEnabled = wcf.ToolboxEnabled;
            LockerEnabled = wcf.LockerEnabled;
            RfidToolboxEnabled = wcf.RfidToolboxEnabled;
            ToolCribEnabled = wcf.ToolCribEnabled;
            IssuedWarning = wcf.IssuedWarning;
            GenerateAlert = wcf.GenerateAlert;
            HideIssuedToolState = wcf.HideIssuedToolState;
            ReturnClearPrompt = wcf.ReturnClearPrompt;
            BlockSetWhenPresent = wcf.BlockSetWhenPresent;
            ReturnWarning = wcf.ReturnWarning;
        }
    }
}
