/*
 * Composite presentation event carrying an integer payload, adding no behaviour to its base class.
 */
using Microsoft.Practices.Composite.Presentation.Events;

namespace ATCGUI.BusinessClasses
{
  public class IssuedToolDisplayRefresh : CompositePresentationEvent<int>
  {
    public IssuedToolDisplayRefresh() : base()
    {
    }
  }
}
