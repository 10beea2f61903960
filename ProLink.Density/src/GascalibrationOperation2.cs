/*
 * Starts or stops the gas 2 calibration from one class, choosing by OperationDefinition.Name. Both
 * paths reset the Accepted2State control and show only the gas 2 status control. Start writes 1 to
 * StartCalibrationOnCalGas and begins the execution state. Stop writes 0, shows a "not completed"
 * message and ends that state. AcceptGas2calibrationOperation ends the same state on acceptance.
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
    public class GascalibrationOperation2 : OperationBase
    {
        public GascalibrationOperation2(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration)
        {

        }
        
        public override bool Execute()
        {
            StatusCode result = StatusCode.Good;
            // The accepted marker is reset to "Accepted" but hidden, so it shows only after a
            // later accept.
            IProLinkStatusControl _control = _DeviceWidget.GetControl("Accepted2State") as IProLinkStatusControl;
            _control.SetStatus("Accepted");
            _control.Visible = false;
            IProLinkControl _targetControl = _DeviceWidget.GetControl("FlowCalibrationGasStatus");
            IProLinkControl _targetControl2 = this._DeviceWidget.GetControl("FlowCalibrationGasStatus2");
            IProLinkControl _targetControl3 = this._DeviceWidget.GetControl("FlowCalibrationGasStatus3");
            IProLinkControl _targetControl1 = _DeviceWidget.GetControl("CalibrationStatus2");
            // Only the gas 2 status control stays visible; the gas 1 and gas 3 controls are
            // hidden.
            _DeviceWidget.ShowControl(_targetControl2);
            _DeviceWidget.HideControl(_targetControl);
            _DeviceWidget.HideControl(_targetControl3);
            
            // Any operation name other than exactly StartGascalibrationOperation2 takes the stop
            // path.
            if (OperationDefinition.Name == "StartGascalibrationOperation2")
            {
                this.Device.Write("StartCalibrationOnCalGas", 1);
                _DeviceWidget.HideControl(_targetControl1);
                //Begin Execution State prevents transmitter sleep
                ThreadExecutionState.ThreadExecutionStart();
               
            }
            else
            {
                // The cast below needs CalibrationStatus2 to be a ProLinkStaticTextBlock. Write
                // results are not checked, so Execute returns true either way.
                this.Device.Write("StartCalibrationOnCalGas", 0);
                _DeviceWidget.ShowControl(_targetControl1);
                (_targetControl1 as ProLinkStaticTextBlock).SetLabelText(Device.ResourceProvider.GetString("CalibrationNotCompleted"));
                ThreadExecutionState.ThreadExecutionStop();
                
            }

            return true;
        }
    }
}
