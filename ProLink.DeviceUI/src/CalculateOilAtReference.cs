/*
 * Triggers the device's actual oil density calculation at reference. It enables
 * SaveCalculatedOilDensity and CancelCurrentWaterCut, writes any pending hot edits, then writes 1
 * to CalcActualOilDensityAtRef. If edits are pending and the device identity's type code is 0x46,
 * the user must first answer OK to a warning; Cancel returns false before anything is written. A
 * rejected batch write shows an error box and returns false without clearing hot items. On success
 * the hot items are cleared and the widget refreshes asynchronously.
 */
using System;
using System.Text;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.Controls;
using System.Windows;
using ProLink.MessageBox;
using NLog;


namespace ProLink.DeviceUI
{
    public class CalculateOilAtReference : OperationBase
    {
        readonly Logger log = LogManager.GetCurrentClassLogger();
        #region constructor
        public CalculateOilAtReference(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {

        }
        #endregion

        public override bool Execute()
        {
            ItemValueCollection hotItemValues = this._DeviceWidget.GetHotItems();
            // The controls are enabled before any check or prompt, so they stay enabled even if
            // the user cancels or a write fails.
            _DeviceWidget.SetControlState("SaveCalculatedOilDensity", true);
            _DeviceWidget.SetControlState("CancelCurrentWaterCut", true);
            if (hotItemValues.Count != 0)
            {
                // Device must be a ProLink.Core.Device for this cast to succeed. The type code is
                // checked only when there are pending edits.
                if (((ProLink.Core.Device)Device).Identity.DeviceTypeCode == 0x46)
                {
                    string MSG1 = "PropertyGridMessageBox";
                    MessageBoxResults result1 = ProlinkMessageBox.Show((ResourceProvider.GetString(MSG1)), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OKCancel, MessageBoxImage.Exclamation);
                    // Only OK proceeds. Because the prompt sits inside the pending-edits check,
                    // the command is written with no prompt when nothing is hot.
                    if (result1 == MessageBoxResults.OK)
                    {
                        ItemResultCollection results;
                        DiagnosticInfoCollection diag;
                        StatusCode write = this.Device.Write(new OperationContext(), hotItemValues, out results, out diag);
                        if (!StatusCode.IsGood(write))
                        {
                            // Per-item results are not inspected here, so every edit, accepted or
                            // not, stays in the hot list after a rejection.
                            ProlinkMessageBox.Show(ResourceProvider.GetString("TransmitterRejectedValue") +
                                                   "\n\n" + 
                                                   ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " +
                                                   DateTime.Now.ToString(),
                                                       ResourceProvider.GetString("ProLinkIII"),
                                                       MessageBoxButtons.OK,
                                                       MessageBoxImage.Error);
                            return false;
                        }



                    }
                    else
                        return false;

                }
                else
                {
                    // Any other device type writes the pending edits without asking first.
                    ItemResultCollection results;
                    DiagnosticInfoCollection diag;
                    StatusCode write = this.Device.Write(new OperationContext(), hotItemValues, out results, out diag);
                    if (!StatusCode.IsGood(write))
                    {
                        ProlinkMessageBox.Show(ResourceProvider.GetString("TransmitterRejectedValue") +
                                               "\n\n" + 
                                               ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " +
                                               DateTime.Now.ToString(),
                                                   ResourceProvider.GetString("ProLinkIII"),
                                                   MessageBoxButtons.OK,
                                                   MessageBoxImage.Error);
                        return false;
                    }

                }

            }

            object val = 0x01;
            // Reached when there were no pending edits or their batch write succeeded.
            if (!StatusCode.IsGood(this.Device.Write("CalcActualOilDensityAtRef", val)))
            {
                log.Error("Fail to Perform - Calculate Oil at referance Operation");
                return false;
            }

            this._DeviceWidget.ClearAllHotItems();
            _DeviceWidget.RefreshAsync();
            return true;
        }
    }

}
