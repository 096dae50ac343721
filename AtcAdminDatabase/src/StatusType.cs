/*
 * Maps one row of the StatusType entity in the AtcAdminDbModel model to an Entity Framework
 * object. The row holds an integer key, a common name and an abbreviated name in nine languages
 * each, a background colour text and ten flags. Every scalar setter runs the same sequence: a
 * partial hook, ReportPropertyChanging, StructuralObject.SetValidValue, ReportPropertyChanged and
 * a second hook, so the change tracker sees each write. Two navigation properties reach the
 * related ScheduledReport and ToolStatus collections through the RelationshipManager. FromWcf and
 * ToWcf copy all thirty scalar values to and from the WcfStatusType contract, grouping the names
 * into two WcfLocalizedString objects, and LogInfo renders them as one line of text.
 */
namespace AtcAdminDatabase
{
    using System;
    using System.Data.Objects.DataClasses;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;

    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="AtcAdminDbModel", Name="StatusType")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public partial class StatusType : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new StatusType object.
        /// </summary>
        /// <param name="id">Initial value of the Id property.</param>
        /// <param name="commonNameEn">Initial value of the CommonNameEn property.</param>
        /// <param name="commonNameEs">Initial value of the CommonNameEs property.</param>
        /// <param name="commonNameFr">Initial value of the CommonNameFr property.</param>
        /// <param name="commonNameIt">Initial value of the CommonNameIt property.</param>
        /// <param name="commonNamePt">Initial value of the CommonNamePt property.</param>
        /// <param name="commonNameDe">Initial value of the CommonNameDe property.</param>
        /// <param name="abbrvNameEn">Initial value of the AbbrvNameEn property.</param>
        /// <param name="abbrvNameEs">Initial value of the AbbrvNameEs property.</param>
        /// <param name="abbrvNameFr">Initial value of the AbbrvNameFr property.</param>
        /// <param name="abbrvNameIt">Initial value of the AbbrvNameIt property.</param>
        /// <param name="abbrvNamePt">Initial value of the AbbrvNamePt property.</param>
        /// <param name="abbrvNameDe">Initial value of the AbbrvNameDe property.</param>
        /// <param name="backgroundColor">Initial value of the BackgroundColor property.</param>
        /// <param name="toolboxEnabled">Initial value of the ToolboxEnabled property.</param>
        /// <param name="lockerEnabled">Initial value of the LockerEnabled property.</param>
        /// <param name="rfidToolboxEnabled">Initial value of the RfidToolboxEnabled property.</param>
        /// <param name="toolCribEnabled">Initial value of the ToolCribEnabled property.</param>
        /// <param name="issuedWarning">Initial value of the IssuedWarning property.</param>
        /// <param name="generateAlert">Initial value of the GenerateAlert property.</param>
        /// <param name="hideIssuedToolState">Initial value of the HideIssuedToolState property.</param>
        /// <param name="returnClearPrompt">Initial value of the ReturnClearPrompt property.</param>
        /// <param name="blockSetWhenPresent">Initial value of the BlockSetWhenPresent property.</param>
        /// <param name="returnWarning">Initial value of the ReturnWarning property.</param>
        /// <param name="commonNameKo">Initial value of the CommonNameKo property.</param>
        /// <param name="commonNameJa">Initial value of the CommonNameJa property.</param>
        /// <param name="commonNameZh">Initial value of the CommonNameZh property.</param>
        /// <param name="abbrvNameKo">Initial value of the AbbrvNameKo property.</param>
        /// <param name="abbrvNameJa">Initial value of the AbbrvNameJa property.</param>
        /// <param name="abbrvNameZh">Initial value of the AbbrvNameZh property.</param>
        public static StatusType CreateStatusType(global::System.Int32 id, global::System.String commonNameEn, global::System.String commonNameEs, global::System.String commonNameFr, global::System.String commonNameIt, global::System.String commonNamePt, global::System.String commonNameDe, global::System.String abbrvNameEn, global::System.String abbrvNameEs, global::System.String abbrvNameFr, global::System.String abbrvNameIt, global::System.String abbrvNamePt, global::System.String abbrvNameDe, global::System.String backgroundColor, global::System.Boolean toolboxEnabled, global::System.Boolean lockerEnabled, global::System.Boolean rfidToolboxEnabled, global::System.Boolean toolCribEnabled, global::System.Boolean issuedWarning, global::System.Boolean generateAlert, global::System.Boolean hideIssuedToolState, global::System.Boolean returnClearPrompt, global::System.Boolean blockSetWhenPresent, global::System.Boolean returnWarning, global::System.String commonNameKo, global::System.String commonNameJa, global::System.String commonNameZh, global::System.String abbrvNameKo, global::System.String abbrvNameJa, global::System.String abbrvNameZh)
        {
            // Builds the entity through its public setters in the listed order, not through the
            // backing fields, so every value passes through SetValidValue and the change hooks.
            // The string setters reject null, so a call such as CreateStatusType(1, null, ...)
            // throws a ConstraintException at the CommonNameEn assignment, after Id is already
            // set, and no object is returned. Empty strings are accepted. Nothing here attaches
            // the object to a context, so the result stays detached until a caller adds it.
            return new StatusType(){Id = id,
 CommonNameEn = commonNameEn,
 CommonNameEs = commonNameEs,
 CommonNameFr = commonNameFr,
 CommonNameIt = commonNameIt,
 CommonNamePt = commonNamePt,
 CommonNameDe = commonNameDe,
 AbbrvNameEn = abbrvNameEn,
 AbbrvNameEs = abbrvNameEs,
 AbbrvNameFr = abbrvNameFr,
 AbbrvNameIt = abbrvNameIt,
 AbbrvNamePt = abbrvNamePt,
 AbbrvNameDe = abbrvNameDe,
 BackgroundColor = backgroundColor,
 ToolboxEnabled = toolboxEnabled,
 LockerEnabled = lockerEnabled,
 RfidToolboxEnabled = rfidToolboxEnabled,
 ToolCribEnabled = toolCribEnabled,
 IssuedWarning = issuedWarning,
 GenerateAlert = generateAlert,
 HideIssuedToolState = hideIssuedToolState,
 ReturnClearPrompt = returnClearPrompt,
 BlockSetWhenPresent = blockSetWhenPresent,
 ReturnWarning = returnWarning,
 CommonNameKo = commonNameKo,
 CommonNameJa = commonNameJa,
 CommonNameZh = commonNameZh,
 AbbrvNameKo = abbrvNameKo,
 AbbrvNameJa = abbrvNameJa,
 AbbrvNameZh = abbrvNameZh};
        }

        #endregion
        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 Id
        {
            get
            {
                // Reads the backing field directly; getters do no tracking or validation, so
                // reading never raises notifications or throws.
                return _Id;
            }
            set
            {
                // Id is the entity key and is the only scalar setter here with an equality test.
                // Assigning 5 when _Id already holds 5 skips both hooks and both notifications, so
                // the key is reported as changed only when it really differs.
                if (_Id != value)
                {
                    // The hooks are partial methods. If no other part of this class declares a
                    // body for one, it is removed together with its calls, so it costs nothing.
                    // OnIdChanging sees the new value while _Id still holds the old one.
                    OnIdChanging(value);
                    // ReportPropertyChanging must come before the write so the change tracker can
                    // note the value about to be replaced. The text passed must match the property
                    // name declared in the model.
                    ReportPropertyChanging("Id");
                    // For an Int32, SetValidValue has no null case and returns the value as given,
                    // so any int, including 0 or a negative number, is stored.
                    _Id = StructuralObject.SetValidValue(value);
                    // Runs only after the field holds the new value, so PropertyChanged listeners
                    // and the change tracker read the updated Id.
                    ReportPropertyChanged("Id");
                    OnIdChanged();
                }
            }
        }
        /// <summary>
        /// Backing store for the key; it is 0 on an object built with the parameterless constructor
        /// until Id is assigned.
        /// </summary>
        private global::System.Int32 _Id;
        partial void OnIdChanging(global::System.Int32 value);
        /// <summary>
        /// OnIdChanged runs last, after both notifications, so an implementation sees the finished
        /// state.
        /// </summary>
        partial void OnIdChanged();
        #endregion
    
        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String CommonNameEn
        {
            get
            {
                // On a freshly constructed object this returns null, because the non-null rule is
                // checked only when a value is assigned, not when the object is created.
                return _CommonNameEn;
            }
            set
            {
                // Unlike Id, the name setters have no equality test. Assigning the text already
                // held still runs both hooks and raises both notifications.
                OnCommonNameEnChanging(value);
                ReportPropertyChanging("CommonNameEn");
                // Passing false as the nullable flag makes SetValidValue throw a
                // ConstraintException on null. The throw comes after OnCommonNameEnChanging and
                // ReportPropertyChanging have already run but before the field changes, so the old
                // text stays in place. Empty text passes, and no length or content check is made.
                _CommonNameEn = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("CommonNameEn");
                OnCommonNameEnChanged();
            }
        }
        /// <summary>
        /// Holds null on an object built with the parameterless constructor until a name is
        /// assigned through the setter or the factory.
        /// </summary>
        private global::System.String _CommonNameEn;
        partial void OnCommonNameEnChanging(global::System.String value);
        partial void OnCommonNameEnChanged();

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String CommonNameEs
        {
            get
            {
                return _CommonNameEs;
            }
            set
            {
                // Same sequence as CommonNameEn. The nine common-name setters differ only in field
                // and reported property name, so a further language column needs its own copy of
                // this block plus matching entries in the factory, FromWcf, ToWcf and LogInfo.
                OnCommonNameEsChanging(value);
                ReportPropertyChanging("CommonNameEs");
                _CommonNameEs = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("CommonNameEs");
                OnCommonNameEsChanged();
            }
        }
        private global::System.String _CommonNameEs;
        partial void OnCommonNameEsChanging(global::System.String value);
        partial void OnCommonNameEsChanged();

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String CommonNameFr
        {
            get
            {
                return _CommonNameFr;
            }
            set
            {
                OnCommonNameFrChanging(value);
                ReportPropertyChanging("CommonNameFr");
                _CommonNameFr = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("CommonNameFr");
                OnCommonNameFrChanged();
            }
        }
        private global::System.String _CommonNameFr;
        partial void OnCommonNameFrChanging(global::System.String value);
        partial void OnCommonNameFrChanged();

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String CommonNameIt
        {
            get
            {
                return _CommonNameIt;
            }
            set
            {
                OnCommonNameItChanging(value);
                ReportPropertyChanging("CommonNameIt");
                _CommonNameIt = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("CommonNameIt");
                OnCommonNameItChanged();
            }
        }
        private global::System.String _CommonNameIt;
        partial void OnCommonNameItChanging(global::System.String value);
        partial void OnCommonNameItChanged();

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String CommonNamePt
        {
            get
            {
                return _CommonNamePt;
            }
            set
            {
                OnCommonNamePtChanging(value);
                ReportPropertyChanging("CommonNamePt");
                _CommonNamePt = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("CommonNamePt");
                OnCommonNamePtChanged();
            }
        }
        private global::System.String _CommonNamePt;
        partial void OnCommonNamePtChanging(global::System.String value);
        partial void OnCommonNamePtChanged();

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String CommonNameDe
        {
            get
            {
                return _CommonNameDe;
            }
            set
            {
                OnCommonNameDeChanging(value);
                ReportPropertyChanging("CommonNameDe");
                _CommonNameDe = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("CommonNameDe");
                OnCommonNameDeChanged();
            }
        }
        private global::System.String _CommonNameDe;
        partial void OnCommonNameDeChanging(global::System.String value);
        partial void OnCommonNameDeChanged();

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String AbbrvNameEn
        {
            get
            {
                return _AbbrvNameEn;
            }
            set
            {
                // The abbreviated names follow the same non-null rule as the common names. Nothing
                // ties an abbreviation to its common name, so the two are set independently and
                // need not agree in text or length.
                OnAbbrvNameEnChanging(value);
                ReportPropertyChanging("AbbrvNameEn");
                _AbbrvNameEn = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("AbbrvNameEn");
                OnAbbrvNameEnChanged();
            }
        }
        private global::System.String _AbbrvNameEn;
        partial void OnAbbrvNameEnChanging(global::System.String value);
        partial void OnAbbrvNameEnChanged();

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String AbbrvNameEs
        {
            get
            {
                return _AbbrvNameEs;
            }
            set
            {
                OnAbbrvNameEsChanging(value);
                ReportPropertyChanging("AbbrvNameEs");
                _AbbrvNameEs = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("AbbrvNameEs");
                OnAbbrvNameEsChanged();
            }
        }
        private global::System.String _AbbrvNameEs;
        partial void OnAbbrvNameEsChanging(global::System.String value);
        partial void OnAbbrvNameEsChanged();

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String AbbrvNameFr
        {
            get
            {
                return _AbbrvNameFr;
            }
            set
            {
                OnAbbrvNameFrChanging(value);
                ReportPropertyChanging("AbbrvNameFr");
                _AbbrvNameFr = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("AbbrvNameFr");
                OnAbbrvNameFrChanged();
            }
        }
        private global::System.String _AbbrvNameFr;
        partial void OnAbbrvNameFrChanging(global::System.String value);
        partial void OnAbbrvNameFrChanged();

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String AbbrvNameIt
        {
            get
            {
                return _AbbrvNameIt;
            }
            set
            {
                OnAbbrvNameItChanging(value);
                ReportPropertyChanging("AbbrvNameIt");
                _AbbrvNameIt = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("AbbrvNameIt");
                OnAbbrvNameItChanged();
            }
        }
        private global::System.String _AbbrvNameIt;
        partial void OnAbbrvNameItChanging(global::System.String value);
        partial void OnAbbrvNameItChanged();

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String AbbrvNamePt
        {
            get
            {
                return _AbbrvNamePt;
            }
            set
            {
                OnAbbrvNamePtChanging(value);
                ReportPropertyChanging("AbbrvNamePt");
                _AbbrvNamePt = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("AbbrvNamePt");
                OnAbbrvNamePtChanged();
            }
        }
        private global::System.String _AbbrvNamePt;
        partial void OnAbbrvNamePtChanging(global::System.String value);
        partial void OnAbbrvNamePtChanged();

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String AbbrvNameDe
        {
            get
            {
                return _AbbrvNameDe;
            }
            set
            {
                // FromWcf reaches this setter only after all nine common names were copied without
                // error. A null NameAbbreviation.DE therefore fails with Id and every common name
                // already replaced.
                OnAbbrvNameDeChanging(value);
                ReportPropertyChanging("AbbrvNameDe");
                _AbbrvNameDe = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("AbbrvNameDe");
                OnAbbrvNameDeChanged();
            }
        }
        private global::System.String _AbbrvNameDe;
        partial void OnAbbrvNameDeChanging(global::System.String value);
        partial void OnAbbrvNameDeChanged();

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String BackgroundColor
        {
            get
            {
                return _BackgroundColor;
            }
            set
            {
                OnBackgroundColorChanging(value);
                ReportPropertyChanging("BackgroundColor");
                // Null is rejected here just as for the names, which is why FromWcf substitutes
                // empty text before assigning; any other text is stored as given.
                _BackgroundColor = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("BackgroundColor");
                OnBackgroundColorChanged();
            }
        }
        private global::System.String _BackgroundColor;
        partial void OnBackgroundColorChanging(global::System.String value);
        partial void OnBackgroundColorChanged();

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Boolean ToolboxEnabled
        {
            get
            {
                return _ToolboxEnabled;
            }
            set
            {
                // The flag setters follow the same unguarded sequence as the names, so assigning
                // the value already held still reports a change.
                OnToolboxEnabledChanging(value);
                ReportPropertyChanging("ToolboxEnabled");
                // For a Boolean, SetValidValue returns its argument unchanged, so this line cannot
                // throw.
                _ToolboxEnabled = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ToolboxEnabled");
                OnToolboxEnabledChanged();
            }
        }
        /// <summary>
        /// Defaults to false on an object built with the parameterless constructor, so an unset
        /// flag reads as off.
        /// </summary>
        private global::System.Boolean _ToolboxEnabled;
        partial void OnToolboxEnabledChanging(global::System.Boolean value);
        partial void OnToolboxEnabledChanged();

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Boolean LockerEnabled
        {
            get
            {
                return _LockerEnabled;
            }
            set
            {
                // Stored independently of the other enabled flags; nothing in this class stops
                // several of them, or none, from being true at once.
                OnLockerEnabledChanging(value);
                ReportPropertyChanging("LockerEnabled");
                _LockerEnabled = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("LockerEnabled");
                OnLockerEnabledChanged();
            }
        }
        private global::System.Boolean _LockerEnabled;
        partial void OnLockerEnabledChanging(global::System.Boolean value);
        partial void OnLockerEnabledChanged();

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Boolean RfidToolboxEnabled
        {
            get
            {
                return _RfidToolboxEnabled;
            }
            set
            {
                OnRfidToolboxEnabledChanging(value);
                ReportPropertyChanging("RfidToolboxEnabled");
                _RfidToolboxEnabled = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("RfidToolboxEnabled");
                OnRfidToolboxEnabledChanged();
            }
        }
        private global::System.Boolean _RfidToolboxEnabled;
        partial void OnRfidToolboxEnabledChanging(global::System.Boolean value);
        partial void OnRfidToolboxEnabledChanged();

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Boolean ToolCribEnabled
        {
            get
            {
                return _ToolCribEnabled;
            }
            set
            {
                OnToolCribEnabledChanging(value);
                ReportPropertyChanging("ToolCribEnabled");
                _ToolCribEnabled = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ToolCribEnabled");
                OnToolCribEnabledChanged();
            }
        }
        private global::System.Boolean _ToolCribEnabled;
        partial void OnToolCribEnabledChanging(global::System.Boolean value);
        partial void OnToolCribEnabledChanged();

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Boolean IssuedWarning
        {
            get
            {
                return _IssuedWarning;
            }
            set
            {
                // FromWcf and ToWcf copy this flag by name, so its place among the flags does not
                // matter there. CreateStatusType, however, takes it by position, between
                // toolCribEnabled and generateAlert.
                OnIssuedWarningChanging(value);
                ReportPropertyChanging("IssuedWarning");
                _IssuedWarning = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("IssuedWarning");
                OnIssuedWarningChanged();
            }
        }
        private global::System.Boolean _IssuedWarning;
        partial void OnIssuedWarningChanging(global::System.Boolean value);
        partial void OnIssuedWarningChanged();

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Boolean GenerateAlert
        {
            get
            {
                return _GenerateAlert;
            }
            set
            {
                OnGenerateAlertChanging(value);
                ReportPropertyChanging("GenerateAlert");
                _GenerateAlert = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("GenerateAlert");
                OnGenerateAlertChanged();
            }
        }
        private global::System.Boolean _GenerateAlert;
        partial void OnGenerateAlertChanging(global::System.Boolean value);
        partial void OnGenerateAlertChanged();

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Boolean HideIssuedToolState
        {
            get
            {
                return _HideIssuedToolState;
            }
            set
            {
                OnHideIssuedToolStateChanging(value);
                ReportPropertyChanging("HideIssuedToolState");
                _HideIssuedToolState = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("HideIssuedToolState");
                OnHideIssuedToolStateChanged();
            }
        }
        private global::System.Boolean _HideIssuedToolState;
        partial void OnHideIssuedToolStateChanging(global::System.Boolean value);
        partial void OnHideIssuedToolStateChanged();

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Boolean ReturnClearPrompt
        {
            get
            {
                return _ReturnClearPrompt;
            }
            set
            {
                OnReturnClearPromptChanging(value);
                ReportPropertyChanging("ReturnClearPrompt");
                _ReturnClearPrompt = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ReturnClearPrompt");
                OnReturnClearPromptChanged();
            }
        }
        private global::System.Boolean _ReturnClearPrompt;
        partial void OnReturnClearPromptChanging(global::System.Boolean value);
        partial void OnReturnClearPromptChanged();

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Boolean BlockSetWhenPresent
        {
            get
            {
                return _BlockSetWhenPresent;
            }
            set
            {
                OnBlockSetWhenPresentChanging(value);
                ReportPropertyChanging("BlockSetWhenPresent");
                _BlockSetWhenPresent = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("BlockSetWhenPresent");
                OnBlockSetWhenPresentChanged();
            }
        }
        private global::System.Boolean _BlockSetWhenPresent;
        partial void OnBlockSetWhenPresentChanging(global::System.Boolean value);
        partial void OnBlockSetWhenPresentChanged();

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Boolean ReturnWarning
        {
            get
            {
                return _ReturnWarning;
            }
            set
            {
                // ReturnWarning is the last flag in the factory's parameter list; the Ko, Ja and
                // Zh names come after it.
                OnReturnWarningChanging(value);
                ReportPropertyChanging("ReturnWarning");
                _ReturnWarning = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ReturnWarning");
                OnReturnWarningChanged();
            }
        }
        private global::System.Boolean _ReturnWarning;
        partial void OnReturnWarningChanging(global::System.Boolean value);
        partial void OnReturnWarningChanged();

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String CommonNameKo
        {
            get
            {
                return _CommonNameKo;
            }
            set
            {
                // The Ko, Ja and Zh columns sit after the flags in this class and at the end of
                // CreateStatusType's parameters. A positional caller therefore passes
                // commonNameKo, commonNameJa, commonNameZh and then the three abbreviations last,
                // after returnWarning, not next to the other names.
                OnCommonNameKoChanging(value);
                ReportPropertyChanging("CommonNameKo");
                _CommonNameKo = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("CommonNameKo");
                OnCommonNameKoChanged();
            }
        }
        private global::System.String _CommonNameKo;
        partial void OnCommonNameKoChanging(global::System.String value);
        partial void OnCommonNameKoChanged();

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String CommonNameJa
        {
            get
            {
                return _CommonNameJa;
            }
            set
            {
                OnCommonNameJaChanging(value);
                ReportPropertyChanging("CommonNameJa");
                _CommonNameJa = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("CommonNameJa");
                OnCommonNameJaChanged();
            }
        }
        private global::System.String _CommonNameJa;
        partial void OnCommonNameJaChanging(global::System.String value);
        partial void OnCommonNameJaChanged();

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String CommonNameZh
        {
            get
            {
                return _CommonNameZh;
            }
            set
            {
                OnCommonNameZhChanging(value);
                ReportPropertyChanging("CommonNameZh");
                _CommonNameZh = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("CommonNameZh");
                OnCommonNameZhChanged();
            }
        }
        private global::System.String _CommonNameZh;
        partial void OnCommonNameZhChanging(global::System.String value);
        partial void OnCommonNameZhChanged();

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String AbbrvNameKo
        {
            get
            {
                return _AbbrvNameKo;
            }
            set
            {
                // Like every abbreviation, this accepts any non-null text. ToWcf places it in
                // NameAbbreviation.KO, not in NameCommon.
                OnAbbrvNameKoChanging(value);
                ReportPropertyChanging("AbbrvNameKo");
                _AbbrvNameKo = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("AbbrvNameKo");
                OnAbbrvNameKoChanged();
            }
        }
        private global::System.String _AbbrvNameKo;
        partial void OnAbbrvNameKoChanging(global::System.String value);
        partial void OnAbbrvNameKoChanged();

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String AbbrvNameJa
        {
            get
            {
                return _AbbrvNameJa;
            }
            set
            {
                OnAbbrvNameJaChanging(value);
                ReportPropertyChanging("AbbrvNameJa");
                _AbbrvNameJa = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("AbbrvNameJa");
                OnAbbrvNameJaChanged();
            }
        }
        private global::System.String _AbbrvNameJa;
        partial void OnAbbrvNameJaChanging(global::System.String value);
        partial void OnAbbrvNameJaChanged();

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String AbbrvNameZh
        {
            get
            {
                return _AbbrvNameZh;
            }
            set
            {
                OnAbbrvNameZhChanging(value);
                ReportPropertyChanging("AbbrvNameZh");
                _AbbrvNameZh = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("AbbrvNameZh");
                OnAbbrvNameZhChanged();
            }
        }
        private global::System.String _AbbrvNameZh;
        partial void OnAbbrvNameZhChanging(global::System.String value);
        partial void OnAbbrvNameZhChanged();
        #endregion
    
        #region Navigation Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("AtcAdminDbModel", "FK_ScheduledReports_StatusTypes", "ScheduledReport")]
        public EntityCollection<ScheduledReport> ScheduledReports
        {
            get
            {
                // Each read asks the RelationshipManager for the collection registered under the
                // full relationship name and the ScheduledReport role, creating an empty one if
                // none exists yet. Both strings must match the association in the model exactly.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<ScheduledReport>("AtcAdminDbModel.FK_ScheduledReports_StatusTypes", "ScheduledReport");
            }
            set
            {
                // A setter is present because DataContractSerializer needs a settable member to
                // restore this DataMember. A null value is ignored, so assigning null never clears
                // or replaces the related items.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<ScheduledReport>("AtcAdminDbModel.FK_ScheduledReports_StatusTypes", "ScheduledReport", value);
                }
            }
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("AtcAdminDbModel", "FK_ToolStatuses_StatusTypes", "ToolStatus")]
        public EntityCollection<ToolStatus> ToolStatuses
        {
            get
            {
                // Works like ScheduledReports but for the ToolStatuses relationship and the
                // ToolStatus role; the two collections are kept separately by the
                // RelationshipManager.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<ToolStatus>("AtcAdminDbModel.FK_ToolStatuses_StatusTypes", "ToolStatus");
            }
            set
            {
                // As with ScheduledReports, only a non-null collection is handed to
                // InitializeRelatedCollection, and null leaves the current one untouched.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<ToolStatus>("AtcAdminDbModel.FK_ToolStatuses_StatusTypes", "ToolStatus", value);
                }
            }
        }
        #endregion

        /// <summary>
        /// Declared explicitly because adding the WCF constructor removes the implicit
        /// parameterless one. Entity Framework needs a parameterless constructor to materialize
        /// rows, and CreateStatusType uses it too.
        /// </summary>
        public StatusType()
        {
        }
        
        /// <summary>
        /// Create from the Wcf version.
        /// </summary>
        public StatusType(AtcDataContracts.WcfStatusType wcf)
        {
            // Builds a detached entity by running FromWcf through the public setters. A null wcf,
            // or a null name inside it, throws from within the constructor, so no object is
            // obtained.
            FromWcf(wcf);
        }
        
        /// <summary>
        /// Copy from the Wcf version.
        /// </summary>
        public void FromWcf(AtcDataContracts.WcfStatusType wcf)
        {
            // Id is copied first and goes through its guarded setter, so it raises notifications
            // only when the contract's Id differs from the current key. On a new object, any Id
            // other than 0 counts as a change.
            Id = wcf.Id;
            // wcf.NameCommon is read once for each language. If it is null, the first read throws
            // NullReferenceException with only Id updated. A null entry such as NameCommon.DE
            // instead reaches the setter and throws ConstraintException; any assignment already
            // made stays in effect.
            CommonNameDe = wcf.NameCommon.DE;
            CommonNameEn = wcf.NameCommon.EN;
            CommonNameEs = wcf.NameCommon.ES;
            CommonNameFr = wcf.NameCommon.FR;
            CommonNameIt = wcf.NameCommon.IT;
            CommonNamePt = wcf.NameCommon.PT;
            CommonNameKo = wcf.NameCommon.KO;
            CommonNameJa = wcf.NameCommon.JA;
            CommonNameZh = wcf.NameCommon.ZH;

            // NameAbbreviation is read the same way and fails the same way when it or one of its
            // entries is null.
            AbbrvNameDe = wcf.NameAbbreviation.DE;
            AbbrvNameEn = wcf.NameAbbreviation.EN;
            AbbrvNameEs = wcf.NameAbbreviation.ES;
            AbbrvNameFr = wcf.NameAbbreviation.FR;
            AbbrvNameIt = wcf.NameAbbreviation.IT;
            AbbrvNamePt = wcf.NameAbbreviation.PT;
            AbbrvNameKo = wcf.NameAbbreviation.KO;
            AbbrvNameJa = wcf.NameAbbreviation.JA;
            AbbrvNameZh = wcf.NameAbbreviation.ZH;

            // The column is NOT NULL: no colour (the built-in defaults of StatusTypeConsts) is kept
            // as empty text. Its text is copied as given, and no format check is done here.
            BackgroundColor = wcf.BackgroundColor ?? string.Empty;
            // Flags are copied as plain values with no checks between them. The order differs from
            // the factory's, which has no effect because each setter touches only its own field.
            ToolboxEnabled = wcf.ToolboxEnabled;
            RfidToolboxEnabled = wcf.RfidToolboxEnabled;
            LockerEnabled = wcf.LockerEnabled;
            ToolCribEnabled = wcf.ToolCribEnabled;
            IssuedWarning = wcf.IssuedWarning;
            GenerateAlert = wcf.GenerateAlert;
            HideIssuedToolState = wcf.HideIssuedToolState;
            ReturnClearPrompt = wcf.ReturnClearPrompt;
            BlockSetWhenPresent = wcf.BlockSetWhenPresent;
            ReturnWarning = wcf.ReturnWarning;
        }
        
        /// <summary>
        /// Copy to the Wcf version.
        /// </summary>
        public AtcDataContracts.WcfStatusType ToWcf()
        {
            // Creates a new contract and two new WcfLocalizedString objects on every call, so
            // changes made to the result do not reach this entity. Navigation collections are not
            // copied. A colour stored as empty text comes back as empty text, so a contract sent
            // with a null colour returns from FromWcf then ToWcf as "" rather than null.
            return new AtcDataContracts.WcfStatusType
            {
                Id = this.Id,
                BackgroundColor = this.BackgroundColor,
                ToolboxEnabled = this.ToolboxEnabled,
                RfidToolboxEnabled = this.RfidToolboxEnabled,
                LockerEnabled = this.LockerEnabled,
                ToolCribEnabled = this.ToolCribEnabled,
                IssuedWarning = this.IssuedWarning,
                GenerateAlert = this.GenerateAlert,
                HideIssuedToolState = this.HideIssuedToolState,
                ReturnClearPrompt = this.ReturnClearPrompt,
                BlockSetWhenPresent = this.BlockSetWhenPresent,
                ReturnWarning = this.ReturnWarning,

                NameCommon = new AtcDataContracts.WcfLocalizedString
                {
                    DE = this.CommonNameDe,
                    EN = this.CommonNameEn,
                    ES = this.CommonNameEs,
                    FR = this.CommonNameFr,
                    IT = this.CommonNameIt,
                    PT = this.CommonNamePt,
                    KO = this.CommonNameKo,
                    JA = this.CommonNameJa,
                    ZH = this.CommonNameZh
                },
                NameAbbreviation = new AtcDataContracts.WcfLocalizedString
                {
                    DE = this.AbbrvNameDe,
                    EN = this.AbbrvNameEn,
                    ES = this.AbbrvNameEs,
                    FR = this.AbbrvNameFr,
                    IT = this.AbbrvNameIt,
                    PT = this.AbbrvNamePt,
                    KO = this.AbbrvNameKo,
                    JA = this.AbbrvNameJa,
                    ZH = this.AbbrvNameZh
                }
            };
        }

        /// <summary>
        /// Describe the current state of the object as text.
        /// </summary>
        public string LogInfo()
        {
            // Collects every scalar value into one line; navigation collections are left out, so
            // this never touches the RelationshipManager.
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // string.Format turns each value into text; a null string becomes empty text, so an
            // unset name shows as "CommonNameDe = ; " rather than throwing.
            sb.Append(string.Format("Id = {0}; ", this.Id));
            // Names are written De first, then En, Es, Fr, It, Pt, Ko, Ja, Zh. This is the FromWcf
            // order, not the order the properties are declared in.
            sb.Append(string.Format("CommonNameDe = {0}; ", this.CommonNameDe));
            sb.Append(string.Format("CommonNameEn = {0}; ", this.CommonNameEn));
            sb.Append(string.Format("CommonNameEs = {0}; ", this.CommonNameEs));
            sb.Append(string.Format("CommonNameFr = {0}; ", this.CommonNameFr));
            sb.Append(string.Format("CommonNameIt = {0}; ", this.CommonNameIt));
            sb.Append(string.Format("CommonNamePt = {0}; ", this.CommonNamePt));
            sb.Append(string.Format("CommonNameKo = {0}; ", this.CommonNameKo));
            sb.Append(string.Format("CommonNameJa = {0}; ", this.CommonNameJa));
            sb.Append(string.Format("CommonNameZh = {0}; ", this.CommonNameZh));

            sb.Append(string.Format("AbbrvNameDe = {0}; ", this.AbbrvNameDe));
            sb.Append(string.Format("AbbrvNameEn = {0}; ", this.AbbrvNameEn));
            sb.Append(string.Format("AbbrvNameEs = {0}; ", this.AbbrvNameEs));
            sb.Append(string.Format("AbbrvNameFr = {0}; ", this.AbbrvNameFr));
            sb.Append(string.Format("AbbrvNameIt = {0}; ", this.AbbrvNameIt));
            sb.Append(string.Format("AbbrvNamePt = {0}; ", this.AbbrvNamePt));
            sb.Append(string.Format("AbbrvNameKo = {0}; ", this.AbbrvNameKo));
            sb.Append(string.Format("AbbrvNameJa = {0}; ", this.AbbrvNameJa));
            sb.Append(string.Format("AbbrvNameZh = {0}; ", this.AbbrvNameZh));

            // The colour is printed as stored, so an entity filled from a contract with no colour
            // shows "BackgroundColor = ; ".
            sb.Append(string.Format("BackgroundColor = {0}; ", this.BackgroundColor));
            // Boolean values print as True or False. The flags follow the declaration order, which
            // differs from the order FromWcf uses.
            sb.Append(string.Format("ToolboxEnabled = {0}; ", this.ToolboxEnabled));
            sb.Append(string.Format("LockerEnabled = {0}; ", this.LockerEnabled));
            sb.Append(string.Format("RfidToolboxEnabled = {0}; ", this.RfidToolboxEnabled));
            sb.Append(string.Format("ToolCribEnabled = {0}; ", this.ToolCribEnabled));
            sb.Append(string.Format("IssuedWarning = {0}; ", this.IssuedWarning));
            sb.Append(string.Format("GenerateAlert = {0}; ", this.GenerateAlert));
            sb.Append(string.Format("HideIssuedToolState = {0}; ", this.HideIssuedToolState));
            sb.Append(string.Format("ReturnClearPrompt = {0}; ", this.ReturnClearPrompt));
            sb.Append(string.Format("BlockSetWhenPresent = {0}; ", this.BlockSetWhenPresent));
            sb.Append(string.Format("ReturnWarning = {0}; ", this.ReturnWarning));
            // Every pair, the last included, ends with "; ". For an entity with Id 7 and
            // ReturnWarning off, the result begins "Id = 7; CommonNameDe = " and ends
            // "ReturnWarning = False; ".
            return sb.ToString();
        }
    }
}
