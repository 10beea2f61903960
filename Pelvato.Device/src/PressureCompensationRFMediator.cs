/*
 * Pairs each pressure value with its units item so that only one of the two can be edited at a
 * time. After a read, all four items are enabled. When an item becomes hot during a user edit, its
 * partner is disabled, and once it is no longer hot the partner is enabled again.
 */
using System;
using ProLink.Core;
using ProLink.Core.Client;

namespace Pelvato.Device
{
    public class PressureCompensationRFMediator : ProLink.DeviceUI.WidgetMediatorBase, ProLink.Core.Client.IWidgetMediator, IDisposable
   {
        public PressureCompensationRFMediator(string name, ProLink.Core.Client.IDeviceWidget dataConfiguration, ProLink.Core.WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
            
        }
        
        public override void AfterReadItems(object source, ProLink.Core.Client.ResultValueItemsEventArgs eventArgs)
        {
            // The base handler runs first, so these enables override any enable state it applied.
            base.AfterReadItems(source, eventArgs);
            _DeviceWidget.EnableItems("ProcessPressure", "ProcessPressureUnits", "BasePressure", "BasePressureUnits");   
        }

        public override void UserValueChanged(object sender, ProLink.Core.Client.DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);

            // Names outside the four listed fall through both switches and change nothing.
            if (eventArgs.Item.IsHot)
            {
                switch (eventArgs.Item.Name)
                {
                    case "ProcessPressure":
                        _DeviceWidget.DisableItem("ProcessPressureUnits");
                        break;

                    case "ProcessPressureUnits":
                        _DeviceWidget.DisableItem("ProcessPressure");
                        break;

                    case "BasePressure":
                        _DeviceWidget.DisableItem("BasePressureUnits");
                        break;

                    case "BasePressureUnits":
                        _DeviceWidget.DisableItem("BasePressure");
                        break;
                }
            }

            else
            {
                // Re-enabling the partner here undoes the disable applied while the item was hot.
                // For example, finishing a BasePressure edit makes BasePressureUnits editable
                // again.
                switch (eventArgs.Item.Name)
                {
                    case "ProcessPressure":
                        _DeviceWidget.EnableItem("ProcessPressureUnits");
                        break;

                    case "ProcessPressureUnits":
                        _DeviceWidget.EnableItem("ProcessPressure");
                        break;

                    case "BasePressure":
                        _DeviceWidget.EnableItem("BasePressureUnits");
                        break;

                    case "BasePressureUnits":
                        _DeviceWidget.EnableItem("BasePressure");
                        break;
                }
            }
        }
   }
}
