/*
 * Keeps a totalizer widget's visible fields and buttons in step with device values. After a read,
 * and on every device value change, a totalizer configuration value of 1 to 4 picks one of four
 * total items to show and hides the other three. A change to the totalizer control item also
 * switches which of the Start and Stop buttons is enabled. Each value change then decides from two
 * device feature flags whether the elapsed-time-meter UI is shown. On subscribe, and only in
 * simulation or offline mode, the flow unit for the configured total is mapped to a totalizer unit
 * code and written back to the device.
 */
using System;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.DeviceUI;

namespace Pelvato.Device
{
    /// <summary>
    /// Holds no state of its own: every member acts through the inherited _DeviceWidget and Device.
    /// </summary>
    internal class TotalizerControlMediator8800DHR7 : WidgetMediatorBase
    {
        /// <summary>
        /// Passes everything straight to the base mediator and adds no setup.
        /// </summary>
        public TotalizerControlMediator8800DHR7(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition) { }

        /// <summary>
        /// Runs after a batch of items is read. The widget item only acts as a gate that must exist
        /// and hold a value, while the switch uses the value read from the device as a ushort. Any
        /// value outside 1 to 4 leaves every total item as it was.
        /// </summary>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            var configParam = _DeviceWidget.GetItem("TotalizerConfiguration");
            var totalizerConfiguration = Device.ReadValue<ushort>("TotalizerConfiguration");
          
            if (configParam != null && configParam.Value != null)
            {
                switch (totalizerConfiguration)
                {
                    case 1:
                        _DeviceWidget.HideItem("MassTotal");
                        _DeviceWidget.ShowItem("VolumeTotal");
                        _DeviceWidget.HideItem("VelocityTotal");
                        _DeviceWidget.HideItem("CorrectedVolumeFlowTotal");
                        break;
                    case 2:
                        _DeviceWidget.HideItem("VolumeTotal");
                        _DeviceWidget.HideItem("MassTotal");
                        _DeviceWidget.ShowItem("VelocityTotal");
                        _DeviceWidget.HideItem("CorrectedVolumeFlowTotal");
                        break;
                    case 3:
                        _DeviceWidget.HideItem("VelocityTotal");
                        _DeviceWidget.ShowItem("MassTotal");
                        _DeviceWidget.HideItem("VolumeTotal");
                        _DeviceWidget.HideItem("CorrectedVolumeFlowTotal");
                        break;
                    case 4:
                        _DeviceWidget.HideItem("VelocityTotal");
                        _DeviceWidget.HideItem("MassTotal");
                        _DeviceWidget.HideItem("VolumeTotal");
                        _DeviceWidget.ShowItem("CorrectedVolumeFlowTotal");
                        break;
                }
            }
        }

        /// <summary>
        /// The base handler runs first, before any visibility changes. This handler fires for any
        /// changed item, not only totalizer ones, so the visibility and elapsed-time-meter checks
        /// below repeat on every change.
        /// </summary>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);

            // Only a change to the totalizer control item touches the buttons. For example, a
            // value of 1 disables Start and enables Stop, 2 does the reverse, and any other value
            // leaves both as they were.
            if (eventArgs.Item.Name == "TotalizerControl")
            {
                var startButton = _DeviceWidget.GetControl("Start") as ProLinkButton;
                var stopButton = _DeviceWidget.GetControl("Stop") as ProLinkButton;

                // Convert.ToInt16 accepts boxed numbers or numeric strings, but throws on a
                // non-numeric string or a value outside the Int16 range.
                switch (Convert.ToInt16(eventArgs.Item.Value))
                {
                    case 1:
                        _DeviceWidget.DisableControl(startButton);
                        _DeviceWidget.EnableControl(stopButton);
                        break;
                    case 2:
                        _DeviceWidget.DisableControl(stopButton);
                        _DeviceWidget.EnableControl(startButton);
                        break;
                }
            }

            // Unlike AfterReadItems, this switch uses the value the widget item currently holds
            // rather than a fresh device read.
            var paramValue = _DeviceWidget.GetItem("TotalizerConfiguration");

            if (paramValue != null && paramValue.Value != null)
            {
                // Uses the same mapping as after a read: for example, 3 shows MassTotal and hides
                // VolumeTotal, VelocityTotal and CorrectedVolumeFlowTotal.
                switch (Convert.ToInt16(paramValue.Value))
                {
                    case 1:
                        _DeviceWidget.HideItem("MassTotal");
                        _DeviceWidget.ShowItem("VolumeTotal");
                        _DeviceWidget.HideItem("VelocityTotal");
                        _DeviceWidget.HideItem("CorrectedVolumeFlowTotal");
                        break;
                    case 2:
                        _DeviceWidget.HideItem("VolumeTotal");
                        _DeviceWidget.HideItem("MassTotal");
                        _DeviceWidget.ShowItem("VelocityTotal");
                        _DeviceWidget.HideItem("CorrectedVolumeFlowTotal");
                        break;
                    case 3:
                        _DeviceWidget.HideItem("VelocityTotal");
                        _DeviceWidget.ShowItem("MassTotal");
                        _DeviceWidget.HideItem("VolumeTotal");
                        _DeviceWidget.HideItem("CorrectedVolumeFlowTotal");
                        break;
                    case 4:
                        _DeviceWidget.HideItem("VelocityTotal");
                        _DeviceWidget.HideItem("MassTotal");
                        _DeviceWidget.HideItem("VolumeTotal");
                        _DeviceWidget.ShowItem("CorrectedVolumeFlowTotal");
                        break;
                }
            }
            // Runs at the end of every value change, so a change to either feature flag is picked
            // up on the next change of any item.
            ShowGroupElapseTimeMeter();
        }
        /// <summary>
        /// Shows the elapsed-time-meter UI unless the device is HART and the licence flag is off.
        /// So non-HART shows it, HART with the licence shows it, and HART without the licence hides
        /// it. The group and the stack layout are handled separately, and each is skipped when it
        /// is not found in the widget.
        /// </summary>
        public void ShowGroupElapseTimeMeter()
        {
            var isEtMEnable = Device.IsFeatureEnabled("IsElapsedTimeMeterFeatureLicensed");
            var isIsHart = Device.IsFeatureEnabled("IsHart");
            var elapsedTimeMeterTotalizerGroup = _DeviceWidget.GetControl("ElapsedTimeMeterTotalizer") as ProLinkGroupControl;
            var elapsedTimeMeterLayoutControl = _DeviceWidget.GetControl("ElapsedTimeMeterControlLayout");
            if (elapsedTimeMeterTotalizerGroup != null)
            {
                if (!isIsHart || isEtMEnable)
                {
                    _DeviceWidget.ShowGroup("ElapsedTimeMeterTotalizer");
                }
                else
                {
                    _DeviceWidget.HideGroup("ElapsedTimeMeterTotalizer");
                }
            }
            if (elapsedTimeMeterLayoutControl != null)
            {
                // The layout is fetched as a plain control and then cast, so a control of another
                // type is left untouched.
                var elapsedTimeMeterLayout = elapsedTimeMeterLayoutControl as ProLinkStackLayout;
                if (elapsedTimeMeterLayout != null)
                {
                    if (!isIsHart || isEtMEnable)
                    {
                        _DeviceWidget.ShowControl(elapsedTimeMeterLayout);
                        return;
                    }
                    else
                    {
                        _DeviceWidget.HideControl(elapsedTimeMeterLayout);
                    }
                }
            }
        }
        /// <summary>
        /// The base subscription handling runs first. The unit write below happens only when the
        /// device matches the simulation-or-offline feature expression.
        /// </summary>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);

            if (Device.IsFeatureSetMatch("IsSimulation Or IsOffline"))
            {
                string flowUnit = null;
                // If the item is missing or is not an EnumDataItem, the cast gives null and no
                // unit is written.
                var configParam = _DeviceWidget.GetItem("TotalizerConfiguration") as EnumDataItem;

                if (configParam != null && configParam.Value != null)
                {
                    // The configuration is compared in its string form, so value 1 arrives here as
                    // "1". Each case reads the flow-unit item for the total being shown and pairs
                    // it with that total's unit item name.
                    var enumValue = configParam.Value.ToString();
                    switch (enumValue)
                    {
                        case "1":
                            flowUnit = Device.ReadValue<string>("VolumeFlowUnits");
                            SetTotalUnits(flowUnit, "TotalizerUnitCode_VF");
                            break;
                        case "2":
                            flowUnit = Device.ReadValue<string>("VelocityFlowUnits");
                            SetTotalUnits(flowUnit, "TotalizerUnitCode_VelF");
                            break;
                        case "3":
                            flowUnit = Device.ReadValue<string>("MassFlowUnits");
                            SetTotalUnits(flowUnit, "TotalizerUnitCode_MF");
                            break;
                        case "4":
                            flowUnit = Device.ReadValue<string>("correctedVolumeFlowUnits");
                            SetTotalUnits(flowUnit, "TotalizerUnitCode_CVF");
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Maps a flow unit code, given as a string, to a totalizer unit code and writes that code
        /// to the named item. Several flow codes can share one total code: for example, "73"
        /// through "76" all write 61. A null or empty argument, or a flow code not listed, writes
        /// nothing.
        /// </summary>
        private void SetTotalUnits(string flowUnit, string totalUnit)
        {
            if (!string.IsNullOrEmpty(flowUnit) && !string.IsNullOrEmpty(totalUnit))
            {
                switch (flowUnit)
                {
                    // Matching is on the exact string, so "070" or " 70" would not match and would
                    // write nothing.
                    case "70":
                    case "71":
                    case "72":
                        Device.Write(totalUnit, 60);
                        break;
                    case "73":
                    case "74":
                    case "75":
                    case "76":
                        Device.Write(totalUnit, 61);
                        break;
                    case "77":
                    case "78":
                    case "79":
                        Device.Write(totalUnit, 62);
                        break;
                    case "80":
                    case "81":
                    case "82":
                    case "83":
                        Device.Write(totalUnit, 63);
                        break;
                    case "84":
                    case "85":
                    case "86":
                        Device.Write(totalUnit, 64);
                        break;
                    // From here the cases are not in numeric order. Each label appears only once,
                    // so every flow code leads to at most one write.
                    case "16":
                    case "22":
                    case "136":
                    case "235":
                        Device.Write(totalUnit, 40);
                        break;
                    case "15":
                    case "26":
                    case "27":
                    case "130":
                        Device.Write(totalUnit, 112);
                        break;
                    case "132":
                    case "133":
                    case "134":
                    case "135":
                        Device.Write(totalUnit, 46);
                        break;
                    case "137":
                    case "18":
                    case "30":
                    case "31":
                        Device.Write(totalUnit, 42);
                        break;
                    case "17":
                    case "24":
                    case "138":
                    case "240":
                        Device.Write(totalUnit, 41);
                        break;
                    case "19":
                    case "28":
                    case "29":
                    case "131":
                        Device.Write(totalUnit, 43);
                        break;
                    case "121":
                    case "245":
                    case "246":
                        Device.Write(totalUnit, 166);
                        break;
                    case "123":
                    case "242":
                        Device.Write(totalUnit, 168);
                        break;
                    case "20":
                        Device.Write(totalUnit, 44);
                        break;
                    case "21":
                        Device.Write(totalUnit, 45);
                        break;
                    case "253":
                        Device.Write(totalUnit, 249);
                        break;
                    case "241":
                        Device.Write(totalUnit, 248);
                        break;

                }
            }
        }
    }
}
