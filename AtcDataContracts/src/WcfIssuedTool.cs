/*
 * Records one tool issue: when it happened, which employee took the tool, optional parent and
 * child ids and a work order. LogInfo flattens these into one line, in which null ids and a null
 * work order appear as empty values.
 */
using System;
using System.Text;

namespace AtcDataContracts
{
    [System.Serializable]
    [System.Runtime.Serialization.DataContract]
    public class WcfIssuedTool
    {
        [System.Runtime.Serialization.DataMember]
        public DateTime DateIssued { get; set; }

        [System.Runtime.Serialization.DataMember]
        public int EmployeeId { get; set; }

        [System.Runtime.Serialization.DataMember]
        public int? ParentId { get; set; }

        [System.Runtime.Serialization.DataMember]
        public int? ChildId { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string WorkOrder { get; set; }

        /// <summary>
        /// DateIssued is formatted with the default DateTime pattern of the current culture, so the
        /// same record logs differently on machines with different culture settings.
        /// </summary>
        public string LogInfo()
        {
            StringBuilder logInfo = new StringBuilder();
            logInfo.Append(string.Format("DateIssued = {0}; ", DateIssued));
            logInfo.Append(string.Format("EmployeeId = {0}; ", EmployeeId));
            logInfo.Append(string.Format("ParentId = {0}; ", ParentId));
            logInfo.Append(string.Format("ChildId = {0}; ", ChildId));
            logInfo.Append(string.Format("WorkOrder = {0}; ", WorkOrder));
            return logInfo.ToString();
        }
    }
}
