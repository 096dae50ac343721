/*
 * Declares the state-and-text pair that auditors pass to their Updated handlers.
 */
namespace ATCGUI.BusinessClasses.Audit
{
  public delegate void AuditMessageDelegate(AuditMessage msg);

  public enum AuditMessageState
  {
    Active,
    Complete,
    Cancelled,
  }

  public class AuditMessage
  {
    public AuditMessageState State;
    public string UserMessage;
  }
}
