namespace ProLink.DA.Simulation
{
    using System;

    using ProLink.Core;

    /// <summary>
    ///     Device finder used by Simulation data sources. Allows testing multiple devices for diagnostic purposes.
    /// </summary>
    public class GalravioSimulationDeviceFinder : DeviceFinderBase, IDeviceFinder
    {
        #region Fields

        /// <summary>
        ///     Logger used for logging data.
        /// </summary>
        private static readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        ///     Current time remaining.
        /// </summary>
        protected int _TimeRemaining;

        #endregion Fields

        #region Public Methods

        /// <summary>
        ///     Gets the time remaining.
        /// </summary>
        /// <returns>The time remaining.</returns>
        public int GetTimeRemaining()
        {
            return _TimeRemaining;
        }

        #endregion Public Methods

        #region Initialization

        /// <summary>
        ///     Initializes the specified connection properties.
        /// </summary>
        /// <param name="connectionProperties">The connection properties.</param>
        public override void Initialize(NamedProperties connectionProperties)
        {
            // The time remaining is set before the base initialization runs.
            _TimeRemaining = 5000;
            base.Initialize(connectionProperties);
        }

        #endregion Initialization

        #region Public Device Finder

        /// <summary>
        ///     Performs device finder.
        /// </summary>
        public void Find()
        {
            _IsInProgress = true;
            Run();
        }

        #endregion Public Device Finder

        #region Private Device Finder

        /// <summary>
        ///     Method to Handle what happens during device finder.
        /// </summary>
        private void Run()
        {
            var diagInfo = new DiagnosticInfo();
            try
            {
                // Missing properties are only recorded as an error; the code goes on, and the
                // dereference below then lands in the catch.
                if (ConnectionProperties == null)
                {
                    log.Fatal("Connection Properties not assigned to DeviceFinder");
                    diagInfo.AdditionalInfo = "Connection Properties not assigned to DeviceFinder";
                    AddErrors(diagInfo);
                }
                _IsInProgress = true;
                // Defaults are address 1, port "SimulationPort", device type 0x34 and vendor 31.
                // Each can be overridden by its connection property.
                var deviceIdentity = new DeviceIdentity(ConnectionProperties) {Address = 1};
                if (ConnectionProperties.ContainsKey("ADDRESS"))
                {
                    deviceIdentity.Address = Convert.ToInt32(ConnectionProperties["ADDRESS"]);
                }
                if (ConnectionProperties.ContainsKey("PORT"))
                {
                    // A PORT value that is not a string becomes null.
                    deviceIdentity.Port = ConnectionProperties["PORT"] as string;
                }
                else
                {
                    deviceIdentity.Port = "SimulationPort";
                }
                deviceIdentity.DeviceTypeCode = 0x34;
                if (ConnectionProperties.ContainsKey("DEVICE_TYPE_CODE"))
                {
                    deviceIdentity.DeviceTypeCode = Convert.ToInt32(ConnectionProperties["DEVICE_TYPE_CODE"]);
                }
                deviceIdentity.VendorCode = 31;
                if (ConnectionProperties.ContainsKey("VENDOR"))
                {
                    deviceIdentity.VendorCode = Convert.ToInt32(ConnectionProperties["VENDOR"]);
                }
                // The tag is derived from the address. For example, address 3 gives
                // "Simulation-Device-3".
                deviceIdentity.DeviceTag = "Simulation-Device-" + deviceIdentity.Address;

                AddDeviceList(deviceIdentity);

                _IsInProgress = false;
            }
            catch (Exception ex)
            {
                diagInfo.AdditionalInfo = ex.Message;
                AddErrors(diagInfo);
            }
        }

        #endregion Private Device Finder

        #region IDeviceFinder Members

        /// <summary>
        ///     Gets a value containing the properties to be used to connect with a device.
        /// </summary>
        /// <value>The connection properties.</value>
        NamedProperties IDeviceFinder.ConnectionProperties
        {
            get { return ConnectionProperties; }
        }


        /// <summary>
        ///     Returns a collection of errors.
        /// </summary>
        /// <returns>Collection of errors as <see cref="DiagnosticInfoCollection" />. May be an empty collection.</returns>
        DiagnosticInfoCollection IDeviceFinder.GetErrors()
        {
            return GetErrors();
        }

        #endregion IDeviceFinder Members
    }
}
