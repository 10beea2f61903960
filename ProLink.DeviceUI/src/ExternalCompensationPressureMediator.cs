/*
 * Controls whether External_PressureInput can be edited, from the pressure compensation flag and
 * the device's polling settings. Both polled variable code items are made read-only on every pass.
 * Except on device type 0x2B, the pressure input is disabled when an active polling slot has
 * polled variable code 53. After the base read handling, the flag's device value decides again:
 * false disables the input, while true enables it and reapplies the polling rules so an active
 * poll still turns it off.
 */
using System;
using NLog;
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    /// <summary>
    ///     External Compensation Pressure Mediator
    /// </summary>
    public class ExternalCompensationPressureMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        #region Private Fields

        private const string EnableCoriolisPressureComp = "EnableCoriolisPressureComp";
        private const string External_PressureInput = "External_PressureInput";
        private const string PolledVariableCode1 = "PolledVariableCode1";
        private const string PolledVariableCode2 = "PolledVariableCode2";

        public ExternalCompensationPressureMediator(string name, IDeviceWidget dataConfiguration,
                                                    WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            // Polling rules run before the base read handling. The device-value check below runs
            // afterwards, and the polling rules are applied again when it enables the pressure input.
            EnableDisablePollingControl();
            base.AfterReadItems(source, eventArgs);
            var bEnableCoriolisPressureComp = false;
            // A missing item or a null DeviceValue counts as false.
            var enableCoriolisPressureCompItem = _DeviceWidget.GetItem(EnableCoriolisPressureComp);
            if (enableCoriolisPressureCompItem != null)
            {
                if (enableCoriolisPressureCompItem.DeviceValue != null)
                {
                    bEnableCoriolisPressureComp =
                        Convert.ToBoolean((enableCoriolisPressureCompItem).DeviceValue);
                }
            }
            if (bEnableCoriolisPressureComp)
            {
                _DeviceWidget.EnableItem(External_PressureInput);
                EnableDisablePollingControl();
            }
            else
            {
                _DeviceWidget.DisableItem(External_PressureInput);
            }
        }

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
        }
#endregion

        #region Private Methods
        private void EnableDisablePollingControl()
        {
            // The polled variable codes are display-only in this widget, whatever the other values
            // are.
            _DeviceWidget.DisableItem(PolledVariableCode1);
            _DeviceWidget.DisableItem(PolledVariableCode2);
            _DeviceWidget.EnableOrDisableIfValueEqualsTo<Boolean>(EnableCoriolisPressureComp, true, External_PressureInput);
            if (Device.Identity.DeviceTypeCode != 0x2B)
            {
                var PollingControlCode1 = _DeviceWidget.GetValue<Int32>("PollingControlCode1");
                var PollingControlCode2 = _DeviceWidget.GetValue<Int32>("PollingControlCode2");
                var polledVariableCode1 = _DeviceWidget.GetValue<Int32>(PolledVariableCode1);
                var polledVariableCode2 = _DeviceWidget.GetValue<Int32>(PolledVariableCode2);

                // A slot counts only when its control code is non-zero. For example, control code
                // 1 = 0 with polled code 1 = 53 leaves the input as set above, while control code
                // 2 = 3 with polled code 2 = 53 disables it.
                if (PollingControlCode1 != 0 && polledVariableCode1 == 53 || PollingControlCode2 != 0 && polledVariableCode2 == 53)
                {
                    _DeviceWidget.DisableItem(External_PressureInput);
                }
            }
        }
    #endregion
    }
}
