/*
 * Reports whether the item monitored as "EnableAPI2540" is set, keeping the answer as a cached
 * flag that monitored updates refresh. When the device matches the simulation-or-offline feature
 * set, the answer comes from the device feature obtained as "IsAPIEnabledforCP" instead of the
 * cached flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProLink.Core;
using ProLink.Core.Client;
using System.Windows.Forms;
using ProLink.Core.Configuration;

namespace GALRAVIO.Device
{
    public class IsAPIEnabledforCPFeature : FeatureBase, IFeature
    {

        #region Variables / Properties
        private bool _isAPIEnabledforCP;

        #region Dictionary Properties

        public Dictionary<string, object> OldValueDic { get; set; }
        public Dictionary<string, object> CurrentValueDic { get; set; }
        #endregion

        #endregion

        public IsAPIEnabledforCPFeature(string value, ClientNDDADevice device)
            : base(value, device)
        {
            Initialize();
        }

        private void Initialize()
        {
           this. AddMonitoredItem("EnableAPI2540", "FeatureKeyCode", true);
        }

        public Boolean IsFeatureEnabled(string name)
        {
            // Starts from the cached flag, which is false until the first update arrives; the name
            // argument is not used.
            Boolean isAPIEnabledforCP = _isAPIEnabledforCP;

            if (_Device.IsFeatureSetMatch("IsSimulation Or IsOffline"))
            {
                isAPIEnabledforCP = _Device.GetOrCreateFeature("IsAPIEnabledforCP").IsFeatureEnabled("IsAPIEnabledforCP");
            }
            return isAPIEnabledforCP;
        }

        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {
            if (itemValueCollection.Contains("EnableAPI2540"))
            {
                // Only the integer 1 sets the flag; 0, 2 or any other number clears it.
                if (Convert.ToInt32(itemValueCollection["EnableAPI2540"].Value) == 1)
                {
                    _isAPIEnabledforCP = true;
                }
                else
                {
                    _isAPIEnabledforCP = false;
                }
            }
        }
    }
}
