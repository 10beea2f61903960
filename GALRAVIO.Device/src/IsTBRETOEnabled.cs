using System;
using System.Collections.Generic;
using System.Linq;
using ProLink.Core;
using ProLink.Core.Client;

namespace GALRAVIO.Device
{
    public class IsTBRETOEnabled : FeatureBase, IFeature
    {
        bool IsTbrEnabled;
        int featureKeyCode;
        int CpRevision;
        public Dictionary<string, object> OldValueDic { get; set; }
        public Dictionary<string, object> CurrentValueDic { get; set; }

        public IsTBRETOEnabled(string value, ClientNDDADevice device)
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
                //In Hart mode TBR screens are disabled
                if (itemValueCollection.Contains("CEQNumber") && itemValueCollection.Contains("EnableMVDTBR"))
                {
                    // The flag needs EnableMVDTBR to be true and a CEQ of 0 or 23877.
                    bool IsEnableMVDTBR = Convert.ToBoolean(itemValueCollection["EnableMVDTBR"].Value);
                    ushort v1 = Convert.ToUInt16(itemValueCollection["CEQNumber"].Value);
                    IsTbrEnabled = IsEnableMVDTBR && (v1 == 0 || v1 == 23877);
                }
                if (itemValueCollection.Contains("FeatureKeyCode"))
                {
                    featureKeyCode = Convert.ToUInt16(itemValueCollection["FeatureKeyCode"].Value);
                    // The two key codes 0x2204 and 0x2A04 force the flag on here. In
                    // IsFeatureEnabled, bit 8192 (0x2000) is set in both.
                    if (featureKeyCode == 0X2204 || featureKeyCode == 0X2A04)//156 Section 10.2.3 Detection of Charge Pump
                        IsTbrEnabled = true;
                }
            }
        }

        /// <summary>
        /// Method for initialize variable, 
        /// </summary>
        private void Initialize()
        {
            //Turbine Test RO/O is not Functioning with A Rev 50 and FW 3.1.0
            CpRevision = _Device.GetCPRevision();
            // Device type 50 only needs CP revision 43 or later to use the key code path.
            if ((_Device.Identity.SoftwareRevision >= 77 && CpRevision >= 43) || (_Device.Identity.DeviceTypeCode == 50 && CpRevision >= 43))
            {
                AddMonitoredItem("FeatureKeyCode", "FeatureKeyCode", true);
            }
            else
            {
                // CEQNumber and EnableMVDTBR are monitored only if the configuration defines them.
                // Both must arrive together in one update before the flag is re-evaluated.
                if (_Device.NDDADeviceConfiguration.GetDataItemTag("CEQNumber") != null)
                    AddMonitoredItem("CEQNumber", "FeatureKeyCode", true);
                if (_Device.NDDADeviceConfiguration.GetDataItemTag("EnableMVDTBR") != null)
                    AddMonitoredItem("EnableMVDTBR", "FeatureKeyCode", true);
                AddMonitoredItem("Model700SoftwareRevision", "FeatureKeyCode", true);
            }
        }


        /// <summary>
        /// Will say whether the TBR is enabled on current device or not, this Only be true on any of the 202181 and 229587  
        /// </summary>
        /// <param name="name">feature name, we are ignoring it here, i know this is not good idea ,But will do for now</param>
        /// <returns>true if any of the 202181 or  229587 is plugged in </returns>
        public bool IsFeatureEnabled(string name)
        {
            if (!_Device.IsFeatureEnabled("IsHart"))
            {
                //Turbine Test RO/O is not Functioning with A Rev 50 and FW 3.1.0
                if (_Device.Identity.DeviceTypeCode != 50)
                {
                    // For device types other than 50 on newer firmware, the flag comes from bit
                    // 8192 of the key code, and HART 7 must be enabled.
                    if (_Device.Identity.SoftwareRevision >= 77 && CpRevision >= 43)
                    {
                        if ((featureKeyCode & 8192) > 0 && _Device.IsFeatureEnabled("IsHart7Enabled"))
                            IsTbrEnabled = true;
                        else
                            IsTbrEnabled = false;
                    }
                }
                else if (CpRevision >= 43)
                {//50 is for meter 5700
                    // In simulation or offline mode, only a key code of exactly 516 sets the flag.
                    // Any other value leaves the earlier state unchanged.
                    if (_Device.IsFeatureSetMatch("IsSimulation Or IsOffline"))
                    {
                        if (featureKeyCode.ToString() == "516")
                            IsTbrEnabled = true;
                    }
                    else if ((featureKeyCode & 8192) > 0)
                    {
                        //2.8.2.	Section 10.2.3 Detection of Charge Pump Kit
                        //“VALUE&00002000H” is enabled then TBR Test page should be enable otherwise disable.
                        IsTbrEnabled = true;
                    }
                    else
                    {
                        IsTbrEnabled = false;
                    }
                }
            }
            return IsTbrEnabled;
        }
    }
}
