/*
 * Opens the action-assignments property grid through the use-case controller of the device
 * widget's context.
 */
using ProLink.Core;
using ProLink.Core.Client;


namespace ProLink.DeviceUI
{
    public class ActionAssigmentOperation : OperationBase, IOperation
    {
        #region Constructors
        /// <summary>
        ///     Constructors/>.
        /// </summary>
        /// <param name="DeviceDataConfiguration"></param>
        public ActionAssigmentOperation(IDeviceWidget DeviceDataConfiguration) : base(DeviceDataConfiguration)
        {

        }

        #endregion

        public override bool Execute()
        {
            _DeviceWidget.Context.UseCaseController.LaunchUseCase("DIActionAssigmentsPropertyGridWidget");
            // It reports success without checking whether the launch took effect.
            return true;
        }
    }
}
