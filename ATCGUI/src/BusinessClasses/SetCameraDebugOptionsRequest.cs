/*
 * Composite presentation event whose payload is a single Boolean, passed to each subscriber on
 * publish.
 */
using Microsoft.Practices.Composite.Presentation.Events;
using System;

namespace ATCGUI.BusinessClasses
{
    public class SetCameraDebugOptionsRequest : CompositePresentationEvent<Boolean>
    {
      public SetCameraDebugOptionsRequest() : base()
      {
      }
    }
}
