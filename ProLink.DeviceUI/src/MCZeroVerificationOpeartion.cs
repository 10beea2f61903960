using ProLink.Core;
using ProLink.Core.Client;
using Unity;



namespace ProLink.DeviceUI
{
    public class MCZeroVerificationOpeartion : OperationBase, IOperation
    {
        public MCZeroVerificationOpeartion(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration) { }
        /// <summary>
        /// Modbus devices get a zero verification screen, with a noise-check variant if that
        /// feature is on; all other devices get zero calibration.
        /// </summary>
        public override bool Execute()
        {
            if (_DeviceWidget.Device.IsFeatureEnabled("IsModbus"))
            {
                if (_DeviceWidget.Device.IsFeatureEnabled("IsZeroVerificationNoiseCheck"))
                {
                    _DeviceWidget.Context.UseCaseController.LaunchUseCase("ZeroCheckVerificationRoutinePropertyGridWidget");
                }
                else
                {
                    _DeviceWidget.Context.UseCaseController.LaunchUseCase("ZeroCheckVerificationPropertyGridWidget");
                }

            }
            else
            {
                _DeviceWidget.Context.UseCaseController.LaunchUseCase("ZeroCalibrationPropertyGridWidget");
            }
            return true;
        }
    }
}
