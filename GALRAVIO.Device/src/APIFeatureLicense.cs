using System;
using System.Collections.Generic;
using ProLink.Core;
using ProLink.Core.Client;

namespace GALRAVIO.Device
{
    /// <summary>
    /// Feature rule for API 2540, with the same licence and protocol split as the enhanced density
    /// rule, but driven by a boolean register.
    /// </summary>
    public class APIFeatureLicense : FeatureBase, IFeature
    {
        private bool APIModeCode;
        /// <summary>
        /// Gets or sets the value for OldValueDic property.
        /// </summary>
        public Dictionary<string, object> OldValueDic { get; set; }

        /// <summary>
        /// Gets or sets the value for CurrentValueDic property.
        /// </summary>
        public Dictionary<string, object> CurrentValueDic { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="APIFeatureLicense"/> class.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="device">The device.</param>
        public APIFeatureLicense(string value, ClientNDDADevice device) : base(value, device)
        {
            // Precedence groups the first three conditions together, so type code 40 alone is
            // enough to start monitoring.
            if (device.NDDADeviceConfiguration.GetDataItemTag("EnableAPI2540") != null && !_Device.Context.LicenseService.IsValid("VelledexService") && _Device.IsFeatureEnabled("IsModbus") || _Device.Identity.DeviceTypeCode == 40)
            {
                Initialize();
            }
        }
        /// <summary>
        /// Determines whether [is feature enabled for CM] [the specified name].
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>True if the feature is enabled otherwise False.</returns>
        public bool IsFeatureEnabled(string name)
        {
            // To enable the API feature on ModBus
            if (_Device.Identity.DeviceTypeCode == 40) // 40 - CM
            {
                // A bool converts to 1 or 0, so this returns the last register value, or false if
                // none has arrived yet.
                return Convert.ToInt32(APIModeCode) != 0;
            }
            if (!_Device.Context.LicenseService.IsValid("VelledexService") && _Device.IsFeatureEnabled("IsModbus"))
            {
                return Convert.ToInt32(APIModeCode) != 0;
            }
            // Devices without Modbus, or with a valid VelledexService licence, use the APIService
            // feature instead of the register.
            return _Device.IsFeatureEnabled("APIService");
        }
        /// <summary>
        /// Initializes this instance.
        /// </summary>
        private void Initialize()
        {
            AddMonitoredItem("EnableAPI2540", "FeatureKeyCode", true);
        }
        /// <summary>
        /// Called when a monitored item value changes.
        /// </summary>
        /// <param name="itemValueCollection">The item value collection.</param>
        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {
            if (itemValueCollection.Contains("EnableAPI2540"))
            {                
                   // Convert.ToBoolean treats any non-zero number as true.
                   APIModeCode = Convert.ToBoolean(itemValueCollection["EnableAPI2540"].Value);          
            }
        }
    } 
}
