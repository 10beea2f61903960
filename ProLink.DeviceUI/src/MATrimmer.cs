/*
 * Fixes and trims the device's milliamp output through named reads and writes on the device
 * client. Logical keys such as MA_OUTPUT_FIXED are turned into device variable names through the
 * supplied dictionary before each access. FixMA and SetFixedValue write a value register, set a
 * coil, wait, then read the actual output back and check it. The trims write a coil, after a
 * fixed-value write on some devices. Every method stores its result in one shared status field, so
 * a later call can see the status an earlier one left.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.MessageBox;
using System.Windows;

namespace ProLink.DeviceUI
{
    public class MATrimmer
    {
        /// <summary>
        /// Last status from any method; Trim_4mA and Trim_20mA read it to decide whether to write
        /// their coil.
        /// </summary>
        private StatusCode _statusCode;
        private readonly ClientNDDADevice _device;
        /// <summary>
        /// Maps the logical trim keys to device variable names; the indexer throws
        /// KeyNotFoundException when a key a method needs is absent.
        /// </summary>
        private readonly Dictionary<String, String> _supportedVariables;
        private readonly IResourceProvider _stringProvider;

        public MATrimmer(ClientNDDADevice device, IResourceProvider stringProvider, Dictionary<String, String> supportedVariables)
        {
            _statusCode = StatusCode.Good;
            _device = device;
            _supportedVariables = supportedVariables;
            _stringProvider = stringProvider;
		}

        /// <summary>
        /// Uses the fixed, actual and fix-current entries; the read-back value is dropped and only
        /// the status is returned.
        /// </summary>
        public StatusCode FixMA(float value)
        {
            float actualMAValue;
            _statusCode = SetFixedValue(value, _supportedVariables["MA_OUTPUT_FIXED"], _supportedVariables["MA_OUTPUT_ACTUAL"],
                                        _supportedVariables["MA_OUTPUT_FIXCURRENT"], out actualMAValue);
            return _statusCode;
        }

        /// <summary>
        /// A missing tag gives Bad, and any error status sets false. After a good read, a null
        /// reading or the text "0" gives false and any other value gives true.
        /// </summary>
        public StatusCode IsLoopCurrentEnabled(out Boolean isLoopEnabled)
        {
            Object output = null;
            isLoopEnabled = true;

            if (_device.NDDADeviceConfiguration.GetDataItemTag("Bell202HARTLoopCurrentMode") != null)
            {
                _statusCode = _device.Read("Bell202HARTLoopCurrentMode", out output);
            }
            else
            {
                _statusCode = StatusCode.Bad;
            }

            if (StatusCode.IsError(_statusCode))
            {
                isLoopEnabled = false;
                return _statusCode;
            }

            var loopEnabled = false;
            if (output != null)
            { 
                if (output.ToString() == "0")
                {
                    loopEnabled = false;
                }
                else
                { 
                    loopEnabled = true;
                }
            }

            if (!loopEnabled)
            {
                isLoopEnabled = false;
                return _statusCode;
            }

            isLoopEnabled = true;
            return _statusCode;
        }

        public StatusCode Trim_4mA(float value)
        {
            // Revisions above 100 are divided by ten before the comparison with 34, e.g. 330
            // becomes 33, which is below 34.
            var deviceversion = _device.Identity.SoftwareRevision;
            if (deviceversion > 100)
            {
                deviceversion = deviceversion/10;
            }
            // Only MVD devices below revision 34 write value to the fixed-output register first; a
            // rejected write shows a localized error box with the write-protection message and
            // returns.
            if (_device.IsFeatureEnabled("IsMVD") && deviceversion < 34)
            {
                _statusCode = _device.Write(_supportedVariables["MA_OUTPUT_FIXED"], value);
                if (StatusCode.IsError(_statusCode))
                {
                    ProlinkMessageBox.Show(string.Format(_stringProvider.GetString("ProlinkTransmitterrejected") +"\n\n"+ _stringProvider.GetString(_device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()), DateTime.Now, _stringProvider.GetString("MilliampTrim"), _stringProvider.GetString("MilliampTrim")), _stringProvider.GetString("MilliampTrim"),
                        MessageBoxButtons.OK, MessageBoxImage.Error);
                    return _statusCode;
                }
            }
            // When the branch above is skipped, this sees the status left by the previous call on
            // this instance, so an earlier error skips the coil write.
            if (StatusCode.IsGood(_statusCode))
            {
                _statusCode = _device.Write(_supportedVariables["MA_OUTPUT_4MA"], true);
                if (StatusCode.IsError(_statusCode))
                {
                    ProlinkMessageBox.Show(string.Format(_stringProvider.GetString("ProlinkTransmitterrejected") + "\n\n" + _stringProvider.GetString(_device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()), DateTime.Now, _stringProvider.GetString("MilliampTrim"), _stringProvider.GetString("MilliampTrim")), _stringProvider.GetString("MilliampTrim"),
                        MessageBoxButtons.OK, MessageBoxImage.Error);
                    return _statusCode;
                }
            }

            return _statusCode;
        }

        public StatusCode Trim_20mA(float value)
        {
            var deviceversion = _device.Identity.SoftwareRevision;
            if (deviceversion > 100)
            {
                deviceversion = deviceversion / 10;
            }
            if (_device.IsFeatureEnabled("IsMVD") && deviceversion < 34)
            {
                _statusCode = _device.Write(_supportedVariables["MA_OUTPUT_FIXED"], value);
                if (StatusCode.IsError(_statusCode))
                {
                    ProlinkMessageBox.Show(string.Format(_stringProvider.GetString("ProlinkTransmitterrejected") + "\n\n" + _stringProvider.GetString(_device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()), DateTime.Now, _stringProvider.GetString("MilliampTrim"), _stringProvider.GetString("MilliampTrim")), _stringProvider.GetString("MilliampTrim"),
                        MessageBoxButtons.OK, MessageBoxImage.Error);
                    return _statusCode;
                }
            }
            if (StatusCode.IsGood(_statusCode))
            {
                _statusCode = _device.Write(_supportedVariables["MA_OUTPUT_20MA"], true);
                if (StatusCode.IsError(_statusCode))
                {
                    ProlinkMessageBox.Show(string.Format(_stringProvider.GetString("ProlinkTransmitterrejected") + "\n\n" + _stringProvider.GetString(_device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()), DateTime.Now, _stringProvider.GetString("MilliampTrim"), _stringProvider.GetString("MilliampTrim")), _stringProvider.GetString("MilliampTrim"),
                        MessageBoxButtons.OK, MessageBoxImage.Error);
                    return _statusCode;
                }
            }
            return _statusCode;
        }

        /// <summary>
        /// With the simulation feature on, nothing is written, Good is returned and newActualValue
        /// stays 0. Otherwise each failing step returns its status at once.
        /// </summary>
        public StatusCode SetFixedValue(float value, string valueRegisterName, string actualRegisterName, string coilName, out float newActualValue)
        {
            newActualValue = 0.0f;
            var outputValueMessage = string.Empty;
            if (_device.IsFeatureEnabled("IsSimulation"))
            {
                return StatusCode.Good;
            }

            _statusCode = _device.Write(valueRegisterName, value);
            if (StatusCode.IsError(_statusCode))
                return _statusCode;
           
            _statusCode = SetFixedCoil(coilName, true);
            if (StatusCode.IsError(_statusCode))
                return _statusCode;

            // Blocks the calling thread for 3 seconds between setting the coil and reading the
            // actual output.
            Thread.Sleep(3000);

            object actualModbusValueReadback;
            _statusCode = _device.Read(actualRegisterName, out actualModbusValueReadback);

            if (StatusCode.IsError(_statusCode))
                return _statusCode;
  
            // If the read-back text does not parse, Bad is returned without updating the shared
            // status.
            if (!Single.TryParse(Convert.ToString(actualModbusValueReadback), out newActualValue))
            {
                return StatusCode.Bad;
            }

            // A difference beyond 0.01 sets Code to 0x80000000, e.g. value 12 read back as 12.02
            // gives 0.02; a requested 0 is never marked.
            var diff = newActualValue - value;
            if (diff < -0.01 || diff > 0.01)
            {
                if (value!=0)
                {
                    _statusCode.Code = 0x80000000;
                }
            }
            return _statusCode;
        }

        /// <summary>
        /// True is written as 1 and false as 0.
        /// </summary>
        public StatusCode SetFixedCoil(string coilName, bool value)
        {
            _statusCode = _device.Write(coilName, Convert.ToInt32(value));
            return _statusCode;
        }
    }
}
