/*
 * Mirrors the device's HART_EnableWriteProtection value and reports write protection as on only
 * when that value equals 1. The value arrives through the RF value-change override, whose item
 * Initialize registers.
 */
using System;
using System.Collections.Generic;
using ProLink.Core;
using ProLink.Core.Client;

namespace Pelvato.Device
{
    /// <summary>
    /// Class for ReadOnly feature for 8800D device
    /// </summary>

    public class IsWriteProtected : FeatureBase, IFeature
    {
        public Dictionary<string, object> OldValueDic { get; set; }

        public Dictionary<string, object> CurrentValueDic { get; set; }

        /// <summary>
        /// -1 means no value has been received yet, and it counts as not protected.
        /// </summary>
        private int _WriteProtected = -1;

        public IsWriteProtected(string value, ClientNDDADevice device) : base(value, device)
        {
            Initialize();
        }

        private void Initialize()
        {
            AddMonitoredItemforRF("HART_EnableWriteProtection", "license_state_0", true);
        }

        protected override void OnMonitoredRFItemValueChanged(ItemValueCollection itemValueCollection)
        {
            base.OnMonitoredRFItemValueChanged(itemValueCollection);

            if (itemValueCollection.Contains("HART_EnableWriteProtection"))
            {
                if (itemValueCollection["HART_EnableWriteProtection"].Value != null)
                {
                    // An update without this item, or with a null value, keeps the previous state;
                    // Convert.ToInt16 throws on non-numeric text.
                    _WriteProtected = Convert.ToInt16(itemValueCollection["HART_EnableWriteProtection"].Value);
                }
            }


        }

        public bool IsFeatureEnabled(string name)
        {
            // Every name gets the same answer.
            return (_WriteProtected == 1) ? true : false;
        }
    }




}
