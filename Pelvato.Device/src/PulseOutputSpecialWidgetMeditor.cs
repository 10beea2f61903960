/*
 * Keeps a device widget's pulse-scaling controls in step with two device items, PulseScalingUnits
 * and PulseOutputMode. AfterReadItems and DeviceValueChanged react when either item arrives or
 * changes. When the scaling code is 253 or 249 they pass both codes to SpecialUnitAsSetLabel,
 * which picks a special-unit item name, stores it on the scaling item's definition, reads that
 * item's value and shows it through SetTheLabel; other scaling codes publish the NotSpecialUnit
 * state. AfterSubscribe and AfterReadItems hide the PulseScaling item for output modes 0 and 1 and
 * show it otherwise. In simulation or offline mode AfterSubscribe also derives a scaling code from
 * the flow unit that the output mode points to and writes it to the device through
 * SetPulseScalingUnits.
 */
using System;
using System.Data.SqlTypes;
using System.Linq;
using ProLink.Core.Client;
using ProLink.DeviceUI;
using ProLink.Core;
using ProLink.Controls;

namespace Pelvato.Device
{
    /// <summary>
    /// Mediator with no fields of its own: it works through _DeviceWidget for items, controls and
    /// published states, and through Device for identity, reads and writes.
    /// </summary>
    class PulseOutputSpecialWidgetMeditor : WidgetMediatorBase
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="PulseOutputSpecialWidgetMeditor"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="dataConfiguration">The data configuration.</param>
        /// <param name="widgetDefinition">The widget definition.</param>.
        public PulseOutputSpecialWidgetMeditor(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }
        #endregion

        #region Public Methods.
        /// <summary>
        /// Device Values have been read - update the special unit label and the pulse scaling visibility.
        /// </summary>
        /// <param name="source">The source of the event.</param>
        /// <param name="eventArgs">The <see cref="ResultValueItemsEventArgs"/> instance containing the event data.</param>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            // Runs only when this read result holds at least one of the two items. Both items are
            // then fetched from the widget, so the current value of the other item is used even if
            // it was not part of this read.
            if (eventArgs.ItemValueResultCollection.Contains("PulseScalingUnits") || eventArgs.ItemValueResultCollection.Contains("PulseOutputMode"))
            {

                DataItem pulseScaling = _DeviceWidget.GetItem("PulseScalingUnits");
                DataItem pulseOutput = _DeviceWidget.GetItem("PulseOutputMode");

                // && binds tighter than ||, so the test passes for type code 115 whatever
                // VersionRF is, and for type code 58 only when VersionRF differs from 5.2.1. The
                // visibility step below runs whether or not this test passes.
                if ((Device.Identity.VersionRF != "5.2.1") && (Device.Identity.DeviceTypeCode == 58) || Device.Identity.DeviceTypeCode == 115)
                {
                    // Without a scaling value nothing is published, and the label keeps whatever
                    // text it had.
                    if (pulseScaling != null && pulseScaling.Value != null)
                    {
                        // Convert.ToInt16 accepts a boxed number or its string form; a non-numeric
                        // string or a value outside the Int16 range throws.
                        if ((Convert.ToInt16(pulseScaling.Value) == 253) ||
                            (Convert.ToInt16(pulseScaling.Value) == 249))
                        {
                            // With a special scaling code but no output-mode value, neither the
                            // label nor any state is published.
                            if (pulseOutput != null && pulseOutput.Value != null)
                            {
                                SpecialUnitAsSetLabel(Convert.ToInt16(pulseOutput.Value), Convert.ToInt16(pulseScaling.Value));
                            }
                        }
                        else
                        {
                            // Any scaling code other than 253 or 249 switches the widget to the
                            // NotSpecialUnit state.
                            _DeviceWidget.PublishState("NotSpecialUnit");
                        }
                    }
                }
                // The test is on the string form, so any value whose ToString gives 0 or 1 hides
                // PulseScaling whatever its type; a missing mode, or any other value, shows it.
                if (pulseOutput != null && pulseOutput.Value != null && (pulseOutput.Value.ToString() == "0" || pulseOutput.Value.ToString() == "1"))
                {
                    _DeviceWidget.HideItem("PulseScaling");
                }
                else
                {
                    _DeviceWidget.ShowItem("PulseScaling");
                }

            }
        }

        /// <summary>
        /// Handles single-value changes, running the base handler first. Unlike AfterReadItems it
        /// makes no identity test and leaves PulseScaling visibility alone, so on devices that fail
        /// the type-code test in SpecialUnitAsSetLabel a special scaling code changes nothing here.
        /// </summary>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            if (eventArgs.Item.Name == "PulseScalingUnits" || eventArgs.Item.Name == "PulseOutputMode")
            {
                DataItem pulseScaling = _DeviceWidget.GetItem("PulseScalingUnits");
                if (pulseScaling != null && pulseScaling.Value != null)
                {
                    if ((Convert.ToInt16(pulseScaling.Value) == 253) || (Convert.ToInt16(pulseScaling.Value) == 249))
                    {
                        // The output mode is fetched only when the scaling code is one of the two
                        // special codes.
                        DataItem pulseOutput = _DeviceWidget.GetItem("PulseOutputMode");

                        SpecialUnitAsSetLabel(Convert.ToInt16(pulseOutput.Value), Convert.ToInt16(pulseScaling.Value));
                    }
                    else
                        _DeviceWidget.PublishState("NotSpecialUnit");
                }
            }
        }

        /// <summary>
        /// After subscription, sets PulseScaling visibility from the current output mode by the
        /// same rule as AfterReadItems, then handles the simulation case.
        /// </summary>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            DataItem pulseOutput = _DeviceWidget.GetItem("PulseOutputMode");
            // Records only that a mode value exists; the simulation block below reuses it before
            // switching on the value.
            bool pulseOutputValue = (pulseOutput != null && pulseOutput.Value != null);
            if (pulseOutputValue && (pulseOutput.Value.ToString() == "0" || pulseOutput.Value.ToString() == "1"))
            {
                _DeviceWidget.HideItem("PulseScaling");
            }
            else
            {
                _DeviceWidget.ShowItem("PulseScaling");
            }

            //For Simulation mode
            //Uses the PulseOutputMode value to get the PulseScalingUnits
            if (Device.IsFeatureSetMatch("IsSimulation Or IsOffline"))
            {
                // Holds the unit code, as a string, read for the flow quantity the mode selects;
                // it stays null when no case matches.
                string scaleUnit = null;
                EnumDataItem item = _DeviceWidget.GetItem("PulseScalingUnits") as EnumDataItem;
                // Requires the scaling item to be an EnumDataItem whose definition already names a
                // special unit; otherwise nothing is written and the definition is untouched.
                if (pulseOutputValue && item != null && item.Definition != null && item.Definition.SpecialUnit != null)
                {
                    // Modes 2 to 5 each read a different flow-units item and pass it to
                    // SetPulseScalingUnits; any other mode writes nothing. For example, mode 2
                    // with VolumeFlowUnits read as 73 writes 61 to PulseScalingUnits.
                    switch (pulseOutput.Value.ToString())
                    {
                        case "2":
                            scaleUnit = Device.ReadValue<string>("VolumeFlowUnits");
                            SetPulseScalingUnits(scaleUnit);
                            // Same identity test as in AfterReadItems, evaluated the same way. For
                            // devices that pass, the definition's SpecialUnit is pointed at the
                            // volume special-unit item for this flow kind, after the write has
                            // been issued.
                            if (((Device.Identity.VersionRF != "5.2.1") && (Device.Identity.DeviceTypeCode == 58)) || Device.Identity.DeviceTypeCode == 115)
                            {
                                item.Definition.SpecialUnit = "specialVolumeUnit_VF";
                            }

                            break;
                        // Mode 3 never replaces SpecialUnit, so the definition keeps whichever
                        // name it already held.
                        case "3":
                            scaleUnit = Device.ReadValue<string>("VelocityFlowUnits");
                            SetPulseScalingUnits(scaleUnit);
                            break;
                        case "4":
                            scaleUnit = Device.ReadValue<string>("MassFlowUnits");
                            SetPulseScalingUnits(scaleUnit);
                            if (((Device.Identity.VersionRF != "5.2.1") && (Device.Identity.DeviceTypeCode == 58)) || Device.Identity.DeviceTypeCode == 115)
                            {
                                item.Definition.SpecialUnit = "specialVolumeUnit_MF";
                            }
                            break;
                        case "5":
                            scaleUnit = Device.ReadValue<string>("correctedVolumeFlowUnits");
                            SetPulseScalingUnits(scaleUnit);
                            if (((Device.Identity.VersionRF != "5.2.1") && (Device.Identity.DeviceTypeCode == 58)) || Device.Identity.DeviceTypeCode == 115)
                            {
                                item.Definition.SpecialUnit = "specialVolumeUnit_CVF";
                            }
                            break;

                    }
                }
            }
        }
        #endregion

        #region privateMethods
        /// <summary>
        /// Sets the pulse scaling units.
        /// </summary>
        /// <param name="scaleUnit">The scale unit.</param>
        private void SetPulseScalingUnits(string scaleUnit)
        {
            // A null or empty unit code writes nothing.
            if (!string.IsNullOrEmpty(scaleUnit))
            {
                // Maps each listed flow-unit code to a scaling code and writes it to the device;
                // codes not listed write nothing. Several inputs share one target: 70, 71 and 72
                // all write 60, 73 to 76 write 61, and 84 to 86 write 64.
                switch (scaleUnit)
                {
                    case "70":
                        Device.Write("PulseScalingUnits", 60);
                        break;
                    case "71":
                        Device.Write("PulseScalingUnits", 60);
                        break;
                    case "72":
                        Device.Write("PulseScalingUnits", 60);
                        break;
                    case "73":
                        Device.Write("PulseScalingUnits", 61);
                        break;
                    case "74":
                        Device.Write("PulseScalingUnits", 61);
                        break;
                    case "75":
                        Device.Write("PulseScalingUnits", 61);
                        break;
                    case "76":
                        Device.Write("PulseScalingUnits", 61);
                        break;
                    case "77":
                        Device.Write("PulseScalingUnits", 62);
                        break;
                    case "78":
                        Device.Write("PulseScalingUnits", 62);
                        break;
                    case "79":
                        Device.Write("PulseScalingUnits", 62);
                        break;
                    case "80":
                        Device.Write("PulseScalingUnits", 63);
                        break;
                    case "81":
                        Device.Write("PulseScalingUnits", 63);
                        break;
                    case "82":
                        Device.Write("PulseScalingUnits", 63);
                        break;
                    case "83":
                        Device.Write("PulseScalingUnits", 63);
                        break;
                    case "84":
                        Device.Write("PulseScalingUnits", 64);
                        break;
                    case "85":
                        Device.Write("PulseScalingUnits", 64);
                        break;
                    case "86":
                        Device.Write("PulseScalingUnits", 64);
                        break;
                    // From here the inputs are grouped by target rather than in numeric order; for
                    // example 22, 16, 136 and 235 all write 40.
                    case "22":
                        Device.Write("PulseScalingUnits", 40);
                        break;
                    case "16":
                        Device.Write("PulseScalingUnits", 40);
                        break;
                    case "136":
                        Device.Write("PulseScalingUnits", 40);
                        break;
                    case "235":
                        Device.Write("PulseScalingUnits", 40);
                        break;
                    case "26":
                        Device.Write("PulseScalingUnits", 112);
                        break;
                    case "15":
                        Device.Write("PulseScalingUnits", 112);
                        break;
                    case "130":
                        Device.Write("PulseScalingUnits", 112);
                        break;
                    case "27":
                        Device.Write("PulseScalingUnits", 112);
                        break;
                    case "132":
                        Device.Write("PulseScalingUnits", 46);
                        break;
                    case "133":
                        Device.Write("PulseScalingUnits", 46);
                        break;
                    case "134":
                        Device.Write("PulseScalingUnits", 46);
                        break;
                    case "135":
                        Device.Write("PulseScalingUnits", 46);
                        break;
                    case "137":
                        Device.Write("PulseScalingUnits", 42);
                        break;
                    case "18":
                        Device.Write("PulseScalingUnits", 42);
                        break;
                    case "30":
                        Device.Write("PulseScalingUnits", 42);
                        break;
                    case "31":
                        Device.Write("PulseScalingUnits", 42);
                        break;
                    case "24":
                        Device.Write("PulseScalingUnits", 41);
                        break;
                    case "17":
                        Device.Write("PulseScalingUnits", 41);
                        break;
                    case "138":
                        Device.Write("PulseScalingUnits", 41);
                        break;
                    case "240":
                        Device.Write("PulseScalingUnits", 41);
                        break;
                    case "28":
                        Device.Write("PulseScalingUnits", 43);
                        break;
                    case "19":
                        Device.Write("PulseScalingUnits", 43);
                        break;
                    case "131":
                        Device.Write("PulseScalingUnits", 43);
                        break;
                    case "29":
                        Device.Write("PulseScalingUnits", 43);
                        break;
                    case "245":
                        Device.Write("PulseScalingUnits", 166);
                        break;
                    case "121":
                        Device.Write("PulseScalingUnits", 166);
                        break;
                    case "246":
                        Device.Write("PulseScalingUnits", 166);
                        break;
                    case "123":
                        Device.Write("PulseScalingUnits", 168);
                        break;
                    case "242":
                        Device.Write("PulseScalingUnits", 168);
                        break;
                    case "20":
                        Device.Write("PulseScalingUnits", 44);
                        break;
                    case "21":
                        Device.Write("PulseScalingUnits", 45);
                        break;
                    // Input 253 is written as 249, one of the two scaling codes that
                    // AfterReadItems and DeviceValueChanged handle as special, so once that value
                    // is read back it takes the special-unit path.
                    case "253":
                        Device.Write("PulseScalingUnits", 249);
                        break;
                    case "241":
                        Device.Write("PulseScalingUnits", 248);
                        break;
                }
            }
        }

        /// <summary>
        /// Specials the unit as set label.
        /// </summary>
        /// <param name="pulseOutputMode">The pulse output mode.</param>
        /// <param name="pulseScalingUnits">The pulse scaling units.</param>
        private void SpecialUnitAsSetLabel(short pulseOutputMode, short pulseScalingUnits)
        {
            // Stays empty when the scaling code matches neither branch inside modes 2, 4 or 5; the
            // label is then set to this empty string.
            string specialUnit = string.Empty;
            // The cast gives null if the item is not an EnumDataItem, which the check below turns
            // into a no-op.
            EnumDataItem item = _DeviceWidget.GetItem("PulseScalingUnits") as EnumDataItem;
            // && binds tighter than ||, so type code 115 passes at any revision, while type code
            // 58 passes only above field device revision 2. Failing devices get no label, no state
            // and no definition change.
            if (Device.Identity.FieldDeviceRevision > 2
               && Device.Identity.DeviceTypeCode == 58 || Device.Identity.DeviceTypeCode == 115)
            {


                if (item != null && item.Definition != null)
                {
                    //0=Not Configured,1=Frequency,2=Volume Flow Rate,3=Velocity Flow Rate,4=Mass Flow Rate,5=Corrected Volume Flow Rate.
                    switch (pulseOutputMode)
                    {
                        // For modes 2, 4 and 5, 253 selects the specialFlowRateUnit_ item and 249
                        // the specialVolumeUnit_ item, with suffix VF, MF or CVF for the mode. The
                        // chosen name is stored on the definition and that item's value becomes
                        // the label text. For example, mode 4 with code 249 reads
                        // specialVolumeUnit_MF, stores that name and shows the value read. Modes
                        // 0, 1 and 3 fall through the switch, leaving label, state and definition
                        // unchanged.
                        case 2:
                            if (pulseScalingUnits == 253)
                            {
                                specialUnit = Device.ReadValue<string>("specialFlowRateUnit_VF");
                                item.Definition.SpecialUnit = "specialFlowRateUnit_VF";
                            }
                            else if (pulseScalingUnits == 249)
                            {
                                specialUnit = Device.ReadValue<string>("specialVolumeUnit_VF");
                                item.Definition.SpecialUnit = "specialVolumeUnit_VF";

                            }
                            SetTheLabel(specialUnit);
                            break;
                        case 4:
                            if (pulseScalingUnits == 253)
                            {
                                specialUnit = Device.ReadValue<string>("specialFlowRateUnit_MF");
                                item.Definition.SpecialUnit = "specialFlowRateUnit_MF";

                            }
                            else if (pulseScalingUnits == 249)
                            {
                                specialUnit = Device.ReadValue<string>("specialVolumeUnit_MF");
                                item.Definition.SpecialUnit = "specialVolumeUnit_MF";

                            }
                            SetTheLabel(specialUnit);
                            break;
                        case 5:
                            if (pulseScalingUnits == 253)
                            {
                                specialUnit = Device.ReadValue<string>("specialFlowRateUnit_CVF");
                                item.Definition.SpecialUnit = "specialFlowRateUnit_CVF";
                            }
                            else if (pulseScalingUnits == 249)
                            {
                                specialUnit = Device.ReadValue<string>("specialVolumeUnit_CVF");
                                item.Definition.SpecialUnit = "specialVolumeUnit_CVF";
                            }
                            SetTheLabel(specialUnit);
                            break;
                    }
                }
            }

        }

        /// <summary>
        /// Writes the text into the PulseScalingUnitText control when the widget has one, then
        /// publishes the SpecialUnit state either way, so the state changes even when the control
        /// is absent.
        /// </summary>
        private void SetTheLabel(string specialUnit)
        {
            var labe = _DeviceWidget.GetControl("PulseScalingUnitText");
            if (labe != null)
            {
                (labe as ProLinkStaticTextBlock).SetLabelText(specialUnit);
            }
            _DeviceWidget.PublishState("SpecialUnit");
        }
        #endregion
    }

}
