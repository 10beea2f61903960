/*
 * Shows or hides the external water-cut controls from the water-cut enable flag, the chosen
 * water-cut source and the chosen polling slot. Reads and NOCSource device changes go through
 * EnableDisableGroup, which checks the flag first. If the flag is on, it runs the source handler
 * and then the slot-layout handler, in that order. User edits of NOCSource or WaterCutPollingSlot
 * call those two handlers directly. All state lives in the widget items, and the IsHot mark on
 * NOCSource is what tells a user edit apart from a value read from the device.
 */
using System;
using NLog;
using ProLink.Core;
using ProLink.Core.Common;
using ProLink.Core.Client;
using ProLink.Infrastructure;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Mediator that shows or hides the water-cut source, its polling slot and the two external
    /// polling layouts.
    /// </summary>
    public class NOCSourceMediator : WidgetMediatorBase
    {
        /// <summary>
        /// These two names are used both as group names (HideGroup in EnableDisableGroup) and as
        /// layout names (HideLayout and ShowLayout elsewhere).
        /// </summary>
        readonly string ExternalPolling1Group = "WaterCutExternalPolling1";
        readonly string ExternalPolling2Group = "WaterCutExternalPolling2";
        public NOCSourceMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        /// <summary>
        /// Calls neither base.AfterReadItems nor base.DeviceValueChanged below, unlike
        /// UserValueChanged.
        /// </summary>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            // Rebuilds the whole section from the widget values after each read.
            EnableDisableGroup();
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            // Only a device change to NOCSource re-runs the layout here; a device change to the
            // flag or to the slot alone leaves the page as it is until the next read.
            if ((eventArgs.Item != null && eventArgs.Item.Name == "NOCSource"))
            {
                EnableDisableGroup();
            }
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            // eventArgs.Item is used without a null check, unlike DeviceValueChanged.
            switch (eventArgs.Item.Name)
            {
                // A user edit bypasses the enable-flag check in EnableDisableGroup, and item names
                // other than these two do nothing.
                case "NOCSource":
                    EnableDisable_NOCSource();
                    break;
                case "WaterCutPollingSlot":
                    EnableDisable_NOCPollingSlotGroup();
                    break;
            }
        }

        /// <summary>
        /// A missing flag item or a null flag value returns without changing any visibility.
        /// </summary>
        private void EnableDisableGroup()
        {
            DataItem externalWaterCutEnabled = _DeviceWidget.GetItem("EnableExtWaterCutForOilOrWaterCalc");

            if ((externalWaterCutEnabled != null) && (externalWaterCutEnabled.Value != null))
            {
                // Convert.ToBoolean throws if the value is a string other than "True" or "False".
                if (Convert.ToBoolean(externalWaterCutEnabled.Value) == false)
                {
                    // With the flag off, everything is hidden together, whatever the source value
                    // is.
                    _DeviceWidget.HideItem("NOCSource");
                    _DeviceWidget.HideItem("ExternalWaterCutInput");
                    _DeviceWidget.HideItem("WaterCutPollingSlot");
                    _DeviceWidget.HideGroup(ExternalPolling1Group);
                    _DeviceWidget.HideGroup(ExternalPolling2Group);
                    _DeviceWidget.EnableOrDisableItems(false, new string[]{
                            "ExternalWaterCutAlarmLimit",
                            "ExternalWaterCutMinimun"
                        });
                }
                else
                {
                    _DeviceWidget.ShowItem("NOCSource");
                    _DeviceWidget.EnableOrDisableItems(true, new string[]{
                            "ExternalWaterCutAlarmLimit",
                            "ExternalWaterCutMinimun"
                        });

                    // Source is applied first because it can assign the polling slot that the
                    // group layout then reads.
                    EnableDisable_NOCSource();
                    EnableDisable_NOCPollingSlotGroup();
                }

            }
        }

        /// <summary>
        /// Source "0" shows the external input, "1" shows the polling slot and may choose it, and
        /// "2" shows neither; a null or other value changes nothing.
        /// </summary>
        private void EnableDisable_NOCSource()
        {
            // Assumes NOCSource exists; a missing item throws here and in
            // EnableDisable_NOCPollingSlotGroup.
            DataItem NOCSourceItem = _DeviceWidget.GetItem("NOCSource");

            if (NOCSourceItem.Value != null)
            {
                // Matching is done on the string form, so an integer 1 and the text "1" take the
                // same branch.
                switch (NOCSourceItem.Value.ToString())
                {
                    case "0":
                        {
                            _DeviceWidget.ShowItem("NOCSource");
                            _DeviceWidget.ShowItem("ExternalWaterCutInput");
                            _DeviceWidget.HideItem("WaterCutPollingSlot");
                            _DeviceWidget.HideLayout(ExternalPolling1Group);
                            _DeviceWidget.HideLayout(ExternalPolling2Group);
                            // Source "0" clears the water-cut slot to -1, so switching back to
                            // "1" after a user edit picks a default again.
                            _DeviceWidget.SetValue("WaterCutPollingSlot", -1);
                        }
                        break;
                    case "1":
                        {
                            _DeviceWidget.ShowItem("NOCSource");
                            _DeviceWidget.HideItem("ExternalWaterCutInput");
                            _DeviceWidget.ShowItem("WaterCutPollingSlot");
                            // A hot source means a user edit; an empty slot (null or -1) then gets
                            // a default, and if none is found it falls back to slot 0, still
                            // marked hot.
                            if (NOCSourceItem.IsHot)
                            {
                                if (_DeviceWidget.GetItem("WaterCutPollingSlot").Value == null ||
                                    Convert.ToInt16(_DeviceWidget.GetItem("WaterCutPollingSlot").Value) == -1)
                                {
                                    // For example, if PolledVariableCode1 holds 0 and
                                    // PolledVariableCode2 holds 250, this returns 1, and slot 1 is
                                    // written and marked hot.
                                    int availableAOSlot = GetAvailableDefaultSlot();
                                    _DeviceWidget.SetValue("WaterCutPollingSlot", availableAOSlot);
                                    if (availableAOSlot != -1)
                                    {
                                        _DeviceWidget.SetHotItem("WaterCutPollingSlot");
                                    }
                                    else
                                    {
                                        _DeviceWidget.SetValue("WaterCutPollingSlot", 0);
                                        _DeviceWidget.SetHotItem("WaterCutPollingSlot");
                                    }
                                }
                            }
                            
                            
                            // Without a user edit on a live device, the slot follows whichever
                            // polled variable already holds code 71.
                            if (!NOCSourceItem.IsHot && !Device.IsFeatureEnabled("IsSimulation") && !Device.IsFeatureEnabled("IsOffline"))
                            {
                                // This runs after the hot branch; a result of -1 leaves the widget
                                // slot at whatever value it already had.
                                int slot = GetNOCAvaialableSlot();
                                if (slot != -1)
                                {
                                    _DeviceWidget.SetValue("WaterCutPollingSlot", slot);
                                    
                                }
                            }
                            // Called here because the slot may have just changed; when
                            // EnableDisableGroup is the caller, it runs this again right after,
                            // with the same result.
                            EnableDisable_NOCPollingSlotGroup();
                        }
                        break;
                    case "2":
                        {
                            _DeviceWidget.ShowItem("NOCSource");
                            _DeviceWidget.HideItem("ExternalWaterCutInput");
                            _DeviceWidget.HideItem("WaterCutPollingSlot");
                            _DeviceWidget.HideLayout(ExternalPolling1Group);
                            _DeviceWidget.HideLayout(ExternalPolling2Group);
                            // Source "2" clears the slot to -1, so switching back to "1" after a
                            // user edit picks a default again.
                            _DeviceWidget.SetValue("WaterCutPollingSlot", -1);
                        }
                        break;

                }
            }

        }

        /// <summary>
        /// Returns the first slot, in order 0 to 3, whose polled variable code is 71, or -1 if
        /// none.
        /// </summary>
        private int GetNOCAvaialableSlot()
        {
            // Slots 0 to 3 map, in order, to PolledVariableCode1, PolledVariableCode2,
            // DEN_PolledVariable_Code3 and DEN_PolledVariable_Code4, and each check reads
            // DeviceValue rather than Value. The earliest match wins: code 71 in both slot 1 and
            // slot 3 returns 1.
            DataItem item = _DeviceWidget.GetItem("PolledVariableCode1");
            // Convert.ToInt32 of a null DeviceValue gives 0, so a null value never matches.
            if (item != null && Convert.ToInt32(item.DeviceValue) == 71)
            {
                return 0;
            }
            DataItem item1 = _DeviceWidget.GetItem("PolledVariableCode2");
            if (item1 != null && Convert.ToInt32(item1.DeviceValue) == 71)
            {
                return 1;
            }
            DataItem item2 = _DeviceWidget.GetItem("DEN_PolledVariable_Code3");
            if (item2 != null && Convert.ToInt32(item2.DeviceValue) == 71)
            {
                return 2;
            }
            DataItem item3 = _DeviceWidget.GetItem("DEN_PolledVariable_Code4");
            if (item3 != null && Convert.ToInt32(item3.DeviceValue) == 71)
            {
                return 3;
            }
            return -1;
        }


        /// <summary>
        /// Chooses which external polling layout to show. Source "1" with slot 0 shows only the
        /// first layout, slot 1 shows only the second, and slots 2 or 3 show neither.
        /// </summary>
        private void EnableDisable_NOCPollingSlotGroup()
        {
            DataItem NOCSourceItem = _DeviceWidget.GetItem("NOCSource");
            // A null source value leaves both layouts untouched.
            if (NOCSourceItem.Value != null)
            {
                if (NOCSourceItem.Value.ToString() == "1")
                {
                    DataItem pollingSlotItem = _DeviceWidget.GetItem("WaterCutPollingSlot");
                    // A null slot value also leaves both layouts untouched.
                    if (pollingSlotItem != null && pollingSlotItem.Value != null)
                    {
                        // Slot -1 or any value other than 0 to 3 matches no case and leaves both
                        // layouts as they were.
                        switch (pollingSlotItem.Value.ToString())
                        {
                            case "0":
                                _DeviceWidget.ShowLayout(ExternalPolling1Group);
                                _DeviceWidget.HideLayout(ExternalPolling2Group);
                                break;
                            case "1":
                                _DeviceWidget.HideLayout(ExternalPolling1Group);
                                _DeviceWidget.ShowLayout(ExternalPolling2Group);
                                break;
                            case "2":
                            case "3":
                                _DeviceWidget.HideLayout(ExternalPolling1Group);
                                _DeviceWidget.HideLayout(ExternalPolling2Group);
                                break;
                        }
                    }
                }
                else
                {
                    // Any source other than "1" hides both layouts, which matches what
                    // EnableDisable_NOCSource does for "0" and "2".
                    _DeviceWidget.HideLayout(ExternalPolling1Group);
                    _DeviceWidget.HideLayout(ExternalPolling2Group);
                }
            }
        }
        /// <summary>
        /// First slot whose code is 250 or 251; -1 if none.
        /// </summary>
        private int GetAvailableDefaultSlot()
        {
            // Uses the same slot order and item names as GetNOCAvaialableSlot, but matches code
            // 250 or 251. A slot that holds 71 is therefore never chosen here.
            DataItem item = _DeviceWidget.GetItem("PolledVariableCode1");
            if (item != null)
            {
                // A non-numeric DeviceValue makes Convert.ToInt32 throw, and a null DeviceValue
                // converts to 0, which matches neither code.
                if ((Convert.ToInt32(item.DeviceValue) == 251) || (Convert.ToInt32(item.DeviceValue) == 250))
                    return 0;
            }

            DataItem item1 = _DeviceWidget.GetItem("PolledVariableCode2");
            if (item1 != null)
            {
                if ((Convert.ToInt32(item1.DeviceValue) == 251) || (Convert.ToInt32(item1.DeviceValue) == 250))
                    return 1;
            }
            DataItem item2 = _DeviceWidget.GetItem("DEN_PolledVariable_Code3");
            if (item2 != null)
            {
                if ((Convert.ToInt32(item2.DeviceValue) == 251) || (Convert.ToInt32(item2.DeviceValue) == 250))
                    return 2;
            }
            DataItem item3 = _DeviceWidget.GetItem("DEN_PolledVariable_Code4");
            if (item3 != null)
            {
                if ((Convert.ToInt32(item3.DeviceValue) == 251) || (Convert.ToInt32(item3.DeviceValue) == 250))
                    return 3;
            }
            // EnableDisable_NOCSource treats -1 as "no default found" and then writes slot 0.
            return -1;
        }
    }
}
