/*
 * Accepts the gas 2 calibration, but only when DeathByStupidity() returns true. It writes 1 to
 * AcceptCalibrationOnCalGas2, swaps the FlowCalibrationGasStatus2 control for the Accepted2State
 * control and ends the execution state started with the calibration. Execute returns true unless
 * that write returns a status that is not good.
 */
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.DeviceUI;
using ProLink.Controls;

namespace ProLink.Density
{
    public class AcceptGas2calibrationOperation : OperationBase
    {
        public AcceptGas2calibrationOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {

        }

        public override bool Execute()
        {
            var result = StatusCode.Good;
                // If this returns false, nothing is written or changed, and the initial Good
                // result makes Execute return true.
                if (DeathByStupidity())
                {
                    result = Device.Write("AcceptCalibrationOnCalGas2", 1);
                    IProLinkControl control = _DeviceWidget.GetControl("FlowCalibrationGasStatus2");
                    _DeviceWidget.HideControl(control);
                    var _targetControl = _DeviceWidget.GetControl("Accepted2State") as IProLinkStatusControl;
                    _targetControl.SetStatus("Accepted");
                    _targetControl.Visible = true;
                    
                    ThreadExecutionState.ThreadExecutionStop();
                    // In simulation the gas 2 status value is reset to false and marked hot on the
                    // widget.
                    if (Device.IsFeatureEnabled("IsSimulation"))
                    {
                        _DeviceWidget.SetValue("FlowCalibrationGasStatus2", false);
                        _DeviceWidget.SetHotItem("FlowCalibrationGasStatus2");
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
