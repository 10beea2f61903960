using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DeviceUI;

namespace Pelvato.Device
{
    /// <summary>
    /// This Operation launches the Optimize Signal screen
    /// </summary>
    internal class OptimizeSignalProcessingOperation8800D : OperationBase
    {
        /// <summary>
        /// Constructor of the OptimizeSignalProcessingOperation8800D
        /// </summary>
        public OptimizeSignalProcessingOperation8800D(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration)
        {
        }
        /// <summary>
        /// Execute Method,this will execute the Operation
        /// </summary>
        /// <returns>True</returns>
        /// <returns>False</returns>
        public override bool Execute()
        {
            // Opens the first optimize signal screen and always returns true, whatever the launch
            // outcome.
            Device.Context.UseCaseController.LaunchUseCase("OptimizeSignalScreen1");
            return true;
        }
    }
}
