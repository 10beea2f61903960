/*
 * Connects to a simulated device in two calls. Initialize only stores the connection properties,
 * and Connect does the work. Connect fills in missing properties, builds an identity, looks up the
 * device definition in DeviceRegistry, creates and initializes the data source type registered for
 * the identity's connection type, and rewrites the data source's DeviceID. It then publishes
 * DataSource, runs the optional DeviceSetup and marks the connector connected. Progress is
 * reported twice through ConnectionBackgroundWorker, so that worker must be assigned before
 * Connect runs.
 */
using System;
using System.Net;
using NLog;
using ProLink.Core;
using ProLink.Core.Client.Connection;
using ProLink.Core.Util;

namespace ProLink.DA.Simulation
{
    /// <summary>
    ///     This class handles connecting to a Device when the using simulation data source.
    /// </summary>
    public class SimulationDataSourceConnector : DataSourceConnectorBase, IDataSourceConnector
    {
        #region Properties

        /// <summary>
        /// Connect calls ReportProgress on this worker directly, so it must be set before Connect.
        /// BackgroundWorker also throws on ReportProgress unless WorkerReportsProgress is true.
        /// </summary>
        public System.ComponentModel.BackgroundWorker ConnectionBackgroundWorker { get; set; }

        #endregion Properties

        #region Events

        
        /// <summary>
        /// Initializes the specified connection properties.
        /// </summary>
        /// <param name="connectionProperties">The connection properties.</param>
        /// <returns></returns>
        public StatusCode Initialize(NamedProperties connectionProperties)
        {
            // A null or empty collection is rejected before any state is changed.
            Guard.CollectionNotNullOrEmpty(connectionProperties, "connectionPropertiesss");
            _IsInProgress = true;
            _TimeRemaining = 10000;
            // Connect reads and extends this same collection, so Initialize must run first.
            ConnectionProperties = connectionProperties;
            // No connection is made here; the call reports Good as soon as the properties are
            // stored.
            return StatusCode.Good;
        }

        /// <summary>
        ///     Connects to the simulated device.
        /// </summary>
        /// <returns></returns>
        public StatusCode Connect()
        {
            _IsInProgress = true;
            _TimeRemaining = 10000;

            // The registry lookup reads FULLSWVERSION, which the simulation screen does not set; 0
            // adds nothing to the version, as the HART and offline identities default it.
            ConnectionProperties.SetValueIfNoExists("FULLSWVERSION", "0");
            // The registry and the density simulation tell the type-61 meters apart by option board and device
            // type, which the simulation screen does not send; its flow type picks the meter: gas the gas meter
            // (board 21, specific gravity 1), liquid the fork density meter (board 22, type 0).
            if (ConnectionProperties.GetFailSafeString("DEVICE_TYPE_CODE") == "61" && !ConnectionProperties.ContainsKey("OrionDeviceBoardType"))
            {
                bool gas = ConnectionProperties.GetAsBool("EnableGasStdVolCalcs");
                ConnectionProperties["OrionDeviceBoardType"] = gas ? "21" : "22";
                ConnectionProperties["OrionDeviceType"] = gas ? "1" : "0";
            }
            // The identity is built after the defaults above are filled in, so the registry lookup
            // sees them.
            var identity = new DeviceIdentity(ConnectionProperties);
            var deviceDefinition = DeviceRegistry.Configuration.GetDeviceDefinition(identity);
            // The data source type is the one listed under the identity's ConnectionType in the
            // device definition. Nothing here catches exceptions, so a failed lookup, type load or
            // initialization propagates to the caller and leaves IsConnected unchanged.
            var dataSource =
                Activator.CreateInstance(
                    TypeLoader.LoadType(
                        (deviceDefinition.DataSources.GetElement(identity.ConnectionType) as DataSourceDefinition).
                            Type)) as IDataSource;
            // The data source receives the same property collection, including the defaults added
            // above, before it is initialized.
            dataSource.ConnectionProperties = ConnectionProperties;
            // At 85 percent the device is still reported as not connected.
            ConnectionBackgroundWorker.ReportProgress(85,
                                                      new DeviceConnectionEventArgs
                                                          {
                                                              IsDeviceConnected = false,
                                                              IsInProgress = true,
                                                              Status = DeviceIdentity.stringProvider.GetString("ConnectingToDevice_Message"), 
                                                              TimeRemaining = 10000
                                                          });
            dataSource.Initialize(deviceDefinition);
            // From here on Identity is the data source's identity after initialization, not the
            // one built from the properties.
            Identity = dataSource.Identity;

            dataSource.Identity.DeviceID = "device://" + Dns.GetHostName() + "/" + Identity.ConnectionType + "/" +
                                           Identity.Port + "/" + Identity.DeviceTypeCode + "/" +
                                           deviceDefinition.Version + "/" + Identity.Address;
            if (Identity.DeviceTypeCode == 61)
            {
              
                // For type 61 with any vendor code other than 38, the board type and device type
                // are inserted before the address. This way the meters that share the type code
                // get different IDs.
                if(Identity.VendorCode != 38)
                {
                    dataSource.Identity.DeviceID = "device://" + Dns.GetHostName() + "/" + Identity.ConnectionType + "/" +
                    Identity.Port + "/" + Identity.DeviceTypeCode + "/" +
                    deviceDefinition.Version + "/" + Identity.OrionDeviceBoardType + "/" + Identity.OrionDeviceType + "/" + Identity.Address;
                }
            }
            
            // Type 361 is written as "36" in the ID. Example: address 1 gives .../36/version/1.
            if (Identity.DeviceTypeCode == 361)
            {
                dataSource.Identity.DeviceID = "device://" + Dns.GetHostName() + "/" + Identity.ConnectionType + "/" +
                                        Identity.Port + "/" + "36" + "/" +
                                        deviceDefinition.Version + "/" + Identity.Address;
            }

            // DataSource is published only after its DeviceID has been rewritten.
            DataSource = dataSource;
            ConnectionBackgroundWorker.ReportProgress(95,
                                                      new DeviceConnectionEventArgs
                                                          {
                                                              IsDeviceConnected = false,
                                                              IsInProgress = true,
                                                              Status = DeviceIdentity.stringProvider.GetString("LoadingUserInterface"),
                                                              TimeRemaining = 5000
                                                          });
            
            // Records the full property set, including the defaults added in Connect.
            ConnectedDeviceString = NamedProperties.ToString(ConnectionProperties);
            _TimeRemaining = 0;
            // DeviceSetup is optional. It runs after DataSource and Identity are set but before
            // IsConnected becomes true.
            if (DeviceSetup != null)
            {
                //call the setup method in Device Setup
                DeviceSetup.SetupDevice(this);
            }
            IsConnected = true;
            _IsInProgress = false;
            return StatusCode.Good;
        }
        public string GetLogInStatus()
        {
            // Returns the fixed string "-1" whatever the connector's state.
            return "-1";
        }
        public int deviceCount { get; set; }

        #endregion

        #region IDataSourceConnector Members

        /// <summary>
        /// These explicit interface members forward to the base class members. Only SessionID and
        /// DeviceSetup can be set through the interface.
        /// </summary>
        bool IDataSourceConnector.IsConnected
        {
            get { return IsConnected; }
        }

        bool IDataSourceConnector.CancelOperation
        {
            get { return CancelOperation; }
        }

        bool IDataSourceConnector.IsDeviceSupported
        {
            get { return IsDeviceSupported; }
        }

        int IDataSourceConnector.VendorCodeNotSupported
        {
            get { return VendorCodeNotSupported; }
        }

        int IDataSourceConnector.MaxTime
        {
            get { return MaxTime; }
        }

        string IDataSourceConnector.ConnectedDeviceString
        {
            get { return ConnectedDeviceString; }
        }

        NamedProperties IDataSourceConnector.ConnectionProperties
        {
            get { return ConnectionProperties; }
        }

        IDataSource IDataSourceConnector.DataSource
        {
            get { return DataSource; }
        }

        DiagnosticInfo IDataSourceConnector.DiagnosticInfo
        {
            get { return DiagnosticInfo; }
        }

        DeviceIdentity IDataSourceConnector.Identity
        {
            get { return Identity; }
        }

        object IDataSourceConnector.SessionID
        {
            get { return SessionID; }
            set { SessionID = value; }
        }

        IDeviceSetup IDataSourceConnector.DeviceSetup
        {
            get { return DeviceSetup; }
            set { DeviceSetup = value; }
        }

        #endregion IDataSourceConnector Members
    }
}
