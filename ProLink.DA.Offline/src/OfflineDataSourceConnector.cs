/*
 * Connects to an offline data source. Initialize stores the connection properties, and Connect
 * then passes them to a new OfflineDataSource, initializes it and publishes its data source,
 * identity and device string. Progress is reported through the shared _IsInProgress and
 * _TimeRemaining fields, which go from 10000 to 5000 to 0 while a connect runs. Initialize must be
 * called before Connect, because ConnectDevice builds the data source from ConnectionProperties.
 * The explicit interface members forward to the same-named members of this instance.
 */
using System.ComponentModel;
using ProLink.Core;
using ProLink.Core.Util;

namespace ProLink.DA.Offline
{
    /// <summary>
    /// The offline data source connector.
    /// </summary>
    public class OfflineDataSourceConnector : DataSourceConnectorBase, IDataSourceConnector
    {

        #region IDataSourceConnector Members

        /// <summary>
        /// Initializes the Offline data source connector.
        /// </summary>
        /// <param name="connectionProperties">The connection properties.</param>
        /// <returns>The status code for initialization.</returns>
        public StatusCode Initialize(NamedProperties connectionProperties)
        {
            Guard.CollectionNotNullOrEmpty(connectionProperties, "connectionPropertiesss");

            // Marks an operation as running with a remaining-time value of 10000, the same
            // starting value that Connect uses.
            _IsInProgress = true;
            _TimeRemaining = 10000;

            ConnectionProperties = connectionProperties;
            return StatusCode.Good;
        }

        /// <summary>
        /// Connect method.
        /// </summary>
        /// <returns>A StatusCode.</returns>
        public StatusCode Connect()
        {
            _IsInProgress = true;
            _TimeRemaining = 10000;
            // Cleared first so that the connector reports not connected until ConnectDevice knows
            // whether initialization succeeded.
            IsConnected = false;

                ConnectDevice();

            return StatusCode.Good;
        }

        /// <summary>
        /// Connect method.
        /// </summary>
        protected void ConnectDevice()
        {
            OfflineDataSource newDataSource = new OfflineDataSource(ConnectionProperties);
            // The worker is handed over before Initialize runs, so the data source already has it
            // during initialization.
            newDataSource.ConnectionBackgroundWorker = this.ConnectionBackgroundWorker;
            // The result is held until the end, so DataSource, Identity and device setup are
            // assigned even when initialization fails.
            bool isSuccess = newDataSource.Initialize();

            _TimeRemaining = 5000;
            DataSource = newDataSource;
            Identity = newDataSource.Identity;

            ConnectedDeviceString = NamedProperties.ToString(ConnectionProperties);

            // The cast to object makes this a plain reference check that bypasses any overloaded
            // == operator.
            if ((object)DeviceSetup != null)
            {
                DeviceSetup.SetupDevice(this);
            }

            // This is set only after device setup, so SetupDevice always sees IsConnected as
            // false.
            IsConnected = isSuccess;
            _IsInProgress = false;
            _TimeRemaining = 0;

            if (isSuccess == false)
            {
                // On failure, Stop runs after the progress fields have already been cleared to not
                // running and 0.
                Stop();
            }
        }

        public string GetLogInStatus()
        {
            return "-1";//Offline login status will be -1, so as we can display no info into Alarm state.
        }

        public BackgroundWorker ConnectionBackgroundWorker { get; set; }

        public int deviceCount { get; set; }

        #endregion

        #region IDataSourceConnector Members

        /// <summary>
        /// Every interface property below reads the member of the same name on this instance, and
        /// only SessionID and DeviceSetup can also be set through the interface.
        /// </summary>
        bool IDataSourceConnector.IsConnected
        {
            get { return this.IsConnected; }
        }


        bool IDataSourceConnector.CancelOperation
        {
            get { return this.CancelOperation; }
        }

        bool IDataSourceConnector.IsDeviceSupported
        {
            get { return this.IsDeviceSupported; }
        }

        int IDataSourceConnector.VendorCodeNotSupported
        {
            get { return this.VendorCodeNotSupported; }
        }

        int IDataSourceConnector.MaxTime
        {
            get { return this.MaxTime; }
        }

        string IDataSourceConnector.ConnectedDeviceString
        {
            get { return this.ConnectedDeviceString; }
        }

        NamedProperties IDataSourceConnector.ConnectionProperties
        {
            get { return this.ConnectionProperties; }
        }

        IDataSource IDataSourceConnector.DataSource
        {
            get { return this.DataSource; }
        }

        DiagnosticInfo IDataSourceConnector.DiagnosticInfo
        {
            get { return this.DiagnosticInfo; }
        }

        DeviceIdentity IDataSourceConnector.Identity
        {
            get { return this.Identity; }
        }

        object IDataSourceConnector.SessionID
        {
            get { return this.SessionID; }
            set { this.SessionID = value; }
        }

        IDeviceSetup IDataSourceConnector.DeviceSetup
        {
            get { return this.DeviceSetup;}
            set { this.DeviceSetup = value; }
        }
        #endregion
    }
}
