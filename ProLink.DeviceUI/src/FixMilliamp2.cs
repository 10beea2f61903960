/*
 * Fixes and releases a secondary milliamp output on the connected device, choosing a Modbus path
 * or a HART path from the device's IsModbus feature flag. FixMA and UnFixMA are the public entry
 * points; each returns a bool and reports the outcome through an out string, either "Sucess" or
 * "FailtoFix". On a non-Modbus device with the IsSimulation feature, both return success without
 * writing anything. The Modbus fix writes the value, turns fixed mode on, waits, and reads the
 * actual output back to check it; the HART fix sends one batch of item writes whose names depend
 * on the device type code. Releasing sends the same writes with a fixed value of zero, or NaN for
 * device type 21 over HART.
 */
using System;
using ProLink.Core;
using ProLink.Core.Client;
using NLog;

namespace ProLink.DeviceUI
{
    public class FixMilliamp2
    {
        /// <summary>
        /// Device that every read and write goes through; set once by the constructor.
        /// </summary>
        private readonly ClientNDDADevice _device;
        readonly Logger log = LogManager.GetCurrentClassLogger();

        public FixMilliamp2(ClientNDDADevice device)
        {
            _device = device;
        }

        #region EX1000新修改界面
        /// <summary>
        /// Only the HART branch checks IsSimulation, so a Modbus device is written to even when
        /// simulated. Exceptions from the device calls are not caught here and reach the caller.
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
                // This early return skips the result check below, so errorInfo is set directly.
                if (_device.IsFeatureEnabled("IsSimulation"))
                {
                    errorInfo = "Sucess";
                    return true;
                }
                // FixMaHart returns false on any non-good status whichever flag is passed, so true
                // here does not change the outcome.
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
        /// Starts true; if an exception is thrown, it is logged and the method returns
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
        /// Returns true only if the fixed-value write is good, the fixed-mode write is not an
        /// error, and the read-back is within 0.01 of the requested value.
        /// </summary>
        private bool FixMAModbus(object fixeingValue)
        {
            bool result = true;
            // 输入Fixmilliamp值 观察
            if (StatusCode.IsGood(_device.Write("SecondaryMaOutputFixed",
                                               fixeingValue)))
            {
                // Select milliamps to fix.
                var status = _device.Write("FixCurrentFromSecondMAO", true);

                //Let the mA settle for a bit.
                System.Threading.Thread.Sleep(200);

                // The mode status is checked after the sleep, so the read-back still runs when
                // switching fixed mode failed; result stays false either way.
                if (StatusCode.IsError(status))
                {
                    result = false;
                }
                object value = null;

                if (StatusCode.IsGood(_device.Read("SecondarymAOutputActual", out value)) && value != null)
                {
                    float number1 = 0;
                    float number2 = 0;

                    number1 = (float)Convert.ToDouble(value);
                    number2 = (float)Convert.ToDouble(fixeingValue);
                    float dValue = 0;
                    dValue = number1 - number2;
                    // Example: requesting 12.0 and reading 12.005 gives dValue 0.005, which
                    // passes; reading 12.02 gives 0.02, which fails. A requested value of 0 skips
                    // the check, so any read-back passes.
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
        /// Writes 0.0 as the fixed value, then sets the fixed-mode flag: false for type code 21 and
        /// true for every other type. No read-back is done.
        /// </summary>
        private bool UnFixMAModbus()
        {
            StatusCode statusCode = null;
            bool result = true;
            int deviceType = _device.Identity.DeviceTypeCode;
            // 输入Fixmilliamp值 观察
            statusCode = _device.Write("SecondaryMaOutputFixed", 0.0);
            if (StatusCode.IsGood(statusCode))
            {
                // Select milliamps to fix.
                if (deviceType == 21)
                {
                    statusCode = _device.Write("FixCurrentFromSecondMAO", false);
                }
                else
                {
                    statusCode = _device.Write("FixCurrentFromSecondMAO", true);
                }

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

        /// <summary>
        /// Chooses item names by device type code and sends them in one batched write. selectmA
        /// starts at 2, becomes 1 for codes 61, 23, 70, 71, 82 and 76, and is written as the
        /// output-select item.
        /// </summary>
        private bool FixMaHart(object fixeingValue, bool CanDisplayRejectedMsg)
        {
            StatusCode statusCode = null;
            bool result = true;
            int selectmA = 2;
            int deviceType = _device.Identity.DeviceTypeCode;
            ItemValueCollection writes = new ItemValueCollection();
            ItemValue value;
            if (deviceType == 61
                 || deviceType == 23
                 || deviceType == 70
                 || deviceType == 71
                 || deviceType == 82
                 || deviceType == 76)
            {
                selectmA = 1;
            }

            // Type 75 gets no select item, so its batch holds only mASecondaryFixvalue.
            if (deviceType == 75)
            {
                value = new ItemValue { Name = "mASecondaryFixvalue", Value = fixeingValue };
            }
            else if (deviceType == 361
                  || deviceType == 37
                  || deviceType == 38
                  || deviceType == 39
                  || deviceType == 42
                  || deviceType == 41
                  || deviceType == 36)
            {
                // For this group the HART revision sets the selector instead: revision 7 gives 1
                // and any other revision gives 2. The branch returns at once and fails only on an
                // error status, not on the IsGood test used below.
                selectmA = (_device.Identity.UniversalHartRevision == 7) ? 1 : 2;
                value = new ItemValue { Name = "AnalogOutValueSecondary", Value = selectmA };
                writes.Add(value);
                value = new ItemValue { Name = "DoSecondaryMAFix", Value = fixeingValue };
                writes.Add(value);
                statusCode = _device.Write(new OperationContext(), writes, out _, out _);
                if (StatusCode.IsError(statusCode))
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                // Default branch: the select item goes in first, and the fix item is added by the
                // shared Add below.
                value = new ItemValue { Name = "AnalogOutValue", Value = selectmA };
                writes.Add(value);
                value = new ItemValue { Name = "FixCurrentFromPrimaryMAO", Value = fixeingValue };
            }
            writes.Add(value);

            // Both out results of the batch write are discarded; only the overall status decides
            // the result.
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
        /// Sends the fix batch again with a release value, so the item choice follows the same
        /// device-type rules as FixMaHart.
        /// </summary>
        private bool UnFixMaHart()
        {
            var dType = _device.Identity.DeviceTypeCode;
            // Stays a boxed int 0 for every type except 21, which gets float.NaN instead.
            object fValue = 0;
            if (dType == 21)
            {
                fValue = float.NaN;
            }
            return FixMaHart(fValue, false);
        }

        #endregion EX1000新修改界面

    }
}
