/*
 * Mirrors the device's DigitalIO value and reports the discrete-input licence as enabled only when
 * that value is 1. The value is updated through the RF value-change override, whose item
 * Initialize registers.
 */
using System;
using System.Collections.Generic;
using NLog;
using ProLink.Core;
using ProLink.Core.Client;

namespace Pelvato.Device
{
    /// <summary>
    /// Class for DiscreteInputLicense feature 
    /// </summary>
    public class IsDiscreteInputLicense : FeatureBase, IFeature
    {
        public Dictionary<string, object> OldValueDic { get; set; }

        public Dictionary<string, object> CurrentValueDic { get; set; }

        /// <summary>
        /// -1 marks that no value has been received yet, and IsFeatureEnabled treats it as
        /// disabled.
        /// </summary>
        private int _DIOLicense = -1;

        public IsDiscreteInputLicense(string value, ClientNDDADevice device) : base(value, device)
        {
            Initialize();
        }

        private void Initialize()
        {
            AddMonitoredItemforRF("DigitalIO", "license_state_0", true);
        }


        protected override void OnMonitoredRFItemValueChanged(ItemValueCollection itemValueCollection)
        {
            base.OnMonitoredRFItemValueChanged(itemValueCollection);

            if (itemValueCollection.Contains("DigitalIO"))
            {
                if (itemValueCollection["DigitalIO"].Value != null)
                {
                    // Convert.ToInt16 throws on text that is not a number or on a value outside
                    // the short range, rather than keeping the previous value.
                    _DIOLicense = Convert.ToInt16(itemValueCollection["DigitalIO"].Value);
                }
            }



        }

        public bool IsFeatureEnabled(string name)
        {
            // The name is not consulted; 0, -1 or any value other than 1 gives false.
            return (_DIOLicense == 1) ? true : false;
        }

    }
}
