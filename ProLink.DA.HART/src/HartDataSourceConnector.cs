/*
 * Connects to a HART device in several steps. Initialize stores the connection properties, and
 * Connect runs ConnectDevice on the caller's thread. ConnectDevice asks a device finder to scan
 * the configured addresses, then takes the first device found and looks up its definition in the
 * device registry. From that it builds and initializes a HartDataSource and publishes the
 * connection state through the inherited members that the explicit IDataSourceConnector properties
 * forward to. Once connected, a separate thread reads the items listed in the device
 * configuration's "ReadOnLoadSection" and stores the values on the data source.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using ProLink.Core;
using ProLink.Core.Util;
using ProLink.Core.Configuration;
using ProLink.Core.Client.Connection;
using System.Threading;
namespace ProLink.DA.HART
{
    public class HartDataSourceConnector : DataSourceConnectorBase, IDataSourceConnector
    {

        HartDataSource hartDataSource;
        public BackgroundWorker ConnectionBackgroundWorker { get; set; }
        public int deviceCount { get; set; }

        #region IDataSourceConnector Members
        public HartDataSourceConnector() { }
        /// <summary>
        /// Only stores the properties and marks an operation as started; no device traffic happens
        /// here. Connect or ConnectDevice must come later and use the same ConnectionProperties.
        /// </summary>
        public StatusCode Initialize(NamedProperties connectionProperties)
        {
            Guard.CollectionNotNullOrEmpty(connectionProperties, "connectionPropertiesss");
            _IsInProgress = true;
            _TimeRemaining = 14000;
            IsDeviceSupported = true;
            ConnectionProperties = connectionProperties;
            return StatusCode.Good;
        }

        /// <summary>
        /// This and the explicit members that follow expose the base-class state under the
        /// interface. Only SessionID and DeviceSetup can be written through the interface.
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


        
        /// <summary>
        /// Returns Good whatever ConnectDevice finds, so the outcome has to be read from
        /// IsConnected, IsDeviceSupported and VendorCodeNotSupported afterwards. IsConnected is
        /// cleared first so a failed attempt does not leave an earlier true value behind.
        /// </summary>
        public StatusCode Connect()
        {
            IsConnected = false;
            _IsInProgress = true;
            _TimeRemaining = 13000;
            ConnectDevice();
            
            return StatusCode.Good;
        }

        /// <summary>
        /// Clamps the countdown at zero. For example, with 2 remaining, subtracting 3 gives -1,
        /// which is reset to 0 rather than left negative.
        /// </summary>
        protected void DecreaseTimeRemaining(int time)
        {
            _TimeRemaining -= time;
            if (_TimeRemaining <= -1)
            {
                _TimeRemaining = 00;
            }
        }
        /// <summary>
        /// Preconditions: ConnectionProperties must be set by Initialize,
        /// ConnectionBackgroundWorker must be assigned, and deviceCount must be positive because it
        /// is used as a divisor. Each early return leaves IsConnected false and _IsInProgress
        /// false.
        /// </summary>
        public void ConnectDevice()
        {
            if (ConnectionProperties.ContainsKey("DEVICE_TAG"))
            {
                ConnectionProperties["ADDRESS_SET"] = "0-15";
            }

            // Runs after the DEVICE_TAG check, so an explicit ADDRESS replaces the default full
            // "0-15" scan range when both keys are present.
            if (ConnectionProperties.ContainsKey("ADDRESS"))
            {
                ConnectionProperties["ADDRESS_SET"] = ConnectionProperties["ADDRESS"];
            }
            IDeviceFinder _DeviceFinder = null;

            // The progress value shrinks as more devices are expected. With deviceCount 4 it is 15
            // + 15 = 30, and the reported time estimate is 4 × 45 × 1000 = 180000.
            var reportProgress = 15 + (60 / deviceCount);
            ConnectionBackgroundWorker.ReportProgress(reportProgress, new DeviceConnectionEventArgs()
                                                                         {
                                                                             IsDeviceConnected = false,
                                                                             IsInProgress = true,
                                                                             Status = DeviceIdentity.stringProvider.GetString("ConnectingToDevice_Message"),
                                                                             TimeRemaining = deviceCount * 45 * 1000
                                                                         });

            // The finder receives the ADDRESS_SET just written, and Find performs the scan that
            // fills its device list.
            _DeviceFinder = ChannelFactory.GetDeviceFinder(ConnectionProperties);
            _DeviceFinder.Initialize(ConnectionProperties);
            _DeviceFinder.Find();

            DecreaseTimeRemaining(3);

            // Waits in 50 ms steps until the finder reports that it has finished, which blocks the
            // thread that called Connect.
            while (_DeviceFinder.IsInProgress())
            {
                Thread.Sleep(50);
            }
            DecreaseTimeRemaining(3);

            if (_DeviceFinder.GetDeviceList().Count == 0)
            {
                IsConnected = false;
                _IsInProgress = false;
                return;
            }

            // Only the first device in the list is connected; any other devices the finder found
            // are ignored here.
            DeviceIdentity _DeviceIdentity = _DeviceFinder.GetDeviceList()[0];
            if (_DeviceIdentity.DeviceTypeCode == 36 && _DeviceIdentity.BoardType == 5)
            {
                _DeviceIdentity.DeviceTypeCode = 361;
            }
            if (_DeviceIdentity == null)
            {
                IsConnected = false;
                _IsInProgress = false;
                return;
            }

            // When the registry has no definition, the vendor code is kept so the caller can
            // report which vendor is not supported.
            DeviceDefinition deviceDefinition = DeviceRegistry.Configuration.GetDeviceDefinition(_DeviceIdentity);
            if (deviceDefinition == null)
            {
                IsConnected = false;
                IsDeviceSupported = false;
                VendorCodeNotSupported = _DeviceIdentity.VendorCode;
                _IsInProgress = false;
                return;
            }

            DiagnosticInfo _DiagnosticInfo = null;
            var _Channel = ChannelFactory.GetChannel(new OperationContext(), ConnectionProperties, out _DiagnosticInfo);

            DecreaseTimeRemaining(1);

            var dataSourceDefinition = deviceDefinition.GetDataSource(_DeviceIdentity.ConnectionType);
            DecreaseTimeRemaining(1);
            // The data source is built from the identity's properties, and its definitions and
            // configuration path must be assigned before Initialize is called on the next lines.
            hartDataSource = new HartDataSource((NamedProperties)_DeviceIdentity);
            hartDataSource.DataSourceDefinition = dataSourceDefinition;
            hartDataSource.DeviceDefinition = deviceDefinition;
            hartDataSource.ConfigurationPath = dataSourceDefinition.ConfigurationPath;

            DecreaseTimeRemaining(1);
            hartDataSource.Initialize();

            DataSource = hartDataSource;

            DecreaseTimeRemaining(1);

            // The identity is taken from the initialized data source, and the board type from the
            // finder's identity is copied back onto it.
            ConnectedDeviceString = NamedProperties.ToString(DataSource.Identity);
            Identity = DataSource.Identity;
            DataSource.Identity.BoardType = _DeviceIdentity.BoardType;
            DecreaseTimeRemaining(1);
            _TimeRemaining = 0;

            // An optional setup hook receives this connector after the data source and identity
            // are in place.
            if (DeviceSetup != null)
            {
                DeviceSetup.SetupDevice(this);
            }

            // The read-on-load work runs in parallel. IsConnected becomes true without waiting for
            // it, so ReadonLoadValueResultCollection may still be unset when Connect returns.
            Thread tNewThread = new Thread(ReadFeatureonLoad);
            tNewThread.Start();

            IsConnected = true;
            _IsInProgress = false;
        }
        /// <summary>
        /// Does nothing when the configuration has no "ReadOnLoadSection" or the section has no
        /// children. Otherwise it reads the items in one low-priority request.
        /// </summary>
        private void ReadFeatureonLoad()
        {
            var ReadCacheSection = DataSource.DeviceConfiguration.GetSection("ReadOnLoadSection");
            if (ReadCacheSection != null)
            {
                var cacheItemCollection = ((ConfigurationElement)ReadCacheSection).GetChildren();
                if (cacheItemCollection.Count > 0)
                {
                    // The query is evaluated lazily inside the foreach, so each Contains check
                    // sees the items already added in this loop. For example, children A, B, A
                    // produce only A and B.
                    ItemCollection uniqueItemCollection = new ItemCollection();
                    //filtering unique items in cacheItemCollection to uniqueItemCollection so that duplicate read wont happen
                    foreach (var cacheItem in from y in cacheItemCollection
                                              where uniqueItemCollection.Contains(y.Name) == false
                                              select y.Name)
                    {
                        uniqueItemCollection.Add(new Item(cacheItem));
                    }

                    ItemValueResultCollection valueResultCollection;
                    DiagnosticInfoCollection diagnosticInfoCollection;
                    // BelowNormal priority keeps this background read behind other traffic on the
                    // data source. The result collection replaces any earlier one on the data
                    // source.
                    DataSource.Read(new OperationContext(IOPriority.BelowNormal), uniqueItemCollection, out valueResultCollection, out diagnosticInfoCollection);
                    ((IDataSource)DataSource).ReadonLoadValueResultCollection = valueResultCollection;
                }
            }
        }

        /// <summary>
        /// Always returns the constant "-1".
        /// </summary>
        public string GetLogInStatus()
        {
            return "-1";
        }
        #endregion
    }
}
