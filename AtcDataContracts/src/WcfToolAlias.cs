/*
 * Serializable record that pairs an Id with an OriginalId, with a Delete flag, a tool name, a part
 * number, a verification flag, an image timestamp and a list of default part numbers. Copy
 * produces a copy that shares no array with the source, and LogInfo writes one line with a
 * separate entry for each default part number.
 */
using System;
using System.Text;

namespace AtcDataContracts
{
    [System.Serializable]
    [System.Runtime.Serialization.DataContract]
    public class WcfToolAlias
    {
        [System.Runtime.Serialization.DataMember]
        public int Id { get; set; }

        [System.Runtime.Serialization.DataMember]
        public int OriginalId { get; set; }

        [System.Runtime.Serialization.DataMember]
        public bool Delete { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string ToolName { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string PartNumber { get; set; }

        [System.Runtime.Serialization.DataMember]
        public bool VerificationRequired { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string[] DefaultPartNumbers { get; set; }

        [System.Runtime.Serialization.DataMember]
        public DateTime? ImageUpdated { get; set; }

        /// <summary>
        /// Copies every property. Strings are shared references and cannot be changed in place,
        /// while DefaultPartNumbers gets a new array, so replacing an element in the copy leaves
        /// this alias unchanged. A null array stays null in the copy.
        /// </summary>
        public WcfToolAlias Copy()
        {
            WcfToolAlias copy = new WcfToolAlias
            {
                Id = this.Id,
                OriginalId = this.OriginalId,
                Delete = this.Delete,
                PartNumber = this.PartNumber,
                ToolName = this.ToolName,
                VerificationRequired = this.VerificationRequired,
                ImageUpdated = this.ImageUpdated
            };

            if (this.DefaultPartNumbers != null)
            {
                copy.DefaultPartNumbers = new string[this.DefaultPartNumbers.Length];
                Array.Copy(this.DefaultPartNumbers, copy.DefaultPartNumbers, this.DefaultPartNumbers.Length);
            }

            return copy;
        }

        public string LogInfo()
        {
            StringBuilder logInfo = new StringBuilder();
            logInfo.Append(string.Format("Id = {0}; ", Id));
            logInfo.Append(string.Format("OriginalId = {0}; ", OriginalId));
            logInfo.Append(string.Format("Delete = {0}; ", Delete));
            logInfo.Append(string.Format("ImageUpdated = {0}; ", ImageUpdated));
            logInfo.Append(string.Format("PartNumber = {0}; ", PartNumber));
            logInfo.Append(string.Format("ToolName = {0}; ", ToolName));
            logInfo.Append(string.Format("VerificationRequired = {0}; ", VerificationRequired));
            // Each default part number becomes its own entry: for example, {"A1", "B2"} adds
            // "DefaultPartNumbers  = A1; DefaultPartNumbers  = B2; ", with the double space of the
            // label as written. A null array adds nothing.
            if (DefaultPartNumbers != null)
            {
                foreach (string defaultPartNumber in DefaultPartNumbers)
                {
                    logInfo.Append(string.Format("DefaultPartNumbers  = {0}; ", defaultPartNumber));
                }
            }
            return logInfo.ToString();
        }
    }
}
