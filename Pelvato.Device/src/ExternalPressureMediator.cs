/*
 * Shows or hides the ExternalPressureValue item after every device value change, based on the
 * PressureMode item on the same widget. The item is visible only when PressureMode converts to the
 * integer 2. When either item is missing, or PressureMode has no value, visibility is left as it
 * was.
 */
using System;
using ProLink.Core.Client;
using ProLink.Core;
using ProLink.DeviceUI;

namespace Pelvato.Device
{
    internal class ExternalPressureMediator : WidgetMediatorBase
    {
        public ExternalPressureMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {

        }

        public override void DeviceValueChanged(object sender, ProLink.Core.Client.DataItemEventArgs eventArgs)
        {
       
            base.DeviceValueChanged(sender, eventArgs);

            if (_DeviceWidget != null)
            {

                DataItem pressureMode = _DeviceWidget.GetItem("PressureMode");
                DataItem ePressureValue = _DeviceWidget.GetItem("ExternalPressureValue");

                if ((pressureMode != null) && (pressureMode.Value != null) && (ePressureValue != null))
                {
                    ePressureValue.Visible = Convert.ToInt32(pressureMode.Value) == 2;
                }
            }
        }
    }
}
