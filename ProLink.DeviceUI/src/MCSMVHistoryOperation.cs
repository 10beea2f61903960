using Unity;
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Opens the verification history screen.
    /// </summary>
    public class MCSMVHistoryOperation : OperationBase, IOperation
    {
        public MCSMVHistoryOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration) { }
        public override bool Execute()
        {
            _DeviceWidget.Context.UseCaseController.LaunchUseCase("MCSMVHistoryWidget");
            // Always returns true; the launch result is not checked.
            return true;
        }
    }
}
