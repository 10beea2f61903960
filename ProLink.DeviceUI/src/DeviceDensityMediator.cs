/*
 * Reacts to user edits on the density widget. After the base mediator handles an edit, a change to
 * DensityUnit disables LowDensityCutoff, and a change to LowDensityCutoff disables DensityUnit.
 */
using ProLink;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.Controls;
using ProLink.Core.Configuration;
using NLog;


namespace ProLink.DeviceUI
{
    public class DeviceDensityMediator : WidgetMediatorBase
    {
        public DeviceDensityMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {

        }
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);

            // Neither item is re-enabled anywhere in this class.
            if (eventArgs.Item.Name == "DensityUnit")
            {
                _DeviceWidget.DisableItem("LowDensityCutoff");
            }
            if (eventArgs.Item.Name == "LowDensityCutoff")
            {
                _DeviceWidget.DisableItem("DensityUnit");
            }
        }

    }
}
