/*
 * Scales the pulse width just before a write. When the outgoing items include "pulse_width_value",
 * its value is replaced by ten times the widget item's value as a 16-bit integer, or by 0 if
 * conversion fails.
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
    public class PulseWidth8712E : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        public PulseWidth8712E(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {

        }

        public override void BeforeWriteItems(object source, WriteItemsEventArgs eventArgs)
        {

            base.BeforeWriteItems(source, eventArgs);

            if (eventArgs.ItemValueCollection.Contains("pulse_width_value"))
            {
                // The outgoing value is replaced outright; only the widget item's value is read,
                // never the outgoing one.
                eventArgs.ItemValueCollection["pulse_width_value"].Value = GetConvertedValue("pulse_width_value");
            }
        }

        public Int16 GetConvertedValue(string ItemName)
        {
            try
            {
                // The float product is truncated toward zero by the cast: 12.37 times 10 is about
                // 123.7, which is sent as 123.
                return (Int16)((Convert.ToSingle(_DeviceWidget.GetItem(ItemName).Value)) * 10);
            }
            catch (Exception Ex)
            {
                log.Error(" Error while executing Event notification's Methods",Ex);
            }
            // A missing item or an unconvertible value is logged in the catch, and 0 is returned,
            // so 0 is what gets written.
            return 0;

        }
    }
}
