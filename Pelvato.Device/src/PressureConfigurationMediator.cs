/*
 * Reacts to reads and value changes of pressure-related device items. It shows or hides widget
 * items and groups, enables or disables paired items, and recolours the unit backgrounds of
 * fixed-pressure text controls while a write is pending ("hot"). After a read, AfterReadItems sets
 * the initial visibility from PressureMode and PressureMeasurementType. DeviceValueChanged runs
 * ShowOrHide and then EnabledDisableGroup, while UserValueChanged runs only EnabledDisableGroup.
 * EnabledDisableGroup calls MakeControlHot with yellow "#FFFF00" for a hot item and white
 * "#FFFFFF" otherwise, and MakeControlHot may also clear the hot flag of the text control's own
 * item. The class keeps no fields; all state lives in the inherited _DeviceWidget.
 */
using System;
using System.Linq;
using ProLink.Core.Client;
using ProLink.DeviceUI;
using ProLink.Controls;
using ProLink.Core.UI;
using ProLink.Core;

namespace Pelvato.Device
{
    /// <summary>
    /// Mediator whose overrides run the base handler first and then adjust the widget, so base
    /// processing of each event has finished before visibility or hot state is changed here.
    /// </summary>
    class PressureConfigurationMediator : WidgetMediatorBase
    {
        public PressureConfigurationMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
        }

        /// <summary>
        /// Acts only when the read result holds both PressureMode and PressureMeasurementType with
        /// non-null values; if either is missing, nothing is changed. Mode 2 with type 1 shows only
        /// AtmosphericPressure. Mode 2 with any other type shows the external pressure items and
        /// leaves AtmosphericPressure as it was. Any other mode hides AtmosphericPressure.
        /// </summary>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);

            //Show/Hide controls on Init Read
            if (eventArgs.ItemValueResultCollection != null && eventArgs.ItemValueResultCollection.Count > 0 && eventArgs.ItemValueResultCollection.Contains("PressureMode") && eventArgs.ItemValueResultCollection["PressureMode"].Value != null && eventArgs.ItemValueResultCollection.Contains("PressureMeasurementType") && eventArgs.ItemValueResultCollection["PressureMeasurementType"].Value != null)
            {
                // Convert.ToInt32 accepts either a boxed number or a numeric string, so a value of
                // 2 or "2" both select this branch.
                if (Convert.ToInt32(eventArgs.ItemValueResultCollection["PressureMode"].Value) == 2)
                {
                    if (Convert.ToInt32(eventArgs.ItemValueResultCollection["PressureMeasurementType"].Value) == 1)
                    {
                        //Show only Constant Value
                        _DeviceWidget.ShowItem("AtmosphericPressure");
                    }
                    else
                    {
                        //Show all control
                        _DeviceWidget.ShowOrHideItems(true, "StaleDataDetection", "ExternalPressureSource", "PressureUnitName", "ExternalPressureValue", "PressureMeasurementType", "AbsolutePressureUnits");
                    }
                }
                else
                {
                    //Hide Constant Value on Internal PressureMode
                    _DeviceWidget.HideItem("AtmosphericPressure");
                }
            }
        }

        /// <summary>
        /// Visibility is updated before enable and hot handling, so the hot handling's own show or
        /// hide of AtmosphericPressure for PressureMeasurementType is the one that stays.
        /// </summary>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            ShowOrHide(eventArgs);
            EnabledDisableGroup(eventArgs);
        }

        //Show/Hide group on PressureMeasurementType/PressureMode Change
        private void ShowOrHide(DataItemEventArgs eventArgs)
        {
            // The as-casts yield null when a control is absent or of another type; the mode 2
            // branch checks each group for null before using it.
            ProLinkGroupControl pInputGrp = _DeviceWidget.GetControl("PressureInput") as ProLinkGroupControl;
            ProLinkGroupControl pDataGrp = _DeviceWidget.GetControl("PressureData") as ProLinkGroupControl;
            ProLinkGroupControl failuremode = _DeviceWidget.GetControl("ExternalPressureFailureModeGroup") as ProLinkGroupControl;
            SelectControl atmosphericPressureCntrl = _DeviceWidget.GetControl("AtmosphericPressureUnit") as SelectControl;

            // A measurement type of 1 shows AtmosphericPressure, and any other value hides it.
            if (eventArgs.Item.Name == "PressureMeasurementType")
            {
                 if (Convert.ToInt32(eventArgs.Item.Value) == 1)
                 {                    
                     _DeviceWidget.ShowItem("AtmosphericPressure");
                 }
                 else
                 {
                     _DeviceWidget.HideItem("AtmosphericPressure");                     
                 }
            }
            
            if (eventArgs.Item.Name == "PressureMode")
            {
                // Mode 2 makes all three groups and the external pressure items visible.
                if (Convert.ToInt32(eventArgs.Item.Value) == 2)
                {                                         
                    if (pInputGrp != null)
                        pInputGrp.Visible = true; 

                    if (pDataGrp != null)
                        pDataGrp.Visible = true;
                    
                    if (failuremode != null)
                        failuremode.Visible = true;

                    _DeviceWidget.ShowOrHideItems(true, "StaleDataDetection", "ExternalPressureSource", "PressureUnitName", "ExternalPressureValue", "PressureMeasurementType", "FIXED_PROC_PRESS_UNITS", "FIXED_PROC_PRESS_VALUE");                    
                    // A PressureMode event does not carry the measurement type, so the current
                    // PressureMeasurementType is read from the widget to choose between
                    // AtmosphericPressure and AbsolutePressureUnits.
                    DataItem measurementType = _DeviceWidget.GetItem("PressureMeasurementType");
                    // An empty or null measurement type leaves both items unchanged;
                    // Convert.ToInt32 would throw a FormatException on an empty string.
                    if (measurementType != null && measurementType.Value != null && !string.IsNullOrEmpty(measurementType.Value.ToString()))
                    {
                        if (Convert.ToInt32(measurementType.Value) == 1)
                            _DeviceWidget.ShowItem("AtmosphericPressure");
                        else
                        {
                            _DeviceWidget.HideItem("AtmosphericPressure");
                            _DeviceWidget.ShowItem("AbsolutePressureUnits");
                        }
                    }
                }
                else
                {
                     // Mode 1 keeps PressureInput visible, hides the external and atmospheric
                     // items, and shows the process pressure pair instead.
                     if (Convert.ToInt32(eventArgs.Item.Value) == 1)
                    {
                         //Notify that Pressure Input is enable
                         if (!pInputGrp.Visible)
                            pInputGrp.Visible = true;

                         //Hide ExternalPressureSource , StaleDataDetection, PressureUnitName, ExternalPressureValue, PressureMeasurementType
                        _DeviceWidget.ShowOrHideItems(false, "ExternalPressureSource", "StaleDataDetection", "PressureUnitName", "ExternalPressureValue", "PressureMeasurementType", "AtmosphericPressureUnit", "AtmosphericPressure", "AbsolutePressureUnits");
                         _DeviceWidget.ShowOrHideItems(true, "ProcessPressureUnits", "ProcessPressure");
                    }
                    else  
                    {
                        // Any mode other than 1 or 2 (for example 0) hides all three groups by
                        // name.
                        _DeviceWidget.HideGroup("PressureInput");
                        _DeviceWidget.HideGroup("PressureData");
                        _DeviceWidget.HideGroup("ExternalPressureFailureModeGroup");
                    }
                }
            }            
        }
        
        /// <summary>
        /// User edits get only the enable and hot handling; visibility follows only device values
        /// and reads.
        /// </summary>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            EnabledDisableGroup(eventArgs);
        }

        //Enable/Disable Control for Hot Write
        public void EnabledDisableGroup(DataItemEventArgs eventArgs)
        {
            // The two blocks test IsHot and its negation, so exactly one of them runs for each
            // event. In the hot block, ProcessPressureUnits and ProcessPressure each disable the
            // other, so only one of the pair can be edited while a write is pending.
            if (eventArgs.Item.IsHot)
            {
                switch (eventArgs.Item.Name)
                {
                    case "ProcessPressureUnits":
                        _DeviceWidget.DisableItem("ProcessPressure");
                        break;

                    case "ProcessPressure":
                        _DeviceWidget.DisableItem("ProcessPressureUnits");
                        break;

                    case "PressureMeasurementType":
                        if (eventArgs.Item.Value != null && !string.IsNullOrEmpty(eventArgs.Item.Value.ToString()))
                        {
                           // The value is checked first because Convert.ToInt32 on an empty string
                           // throws; a value of 1 shows both atmospheric items, and any other
                           // value hides them.
                           _DeviceWidget.ShowOrHideItems(Convert.ToInt32(eventArgs.Item.Value) == 1, "AtmosphericPressure", "AtmosphericPressureUnit");                                                      
                        }
                        // With PressureMeasurementType as the item, MakeControlHot takes the unit
                        // text from FIXED_PROC_PRESS_UNITS rather than from the item itself.
                        MakeControlHot("FIXED_PROC_PRESS_VALUE",eventArgs.Item,"#FFFF00");
                        MakeControlHot("AtmosphericPressure",eventArgs.Item, "#FFFF00");
                        
                        _DeviceWidget.SetHotItem("FIXED_PROC_PRESS_VALUE");
                        _DeviceWidget.SetHotItem("AtmosphericPressure");
                        _DeviceWidget.SetHotItem("FIXED_PROC_PRESS_UNITS");                    
                        break;

                    case "FIXED_PROC_PRESS_UNITS":
                        MakeControlHot("FIXED_PROC_PRESS_VALUE", eventArgs.Item, "#FFFF00");
                        MakeControlHot("AtmosphericPressure", eventArgs.Item, "#FFFF00");

                        _DeviceWidget.SetHotItem("FIXED_PROC_PRESS_VALUE");
                        _DeviceWidget.SetHotItem("AtmosphericPressure");
                        break;

                    default:
                        break;
                };
            }

            // Mirrors the hot block: the partner item is re-enabled and the unit backgrounds
            // return to white.
            if (!eventArgs.Item.IsHot)
            {
                switch (eventArgs.Item.Name)
                {
                    case "ProcessPressureUnits":
                        _DeviceWidget.EnableItem("ProcessPressure");
                        break;

                    case "ProcessPressure":
                        _DeviceWidget.EnableItem("ProcessPressureUnits");
                        break;

                    case "PressureMeasurementType":
                        if (eventArgs.Item.Value != null && !string.IsNullOrEmpty(eventArgs.Item.Value.ToString()))
                        {                            
                            _DeviceWidget.ShowOrHideItems(Convert.ToInt32(eventArgs.Item.Value) == 1, "AtmosphericPressure", "AtmosphericPressureUnit");                     
                        }

                        MakeControlHot("FIXED_PROC_PRESS_VALUE", eventArgs.Item, "#FFFFFF");
                        MakeControlHot("AtmosphericPressure", eventArgs.Item, "#FFFFFF");
                        // Only FIXED_PROC_PRESS_UNITS is cleared here. The hot flags of
                        // FIXED_PROC_PRESS_VALUE and AtmosphericPressure are reset inside
                        // MakeControlHot when its conditions hold.
                        _DeviceWidget.ClearHotItem("FIXED_PROC_PRESS_UNITS");
                        break;

                    case "FIXED_PROC_PRESS_UNITS":
                        MakeControlHot("FIXED_PROC_PRESS_VALUE", eventArgs.Item, "#FFFFFF");
                        MakeControlHot("AtmosphericPressure", eventArgs.Item, "#FFFFFF");

                        break;
                    default:
                        break;
                }
            }
        }

        //Make Control Hot
        private void MakeControlHot(string textCntrlName, DataItem eventArgs, string backgroundColor)
        {
            // The enum item whose text labels the unit comes from FIXED_PROC_PRESS_UNITS when the
            // trigger is PressureMeasurementType, and otherwise from the trigger itself if it is
            // an EnumDataItem.
            bool LicensedHart = false;
            EnumDataItem comboboxConntrol = null;
            
            if (eventArgs.Name == "PressureMeasurementType")
            {                
                DataItem atmformattedPressure = _DeviceWidget.GetItem("FIXED_PROC_PRESS_UNITS");
                if(atmformattedPressure != null)
                    comboboxConntrol = atmformattedPressure as EnumDataItem;              
            }
            else
                 comboboxConntrol = eventArgs as EnumDataItem;

            // Only one control is fetched by name; if it is missing or not a TextControl, no
            // recolouring happens and no hot flag is reset.
            TextControl textControl = _DeviceWidget.GetControl(textCntrlName) as TextControl;

            // A hot trigger recolours using the current enum value's name and returns at once, so
            // the reset step below never runs for a yellow highlight.
            if (eventArgs.IsHot)
            {
                if (textControl != null && comboboxConntrol != null && textControl.DataItem != null && textControl.DataItem.Status != IOStatus.Disconnected)
                {
                    textControl.SetUnitBackGround(comboboxConntrol.CurrentEnumDataValue.Name, backgroundColor);
                    return;
                }
            }
            else
            {
                // Without the "IsHart" feature, recolouring uses the enum item's Text and needs a
                // non-null current value and a control whose item is not disconnected.
                if (!Device.IsFeatureEnabled("IsHart"))                   
                {
                    if (textControl != null && comboboxConntrol != null && comboboxConntrol.CurrentEnumDataValue != null && comboboxConntrol.CurrentEnumDataValue.Name != null && textControl.DataItem.Status != IOStatus.Disconnected)
                    {
                       textControl.SetUnitBackGround(comboboxConntrol.Text, backgroundColor);
                    }
                }
                else
                {
                    // With "IsHart" enabled, only a non-null Text is required, and the reset step
                    // below is limited to the white background.
                    LicensedHart = true;                                      
                    if (textControl != null && comboboxConntrol != null && comboboxConntrol.Text != null)
                        textControl.SetUnitBackGround(comboboxConntrol.Text, backgroundColor);                   
                }

                if (textControl != null)
                {
                    // Resets the named item to not hot and Good. With "IsHart", this happens only
                    // when the colour is "#FFFFFF"; without it, it happens whenever the control's
                    // item is not disconnected. For example, a white call with "IsHart" enabled
                    // clears the flag even if the control is disconnected.
                    if ((LicensedHart && backgroundColor == "#FFFFFF") || (!LicensedHart && textControl.DataItem.Status != IOStatus.Disconnected))
                    {
                        DataItem txtcntrl = _DeviceWidget.GetItem(textCntrlName);
                        if (txtcntrl != null)
                        {
                            txtcntrl.IsHot = false;
                            txtcntrl.Status = IOStatus.Good;
                        }
                    }
                }
            }
        }
    }
}
