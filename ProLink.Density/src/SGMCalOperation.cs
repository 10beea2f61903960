/*
 * Opens SGMCalibrationWidget2 through the wizard of the OrionSGMCalibrationPropertyGridWidget
 * widget.
 */
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DeviceUI;

namespace ProLink.Density
{
    public class SGMCalOperation : OperationBase
    {
        public SGMCalOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {

        }

        public override bool Execute()
        {
            IDeviceWidget _sgmwidget = Device.Context.GetWidget(@"OrionSGMCalibrationPropertyGridWidget");
            // If the widget is missing, or its Widget is not a WizardWidget, nothing is launched
            // and Execute still returns true.
            if (_sgmwidget != null)
            {
                var _wizardwidget = _sgmwidget.Widget as WizardWidget;
                if (_wizardwidget != null)
                {
                    _wizardwidget.LaunchSelectedWidget(@"SGMCalibrationWidget2");
                }
            }
            return true;
        }
    }
}
