using System;

namespace ATCGUI
{
    #region Entities
    
    /// <summary>
    /// No Metadata Documentation available.
    /// EdmEntityType=&quot;AtcBoxModel.Parameter&quot;
    /// </summary>
    [global::System.Serializable()]
    [global::System.Data.Objects.DataClasses.EdmEntityType(NamespaceName="AtcBoxModel", Name="Parameter")]
    [global::System.Runtime.Serialization.DataContract(IsReference=true)]
    public class Parameter : global::System.Data.Objects.DataClasses.EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new Parameter object.
        /// </summary>
        /// <param name="parametersKey">Initial value of the ParametersKey property.</param>
        public static Parameter CreateParameter(int parametersKey)
        {
            Parameter parameter = new Parameter();
            parameter.ParametersKey = parametersKey;
            return parameter;
        }

        #endregion

        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarProperty(EntityKeyProperty=true, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMember()]
        public int ParametersKey
        {
            get
            {
                return _ParametersKey;
            }
            set
            {
                if (_ParametersKey != value)
                {
                    ReportPropertyChanging("ParametersKey");
                    _ParametersKey = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("ParametersKey");
                }
            }
        }
        private int _ParametersKey;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMember()]
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                ReportPropertyChanging("Name");
                _Name = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Name");
            }
        }
        private string _Name;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMember()]
        public string ValueText
        {
            get
            {
                return _ValueText;
            }
            set
            {
                ReportPropertyChanging("ValueText");
                _ValueText = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("ValueText");
            }
        }
        private string _ValueText;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMember()]
        public Nullable<global::System.DateTime> ValueDateTime
        {
            get
            {
                return _ValueDateTime;
            }
            set
            {
                ReportPropertyChanging("ValueDateTime");
                _ValueDateTime = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ValueDateTime");
            }
        }
        private Nullable<global::System.DateTime> _ValueDateTime;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMember()]
        public Nullable<int> ValueLong
        {
            get
            {
                return _ValueLong;
            }
            set
            {
                ReportPropertyChanging("ValueLong");
                _ValueLong = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ValueLong");
            }
        }
        private Nullable<int> _ValueLong;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMember()]
        public Nullable<double> ValueDouble
        {
            get
            {
                return _ValueDouble;
            }
            set
            {
                ReportPropertyChanging("ValueDouble");
                _ValueDouble = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ValueDouble");
            }
        }
        private Nullable<double> _ValueDouble;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMember()]
        public Nullable<bool> ValueBoolean
        {
            get
            {
                return _ValueBoolean;
            }
            set
            {
                ReportPropertyChanging("ValueBoolean");
                _ValueBoolean = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ValueBoolean");
            }
        }
        private Nullable<bool> _ValueBoolean;

        #endregion

    }

    #endregion

    
}
