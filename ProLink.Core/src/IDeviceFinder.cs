namespace ProLink.Core
{
    /// <summary>
    /// Defines a contract for a Device finder. A Device is as object in the system that can be connected to and
    /// communicated with.
    /// 
    /// This interface defines a device finder. A device finder is the object respoinsble
    /// for finding devices on a network/bus on which devices can be connected to.
    /// 
    /// Given the infinite possiblities of how devices may be attached to particular networks,
    /// it is necessary that the find method be synchronous (i.e block).
    /// 
    /// The timeout property is used to control of long the find method should execute for. This
    /// timeout is calcuated by the Finder based on the network/bus/device perameters.
    /// </summary>
    public interface IDeviceFinder
    {
        /// <summary>
        /// Must come before Find, which uses these properties to decide how to search.
        /// </summary>
        void Initialize(NamedProperties connectionProperties);
        /// <summary>
        /// Blocks until the search ends or Stop is called, so call it off the UI thread.
        /// </summary>
        void Find();
        /// <summary>
        /// Called from another thread to end a Find that is still running.
        /// </summary>
        void Stop();

        bool IsInProgress();

        NamedProperties ConnectionProperties { get; }
        int GetTimeRemaining();

       /// <summary>
       /// Fills CurrentPollDevice in DevicePollEventArgs for progress display.
       /// </summary>
       string GetCurrentPollDevice();
        /// <summary>
        /// Devices found so far; it can be read while the search is still running.
        /// </summary>
        DeviceIdentifierList GetDeviceList();
        DiagnosticInfoCollection GetErrors();
        
        
    }

}
