/*
 * Composite presentation event whose published payload is one integer, handed to its subscribers.
 */
using Microsoft.Practices.Composite.Presentation.Events;
using AlriTra.Common;

namespace ATCGUI.BusinessClasses
{
  public class HWDiagnosticsRequest : CompositePresentationEvent<int>
  {
    public HWDiagnosticsRequest() : base()
    {
    }
  }
  
}
