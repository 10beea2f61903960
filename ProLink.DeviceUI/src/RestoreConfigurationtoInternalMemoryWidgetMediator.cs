/*
 * Handles the Next step of the restore wizard. OnNext first runs the base step, then opens a
 * SaveOrRestoreWindow on the widget's device and calls RestoreConfiguration on it. If IsBtnRestore
 * is false afterwards, control goes back to the task selection page of the
 * RestoreConfigurationWizard widget.
 */
namespace ProLink.DeviceUI
{
    using ProLink.Controls;
    using ProLink.Core;
    using ProLink.Core.Client;

    public class RestoreConfigurationtoInternalMemoryWidgetMediator : WidgetMediatorBase, IWidgetMediator
    {
        public RestoreConfigurationtoInternalMemoryWidgetMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        #region Public Methods

        public override void OnNext()
        {
            base.OnNext();

            var saveOrRestoreDialog = new SaveOrRestoreWindow(_DeviceWidget.Context.Device, false);
            saveOrRestoreDialog.RestoreConfiguration();
            // If the looked-up widget is missing or is not a WizardWidget, the null checks skip
            // the jump silently and the wizard stays where it is.
            if (!saveOrRestoreDialog.IsBtnRestore)
            {
                var deviceWidget = Device.Context.GetWidget("RestoreConfigurationWizard");
                if (deviceWidget != null)
                {
                    var wizardWidget = deviceWidget.Widget as WizardWidget;
                    if (wizardWidget != null)
                    {
                        wizardWidget.LaunchSelectedWidget("RestoreWizardTaskSelection");
                    }
                }
            }
        }

        #endregion
    }
}
