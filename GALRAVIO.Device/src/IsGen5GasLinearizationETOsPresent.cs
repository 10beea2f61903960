using System;
using System.Collections.Generic;
using System.Linq;
using ProLink.Core;
using ProLink.Core.Client;

namespace GALRAVIO.Device
{
    /// <summary>
    /// This class checks existence of ETO 25733 with the device
    /// 
    /// This class provides:
    /// + Detecting ETO 25733
    /// 
    /// </summary>
    public class IsGen5GasLinearizationETOsPresent : FeatureBase, IFeature
    {
        #region Fields variable

        //ETO 25733
        private int _CEQNumber;
        #endregion

        #region Fields

        public Dictionary<string, object> OldValueDic { get; set; }
        public Dictionary<string, object> CurrentValueDic { get; set; }
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the IsGen5GasLinearizationETOsPresent class.
        /// </summary>
        public IsGen5GasLinearizationETOsPresent(string value, ClientNDDADevice device)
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
            // Over a HART connection nothing is monitored, so the CEQ number stays 0 and the
            // feature reads false.
            if (_Device.Identity.ConnectionType.Contains("hart") == false)
            {
                AddMonitoredItem("CEQNumber", "FeatureKeyCode", true);
            }
        }

        /// <summary>
        /// Raised when the value of the monitored item has changed during the refresh
        /// Only raised when the value has changed in the current refresh
        /// </summary>
        /// <param name="itemValueCollection">collection of the read values for the monitored items</param>
        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {
            if ((itemValueCollection.Contains("CEQNumber")))
            {
                if (itemValueCollection["CEQNumber"].Value != null)
                {
                    // A value that cannot be parsed sets the number to 0, turning the feature off.
                    Int32.TryParse(itemValueCollection["CEQNumber"].Value.ToString(), out _CEQNumber);
                }
            }

        }

        /// <summary>
        /// Returns whether the specified feature is enabled in the device.
        /// </summary>
        /// <param name="name">Name of the Feature to be checked</param>
        public bool IsFeatureEnabled(string name)
        {
            bool ret_value = false;
            // Also requires the device configuration to define a CEQNumber tag, so a stale number
            // cannot enable the feature on a device without that item.
            if ((_Device.NDDADeviceConfiguration.GetDataItemTag("CEQNumber") != null) && (_CEQNumber == 25733))
            {
                ret_value = true;
            }
            return ret_value;
        }
        #endregion
    }
}
