/*
 * Accepts the gas 3 calibration, but only when DeathByStupidity() returns true. It writes 1 to
 * AcceptCalibrationOnCalGas3, hides the FlowCalibrationGasStatus3 control, shows Accepted3State
 * with the status "Accepted" and ends the execution state started with the calibration. The
 * boolean result comes only from the status of that device write.
 */
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.DeviceUI;

using ProLink.Controls;

namespace ProLink.Density
{
    public class AcceptGas3calibrationOperation : OperationBase
    {
        public AcceptGas3calibrationOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {

        }

        public override bool Execute()
        {
            var result = StatusCode.Good;
                // When this returns false, result keeps its Good starting value, so Execute
                // reports success without writing.
                if (DeathByStupidity())
                {
                    result = Device.Write("AcceptCalibrationOnCalGas3", 1);
                    IProLinkControl control = _DeviceWidget.GetControl("FlowCalibrationGasStatus3");
                    _DeviceWidget.HideControl(control);
                    var _targetControl = _DeviceWidget.GetControl("Accepted3State") as IProLinkStatusControl;
                    _targetControl.SetStatus("Accepted");
                    _targetControl.Visible = true;

                    ThreadExecutionState.ThreadExecutionStop();
                    // In simulation the gas 3 status value is set to false and marked hot.
                    if (Device.IsFeatureEnabled("IsSimulation"))
                    {
                        _DeviceWidget.SetValue("FlowCalibrationGasStatus3", false);
                        _DeviceWidget.SetHotItem("FlowCalibrationGasStatus3");
                    }
                    
                }

            if (StatusCode.IsGood(result))
            {
                return true;
            }
            return false;
        }
    }
}
