/*
 * Keeps each event's variable-assignment item and setpoint item on a device widget from both being
 * active at once. When the user changes one of the four event items and it is hot, its partner on
 * the same event is disabled. After each read, all four items are enabled again. Each override
 * calls the base mediator before adding its own step.
 */
using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using System;

namespace ProLink.DeviceUI
{
    public class BasicEventsMediator : WidgetMediatorBase, IWidgetMediator
    {
        readonly Logger log = LogManager.GetCurrentClassLogger();
        public BasicEventsMediator(String name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) : base(name, dataConfiguration, widgetDefinition)
        {

        }
        /// <summary>
        /// The base handler runs first. Then the changed item's name decides whether a partner item
        /// gets disabled. Any item outside the four event names passes through the switch with no
        /// effect.
        /// </summary>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            DisableRelationControls(eventArgs.Item.Name);
        }
        /// <summary>
        /// Re-enables all four event items after every read. This undoes any disabling done by
        /// DisableRelationControls since the previous read.
        /// </summary>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            String[] ids = new String[] { "Event1VariableAssignment", "Event1Setpoint", "Event2VariableAssignment", "Event2Setpoint" };
            _DeviceWidget.EnableItems(ids);
        }

        /// <summary>
        /// Pairs each item with its partner on the same event. A hot assignment disables its
        /// setpoint, and a hot setpoint disables its assignment. A non-hot item neither disables
        /// nor re-enables anything.
        /// </summary>
        private void DisableRelationControls(String itemName)
        {
            try
            {
                switch (itemName)
                {
                    case "Event1VariableAssignment":
                        DataItemBase event1Assignment = _DeviceWidget.GetItem("Event1VariableAssignment");
                        if (event1Assignment.IsHot == false)
                        {
                            break;
                        }
                        _DeviceWidget.DisableItem("Event1Setpoint");
                        break;
                    case "Event2VariableAssignment":
                        DataItemBase event2Assignment = _DeviceWidget.GetItem("Event2VariableAssignment");
                        if (event2Assignment.IsHot == false)
                        {
                            break;
                        }
                        _DeviceWidget.DisableItem("Event2Setpoint");
                        break;
                    case "Event1Setpoint":
                        DataItemBase event1Setpoint = _DeviceWidget.GetItem("Event1Setpoint");
                        if (event1Setpoint.IsHot == false)
                        {
                            break;
                        }
                        _DeviceWidget.DisableItem("Event1VariableAssignment");
                        break;
                    case "Event2Setpoint":
                        DataItemBase event2Setpoint = _DeviceWidget.GetItem("Event2Setpoint");
                        if (event2Setpoint.IsHot == true)
                        {
                            _DeviceWidget.DisableItem("Event2VariableAssignment");
                        }
                        break;
                }
            }
            catch(Exception ex)
            {
                // Exceptions from the item lookups or disable calls are logged here rather than
                // passed back to the event caller.
                log.Error("Exception captured in Basic Events mediator", ex);
            }
        }
    }
}
