using System;
using System.Collections.Generic;
using ProLink.Core;
using ProLink.Core.Client;

namespace GALRAVIO.Device
{
    /// <summary>
    /// Dynamic feature that is enabled when an SD card is detected.
    /// </summary>
    public class IsSDCardValidOnLoad : FeatureBase, IFeature
    {
        /// <summary>
        /// Gets or sets the value for OldValueDic property.
        /// </summary>
        public Dictionary<string, object> OldValueDic { get; set; }
        
        /// <summary>
        /// Gets or sets the value for CurrentValueDic property.
        /// </summary>
        public Dictionary<string, object> CurrentValueDic { get; set; }
        /// <summary>
        /// Only presence matters here. A full card still counts as valid, unlike in IsSDCardValid.
        /// </summary>
        private bool SDCardNotDetected;

        /// <summary>
        /// Initializes a new instance of the IsSDCardValidOnLoad class.
        /// </summary>
        /// <param name="value">Argument of the criteria</param>
        /// <param name="device">Reference to the device</param>
        public IsSDCardValidOnLoad(string value, ClientNDDADevice device)
            : base(value, device)
        {            
            Initialize();
        }
        private void Initialize()
        {
            AddMonitoredItem("Register5590Bit6", "FeatureKeyCode", true);          
        }

        /// <summary>
        /// Determines whether the specified feature is enabled.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>True if the feature is enabled</returns>
        public bool IsFeatureEnabled(string name)
        {
            // Reports the card as present until the register says otherwise.
            if (SDCardNotDetected)
            {
                return false;
            }            
            else
            {
                return true;
            }            
        }

        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {
            if (itemValueCollection.Contains("Register5590Bit6"))
            {
                SDCardNotDetected = Convert.ToBoolean(itemValueCollection["Register5590Bit6"].Value);
            }
        }
    }
}
