/*
 * Tracks the mode of the first digital I/O channel and, on device type 0x3D from vendor 0x26,
 * three extra input and output option items. Values arrive through the RF monitoring callback and
 * are cached as integers. IsFeatureEnabled answers several named questions from that cache.
 */
using System;
using System.Collections.Generic;
using ProLink.Core;
using ProLink.Core.Client;

namespace Pelvato.Device
{
    public class IsDIDO1Enabled : FeatureBase, IFeature, IDisposable
    {
        public Dictionary<string, object> OldValueDic { get; set; }
        public Dictionary<string, object> CurrentValueDic { get; set; }
        /// <summary>
        /// -1 until a value arrives. Because Int32.TryParse writes 0 when parsing fails, an
        /// unparseable value replaces this with 0.
        /// </summary>
        private int _DIDO1 = -1;
        private int _DIDO1_8782 = -1;
        private int _DI_8782 = -1;
        private int _DO2_8782 = -1;


        public IsDIDO1Enabled(string value, ClientNDDADevice device)
            : base(value, device)
        {
            Initialize();
        }
        
        private void Initialize()
        {
            AddMonitoredItemforRF("dio_ctrl_1", "license_state_0",true);
            // The option items exist only for this device type and vendor pair; on other devices
            // their fields stay -1.
            if(_Device.Identity.DeviceTypeCode ==0x3D && _Device.Identity.VendorCode == 0x26)
            {
                AddMonitoredItemforRF("dio_output_option_1", "license_state_0", true);
                AddMonitoredItemforRF("dio_input_option_1", "license_state_0", true);
                AddMonitoredItemforRF("dio_output_option_2", "license_state_0", true);
            }


        }

        protected override void OnMonitoredRFItemValueChanged(ItemValueCollection itemValueCollection)
        {
            base.OnMonitoredItemValueChanged(itemValueCollection);
            if (itemValueCollection.Contains("dio_ctrl_1"))
            {
                if (itemValueCollection["dio_ctrl_1"].Value != null)
                {
                    Int32.TryParse(itemValueCollection["dio_ctrl_1"].Value.ToString(), out _DIDO1);
                }
            }
            if (itemValueCollection.Contains("dio_output_option_1"))
            {
                if (itemValueCollection["dio_output_option_1"].Value != null)
                {
                    Int32.TryParse(itemValueCollection["dio_output_option_1"].Value.ToString(), out _DIDO1_8782);
                }
            }
            if (itemValueCollection.Contains("dio_input_option_1"))
            {
                if (itemValueCollection["dio_input_option_1"].Value != null)
                {
                    Int32.TryParse(itemValueCollection["dio_input_option_1"].Value.ToString(), out _DI_8782);
                }
            }
            if (itemValueCollection.Contains("dio_output_option_2"))
            {
                if (itemValueCollection["dio_output_option_2"].Value != null)
                {
                    Int32.TryParse(itemValueCollection["dio_output_option_2"].Value.ToString(), out _DO2_8782);
                }
            }
        }

        /// <summary>
        /// dio_ctrl_1 equal to 1 means input and equal to 2 means output. The Mode251 cases also
        /// require the matching option not to be 251. An unknown name returns false.
        /// </summary>
        public new bool IsFeatureEnabled(string name)
        {
            var result = false;
            switch (name)
            {
                case "IsDI1Enabled":
                    result = _DIDO1 == 1 ? true : false;
                    break;
                case "IsD01Enabled":
                    result = _DIDO1 == 2 ? true : false;
                    break;
                case "IsDO1Mode251":
                    if (_DIDO1 == 2 && _DIDO1_8782 != 251)
                        result = true;
                    break;
                case "IsDIMode251":
                    if (_DIDO1 == 1 && _DI_8782 != 251)
                        result = true;
                    break;
                // Unlike the other Mode251 cases, this one does not check the channel mode. It is
                // therefore true whenever the option differs from 251, including -1 before any
                // value arrives.
                case "IsDO2Mode251":
                    if (_DO2_8782 != 251)
                        result = true;
                    break;
            }
            return result;
        }
    }
}
