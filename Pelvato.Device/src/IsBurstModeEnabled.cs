/*
 * Keeps the last EnableHARTBurstMode value pushed by the device in a flag and reports that flag as
 * the feature state. The flag is false until a non-null value arrives.
 */
using System;
using System.Collections.Generic;
using NLog;
using ProLink.Core;
using ProLink.Core.Client;

namespace Pelvato.Device
{
    /// <summary>
    /// Class for BurstMode feature for 8800D device
    /// </summary>
    public class IsBurstModeEnabled : FeatureBase, IFeature
    {

        private bool _burstMode;

        public Dictionary<string, object> OldValueDic { get; set; }

        public Dictionary<string, object> CurrentValueDic { get; set; }

        public IsBurstModeEnabled(string value, ClientNDDADevice device) : base(value, device)
        {
            Initialize();
        }

        private void Initialize()
        {
            AddMonitoredItemforRF("EnableHARTBurstMode", "license_state_0", true);
        }

        protected override void OnMonitoredRFItemValueChanged(ItemValueCollection itemValueCollection)
        {
            base.OnMonitoredRFItemValueChanged(itemValueCollection);

            if (itemValueCollection.Contains("EnableHARTBurstMode"))
            {
                if (itemValueCollection["EnableHARTBurstMode"].Value != null)
                {
                    // Convert.ToBoolean accepts "True" or "False" text and treats any non-zero
                    // number as true, but text such as "1" throws FormatException.
                    _burstMode = Convert.ToBoolean(itemValueCollection["EnableHARTBurstMode"].Value);
                }
            }
        }

        public bool IsFeatureEnabled(string name)
        {
            // The requested name is ignored, so every name gets the same answer.
            return (_burstMode == true) ? true : false;
        }
    }

}
