using System;
using System.Threading;

namespace Common
{
    /// <summary>
    /// Raises DateChanged once the local date differs from the date last seen (midnight passed or
    /// the system clock was moved). The date is checked once a minute.
    /// </summary>
    public class DateChangeMonitor : IDisposable
    {
        private static readonly TimeSpan CheckInterval = TimeSpan.FromMinutes(1);

        private readonly Timer mTimer;
        private DateTime mLastDate;

        public event EventHandler DateChanged;

        public DateChangeMonitor()
        {
            mLastDate = DateTime.Now.Date;
            mTimer = new Timer(OnTimer, null, CheckInterval, CheckInterval);
        }

        private void OnTimer(object state)
        {
            var today = DateTime.Now.Date;
            if (today == mLastDate)
            {
                return;
            }
            mLastDate = today;
            DateChanged?.Invoke(this, EventArgs.Empty);
        }

        public void Dispose()
        {
            mTimer.Dispose();
        }
    }
}
