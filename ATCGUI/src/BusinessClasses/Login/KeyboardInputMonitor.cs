using System;
using System.Text;
using System.Windows;
using System.Windows.Input;

namespace ATCGUI.BusinessClasses.Login
{
    /// <summary>
    /// Badge readers attached as keyboards type the badge and Enter. While capture is on, the
    /// characters typed into any kiosk window are collected; Enter ends one badge. A pause longer
    /// than a reader's typing (MaxKeyGapMs) starts a new badge, so a person's typing is not mixed in.
    /// </summary>
    public class KeyboardInputMonitor
    {
        private const int MaxKeyGapMs = 100;

        private readonly StringBuilder mBuffer = new StringBuilder();
        private DateTime mLastKey = DateTime.MinValue;

        public event LoginAttemptDelegate LoginAttempt;

        /// <summary>
        /// Whether keystrokes are read as badges (off while a window takes typed text).
        /// </summary>
        public bool CaptureActive { get; set; }

        public KeyboardInputMonitor()
        {
            CaptureActive = true;
            EventManager.RegisterClassHandler(typeof(Window), UIElement.PreviewTextInputEvent, new TextCompositionEventHandler((s, e) => OnText(e.Text, DateTime.UtcNow)), true);
            EventManager.RegisterClassHandler(typeof(Window), UIElement.PreviewKeyDownEvent, new KeyEventHandler((s, e) => { if (e.Key == Key.Enter || e.Key == Key.Return) { OnEnter(DateTime.UtcNow); } }), true);
        }

        /// <summary>
        /// One typed piece of text (a character of the badge).
        /// </summary>
        public void OnText(string text, DateTime time)
        {
            if (!CaptureActive || string.IsNullOrEmpty(text) || text == "\r" || text == "\n")
            {
                return;
            }
            if ((time - mLastKey).TotalMilliseconds > MaxKeyGapMs)
            {
                mBuffer.Clear();
            }
            mLastKey = time;
            mBuffer.Append(text);
        }

        /// <summary>
        /// Enter ends the badge: a badge typed at reader speed up to the Enter is reported as a
        /// keyboard login attempt.
        /// </summary>
        public void OnEnter(DateTime time)
        {
            string badge = mBuffer.ToString().Trim();
            mBuffer.Clear();
            if (!CaptureActive || badge.Length == 0 || (time - mLastKey).TotalMilliseconds > MaxKeyGapMs)
            {
                return;
            }
            LoginAttemptDelegate handler = LoginAttempt;
            if (handler != null)
            {
                handler(new LoginAttemptData { Source = LoginMonitorSources.Keyboard, Badge = badge });
            }
        }
    }
}
