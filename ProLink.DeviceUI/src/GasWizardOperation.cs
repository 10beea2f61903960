/*
 * Starts the gas standard wizard use case from the widget's context and returns true, so the
 * calling sequence always sees success.
 */
using System;
using ProLink.Core;
using GALRAVIO.Device;
using ProLink.MessageBox;
using System.Windows;

namespace ProLink.DeviceUI
{
    public class GasWizardOperation : SequenceOperationBase, IOperation, IDisposable
    {
        #region -   Constructors   -

        public GasWizardOperation(ProLink.Core.Client.IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        #endregion

        #region -   Public Operations   -

        /// <summary>
        /// Launches the gas standard wizard use case and always returns true.
        /// </summary>
        public override bool Execute()
        {
            // The controller is reached through the widget context, while the unit configurator
            // launcher reaches its controller through Device.Context.
            _DeviceWidget.Context.UseCaseController.LaunchUseCase("GasStandardWizard");
            return true;
        }

        #endregion
    }
}
