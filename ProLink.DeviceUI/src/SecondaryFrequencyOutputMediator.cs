/*
 * Drives the secondary frequency output screen. It enables and disables the scaling factor fields
 * to match the selected scaling method, shows or hides the fault level depending on whether the
 * fault indication equals 0, and flashes a status message for fault indication 4. It also rewrites
 * the pulse unit labels and radio button texts from the output source and unit items.
 * EnableDisableFOGroups, which also runs SetPulseUnitManually, is rerun before and after reads and
 * after subscribing, while UserValueChanged reacts to single edits. A non-zero FrequencyOutputMode
 * read from the device makes EnableDisableFOparams(false) run after the group logic, so that mode
 * overrides the scaling choice.
 */
using System;
using System.Collections.Generic;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.Controls;
using System.Text;



namespace ProLink.DeviceUI
{
    /// <summary>
    /// Holds no state of its own except the unit map, so every enable, label and visibility
    /// decision is recomputed from the widget's current item values each time.
    /// </summary>
    public class SecondaryFrequencyOutputMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SecondaryFrequencyOutputMediator"/> class.
        /// </summary>
        public SecondaryFrequencyOutputMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) : base(name, dataConfiguration, widgetDefinition) { }

        /// <summary>
        /// Item names shared by the group logic and the edit handler. Several of the same names
        /// also appear as string literals further down, so renaming a constant here does not rename
        /// those uses.
        /// </summary>
        const string FREQOPMODE = "FrequencyOutputMode";
        const string FREQOPSCALING = "FrequencyOutputScalingMethod";
        const string PULSEUNIT = "FO2PulsesPerUnit";
        const string UNITPULSE = "FO2UnitsPerPulse";
        const string FREQIPFREQ = "FO2FrequencyFactor";
        const string FOFLOWRATE = "FO2FlowRateFactor";
        const string FREQFAULTLEVEL = "FO2FaultSetting";
        const string FREQFAULTCODE = "FO2FaultIndication";

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
        }

        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);
            // Applies the group logic to the values already held in the widget, before the read
            // replaces them.
            EnableDisableFOGroups();
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            // Reapplies the group logic to the freshly read values. The mode check comes second so
            // that a non-zero FrequencyOutputMode overrides the scaling-based enabling and leaves
            // the output fields disabled.
            EnableDisableFOGroups();
            if (Device.ReadValue<UInt16>(FREQOPMODE) != 0)
            {
                EnableDisableFOparams(false);
            }
        }

        /// <summary>
        /// Checks the named radio button only if the control exists and is a ProLinkRadioButton;
        /// any other control, or a missing one, is ignored.
        /// </summary>
        private void UpdateRadioBtn(string btnName)
        {
            IProLinkControl btn = _DeviceWidget.GetControl(btnName);
            if (btn is ProLinkRadioButton)
            {
                (btn as ProLinkRadioButton).RadioButtonChecked(true);
            }
        }

        /// <summary>
        /// Maps the scaling method, compared as text, to one active radio button and an enabled
        /// field set. "0" keeps FO2FrequencyFactor and FO2FlowRateFactor, "1" keeps only
        /// FO2PulsesPerUnit, "2" keeps only FO2UnitsPerPulse, and the other fields are disabled.
        /// Any other value changes none of the four items. It then refreshes the fault level
        /// visibility, the pulse unit labels and the flash message, so one call brings the whole
        /// screen in line with current values.
        /// </summary>
        public void EnableDisableFOGroups()
        {
            // The empty string stands for a null value, so the comparisons below simply fail to
            // match instead of throwing.
            string freqOutputScale = string.Empty;
            object objFreqOutputScale = _DeviceWidget.GetValue(FREQOPSCALING);

            if (objFreqOutputScale != null)
            {
                freqOutputScale = objFreqOutputScale.ToString();
            }

            if (freqOutputScale == "0")
            {

                UpdateRadioBtn("FreqFlow");
                _DeviceWidget.DisableItems(PULSEUNIT, UNITPULSE);
                _DeviceWidget.EnableItems(FREQIPFREQ, FOFLOWRATE);
            }

            if (freqOutputScale == "1")
            {
                UpdateRadioBtn("PulseUnit");
                _DeviceWidget.DisableItems(FREQIPFREQ, UNITPULSE, FOFLOWRATE);
                _DeviceWidget.EnableItems(PULSEUNIT);
            }

            if (freqOutputScale == "2")
            {
                UpdateRadioBtn("UnitPulses");
                _DeviceWidget.DisableItems(FREQIPFREQ, FOFLOWRATE, PULSEUNIT);
                _DeviceWidget.EnableItems(UNITPULSE);
            }

            // Fault Level
            _DeviceWidget.ShowOrHideIfValueEqualsTo<int>(FREQFAULTCODE, 0, FREQFAULTLEVEL);

            // Rebuilds the pulse unit labels from the current source and unit items.
            // SetPulseUnitManually explains when it leaves them untouched.
            SetPulseUnitManually();
            // Display a red, flashing message when the secondary FO fault setting code is 4
            if (_DeviceWidget.IsValueEquals<int>("FO2FaultIndication", 4))
            {
                // Fault indication 4 sets the status label to its enabled state; every other value
                // sets it back to disabled.
                ShowFlashMessage(true);
            }
            else
            {
                ShowFlashMessage(false);
            }

        }

        /// <summary>
        /// Maps unit codes read from GSVFlowRateUnitCode to the unit text used in the pulse labels.
        /// Several codes share the same text. The map starts empty and AddItems fills it once, the
        /// first time SetPulseUnitManually needs it.
        /// </summary>
        Dictionary<int, string> m_mapUnitTimeConvFactor = new Dictionary<int, string>();
        /// <summary>
        /// Uses Dictionary.Add, which throws on a key that is already present, so this must only
        /// run while the map is empty, as SetPulseUnitManually checks.
        /// </summary>
        void AddItems()
        {

            m_mapUnitTimeConvFactor.Add(121, "Nm3");
            m_mapUnitTimeConvFactor.Add(122, "NL");
            m_mapUnitTimeConvFactor.Add(123, "SCF");
            m_mapUnitTimeConvFactor.Add(174, "NL");
            m_mapUnitTimeConvFactor.Add(175, "NL");
            m_mapUnitTimeConvFactor.Add(176, "NL");
            m_mapUnitTimeConvFactor.Add(177, "SL");
            m_mapUnitTimeConvFactor.Add(178, "SL");
            m_mapUnitTimeConvFactor.Add(179, "SL");
            m_mapUnitTimeConvFactor.Add(180, "SL");
            m_mapUnitTimeConvFactor.Add(181, "Nm3");
            m_mapUnitTimeConvFactor.Add(182, "Nm3");
            m_mapUnitTimeConvFactor.Add(183, "Nm3");
            m_mapUnitTimeConvFactor.Add(184, "SCF");
            m_mapUnitTimeConvFactor.Add(185, "SCF");
            m_mapUnitTimeConvFactor.Add(186, "SCF");
            m_mapUnitTimeConvFactor.Add(187, "Sm3");
            m_mapUnitTimeConvFactor.Add(188, "Sm3");
            m_mapUnitTimeConvFactor.Add(189, "Sm3");
            m_mapUnitTimeConvFactor.Add(190, "Sm3");

        }


        /// <summary>
        /// Works out a unit string and writes it into the FO2PulsesPerUnit and FO2UnitsPerPulse
        /// labels and the PulseUnit and UnitPulses radio button texts. The map supplies the unit
        /// when the output source is 62 and the GSV unit code is a key in it. Otherwise the unit is
        /// the part of SecondaryFrequencyPulsesUnit's text before the first slash. An empty pulse
        /// unit text leaves all labels unchanged, and an empty resulting unit returns without
        /// clearing hot items.
        /// </summary>
        private void SetPulseUnitManually()
        {
            bool isVolumeTimeUnit = false;
            string unit = String.Empty;
            DataItem secondaryFreqOutputSourceItem = _DeviceWidget.GetItem("SecondaryfrequencyOutputSource");
            if (secondaryFreqOutputSourceItem.Value != null && secondaryFreqOutputSourceItem.Value.ToString() == "62")// Volume/ Time flow rate
            {
                DataItem gsvTiUnit = _DeviceWidget.GetItem("GSVFlowRateUnitCode");
                if (gsvTiUnit != null && gsvTiUnit.Value != null)
                {
                    int unitCode = 0;
                    // A value that does not parse leaves unitCode at 0. The map has no entry for
                    // 0, so the unit then comes from the pulse unit text instead.
                    int.TryParse(gsvTiUnit.Value.ToString(), out unitCode);
                    Dictionary<int, string>.KeyCollection keys = m_mapUnitTimeConvFactor.Keys;
                    if (keys != null)
                    {
                        // Lazy fill: the map is populated by the first call that reaches here, and
                        // this instance reuses it afterwards.
                        if (keys.Count == 0)
                            AddItems();
                        if (m_mapUnitTimeConvFactor.ContainsKey(unitCode))
                        {
                            isVolumeTimeUnit = true;
                            // For example, unit code 181 gives "Nm3", which is then used instead
                            // of the pulse unit text below.
                            unit = m_mapUnitTimeConvFactor[unitCode];
                        }
                    }
                }
            }

            DataItem secondaryPulseUnit = _DeviceWidget.GetItem("SecondaryFrequencyPulsesUnit");
            if (secondaryPulseUnit != null && !string.IsNullOrWhiteSpace(secondaryPulseUnit.Text))
            {
                // For example, "kg/s" splits into "kg" and "s", and "kg" becomes the unit unless
                // the map already supplied one. Empty pieces are dropped, so a leading slash does
                // not produce an empty first entry.
                string[] txt = secondaryPulseUnit.Text.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                if (!isVolumeTimeUnit)
                    unit = txt[0];

                // Returning here also skips ClearHotItemsBySource at the end of the method.
                if (string.IsNullOrEmpty(unit))
                    return;

                DataItem pulsesPerUnit = _DeviceWidget.GetItem("FO2PulsesPerUnit");
                DataItem unitsPerPulse = _DeviceWidget.GetItem("FO2UnitsPerPulse");
                if (pulsesPerUnit != null)
                {
                    IProLinkControl control = _DeviceWidget.GetControl("FO2PulsesPerUnit");
                    if (control is TextControl)
                    {
                        TextControl pulsesPerUnitControl = control as TextControl;
                        // The derived unit goes into the label only for the listed device type
                        // codes combined with one of the listed output source codes. Every other
                        // device type or source uses the whole UserValue of the pulse unit item,
                        // not the split text.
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
                                if (secondaryFreqOutputSourceItem.Value != null && (secondaryFreqOutputSourceItem.Value.ToString() == "215" ||
                                    secondaryFreqOutputSourceItem.Value.ToString() == "219" ||
                                    secondaryFreqOutputSourceItem.Value.ToString() == "73" ||
                                    secondaryFreqOutputSourceItem.Value.ToString() == "78" ||
                                    secondaryFreqOutputSourceItem.Value.ToString() == "75" ||
                                    secondaryFreqOutputSourceItem.Value.ToString() == "81" ||
                                    secondaryFreqOutputSourceItem.Value.ToString() == "80" ||
                                    secondaryFreqOutputSourceItem.Value.ToString() == "76" ||
                                    secondaryFreqOutputSourceItem.Value.ToString() == "77" ||
                                    secondaryFreqOutputSourceItem.Value.ToString() == "230" ||
                                    secondaryFreqOutputSourceItem.Value.ToString() == "210" ||
                                    secondaryFreqOutputSourceItem.Value.ToString() == "212")
                                )
                                {
                                    pulsesPerUnitControl.SetLabelText(StringProvider.GetString("PulsePer") + " " + unit);
                                }
                                else
                                {
                                    // A null UserValue makes ?. yield null, so the label becomes
                                    // the PulsePer text followed by a single trailing space.
                                    pulsesPerUnitControl.SetLabelText(StringProvider.GetString("PulsePer") + " " + secondaryPulseUnit.UserValue?.ToString());
                                }
                                break;
                            default:
                                {
                                    pulsesPerUnitControl.SetLabelText(StringProvider.GetString("PulsePer") + " " + secondaryPulseUnit.UserValue?.ToString());
                                }
                                break;
                        }
                    }

                    // The radio button text is built from the unit regardless of device type,
                    // passing the unit as the first argument of the localized format string.
                    control = _DeviceWidget.GetControl("PulseUnit");
                    if (control is ProLinkRadioButton)
                    {
                        (control as ProLinkRadioButton).SetText(String.Format(StringProvider.GetString("FrequencyOutputPulsesPerUnitLabel"), unit));
                    }
                }

                // Mirrors the pulses-per-unit branch with the unit placed before the PerPulse
                // text. For example, unit "kg" gives "kg " followed by that text.
                if (unitsPerPulse != null)
                {
                    IProLinkControl control = _DeviceWidget.GetControl("FO2UnitsPerPulse");
                    if (control is TextControl)
                    {
                        TextControl unitsPerPulseControl = control as TextControl;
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
                                if (secondaryFreqOutputSourceItem.Value != null && (secondaryFreqOutputSourceItem.Value.ToString() == "215" ||
                                    secondaryFreqOutputSourceItem.Value.ToString() == "219" ||
                                    secondaryFreqOutputSourceItem.Value.ToString() == "73" ||
                                    secondaryFreqOutputSourceItem.Value.ToString() == "78" ||
                                    secondaryFreqOutputSourceItem.Value.ToString() == "75" ||
                                    secondaryFreqOutputSourceItem.Value.ToString() == "81" ||
                                    secondaryFreqOutputSourceItem.Value.ToString() == "80" ||
                                    secondaryFreqOutputSourceItem.Value.ToString() == "76" ||
                                    secondaryFreqOutputSourceItem.Value.ToString() == "77" ||
                                    secondaryFreqOutputSourceItem.Value.ToString() == "230" ||
                                    secondaryFreqOutputSourceItem.Value.ToString() == "210" ||
                                    secondaryFreqOutputSourceItem.Value.ToString() == "212")
                                )
                                {
                                    unitsPerPulseControl.SetLabelText(unit + " " + StringProvider.GetString("PerPulse"));
                                }
                                else
                                {
                                    unitsPerPulseControl.SetLabelText(secondaryPulseUnit.UserValue?.ToString() + " " + StringProvider.GetString("PerPulse"));
                                }
                                break;
                            default:
                                {
                                    unitsPerPulseControl.SetLabelText(secondaryPulseUnit.UserValue?.ToString() + " " + StringProvider.GetString("PerPulse"));
                                }
                                break;
                        }
                    }

                    control = _DeviceWidget.GetControl("UnitPulses");
                    if (control is ProLinkRadioButton)
                    {
                        (control as ProLinkRadioButton).SetText(String.Format(StringProvider.GetString("FrequencyOutputUnitsPerPulseLabel"), unit));
                    }
                }
            }

            // Clears hot items whose source is Screen. This runs on every call that does not
            // return early above.
            _DeviceWidget.ClearHotItemsBySource("Screen");
        }

        /// <summary>
        /// Refreshes the labels first. A non-zero FrequencyOutputMode then disables the output
        /// block. Mode 0 re-enables the block and reruns EnableDisableFOGroups, because the
        /// enabling branch of EnableDisableFOparams does not touch the four scaling factor controls
        /// and the group logic sets them per scaling method.
        /// </summary>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            SetPulseUnitManually();
            // Disable/enable controls Depending on FO1 opmode
            if (Device.ReadValue<UInt16>(FREQOPMODE) != 0)
            {
                EnableDisableFOparams(false);
            }
            else
            {
                EnableDisableFOparams(true);
                EnableDisableFOGroups();
            }
        }

        /// <summary>
        /// Enables or disables the output settings as one block, but only when the
        /// SecondaryFODirection control exists; without it nothing changes. The source item and the
        /// optional unit items are toggled through their Enabled flag, and the named controls
        /// through the widget. Disabling covers all ten controls. Enabling skips the four factor
        /// controls, leaving them to EnableDisableFOGroups.
        /// </summary>
        void EnableDisableFOparams(bool value)
        {
            ProLinkControl control = _DeviceWidget.GetControl("SecondaryFODirection") as ProLinkControl;
            if (control != null)
            {
                _DeviceWidget.GetItem("SecondaryfrequencyOutputSource").Enabled = value;

                // Each unit item is optional and is toggled only when the widget has it.
                DataItem secondfreqOutputSourceGroup = _DeviceWidget.GetItem("StdOrSpclMassFlowRateUnitCode");
                if (secondfreqOutputSourceGroup != null)
                {
                    secondfreqOutputSourceGroup.Enabled = value;
                }

                DataItem DenergyFlowOutputSourceGroup = _DeviceWidget.GetItem("DEN_EnergyFlowUnits");
                if (DenergyFlowOutputSourceGroup != null)
                {
                    DenergyFlowOutputSourceGroup.Enabled = value;
                }

                DataItem secFlowOutputVolumeSourceGroup = _DeviceWidget.GetItem("StdOrSpclVolumeFlowRateUnitCode");
                if (secFlowOutputVolumeSourceGroup != null)
                {
                    secFlowOutputVolumeSourceGroup.Enabled = value;
                }

                ProLinkControl scalingMethodControl = _DeviceWidget.GetControl("FrequencyOutputScalingMethod") as ProLinkControl;
                ProLinkControl control1 = _DeviceWidget.GetControl("FO2FrequencyFactor") as ProLinkControl;
                ProLinkControl control2 = _DeviceWidget.GetControl("FO2FlowRateFactor") as ProLinkControl;
                ProLinkControl control3 = _DeviceWidget.GetControl("FO2PulsesPerUnit") as ProLinkControl;
                ProLinkControl control4 = _DeviceWidget.GetControl("FO2UnitsPerPulse") as ProLinkControl;
                ProLinkControl control5 = _DeviceWidget.GetControl("FO2FaultIndication") as ProLinkControl;
                ProLinkControl control6 = _DeviceWidget.GetControl("FO2FaultSetting") as ProLinkControl;
                ProLinkControl control7 = _DeviceWidget.GetControl("FrequencyPulsesUnit") as ProLinkControl;
                ProLinkControl control8 = _DeviceWidget.GetControl("SecondaryFrequencyPulsesUnit") as ProLinkControl;

                _DeviceWidget.GetControl("NoteMessageForFO1andFO2").Visible = !value; // NOTE : This will be visible only if the option is not Off
                if (value)
                {
                    _DeviceWidget.EnableControl(control);
                    _DeviceWidget.EnableControl(scalingMethodControl);
                    _DeviceWidget.EnableControl(control5);
                    _DeviceWidget.EnableControl(control6);
                    _DeviceWidget.EnableControl(control7);
                    _DeviceWidget.EnableControl(control8);
                }
                else
                {
                    _DeviceWidget.DisableControl(control);
                    _DeviceWidget.DisableControl(scalingMethodControl);
                    _DeviceWidget.DisableControl(control1);
                    _DeviceWidget.DisableControl(control2);
                    _DeviceWidget.DisableControl(control3);
                    _DeviceWidget.DisableControl(control4);
                    _DeviceWidget.DisableControl(control5);
                    _DeviceWidget.DisableControl(control6);
                    _DeviceWidget.DisableControl(control7);
                    _DeviceWidget.DisableControl(control8);
                }
            }
        }


        /// <summary>
        /// Users the value changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The <see cref="ProLink.Core.Client.DataItemEventArgs"/> instance containing the event data.</param>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);

            // On a scaling method edit, all four factor items are enabled first, then the unused
            // ones are disabled and their hot items cleared. For example, switching from "1" to
            // "0" re-enables FO2FrequencyFactor and FO2FlowRateFactor and clears the hot item on
            // FO2PulsesPerUnit.
            if (eventArgs.Item.Name == FREQOPSCALING)
            {
                _DeviceWidget.EnableItems(FREQIPFREQ, FOFLOWRATE, UNITPULSE, PULSEUNIT);
                // A value other than "0", "1" or "2" leaves all four factor items enabled.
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
                    _DeviceWidget.DisableItems(FREQIPFREQ, FOFLOWRATE, PULSEUNIT);
                    _DeviceWidget.ClearHotItem(FREQIPFREQ);
                    _DeviceWidget.ClearHotItem(FOFLOWRATE);
                    _DeviceWidget.ClearHotItem(PULSEUNIT);
                }
            }

            // A fault code edit updates only the fault level visibility here, without the label
            // refresh that EnableDisableFOGroups also performs.
            if (eventArgs.Item.Name == FREQFAULTCODE)
            {
                _DeviceWidget.ShowOrHideIfValueEqualsTo<int>(FREQFAULTCODE, 0, FREQFAULTLEVEL);
            }

            // Display a red, flashing message if the user selects secondary FO fault setting code 4
            if (eventArgs.Item.Name == "FO2FaultIndication")
            {
                // Uses the same test as EnableDisableFOGroups, so an edit and a later refresh
                // agree on the flash state.
                if (_DeviceWidget.IsValueEquals<int>(eventArgs.Item.Name, 4))
                {
                    ShowFlashMessage(true);
                }
                else
                {
                    ShowFlashMessage(false);
                }

            }
        }
        /// <summary>
        /// Sets the FrequencyOutputFlashMessage status control to its enabled or disabled status
        /// name. A missing control, or one that is not a status control, is ignored.
        /// </summary>
        private void ShowFlashMessage(bool show)
        {
            if (show)
            {
                IProLinkStatusControl label = _DeviceWidget.GetControl("FrequencyOutputFlashMessage") as IProLinkStatusControl;
                if (label != null)
                {
                    label.SetStatus("FrequencyOutputFlashMessageEnabled");
                }

            }
            else
            {
                IProLinkStatusControl label = _DeviceWidget.GetControl("FrequencyOutputFlashMessage") as IProLinkStatusControl;
                if (label != null)
                {
                    label.SetStatus("FrequencyOutputFlashMessageDisabled");
                }
            }

        }
    }
}
