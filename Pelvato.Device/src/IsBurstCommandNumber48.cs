/*
 * Tracks the three burst-message command numbers that the device reports, and answers for each
 * burst slot whether that slot is set to command 48. Initialize registers the three items. The RF
 * value-change override parses each one that arrives into its own ushort field, and
 * IsFeatureEnabled compares the requested slot's field with 48. Every field starts at 0, so each
 * slot reports false until a 48 has been received.
 */
using System;
using System.Collections.Generic;
using NLog;
using ProLink.Core;
using ProLink.Core.Client;

namespace Pelvato.Device
{
    /// <summary>
    /// Class for BurstCommandNumber48 feature for 8800D device
    /// </summary>
    public class IsBurstCommandNumber48 : FeatureBase, IFeature
    {
        /// <summary>
        /// Slot one, fed by burst_command_number; slots two and three come from compat_burst_cmd_1
        /// and compat_burst_cmd_2. Each field keeps its last parsed value between updates.
        /// </summary>
        private ushort _burstMessage1;
        private ushort _burstMessage2;
        private ushort _burstMessage3;

        public Dictionary<string, object> OldValueDic { get; set; }

        public Dictionary<string, object> CurrentValueDic { get; set; }

        public IsBurstCommandNumber48(string value, ClientNDDADevice device) : base(value, device)
        {
            Initialize();
        }

        private void Initialize()
        {
            AddMonitoredItemforRF("burst_command_number", "license_state_0", true);
            AddMonitoredItemforRF("compat_burst_cmd_1", "license_state_0", true);
            AddMonitoredItemforRF("compat_burst_cmd_2", "license_state_0", true);
        }

        protected override void OnMonitoredRFItemValueChanged(ItemValueCollection itemValueCollection)
        {
            base.OnMonitoredRFItemValueChanged(itemValueCollection);

            if (itemValueCollection.Contains("burst_command_number"))
            {
                if (itemValueCollection["burst_command_number"].Value != null)
                {
                    // An update that lacks an item, or holds null for it, leaves that field
                    // untouched. A value that does not parse as ushort makes TryParse write 0, so
                    // "abc" or "70000" clears the slot.
                    ushort.TryParse(itemValueCollection["burst_command_number"].Value.ToString(), out _burstMessage1);
                }
            }
            if (itemValueCollection.Contains("compat_burst_cmd_1"))
            {
                if (itemValueCollection["compat_burst_cmd_1"].Value != null)
                {
                    ushort.TryParse(itemValueCollection["compat_burst_cmd_1"].Value.ToString(), out _burstMessage2);
                }
            }
            if (itemValueCollection.Contains("compat_burst_cmd_2"))
            {
                if (itemValueCollection["compat_burst_cmd_2"].Value != null)
                {
                    ushort.TryParse(itemValueCollection["compat_burst_cmd_2"].Value.ToString(), out _burstMessage3);
                }
            }
        }

        public bool IsFeatureEnabled(string name)
        {
            // Example: with _burstMessage2 = 48 and _burstMessage1 = 3, "IsBurstMessageTwoEnabled"
            // returns true and "IsBurstMessageOneEnabled" returns false; any other name falls
            // through to false.
            if (name == "IsBurstMessageOneEnabled" && _burstMessage1 == 48)
            {
                return true;
            }
            else if (name == "IsBurstMessageTwoEnabled" && _burstMessage2 == 48)
            {
                return true;
            }
            else if (name == "IsBurstMessageThreeEnabled" && _burstMessage3 == 48)
            {
                return true;
            }

            return false;
        }

    }

}
