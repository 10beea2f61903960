/*
 * Shows or hides the PulseScaling item according to the pulse output mode, and in simulation or
 * offline mode sets the pulse scaling units from the flow units that the mode selects.
 * AfterReadItems reacts only when a read included PulseOutputMode. AfterSubscribe does the same
 * visibility check, then reads the flow-unit item that matches the mode and passes its code to
 * SetPulseScalingUnits, which translates it into a pulse scaling unit code and writes that to the
 * device.
 */
using System;
using System.Linq;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.DeviceUI;
using ProLink.Controls;


namespace Pelvato.Device
{
    public class PulseOutputScalingWidgetMeditor : WidgetMediatorBase
    {
        public PulseOutputScalingWidgetMeditor(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            // Reads that did not include PulseOutputMode leave the visibility as it is.
            if (eventArgs.ItemValueResultCollection.Contains("PulseOutputMode"))
            {
                DataItem itemmode = _DeviceWidget.GetItem("PulseOutputMode");
                // Modes "0" and "1" hide the scaling item; any other mode, as well as a missing
                // item or a null value, shows it.
                if (itemmode != null && itemmode.Value != null && (itemmode.Value.ToString() == "0" || itemmode.Value.ToString() == "1"))
                {
                    _DeviceWidget.HideItem("PulseScaling");
                }
                else
                {
                    _DeviceWidget.ShowItem("PulseScaling");
                }
            }
        }
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            DataItem itemmode = _DeviceWidget.GetItem("PulseOutputMode");
            // Same visibility rule as AfterReadItems, applied to the mode value present after
            // subscribing.
            if (itemmode != null && itemmode.Value != null && (itemmode.Value.ToString() == "0" || itemmode.Value.ToString() == "1"))
            {
                _DeviceWidget.HideItem("PulseScaling");
            }
            else
            {
                _DeviceWidget.ShowItem("PulseScaling");
            }
            // Here the feature check takes a set expression; the units are derived only in
            // simulation or offline mode.
            if (Device.IsFeatureSetMatch("IsSimulation Or IsOffline"))
            {
                string ValueToBeWritten = String.Empty;
                EnumDataItem pulseScalingItem = _DeviceWidget.GetItem("PulseScalingUnits") as EnumDataItem;

                // Nothing is written unless the mode has a value and the scaling item's definition
                // already carries a SpecialUnit.
                if (itemmode != null && itemmode.Value != null && pulseScalingItem != null && pulseScalingItem.Definition != null &&
                    pulseScalingItem.Definition.SpecialUnit != null)
                {
                    // Mode 2 reads VolumeFlowUnits, 3 VelocityFlowUnits, 4 MassFlowUnits and 5
                    // correctedVolumeFlowUnits. Modes 2, 4 and 5 also replace the SpecialUnit name
                    // after the write, mode 3 leaves it unchanged, and any other mode writes
                    // nothing.
                    switch (itemmode.Value.ToString())
                    {
                        // The unit is read as text to match the string keys of
                        // SetPulseScalingUnits; for example, a VolumeFlowUnits of "24" writes 41
                        // and then sets specialVolumeUnit_VF.
                        case "2": ValueToBeWritten = Device.ReadValue<String>("VolumeFlowUnits");
                            SetPulseScalingUnits(ValueToBeWritten);
                            pulseScalingItem.Definition.SpecialUnit = "specialVolumeUnit_VF";
                            break;
                        case "3": ValueToBeWritten = Device.ReadValue<String>("VelocityFlowUnits");
                            SetPulseScalingUnits(ValueToBeWritten);
                            break;
                        case "4": ValueToBeWritten = Device.ReadValue<String>("MassFlowUnits");
                            SetPulseScalingUnits(ValueToBeWritten);
                            pulseScalingItem.Definition.SpecialUnit = "specialVolumeUnit_MF";
                            break;
                        case "5": ValueToBeWritten = Device.ReadValue<String>("correctedVolumeFlowUnits");
                            SetPulseScalingUnits(ValueToBeWritten);
                            pulseScalingItem.Definition.SpecialUnit = "specialVolumeUnit_CVF";
                            break;
                    }
                }
            }
        }


        /// <summary>
        /// Translates a flow-unit code, given as a string, into a pulse scaling unit code by table
        /// lookup and writes it to PulseScalingUnits. Several flow codes share one result: 70 to 72
        /// give 60, 73 to 76 give 61, 77 to 79 give 62, 80 to 83 give 63 and 84 to 86 give 64.
        /// Example: "75" writes 61. A null, empty or unlisted code writes nothing, so the previous
        /// value stays.
        /// </summary>
        private void SetPulseScalingUnits(string scaleUnit)
        {

            if (!string.IsNullOrEmpty(scaleUnit))
            {
                switch (scaleUnit)
                {
                    case "70": Device.Write("PulseScalingUnits", 60);
                        break;
                    case "71": Device.Write("PulseScalingUnits", 60);
                        break;
                    case "72": Device.Write("PulseScalingUnits", 60);
                        break;
                    case "73": Device.Write("PulseScalingUnits", 61);
                        break;
                    case "74": Device.Write("PulseScalingUnits", 61);
                        break;
                    case "75": Device.Write("PulseScalingUnits", 61);
                        break;
                    case "76": Device.Write("PulseScalingUnits", 61);
                        break;
                    case "77": Device.Write("PulseScalingUnits", 62);
                        break;
                    case "78": Device.Write("PulseScalingUnits", 62);
                        break;
                    case "79": Device.Write("PulseScalingUnits", 62);
                        break;
                    case "80": Device.Write("PulseScalingUnits", 63);
                        break;
                    case "81": Device.Write("PulseScalingUnits", 63);
                        break;
                    case "82": Device.Write("PulseScalingUnits", 63);
                        break;
                    case "83": Device.Write("PulseScalingUnits", 63);
                        break;
                    case "84": Device.Write("PulseScalingUnits", 64);
                        break;
                    case "85": Device.Write("PulseScalingUnits", 64);
                        break;
                    case "86": Device.Write("PulseScalingUnits", 64);
                        break;
                    // From here the entries are not ranges: each result collects a scattered set
                    // of codes, for example 22, 16, 136 and 235 all write 40.
                    case "22": Device.Write("PulseScalingUnits", 40);
                        break;
                    case "16": Device.Write("PulseScalingUnits", 40);
                        break;
                    case "136": Device.Write("PulseScalingUnits", 40);
                        break;
                    case "235": Device.Write("PulseScalingUnits", 40);
                        break;
                    case "26": Device.Write("PulseScalingUnits", 112);
                        break;
                    case "15": Device.Write("PulseScalingUnits", 112);
                        break;
                    case "130": Device.Write("PulseScalingUnits", 112);
                        break;
                    case "27": Device.Write("PulseScalingUnits", 112);
                        break;
                    case "132": Device.Write("PulseScalingUnits", 46);
                        break;
                    case "133": Device.Write("PulseScalingUnits", 46);
                        break;
                    case "134": Device.Write("PulseScalingUnits", 46);
                        break;
                    case "135": Device.Write("PulseScalingUnits", 46);
                        break;
                    case "137": Device.Write("PulseScalingUnits", 42);
                        break;
                    case "18": Device.Write("PulseScalingUnits", 42);
                        break;
                    case "30": Device.Write("PulseScalingUnits", 42);
                        break;
                    case "31": Device.Write("PulseScalingUnits", 42);
                        break;
                    case "24": Device.Write("PulseScalingUnits", 41);
                        break;
                    case "17": Device.Write("PulseScalingUnits", 41);
                        break;
                    case "138": Device.Write("PulseScalingUnits", 41);
                        break;
                    case "240": Device.Write("PulseScalingUnits", 41);
                        break;
                    case "28": Device.Write("PulseScalingUnits", 43);
                        break;
                    case "19": Device.Write("PulseScalingUnits", 43);
                        break;
                    case "131": Device.Write("PulseScalingUnits", 43);
                        break;
                    case "29": Device.Write("PulseScalingUnits", 43);
                        break;
                    // The last entries map fewer codes each; 20, 21, 241 and 253 each have a
                    // result of their own.
                    case "245": Device.Write("PulseScalingUnits", 166);
                        break;
                    case "121": Device.Write("PulseScalingUnits", 166);
                        break;
                    case "246": Device.Write("PulseScalingUnits", 166);
                        break;
                    case "123": Device.Write("PulseScalingUnits", 168);
                        break;
                    case "242": Device.Write("PulseScalingUnits", 168);
                        break;
                    case "20": Device.Write("PulseScalingUnits", 44);
                        break;
                    case "21": Device.Write("PulseScalingUnits", 45);
                        break;
                    case "241": Device.Write("PulseScalingUnits", 248);
                        break;
                    case "253": Device.Write("PulseScalingUnits", 249);
                        break;
                }
            }
        }

    }
}
