/*
 * Lets the base class prepare each read, then finds the "Task2ConfigureIOWizard" widget and calls
 * SetButtonState(true, false, true) on it. A missing widget, or one that is not a WizardWidget,
 * leaves the wizard buttons as they are.
 */
using ProLink.Core.Client;
using ProLink.Core;

namespace ProLink.DeviceUI
{
    class AnalogOuputTaskCompleteMediator : WidgetMediatorBase, IWidgetMediator
    {
        public AnalogOuputTaskCompleteMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);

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
