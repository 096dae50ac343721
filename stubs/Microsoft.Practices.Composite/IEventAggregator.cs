// Stand-in for the composite application library's event aggregator interface (Microsoft.Practices.Composite.Events):
// written from what the admin (001) and the kiosk (006) call, not the vendor's library.
namespace Microsoft.Practices.Composite.Events
{
    using Microsoft.Practices.Composite.Presentation.Events;

    /// <summary>
    /// Hands out one event object per event type; publishers and subscribers meet on it.
    /// </summary>
    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }
}
