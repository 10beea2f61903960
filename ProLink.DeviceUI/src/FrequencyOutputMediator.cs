/*
 * Drives the frequency output configuration screen of a device widget, enabling, disabling,
 * showing and hiding its groups, items and labels according to device type, software revision and
 * the values read or entered. The widget lifecycle overrides are the entry points.
 * InitializeSubscription and BeforeReadItems toggle the max pulse width field, and AfterReadItems
 * and AfterSubscribe refresh group state and pulse unit labels. BeforeWriteItems adds companion
 * items to an outgoing write, and UserValueChanged reacts to edits of scaling, fault code and
 * channel assignment. EnableDisableFOGroups and SetPulseUnitManually are the shared refresh
 * routines behind those hooks. The frequency item name in FREQIPFREQ and the lazily filled unit
 * map persist across calls, so a name switch made in a read or subscribe hook affects every later
 * enable and disable.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.Controls;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Mediator between the device data model and the frequency output widget; all of its behaviour
    /// runs from the base class hooks it overrides, acting on the inherited _DeviceWidget and
    /// Device.
    /// </summary>
    public class FrequencyOutputMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Used only to record a failed write of the frequency output source variable in
        /// AfterSubscribe.
        /// </summary>
        private readonly Logger _log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Output Channel A Assignment
        /// </summary>
        private readonly string CHAASGMNT = "OutputChannelATypeAssignment";

        /// <summary>
        /// Output Channel B Assignment
        /// </summary>
        private readonly string CHBASGMNT = "OutputChannelBTypeAssignment";

        /// <summary>
        /// Output Channel C Assignment
        /// </summary>
        private readonly string CHCASGMNT = "OutputChannelCTypeAssignment";

        /// <summary>
        /// Frequency Output Mode
        /// </summary>
        private readonly string FREQOPMODE = "FrequencyOutputMode";

        /// <summary>
        /// Frequency Output Scaling Method
        /// </summary>
        private readonly string FREQOPSCALING = "FrequencyOutputScalingMethod";

        /// <summary>
        /// Frequency Output Pulses per Unit
        /// </summary>
        private readonly string PULSEUNIT = "FrequencyOutputPulsesPerUnit";

        /// <summary>
        /// Frequency Output Units per Pulse
        /// </summary>
        private readonly string UNITPULSE = "FrequencyOutputUnitsPerPulse";

        /// <summary>
        /// Frequency Output frequency
        /// </summary>
        private string FREQIPFREQ = "FrequencyInputFrequency";

        /// <summary>
        /// Frequency Output flow rate
        /// </summary>
        private readonly string FOFLOWRATE = "FrequencyOutputFlowrate";

        /// <summary>
        /// Names of widget groups toggled together by EnableDisableFOGroups and UserValueChanged;
        /// SCALING is toggled only by the multivariable branch and by channel assignment edits.
        /// </summary>
        private readonly string GENERAL = "General";
        private readonly string FAULTSETTING = "FaultSettings";
        private readonly string SCALING = "Scaling";
        /// <summary>
        /// Fault level item, shown only while the fault code item equals 0.
        /// </summary>
        private readonly string FREQFAULTLEVEL = "FrequencyOutputFault";
        private readonly string FREQFAULTCODE = "FrequencyOutputFaultCode";
        /// <summary>
        /// Enum entry hidden from the frequency output mode list when channels B and C are both
        /// assigned value 1.
        /// </summary>
        private readonly string SINGLE = "Single";

        /// <summary>
        /// Optional extra group shown or hidden in step with the General and Fault Settings groups;
        /// every use first checks that it is not blank.
        /// </summary>
        private readonly string currentDynamicGroup;


        /// <summary>
        /// Maps a GSV flow rate unit code to the volume unit text used in pulse labels; it starts
        /// empty and is filled once by AddItems on first need.
        /// </summary>
        private readonly Dictionary<int, string> m_mapUnitTimeConvFactor = new Dictionary<int, string>();

        public FrequencyOutputMediator(string name, IDeviceWidget dataConfiguration,
                WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {

        }

        /// <summary>
        /// Runs after the base subscription setup so the device identity is available before the
        /// max pulse width field is enabled or disabled.
        /// </summary>
        public override void InitializeSubscription()
        {
            // Base setup first, so the widget controls exist when GetControl is called below.
            base.InitializeSubscription();

            // hide Pulse Width settings in v4 and later Coriolis
            if(Device.Identity.DeviceTypeCode == 22)
            {
                // Strictly greater than: revision 12 disables the field, revision 11 leaves it
                // enabled.
                if(Device.Identity.SoftwareRevision > 11)
                    EnableDisablePulseWidth(false);
                else
                    EnableDisablePulseWidth(true);
            }
            // hide pulse width for v7 and later FT900s
            if (Device.Identity.DeviceTypeCode == 52)
            {
                // Same rule with a threshold of 50: revision 51 disables the field, revision 50
                // enables it.
                if (Device.Identity.SoftwareRevision > 50)
                    EnableDisablePulseWidth(false);
                else
                    EnableDisablePulseWidth(true);
            }
        }

        /// <summary>
        /// Sets IsEnabled on the max pulse width control, so the field stays visible but can't be
        /// edited; nothing happens when the control is missing or isn't a TextControl.
        /// </summary>
        private void EnableDisablePulseWidth(bool status)
        {
            IProLinkControl control = _DeviceWidget.GetControl("FreqOutputMaxPulseWidth");
            if (control != null)
            {
                TextControl ctrl = control as TextControl;
                if (ctrl != null)
                {
                    if (status)
                    {
                        ctrl.IsEnabled = true;
                    }
                    else
                    {
                        ctrl.IsEnabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Runs before each read, repeating the pulse width rule from InitializeSubscription and
        /// refreshing group state from the values the widget currently holds.
        /// </summary>
        public override void BeforeReadItems(Core.ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);
           
            // Only 2700
            if (Device.Identity.DeviceTypeCode == 76 || Device.Identity.DeviceTypeCode == 79 ||
                    Device.Identity.DeviceTypeCode == 70)
            {
                // Switches the frequency item name for these device types; the field keeps the new
                // name for the rest of this instance, so later scaling enable and disable calls
                // target it.
                FREQIPFREQ = "FrequencyOutputFrequency";
            }
            // Called before the pulse width rule below, so for device type 22 the fault and
            // general groups are already forced enabled when the pulse width field is set.
            EnableDisableFOGroups();

            // hide Pulse Width settings in v4 and later Coriolis
            if (Device.Identity.DeviceTypeCode == 22)
            {
                // Repeats the revision rule from InitializeSubscription on each read: above 11
                // disables the field.
                if (Device.Identity.SoftwareRevision > 11)
                    EnableDisablePulseWidth(false);
                else
                    EnableDisablePulseWidth(true);
            }
            // hide pulse width for v7 and later FT900s
            if (Device.Identity.DeviceTypeCode == 52)
            {
                // Above 50 disables the field for device type 52; 50 or lower enables it.
                if (Device.Identity.SoftwareRevision > 50)
                    EnableDisablePulseWidth(false);
                else
                    EnableDisablePulseWidth(true);
            }
        }

        /// <summary>
        /// Adds items that must travel with the values being written, filling in values the user
        /// did not supply, before the base class sends them.
        /// </summary>
        public override void BeforeWriteItems(object source, WriteItemsEventArgs eventArgs)
        {
            // Base handling runs first; the items added below are appended to the same collection
            // after it.
            base.BeforeWriteItems(source, eventArgs);

            // For these device types the frequency source variable follows the primary mA output
            // variable, unless the write already sets it explicitly.
            if (Device.Identity.DeviceTypeCode == 41
              || Device.Identity.DeviceTypeCode == 39
              || Device.Identity.DeviceTypeCode == 37)
            {
                if (eventArgs.ItemValueCollection.Contains("PrimaryMAOVariableCode") &&
                  !eventArgs.ItemValueCollection.Contains("FreqPulseOutputVariableCode"))
                {
                    // Copies only the value; the new item carries the same raw value as the
                    // primary variable code.
                    ItemValue itemvalue = eventArgs.ItemValueCollection["PrimaryMAOVariableCode"];
                    ItemValue temp = new ItemValue("FreqPulseOutputVariableCode");
                    temp.Value = itemvalue.Value;
                    eventArgs.ItemValueCollection.Add(temp);

                }

            }

            // Fault code values compared below: 0 picks the upscale settings, 1 the downscale
            // ones; any other code leaves the added setting at 0.
            int ACTIVE = 0;
            int DEACTIVATE = 1;


            // Pairs each fault code item with the fault setting item that must be written along
            // with it.
            Dictionary<string, string> otherOutputFaultConditionList = new Dictionary<string, string>();
             otherOutputFaultConditionList.Add("PrimaryOutputFaultCode", "PrimaryMaOutputFaultSetting");
             otherOutputFaultConditionList.Add("SecondaryOutputFaultCode", "SecondaryMaOutputFaultSetting");
             otherOutputFaultConditionList.Add("FrequencyOutputFaultCode", "FrequencyOutputFault");

            foreach (KeyValuePair<string, string> link in otherOutputFaultConditionList)
            {
               
                // Only acts when a fault code is being written without its matching setting; if
                // the setting is already in the write, the user's value is kept.
                if (eventArgs.ItemValueCollection.Contains(link.Key) && !eventArgs.ItemValueCollection.Contains(link.Value))
                {
                    // Convert.ToInt32 throws if the written fault code value can't be converted to
                    // an integer.
                    int defaultValue = Convert.ToInt32(eventArgs.ItemValueCollection[link.Key].Value);
                    ItemValue temp = new ItemValue(link.Value);
                    // Default when no case below applies, for example a primary fault code of 2
                    // writes a setting of 0.
                    temp.Value = 0;
                    eventArgs.ItemValueCollection.Add(temp);

                    switch (link.Key)
                    {
                        // primary or secondary
                        case "PrimaryOutputFaultCode":
                        case "SecondaryOutputFaultCode":
                            // Fault code 0 writes 21 for device type 58 and 22 for every other
                            // type.
                            if (defaultValue == ACTIVE)
                            {
                                if (Device.Identity.DeviceTypeCode == 58)
                                {
                                    temp.Value = 21f;
                                }
                                else
                                {
                                    temp.Value = 22f;
                                }
                            }
                            else if (defaultValue == DEACTIVATE)
                            {
                                // Fault code 1 writes 3.2 for device types 38 and 39, 11.5 for
                                // type 58 and 2 otherwise.
                                if (Device.Identity.DeviceTypeCode == 38 ||
                                    Device.Identity.DeviceTypeCode == 39)
                                {
                                    temp.Value = 3.2f;
                                }
                                else if (Device.Identity.DeviceTypeCode == 58)
                                {
                                    temp.Value = 11.5f;
                                }
                                else
                                {
                                    temp.Value = 2f;
                                }
                            }
                            break;

                        // frequency
                        case "FrequencyOutputFaultCode":
                            // The frequency fault setting is sent only for device types 52 and 22
                            // with fault code 0; in all other cases the added item is removed
                            // again so nothing extra is written.
                            if ((Device.Identity.DeviceTypeCode == 52 || Device.Identity.DeviceTypeCode == 22) &&
                                defaultValue == ACTIVE)
                            {
                                // try to get previous value
                                DataItem previousItem = _DeviceWidget.GetItem(link.Value);
                                // If the widget has no previous value, the setting is still
                                // written with its default of 0.
                                if (previousItem != null && previousItem.Value != null)
                                {
                                    float convertedValue = Convert.ToSingle(previousItem.Value);
                                    temp.Value = convertedValue;
                                    // Keeps the previous value only inside 10 to 15000 inclusive:
                                    // 500 stays 500, while 5 or 20000 become 15000.
                                    if (convertedValue < 10f || convertedValue > 15000f)
                                        temp.Value = 15000f;
                                }
                            }
                            else
                            {
                                eventArgs.ItemValueCollection.Remove(temp);
                            }
                            break;
                    }


                }
            }
        }

        /// <summary>
        /// After a read completes, refreshes the frequency output screen from the newly read values
        /// and fills the fixed constant limits from the device configuration.
        /// </summary>
        public override void AfterReadItems(object source, Core.Client.ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);

            // The refresh below runs only when the read returned a value for the frequency source
            // variable.
            if (eventArgs.ItemValueResultCollection.Contains("FreqPulseOutputVariableCode") && eventArgs.ItemValueResultCollection["FreqPulseOutputVariableCode"].Value != null)
            {
                // Only 2700
                if (Device.Identity.DeviceTypeCode == 76 || Device.Identity.DeviceTypeCode == 79 ||
                    Device.Identity.DeviceTypeCode == 70)
                {
                    // Same frequency item name switch as in BeforeReadItems, made here as well in
                    // case this hook runs first.
                    FREQIPFREQ = "FrequencyOutputFrequency";
                }
                // Group state is recomputed only inside this branch, so a read without the
                // frequency source variable leaves groups as they were.
                EnableDisableFOGroups();

                IProLinkControl control = _DeviceWidget.GetControl("FreqOutputMaxPulseWidth");
                if (control is TextControl)
                {

                    TextControl freqValuecontrol = control as TextControl;
                    // kept default as msec.
                    if (Device.IsFeatureEnabled("IsHart") || Device.Identity.DeviceTypeCode == 40 || Device.Identity.DeviceTypeCode == 21)
                    {
                        // HART devices and device types 40 and 21 show the pulse width in the
                        // seconds unit item; every other device uses the milliseconds one.
                        freqValuecontrol.SetUnitDataItem("FrequencyMaxPusleWidthSecUnit");
                    }
                    else
                    {
                        freqValuecontrol.SetUnitDataItem("FrequencyMaxPusleWidthmSecUnit");
                    }

                }
            }
            // assign fixed value from device configuration xml for PCP constants
            string[] constantTags = {
                                      "DriveGainConstantLowLimit",
                                      "CMConcentrationConstantLowLimit",
                                      "CMConcentrationConstantMinspan",
                                      "DriveGainConstantMinspan",
                                      "CMConcentrationConstantHighLimit",
                                      "DriveGainConstantHighLimit",
                                      "ViscosityConstantLowLimit",
                                      "ViscosityConstantMinspan",
                                      "ViscosityConstantHighLimit",
                                      "Event1ConstantLowLimit",
                                      "Event1ConstantMinspan",
                                      "Event1ConstantHighLimit",
                                      "Event2ConstantLowLimit",
                                      "Event2ConstantMinspan",
                                      "Event2ConstantHighLimit",
                                      "PressureConstantLowLimit",
                                      "PressureConstantMinspan",
                                      "PressureConstantHighLimit",
                                      "FrequencyInputMeasFlowrateConstantLowLimit",
                                      "FrequencyInputMeasFlowrateConstantMinspan",
                                      "FrequencyInputMeasFlowrateConstantHighLimit"
                                     };
            // Tags missing from the widget come back null and are skipped inside AssignValue.
            foreach (string tag in constantTags)
            {
                DataItem itemDataKey = _DeviceWidget.GetItem(tag);
                AssignValue(itemDataKey);
            }
            // Done last, after the fixed-value assignments above.
            _DeviceWidget.ClearHotItemsBySource("Screen");
        }

        /// <summary>
        /// Assigns values to items whose value is fixed based on defined configuration.xml.
        /// </summary>
        /// <param name="dataItem">Data item for which the value needs to be assigned</param>
        private void AssignValue(DataItem dataItem)
        {
            // Items not present in the widget are skipped.
            if (dataItem == null)
                return;

            // Looks up the configuration entry by the item's name; only entries with a parseable
            // FixedValue change the item.
            NDDADataItemDefinition configItem = Device.NDDADeviceConfiguration.GetDataItemTag(dataItem.Name);

            double tempValue = 0;


            // double.TryParse uses the current culture, so "12.5" gives 12.5 under a culture with
            // a dot separator; a blank or unparseable value leaves the item as it is.
            if (configItem != null && !string.IsNullOrWhiteSpace(configItem.FixedValue) && double.TryParse(configItem.FixedValue, out tempValue))
            {
                dataItem.Value = tempValue;
            }
        }

        /// <summary>
        /// Recomputes which frequency output groups and items are usable from the channel B and C
        /// assignments, device type and the scaling and fault code values in the widget; called
        /// from read, write preparation and subscribe hooks.
        /// </summary>
        public void EnableDisableFOGroups()
        {

            // A missing item or a non-enum item gives null here and is treated like an empty
            // value.
            EnumDataItem dataItemB = _DeviceWidget.GetItem("OutputChannelBTypeAssignment") as EnumDataItem;
            EnumDataItem dataItemC = _DeviceWidget.GetItem("OutputChannelCTypeAssignment") as EnumDataItem;
            string chBvalue = string.Empty;
            string chCvalue = string.Empty;
            if (dataItemB != null && dataItemB.Value != null)
            {
                chBvalue = dataItemB.Value.ToString();
            }
            if (dataItemC != null && dataItemC.Value != null)
            {
                chCvalue = dataItemC.Value.ToString();
            }
            // Channel B assigned 1 enables the General and Fault Settings groups; any other
            // non-empty value disables them.
            if (!string.IsNullOrWhiteSpace(chBvalue))
            {
                if (chBvalue != "1")
                {
                    _DeviceWidget.DisableGroup(FAULTSETTING);
                    _DeviceWidget.DisableGroup(GENERAL);
                    if(!string.IsNullOrWhiteSpace(currentDynamicGroup))
                        _DeviceWidget.HideGroup(currentDynamicGroup);
                }
                else
                {
                    _DeviceWidget.EnableGroup(FAULTSETTING);
                    _DeviceWidget.EnableGroup(GENERAL);
                    if (!string.IsNullOrWhiteSpace(currentDynamicGroup))
                        _DeviceWidget.ShowGroup(currentDynamicGroup);
                }
            }
            // Channel C is applied after B, so C decides when both have values: B "1" with C "4"
            // ends disabled.
            if (!string.IsNullOrWhiteSpace(chCvalue))
            {
                if (chCvalue != "1")
                {
                    _DeviceWidget.DisableGroup(FAULTSETTING);
                    _DeviceWidget.DisableGroup(GENERAL);
                    if (!string.IsNullOrWhiteSpace(currentDynamicGroup))
                        _DeviceWidget.HideGroup(currentDynamicGroup);
                }
                else
                {
                    _DeviceWidget.EnableGroup(FAULTSETTING);
                    _DeviceWidget.EnableGroup(GENERAL);
                    if (!string.IsNullOrWhiteSpace(currentDynamicGroup))
                        _DeviceWidget.ShowGroup(currentDynamicGroup);
                }
            }
            // With neither channel assignment known, the groups are left usable.
            if (string.IsNullOrWhiteSpace(chBvalue) && string.IsNullOrWhiteSpace(chCvalue))
            {
                _DeviceWidget.EnableGroup(GENERAL);
                _DeviceWidget.EnableGroup(FAULTSETTING);
                if (!string.IsNullOrWhiteSpace(currentDynamicGroup))
                    _DeviceWidget.ShowGroup(currentDynamicGroup);
            }
            // These device types always get both groups enabled, overriding whatever the channel
            // values decided above.
            if (Device.Identity.DeviceTypeCode == 65
                || Device.Identity.DeviceTypeCode == 22)
            {
                _DeviceWidget.EnableGroup(FAULTSETTING);
                _DeviceWidget.EnableGroup(GENERAL);
                if (!string.IsNullOrWhiteSpace(currentDynamicGroup))
                    _DeviceWidget.ShowGroup(currentDynamicGroup);
            }

           
            // TM500, TBRETO, PVR : these variables cannot be selected
            if (Device.Identity.DeviceTypeCode == 41 || Device.Identity.DeviceTypeCode == 39
              || Device.Identity.DeviceTypeCode == 37)
            {
                // Disables the source variable item for these device types; BeforeWriteItems and
                // AfterSubscribe set it from the primary mA output variable instead.
                _DeviceWidget.EnableOrDisableItems(false, "FreqPulseOutputVariableCode");
            }

            // multivariable mediator
            if (Device.Identity.DeviceTypeCode == 36 || Device.Identity.DeviceTypeCode == 361 || Device.Identity.DeviceTypeCode == 38)
            {
                // The group is usable when any of channels A, B or C is assigned 1.
                bool enableGroup = false;
                // Reads channel values from Device rather than the widget, unlike the B and C
                // lookups above.
                int chaValue = Device.ReadValue<int>(CHAASGMNT);
                int chbValue = Device.ReadValue<int>(CHBASGMNT);
                int chcValue = 0;
                // Channel C is read only when the device defines it; otherwise it stays 0 and
                // never counts as assigned.
                if (Device.GetDataItemDefinition(CHCASGMNT) != null)
                {
                    chcValue = Device.ReadValue<int>(CHCASGMNT);
                }

                if (chaValue == 1 || chbValue == 1 || chcValue == 1)
                {
                    enableGroup = true;
                }

                EnumDataItem itemData = _DeviceWidget.GetItem(FREQOPMODE) as EnumDataItem;
                if (itemData != null)
                {
                    
                    // The mode item is editable only when both B and C are assigned 1, and then
                    // the Single choice is hidden; in every other case the item is disabled.
                    if (chcValue == 1 && chbValue == 1)
                    {
                        _DeviceWidget.EnableItem(FREQOPMODE);
                        itemData.HideItem(SINGLE);
                    }
                    else
                    {
                        _DeviceWidget.DisableItem(FREQOPMODE);
                    }
                  
                }

                // Unlike the generic rule above, this branch also toggles the Scaling group and
                // overrides the earlier group decisions for these device types.
                if (!enableGroup)
                {
                    _DeviceWidget.DisableGroup(GENERAL);
                    _DeviceWidget.DisableGroup(FAULTSETTING);
                    _DeviceWidget.DisableGroup(SCALING);
                    if (!string.IsNullOrWhiteSpace(currentDynamicGroup))
                        _DeviceWidget.HideGroup(currentDynamicGroup);
                }
                else
                {
                    _DeviceWidget.EnableGroup(GENERAL);
                    _DeviceWidget.EnableGroup(FAULTSETTING);
                    _DeviceWidget.EnableGroup(SCALING);
                    if (!string.IsNullOrWhiteSpace(currentDynamicGroup))
                        _DeviceWidget.ShowGroup(currentDynamicGroup);
                }
            }
              
            // Show up at READ
            string strCurFOScaling = string.Empty;
            // A null scaling value becomes an empty string, which matches no case below and leaves
            // items untouched.
            object scalingvalue = _DeviceWidget.GetValue(FREQOPSCALING);
            if (scalingvalue != null)
            {
                strCurFOScaling = scalingvalue.ToString();
            }
            switch (strCurFOScaling)
            {
                // Scaling 0 uses frequency and flow rate; 1 uses pulses per unit; 2 uses units per
                // pulse; the matching radio button is checked and the other inputs disabled.
                case "0":
                    UpdateRadioBtn("FreqFlow");
                    _DeviceWidget.DisableItems(PULSEUNIT, UNITPULSE);
                    _DeviceWidget.EnableItems( FREQIPFREQ, FOFLOWRATE);
                    break;
                case "1":
                    UpdateRadioBtn("PulseUnit");
                    _DeviceWidget.DisableItems( FREQIPFREQ, UNITPULSE, FOFLOWRATE);
                    _DeviceWidget.EnableItems( PULSEUNIT);
                    break;
                case "2":
                    UpdateRadioBtn("UnitPulses");
                    _DeviceWidget.DisableItems( FREQIPFREQ, FOFLOWRATE, PULSEUNIT);
                    _DeviceWidget.EnableItems( UNITPULSE);
                    break;
            }
            // if fault code = Fault Limit
            _DeviceWidget.ShowOrHideIfValueEqualsTo<int>(FREQFAULTCODE, 0, FREQFAULTLEVEL);
            // Labels are refreshed after the group changes so they reflect the current source
            // variable and unit.
            SetPulseUnitManually();

            // display flash message only if fault code = calibrated constant
            if (_DeviceWidget.IsValueEquals<int>("FrequencyOutputFaultCode", 4))
            {
                this.ShowFlashMessage(true);
            }
            else {
                this.ShowFlashMessage(false);
            }
        }

        // To show radio button as checked
        private void UpdateRadioBtn(string btnName)
        {
            // Only checks the named button; it does nothing if the control is absent or not a
            // ProLinkRadioButton.
            IProLinkControl control = _DeviceWidget.GetControl(btnName);
            if (control is ProLinkRadioButton)
            {
                (control as ProLinkRadioButton).RadioButtonChecked(true);
            }
        }

        /// <summary>
        /// Initialize dictionary with items
        /// </summary>
        private void AddItems()
        {
            m_mapUnitTimeConvFactor.Add(121, "Nm3");
            m_mapUnitTimeConvFactor.Add(122, "NL");
            m_mapUnitTimeConvFactor.Add(123, "SCF");
            

            // NL
            m_mapUnitTimeConvFactor.Add(174, "NL");
            m_mapUnitTimeConvFactor.Add(175, "NL");
            m_mapUnitTimeConvFactor.Add(176, "NL");

            // SL
            m_mapUnitTimeConvFactor.Add(177, "SL");
            m_mapUnitTimeConvFactor.Add(178, "SL");
            m_mapUnitTimeConvFactor.Add(179, "SL");
            m_mapUnitTimeConvFactor.Add(180, "SL");

            // NM3
            m_mapUnitTimeConvFactor.Add(181, "Nm3");
            m_mapUnitTimeConvFactor.Add(182, "Nm3");
            m_mapUnitTimeConvFactor.Add(183, "Nm3");

            // SCF
            m_mapUnitTimeConvFactor.Add(184, "SCF");
            m_mapUnitTimeConvFactor.Add(185, "SCF");
            m_mapUnitTimeConvFactor.Add(186, "SCF");

            // sm3
            m_mapUnitTimeConvFactor.Add(187, "Sm3");
            m_mapUnitTimeConvFactor.Add(188, "Sm3");
            m_mapUnitTimeConvFactor.Add(189, "Sm3");
            m_mapUnitTimeConvFactor.Add(190, "Sm3");
        }

        /// <summary>
        /// Sets the pulses per unit and units per pulse labels and their radio button texts from
        /// the frequency source variable and the pulse unit text.
        /// </summary>
        private void SetPulseUnitManually()
        {
            // IsGSV is set only when the source variable is 62 and the GSV flow unit code is found
            // in the map.
            bool IsGSV = false;
            string flowUnitText = string.Empty;

            DataItem vControlCode = _DeviceWidget.GetItem("FreqPulseOutputVariableCode");
            if (vControlCode != null && vControlCode.Value != null)
            {
                if (vControlCode.Value.ToString() == "62")//GSV
                {
                    DataItem gsvFlowUnit = _DeviceWidget.GetItem("GSVFlowRateUnitCode");
                    if (gsvFlowUnit != null && gsvFlowUnit.Value != null)
                    {
                        int flowUnitCodeVal = 0;
                        // A failed parse leaves 0, which is not a key in the map, so the GSV text
                        // is not used.
                        int.TryParse(gsvFlowUnit.Value.ToString(), out flowUnitCodeVal);

                        // read only once
                        Dictionary<int, string>.KeyCollection keyColl = m_mapUnitTimeConvFactor.Keys;
                        if (keyColl != null)
                        {
                            // Fills the map on first use only; later calls reuse it.
                            if (keyColl.Count == 0)
                            {
                                AddItems();
                            }


                            if (m_mapUnitTimeConvFactor.ContainsKey(flowUnitCodeVal))
                            {
                                IsGSV = true;
                                flowUnitText = m_mapUnitTimeConvFactor[flowUnitCodeVal];
                            }
                        }
                    }
                }
            }

            // Labels change only when the pulse unit item has display text; otherwise the method
            // skips straight to clearing hot items.
            DataItem unitKey = _DeviceWidget.GetItem("FrequencyPulsesUnit");
            if (unitKey != null && !string.IsNullOrWhiteSpace(unitKey.Text))
            {
                string str = unitKey.Text;
                // For non-GSV sources the unit is the text before the first "/": "kg/s" gives
                // "kg"; empty pieces are dropped, so "/s" gives "s".
                string[] volUnits = str.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);

                if (!IsGSV)
                {
                    flowUnitText = volUnits[0];
                }

                // Returns before updating labels and before ClearHotItemsBySource at the end when
                // no unit text is found.
                if (string.IsNullOrEmpty(flowUnitText))
                    return;


                DataItem itemPulse = _DeviceWidget.GetItem("FrequencyOutputPulsesPerUnit");
                DataItem itemUnit = _DeviceWidget.GetItem("FrequencyOutputUnitsPerPulse");

                // spectra density conversion
                if (itemPulse != null)
                {
                    IProLinkControl control = _DeviceWidget.GetControl("FrequencyOutputPulsesPerUnit");
                    if (control is TextControl)
                    {
                        TextControl textControl = control as TextControl;
                        // For the listed device types and source variable codes the label uses the
                        // extracted unit text; otherwise it uses the pulse unit item's user value.
                        switch (Device.Identity.DeviceTypeCode)
                        {
                            case 70:
                            case 71:
                            case 72:
                            case 73:
                            case 74:
                            case 76:
                            case 78:
                            case 79:
                            case 82:

                                if (vControlCode != null && vControlCode.Value != null)
                                {
                                    if (vControlCode.Value.ToString() == "215" || vControlCode.Value.ToString() == "219" ||
                                        vControlCode.Value.ToString() == "73" || vControlCode.Value.ToString() == "78" ||
                                        vControlCode.Value.ToString() == "75" || vControlCode.Value.ToString() == "81" ||
                                        vControlCode.Value.ToString() == "80" || vControlCode.Value.ToString() == "76" ||
                                        vControlCode.Value.ToString() == "77" || vControlCode.Value.ToString() == "230" ||
                                        vControlCode.Value.ToString() == "210" || vControlCode.Value.ToString() == "212")
                                    {
                                        textControl.SetLabelText(StringProvider.GetString("PulsePer") + " " + flowUnitText);
                                        // Breaks out of the switch, skipping the fallback label
                                        // below.
                                        break;
                                    }
                                }
                                // Reached when the source variable is missing or not one of the
                                // listed codes; a null user value leaves only the prefix and a
                                // space.
                                textControl.SetLabelText(StringProvider.GetString("PulsePer") + " " + unitKey.UserValue?.ToString());
                                break;

                            default:
                                textControl.SetLabelText(StringProvider.GetString("PulsePer") + " " + unitKey.UserValue?.ToString());
                                break;
                        }
                    }
                    
                    // The radio button text always uses the extracted unit text, whatever branch
                    // the label took.
                    control = _DeviceWidget.GetControl("PulseUnit");
                    if (control is ProLinkRadioButton)
                    {
                        (control as ProLinkRadioButton).SetText(string.Format(StringProvider.GetString("FrequencyOutputPulsesPerUnitLabel"), flowUnitText));
                    }
                }

                if (itemUnit != null)
                {
                    IProLinkControl control = _DeviceWidget.GetControl("FrequencyOutputUnitsPerPulse");
                    if (control is TextControl)
                    {
                        TextControl textControl = control as TextControl;
                        // Same device and source variable rule as the pulses per unit label, with
                        // the unit placed before the text instead of after it.
                        switch (Device.Identity.DeviceTypeCode)
                        {
                            case 70:
                            case 71:
                            case 72:
                            case 73:
                            case 74:
                            case 76:
                            case 78:
                            case 79:
                            case 82:

                                if (vControlCode != null && vControlCode.Value != null)
                                {
                                    if (vControlCode.Value.ToString() == "215" || vControlCode.Value.ToString() == "219" ||
                                        vControlCode.Value.ToString() == "73" || vControlCode.Value.ToString() == "78" ||
                                        vControlCode.Value.ToString() == "75" || vControlCode.Value.ToString() == "81" ||
                                        vControlCode.Value.ToString() == "80" || vControlCode.Value.ToString() == "76" ||
                                        vControlCode.Value.ToString() == "77" || vControlCode.Value.ToString() == "230" ||
                                        vControlCode.Value.ToString() == "210" || vControlCode.Value.ToString() == "212")
                                    {
                                        textControl.SetLabelText(flowUnitText + " " + StringProvider.GetString("PerPulse"));
                                        // Exits the switch so the user value label below does not
                                        // overwrite this one.
                                        break;
                                    }
                                }
                                textControl.SetLabelText(unitKey.UserValue?.ToString() + " " + StringProvider.GetString("PerPulse"));

                                break;

                            default:
                                textControl.SetLabelText(unitKey.UserValue?.ToString() + " " + StringProvider.GetString("PerPulse"));
                                break;
                        }
                    }

                    // Formats the units per pulse radio text with the extracted unit, as done for
                    // the pulses per unit button.
                    control = _DeviceWidget.GetControl("UnitPulses");
                    if (control is ProLinkRadioButton)
                    {
                        (control as ProLinkRadioButton).SetText(string.Format(StringProvider.GetString("FrequencyOutputUnitsPerPulseLabel"), flowUnitText));
                    }
                }
            }

            // Runs only when the early return above was not taken.
            _DeviceWidget.ClearHotItemsBySource("Screen");
        }

        /// <summary>
        /// After subscription, aligns the frequency source variable with the primary mA output
        /// variable for simulation and offline sessions, then refreshes labels and groups.
        /// </summary>
        public override void AfterSubscribe(object sender, Core.Client.SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            // Only 2700
            if (Device.Identity.DeviceTypeCode == 76 || Device.Identity.DeviceTypeCode == 79 ||
                    Device.Identity.DeviceTypeCode == 70)
            {
                // Same frequency item name switch as in the read hooks, so it is set before
                // EnableDisableFOGroups runs at the end.
                FREQIPFREQ = "FrequencyOutputFrequency";
            }
            // Stays None unless a write below happens; only StatusCode.Failure is logged.
            StatusCode code = StatusCode.None;
            // TM500, TBRETO, PVR : these variables cannot be selected
            if (Device.Identity.DeviceTypeCode == 41 || Device.Identity.DeviceTypeCode == 39 || Device.Identity.DeviceTypeCode == 37)
            {
                // Frequency Output device doesnt go back to pulsed when connected to real device after simulating with frequency.  
                //                     Enable this only for Offline and Simulation. 
                if (Device.IsFeatureEnabled("IsSimulation") || Device.IsFeatureEnabled("IsOffline"))
                {
                    // resolved by just moving this inside the issimulation loop
                    if (eventArgs.ItemValueResultCollection != null && eventArgs.ItemValueResultCollection.Contains("PrimaryMAOVariableCode") && eventArgs.ItemValueResultCollection["PrimaryMAOVariableCode"].Value != null)
                    {
                        // Codes 73, 78, 75 and 81, or 186 with the PVR feature, write 0; this test
                        // comes first, so 186 with PVR never reaches the TBRETO branch.
                        if (eventArgs.ItemValueResultCollection["PrimaryMAOVariableCode"].Value.ToString() == "73" || eventArgs.ItemValueResultCollection["PrimaryMAOVariableCode"].Value.ToString() == "78"
                            || (eventArgs.ItemValueResultCollection["PrimaryMAOVariableCode"].Value.ToString() == "186" && Device.IsFeatureEnabled("IsPVREnabled"))
                            || eventArgs.ItemValueResultCollection["PrimaryMAOVariableCode"].Value.ToString() == "75" || eventArgs.ItemValueResultCollection["PrimaryMAOVariableCode"].Value.ToString() == "81")//PVR
                        {
                            // Writes go straight to the device, not through BeforeWriteItems.
                            code = Device.Write("FreqPulseOutputVariableCode", 0);
                        }
                        // color and pressure compensated flow rate variables are not associated with TM500
                        else if (eventArgs.ItemValueResultCollection["PrimaryMAOVariableCode"].Value.ToString() == "167"   //color compensated flow rate
                            && Device.IsFeatureEnabled("IsTMREnabled"))
                        {
                            // Code 167 with the TMR feature also writes 0.
                            code = Device.Write("FreqPulseOutputVariableCode", 0);
                        }
                        else if (eventArgs.ItemValueResultCollection["PrimaryMAOVariableCode"].Value.ToString() == "186"   //Tau Compensated Density
                            && Device.IsFeatureEnabled("IsTBRETOEnabled"))
                        {
                            // Code 186 with the TBRETO feature writes 5.
                            code = Device.Write("FreqPulseOutputVariableCode", 5);
                        }
                        else
                        {
                            // Any other code is copied as is, for example 60 writes 60.
                            code = Device.Write("FreqPulseOutputVariableCode", eventArgs.ItemValueResultCollection["PrimaryMAOVariableCode"].Value);
                        }
                        if (code == StatusCode.Failure)
                        {
                            _log.Error("Failed to write Frequency Output source variable");
                        }
                    }
                }
            }
            // Labels are set before groups here, the reverse of the order inside
            // EnableDisableFOGroups.
            SetPulseUnitManually();
            EnableDisableFOGroups();
        }

        /// <summary>
        /// Reacts to a user edit of the scaling method, fault code or channel B or C assignment;
        /// edits to other items only reach the base class.
        /// </summary>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);


            // All four scaling inputs are enabled first, then the ones unused by the chosen method
            // are disabled and their hot values cleared.
            if (eventArgs.Item.Name == FREQOPSCALING)
            {
                // frequency flowrate editable
                _DeviceWidget.EnableItems( FREQIPFREQ, FOFLOWRATE, UNITPULSE, PULSEUNIT);
                // Scaling 0 keeps frequency and flow rate; 1 keeps pulses per unit; 2 keeps units
                // per pulse; any other value leaves all four enabled.
                if (eventArgs.Item.Value.ToString() == "0")
                {
                    _DeviceWidget.DisableItems(PULSEUNIT, UNITPULSE);
                    _DeviceWidget.ClearHotItem(PULSEUNIT);
                    _DeviceWidget.ClearHotItem(UNITPULSE);
                }
                else if (eventArgs.Item.Value.ToString() == "1")
                {
                    _DeviceWidget.DisableItems(FREQIPFREQ, UNITPULSE, FOFLOWRATE);
                    _DeviceWidget.ClearHotItem(FREQIPFREQ);
                    _DeviceWidget.ClearHotItem(UNITPULSE);
                    _DeviceWidget.ClearHotItem(FOFLOWRATE);
                }
                else if (eventArgs.Item.Value.ToString() == "2")
                {
                    _DeviceWidget.DisableItems( FREQIPFREQ, FOFLOWRATE, PULSEUNIT);
                    _DeviceWidget.ClearHotItem(FREQIPFREQ);
                    _DeviceWidget.ClearHotItem(FOFLOWRATE);
                    _DeviceWidget.ClearHotItem(PULSEUNIT);
                }
            }
            // FO fault code value changed
            if (eventArgs.Item.Name == FREQFAULTCODE)
            {
                // if fault code = detault, then fault level is not shown
                // whereas, if it equals to fault limit default, then show fault level
                _DeviceWidget.ShowOrHideIfValueEqualsTo<int>(FREQFAULTCODE, 0, FREQFAULTLEVEL);
            }
            // handle flash message
            if (eventArgs.Item.Name == FREQFAULTCODE)
            {
                // Fault code 4 shows the flash message; any other value hides it.
                if (_DeviceWidget.IsValueEquals<int>(eventArgs.Item.Name, 4))
                {
                    this.ShowFlashMessage(true);
                }
                else
                {
                    this.ShowFlashMessage(false);
                }
            }
            if (eventArgs.Item.Name == "OutputChannelBTypeAssignment" || eventArgs.Item.Name=="OutputChannelCTypeAssignment")
            {
                // Convert.ToInt16 throws if the assignment value can't be converted to a short.
                short selectedValue = Convert.ToInt16(eventArgs.Item.Value);
                // Assignment 1 enables the groups and the pulse width and polarity items; 4
                // disables the groups; other values leave the screen as it was.
                if(selectedValue==1)
                {
                    _DeviceWidget.EnableGroup(GENERAL);
                    _DeviceWidget.EnableItem("FreqOutputMaxPulseWidth");
                    _DeviceWidget.EnableItem("FrequencyOutputPolarity");
                    _DeviceWidget.EnableGroup(FAULTSETTING);
                    _DeviceWidget.EnableGroup(SCALING);
                    if (!string.IsNullOrWhiteSpace(currentDynamicGroup))
                        _DeviceWidget.ShowGroup(currentDynamicGroup);
                }
                if (selectedValue == 4)
                {
                    _DeviceWidget.DisableGroup(FAULTSETTING);
                    _DeviceWidget.DisableGroup(SCALING);
                    _DeviceWidget.DisableGroup(GENERAL);
                    if (!string.IsNullOrWhiteSpace(currentDynamicGroup))
                        _DeviceWidget.HideGroup(currentDynamicGroup);
                }

            }
        }

        /// <summary>
        /// Showing makes the status control visible and sets its status text; hiding only clears
        /// visibility and leaves the status as it was.
        /// </summary>
        private void ShowFlashMessage(bool show)
        {
            if (show)
            {
                IProLinkStatusControl control = _DeviceWidget.GetControl("FrequencyOutputFlashMessage") as IProLinkStatusControl;
                if (control != null)
                {
                    control.Visible = true;
                    control.SetStatus("FrequencyOutputFlashMessageEnabled");
                }

            }
            else
            {
                IProLinkStatusControl control = _DeviceWidget.GetControl("FrequencyOutputFlashMessage") as IProLinkStatusControl;
                if (control != null)
                {
                    control.Visible = false;
                }
            }
        }
    }
}
