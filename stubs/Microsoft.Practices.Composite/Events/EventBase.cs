// Stand-in for the Composite Application Library, written for this project: only what ProLink's code calls.
using System.Threading;

namespace Microsoft.Practices.Composite.Events
{
    /// <summary>
    /// Base of every event that <see cref="IEventAggregator.GetEvent{TEventType}"/> hands out.
    /// </summary>
    public abstract class EventBase
    {
        /// <summary>
        /// The UI context of the aggregator that created this event (captured when the aggregator was made),
        /// used for ThreadOption.UIThread subscriptions made on a thread that has no UI context of its own.
        /// </summary>
        internal SynchronizationContext AggregatorUIContext { get; set; }

        /// <summary>
        /// Returns <paramref name="context"/> when it belongs to a UI thread (WPF's dispatcher context, or
        /// Windows Forms'), else null. Checked by type name so that no WPF assembly is loaded: in tests
        /// without WPF, or under a test runner's own context, UIThread handlers are then called directly.
        /// </summary>
        internal static SynchronizationContext AsUIContext(SynchronizationContext context)
        {
            if (context == null) return null;
            string name = context.GetType().FullName;
            return name == "System.Windows.Threading.DispatcherSynchronizationContext"
                || name == "System.Windows.Forms.WindowsFormsSynchronizationContext" ? context : null;
        }
    }
}
