/*
 * Controls the wizard's load-configuration option. It targets the field reference point wizard
 * when the operation value names it, otherwise the baseline wizard. If that widget exists and is a
 * WizardWidget, it publishes the enable state when the current widget has no unsaved changes. When
 * the widget is dirty it publishes the disable state and returns false. In every other case it
 * returns true.
 */
using ProLink.Core;
using ProLink.Core.Client;
using System.Windows;
using ProLink.Controls;


namespace ProLink.DeviceUI
{
    public class DisableLoadConfigurationOperation : OperationBase, IOperation
    {
        public DisableLoadConfigurationOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {

        }
        public override bool Execute()
        {
            IDeviceWidget wizardDeviceWidget = null;
            if (OperationDefinition.Value != null && OperationDefinition.Value == "MVFieldReferencePointWizard")
            {
                wizardDeviceWidget = Device.Context.GetWidget("MVFieldReferencePointWizard");
            }
            else
            {
                wizardDeviceWidget = Device.Context.GetWidget("MeterVerificationBaselineWizard");
            }

            if (wizardDeviceWidget != null)
            {
                if (wizardDeviceWidget.Widget is WizardWidget)
                {
                    // IsDirty is the deciding input; it must be current when Execute runs.
                    if (!_DeviceWidget.IsDirty)
                        _DeviceWidget.PublishState("EnableLoadConfigurationData");
                    else
                    {
                        _DeviceWidget.PublishState("DisableLoadConfigurationData");
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
