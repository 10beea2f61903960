/*
 * Shows, hides, enables and disables the widget items that choose where the NOC water cut input
 * comes from. NOCSource picks the mode: "0" shows ExternalWaterCutInput, "1" shows
 * WaterCutPollingSlot and one of two polling layouts by slot, and "2" hides both and resets the
 * slot to -1. After each read, the whole set is enabled or disabled by the NOC feature, and a
 * status note appears on one of two controls chosen by IsModbus. Device changes to NOCSource or
 * FeatureKeyCode, and user changes to NOCSource or WaterCutPollingSlot, rerun the matching parts.
 * When a slot must be picked, one of two scans returns the first of four polled variable slots
 * whose device code matches a fixed value.
 */
namespace ProLink.DeviceUI
{
    using System;
    using ProLink.Core.Client;
    using ProLink.Core;
    using ProLink.Core.UI;



    public class NOCSourceExternalInputsMediator : WidgetMediatorBase 
    {

        /// <summary>
        /// Layout names that are shown or hidden as a pair by the selected slot, one layout for
        /// slot 0 and one for slot 1.
        /// </summary>
        private readonly string ExternalPolling1Group = "WaterCutExternalPolling1";
        private readonly string ExternalPolling2Group = "WaterCutExternalPolling2";
        public NOCSourceExternalInputsMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();

            // Sets the NOCLink status control to "True" once per subscription; a widget without
            // such a control is left alone.
            IProLinkStatusControl proLinkControl = _DeviceWidget.GetControl("NOCLink") as IProLinkStatusControl;

            if (proLinkControl != null)
            { 
                proLinkControl.SetStatus("True"); 
            }

        }

        /// <summary>
        /// Does not call the base handler. Every read reapplies the full feature-driven state,
        /// including source visibility and layouts when NOC is on.
        /// </summary>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            EnableDisableWaterCut_ExternalInputs();
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
          
            // A NOCSource change refreshes both item visibility and layouts. A FeatureKeyCode
            // change reruns the whole feature check, which also does both when NOC is on. The base
            // handler is not called.
            if (eventArgs != null && eventArgs.Item.Name.ToString() == "NOCSource")
            {
                EnableDisable_NOCSource();
                EnableDisable_NOCPollingSlotGroup();
            }

            if (eventArgs != null && eventArgs.Item.Name.ToString() == "FeatureKeyCode")
            {
                EnableDisableWaterCut_ExternalInputs();
            }
         }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);

            // A NOCSource edit reruns source handling, which in mode "1" ends with its own layout
            // refresh. A slot edit refreshes only the layouts.
            switch (eventArgs.Item.Name)
            {
                case ("NOCSource"):

                    EnableDisable_NOCSource();
                    break;
                case ("WaterCutPollingSlot"):

                    EnableDisable_NOCPollingSlotGroup();
                    break;
                default:
                    break;

            }

        }

    
        /// <summary>
        /// With NOC off, the source items are disabled and a note is shown. With NOC on, they are
        /// enabled, the note is hidden, and source visibility and layouts are recomputed. Modbus
        /// devices use the compact note control and others use the NOC note. A control the widget
        /// lacks is skipped.
        /// </summary>
        private void EnableDisableWaterCut_ExternalInputs()
        {
            IProLinkControl proLinkStatusCompactNote = _DeviceWidget.GetControl("EnableWaterCutStatusNote");
            IProLinkControl proLinkStatusControl = _DeviceWidget.GetControl("EnableWaterCutStatusNoteNOC");

            //If NOC is not on
            if (Device.IsFeatureEnabled("NOC") == false)
            {
                EnableDisableGroup(false);

                if (Device.IsFeatureEnabled("IsModbus"))
                {
                    if (proLinkStatusCompactNote != null)
                    {
                        _DeviceWidget.ShowControl(proLinkStatusCompactNote);
                    }
                }
                else
                {
                    if (proLinkStatusControl != null)
                    {
                        _DeviceWidget.ShowControl(proLinkStatusControl);
                    }
                }


            }
            else
            {
                EnableDisableGroup(true);

                if (Device.IsFeatureEnabled("IsModbus"))
                {
                    if (proLinkStatusCompactNote != null)
                    {
                        _DeviceWidget.HideControl(proLinkStatusCompactNote);
                    }
                }
                else
                {
                    if (proLinkStatusControl != null)
                    {
                        _DeviceWidget.HideControl(proLinkStatusControl);
                    }
                }

                EnableDisable_NOCSource();
                EnableDisable_NOCPollingSlotGroup();
            }

            
        }
        /// <summary>
        /// The items toggled depend on the source. "0" toggles NOCSource and ExternalWaterCutInput,
        /// then the pressure variables. "1" toggles NOCSource, WaterCutPollingSlot and the selected
        /// slot's polling pair. "2" toggles only NOCSource. Other values, or a null value, change
        /// nothing. The widget must contain a NOCSource item, since its Value is read without a
        /// null check on the item.
        /// </summary>
        private void EnableDisableGroup(bool isEnable)
        {
            DataItem nocSource = _DeviceWidget.GetItem("NOCSource");

            if (nocSource.Value != null)
            {
                switch (nocSource.Value.ToString())
                {
                    case "0":
                        _DeviceWidget.EnableOrDisableItems(isEnable, "NOCSource", "ExternalWaterCutInput");
                        EnableDisablePressureVars();
                       break;
                    case "1":
                        _DeviceWidget.EnableOrDisableItems(isEnable,"NOCSource", "WaterCutPollingSlot");
                        EnableDisableSlots(isEnable);
                        break;
                    case "2":
                        _DeviceWidget.EnableOrDisableItems(isEnable, "NOCSource");
                        break;
                   
                    default:
                        break;
                }
            }

            

        }

        /// <summary>
        /// Reads the NOC feature itself instead of taking a parameter. It enables all four polling
        /// items only when NOC is off and the source parses to 0; a value that fails to parse also
        /// leaves sourceValue at 0. Otherwise it does nothing.
        /// </summary>
        private void EnableDisablePressureVars()
        {
            bool isEnable = Device.IsFeatureEnabled("NOC");
            DataItem nocSource = _DeviceWidget.GetItem("NOCSource");
            
            if(nocSource != null && nocSource.Value!= null)
            {
                int sourceValue;

                int.TryParse(nocSource.Value.ToString(), out sourceValue);
                
                if((!isEnable) && sourceValue == 0)
                {
                    _DeviceWidget.EnableOrDisableItems(true, "PollingControlCode1", "PollingTag1_Str8", "PollingControlCode2", "PollingTag2_Str8");
                }
            }

        }
        /// <summary>
        /// Slot "0" toggles the first polling pair and slot "1" the second. Slots 2 and 3 and any
        /// other value toggle nothing.
        /// </summary>
        private void EnableDisableSlots(bool isEnable)
        {
            DataItem pollingSlots = _DeviceWidget.GetItem("WaterCutPollingSlot");

            if (pollingSlots != null && pollingSlots.Value != null)
            {
                

                switch (pollingSlots.Value.ToString())
                {
                    case "0":
                        _DeviceWidget.EnableOrDisableItems(isEnable, "PollingControlCode1", "PollingTag1_Str8");
                        break;
                    case "1":
                        _DeviceWidget.EnableOrDisableItems(isEnable, "PollingControlCode2", "PollingTag2_Str8");
                        break;

                    default:
                        break;
                }
            }

        }
        
        private void EnableDisable_NOCSource()
        {
            
            DataItem dataItem = _DeviceWidget.GetItem("NOCSource");
            if (dataItem.Value != null)
            {

                switch (dataItem.Value.ToString())
                {
                    case "0":
                            _DeviceWidget.ShowItem("NOCSource");
                            _DeviceWidget.ShowItem("ExternalWaterCutInput");

                            _DeviceWidget.HideItem("WaterCutPollingSlot");
                            _DeviceWidget.HideLayout(ExternalPolling1Group);
                            _DeviceWidget.HideLayout(ExternalPolling2Group);
                            // Resets the slot to -1 so no slot stays selected while the polling
                            // items and layouts are hidden.
                            _DeviceWidget.SetValue("WaterCutPollingSlot", -1);
                        break;
                    case "1":
                            _DeviceWidget.ShowItem("NOCSource");
                            _DeviceWidget.HideItem("ExternalWaterCutInput");

                            _DeviceWidget.ShowItem("WaterCutPollingSlot");

                            // Only when NOCSource is hot and the slot is unset (null or -1) does
                            // it pick the first slot with device code 251, falling back to slot 0
                            // when none matches. Either way, the slot is enabled and marked hot.
                            // Example: slot codes 0, 251, 251, 0 give slot 1.
                            if (dataItem.IsHot)
                            {
                                DataItem dataItemNocExtWatercutSlot = _DeviceWidget.GetItem("WaterCutPollingSlot");

                                if (dataItemNocExtWatercutSlot.Value == null || Convert.ToInt16(dataItemNocExtWatercutSlot.Value) == -1)
                                {
                                    int emptySlot = GetAvailableDefaultSlot();
                                    _DeviceWidget.SetValue("WaterCutPollingSlot", emptySlot);

                                    if (emptySlot != -1)
                                    {
                                        _DeviceWidget.EnableOrDisableItems(true, "WaterCutPollingSlot");
                                        _DeviceWidget.SetHotItem("WaterCutPollingSlot");
                                    }
                                    else
                                    {
                                        _DeviceWidget.EnableOrDisableItems(true, "WaterCutPollingSlot");
                                        _DeviceWidget.SetValue("WaterCutPollingSlot", 0);
                                        _DeviceWidget.SetHotItem("WaterCutPollingSlot");
                                    }
                                }
                            }

                            // When NOCSource is not hot and the device is neither simulated nor
                            // offline, a slot with device code 71 overwrites the current slot. A
                            // scan result of -1 leaves the slot as it is.
                            if (!dataItem.IsHot && !Device.IsFeatureEnabled("IsSimulation") && !Device.IsFeatureEnabled("IsOffline"))
                            {

                                int slotGroup2 = GetNOCAvaialableSlot();
                                if (slotGroup2 != -1)
                                {
                                    _DeviceWidget.SetValue("WaterCutPollingSlot", slotGroup2);
                                    
                                }
                            }
                            // Refreshes the layouts after the slot may have changed above.
                            EnableDisable_NOCPollingSlotGroup();


                        break;
                    case "2":

                        _DeviceWidget.ShowItem("NOCSource");
                        _DeviceWidget.HideItem("ExternalWaterCutInput");

                        _DeviceWidget.HideItem("WaterCutPollingSlot");
                        _DeviceWidget.HideLayout(ExternalPolling1Group);
                        _DeviceWidget.HideLayout(ExternalPolling2Group);
                        _DeviceWidget.SetValue("WaterCutPollingSlot", -1);
                        break;
                    default:
                        break;
                }
            }

        }

        /// <summary>
        /// Checks slots 0 to 3 in order against each item's DeviceValue and returns the first whose
        /// code is 71, or -1. Missing items are skipped, and a null DeviceValue converts to 0, so
        /// it never matches. Example: codes 5, 71, 71, 0 return 1.
        /// </summary>
        private int GetNOCAvaialableSlot()
        {
            int index = -1;
            int noTestVarType = 71;
            //check slot 1
            DataItem pollingCode1 = _DeviceWidget.GetItem("PolledVariableCode1");
            if (pollingCode1 != null && Convert.ToInt32(pollingCode1.DeviceValue) == noTestVarType)
            {
                return 0;
            }

            //check slot 2
            DataItem pollingCode2 = _DeviceWidget.GetItem("PolledVariableCode2");
            if (pollingCode2 != null && Convert.ToInt32(pollingCode2.DeviceValue) == noTestVarType)
            {
                return 1;
            }

            //check slot 3
            DataItem pollingCode3 = _DeviceWidget.GetItem("DEN_PolledVariable_Code3");
            if (pollingCode3 != null && Convert.ToInt32(pollingCode3.DeviceValue) == noTestVarType)
            {
                return 2;
            }

            //check slot 4
            DataItem pollingCode4 = _DeviceWidget.GetItem("DEN_PolledVariable_Code4");
            if (pollingCode4 != null && Convert.ToInt32(pollingCode4.DeviceValue) == noTestVarType)
            {
                return 3;
            }
            return index;
        }

        /// <summary>
        /// With source "1", slot 0 shows the first layout, slot 1 shows the second, and slots 2 and
        /// 3 hide both. Any other source value hides both. A null source value leaves the layouts
        /// unchanged.
        /// </summary>
        private void EnableDisable_NOCPollingSlotGroup()
        {
            DataItem nocSourceItem = _DeviceWidget.GetItem("NOCSource");
         

            if (nocSourceItem.Value != null)
            {
                if (nocSourceItem.Value.ToString() == "1")
                {
                    DataItem nocSlotItem = _DeviceWidget.GetItem("WaterCutPollingSlot");
                    // A null slot value matches no case and leaves the layouts as they are.
                    switch (Convert.ToString(nocSlotItem.Value))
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
                        default:
                            break;
                    }
                }
                else
                {
                    _DeviceWidget.HideLayout(ExternalPolling1Group);
                    _DeviceWidget.HideLayout(ExternalPolling2Group);
                }
            }

        }

        /// <summary>
        /// Same ordered scan as GetNOCAvaialableSlot but matches device code 251. It is used only
        /// when NOCSource is hot and no slot is set.
        /// </summary>
        private int GetAvailableDefaultSlot()
        {
            int index = -1;
            int noTestVarType = 251;
            //check slot 1
            DataItem pollingCode1 = _DeviceWidget.GetItem("PolledVariableCode1");
            if (pollingCode1 != null && Convert.ToInt32(pollingCode1.DeviceValue) == noTestVarType)
            {
                return 0;
            }

            //check slot 2
            DataItem pollingCode2 = _DeviceWidget.GetItem("PolledVariableCode2");
            if (pollingCode2 != null && Convert.ToInt32(pollingCode2.DeviceValue) == noTestVarType)
            {
                return 1;
            }

            //check slot 3
            DataItem pollingCode3 = _DeviceWidget.GetItem("DEN_PolledVariable_Code3");
            if (pollingCode3 != null && Convert.ToInt32(pollingCode3.DeviceValue) == noTestVarType)
            {
                return 2;
            }

            //check slot 4
            DataItem pollingCode4 = _DeviceWidget.GetItem("DEN_PolledVariable_Code4");
            if (pollingCode4 != null && Convert.ToInt32(pollingCode4.DeviceValue) == noTestVarType)
            {
                return 3;
            }
            return index;
        }
    }
}
