using ProLink.Core.Client;

namespace GALRAVIO.Device
{
    #region IsRTUSensorFeatureHandler

    /// <summary>
    /// IsRTUSensorFeatureHandler
    /// </summary>
    public class IsRTUSensorFeatureHandler : FeatureBase, IFeature
    {
        #region Variable Members
        /// <summary>
        /// Only a cache of the last result; it is recomputed on every call.
        /// </summary>
        private bool SensorRTU;
        #endregion Variable Members

        #region Properties
        public System.Collections.Generic.Dictionary<string, object> OldValueDic
        {
            get;
            set;
        }

        public System.Collections.Generic.Dictionary<string, object> CurrentValueDic
        {
            get;
            set;
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor of the IsRTUSensorFeatureHandler Class
        /// </summary>
        /// <param name="value">Current Feature Key</param>
        /// <param name="device">Current NDDA Device</param>
        public IsRTUSensorFeatureHandler(string value, ClientNDDADevice device)
            : base(value, device)
        {
        }
        #endregion Constructor

        #region Private Function

        /// <summary>
        /// Checks whether the RTU sensor is selected
        /// </summary>
        /// <returns>SensorRTU -boolean value</returns>
        private bool CheckSensorType()
        {
            // Direct Modbus RTU connections qualify only when the device's own sensor index equals
            // this handler's key, so each sensor entry shows just for its own sensor.
            if (!_Device.IsFeatureEnabled("IsServicePort") && (_Device.IsFeatureSetMatch("IsModbusRTU") && _Device.Identity.sensorIndex == value))
            {
                SensorRTU = true;
            }
            else if (_Device.IsFeatureSetMatch("IsServicePort Or IsSimulation Or IsOffline")) // Added IsOffline to be active for this RTU sensor selection.
            {
                // Service port, simulation and offline sessions have no live sensor to compare, so
                // every sensor entry is shown.
                SensorRTU = true;
            }
            else
            {
                SensorRTU = false;
            }
            return SensorRTU;
        }
        #endregion

        #region Public Function

        /// <summary>
        /// IsFeatureEnabled
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool IsFeatureEnabled(string name)
        {
            // The check runs on each call rather than on register changes, so it always reflects
            // the current connection mode.
            return CheckSensorType();
        }

        #endregion
    }
    #endregion IsRTUSensorFeatureHandler
}
