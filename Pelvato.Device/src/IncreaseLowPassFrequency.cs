/*
 * Sends a fixed command code to the device's DigitalFilterStatus item, with the code chosen by the
 * name of the operation definition that invoked this instance, so one class serves several filter
 * buttons. Restore defaults first asks the user to confirm and then reports its own success or
 * failure. The other branches rely on a shared block after the switch. That block turns any
 * non-good write status into an error dialog listing the device's message lines and a timestamp.
 */
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DeviceUI;
using ProLink.MessageBox;
using System;
using System.Text;
using System.Windows;

namespace Pelvato.Device
{
    public class IncreaseLowPassFrequency : OperationBase
    {
        /// <summary>
        /// constructor of IncreaseLowPassFrequency
        /// </summary>
        public IncreaseLowPassFrequency(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration)
        {
        }
        /// <summary>
        /// Execute
        /// </summary>
        /// <returns>True</returns>
        /// <returns>False</returns>
        public override bool Execute()
        {
            // Starts as Good so that a name matching no case, or a declined restore, skips the
            // error block below and returns true.
            StatusCode result = StatusCode.Good;
            string Operation = OperationDefinition.Name;
            switch (Operation)
            {
                // Each operation name maps to its own fixed code; the device's reply decides
                // success in the shared check after the switch.
                case "IncreaseLowPassFrequencyOperation":
                    result = Device.Write("DigitalFilterStatus", 4);
                    break;
                case "DecreaseLowPassFrequencyOperation":
                    result = Device.Write("DigitalFilterStatus", 5);
                    break;
                case "IncreaseTriggerLevelOperation":
                    result = Device.Write("DigitalFilterStatus", 8);
                    break;
                case "DecreaseTriggerLevelOperation":
                    result = Device.Write("DigitalFilterStatus", 9);
                    break;

                case "RestoreDefaultsOperation":
                    // Only a Yes answer writes; No leaves result Good, so the operation ends with
                    // true and nothing sent.
                    if (ProlinkMessageBox.Show(Device.ResourceProvider.GetString("RestoreDefaultFillterWarning"), Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Warning) == MessageBoxResults.Yes)
                    {
                        result = Device.Write("DigitalFilterStatus", 2);
                        // A failed restore shows its own dialog and returns false here, so the
                        // generic rejection dialog below is not shown as well.
                        if (StatusCode.IsGood(result))
                        {
                            ProlinkMessageBox.Show(ResourceProvider.GetString("RestoreDefaultFillterSuccessMessage"), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Information);
                        }
                        else
                        {

                            ProlinkMessageBox.Show(ResourceProvider.GetString("RestoreDefaultFillterFailedMessage"), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);

                            return false;
                        }
                    }
                    break;
                case "DecreaseLowFlowCutOffOperation":
                    result = Device.Write("DigitalFilterStatus", 7);
                    break;
                case "IncreaseLowFlowCutOffOperation":
                    result = Device.Write("DigitalFilterStatus", 6);
                    break;
            }
            // Reached for every branch that wrote, and also after a successful restore, whose Good
            // status passes straight through.
            if (!StatusCode.IsGood(result))
            {
                StringBuilder stringBuilder = new StringBuilder();
                stringBuilder.Append(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));
                stringBuilder.Append("\r\n");
                // The message may hold several CRLF-separated lines, and each one is looked up as
                // a resource key. Only the first line carries the localized "Device: " prefix;
                // later lines get the same number of spaces so they align under it. For example, a
                // prefix of "Device: " is 8 characters, so lines two onward start with 8 spaces.
                if (!string.IsNullOrEmpty(result.Message))
                {
                    string text = _DeviceWidget.ResourceProvider.GetString("Device") + ": ";
                    bool flag = true;
                    string[] array = result.Message.Split(new string[]
                    {
                        "\r\n"
                    }, StringSplitOptions.None);
                    foreach (string value in array)
                    {

                        stringBuilder.Append(text);
                        stringBuilder.Append(_DeviceWidget.ResourceProvider.GetString(value));
                        stringBuilder.Append("\r\n");
                        if (flag)
                        {
                            text = new string(' ', text.Length);
                            flag = false;
                        }
                    }
                }
                // The timestamp goes last with no trailing line break.
                stringBuilder.Append(DateTime.Now.ToString());

                ProlinkMessageBox.Show(stringBuilder.ToString(), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);
                return false;
            }
            return true;

        }
    }
}
