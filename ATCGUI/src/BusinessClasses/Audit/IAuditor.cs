/*
 * Contract for an auditor that starts, cancels and reports progress through Updated.
 */
using System;

namespace ATCGUI.BusinessClasses.Audit
{
  public interface IAuditor : IDisposable
  {
    void Start();
    void Cancel();
    event AuditMessageDelegate Updated;
  }
}
