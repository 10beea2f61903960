/*
 * Decides whether External_PressureInput can be edited on a 2400 pressure-compensation widget,
 * recomputed before the base handles each read. The input follows EnableCoriolisPressureComp
 * unless a polled variable code of 53 forces it off. User edits are passed straight to the base.
 */
using System;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using NLog;

namespace ProLink.DeviceUI
{
    public class ExternalCompensationPressure2400Mediator : WidgetMediatorBase, IWidgetMediator,IDisposable
    {
        private const string EnableCoriolisPressureComp = "EnableCoriolisPressureComp";
        private const string External_PressureInput = "External_PressureInput";
        public ExternalCompensationPressure2400Mediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }
        
        #region Events
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            EnableDisablePollingControl();
            base.AfterReadItems(source, eventArgs);
        }
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender,eventArgs);
        }
        #endregion

        #region Private Methods
        private void EnableDisablePollingControl()
        {
            _DeviceWidget.EnableOrDisableIfValueEqualsTo<Boolean>(EnableCoriolisPressureComp, true, External_PressureInput);
            var bEnableCoriolisPressureComp = _DeviceWidget.GetValue<bool>(EnableCoriolisPressureComp);
            
            var pollingControlCode1 = _DeviceWidget.GetValue<int>("PollingControlCode1");
            var polledVariableCode1 = _DeviceWidget.GetValue<int>("PolledVariableCode1");
            var polledVariableCode2 = _DeviceWidget.GetValue<int>("PolledVariableCode2");
            // && binds tighter than ||, so this reads (control code 1 non-zero and polled code 1
            // is 53) or polled code 2 is 53. For example, control code 1 = 0 with polled code 2 =
            // 53 disables the input, but control code 1 = 0 with polled code 1 = 53 does not.
            if (pollingControlCode1 != 0 && polledVariableCode1 == 53 || polledVariableCode2 == 53)
            {
                _DeviceWidget.DisableItem(External_PressureInput);
            }
            else if (bEnableCoriolisPressureComp)
            {
                _DeviceWidget.EnableItem(External_PressureInput);
            }
            else
            {
                _DeviceWidget.DisableItem(External_PressureInput);
            }
        }
        #endregion  
    }
}
