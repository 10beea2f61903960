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
    public class IsGen5FirmwareRevision : FeatureBase, IFeature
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
        /// Initializes a new instance of the IsGen5FirmwareRevision class.
        /// </summary>
        /// <param name="value">Argument of the criteria</param>
        /// <param name="device">Reference to the device</param>
        public IsGen5FirmwareRevision(string value, ClientNDDADevice device)
            : base(value, device)
        {
            // HART links skip the version register, just as IsFirmwareRevisionMatched does.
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
                // Updates the shared identity revision, which IsFeatureEnabled compares below.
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
            UInt16 versionRev = 0;
            if (String.IsNullOrWhiteSpace(this.value))
            {
                // An empty or whitespace value defaults the threshold to 130 and also replaces the
                // stored value.
                this.value = "130";
            }
            // Non-numeric text throws FormatException, and values above 65535 throw
            // OverflowException. Neither is caught here.
            versionRev = Convert.ToUInt16(this.value);
            // Simulated and offline devices bypass the revision check.
            if (_Device.Identity.SoftwareRevision >= versionRev || _Device.IsFeatureEnabled("IsSimulation") ||
               _Device.IsFeatureEnabled("IsOffline"))
            {
                    return true;
            }
          
            return false;
        }
    }
}
