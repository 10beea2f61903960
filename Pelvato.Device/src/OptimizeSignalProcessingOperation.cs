using ProLink.DeviceUI;
using ProLink.Core;
using ProLink.Core.Client;

namespace Pelvato.Device
{
    /// <summary>
    /// This Operation Apply the auto Zero Widget
    /// </summary>
    internal class OptimizeSignalProcessingOperation : OperationBase
    {
        /// <summary>
        /// Constructor of the OptimizeSignalProcessingOperation
        /// </summary>
        public OptimizeSignalProcessingOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration)
        {
        }

        /// <summary>
        /// Execute Method,this will execute the Operation
        /// </summary>
        /// <returns>True</returns>
        /// <returns>False</returns>
        public override bool Execute()
        {
            // Opens the auto zero selection widget and always reports success.
            Device.Context.UseCaseController.LaunchUseCase("AutoZeroSelectionWidget");
            return true;
        }
    }
}
