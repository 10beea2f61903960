using System;
using System.Collections.Generic;
using ProLink.Core;
using ProLink.Core.Client;

namespace GALRAVIO.Device
{
    /// <summary>
    /// Dynamic feature that is enabled when an SD card is detected and not full.
    /// </summary>
    public class IsSDCardValid : FeatureBase, IFeature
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
        /// Each flag holds its register bit. Both start false, so the card counts as valid until
        /// values arrive.
        /// </summary>
        private bool SDCardNotDetected;
        private bool SDCardFull;

        /// <summary>
        /// Initializes a new instance of the IsSDCardValid class.
        /// </summary>
        /// <param name="value">Argument of the criteria</param>
        /// <param name="device">Reference to the device</param>
        public IsSDCardValid(string value, ClientNDDADevice device)
            : base(value, device)
        {
            // Bit 6 of register 5590 is read as "card not detected", and bit 1 of register 5591 as
            // "card full".
            AddMonitoredItem("Register5590Bit6", "FeatureKeyCode", true);
            AddMonitoredItem("Register5591Bit1", "FeatureKeyCode", true);
        }

        /// <summary>
        /// Determines whether the specified feature is enabled.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>True if the feature is enabled</returns>
        public bool IsFeatureEnabled(string name)
        {
            // Both conditions must be clear for the feature to be enabled.
            if (SDCardNotDetected || SDCardFull)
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
            // The two bits are checked independently, because a change may carry only one of them.
            if (itemValueCollection.Contains("Register5590Bit6"))
            {
                SDCardNotDetected = Convert.ToBoolean(itemValueCollection["Register5590Bit6"].Value);
            }
             if (itemValueCollection.Contains("Register5591Bit1"))
            {
                SDCardFull = Convert.ToBoolean(itemValueCollection["Register5591Bit1"].Value);
            }
        }
    }
}
