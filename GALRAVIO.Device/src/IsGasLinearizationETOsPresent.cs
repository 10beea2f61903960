using System;
using System.Collections.Generic;
using System.Linq;
using ProLink.Core;
using ProLink.Core.Client;

namespace GALRAVIO.Device
{
    /// <summary>
    /// True only when the CEQ number is 23236 and the CP CEQ number is 23235 at the same time.
    /// </summary>
    public class IsGasLinearizationETOsPresent : FeatureBase, IFeature
    {
        #region Fields variable

        //ETO 23236, 23235
        private int _CEQNumber;
        private int _CPCEQNumber;

        #endregion

        #region Fields

        public Dictionary<string, object> OldValueDic { get; set; }
        public Dictionary<string, object> CurrentValueDic { get; set; }
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the IsGasLinearizationETOsPresent class.
        /// </summary>
        public IsGasLinearizationETOsPresent(string value, ClientNDDADevice device)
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
            // Over a HART connection nothing is monitored. Both numbers stay 0 and the feature is
            // always false.
            if (_Device.Identity.ConnectionType.Contains("hart") == false)
            {
                AddMonitoredItem("CEQNumber", "FeatureKeyCode", true);
                AddMonitoredItem("CPCEQNumber", "FeatureKeyCode", true);
            }
        }

        /// <summary>
        /// Raised when the value of the monitored item has changed during the refresh
        /// Only raised when the value has changed in the current refresh
        /// </summary>
        /// <param name="itemValueCollection">collection of the read values for the monitored items</param>
        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {
            // Both values are taken only when they arrive together. A refresh carrying just one of
            // them is ignored.
            if ((itemValueCollection.Contains("CEQNumber")) && (itemValueCollection.Contains("CPCEQNumber")))
            {
                if ((itemValueCollection["CEQNumber"].Value != null) && (itemValueCollection["CPCEQNumber"].Value != null))
                {
                    // On a parse failure TryParse writes 0, which clears a value that matched
                    // before.
                    Int32.TryParse(itemValueCollection["CEQNumber"].Value.ToString(), out _CEQNumber);
                    Int32.TryParse(itemValueCollection["CPCEQNumber"].Value.ToString(), out _CPCEQNumber);
                }
            }

        }

        /// <summary>
        /// Returns whether the specified feature is enabled in the device.
        /// </summary>
        /// <param name="name">Name of the Feature to be checked</param>
        public bool IsFeatureEnabled(string name)
        {
            if ((_CEQNumber == 23236) && (_CPCEQNumber == 23235))
            {
                return true;
            }
            return false;
        }
        #endregion
    }
}
