/*
 * Drives the external temperature input widget, where TemparatureSource 0 shows the
 * ExternalTemperatureInput item, 1 shows a polling slot and its group, and 2 turns
 * EnableUseExternalTempForCalcs off. OnLoadSetValue, called from InitializeSubscription, derives
 * the source and slot from the device values of PolledVariableCode1 and PolledVariableCode2 and
 * from the enable flag. AfterReadItems recomputes visibility from the widget values and then
 * clears pending edits. UserValueChanged reacts when the user picks a source or a slot. All paths
 * share the source, slot, enable flag and the two polled codes, and hot items mark the values
 * waiting to be written.
 */
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using System;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Class ExternalInputWidgetMediators.
    /// </summary>
    public class ExternalInputWidgetMediators : WidgetMediatorBase
    {
        /// <summary>
        /// These strings are matched against item and group names in the widget and device
        /// definitions, so they must stay exactly as those definitions spell them.
        /// </summary>
        private const string EnableExternalTemperature = "EnableUseExternalTempForCalcs";
        private const string ExternalPolling1Group = "ExternalPolling1";
        private const string ExternalPolling2Group = "ExternalPolling2";
        private const string ExternalPolling3Group = "ExternalPolling3";
        private const string TemparatureSource = "TemparatureSource";
        private const string PollingSlot = "PollingSlot";
        private const string ExternalTemperatureInput = "ExternalTemperatureInput";
        /// <summary>
        /// The polled variable code treated as the temperature variable; a slot holding it puts
        /// TemparatureSource at 1.
        /// </summary>
        private const int temparatureVariableCode = 55;
        /// <summary>
        /// Initializes a new instance of the <see cref="ExternalInputWidgetMediators" /> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="dataConfiguration">The data configuration.</param>
        /// <param name="widgetDefinition">The widget definition.</param>
        public ExternalInputWidgetMediators(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        { }
        /// <summary>
        /// Initializes the subscription.
        /// </summary>
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
           
            // Sets the initial source and slot from device values, after the base setup and before
            // any user edit.
            OnLoadSetValue();
        }
        /// <summary>
        /// The reference after read
        /// </summary>
        /// <param name="source">The source of the event.</param>
        /// <param name="eventArgs">The <see cref="ResultValueItemsEventArgs" /> instance containing the event data.</param>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);

            // Visibility is recomputed from the freshly read values; clearing all hot items
            // afterwards discards any pending writes, so a read leaves nothing marked to be
            // written.
            EnableDisableGroup();

            _DeviceWidget.ClearAllHotItems();
        }
        /// <summary>
        /// Raised when [user value changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The <see cref="DataItemEventArgs" /> instance containing the event data.</param>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);

            // Only changes to TemparatureSource and PollingSlot are handled; values are compared
            // as strings, so an integer 1 and the string "1" take the same branch.
            switch (eventArgs.Item.Name)
            {
                case TemparatureSource:
                    // Source values other than 0, 1 and 2 change nothing.
                    switch (eventArgs.Item.Value.ToString())
                    {
                        case "0":
                            // The enable flag is set and marked hot only when the source change is
                            // pending; when the source item is not hot, any pending write of the
                            // flag is dropped instead.
                            if (eventArgs.Item.IsHot)
                            {
                                _DeviceWidget.SetValue(EnableExternalTemperature, true);
                                _DeviceWidget.SetHotItem(EnableExternalTemperature);
                            }
                            else
                            {
                                _DeviceWidget.ClearHotItem(EnableExternalTemperature);
                            }
                            
                            _DeviceWidget.ShowItem(ExternalTemperatureInput);
                            // Hides both polling groups and the slot selector and, when the change
                            // is pending, frees both polled codes.
                            HideGroupandSetPVCode(eventArgs);
                            break;
                        case "1":

                            if (eventArgs.Item.IsHot)
                            {
                                _DeviceWidget.SetValue(EnableExternalTemperature, true);
                                _DeviceWidget.SetHotItem(EnableExternalTemperature);
                            }
                            else
                            {
                                _DeviceWidget.ClearHotItem(EnableExternalTemperature);
                            }

                            // Choosing a polled source hides the direct input and shows the slot
                            // selector; a slot is chosen automatically only when none is set yet.
                            _DeviceWidget.HideItem(ExternalTemperatureInput);
                            _DeviceWidget.ShowItem(PollingSlot);
                            int slot = 3;
                            bool isTemperatureFoundInotherslot = false;
                            // With no slot chosen, SlotAvailable picks one from the device values.
                            // For example, device codes 251 and 55 give slot 1.
                            if (_DeviceWidget.GetItem(PollingSlot).Value == null)
                            {
                                var slotResult = SlotAvailable(out slot, out isTemperatureFoundInotherslot);
                                if (slotResult)
                                {
                                    _DeviceWidget.SetValue(PollingSlot, slot);
                                    _DeviceWidget.SetHotItem(PollingSlot);
                                }
                                else
                                {
                                    // When SlotAvailable finds no free slot, slot 0 is still set
                                    // and marked hot, so the selector is never left empty.
                                    _DeviceWidget.SetValue(PollingSlot, 0);
                                    _DeviceWidget.SetHotItem(PollingSlot);
                                }
                            }


                            // The group shown follows the slot: 1 shows ExternalPolling2, and any
                            // other non-null value shows ExternalPolling1.
                            if (_DeviceWidget.GetItem(PollingSlot).Value != null && _DeviceWidget.GetItem(PollingSlot).Value.ToString() == "1")
                            {
                                _DeviceWidget.HideGroup(ExternalPolling1Group);
                                _DeviceWidget.ShowGroup(ExternalPolling2Group);
                            }

                           else if (_DeviceWidget.GetItem(PollingSlot).Value != null)
                            {
                                _DeviceWidget.ShowGroup(ExternalPolling1Group);
                                _DeviceWidget.HideGroup(ExternalPolling2Group);
                            }
                            break;
                        case "2":
                            // Source 2 sets the enable flag to false. Like source 0, it then frees
                            // the polled codes through HideGroupandSetPVCode.
                            if (eventArgs.Item.IsHot)
                            {
                                _DeviceWidget.SetValue(EnableExternalTemperature, false);
                                _DeviceWidget.SetHotItem(EnableExternalTemperature);
                            }
                            else
                            {
                                _DeviceWidget.ClearHotItem(EnableExternalTemperature);
                            }

                              // The direct input is hidden for source 2 as well, since neither
                              // input applies.
                              _DeviceWidget.HideItem(ExternalTemperatureInput);
                            HideGroupandSetPVCode(eventArgs);
                            break;
                        default:
                            break;
                    }
                    break;
                case PollingSlot:
                    // Changing the slot only swaps which polling group is visible; the polled
                    // variable codes are not touched here.
                    switch (eventArgs.Item.Value.ToString())
                    {
                        case "0":
                            _DeviceWidget.ShowGroup(ExternalPolling1Group);
                            _DeviceWidget.HideGroup(ExternalPolling2Group);
                            break;
                        case "1":
                            _DeviceWidget.HideGroup(ExternalPolling1Group);
                            _DeviceWidget.ShowGroup(ExternalPolling2Group);
                            break;
                        default:
                            break;
                    }
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Enable\Disable Groups Methods
        /// </summary>
        private void EnableDisableGroup()
        {

            // Nothing happens if the device has no definition for the enable flag, so visibility
            // stays as it was.
            DataItemDefinition enableusetemp = Device.GetDataItemDefinition(EnableExternalTemperature);
            if (enableusetemp != null)
            {
                bool enableTemp = Convert.ToBoolean(_DeviceWidget.GetItem(EnableExternalTemperature).Value);
                // With the flag off, both polling groups are hidden and the source handling below
                // is skipped; the direct input and slot selector keep their current visibility.
                if (!enableTemp)
                {

                    _DeviceWidget.HideGroup(ExternalPolling1Group);
                    _DeviceWidget.HideGroup(ExternalPolling2Group);
                    return;
                }

                var temparatureSource = _DeviceWidget.GetItem(TemparatureSource);
                var polledvariablecode1 = _DeviceWidget.GetItem("PolledVariableCode1");
                var polledvariablecode2 = _DeviceWidget.GetItem("PolledVariableCode2");
                int polledvariablecode1Value = Convert.ToInt32(polledvariablecode1.Value);
                int polledvariablecode2Value = Convert.ToInt32(polledvariablecode2.Value);
                // The source is re-derived from the widget's polled codes: both at 251 give source
                // 0, and either equal to temparatureVariableCode gives source 1; otherwise the
                // current source stays. For example, codes 251 and 55 fail the first test and
                // match the second, giving source 1. The value is assigned straight to the item,
                // not through SetValue.
                if (polledvariablecode1Value == 251 && polledvariablecode2Value == 251)
                    temparatureSource.Value = 0;
                else if (polledvariablecode1Value == temparatureVariableCode || polledvariablecode2Value == temparatureVariableCode)
                    temparatureSource.Value = 1;



                // Each source value sets the full visibility of the input, groups and slot
                // selector.
                switch (temparatureSource.Value.ToString())
                {
                    case "0":
                        _DeviceWidget.ShowItem(ExternalTemperatureInput);
                        _DeviceWidget.HideGroup(ExternalPolling1Group);
                        _DeviceWidget.HideGroup(ExternalPolling2Group);
                        _DeviceWidget.HideItem(PollingSlot);
                        break;
                    case "1":
                        // A polling tag is shown only for a slot whose code is nonzero.
                        if (polledvariablecode1Value == 0)
                        {
                            _DeviceWidget.HideItem("PollingTag1_Str8");
                        }
                        else
                        {
                            _DeviceWidget.ShowItem("PollingTag1_Str8");
                        }
                        if (polledvariablecode2Value == 0)
                        {
                            _DeviceWidget.HideItem("PollingTag2_Str8");
                        }
                        else
                        {
                            _DeviceWidget.ShowItem("PollingTag2_Str8");
                        }
                        var pollingslot = _DeviceWidget.GetItem(PollingSlot);
                        // Slot 1 shows ExternalPolling2 and slot 0 shows ExternalPolling1, each
                        // with the slot selector; a null or other slot value leaves the groups and
                        // input as they were.
                        if (pollingslot != null && pollingslot.Value != null && pollingslot.Value.ToString() == "1")
                        {
                            _DeviceWidget.HideItem(ExternalTemperatureInput);
                            _DeviceWidget.HideGroup(ExternalPolling1Group);
                            _DeviceWidget.ShowGroup(ExternalPolling2Group);
                            _DeviceWidget.ShowItem(PollingSlot);
                        }
                        if (pollingslot != null && pollingslot.Value != null && pollingslot.Value.ToString() == "0")
                        {
                            _DeviceWidget.HideItem(ExternalTemperatureInput);
                            _DeviceWidget.ShowGroup(ExternalPolling1Group);
                            _DeviceWidget.HideGroup(ExternalPolling2Group);
                            _DeviceWidget.ShowItem(PollingSlot);
                        }

                        break;
                    // Any other source value, such as 2, hides the direct input, both groups and
                    // the slot selector.
                    default:
                        _DeviceWidget.HideItem(ExternalTemperatureInput);
                        _DeviceWidget.HideGroup(ExternalPolling1Group);
                        _DeviceWidget.HideGroup(ExternalPolling2Group);
                        _DeviceWidget.HideItem(PollingSlot);
                        break;
                }

            }
        }
        /// <summary>
        /// Hide Group and Set Polledvariablecode to 251.
        /// </summary>
        /// <param name="eventArgs"></param>
        private void HideGroupandSetPVCode(DataItemEventArgs eventArgs)
        {
            // Everything tied to polling is hidden whether or not the change is pending.
            _DeviceWidget.HideGroup(ExternalPolling1Group);
            _DeviceWidget.HideGroup(ExternalPolling2Group);
            _DeviceWidget.HideItem(PollingSlot);
            // For a pending change, both codes are set to 251 and marked hot, and the slot is
            // cleared to null, so choosing source 1 later picks a slot again. Otherwise the slot
            // goes back to its device value and the pending code writes are dropped.
            if (eventArgs.Item.IsHot)
            {
                _DeviceWidget.SetValue("PolledVariableCode1", 251);
                _DeviceWidget.SetValue("PolledVariableCode2", 251);
                _DeviceWidget.SetHotItem("PolledVariableCode1");
                _DeviceWidget.SetHotItem("PolledVariableCode2");
                _DeviceWidget.GetItem(PollingSlot).Value = null;
            }
            else
            {
                // A null device value leaves the slot's current widget value in place.
                if (_DeviceWidget.GetItem(PollingSlot).DeviceValue != null)
                {
                    _DeviceWidget.GetItem(PollingSlot).Value = _DeviceWidget.GetItem(PollingSlot).DeviceValue;
                }
                _DeviceWidget.ClearHotItem("PolledVariableCode1");
                _DeviceWidget.ClearHotItem("PolledVariableCode2");

            }
        }
        /// <summary>
        /// Determine whether slot available or not
        /// </summary>
        /// <param name="Slot"></param>
        /// <returns></returns>
        private bool SlotAvailable(out int Slot,out bool isTemperatureFoundInotherslot)
        {
            // Works only on device values, not pending edits, and returns false if either code
            // item is missing. Convert.ToInt32 turns a null value into 0, which counts as neither
            // free nor temperature. A slot holding 251 is free, but the other slot is chosen
            // instead when it already holds temparatureVariableCode, and
            // isTemperatureFoundInotherslot is then set. For example, codes 55 and 251 return slot
            // 0 with the flag set, while codes 10 and 20 return false and leave Slot at 3.
            Slot = 3;
            isTemperatureFoundInotherslot = false;
            var pollvariablecode1 = _DeviceWidget.GetItem("PolledVariableCode1");
            var pollvariablecode2 = _DeviceWidget.GetItem("PolledVariableCode2");
            if (pollvariablecode1 != null && pollvariablecode2 != null)
            {

                if (Convert.ToInt32(pollvariablecode1.DeviceValue) == 251)
                {
                    Slot = 0;
                    if (Convert.ToInt32(pollvariablecode2.DeviceValue) == temparatureVariableCode)
                    {
                        Slot = 1;
                        isTemperatureFoundInotherslot = true;
                    }
                    return true;
                }
                else if (Convert.ToInt32(pollvariablecode2.DeviceValue) == 251)
                {
                    Slot = 1;
                    if (Convert.ToInt32(pollvariablecode1.DeviceValue) == temparatureVariableCode)
                    {
                        Slot = 0;
                        isTemperatureFoundInotherslot = true;
                    }
                    return true;
                }
                else if (Convert.ToInt32(pollvariablecode2.DeviceValue) == temparatureVariableCode)
                {
                    Slot = 1;
                    isTemperatureFoundInotherslot = true;
                    return true;
                }
                else
                    return false;

            }
            else
                return false;
        }
        /// <summary>
        /// Initial Setting values load UI
        /// 1). If Variable code set for not 55 in any slot.
        ///    Groups are hidden and set value for TemparatureSource for false,
        ///    If EnableUseExternalTempForCalcs enable then TemparatureSource set for Use External Temperature
        ///    Else It is for None
        /// 2) Polled variable code found for 55 in any slot.
        ///    Then TemparatureSource set for External Temperature 
        ///    If variablecode not found in slot 1 means, PollingSlot set for Polling Slot 2
        ///    Else PollingSlot set for Polling Slot 1
        /// </summary>
        private void OnLoadSetValue()
        {
            // Reads the device values directly rather than widget items, so the initial state
            // reflects the device. When neither code is temparatureVariableCode, the enable flag
            // chooses between source 0 with the input shown and source 2 with it hidden, and all
            // polling controls are hidden.
            var  pollvariablecode1 = Device.ReadValue<int>("PolledVariableCode1");
            var pollvariablecode2 = Device.ReadValue<int>("PolledVariableCode2");
            if (pollvariablecode1 != temparatureVariableCode && pollvariablecode2 != temparatureVariableCode)
            {
                var enableusetemp = Device.ReadValue<bool>(EnableExternalTemperature);
                if (enableusetemp)
                {
                    _DeviceWidget.SetValue(TemparatureSource, 0);
                    _DeviceWidget.ShowItem(ExternalTemperatureInput);
                }
                else
                {
                    _DeviceWidget.SetValue(TemparatureSource, 2);
                    _DeviceWidget.HideItem(ExternalTemperatureInput);
                }
                _DeviceWidget.HideGroup(ExternalPolling1Group);
                _DeviceWidget.HideGroup(ExternalPolling2Group);
                _DeviceWidget.HideItem(PollingSlot);
            }

            // This condition is the complement of the one above. It gives source 1, and slot 0
            // wins when both codes hold temparatureVariableCode; for example, codes 20 and 55 give
            // source 1 and slot 1. No group visibility is set here for source 1;
            // EnableDisableGroup in AfterReadItems does that.
            if (pollvariablecode1 == temparatureVariableCode || pollvariablecode2 == temparatureVariableCode)
            {
                _DeviceWidget.SetValue(TemparatureSource, 1);
            }
            if (pollvariablecode1 == temparatureVariableCode)
            {
                _DeviceWidget.SetValue(PollingSlot, 0);
            }
            else if (pollvariablecode2 == temparatureVariableCode)
            {
                _DeviceWidget.SetValue(PollingSlot, 1);
            }
        }
    }
}
