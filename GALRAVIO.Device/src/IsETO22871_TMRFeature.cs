/*
 * Decides whether the 22871 feature applies to the connected device. Initialize reads the CP
 * revision once. For software revision 77 or later with CP revision 43 or later, it monitors only
 * FeatureKeyCode, which IsFeatureEnabled tests on every call. Otherwise, it monitors three
 * CEQ-related tags whose change handler can set the flag. In HART mode neither path changes the
 * flag, so the stored value is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProLink.Core;
using ProLink.Core.Client;

namespace GALRAVIO.Device
{
    /// <summary>
    /// Feature which is used to check current device is ETO22871
    /// </summary>
    public class IsETO22871_TMRFeature : FeatureBase, IFeature
    {
        bool IsETO22871 = false;//by default false
        /// <summary>
        /// Cached once so the path chosen in Initialize matches the one IsFeatureEnabled uses
        /// later.
        /// </summary>
        int CpRevision;
        ushort featureKeyCode;
        public Dictionary<string, object> OldValueDic { get; set; }
        public Dictionary<string, object> CurrentValueDic { get; set; }

        public IsETO22871_TMRFeature(string value, ClientNDDADevice device)
            : base(value, device)
        {
            Initialize();
        }

        /// <summary>
        /// Event which is triggered once tag value is changed
        /// </summary>
        /// <param name="itemValueCollection">tag collection which are monitored</param>
        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {
            if (!_Device.IsFeatureEnabled("IsHart"))
            {
                // All three tags must be in one change set for this check to run.
                if (itemValueCollection.Contains("CPCEQNumber") && itemValueCollection.Contains("CEQNumber") && itemValueCollection.Contains("DeviceTypeCodeForAttachedCore"))
                {
                    ushort v1 = Convert.ToUInt16(itemValueCollection["CPCEQNumber"].Value);
                    ushort v2 = Convert.ToUInt16(itemValueCollection["CEQNumber"].Value);
                    ushort v3 = Convert.ToUInt16(itemValueCollection["DeviceTypeCodeForAttachedCore"].Value);//5700
                    // The flag is set only when CEQNumber is 22871, the attached core type is 50
                    // and CPCEQNumber is 18922 or 22706. Other combinations leave it as it was.
                    if (v2 == 22871 && Convert.ToInt32(v3) == 50)
                    {
                        if (v1 == 18922 || v1 == 22706)
                        {
                            IsETO22871 = true;
                        }
                    }
                }
                if (itemValueCollection.Contains("FeatureKeyCode") && itemValueCollection["FeatureKeyCode"].Value != null)
                {
                    // A failed parse sets featureKeyCode to 0, so the bit test below fails.
                    ushort.TryParse(itemValueCollection["FeatureKeyCode"].Value.ToString(), out featureKeyCode);
                }
            }
        }
        /// <summary>
        /// method to initialize
        /// </summary>
        private void Initialize()
        {
            CpRevision = _Device.GetCPRevision();
            if (_Device.Identity.SoftwareRevision >= 77 && CpRevision >= 43)
            {
                AddMonitoredItem("FeatureKeyCode", "FeatureKeyCode", true);
            }
            else
            {
                AddMonitoredItem("DeviceTypeCodeForAttachedCore", "FeatureKeyCode", true);
                AddMonitoredItem("CEQNumber", "FeatureKeyCode", true);
                AddMonitoredItem("CPCEQNumber", "FeatureKeyCode", true);
            }
        }

        /// <summary>
        /// method to return the values as whether current configured device is ETO22871 and not in ECP box
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool IsFeatureEnabled(string name)
        {
            if (!_Device.IsFeatureEnabled("IsHart"))
            {
                if (_Device.Identity.SoftwareRevision >= 77 && CpRevision >= 43)
                {
                    // Bit 4096 (0x1000) selects this feature, and IsHart7Enabled must also be on.
                    // For example, key code 0x1400 passes the bit test and 0x0400 does not.
                    if ((featureKeyCode & 4096) > 0 && _Device.IsFeatureEnabled("IsHart7Enabled"))
                        IsETO22871 = true;
                    else
                        IsETO22871 = false;
                }
            }
            return IsETO22871;
        }
    }
}
