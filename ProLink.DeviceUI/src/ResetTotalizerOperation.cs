/*
 * Copies the widget's EnableInventoryTotalsReset item into ClientDeviceUIProperties as a Boolean,
 * leaving the property unchanged when the item or its value is null; Execute always returns true.
 */
using ProLink.Core;
using ProLink.Core.Client;
using System;

namespace ProLink.DeviceUI
{
    internal class ResetTotalizerOperation : OperationBase
    {
        public ResetTotalizerOperation(IDeviceWidget DeviceDataConfiguration) : base(DeviceDataConfiguration)
        {
        }

        public override Boolean Execute()
        {
            var enableInventoryTotalsReset = _DeviceWidget.GetItemValue("EnableInventoryTotalsReset");
            if (enableInventoryTotalsReset != null && enableInventoryTotalsReset.Value != null)
            {
                ClientDeviceUIProperties.EnableInventoryTotalsReset = Convert.ToBoolean(enableInventoryTotalsReset.Value);
            }
            return true;
        }	
    }
}
