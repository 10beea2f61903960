/*
 * Starts zero calibration by asking the current device widget to close, then launching the zero
 * calibration property grid use case through the stored widget's context, and always reports
 * success.
 */
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    public class ZeroCalibrationOperation : OperationBase, IOperation
    {
        private readonly IDeviceWidget DeviceConfiguration;
       
        public ZeroCalibrationOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
            DeviceConfiguration = deviceDataConfiguration;
          }

        public override bool Execute()
        {
            _DeviceWidget.Widget.OnRequestCloseDeviceWidget();
            DeviceConfiguration.Context.UseCaseController.LaunchUseCase("ZeroCalibrationPropertyGridWidget");
            return true;
        }
    }
}
