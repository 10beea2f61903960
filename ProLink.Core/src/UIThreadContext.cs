using System.Threading;

namespace ProLink.Core
{
    /// <summary>
    /// The UI thread's context, set by the start, for view models that post property changes.
    /// </summary>
    public static class UIThreadContext
    {
        public static SynchronizationContext UIContext { get; set; }
    }
}
