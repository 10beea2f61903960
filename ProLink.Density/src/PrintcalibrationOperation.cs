/*
 * Prints the calibration report through one SGCalibrationPrint instance that the operation keeps
 * and reuses.
 */
using ProLink.Controls;
using ProLink.Core.Client;
using ProLink.DeviceUI;

namespace ProLink.Density
{
    public class PrintcalibrationOperation : OperationBase
    {
        readonly SGCalibrationPrint printcal = new SGCalibrationPrint();

        public PrintcalibrationOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {

        }

        public override bool Execute()
        {
            // Context is assigned on every run before Report, so the report uses the device
            // context current at that time.
            printcal.Context = Device.Context;
                printcal.Report();
            return true;
        }
    }
}
