/*
 * Declares the login-attempt callback and the sources a login can come from.
 */
namespace ATCGUI.BusinessClasses.Login
{
  public delegate void LoginAttemptDelegate(LoginAttemptData login);

  public enum LoginMonitorSources
  {
    RfIdeasBadgeReader,
    Keyboard,
  }
}
