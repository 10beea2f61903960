/*
 * Drives the gas 1 calibration timer from OperationDefinition.Value. "Start" polls the device
 * until 14_CalibrationInProgress turns true or a HiPerfTimer expires. It then either starts the
 * on-screen timer or publishes an abort state and returns false. "Accept" stops the timer and
 * clears IsExpired, and any other value stops it.
 */
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Util;
using ProLink.DeviceUI;
using System;
using System.Text;
using System.Threading;

namespace ProLink.Density
{
   public class StartorStopTimerGas1Operation : OperationBase
    {
       public StartorStopTimerGas1Operation(IDeviceWidget deviceDataConfiguration)
           : base(deviceDataConfiguration)
       {

       }

       public override bool Execute()
       {
           var calBool = false;            

        var control = _DeviceWidget.GetControl("CalibrationStatus");
        var targetControl = control as ProLinkStaticTextBlock;
        var hrControl = _DeviceWidget.GetControl("Gas1Timer") as TimerControl;

           // Without a TimerControl named Gas1Timer, or with an empty or whitespace value, nothing
           // happens and Execute returns true.
           if (hrControl != null)
           {
               if (!string.IsNullOrWhiteSpace(OperationDefinition.Value))
               {
                   if (OperationDefinition.Value.ToString() == "Start")
                   {
                       // Polling happens on the calling thread and blocks it for the whole wait.
                       HiPerfTimer timer = new HiPerfTimer();
                       timer.Start(10000);
                       while (!timer.IsExpired)
                       {
                           calBool = Device.ReadValue<Boolean>("14_CalibrationInProgress");
                           if (calBool == true)
                           {
                               break;
                           }
                           // Reads happen about 2000 ms apart. If the device reports progress on
                           // the second read, the loop sleeps once, reads true and breaks.
                           Thread.Sleep(2000);
                       }
                       if (calBool == true)
                       {
                           hrControl.StartTimer();
                           _DeviceWidget.HideControl(control);
                       }
                       else
                       {
                           // CalibrationStatus is shown, and it must be a ProLinkStaticTextBlock
                           // for the label call below.
                           _DeviceWidget.PublishState(@"Gas1AcceptorAbortState");
                           _DeviceWidget.ShowControl(control);
                           targetControl.SetLabelText(Device.ResourceProvider.GetString("CalibrationNotStarted"));
                           return false;
                       }
                   }
                   else if (OperationDefinition.Value.ToString() == "Accept")
                   {
                       // IsExpired is reset only for Accept, so after an accept the control no
                       // longer reports expiry.
                       hrControl.StopTimer();
                       hrControl.IsExpired = false;
                   }
                   else
                   {
                       hrControl.StopTimer();
                   }
               }
           }
           return true;
       }
    }
}
