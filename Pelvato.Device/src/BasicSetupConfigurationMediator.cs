/*
 * Drives the basic setup form and the setup wizard around it by reacting to device reads, device
 * value changes and user edits. Device value changes refresh or unlock dependent fields, reload
 * the process fluid choices when TransmitterMode changes, and on one feature combination rewrite
 * ActualCompensationMode on the device from four other device settings. User edits lock the rest
 * of the form while a unit or the PrimaryMAOVariableCode edit is pending, and unlock it again once
 * the edit is no longer pending. The wizard buttons are set through SetButtonState and
 * SetButtonValue, which act on whichever task wizard is open.
 */
using System;
using System.Linq;
using ProLink.Core.Client;
using ProLink.DeviceUI;
using NLog;
using ProLink.Controls;
using ProLink.Core;

namespace Pelvato.Device
{
    /// <summary>
    /// Widget Mediator for the basic setup configuration
    /// </summary>
    internal class BasicSetupConfigurationMediator : WidgetMediatorBase
    {
        /// <summary>
        /// NLog logger
        /// </summary>
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
     
        /// <summary>
        /// Primary constructor
        /// </summary>
        /// <param name="name">string models the name of the mediator</param>
        /// <param name="dataConfiguration">IDeviceWidget models the user control that refreshed data</param>
        /// <param name="widgetDefinition">WidgetDefinition models the user control that refreshed data</param>
        public BasicSetupConfigurationMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        /// <summary>
        /// Called by the widget when it is being initialized.  This can be 
        /// used to set initial screen settings, or to shut off/enable non-polled
        /// items.
        /// </summary>
        public override void InitializeSubscription()
        {
            // Adds no behavior of its own, so initialization is exactly that of
            // WidgetMediatorBase.
            base.InitializeSubscription();
        }

        /// <summary>
        /// Called after a device value changes.
        /// </summary>
        /// <param name="sender">Object that triggered the event.</param>
        /// <param name="eventArgs">Data detailing the item that changed as well as its new values.</param>
        public override void DeviceValueChanged(object sender, ProLink.Core.Client.DataItemEventArgs eventArgs)
        {
            // The base handler runs before any of the checks below, so they see the widget after
            // the base class has processed the change.
            base.DeviceValueChanged(sender, eventArgs);

            // Any exception in the handling below is logged with its message only and not
            // rethrown, so one failing step silently skips every later step, including the button
            // reset.
            try
            {
                // A changed unit on the device makes its value stale, so the matching value item
                // is refreshed. Any of the five flow or temperature unit items changes how the 4
                // mA and 20 mA range values read, so both are refreshed, which starts two widget
                // refreshes.
                switch (eventArgs.Item.Name)
                {
                    case "PipeIdUnits":
                        RefreshDependentItem("PipeId");
                        break;
                    case "FixedProcessDensityUnits":
                        RefreshDependentItem("FixedProcessDensity");
                        break;
                    case "FixedProcessTemperatureUnits":
                        RefreshDependentItem("FixedProcessTemperature");
                        break;
                    case "MassFlowUnits":
                    case "VolumeFlowUnits":
                    case "ProcessTemperatureUnits":
                    case "correctedVolumeFlowUnits":
                    case "VelocityFlowUnits":
                        RefreshDependentItem("PrimaryVariableAt4mA");
                        RefreshDependentItem("PrimaryVariableAt20mA");
                        break;

                    // When a value arrives from the device, its unit item is enabled again;
                    // UserValueChanged disables it while the value has a pending user edit.
                    case "FixedProcessDensity":          
                        _DeviceWidget.EnableItem("FixedProcessDensityUnits");
                        break;
                    case "PipeId":
                        _DeviceWidget.EnableItem("PipeIdUnits");
                        break;
                    case "FixedProcessTemperature":
                        _DeviceWidget.EnableItem("FixedProcessTemperatureUnits");
                        break;                      
                }

                // Runs after the switch, so a TransmitterMode change is handled even though the
                // switch has no case for it.
                if (eventArgs.Item.Name == "TransmitterMode")
                {
                    EnumerationDefinition ProcessFluidEnumerationWithTempSensor = ((ProLink.Core.Device)Device).NDDADeviceConfiguration.GetEnumeration("ProcessFluidEnumerationWithTempSensor");
                    EnumerationDefinition ProcessFluidEnumerationWithOutTempSensor = ((ProLink.Core.Device)Device).NDDADeviceConfiguration.GetEnumeration("ProcessFluidEnumerationWithOutTempSensor");

                    EnumDataItem dataItem = _DeviceWidget.GetItem("ProcessFluid") as EnumDataItem;

                    // Only a TransmitterMode of exactly 1 selects the list with a temperature
                    // sensor; every other value, including 0, selects the list without one.
                    if (Convert.ToInt16(eventArgs.Item.Value) == 1)
                    {
                        // The list is emptied before attaching, so ProcessFluid only offers the
                        // entries of the enumeration picked for the current mode.
                        dataItem.RemoveAllEnumItems();
                        dataItem.AttachEnumeration(ProcessFluidEnumerationWithTempSensor);
                    }

                    else       //without temperature sensor
                    {
                        dataItem.RemoveAllEnumItems();
                        dataItem.AttachEnumeration(ProcessFluidEnumerationWithOutTempSensor);
                    }
                    // FixedProcessDensityUnits is enabled in both branches, after the process
                    // fluid list has been rebuilt.
                    _DeviceWidget.EnableItem("FixedProcessDensityUnits");
                }

                // Checked on every device value change, not only for particular items, so
                // ActualCompensationMode is recomputed and written after each change while IsHart
                // is off and Is8800DHR7_v116 is on.
                if ((Device.IsFeatureEnabled("IsHart") == false) && (Device.IsFeatureEnabled("Is8800DHR7_v116") == true))
                {
                    SetValueToRead();
                }

                // Passing false restores the wizard buttons after each device change instead of
                // leaving them all off; see SetButtonValue for which buttons come back.
                SetButtonState(false);
            }
            catch (Exception ex)
            {
                log.Error("Exception captured in BasicSetupConfigurationMediator:: " + "DeviceValueChanged(): " + ex.Message);
            }
        }

        /// <summary>
        /// Takes care of unit and value of flow refresh issue on Basic setup
        /// </summary>
        /// <param name="itemName">string models an item.</param>       
        public void RefreshDependentItem(string itemName)
        {
            // The named item is looked up on this widget; a missing item is skipped, but the whole
            // widget is still refreshed.
            DataItem item = _DeviceWidget.GetItem(itemName);
            if (item != null && item.IsHot)
                _DeviceWidget.ClearHotItem(itemName);

            // The refresh is started asynchronously, so updated values may not be on the form yet
            // when this method returns.
            _DeviceWidget.RefreshAsync();
        }

        /// <summary>
        /// Called after items have been read from the device.
        /// </summary>
        /// <param name="source">Object that generated the call.</param>
        /// <param name="eventArgs">Data about which items were read.</param>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            // The device is cast to the concrete ProLink.Core.Device to reach its Identity; the
            // item disabling below runs after the base has handled the read.
            base.AfterReadItems(source, eventArgs);

            // For these two device type codes, ActualCompensationMode is disabled after every
            // read.
            if (((ProLink.Core.Device)Device).Identity.DeviceTypeCode == 58 || ((ProLink.Core.Device)Device).Identity.DeviceTypeCode == 115)
            {
                _DeviceWidget.DisableItems(new string[] { "ActualCompensationMode" });
            }

            // The read-only variant of this widget keeps its unit and PrimaryMAOVariableCode
            // selectors disabled after each read.
            if (_DeviceWidget.Name == "BasicSetupConfigurationWidget_Readonly")
            {
                _DeviceWidget.DisableItems(new string[] {"MassFlowUnits", "VolumeFlowUnits" ,"VelocityFlowUnits", "PrimaryMAOVariableCode"});
            }      
        }

        /// <summary>
        /// Called after the user changes the value of the item's editor control.
        /// </summary>
        /// <param name="sender">Object that triggered the event.</param>
        /// <param name="eventArgs">Arguments detailing the item that sent the event and its value.</param>
        public override void UserValueChanged(object sender, ProLink.Core.Client.DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);

            // The hot and not-hot branches are exclusive, so each user edit takes exactly one of
            // them.
            if (eventArgs.Item.IsHot)
            {
                // While a unit item or PrimaryMAOVariableCode has a pending edit, every other
                // field on the form is locked and the wizard buttons are turned off. While one of
                // the three value items has a pending edit, only its own unit is locked, so value
                // and unit can't both be edited at once.
                switch (eventArgs.Item.Name)
                {
                    case "MassFlowUnits":
                    case "VolumeFlowUnits":
                    case "ProcessTemperatureUnits":
                    case "correctedVolumeFlowUnits":
                    case "VelocityFlowUnits":
                    case "PipeIdUnits":
                    case "FixedProcessDensityUnits":
                    case "FixedProcessTemperatureUnits":
                    case "PrimaryMAOVariableCode":
                        EnableDisableControl(eventArgs.Item.Name, true);
                        break;
                    case "PipeId":
                        _DeviceWidget.DisableItem("PipeIdUnits");
                        break;
                    case "FixedProcessDensity":
                        _DeviceWidget.DisableItem("FixedProcessDensityUnits");
                        break;
                    case "FixedProcessTemperature":
                        _DeviceWidget.DisableItem("FixedProcessTemperatureUnits");
                        break;
                }
            }

            // Once the item is no longer hot, the locks set by the branch above are undone for the
            // same item name.
            if (eventArgs.Item.IsHot == false)
            {
                switch (eventArgs.Item.Name)
                {
                    case "MassFlowUnits":
                    case "VolumeFlowUnits":
                    case "ProcessTemperatureUnits":
                    case "correctedVolumeFlowUnits":
                    case "VelocityFlowUnits":
                    case "PipeIdUnits":
                    case "FixedProcessDensityUnits":
                    case "FixedProcessTemperatureUnits":
                    case "PrimaryMAOVariableCode":
                        EnableDisableControl(eventArgs.Item.Name, false);
                        break;
                    case "PipeId":
                        _DeviceWidget.EnableItem("PipeIdUnits");
                        break;
                    case "FixedProcessDensity":
                        _DeviceWidget.EnableItem("FixedProcessDensityUnits");
                        break;
                    case "FixedProcessTemperature":
                        _DeviceWidget.EnableItem("FixedProcessTemperatureUnits");
                        break;

                }
            }
        }

        /// <summary>
        /// With value true, every listed item except ControlName is disabled, ControlName itself
        /// stays enabled, and all wizard buttons are turned off. With value false, all 23 listed
        /// items are enabled and the buttons are restored. Example: ("PipeIdUnits", true) disables
        /// 22 items and leaves PipeIdUnits editable.
        /// </summary>
        public void EnableDisableControl(string ControlName, bool value)
        {
            string[] strArray = { "Tag_Str8", "ActualCompensationMode", "ProcessFluidmv", "TransmitterMode", "ProcessFluid", "FixedProcessTemperatureUnits", "FixedProcessTemperature", "FixedProcessDensity",
                                  "ReferenceKFactor", "FlangeType", "PipeIdUnits", "PipeId", "MassFlowUnits", "VolumeFlowUnits", "ProcessTemperatureUnits", "correctedVolumeFlowUnits", "VelocityFlowUnits",
                                  "PrimaryVariableAt4mA", "PrimaryVariableAt20mA", "Damping", "PrimaryMAOVariableCode", "FixedProcessDensityUnits", "WettedMaterial" };
            if(value)
            {
                SetButtonState(true);
            }
            else
            {
                 SetButtonState(false);
            }
            foreach (string str in strArray)
            {
                // When value is false the condition fails for every name, so the loop enables the
                // whole list, including ControlName.
                if(ControlName != str && value)
                {
                    _DeviceWidget.DisableItem(str);
                }
                else
                {
                    _DeviceWidget.EnableItem(str);
                }
            }
        }

        /// <summary>
        /// The characterization wizard is checked first. The device setup wizard is used only when
        /// the characterization wizard isn't open, and nothing happens when neither is.
        /// </summary>
        public void SetButtonState(bool value)
        {
            IDeviceWidget characterizationWidget = Device.Context.GetWidget("Task1CharacterizationWizard");
            IDeviceWidget deviceSetupWidget = Device.Context.GetWidget("Task1DeviceSetupWizard");

            if (characterizationWidget != null)
            {
                SetButtonValue(value, characterizationWidget);
            }
            else if (deviceSetupWidget != null)
            {
                SetButtonValue(value, deviceSetupWidget);
            }
        }

        /// <summary>
        /// Back is turned off in every case. True turns off Finish and Next as well. False turns
        /// Finish and Next on when ProcessAndMeterWidget is open. Otherwise it turns on only Next,
        /// and it changes nothing when the wizard is Task1DeviceSetupWizard.
        /// </summary>
        public void SetButtonValue(bool value, IDeviceWidget deviceSetupWidget)
        {
            if (deviceSetupWidget != null)
            {
                WizardWidget wizWidget = deviceSetupWidget.Widget as WizardWidget;
                if (wizWidget != null)
                {
                    if (value)
                    {
                        wizWidget.SetButtonState(FinishButtonState: false, BackButtonState: false, NextButtonState: false);
                    }
                    else
                    {
                        IDeviceWidget processAndMeterWidget = Device.Context.GetWidget("ProcessAndMeterWidget");
                        if (processAndMeterWidget != null)
                        {
                            wizWidget.SetButtonState(FinishButtonState: true, BackButtonState: false, NextButtonState: true);
                        }
                        else
                        {
                            if (deviceSetupWidget.Name != "Task1DeviceSetupWizard")
                                wizWidget.SetButtonState(FinishButtonState: false, BackButtonState: false, NextButtonState: true);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Reads the current settings from the device and writes ActualCompensationMode according
        /// to DesiredCompensation. Combinations matched by no branch write nothing, so the device
        /// keeps its previous value.
        /// </summary>
        public void SetValueToRead()
        {
            int nTemperatureMode = Device.ReadValue<int>("TemperatureMode");
            int nProcessFluid = Device.ReadValue<int>("ProcessFluidmv");
            int nDesiredCompensation = Device.ReadValue<int>("DesiredCompensation");
            int nPressureMode = Device.ReadValue<int>("PressureMode");
            int nExternalPressureSource = Device.ReadValue<int>("ExternalPressureSource");
            int Value;

            switch (nDesiredCompensation)
            {
                // Without compensation, a ProcessFluidmv of 0, 1 or 2 resets the mode to 0; any
                // other fluid value leaves it unchanged.
                case 0:
                    if (nProcessFluid == 0 || nProcessFluid == 1 || nProcessFluid == 2)
                        Device.Write("ActualCompensationMode", (int)0);
                    break;

                case 1:
                    if (nTemperatureMode == (int)TemperatureMode.Without_RTD)
                    {
                        if (nProcessFluid == 0 || nProcessFluid == 1 || nProcessFluid == 2)
                            Device.Write("ActualCompensationMode", (int)0);
                    }
                    else
                    {
                        // Any temperature mode other than Without_RTD takes this branch. Fluid 1
                        // gives 0 and every other fluid gives 1; for example, fluid 2 writes 1.
                        Value = (nProcessFluid == 1) ? (int)0 : (int)1;
                        Device.Write("ActualCompensationMode", Value);
                    }
                    break;
                case 2:
                    if (nPressureMode == 0)
                    {
                        if (nProcessFluid == 0 || nProcessFluid == 1 || nProcessFluid == 2)
                            Device.Write("ActualCompensationMode", (int)0);
                    }

                    else if ((nPressureMode == 1) || (nPressureMode == 2))
                    {
                        // Pressure modes 1 and 2 give 0 for fluids 0 and 1, and 2 otherwise. Other
                        // pressure modes write nothing.
                        Value = (nProcessFluid == 0 || nProcessFluid == 1) ? (int)0 : (int)2;
                        Device.Write("ActualCompensationMode", Value);
                    }
                    break;
                case 3:
                    // Unlike case 1, the With_RTD branch below is tested explicitly, so a
                    // temperature mode that is neither value writes nothing.
                    if (nTemperatureMode == (int)TemperatureMode.Without_RTD)
                    {
                        if (nPressureMode == 0)
                        {
                            if (nProcessFluid == 0 || nProcessFluid == 1 || nProcessFluid == 2)
                                Device.Write("ActualCompensationMode", (int)0);
                        }

                        else if ((nPressureMode == 1 || nPressureMode == 2))
                        {
                            Value = (nProcessFluid == 0 || nProcessFluid == 1) ? (int)0 : (int)2;
                            Device.Write("ActualCompensationMode", Value);
                        }
                    }

                    else if (nTemperatureMode == (int)TemperatureMode.With_RTD)
                    {
                        if (nPressureMode == 0)
                        {
                            Value = (nProcessFluid == 1) ? (int)0 : (int)1;
                            Device.Write("ActualCompensationMode", Value);
                        }
                        else if (nPressureMode == 1 || nPressureMode == 2)
                        {
                            // With an RTD and pressure mode 1 or 2, fluid 0 writes 1, fluid 1
                            // writes 0, and any other fluid writes 3. For example, pressure mode 2
                            // with fluid 2 writes 3.
                            if (nProcessFluid == 0)
                            {
                                Device.Write("ActualCompensationMode", 1);
                            }

                            else if (nProcessFluid == 1)
                            {
                                Device.Write("ActualCompensationMode", 0);
                            }

                            else
                            {
                                Device.Write("ActualCompensationMode", 3);
                            }

                        }
                    }
                    break;
                default:
                    break;
            }
        }
    }
}
