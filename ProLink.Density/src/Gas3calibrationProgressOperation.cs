/*
 * Shows or hides the gas 3 in-progress status image from the device value
 * StartCalibrationOnCalGas.
 */
using ProLink.Controls;
using ProLink.Core.Client;
using ProLink.DeviceUI;

namespace ProLink.Density
{
    public class Gas3calibrationProgressOperation : OperationBase
    {
        public Gas3calibrationProgressOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {

        }

        public override bool Execute()
        {
            var control = _DeviceWidget.GetControl("Gas3CalibrationStatus") as ProlinkImageHyperlinkData;
            // Both branches test for null, so a missing or wrongly typed control changes nothing;
            // Execute always returns true.
            if (Device.ReadValue<bool>("StartCalibrationOnCalGas") && (control != null))
            {
                control.SetStatus(@"Gas3CalibrationInProgress");
                control.Visible = true;
            }
            else if (control != null)
            {
                control.Visible = false;
            }
            return true;
        }
    }
}
