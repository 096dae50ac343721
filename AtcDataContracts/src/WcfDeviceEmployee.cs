/*
 * Serializes an employee record under the contract name D_E, with its members named by the digits
 * 0 to 7, so the element names on the wire are very short. The constructor copies its arguments,
 * except that a deactivated employee gets a null badge. LogInfo flattens the record into one
 * semicolon-separated line for logging.
 */
using System;
using System.Text;

namespace AtcDataContracts
{
    /// <summary>
    /// The names D_E and 0 to 7 are what both ends of the contract match on, so renaming any of
    /// them breaks compatibility with peers that still use the old names.
    /// </summary>
    [System.Runtime.Serialization.DataContract(Name = "D_E")]
    public class WcfDeviceEmployee
    {
        /// <summary>
        /// DataContractSerializer creates instances without running constructors, so the badge rule
        /// applies only to objects built here, not to ones that are received. BoxProfileIds is not
        /// set by this constructor and stays null until a caller assigns it.
        /// </summary>
        public WcfDeviceEmployee(int id, string name, string badge, bool deactivated, DateTime? imageUpdated, DateTime? biometricsUpdated, DateTime? biometricsFaceUpdated, bool hasIssuedToolsFromToolbox)
        {
            this.Id = id;
            this.Name = name;
            if (deactivated)
            {
                // send a null badge on deactivated employees, so they can't login
                this.Badge = null;
            }
            else
            {
                this.Badge = badge;
            }
            this.ImageUpdated = imageUpdated;
            this.BiometricsUpdated = biometricsUpdated;
            this.BiometricsFaceUpdated = biometricsFaceUpdated;
            this.HasIssuedToolsFromToolbox = hasIssuedToolsFromToolbox;
        }

        #region Properties

        [System.Runtime.Serialization.DataMember(Name = "0")]
        public int Id { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "1")]
        public string Name { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "2")]
        public string Badge { get; set; }

        /// <summary>
        /// Left null by the constructor; LogInfo prints the literal text null for it in that case.
        /// </summary>
        [System.Runtime.Serialization.DataMember(Name = "3")]
        public int[] BoxProfileIds { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "4")]
        public DateTime? ImageUpdated { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "5")]
        public bool HasIssuedToolsFromToolbox { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "6")]
        public DateTime? BiometricsUpdated { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "7")]
        public DateTime? BiometricsFaceUpdated { get; set; }

        #endregion

        /// <summary>
        /// Logs the D_E data
        /// </summary>
        /// <returns>Logged data for the new Device_Employee</returns>
        public string LogInfo()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(string.Format("Id = {0}; ", this.Id));
            sb.Append(string.Format("Name = {0}; ", this.Name));
            sb.Append(string.Format("Badge = {0}; ", this.Badge));
            sb.Append(string.Format("ImageUpdated = {0}; ", this.ImageUpdated));
            // The two biometrics timestamps are written only when they have values. A null
            // ImageUpdated still produces its entry, with an empty value, because string.Format
            // renders null as empty text.
            if (this.BiometricsUpdated.HasValue)
            {
                sb.Append(string.Format("BiometricsUpdated = {0}; ", this.BiometricsUpdated.Value));
            }
            if (this.BiometricsFaceUpdated.HasValue)
            {
                sb.Append(string.Format("BiometricsFaceUpdated = {0}; ", this.BiometricsFaceUpdated.Value));
            }
            sb.Append(string.Format("HasIssuedToolsFromToolbox = {0}; ", HasIssuedToolsFromToolbox));
            // Example: ids {3, 7} produce "BoxProfileIds = 3, 7; ", and a null array produces
            // "BoxProfileIds = null; ".
            sb.Append(string.Format("BoxProfileIds = {0}; ", (this.BoxProfileIds != null ? string.Join(", ", this.BoxProfileIds) : "null")));
            return sb.ToString();
        }
    }
}
