/*
 * Defines the employee record exchanged with clients, together with its box and group profile
 * links. WcfEmployee holds identity, contact, login and timestamp data plus arrays of
 * WcfEmployeeBoxes and WcfEmployeeGroups. Each of those pairs an employee id with either a serial
 * number or a group id, and with a profile id. ToString and FormatName build the same display name
 * by identical steps, and LogInfo embeds FormatName's result next to the individual name parts.
 * Each class renders its members as "Name = value; " text through its own LogInfo.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;

namespace AtcDataContracts
{
    [Serializable]
    [DataContract]
    public class WcfEmployee
    {
        [DataMember]
        public int EmployeeId { get; set; }
        [DataMember]
        public string EmployeeNumber { get; set; }
        [DataMember]
        public string UserName { get; set; }
        [DataMember]
        public string BadgeNumber { get; set; }
        [DataMember]
        public string Password { get; set; }
        [DataMember]
        public bool ForcePasswordChange { get; set; }
        [DataMember]
        public string Title { get; set; }
        [DataMember]
        public string FirstName { get; set; }
        [DataMember]
        public string MiddleInitial { get; set; }
        [DataMember]
        public string LastName { get; set; }
        [DataMember]
        public int AdminProfileId { get; set; }
        [DataMember]
        public int[] BoxProfileIds { get; set; }
        [DataMember]
        public bool Deactivated { get; set; }
        [DataMember]
        public string Email { get; set; }
        [DataMember]
        public string CellPhone { get; set; }
        [DataMember]
        public int? Carrier { get; set; }

        /// <summary>
        /// As with the other backing fields here, [NonSerialized] excludes the array from formatter
        /// serialization only; the data-contract serializer reads it through Boxes.
        /// </summary>
        [NonSerialized]
        private WcfEmployeeBoxes[] _Boxes;
        [DataMember]
        public WcfEmployeeBoxes[] Boxes
        {
            get { return _Boxes; }
            set { _Boxes = value; }
        }

        [NonSerialized]
        private WcfEmployeeGroups[] _Groups;
        [DataMember]
        public WcfEmployeeGroups[] Groups
        {
            get { return _Groups; }
            set { _Groups = value; }
        }

        [DataMember]
        public DateTime? ImageUpdated { get; set; }
        [DataMember]
        public DateTime? BiometricsUpdated { get; set; }
        [DataMember]
        public DateTime? BiometricsFaceUpdated { get; set; }
        [DataMember]
        public int? ZoneId { get; set; }
        
        /// <summary>
        /// Builds the last name, then ", First ", then "M. ", then ", Title", skipping each
        /// optional part when it is null or empty. With LastName L, FirstName F, MiddleInitial M
        /// and Title T the result is "L, F M. , T". The steps are the same as in FormatName, so a
        /// change to the format should be made in both.
        /// </summary>
        public override string ToString()
        {
            var builder = new StringBuilder();
            builder.Append(LastName);
            if (!String.IsNullOrEmpty(FirstName))
            {
                builder.Append(", ");
                builder.Append(FirstName);
                builder.Append(" ");
            }
            if (!String.IsNullOrEmpty(MiddleInitial))
            {
                builder.Append(MiddleInitial); 
                builder.Append(". ");
            }
            if (!String.IsNullOrEmpty(Title))
            {
                builder.Append(", ");
                builder.Append(Title);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Writes members in mostly alphabetical order and leaves out Password, Boxes and Groups.
        /// Nullable values such as Carrier, ImageUpdated and ZoneId print as empty text when null.
        /// The two biometrics timestamps are left out entirely in that case.
        /// </summary>
        public string LogInfo()
        {
            var builder = new StringBuilder();

            builder.Append(String.Format("AdminProfileId = {0}; ", AdminProfileId));
            builder.Append(String.Format("BadgeNumber = {0}; ", BadgeNumber));
            // The profile list appears only when the array exists, and each id is followed by ",
            // ". Ids 3 and 5 give "BoxProfileIds = 3, 5, ; ", and an empty array gives
            // "BoxProfileIds = ; ".
            if (BoxProfileIds != null)
            {
                builder.Append("BoxProfileIds = ");
                foreach(var profileid in BoxProfileIds)
                {
                    builder.Append(String.Format("{0}, ", profileid));
                }
                builder.Append("; ");
            }
            builder.Append(String.Format("Carrier = {0}; ", Carrier));
            builder.Append(String.Format("CellPhone = {0}; ", CellPhone));
            builder.Append(String.Format("Deactivated = {0}; ", Deactivated));
            builder.Append(String.Format("Email = {0}; ", Email));
            builder.Append(String.Format("EmployeeId = {0}; ", EmployeeId));
            builder.Append(String.Format("EmployeeName = {0}; ", FormatName()));
            builder.Append(String.Format("EmployeeNumber = {0}; ", EmployeeNumber));
            builder.Append(String.Format("FirstName = {0}; ", FirstName));
            builder.Append(String.Format("ForcePasswordChange = {0}; ", ForcePasswordChange));
            builder.Append(String.Format("ImageUpdated = {0}; ", ImageUpdated));
            if(BiometricsUpdated != null)
            {
                builder.Append(String.Format("BiometricsUpdated = {0}; ", BiometricsUpdated.Value));
            }
            if (BiometricsFaceUpdated != null)
            {
                builder.Append(String.Format("BiometricsFaceUpdated = {0}; ", BiometricsFaceUpdated.Value));
            }
            builder.Append(String.Format("LastName = {0}; ", LastName));
            builder.Append(String.Format("MiddleInitial = {0}; ", MiddleInitial));
            builder.Append(String.Format("Title = {0}; ", Title));
            builder.Append(String.Format("UserName = {0}; ", UserName));
            builder.Append(String.Format("ZoneId = {0}; ", ZoneId));

            return builder.ToString();
        }

        /// <summary>
        /// Produces the same text as ToString by the same steps; LogInfo uses it for the
        /// EmployeeName entry.
        /// </summary>
        public string FormatName()
        {
            var builder = new StringBuilder();
            builder.Append(LastName);
            if (!String.IsNullOrEmpty(FirstName))
            {
                builder.Append(", ");
                builder.Append(FirstName);
                builder.Append(" ");
            }
            if (!String.IsNullOrEmpty(MiddleInitial))
            {
                builder.Append(MiddleInitial);
                builder.Append(". ");
            }
            if (!String.IsNullOrEmpty(Title))
            {
                builder.Append(", ");
                builder.Append(Title);
            }
            return builder.ToString();
        }
    }

    /// <summary>
    /// The contract name and member names are short explicit values, so the serialized form depends
    /// on these Name strings rather than on the C# names. Renaming a property keeps the serialized
    /// form, while changing a Name value alters it.
    /// </summary>
    [Serializable]
    [DataContract(Name = "E_B")]
    public class WcfEmployeeBoxes
    {
        [DataMember(Name = "0")]
        public int EmployeeId { get; set; }
        [DataMember(Name = "1")]
        public string SerialNumber { get; set; }
        [DataMember(Name = "2")]
        public int ProfileId { get; set; }

        public string LogInfo()
        {
            var builder = new StringBuilder();

            builder.Append(String.Format("EmployeeId = {0}; ", EmployeeId));
            builder.Append(String.Format("SerialNumber = {0}; ", SerialNumber));
            builder.Append(String.Format("ProfileId = {0}; ", ProfileId));

            return builder.ToString();
        }        
    }

    /// <summary>
    /// Links an employee to a group with a profile id. Unlike WcfEmployeeBoxes, it uses the default
    /// contract and member names, which follow the C# names.
    /// </summary>
    [Serializable]
    [DataContract]
    public class WcfEmployeeGroups
    {
        [DataMember]
        public int EmployeeId { get; set; }
        [DataMember]
        public int GroupId { get; set; }
        [DataMember]
        public int ProfileId { get; set; }

        public string LogInfo()
        {
            var builder = new StringBuilder();

            builder.Append(String.Format("EmployeeId = {0}; ", EmployeeId));
            builder.Append(String.Format("GroupId = {0}; ", GroupId));
            builder.Append(String.Format("ProfileId = {0}; ", ProfileId));

            return builder.ToString();
        }
    }
}
