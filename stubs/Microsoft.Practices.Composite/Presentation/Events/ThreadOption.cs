// Stand-in for the Composite Application Library, written for this project: only what ProLink's code calls.
namespace Microsoft.Practices.Composite.Presentation.Events
{
    /// <summary>Where a subscriber's handler runs when the event is published.</summary>
    public enum ThreadOption
    {
        /// <summary>On the publishing thread, before Publish returns.</summary>
        PublisherThread,
        /// <summary>Queued to the UI thread; called directly when there is no UI thread (tests).</summary>
        UIThread,
        /// <summary>On a thread-pool thread.</summary>
        BackgroundThread
    }
}
