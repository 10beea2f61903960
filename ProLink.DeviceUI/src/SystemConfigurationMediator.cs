/*
 * After each read on a simulated or offline device, writes false to EnableGasStdVolCalcs when
 * WorldAreaCode reads as "1". Live devices and other area codes are left as they are.
 */
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;

namespace ProLink.DeviceUI
{
    public class SystemConfigurationMediator : WidgetMediatorBase
    {


        public SystemConfigurationMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) : base(name, dataConfiguration, widgetDefinition) { }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            if (Device.IsFeatureEnabled("IsSimulation") || Device.IsFeatureEnabled("IsOffline"))
            {
                var wordAreaCode = _DeviceWidget.GetItem("WorldAreaCode") as EnumDataItem;
                // The area code is compared as text, so a numeric value of 1 of any type matches.
                if (wordAreaCode != null && wordAreaCode.Value.ToString() == "1")
                {
                    //Disable Gas standard volume/Flow(Liquids) Are calculation for simulation mode.
                    Device.Write("EnableGasStdVolCalcs", "false");
                }
            }
        }
    }
}
