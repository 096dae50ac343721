/*
 * Holds one row of the AtcBoxModel DrawersTrained entity as an Entity Framework EntityObject,
 * keyed by an integer drawer id and carrying three required training flags and an optional tool
 * count. Each property setter wraps its field write in ReportPropertyChanging and
 * ReportPropertyChanged, so an ObjectContext that tracks the object sees every assignment. The
 * static factory fills the four non-nullable members, and NumTools stays null until a caller sets
 * it. The class is marked both Serializable and DataContract with IsReference set, so it can
 * travel through binary or WCF serialization.
 */
using System.Data.Objects.DataClasses;

namespace ATCGUI
{
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [global::System.Serializable()]
    [global::System.Data.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="AtcBoxModel", Name="DrawersTrained")]
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    public class DrawersTrained : global::System.Data.Objects.DataClasses.EntityObject
    {
        #region Factory Method
        
        /// <summary>
        /// Create a new DrawersTrained object.
        /// </summary>
        /// <param name="drawerID">Initial value of the DrawerID property.</param>
        /// <param name="camerasTrained">Initial value of the CamerasTrained property.</param>
        /// <param name="absentSigTrained">Initial value of the AbsentSigTrained property.</param>
        /// <param name="presentSigTrained">Initial value of the PresentSigTrained property.</param>
        public static DrawersTrained CreateDrawersTrained(global::System.Int32 drawerID, global::System.Boolean camerasTrained, global::System.Boolean absentSigTrained, global::System.Boolean presentSigTrained)
        {
            // Goes through the public setters rather than the fields, so each initial value also
            // raises the change notifications. NumTools is not a parameter and therefore starts as
            // null on the returned object.
            DrawersTrained drawersTrained = new DrawersTrained();
            drawersTrained.DrawerID = drawerID;
            drawersTrained.CamerasTrained = camerasTrained;
            drawersTrained.AbsentSigTrained = absentSigTrained;
            drawersTrained.PresentSigTrained = presentSigTrained;
            return drawersTrained;
        }
        #endregion
        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Int32 DrawerID
        {
            get
            {
                return _DrawerID;
            }
            set
            {
                // Only the key property skips the notification pair when the new value equals the
                // old one. Re-assigning the same DrawerID, as the factory does with 0 on a fresh
                // object, therefore leaves the change tracker untouched.
                if (_DrawerID != value)
                {
                    ReportPropertyChanging("DrawerID");
                    // For a non-nullable Int32 the value passes through unchanged; the call keeps
                    // the same shape as the string and nullable setters.
                    _DrawerID = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("DrawerID");
                }
            }
        }
        private global::System.Int32 _DrawerID;
        #endregion
    
        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Boolean CamerasTrained
        {
            get
            {
                return _CamerasTrained;
            }
            set
            {
                // Unlike the key, a non-key setter has no equality check. Writing true over true
                // still raises both events, and a tracked object may be marked modified.
                ReportPropertyChanging("CamerasTrained");
                _CamerasTrained = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("CamerasTrained");
            }
        }
        private global::System.Boolean _CamerasTrained;
        #endregion
    
        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Boolean AbsentSigTrained
        {
            get
            {
                return _AbsentSigTrained;
            }
            set
            {
                ReportPropertyChanging("AbsentSigTrained");
                _AbsentSigTrained = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("AbsentSigTrained");
            }
        }
        private global::System.Boolean _AbsentSigTrained;
        #endregion
    
        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Boolean PresentSigTrained
        {
            get
            {
                return _PresentSigTrained;
            }
            set
            {
                ReportPropertyChanging("PresentSigTrained");
                _PresentSigTrained = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("PresentSigTrained");
            }
        }
        private global::System.Boolean _PresentSigTrained;
        #endregion

        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<global::System.Int32> NumTools
        {
            get
            {
                return _NumTools;
            }
            set
            {
                // NumTools is the only nullable member here. Null is a legal value that
                // SetValidValue accepts, and it stays distinct from zero when stored.
                ReportPropertyChanging("NumTools");
                _NumTools = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("NumTools");
            }
        }
        private global::System.Nullable<global::System.Int32> _NumTools;
        #endregion

    }

}
