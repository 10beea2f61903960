/*
 * Keeps a discrete-output widget's group and item visibility in step with the device's channel
 * assignments. AfterSubscribe hooks the ChannelAssignment subscription, and its events cache the
 * channel B and C type assignments in ChannelB and ChannelC. EnableDisableDOGroups reads those
 * cached strings and falls back to a direct device read when they are blank.
 * EnableDisableFlowSwitch is rerun before and after reads and after user edits, so the
 * FlowAlertSwitch group tracks the three DiscreteOutputNAssignment items. Before a write, the
 * flow-switch hysteresis entered by the user is divided by 100.
 */
using System;
using NLog;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    public class DiscreteIOMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        /// <summary>
        /// Receives the errors caught in EnableDisableFlowSwitch and SetFlowRateSwitchPointUnit;
        /// both methods log and swallow exceptions rather than pass them to the caller.
        /// </summary>
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// AfterReadItems enables the DiscreteOutput1 group when the OutputChannelBTypeAssignment
        /// value, converted with Convert.ToInt32, equals this number; EnableDisableDOGroups instead
        /// compares the same assignment as the string "4".
        /// </summary>
        private static readonly int DISCRETEOUTPUT = 4;
        /// <summary>
        /// These hold the last non-null channel B and C type assignments seen on the
        /// ChannelAssignment subscription, as strings. They stay empty until such an event arrives,
        /// and then EnableDisableDOGroups reads the device directly. The subscription handler
        /// writes them and EnableDisableDOGroups reads them.
        /// </summary>
        string ChannelB = string.Empty;
        string ChannelC = string.Empty;
        /// <summary>
        ///     Discrete IO constructor.
        /// </summary>
        /// <param name="widgetDefinition"></param>
        public DiscreteIOMediator(string name, IDeviceWidget dataConfiguration,
                                  WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }
        /// <summary>
        /// Executed after subscribe
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            // The handler is attached before base.AfterSubscribe and the group checks below, so
            // later assignment events update ChannelB and ChannelC; a null subscription just
            // leaves both fields empty.
            var subscription = Device.GetOrCreateSubscription("ChannelAssignment");
            if (subscription != null)
            {
                subscription.DeviceSubscriptionEvent += subscription_DeviceSubscriptionEvent;
            }
            base.AfterSubscribe(sender,eventArgs);

            // Only device type 0x41 swaps between the DiscreteOutput2/3 groups and their
            // flash-message groups: with feature NOC the groups are hidden and the messages shown,
            // otherwise the reverse; other device types leave all four as defined.
            if (Device.Identity.DeviceTypeCode == 0x41)
            {
                if (Device.IsFeatureEnabled("NOC"))
                {
                    _DeviceWidget.ShowOrHideGroups(false, "DiscreteOutput2", "DiscreteOutput3");
                    _DeviceWidget.ShowOrHideGroups(true, "DiscreteOutput2FlashMessage", "DiscreteOutput3FlashMessage");
                }
                else
                {
                    _DeviceWidget.ShowOrHideGroups(true, "DiscreteOutput2", "DiscreteOutput3");
                    _DeviceWidget.ShowOrHideGroups(false, "DiscreteOutput2FlashMessage", "DiscreteOutput3FlashMessage");
                }
            }
            // The order matters because IsDoGroupAvailable, used by the flow switch check, reads
            // the group visibility that EnableDisableDOGroups has just set.
            EnableDisableDOGroups();
            EnableDisableFlowSwitch();
        }

    /// <summary>
    /// Subscription event
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="eventArgs"></param>
        void subscription_DeviceSubscriptionEvent(object sender, SubscriptionEvent eventArgs)
        {
            // Each channel is updated only when this event carries it with a non-null value, so an
            // event that has only channel B keeps the cached channel C value.
            if (eventArgs != null && eventArgs.ItemValueResultCollection != null)
            {
                if (eventArgs.ItemValueResultCollection.Contains("OutputChannelBTypeAssignment"))
                {
                    if (eventArgs.ItemValueResultCollection["OutputChannelBTypeAssignment"].Value != null)
                    {
                        ChannelB = eventArgs.ItemValueResultCollection["OutputChannelBTypeAssignment"].Value.ToString();
                    }
                }
                if (eventArgs.ItemValueResultCollection.Contains("OutputChannelCTypeAssignment"))
                {
                    if (eventArgs.ItemValueResultCollection["OutputChannelCTypeAssignment"].Value != null)
                    {
                        ChannelC = eventArgs.ItemValueResultCollection["OutputChannelCTypeAssignment"].Value.ToString();
                    }
                }
            }
        }
        /// <summary>
        /// Pre process before read items
        /// </summary>
        /// <param name="itemsToReadCollection"></param>
        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);
            // The flow alert group is re-evaluated after the base has prepared the read list,
            // using the item values held before the read.
            EnableDisableFlowSwitch();
        }

        /// <summary>
        /// Shows the flow alert switch group when a discrete output is assigned to the flow switch.
        /// </summary>
        private void EnableDisableFlowSwitch()
        {
            try
            {
                // An assignment stays empty when its item is missing from the widget or has no
                // value, and empty never matches FlowSwitchOption below.
                var firstChannelAssignment = string.Empty;
                var secondChannelAssignment = string.Empty;
                var thirdChannelAssignment = string.Empty;

                const string firstChannelItemName = "DiscreteOutput1Assignment";
                const string secondChannelItemName = "DiscreteOutput2Assignment";
                const string thirdChannelItemName = "DiscreteOutput3Assignment";

                if (_DeviceWidget.IsItemExists(firstChannelItemName))
                {
                    var firstChannel = _DeviceWidget.GetItem(firstChannelItemName);
                    if (firstChannel != null && firstChannel.Value != null)
                    {
                        firstChannelAssignment = firstChannel.Value.ToString();
                    }
                }
                if (_DeviceWidget.IsItemExists(secondChannelItemName))
                {
                    var secondChannel = _DeviceWidget.GetItem(secondChannelItemName);
                    if (secondChannel != null && secondChannel.Value != null)
                    {
                        secondChannelAssignment = secondChannel.Value.ToString();
                    }
                }
                if (_DeviceWidget.IsItemExists(thirdChannelItemName))
                {
                    var thirdChannel = _DeviceWidget.GetItem(thirdChannelItemName);
                    if (thirdChannel != null && thirdChannel.Value != null)
                    {
                        thirdChannelAssignment = thirdChannel.Value.ToString();
                    }
                }

                // The switch group needs a channel assigned FlowSwitchOption and at least one
                // visible DO group. For example, DiscreteOutput2Assignment = "101" with
                // DiscreteOutput2 visible shows FlowAlertSwitch and binds its setpoint unit, while
                // the same assignment with all three groups hidden or missing hides it.
                const string FlowSwitchOption = "101";
                if (firstChannelAssignment == FlowSwitchOption || secondChannelAssignment == FlowSwitchOption || thirdChannelAssignment == FlowSwitchOption)
                {
                    if (IsDoGroupAvailable())
                    {
                        _DeviceWidget.ShowGroup("FlowAlertSwitch");
                        SetFlowRateSwitchPointUnit();
                    }
                    else
                    {
                        _DeviceWidget.HideGroup("FlowAlertSwitch");
                    }
                }
                else
                {
                    _DeviceWidget.HideGroup("FlowAlertSwitch");
                }
            }
            catch (Exception ex)
            {
                // Any failure while reading items or toggling groups ends the method, and the
                // visibility stays as far as it got.
                log.Error("Exception Captured", ex);
            }
        }

        /// <summary>
        /// Check if there is any DO Group is visible.
        /// </summary>
        /// <returns></returns>
        private bool IsDoGroupAvailable()
        {
            // Returns true on the first DiscreteOutputN group that is a visible
            // ProLinkGroupControl. Missing controls and other control types are skipped, and if
            // none is visible the result is false.
            string[] doGroups = { "DiscreteOutput1", "DiscreteOutput2", "DiscreteOutput3" };
            foreach (string doGroup in doGroups)
            {
                var exist = _DeviceWidget.GetControl(doGroup) as ProLinkGroupControl;
                if (exist != null && exist.Visible)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Method to Enable and Disable groups .
        /// </summary>
        public void EnableDisableDOGroups()
        {
            // Applies only to device type 0x25 with software revision 43 or 44 and the Batcher
            // feature; on any other device this method changes nothing.
            if (Device.Identity.DeviceTypeCode == 0x25 && Device.Identity.SoftwareRevision >= 43 && Device.Identity.SoftwareRevision <= 44 && Device.IsFeatureEnabled("Batcher"))
            {
                string ChannelBDevice = string.Empty;
                string ChannelCDevice = string.Empty;

                // A cached subscription value is used first. A blank cache (no event yet, or a
                // whitespace value) makes that channel alone be read from the device.
                if (!string.IsNullOrWhiteSpace(ChannelB))
                {
                    ChannelBDevice = ChannelB;
                }
                if (!string.IsNullOrWhiteSpace(ChannelC))
                {
                    ChannelCDevice = ChannelC;
                }
                if(string.IsNullOrWhiteSpace(ChannelBDevice))
                {
                     ChannelBDevice = Device.ReadValue<string>("OutputChannelBTypeAssignment");
                }
				if(string.IsNullOrWhiteSpace(ChannelCDevice))
                {
                    ChannelCDevice = Device.ReadValue<string>("OutputChannelCTypeAssignment");
                }
                // An assignment of "4" shows the matching group, and anything else, including an
                // empty or null read, hides it. Channel B drives DiscreteOutput1 and channel C
                // drives DiscreteOutput2.
                if (ChannelBDevice == "4")
                {
                    _DeviceWidget.ShowGroup("DiscreteOutput1");
                }
                else
                {
                    _DeviceWidget.HideGroup("DiscreteOutput1");
                }
                if (ChannelCDevice == "4")
                {
                    _DeviceWidget.ShowGroup("DiscreteOutput2");
                }
                else
                {
                    _DeviceWidget.HideGroup("DiscreteOutput2");
                }
            }            
        }
        /// <summary>
        ///     Post process after read items.
        /// </summary>
        /// <param name="eventArgs"></param>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            // EnableDisableFlowSwitch runs before EnableDisableDOGroups here, so
            // IsDoGroupAvailable sees the group visibility left by the previous pass, not by this
            // read.
            EnableDisableFlowSwitch();
            EnableDisableDOGroups();
            _DeviceWidget.HideGroup("RelationalDataItem");
            var DiscreteOutput = _DeviceWidget.GetItem("OutputChannelBTypeAssignment");
            if (DiscreteOutput != null)
            {
                // The group is only ever enabled here, never disabled. A value of 4 or device type
                // 0x16 enables DiscreteOutput1, and any other value leaves it as it was. A null
                // value converts to 0, and a non-numeric string makes Convert.ToInt32 throw.
                if (Convert.ToInt32(DiscreteOutput.Value) == DISCRETEOUTPUT || Device.Identity.DeviceTypeCode == 0x16)
                {
                    _DeviceWidget.EnableGroup("DiscreteOutput1");
                }
            }
            // Device types 0x39, 0x3B and 0x4B enable DiscreteOutput1 whatever the channel B
            // assignment is.
            if (Device.Identity.DeviceTypeCode == 0x39 || Device.Identity.DeviceTypeCode == 0x3B || Device.Identity.DeviceTypeCode == 0x4B)
            {
                _DeviceWidget.EnableGroup("DiscreteOutput1");
            }
            EnablePowerType();
        }

        /// <summary>
        ///     Sets the Text unit from the Standard  Special Mass Flow Unit Code.
        /// </summary>
        private void SetFlowRateSwitchPointUnit()
        {
            try
            {
                // The unit is bound only when the device defines FlowRateSwitchSetpoint but not
                // FlowRateSwitchProcessVariable, and only if the setpoint control is a
                // TextControl. The setpoint then takes its unit from the
                // StdOrSpclMassFlowRateUnitCode item.
                var definitionSpecialMassFlow = Device.GetDataItemDefinition("FlowRateSwitchSetpoint");
                var definition = Device.GetDataItemDefinition("FlowRateSwitchProcessVariable");

                if (definition == null && definitionSpecialMassFlow != null)
                {
                    var control = _DeviceWidget.GetControl("FlowRateSwitchSetpoint");
                    if (control is TextControl)
                    {
                        var textControl = control as TextControl;
                        var massFlowUnitDefinition = Device.GetDataItemDefinition("StdOrSpclMassFlowRateUnitCode");
                        if (massFlowUnitDefinition != null && textControl != null)
                        {
                            textControl.SetUnitDataItem(massFlowUnitDefinition.Name.ToString());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }
        }
        /// <summary>
        /// enable power type
        /// </summary>
        private void EnablePowerType()
        {
            // ChannelCPower is shown when ChannelEPower exists, either has no value or the device
            // type is 0x16, and the device is also 0x16 or a 0x25 with both the Batcher and
            // IsModbus features. For example, a 0x25 device with both features and a null
            // ChannelEPower shows it; the same device with a ChannelEPower value leaves it
            // unchanged. Nothing here hides it.
            var channelEPower = _DeviceWidget.GetItem("ChannelEPower");
            if (channelEPower != null)
            {
                if (channelEPower.Value == null || Device.Identity.DeviceTypeCode == 0x16)
                {
                    if (Device.Identity.DeviceTypeCode == 0x16 || (Device.Identity.DeviceTypeCode == 0x25 && Device.IsFeatureEnabled("Batcher") && Device.IsFeatureEnabled("IsModbus")))
                        _DeviceWidget.ShowItem("ChannelCPower");
                }
            }
        }
        /// <summary>
        ///     Occurs after a write UI property has changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            // A user edit may change a DiscreteOutputNAssignment item, so the flow alert group is
            // re-evaluated after the base has handled the edit.
            EnableDisableFlowSwitch();
        }
        /// <summary>
        ///     Occurs before writing items to the transmitter.
        /// </summary>
        /// <param name="source"> </param>
        /// <param name="eventArgs"></param>
        public override void BeforeWriteItems(object source, WriteItemsEventArgs eventArgs)
        {
            base.BeforeWriteItems(source, eventArgs);
            // The entered hysteresis is scaled by 1/100 before writing; for example, 5 becomes
            // 0.05. Device type 0x3D uses the SNS_FlowSwitchHysterisis item and every other type
            // uses FlowRateSwitchHysteresis. A value that does not parse as a float is written
            // unchanged.
            if (Device.Identity.DeviceTypeCode != 0x3D)
            {
                if (eventArgs.ItemValueCollection.Contains("FlowRateSwitchHysteresis"))
                {
                    if (eventArgs.ItemValueCollection["FlowRateSwitchHysteresis"].Value != null)
                    {
                        float dValue = 0;
                        if (float.TryParse(eventArgs.ItemValueCollection["FlowRateSwitchHysteresis"].Value.ToString(), out dValue))
                        {
                            eventArgs.ItemValueCollection["FlowRateSwitchHysteresis"].Value = dValue / 100;
                            return;
                        }
                    }
                }
            }
            else
            {
                if (eventArgs.ItemValueCollection.Contains("SNS_FlowSwitchHysterisis"))
                {
                    if (eventArgs.ItemValueCollection["SNS_FlowSwitchHysterisis"].Value != null)
                    {
                        float dValue = 0;
                        if (float.TryParse(eventArgs.ItemValueCollection["SNS_FlowSwitchHysterisis"].Value.ToString(), out dValue))
                        {
                            eventArgs.ItemValueCollection["SNS_FlowSwitchHysterisis"].Value = dValue / 100;
                        }
                    }
                }
            }
        }

       
    }
}
