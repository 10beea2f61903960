using Unity;
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Opens the verification scheduler screen.
    /// </summary>
    public class MCSchedulerOpeartion : OperationBase, IOperation
    {
        public MCSchedulerOpeartion(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration) { }
        public override bool Execute()
        {
            _DeviceWidget.Context.UseCaseController.LaunchUseCase("MVSchedulerWidget");

            // Always returns true; the launch result is not checked.
            return true;
        }
    }
}
