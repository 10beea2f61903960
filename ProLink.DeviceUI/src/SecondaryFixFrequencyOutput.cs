/*
 * Fixes and releases the secondary frequency output of a device, choosing Modbus, simulation or
 * HART from device features. FixFreq and UnFixFreq return a success flag plus a result text,
 * "Sucess" on success, which the secondary mediator compares against. On Modbus, fixing writes
 * FO2FixedValue, sets the fixed-mode item, waits, and reads PresentOutput2Frequency back to
 * confirm. Over HART only FO2FixedValue is written, and unfixing writes 0 to it. Only UnFixFreq
 * catches exceptions.
 */
using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using System;

namespace ProLink.DeviceUI
{
    public class SecondaryFixFrequencyOutput
    {
        #region Property

        /// <summary>
        /// Set once by the constructor; every read and write goes through it.
        /// </summary>
        readonly ClientNDDADevice _device = null;

        readonly Logger log = LogManager.GetCurrentClassLogger();

        #endregion

        public SecondaryFixFrequencyOutput(ClientNDDADevice device)
        {
            
            _device = device;
        }

        public bool FixFreq(object fixValue,out string errorInfo)
        {
            bool fixFlag = false;

            errorInfo = string.Empty;

            // Modbus is tested first, so a Modbus device in simulation still goes through the real
            // Modbus writes.
            if (_device.IsFeatureEnabled("IsModbus"))
            {
                fixFlag = FixFreqModbus(fixValue);
            }
            else
            {
                if (_device.IsFeatureEnabled("IsSimulation"))
                {
                    
                    // Simulation on a non-Modbus device returns success at once without writing
                    // anything.
                    fixFlag = true; errorInfo = "Sucess"; return fixFlag;                   
                }
                else
                {
                    fixFlag = FixFreqHart(fixValue);
                }
            }
            // Failure yields "FailtoFix" here, unlike the "Fail" text from UnFixFreq.
            if (!fixFlag)
            {
                errorInfo = "FailtoFix";
            }
            if (fixFlag)
            {
                errorInfo = "Sucess";
            }
            return fixFlag;
        }

        /// <summary>
        /// Never throws: an exception is logged and false is returned with errorInfo "Fail".
        /// </summary>
        public bool UnFixFreq(out string errorInfo)
        {
            bool fixFlag = true; errorInfo = string.Empty;

            try
            {
                if (_device.IsFeatureEnabled("IsModbus"))
                {
                    fixFlag = UnFixFreqModbus();
                }

                // For a non-Modbus device in simulation the result is always success, and no HART
                // write is made.
                else if (_device.IsFeatureEnabled("IsSimulation"))
                {
                    fixFlag = true;
                }
                else
                {
                    // Over HART, releasing the output is done by writing 0 as the fixed value; no
                    // mode item is touched.
                    fixFlag = FixFreqHart(0);
                }
                if (fixFlag)
                {
                    errorInfo = "Sucess";
                }

                if (!fixFlag)
                {
                    errorInfo = "Fail";
                }

            }
            catch (Exception e)
            {
                log.Error(e.Message);
                fixFlag = false;
                errorInfo = "Fail";
            }
            return fixFlag;
        }
        #region Modibus

        private bool FixFreqModbus(object fixValue)
        {
            bool fixFlag = true;
            // The mode item is written only after the fixed value has been accepted; a failed
            // value write skips everything else and returns false.
            StatusCode statusCode = _device.Write("FO2FixedValue", fixValue);

            if (StatusCode.IsGood(statusCode))
            {
                StatusCode setStatusCode = _device.Write("SecondaryFrequencyOutput2FixedMode", true);

                // The 200 ms pause blocks the calling thread before the read-back, and it happens
                // even when the mode write failed.
                System.Threading.Thread.Sleep(200);
                //检查是否设置成功
                if (StatusCode.IsError(setStatusCode))
                {
                    fixFlag = false;
                }

                object readData = null;
                //读取当前的固定值
                StatusCode readStatusCode = _device.Read("PresentOutput2Frequency",out readData);

                // A failed mode write still lets the read-back run, but fixFlag only moves from
                // true to false, never back.
                if (StatusCode.IsGood(readStatusCode) && readData != null)
                {
                    float curValue = (float)Convert.ToDouble(readData);
                    float fixedValue = (float)Convert.ToDouble(fixValue);

                    float differvalue = curValue - fixedValue;

                    if ((differvalue < -0.01 || differvalue > 0.01) && fixedValue != 0)
                    {
                        fixFlag = false;
                    }
                }
                else
                {
                    fixFlag = false;
                }
            }
            else
            {
                fixFlag = false;
            }

            return fixFlag;
        }

        private bool UnFixFreqModbus()
        {
            bool fixFlag = true;

            // After the 0.0 value, the mode item is written as in FixFreqModbus; either write
            // failing gives false, and no pause or read-back follows.
            StatusCode statusCode = _device.Write("FO2FixedValue",0.0);
            if (StatusCode.IsGood(statusCode))
            {
                StatusCode setStatusCode = _device.Write("SecondaryFrequencyOutput2FixedMode", true);
                if (StatusCode.IsError(setStatusCode))
                {
                    fixFlag = false;
                }
            }
            else
            {
                fixFlag = false;
            }
            return fixFlag;
        }
        #endregion

        #region Hart
        private bool FixFreqHart(object fixValue)
        {
            bool fixFlag = true;
            StatusCode statusCode = _device.Write("FO2FixedValue",fixValue);
            // Only IsError marks failure here, whereas the Modbus path requires IsGood for the
            // value write.
            if (StatusCode.IsError(statusCode))
            {
                fixFlag = false;
            }
            return fixFlag;
        }
#endregion
    }
}
