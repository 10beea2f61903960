/*
 * Releases the primary milliamp output through FixMilliamp1 whenever the widget closes or
 * deactivates. On activation and after each read, for device type codes 57 and 58 only, it shows
 * the primary actual output converted by ConvertValue4_12_20.
 */
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    public class MATrim420Mediator : WidgetMediatorBase
    {
        private ConvertValue4_12_20 _convertValue4_12_20 = new ConvertValue4_12_20();

        public MATrim420Mediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) : base(name, dataConfiguration, widgetDefinition)
        {
        }
        public override void OnWidgetDeactivate()
        {
            base.OnWidgetDeactivate();
            UnFix();
        }

        private void UnFix()
        {
            string strErrorMsg = string.Empty;
            FixMilliamp1 fixMilliamp1 = new FixMilliamp1(Device);
            fixMilliamp1.UnFixMA(out strErrorMsg);
        }

        public override void BeforeCloseWidget()
        {
            base.BeforeCloseWidget();
            UnFix();
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
           // Calling the activation step after every read keeps the shown converted value in step
           // with the latest read.
           OnWidgetActivate();
        }
        public override void OnWidgetActivate()
        {
            base.OnWidgetActivate();
            if (Device.Identity.DeviceTypeCode == 57 || Device.Identity.DeviceTypeCode == 58)
            {
                double get4_20ma = Device.ReadValue<double>("PrimarymAOutputActual");
                // The converted value is formatted to six decimals, so 12.5 shows as "12.500000".
                _DeviceWidget.SetValue("Level_Shifted_4_20mAPresentOutput", string.Format("{0:0.000000}", _convertValue4_12_20.Convert_To_4_20(get4_20ma)));
            }
        }
    }
}
