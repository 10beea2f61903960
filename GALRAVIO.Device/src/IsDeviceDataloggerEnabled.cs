/*
 * Caches the "EnableDataLogging" item as a boolean flag. The item is monitored only when the
 * "IsHart" feature is off and the configuration defines that tag; otherwise the flag stays false.
 */
using ProLink.Core;
using ProLink.Core.Client;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GALRAVIO.Device
{
    public class IsDeviceDataloggerEnabled : FeatureBase, IFeature
    {
        #region Variables / Properties

             private Boolean IsDDCEnabled;

        #region Dictionary Properties

        public Dictionary<string, object> OldValueDic { get; set; }
        public Dictionary<string, object> CurrentValueDic { get; set; }
        #endregion

        #endregion

       
        public IsDeviceDataloggerEnabled(string value, ClientNDDADevice device) : base(value, device)
        {
            // Both conditions are checked before Initialize, so a HART device never registers the
            // item, even if it defines the tag.
            if (device.IsFeatureEnabled("IsHart") == false)
            { 
                if (device.NDDADeviceConfiguration.GetDataItemTag("EnableDataLogging") != null)
                {
                    Initialize();
                }
            }
        }

        void Initialize() 
        {
            AddMonitoredItem("EnableDataLogging", "FeatureKeyCode", true);
        }

        public Boolean IsFeatureEnabled(string name)
        {
            return IsDDCEnabled;
        }

        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {
            if (itemValueCollection.Contains("EnableDataLogging"))
            {
                // Convert.ToBoolean maps a nonzero number to true and accepts "True" or "False"
                // text; any other text throws.
                IsDDCEnabled = Convert.ToBoolean(itemValueCollection["EnableDataLogging"].Value);
            }
        }
    }
}
