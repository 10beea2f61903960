/*
 * Hides the trim timer and progress controls when the widget subscribes. Before a write, it
 * replaces the outgoing flow_tube_size value with the widget's entered value scaled by 100 into a
 * short. GetConvertedValue reads the item from the widget, not from the write collection, so the
 * value written always comes from the widget item.
 */
using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.DeviceUI;
using System;

namespace Pelvato.Device
{
    public class EnterAutoTrimValueWidgetMediator : WidgetMediatorBase
    {
        private static readonly new Logger log = LogManager.GetCurrentClassLogger();

        public EnterAutoTrimValueWidgetMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            IProLinkControl control = _DeviceWidget.GetControl("TimeRemaininig");
            // Both controls are null-checked, so a widget definition that lacks either one still
            // subscribes.
            if (control != null)
            {
                control.Visible = false;
            }
            IProLinkControl control1 = _DeviceWidget.GetControl("UniversalTrimProgressBar");
            if (control1 != null)
            {
                control1.Visible = false;
            }
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
        }

        public override void BeforeWriteItems(object source, WriteItemsEventArgs eventArgs)
        {
            base.BeforeWriteItems(source, eventArgs);
            // Only writes that include flow_tube_size are changed; other items pass through as
            // they are.
            if (eventArgs.ItemValueCollection.Contains("flow_tube_size"))
            {
                eventArgs.ItemValueCollection["flow_tube_size"].Value = GetConvertedValue("flow_tube_size");
            }
        }

        /// <summary>
        /// Returns the widget value times 100, truncated to short, for example 2.375 gives 237; any
        /// conversion error is logged and rethrown, so no 0 is written.
        /// </summary>
        public short GetConvertedValue(string ItemName)
        {
            short Limit;
            try
            {
                // The decimal-to-long cast drops the fraction before narrowing to short. In the
                // default unchecked context, results above 32767 wrap; for example, 400 becomes
                // 40000 and then -25536.
                Limit = (short)(long)((Convert.ToDecimal(_DeviceWidget.GetItem(ItemName).Value)) * 100);
                return Limit;
            }
            catch (Exception Ex)
            {
                log.Error(" Error while executing Event notification's Methods", Ex);
                // The rethrow carries the error out of BeforeWriteItems to whatever started the
                // write.
                throw;
            }

        }
    }
}
