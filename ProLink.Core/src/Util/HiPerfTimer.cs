/*
 * Times work with a Stopwatch and compares the elapsed milliseconds with the timeout set by the
 * latest Start, which always restarts counting from zero.
 */
using System;
using System.Diagnostics;

namespace ProLink.Core.Util
{
    /// <summary>
    /// Stopwatch-based timer: Start(milliseconds) arms a timeout that IsExpired reports.
    /// </summary>
    public class HiPerfTimer : IDisposable
    {
        private readonly Stopwatch _Stopwatch = new Stopwatch();
        private long _Timeout;

        public void Start()
        {
            // A zero timeout makes IsExpired true at once, so this overload only measures.
            Start(0);
        }

        public void Start(long milliseconds)
        {
            _Timeout = milliseconds;
            _Stopwatch.Restart();
        }

        public void Stop()
        {
            _Stopwatch.Stop();
        }

        public bool IsExpired
        {
            // After Stop, the elapsed time is frozen, so this result no longer changes until the
            // next Start.
            get { return _Stopwatch.ElapsedMilliseconds >= _Timeout; }
        }

        /// <summary>
        /// Seconds since Start.
        /// </summary>
        public double Duration
        {
            get { return _Stopwatch.Elapsed.TotalSeconds; }
        }

        public void Dispose()
        {
            // The timer can be started again after Dispose, because Restart also works on a
            // stopped Stopwatch.
            _Stopwatch.Stop();
        }
    }
}
