// Stand-in for the composite application library's ThreadOption: written from its callers (001, 006).
namespace Microsoft.Practices.Composite.Presentation.Events
{
    /// <summary>
    /// Where a subscriber is called: on the publishing thread, on the thread that owns the UI
    /// (through the SynchronizationContext seen at subscribe time), or on a thread-pool thread.
    /// </summary>
    public enum ThreadOption
    {
        PublisherThread,
        UIThread,
        BackgroundThread
    }
}
