using System;
using System.Collections.Generic;
using System.Linq;
using ProLink.Core;
using ProLink.Core.Client;

namespace GALRAVIO.Device
{
    /// <summary>
    /// Feature which is used to check current device is ETO18922
    /// </summary>
    public class IsETO18922_TMRECPFeature : FeatureBase, IFeature
    {
        bool IsTMRECPFeature = false;//by default false
        public Dictionary<string, object> OldValueDic { get; set; }
        public Dictionary<string, object> CurrentValueDic { get; set; }

        public IsETO18922_TMRECPFeature(string value, ClientNDDADevice device)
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
                // Only CEQ 18922 sets the flag.
                if (v2 == 18922)
                {
                    IsTMRECPFeature = true;
                }
                else
                {
                    IsTMRECPFeature = false;
                }
            }
        }

        /// <summary>
        /// method to initialize
        /// </summary>
        private void Initialize()
        {
            // In HART mode nothing is monitored, so the flag stays false.
            if (!_Device.IsFeatureEnabled("IsHart"))
            {
                AddMonitoredItem("CEQNumber", "FeatureKeyCode", true);
            }
        }

        /// <summary>
        /// method to return the values as whether current configured device is ETO18922 and in ECP box
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool IsFeatureEnabled(string name)
        {
            return IsTMRECPFeature;
        }
    }
}
