/*
 * Prism events carrying log entries, singly or as a list, plus a payload-less long-poll timeout
 * event.
 */
using System.Collections.Generic;

using Microsoft.Practices.Composite.Presentation.Events;

namespace ATCGUI.BusinessClasses
{
    public class ReportLogEvent : CompositePresentationEvent<EventLog>
    {
    }

    public class ReportLogEventList : CompositePresentationEvent<List<EventLog>>
    {
    }

    public class MediatorLongPollTimeout : CompositePresentationEvent<object>
    {
    }
}
