/*
 * Wizard-step mediator for the MeterVerificationBaselineWizard. An edit to an item that reports
 * IsHot resets the buttons with the second flag false. Next applies SetButtonState and then
 * SetButtonStateAll. Skip records on the device that the zero calibration was skipped.
 */
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using System.Windows.Controls;

namespace ProLink.DeviceUI
{
    class NextButtonStatus : WidgetMediatorBase
    {
        public NextButtonStatus(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {

        }

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);

            // Only edits whose item reports IsHot reset the buttons. Other edits leave them as
            // they are.
            if (eventArgs.Item.IsHot)
            {
                WizardWidget wizard = Device.Context.GetWidget("MeterVerificationBaselineWizard").Widget as WizardWidget;
                wizard.SetButtonState(true, false, false);
            }
        }

        public override void OnSkip()
        {
            base.OnSkip();
            // Sets a device-level flag, so the skip is visible beyond this mediator.
            Device.IsZeroCalSkipped = true;
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
        }


        public override void OnNext()
        {
            base.OnNext();
            WizardWidget wizard = Device.Context.GetWidget("MeterVerificationBaselineWizard").Widget as WizardWidget;
            // SetButtonState runs first, then SetButtonStateAll, so the four-flag call sets the
            // final button state.
            wizard.SetButtonState(true, true, false);

            wizard.SetButtonStateAll(true, false, false, true);

        }
    }
}
