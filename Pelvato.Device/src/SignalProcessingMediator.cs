/*
 * After the base setup, sets FilterAdjustDensity_Screen to 20 each time the subscription starts.
 * Unlike OptimizeSignalProcessingMediator, it does not look at the density unit.
 */
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DeviceUI;

namespace Pelvato.Device
{
    internal class SignalProcessingMediator : WidgetMediatorBase
    {
        public SignalProcessingMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            // workaround for RMS
            _DeviceWidget.SetValue("FilterAdjustDensity_Screen", 20);
        }
    }
}
