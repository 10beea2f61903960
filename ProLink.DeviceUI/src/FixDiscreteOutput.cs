/*
 * Fixes or releases a discrete output on a connected device and reports the outcome as a boolean
 * plus a short text. FixUnfixDO is the entry point. On devices with the IsModbus feature it first
 * picks the pair of item names for the chosen output with SetFixUnfixDataItems, then writes either
 * the requested state or the reset value 255 through SetFixed or UnFix. Other devices go through
 * FixUnfixDOHart, which sends both items in a single batched write. The two item-name fields carry
 * state between these steps, so they must be set before SetFixed or UnFix run.
 */
using System;
using System.Windows;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Core.UI;
using ProLink.MessageBox;
using StatusCode = ProLink.Core.StatusCode;

namespace ProLink.DeviceUI
{
    public class FixDiscreteOutput
    {
        private readonly ClientNDDADevice _device;
        private readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Item names chosen by SetFixUnfixDataItems and read by SetFixed and UnFix. They stay
        /// empty until a matching output index has been set, and keep their last values when an
        /// unrecognised index arrives.
        /// </summary>
        private string _regFixedValueItem = string.Empty;
        private string _regFixDOCoilItem = string.Empty;

        public FixDiscreteOutput(ClientNDDADevice device)
        {
            _device = device;
        }

        /// <summary>
        /// DOVal selects the output and DOState is either DO_STATE (255) or the value to fix.
        /// errorInfo is always set to Sucess or Fail, and any exception is logged and turned into a
        /// false result.
        /// </summary>
        public bool FixUnfixDO(int DOVal, int DOState, out string errorInfo)
        {
            var status = true;
            errorInfo = string.Empty;
            try
            {
                if (_device.IsFeatureEnabled("IsModbus"))
                {
                    SetFixUnfixDataItems(DOVal);
                    // A state of 255 means unfix; any other value is passed on unchanged as the
                    // fixed value.
                    if (DOState == FixDiscreteOutputState_Value.DO_STATE)
                    {
                        status = UnFix();
                    }
                    else
                    {
                        status = SetFixed(DOState);
                    }
                }
                else
                {
                    status = FixUnfixDOHart(DOVal, DOState);
                }
            

                if (status)
                {
                   
                    errorInfo ="Sucess";
                }

                if (!status)
                {
                    errorInfo ="Fail";
                }



            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
                status = false;
                errorInfo = "Fail";
            }
          
            return status;
        }
        /// <summary>
        /// Maps an output index to the device's item names, with the device type code choosing
        /// between standard and precision items. For example, DOVal 2 on type code 57 yields
        /// PrecisionDO2FixedValue and PrecisionDO2FixOutput, while on type code 65 it yields
        /// DO3FixedValue and FixDiscreteOutput3.
        /// </summary>
        public void SetFixUnfixDataItems(int DOVal)
        {
            switch (DOVal)
            {
                case FixDiscreteOutputState_Value.DO1_VALUE:
                    _regFixedValueItem = "DO1FixedValue";
                    _regFixDOCoilItem = "FixDiscreteOutput1";
                    break;
                case FixDiscreteOutputState_Value.DO2_VALUE:
                    if (_device.Identity.DeviceTypeCode == 57 || _device.Identity.DeviceTypeCode == 59)
                    {
                        _regFixedValueItem = "PrecisionDO1FixedValue";
                        _regFixDOCoilItem = "PrecisionDO1FixOutput";
                    }
                    else
                    {
                        _regFixedValueItem = "DO2FixedValue";
                        _regFixDOCoilItem = "FixDiscreteOutput2";
                    }
                    break;
                case FixDiscreteOutputState_Value.DO3_VALUE:
                    if (_device.Identity.DeviceTypeCode == 65 || _device.Identity.DeviceTypeCode == 70 || _device.Identity.DeviceTypeCode == 71)
                    {
                        _regFixedValueItem = "DO3FixedValue";
                        _regFixDOCoilItem = "FixDiscreteOutput3";
                    }
                    else if (_device.Identity.DeviceTypeCode == 57 || _device.Identity.DeviceTypeCode == 59)
                    {
                        _regFixedValueItem = "PrecisionDO2FixedValue";
                        _regFixDOCoilItem = "PrecisionDO2FixOutput";
                    }
                    else
                    {
                        _regFixedValueItem = "PrecisionDO1FixedValue";
                        _regFixDOCoilItem = "PrecisionDO1FixOutput";
                    }
                    break;
                case FixDiscreteOutputState_Value.PRECISIONDO_VALUE:
                    _regFixedValueItem = "PrecisionDO2FixedValue";
                    _regFixDOCoilItem = "PrecisionDO2FixOutput";
                    break;
                // An unrecognised index leaves the names from the previous call in place.
                default:
                    break;
            }
        }

        /// <summary>
        /// Writes the value first and sets the coil only if that write returned a good status. The
        /// coil write counts as failed only when its status is an error.
        /// </summary>
        private bool SetFixed(int DOVal)
        {
            var status = true;
            if (StatusCode.IsGood(_device.Write(_regFixedValueItem, DOVal)))
            {
                if (StatusCode.IsError(_device.Write(_regFixDOCoilItem, true)))
                {
                    status = false;
                }
            }
            else
            {
                status = false;
            }
            return status;
        }

        private bool UnFix()
        {
            var status = true;
            // Writing 255 to the value item and then setting the coil follows the same two-step
            // order as SetFixed.
            const int i = 255; // Resets the Value
            if (StatusCode.IsGood(_device.Write(_regFixedValueItem, i)))
            {
                if (StatusCode.IsError(_device.Write(_regFixDOCoilItem, true)))
                {
                    status = false;
                }
            }
            else
            {
                status = false;
            }
            return status;
        }

        /// <summary>
        /// Sends the value and state as one batch under the DO1 item names, whatever output index
        /// is given. Only the overall status is checked; the per-item results are not read.
        /// </summary>
        public bool FixUnfixDOHart(int DOVal, int DOState)
        {
            var status = true;
            StatusCode result = null;
            var itemValues = new ItemValueCollection();
            var item = new ItemValue()
            {
                Name = "DO1FixedValue",
                Value = DOVal,
            };
            itemValues.Add(item);
            item = new ItemValue()
            {
                Name = "FixDiscreteOutput1",
                Value = DOState,
            };
            itemValues.Add(item);
            ItemResultCollection deviceItemResults = null;
            DiagnosticInfoCollection deviceDiagnosticInfos = null;
            result = _device.Write(new OperationContext(), itemValues, out deviceItemResults, out deviceDiagnosticInfos);
            // In simulation the write result is ignored and success is returned.
            if (_device.IsFeatureEnabled("IsSimulation")) return status;
            if (StatusCode.IsError(result))
            {
                status = false;
            }
            return status;
        }

    }
}
