using System;
using ProLink.Core;
using ProLink.Core.Client;
using System.Collections.Generic;
namespace GALRAVIO.Device
{
    /// <summary>
    /// Dynamic feature that enable/disable a particular feature based on the presence of ETO 16483
    /// </summary>
    public class IsETO16483Present : FeatureBase, IFeature
    {
        /// <summary>
        /// Whether ETO 16483 is present.
        /// </summary>      
        private bool eto16483;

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
        /// Initializes a new instance of the IsETO16483Present class.
        /// </summary>
        /// <param name="value">Argument of the criteria</param>
        /// <param name="device">Reference to the device</param>
        public IsETO16483Present(string value, ClientNDDADevice device)
            : base(value, device)
        {
            // Reads the register once at construction, so the flag is correct before the first
            // monitored update.
            ETOpresent();
            Initialize();
        }

        private bool ETOpresent()
        {
            // Reads the register again on every query rather than relying on monitoring, so each
            // query costs a device read.
            if (_Device.ReadValue<UInt32>("CEQNumber") == 16483)
            {
                eto16483 = true;
            }
            else
            {
                eto16483 = false;
            }
            return eto16483;
        }  

        private void Initialize()
        {
            AddMonitoredItem("CEQNumber", "FeatureKeyCode", true);
        }

        /// <summary>
        /// Determines whether [is feature enabled for CM] [the specified name].
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>True if ETO 16483 is present otherwise False.</returns>
        public bool IsFeatureEnabled(string name)
        {
            // Refreshes the value before answering, which keeps the result current even if no
            // change event has fired.
            ETOpresent();
            return eto16483;
        }
    }
}
