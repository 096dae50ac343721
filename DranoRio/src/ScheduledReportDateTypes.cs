/*
 * Lists three date rules for scheduled reports; conversions for display go through
 * ScheduledReportDateTypesLocalizedEnumConverter.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Resources;

namespace DranoRio
{
    [TypeConverter(typeof(ScheduledReportDateTypesLocalizedEnumConverter))]
    public enum ScheduledReportDateTypes
    {
        WeekDays,
        DayOfMonth,
        LastDayOfMonth
    }

}
