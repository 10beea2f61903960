/*
 * Decides whether well-test mode is active by classifying the device's "NOCModeState" code. Three
 * related items are monitored whenever the configuration defines that tag; unlike
 * IsContinousModeEnabled, this does not depend on the "IsHart" feature. When any of the three
 * changes, the mode state is read back from the device. In simulation or offline mode, the
 * well-test flag is used directly.
 */
using ProLink.Core;
using ProLink.Core.Client;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GALRAVIO.Device
{
    public class IsWellTestModeEnabled : FeatureBase,IFeature
    {
     #region Variables / Properties

             /// <summary>
             /// False until a monitored update arrives; the name argument of IsFeatureEnabled is
             /// not used.
             /// </summary>
             private Boolean IsWellTestEnabled;

        #region Dictionary Properties

        public Dictionary<string, object> OldValueDic { get; set; }
        public Dictionary<string, object> CurrentValueDic { get; set; }
        #endregion

     #endregion

        public IsWellTestModeEnabled(string value, ClientNDDADevice device)
            :base(value, device)
        {
            if (device.NDDADeviceConfiguration.GetDataItemTag("NOCModeState") != null)
            {
                Initialize();
            }
        }

        void Initialize()
        {
            AddMonitoredItem("NOCModeState", "FeatureKeyCode", true);
            AddMonitoredItem("EnableContinuousRunMode", "FeatureKeyCode", true);
            AddMonitoredItem("EnableWellTestMode", "FeatureKeyCode", true);
        }

        public Boolean IsFeatureEnabled(string name)
        {
            return IsWellTestEnabled;
        }

        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {
            if (_Device.IsFeatureSetMatch("IsSimulation Or IsOffline"))
            {
                if (itemValueCollection.Contains("EnableWellTestMode"))
                {
                    // In simulation or offline mode, the flag mirrors "EnableWellTestMode" as a
                    // boolean.
                    IsWellTestEnabled = Convert.ToBoolean(itemValueCollection["EnableWellTestMode"].Value);                      
                }
            }
            else
            {
                if ((itemValueCollection.Contains("NOCModeState")) || (itemValueCollection.Contains("EnableContinuousRunMode")) || (itemValueCollection.Contains("EnableWellTestMode")))
                {

                    // Any of the three items triggers a fresh read of "NOCModeState", so the
                    // result follows the device's current code and not the changed value.
                    ushort NOCMode = _Device.ReadValue<UInt16>("NOCModeState");

                    // Codes 2, 3, 6, 7 and 8 mean well test, while 0, 1, 4 and 5 give false.
                    // Within 0 to 8 these are the complement of IsContinousModeEnabled's codes; a
                    // code above 8 makes both features false.
                    if (NOCMode == 8 || NOCMode == 6 || NOCMode == 7 || NOCMode == 2 || NOCMode == 3)
                    {
                        IsWellTestEnabled = true;
                    }
                    else
                    {
                        IsWellTestEnabled = false;
                    }

                }
            }
            
        }

    }
}
