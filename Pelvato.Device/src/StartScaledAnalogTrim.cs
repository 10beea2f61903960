/*
 * Trims the analog output against a range the user sets in their own units. The range widget sets
 * the output to a fixed 4 mA, and the 4 mA and 20 mA trim widgets convert a scaled value to
 * milliamps before writing it. The low and high ends come from the SetLow and SetHigh items of
 * SetScaledRangeOutputWidget, so that widget must hold valid numbers before either trim step runs.
 * Parsed values are kept in fields between calls, and any rejected write shows an error box and
 * fails the operation.
 */
using System;
using System.Text;
using ProLink.Core;
using ProLink.DeviceUI;
using ProLink.Core.Client;
using ProLink.MessageBox;
using System.Windows;

namespace Pelvato.Device
{
    public class StartScaledAnalogTrim : OperationBase
    {

        /// <summary>
        /// Hold the last parsed scaled value, the range ends and the milliamp result; each trim
        /// case overwrites them before use.
        /// </summary>
        private float analogValue, tempValue, _highValue, _lowValue;
        /// <summary>
        /// Fixed currents written to PVFixedCurrent: the low end when the range is set, the high
        /// end at the start of the 20 mA trim.
        /// </summary>
        private readonly float pvCurrentLow = 4.000f, pvCurrentLhigh = 20.000f;

        public StartScaledAnalogTrim(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        public override bool Execute()
        {

            StatusCode statusCode = null;

            switch (_DeviceWidget.Name)
            {
                case "SetScaledRangeOutputWidget":

                    // When hot items are pending, the operation stops unless DeathByStupidity
                    // returns true; with nothing pending the check is skipped.
                    if (_DeviceWidget.GetHotItems().Count != 0 && !DeathByStupidity())
                        return false;

                    // Range edits are cleared before the device write, so they stay cleared even
                    // if the write is rejected.
                    _DeviceWidget.ClearHotItem("SetLow");
                    _DeviceWidget.ClearHotItem("SetHigh");

                    if (!Device.IsFeatureEnabled("IsSimulation") && !Device.IsFeatureEnabled("IsOffline"))
                    {
                        statusCode = Device.Write("PVFixedCurrent", pvCurrentLow);
                        if (StatusCode.IsError(statusCode))
                        {
                            DisplayErrorMessage(statusCode, "TransmitterRejectedValue");
                            return false;
                        }
                    }
                    break;
                case "4mAScaledTrim1OutputWidget":

                    DataItem LowItem = Device.Context.GetWidget("SetScaledRangeOutputWidget").GetItem("SetLow");
                    DataItem HighItem = Device.Context.GetWidget("SetScaledRangeOutputWidget").GetItem("SetHigh");

                    // A value that does not parse is not rejected: TryParse leaves tempValue at 0,
                    // which is then mapped like any other value. This case writes with no
                    // simulation or offline check.
                    float.TryParse(_DeviceWidget.GetItem("SetScaleOutput").Value.ToString(), out tempValue);

                    // When either end does not parse, or the range is zero or reversed, nothing is
                    // written and false is returned.
                    if (!float.TryParse(HighItem.Value.ToString(), out _highValue) || !float.TryParse(LowItem.Value.ToString(), out _lowValue) || _highValue - _lowValue <= 0)
                    {
                        return false;
                    }
                    else
                    {
                        // Maps the range linearly onto 4 to 20 mA: low 0, high 100 and value 25
                        // give 16/100*25+4 = 8 mA. Values outside the range are not clamped, so
                        // 150 gives 28 mA.
                        analogValue = ((16 / (_highValue - _lowValue)) * (tempValue - _lowValue)) + 4;
                        statusCode = Device.Write("MEAS_PV_CURR_LEVEL", analogValue);
                        if (StatusCode.IsError(statusCode))
                        {
                            DisplayErrorMessage(statusCode, "TransmitterRejectedValue");
                            return false;
                        }

                        _DeviceWidget.ClearHotItem("SetScaleOutput");

                        return true;
                    }
                    break;
                case "20mAScaledTrim1OutputWidget":

                    // In simulation or offline mode only the pending value is cleared, and the
                    // method falls through to return true.
                    if (Device.IsFeatureEnabled("IsSimulation") || Device.IsFeatureEnabled("IsOffline"))
                    {
                        _DeviceWidget.ClearHotItem("SetScaleOutput");
                    }
                    else
                    {
                        // 20.000 mA is set first; if that write is rejected, no trim value is
                        // written.
                        statusCode = Device.Write("PVFixedCurrent", pvCurrentLhigh);
                        if (StatusCode.IsError(statusCode))
                        {
                            DisplayErrorMessage(statusCode, "TransmitterRejectedValue");
                            return false;
                        }

                        LowItem = Device.Context.GetWidget("SetScaledRangeOutputWidget").GetItem("SetLow");
                        HighItem = Device.Context.GetWidget("SetScaledRangeOutputWidget").GetItem("SetHigh");

                        float.TryParse(_DeviceWidget.GetItem("SetScaleOutput").Value.ToString(), out tempValue);

                        if (!float.TryParse(HighItem.Value.ToString(), out _highValue) || !float.TryParse(LowItem.Value.ToString(), out _lowValue) || _highValue - _lowValue <= 0)
                        {
                            return false;
                        }
                        else
                        {
                            // Same mapping as the 4 mA case; a value of 100 on a 0 to 100 range
                            // gives 16+4 = 20 mA.
                            analogValue = ((16 / (_highValue - _lowValue)) * (tempValue - _lowValue)) + 4;
                            statusCode = Device.Write("MEAS_PV_CURR_LEVEL_20mA", analogValue);
                            if (StatusCode.IsError(statusCode))
                            {
                                DisplayErrorMessage(statusCode, "TransmitterRejectedValue");
                                return false;
                            }

                            _DeviceWidget.ClearHotItem("SetScaleOutput");

                            return true;
                        }
                    }
                    break;
            }
            return true;
        }
        /// <summary>
        /// Same message layout as the other trim operations, except that the heading is the
        /// resource named by getMessage; returns the code it was given.
        /// </summary>
        private StatusCode DisplayErrorMessage(StatusCode _statusCode, string getMessage)
        {
            StringBuilder errorMessage = new StringBuilder();
            //Write First Line as TransmitterRejectedValue
            errorMessage.Append(_DeviceWidget.ResourceProvider.GetString(getMessage));
            errorMessage.Append("\r\n");
            //second part error message from widget
            if (!string.IsNullOrEmpty(_statusCode.Message))
            {
                string prefix = _DeviceWidget.ResourceProvider.GetString("Device") + ": ";
                bool useEmptyPrefix = true;
                string[] newLine = _statusCode.Message.Split(new string[] { "\r\n" }, StringSplitOptions.None);
                foreach (string str in newLine)
                {
                    errorMessage.Append(prefix);
                    errorMessage.Append(_DeviceWidget.ResourceProvider.GetString(str));
                    errorMessage.Append("\r\n");
                    if (useEmptyPrefix)
                    {
                        prefix = new string(' ', prefix.Length);
                        useEmptyPrefix = false;
                    }
                }
            }

            //third part date 
            errorMessage.Append(DateTime.Now.ToString());
            //show messag box
            ProlinkMessageBox.Show(errorMessage.ToString(), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, System.Windows.MessageBoxImage.Hand);
            return _statusCode;
        }
    }
}
