/*
 * Handles the sensor configuration screen. It scales the flow tube size before it is written and
 * keeps the pipe ID value and its unit from being edited at the same time. When the device reports
 * a new transmitter mode, it also switches the process fluid choice list. A read enables both pipe
 * ID items, and a hot edit of one disables the other until it is no longer hot.
 */
using System;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DeviceUI;

using NLog;

namespace Pelvato.Device
{
    internal class SensorConfigurationMediator : WidgetMediatorBase
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        public SensorConfigurationMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }


        public override void BeforeWriteItems(object source, WriteItemsEventArgs eventArgs)
        {
            base.BeforeWriteItems(source, eventArgs);

            // Only the outgoing entry is replaced; a tube size of 2.5 is written as 250 while the
            // widget item keeps 2.5.
            if (eventArgs.ItemValueCollection.Contains("flow_tube_size"))
            {
                eventArgs.ItemValueCollection["flow_tube_size"].Value = GetConvertedValue("flow_tube_size");
            }
        }

        /// <summary>
        /// Converts the item values to PLC specifiec values
        /// </summary>
        /// <param name="ItemName"></param>
        /// <returns></returns>
        public short GetConvertedValue(string ItemName)
        {
            try
            {
                // Multiplies by 100 and truncates toward zero, so 1.999 gives 199.9 and then 199.
                // A missing item or non-numeric text throws, and the error is logged and rethrown.
                // Unless checked arithmetic is enabled, the long-to-short cast keeps only the low
                // 16 bits, so results above 32767 do not come through intact.
                return (short)(long)(Convert.ToDecimal(_DeviceWidget.GetItem(ItemName).Value) * 100);
            }
            catch (System.Exception exception)
            {
                log.Error(" Error while executing Event notification's Methods", exception);
                throw;
            }
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);

                _DeviceWidget.EnableItems(new string[] { "PipeIdUnits", "PipeId" });
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);

            // Only a device change of TransmitterMode changes the list, and both enumerations are
            // looked up again on each such change.
            if (eventArgs.Item.Name == "TransmitterMode")
            {
                {

                    EnumerationDefinition processFluidWithTempEnum = ((ProLink.Core.Device)(Device)).NDDADeviceConfiguration.GetEnumeration("ProcessFluidEnumerationWithTempSensor");
                    EnumerationDefinition processFluidWithOutTempEnum = ((ProLink.Core.Device)(Device)).NDDADeviceConfiguration.GetEnumeration("ProcessFluidEnumerationWithOutTempSensor");
                    EnumDataItem processFluid = _DeviceWidget.GetItem("ProcessFluid") as EnumDataItem;

                    // A null mode leaves the current list as it is. Mode 1 selects the list for a
                    // sensor with temperature, and any other number, including 0, selects the list
                    // without. Non-numeric text or a value outside the short range makes
                    // Convert.ToInt16 throw.
                    if (eventArgs.Item.Value != null)
                    {
                        if (Convert.ToInt16(eventArgs.Item.Value) == 1)
                        {
                            // Both branches remove the existing entries before attaching the
                            // chosen list.
                            processFluid.RemoveAllEnumItems();
                            processFluid.AttachEnumeration(processFluidWithTempEnum);
                        }
                        else
                        {
                            processFluid.RemoveAllEnumItems();
                            processFluid.AttachEnumeration(processFluidWithOutTempEnum);
                        }
                    }
                }
            }
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            // For example, typing a new PipeId disables PipeIdUnits; once PipeId is no longer hot,
            // PipeIdUnits is enabled again.
            if (eventArgs.Item.IsHot)
            {
                switch (eventArgs.Item.Name)
                {
                    case "PipeId":
                        _DeviceWidget.DisableItem("PipeIdUnits");
                        break;
                    case "PipeIdUnits":
                        _DeviceWidget.DisableItem("PipeId");
                        break;
                }
            }
            if (!eventArgs.Item.IsHot)
            {
                switch (eventArgs.Item.Name)
                {
                    case "PipeId":
                        _DeviceWidget.EnableItem("PipeIdUnits");
                        break;
                    case "PipeIdUnits":
                        _DeviceWidget.EnableItem("PipeId");
                        break;
                }
            }
   
        }


    }
}
