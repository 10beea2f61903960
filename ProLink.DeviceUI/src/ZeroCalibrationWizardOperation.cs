/*
 * Acts on the zero calibration wizard's choice taken from the operation definition. The value
 * ContinueWithZero asks the base helper to launch ZeroCalibrationUseCase for this device's ID. The
 * screen view is then terminated for any value, and Execute always returns true.
 */
using System.Windows;
using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Core.UI;
using ProLink.MessageBox;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Operation used to launch the displayed usecase.
    /// </summary>
    internal class ZeroCalibrationWizardOperation : SequenceOperationBase
    {
        #region "Constructor"
        public ZeroCalibrationWizardOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {

        }
        #endregion
        #region "Operation Implements"
        public override bool Execute()
        {
            var action = this.OperationDefinition.Value;
            // The comparison is exact and case-sensitive, so any other value only ends the view.
            if (this.OperationDefinition.Value == "ContinueWithZero")
            {

                this.LaunchUseCase("ZeroCalibrationUseCase", this.Device.DeviceID);

            }

            this.TerminateScreenView();

            return true;
        }
        #endregion

    }

}
