/*
 * Runs UI work on the WPF application's dispatcher, either blocking until it finishes or returning
 * an awaitable task. The dispatcher is captured once, when the class is first used, so
 * Application.Current must already exist by then. Both methods skip the work when the dispatcher
 * thread is aborted or an abort has been requested. Both run the delegate inline when the caller
 * is already on that thread.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using NLog;

namespace ProLink.Controls
{
    /// <summary>
    /// Runs UI updates on the application dispatcher
    /// </summary>
    public static class ExecuteOnDispatcher
    {
        #region Members
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        private static readonly Dispatcher currentDispatcher = Application.Current.Dispatcher;
        #endregion

        public delegate void UpdateUIDelegate();

        #region Methods
        /// <summary>
        /// Executes the method on the dispatcher thread and waits for it
        /// </summary>
        /// <param name="UpdateUIMethod">Method to execute</param>
        public static void Execute(UpdateUIDelegate UpdateUIMethod)
        {
            try
            {
                if (currentDispatcher.Thread.ThreadState != System.Threading.ThreadState.Aborted && currentDispatcher.Thread.ThreadState != System.Threading.ThreadState.AbortRequested)
                {
                    if (currentDispatcher.CheckAccess())
                    {
                        UpdateUIMethod();
                    }
                    else
                    {
                        // Blocks the calling thread until the delegate has run. Any exception,
                        // including one thrown by the delegate, is logged and swallowed.
                        currentDispatcher.Invoke(UpdateUIMethod);
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// Executes the method on the dispatcher thread asynchronously
        /// </summary>
        /// <param name="UpdateUIMethod">Method to execute</param>
        public static async Task ExecuteAsync(UpdateUIDelegate UpdateUIMethod)
        {
            if (currentDispatcher.Thread.ThreadState != System.Threading.ThreadState.Aborted && currentDispatcher.Thread.ThreadState != System.Threading.ThreadState.AbortRequested)
            {
                if (currentDispatcher.CheckAccess())
                {
                    UpdateUIMethod();
                }
                else
                {
                    // Queues the delegate at normal priority, and the await finishes once the
                    // delegate has run. Unlike Execute, this method catches nothing.
                    await currentDispatcher.BeginInvoke(UpdateUIMethod);
                }
            }
        }
        #endregion
    }
}
