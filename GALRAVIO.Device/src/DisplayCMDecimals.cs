using System;
using System.Collections.Generic;
using ProLink.Core;
using ProLink.Core.Client;

namespace GALRAVIO.Device
{
    /// <summary>
    /// Dynamic feature that gets enabled based on CM density measurement setting
    /// </summary>
    public class DisplayCMDecimals : FeatureBase, IFeature
    {        
        /// <summary>
        /// The configured mode to match. A null or non-numeric value leaves it at 0.
        /// </summary>
        private readonly int _Argument;
        private bool ReadCMDensityMode;
        /// <summary>
        /// Gets or sets the value for OldValueDic property.
        /// </summary>
        public Dictionary<string, object> OldValueDic { get; set; }
        
        /// <summary>
        /// Gets or sets the value for CurrentValueDic property.
        /// </summary>
        public Dictionary<string, object> CurrentValueDic { get; set; }       
       

        /// <summary>
        /// Initializes a new instance of the <see cref="DisplayCMDecimals"/> class.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="device">The device.</param>
        public DisplayCMDecimals(string value, ClientNDDADevice device)
            : base(value, device)
        {
            if (value != null)
            {
                // On a failed parse, TryParse sets _Argument to 0, so the rule then matches mode
                // 0.
                int.TryParse(value, out _Argument);
            }
            Initialize();
        }

        private void Initialize()
        {
            AddMonitoredItem("EnhancedDensityMode", "FeatureKeyCode", true);
        }

        /// <summary>
        /// Called when a monitored item value changes to allow to process other items
        /// </summary>
        /// <param name="itemValueCollection">The item value collection.</param>
        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {
            if (itemValueCollection.Contains("EnhancedDensityMode"))
            {
                // For example, with an argument of "2" the feature is on only while
                // EnhancedDensityMode reads 2.
                if (Convert.ToInt32(itemValueCollection["EnhancedDensityMode"].Value) == _Argument)
                {
                    ReadCMDensityMode = true;
                    
                }
                else
                {
                    ReadCMDensityMode = false;
                }               
            }
        }
        /// <summary>
        /// Determines whether [is feature enabled for CM] [the specified name].
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>True if the enhanced density mode matches the argument otherwise False.</returns>
        public bool IsFeatureEnabled(string name)
        {
            return ReadCMDensityMode;
        }
    }
}
