/*
 * Represents one AtcBoxModel FileTransfer row as an Entity Framework EntityObject with five
 * non-nullable members: an integer key, two integers, a timestamp and a boolean flag. The static
 * factory takes a value for every member, so a factory-built object has nothing left at a default
 * it did not choose. Each setter reports its write to the object's change tracker. The key setter
 * is the only one that skips the report when the value is unchanged.
 */
using System.Data.Objects.DataClasses;

namespace ATCGUI
{
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [global::System.Serializable()]
    [global::System.Data.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="AtcBoxModel", Name="FileTransfer")]
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    public class FileTransfer : global::System.Data.Objects.DataClasses.EntityObject
    {
        #region Factory Method
        
        /// <summary>
        /// Create a new FileTransfer object.
        /// </summary>
        /// <param name="fileId">Initial value of the FileId property.</param>
        /// <param name="type">Initial value of the Type property.</param>
        /// <param name="number">Initial value of the Number property.</param>
        /// <param name="time">Initial value of the Time property.</param>
        /// <param name="downloadFromService">Initial value of the DownloadFromService property.</param>
        public static FileTransfer CreateFileTransfer(global::System.Int32 fileId, global::System.Int32 type, global::System.Int32 number, global::System.DateTime time, global::System.Boolean downloadFromService)
        {
            // Assigns every property through its setter, so each initial value also raises change
            // notifications. No argument is nullable, and none is range-checked here.
            FileTransfer fileTransfer = new FileTransfer();
            fileTransfer.FileId = fileId;
            fileTransfer.Type = type;
            fileTransfer.Number = number;
            fileTransfer.Time = time;
            fileTransfer.DownloadFromService = downloadFromService;
            return fileTransfer;
        }
        #endregion
        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Int32 FileId
        {
            get
            {
                return _FileId;
            }
            set
            {
                // Repeating the current id raises no events, while any different id is reported to
                // the change tracker before and after the field is written.
                if (_FileId != value)
                {
                    ReportPropertyChanging("FileId");
                    _FileId = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("FileId");
                }
            }
        }
        private global::System.Int32 _FileId;
        #endregion
    
        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Int32 Type
        {
            get
            {
                return _Type;
            }
            set
            {
                ReportPropertyChanging("Type");
                // Type and Number are bare integers with no enum and no range check. Any Int32,
                // including zero or a negative value, is stored as given.
                _Type = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Type");
            }
        }
        private global::System.Int32 _Type;
        #endregion
    
        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Int32 Number
        {
            get
            {
                return _Number;
            }
            set
            {
                ReportPropertyChanging("Number");
                _Number = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Number");
            }
        }
        private global::System.Int32 _Number;
        #endregion
    
        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.DateTime Time
        {
            get
            {
                return _Time;
            }
            set
            {
                ReportPropertyChanging("Time");
                // A non-nullable DateTime. Every assignment is reported, even when it equals the
                // current value.
                _Time = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Time");
            }
        }
        private global::System.DateTime _Time;
        #endregion
    
        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Boolean DownloadFromService
        {
            get
            {
                return _DownloadFromService;
            }
            set
            {
                ReportPropertyChanging("DownloadFromService");
                // A required boolean flag. There is no equality check, so writing the same value
                // still raises both change events.
                _DownloadFromService = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("DownloadFromService");
            }
        }
        private global::System.Boolean _DownloadFromService;
        #endregion
    }

}
