/*
 * Decides whether external water cut applies by combining other device feature checks afresh on
 * every query. No items are monitored and the change handler is empty, so nothing is cached
 * between calls and the name argument is ignored.
 */
using System;
using System.Collections.Generic;
using ProLink.Core;
using ProLink.Core.Client;

namespace GALRAVIO.Device
{
    public class ExternalWaterCutFeature : FeatureBase, IFeature, IDisposable
    {
        #region declarations
        /// <summary>
        /// Check for external watercut is true
        /// </summary>
        private bool showExtWaterCut;
        #endregion
        #region Constructor
        public ExternalWaterCutFeature(string value, ClientNDDADevice device) : base(value, device)
        {
        }
        #endregion
        #region Support method
        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {
        }
        #endregion

        #region IFeature Members
        public Dictionary<string, object> OldValueDic
        {
            get;
            set;
        }

        public Dictionary<string, object> CurrentValueDic
        {
            get;
            set;
        }
        public bool IsFeatureEnabled(string name) 
        {
            
            // True needs the meter verification coil enabled plus either the wet gas feature, or a
            // phase advisor feature set match together with PVR or TBR enabled and no wet gas
            // license; the result is stored in showExtWaterCut and returned.
            if (_Device.IsFeatureEnabled("IsMeterVerificationCoilEnabled") && ((_Device.IsFeatureSetMatch("IsNOCPhaseAdvisorFeature Or IsTMRPhaseAdvisorFeature") && _Device.IsFeatureSetMatch("IsPVRorTBREnabled And Not IsWetGasMeasurementFeatureLicensed")) || _Device.IsFeatureEnabled("IsWetGasFeatureEnabled")))
            {
                showExtWaterCut = true;
            }
            else
            {
                showExtWaterCut = false;
            }
            return showExtWaterCut;
        }
        #endregion
    }
}
