namespace ProLink.Core.Util
{
    using System;
    using System.Diagnostics;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Brings an already running helper program (ProcessViz) to the front, by its process id.
    /// </summary>
    public static class ForegroundSettings
    {
        private const int SW_RESTORE = 9;

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        /// <summary>Whether a process with that id is running.</summary>
        public static bool ProcessExists(int processId)
        {
            try
            {
                return !Process.GetProcessById(processId).HasExited;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        /// <summary>Restores and activates the main window of the process with that id and name.</summary>
        public static void BringApplicationFront(string processName, int processId)
        {
            if (!OperatingSystem.IsWindows() || !ProcessExists(processId))
                return;
            Process process = Process.GetProcessById(processId);
            if (!string.Equals(process.ProcessName, processName, StringComparison.OrdinalIgnoreCase))
                return;
            IntPtr handle = process.MainWindowHandle;
            if (handle == IntPtr.Zero)
                return;
            ShowWindow(handle, SW_RESTORE);
            SetForegroundWindow(handle);
        }
    }
}
