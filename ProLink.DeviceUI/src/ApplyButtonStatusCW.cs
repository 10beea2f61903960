/*
 * Reads SensorTypeCode after each device value change and switches which calibration inputs can be
 * edited. A code of 0 disables the two AltusCompatible items and enables FlowCalFactor_Str10, and
 * any other code does the reverse.
 */
using System.Windows.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Core.UI;
using ProLink.Controls;
using ProLink.Infrastructure;

namespace ProLink.DeviceUI
{
    class ApplyButtonStatusCW : WidgetMediatorBase
    {
        public ApplyButtonStatusCW(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            var SensorTypeCode = Device.ReadValue<int>("SensorTypeCode");
            // Only an exact 0 takes this branch. For example, a code of 1 or -1 enables the
            // AltusCompatible pair and disables FlowCalFactor_Str10.
            if (SensorTypeCode == 0)
            {
                _DeviceWidget.EnableOrDisableItems(false, new string[] { "AltusCompatibleFlowCalFactor", "AltusCompatibleFlowTempCoeff" });
                _DeviceWidget.EnableItem("FlowCalFactor_Str10");
            }
            else
            {
                _DeviceWidget.EnableOrDisableItems(true, new string[] { "AltusCompatibleFlowCalFactor", "AltusCompatibleFlowTempCoeff" });
                _DeviceWidget.DisableItem("FlowCalFactor_Str10");
            }
        }
    }
}
