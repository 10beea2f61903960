/*
 * Adds nothing to WidgetMediatorBase: the constructor passes its arguments through, so only the
 * base class's behaviour applies.
 */
using System.Windows.Controls;
using ProLink.Controls;
using ProLink.Core.Client;
using ProLink.Core.UI;
using System.Windows;
using ProLink.Core;

namespace ProLink.DeviceUI
{
    public class GasStdVolumeMediator : WidgetMediatorBase
    {
        public GasStdVolumeMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }
    }
}
