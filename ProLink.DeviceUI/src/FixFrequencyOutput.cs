using System;
using System.Threading;
using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using DeviceTypeCode = ProLink.Controls.DeviceTypeCode;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// To handle Fixing and Un Fixing of Frequency ControlPoint.
    /// </summary>
    public class FixFrequencyOutput
    {
        private readonly ClientNDDADevice _device;
        private readonly Logger log = LogManager.GetCurrentClassLogger();
       
        /// <summary>
        /// Initializes a new instance of the <see cref="FixFrequencyOutput"/> class.
        /// </summary>
        /// <param name="device">Device is of type ClientNDDADevice</param>
        public FixFrequencyOutput(ClientNDDADevice device)
        {
            _device = device;
        }

        /// <summary>
        /// Performs Fix Frequency action, based on the device parameters.
        /// </summary>
        ///<param name="fixValue">Value to be fixed</param>
        /// <param name="errorInfo">errorinfo</param>
        /// <returns>Returns boolean indicating successful Fix operation</returns>
        public bool FixFreq(object fixValue, out string errorInfo)
        {
            bool isSuccess = false;
            errorInfo = string.Empty;
            // Modbus is checked before simulation, so a simulated Modbus device still writes and
            // reads back through FixFreqModbus.
            if (_device.IsFeatureEnabled("IsModbus"))
            {
                isSuccess = FixFreqModbus(fixValue);
            }
            else
            {
                if (_device.IsFeatureEnabled("IsSimulation"))
                {
                    isSuccess = true;
                    // A simulated non-Modbus device reports success without writing to the device.
                    errorInfo = "Sucess";
                    return isSuccess;
                }
                isSuccess = FixFreqHart(fixValue);
            }
            if (!isSuccess)
            {
                // errorInfo is always "FailtoFix" or "Sucess" when the method returns, so callers
                // can tell a failure from a success.
                errorInfo = "FailtoFix";
            }
            if (isSuccess)
            {
                errorInfo = "Sucess";
            }
            return isSuccess;
        }

        /// <summary>
        /// Performs Un Fix Frequency action, based on the device parameters.
        /// </summary>
        /// <returns>Returns boolean indicating successful Un Fix operation</returns>
        public bool UnFixFreq(out string errorInfo)
        {
            bool isSuccess = true;
            errorInfo = string.Empty;
            try
            {
                if (_device.IsFeatureEnabled("IsModbus"))
                {
                    // The Modbus result is final. The simulation and HART branches below do not
                    // run for a Modbus device.
                    isSuccess = this.UnFixFreqModbus();
                }
                // For a non-Modbus device in simulation the result is always success, and no HART
                // write is made.
                else if (_device.IsFeatureEnabled("IsSimulation"))
                {
                    isSuccess = true;
                }
                else if (_device.Identity.DeviceTypeCode == (int)DeviceTypeCode.LegacyMassTransmitter)
                {
                    // LegacyMassTransmitter is released by writing NaN as the fixed frequency.
                    // Other devices are released by writing 0.
                    isSuccess = FixFreqHart(float.NaN);
                }
                else
                {
                    isSuccess = FixFreqHart(0);
                }

                if (isSuccess)
                {
                    errorInfo = "Sucess";
                }
                if (!isSuccess)
                {
                    errorInfo = "Fail";
                }
            }
            catch (Exception ex)
            {
                // If an exception is thrown, it is logged and the release counts as failed.
                log.Error(ex.Message);
                isSuccess = false;
                errorInfo = "Fail";
            }
            return isSuccess;
        }

        /// <summary>
        /// To Fix frequency for Modbus output
        /// </summary>
        /// <param name="fixValue">fixValue to be fixed</param>
        /// <returns>indicates status of fix operation</returns>
        private bool FixFreqModbus(object fixValue)
        {
            bool isSuccess = true;

            if (StatusCode.IsGood(this._device.Write("FixedFrequency", fixValue)))
            {
                // The fixed value is written before the fix flag, so the output starts from the
                // new frequency.
                StatusCode status = this._device.Write("FixFrequencyOutput", true);

                // The read-back is delayed so the present frequency can settle: 2000 ms for
                // PFPPulseTransmitter, 200 ms for other devices. This blocks the calling thread.
                if (_device.Identity.DeviceTypeCode == (int)DeviceTypeCode.PFPPulseTransmitter)
                {
                    Thread.Sleep(2000);
                }
                else
                {
                    Thread.Sleep(200);
                }

                if (StatusCode.IsError(status))
                {
                    isSuccess = false;
                }
                object presentData = null;

                if (StatusCode.IsGood(this._device.Read("PresentOutputFrequency", out presentData)) && presentData != null)
                {
                    float presentValue = (float)Convert.ToDouble(presentData);
                    float fixedValue = (float)Convert.ToDouble(fixValue);
                    // Read-back tolerance is ±0.01. For example, fixed 100.0 and present 100.005
                    // passes, and present 100.02 fails.
                    float result = presentValue - fixedValue;

                    // A fixed value of 0 skips the tolerance check, so any readable present value
                    // counts as success. A failed or null read still fails.
                    if ((result < -0.01 || result > 0.01) && fixedValue != 0)
                    {
                        isSuccess = false;
                    }
                }
                else
                {
                    isSuccess = false;
                }
            }
            else
            {
                isSuccess = false;
            }
            return isSuccess;
        }

        /// <summary>
        /// To Unfix frequency for Modbus output
        /// </summary>
        /// <returns>indicates status of unfix operation</returns>
        private bool UnFixFreqModbus()
        {
            bool isSuccess = true;
            // Unfix writes 0.0 and then sets the fix flag true, the same order used to fix. There
            // is no delay or read-back.
            if (StatusCode.IsGood(this._device.Write("FixedFrequency", 0.0)))
            {
                if (StatusCode.IsError(this._device.Write("FixFrequencyOutput", true)))
                {
                    isSuccess = false;
                }
            }
            else
            {
                isSuccess = false;
            }

            return isSuccess;
        }

        /// <summary>
        /// To Fix Frequency 
        /// </summary>
        /// <param name="fixValue">fixValue is an Object</param>
        /// <returns>indicates status of fix operation</returns>
        private bool FixFreqHart(object fixValue)
        {
            bool isSuccess = true;

            // For HART only the write status is checked. A warning status counts as success.
            if (StatusCode.IsError(_device.Write("FixedFrequency", fixValue)))
            {
                isSuccess = false;
            }
            return isSuccess;
        }
    }
}
