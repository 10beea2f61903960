using ProLink.Core;
using ProLink.Core.Client;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GALRAVIO.Device
{
    public class IsDisplayTypeWiFi:FeatureBase, IFeature
    {
        short _DisplayType;
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="value"></param>
        /// <param name="device"></param>
        public IsDisplayTypeWiFi(string value, ClientNDDADevice device)
            : base(value, device)
        {
            Initialize();
        }
        /// <summary>
        /// List contains CurrentValue
        /// </summary>
        public Dictionary<string, object> CurrentValueDic {get;set;}
        /// <summary>
        /// List contains OldValue
        /// </summary>
        public Dictionary<string, object> OldValueDic {get;set;}
        /// <summary>
        /// Description: Monitors display type  
        /// </summary>
        private void Initialize()
        {
            // DisplayType is monitored only on Modbus connections. On any other connection
            // _DisplayType stays 0 and the feature reports false.
            if (this._Device.IsFeatureEnabled("IsModbus"))
            {
                AddMonitoredItem("DisplayType", "FeatureKeyCode", true);
            }
        }
        /// <summary>
        /// Description Monitors Display Type of Wi-Fi GALRAVIO
        /// </summary>
        /// <param name="itemValueCollection"></param>
        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {
            if (itemValueCollection.Contains("DisplayType") && itemValueCollection["DisplayType"].Value != null)
            {
                // A failed parse writes 0 into _DisplayType, which replaces the last good value
                // and turns the feature off.
                short.TryParse(itemValueCollection["DisplayType"].Value.ToString(), out _DisplayType);
            }
        }
        #region IFeature Members
        /// <summary>
        /// Description Returns true if DisplayType is 2
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool IsFeatureEnabled(string name)
        {
            // Only display type 2 counts as Wi-Fi.
            return _DisplayType == 2;
        }
        #endregion
    }
}
