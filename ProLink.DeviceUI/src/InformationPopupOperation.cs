/*
 * Opens the MCInformation use case through the widget context's use-case controller; Execute
 * returns true without checking the outcome of the launch.
 */
using Unity;
using ProLink.Core;
using ProLink.Core.Client;


namespace ProLink.DeviceUI
{
    public class InformationPopupOperation : OperationBase, IOperation
    {
        public InformationPopupOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration) { }
        public override bool Execute()
        {
            _DeviceWidget.Context.UseCaseController.LaunchUseCase("MCInformation");
            return true;
        }
    }
}
