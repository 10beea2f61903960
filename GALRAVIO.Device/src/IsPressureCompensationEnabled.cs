/*
 * Shows the feature only for live connections that have one of several licensed features or
 * pressure-effect support. IsFeatureEnabled refreshes the pressure effect from a HART device,
 * excludes simulation and offline connection types, then calls GetFeatureStatus, which combines
 * the device's feature flags with the pressure-effect result.
 */
using ProLink.Core;
using ProLink.Core.Client;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GALRAVIO.Device
{
    /// <summary>
    /// Class to enable Pressure compensation canvas in Device Information wizard
    /// </summary>
    public class IsPressureCompensationEnabled : FeatureBase, IFeature
    {
        #region Private Variables
        private bool IsPressureEffectSupported;
        private float pressureEffect;
        #endregion
        #region Public Properties
        public Dictionary<string, object> OldValueDic { get; set; }
        public Dictionary<string, object> CurrentValueDic { get; set; }
        #endregion

        public IsPressureCompensationEnabled(string value, ClientNDDADevice device)
            : base(value, device)
        {
        }
        /// <summary>
        /// Gets the feature status
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool IsFeatureEnabled(string name)
        {
            // This read has to run before GetFeatureStatus, which uses pressureEffect; it runs on
            // every call, so each query reads the device.
            if (_Device.Identity.ConnectionType.Contains("hart"))
            {
                pressureEffect = _Device.ReadValue<float>("SNS_MF_Press_Effect");
            }
            // The && chain stops early, so for simulation or offline connections GetFeatureStatus
            // is not called and IsPressureEffectSupported keeps its previous value. Contains is
            // case-sensitive.
            return !_Device.Identity.ConnectionType.Contains("simulation")
                && !_Device.Identity.ConnectionType.Contains("offline")
                && GetFeatureStatus();
        }
        /// <summary>
        /// Gets the feature status
        /// </summary>
        /// <returns>bool</returns>
        private bool GetFeatureStatus()
        {
            //As "SNS_MF_Press_Effect" parameter is not supported in mbus, "pressureEffect" variable will be zero for mbus.
            IsPressureEffectSupported = _Device.Identity.ConnectionType.Contains("hart") ? pressureEffect != 0 : !_Device.IsFeatureEnabled("IsPressureEffectSupported");
            // Any one true flag enables the feature; for HART a nonzero pressure effect such as
            // 0.0004 is enough, while 0 leaves the decision to the licence flags.
            if (_Device.IsFeatureEnabled("IsAPIFeatureEnabled") ||
                _Device.IsFeatureEnabled("IsTBRFeatureLicensed") ||
                _Device.IsFeatureEnabled("IsNOCFeatureLicensed") ||
                _Device.IsFeatureEnabled("IsTMRTemporarlyLicensed") ||
                _Device.IsFeatureEnabled("IsTMRPermanentlyLicensed") ||
                _Device.IsFeatureEnabled("IsAPMManualOnlyPermanentlyLicensed") ||
                _Device.IsFeatureEnabled("IsAPMManualOnlyTemporarlyLicensed") ||
                IsPressureEffectSupported
                || _Device.IsFeatureEnabled("IsWetGasMeasurementFeatureLicensed")
                           )
            {
                return true;
            }
            return false;
        }
    }
}
