using System;
using System.Linq;
using Common.Resources;

namespace ATCGUI.BusinessClasses.Audit
{
    /// <summary>
    /// Audit of an emulated box (tool crib): there is no detection hardware, so the inventory is
    /// what the database holds and the audit completes at once, reporting the tools issued.
    /// </summary>
    public class AuditEmulator : IAuditor, IDisposable
    {
        private readonly MediatorGUI mMediator;

        public event AuditMessageDelegate Updated;

        public AuditEmulator(MediatorGUI mediator)
        {
            mMediator = mediator;
        }

        public void Start()
        {
            int issued = mMediator.ToolDisplayList == null ? 0 : mMediator.ToolDisplayList.Count(t => t.EmployeeId != -1);
            Raise(new AuditMessage { State = AuditMessageState.Complete, UserMessage = string.Format("{0} {1}", GUIStrings.Issued, issued) });
        }

        public void Cancel()
        {
            Raise(new AuditMessage { State = AuditMessageState.Cancelled, UserMessage = string.Empty });
        }

        private void Raise(AuditMessage message)
        {
            AuditMessageDelegate handler = Updated;
            if (handler != null)
            {
                handler(message);
            }
        }

        public void Dispose()
        {
        }
    }
}
