using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using Xunit;

namespace ProLink.Tests.Connection
{
    /// <summary>
    /// The test thread as the screens' UI thread: the connection views start their connects on it, so the connect
    /// worker posts its progress and its completion here. Progress is run as it comes; the completion is handed to the
    /// test, run only when asked, since the views answer it with their message box (WPF, which the tests lack).
    /// </summary>
    internal sealed class UIThread : SynchronizationContext, IDisposable
    {
        private readonly BlockingCollection<(SendOrPostCallback Callback, object State)> _Posted = new BlockingCollection<(SendOrPostCallback, object)>();
        private readonly SynchronizationContext _Previous = Current;

        public UIThread()
        {
            SetSynchronizationContext(this);
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            _Posted.Add((d, state));
        }

        /// <summary>
        /// Runs what the connect worker posts until it posts its completion, and returns that.
        /// </summary>
        public RunWorkerCompletedEventArgs RunUntilCompleted(bool run = false)
        {
            var timer = Stopwatch.StartNew();
            while (_Posted.TryTake(out var posted, TimeSpan.FromSeconds(60) - timer.Elapsed))
            {
                if (posted.State is RunWorkerCompletedEventArgs completed)
                {
                    if (run)
                    {
                        posted.Callback(posted.State);
                    }
                    return completed;
                }
                posted.Callback(posted.State);
            }
            throw new TimeoutException("The connect did not complete");
        }

        public void Dispose()
        {
            SetSynchronizationContext(_Previous);
        }
    }
}
