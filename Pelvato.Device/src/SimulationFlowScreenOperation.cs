/*
 * Ends the Simulate Flow screen according to the normal-flow answer. No closes the widget and
 * opens the AlertDashboardWidget use case. Yes turns simulation off on the device and then closes
 * the widget. With neither selected, the widget just closes. Execute returns false on every path.
 */
namespace Pelvato.Device
{
    using System;
    using System.Windows;
    using ProLink.Core;
    using ProLink.Core.Client;
    using ProLink.DeviceUI;
    using ProLink.MessageBox;

    /// <summary>
    /// Operation to handle additional tasks on the Simulate Flow Screen.
    /// </summary>
    public class SimulationFlowScreenOperation : OperationBase
    {
        /// <summary>
        /// Initializes a new instance of the SimulationFlowScreenOperation class.
        /// </summary>
        /// <param name="DeviceDataConfiguration">device data configuration</param>
        public SimulationFlowScreenOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }

        /// <inheritdoc/>
        public override bool Execute()
        {
            DataItem normalFlowYesSelection = this._DeviceWidget.GetItem("NormalFlowMeasurement_Yes");
            DataItem normalFlowNoSelection = this._DeviceWidget.GetItem("NormalFlowMeasurement_No");
            // No is tested first, so it wins if both items read true. A missing item or a null
            // value counts as not selected.
            if (normalFlowNoSelection != null
                && normalFlowNoSelection.Value != null
                && Convert.ToBoolean(normalFlowNoSelection.Value))
            {
                // If DeathByStupidity returns false, the widget stays open and no use case is
                // launched.
                if (!this.DeathByStupidity())
                {
                    return false;
                }

                this._DeviceWidget.Widget.OnRequestCloseDeviceWidget();
                this.Device.Context.UseCaseController.LaunchUseCase("AlertDashboardWidget");

                return false;
            }
            else if (normalFlowYesSelection != null
                    && normalFlowYesSelection.Value != null
                    && Convert.ToBoolean(normalFlowYesSelection.Value))
            {
                // Writing 0 to SimulationEnable is the only device write here. On failure, the
                // widget is left open after the write-protection message.
                var result = this.Device.Write("SimulationEnable", 0);

                if (!StatusCode.IsGood(result))
                {
                    ProlinkMessageBox.Show(
                   this._DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue") +
                   "\n\n" + this.ResourceProvider.GetString(this.Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " +
                   DateTime.Now.ToString(), this._DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);

                    return false;
                }

                this._DeviceWidget.Widget.OnRequestCloseDeviceWidget();
            }
            else
            {
                if (!this.DeathByStupidity())
                {
                    return false;
                }

                this._DeviceWidget.Widget.OnRequestCloseDeviceWidget();
            }

            // Execute also returns false here, after the widget has been asked to close.
            return false;
        }
    }
}
