/*
 * Reports which optional capabilities are licensed on the device. On Modbus devices it monitors
 * five separate 0/1 items. Otherwise it monitors license_state_0, which holds one bit per
 * capability. IsModbus is checked again in the callback and in IsFeatureEnabled, so all three
 * steps take the same branch only while that feature's answer stays the same.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProLink.Core;
using ProLink.Core.Client;

namespace Pelvato.Device
{
    public class LicenseKeyFeature8732E : FeatureBase, IFeature, IDisposable
    {
        public Dictionary<string, object> OldValueDic { get; set; }
        public Dictionary<string, object> CurrentValueDic { get; set; }

        /// <summary>
        /// All cached values start at 0, which reports every capability as unlicensed until
        /// monitored values arrive.
        /// </summary>
        private int _licenseValue;
        private int _lineNoise;
        private int _processNoise;
        private int _electrodeCoating;
        private int _meterVerification;
        private int _digitalIo;

        public LicenseKeyFeature8732E(string value, ClientNDDADevice device)
            : base(value, device)
        {
            Initialize();
        }

        private void Initialize()
        {
            // Chooses which items to monitor; only the branch's own fields are ever updated.
            if (_Device.IsFeatureEnabled("IsModbus"))
            {
                AddMonitoredItemforRF("LineNoise", "license_state_0", true);
                AddMonitoredItemforRF("ProcessNoise", "license_state_0", true);
                AddMonitoredItemforRF("ElectrodeCoating", "license_state_0", true);
                AddMonitoredItemforRF("MeterVerification", "license_state_0", true);
                AddMonitoredItemforRF("DigitalIO", "license_state_0", true);
            }
            else
            {
                // Non-Modbus devices monitor the bitmask item alone.
                AddMonitoredItemforRF("license_state_0", "license_state_0", true);
            }
        }

        protected override void OnMonitoredRFItemValueChanged(ItemValueCollection itemValueCollection)
        {
            base.OnMonitoredRFItemValueChanged(itemValueCollection);
            if (_Device.IsFeatureEnabled("IsModbus"))
            {
                if (itemValueCollection.Contains("LineNoise"))
                {
                    if (itemValueCollection["LineNoise"].Value != null)
                    {
                        // Null values keep the previous cache, and Convert.ToInt16 throws on
                        // non-numeric text.
                        _lineNoise = Convert.ToInt16(itemValueCollection["LineNoise"].Value);
                    }
                }

                if (itemValueCollection.Contains("ProcessNoise"))
                {
                    if (itemValueCollection["ProcessNoise"].Value != null)
                    {
                        _processNoise = Convert.ToInt16(itemValueCollection["ProcessNoise"].Value);
                    }
                }

                if (itemValueCollection.Contains("ElectrodeCoating"))
                {
                    if (itemValueCollection["ElectrodeCoating"].Value != null)
                    {
                        _electrodeCoating = Convert.ToInt16(itemValueCollection["ElectrodeCoating"].Value);
                    }
                }

                if (itemValueCollection.Contains("MeterVerification"))
                {
                    if (itemValueCollection["MeterVerification"].Value != null)
                    {
                        _meterVerification = Convert.ToInt16(itemValueCollection["MeterVerification"].Value);
                    }
                }

                if (itemValueCollection.Contains("DigitalIO"))
                {
                    if (itemValueCollection["DigitalIO"].Value != null)
                    {
                        _digitalIo = Convert.ToInt16(itemValueCollection["DigitalIO"].Value);
                    }   
                }
            }
            else
            {
                if (itemValueCollection.Contains("license_state_0"))
                {
                    if (itemValueCollection["license_state_0"].Value != null)
                    {
                        // If parsing fails, TryParse stores 0, which clears every license bit.
                        Int32.TryParse(itemValueCollection["license_state_0"].Value.ToString(), out _licenseValue);
                    }
                }
            }
        }

        /// <summary>
        /// Unrecognised names return false on both paths.
        /// </summary>
        public bool IsFeatureEnabled(string name)
        {
            var result = false;

            if (_Device.IsFeatureEnabled("IsModbus"))
            {
                switch (name)
                {
                    case "IsLineNoiseLicensed":
                        result = _lineNoise == 1 ? true : false;
                        break;
                    case "IsProcessNoiseLicensed":
                        result = _processNoise == 1 ? true : false;
                        break;
                    case "IsElectrodeCoatingLicensed":
                        result = _electrodeCoating == 1 ? true : false;
                        break;
                    case "IsMeterVerificationLicensed":
                        result = _meterVerification == 1 ? true : false;
                        break;
                    case "IsDigitalIOLicensed":
                        result = _digitalIo == 1 ? true : false;
                        break;
                }
            }
            else
            {
                // Bit layout: 0x01 process noise, 0x02 line noise, 0x04 digital I/O, 0x08 meter
                // verification, 0x10 electrode coating. For example, 0x0B sets bits 0x01, 0x02 and
                // 0x08, so process noise, line noise and meter verification are licensed, while
                // digital I/O and electrode coating are not.
                switch (name)
                {
                    case "IsLineNoiseLicensed":
                        result = (_licenseValue & 0x02) == 0x02 ? true : false;
                        break;
                    case "IsProcessNoiseLicensed":
                        result = (_licenseValue & 0x01) == 0x01 ? true : false;
                        break;
                    case "IsElectrodeCoatingLicensed":
                        result = (_licenseValue & 0x10) == 0x10 ? true : false;
                        break;
                    case "IsMeterVerificationLicensed":
                        result = (_licenseValue & 0x08) == 0x08 ? true : false;
                        break;
                    case "IsDigitalIOLicensed":
                        result = (_licenseValue & 0x04) == 0x04 ? true : false;
                        break;

                }
            }


            return result;
        }
    }
}
