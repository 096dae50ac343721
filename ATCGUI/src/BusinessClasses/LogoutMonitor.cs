/*
 * Runs one shared countdown that raises MakeAutoLogOffEvent after a period without activity.
 * Callers start, reset and stop it through static methods. Stops are recorded by name in stopList,
 * and the timer can only start while that list is empty. Every access to the timer reference is
 * made under mTimerLock, and an elapsed timer is discarded, so each countdown raises the event at
 * most once.
 */
using System.Collections.Generic;
using System.Timers;
using AlriTra.Common;

namespace ATCGUI.BusinessClasses
{
    class LogoutMonitor
    {
        public static int InactivityTimeout { get; set; }
        public static int DrawerOpenTimeout { get; set; }
        public static bool AutoLogOffEnabled { get; set; }
        public delegate void MakeAutoLogOff();
        public static event MakeAutoLogOff MakeAutoLogOffEvent;
        public static bool UseDrawerOpenTimer { get; set; }
        private static Timer mTimer;
        private static readonly object mTimerLock = new object();


        public static void StartAutoLogoffTimer(string name)
        {
            // Example: after StopAutoLogoffTimer("A") and StopAutoLogoffTimer("B"),
            // StartAutoLogoffTimer("A") removes only "A", so the timer stays off until "B" is
            // started too.
            stopList.RemoveAll(n => n == name);
            lock (mTimerLock)
            if (AutoLogOffEnabled && stopList.Count == 0 && InactivityTimeout != 0)
            {
                if (mTimer == null)
                {
                    // Timeouts are held in seconds; a value of 300 gives a 300000 ms interval.
                    mTimer = new Timer
                    {
                        Interval = InactivityTimeout * 1000
                    };
                    mTimer.Elapsed += TimerElapsed;
                    Log.Write("GUI: LogoutMonitor starting timer for {0} milliseconds", mTimer.Interval);
                    mTimer.Enabled = true;
                }
                else if (!mTimer.Enabled)
                {
                    mTimer.Enabled = true;
                }
            }
        }

        public static void Close()
        {
            lock (mTimerLock)
            if (mTimer != null)
            {
                mTimer.Stop();
                mTimer.Elapsed -= TimerElapsed;
                mTimer.Dispose();
                mTimer = null;
                Log.Write(Log.Type.Debug, "Debug - LogoutMonitor closed");
            }
        }

        private static void TimerElapsed(object sender, System.EventArgs e)
        {
            lock (mTimerLock)
            {
                // Ticks from a timer that has since been replaced or dropped are ignored; the
                // event itself is raised outside the lock.
                if (mTimer == null || !ReferenceEquals(sender, mTimer))
                {
                    return;
                }
                mTimer.Stop();
                mTimer = null;
            }

            var handler = MakeAutoLogOffEvent;
            if (handler != null && AutoLogOffEnabled)
            {
                Log.Write("GUI: LogoutMonitor timer elapsed!");
                handler();
            }
        }

        public static void ResetAutoLogoffTimer()
        {
            lock (mTimerLock)
            if (AutoLogOffEnabled && mTimer != null)
            {
                mTimer.Enabled = false;
                // Toggling Enabled restarts the countdown from zero, using the drawer timeout
                // while UseDrawerOpenTimer is set. A zero interval leaves the timer disabled but
                // still assigned.
                var interval = (UseDrawerOpenTimer ? DrawerOpenTimeout : InactivityTimeout) * 1000;
                if (interval != 0)
                {
                    mTimer.Interval = interval;
                    mTimer.Enabled = true;
                }
            }
        }

        public static void StopAutoLogoffTimer(string name)
        {
            if (!stopList.Contains(name)) { stopList.Add(name); }
            lock (mTimerLock)
            if (AutoLogOffEnabled && mTimer != null)
            {
                Log.Write("Stopping auto-logout timer");
                mTimer.Stop();
                // The timer is dropped without disposal, and any late tick from it returns in
                // TimerElapsed without raising the event.
                mTimer = null;
            }
        }
        private static List<string> stopList = new List<string>();
    }
}
