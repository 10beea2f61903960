/*
 * Serves several wet gas related feature names from one object, answering each from values cached
 * out of monitored-item notifications. The constructor checks once whether the device is HART; for
 * a non-HART device it registers each of four items only if the device configuration defines a tag
 * for it. Notifications update just the fields whose items they carry, and IsFeatureEnabled maps
 * the requested name onto those fields. On a HART device nothing is registered and every name
 * reports false.
 */
using ProLink.Core;
using ProLink.Core.Client;
using System;
using System.Collections.Generic;

namespace GALRAVIO.Device
{
    public class IsWetGasMeasurementFeature : FeatureBase, IFeature, IDisposable
    {
        #region Declarations
        /// <summary>
        /// These defaults apply until a notification arrives: with correction mode and temperature
        /// source at 0, IsWetGasCorrectionModeDisabled and IsTemperatureSourceStatic report true on
        /// a non-HART device before any update.
        /// </summary>
        bool IsPressureCompEnabled = false;
        bool IsWetGasMeasurement = false;
        int CurrentValueOfParameter = 0;
        int TemperaturesourceValue = 0;
        bool _IsHART;
        #endregion

        public Dictionary<string, object> OldValueDic { get; set; }

        public Dictionary<string, object> CurrentValueDic { get; set; }

        public IsWetGasMeasurementFeature(string value, ClientNDDADevice device)
         : base(value, device)
        {
            Initialize();
        }

        private void Initialize()
        {
            // Read once here and never refreshed, so a later change in the HART state does not
            // alter registrations or answers.
            _IsHART = _Device.IsFeatureEnabled("IsHart");
            if (!_IsHART)
            {
                if (_Device.NDDADeviceConfiguration.GetDataItemTag("EnableWetGasMeasurement") != null)
                    base.AddMonitoredItem("EnableWetGasMeasurement", "FeatureKeyCode");
                if (_Device.NDDADeviceConfiguration.GetDataItemTag("WetGasCorrectionMode") != null)
                    base.AddMonitoredItem("WetGasCorrectionMode", "FeatureKeyCode");
                if (_Device.NDDADeviceConfiguration.GetDataItemTag("EnableCoriolisPressureComp") != null)
                    base.AddMonitoredItem("EnableCoriolisPressureComp", "FeatureKeyCode");
                if (_Device.NDDADeviceConfiguration.GetDataItemTag("TemparatureSource_Gen5") != null)
                    base.AddMonitoredItem("TemparatureSource_Gen5", "FeatureKeyCode");
            }
        }

        public bool IsFeatureEnabled(string name)
        {
            bool status = false;
            if (!_IsHART)
            {
                switch (name)
                {
                    case "IsWetGasMeasurement":
                        status = IsWetGasMeasurement;
                        break;

                    case "IsWetGasFeatureEnabled":
                        // Needs both the cached enable flag and the license check, which is
                        // queried from the device on every call.
                        status = IsWetGasMeasurement && _Device.IsFeatureEnabled("IsWetGasMeasurementFeatureLicensed");
                        break;

                    case "IsWetGasCorrectionModeDisabled":
                        // WetGasCorrectionMode selects one of three names: 0, 1 and 2 each make
                        // exactly one true, so mode 2 gives IsZenbeLioEmpiricalMode true and the
                        // other two false, while any other mode makes all three false.
                        status = (CurrentValueOfParameter == 0);
                        break;

                    case "IsWellTestDataInputMode":
                        status = CurrentValueOfParameter == 1;
                        break;

                    case "IsZenbeLioEmpiricalMode":
                        status = CurrentValueOfParameter == 2;
                        break;

                    case "IsPressureCompensation":
                        status = IsPressureCompEnabled;
                        break;

                    case "IsTemperatureSourceStatic":
                        status = TemperaturesourceValue == 0;
                        break;

                    // Unknown names fall through and return false.
                    default:
                        break;
                }
            }

            return status;
        }

        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {
            if (itemValueCollection.Contains("EnableWetGasMeasurement"))

            {

                IsWetGasMeasurement = Convert.ToBoolean(itemValueCollection["EnableWetGasMeasurement"].Value);
            }
            if (itemValueCollection.Contains("WetGasCorrectionMode"))

            {
                CurrentValueOfParameter = Convert.ToInt32(itemValueCollection["WetGasCorrectionMode"].Value);
            }
            if(itemValueCollection.Contains("EnableCoriolisPressureComp"))
            {
                IsPressureCompEnabled = Convert.ToBoolean(itemValueCollection["EnableCoriolisPressureComp"].Value);
            }
            if (itemValueCollection.Contains("TemparatureSource_Gen5"))
            {
                TemperaturesourceValue = Convert.ToInt32(itemValueCollection["TemparatureSource_Gen5"].Value);
            }
        }
    }
}
