/*
 * Shows the gas 1 in-progress status image while the device reports StartCalibrationOnCalGas as
 * true, and hides it otherwise.
 */
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DeviceUI;

namespace ProLink.Density
{
   public class Gas1calibrationProgressOperation : OperationBase
   {
       public Gas1calibrationProgressOperation(IDeviceWidget deviceDataConfiguration)
           : base(deviceDataConfiguration)
       {

       }

       public override bool Execute()
       {
           
           var control = _DeviceWidget.GetControl("Gas1CalibrationStatus") as ProlinkImageHyperlinkData;
           // Like gas 2 and 3, this hides the control when calibration is not running.
           if (Device.ReadValue<bool>("StartCalibrationOnCalGas") && (control != null))
           {
               // A missing control, or one that is not a ProlinkImageHyperlinkData, is skipped by
               // the null checks, and Execute returns true in every case.
               control.SetStatus(@"Gas1CalibrationInProgress");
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
