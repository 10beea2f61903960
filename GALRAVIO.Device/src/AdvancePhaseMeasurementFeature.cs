using System;
using System.Collections.Generic;
using System.Linq;
using ProLink.Core;
using ProLink.Core.Client;

namespace GALRAVIO.Device
{
    /// <summary>
    /// Provides a way to control advance phase measurement feature.
    /// </summary>
    public class AdvancePhaseMeasurementFeature : FeatureBase, IFeature
    {
        /// <summary>
        /// The last OutputType register value, which is 0 until the first update.
        /// </summary>
        private int OutputType;
        private bool _IsHART;
        /// <summary>
        /// Gets or sets the value for OldValueDic property.
        /// </summary>
        public Dictionary<string, object> OldValueDic { get; set; }
        
        /// <summary>
        /// Gets or sets the value for CurrentValueDic property.
        /// </summary>
        public Dictionary<string, object> CurrentValueDic { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="AdvancePhaseMeasurementFeature"/> class.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="device">The device.</param>
        public AdvancePhaseMeasurementFeature(string value, ClientNDDADevice device)
            : base(value, device)
        {
            Initialize();
        }

        private void Initialize()
        {
            AddMonitoredItem("OutputType", "FeatureKeyCode", true);
            // The HART flag is captured once at construction and never refreshed.
            _IsHART = _Device.IsFeatureEnabled("IsHart");
        }

        /// <summary>
        /// Determines whether the specified feature is enabled.
        /// </summary>
        /// <param name="name">The feature name.</param>
        /// <returns>
        /// <c>true</c> if the feature is enabled otherwise, <c>false</c>.
        /// </returns>
        public bool IsFeatureEnabled(string name)
        {
            bool isEnabled = false;
            // On HART connections every feature name returns false.
            if (!_IsHART)
            {
                switch (name)
                {
                    case "IsAdvancePhaseMeasurement":
                        if (_Device.IsFeatureEnabled("IsWetGasMeasurementFeatureLicensed"))
                        {
                            // This condition is true for every value, since no number equals both
                            // 0 and 5, so licensed devices always pass.
                            isEnabled = OutputType != 0 || OutputType != 5;
                        }
                        else
                        {
                            isEnabled = OutputType != 0;
                        }
                        break;
                    case "IsNOCPhaseAdvisorFeature":
                        // Types 78 and 79 exclude output type 6, which other devices accept.
                        if (_Device.Identity.DeviceTypeCode == 78 //78 - Coriolis Flow MVD Direct Connect
                            || _Device.Identity.DeviceTypeCode == 79) //79 - ELITE
                        {
                            isEnabled = OutputType == 2 || OutputType == 4;
                        }
                        else
                        {
                            isEnabled = OutputType == 2 || OutputType == 4 || OutputType == 6;
                        }
                        break;
                    case "IsSingleLiquidPhaseAdvisorFeature":
                        isEnabled = OutputType == 1 || OutputType == 3;
                        break;
                    case "IsTMRPhaseAdvisorFeature":
                        isEnabled = OutputType == 5;
                        break;
                    case "IsNOCWithLiquidGasFeature":
                        // Feature names not listed here, and devices other than type 72, stay
                        // false.
                        if (_Device.Identity.DeviceTypeCode == 72)		//72 - F-series 
                        {
                            isEnabled = OutputType == 4;
                        }
                        break;
                }
            }
            return isEnabled;
        }

        /// <summary>
        /// Called when [monitored item value changed].
        /// </summary>
        /// <param name="itemValueCollection">The item value collection.</param>
        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {
            if (itemValueCollection.Contains("OutputType"))
            {
                OutputType = Convert.ToInt32(itemValueCollection["OutputType"].Value);
            }
        }
        
    }
}
