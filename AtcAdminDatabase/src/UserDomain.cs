using System;
using System.Data.Objects.DataClasses;
using System.Runtime.Serialization;

namespace AtcAdminDatabase
{
    /// <summary>
    /// A Windows/AD domain whose users may sign in (see WcfUserAuthenticationUpdate.UserDomains).
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="AtcAdminDbModel", Name="UserDomain")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public partial class UserDomain : EntityObject
    {
        /// <summary>
        /// Create a new UserDomain object.
        /// </summary>
        public static UserDomain CreateUserDomain(global::System.String domain)
        {
            UserDomain userDomain = new UserDomain();
            userDomain.Domain = domain;
            return userDomain;
        }

        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String Domain
        {
            get { return _Domain; }
            set
            {
                if (_Domain != value)
                {
                    ReportPropertyChanging("Domain");
                    _Domain = StructuralObject.SetValidValue(value, false);
                    ReportPropertyChanged("Domain");
                }
            }
        }
        private global::System.String _Domain;
    }
}
