using System;

namespace AtcDataContracts
{
    /// <summary>
    /// How a report's time window is measured: a fixed length (minutes), or back to the previous
    /// scheduled run. Stored as an int (WcfScheduledReport.TimeRangeType, the admin's combo index).
    /// </summary>
    public enum TimeSpanType
    {
        FixedTime = 0,
        TimeSinceLastReport = 1
    }

    /// <summary>
    /// Day bits of a scheduled report's DayCode: 2 raised to System.DayOfWeek (Sunday = 1).
    /// </summary>
    [Flags]
    public enum DaysOfWeek
    {
        Sunday = 1,
        Monday = 2,
        Tuesday = 4,
        Wednesday = 8,
        Thursday = 16,
        Friday = 32,
        Saturday = 64
    }
}
