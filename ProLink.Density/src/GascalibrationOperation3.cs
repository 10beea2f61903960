/*
 * Starts or stops the gas 3 calibration, choosing by OperationDefinition.Name. It first hides the
 * Accepted3State marker and leaves only the gas 3 status control visible. The start path writes 1
 * to StartCalibrationOnCalGas and begins the execution state. The stop path writes 0, shows
 * "CalibrationNotCompleted" in CalibrationStatus3 and ends that state.
 */
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DeviceUI;
using System.Windows;
using System.Windows.Controls;
using ProLink.Controls;
using Unity;
using NLog;
using ProLink.Core.UI;

namespace ProLink.Density
{
    public class GascalibrationOperation3 : OperationBase
    {
        public GascalibrationOperation3(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration)
        {

        }

        public override bool Execute()
        {
            StatusCode result = StatusCode.Good;
            // The status text is set to "Accepted" but the control stays hidden until
            // AcceptGas3calibrationOperation shows it.
            IProLinkStatusControl _control = _DeviceWidget.GetControl("Accepted3State") as IProLinkStatusControl;
            _control.SetStatus("Accepted");
            _control.Visible = false;
            IProLinkControl _targetControl = _DeviceWidget.GetControl("FlowCalibrationGasStatus");
            IProLinkControl _targetControl2 = this._DeviceWidget.GetControl("FlowCalibrationGasStatus2");
            IProLinkControl _targetControl3 = this._DeviceWidget.GetControl("FlowCalibrationGasStatus3");
            IProLinkControl _targetControl1 = _DeviceWidget.GetControl("CalibrationStatus3");
            _DeviceWidget.HideControl(_targetControl);
            _DeviceWidget.HideControl(_targetControl2);
            _DeviceWidget.ShowControl(_targetControl3);
            // Only the exact name StartGascalibrationOperation3 starts the calibration; every
            // other name stops it.
            if (OperationDefinition.Name == "StartGascalibrationOperation3")
            {
                this.Device.Write("StartCalibrationOnCalGas", 1);
                _DeviceWidget.HideControl(_targetControl1);
                //Begin Execution State prevents transmitter sleep
                ThreadExecutionState.ThreadExecutionStart();
            }
            else
            {
                // Execute returns true whatever these writes return; CalibrationStatus3 must be a
                // ProLinkStaticTextBlock for the label call.
                this.Device.Write("StartCalibrationOnCalGas", 0);
                _DeviceWidget.ShowControl(_targetControl1);
                (_targetControl1 as ProLinkStaticTextBlock).SetLabelText(Device.ResourceProvider.GetString("CalibrationNotCompleted"));
                ThreadExecutionState.ThreadExecutionStop();
            }

            return true;
        }
    }
}
