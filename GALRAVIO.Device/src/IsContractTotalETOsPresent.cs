/*
 * Reports a feature that depends on pairing the device type code with a CEQ number read from the
 * device. The constructor subscribes to the CEQNumber item, each change notification caches its
 * value, and IsFeatureEnabled compares the cached number with the one pair allowed for the current
 * device type.
 */
using ProLink.Core;
using ProLink.Core.Client;
using System;
using System.Collections.Generic;
using System.Linq;


namespace GALRAVIO.Device
{
    public class IsContractTotalETOsPresent : FeatureBase, IFeature
    {
        #region Private Variables
        /// <summary>
        /// Holds the last CEQ number received; it stays 0 until the first non-null notification, so
        /// the feature reads false before then.
        /// </summary>
        private uint CEQNumber;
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
        public IsContractTotalETOsPresent(string value, ClientNDDADevice device)
            : base(value, device)
        {
            Initialize();
        }
        /// <summary>
        /// Description: Monitors Display CeqNumber  
        /// </summary>
        private void Initialize()
        {
            AddMonitoredItem("CEQNumber", "FeatureKeyCode", true);
        }
        /// <summary>
        /// Description:-OnMonitoredItemValueChanged method monitors CeqNumber 
        /// </summary>
        /// <param name="itemValueCollection"></param>
        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {
            if (itemValueCollection.Contains("CEQNumber") && itemValueCollection["CEQNumber"].Value != null)
            {
                // Convert.ToUInt16 throws OverflowException for values outside 0..65535, even
                // though the field is a uint.
                CEQNumber = Convert.ToUInt16(itemValueCollection["CEQNumber"].Value);
            }
        }

        #region IFeature Members

        public bool IsFeatureEnabled(string name)
        {
            // The name argument is ignored and only two exact pairs pass: type 72 with 38188, or
            // type 70 with 38187; type 72 with 38187 returns false.
            if (_Device.Identity.DeviceTypeCode == 72 &&
                CEQNumber == 38188u)
            {
                return true;
            }
            else if (_Device.Identity.DeviceTypeCode == 70 &&
                  CEQNumber == 38187u)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        #endregion
    }
}
