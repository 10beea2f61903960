/*
 * After every device value change, shows the whole InputVariablesWidget when its PressureMode item
 * converts to the integer 2, and hides it for any other value. The widget is looked up by name in
 * the device context, not taken from this mediator's own widget. Nothing changes when that widget,
 * its control or PressureMode is missing, or when PressureMode has no value.
 */
using System;
using ProLink.Core.Client;
using ProLink.Core;
using ProLink.DeviceUI;
using ProLink.Controls;

namespace Pelvato.Device
{
    internal class PressureModeMediator : WidgetMediatorBase
    {
        public PressureModeMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void DeviceValueChanged(object sender, ProLink.Core.Client.DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);

            IDeviceWidget inputVariablesWidget = Device.Context.GetWidget("InputVariablesWidget");

            if ((inputVariablesWidget != null) && (inputVariablesWidget.Widget != null))
            {
                DataItem pressureMode = inputVariablesWidget.GetItem("PressureMode");

                if ((pressureMode != null) && (pressureMode.Value != null))
                {

                    // The check always reads InputVariablesWidget's own PressureMode item,
                    // whichever item triggered the change.
                    if (Convert.ToInt32(pressureMode.Value) == 2)
                    {
                        inputVariablesWidget.Widget.ShowWidget();
                    }
                    else
                    {
                        inputVariablesWidget.Widget.HideWidget();
                    }

                }
            }
        }
    }
}
