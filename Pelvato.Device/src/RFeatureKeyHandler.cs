/*
 * Answers a set of licence and configuration questions from five monitored device items.
 * Initialize registers the items, and the RF value-change override caches each non-null value into
 * its own field. IsFeatureEnabled maps each known name to a test on those fields: bit tests on the
 * licence word, equality tests on compensation mode, process fluid and pressure-loss values, or
 * the temperature flag. Unknown names return false, and fields keep their last value between
 * updates.
 */
using System;
using System.Collections.Generic;
using ProLink.Core;
using ProLink.Core.Client;

namespace Pelvato.Device
{
    public class RFeatureKeyHandler : FeatureBase, IFeature
    {
        private bool _FeatureEnable = false;
        private int actualCompensation = 0;
        /// <summary>
        /// Licence bit word taken from license_state_0; IsFeatureEnabled tests bits 0x01, 0x02 and
        /// 0x04.
        /// </summary>
        private ushort featureKeyCode = 0;
        private int processFluid = 0;
        private bool temperatureMode = false;
        /// <summary>
        /// Defaults to 0, which IsGoToAlarm reads as true before any LossOfPressure value arrives.
        /// </summary>
        private int goToAlarm = 0;

        public Dictionary<string, object> OldValueDic { get; set; }

        public Dictionary<string, object> CurrentValueDic { get; set; }

        public RFeatureKeyHandler(string value, ClientNDDADevice device) : base(value, device)
        {
            Initialize();
        }

        private void Initialize()
        {
            AddMonitoredItemforRF("ActualCompensationMode", "license_state_0", true);
            AddMonitoredItemforRF("license_state_0", "license_state_0", true);
            AddMonitoredItemforRF("ProcessFluidmv", "license_state_0", true);
            AddMonitoredItemforRF("TemperatureMode", "license_state_0", true);
            AddMonitoredItemforRF("LossOfPressure", "license_state_0", true);
        }

        protected override void OnMonitoredRFItemValueChanged(ItemValueCollection itemValueCollection)
        {
            base.OnMonitoredItemValueChanged(itemValueCollection);

            if (itemValueCollection.Contains("ActualCompensationMode"))
            {
                if (itemValueCollection["ActualCompensationMode"].Value != null)
                {
                    // For each int or ushort item, text that fails to parse makes TryParse store
                    // 0, so an unparsable ActualCompensationMode reads as no compensation.
                    int.TryParse(itemValueCollection["ActualCompensationMode"].Value.ToString(), out actualCompensation);
                }
            }
            if (itemValueCollection.Contains("license_state_0"))
            {
                if (itemValueCollection["license_state_0"].Value != null)
                {
                    ushort.TryParse(itemValueCollection["license_state_0"].Value.ToString(), out featureKeyCode);
                }
            }
            if (itemValueCollection.Contains("ProcessFluidmv"))
            {
                if (itemValueCollection["ProcessFluidmv"].Value != null  )
                {
                    int.TryParse(itemValueCollection["ProcessFluidmv"].Value.ToString(), out processFluid);
                }
            }
            if (itemValueCollection.Contains("TemperatureMode"))
            {
                if (itemValueCollection["TemperatureMode"].Value != null)
                {
                    temperatureMode = Convert.ToBoolean(itemValueCollection["TemperatureMode"].Value);
                }
            }

            if (itemValueCollection.Contains("LossOfPressure"))
            {
                if (itemValueCollection["LossOfPressure"].Value != null)
                {
                    int.TryParse(itemValueCollection["LossOfPressure"].Value.ToString(), out goToAlarm);
                }
            }
        }
        public bool IsFeatureEnabled(string name)
        {
            // Cleared before the switch so that an unmatched name returns false instead of the
            // previous result.
            _FeatureEnable = false;
            switch (name)
            {
                case "IsElapsedTimeMeterFeatureLicensed"://ET
                    // Example: featureKeyCode 6 (binary 110) has 0x04 and 0x02 set, so elapsed
                    // time and pressure compensation are licensed while 0x01 is clear.
                    _FeatureEnable = (0x04 & featureKeyCode) != 0;
                    break;

                case "IsPressureCompensationLicensed"://CP
                    _FeatureEnable = (0x02 & featureKeyCode) != 0;
                    break;

                case "IsProcessFluidCompSteam"://CP and CF
                    _FeatureEnable = (processFluid == 2);
                    break;

                case "IsWithTemperatureSensor"://CT
                    _FeatureEnable = temperatureMode;
                    break;

                case "IsWithPressureCompensation"://PC
                    // ActualCompensationMode selects exactly one of the four compensation answers:
                    // 0 none, 1 temperature, 2 pressure, 3 both. Any other value makes all four
                    // false.
                    _FeatureEnable = (actualCompensation == 2);//ActualCompensationMode = 2 PC
                    break;

                case "IsWithTemperatureCompensation"://TC
                    _FeatureEnable = (actualCompensation == 1);//ActualCompensationMode = 1 TC
                    break;

                case "IsWithPressureAndTemperatureCompensation"://PTC
                    _FeatureEnable = (actualCompensation == 3);//ActualCompensationMode = 3 PTC
                    break;

                case "IsWithNoneCompensation"://None
                    _FeatureEnable = (actualCompensation == 0);//ActualCompensationMode = 0 None
                    break;

                case "IsSmartfluidLicensed": //EF 
                    // Smart fluid is also reported as licensed, whatever the licence bits, when
                    // the connection type contains "simulation" or "offline". Contains is
                    // case-sensitive, so "Offline" does not match.
                    if ((0x01 & featureKeyCode) != 0 || (_Device.Identity.ConnectionType.Contains("simulation") || _Device.Identity.ConnectionType.Contains("offline")))
                    {
                        _FeatureEnable = true;
                    }
                    else
                    {
                        _FeatureEnable = false;
                    }

                    break;

                case "IsGoToAlarm":
                    // True when LossOfPressure is 0.
                    _FeatureEnable = (goToAlarm == 0);//pressure loss go to alarm
                    break;
            }
            return _FeatureEnable;
        }

    }
}
