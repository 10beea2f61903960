using ProLink.Core;
using ProLink.Core.Client;
using System.Collections.Generic;

namespace GALRAVIO.Device
{
    /// <summary>
    /// Dynamic feature that enable/disable a Modbus feature
    /// </summary>
    public class IsModbusFeatureEnabled : FeatureBase, IFeature
    {
        /// <summary>
        /// Gets or sets the value for OldValueDic property.
        /// </summary>
        public Dictionary<string, object> OldValueDic { get; set; }

        /// <summary>
        /// Gets or sets the value for CurrentValueDic property.
        /// </summary>
        public Dictionary<string, object> CurrentValueDic { get; set; }

        /// <summary>
        /// Initializes a new instance of the IsModbusFeatureEnabled class.
        /// </summary>
        /// <param name="value">Argument of the criteria</param>
        /// <param name="device">Reference to the device</param>
        public IsModbusFeatureEnabled(string value, ClientNDDADevice device)
            : base(value, device)
        {
        }

        /// <summary>
        /// Determines whether the specified feature is enabled.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>True if Modbus is enabled</returns>
        public bool IsFeatureEnabled(string name)
        {
            bool featureModbus = false;
            // A live Modbus protocol connection enables the feature by default.
            if (_Device.IsFeatureEnabled("IsModbusProtocol"))
            {
                featureModbus = true;
            }
            
            // Simulated and offline devices ignore the live protocol check and use the stored
            // ModbusFeatureValue instead.
            if(_Device.IsFeatureEnabled("IsSimulation") || _Device.IsFeatureEnabled("IsOffline"))
            {
                featureModbus = _Device.ReadValue<bool>("ModbusFeatureValue");
            }

            return featureModbus;
        }

    }
}
