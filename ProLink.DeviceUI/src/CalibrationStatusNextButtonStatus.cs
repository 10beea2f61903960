/*
 * Keeps the MeterVerificationBaselineWizard's buttons in step with this widget. Activation and
 * deactivation both call SetButtonState with the second flag false. After a write, that flag is
 * set true only when the write status is good. The wizard is looked up by name on each call and
 * the cast result is used directly, so that wizard must exist whenever these hooks run.
 */
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using System.Windows.Controls;

namespace ProLink.DeviceUI
{
    public class CalibrationStatusNextButtonStatus : WidgetMediatorBase
    {
        public CalibrationStatusNextButtonStatus(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
            
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void OnWidgetDeactivate()
        {
            base.OnWidgetDeactivate();
            WizardWidget wizard = Device.Context.GetWidget("MeterVerificationBaselineWizard").Widget as WizardWidget;
            wizard.SetButtonState(true, false, false);
        }

        public override void OnWidgetActivate()
        {
            base.OnWidgetActivate();
            WizardWidget wizard = Device.Context.GetWidget("MeterVerificationBaselineWizard").Widget as WizardWidget;
            wizard.SetButtonState(true, false, false);
        }

        /// <summary>
        /// A good write status passes true as the second argument. Any other status passes false,
        /// the same state as on activation.
        /// </summary>
        public override void AfterWriteItems(object source, ResultItemsEventArgs eventArgs)
        {
            base.AfterWriteItems(source, eventArgs);
            WizardWidget wizard = Device.Context.GetWidget("MeterVerificationBaselineWizard").Widget as WizardWidget;
            if (StatusCode.IsGood(eventArgs.StatusCode))
            {
                wizard.SetButtonState(true, true, false);
            }
            else
            {
                wizard.SetButtonState(true, false, false);
            }
          
        }
    }
}
