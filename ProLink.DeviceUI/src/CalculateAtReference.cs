/*
 * Triggers the device's water density calculation from manually entered values. It enables the
 * SaveCalculatedDensity and Reset controls, writes any pending (hot) edits to the device in one
 * batch, then writes 1 to CalcWaterDensityFromManualValues. The batch comes first so the
 * calculation runs on the values the user just entered. Execute returns false if either write
 * fails. It returns true only after it clears the hot items and starts an asynchronous refresh of
 * the widget.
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
    public class CalculateAtReference : OperationBase
    {
        readonly Logger log = LogManager.GetCurrentClassLogger();
        #region constructor
        public CalculateAtReference(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {

        }
        #endregion

        public override bool Execute()
        {
            // Both controls are enabled before any write, so they stay enabled even when Execute
            // later returns false.
            _DeviceWidget.SetControlState("SaveCalculatedDensity", true);
            _DeviceWidget.SetControlState("Reset", true);
            ItemValueCollection hotItemValues = this._DeviceWidget.GetHotItems();
            // With no pending edits the batch write is skipped and only the calculate command is
            // sent.
            if (hotItemValues.Count != 0)
            {

                ItemResultCollection results;
                DiagnosticInfoCollection diag;
                StatusCode write = this.Device.Write(new OperationContext(), hotItemValues, out results, out diag);
                if (!StatusCode.IsGood(write))
                {


                    // The error text is the rejection message, then the device's write-protection
                    // message looked up as a resource key, then the current local time.
                    ProlinkMessageBox.Show(GetString("TransmitterRejectedValue") +
                                           "\n\n" + 
                                           ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + "\n" +
                                           DateTime.Now.ToString(),
                                               GetString("ProLinkIII"),
                                               MessageBoxButtons.OK,
                                               MessageBoxImage.Error);

                    
                    // On a rejected batch each per-item result is checked. A failed item marks its
                    // text control with a failure status. An accepted item is removed from the hot
                    // list, so only the rejected edits stay pending.
                    for (int index = 0; index < results.Count; index++)
                    {
                        if (!StatusCode.IsGood(results[index].StatusCode))
                        {
                            IProLinkControl control = this._DeviceWidget.GetControl(results[index].ToString());
                            if (control != null)
                            {
                                TextControl textControl = control as TextControl;
                                if (textControl != null)
                                    textControl.SetStatus(IOStatus.Failure);
                            }
                        }
                        else
                        {
                            this._DeviceWidget.ClearHotItem(results[index].Name);
                        }
                    }
                    return false;
                }
            }



            // The command item is triggered by writing the integer 1, boxed as object.
            object val = 0x01;
            if (
                   !StatusCode.IsGood(
                       this.Device.Write("CalcWaterDensityFromManualValues", val)))
            {
                log.Error("Fail to Perform - Calculate at referance Operation");
                return false;
            }

            // Hot items are cleared only after both writes succeed, so after any failure the edits
            // remain pending for another attempt.
            this._DeviceWidget.ClearAllHotItems();
            _DeviceWidget.RefreshAsync();
            return true; ;
        }
    }

}
