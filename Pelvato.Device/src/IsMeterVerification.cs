/*
 * Caches the MeterVerification item through the RF monitoring callback. It reports enabled only
 * when that value is 1, whatever name is passed in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProLink.Core;
using ProLink.Core.Client;

namespace Pelvato.Device
{
    /// <summary>
    /// Feature Implementation of whether device license can do Meter Verification
    /// </summary>
    public class IsMeterVerification : FeatureBase, IFeature, IDisposable
    {
        public Dictionary<string, object> OldValueDic { get; set; }
        public Dictionary<string, object> CurrentValueDic { get; set; }
        /// <summary>
        /// -1 until the first monitored value arrives, so the feature reads as disabled before
        /// then.
        /// </summary>
        private int _MeterVerification = -1;
        public IsMeterVerification(string value, ClientNDDADevice device)
            : base(value, device)
        {
            Initialize();
        }
        
        private void Initialize()
        {
            AddMonitoredItemforRF("MeterVerification", "license_state_0", true);
        }

        protected override void OnMonitoredRFItemValueChanged(ItemValueCollection itemValueCollection)
        {
            base.OnMonitoredRFItemValueChanged(itemValueCollection);
            if (itemValueCollection.Contains("MeterVerification"))
            {
                if (itemValueCollection["MeterVerification"].Value != null)
                {
                    // Convert.ToInt16 throws on non-numeric text, unlike the Int32.TryParse used
                    // by similar features; a null value keeps the cached one.
                    _MeterVerification = Convert.ToInt16(itemValueCollection["MeterVerification"].Value);
                }
            }
        }
        
        /// <returns>returns true if user selected option is 1 (ON) else false</returns>
        public new bool IsFeatureEnabled(string name)
        {
            return _MeterVerification == 1;
        }
    }
}
