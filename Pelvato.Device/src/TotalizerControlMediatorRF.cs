/*
 * Drives the RF totalizer screen. After reads and on every device value change,
 * TotalizerConfiguration picks which total to show: 1 shows volume, 2 shows velocity, and anything
 * else shows mass. Device changes to TotalizerControl also toggle the Start and Stop buttons. In
 * simulation or offline mode, after subscribing, it reads the flow unit for the configured kind
 * and writes a matching TotalizerUnitCode to the device.
 */
using System;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DeviceUI;

namespace Pelvato.Device
{
    internal class TotalizerControlMediatorRF : WidgetMediatorBase
    {
        public TotalizerControlMediatorRF(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        /// <summary>
        /// after readitems to display mass or volume in UI.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="eventArgs"></param>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            var totalizerConfiguration = this._DeviceWidget.GetItem("TotalizerConfiguration");
            var totalizerUnitCode = this._DeviceWidget.GetItem("TotalizerUnitCode");

            if (totalizerConfiguration != null && totalizerConfiguration.Value != null)
            {
                // Example: a value of 1 shows VolumeTotal and hides mass, velocity and corrected
                // volume. A value of 0 or 3 falls to the else branch and shows MassTotal.
                if (Convert.ToInt16(totalizerConfiguration.Value) == 1)
                {
                    this._DeviceWidget.HideItem("MassTotal");
                    this._DeviceWidget.ShowItem("VolumeTotal");
                    this._DeviceWidget.HideItem("VelocityTotal");
                    this._DeviceWidget.HideItem("CorrectedVolumeFlowTotal");
                }
                else if (Convert.ToInt16(totalizerConfiguration.Value) == 2)
                {
                    this._DeviceWidget.HideItem("VolumeTotal");
                    this._DeviceWidget.HideItem("MassTotal");
                    this._DeviceWidget.ShowItem("VelocityTotal");
                }
                else
                {
                    this._DeviceWidget.HideItem("VelocityTotal");
                    this._DeviceWidget.ShowItem("MassTotal");
                    this._DeviceWidget.HideItem("VolumeTotal");
                }
            }
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);

            //Controls logic
            if (eventArgs.Item.Name == "TotalizerControl")
            {
                ProLinkButton btnStart = this._DeviceWidget.GetControl("Start") as ProLinkButton;
                ProLinkButton btnStop = this._DeviceWidget.GetControl("Stop") as ProLinkButton;
                // The same switch as for total_control: 1 enables Stop only, 2 enables Start only.
                // Null converts to 0 and changes nothing.
                switch (Convert.ToInt16(eventArgs.Item.Value))
                {
                    case 1:
                        this._DeviceWidget.DisableControl(btnStart);
                        this._DeviceWidget.EnableControl(btnStop);
                        break;
                    case 2:
                        this._DeviceWidget.DisableControl(btnStop);
                        this._DeviceWidget.EnableControl(btnStart);
                        break;
                }
            }

            //mass, volume switch logic
            var totalizerConfiguration = this._DeviceWidget.GetItem("TotalizerConfiguration");
            var totalizerUnitCode = this._DeviceWidget.GetItem("TotalizerUnitCode");

            // Runs on every device value change, not only changes to TotalizerConfiguration, so
            // visibility follows the latest configuration value. Unlike AfterReadItems, case 1
            // here leaves CorrectedVolumeFlowTotal untouched.
            if (totalizerConfiguration != null && totalizerConfiguration.Value != null)
            {
                if (Convert.ToInt16(totalizerConfiguration.Value) == 1)
                {
                    this._DeviceWidget.HideItem("MassTotal");
                    this._DeviceWidget.ShowItem("VolumeTotal");
                    this._DeviceWidget.HideItem("VelocityTotal");
                }
                else if (Convert.ToInt16(totalizerConfiguration.Value) == 2)
                {
                    this._DeviceWidget.HideItem("VolumeTotal");
                    this._DeviceWidget.HideItem("MassTotal");
                    this._DeviceWidget.ShowItem("VelocityTotal");
                }
                else
                {
                    this._DeviceWidget.HideItem("VelocityTotal");
                    this._DeviceWidget.ShowItem("MassTotal");
                    this._DeviceWidget.HideItem("VolumeTotal");
                }
            }
        }


        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);

            // Unit codes are written only when the device matches the "IsSimulation Or IsOffline"
            // feature expression.
            if (base.Device.IsFeatureSetMatch("IsSimulation Or IsOffline"))
            {
                var totalizerConfiguration = this._DeviceWidget.GetItem("TotalizerConfiguration") as EnumDataItem;
                if (totalizerConfiguration != null && totalizerConfiguration.Value != null)
                {
                    // Compared as strings, so only "1", "2" and "3" lead to a write. Here mass
                    // requires exactly "3", while the visibility logic shows mass for any value
                    // other than 1 or 2.
                    var totalUnit = totalizerConfiguration.Value.ToString();
                    if (totalUnit == "1")
                    {
                        // The flow unit is read from the device as a string and passed as-is to
                        // SetTotalUnits.
                        var deviceUnit = base.Device.ReadValue<string>("VolumeFlowUnits");
                        SetTotalUnits(deviceUnit);
                    }
                    else if (totalUnit == "2")
                    {
                        var deviceUnit = base.Device.ReadValue<string>("VelocityFlowUnits");
                        SetTotalUnits(deviceUnit);
                    }
                    else if (totalUnit == "3")
                    {
                        var deviceUnit = base.Device.ReadValue<string>("MassFlowUnits");
                        SetTotalUnits(deviceUnit);
                    }
                }
            }
        }

        private void SetTotalUnits(string totalUnit)
        {
            // A null or empty unit writes nothing.
            if (!string.IsNullOrEmpty(totalUnit))
            {
                // Several flow unit codes map to one totalizer code. For example "16", "136", "22"
                // and "235" all write 40. A code not listed writes nothing, so the device keeps
                // its current TotalizerUnitCode.
                switch (totalUnit)
                {
                    case "16": //Volume flow units starts.
                    case "136":
                    case "22":
                    case "235":
                        // Each case makes a single Device.Write with an integer, then breaks out
                        // of the switch.
                        base.Device.Write("TotalizerUnitCode", 40);
                        break;
                    case "15":
                    case "26":
                    case "130":
                    case "27":
                        base.Device.Write("TotalizerUnitCode", 112);
                        break;
                    case "132":
                    case "133":
                    case "134":
                    case "135":
                        base.Device.Write("TotalizerUnitCode", 46);
                        break;
                    case "18":
                    case "30":
                    case "31":
                    case "137":
                        base.Device.Write("TotalizerUnitCode", 42);
                        break;
                    case "17":
                    case "24":
                    case "138":
                    case "240":
                        base.Device.Write("TotalizerUnitCode", 41);
                        break;
                    case "19":
                    case "28":
                    case "29":
                    case "131":
                        base.Device.Write("TotalizerUnitCode", 43);
                        break;
                    case "245":
                    case "121":
                    case "246":
                        base.Device.Write("TotalizerUnitCode", 166);
                        break;
                    case "242":
                    case "123":
                        base.Device.Write("TotalizerUnitCode", 168);
                        break;
                    case "20":
                        base.Device.Write("TotalizerUnitCode", 44);
                        break;
                    case "21":
                        base.Device.Write("TotalizerUnitCode", 45);
                        break;
                    case "253":
                        base.Device.Write("TotalizerUnitCode", 249);
                        break;
                    case "241":
                        base.Device.Write("TotalizerUnitCode", 248);
                        break;
                    // These codes map in groups of three or four to consecutive targets 60 to 64.
                    case "70":  //Std Gas.
                    case "71":
                    case "72":
                        base.Device.Write("TotalizerUnitCode", 60);
                        break;
                    case "73":
                    case "74":
                    case "75":
                    case "76":
                        base.Device.Write("TotalizerUnitCode", 61);
                        break;
                    case "77":
                    case "78":
                    case "79":
                        base.Device.Write("TotalizerUnitCode", 62);
                        break;
                    case "80":
                    case "81":
                    case "82":
                    case "83":
                        base.Device.Write("TotalizerUnitCode", 63);
                        break;
                    case "84":
                    case "85":
                    case "86":
                        base.Device.Write("TotalizerUnitCode", 64);
                        break;
                }
            }
        }
    }
}
