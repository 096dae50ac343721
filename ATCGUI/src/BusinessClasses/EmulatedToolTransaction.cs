/*
 * Composite presentation event that hands a BoxToolDisplay from each Publish call to every
 * subscriber.
 */
using Microsoft.Practices.Composite.Presentation.Events;
using AlriTra.Common;

namespace ATCGUI.BusinessClasses
{
    public class EmulatedToolTransaction : CompositePresentationEvent<BoxToolDisplay>
    {

      public EmulatedToolTransaction() : base()
      {
      }
      
    }
}
