/*
 * Lets the base class prepare each read. Then, only when the device has the "IsSTPInterface"
 * feature enabled, calls SetButtonState(true, false, true) on the "Task2ConfigureIOWizard"
 * WizardWidget. Without that feature, or when the wizard widget is missing or of another type,
 * nothing beyond the base read preparation happens.
 */
using ProLink.Core.Client;
using ProLink.Core;

namespace ProLink.DeviceUI
{
    class STPAnalogOuputMediator : WidgetMediatorBase, IWidgetMediator
    {
        public STPAnalogOuputMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);

            if (_DeviceWidget.Device.IsFeatureEnabled("IsSTPInterface"))
            {
                var widget = Device.Context.GetWidget("Task2ConfigureIOWizard");
                if (widget != null)
                {
                    var w = widget.Widget as ProLink.Controls.WizardWidget;
                    if (w != null)
                        w.SetButtonState(true, false, true);
                }
            }
        }
    }
}
