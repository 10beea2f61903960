/*
 * Writes the density filter value that the user edited on the FilterAdjustDensity_Screen item to
 * the device's DigitalFilterStatus, after an OK/Cancel warning. Nothing happens unless that item
 * is hot, meaning it was changed. A rejected write shows a dialog built from the device's message
 * lines and a timestamp, and the item stays hot. A successful write clears the hot flag, so
 * running the operation again does not resend the value.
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
    /// <summary>
    /// This Operation Apply the Filter Adjust Density Data
    /// </summary>
    internal class OptimizeFilterAdjustDensityOperation : OperationBase
    {
        /// <summary>
        /// Constructor of the OptimizeFilterAdjustDensityOperation
        /// </summary>
        public OptimizeFilterAdjustDensityOperation(IDeviceWidget DeviceDataConfiguration) : base(DeviceDataConfiguration)
        {
        }
        /// <summary>
        /// Execute Method,this will execute the Operation and throw the message
        /// </summary>
        /// <returns>True</returns>
        /// <returns>False</returns>
        public override bool Execute()
        {
            DataItem item = _DeviceWidget.GetItem("FilterAdjustDensity_Screen");
            // An unchanged item means there is nothing to write, so the operation succeeds without
            // prompting.
            if (item.IsHot)
            {
                // Cancel returns false and leaves the item hot, so the edit is kept for a later
                // attempt.
                if (ProlinkMessageBox.Show(ResourceProvider.GetString("PropertyGridMessageBox"), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OKCancel, MessageBoxImage.Warning) == MessageBoxResults.OK)
                {
                    // The edited value is converted to Int16 before it is sent. Convert.ToInt16
                    // throws on non-numeric text or on values outside -32768..32767, for example
                    // 40000.
                    StatusCode result = Device.Write("DigitalFilterStatus", Convert.ToInt16(item.Value));
                    // Only a status that IsError reports as an error counts as a rejection; any
                    // other status clears the hot flag.
                    if (StatusCode.IsError(result))
                    {
                        StringBuilder stringBuilder = new StringBuilder();
                        stringBuilder.Append(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));
                        stringBuilder.Append("\r\n");
                        // Each CRLF-separated message line becomes a resource key on its own line.
                        // The first line is prefixed with "Device: " and later lines are indented
                        // by the same length.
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
                        // The timestamp is appended without a trailing line break.
                        stringBuilder.Append(DateTime.Now.ToString());

                        ProlinkMessageBox.Show(stringBuilder.ToString(), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);
                        return false;
                    }
                    else
                        _DeviceWidget.ClearHotItem("FilterAdjustDensity_Screen");
                }

                else
                    return false;
            }
            // Reached when the item was not hot or when the write succeeded.
            return true;
        }
    }
}
