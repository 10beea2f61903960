/*
 * Widget mediators that adjust a device configuration screen in response to user edits, widget
 * activation and completed item reads. The frequency output and input mediators change which
 * scaling fields are editable when the scaling method changes. The channel mediator preselects a
 * channel configuration entry from the device's channel B and C assignments. The power and
 * discrete output mediators enable items from assignment values and the device type code after
 * each read. The two discrete input mediators share one set of device variables: after a read each
 * checks its own checkboxes from those values, and on a user change each disables or re-enables
 * the matching checkbox on the other input.
 */
using System;
using System.Collections.Generic;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using GALRAVIO.Device;

namespace ProLink.DeviceUI
{

    /// <summary>
    /// Reacts only to the frequency output scaling method; every other item change goes to the base
    /// handler unchanged.
    /// </summary>
    public class ConfigIOFOMediator : WidgetMediatorBase, IWidgetMediator
    {

        // Frequency output scaling dropdown box
        const string FreqOutPutScaling = "FrequencyOutputScalingMethod";
        /// <summary>
        /// Item names of the four fields whose enabled state follows the scaling method: two rate
        /// fields and two pulse-ratio fields.
        /// </summary>
        const string FOFlowRate = "FrequencyOutputFlowrate";
        const string FOFrequency = "FrequencyOutputFrequency";
        const string UnitPerPulses = "FrequencyOutputUnitsPerPulse";
        const string PulsesPerUnit = "FrequencyOutputPulsesPerUnit";

        /// <summary>
        /// No extra setup; all state lives in the base mediator and the constant item names.
        /// </summary>
        public ConfigIOFOMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {


        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {

            // The check is on the item name, so the toggling runs only when the scaling dropdown
            // itself was edited, not when one of the four dependent fields was.
            if (eventArgs.Item.Name == FreqOutPutScaling)
            {

                // Each Enable/Disable pair is keyed to one scaling value, and between them the two
                // lists name all four fields. For value 0 the enable list holds flow rate and
                // frequency and the disable list holds both pulse fields.
                _DeviceWidget.EnableIfValueEqualsTo<int>(FreqOutPutScaling, 0, new string[] { FOFlowRate, FOFrequency });
                _DeviceWidget.DisableIfValueEqualsTo<int>(FreqOutPutScaling, 0, new string[] { PulsesPerUnit, UnitPerPulses });

                // For value 1 only units per pulse is in the enable list; the other three fields
                // are in the disable list.
                _DeviceWidget.EnableIfValueEqualsTo<int>(FreqOutPutScaling, 1, new string[] {  UnitPerPulses });
                _DeviceWidget.DisableIfValueEqualsTo<int>(FreqOutPutScaling, 1, new string[] { PulsesPerUnit, FOFlowRate, FOFrequency });
        
                // For value 2 only pulses per unit is in the enable list. A value outside 0 to 2
                // matches none of the three pairs.
                _DeviceWidget.EnableIfValueEqualsTo<int>(FreqOutPutScaling, 2, new string[] { PulsesPerUnit});
                _DeviceWidget.DisableIfValueEqualsTo<int>(FreqOutPutScaling, 2, new string[] { UnitPerPulses, FOFlowRate, FOFrequency });
            }

            // The base handler runs for every item, after the enable and disable lists above have
            // been applied.
            base.UserValueChanged(sender, eventArgs);
        }

       
    }

    /// <summary>
    /// Same logic as the frequency output mediator, applied to the frequency input item names.
    /// </summary>
    public class ConfigIOFIMediator : WidgetMediatorBase, IWidgetMediator
    {
        //frequency input
        const string FIScalingMethod = "FrequencyInputScalingMethod";
        /// <summary>
        /// These constants reuse the output mediator's names, but they are scoped to this class and
        /// point at the input items.
        /// </summary>
        const string FIFlowRate = "FrequencyInputFlowrate";
        const string FIFrequency = "FrequencyInputFrequency";
        const string UnitPerPulses = "FrequencyInputUnitsPerPulse";
        const string PulsesPerUnit = "FrequencyInputPulsesPerUnit";

        public ConfigIOFIMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {


        }

        /// <summary>
        /// Only a change of the input scaling method triggers the toggling below; other items go
        /// straight to base.
        /// </summary>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {

            if (eventArgs.Item.Name == FIScalingMethod)
            {

                // Value 0 puts flow rate and frequency in the enable list and both pulse fields in
                // the disable list.
                _DeviceWidget.EnableIfValueEqualsTo<int>(FIScalingMethod, 0, new string[] { FIFlowRate, FIFrequency });
                _DeviceWidget.DisableIfValueEqualsTo<int>(FIScalingMethod, 0, new string[] { PulsesPerUnit, UnitPerPulses }); ;

                // Value 1 enables units per pulse alone and value 2 enables pulses per unit alone;
                // each matching disable list names the remaining three fields.
                _DeviceWidget.EnableIfValueEqualsTo<int>(FIScalingMethod, 1, new string[] {  UnitPerPulses });
                _DeviceWidget.DisableIfValueEqualsTo<int>(FIScalingMethod, 1, new string[] { PulsesPerUnit, FIFlowRate, FIFrequency });

                _DeviceWidget.EnableIfValueEqualsTo<int>(FIScalingMethod, 2, new string[] { PulsesPerUnit});
                _DeviceWidget.DisableIfValueEqualsTo<int>(FIScalingMethod, 2, new string[] { UnitPerPulses, FIFlowRate, FIFrequency });
            }

            // The base handler is called last, for every item.
            base.UserValueChanged(sender, eventArgs);
        }


    }

    /// <summary>
    /// Preselects the channel configuration enum from the device's current channel B and C
    /// assignments when the widget becomes active; reads and deactivation are left to the base.
    /// </summary>
    public class ConfigIO2700CChannelsMediator : WidgetMediatorBase, IWidgetMediator
    {
        /// <summary>
        /// Typed view of the base Device, needed for the channel assignment getters; set once in
        /// the constructor.
        /// </summary>
        private readonly GALRAVIODevice _Device = null;
        /// <summary>
        /// Holds the preselected enum index as text, "0" to "7", after activation. It keeps its
        /// previous value, initially empty, when no assignment pair matches.
        /// </summary>
        public string channelbprev = "";
        public ConfigIO2700CChannelsMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
            // The as-cast yields null when the device is not an GALRAVIODevice. The assignment getters
            // used later would then fail.
            _Device = (this.Device as GALRAVIODevice);
        }
        /// <summary>
        /// Base activation runs before ChannelConfigItems is looked up.
        /// </summary>
        public override void OnWidgetActivate()
        {
            base.OnWidgetActivate();
            EnumDataItem outputitems = _DeviceWidget.GetItem("ChannelConfigItems") as EnumDataItem;
            // If the item is missing or is not an EnumDataItem, activation ends with nothing
            // preselected.
            if (outputitems == null)
            {
                return;
            }
            else
            {

                // Each branch reads both assignments from the device again. The (B, C) pairs map
                // to indices as (3,1) gives 0, (3,4) gives 1, (3,5) gives 2, (1,1) gives 3, (1,4)
                // gives 4, (1,5) gives 5, (4,4) gives 6 and (4,5) gives 7; for example, B = 1 and
                // C = 4 selects index 4.
                if (_Device.GetChannelBAssignment() == 3 && _Device.GetChannelCAssignment() == 1)
                {
                    // Every branch sets the enum's user value and channelbprev together, so
                    // channelbprev matches the preselected index.
                    outputitems.SetUserValue(0);
                    channelbprev = "0";
                }
                else if (_Device.GetChannelBAssignment() == 3 && _Device.GetChannelCAssignment() == 4)
                {
                    outputitems.SetUserValue(1);
                    channelbprev = "1";
                }
                else if (_Device.GetChannelBAssignment() == 3 && _Device.GetChannelCAssignment() == 5)
                {
                    outputitems.SetUserValue(2);
                    channelbprev = "2";
                }
                else if (_Device.GetChannelBAssignment() == 1 && _Device.GetChannelCAssignment() == 1)
                {
                    outputitems.SetUserValue(3);
                    channelbprev = "3";
                }
                else if (_Device.GetChannelBAssignment() == 1 && _Device.GetChannelCAssignment() == 4)
                {
                    outputitems.SetUserValue(4);
                    channelbprev = "4";
                }
                else if (_Device.GetChannelBAssignment() == 1 && _Device.GetChannelCAssignment() == 5)
                {
                    outputitems.SetUserValue(5);
                    channelbprev = "5";
                }
                else if (_Device.GetChannelBAssignment() == 4 && _Device.GetChannelCAssignment() == 4)
                {
                    outputitems.SetUserValue(6);
                    channelbprev = "6";
                }
                else if (_Device.GetChannelBAssignment() == 4 && _Device.GetChannelCAssignment() == 5)
                {
                    // This is the last pair checked. Any other combination, such as B = 4 with C =
                    // 1, falls through every branch and leaves both the enum and channelbprev
                    // unchanged.
                    outputitems.SetUserValue(7);
                    channelbprev = "7";
                }
            }
        }

        /// <summary>
        /// Adds nothing to base deactivation.
        /// </summary>
        public override void OnWidgetDeactivate()
        {
            base.OnWidgetDeactivate();
        }

        /// <summary>
        /// Adds nothing to base handling of read results.
        /// </summary>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
        }
    }

    /// <summary>
    /// After each read, hides the first frequency output mode choice and ties each channel's power
    /// item to that channel's type assignment.
    /// </summary>
    public class ConfigIOFOPowerMediator : WidgetMediatorBase, IWidgetMediator
    {
        public ConfigIOFOPowerMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {


        }

        /// <summary>
        /// Customize runs after the base handler on every completed read, so its changes are
        /// reapplied each time.
        /// </summary>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);

            Customize();
        }

        private void Customize()
        {
            // A missing item or a non-enum item gives null, and the hiding step is skipped.
            EnumDataItem modeEnum = _DeviceWidget.GetItem("FrequencyOutputMode") as EnumDataItem;
            // Entry 0 of the mode enum has Visible set to false rather than being removed from the
            // enum.
            if (modeEnum != null)
            {
                (modeEnum.GetEnumItem(0) as EnumItem).Visible = false;
            }

            // Channel B power is enabled or disabled depending on whether the device value of
            // OutputChannelBTypeAssignment equals 1.
            _DeviceWidget.EnableOrDisableIfDeviceValueEqualsTo<int>("OutputChannelBTypeAssignment", 1, new string[] { "ChannelBPower" });
            // The same rule applies to channel C, with its own assignment item and power item.
            _DeviceWidget.EnableOrDisableIfDeviceValueEqualsTo<int>("OutputChannelCTypeAssignment", 1, new string[] { "ChannelCPower" });

        }

    }

    /// <summary>
    /// After each read, sets the channel B and C power items from the channel assignments, with a
    /// device type code that also enables channel B.
    /// </summary>
    public class ConfigIODOPowerMediator : WidgetMediatorBase, IWidgetMediator
    {
        /// <summary>
        /// Set in the constructor by casting the base device, and used for the channel assignment
        /// getters.
        /// </summary>
        private readonly GALRAVIODevice _Device = null;
        public ConfigIODOPowerMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
            _Device = (this.Device as GALRAVIODevice);
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            Customize();
        }

        private void Customize()
        {
            // Both assignments are read from the device on each call.
            int bAssignment = _Device.GetChannelBAssignment();
            int cAssignment = _Device.GetChannelCAssignment();
            // Channel B power is enabled when B is assigned 4 or the device type code is 22. For
            // example, B = 1 on a device with code 22 still enables it, while B = 1 with any other
            // code disables it.
            bool enable = (bAssignment == 4) || (this.Device.Identity.DeviceTypeCode == 22);
            _DeviceWidget.EnableOrDisableItems(enable, "ChannelBPower");

            // The enable and disable calls use the same item and the value 4 with opposite tests,
            // so channel C power is enabled for a device value of 4 and disabled for any other
            // value.
            _DeviceWidget.EnableIfDeviceValueEqualsTo<int>("OutputChannelCTypeAssignment", 4, new string[] { "ChannelCPower" });
            _DeviceWidget.DisableIfDeviceValueNotEqualsTo<int>("OutputChannelCTypeAssignment", 4, new string[] { "ChannelCPower" });
        }
    }

    /// <summary>
    /// After each read, enables or disables the polarity and assignment items of two discrete
    /// outputs, based on the channel assignments and the device type code.
    /// </summary>
    public class ConfigDOProcessVarMediator : WidgetMediatorBase, IWidgetMediator
    {
        private readonly GALRAVIODevice _Device = null;

        public ConfigDOProcessVarMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
            _Device = (this.Device as GALRAVIODevice);
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);

            Customize();
        }

        private void Customize()
        {
            // Both assignments are read fresh from the device on each call.
            int bAssignment = _Device.GetChannelBAssignment();
            int cAssignment = _Device.GetChannelCAssignment();

            // Discrete output 1 is enabled when channel B is assigned 4 or the type code is 65 or
            // 22.
            bool enable = bAssignment == 4 || this.Device.Identity.DeviceTypeCode == 65 || (this.Device.Identity.DeviceTypeCode == 22);
            _DeviceWidget.EnableOrDisableItems(enable, "DiscreteOutput1Polarity", "DiscreteOutput1Assignment");

            // The enable flag is reused for output 2, which has a different rule: channel C must
            // be 4 or the type code must be 65. On a code 22 device with C = 1, output 1 is
            // enabled and output 2 is disabled.
            enable = cAssignment == 4 || (this.Device.Identity.DeviceTypeCode == 65);
            // The polarity and assignment items of each output are switched together.
            _DeviceWidget.EnableOrDisableItems(enable, "DiscreteOutput2Polarity", "DiscreteOutput2Assignment");
        }
    }

    /// <summary>
    /// First discrete input: checks its checkboxes for functions whose device variable holds
    /// DIAState.B, and keeps them in step with the second input's checkboxes.
    /// </summary>
    public class ConfigDI1SetupMediator : WidgetMediatorBase, IWidgetMediator
    {

        /// <summary>
        /// Maps checkbox control names to device variable names; it holds 11 entries and is built
        /// once per mediator.
        /// </summary>
        private readonly Dictionary<string, string> _InputVariable;

        public ConfigDI1SetupMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
            _InputVariable = new Dictionary<string, string>();
            // Keys are control names looked up with GetControl; values are the device items read
            // in Customize.
            _InputVariable.Add("CHKDIAStartSensorZero", "DIAStartSensorZero");
            _InputVariable.Add("CHKDIAStartStopAllTotalization", "DIAStartStopAllTotalization");
            _InputVariable.Add("CHKDIAResetMassTotal", "DIAResetMassTotal");
            _InputVariable.Add("CHKDIAResetVolumeTotal", "DIAResetVolumeTotal");
            _InputVariable.Add("CHKDIAResetGasStdVolumeTotal", "DIAResetGasStdVolumeTotal");
            _InputVariable.Add("CHKDIAResetAllTotals", "DIAResetAllTotals");
            _InputVariable.Add("CHKDIAResetAPIRefStdVolumeTotal", "DIAResetAPIRefStdVolumeTotal");
            _InputVariable.Add("CHKDIAIncrementCurrentEDCurve", "DIAIncrementCurrentEDCurve");
            _InputVariable.Add("CHKDIAResetEDRefCorrectedVolumeTotal", "DIAResetEDRefCorrectedVolumeTotal");
            _InputVariable.Add("CHKDIAResetEDNetMassTotal", "DIAResetEDNetMassTotal");
            _InputVariable.Add("CHKDIAResetEDNetVolumeTotal", "DIAResetEDNetVolumeTotal");
        }

        /// <summary>
        /// Each completed read refreshes the checkboxes from the device before the hot items are
        /// cleared.
        /// </summary>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);

            Customize();
            // Clearing comes after Customize, so entries for source "Screen" are cleared after the
            // checkboxes have been set from device values.
            _DeviceWidget.ClearHotItemsBySource("Screen");
        }
        /// <summary>
        /// 根据强交互变量的值进行找出对应的开关在设备中
        /// </summary>
        private void Customize()
        {
            // One device read is made for each mapped variable, giving 11 reads per refresh.
            foreach (var variable in _InputVariable)
            {
                ItemValueResult result = null;
                DiagnosticInfo diagInfo;
                // If the read status is not good, or the result or its value is null, the entry is
                // skipped and its checkbox stays as it was.
                if (StatusCode.IsGood(Device.Read(new OperationContext(), new Item(variable.Value), out result, out diagInfo)) && result != null && result.Value != null)
                {
                    // A control that is missing or is not a ProLinkCheckBox is skipped.
                    ProLinkCheckBox param = _DeviceWidget.GetControl(variable.Key) as ProLinkCheckBox;
                    if (param != null)
                    {
                        // The second input reads the same variables but checks on DIAState.C. So a
                        // variable holding B checks this box, one holding C checks the other
                        // input's box, and any other value leaves both unchecked.
                        if (Convert.ToInt32(result.Value) == (int)DIAState.B)
                        {
                            param.SetDataItemChecked(true);
                            // The background is reset in both branches, whether the box ends up
                            // checked or not.
                            param.SetBackgroundempty();
                        }
                        else
                        {
                            param.SetDataItemChecked(false);
                            param.SetBackgroundempty();
                        }
                    }
                }
            }


        }

        /// <summary>
        /// Base handling runs first; the cross-update below applies only while the changed item is
        /// enabled.
        /// </summary>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            // A change on a disabled item leaves the other input's checkboxes untouched.
            if (Convert.ToBoolean(eventArgs.Item.Enabled))
            {
                // Each first-input checkbox has one second-input counterpart for the same
                // function. Names without a case pass through with no cross-update.
                switch (eventArgs.Item.Name)
                {
                    case "CHKDIAStartSensorZero"://Start Sensor Zero
                        // The item's value is read as a bool: true disables the counterpart and
                        // false re-enables it, so a checked function keeps its counterpart
                        // disabled until it is unchecked.
                        if (Convert.ToBoolean(eventArgs.Item.Value))//相互禁用，根据强交互变量进行判断
                        {
                            SetDI2CheckBoxDisable(false, "CHKDI2StartSensorZero");//B-->C
                        }
                        else
                        {
                            SetDI2CheckBoxDisable(true, "CHKDI2StartSensorZero");//B-->C
                        }
                        break;

                    // Same pattern: checking this box disables the second input's box for the same
                    // function.
                    case "CHKDIAStartStopAllTotalization"://Start / Stop All Totalization
                        if (Convert.ToBoolean(eventArgs.Item.Value))
                        {
                            SetDI2CheckBoxDisable(false, "CHKDI2StartStopAllTotalization");
                        }
                        else
                        {
                            SetDI2CheckBoxDisable(true, "CHKDI2StartStopAllTotalization");
                        }
                        break;
                    case "CHKDIAResetMassTotal": //Reset Mass Total
                        if (Convert.ToBoolean(eventArgs.Item.Value))
                        {
                            SetDI2CheckBoxDisable(false, "CHKDI2ResetMassTotal");
                        }
                        else
                        {
                            SetDI2CheckBoxDisable(true, "CHKDI2ResetMassTotal");
                        }
                        break;
                    case "CHKDIAResetVolumeTotal"://Reset Volume Total
                        if (Convert.ToBoolean(eventArgs.Item.Value))
                        {
                            SetDI2CheckBoxDisable(false, "CHKDI2ResetVolumeTotal");
                        }
                        else
                        {
                            SetDI2CheckBoxDisable(true, "CHKDI2ResetVolumeTotal");
                        }
                        break;
                    case "CHKDIAResetGasStdVolumeTotal"://Reset Gas Std Volume Total
                        if (Convert.ToBoolean(eventArgs.Item.Value))
                        {
                            SetDI2CheckBoxDisable(false, "CHKDI2ResetGasStdVolumeTotal");
                        }
                        else
                        {
                            SetDI2CheckBoxDisable(true, "CHKDI2ResetGasStdVolumeTotal");
                        }
                        break;
                    case "CHKDIAResetAllTotals"://Reset All Totals
                        if (Convert.ToBoolean(eventArgs.Item.Value))
                        {
                            SetDI2CheckBoxDisable(false, "CHKDI2ResetAllTotals");
                        }
                        else
                        {
                            SetDI2CheckBoxDisable(true, "CHKDI2ResetAllTotals");
                        }
                        break;
                    case "CHKDIAResetAPIRefStdVolumeTotal"://Reset API Ref Std Volume Total
                        if (Convert.ToBoolean(eventArgs.Item.Value))
                        {
                            SetDI2CheckBoxDisable(false, "CHKDI2ResetAPIRefStdVolumeTotal");
                        }
                        else
                        {
                            SetDI2CheckBoxDisable(true, "CHKDI2ResetAPIRefStdVolumeTotal");
                        }
                        break;
                    case "CHKDIAIncrementCurrentEDCurve"://Cyclce Through Density Curves
                        if (Convert.ToBoolean(eventArgs.Item.Value))
                        {
                            SetDI2CheckBoxDisable(false, "CHKDI2IncrementCurrentEDCurve");
                        }
                        else
                        {
                            SetDI2CheckBoxDisable(true, "CHKDI2IncrementCurrentEDCurve");
                        }
                        break;
                    case "CHKDIAResetEDRefCorrectedVolumeTotal"://Reset Corrected Ref Volume Total
                        if (Convert.ToBoolean(eventArgs.Item.Value))
                        {
                            SetDI2CheckBoxDisable(false, "CHKDI2ResetEDRefCorrectedVolumeTotal");
                        }
                        else
                        {
                            SetDI2CheckBoxDisable(true, "CHKDI2ResetEDRefCorrectedVolumeTotal");
                        }
                        break;
                    case "CHKDIAResetEDNetMassTotal"://Reset Net Mass Total
                        if (Convert.ToBoolean(eventArgs.Item.Value))
                        {
                            SetDI2CheckBoxDisable(false, "CHKDI2ResetEDNetMassTotal");
                        }
                        else
                        {
                            SetDI2CheckBoxDisable(true, "CHKDI2ResetEDNetMassTotal");
                        }
                        break;
                }

            }
         
        }
        /// <summary>
        /// Despite its name, the flag goes straight to SetDataItemEnabled: true enables the named
        /// checkbox and false disables it. The name is resolved with GetControl on this widget.
        /// </summary>
        private void SetDI2CheckBoxDisable(bool value, string name)
        {
            ProLinkCheckBox param = _DeviceWidget.GetControl(name) as ProLinkCheckBox;
            param.SetDataItemEnabled(value);
        }
    }

    /// <summary>
    /// Second discrete input, mirroring the first: checks boxes whose device variable holds
    /// DIAState.C, and keeps the first input's checkboxes in step.
    /// </summary>
    public class ConfigDI2SetupMediator : WidgetMediatorBase, IWidgetMediator
    {
        /// <summary>
        /// Null until the first completed read; Customize is called only from AfterReadItems, after
        /// the map is filled.
        /// </summary>
        private Dictionary<string, string> _InputVariable;
        public ConfigDI2SetupMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            // A new dictionary is built on each read, so the Add calls never meet an existing key,
            // which Dictionary.Add would reject with an exception.
            _InputVariable = new Dictionary<string, string>();
            // Keys are this input's checkbox names, but the values are the same DIA variables the
            // first input mediator reads.
            _InputVariable.Add("CHKDI2StartSensorZero", "DIAStartSensorZero");
            _InputVariable.Add("CHKDI2StartStopAllTotalization", "DIAStartStopAllTotalization");
            _InputVariable.Add("CHKDI2ResetMassTotal", "DIAResetMassTotal");
            _InputVariable.Add("CHKDI2ResetVolumeTotal", "DIAResetVolumeTotal");
            _InputVariable.Add("CHKDI2ResetGasStdVolumeTotal", "DIAResetGasStdVolumeTotal");
            _InputVariable.Add("CHKDI2ResetAllTotals", "DIAResetAllTotals");
            _InputVariable.Add("CHKDI2ResetAPIRefStdVolumeTotal", "DIAResetAPIRefStdVolumeTotal");
            _InputVariable.Add("CHKDI2ResetEDNetMassTotal", "DIAResetEDNetMassTotal");
            _InputVariable.Add("CHKDI2ResetEDRefCorrectedVolumeTotal", "DIAResetEDRefCorrectedVolumeTotal");
            _InputVariable.Add("CHKDI2IncrementCurrentEDCurve", "DIAIncrementCurrentEDCurve");
            _InputVariable.Add("CHKDI2ResetEDNetVolumeTotal", "DIAResetEDNetVolumeTotal");
            // Called once the map has been built.
            Customize();
        }
        /// <summary>
        /// 根据强交互变量的值进行找出对应的开关在设备中
        /// </summary>
        private void Customize()
        {
            // One device read per mapped variable, 11 in total.
            foreach (var variable in _InputVariable)
            {
                ItemValueResult result = null;
                DiagnosticInfo diagInfo;
                // Failed reads or null values leave the checkbox untouched.
                if (StatusCode.IsGood(Device.Read(new OperationContext(), new Item(variable.Value), out result, out diagInfo)) && result != null && result.Value != null)
                {
                    ProLinkCheckBox param = _DeviceWidget.GetControl(variable.Key) as ProLinkCheckBox;
                    if (param != null)
                    {
                        // Checked when the shared variable holds DIAState.C; a value of B, which
                        // checks the first input's box, leaves this one unchecked.
                        if (Convert.ToInt32(result.Value) == (int)DIAState.C)
                        {
                            param.SetDataItemChecked(true);
                            param.SetBackgroundempty();
                        }
                        else
                        {
                            param.SetDataItemChecked(false);
                            param.SetBackgroundempty();
                        }
                    }
                }
            }


        }

        /// <summary>
        /// Mirrors the first input's handler: base handling first, then the cross-update only for
        /// an enabled item.
        /// </summary>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            if (Convert.ToBoolean(eventArgs.Item.Enabled))
            {
                // Each checkbox here disables its first-input counterpart when checked and
                // re-enables it when unchecked; names without a case do nothing.
                switch (eventArgs.Item.Name)
                {
                    case "CHKDI2StartSensorZero"://Start Sensor Zero
                        if (Convert.ToBoolean(eventArgs.Item.Value))//相互禁用，根据强交互变量进行判断
                        {
                            SetDI2CheckBoxDisable(false, "CHKDIAStartSensorZero");//C-->B
                        }
                        else
                        {
                            SetDI2CheckBoxDisable(true, "CHKDIAStartSensorZero");//C-->B
                        }
                        break;

                    case "CHKDI2StartStopAllTotalization"://Start / Stop All Totalization
                        if (Convert.ToBoolean(eventArgs.Item.Value))
                        {
                            SetDI2CheckBoxDisable(false, "CHKDIAStartStopAllTotalization");
                        }
                        else
                        {
                            SetDI2CheckBoxDisable(true, "CHKDIAStartStopAllTotalization");
                        }
                        break;
                    // The target here is the first input's checkbox for the same function.
                    case   "CHKDI2ResetMassTotal":
                          //Reset Mass Total
                        if (Convert.ToBoolean(eventArgs.Item.Value))
                        {
                            SetDI2CheckBoxDisable(false, "CHKDIAResetMassTotal");
                        }
                        else
                        {
                            SetDI2CheckBoxDisable(true, "CHKDIAResetMassTotal");
                        }
                        break;
                    case  "CHKDI2ResetVolumeTotal":
                        //Reset Volume Total
                        if (Convert.ToBoolean(eventArgs.Item.Value))
                        {
                            SetDI2CheckBoxDisable(false, "CHKDIAResetVolumeTotal");
                        }
                        else
                        {
                            SetDI2CheckBoxDisable(true, "CHKDIAResetVolumeTotal");
                        }
                        break;
                    case   "CHKDI2ResetGasStdVolumeTotal":
                           //Reset Gas Std Volume Total
                        if (Convert.ToBoolean(eventArgs.Item.Value))
                        {
                            SetDI2CheckBoxDisable(false, "CHKDIAResetGasStdVolumeTotal");
                        }
                        else
                        {
                            SetDI2CheckBoxDisable(true, "CHKDIAResetGasStdVolumeTotal");
                        }
                        break;
                    case   "CHKDI2ResetAllTotals":
                         //Reset All Totals
                        if (Convert.ToBoolean(eventArgs.Item.Value))
                        {
                            SetDI2CheckBoxDisable(false, "CHKDIAResetAllTotals");
                        }
                        else
                        {
                            SetDI2CheckBoxDisable(true, "CHKDIAResetAllTotals");
                        }
                        break;
                    case   "CHKDI2ResetAPIRefStdVolumeTotal":
                          //Reset API Ref Std Volume Total
                        if (Convert.ToBoolean(eventArgs.Item.Value))
                        {
                            SetDI2CheckBoxDisable(false, "CHKDIAResetAPIRefStdVolumeTotal");
                        }
                        else
                        {
                            SetDI2CheckBoxDisable(true, "CHKDIAResetAPIRefStdVolumeTotal");
                        }
                        break;
                    case   "CHKDI2IncrementCurrentEDCurve":
                           //Cyclce Through Density Curves
                        if (Convert.ToBoolean(eventArgs.Item.Value))
                        {
                            SetDI2CheckBoxDisable(false, "CHKDIAIncrementCurrentEDCurve");
                        }
                        else
                        {
                            SetDI2CheckBoxDisable(true, "CHKDIAIncrementCurrentEDCurve");
                        }
                        break;
                    case   "CHKDI2ResetEDRefCorrectedVolumeTotal":
                           //Reset Corrected Ref Volume Total
                        if (Convert.ToBoolean(eventArgs.Item.Value))
                        {
                            SetDI2CheckBoxDisable(false, "CHKDIAResetEDRefCorrectedVolumeTotal");
                        }
                        else
                        {
                            SetDI2CheckBoxDisable(true, "CHKDIAResetEDRefCorrectedVolumeTotal");
                        }
                        break;
                    case   "CHKDI2ResetEDNetMassTotal":
                          //Reset Net Mass Total
                        if (Convert.ToBoolean(eventArgs.Item.Value))
                        {
                            SetDI2CheckBoxDisable(false, "CHKDIAResetEDNetMassTotal");
                        }
                        else
                        {
                            SetDI2CheckBoxDisable(true, "CHKDIAResetEDNetMassTotal");
                        }
                        break;
                }

            }
        }
        /// <summary>
        /// Same helper as in the first input mediator: true enables the named control and false
        /// disables it.
        /// </summary>
        private void SetDI2CheckBoxDisable(bool value, string name)
        {
            ProLinkCheckBox param = _DeviceWidget.GetControl(name) as ProLinkCheckBox;
            param.SetDataItemEnabled(value);
        }
    }
}
