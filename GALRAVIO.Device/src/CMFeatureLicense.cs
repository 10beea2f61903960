using System;
using System.Collections.Generic;
using ProLink.Core;
using ProLink.Core.Client;

namespace GALRAVIO.Device
{
    /// <summary>
    /// Feature rule that reports whether enhanced density is available, either from a live register
    /// on Modbus and type-40 devices or from the EDService feature otherwise.
    /// </summary>
    public class CMFeatureLicense : FeatureBase, IFeature
    {
        private ushort EDModeCode;
       #region IFeature properties
        /// <summary>
        /// Gets or sets the value for OldValueDic property.
        /// </summary>
        public Dictionary<string, object> OldValueDic { get; set; }
        
        /// <summary>
        /// Gets or sets the value for CurrentValueDic property.
        /// </summary>
        public Dictionary<string, object> CurrentValueDic { get; set; }
        #endregion IFeature properties
        
        /// <summary>
        /// Initializes a new instance of the <see cref="CMFeatureLicense"/> class.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="device">The device.</param>
        public CMFeatureLicense(string value, ClientNDDADevice device)
            : base(value, device)
        {
            // Because && binds tighter than ||, a device with type code 40 always starts
            // monitoring, while other devices start only when the configuration has the tag, the
            // VelledexService licence is not valid and the link is Modbus.
            if (device.NDDADeviceConfiguration.GetDataItemTag("EnableEnhancedDensity") != null && !_Device.Context.LicenseService.IsValid("VelledexService") && _Device.IsFeatureEnabled("IsModbus") || _Device.Identity.DeviceTypeCode == 40)
            {
                Initialize();
            }           
        }
        private void Initialize()
        { 
           AddMonitoredItem("EnableEnhancedDensity", "FeatureKeyCode", true);
        }

        /// <summary>
        /// Called when a monitored item value changes to allow to process other items
        /// </summary>
        /// <param name="itemValueCollection">The item value collection.</param>
        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {
            if (itemValueCollection.Contains("EnableEnhancedDensity"))
            {
               // The register value is kept as an unsigned 16-bit code, and any non-zero code
               // later counts as enabled.
               EDModeCode = Convert.ToUInt16(itemValueCollection["EnableEnhancedDensity"].Value);                                               
            }
        }
        /// <summary>
        /// Determines whether [is feature enabled for CM] [the specified name].
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>True if the feature is enabled otherwise False.</returns>
        public bool IsFeatureEnabled(string name)
        {
            // To enable enhanced measurement E&OD on ModBus
            if (_Device.Identity.DeviceTypeCode == 40) // 40 - CM
            {
                // Without monitoring, or before the first value arrives, EDModeCode stays 0, so
                // the feature reads as disabled.
                return Convert.ToUInt16(EDModeCode)!= 0;
            }
            // These conditions match the ones that started monitoring in the constructor, apart
            // from the configuration tag check.
            if (!_Device.Context.LicenseService.IsValid("VelledexService") && _Device.IsFeatureEnabled("IsModbus"))
            {
                 return Convert.ToUInt16(EDModeCode)!= 0;
            }
            // All other devices defer to the EDService feature and ignore the register.
            return _Device.IsFeatureEnabled("EDService");
        }
    }
}
