/*
 * Ends a meter verification from the wizard. It picks which wizard widget to update from the
 * operation's value, writes a mode to the device's EnableFCFVerification parameter and copies it
 * into Device.MVMode. It then leaves the wizard with only its Close button enabled.
 */
namespace ProLink.DeviceUI
{
    using ProLink.Core;
    using ProLink.Core.Client;
    using ProLink.Controls;
    using ProLink.Core.Configuration;
    using ProLink.MessageBox;

    /// <summary>
    /// Abort implementation
    /// </summary>
    public class AbortMeterVerificationOperation : WriteHotItemsOperation
    {
        private IDeviceWidget wizardControl;
        /// <summary>
        /// Initializes a new instance of the AbortMeterVerificationOperation class.
        /// </summary>
        /// <param name="DeviceDataConfiguration">WriteHotItems</param>
        public AbortMeterVerificationOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {   
        }

        /// <summary>
        /// Performs the operation.
        /// </summary>
        /// <returns>True if no error</returns>
        public override bool Execute()
        {
            // Any other value, null included, falls back to the baseline wizard.
            if (this.OperationDefinition.Value != null && this.OperationDefinition.Value == "MVFieldReferencePointWizard")
            {
                this.wizardControl = this.Device.Context.GetWidget("MVFieldReferencePointWizard");
            }
            else
            {
                this.wizardControl = this.Device.Context.GetWidget("MeterVerificationBaselineWizard");
            }

            // The mode depends only on the device kind, not on which wizard is open: Gen5 and FRP
            // devices get 5 and all others get 0. The write status is not inspected, and Execute
            // returns true either way.
            if (this.Device.IsGen5Device||this.Device.IsFRPDevice)
            {
                this.Device.Write("EnableFCFVerification", 5);
                Device.MVMode = 5;
            }
            else
            {
                this.Device.Write("EnableFCFVerification", 0);
                Device.MVMode = 0;
            }
            // If the widget is missing or is not a WizardWidget, the device writes above still
            // stand and only the button update is skipped.
            if (this.wizardControl != null)
            {
                WizardWidget wizardwidget = this.wizardControl.Widget as WizardWidget;
                if (wizardwidget != null)
                {
                    wizardwidget.SetButtonState(false, false, false);
                    wizardwidget.SetCloseButtonState(true);
                }
            }

            return true;
        }
    }
}
