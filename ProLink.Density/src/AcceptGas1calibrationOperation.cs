/*
 * Accepts the gas 1 calibration, but only when DeathByStupidity() returns true. It writes 1 to
 * AcceptCalibrationOnCalGas1, hides the gas 1 status control, shows the Accepted state and ends
 * the execution state that GascalibrationOperation2 and GascalibrationOperation3 start. Execute
 * returns false only when that write returns a status that is not good.
 */
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.DeviceUI;
using ProLink.Controls;

namespace ProLink.Density
{
   public class AcceptGas1calibrationOperation: OperationBase
    {
       public AcceptGas1calibrationOperation(IDeviceWidget deviceDataConfiguration)
           : base(deviceDataConfiguration)
       {

       }

       public override bool Execute()
       {
           var result = StatusCode.Good;
               // result changes only inside this block, so when DeathByStupidity() returns false
               // no write happens, result stays Good and Execute returns true.
               if (DeathByStupidity())
               {
                   result = Device.Write("AcceptCalibrationOnCalGas1", 1);
                   IProLinkControl control = _DeviceWidget.GetControl("FlowCalibrationGasStatus");
                   _DeviceWidget.HideControl(control);
                   // The control is cast with as, so the calls below need AcceptedState to be an
                   // IProLinkStatusControl.
                   var _targetControl = _DeviceWidget.GetControl("AcceptedState") as IProLinkStatusControl;
                   _targetControl.SetStatus("Accepted");
                   _targetControl.Visible = true;
                   
                   ThreadExecutionState.ThreadExecutionStop();
                   // In simulation the gas status value is set to false and marked hot on the
                   // widget.
                   if (Device.IsFeatureEnabled("IsSimulation"))
                   {
                       _DeviceWidget.SetValue("FlowCalibrationGasStatus", false);
                       _DeviceWidget.SetHotItem("FlowCalibrationGasStatus");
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
