using NLog;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Util;
using ProLink.DeviceUI;
using System;
using System.Windows;

namespace ProLink.Density
{
    /// <summary>
    /// Stops a running health check by writing 0 to the start item, then waits up to ten seconds
    /// for the device to leave the in-progress state.
    /// </summary>
    internal class KnowDensityVerificationAbortOperation : OperationBase, IOperation, IDisposable
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        #region Constructor/Destructor
        /// <summary>
        /// Initializes a new instance of the <see cref="KnowDensityVerificationAbortOperation" /> class
        /// </summary>
        /// <param name="DeviceDataConfiguration">The device widget</param>
        public KnowDensityVerificationAbortOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }
        #endregion

        /// <summary>
        /// Executes the command
        /// </summary>
        /// <returns>true if operation is executed successfully otherwise false</returns>
        public override bool Execute()
        {
            if (StatusCode.IsGood(this.Device.Write("DEN_StartHealthCheck", 0)))
            {
                // Set before waiting so the Step 4 completion handler skips showing results and
                // saving.
                this.Device.IsKDVAborted = true;

                short diagnosticState = this.Device.ReadValue<short>("DEN_HealthCheckResult", new OperationContext(IOPriority.Low));

                // The device is given up to ten seconds to leave 4, polled every half second.
                HiPerfTimer timer = new HiPerfTimer();
                timer.Start(10000);
                while (diagnosticState == 4 && !timer.IsExpired)
                {
                    System.Threading.Thread.Sleep(500);
                    diagnosticState = this.Device.ReadValue<short>("DEN_HealthCheckResult", new OperationContext(IOPriority.Low));
                }

                this._DeviceWidget.PublishState("AbortState");

                ProLink.Core.Client.IDeviceWidget wizardWidget = this.Device.Context.GetWidget("KnownDensityWizard");
                if (wizardWidget != null)
                {
                    WizardWidget wizard = wizardWidget.Widget as WizardWidget;
                    if (wizard != null && wizard.GetActiveWidegt() == this._DeviceWidget.Definition.Name)
                    {
                        wizard.SetButtonState(true, true, false);
                    }
                }
            }
            else
            {
                log.Error("Fail to perform Abort Operation");
                return false;
            }

            return true;
        }
    }
}
