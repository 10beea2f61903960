/*
 * Fixes and releases the tertiary milliamp output, following the same flow as FixMilliamp2 but
 * with the Tertiary items. On Modbus it writes TertiaryMAOFixedValue, switches
 * TertiaryMAO3FixedMode on, waits 200 ms and checks TertiaryMAOActualValue against the request. On
 * HART it sends the same two-item batch for every device type. FixMA and UnFixMA report "Sucess"
 * or "FailtoFix" through an out string, and they return success without writing when a non-Modbus
 * device has the IsSimulation feature. FixMilliamp3Mediator calls UnFixMA when its widget closes.
 */
using ProLink;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using System;
using NLog;

namespace ProLink.DeviceUI
{
    public class FixMilliamp3
    {
        /// <summary>
        /// Device that every read and write goes through; set once by the constructor.
        /// </summary>
        private readonly ClientNDDADevice _device;
        readonly Logger log = LogManager.GetCurrentClassLogger();

        public FixMilliamp3(ClientNDDADevice device)
        {
            _device = device;
        }

        #region EX1000新修改界面
        /// <summary>
        /// Modbus devices skip the simulation check and are always written to; exceptions from the
        /// device reach the caller.
        /// </summary>
        public bool FixMA(object fixValue, out string errorInfo)
        {
            bool result = false;
            errorInfo = string.Empty;
            var deviceType = _device.Identity.DeviceTypeCode;
            if (_device.IsFeatureEnabled("IsModbus"))
            {
                result = FixMAModbus(fixValue);
            }
            else
            {
                if (_device.IsFeatureEnabled("IsSimulation"))
                {
                    errorInfo = "Sucess";
                    return true;
                }
                // FixMaHart fails on any non-good status whichever flag it gets, so true here does
                // not change the result.
                result = FixMaHart(fixValue, true);
            }

            if (result == false)
            {
                errorInfo = "FailtoFix";
            }
            else
            {
                errorInfo = "Sucess";
            }
            return result;
        }

        /// <summary>
        /// Result starts true; if an exception is thrown, it is logged and the method returns
        /// false with errorInfo set to the failure text.
        /// </summary>
        public bool UnFixMA(out string errorInfo)
        {
            bool result = true;
            errorInfo = string.Empty;
            try
            {
                var deviceType = _device.Identity.DeviceTypeCode;
                if (_device.IsFeatureEnabled("IsModbus"))
                {
                    result = UnFixMAModbus();
                }
                else
                {
                    if (_device.IsFeatureEnabled("IsSimulation"))
                    {
                        errorInfo = "Sucess";
                        return true;
                    }
                    // Over HART, releasing writes the same primary fix item with an int 0 as its
                    // value.
                    result = UnFixMaHart();
                }

                if (result == false)
                {
                    errorInfo = "FailtoFix";
                }
                else
                {
                    errorInfo = "Sucess";
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
                result = false;
                errorInfo = "FailtoFix";
            }
            return result;
        }

        /// <summary>
        /// True only if the fixed-value write is good, the mode write is not an error, and the
        /// read-back is within 0.01 of the request.
        /// </summary>
        private bool FixMAModbus(object fixeingValue)
        {
            bool result = true;
            // 输入Fixmilliamp值 观察
            if (StatusCode.IsGood(_device.Write("TertiaryMAOFixedValue",
                                               fixeingValue)))
            {
                // Select milliamps to fix.
                var status = _device.Write("TertiaryMAO3FixedMode", true);

                //Let the mA settle for a bit.
                System.Threading.Thread.Sleep(200);

                // Checked after the sleep, so the read-back still runs even when the mode write
                // failed.
                if (StatusCode.IsError(status))
                {
                    result = false;
                }
                object value = null;

                if (StatusCode.IsGood(_device.Read("TertiaryMAOActualValue", out value)) && value != null)
                {
                    float number1 = 0;
                    float number2 = 0;

                    number1 = (float)Convert.ToDouble(value);
                    number2 = (float)Convert.ToDouble(fixeingValue);
                    float dValue = 0;
                    dValue = number1 - number2;
                    // Example: requesting 4.0 and reading 4.008 passes with a difference of 0.008;
                    // reading 3.98 gives -0.02 and fails. A request of 0 skips the check entirely.
                    if ((dValue < -0.01 || dValue > 0.01) && number2 != 0)
                    {
                        result = false;
                    }
                }
                else
                {
                    // A failed read or a null value counts as failure even when both writes
                    // succeeded.
                    result = false;
                }

            }
            else
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Writes a double zero as the fixed value, then sets TertiaryMAO3FixedMode to true for
        /// every device type, with no read-back.
        /// </summary>
        private bool UnFixMAModbus()
        {
            StatusCode statusCode = null;
            bool result = true;
            int deviceType = _device.Identity.DeviceTypeCode;
            // 输入Fixmilliamp值 观察
            statusCode = _device.Write("TertiaryMAOFixedValue", (double)0);
            if (StatusCode.IsGood(statusCode))
            {
                // Select milliamps to fix.
                statusCode = _device.Write("TertiaryMAO3FixedMode", true);
                // Only an error status fails here; a status that is neither good nor an error
                // counts as success.
                if (StatusCode.IsError(statusCode))
                {
                    result = false;
                }
            }
            else
            {
                result = false;
            }
            return result;
        }

        #region
        /// <summary>
        /// Sends AnalogOutValue = 2, then FixCurrentFromPrimaryMAO = the value, in one batched
        /// write and in that order; the out results are discarded.
        /// </summary>
        private bool FixMaHart(object fixeingValue, bool CanDisplayRejectedMsg)
        {
            StatusCode statusCode = null;
            bool result = true;
            int selectmA = 2;
            ItemValueCollection writes = new ItemValueCollection();
            ItemValue value;
            value = new ItemValue { Name = "AnalogOutValue", Value = selectmA };
            writes.Add(value);
            value = new ItemValue { Name = "FixCurrentFromPrimaryMAO", Value = fixeingValue };
            writes.Add(value);

            statusCode = _device.Write(new OperationContext(), writes, out _, out _);

            //We can use this to determine old EX1000
            //using old loop test method since they do not support the new command split
            if ((!StatusCode.IsGood(statusCode)) & CanDisplayRejectedMsg)
            {
                return false;
            }
            else if ((!StatusCode.IsGood(statusCode)) && !CanDisplayRejectedMsg)
            {
                return false;
            }
            return result;
        }

        /// <summary>
        /// Reuses the fix batch with an int 0 as the value, for every device type.
        /// </summary>
        private bool UnFixMaHart()
        {
            return FixMaHart(0, false);
        }
        #endregion EX1000新修改界面
    }
}
#endregion
