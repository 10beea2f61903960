using ProLink.Core;
using ProLink.Core.Client;
using System.Collections.Generic;
using System;
namespace GALRAVIO.Device
{
    /// <summary>
    /// Feature rule that is enabled when LD optimization is switched on, which means register value
    /// 1 exactly.
    /// </summary>
    public class IsLDOEnabledformSensor : FeatureBase, IFeature
    {
        /// <summary>
        /// Gets or sets the value LDO switch.
        /// </summary>
        private ushort _ldOpt;
        #region IFeature properties
        /// <summary>
        /// Gets or sets the value for OldValueDic property.
        /// </summary>
        public Dictionary<string, object> OldValueDic { get; set; }

        /// <summary>
        /// Gets or sets the value for CurrentValueDic property.
        /// </summary>
        public Dictionary<string, object> CurrentValueDic { get; set; }
        #endregion IFeature properties

        /// <summary>
        /// Initializes a new instance of the IsLDOEnabledformSensor class.
        /// </summary>
        /// <param name="value">Argument of the criteria</param>
        /// <param name="device">Reference to the device</param>
        public IsLDOEnabledformSensor(string value, ClientNDDADevice device)
            : base(value, device)
        {
            Initialize();
        }       

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        private void Initialize()
        {
            // The connection type check is case-sensitive, so "HART" would still start monitoring.
            // On HART links no value is monitored, and _ldOpt stays 0.
            if(!_Device.Identity.ConnectionType.Contains("hart")){
            AddMonitoredItem("EnableDisableLDOptimization", "FeatureKeyCode", true);
            }
        }

        /// <summary>
        /// Determines whether [is feature enabled for IsLDOEnabledformSensor] [the specified name].
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>True if LD optimization is enabled otherwise False.</returns>
        public bool IsFeatureEnabled(string name)
        {
            // Only the feature name "IsLDOEnabledformSensor" can return true. Any other name
            // returns false.
            if(name=="IsLDOEnabledformSensor" && _ldOpt==1)
                return true;
            else
                return false;
        }

        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {
            if (itemValueCollection.Contains("EnableDisableLDOptimization"))
            {
                _ldOpt = Convert.ToUInt16(itemValueCollection["EnableDisableLDOptimization"].Value);
            }
        }
    }
}
