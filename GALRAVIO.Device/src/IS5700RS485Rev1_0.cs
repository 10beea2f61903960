using System;
using System.Collections.Generic;
using ProLink.Core;
using ProLink.Core.Client;

namespace GALRAVIO.Device
{
    /// <summary>
    /// Dynamic feature that enable/disable a particular feature based on specific device's firmware revision.
    /// </summary>
    /// <remarks>
    /// This criteria doesn't verify hardware's revision
    /// </remarks>
    public class IS5700RS485Rev1_0 : FeatureBase, IFeature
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
        /// Initializes a new instance of the IS5700RS485Rev1_0 class.
        /// </summary>
        /// <param name="value">Argument of the criteria</param>
        /// <param name="device">Reference to the device</param>
        public IS5700RS485Rev1_0(string value, ClientNDDADevice device)
            : base(value, device)
        {
        }

        /// <summary>
        /// Determines whether the specified feature is enabled.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>True if the feature is enabled</returns>
        public bool IsFeatureEnabled(string name)
        {
            // All four conditions must hold: a 246 buffer length in the connection properties, a
            // revision of 100 or lower, and device type 70. The buffer length is compared as text,
            // so a missing key or any other value returns false.
            if (_Device.DataSource.ConnectionProperties.ContainsKey("BufferMaxLength") && Convert.ToString(_Device.DataSource.ConnectionProperties["BufferMaxLength"]) == "246" &&
                _Device.Identity.SoftwareRevision <= 100 && _Device.Identity.DeviceTypeCode == 70 /* Dynamic Focus*/)
            {
                return true;
            }
            
            return false;
        }
    }
}
