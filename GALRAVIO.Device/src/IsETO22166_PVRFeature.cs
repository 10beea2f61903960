/*
 * Decides whether the 22166/22701 feature applies to the connected device, using one of two
 * detection paths chosen once in Initialize. With software revision 77 or later and CP revision 43
 * or later, only FeatureKeyCode is monitored, and IsFeatureEnabled recomputes the flag on every
 * call. Otherwise, four CEQ-related tags are monitored and the change handler sets the flag. In
 * HART mode neither path updates the flag, so the last stored value is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProLink.Core;
using ProLink.Core.Client;

namespace GALRAVIO.Device
{
    /// <summary>
    /// Feature which is used to check current device is ETO22166 or 22701
    /// </summary>
    public class IsETO22166_PVRFeature : FeatureBase, IFeature
    {
        bool IsETO22166 = false;//by default false
        /// <summary>
        /// Read once in Initialize, so Initialize and IsFeatureEnabled always pick the same path.
        /// </summary>
        int CpRevision;
        ushort featureKeyCode;
        public Dictionary<string, object> OldValueDic { get; set; }
        public Dictionary<string, object> CurrentValueDic { get; set; }

        public IsETO22166_PVRFeature(string value, ClientNDDADevice device)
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
                // All three tags must arrive in the same change set; a partial set leaves the flag
                // unchanged.
                if (itemValueCollection.Contains("CPCEQNumber") && itemValueCollection.Contains("CEQNumber") && itemValueCollection.Contains("DeviceTypeCodeForAttachedCore"))
                {
                    ushort v1 = Convert.ToUInt16(itemValueCollection["CPCEQNumber"].Value);
                    ushort v2 = Convert.ToUInt16(itemValueCollection["CEQNumber"].Value);
                    ushort v3 = Convert.ToUInt16(itemValueCollection["DeviceTypeCodeForAttachedCore"].Value);//5700
                    // Example: CEQNumber 23065, attached core type 50 and CPCEQNumber 22701
                    // enables the feature regardless of EnableMVDTBR.
                    if (v2 == 23065 && Convert.ToInt32(v3) == 50 && (v1 == 22166 || v1 == 22701))
                    {
                        IsETO22166 = true;
                    }
                    else if (itemValueCollection.Contains("EnableMVDTBR") && (itemValueCollection["EnableMVDTBR"].Value != null))
                    {
                        // When the direct match fails, EnableMVDTBR decides. With the same
                        // CEQNumber and core type it enables the feature, and any other
                        // combination clears it. Without a non-null EnableMVDTBR, the flag keeps
                        // its previous value.
                        bool IsEnableMVDTBR = Convert.ToBoolean(itemValueCollection["EnableMVDTBR"].Value);
                        if ((v2 == 23065 && Convert.ToInt32(v3) == 50) && IsEnableMVDTBR)
                        {//50 is for meter 5700
                            IsETO22166 = true;
                        }
                        else
                        {
                            IsETO22166 = false;
                        }
                    }
                }
                if (itemValueCollection.Contains("FeatureKeyCode") && itemValueCollection["FeatureKeyCode"].Value != null)
                {
                    // On a failed parse, TryParse sets featureKeyCode to 0, so the bit test in
                    // IsFeatureEnabled then fails.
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
                AddMonitoredItem("CEQNumber", "FeatureKeyCode", true);
                AddMonitoredItem("DeviceTypeCodeForAttachedCore", "FeatureKeyCode", true);
                AddMonitoredItem("CPCEQNumber", "FeatureKeyCode", true);
                AddMonitoredItem("EnableMVDTBR", "FeatureKeyCode", true);
            }
        }

        /// <summary>
        /// method to return the values as whether current configured device is ETO22166 or 22701 and not in ECP box
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool IsFeatureEnabled(string name)
        {
            if (!_Device.IsFeatureEnabled("IsHart"))
            {
                if (_Device.Identity.SoftwareRevision >= 77 && CpRevision >= 43)
                {
                    // Bit 1024 (0x0400) selects this feature, and IsHart7Enabled must also be on.
                    // For example, a key code of 0x1400 passes the bit test and 0x1000 does not.
                    if ((featureKeyCode & 1024) > 0 && _Device.IsFeatureEnabled("IsHart7Enabled"))
                        IsETO22166 = true;
                    else
                        IsETO22166 = false;
                }
            }
            return IsETO22166;
        }
    }
}
