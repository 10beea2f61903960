using ProLink.DeviceUI;
using ProLink.Core;
using ProLink.Core.Client;

namespace Pelvato.Device
{
    /// <summary>
    /// This Operation Apply the Meter Verification Widget
    /// </summary>
    internal class ReBaselineSensorOperation : OperationBase
    {
        /// <summary>
        /// Constructor of the  ReBaselineSensorOperation
        /// </summary>
        public ReBaselineSensorOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration)
        {
        }
        /// <summary>
        /// Execute Method,this will execute the Operation
        /// </summary>
        /// <returns>True</returns>
        /// <returns>False</returns>
        public override bool Execute()
        {
            // Opens the meter verification widget, despite the class name, and always returns
            // true.
            Device.Context.UseCaseController.LaunchUseCase("MeterVerificationWidget1");
            return true;
        }
    }
}
