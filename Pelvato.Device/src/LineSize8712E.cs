/*
 * Converts the line size just before it is written. When a write carries "flow_tube_size" with a
 * non-null value, that value is replaced by the widget item's current value times 100 as a 16-bit
 * integer. Conversion errors are logged and rethrown.
 */
using System;
using System.Linq;
using System.Windows;
using NLog;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DataEntityLibrary;
using ProLink.DeviceUI;
using ProLink.MessageBox;

namespace Pelvato.Device
{
    public class LineSize8712E : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        public LineSize8712E(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);
        }

        public override void BeforeWriteItems(object source, WriteItemsEventArgs eventArgs)
        {

            base.BeforeWriteItems(source, eventArgs);

            if (eventArgs.ItemValueCollection.Contains("flow_tube_size"))
            {

                ItemValue item = eventArgs.ItemValueCollection["flow_tube_size"];
                if (item != null && item.Value != null)
                {
                    // The new value comes from the widget item, not from the outgoing ItemValue;
                    // for example, a widget value of 2.5 is sent as 250.
                    item.Value = GetConvertedValue("flow_tube_size");
                }
            }
        }
        public Int16 GetConvertedValue(string ItemName)
        {
            try
            {
                // Multiplying as decimal and then casting to long truncates toward zero, so 1.234
                // becomes 123.4 and then 123. The unchecked cast to Int16 wraps any result above
                // 32767.
                return (Int16)(long)((Convert.ToDecimal(_DeviceWidget.GetItem(ItemName).Value)) * 100);
            }
            catch (Exception Ex)
            {
                log.Error(" Error while executing Event notification's Methods",Ex);
                throw;
            }
            // Any failure, including a missing item, is logged and rethrown so no value is written.
            return 0;
        }
    }
}
