/*
 * Checks that a device holds the settings required before an electronics trim and blocks the trim
 * when it does not. Execute reads three widget items: calibration number, coil drive frequency and
 * flow units. It compares each device value against fixed values chosen by the device's type and
 * vendor codes, and collects one localized error line for each mismatch. Any mismatch shows a
 * single error box, hides the TrimStatus control and returns false; a clean check returns true
 * without touching the UI.
 */
using System;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.DeviceUI;
using ProLink.Controls;
using ProLink.MessageBox;
using System.Windows;
using System.Text;
using System.Windows.Controls;

namespace Pelvato.Device
{
    public class ElectronicsPreConditionOperation : OperationBase, IOperation
    {
        public ElectronicsPreConditionOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }
        public override bool Execute()
        {
            DataItem calibrationNumber = _DeviceWidget.GetItem("flow_tube_calibration_number");
            DataItem coilDriveFrequency = _DeviceWidget.GetItem("coil_drive_frequency");
            DataItem flowValue = _DeviceWidget.GetItem("FlowUnits");
            string coilDriveFrequencyErrorMessage = null;
            string calibrationErrorMessage = null;
            string flowErrorMessage = null;
            bool hasIncorrectValue = false;
            // Empty display text on any of the three items returns false at once, with no message
            // shown.
            if (string.IsNullOrEmpty(coilDriveFrequency.Text) || string.IsNullOrEmpty(flowValue.Text) || string.IsNullOrEmpty(calibrationNumber.Text))
            {
                return false;
            }
            else
            {
                // There are three rule sets: type 0x0c, type 0x3d with vendor 0x26, and every
                // other device. Only the 0x0c set skips the null checks and accepts two
                // calibration numbers.
                if (Device.Identity.DeviceTypeCode != 0x0c)
                {
                    // This branch covers every device except type 0x3d from vendor 0x26; for
                    // example, type 0x3d from any other vendor still lands here.
                    if (Device.Identity.DeviceTypeCode != 0x3d || Device.Identity.VendorCode != 0x26)
                    {
                        // A null coil drive frequency is not flagged; any non-zero value is.
                        if (coilDriveFrequency.DeviceValue != null && Convert.ToInt16(coilDriveFrequency.DeviceValue) != 0)
                        {
                            coilDriveFrequencyErrorMessage = string.Format(_DeviceWidget.ResourceProvider.GetString("IncorrectCoilDriveFrequencyMessage")+"\n");
                            hasIncorrectValue = true;
                        }
                        if(!string.IsNullOrEmpty(calibrationNumber.DeviceValue.ToString()) &&
                            calibrationNumber.DeviceValue.ToString() != "1000015010000000")
                        {
                            calibrationErrorMessage = (_DeviceWidget.ResourceProvider.GetString("IncorrectCalibrationNumberMessage") + "\n");
                            hasIncorrectValue = true;
                        }
                    }
                    else
                    {
                        // Same checks as the branch above, but with the _8782 message keys and a
                        // different expected calibration number.
                        if (coilDriveFrequency.DeviceValue != null && Convert.ToInt16(coilDriveFrequency.DeviceValue) != 0)
                        {
                            coilDriveFrequencyErrorMessage = string.Format(_DeviceWidget.ResourceProvider.GetString("IncorrectCoilDriveFrequencyMessage_8782") + "\n");
                            hasIncorrectValue = true;
                        }
                        if (!string.IsNullOrEmpty(calibrationNumber.DeviceValue.ToString()) && (calibrationNumber.DeviceValue.ToString()) != "1000075010000000")
                        {
                            calibrationErrorMessage = (_DeviceWidget.ResourceProvider.GetString("IncorrectCalibrationNumberMessage_8782") + "\n");
                            hasIncorrectValue = true;
                        }
                    }
                    // Flow units must equal 20 for both non-0x0c rule sets; a null value passes.
                    if (flowValue.DeviceValue != null && Convert.ToInt16(flowValue.DeviceValue) != 20)
                    {
                        flowErrorMessage = (_DeviceWidget.ResourceProvider.GetString("IncorrectFlowUnitsMessage") + "\n");
                        hasIncorrectValue = true;
                    }
                }
                else
                {
                    // Convert.ToInt16 turns a null value into 0, so a missing coil drive frequency
                    // is flagged here because the expected value is 6.
                    if (Convert.ToInt16(coilDriveFrequency.DeviceValue) != 6)
                    {
                        coilDriveFrequencyErrorMessage = string.Format(_DeviceWidget.ResourceProvider.GetString("IncorrectCoilDriveFrequencyMessage8712") + "\n");
                        hasIncorrectValue = true;
                    }
                    if (Convert.ToInt16(flowValue.DeviceValue) != 20)
                    {
                        flowErrorMessage = (_DeviceWidget.ResourceProvider.GetString("IncorrectFlowUnitsMessage") + "\n");
                        hasIncorrectValue = true;
                    }
                    // Either of two calibration numbers is accepted for this device type.
                    if (calibrationNumber.DeviceValue.ToString() != "1000045010000000" && calibrationNumber.DeviceValue.ToString() != "1000095010000000")
                    {
                        calibrationErrorMessage = (_DeviceWidget.ResourceProvider.GetString("IncorrectCalibrationNumberMessage8712H") + "\n");
                        hasIncorrectValue = true;
                    }
                }
                // The resource text is a format string that takes a newline and the three
                // messages; messages left null for passing checks format as empty text.
                string warningMessage = string.Format(Device.ResourceProvider.GetString("ElectronicsTrimCalibrationWarningmessage"), "\n", coilDriveFrequencyErrorMessage,
           flowErrorMessage, calibrationErrorMessage);
                // The warning is built every time but shown only when at least one check failed.
                if (hasIncorrectValue)
                {
                    ProlinkMessageBox.Show(warningMessage, _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);
                    IProLinkStatusControl trimStatus = _DeviceWidget.GetControl("TrimStatus") as IProLinkStatusControl;
                    if (trimStatus != null)
                        _DeviceWidget.HideControl(trimStatus);
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }
    }
}
