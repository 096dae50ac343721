namespace ATCGUI.BusinessClasses.Login
{
    /// <summary>
    /// One badge read: where it came from and the badge text as read.
    /// </summary>
    public class LoginAttemptData
    {
        public LoginMonitorSources Source;
        public string Badge;
    }
}
