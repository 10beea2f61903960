/*
 * Decides whether continuous mode is active, classifying the device's "NOCModeState" code. Three
 * related items are monitored, but only when the configuration defines that tag and the "IsHart"
 * feature is off. When any of the three changes, the mode state is read back from the device. In
 * simulation or offline mode, the well-test flag is inverted instead.
 */
using ProLink.Core;
using ProLink.Core.Client;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GALRAVIO.Device
{
    public class IsContinousModeEnabled : FeatureBase, IFeature
    {
         #region Variables / Properties

        /// <summary>
        /// Stays false if no items were registered, for example when the tag is absent or "IsHart"
        /// is enabled.
        /// </summary>
        private Boolean _IsContinousModeEnabled;

        #region Dictionary Properties

        public Dictionary<string, object> OldValueDic { get; set; }
        public Dictionary<string, object> CurrentValueDic { get; set; }
        #endregion
        #endregion

    public IsContinousModeEnabled(string value, ClientNDDADevice device)
            : base(value, device)
        {
            if (device.NDDADeviceConfiguration.GetDataItemTag("NOCModeState") != null)
            {
                Initialize();
            }
        }

      private void Initialize()
        {
            if (_Device.IsFeatureEnabled("IsHart") == false)
            {
                AddMonitoredItem("NOCModeState", "FeatureKeyCode", true);
                AddMonitoredItem("EnableContinuousRunMode", "FeatureKeyCode", true);
                AddMonitoredItem("EnableWellTestMode", "FeatureKeyCode", true);
            }

        }

        public Boolean IsFeatureEnabled(string name)
        {
            return _IsContinousModeEnabled;
        }

        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {
            if (_Device.IsFeatureSetMatch("IsSimulation Or IsOffline"))
            {
                if (itemValueCollection.Contains("EnableWellTestMode"))
                {
                    // In simulation or offline mode, continuous mode is the opposite of the
                    // well-test flag, so a true "EnableWellTestMode" gives false.
                    _IsContinousModeEnabled = !Convert.ToBoolean(itemValueCollection["EnableWellTestMode"].Value);
                }
            }
            else
            {
                if ((itemValueCollection.Contains("NOCModeState")) || (itemValueCollection.Contains("EnableContinuousRunMode")) ||
                    (itemValueCollection.Contains("EnableWellTestMode")))
                {

                    // Any of the three items triggers a fresh read of "NOCModeState" instead of
                    // using the changed value, so the result follows the device's current code.
                    int NOCMode = _Device.ReadValue<UInt16>("NOCModeState");

                    // Codes 0, 1, 4 and 5 mean continuous, while 2 or 3 give false. These are the
                    // complement, within 0 to 8, of the codes IsWellTestModeEnabled treats as well
                    // test.
                    if (NOCMode == 0 || NOCMode == 1 || NOCMode == 4 || NOCMode == 5)
                    {
                        _IsContinousModeEnabled = true;
                    }
                    else
                    {
                        _IsContinousModeEnabled = false;
                    }

                }
            }
        }
       
    }
}
