/*
 * Keeps a wizard page's pressure groups, item enablement, unit highlighting and wizard buttons in
 * step with the pressure mode, the measurement type and whether a write is pending.
 * InitializeSubscription caches six group controls in fields and must run before the group logic;
 * any group left null is skipped. Device and user changes to five watched items go to
 * EnabledDisableGroup. That method calls EnabledDisabledGroup for group visibility,
 * EnableDisableControl to lock the other items, SetButtonState for the buttons of the
 * "Task3MassCompensationWizard" widget, and MakeControlHot for unit backgrounds and hot flags.
 */
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using ProLink.DeviceUI;
using ProLink.Controls;

namespace Pelvato.Device
{
    public class Task3PressureConfigurationMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Group controls looked up once in InitializeSubscription; each is null if no group
        /// control of that name exists.
        /// </summary>
        ProLinkGroupControl pressureInput;
        ProLinkGroupControl externalPressureValue;
        ProLinkGroupControl pressureMode;
        ProLinkGroupControl externalPressureFailureMode;
        ProLinkGroupControl PressureModeGroupHot;
        ProLinkGroupControl PressureInputGroupHot;

        public Task3PressureConfigurationMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();

            pressureInput = _DeviceWidget.GetControl("PressureInputGroup") as ProLinkGroupControl;
            externalPressureValue = _DeviceWidget.GetControl("ExternalPressureValueGroup") as ProLinkGroupControl;
            pressureMode = _DeviceWidget.GetControl("PressureModeGroup") as ProLinkGroupControl;

            externalPressureFailureMode = _DeviceWidget.GetControl("ExternalPressureFailureModeGroup") as ProLinkGroupControl;
            PressureInputGroupHot = _DeviceWidget.GetControl("PressureInputGroupHot") as ProLinkGroupControl;
            PressureModeGroupHot = _DeviceWidget.GetControl("PressureModeGroupHot") as ProLinkGroupControl;

            // Sets the initial wizard buttons from TemperatureMode and the licensed features, as
            // after a write has finished.
            SetButtonState(false);
        }

        /// <summary>
        /// Once the read includes PressureMeasurementType, the group layout is rebuilt from the
        /// widget item's UserValue and IsHot rather than from the read value, so a pending write
        /// keeps its hot group showing.
        /// </summary>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            if (eventArgs.ItemValueResultCollection.Contains("PressureMeasurementType") && eventArgs.ItemValueResultCollection["PressureMeasurementType"].Value != null)
            {
                //Check forHot status and if it is in Hot then highlight the group
                DataItem item = _DeviceWidget.GetItem("PressureMeasurementType");
                if (item != null && item.UserValue != null)
                    EnabledDisabledGroup(item.UserValue.ToString(), item.IsHot);
            }
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            // Only these five names reach the group logic; other device changes only get base
            // handling.
            if (eventArgs.Item.Name == "PressureMeasurementType" || eventArgs.Item.Name == "PressureMode" || eventArgs.Item.Name == "PressureUnitName" || eventArgs.Item.Name == "FIXED_PROC_PRESS_UNITS" || eventArgs.Item.Name == "AtmosphericPressureUnit")
            {
                EnabledDisableGroup(eventArgs);
            }

            // This runs after EnabledDisableGroup, so a mode of "0" hides all four groups even if
            // that call showed some. A null value is skipped.
            if (eventArgs.Item.Name == "PressureMode" && eventArgs.Item.Value != null && !string.IsNullOrEmpty(eventArgs.Item.Value.ToString()) && eventArgs.Item.Value.ToString() == "0")//Pressure Mode- INTERNAL
            {
                _DeviceWidget.ShowOrHideGroups(false, "PressureInputGroup", "ExternalPressureValueGroup", "PressureModeGroup", "ExternalPressureFailureModeGroup");
            }
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);

            // Same filter as for device changes, but without the mode "0" hide, so user edits
            // never hide the groups wholesale.
            if (eventArgs.Item.Name == "PressureMode" || eventArgs.Item.Name == "PressureMeasurementType" || eventArgs.Item.Name == "PressureUnitName" || eventArgs.Item.Name == "FIXED_PROC_PRESS_UNITS" || eventArgs.Item.Name == "AtmosphericPressureUnit")
            {
                EnabledDisableGroup(eventArgs);
            }
        }

        //Enable/Disable Group on different Item Value
        private void EnabledDisabledGroup(string itemValue, bool result)
        {
            // Returns without any change when the value is empty or not an integer, or when the
            // "IsWithExternalPressureMode" feature is off.
            int pressureMeasurementTye = -1;
            if (string.IsNullOrEmpty(itemValue) || !Device.IsFeatureEnabled("IsWithExternalPressureMode"))
            {
                return;
            }
            if (!int.TryParse(itemValue, out pressureMeasurementTye))
            {
                return;
            }
            // Type 1 shows the failure-mode group and hides the input, external-value and
            // input-hot groups. The hot flag then picks PressureModeGroupHot over pressureMode.
            // For example, "1" with result true leaves only externalPressureFailureMode and
            // PressureModeGroupHot visible.
            if (pressureMeasurementTye == 1)
            {
                //Enable//Disable External Pressure Failure Mode
                EnableOrDisableGroup(externalPressureFailureMode, true);   
                EnableOrDisableGroup(pressureInput, false);
                EnableOrDisableGroup(externalPressureValue, false);
                EnableOrDisableGroup(PressureInputGroupHot, false);

                if (!result)
                {
                    EnableOrDisableGroup(pressureMode, true);
                    EnableOrDisableGroup(PressureModeGroupHot, false);
                }
                else
                {
                    EnableOrDisableGroup(pressureMode, false);
                    EnableOrDisableGroup(PressureModeGroupHot, true);
                }
            }
            else
            {
                //if select FIXED
                EnableOrDisableGroup(pressureMode, false);
                EnableOrDisableGroup(externalPressureFailureMode, false);
                EnableOrDisableGroup(externalPressureValue, true);
                EnableOrDisableGroup(PressureModeGroupHot, false);

                if (!result)
                {
                    EnableOrDisableGroup(pressureInput, true);
                    EnableOrDisableGroup(PressureInputGroupHot, false);
                }
                else
                {
                    EnableOrDisableGroup(pressureInput, false);
                    EnableOrDisableGroup(PressureInputGroupHot, true);
                }
            }
        }

        //Enable/Disable Group
        private void EnableOrDisableGroup(ProLinkGroupControl groupCntrl, bool value)
        {
            // A null group is ignored; the flag sets Visible, so "disabled" groups are hidden
            // rather than greyed out.
            if (groupCntrl != null)
            {
                groupCntrl.Visible = value;
            }
        }

        //Enable/Disable Group on SetColor
        private void EnabledDisableGroup(DataItemEventArgs eventArgs)
        {
            // An item with an empty or null value changes nothing, not even hot state or buttons.
            if (eventArgs.Item != null && eventArgs.Item.Name != null && eventArgs.Item.Value != null && !string.IsNullOrEmpty(eventArgs.Item.Value.ToString()))
            {
                if (eventArgs.Item.Name == "PressureMeasurementType")
                {
                    // The group layout uses UserValue, the edited value, rather than Value.
                    EnabledDisabledGroup(eventArgs.Item.UserValue.ToString(), eventArgs.Item.IsHot);
                }
                
                // A hot item from these four names locks the other pressure items and disables
                // every wizard button. A hot AtmosphericPressureUnit is not in this list, so it
                // takes the else branch and unlocks everything.
                if (eventArgs.Item.IsHot && (eventArgs.Item.Name == "PressureMode" || eventArgs.Item.Name == "PressureMeasurementType" || eventArgs.Item.Name == "PressureUnitName" || eventArgs.Item.Name == "FIXED_PROC_PRESS_UNITS"))
                {
                        EnableDisableControl(eventArgs.Item.Name, true);
                        SetButtonState(true);

                            if (eventArgs.Item.Name == "FIXED_PROC_PRESS_UNITS" || eventArgs.Item.Name == "PressureMeasurementType")
                            {   
                                if(eventArgs.Item.Name == "FIXED_PROC_PRESS_UNITS")
                                {                                    
                                    MakeControlHot("AtmosphericPressure", eventArgs.Item, "#FFFF00");
                                    MakeControlHot("FIXED_PROC_PRESS_VALUE", eventArgs.Item, "#FFFF00");
                                }
                                else
                                {        
                                    MakeControlHot("AtmosphericPressure", eventArgs.Item, "#FFFF00");
                                    MakeControlHot("FIXED_PROC_PRESS_VALUE", eventArgs.Item, "#FFFF00");
                                    // Only a measurement-type change also marks
                                    // FIXED_PROC_PRESS_UNITS hot; both cases then mark the fixed
                                    // value and atmospheric pressure hot.
                                    _DeviceWidget.SetHotItem("FIXED_PROC_PRESS_UNITS");
                                }
                                _DeviceWidget.SetHotItem("FIXED_PROC_PRESS_VALUE");
                                _DeviceWidget.SetHotItem("AtmosphericPressure");      
                            }                    
                }
                else
                {
                    // Passing false enables every item in the chosen list and restores the buttons
                    // from TemperatureMode.
                    EnableDisableControl(eventArgs.Item.Name, false);
                    SetButtonState(false);

                    if (eventArgs.Item.Name == "FIXED_PROC_PRESS_UNITS")
                    {
                        MakeControlHot("FIXED_PROC_PRESS_VALUE", eventArgs.Item, "#FFFFFF");
                        MakeControlHot("AtmosphericPressure", eventArgs.Item, "#FFFFFF");
                    }
                    else if (eventArgs.Item.Name == "PressureMeasurementType")
                    {
                        MakeControlHot("AtmosphericPressure", eventArgs.Item, "#FFFFFF");
                        MakeControlHot("FIXED_PROC_PRESS_VALUE", eventArgs.Item, "#FFFFFF");
                        // Clearing the units item pairs with the SetHotItem call made when
                        // PressureMeasurementType turned hot.
                        _DeviceWidget.ClearHotItem("FIXED_PROC_PRESS_UNITS");
                    }
                }
            }
        }

        //Make Control Hot
        private void MakeControlHot(string textCntrlName, DataItem eventArgs, string backgroundColor)
        {
            bool LicensedHart = false;
            EnumDataItem comboboxConntrol = null;

            // The unit text comes from FIXED_PROC_PRESS_UNITS when the trigger is
            // PressureMeasurementType, and otherwise from the trigger if it is an EnumDataItem.
            if (eventArgs.Name == "PressureMeasurementType")
            {
                DataItem atmformattedPressure = _DeviceWidget.GetItem("FIXED_PROC_PRESS_UNITS");
                if(atmformattedPressure != null)
                    comboboxConntrol = atmformattedPressure as EnumDataItem;                
            }
            else
                comboboxConntrol = eventArgs as EnumDataItem;
            
            // Every control registered under the name is handled, but only the TextControl ones; a
            // null or empty list does nothing.
            List<IProLinkControl> textcntrllst = _DeviceWidget.GetControlList(textCntrlName);
            if (textcntrllst != null && textcntrllst.Count > 0)
            {
                foreach (TextControl textControl in textcntrllst.OfType<TextControl>())
                {
                    // A hot trigger recolours with the enum value's name and never resets any hot
                    // flag.
                    if (eventArgs.IsHot)
                    {
                        if (textControl != null && comboboxConntrol != null && comboboxConntrol.CurrentEnumDataValue != null && comboboxConntrol.CurrentEnumDataValue.Name != null && textControl.DataItem.Status != IOStatus.Disconnected)
                        {
                            textControl.SetUnitBackGround(comboboxConntrol.CurrentEnumDataValue.Name, backgroundColor);
                        }
                    }
                    else
                    {
                        // Without the "IsHart" feature, recolouring needs a current enum value and
                        // a control whose item is not disconnected; with "IsHart" enabled, only a
                        // non-null Text is needed.
                        if (!Device.IsFeatureEnabled("IsHart"))                        
                        {
                            if (textControl != null && comboboxConntrol != null && comboboxConntrol.CurrentEnumDataValue != null && comboboxConntrol.CurrentEnumDataValue.Name != null && textControl.DataItem.Status != IOStatus.Disconnected)
                                textControl.SetUnitBackGround(comboboxConntrol.Text, backgroundColor);                        
                        }
                        else
                        {
                            LicensedHart = true;
                            if (textControl != null && comboboxConntrol != null && comboboxConntrol.Text != null)
                                textControl.SetUnitBackGround(comboboxConntrol.Text, backgroundColor);                        
                        }

                        if (textControl != null)
                        {
                            // The named item is reset to not hot and Good: with "IsHart", only for
                            // white; without it, whenever this control's item is connected. With
                            // several matching controls, the same item is reset once per control.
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

        //Control Enable/Disable on Hot Change
        private void EnableDisableControl(string ControlName, bool value)
        {
            string [] items;
            // Picks the items to lock. For FIXED_PROC_PRESS_UNITS, PressureMeasurementType is
            // listed only while it is not hot. PressureMeasurementType gets four items, and any
            // other name gets the full list of eight.
            switch (ControlName)
            {
                case "FIXED_PROC_PRESS_UNITS":
                    DataItem pressureMeasurementType = _DeviceWidget.GetItem("PressureMeasurementType");
                    if (pressureMeasurementType != null && !pressureMeasurementType.IsHot)
                        items = new string[]{"PressureMode", "ExternalPressureSource", "StaleDataDetection", "LossOfPressure", "PressureMeasurementType"};
                    else
                        items = new string[]{"PressureMode", "ExternalPressureSource", "StaleDataDetection", "LossOfPressure"};
                    break;
                case "PressureMeasurementType":
                    items = new string[] { "PressureMode", "ExternalPressureSource", "StaleDataDetection", "LossOfPressure"};
                    break;
                default:
                    items = new string[] { "PressureMode", "ExternalPressureSource", "StaleDataDetection", "LossOfPressure", "AtmosphericPressure", "PressureMeasurementType", "FIXED_PROC_PRESS_UNITS", "FIXED_PROC_PRESS_VALUE" };                    
                    break;
            }

            foreach (string item in items)
            {                
                // When value is true, every listed item except ControlName is disabled and
                // ControlName itself is enabled. When it is false, all listed items are enabled.
                // For example, "PressureMode" with true enables PressureMode and disables the
                // other seven.
                if (ControlName != item && value)
                {
                    _DeviceWidget.DisableItem(item);    
                }
                else
                {
                    _DeviceWidget.EnableItem(item);
                }
            }
        }

        // Based on Licensed //Temp Mode Enable/Disable Button
        private void SetButtonState(bool value)
        {
            // Does nothing if the wizard widget is absent or not a WizardWidget.
            IDeviceWidget Widget = Device.Context.GetWidget("Task3MassCompensationWizard");
            int tempMode = -1;
            if (Widget != null)
            {
                WizardWidget WidgetMode = Widget.Widget as WizardWidget;
                if (WidgetMode != null)
                {
                    if (value)
                    {
                        // While a pressure item is hot, all three buttons are turned off.
                        WidgetMode.SetButtonState(false, false, false);
                    }
                    else
                    {
                        // Buttons are restored only when TemperatureMode has a value that parses
                        // as an integer; otherwise they keep their current state.
                        DataItem TemMode = Device.GetorCreateBindableDataItem("TemperatureMode");
                        if (TemMode != null && TemMode.Value != null)
                        {
                            if (int.TryParse(TemMode.Value.ToString(), out tempMode))
                            {
                                // A temperature mode of 1, the "IsPressureCompensationLicensed"
                                // feature, or the "IsHart" feature being off gives (true, true,
                                // false). Otherwise the result is (true, false, true); for
                                // example, mode 0 with "IsHart" enabled and no license.
                                if (tempMode == 1 || Device.IsFeatureEnabled("IsPressureCompensationLicensed") || !Device.IsFeatureEnabled("IsHart"))
                                {
                                    WidgetMode.SetButtonState(true, true, false);
                                }
                                else
                                {
                                    WidgetMode.SetButtonState(true, false, true);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
