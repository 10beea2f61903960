using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using ProLink.Core;
using ProLink.Core.Util;
using System.Threading;
using ProLink.Core.Client.Connection;

namespace ProLink.DA.Modbus
{
    /// <summary>
    /// To handle the device connection and status of the device
    /// </summary>
    public class ModbusDataSourceConnector : DataSourceConnectorBase, IDataSourceConnector
    {
        #region Private Member

        /// <summary>
        /// Instance of Logger class to be used for logging
        /// </summary>
        private static readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

        private String _LoginStatus;
        #endregion

        #region Public Members
        /// <summary>
        /// Get and Set the Login Status
        /// </summary>
        public string LoginStatus
        {
            get
            {
                return _LoginStatus;
            }
            set
            {
                _LoginStatus = value;
            }
        }
        #endregion

        #region Public Method
        /// <summary>
        /// Initialize the parameters
        /// </summary>
        /// <param name="connectionProperties">The connection properties</param>
        /// <returns>Status code after success or failure</returns>
        public StatusCode Initialize(NamedProperties connectionProperties)
        {
            // Throws when the properties are null or empty, before any state is changed.
            Guard.CollectionNotNullOrEmpty(connectionProperties, "connectionPropertiesss");

            _IsInProgress = true;
            // Initial time-remaining estimate in milliseconds, shown while the connection is set
            // up.
            _TimeRemaining = 10000;

            // set properties to their initial values
            IsDeviceSupported = true;
            ConnectionProperties = connectionProperties;

            return StatusCode.Good;
        }

        /// <summary>
        /// Callled to execute a connect data operation.
        /// </summary>
        /// <returns>Status code after success or failure</returns>
        public StatusCode Connect()
        {
            // Resets the connected flag first, so a failed attempt never leaves an earlier success
            // showing.
            IsConnected = false;
            _IsInProgress = true;
            _TimeRemaining = 10;

            ConnectDevice();

            return StatusCode.Good;
        }

        public void ConnectDevice()
        {
            try
            {
                if (ConnectionProperties.ContainsKey("ADDRESS"))
                {
                    // The device finder builds its address list from ADDRESS_SET, not ADDRESS, so
                    // the chosen address has to be copied across.
                    ConnectionProperties["ADDRESS_SET"] = ConnectionProperties["ADDRESS"];
                }

                if (!ConnectionProperties.ContainsKey("MAX_TIMEOUT"))
                {
                    // The finder reads MAX_TIMEOUT as the time it spends polling one address, in
                    // milliseconds; without it the finder uses 1000 ms.
                    ConnectionProperties["MAX_TIMEOUT"] = 10000;
                }
                if(ConnectionProperties.GetFailSafeString("CONNECTION_TYPE").Contains("tcp"))
                {
                    // For TCP the scan range is reduced to the single configured IP address.
                    ConnectionProperties["START_IPADDRESS"] = ConnectionProperties["IPADDRESS"];
                    ConnectionProperties["END_IPADDRESS"] = ConnectionProperties["IPADDRESS"];
                }

                IDeviceFinder deviceFinder = ChannelFactory.GetDeviceFinder(ConnectionProperties);
                deviceFinder.Initialize(ConnectionProperties);
                deviceFinder.Find();
                // Get Login status The IsInProgress() API call is moved down the code
                // this is to correctly get the login status.
                if (ConnectionProperties.ContainsKey("LogInStatus"))
                {
                    LoginStatus = ConnectionProperties["LogInStatus"].ToString();
                    switch (LoginStatus)
                    {

                        // Maps the numeric login code reported by the device to a LoginStatusList
                        // name; any code other than 0 to 4 becomes "Invalid".
                        case ("0"):
                            LoginStatus = LoginStatusList.Blank.ToString();
                            break;
                        case ("1"):
                            LoginStatus = LoginStatusList.Invalid_Password.ToString();
                            break;
                        case ("2"):
                            LoginStatus = LoginStatusList.Timer_Expired.ToString();
                            break;
                        case ("3"):
                            LoginStatus = LoginStatusList.Logon_OK.ToString();
                            break;
                        case ("4"):
                            LoginStatus = LoginStatusList.Logon_Retries_Exceeded.ToString();
                            break;
                        default:
                            LoginStatus = "Invalid";
                            break;
                    }
                }
                while (deviceFinder.IsInProgress())
                {
                    // Blocks this thread until the finder finishes, checking every 50 ms.
                    Thread.Sleep(50);
                }

                // set the status message
                _TimeRemaining = 7000;

                // check to ensure the count of the devices available with atleast 1
                if (deviceFinder.GetDeviceList().Count == 0)
                {
                    _IsInProgress = false;
                    IsConnected = false;
                    _TimeRemaining = 0;

                    log.Error("ModbusDeviceConnecter.cs :: ModbusDataSourceConnecter : ConnectDevice() - The count of available device is 0");
                    return;
                }

                if (deviceCount == 0)
                {
                    // Guards the division below against a zero device count.
                    deviceCount = 1;
                }

                // Progress percentage from the device count using integer division. For example, 1
                // device gives 15 + 60 = 75, and 4 devices give 15 + 15 = 30.
                int updateValue = 15 + (60 / deviceCount);

                //Experimental fix for Login status text.
                if (updateValue == 75 && ConnectionProperties["ADDRESS"].ToString() == "111")
                {
                    if (ConnectionBackgroundWorker != null)
                    {
                        ConnectionBackgroundWorker.ReportProgress(updateValue, new DeviceConnectionEventArgs { IsDeviceConnected = false, IsInProgress = true, Status = DeviceIdentity.stringProvider.GetString("ConnectingToDevice_Message"), TimeRemaining = 13000 });

                    }
                }
                else
                {
                    if (ConnectionBackgroundWorker != null)
                    {
                        ConnectionBackgroundWorker.ReportProgress(updateValue, new DeviceConnectionEventArgs { IsDeviceConnected = false, IsInProgress = true, Status = DeviceIdentity.stringProvider.GetString("ConnectingToDevice_Message") });

                    }
                }
                
                // connected device identity
                DeviceIdentity connectedDeviceIdentity = deviceFinder.GetDeviceList()[0];

                // check if we did not find any devices
                if (connectedDeviceIdentity == null)
                {
                    _IsInProgress = false;
                    IsConnected = false;
                    _TimeRemaining = 0;

                    return;
                }
                else if ((36 == connectedDeviceIdentity.DeviceTypeCode) && (5==connectedDeviceIdentity.BoardType))
                {
                    // Type 36 with board 5 is looked up in the registry under code 361, so it gets
                    // its own definition (the finder names this model "2500").
                    connectedDeviceIdentity.DeviceTypeCode = 361;
                }

                // check if device is supported
                DeviceDefinition deviceDefinition = DeviceRegistry.Configuration.GetDeviceDefinition(connectedDeviceIdentity);
                if (deviceDefinition == null)
                {
                    _IsInProgress = false;
                    IsConnected = false;
                    IsDeviceSupported = false;
                    VendorCodeNotSupported = connectedDeviceIdentity.VendorCode;
                    _TimeRemaining = 0;

                    log.Info("Device Supported value is false");
                    return;
                }

                // Added to check if device support and if the connection property is SERIAL port. 
                // i.e. port open is the product specific.
                DiagnosticInfo errorInfo = null;
                IChannel channel = ChannelFactory.GetChannel(new OperationContext(), ConnectionProperties, out errorInfo);

                // if we found a device and it is supported, create a new data source
                _TimeRemaining = 6000;
                // The configuration file is chosen by the connection type of the device that was
                // found.
                DataSourceDefinition dataSourceDefinition = deviceDefinition.GetDataSource(connectedDeviceIdentity.ConnectionType);
                ModbusDataSource newDataSource = new ModbusDataSource(connectedDeviceIdentity);
                newDataSource.ConfigurationPath = dataSourceDefinition.ConfigurationPath;
                newDataSource.ConnectionProperties = ConnectionProperties;
                
                // initialize the data source (note: this will read all from the device in the configuration file)
                newDataSource.Initialize();
                _TimeRemaining = 3000;

                // set the properties in the connector
                DataSource = newDataSource;
                // The board type is copied over because the data source builds its own identity,
                // and the connection would otherwise lose the board found during the scan.
                DataSource.Identity.BoardType = connectedDeviceIdentity.BoardType;
                ConnectedDeviceString = NamedProperties.ToString(DataSource.Identity);
                Identity = DataSource.Identity;
                _TimeRemaining = 0;

                // apply any device-specific setups
                if (DeviceSetup != null)
                {
                    // Device-specific setup runs before IsConnected is set, so listeners never see
                    // the connection as complete before this step.
                    DeviceSetup.SetupDevice(this);
                }
                

                // connection results
                IsConnected = true;
                _IsInProgress = false;
            }
            catch (Exception exception)
            {
                // Any failure leaves the connector not connected and no longer in progress, so
                // callers waiting on the progress flag are released.
                IsConnected = false;
                _TimeRemaining = 0;
                _IsInProgress = false;

                log.Error("Exception Captured", exception);
            }
        }

        public string GetLogInStatus()
        {
            return LoginStatus;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets and sets the backgroundworker
        /// </summary>
        public BackgroundWorker ConnectionBackgroundWorker { get; set; }
        #endregion
        public int deviceCount { get; set; }
    }
}
