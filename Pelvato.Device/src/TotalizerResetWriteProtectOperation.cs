/*
 * Writes the widget's pending (hot) item values to the device. It first swaps the
 * Totalizer_Reset_WriteProtectValueChanged entry for a Totalizer_Reset_WriteProtect value and
 * stores its user value in the device's EnableTotalsReset setting. Nothing is written when
 * DeathByStupidity returns false. On success the written items are cleared from the hot list; on
 * failure the localized rejection text is shown and false is returned.
 */
namespace Pelvato.Device
{
    using ProLink.Core;
    using ProLink.Core.Client;
    using ProLink.DeviceUI;
    using ProLink.MessageBox;
    using System;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using NLog;

    /// <summary>
    /// Class for Totalizer reset Write Protect
    /// </summary>
    public class TotalizerResetWriteProtectOperation : OperationBase, ProLink.Core.IOperation
    {
        /// <summary>Initializes a new instance of the <see cref="TotalizerResetWriteProtectOperation" /> class.</summary>
        /// <param name="DeviceDataConfiguration">The device data.</param>
        public TotalizerResetWriteProtectOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            bool status = false;
            ItemResultCollection result;
            DiagnosticInfoCollection diagInfos;
            DataItem TotalizerResetWPDataItem = base._DeviceWidget.GetItem("Totalizer_Reset_WriteProtectValueChanged");

            // When DeathByStupidity returns false, the method stops before reading hot items or
            // writing anything.
            if (!DeathByStupidity())
            {
                return false;
            }

            ItemValueCollection itemValues = base._DeviceWidget.GetHotItems();

            // The swap happens only when the item exists, is hot and is in the hot list. The
            // collection then carries Totalizer_Reset_WriteProtect with the item's Value, while
            // the setting receives the UserValue as text.
            if (TotalizerResetWPDataItem != null && TotalizerResetWPDataItem.IsHot && itemValues.Contains("Totalizer_Reset_WriteProtectValueChanged"))
            {
                itemValues.Remove("Totalizer_Reset_WriteProtectValueChanged");
                string TotalizerResetWPValue = TotalizerResetWPDataItem.UserValue.ToString();
                Device.Settings.ProcessVariableSettings.EnableTotalsReset = TotalizerResetWPValue;
                itemValues.Add(new ItemValue("Totalizer_Reset_WriteProtect", TotalizerResetWPDataItem.Value));
            }

            // All remaining hot values go in one write. result holds the per-item outcomes that
            // are used to clear them on success.
            var statusCode = Device.Write(new OperationContext(), itemValues, out result, out diagInfos);

            if (!StatusCode.IsGood(statusCode))
            {
                if (!StatusCode.IsGood(statusCode))
                {
                    // Rejection text: a localized header, each status message line looked up as a
                    // resource key with an aligned Device prefix on the first, then the local
                    // time.
                    var sb = new System.Text.StringBuilder();
                    sb.Append(base._DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));
                    sb.Append("\r\n");
                    if (!string.IsNullOrEmpty(statusCode.Message))
                    {
                        var indent = base._DeviceWidget.ResourceProvider.GetString("Device") + ": ";
                        var isFirstLine = true;
                        foreach (var line in statusCode.Message.Split(new string[] { "\r\n" }, StringSplitOptions.None))
                        {
                            sb.Append(indent);
                            sb.Append(base._DeviceWidget.ResourceProvider.GetString(line));
                            sb.Append("\r\n");
                            if (isFirstLine)
                            {
                                indent = new string(' ', indent.Length);
                                isFirstLine = false;
                            }
                        }
                    }
                    sb.Append(DateTime.Now.ToString());
                    ProlinkMessageBox.Show(sb.ToString(), base._DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.Ok, MessageBoxImage.Hand);
                }

                status = false;
            }
            else
            {
                // The ValueChanged item was taken out of the written collection, so it is cleared
                // by name as well as clearing the written results.
                base._DeviceWidget.ClearHotItem("Totalizer_Reset_WriteProtectValueChanged");
                base._DeviceWidget.ClearHotItems(result);
                status = true;
            }

            return status;
        }
    }
}
