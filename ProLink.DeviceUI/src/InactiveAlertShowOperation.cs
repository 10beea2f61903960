/*
 * Switches the measurement-confidence widget to its inactive-alerts view. Execute fetches the
 * MeasurementConfidenceWidget from the device context. Only if its control is a
 * Gen5MeasurementConfidence does it bind and then select the MCInActiveAlerts entry. It returns
 * true even when the widget or control is missing.
 */
using Unity;
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    public class InactiveAlertShowOperation : OperationBase, IOperation
    {
       
        public InactiveAlertShowOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration) { }
        public override bool Execute()
        {          
            IDeviceWidget measurementConfidenceWidget = Device.Context.GetWidget("MeasurementConfidenceWidget");
            if (measurementConfidenceWidget != null)
            {
                ProLink.Controls.Gen5MeasurementConfidence gen5MeasurementConfidence = measurementConfidenceWidget.Widget as ProLink.Controls.Gen5MeasurementConfidence;
                if (gen5MeasurementConfidence != null)
                {
                    gen5MeasurementConfidence.WidgetBind("MCInActiveAlerts");
                    gen5MeasurementConfidence.FindAndSelect("MCInActiveAlerts");
                }
            }
            return true;
        }
    }
}
