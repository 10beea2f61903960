/*
 * Tracks the reset option of three totalizers through the RF monitoring callback and reports each
 * totalizer as resettable when its option is 1. The three item names map one-to-one to the fields
 * A, B and C and to the three feature names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProLink.Core;
using ProLink.Core.Client;


namespace Pelvato.Device
{
    public class TotalizerFeature8732E : FeatureBase, IFeature, IDisposable
    {
        public Dictionary<string, object> OldValueDic { get; set; }
        public Dictionary<string, object> CurrentValueDic { get; set; }
        /// <summary>
        /// Default 0, so a totalizer reads as not resettable until its option value arrives.
        /// </summary>
        private int _resetA;
        private int _resetB;
        private int _resetC;

        public TotalizerFeature8732E(string value, ClientNDDADevice device)
            : base(value, device)
        {
            Initialize();
        }

        private void Initialize()
        {
            // Each option item is registered against license_state_0 with the same flag that the
            // other features here pass.
            AddMonitoredItemforRF("Totalizer1ResetOptions", "license_state_0", true);
            AddMonitoredItemforRF("Totalizer2ResetOptions", "license_state_0", true);
            AddMonitoredItemforRF("Totalizer3ResetOptions", "license_state_0", true);
        }

        protected override void OnMonitoredRFItemValueChanged(ItemValueCollection itemValueCollection)
        {
            base.OnMonitoredItemValueChanged(itemValueCollection);
            if (itemValueCollection.Contains("Totalizer1ResetOptions"))
            {
                if (itemValueCollection["Totalizer1ResetOptions"].Value != null)
                {
                    // A null value keeps the previous option, while an unparseable one becomes 0
                    // because TryParse writes 0 on failure.
                    Int32.TryParse(itemValueCollection["Totalizer1ResetOptions"].Value.ToString(), out _resetA);
                }
            }

            if (itemValueCollection.Contains("Totalizer2ResetOptions"))
            {
                if (itemValueCollection["Totalizer2ResetOptions"].Value != null)
                {
                    Int32.TryParse(itemValueCollection["Totalizer2ResetOptions"].Value.ToString(), out _resetB);
                }
            }

            if (itemValueCollection.Contains("Totalizer3ResetOptions"))
            {
                if (itemValueCollection["Totalizer3ResetOptions"].Value != null)
                {
                    Int32.TryParse(itemValueCollection["Totalizer3ResetOptions"].Value.ToString(), out _resetC);
                }
            }
        }

        /// <returns>returns true if user selected option is 1 (ON) else false</returns>
        public bool IsFeatureEnabled(string name)
        {
            bool result = false;
            // Any name other than the three listed returns false.
            switch (name)
            {
                case "IsTotalAResettable":
                    result = _resetA == 1 ? true : false;
                    break;
                case "IsTotalBResettable":
                    result = _resetB == 1 ? true : false;
                    break;
                case "IsTotalCResettable":
                    result = _resetC == 1 ? true : false;
                    break;
            }
            return result;
        }
    }
}
