using System;
using System.Collections.Generic;
using ProLink.Core;
using ProLink.Core.Client;

namespace GALRAVIO.Device
{
    /// <summary>
    /// Dynamic feature that is enabled when the user selectable display variable 1 is enabled.
    /// </summary>
    public class EnableDisplayVariable_1 : FeatureBase, IFeature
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
        /// Stays false until the first register value arrives, so the feature starts disabled.
        /// </summary>
        private bool IsEnableDisplayVariable;

        /// <summary>
        /// Initializes a new instance of the EnableDisplayVariable_1 class.
        /// </summary>
        /// <param name="value">Argument of the criteria</param>
        /// <param name="device">Reference to the device</param>
        public EnableDisplayVariable_1(string value, ClientNDDADevice device)
            : base(value, device)
        {            
            Initialize();
        }
        private void Initialize()
        {
            AddMonitoredItem("EnableUserSelectDisplayVariable_1", "FeatureKeyCode", true);
        }

        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {
             if (itemValueCollection.Contains("EnableUserSelectDisplayVariable_1"))
            {
                // Any non-zero register value enables the feature.
                IsEnableDisplayVariable = Convert.ToBoolean(itemValueCollection["EnableUserSelectDisplayVariable_1"].Value);
            }
        }

        /// <summary>
        /// Determines whether the specified feature is enabled.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>True if the feature is enabled</returns>
        public bool IsFeatureEnabled(string name)
        {
            return IsEnableDisplayVariable;
        }
    }
}
