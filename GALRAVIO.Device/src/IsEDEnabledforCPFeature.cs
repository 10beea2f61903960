/*
 * Reports whether the item monitored as "EnableEnhancedDensity" is set, keeping the answer as a
 * cached flag that monitored updates refresh. When the device matches the simulation-or-offline
 * feature set, the answer comes from the device feature obtained as "IsEDEnabledforCP" instead.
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
    public class IsEDEnabledforCPFeature : FeatureBase, IFeature
    {

        #region Variables / Properties
              private bool _IsEDEnabledforCP ;

        #region Dictionary Properties

        public Dictionary<string, object> OldValueDic { get; set; }
        public Dictionary<string, object> CurrentValueDic { get; set; }
        #endregion
        #endregion

        public IsEDEnabledforCPFeature(string value, ClientNDDADevice device)
            : base(value, device)
        {
            Initialize();
        }

        private void Initialize()
        {
            AddMonitoredItem("EnableEnhancedDensity", "FeatureKeyCode", true);
        }

        public Boolean IsFeatureEnabled(string name)
        {
            // Starts from the cached flag, which is false until the first update; the name
            // argument is not used.
            Boolean IsEDEnabledforCP = _IsEDEnabledforCP;

            if (_Device.IsFeatureSetMatch("IsSimulation Or IsOffline"))
            {
                IsEDEnabledforCP =  _Device.GetOrCreateFeature("IsEDEnabledforCP").IsFeatureEnabled("IsEDEnabledforCP");
            }
            return IsEDEnabledforCP;
        }

        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {
            if (itemValueCollection.Contains("EnableEnhancedDensity"))
            {
                // The flag becomes true only for the integer 1; 0, 2 or any other number gives
                // false.
                _IsEDEnabledforCP = (Convert.ToInt32(itemValueCollection["EnableEnhancedDensity"].Value) == 1);
            }
        }

    }
}
