/*
 * Reports which flow type the device's totalizer is configured for. The constructor registers
 * TotalizerConfiguration for monitoring only if the device configuration defines a tag for it. The
 * override parses each non-null value into a short code, and IsFeatureEnabled compares that code
 * with the value for the requested name.
 */
using System;
using System.Collections.Generic;
using ProLink.Core;
using ProLink.Core.Client;

namespace Pelvato.Device
{
    public class TotalizerControlFlow : FeatureBase, IFeature
    {
        private short TotalizerControlCode = 0;

        public Dictionary<string, object> OldValueDic { get; set; }

        public Dictionary<string, object> CurrentValueDic { get; set; }

        public TotalizerControlFlow(string value, ClientNDDADevice device) : base(value, device)
        {
            // Without the tag nothing is registered, the code stays 0 and every query returns
            // false.
            if (device.NDDADeviceConfiguration.GetDataItemTag("TotalizerConfiguration") != null)
            {
                Initialize();
            }
        }

        private void Initialize()
        {
            AddMonitoredItemforRF("TotalizerConfiguration", "license_state_0", true);
        }

        protected override void OnMonitoredRFItemValueChanged(ItemValueCollection itemValueCollection)
        {
            base.OnMonitoredRFItemValueChanged(itemValueCollection);

            if (itemValueCollection.Contains("TotalizerConfiguration"))
            {
                if (itemValueCollection["TotalizerConfiguration"].Value != null)
                {
                    // Text that fails to parse as short stores 0, which matches none of the four
                    // names.
                    short.TryParse(itemValueCollection["TotalizerConfiguration"].Value.ToString(), out TotalizerControlCode);

                }
            }
        }
        public bool IsFeatureEnabled(string name)
        {
            bool bval = false;
            switch (name)
            {
                // Code 1 is volume, 2 velocity, 3 mass and 4 corrected volume; other codes and
                // unknown names return false.
                case "IsMassFlowTotalizer":
                    bval = (TotalizerControlCode == 3);
                    break;
                case "IsVolumeFlowTotalizer":
                    bval = (TotalizerControlCode == 1);
                    break;
                case "IsVelocityFlowTotalizer":
                    bval = (TotalizerControlCode == 2);
                    break;
                case "IsCorrectedVolumeFlowTotalizer":
                    bval = (TotalizerControlCode == 4);
                    break;

            }
            return bval;
        }



    }
}
