/*
 * Rewrites three device settings after a trim failure: Execute reads DIGITAL_TRIM_FAILURE and,
 * only when it converts to true, writes back the coil drive frequency, calibration number and flow
 * units held on the Device object.
 */
using System;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.DeviceUI;

namespace Pelvato.Device
{
    public class ElectronicsFailureOperation : OperationBase, IOperation
    {
        public ElectronicsFailureOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }
        public override bool Execute()
        {
            object value = null;
            Device.Read("DIGITAL_TRIM_FAILURE", out value);
            if ((value != null) && (Convert.ToBoolean(value)))
            {
                StatusCode coilDriveWrite = Device.Write("coil_drive_frequency", Device.CoilDriveFrq);
                StatusCode flowTubeCalWrite = Device.Write("flow_tube_calibration_number", Device.CalNumber);
                StatusCode flowUnitWrite = Device.Write("FlowUnits", Device.FlowUnit);
                // All three writes run before any status is checked, and one non-good status makes
                // the result false even if the other writes succeeded.
                if ((!StatusCode.IsGood(coilDriveWrite.Code)) || (!StatusCode.IsGood(flowTubeCalWrite.Code)) || (!StatusCode.IsGood(flowUnitWrite.Code)))
                {
                    return false;
                }
            }

            // A null or false failure flag skips the writes and counts as success.
            return true;
        }
    }
}
