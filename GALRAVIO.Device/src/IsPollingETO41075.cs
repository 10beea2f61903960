/*
 * Caches the device's CEQNumber from monitored-item notifications and reports the feature as
 * enabled only while that cached number is 41075, whatever name is asked for.
 */
using System;
using ProLink.Core;
using ProLink.Core.Client;
using System.Collections.Generic;

namespace GALRAVIO.Device
{
    public class IsPollingETO41075 : FeatureBase, IFeature, IDisposable
    {
        #region Declaration
        /// <summary>
        /// Starts at 0, so the feature reads false until a notification carries CEQNumber.
        /// </summary>
        private UInt16 ceqNumber = 0;
        #endregion
        #region Properties
        public Dictionary<string, object> OldValueDic { get; set; }

        public Dictionary<string, object> CurrentValueDic { get; set; }
        #endregion

        #region Constructor 
        public IsPollingETO41075(string value, ClientNDDADevice device)
        : base(value, device)
        {
            Initialize();
        }

        #endregion

        #region Support method
        public Boolean IsFeatureEnabled(String name)
        {
            return ceqNumber == 41075;
        }
        #endregion

        #region Private Method
        private void Initialize()
        {
            base.AddMonitoredItem("CEQNumber", "FeatureKeyCode");
        }
        #endregion

        #region Event Handler

        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {
            // Notifications without CEQNumber, or with a null value, leave the cached number as it
            // was.
            if (itemValueCollection.Contains("CEQNumber") && itemValueCollection["CEQNumber"].Value != null)
            {
                // Convert.ToUInt16 throws OverflowException for values outside 0 to 65535, so such
                // a value propagates out of the handler instead of being stored.
                this.ceqNumber = Convert.ToUInt16(itemValueCollection["CEQNumber"].Value);
            }
        }

        #endregion
    }
}
