/*
 * Carries device poll progress to event handlers: a progress number, a status message, the device
 * being polled, the list of device identifiers and a stop flag.
 */
using System;

namespace ProLink.Core.Client.Connection
{    
    public class DevicePollEventArgs : EventArgs
    {
        public DevicePollEventArgs()
        {
            this.IsPollStoped = false;
        }

        public string CurrentPollDevice { get; set; }

        /// <summary>
        /// Unlike the parameterless constructor, this and the other constructors do not assign
        /// IsPollStoped; it still starts false, the bool default.
        /// </summary>
        public DevicePollEventArgs(string status)
        {
            Status = status;
        }

        public bool IsPollStoped { get; set; }

        public DevicePollEventArgs(int progress, string status)
        {
            Progress = progress;
            Status = status;
        }

        public DevicePollEventArgs(int progress)
        {
            Progress = progress;
        }

        public int Progress { get; set; }
        public string Status { get; set; }
        public bool IsInProgress { get; set; }
        public int? TimeRemaining { get; set; }
        public DeviceIdentifierList DeviceList { get; set; }
    }
}
