/*
 * Mirrors the restore mediator for saving: OnNext runs the base step, then opens a
 * SaveOrRestoreWindow for the widget's device and calls SaveConfiguration on it.
 */
namespace ProLink.DeviceUI
{
    using ProLink.Controls;
    using ProLink.Core;
    using ProLink.Core.Client;

    public class SaveConfigurationtoInternalMemoryWidgetMediator : WidgetMediatorBase, IWidgetMediator
    {
        public SaveConfigurationtoInternalMemoryWidgetMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void OnNext()
        {
            base.OnNext();

            var saveOrRestoreDialog = new SaveOrRestoreWindow(_DeviceWidget.Context.Device, false);
            saveOrRestoreDialog.SaveConfiguration();

            // When IsBtnSave is false, the wizard returns to its SaveWizardTaskSelection page. If
            // the lookup finds no widget, or finds one that is not a WizardWidget, the wizard
            // stays unchanged.
            if (!saveOrRestoreDialog.IsBtnSave)
            {
                var deviceWidget = Device.Context.GetWidget("SaveConfigurationWizard");
                if (deviceWidget != null)
                {
                    var wizardWidget = deviceWidget.Widget as WizardWidget;
                    if (wizardWidget != null)
                    {
                        wizardWidget.LaunchSelectedWidget("SaveWizardTaskSelection");
                    }
                }
            }
        }
    }
}
