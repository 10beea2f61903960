/*
 * Decides whether general totalizer controls apply by combining other device features. Marine
 * bunkering must be off or paired with an alarm security breach, and the device must be neither
 * frequency-input-only nor offline.
 */
using System.Collections.Generic;
using ProLink.Core;
using ProLink.Core.Client;

namespace GALRAVIO.Device
{
    public class GeneralTotalizerfeature : FeatureBase, IFeature
        {
        #region Constructor

        public GeneralTotalizerfeature(string value, ClientNDDADevice device)
            : base(value, device)
        {
        }
        public Dictionary<string, object> OldValueDic { get; set; }

        public Dictionary<string, object> CurrentValueDic { get; set; }
        #endregion
        #region IsFeatureEnabled
        public bool IsFeatureEnabled(string name)
        {
            // The single & evaluates both queries. Example: MarineBunkering on with the breach off
            // gives false, while MarineBunkering off on an online device that is not
            // frequency-input-only gives true.
            if ((!_Device.IsFeatureEnabled("MarineBunkering") || (_Device.IsFeatureEnabled("IsAlarmSecurityBreachEnabled") & _Device.IsFeatureEnabled("MarineBunkering"))) && !(_Device.IsFeatureEnabled("FrequencyInputOnly")) && !(_Device.IsFeatureEnabled("IsOffline")))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion

    }
}
