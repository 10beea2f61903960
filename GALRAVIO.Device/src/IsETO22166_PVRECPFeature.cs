using System;
using System.Collections.Generic;
using System.Linq;
using ProLink.Core;
using ProLink.Core.Client;

namespace GALRAVIO.Device
{
    /// <summary>
    /// Feature which is used to check current device is ETO22166
    /// </summary>
    public class IsETO22166_PVRECPFeature : FeatureBase, IFeature
    {
        bool IsETO22166PvrEcpFeature = false;//by default false
        public Dictionary<string, object> OldValueDic { get; set; }
        public Dictionary<string, object> CurrentValueDic { get; set; }

        public IsETO22166_PVRECPFeature(string value, ClientNDDADevice device)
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
            if (itemValueCollection.Contains("CEQNumber"))
            {
                ushort v2 = Convert.ToUInt16(itemValueCollection["CEQNumber"].Value);
                // Only CEQ 22166 sets the flag. Any other CEQ value clears it.
                if (v2 == 22166)
                {
                    IsETO22166PvrEcpFeature = true;
                }
                else
                {
                    IsETO22166PvrEcpFeature = false;
                }
            }
        }

        /// <summary>
        /// method to initialize
        /// </summary>
        private void Initialize()
        {
            AddMonitoredItem("CEQNumber", "FeatureKeyCode", true);
        }

        /// <summary>
        /// method to return the values as whether current configured device is ETO22166 and in ECP box
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool IsFeatureEnabled(string name)
        {
            return IsETO22166PvrEcpFeature;
        }
    }
}
