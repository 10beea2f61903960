/*
 * Launches the gas unit configurator wizard use case through the device context's use case
 * controller and reports success no matter what the launch does.
 */
using ProLink.Core;
using System;

namespace ProLink.DeviceUI
{
    public class GasUnitConfiguratorWizardlaunchOperation : OperationBase, IOperation, IDisposable
    {
        #region -   Constructors   -

        public GasUnitConfiguratorWizardlaunchOperation(ProLink.Core.Client.IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        #endregion

        #region -   Public Operations   -

        /// <summary>
        /// Starts the gas unit configurator use case and always reports success.
        /// </summary>
        public override bool Execute()
        {
            // The controller is reached through Device.Context, not through the widget context
            // that the gas standard launcher uses.
            Device.Context.UseCaseController.LaunchUseCase("GasUnitConfiguratorWizard");
            return true;
        }

        #endregion
    }
}
