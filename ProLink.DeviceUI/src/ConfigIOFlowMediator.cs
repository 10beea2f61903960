/*
 * After a write that touched EnableGasStdVolCalcs, reads that flag back from the device and
 * enables or disables the GSVDensityForCalculation item to match.
 */
using System;
using System.Linq;
using ProLink.Core.Client;
using ProLink.Core;

namespace ProLink.DeviceUI
{
    public class ConfigIOFlowMediator : WidgetMediatorBase, IWidgetMediator{
        public ConfigIOFlowMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {}

        public override void AfterWriteItems(object source, ResultItemsEventArgs eventArgs)
        {
            // Other writes skip the device read, and the item update runs before the base handler.
            if (eventArgs.ItemResultCollection.Contains("EnableGasStdVolCalcs"))
            {
                ShowHideItem();
            }
            base.AfterWriteItems(source, eventArgs);
        }

        private void ShowHideItem()
        {
            // Reads the current device value rather than taking the written value from the event.
            bool PromptFlowCEnabled = Device.ReadValue<bool>("EnableGasStdVolCalcs");
            _DeviceWidget.EnableOrDisableItems(PromptFlowCEnabled, "GSVDensityForCalculation");
        }
    }
}
