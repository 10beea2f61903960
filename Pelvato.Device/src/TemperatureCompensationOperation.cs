/*
 * Writes the temperature compensation points, up to five temperature/density pairs, and leaves the
 * remaining hot items to the base operation. Execute compares the "tcomp_number" item's text with
 * its old value. When the count has changed, it writes the pending pairs inside the new count and
 * drops the hot flags of pairs beyond it. When the count is unchanged, it simply runs the base
 * Execute. A rejected write shows a message box built from the device's status lines.
 */
using System;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DeviceUI;
using ProLink.MessageBox;

namespace Pelvato.Device
{
    /// <summary>
    /// Writes the temperature compensation points
    /// </summary>
    public class TemperatureCompensationOperation : FlowConfigurationWriteHotItemsOperation, IOperation
    {
        /// <summary>
        /// TemperatureCompensationOperation
        /// </summary>
        /// <param name="deviceDataConfiguration"></param>
        public TemperatureCompensationOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration)
        {
        }

        /// <summary>
        /// Write the hot items
        /// </summary>
        /// <returns>Execution status</returns>
        public override bool Execute()
        {
            bool IsWritten = false;
            // Names are stored as pairs, so point k sits at indices 2k-2 (temperature) and 2k-1
            // (density).
            string[] itemName = {"TempPoint1","DensityPoint1","TempPoint2","DensityPoint2","TempPoint3",
                               "DensityPoint3","TempPoint4","DensityPoint4","TempPoint5","DensityPoint5"};
            // Needs the widget to have a "tcomp_number" item. The change test compares Text with
            // OldValue as strings.
            DataItem data = this._DeviceWidget.GetItem("tcomp_number");
            ItemResultCollection results = null;
            DiagnosticInfoCollection diagnosticInfos = null;
            ItemValueCollection itemvalues = new ItemValueCollection();
            ItemCollection itemcollection = new ItemCollection();
           
            if (data.Text.ToString() != data.OldValue.ToString())
            {               
                byte number = Convert.ToByte(data.Value);
                // Example: a count of 3 checks indices 0 to 5 (points 1 to 3), and the next loop
                // clears hot flags on indices 6 to 9 (points 4 and 5). Counts must lie between 0
                // and 5 because the array holds ten names.
                for (int i = 0 ; i < number*2 ; i++)
                {
                    ItemValue objItem = new ItemValue(itemName[i]);
                    // Only points already marked hot are queued, so unchanged points inside the
                    // count are not written.
                    if (this._DeviceWidget.GetItem(itemName[i]).IsHot)
                        itemvalues.Add(objItem);
                }
                for (int j = number*2; j < 10; j++)
                {
                    DataItem tempData = this._DeviceWidget.GetItem(itemName[j]);
                    Item itemvalue = new Item(itemName[j]);
                    this._DeviceWidget.ClearHotItem(itemvalue);
                }

                // Pending points are written first. The base Execute runs only if that write is
                // good; a rejected write shows the message and leaves IsWritten false.
                if (itemvalues.Count > 0)
                {
                    StatusCode code = Device.Write(new OperationContext(), itemvalues, out results, out diagnosticInfos);
                    if (!StatusCode.IsGood(code))
                    {
                        System.Text.StringBuilder message = new System.Text.StringBuilder();
                        message.Append(this._DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));
                        message.Append("\r\n");
                        if (!string.IsNullOrEmpty(code.Message))
                        {
                            string preMessage = this._DeviceWidget.ResourceProvider.GetString("Device") + ": ";
                            bool first = true;
                            foreach (string m in code.Message.Split(new string[] { "\r\n" }, StringSplitOptions.None))
                            {
                                message.Append(preMessage);
                                message.Append(this._DeviceWidget.ResourceProvider.GetString(m));
                                message.Append("\r\n");
                                if (first)
                                {
                                    preMessage = new string(' ', preMessage.Length);
                                    first = false;
                                }
                            }
                        }
                        message.Append(DateTime.Now.ToString());

                        ProlinkMessageBox.Show(message.ToString(),
                                this._DeviceWidget.ResourceProvider.GetString("ProLinkIII"),
                                MessageBoxButtons.None,
                                System.Windows.MessageBoxImage.Hand);
                    }
                    else
                        IsWritten = base.Execute();
                }
                else
                {
                    // With no pending point in range, DeathByStupidity must return true before
                    // anything is written; otherwise Execute returns false at once.
                    if (!DeathByStupidity())
                        return false;
                    // When no point pairs were pending, all hot items are written directly.
                    // IsWritten reflects whether this write succeeds.
                    StatusCode code = this._DeviceWidget.WriteHotItems();
                    IsWritten = StatusCode.IsGood(code);
                    if (!StatusCode.IsGood(code))
                    {
                        System.Text.StringBuilder message = new System.Text.StringBuilder();
                        message.Append(this._DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));
                        message.Append("\r\n");
                        if (!string.IsNullOrEmpty(code.Message))
                        {
                            string preMessage = this._DeviceWidget.ResourceProvider.GetString("Device") + ": ";
                            bool first = true;
                            foreach (string m in code.Message.Split(new string[] { "\r\n" }, StringSplitOptions.None))
                            {
                                message.Append(preMessage);
                                message.Append(this._DeviceWidget.ResourceProvider.GetString(m));
                                message.Append("\r\n");
                                if (first)
                                {
                                    preMessage = new string(' ', preMessage.Length);
                                    first = false;
                                }
                            }
                        }
                        message.Append(DateTime.Now.ToString());

                        ProlinkMessageBox.Show(message.ToString(),
                                this._DeviceWidget.ResourceProvider.GetString("ProLinkIII"),
                                MessageBoxButtons.None,
                                System.Windows.MessageBoxImage.Hand);
                    }
                }
            }
            else if(data.Text.ToString() == data.OldValue.ToString())
            {
                // The count is unchanged, so no point is filtered and the base operation's result
                // is returned as is.
                IsWritten = base.Execute();
            }
            return IsWritten;
        }
    }
}
