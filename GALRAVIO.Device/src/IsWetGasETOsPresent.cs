using ProLink.Core;
using ProLink.Core.Client;
using System;
using System.Collections.Generic;
using System.Linq;


namespace GALRAVIO.Device
{
    /// <summary>
    /// Returns true if one of the wet gas ETO CEQ numbers is present on the device
    /// </summary>
    public class IsWetGasETOsPresent : FeatureBase, IFeature
    {
        #region Private Variables
        private int _CEQNumber;
        #endregion
        #region Public Properties
        public Dictionary<string, object> OldValueDic { get; set; }
        public Dictionary<string, object> CurrentValueDic { get; set; }
        #endregion
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="value"></param>
        /// <param name="device"></param>
        public IsWetGasETOsPresent(string value, ClientNDDADevice device)
            : base(value, device)
        {
            Initialize();
        }
        /// <summary>
        /// Description:Add monitored item for modbus devices only 
        /// </summary>
        private void Initialize()
        {
            // On HART connections CEQNumber is never monitored. _CEQNumber then stays 0 and the
            // feature stays off.
            if (!_Device.Identity.ConnectionType.Contains("hart"))
            {
                AddMonitoredItem("CEQNumber", "FeatureKeyCode", true);
            }
        }
        /// <summary>
        /// Description:- OnMonitoredItemValueChanged method monitors ceqNumber if device fialts to met the criteria is feature is off 
        /// </summary>
        /// <param name="itemValueCollection"></param>
        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {
            if (itemValueCollection.Contains("CEQNumber") && itemValueCollection["CEQNumber"].Value != null)
            {
                // A failed parse sets _CEQNumber to 0, which clears the feature.
                int.TryParse(itemValueCollection["CEQNumber"].Value.ToString(), out _CEQNumber);
            }
        }
        /// <summary>
        /// IsWetGasETOsPresent feature details handled here
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool IsFeatureEnabled(string name)
        {
            bool retValue = false;
            // The feature also needs the device configuration to define a CEQNumber tag.
            if (this._Device.NDDADeviceConfiguration.GetDataItemTag("CEQNumber") != null)
            {
                if (_CEQNumber == 29496 || _CEQNumber == 30184)
                {
                    retValue = true;
                }
            } 
            return retValue;
        }
    }
}
