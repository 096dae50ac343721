using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using AlriTra.Common;

namespace AtcDataContracts
{
    /// <summary>
    /// An admin or device profile (Type holds a ProfileTypes value) with its task permissions.
    /// </summary>
    [Serializable]
    [DataContract]
    public class WcfProfileData
    {
        [DataMember]
        public int Id { get; set; }
        [DataMember]
        public int Type { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public WcfPermission[] Permissions { get; set; }

        /// <summary>
        /// The system default profiles, found by their reserved names, may not be changed or
        /// removed.
        /// </summary>
        public bool IsProtected()
        {
            if (Type == (int)ProfileTypes.Admin)
                return ProfileConsts.AdminProtectedNames.Any(n => n == Name);
            return Type == (int)ProfileTypes.Device && ProfileConsts.DeviceProtectedNames.Any(n => n == Name);
        }

        public string LogInfo()
        {
            var builder = new StringBuilder();
            builder.Append(String.Format("Id = {0}; ", Id));
            builder.Append(String.Format("Type = {0}; ", Type));
            builder.Append(String.Format("Name = {0}; ", Name));
            if (Permissions != null)
            {
                builder.Append(String.Format("Permissions = {0}; ",
                    String.Join(", ", Permissions.Select(p => String.Format("{0}:{1}", p.Task, p.Permission)))));
            }
            return builder.ToString();
        }
    }

    /// <summary>
    /// Whether a profile grants one task (an AdminProfileTasks or BoxProfileTasks value).
    /// </summary>
    [Serializable]
    [DataContract]
    public class WcfPermission
    {
        [DataMember]
        public int Task { get; set; }
        [DataMember]
        public bool Permission { get; set; }
    }
}
