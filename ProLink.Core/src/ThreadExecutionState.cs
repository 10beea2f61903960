namespace ProLink.Core
{
    using System;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    using Microsoft.Win32;

    /// <summary>
    /// Keeps the computer from sleeping while device operations are running
    /// </summary>
    /// <seealso cref="https://msdn.microsoft.com/en-us/library/windows/desktop/aa373223.aspx"/>
    public class ThreadExecutionState
    {
        /// <summary>
        /// this is for getting thread execution state for the ProLink application
        /// </summary>
        private static int ThreadExecutionStateCount;

        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern EXECUTION_STATE SetThreadExecutionState(EXECUTION_STATE esFlags);

        [Flags]
        public enum EXECUTION_STATE : uint
        {
            ES_AWAYMODE_REQUIRED = 0x00000040,
            ES_CONTINUOUS = 0x80000000,
            ES_DISPLAY_REQUIRED = 0x00000002,
            ES_SYSTEM_REQUIRED = 0x00000001
        }

        /// <summary>
        /// The event handler is defined here only to handle the ES_AWAYMODE_REQUIRED execution state.  The other execution
        /// state flags in the EXECUTION_STATE enum do not need to be reset because they don't hurt the power mode or sleep
        /// mode that is set by a computer's power management settings (i.e., Control Panel > Power Options, left pane click Sleep).
        /// Only the ES_AWAYMODE_REQUIRED flag causes complex serious behavior. Fortunately for this, the throughput of the event is extremely low.
        /// </summary>
        private static void SystemEvents_PowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            if (ThreadExecutionStateCount > 0)
            {
                // The system-required flag is reasserted on power-mode changes while any request
                // is still open.
                SetThreadExecutionState(EXECUTION_STATE.ES_SYSTEM_REQUIRED);
            }
        }

        public static void ThreadExecutionStart()
        {
            // A new subscription is added on every Start but removed only once at zero, so extra
            // handlers can stay attached.
            SystemEvents.PowerModeChanged += SystemEvents_PowerModeChanged;
            ThreadExecutionStateCount++;
            if (ThreadExecutionStateCount > 0)
            {
                SetThreadExecutionState(EXECUTION_STATE.ES_CONTINUOUS                     // This enum setting causes Window's sleep timer to restart while keeping the display setting flag set in previous call.
                                        | EXECUTION_STATE.ES_SYSTEM_REQUIRED);            // Continues to keep the computer from sleeping while keeping the display setting flag set in previous call.
            }
        }

        public static void ThreadExecutionStop()
        {
            ThreadExecutionStateCount--;
            // Each Start must be paired with one Stop; an extra Stop drops the count below zero
            // and the flags are never cleared.
            if (ThreadExecutionStateCount == 0)
            {
                SystemEvents.PowerModeChanged -= SystemEvents_PowerModeChanged;
                // ES_CONTINUOUS on its own clears the earlier continuous request and allows sleep
                // again.
                SetThreadExecutionState(EXECUTION_STATE.ES_CONTINUOUS);
            }
        }
    }
}
