/*
 * Two mediators that, once a subscription completes, fill a discrete input status item from a
 * second, index-prefixed status item and store the opposite boolean. Each AfterSubscribe looks up
 * the plain item and the prefixed item, parses the prefixed one, and writes the inverse into the
 * plain one without marking it hot. Only after that does it run the base handling. The two classes
 * differ only in item names: input 1 uses the "0_" prefix and input 2 the "1_" prefix.
 */
using System;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Controls;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// DiscreteInputSettingsMediator
    /// </summary>
    public class DiscreteInputSettingsMediator : WidgetMediatorBase
    {

        /// <summary>
        ///  DiscreteInputSettingsMediator
        /// </summary>
        /// <param name="name">name</param>
        /// <param name="dataConfiguration">dataConfiguration</param>
        /// <param name="widgetDefinition">widgetDefinition</param>
        public DiscreteInputSettingsMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }   
        /// <summary>
        /// AfterSubscribe
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="eventArgs">eventArgs</param>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            DataItem item1 = _DeviceWidget.GetItem("DiscreteInput1Status");

            DataItem item2 = _DeviceWidget.GetItem("0_DiscreteInput1Status");
            // When only the prefixed item exists, the method returns before base.AfterSubscribe,
            // so the base handling does not run for this widget.
            if (item1 == null && item2 != null) { return; }

            // Stays false when the prefixed item is absent.
            bool writestate = false;
            //Read discrete input1 state
            if (item2 != null)
            {
                // Boolean.TryParse accepts "True" or "False" in any letter case; any other text
                // leaves writestate false.
                Boolean.TryParse(item2.Value.ToString(), out writestate);
            }
            if (item1 != null)
            {
                // The plain item receives the inverse: a source of "True" gives false, while
                // "False", unparsable text or no source at all gives true.
                item1.SetUserValue(!writestate);
                // Clearing IsHot keeps this derived value out of the widget's hot items.
                item1.IsHot = false;
            }

            base.AfterSubscribe(sender, eventArgs);
        }
    }

    /// <summary>
    /// DiscreteInput2SettingsMediator
    /// </summary>
    public class DiscreteInput2SettingsMediator : WidgetMediatorBase
    {

        /// <summary>
        ///  DiscreteInput2SettingsMediator
        /// </summary>
        /// <param name="name">name</param>
        /// <param name="dataConfiguration">dataConfiguration</param>
        /// <param name="widgetDefinition">widgetDefinition</param>
        public DiscreteInput2SettingsMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        /// <summary>
        /// AfterSubscribe
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="eventArgs">eventArgs</param>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            DataItem item1 = _DeviceWidget.GetItem("DiscreteInput2Status");

            DataItem item2 = _DeviceWidget.GetItem("1_DiscreteInput2Status");
            // Same early return as for input 1: base.AfterSubscribe is skipped when only the
            // prefixed item exists.
            if (item1 == null && item2 != null) { return; }

            bool writestate = false;
            //Read discrete input2 state
            if (item2 != null)
            {
                Boolean.TryParse(item2.Value.ToString(), out writestate);
            }
            if (item1 != null)
            {
                // Inverted the same way as for input 1.
                item1.SetUserValue(!writestate);
                item1.IsHot = false;
            }

            base.AfterSubscribe(sender, eventArgs);
        }
    }
}
