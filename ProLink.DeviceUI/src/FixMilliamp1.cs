/*
 * Drives the primary mA output into and out of a fixed current, and reports each outcome as a bool
 * plus a status string. Both public methods branch the same way. On a Modbus device they write the
 * value item and the FixCurrentFromPrimaryMAO flag. On any other device a simulated one succeeds
 * without any I/O, and a real one gets a single DoPrimaryMaOutputFix write. Only the Modbus fix
 * reads the output back to check it.
 */
using System;
using ProLink.Core;
using ProLink.Core.Client;
using NLog;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Fixes or releases the primary mA output, choosing Modbus or HART by device feature; the
    /// primary output's counterpart of FixMilliamp2 and FixMilliamp3. The HART path writes the
    /// fix value to DoPrimaryMaOutputFix, as the trim mediators do.
    /// </summary>
    public class FixMilliamp1
    {
        private readonly ClientNDDADevice _device;
        readonly Logger log = LogManager.GetCurrentClassLogger();

        public FixMilliamp1(ClientNDDADevice device)
        {
            _device = device;
        }

        /// <summary>
        /// errorInfo ends as "Sucess" or "FailtoFix", matching the bool; unlike UnFixMA there is no
        /// try/catch, so an exception from the Modbus check reaches the caller.
        /// </summary>
        public bool FixMA(object fixValue, out string errorInfo)
        {
            bool result;
            errorInfo = string.Empty;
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
                result = FixMaHart(fixValue);
            }
            errorInfo = result ? "Sucess" : "FailtoFix";
            return result;
        }

        public bool UnFixMA(out string errorInfo)
        {
            return UnFixMA(out errorInfo, null);
        }

        /// <summary>
        /// Releases the output; on HART, releaseValue (the value the screen was set to, "0") is the
        /// value written, else 0, or NaN for device type 21.
        /// </summary>
        public bool UnFixMA(out string errorInfo, string releaseValue)
        {
            bool result = true;
            errorInfo = string.Empty;
            try
            {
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
                    // The HART value for device type 21 is always NaN, so releaseValue is ignored
                    // there. Otherwise "4.5" gives 4.5f, and null or empty gives 0f. A non-numeric
                    // string throws in Convert.ToSingle, and the catch reports it as FailtoFix.
                    object value = 0f;
                    if (_device.Identity.DeviceTypeCode == 21)
                        value = float.NaN;
                    else if (!string.IsNullOrEmpty(releaseValue))
                        value = Convert.ToSingle(releaseValue);
                    result = FixMaHart(value);
                }
                errorInfo = result ? "Sucess" : "FailtoFix";
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
                result = false;
                errorInfo = "FailtoFix";
            }
            return result;
        }

        private bool FixMAModbus(object fixValue)
        {
            // The value is written first, and a failed write returns before the flag is set.
            if (!StatusCode.IsGood(_device.Write("PrimaryMaOutputFixed", fixValue)))
                return false;
            bool result = !StatusCode.IsError(_device.Write("FixCurrentFromPrimaryMAO", true));
            //Let the mA settle for a bit.
            System.Threading.Thread.Sleep(200);
            object value = null;
            if (StatusCode.IsGood(_device.Read("PrimarymAOutputActual", out value)) && value != null)
            {
                // Example: requested 12 and read 12.005 give a difference of 0.005, which is kept;
                // read 12.02 gives 0.02, which fails. A requested 0 skips the tolerance, and a
                // failed read or a null value always fails.
                float requested = (float)Convert.ToDouble(fixValue);
                float difference = (float)Convert.ToDouble(value) - requested;
                if ((difference < -0.01 || difference > 0.01) && requested != 0)
                    result = false;
            }
            else
            {
                result = false;
            }
            return result;
        }

        private bool UnFixMAModbus()
        {
            if (!StatusCode.IsGood(_device.Write("PrimaryMaOutputFixed", 0.0)))
                return false;
            // The flag is written true, except for device type 21, where it is written false.
            return !StatusCode.IsError(_device.Write("FixCurrentFromPrimaryMAO", _device.Identity.DeviceTypeCode != 21));
        }

        private bool FixMaHart(object fixValue)
        {
            return StatusCode.IsGood(_device.Write("DoPrimaryMaOutputFix", fixValue));
        }
    }
}
