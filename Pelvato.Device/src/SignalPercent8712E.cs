/*
 * Scales the signal processing percent just before a write. When the outgoing items include a
 * non-null "signal_processing_percent", its value is replaced by ten times the widget item's value
 * as a 16-bit integer. A missing, null or unparsable widget value gives 0.
 */
using System;
using System.Globalization;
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
    public class SignalPercent8712E : WidgetMediatorBase, IWidgetMediator, IDisposable
    {

        public SignalPercent8712E(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void BeforeWriteItems(object source, WriteItemsEventArgs eventArgs)
        {
            base.BeforeWriteItems(source, eventArgs);

            if (eventArgs.ItemValueCollection.Contains("signal_processing_percent"))
            {
                ItemValue item = eventArgs.ItemValueCollection["signal_processing_percent"];
                if (item != null && item.Value != null)
                {
                    // For example, a widget value of 25.5 is sent as 255.
                    item.Value = GetConvertedValue("signal_processing_percent");
                }
            }
        }

        public Int16 GetConvertedValue(string ItemName)
        {
            DataItem item = _DeviceWidget.GetItem(ItemName);
            CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
            float value = 0f;

            if (item == null || item.Value == null)
            {
                return 0;
            }

            
            // The parse, using the current culture, only acts as a gate. The value actually used
            // comes from Convert.ToSingle, which also reads strings with the current culture, so
            // under a comma-decimal culture "12,5" passes both steps.
            if (Single.TryParse(item.Value.ToString(), System.Globalization.NumberStyles.Float, culture, out value))
            {
                value = Convert.ToSingle(item.Value);
                // The cast truncates toward zero: 33.37 times 10 is about 333.7, which is sent as
                // 333.
                return (Int16)(value * 10);
            }
            else
            {
                return 0;
            }
        }
    }
}
