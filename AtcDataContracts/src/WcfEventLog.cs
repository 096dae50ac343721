/*
 * Describes one logged event for transport. It has an id, a time and an action id, plus optional
 * references to a tool, serial number, employees, parent and child ids, drawer, group, image, data
 * text, work order and a region held in WcfRoiCoordinates. LogInfo always writes the id, action
 * and time, then only the optional values that are set. WcfRoiCoordinates is a separate rectangle
 * type with a member-by-member Copy and its own LogInfo, and the event log nests that LogInfo
 * output into its own.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using AlriTra.Common;

namespace AtcDataContracts
{
    [Serializable]
    [DataContract]
    public class WcfEventLog
    {
        [DataMember]                         
        public int Eventid { get; set; }
        [DataMember]
        public DateTime EventTime { get; set; }
        [DataMember]
        public int ActionId { get; set; }
        [DataMember]        
        public int? ToolId { get; set; }
        [DataMember]
        public string SerialNumber { get; set; }             
        [DataMember] 
        public int? EmployeeId { get; set; }
        [DataMember] 
        public int? ParentId { get; set; }
        [DataMember] 
        public int? ChildId { get; set; }
        [DataMember] 
        public int? Drawer { get; set; }
        [DataMember] 
        public string Image { get; set; }
        [DataMember] 
        public string Data { get; set; }
        [DataMember] 
        public string WorkOrder { get; set; }

        /// <summary>
        /// [NonSerialized] excludes the region from formatter serialization only; the data-contract
        /// serializer still carries it through RoiData.
        /// </summary>
        [NonSerialized]        
        private WcfRoiCoordinates _RoiData;
        [DataMember] 
        public WcfRoiCoordinates RoiData
        {
            get { return _RoiData; }
            set { _RoiData = value; }
        }        
        [DataMember] 
        public int? AffectedEmployeeId { get; set; }              
        [DataMember] 
        public int? GroupId { get; set; }                   
        [DataMember] 
        public int? AlternateInt { get; set; }        

        /// <summary>
        /// EventTime uses the current culture's default DateTime format. Each optional value is
        /// appended only when it is non-null, so an event whose only optional value is EmployeeId 7
        /// adds just "EmployeeId = 7; " after the three fixed entries. Image is never written.
        /// </summary>
        public string LogInfo()
        {
            var builder = new StringBuilder();

            builder.Append(String.Format("Eventid = {0}; ", Eventid));
            builder.Append(String.Format("ActionId = {0}; ", ActionId));
            builder.Append(String.Format("EventTime = {0}; ", EventTime));

            if(ToolId != null)
            {
                builder.Append(String.Format("ToolId = {0}; ", ToolId));
            }
            if(SerialNumber != null)
            {
                builder.Append(String.Format("SerialNumber = {0}; ", SerialNumber));
            }
            if(EmployeeId != null)
            {
                builder.Append(String.Format("EmployeeId = {0}; ", EmployeeId));
            }
            if(ParentId != null)
            {
                builder.Append(String.Format("ParentId = {0}; ", ParentId));
            }
            if(ChildId != null)
            {
                builder.Append(String.Format("ChildId = {0}; ", ChildId));
            }
            if(Drawer != null)
            {
                builder.Append(String.Format("Drawer = {0}; ", Drawer));
            }            
            if(Data != null)
            {
                builder.Append(String.Format("Data = {0}; ", Data));
            }
            if(WorkOrder != null)
            {
                builder.Append(String.Format("WorkOrder = {0}; ", WorkOrder));
            }
            if(AffectedEmployeeId != null)
            {
                builder.Append(String.Format("AffectedEmployeeId = {0}; ", AffectedEmployeeId));
            }
            if(AlternateInt != null)
            {
                builder.Append(String.Format("AlternateInt = {0}; ", AlternateInt));
            }
            // The rectangle is nested inline: X 1, Y 2, Width 3 and Height 4 give "RoiData = X =
            // 1; Y = 2; Width = 3; Height = 4; ; ".
            if(RoiData != null)
            {
                builder.Append(String.Format("RoiData = {0}; ", RoiData.LogInfo()));
            }
            if(GroupId != null)
            {
                builder.Append(String.Format("GroupId = {0}; ", GroupId));
            }

            return builder.ToString();
        }
    }

        [Serializable]
        [DataContract]
        public class WcfRoiCoordinates
        {
            [DataMember]
            public int X { get; set; }
            [DataMember]
            public int Y { get; set; }
            [DataMember]
            public int Width { get; set; }
            [DataMember]
            public int Height { get; set; }

            /// <summary>
            /// Returns a separate rectangle; all four members are ints, so the copy shares nothing
            /// with the source.
            /// </summary>
            public WcfRoiCoordinates Copy()
            {
                return new WcfRoiCoordinates
                {
                    Height = Height, 
                    Width = Width, 
                    X = X, 
                    Y = Y
                };
            }

            public string LogInfo()
            {
                var builder = new StringBuilder();

                builder.Append(String.Format("X = {0}; ", X));
                builder.Append(String.Format("Y = {0}; ", Y));
                builder.Append(String.Format("Width = {0}; ", Width));
                builder.Append(String.Format("Height = {0}; ", Height));

                return builder.ToString();
            }
        }  
}
