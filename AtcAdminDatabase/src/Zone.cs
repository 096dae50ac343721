using System;
using System.Data.Objects.DataClasses;
using System.Runtime.Serialization;
using AtcDataContracts;

namespace AtcAdminDatabase
{
    /// <summary>
    /// A named zone; devices, employees, groups and locations point at it through their ZoneId.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="AtcAdminDbModel", Name="Zone")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public partial class Zone : EntityObject
    {
        /// <summary>
        /// Create a new Zone object.
        /// </summary>
        public static Zone CreateZone(global::System.Int32 id, global::System.String name)
        {
            Zone zone = new Zone();
            zone.Id = id;
            zone.Name = name;
            return zone;
        }

        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 Id
        {
            get { return _Id; }
            set
            {
                if (_Id != value)
                {
                    ReportPropertyChanging("Id");
                    _Id = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("Id");
                }
            }
        }
        private global::System.Int32 _Id;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String Name
        {
            get { return _Name; }
            set
            {
                ReportPropertyChanging("Name");
                _Name = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("Name");
            }
        }
        private global::System.String _Name;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String Description
        {
            get { return _Description; }
            set
            {
                ReportPropertyChanging("Description");
                _Description = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Description");
            }
        }
        private global::System.String _Description;

        /// <summary>
        /// A stored zone is always active; an inactive WcfZone is a delete request.
        /// </summary>
        public WcfZone ToWcf()
        {
            return new WcfZone
            {
                Id = Id,
                Name = Name,
                Description = Description,
                Active = true,
            };
        }

        /// <summary>
        /// Copies the editable fields; the Id stays the key of this row.
        /// </summary>
        public void FromWcf(WcfZone zone)
        {
            Name = zone.Name;
            Description = zone.Description;
        }
    }
}
