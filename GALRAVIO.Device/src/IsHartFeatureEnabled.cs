using ProLink.Core;
using ProLink.Core.Client;
using System.Collections.Generic;

namespace GALRAVIO.Device
{
    /// <summary>
    /// Dynamic feature that enable/disable a HART feature
    /// </summary>
    public class IsHartFeatureEnabled : FeatureBase, IFeature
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
        /// Initializes a new instance of the IsHartFeatureEnabled class.
        /// </summary>
        /// <param name="value">Argument of the criteria</param>
        /// <param name="device">Reference to the device</param>
        public IsHartFeatureEnabled(string value, ClientNDDADevice device)
            : base(value, device)
        {
        }

        /// <summary>
        /// Determines whether the specified feature is enabled.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>True if HART is enabled</returns>
        public bool IsFeatureEnabled(string name)
        {
            bool featureHart = false;
            if (_Device.IsFeatureEnabled("IsHartProtocol"))
            {
                featureHart = true;
            }
            
            // Only simulation overrides the protocol check here. Offline devices, unlike in the
            // Modbus rule, keep the protocol result.
            if (_Device.IsFeatureEnabled("IsSimulation"))
            {
                featureHart = _Device.ReadValue<bool>("HartFeatureValue");
            }

            return featureHart;
        }
    }
}
