/*
 * Drives which fields of a basic setup form can be edited, and the buttons of the wizard widget
 * looked up as "Task1CharacterizationWizard". It reacts to device, user and read events passed
 * through the overridden base handlers. When a user starts editing a units or variable-code item
 * (it becomes hot), every other listed field is locked until the item is no longer hot. When the
 * device reports a new units value, the hot flag is cleared on the value that unit qualifies and a
 * refresh is requested. A device change to TransmitterMode swaps the ProcessFluid choice list.
 */
using System;
using System.Collections.Generic;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Core.UI;
using ProLink.Core;
using ProLink.DeviceUI;
using ProLink.MessageBox;
using ProLink.Controls;
using NLog;

namespace Pelvato.Device
{
    class BasicSetupConfigurationMediator_8600D : WidgetMediatorBase
    {
        /// <summary>
        /// Shared by all instances and used only to record exceptions caught in DeviceValueChanged.
        /// </summary>
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        public BasicSetupConfigurationMediator_8600D(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
			: base(name, dataConfiguration, widgetDefinition)
		{
		}

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            // Base handling runs first, so the widget already holds the new value when the code
            // below reads it back through GetItem.
            base.DeviceValueChanged(sender, eventArgs);
            if (eventArgs.Item.Name == "PrimaryMAOVariableCode")
            {
                // The code is read back from the widget and matched as text, so any code other
                // than the four listed publishes no state. This block sits outside the try, so a
                // missing item or a null value throws to the caller instead of being logged.
                switch (_DeviceWidget.GetItem("PrimaryMAOVariableCode").Value.ToString())
                {
                    // VolumeFlow
                    case "0":                        
                        _DeviceWidget.PublishState("VolumeFlowRateState");
                        break;
                    // VelocityFlow
                    case "4":                        
                       _DeviceWidget.PublishState("VelocityFlowState");
                       break;
                    // MassFlow
                    case "5":                        
                        _DeviceWidget.PublishState("MassFlowRateState");                        
                        break;
                    // ProcessTemp
                    case "6":
                        _DeviceWidget.PublishState("procTempValueState");                        
                        break;
                }
            }

            try
            {
                // A units change makes the value it qualifies stale. For example, a new
                // pipeIdUnits clears the hot flag on pipeId and refreshes it. Any of the four flow
                // or temperature units affects both the 4 mA and the 20 mA range points.
                switch (eventArgs.Item.Name)
                {
                    case "pipeIdUnits":
                        RefreshDependentItem("pipeId");
                        break;
                    case "FixedProcessDensityUnits":
                        RefreshDependentItem("FixedProcessDensity");
                        break;
                    case "fixedProcTempUnits":
                        RefreshDependentItem("FixedProcessTemperature");
                        break;                    
                    case "MassFlowUnits":
                    case "VolumeFlowUnits":
                    case "ProcessTemperatureUnits":
                    case "VelocityFlowUnits":
                        RefreshDependentItem("PrimaryVariableAt4mA");
                        RefreshDependentItem("PrimaryVariableAt20mA");
                        break;
                    // A device-side update of a value item re-enables its units picker, undoing
                    // the DisableItem applied in UserValueChanged while that value was being
                    // edited.
                    case "FixedProcessDensity":
                        _DeviceWidget.EnableItem("FixedProcessDensityUnits");
                        break;   
                    case "pipeId":
                        _DeviceWidget.EnableItem("pipeIdUnits");						
                       break;             
                    case "FixedProcessTemperature":
                        _DeviceWidget.EnableItem("fixedProcTempUnits");
                        break;
                }

                if (eventArgs.Item.Name == "TransmitterMode")

                {
                    // A TransmitterMode value of 1 attaches the list stored under the
                    // "WithTempSensor" key, and any other value attaches the "WithOutTempSensor"
                    // list. Existing entries are removed first so the two lists never mix. If
                    // ProcessFluid is not an EnumDataItem, the as-cast yields null and the call
                    // throws into the catch below.
                    EnumerationDefinition extendedProcessFluidEnum =
                    Device.NDDADeviceConfiguration.GetEnumeration("processFluidEnumerationWithTempSensor");
                    EnumerationDefinition embeddedProcessFluidEnum =
                        Device.NDDADeviceConfiguration.GetEnumeration("processFluidEnumerationWithOutTempSensor");

                    EnumDataItem eItem = _DeviceWidget.GetItem("ProcessFluid") as EnumDataItem;

                    if (Convert.ToInt16(eventArgs.Item.Value) == 1)
                    {
                        eItem.RemoveAllEnumItems();
                        eItem.AttachEnumeration(extendedProcessFluidEnum);
                    }
                    else 
                    {
                        eItem.RemoveAllEnumItems();
                        eItem.AttachEnumeration(embeddedProcessFluidEnum);
                    }

                    _DeviceWidget.EnableItem("FixedProcessDensityUnits");
                }

                // Every device change that gets this far sets the wizard flags to (false, false,
                // true), the same state as when no edit is pending.
                SetButtonState(false);

            }
            catch (Exception x)
            {
                // Only the message is logged and the event is dropped, so the button reset above
                // is skipped for that change.
                log.Error("Exception capture in BasicSetupConfigurationMediator_8600D:: DeviceValueChanged(): " + x.Message);
            }
        }

        /// <summary>
        /// The hot flag is cleared only when the item exists and is hot, but RefreshAsync runs in
        /// every case, even for an unknown name. A change to one of the four units names calls this
        /// twice, so it requests two refreshes.
        /// </summary>
        public void RefreshDependentItem(string itemName)
        {
            DataItem di = this._DeviceWidget.GetItem(itemName);
            if (di != null)
            {
                if (di.IsHot)
                {
                    this._DeviceWidget.ClearHotItem(itemName);
                }
            }
            this._DeviceWidget.RefreshAsync();
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);

            // Only the widget with this exact name locks these four pickers, and it does so again
            // after each completed read. Other widget names leave them as the base handling set
            // them.
            if (_DeviceWidget.Name == "BasicSetupConfigurationWidget_Readonly")
            {
                _DeviceWidget.DisableItems(new string[] { 
                    "MassFlowUnits",  
                    "VolumeFlowUnits",
                    "VelocityFlowUnits",
                    "PrimaryMAOVariableCode",

                });
            }
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);

            /* UI logic 
            
            Disable dependant controls until an UserValueChanged event is received for the unit, density, temp and outputUnits controls.
            
            Disable controls dependant on earlier selects until controls ahead in the logic train have been selected by the user
            */

            if (eventArgs.Item.IsHot)
            {
                // A hot units or variable-code item locks the rest of the form around it. A hot
                // value item (pipeId, density, temperature) disables only its own units picker, so
                // the units cannot change while a number is being entered.
                switch (eventArgs.Item.Name)
                {
                    case "MassFlowUnits":
                    case "VolumeFlowUnits":
                    case "ProcessTemperatureUnits":
                    case "VelocityFlowUnits":
                        EnableDisableControl(eventArgs.Item.Name, true);
                        break;
                    case "pipeIdUnits":
                        EnableDisableControl(eventArgs.Item.Name, true);
                        break;
                    case "pipeId":
                        _DeviceWidget.DisableItem("pipeIdUnits");
                        break;
                    case "FixedProcessDensityUnits":
                        EnableDisableControl(eventArgs.Item.Name, true);
                        break;
                    case "FixedProcessDensity":
                        _DeviceWidget.DisableItem("FixedProcessDensityUnits");
                        break;
                    case "fixedProcTempUnits":
                        EnableDisableControl(eventArgs.Item.Name, true);             
                        break;
                    case "FixedProcessTemperature":
                        _DeviceWidget.DisableItem("fixedProcTempUnits");     
                        break;
                    case "PrimaryMAOVariableCode":
                        EnableDisableControl(eventArgs.Item.Name, true);               
                        break;                                 
                }
            }


            if (eventArgs.Item.IsHot == false)
            {
                // Once the item is no longer hot, the same names unlock. For example,
                // MassFlowUnits not hot calls EnableDisableControl with false, which enables all
                // 19 listed items and restores the wizard flags to (false, false, true). A value
                // item re-enables its units picker.
                switch (eventArgs.Item.Name)
                {
                    case "MassFlowUnits":
                    case "VolumeFlowUnits":
                    case "ProcessTemperatureUnits":
                    case "VelocityFlowUnits":
                        EnableDisableControl(eventArgs.Item.Name, false);
                        break;
                    case "pipeIdUnits":
                        EnableDisableControl(eventArgs.Item.Name, false);
                        break;
                    case "pipeId":
                        _DeviceWidget.EnableItem("pipeIdUnits");
                        break;
                    case "FixedProcessDensityUnits":
                        EnableDisableControl(eventArgs.Item.Name, false);
                        break;
                    case "FixedProcessDensity":
                        _DeviceWidget.EnableItem("FixedProcessDensityUnits");                        
                        break;
                    case "fixedProcTempUnits":
                        EnableDisableControl(eventArgs.Item.Name, false);                            
                        break;
                    case "FixedProcessTemperature":
                         _DeviceWidget.EnableItem("fixedProcTempUnits"); 
                        break;
                    case "PrimaryMAOVariableCode":
                        EnableDisableControl(eventArgs.Item.Name, false);
                        break;
                }
            }
        }

        /// <summary>
        /// Worked example with value true and "MassFlowUnits": the wizard flags become (false,
        /// false, false), and the loop disables the other 18 of the 19 names while MassFlowUnits
        /// stays enabled. A name that is not in the list leaves all 19 disabled.
        /// </summary>
        public void EnableDisableControl(string ControlName, bool value)
        {
                // The only control we dont want to disable is the control that was pushed by the user.
                List<string> ControlsToDisable = new List<string>(new string[] { 
                    "Tag_Str8",
                    "TransmitterMode",
                    "ProcessFluid",
                    "fixedProcTempUnits",
                    "FixedProcessTemperature",
                    "FixedProcessDensity",
                    "FixedProcessDensityUnits",
                    "ReferenceKFactor",
                    "FlangeType",
                    "pipeIdUnits",
                    "pipeId",
                    "MassFlowUnits",
                    "VolumeFlowUnits",
                    "ProcessTemperatureUnits",
                    "VelocityFlowUnits",
                    "PrimaryVariableAt4mA",
                    "PrimaryVariableAt20mA",
                    "Damping",
                    "PrimaryMAOVariableCode",
                    }
                );

                // With true, all three wizard flags are set to false. With false, the third flag
                // is set to true.
                if (value)
                {
                    SetButtonState(true);
                }
                else {

                    // Enable Wizard button
                    SetButtonState(false);
                }

                foreach (string c in ControlsToDisable)
                {

                    // The single & evaluates both sides but gives the same result as &&. When
                    // value is false, every item, including ControlName, goes to EnableItem.
                    if ((ControlName != c) & (value == true))
                    {
                        _DeviceWidget.DisableItem(c);
                    }
                    else
                    {
                        _DeviceWidget.EnableItem(c);
                    }
                }
        }

        /// <summary>
        /// Set the button state based on change in basic setup configuration widget 
        /// basic on which wizard is active
        /// There can be situation when same widget will linked to 2 different Wizards
        /// </summary>
        /// <param name="value"></param>
        public void SetButtonState(bool value)
        {

            //modify to search for the basic setup button by name - the rule of one button per PD was changed
            IDeviceWidget tempWidget = Device.Context.GetWidget("Task1CharacterizationWizard");
            // If the wizard widget cannot be found or is not a WizardWidget, nothing happens, so
            // calls made outside that wizard have no effect.
            if (tempWidget != null)
            {
                WizardWidget wizard = tempWidget.Widget as WizardWidget;
                if (wizard != null)
                {
                    if (value)
                    {
                        wizard.SetButtonState(false, false, false);
                    }
                    else
                    {
                        wizard.SetButtonState(false, false, true);
                    }
                }
            }
        }

    }
}
