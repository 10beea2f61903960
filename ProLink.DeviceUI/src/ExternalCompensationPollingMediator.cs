/*
 * Coordinates external pressure and temperature compensation items with the device's polling
 * settings. Before each read it writes 53 to both polled variable codes on the device. After the
 * read it re-enables the input and unit items and shows the polling groups when either pressure
 * compensation or external temperature is on. User edits then lock paired items against each other
 * until the next read re-enables them, and polling tag 1 is cut to eight characters as it is
 * entered.
 */
using System;
using ProLink.Core;
using ProLink.Core.Client;
using NLog;

namespace ProLink.DeviceUI
{
    /// <summary>
    ///     External Compensation Polling Mediator
    /// </summary>
    public class ExternalCompensationPollingMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        #region Private Fields

        private const string EnableCoriolisPressureComp = "EnableCoriolisPressureComp";
        private const string EnableExternalTemperature = "EnableUseExternalTempForCalcs";
        private const string ExternalPolling1Group = "ExternalPolling1";
        private const string ExternalPolling2Group = "ExternalPolling2";
        private const string ExternalPolling3Group = "ExternalPolling3";
        private const string ExternalTemperatureInput = "ExternalTemperatureInput";
        /// <summary>
        /// Written to both PolledVariableCode1 and PolledVariableCode2 before each read; the number
        /// is used as it stands.
        /// </summary>
        private readonly int polledVariableCode1 = 53;

        #endregion

        /// <summary>
        ///     External Compensation Polling Mediator Constructor.
        /// </summary>
        /// <param name="widgetDefinition"></param>
        public ExternalCompensationPollingMediator(string name, IDeviceWidget dataConfiguration,
                                                   WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            // PresureSource is set to 0 after the base has set up the subscription.
            _DeviceWidget.SetValue("PresureSource", 0);
        }

        /// <summary>
        ///     Occurs before reading items from the transmitter.
        /// </summary>
        /// <param name="itemsToReadCollection"> </param>
        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);
            // Both codes get the same value on every read, overwriting whatever polled variables
            // the device held before the values are read back.
            Device.Write("PolledVariableCode1", polledVariableCode1);
            Device.Write("PolledVariableCode2", polledVariableCode1);
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            // All five items are enabled first, which clears locks left by UserValueChanged. The
            // following calls then adjust the polling groups and the temperature input, and
            // base.AfterReadItems runs last.
            _DeviceWidget.EnableItems("External_PressureInput", "FlowCalibrationPressure", ExternalTemperatureInput,
                                      "PressureUnitCode", "TemperatureUnitCode");
            EnableDisablePollingControl();
            _DeviceWidget.EnableIfValueEqualsTo<Boolean>(EnableExternalTemperature, true, ExternalTemperatureInput);
            base.AfterReadItems(source, eventArgs);
        }

        #region Private Methods

        /// <summary>
        ///     Method to Show Hide and Enable Disable groups.
        /// </summary>
        private void EnableDisablePollingControl()
        {
            var bEnableCoriolisPressureComp = _DeviceWidget.GetValue<bool>(EnableCoriolisPressureComp);
            var bEnableExternalTemperature = _DeviceWidget.GetValue<bool>(EnableExternalTemperature);

            // Either flag being true is enough; for example, pressure compensation off with
            // external temperature on still shows ExternalPolling1 and ExternalPolling2 (except on
            // 0x2B).
            var show = (bEnableCoriolisPressureComp || bEnableExternalTemperature);

            // Device type 0x2B never shows the polling groups. Device type 0x41 also shows a third
            // polling group, but only with the "TMR" feature; otherwise ExternalPolling3 is hidden
            // here.
            if (Device.Identity.DeviceTypeCode == 0x2B)
            {
                _DeviceWidget.ShowOrHideGroups(false, ExternalPolling1Group, ExternalPolling2Group);
            }
            else if (Device.Identity.DeviceTypeCode == 0x41)
            {
                _DeviceWidget.ShowOrHideGroups(show, ExternalPolling1Group, ExternalPolling2Group);
                _DeviceWidget.ShowOrHideGroups(show && Device.IsFeatureEnabled("TMR"), ExternalPolling3Group);
            }
            else
            {
                _DeviceWidget.ShowOrHideGroups(show, ExternalPolling1Group, ExternalPolling2Group);
            }

            // A slot's tag and polled-variable items are shown only while that slot's control code
            // is non-zero. When neither control code has a value, the check is skipped and those
            // items stay as they were.
            if (_DeviceWidget.GetValue("PollingControlCode1") != null || _DeviceWidget.GetValue("PollingControlCode2") != null)
            {
                _DeviceWidget.ShowOrHideIfValueNotEqualsTo<Int32>("PollingControlCode1", 0, "PollingTag1_Str8", "PolledVariableCode1");
                _DeviceWidget.ShowOrHideIfValueNotEqualsTo<Int32>("PollingControlCode2", 0, "PollingTag2_Str8", "PolledVariableCode2");
            }
        }
        #endregion

        /// <summary>
        ///     Occurs after a write UI property has changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);

            // Each edit disables its counterpart: a unit change locks the values entered in that
            // unit, and a value change locks its unit, so the unit and its values are not edited
            // together. AfterReadItems enables them all again.
            switch (eventArgs.Item.Name)
            {
                case "PressureUnitCode":
                    _DeviceWidget.DisableItems("External_PressureInput", "FlowCalibrationPressure");
                    break;
                case "TemperatureUnitCode":
                    _DeviceWidget.DisableItem(ExternalTemperatureInput);
                    break;
                case "External_PressureInput":
                    _DeviceWidget.DisableItem("PressureUnitCode");
                    break;
                case ExternalTemperatureInput:
                    _DeviceWidget.DisableItem("TemperatureUnitCode");
                    break;
                case EnableExternalTemperature:
                    // Toggling the external temperature flag updates the temperature input at once
                    // instead of at the next read.
                    if (Convert.ToBoolean((eventArgs.Item).Value))
                    {
                        _DeviceWidget.EnableItem(ExternalTemperatureInput);
                    }
                    else
                    {
                        _DeviceWidget.DisableItem(ExternalTemperatureInput);
                    }
                    break;
            }

            if (eventArgs.Item.Name == "PollingTag1_Str8")
            {
                // Keeps only the first eight characters; for example, "ABCDEFGHIJ" becomes
                // "ABCDEFGH", and shorter tags pass through unchanged.
                var pollingTag = eventArgs.Item.Value.ToString();
                if (pollingTag.Length > 8)
                {
                    eventArgs.Item.Value = pollingTag.Remove(8);
                }
            }
        }
    }
}
