using System;
using System.Collections.Generic;
using System.Linq;
using ProLink.Core;
using ProLink.Core.Client;

namespace GALRAVIO.Device
{
    /// <summary>
    /// This class implements CalibrationPressureFeatureHandler
    /// 
    /// This class provides:
    /// + Detecting whether calibration pressure is available
    /// 
    /// </summary>
    public class CalibrationPressureFeatureHandler : FeatureBase, IFeature
    {
        #region Fields variable
        /// <summary>
        /// Holds the EnabledPressureCompensation bit. When that bit is true, the feature is
        /// reported as unavailable.
        /// </summary>
        private bool IsErrorEnabled;
        #endregion

        #region Fields

        public Dictionary<string, object> OldValueDic { get; set; }
        public Dictionary<string, object> CurrentValueDic { get; set; }
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the CalibrationPressureFeatureHandler class.
        /// </summary>
        public CalibrationPressureFeatureHandler(string value, ClientNDDADevice device)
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

            AddMonitoredItem("EnabledPressureCompensation", "FeatureKeyCode", true);
        }


        /// <summary>
        /// Returns whether the specified feature is enabled in the device.
        /// </summary>
        /// <param name="name">Name of the Feature to be checked</param>
        public bool IsFeatureEnabled(string name)
        {
            // These device types need a gas linearization licence (permanent or temporary) or the
            // Gen5 ETOs. All other types use the single GasLinearization feature.
            if (_Device.Identity.DeviceTypeCode == 72 || _Device.Identity.DeviceTypeCode == 73 || _Device.Identity.DeviceTypeCode == 70 || _Device.Identity.DeviceTypeCode == 75
                || _Device.Identity.DeviceTypeCode == 74 || _Device.Identity.DeviceTypeCode == 76 || _Device.Identity.DeviceTypeCode == 78 
                || _Device.Identity.DeviceTypeCode == 71 || _Device.Identity.DeviceTypeCode == 79 || _Device.Identity.DeviceTypeCode == 82)
            {
                if (_Device.IsFeatureEnabled("IsGasLinearizationPermanentlyLicensed") || _Device.IsFeatureEnabled("IsGasLinearizationTemporarlyLicensed") || _Device.IsFeatureEnabled("IsGen5ETOsPresent"))
                {
                    if (IsErrorEnabled == true)
                    {
                        return false;
                    }
                    return true;
                }
            }
            else if (_Device.IsFeatureEnabled("GasLinearization"))
            {
                if (IsErrorEnabled == true)
                {
                    return false;
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Raised when the value of the monitored item has changed during the refresh
        /// Only raised when the value has changed in the current refresh
        /// </summary>
        /// <param name="itemValueCollection">collection of the read values for the monitored items</param>
        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {

            if ((itemValueCollection.Contains("EnabledPressureCompensation")))
            {
                IsErrorEnabled = Convert.ToBoolean(itemValueCollection["EnabledPressureCompensation"].Value);
            }

        }
        #endregion
    }
}
