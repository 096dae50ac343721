using System;
using System.Data.Objects.DataClasses;
using System.Runtime.Serialization;
using AtcDataContracts;
using AlriTra.Common;

namespace AtcAdminDatabase
{
    /// <summary>
    /// A report e-mailed on a timetable: which report (a built-in ReportId or a CustomReportId row
    /// of Reports), to whom (EmployeeId or GroupId), when (TimeOfDayMinutes in TimeZone on the days
    /// DayCode gives) and with which filters.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="AtcAdminDbModel", Name="ScheduledReport")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public partial class ScheduledReport : EntityObject
    {
        public ScheduledReport()
        {
        }

        public ScheduledReport(WcfScheduledReport report)
        {
            FromWcf(report);
        }

        #region Primitive Properties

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

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.Nullable<global::System.Int32> ReportId
        {
            get { return _ReportId; }
            set
            {
                ReportPropertyChanging("ReportId");
                _ReportId = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ReportId");
            }
        }
        private global::System.Nullable<global::System.Int32> _ReportId;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.Nullable<global::System.Int32> CustomReportId
        {
            get { return _CustomReportId; }
            set
            {
                ReportPropertyChanging("CustomReportId");
                _CustomReportId = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("CustomReportId");
            }
        }
        private global::System.Nullable<global::System.Int32> _CustomReportId;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 SchedulerId
        {
            get { return _SchedulerId; }
            set
            {
                ReportPropertyChanging("SchedulerId");
                _SchedulerId = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("SchedulerId");
            }
        }
        private global::System.Int32 _SchedulerId;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String Description
        {
            get { return _Description; }
            set
            {
                ReportPropertyChanging("Description");
                _Description = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("Description");
            }
        }
        private global::System.String _Description;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 AttachmentType
        {
            get { return _AttachmentType; }
            set
            {
                ReportPropertyChanging("AttachmentType");
                _AttachmentType = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("AttachmentType");
            }
        }
        private global::System.Int32 _AttachmentType;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String CultureInfo
        {
            get { return _CultureInfo; }
            set
            {
                ReportPropertyChanging("CultureInfo");
                _CultureInfo = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("CultureInfo");
            }
        }
        private global::System.String _CultureInfo;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 Language
        {
            get { return _Language; }
            set
            {
                ReportPropertyChanging("Language");
                _Language = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Language");
            }
        }
        private global::System.Int32 _Language;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.Nullable<global::System.Int32> EmployeeId
        {
            get { return _EmployeeId; }
            set
            {
                ReportPropertyChanging("EmployeeId");
                _EmployeeId = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("EmployeeId");
            }
        }
        private global::System.Nullable<global::System.Int32> _EmployeeId;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.Nullable<global::System.Int32> GroupId
        {
            get { return _GroupId; }
            set
            {
                ReportPropertyChanging("GroupId");
                _GroupId = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("GroupId");
            }
        }
        private global::System.Nullable<global::System.Int32> _GroupId;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String TimeZone
        {
            get { return _TimeZone; }
            set
            {
                ReportPropertyChanging("TimeZone");
                _TimeZone = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("TimeZone");
            }
        }
        private global::System.String _TimeZone;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 TimeOfDayMinutes
        {
            get { return _TimeOfDayMinutes; }
            set
            {
                ReportPropertyChanging("TimeOfDayMinutes");
                _TimeOfDayMinutes = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("TimeOfDayMinutes");
            }
        }
        private global::System.Int32 _TimeOfDayMinutes;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Boolean CodeIsDate
        {
            get { return _CodeIsDate; }
            set
            {
                ReportPropertyChanging("CodeIsDate");
                _CodeIsDate = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("CodeIsDate");
            }
        }
        private global::System.Boolean _CodeIsDate;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 DayCode
        {
            get { return _DayCode; }
            set
            {
                ReportPropertyChanging("DayCode");
                _DayCode = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("DayCode");
            }
        }
        private global::System.Int32 _DayCode;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String SerialNumberFilter
        {
            get { return _SerialNumberFilter; }
            set
            {
                ReportPropertyChanging("SerialNumberFilter");
                _SerialNumberFilter = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("SerialNumberFilter");
            }
        }
        private global::System.String _SerialNumberFilter;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String PartNumberFilter
        {
            get { return _PartNumberFilter; }
            set
            {
                ReportPropertyChanging("PartNumberFilter");
                _PartNumberFilter = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("PartNumberFilter");
            }
        }
        private global::System.String _PartNumberFilter;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.Nullable<global::System.Int32> DrawerFilter
        {
            get { return _DrawerFilter; }
            set
            {
                ReportPropertyChanging("DrawerFilter");
                _DrawerFilter = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("DrawerFilter");
            }
        }
        private global::System.Nullable<global::System.Int32> _DrawerFilter;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.Nullable<global::System.Int32> EmployeeIdFilter
        {
            get { return _EmployeeIdFilter; }
            set
            {
                ReportPropertyChanging("EmployeeIdFilter");
                _EmployeeIdFilter = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("EmployeeIdFilter");
            }
        }
        private global::System.Nullable<global::System.Int32> _EmployeeIdFilter;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.Nullable<global::System.Int32> AffectedEmployeeIdFilter
        {
            get { return _AffectedEmployeeIdFilter; }
            set
            {
                ReportPropertyChanging("AffectedEmployeeIdFilter");
                _AffectedEmployeeIdFilter = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("AffectedEmployeeIdFilter");
            }
        }
        private global::System.Nullable<global::System.Int32> _AffectedEmployeeIdFilter;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.Nullable<global::System.Int32> ParentIdFilter
        {
            get { return _ParentIdFilter; }
            set
            {
                ReportPropertyChanging("ParentIdFilter");
                _ParentIdFilter = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ParentIdFilter");
            }
        }
        private global::System.Nullable<global::System.Int32> _ParentIdFilter;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.Nullable<global::System.Int32> TimeRangeType
        {
            get { return _TimeRangeType; }
            set
            {
                ReportPropertyChanging("TimeRangeType");
                _TimeRangeType = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("TimeRangeType");
            }
        }
        private global::System.Nullable<global::System.Int32> _TimeRangeType;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.Nullable<global::System.Int32> TimeRangeMinutes
        {
            get { return _TimeRangeMinutes; }
            set
            {
                ReportPropertyChanging("TimeRangeMinutes");
                _TimeRangeMinutes = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("TimeRangeMinutes");
            }
        }
        private global::System.Nullable<global::System.Int32> _TimeRangeMinutes;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.Nullable<global::System.Int32> ToolStatusFilter
        {
            get { return _ToolStatusFilter; }
            set
            {
                ReportPropertyChanging("ToolStatusFilter");
                _ToolStatusFilter = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ToolStatusFilter");
            }
        }
        private global::System.Nullable<global::System.Int32> _ToolStatusFilter;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.Nullable<global::System.Int32> LogActionFilter
        {
            get { return _LogActionFilter; }
            set
            {
                ReportPropertyChanging("LogActionFilter");
                _LogActionFilter = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("LogActionFilter");
            }
        }
        private global::System.Nullable<global::System.Int32> _LogActionFilter;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String WorkOrderFilter
        {
            get { return _WorkOrderFilter; }
            set
            {
                ReportPropertyChanging("WorkOrderFilter");
                _WorkOrderFilter = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("WorkOrderFilter");
            }
        }
        private global::System.String _WorkOrderFilter;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.Nullable<global::System.Int32> GroupIdFilter
        {
            get { return _GroupIdFilter; }
            set
            {
                ReportPropertyChanging("GroupIdFilter");
                _GroupIdFilter = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("GroupIdFilter");
            }
        }
        private global::System.Nullable<global::System.Int32> _GroupIdFilter;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.Nullable<global::System.Int32> ZoneIdFilter
        {
            get { return _ZoneIdFilter; }
            set
            {
                ReportPropertyChanging("ZoneIdFilter");
                _ZoneIdFilter = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ZoneIdFilter");
            }
        }
        private global::System.Nullable<global::System.Int32> _ZoneIdFilter;
        #endregion

        /// <summary>
        /// A row can run only when it names a report, a recipient and a time of day.
        /// </summary>
        public bool CheckIsValid()
        {
            return (CustomReportId.HasValue || ReportId.HasValue)
                   && (EmployeeId.HasValue || GroupId.HasValue)
                   && TimeOfDayMinutes >= 0 && TimeOfDayMinutes < 24 * 60;
        }

        public WcfScheduledReport ToWcf()
        {
            return new WcfScheduledReport
            {
                Id = Id,
                ReportId = CustomReportId ?? ReportId ?? 0,
                Custom = CustomReportId.HasValue,
                SchedulerId = SchedulerId,
                Deactivated = false,
                Description = Description,
                AttachmentType = (ReportAttachmentType)AttachmentType,
                CultureInfo = CultureInfo,
                Language = (Languages)Language,
                ToId = GroupId ?? EmployeeId ?? 0,
                SendToGroup = GroupId.HasValue,
                TimeZone = TimeZone,
                TimeOfDayMinutes = TimeOfDayMinutes,
                CodeIsDate = CodeIsDate,
                DayCode = DayCode,
                SerialNumberFilter = SerialNumberFilter,
                PartNumberFilter = PartNumberFilter,
                DrawerFilter = DrawerFilter,
                EmployeeIdFilter = EmployeeIdFilter,
                AffectedEmployeeIdFilter = AffectedEmployeeIdFilter,
                ParentIdFilter = ParentIdFilter,
                TimeRangeType = TimeRangeType,
                TimeRangeMinutes = TimeRangeMinutes,
                ToolStatusFilter = ToolStatusFilter,
                LogActionFilter = LogActionFilter,
                WorkOrderFilter = WorkOrderFilter,
                GroupIdFilter = GroupIdFilter,
                ZoneIdFilter = ZoneIdFilter,
            };
        }

        /// <summary>
        /// Copies everything but the Id; a custom report goes to CustomReportId, a group recipient to GroupId.
        /// </summary>
        public void FromWcf(WcfScheduledReport report)
        {
            ReportId = report.Custom ? (int?)null : report.ReportId;
            CustomReportId = report.Custom ? report.ReportId : (int?)null;
            SchedulerId = report.SchedulerId;
            Description = report.Description ?? string.Empty;
            AttachmentType = (int)report.AttachmentType;
            CultureInfo = report.CultureInfo ?? string.Empty;
            Language = (int)report.Language;
            EmployeeId = report.SendToGroup ? (int?)null : report.ToId;
            GroupId = report.SendToGroup ? report.ToId : (int?)null;
            TimeZone = report.TimeZone ?? string.Empty;
            TimeOfDayMinutes = report.TimeOfDayMinutes;
            CodeIsDate = report.CodeIsDate;
            DayCode = report.DayCode;
            SerialNumberFilter = report.SerialNumberFilter;
            PartNumberFilter = report.PartNumberFilter;
            DrawerFilter = report.DrawerFilter;
            EmployeeIdFilter = report.EmployeeIdFilter;
            AffectedEmployeeIdFilter = report.AffectedEmployeeIdFilter;
            ParentIdFilter = report.ParentIdFilter;
            TimeRangeType = report.TimeRangeType;
            TimeRangeMinutes = report.TimeRangeMinutes;
            ToolStatusFilter = report.ToolStatusFilter;
            LogActionFilter = report.LogActionFilter;
            WorkOrderFilter = report.WorkOrderFilter;
            GroupIdFilter = report.GroupIdFilter;
            ZoneIdFilter = report.ZoneIdFilter;
        }

        /// <summary>
        /// The first UTC time strictly after <paramref name="afterUtc"/> at which this report is due:
        /// TimeOfDayMinutes after midnight in the report's TimeZone, on a day DayCode allows. With
        /// CodeIsDate DayCode is a day of the month (-1 = the month's last day, a day past the
        /// month's end = its last day); otherwise it is a DaysOfWeek mask (Sunday = 1, Monday = 2 ...
        /// Saturday = 64). DateTime.MaxValue when no day ever matches.
        /// </summary>
        public DateTime GetNextScheduledTime(DateTime afterUtc)
        {
            TimeZoneInfo zone = string.IsNullOrEmpty(TimeZone) ? TimeZoneInfo.Utc : TimeZoneInfo.FindSystemTimeZoneById(TimeZone);
            DateTime localAfter = TimeZoneInfo.ConvertTimeFromUtc(DateTime.SpecifyKind(afterUtc, DateTimeKind.Utc), zone);

            // A day earlier covers zones behind UTC; 400 days covers every month and weekday pattern.
            for (DateTime day = localAfter.Date.AddDays(-1); day <= localAfter.Date.AddDays(400); day = day.AddDays(1))
            {
                if (!IsScheduledDay(day))
                {
                    continue;
                }

                DateTime local = DateTime.SpecifyKind(day.AddMinutes(TimeOfDayMinutes), DateTimeKind.Unspecified);
                // A time skipped by a daylight-saving change runs an hour later.
                if (zone.IsInvalidTime(local))
                {
                    local = local.AddHours(1);
                }

                DateTime utc = TimeZoneInfo.ConvertTimeToUtc(local, zone);
                if (utc > afterUtc)
                {
                    return utc;
                }
            }

            return DateTime.MaxValue;
        }

        private bool IsScheduledDay(DateTime day)
        {
            if (CodeIsDate)
            {
                int lastDay = DateTime.DaysInMonth(day.Year, day.Month);
                int wanted = (DayCode == -1 || DayCode > lastDay) ? lastDay : DayCode;
                return day.Day == wanted;
            }

            int bit = 1 << (int)day.DayOfWeek;
            return (DayCode & bit) == bit;
        }
    }
}
