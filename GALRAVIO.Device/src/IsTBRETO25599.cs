/*
 * Monitors "CEQNumber" and reports true only while it equals 25599. The item is monitored only
 * when the configuration defines that tag and the "IsHart" feature is off; otherwise the flag
 * stays false.
 */
using ProLink.Core;
using ProLink.Core.Client;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GALRAVIO.Device
{
    public class IsTBRETO25599 : FeatureBase, IFeature
    {
        private Boolean IsTbrEto25599Enabled;
         public Dictionary<string, object> OldValueDic { get; set; }
         public Dictionary<string, object> CurrentValueDic { get; set; }
      
        public IsTBRETO25599(string value, ClientNDDADevice device) : base(value, device)
        {
            // Both conditions must hold before any item is registered, so HART devices never
            // update the flag.
            if (device.NDDADeviceConfiguration.GetDataItemTag("CEQNumber") != null && _Device.IsFeatureEnabled("IsHart") == false)
            {
                Initialize();
            }
        }

        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {

            if (itemValueCollection.Contains("CEQNumber"))
            {
                // Only the exact value 25599 enables the flag. Values outside 0 to 65535 or
                // non-numeric text make Convert.ToUInt16 throw.
                if ((Convert.ToUInt16(itemValueCollection["CEQNumber"].Value) == 25599))
                {
                    IsTbrEto25599Enabled = true;
                }
                else
                {
                    IsTbrEto25599Enabled = false;
                }
            }
        }

        void Initialize()
        {
            AddMonitoredItem("CEQNumber", "FeatureKeyCode", true);
        }

        public Boolean IsFeatureEnabled(string name)
        {
            return IsTbrEto25599Enabled;
        }
    }
}
