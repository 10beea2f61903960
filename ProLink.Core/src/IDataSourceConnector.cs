using System.ComponentModel;


namespace ProLink.Core
{
    /// <summary>
    /// Defines an interface for all Data Source Connectors.
    /// 
    /// A Data Source Connector is a special class that provides connnectivity functionality
    /// for a particular device/data source. The connector primarily provides two methods
    /// Initialize and Connect.
    /// 
    /// The clients always call the initialize method, passing the name-value configuration
    /// properties for communicating with your data source. If communication can be established
    /// then success is returned otherwise an Error or Warning status is returned with required diagnostic information.
    /// 
    /// The clients now call the "Connect" method on the initialized connector. This essentially 
    /// performs any device/datasource specific hand shakes. 
    /// 
    /// The final devious is that of the data source on which all read/writes are performed
    /// to and from the device.
    /// </summary>
    public interface IDataSourceConnector 
    {
        /// <summary>
        /// Polled while a connection is underway; IsConnected and DiagnosticInfo are only
        /// meaningful once this turns false.
        /// </summary>
        bool IsInProgress();
        bool IsConnected { get; }
        /// <summary>
        /// Set once Stop has been requested; an attempt that ends this way is cancelled rather than
        /// failed.
        /// </summary>
        bool CancelOperation { get; }
        /// <summary>
        /// Read together with VendorCodeNotSupported, which holds a value only when this is false.
        /// </summary>
        bool IsDeviceSupported { get; }
        int VendorCodeNotSupported { get; }
        void Stop();
        /// <summary>
        /// The worker that runs Connect, so the UI thread stays free during hand shakes.
        /// </summary>
        BackgroundWorker ConnectionBackgroundWorker { get; set; }
        /// <summary>
        /// Shown to the user as the remaining wait time, like TimeRemaining in
        /// DeviceConnectionEventArgs.
        /// </summary>
        int GetTimeRemaining();
        int deviceCount { get; set; }
        int MaxTime { get; }
        string ConnectedDeviceString { get; }

        /// <summary>
        /// Only readable here; they are supplied through Initialize.
        /// </summary>
        NamedProperties ConnectionProperties
        {
            get;
        }

        /// <summary>
        /// Valid only after Connect returns success; all reads and writes go through it.
        /// </summary>
        IDataSource DataSource
        {
            get;
        }

        DiagnosticInfo DiagnosticInfo
        {
            get;
        }

        /// <summary>
        ///  Returns the identity details of ndda device.
        /// </summary>
        DeviceIdentity Identity
        {
            get;
        }

        /// <summary>
        /// Contains the SessionID of the logged-in user
        /// </summary>
        object SessionID { get; set; }

        /// <summary>
        /// Initializes this connector with the specified connection properties. In this step
        /// the connector will do an validation of the parameters to insure they
        /// are acceptable. If errors exist, an error status will be returned with
        /// an appropriate error message. 
        /// </summary>
        /// <param name="connectionProperties"></param>
        /// <returns></returns>
        StatusCode Initialize(NamedProperties connectionProperties);

        /// <summary>
        /// Executes a connection on this connector using the already initialized connection
        /// properties. Any hand shakes will take place here and final connection status returned. Status
        /// for individual devices can be obtained via the {@link #DataSource} property.
        /// 
        /// This method should only be called after "initialize" has been successfully called
        /// on this connector.
        /// </summary>
        /// <returns></returns>
        StatusCode Connect();
      
        /// <summary>
        /// Applied by passing this connector to IDeviceSetup.SetupDevice, so it assumes the
        /// connector is already initialized and connected.
        /// </summary>
        IDeviceSetup DeviceSetup { get; set; }

        /// <summary>
        /// Compare the result with the LoginStatusList names, or with NOTSTARTED and NOTPERFORMED
        /// in Constants.
        /// </summary>
        string GetLogInStatus();
        DiagnosticInfoCollection GetErrors();
        
    }
}
