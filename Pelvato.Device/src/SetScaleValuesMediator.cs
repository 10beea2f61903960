/*
 * Presets this widget's SetLowOutput to 1 and SetHighOutput to 20 each time its subscription is
 * initialized, after base setup, so any earlier entries in those items are overwritten.
 */
using System.Windows;
using System.Windows.Threading;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Core.UI;
using ProLink.DeviceUI;

namespace Pelvato.Device
{
    public class SetScaleValuesMediator : WidgetMediatorBase
    {
        public SetScaleValuesMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        { }

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            _DeviceWidget.SetValue("SetLowOutput", (int)1);
            _DeviceWidget.SetValue("SetHighOutput", (int)20);
        }
    }
}
