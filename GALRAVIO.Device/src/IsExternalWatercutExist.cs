using System.Collections.Generic;
using ProLink.Core;
using ProLink.Core.Client;

namespace GALRAVIO.Device
{
    /// <summary>
    /// Feature rule that is enabled only while the milliamp input source code equals 74.
    /// </summary>
    public class IsExternalWatercutExist : FeatureBase, IFeature
    {
        /// <summary>
        /// Stays 0 until the first update, so the feature starts disabled.
        /// </summary>
        private int _maInput;
        /// <summary>
        /// Gets or sets the value for OldValueDic property.
        /// </summary>
        public Dictionary<string, object> OldValueDic { get; set; }

        /// <summary>
        /// Gets or sets the value for CurrentValueDic property.
        /// </summary>
        public Dictionary<string, object> CurrentValueDic { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="IsExternalWatercutExist"/> class.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="device">The device.</param>
        public IsExternalWatercutExist(string value, ClientNDDADevice device)
            : base(value, device)
        {
            Initialize();
        }

        private void Initialize()
        {
            AddMonitoredItem("MilliampInputSource", "FeatureKeyCode", true);
        }

        /// <summary>
        /// Determines whether the specified feature is enabled.
        /// </summary>
        /// <param name="name">The feature name.</param>
        /// <returns>
        /// <c>true</c> if the feature is enabled otherwise, <c>false</c>.
        /// </returns>
        public bool IsFeatureEnabled(string name)
        {
            bool isEnabled = false;
            if(_maInput==74)
            {
            isEnabled = true;
            }
            return isEnabled;
        }

        /// <summary>
        /// Called when [monitored item value changed].
        /// </summary>
        /// <param name="itemValueCollection">The item value collection.</param>
        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {
            if (itemValueCollection.Contains("MilliampInputSource"))
            {
                _maInput = System.Convert.ToInt32(itemValueCollection["MilliampInputSource"].Value);
            }
        }
    }   
   
}
