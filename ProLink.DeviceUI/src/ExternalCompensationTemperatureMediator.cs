/*
 * Decides whether ExternalTemperatureInput can be edited, recomputed before the base handles each
 * read. The EnableUseExternalTempForCalcs flag sets the input first. On any device type other than
 * 0x2B, an active polling slot with polled variable code 55 then disables it.
 */
using System;
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    public class ExternalCompensationTemperatureMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        private const string EnableExternalTemperature = "EnableUseExternalTempForCalcs";
        private const string ExternalTemperatureInput = "ExternalTemperatureInput";

        public ExternalCompensationTemperatureMediator(string name, IDeviceWidget dataConfiguration,
                                                     WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            EnableDisablePollingControl();
            base.AfterReadItems(source, eventArgs);
        }

        private void EnableDisablePollingControl()
        {
            _DeviceWidget.EnableOrDisableIfValueEqualsTo<Boolean>(EnableExternalTemperature, true, ExternalTemperatureInput);

            if (Device.Identity.DeviceTypeCode != 0x2B)
            {
                var PollingControlCode1 = _DeviceWidget.GetValue<Int32>("PollingControlCode1");
                var PollingControlCode2 = _DeviceWidget.GetValue<Int32>("PollingControlCode2");
                var PolledVariableCode1 = _DeviceWidget.GetValue<Int32>("PolledVariableCode1");
                var PolledVariableCode2 = _DeviceWidget.GetValue<Int32>("PolledVariableCode2");

                // A slot counts only with a non-zero control code. For example, control code 2 = 1
                // with polled code 2 = 55 disables the input, while control code 1 = 0 with polled
                // code 1 = 55 does not.
                if (PollingControlCode1 != 0 && PolledVariableCode1 == 55 || PollingControlCode2 != 0 && PolledVariableCode2 == 55)
                {
                    _DeviceWidget.DisableItem(ExternalTemperatureInput);
                }
            }
        }
    }
}
