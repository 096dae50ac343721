/*
 * Holds minimum and maximum limits for the auto-logout, inactivity and drawer-open timeouts.
 */
namespace AlriTra.Common
{
    public static class TimeoutConsts
    {
        public static readonly double MinAutoLogoutTimeout = 0.25;
        public static readonly double MaxAutoLogoutTimeout = 35791;

        public static readonly int MinInactivityTimeoutSeconds = 15;
        /// <summary>
        /// int.MaxValue is 2147483647, so these two ranges have no practical upper limit.
        /// </summary>
        public static readonly int MaxInactivityTimeoutSeconds = int.MaxValue;

        public static readonly int MinDrawerOpenTimeoutSeconds = 15;
        public static readonly int MaxDrawerOpenTimeoutSeconds = int.MaxValue;
    }
}
