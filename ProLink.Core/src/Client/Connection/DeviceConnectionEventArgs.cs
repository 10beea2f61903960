/*
 * Carries the state of a device connection attempt to event handlers: progress, a status message,
 * the device and its identity, plus flags for whether the attempt is running, connected, cancelled
 * or on an unsupported device. Each constructor fills a different mix of progress, status and
 * device and sets IsConnectionCancelled to false. The other properties keep their defaults until a
 * sender sets them.
 */
using System;

namespace ProLink.Core.Client.Connection
{
    public class DeviceConnectionEventArgs : EventArgs
    {
        public DeviceConnectionEventArgs()
        {
            IsConnectionCancelled = false;
        }
        public DeviceConnectionEventArgs(string status)
        {
            Status = status;
            IsConnectionCancelled = false;
        }

        public DeviceConnectionEventArgs(IDevice device)
        {
            this.Device = device;
            this.IsConnectionCancelled = false;
        }

        public DeviceConnectionEventArgs(string status, IDevice device)
        {
            Status = status;
            this.Device = device;
            IsConnectionCancelled = false;
        }

        public DeviceConnectionEventArgs(int progress, string status)
        {
            Progress = progress;
            Status = status;
            IsConnectionCancelled = false;
        }

        public DeviceConnectionEventArgs(int progress, IDevice device)
        {
            Progress = progress;
            this.Device = device;
            this.IsConnectionCancelled = false;
        }

        public DeviceConnectionEventArgs(int progress, string status, IDevice device)
        {
            Progress = progress;
            Status = status;
            this.Device = device;
            this.IsConnectionCancelled = false;
        }

        public int Progress { get; set; }
        public string Status { get; set; }
        public IDevice Device { get; set; }
        public bool IsInProgress { get; set; }
        /// <summary>
        /// Nullable, so "no estimate" (null) can be told apart from zero time remaining.
        /// </summary>
        public int? TimeRemaining { get; set; }
        public bool IsDeviceConnected { get; set; }
        public bool IsConnectionCancelled { get; set; }

        /// <summary>
        /// Starts true, so a device counts as supported unless a sender sets it false; none of the
        /// constructors change it.
        /// </summary>
        private bool _IsDeviceSupported = true;
        public bool IsDeviceSupported
        {
            get
            {
                return _IsDeviceSupported;
            }
            set
            {
                _IsDeviceSupported = value;
            }
        }
        /// <summary>
        /// Zero unless set; none of the constructors assign it.
        /// </summary>
        private int _VendorCodeNotSupported;
        public int VendorCodeNotSupported
        {
            get{
                return _VendorCodeNotSupported;
            }
            set{
                _VendorCodeNotSupported = value;
            }
        }

        public DeviceIdentity Identity { get; set; }        
    }
}
