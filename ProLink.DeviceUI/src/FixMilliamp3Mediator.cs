/*
 * Mediates the tertiary milliamp fix widget. When subscriptions start, it sets TertiarySetOutputTo
 * on the widget to 0. When the widget closes, it releases the output through FixMilliamp3.UnFixMA.
 * In simulation it also writes simulated values and updates a status control from the result.
 */
using ProLink;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;

namespace ProLink.DeviceUI
{
    public class FixMilliamp3Mediator : WidgetMediatorBase
    {
        public FixMilliamp3Mediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition) { }

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            _DeviceWidget.SetValue("TertiarySetOutputTo", 0);
        }

        public override void BeforeCloseWidget()
        {
            base.BeforeCloseWidget();
            // The base close runs first, then the release.
            UnFix();
        }
        private void UnFix()
        {
            string errorInfo = string.Empty;

            // A new FixMilliamp3 on each call; it keeps no state other than the device reference.
            FixMilliamp3 fixMilliamp3 = new FixMilliamp3(Device);
            fixMilliamp3.UnFixMA(out errorInfo);
            // On a simulated non-Modbus device, UnFixMA has already returned "Sucess" without
            // writing; this block then writes 2 to TertiaryMAOActualValue.
            if (Device.IsFeatureEnabled("IsSimulation"))
            {
                Device.Write("TertiaryMAOActualValue", 2);
                IProLinkStatusControl proLinkStatusControl = _DeviceWidget.GetControl("Register5590Bit4") as IProLinkStatusControl;
                // If no control named Register5590Bit4 is found, the register is not written.
                // Otherwise "Sucess" writes 0 and sets status "True", and any other text writes 1
                // and sets "False".
                if (proLinkStatusControl != null)
                {
                    if (errorInfo == "Sucess")
                    {
                        Device.Write("Register5590Bit4", 0);
                        proLinkStatusControl.SetStatus("True");
                    }
                    else
                    {
                        Device.Write("Register5590Bit4", 1);
                        proLinkStatusControl.SetStatus("False");
                    }
                }
            }
        }
    }
}
