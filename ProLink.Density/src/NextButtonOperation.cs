/*
 * Writes the selected calibration index from Device.SGMCalibrationIndex to three device
 * parameters. The write results are not checked, and Execute returns true.
 */
using ProLink.Core.Client;
using ProLink.DeviceUI;

namespace ProLink.Density
{
    public class NextButtonOperation : OperationBase, ProLink.Core.IOperation
    {
        public NextButtonOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {

        }

        public override bool Execute()
        {
            // All three parameters receive the same index, in this order.
            Device.Write("ActiveCalibration", Device.SGMCalibrationIndex);
            Device.Write("CalSetNumber", Device.SGMCalibrationIndex);
            Device.Write("DEN_GasCalSetIndex", Device.SGMCalibrationIndex);
            return true;
        }
    }
}
