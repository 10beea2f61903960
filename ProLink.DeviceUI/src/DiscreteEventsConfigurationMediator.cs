/*
 * Enforces enable and disable rules among five discrete event comparators, each made of an Action,
 * a VarCode, a SetpointA and a SetpointB item. After a read, the Action, VarCode and SetpointA
 * items of every event are enabled, and each SetpointB is decided from its Action value. After
 * that, DisableRelationControls applies the rules to each item the user changes. For each event,
 * SetpointB is usable only when Action is 2 or more, VarCode is disabled while a setpoint is hot,
 * and the setpoints are disabled while VarCode is hot. Each event's rules read and write only that
 * event's four items.
 */
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;

using System;
using NLog;


namespace ProLink.DeviceUI
{
    public class DiscreteEventsConfigurationMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Class logger; its one use is recording exceptions caught in DisableRelationControls.
        /// </summary>
        private readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
        #region Construction

        public DiscreteEventsConfigurationMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        #endregion
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);            
            // All fifteen names are enabled first and the SetpointB rule is applied afterwards, so
            // each read starts from a known state. The SetpointB items are not in the enable list,
            // which leaves EnableDisableSetpointB to decide them.
            _DeviceWidget.EnableItems(GetAllControlName());
            EnableDisableSetpointB();
        }
        
        private void EnableDisableSetpointB()
        {
            // The threshold 1 is the same boundary as the "< 2" test that DisableRelationControls
            // uses for each SetpointB; there is one call per event, 1 to 5.
            _DeviceWidget.EnableOrDisableIfValueGreaterThan("ProcessComparatorXActionEvent1", 1, new string[] { "ProcessComparatorXSetpointBEvent1" });
            _DeviceWidget.EnableOrDisableIfValueGreaterThan("ProcessComparatorXActionEvent2", 1, new string[] { "ProcessComparatorXSetpointBEvent2" });
            _DeviceWidget.EnableOrDisableIfValueGreaterThan("ProcessComparatorXActionEvent3", 1, new string[] { "ProcessComparatorXSetpointBEvent3" });
            _DeviceWidget.EnableOrDisableIfValueGreaterThan("ProcessComparatorXActionEvent4", 1, new string[] { "ProcessComparatorXSetpointBEvent4" });
            _DeviceWidget.EnableOrDisableIfValueGreaterThan("ProcessComparatorXActionEvent5", 1, new string[] { "ProcessComparatorXSetpointBEvent5" });
        }
        /// <summary>
        /// Returns the Action, VarCode and SetpointA names for events 1 to 5, fifteen in all.
        /// SetpointB names are left out because their state depends on the Action value.
        /// </summary>
        private string[] GetAllControlName()
        {
            return new[]
            {
                "ProcessComparatorXActionEvent1", "ProcessComparatorXActionEvent2",
                "ProcessComparatorXActionEvent3", "ProcessComparatorXActionEvent4",
                "ProcessComparatorXActionEvent5", "ProcessComparatorXVarCodeEvent1",
                "ProcessComparatorXVarCodeEvent2", "ProcessComparatorXVarCodeEvent3",
                "ProcessComparatorXVarCodeEvent4", "ProcessComparatorXVarCodeEvent5",
                "ProcessComparatorXSetpointAEvent1", "ProcessComparatorXSetpointAEvent2",
                "ProcessComparatorXSetpointAEvent3", "ProcessComparatorXSetpointAEvent4",
                "ProcessComparatorXSetpointAEvent5"
            };
        }
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            // The relation rules run before the base handler, so they read item values and hot
            // flags as they stand before base.UserValueChanged processes this change. Swapping the
            // two calls would change what the rules see if the base handler updates them.
            DisableRelationControls(eventArgs.Item.Name);
            base.UserValueChanged(sender, eventArgs);
            
        }
        private void DisableRelationControls(string itemName)
        {
            // Any exception while applying the rules is logged and swallowed, so the user change
            // still reaches the base handler. Steps already taken in the failing case stay in
            // effect.
            try
            {
            // A name that matches no case leaves every control as it is.
            switch (itemName)
            {
                // Action changed for event 1. Below 2, SetpointB is disabled, its edited value is
                // replaced by the item's DeviceValue and its hot mark is cleared. At 2 or more,
                // SetpointB is enabled unless VarCode is hot, in which case SetpointB keeps its
                // current state.
                case "ProcessComparatorXActionEvent1":
                    if (_DeviceWidget.GetValue<int>("ProcessComparatorXActionEvent1") < 2)
                    {
                        _DeviceWidget.DisableItem("ProcessComparatorXSetpointBEvent1");
                        // Restoring DeviceValue discards whatever the user entered for SetpointB,
                        // so the disabled field shows the value held for the device.
                        _DeviceWidget.SetValue("ProcessComparatorXSetpointBEvent1",
                            _DeviceWidget.GetItem("ProcessComparatorXSetpointBEvent1").DeviceValue);
                        _DeviceWidget.ClearHotItem("ProcessComparatorXSetpointBEvent1");

                    }
                    else if (!_DeviceWidget.GetItem("ProcessComparatorXVarCodeEvent1").IsHot)
                    {
                        _DeviceWidget.EnableItem("ProcessComparatorXSetpointBEvent1");
                    }
                    // Checked after either branch: VarCode is enabled only when neither setpoint
                    // is hot. Because the branch above clears SetpointB's hot mark when Action is
                    // below 2, in that case only a hot SetpointA can keep VarCode from being
                    // enabled. This check never disables VarCode.
                    if (!(_DeviceWidget.GetItem("ProcessComparatorXSetpointAEvent1").IsHot || _DeviceWidget.GetItem("ProcessComparatorXSetpointBEvent1").IsHot))
                    {
                        _DeviceWidget.EnableItem("ProcessComparatorXVarCodeEvent1");
                    }
                    break;
                // Event 2 follows the same rule as event 1. For example, Action 1 disables and
                // resets SetpointBEvent2, while Action 2 with VarCodeEvent2 not hot enables it.
                case "ProcessComparatorXActionEvent2":
                    if (_DeviceWidget.GetValue<int>("ProcessComparatorXActionEvent2") < 2)
                    {
                        _DeviceWidget.DisableItem("ProcessComparatorXSetpointBEvent2");
                        _DeviceWidget.SetValue("ProcessComparatorXSetpointBEvent2",
                            _DeviceWidget.GetItem("ProcessComparatorXSetpointBEvent2").DeviceValue);
                        _DeviceWidget.ClearHotItem("ProcessComparatorXSetpointBEvent2");

                    }
                    else if (!_DeviceWidget.GetItem("ProcessComparatorXVarCodeEvent2").IsHot)
                    {
                        _DeviceWidget.EnableItem("ProcessComparatorXSetpointBEvent2");
                    }
                    if (!(_DeviceWidget.GetItem("ProcessComparatorXSetpointAEvent2").IsHot || _DeviceWidget.GetItem("ProcessComparatorXSetpointBEvent2").IsHot))
                    {
                        _DeviceWidget.EnableItem("ProcessComparatorXVarCodeEvent2");
                    }
                    break;
                // Event 3 applies the event 1 rule to its own four items.
                case "ProcessComparatorXActionEvent3":
                    if (_DeviceWidget.GetValue<int>("ProcessComparatorXActionEvent3") < 2)
                    {
                        _DeviceWidget.DisableItem("ProcessComparatorXSetpointBEvent3");
                        _DeviceWidget.SetValue("ProcessComparatorXSetpointBEvent3",
                            _DeviceWidget.GetItem("ProcessComparatorXSetpointBEvent3").DeviceValue);
                        _DeviceWidget.ClearHotItem("ProcessComparatorXSetpointBEvent3");

                    }
                    else if (!_DeviceWidget.GetItem("ProcessComparatorXVarCodeEvent3").IsHot)
                    {
                        _DeviceWidget.EnableItem("ProcessComparatorXSetpointBEvent3");
                    }
                    if (!(_DeviceWidget.GetItem("ProcessComparatorXSetpointAEvent3").IsHot || _DeviceWidget.GetItem("ProcessComparatorXSetpointBEvent3").IsHot))
                    {
                        _DeviceWidget.EnableItem("ProcessComparatorXVarCodeEvent3");
                    }
                    break;
                // Event 4 applies the event 1 rule to its own four items.
                case "ProcessComparatorXActionEvent4":
                    if (_DeviceWidget.GetValue<int>("ProcessComparatorXActionEvent4") < 2)
                    {
                        _DeviceWidget.DisableItem("ProcessComparatorXSetpointBEvent4");
                        _DeviceWidget.SetValue("ProcessComparatorXSetpointBEvent4",
                            _DeviceWidget.GetItem("ProcessComparatorXSetpointBEvent4").DeviceValue);
                        _DeviceWidget.ClearHotItem("ProcessComparatorXSetpointBEvent4");

                    }
                    else if (!_DeviceWidget.GetItem("ProcessComparatorXVarCodeEvent4").IsHot)
                    {
                        _DeviceWidget.EnableItem("ProcessComparatorXSetpointBEvent4");
                    }
                    if (!(_DeviceWidget.GetItem("ProcessComparatorXSetpointAEvent4").IsHot || _DeviceWidget.GetItem("ProcessComparatorXSetpointBEvent4").IsHot))
                    {
                        _DeviceWidget.EnableItem("ProcessComparatorXVarCodeEvent4");
                    }
                    break;
                // Event 5 follows the same rule; as with the other events, VarCodeEvent5 is only
                // ever enabled in this case, never disabled.
                case "ProcessComparatorXActionEvent5":
                    if (_DeviceWidget.GetValue<int>("ProcessComparatorXActionEvent5") < 2)
                    {
                        _DeviceWidget.DisableItem("ProcessComparatorXSetpointBEvent5");
                        _DeviceWidget.SetValue("ProcessComparatorXSetpointBEvent5",
                            _DeviceWidget.GetItem("ProcessComparatorXSetpointBEvent5").DeviceValue);
                        _DeviceWidget.ClearHotItem("ProcessComparatorXSetpointBEvent5");
                    }
                    else if (!_DeviceWidget.GetItem("ProcessComparatorXVarCodeEvent5").IsHot)
                    {
                        _DeviceWidget.EnableItem("ProcessComparatorXSetpointBEvent5");
                    }
                    if (!(_DeviceWidget.GetItem("ProcessComparatorXSetpointAEvent5").IsHot || _DeviceWidget.GetItem("ProcessComparatorXSetpointBEvent5").IsHot))
                    {
                        _DeviceWidget.EnableItem("ProcessComparatorXVarCodeEvent5");
                    }
                    break;
                // A change to either setpoint of event 1 decides VarCode from both, which is why
                // the two share a case. VarCode is disabled while either setpoint is hot and is
                // enabled once neither is. Example: SetpointA hot and SetpointB not hot disables
                // VarCodeEvent1.
                case "ProcessComparatorXSetpointAEvent1":
                case "ProcessComparatorXSetpointBEvent1":
                    if (_DeviceWidget.GetItem("ProcessComparatorXSetpointAEvent1").IsHot || _DeviceWidget.GetItem("ProcessComparatorXSetpointBEvent1").IsHot)
                    {
                        _DeviceWidget.DisableItem("ProcessComparatorXVarCodeEvent1");                       
                    }
                    else
                    {
                        _DeviceWidget.EnableItem("ProcessComparatorXVarCodeEvent1");
                    }
                    break;
                // Event 2 setpoints follow the same rule as event 1.
                case "ProcessComparatorXSetpointAEvent2":
                case "ProcessComparatorXSetpointBEvent2":
                    if (_DeviceWidget.GetItem("ProcessComparatorXSetpointAEvent2").IsHot || _DeviceWidget.GetItem("ProcessComparatorXSetpointBEvent2").IsHot)
                    {
                        _DeviceWidget.DisableItem("ProcessComparatorXVarCodeEvent2");                       
                    }
                    else
                    {
                        _DeviceWidget.EnableItem("ProcessComparatorXVarCodeEvent2");
                    }
                    break;
                // Event 3 setpoints follow the same rule as event 1.
                case "ProcessComparatorXSetpointAEvent3":
                case "ProcessComparatorXSetpointBEvent3":
                    if (_DeviceWidget.GetItem("ProcessComparatorXSetpointAEvent3").IsHot || _DeviceWidget.GetItem("ProcessComparatorXSetpointBEvent3").IsHot)
                    {
                        _DeviceWidget.DisableItem("ProcessComparatorXVarCodeEvent3");                       
                    }
                    else
                    {
                        _DeviceWidget.EnableItem("ProcessComparatorXVarCodeEvent3");
                    }

                    break;
                // Event 4 setpoints: once neither SetpointAEvent4 nor SetpointBEvent4 is hot,
                // VarCodeEvent4 is enabled again.
                case "ProcessComparatorXSetpointAEvent4":
                case "ProcessComparatorXSetpointBEvent4":
                    if (_DeviceWidget.GetItem("ProcessComparatorXSetpointAEvent4").IsHot || _DeviceWidget.GetItem("ProcessComparatorXSetpointBEvent4").IsHot)
                    {
                        _DeviceWidget.DisableItem("ProcessComparatorXVarCodeEvent4");                       
                    }
                    else
                    {
                        _DeviceWidget.EnableItem("ProcessComparatorXVarCodeEvent4");
                    }
                    break;
                // Event 5 setpoints follow the same rule as event 1.
                case "ProcessComparatorXSetpointAEvent5":
                case "ProcessComparatorXSetpointBEvent5":
                    if (_DeviceWidget.GetItem("ProcessComparatorXSetpointAEvent5").IsHot || _DeviceWidget.GetItem("ProcessComparatorXSetpointBEvent5").IsHot)
                    {
                        _DeviceWidget.DisableItem("ProcessComparatorXVarCodeEvent5");                       
                    }
                    else
                    {
                        _DeviceWidget.EnableItem("ProcessComparatorXVarCodeEvent5");
                    }
                    break;
                // A VarCode change for event 1 locks or unlocks the setpoints that the Action
                // value allows. With Action below 2, only SetpointA is toggled, since SetpointB
                // stays under the Action rule. With Action 2 or more, both setpoints are toggled.
                // A hot VarCode disables them; a VarCode that is not hot enables them.
                case "ProcessComparatorXVarCodeEvent1":
                    // Example: Action 3 with VarCodeEvent1 hot disables both SetpointAEvent1 and
                    // SetpointBEvent1, while Action 0 with VarCodeEvent1 not hot enables
                    // SetpointAEvent1 only.
                    if (_DeviceWidget.GetValue<int>("ProcessComparatorXActionEvent1") < 2)
                    {
                        if (!_DeviceWidget.GetItem("ProcessComparatorXVarCodeEvent1").IsHot)
                        {
                            _DeviceWidget.EnableItem("ProcessComparatorXSetpointAEvent1");
                        }
                        else
                        {
                            _DeviceWidget.DisableItem("ProcessComparatorXSetpointAEvent1");
                        }
                    }
                    else
                    {
                        if (!_DeviceWidget.GetItem("ProcessComparatorXVarCodeEvent1").IsHot)
                        {
                            _DeviceWidget.EnableItems(new string[] { "ProcessComparatorXSetpointAEvent1", "ProcessComparatorXSetpointBEvent1" });
                        }
                        else
                        {
                            _DeviceWidget.DisableItems(new string[] { "ProcessComparatorXSetpointAEvent1", "ProcessComparatorXSetpointBEvent1" });
                        }
                    }
                    break;
                // Event 2 VarCode follows the same rule as event 1.
                case "ProcessComparatorXVarCodeEvent2":
                    if (_DeviceWidget.GetValue<int>("ProcessComparatorXActionEvent2") < 2)
                    {
                        if (!_DeviceWidget.GetItem("ProcessComparatorXVarCodeEvent2").IsHot)
                        {
                            _DeviceWidget.EnableItem("ProcessComparatorXSetpointAEvent2");
                        }
                        else
                        {
                            _DeviceWidget.DisableItem("ProcessComparatorXSetpointAEvent2");
                        }
                    }
                    else
                    {
                        if (!_DeviceWidget.GetItem("ProcessComparatorXVarCodeEvent2").IsHot)
                        {
                            _DeviceWidget.EnableItems(new string[] { "ProcessComparatorXSetpointAEvent2", "ProcessComparatorXSetpointBEvent2" });
                        }
                        else
                        {
                            _DeviceWidget.DisableItems(new string[] { "ProcessComparatorXSetpointAEvent2", "ProcessComparatorXSetpointBEvent2" });
                        }
                    }
                    break;
                // Event 3 VarCode follows the same rule. For example, Action 1 with VarCodeEvent3
                // hot disables SetpointAEvent3 only, and SetpointBEvent3 keeps whatever the Action
                // rule set.
                case "ProcessComparatorXVarCodeEvent3":
                    if (_DeviceWidget.GetValue<int>("ProcessComparatorXActionEvent3") < 2)
                    {
                        if (!_DeviceWidget.GetItem("ProcessComparatorXVarCodeEvent3").IsHot)
                        {
                            _DeviceWidget.EnableItem("ProcessComparatorXSetpointAEvent3");
                        }
                        else
                        {
                            _DeviceWidget.DisableItem("ProcessComparatorXSetpointAEvent3");
                        }
                    }
                    else
                    {
                        if (!_DeviceWidget.GetItem("ProcessComparatorXVarCodeEvent3").IsHot)
                        {
                            _DeviceWidget.EnableItems(new string[] { "ProcessComparatorXSetpointAEvent3", "ProcessComparatorXSetpointBEvent3" });
                        }
                        else
                        {
                            _DeviceWidget.DisableItems(new string[] { "ProcessComparatorXSetpointAEvent3", "ProcessComparatorXSetpointBEvent3" });
                        }
                    }

                    break;
                // Event 4 VarCode follows the same rule as event 1.
                case "ProcessComparatorXVarCodeEvent4":
                    if (_DeviceWidget.GetValue<int>("ProcessComparatorXActionEvent4") < 2)
                    {
                        if (!_DeviceWidget.GetItem("ProcessComparatorXVarCodeEvent4").IsHot)
                        {
                            _DeviceWidget.EnableItem("ProcessComparatorXSetpointAEvent4");
                        }
                        else
                        {
                            _DeviceWidget.DisableItem("ProcessComparatorXSetpointAEvent4");
                        }
                    }
                    else
                    {
                        if (!_DeviceWidget.GetItem("ProcessComparatorXVarCodeEvent4").IsHot)
                        {
                            _DeviceWidget.EnableItems(new string[] { "ProcessComparatorXSetpointAEvent4", "ProcessComparatorXSetpointBEvent4" });
                        }
                        else
                        {
                            _DeviceWidget.DisableItems(new string[] { "ProcessComparatorXSetpointAEvent4", "ProcessComparatorXSetpointBEvent4" });
                        }
                    }
                    break;
                // Event 5 VarCode follows the same rule as event 1.
                case "ProcessComparatorXVarCodeEvent5":
                    

                    if (_DeviceWidget.GetValue<int>("ProcessComparatorXActionEvent5") < 2)
                    {
                        if (!_DeviceWidget.GetItem("ProcessComparatorXVarCodeEvent5").IsHot)
                        {
                            _DeviceWidget.EnableItem("ProcessComparatorXSetpointAEvent5");
                        }
                        else
                        {
                            _DeviceWidget.DisableItem("ProcessComparatorXSetpointAEvent5");
                        }
                    }
                    else
                    {
                        if (!_DeviceWidget.GetItem("ProcessComparatorXVarCodeEvent5").IsHot)
                        {
                            _DeviceWidget.EnableItems(new string[] { "ProcessComparatorXSetpointAEvent5", "ProcessComparatorXSetpointBEvent5" });
                        }
                        else
                        {
                            _DeviceWidget.DisableItems(new string[] { "ProcessComparatorXSetpointAEvent5", "ProcessComparatorXSetpointBEvent5" });
                        }
                    }
                    break;

            }
            }
            catch (Exception ex)
            {
                // The exception is logged with a fixed message, and no control state is rolled
                // back.
                log.Error("Exception Captured", ex);
            }
        }
    }
}
