using System;
using System.Linq;
using AlriTra.Common;
using AtcDataContracts;
using Common.Resources;

namespace DranoRio.DisplayClasses
{
    /// <summary>
    /// Screen model of a scheduled report (see WcfScheduledReport): what report, when it runs, who
    /// receives it and its filters. Id -1 marks a report not yet saved to the service.
    /// </summary>
    public class ScheduledReportDisplay : EditableCopy
    {
        #region Properties

        readonly int mId;
        public int Id { get { return mId; } }

        readonly EmployeeDisplay mCreatedBy;
        public EmployeeDisplay CreatedBy { get { return mCreatedBy; } }

        ReportDisplay mReport;
        public ReportDisplay Report
        {
            get { return mReport; }
            set { if (mReport != value) { mReport = value; OnPropertyChanged("Report"); } }
        }

        string mDescription;
        public string Description
        {
            get { return mDescription; }
            set { if (mDescription != value) { mDescription = value; OnPropertyChanged("Description"); } }
        }

        ReportAttachmentType mAttachmentType;
        public ReportAttachmentType AttachmentType
        {
            get { return mAttachmentType; }
            set { if (mAttachmentType != value) { mAttachmentType = value; OnPropertyChanged("AttachmentType"); } }
        }

        string mCultureInfoName;
        public string CultureInfoName
        {
            get { return mCultureInfoName; }
            set { if (mCultureInfoName != value) { mCultureInfoName = value; OnPropertyChanged("CultureInfoName"); } }
        }

        Languages mLanguage;
        public Languages Language
        {
            get { return mLanguage; }
            set { if (mLanguage != value) { mLanguage = value; OnPropertyChanged("Language"); } }
        }

        /// <summary>
        /// The report goes either to one employee or to a group; setting one clears the other.
        /// </summary>
        EmployeeDisplay mDestEmployee;
        public EmployeeDisplay DestEmployee
        {
            get { return mDestEmployee; }
            set
            {
                if (mDestEmployee != value)
                {
                    mDestEmployee = value;
                    if (value != null) mDestGroup = null;
                    OnPropertyChanged("DestEmployee");
                    OnPropertyChanged("DestGroup");
                }
            }
        }

        GroupDisplay mDestGroup;
        public GroupDisplay DestGroup
        {
            get { return mDestGroup; }
            set
            {
                if (mDestGroup != value)
                {
                    mDestGroup = value;
                    if (value != null) mDestEmployee = null;
                    OnPropertyChanged("DestGroup");
                    OnPropertyChanged("DestEmployee");
                }
            }
        }

        /// <summary>
        /// Id of the TimeZoneInfo in which TimeOfDay is read.
        /// </summary>
        string mTimeZone;
        public string TimeZone
        {
            get { return mTimeZone; }
            set { if (mTimeZone != value) { mTimeZone = value; OnPropertyChanged("TimeZone"); } }
        }

        TimeSpan mTimeOfDay;
        public TimeSpan TimeOfDay
        {
            get { return mTimeOfDay; }
            set { if (mTimeOfDay != value) { mTimeOfDay = value; OnPropertyChanged("TimeOfDay"); } }
        }

        ScheduledReportDateTypes mDateType;
        public ScheduledReportDateTypes DateType
        {
            get { return mDateType; }
            set { if (mDateType != value) { mDateType = value; OnPropertyChanged("DateType"); } }
        }

        int mDayOfMonth;
        public int DayOfMonth
        {
            get { return mDayOfMonth; }
            set { if (mDayOfMonth != value) { mDayOfMonth = value; OnPropertyChanged("DayOfMonth"); } }
        }

        /// <summary>
        /// Run days for DateType WeekDays, indexed by System.DayOfWeek (Sunday = 0).
        /// </summary>
        readonly bool[] mWeekDays;
        public bool[] WeekDays { get { return mWeekDays; } }

        readonly FilterSelectDisplay mFilters;
        public FilterSelectDisplay Filters { get { return mFilters; } }

        #endregion

        #region Constructors

        /// <summary>
        /// A new report scheduled by createdBy: runs at midnight local time on no day yet, in the
        /// given language.
        /// </summary>
        public ScheduledReportDisplay(EmployeeDisplay createdBy, ReportDisplay report, Languages language)
            : this(-1, report, createdBy, null, ReportAttachmentType.Pdf, language.ToCultureString(), language,
                   null, null, TimeZoneInfo.Local.Id, TimeSpan.Zero, ScheduledReportDateTypes.WeekDays, 1, new bool[7],
                   new FilterSelectDisplay(report.IntervalBehavior))
        {
        }

        /// <summary>
        /// From the service's form; the display objects named by the wcf ids are looked up by the
        /// caller.
        /// </summary>
        public ScheduledReportDisplay(WcfScheduledReport wcf, ReportDisplay report, EmployeeDisplay createdBy,
            EmployeeDisplay destEmployee, GroupDisplay destGroup, DeviceDisplay device, GroupDisplay group,
            EmployeeDisplay employee, EmployeeDisplay affectedEmployee, LocationDisplay parent,
            StatusTypeDisplay status, ZoneDisplay zone)
            : this(wcf.Id, report, createdBy, wcf.Description, wcf.AttachmentType, wcf.CultureInfo, wcf.Language,
                   destEmployee, destGroup, wcf.TimeZone, TimeSpan.FromMinutes(wcf.TimeOfDayMinutes),
                   !wcf.CodeIsDate ? ScheduledReportDateTypes.WeekDays
                                   : (wcf.DayCode == -1 ? ScheduledReportDateTypes.LastDayOfMonth : ScheduledReportDateTypes.DayOfMonth),
                   wcf.CodeIsDate && wcf.DayCode != -1 ? wcf.DayCode : 1,
                   WeekDaysFromMask(wcf.CodeIsDate ? 0 : wcf.DayCode),
                   new FilterSelectDisplay(device, group, wcf.PartNumberFilter, wcf.DrawerFilter, employee, affectedEmployee,
                       report == null ? ReportIntervalOptions.Snapshot : report.IntervalBehavior,
                       wcf.TimeRangeMinutes.HasValue ? TimeSpan.FromMinutes(wcf.TimeRangeMinutes.Value) : (TimeSpan?)null,
                       wcf.TimeRangeType.HasValue ? (TimeSpanType)wcf.TimeRangeType.Value : default(TimeSpanType),
                       parent, status, wcf.LogActionFilter.HasValue ? (LogActions)wcf.LogActionFilter.Value : (LogActions?)null,
                       wcf.WorkOrderFilter, zone, null, null))
        {
        }

        private ScheduledReportDisplay(int id, ReportDisplay report, EmployeeDisplay createdBy, string description,
            ReportAttachmentType attachmentType, string cultureInfoName, Languages language, EmployeeDisplay destEmployee,
            GroupDisplay destGroup, string timeZone, TimeSpan timeOfDay, ScheduledReportDateTypes dateType, int dayOfMonth,
            bool[] weekDays, FilterSelectDisplay filters)
        {
            mId = id;
            mReport = report;
            mCreatedBy = createdBy;
            mDescription = description;
            mAttachmentType = attachmentType;
            mCultureInfoName = cultureInfoName;
            mLanguage = language;
            mDestEmployee = destEmployee;
            mDestGroup = destGroup;
            mTimeZone = timeZone;
            mTimeOfDay = timeOfDay;
            mDateType = dateType;
            mDayOfMonth = dayOfMonth;
            mWeekDays = weekDays;
            mFilters = filters;
        }

        #endregion

        #region Conversions

        /// <summary>
        /// Day bits as in DaysOfWeek: bit 2^d for System.DayOfWeek d.
        /// </summary>
        private static bool[] WeekDaysFromMask(int mask)
        {
            return Enumerable.Range(0, 7).Select(d => (mask & (1 << d)) != 0).ToArray();
        }

        private int WeekDaysToMask()
        {
            int mask = 0;
            for (int d = 0; d < 7; d++)
            {
                if (mWeekDays[d])
                    mask |= 1 << d;
            }
            return mask;
        }

        /// <param name="currentEmployeeId">The employee saving the report; a new report is scheduled by them.</param>
        public WcfScheduledReport ToWcf(int currentEmployeeId)
        {
            var wcf = new WcfScheduledReport
            {
                Id = mId,
                ReportId = mReport == null ? 0 : mReport.Id,
                Custom = mReport != null && mReport.Custom,
                SchedulerId = mCreatedBy == null ? currentEmployeeId : mCreatedBy.Id,
                Deactivated = false,
                Description = mDescription,
                AttachmentType = mAttachmentType,
                CultureInfo = mCultureInfoName,
                Language = mLanguage,
                SendToGroup = mDestGroup != null,
                ToId = mDestGroup != null ? mDestGroup.Id : (mDestEmployee != null ? mDestEmployee.Id : 0),
                TimeZone = mTimeZone,
                TimeOfDayMinutes = (int)mTimeOfDay.TotalMinutes,
                CodeIsDate = mDateType != ScheduledReportDateTypes.WeekDays,
                DayCode = mDateType == ScheduledReportDateTypes.WeekDays ? WeekDaysToMask()
                        : (mDateType == ScheduledReportDateTypes.LastDayOfMonth ? -1 : mDayOfMonth)
            };
            mFilters.AddFilterDataToWcf(wcf);
            return wcf;
        }

        /// <summary>
        /// Why the report as set up would never be sent, or null when it can run.
        /// </summary>
        public string CheckForNoExecuteCases()
        {
            if (string.IsNullOrWhiteSpace(mDescription))
                return GUIStrings.ValueCannotBeBlank;
            if (mDestEmployee == null && mDestGroup == null)
                return GUIStrings.DestinationSelect;
            if (mDateType == ScheduledReportDateTypes.WeekDays && !mWeekDays.Any(d => d))
                return String.Format("{0}: {1}", GUIStrings.Days, GUIStrings.ValueCannotBeBlank);
            if (mDateType == ScheduledReportDateTypes.DayOfMonth && (mDayOfMonth < 1 || mDayOfMonth > 31))
                return String.Format("{0}: {1}", GUIStrings.Days, mDayOfMonth);
            return null;
        }

        #endregion

        #region EditableCopy

        /// <summary>
        /// The copy gets its own week days and its own filter copy; the display objects it points to
        /// are shared.
        /// </summary>
        protected override object MakeEditCopy()
        {
            return new ScheduledReportDisplay(mId, mReport, mCreatedBy, mDescription, mAttachmentType, mCultureInfoName,
                mLanguage, mDestEmployee, mDestGroup, mTimeZone, mTimeOfDay, mDateType, mDayOfMonth,
                (bool[])mWeekDays.Clone(), (FilterSelectDisplay)mFilters.GetEditCopy());
        }

        protected override void ShallowCopyFrom(object copy)
        {
            var src = (ScheduledReportDisplay)copy;
            if (this.Id != src.Id)
                throw new Exception(String.Format("Request to copy ScheduledReport with non-matched id fields: {0} to {1}", src.Id, this.Id));
            mReport = src.mReport;
            mDescription = src.mDescription;
            mAttachmentType = src.mAttachmentType;
            mCultureInfoName = src.mCultureInfoName;
            mLanguage = src.mLanguage;
            mDestEmployee = src.mDestEmployee;
            mDestGroup = src.mDestGroup;
            mTimeZone = src.mTimeZone;
            mTimeOfDay = src.mTimeOfDay;
            mDateType = src.mDateType;
            mDayOfMonth = src.mDayOfMonth;
            Array.Copy(src.mWeekDays, mWeekDays, 7);
            mFilters.Update(src.mFilters);
        }

        public override void DoneWithEdits()
        {
            mFilters.DoneWithEdits();
            base.DoneWithEdits();
        }

        public void Update(ScheduledReportDisplay update)
        {
            var editCopy = (ScheduledReportDisplay)this.EditCopy;
            // An edit copy with unsaved user changes is left alone.
            if (editCopy != null && !editCopy.IsChanged)
            {
                editCopy.ShallowCopyFrom(update);
                editCopy.Refresh();
            }
            ShallowCopyFrom(update);
            Refresh();
        }

        #endregion
    }
}
