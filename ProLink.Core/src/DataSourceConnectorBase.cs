/*
 * Shared base state for data source connectors: connection details, device identity, progress,
 * timing, support flags and a diagnostics collection. Derived connectors set these through
 * protected setters and backing members. Callers read them through the public getters and the
 * virtual query methods.
 */
namespace ProLink.Core
{
    public class DataSourceConnectorBase
    {
        private int _VendorCodeNotSupported;

        /// <summary>
        /// Devices count as supported until something sets this to false.
        /// </summary>
        private bool _IsDeviceSupported = true;

        /// <summary>
        /// GetErrors hands out this same instance, so callers see later additions rather than a
        /// copy.
        /// </summary>
        protected DiagnosticInfoCollection _DiagnosticInfoCollection = new DiagnosticInfoCollection();

        protected bool _IsInProgress { get; set; }

        /// <summary>
        /// Only reports the protected flag; a derived connector has to set and clear it around its
        /// own work.
        /// </summary>
        public virtual bool IsInProgress()
        { return _IsInProgress; }

        public bool IsConnected { get; protected set; }

        public int MaxTime { get; protected set; }
        
        /// <summary>
        /// Returns the protected _TimeRemaining value as set by the derived connector; it stays 0
        /// until then.
        /// </summary>
        public virtual int GetTimeRemaining()
        { return _TimeRemaining; }

        protected int _TimeRemaining { get; set; }

        public bool IsDeviceSupported
        {
            get
            { return _IsDeviceSupported; }
            set
            { _IsDeviceSupported = value; }
        }
        
        public int VendorCodeNotSupported
        {

            get
            { return _VendorCodeNotSupported; }
            set
            { _VendorCodeNotSupported = value; }
        }

        public bool CancelOperation { get; set; }

        public NamedProperties ConnectionProperties { get; protected set; }

        public IDataSource DataSource { get; protected set; }

        public DiagnosticInfo DiagnosticInfo { get; protected set; }

        public DeviceIdentity Identity { get; protected set; }

        public string ConnectedDeviceString { get; protected set; }
        
        public object SessionID { get; set; }
        #region Functions
        public DataSourceConnectorBase()
        {
            CancelOperation = false;
            // Default upper limit of 10, which derived connectors may replace; the unit is not
            // fixed here.
            MaxTime = 10;
        }

        public virtual DiagnosticInfoCollection GetErrors()
        { return _DiagnosticInfoCollection; }
        #endregion
        public IDeviceSetup DeviceSetup { get; set; }

        public virtual void Stop()
        {
            // Only raises the CancelOperation flag; it does not itself end any running work.
            CancelOperation = true;
        }
    }
}
