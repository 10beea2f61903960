// Stand-in for the Composite Application Library, written for this project: only what ProLink's code calls.
namespace Microsoft.Practices.Composite.Events
{
    /// <summary>
    /// Hands out one shared instance of each event type, so publishers and subscribers meet without
    /// knowing each other.
    /// </summary>
    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }
}
