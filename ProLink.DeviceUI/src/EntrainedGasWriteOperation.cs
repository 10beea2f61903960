/*
 * Turns the EntrainedGasHandling flag, when edited, into a fixed series of device writes: output
 * fault codes, the digital communication fault action, the calculation update rate and the 100 Hz
 * variable assignment. The series stops at the first rejected write and leaves earlier writes in
 * place. The inherited property grid write then runs. A failed series marks EntrainedGasHandling
 * hot again so it stays pending.
 */
using System;
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    public class EntrainedGasWriteOperation : PropertyGridWriteHotItemsOperation
    {
        #region Const Values
        /// <summary>
        /// Values written to the device by WriteEntrainedgasitems; OT_FREQUENCY is compared against
        /// the channel type assignments.
        /// </summary>
        private const int FAULT_CODE_NONE = 4;
        private const int FAULT_CODE_DOWNSCALE = 1;
        private const int FAULT_ACT_NONE = 5;
        private const int UPDATE_HART_SPECIAL = 2;
        private const int UPDATE_SPECIAL = 100;
        private const int PV_MASS_FLOW_RATE = 0;
        private const int OT_FREQUENCY = 1;
        private const int UPDATE_HART_NORMAL = 0;
        private const int UPDATE_NORMAL = 20;
        #endregion Const Values
        public EntrainedGasWriteOperation(IDeviceWidget deviceDataConfiguration) :
            base(deviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            DataItem dataitem = _DeviceWidget.GetItem("EntrainedGasHandling");
            bool result = true;
            if (dataitem != null && dataitem.IsHot)
            {
                result = WriteEntrainedgasitems(dataitem);
            }
            // base.Execute is the left operand, so it runs even when the entrained gas writes
            // failed. True comes back only when both succeed.
            if (base.Execute() && result)
                return true;

            if (!result)
            {
                _DeviceWidget.SetHotItem("EntrainedGasHandling");
            }

            return false;
        }

        /// <summary>
        /// A true flag selects FAULT_CODE_NONE for each output fault code and the special update
        /// rate. A false flag selects FAULT_CODE_DOWNSCALE and the normal rate.
        /// </summary>
        private bool WriteEntrainedgasitems(DataItem item)
        {
            bool value = Convert.ToBoolean(item.Value);

            object faultCodeValue = value ? FAULT_CODE_NONE : FAULT_CODE_DOWNSCALE;
            if (!writeItemstoDevice("PrimaryOutputFaultCode", faultCodeValue))
                return false;

            // The secondary output fault code is written only for device type codes 38, 36 and
            // 361.
            if (_DeviceWidget.Device.Identity.DeviceTypeCode.Equals(38)||
                _DeviceWidget.Device.Identity.DeviceTypeCode.Equals(36) ||
                _DeviceWidget.Device.Identity.DeviceTypeCode.Equals(361))
            {
                faultCodeValue = value ? FAULT_CODE_NONE : FAULT_CODE_DOWNSCALE;
                if (!writeItemstoDevice("SecondaryOutputFaultCode", faultCodeValue))
                    return false;
            }

            if (IsChannelConfiguredToFrequency())
            {
                faultCodeValue = value ? FAULT_CODE_NONE : FAULT_CODE_DOWNSCALE;
                if (!writeItemstoDevice("FrequencyOutputFaultCode", faultCodeValue))
                    return false;
            }

            // The fault action here and the variable assignment below do not depend on the flag.
            faultCodeValue = FAULT_ACT_NONE;
            if (!writeItemstoDevice("DigitalCommFaultActionCode", faultCodeValue))
                return false;

            // With IsHart the rate is UPDATE_HART_SPECIAL or UPDATE_HART_NORMAL; otherwise it is
            // UPDATE_SPECIAL or UPDATE_NORMAL.
            if (_DeviceWidget.Device.IsFeatureEnabled("IsHart"))
            {
                faultCodeValue = value ? UPDATE_HART_SPECIAL : UPDATE_HART_NORMAL;
            }
            else
            {
                faultCodeValue = value ? UPDATE_SPECIAL : UPDATE_NORMAL;
            }
            
            if (!writeItemstoDevice("DSPBasicCalcUpdateRate", faultCodeValue))
                return false;

            if (!writeItemstoDevice("100HzUpdateRateVariableAssignment", PV_MASS_FLOW_RATE))
                return false;

            return true;
        }

        /// <summary>
        /// Writes one named value with a new OperationContext. Only the returned status decides the
        /// result; the item result and diagnostics are not looked at.
        /// </summary>
        private bool writeItemstoDevice(string name, object value)
        {
            ItemResult result = null;
            DiagnosticInfo diagnosticsInfo = null;
            if (!ProLink.Core.StatusCode.IsGood(_DeviceWidget.Device.Write(new OperationContext(), new ItemValue(name, value), out result, out diagnosticsInfo)))
                return false;

            return true;
        }

        /// <summary>
        /// Device types 38, 42 and 52 check channel B, and types 36, 45 and 22 check channel B or
        /// C. Every other type counts as frequency-configured. Example: type 36 with only channel C
        /// set to OT_FREQUENCY gives true.
        /// </summary>
        private bool IsChannelConfiguredToFrequency()
        {
            bool flag = true;
            if (_DeviceWidget.Device.Identity.DeviceTypeCode.Equals(38) || _DeviceWidget.Device.Identity.DeviceTypeCode.Equals(42) || _DeviceWidget.Device.Identity.DeviceTypeCode.Equals(52))
            {
                flag = Device.ReadValue<int>("OutputChannelBTypeAssignment").Equals(OT_FREQUENCY);
            }

            if (_DeviceWidget.Device.Identity.DeviceTypeCode.Equals(36) || _DeviceWidget.Device.Identity.DeviceTypeCode.Equals(45) || _DeviceWidget.Device.Identity.DeviceTypeCode.Equals(22))
            {
                flag = Device.ReadValue<int>("OutputChannelBTypeAssignment").Equals(OT_FREQUENCY) || Device.ReadValue<int>("OutputChannelCTypeAssignment").Equals(OT_FREQUENCY);
            }
            return flag;
        }
    }
}
