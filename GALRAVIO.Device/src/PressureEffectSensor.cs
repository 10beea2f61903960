/*
 * Reports pressure-effect support from the SNS_MF_Press_Effect value on non-HART devices.
 * Initialize subscribes to that item only when the device is not HART, the change handler caches
 * whether the value is zero, and IsFeatureEnabled returns the cached flag.
 */
using ProLink.Core;
using ProLink.Core.Client;
using System;
using System.Collections.Generic;
using System.Linq;


namespace GALRAVIO.Device
{
    public class PressureEffectSensor : FeatureBase, IFeature
    {
        /// <summary>
        /// False until a non-null value arrives, so HART devices, which never subscribe, always
        /// report false.
        /// </summary>
        private bool IsPressureEffectSupported;
        #region Public Properties
        public Dictionary<string, object> CurrentValueDic { get; set; }
        public Dictionary<string, object> OldValueDic { get; set; }
        #endregion
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="value"></param>
        /// <param name="device"></param>
        public PressureEffectSensor(string value, ClientNDDADevice device)
            : base(value, device)
        {
            Initialize();
        }
        /// <summary>
        /// Description: Intialize method will call AddMonitoredItem function only for non-Hart devices
        /// </summary>
        private void Initialize()
        {
            if (!this._Device.IsFeatureEnabled("IsHart"))
            {
                AddMonitoredItem("SNS_MF_Press_Effect", "FeatureKeyCode", true);
            }
        }
        /// <summary>
        /// Description:-OnMonitoredItemValueChanged method monitors SNS_MF_Press_Effect
        /// </summary>
        /// <param name="itemValueCollection"></param>
        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {
            if (itemValueCollection.Contains("SNS_MF_Press_Effect") && itemValueCollection["SNS_MF_Press_Effect"].Value != null)
            {
                float temp;
                // When the text does not parse, TryParse leaves temp at 0, so an unreadable value
                // sets the flag to true; parsing follows the current culture.
                float.TryParse(itemValueCollection["SNS_MF_Press_Effect"].Value.ToString(), out temp);
                // True only for exactly 0; a value of 0.0004 gives false.
                IsPressureEffectSupported = temp == 0;
            }
        }

        #region IFeature Members

        public bool IsFeatureEnabled(string name)
        {
            return IsPressureEffectSupported;
        }

        #endregion
    }
}
