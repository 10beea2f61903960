using System;
using System.Collections.Generic;
using System.Linq;
using ProLink.Core;
using ProLink.Core.Client;

namespace GALRAVIO.Device
{
    public class IsTBRETO25569 : FeatureBase, IFeature
    {
        bool IsTbrEto25569Enabled;
        public Dictionary<string, object> OldValueDic { get; set; }
        public Dictionary<string, object> CurrentValueDic { get; set; }

        public IsTBRETO25569(string value, ClientNDDADevice device)
            : base(value, device)
        {
            // Monitoring is set up only when the CEQNumber tag exists and the device is not in
            // HART mode. Otherwise the flag stays false.
            if (device.NDDADeviceConfiguration.GetDataItemTag("CEQNumber") != null && !_Device.IsFeatureEnabled("IsHart"))
                Initialize();
        }

        /// <summary>
        /// Event which is triggered once tag value is changed
        /// </summary>
        /// <param name="itemValueCollection">tag collection which are monitored</param>
        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {
            if (itemValueCollection.Contains("CEQNumber"))
            {
                ushort v1 = Convert.ToUInt16(itemValueCollection["CEQNumber"].Value);
                // Only CEQ 25569 enables this feature.
                if (v1 == 25569)
                    IsTbrEto25569Enabled = true;
                else
                    IsTbrEto25569Enabled = false;

            }
        }

        /// <summary>
        /// Method for initialize variable, 
        /// </summary>
        private void Initialize()
        {
            AddMonitoredItem("CEQNumber", "FeatureKeyCode", true);
        }


        /// <summary>
        /// Will say whether the TBR is enabled on current device or not, this Only be true on any of the 202181 and 229587  
        /// </summary>
        /// <param name="name">feature name, we are ignoring it here, i know this is not good idea ,But will do for now</param>
        /// <returns>true if any of the 202181 or  229587 is plugged in </returns>
        public bool IsFeatureEnabled(string name)
        {
            return IsTbrEto25569Enabled;

        }
    }
}
