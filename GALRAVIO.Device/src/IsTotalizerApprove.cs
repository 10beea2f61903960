/*
 * Decides whether a totalizer should be shown, based on a value item named by the caller plus the
 * EnableAPI2540 and EnableEnhancedDensity flags. The constructor registers all three items. Every
 * update refreshes whichever values it carries, then re-evaluates the switch using the cached
 * values. IsFeatureEnabled returns the last result for any name.
 */
using System;
using System.Collections.Generic;
using ProLink.Core;
using ProLink.Core.Client;

namespace GALRAVIO.Device
{
    /// <summary>
    /// Totalizer Approved
    /// </summary>
    public class IsTotalizerApprove : FeatureBase, IFeature
    {
        #region Variable Members
        /// <summary>
        /// The starting value 999 matches no case, so ShowTotalizer stays false until the value
        /// item has arrived.
        /// </summary>
        ushort TotalizerValue = 999;
        bool ShowTotalizer = false;
        bool EnableAPI = false;
        bool EnableCM = false;
        #endregion Variable Members

        #region Properties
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
        #endregion Properties
        #region Constructor
        /// <summary>
        /// Totalizer Approve
        /// </summary>
        /// <param name="value"></param>
        /// <param name="device"></param>
        public IsTotalizerApprove(string value, ClientNDDADevice device)
            : base(value, device)
        {
            // The first monitored item is named by the constructor's value argument, so the caller
            // chooses which item selects the case.
            AddMonitoredItem(value, "FeatureKeyCode", true);
            AddMonitoredItem("EnableAPI2540", "FeatureKeyCode", true);
            AddMonitoredItem("EnableEnhancedDensity", "FeatureKeyCode", true);
        }
        #endregion Constructor

        #region Private Function
        /// <summary>
        /// TotalizerApprove method
        /// </summary>
        /// <param name="itemValueCollection"></param>
        private void TotalizerApprove(ItemValueCollection itemValueCollection)
        {
            // Values are cached across updates. An update carrying only EnableAPI2540 is
            // re-evaluated against the last TotalizerValue.
            if (itemValueCollection.Contains(value))
            {
                TotalizerValue = Convert.ToUInt16(itemValueCollection[value].Value);
            }
            if (itemValueCollection.Contains("EnableAPI2540"))
            {
                EnableAPI = Convert.ToBoolean(itemValueCollection["EnableAPI2540"].Value);
            }
            if (itemValueCollection.Contains("EnableEnhancedDensity"))
            {
                EnableCM = Convert.ToBoolean(itemValueCollection["EnableEnhancedDensity"].Value);
            }
            // Reset before the switch, so a value outside the cases, or a condition that fails,
            // hides the totalizer.
            ShowTotalizer = false;
            // Each case tests one code or a group of codes. Codes not listed leave the totalizer
            // hidden.
            switch (TotalizerValue)
            {
                // The device's Liquid feature is queried when the update arrives, not when
                // IsFeatureEnabled is called.
                case 5:
                    if (_Device.IsFeatureEnabled("Liquid"))
                    {
                        ShowTotalizer = true;
                    }
                    break;

                // Codes 0 and 91 always show the totalizer.
                case 0:
                case 91:
                    ShowTotalizer = true;
                    break;

                // Example: code 26 with EnableEnhancedDensity true shows the totalizer. A later
                // update setting that flag false hides it again.
                case 23:
                case 26:
                case 29:
                    {
                        if (EnableCM)
                        {
                            ShowTotalizer = true;
                        }
                    }
                    break;

                // Code 16 shows the totalizer only while EnableAPI2540 is true.
                case 16:
                    {
                        if (EnableAPI)
                        {
                            ShowTotalizer = true;
                        }
                    }
                    break;

                // Code 62 depends on the device's Gas feature at update time.
                case 62:
                    if (_Device.IsFeatureEnabled("Gas"))
                    {
                        ShowTotalizer = true;
                    }
                    break;

                // All ten codes here share one license check.
                case 73:
                case 75:
                case 78:
                case 81:
                case 188:
                case 189:
                case 190:
                case 210:
                case 212:
                case 230:
                    {
                        // The device evaluates the whole license expression, and any match shows
                        // the totalizer.
                        if (_Device.IsFeatureSetMatch("(IsTBRFeatureLicensed Or IsNOCFeatureLicensed Or IsTMRTemporarlyLicensed Or IsTMRPermanentlyLicensed Or IsNOCMultiWellLicensed Or IsAPMManualOnlyPermanentlyLicensed Or IsAPMManualOnlyTemporarlyLicensed) Or IsWetGasMeasurementFeatureLicensed Or (Not IsAPMManualOnlyPermanentlyLicensed And Not IsAPMManualOnlyTemporarlyLicensed) And (IsNOCMultiWellLicensed Or IsNOCPhaseAdvisorFeature)"))
                        {
                            ShowTotalizer = true;
                        }
                    }
                    break;
            }
        }
        #endregion Private Function

        #region  Function Member
        /// <summary>
        /// IsFeatureEnabled
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool IsFeatureEnabled(string name)
        {
            // The name argument is ignored. The result is whatever the last update computed.
            return ShowTotalizer;
        }
        #endregion Function Member

        #region Event Handling
        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {
            TotalizerApprove(itemValueCollection);
        }
        #endregion Event
    }
}
