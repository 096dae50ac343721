/*
 * Defines the data contracts passed through the WCF service operations, together with the small
 * amount of logic they carry. WcfAdminParameters groups optional settings sections, and
 * CountUpdates reports how many of them were supplied. WcfScheduledReport holds a report schedule
 * with optional filters: LogInfo renders it as a single line of text, and CalculateDurationDate
 * uses TimeRangeType, TimeRangeMinutes, CodeIsDate and DayCode to step a time forward or back.
 * With DataContract present, only members marked DataMember are serialized by the data contract
 * serializer, whether they are properties or public fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Text;
using System.Globalization;

using AlriTra.Common;

namespace AtcDataContracts
{
    [Serializable]
    [DataContract]
    public class WcfAdminParameters
    {
        [DataMember]
        public int CurrentEmployeeId { get; set; }
        [DataMember]
        public WcfSmtpParameters SmtpParams;
        [DataMember]
        public WcfUserDefinedTitles UserDefinedFields;
        [DataMember]
        public WcfBannerData DeviceBannerParams;
        [DataMember]
        public WcfDeviceServiceAccess DeviceServiceAccessParams;
        [DataMember]
        public WcfUserAuthenticationUpdate UserAuthenticationParams;
        [DataMember]
        public WcfCardScannerSettings CardScannerParams;
        [DataMember]
        public WcfDeviceGlobalConfigParams DeviceGlobalParams;
        /// <summary>
        /// Nullable so that it can be left unset, which CountUpdates then skips; a value of 0 is
        /// still counted.
        /// </summary>
        [DataMember]
        public int? IssuedToolPastDueTimeLength;

        /// <summary>
        /// Counts the non-null sections among the eight optional members, giving a result from 0 to
        /// 8, and never counts CurrentEmployeeId. For example, setting SmtpParams and
        /// IssuedToolPastDueTimeLength and leaving the rest null gives 2.
        /// </summary>
        public int CountUpdates()
        {
            int count = 0;
            if (SmtpParams != null) count++;
            if (UserDefinedFields != null) count++;
            if (DeviceBannerParams != null) count++;
            if (DeviceServiceAccessParams != null) count++;
            if (UserAuthenticationParams != null) count++;
            if (CardScannerParams != null) count++;
            if (DeviceGlobalParams != null) count++;
            if (IssuedToolPastDueTimeLength != null) count++;
            return count;
        }
    }

    /// <summary>
    /// On the wire the contract is named T_O_P and its members 0 and 1, so the properties can be
    /// renamed freely, but both sides match only on these strings and changing them breaks the
    /// exchange.
    /// </summary>
    [Serializable]
    [DataContract(Name = "T_O_P")]
    public class WcfToolOriginalPartNumbers
    {
        [DataMember(Name = "0")]
        public string PartNumber { get; set; }

        [DataMember(Name = "1")]
        public string OriginalPartNumber { get; set; }
    }

    [Serializable]
    [DataContract]
    public class WcfReport
    {
        [DataMember]
        public int Id { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string Description { get; set; }
        [DataMember]
        public DateTime LastUpdate { get; set; }
    }

    [Serializable]
    [DataContract]
    public class WcfReportUpdatedData
    {
        [DataMember]
        public WcfReport Report { get; set; }
        [DataMember]
        public bool Added { get; set; }
    }

    /// <summary>
    /// Only the filters and the two time-range members are nullable. TimeRangeType holds a
    /// TimeSpanType number, and DayCode is read as a weekday bit mask when CodeIsDate is false, as
    /// CalculateDurationDate shows.
    /// </summary>
    [Serializable]
    [DataContract]
    public class WcfScheduledReport
    {
        [DataMember]
        public int Id { get; set; }
        [DataMember]
        public int ReportId { get; set; }
        [DataMember]
        public int SchedulerId { get; set; }
        [DataMember]
        public bool Custom { get; set; }
        [DataMember]
        public bool Deactivated { get; set; }
        [DataMember]
        public string Description { get; set; }
        [DataMember]
        public ReportAttachmentType AttachmentType { get; set; }
        [DataMember]
        public string CultureInfo { get; set; }
        [DataMember]
        public Languages Language { get; set; }
        [DataMember]
        public int ToId { get; set; }
        [DataMember]
        public bool SendToGroup { get; set; }
        [DataMember]
        public string TimeZone { get; set; }
        [DataMember]
        public int TimeOfDayMinutes { get; set; }
        [DataMember]
        public bool CodeIsDate { get; set; }
        [DataMember]
        public int DayCode { get; set; }
        [DataMember]
        public string SerialNumberFilter { get; set; }
        [DataMember]
        public string PartNumberFilter { get; set; }
        [DataMember]
        public int? DrawerFilter { get; set; }
        [DataMember]
        public int? EmployeeIdFilter { get; set; }
        [DataMember]
        public int? AffectedEmployeeIdFilter { get; set; }
        [DataMember]
        public int? ParentIdFilter { get; set; }
        [DataMember]
        public int? TimeRangeType { get; set; }
        [DataMember]
        public int? TimeRangeMinutes { get; set; }
        [DataMember]
        public int? ToolStatusFilter { get; set; }
        [DataMember]
        public int? LogActionFilter { get; set; }
        [DataMember]
        public string WorkOrderFilter { get; set; }
        [DataMember]
        public int? GroupIdFilter { get; set; }
        [DataMember]
        public int? ZoneIdFilter { get; set; }

        /// <summary>
        /// Builds "Name = value; " pairs, always for the fixed members and then for each filter
        /// only when it is not null, so an absent filter leaves no text. TimeRangeType is printed
        /// as its TimeSpanType name, or as the bare number if that value is not defined in the
        /// enum. For example, Id 5 and ReportId 2 start the result with "Id = 5; ReportId = 2; ".
        /// </summary>
        public string LogInfo()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(String.Format("Id = {0}; ", Id));
            sb.Append(String.Format("ReportId = {0}; ", ReportId));
            sb.Append(String.Format("SchedulerId = {0}; ", SchedulerId));
            sb.Append(String.Format("Custom = {0}; ", Custom));
            sb.Append(String.Format("Deactivated = {0}; ", Deactivated));
            // A null Description formats as an empty string, giving "Description = ; ".
            sb.Append(String.Format("Description = {0}; ", Description));
            sb.Append(String.Format("ToId = {0}; ", ToId));
            sb.Append(String.Format("SendToGroup = {0}; ", SendToGroup));
            sb.Append(String.Format("DayCode = {0}; ", DayCode));
            sb.Append(String.Format("CodeIsDate = {0}; ", CodeIsDate));
            sb.Append(String.Format("TimeOfDayMinutes = {0}; ", TimeOfDayMinutes));
            sb.Append(String.Format("TimeZone = {0}; ", TimeZone));
            sb.Append(String.Format("AttachmentType = {0}; ", AttachmentType.ToString()));
            sb.Append(String.Format("CultureInfo = {0}; ", CultureInfo));
            sb.Append(String.Format("Language = {0}; ", Language.ToString()));
            if (SerialNumberFilter != null) sb.Append(String.Format("SerialNumberFilter = {0}; ", SerialNumberFilter));
            if (PartNumberFilter != null) sb.Append(String.Format("PartNumberFilter = {0}; ", PartNumberFilter));
            if (DrawerFilter != null) sb.Append(String.Format("DrawerFilter = {0}; ", DrawerFilter));
            if (EmployeeIdFilter != null) sb.Append(String.Format("EmployeeIdFilter = {0}; ", EmployeeIdFilter));
            if (TimeRangeType != null) sb.Append(String.Format("TimeRangeType = {0}; ", (TimeSpanType)TimeRangeType));
            if (TimeRangeMinutes != null) sb.Append(String.Format("TimeRangeMinutes = {0}; ", TimeRangeMinutes));
            if (ParentIdFilter != null) sb.Append(String.Format("ParentIdFilter = {0}; ", ParentIdFilter));
            if (AffectedEmployeeIdFilter != null) sb.Append(String.Format("AffectedEmployeeIdFilter = {0}; ", AffectedEmployeeIdFilter));
            if (ToolStatusFilter != null) sb.Append(String.Format("ToolStatusFilter = {0}; ", ToolStatusFilter));
            if (LogActionFilter != null) sb.Append(String.Format("LogActionFilter = {0}; ", LogActionFilter));
            if (WorkOrderFilter != null) sb.Append(String.Format("WorkOrderFilter = {0}; ", WorkOrderFilter));
            if (GroupIdFilter != null) sb.Append(String.Format("GroupIdFilter = {0}; ", GroupIdFilter));
            if (ZoneIdFilter != null) sb.Append(String.Format("ZoneIdFilter = {0}; ", ZoneIdFilter));
            return sb.ToString();
        }

        /// <summary>
        /// Moves scheduledTime by the schedule's range, to a later time when forward is true and an
        /// earlier time when it is false.
        /// </summary>
        public DateTime CalculateDurationDate(DateTime scheduledTime, bool forward)
        {
            // This check sits outside the try, so a missing TimeRangeType throws without being
            // logged, while errors raised inside the try are passed to Log.Write and rethrown.
            if (TimeRangeType == null) throw new NullReferenceException("CalculateDurationDate received a report with an undefined TimeRangeType!");
            try
            {
                // A TimeRangeType that matches neither case leaves the switch and returns
                // scheduledTime unchanged.
                switch ((TimeSpanType)TimeRangeType)
                {
                    case TimeSpanType.FixedTime:
                        if (TimeRangeMinutes == null) throw new NullReferenceException("CalculateDurationDate received a report with an undefined TimeRangeMinutes!");
                        // For example, with TimeRangeMinutes 90 and scheduledTime at 10:00,
                        // forward false gives 08:30 on the same day and forward true gives 11:30.
                        return (forward ? scheduledTime.AddMinutes((double)TimeRangeMinutes) : scheduledTime.AddMinutes(0 - (double)TimeRangeMinutes));
                    case TimeSpanType.TimeSinceLastReport:
                        // With CodeIsDate set, the result moves one calendar month whatever
                        // DayCode holds. AddMonths clamps the day of the month, so 31 January
                        // stepped forward becomes 28 or 29 February.
                        if (CodeIsDate)
                        {
                            if (DayCode == -1)
                            {
                                return (forward ? scheduledTime.AddMonths(1) : scheduledTime.AddMonths(-1));
                            }
                            else
                            {
                                return (forward ? scheduledTime.AddMonths(1) : scheduledTime.AddMonths(-1));
                            }
                        }
                        else
                        {
                            if (forward)
                            {
                                // Checks the next seven days in turn and returns the first whose
                                // weekday bit is set in DayCode. The bit is 2 raised to the power
                                // of DayOfWeek, with Sunday as 0, so Sunday is 1 and Saturday is
                                // 64. For example, a Monday with DayCode 8 gives the Wednesday two
                                // days later at the same time of day. Because i starts at 1, a
                                // match on scheduledTime's own weekday lands seven days away. A
                                // DayCode with none of these bits set falls through and returns
                                // scheduledTime.
                                for (int i = 1; i <= 7; i++)
                                {
                                    DateTime current = scheduledTime.AddDays(i);
                                    DaysOfWeek compare = (DaysOfWeek)((int)Math.Pow((double)2, (double)current.DayOfWeek));
                                    if ((DayCode & (int)compare) == (int)compare) return current;
                                }
                            }
                            else
                            {
                                // Mirrors the forward search but steps back one to seven days; for
                                // example, a Monday with DayCode 2 returns the Monday a week
                                // earlier.
                                for (int i = 1; i <= 7; i++)
                                {
                                    DateTime current = scheduledTime.AddDays(0 - i);
                                    DaysOfWeek compare = (DaysOfWeek)((int)Math.Pow((double)2, (double)current.DayOfWeek));
                                    if ((DayCode & (int)compare) == (int)compare) return current;
                                }
                            }
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw;
            }
            return scheduledTime;
        }
    }

    /// <summary>
    /// Sent to UpdateColorTag. ColorTag is nullable, so an update can carry no tag value.
    /// </summary>
    [Serializable]
    [DataContract]
    public class WcfColorTagUpdate
    {
        [DataMember]
        public int ToolId { get; set; }
        [DataMember]
        public string SerialNumber { get; set; }
        [DataMember]
        public int? ColorTag { get; set; }
        [DataMember]
        public int EmployeeId { get; set; }  // id of the person who "owns" the color tag action
    }
}
