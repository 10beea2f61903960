/*
 * Shows or hides the gas 2 in-progress status image from the device value
 * StartCalibrationOnCalGas.
 */
using ProLink.Controls;
using ProLink.Core.Client;
using ProLink.DeviceUI;

namespace ProLink.Density
{
  public  class Gas2calibrationProgressOperation: OperationBase
    {
      public Gas2calibrationProgressOperation(IDeviceWidget deviceDataConfiguration)
          : base(deviceDataConfiguration)
      {

      }

      public override bool Execute()
      {
          var control = _DeviceWidget.GetControl("Gas2CalibrationStatus") as ProlinkImageHyperlinkData;
          // The same start flag drives gas 1, 2 and 3; a null control leaves the screen unchanged
          // and Execute still returns true.
          if (Device.ReadValue<bool>("StartCalibrationOnCalGas") && (control != null))
          {
              control.SetStatus(@"Gas2CalibrationInProgress");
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
