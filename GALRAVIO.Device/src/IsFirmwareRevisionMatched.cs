using System;
using System.Collections.Generic;
using ProLink.Core;
using ProLink.Core.Client;

namespace GALRAVIO.Device
{
    /// <summary>
    /// Dynamic feature that enable/disable a particular feature based on specific device's firmware revision.
    /// </summary>
    /// <remarks>
    /// This criteria doesn't verify hardware's revision
    /// </remarks>
    public class IsFirmwareRevisionMatched : FeatureBase, IFeature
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
        /// Initializes a new instance of the IsFirmwareRevisionMatched class.
        /// </summary>
        /// <param name="value">Argument of the criteria</param>
        /// <param name="device">Reference to the device</param>
        public IsFirmwareRevisionMatched(string value, ClientNDDADevice device)
            : base(value, device)
        {
            // HART connections do not monitor the version register, because IsFeatureEnabled
            // already returns true for them.
            if(!device.IsFeatureEnabled("IsHart")) 
            {
                Initialize();
            }
        }
        private void Initialize()
        {
            AddMonitoredItem("TransmitterSoftwareVersionNumber", "FeatureKeyCode", true);
        }

        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {
            if (itemValueCollection.Contains("TransmitterSoftwareVersionNumber"))
            {
                // Writes the revision into the shared device identity, so other rules that read
                // SoftwareRevision also see this value.
                _Device.Identity.SoftwareRevision = (int)Convert.ToInt16(itemValueCollection["TransmitterSoftwareVersionNumber"].Value);
            }
        }
        
        /// <summary>
        /// Determines whether the specified feature is enabled.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>True if the feature is enabled</returns>
        public bool IsFeatureEnabled(string name)
        {
            // The threshold is fixed at 47, and the constructor value is ignored. Simulated,
            // offline and HART devices always pass.
            if (_Device.Identity.SoftwareRevision >= 47 || _Device.IsFeatureEnabled("IsHart") || _Device.IsFeatureEnabled("IsSimulation") || _Device.IsFeatureEnabled("IsOffline"))
            {
                return true;
            }

            return false;
        }
    }
}
