/*
 * Composite presentation event that delivers an IDiagnosticsUpdate payload from publishers to each
 * subscribed handler.
 */
using Microsoft.Practices.Composite.Presentation.Events;
using AlriTra.Common;

namespace ATCGUI.BusinessClasses
{
  public class HWDiagnosticsResult : CompositePresentationEvent<IDiagnosticsUpdate>
  {
    public HWDiagnosticsResult() : base()
    {
    }
  }
  
}
