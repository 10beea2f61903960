/*
 * Answers "IsWithExternalPressureMode" by reading PressureMode from the device on each call and
 * returning true only when it equals 2; any other name returns false.
 */
using System.Collections.Generic;
using ProLink.Core.Client;

namespace Pelvato.Device
{
    /// <summary>
    /// Handlers external pressure and other relatives
    /// </summary>
    public class PressureModeFeature : FeatureBase, IFeature
    {
        private bool _featureEnable = false;
        private int _PressureMode;

        public Dictionary<string, object> OldValueDic { get; set; }

        public Dictionary<string, object> CurrentValueDic { get; set; }

        public PressureModeFeature(string value, ClientNDDADevice device) : base(value, device) { }


        public bool IsFeatureEnabled(string name)
        {
            // Reset first so that a true from an earlier call cannot carry into this result.
            _featureEnable = false;
            _PressureMode = _Device.ReadValue<int>("PressureMode");
            if (name == "IsWithExternalPressureMode" && _Device != null && _PressureMode == 2)
            {
                _featureEnable = true;
            }
            return _featureEnable;
        }



    }
}
