/*
 * Operation that hands control to the SpecialUnitWizard use case through the device widget's
 * context; it keeps no state and reads or writes no device data.
 */
using System;
using ProLink.Core;
using GALRAVIO.Device;
using ProLink.MessageBox;
using System.Windows;

namespace ProLink.DeviceUI
{
    public class SpecialUnitWizardOperation : SequenceOperationBase, IOperation, IDisposable
    {
        #region -   Constructors   -

        public SpecialUnitWizardOperation(ProLink.Core.Client.IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        #endregion

        #region -   Public Operations   -

        /// <summary>
        /// Launches the special unit wizard use case and always returns true.
        /// </summary>
        public override bool Execute()
        {
            // The result says only that the launch call returned; the wizard's own outcome is
            // never read.
            _DeviceWidget.Context.UseCaseController.LaunchUseCase("SpecialUnitWizard");
            return true;
        }

        #endregion
    }
}
