using System;
using System.Collections.Generic;
using System.Linq;
using ProLink.Core;
using ProLink.Core.Client;

namespace GALRAVIO.Device
{
    /// <summary>
    /// Reports the meter-verification coil state. On Gen5 devices and on types 76, 79 and 82, the
    /// external water-cut input overrides it.
    /// </summary>
    public class IsMeterVerificationCoilEnabled : FeatureBase, IFeature
    {
        #region Fields variable
        private bool _MVCoil;
        #endregion

        #region Fields

        public Dictionary<string, object> OldValueDic { get; set; }
        public Dictionary<string, object> CurrentValueDic { get; set; }
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the IsMeterVerificationCoilEnabled class.
        /// </summary>
        public IsMeterVerificationCoilEnabled(string value, ClientNDDADevice device)
            : base(value, device)
        {
            Initialize();
        }
        #endregion
        #region Methods
        /// <summary>
        /// Add the required item from the device for the feature
        /// </summary>
        private void Initialize()
        {
            AddMonitoredItem("MeterVerificationEnable", "FeatureKeyCode", true);
            AddMonitoredItem("ExternalWaterCutInput", "FeatureKeyCode", true);
        }
        /// <summary>
        /// Raised when the value of the monitored item has changed during the refresh
        /// Only raised when the value has changed in the current refresh
        /// </summary>
        /// <param name="itemValueCollection">collection of the read values for the monitored items</param>
        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {

            if ((itemValueCollection.Contains("MeterVerificationEnable")))
            {
                _MVCoil = Convert.ToBoolean(itemValueCollection["MeterVerificationEnable"].Value);
            }
            if ((itemValueCollection.Contains("ExternalWaterCutInput")))
            {
                // Processed after MeterVerificationEnable, so when both arrive in the same refresh
                // on these devices, the water-cut input wins.
                if((_Device.IsGen5Device)||(_Device.Identity.DeviceTypeCode == 76 || _Device.Identity.DeviceTypeCode == 79 || _Device.Identity.DeviceTypeCode == 82))
                _MVCoil = Convert.ToBoolean(itemValueCollection["ExternalWaterCutInput"].Value);
            }
        }

        /// <summary>
        /// Returns whether the specified feature is enabled in the device.
        /// </summary>
        /// <param name="name">Name of the Feature to be checked</param>
        public bool IsFeatureEnabled(string name)
        {
            return _MVCoil;
        }
        #endregion
    }
}
