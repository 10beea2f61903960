/*
 * Shows the current report in a modal viewer and deletes the image file it names in ImagePath. It
 * then updates the surrounding wizard and, in simulation, the device. The viewer receives the
 * widget's context and the widget itself and is initialized before ShowDialog. With the
 * "IsSimulation" feature, the value 3 is written to DEN_HealthCheckResult, and the Step4
 * operation's completion handler maps 3 to NotRun.
 */
using NLog;
using ProLink.Controls;
using ProLink.Core;
using ProLink.DeviceUI;
using System;
using System.IO;
using System.Windows;

namespace ProLink.Density
{
    internal class KDVReportGenerateOperation : OperationBase, IOperation, IDisposable
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        #region Constructor/Destructor
        /// <summary>
        /// Initializes a new instance of the <see cref="KDVReportGenerateOperation" /> class
        /// </summary>
        /// <param name="DeviceDataConfiguration">The device widget</param>
        public KDVReportGenerateOperation(ProLink.Core.Client.IDeviceWidget DeviceDataConfiguration)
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
            KnownDensityVerificationReportViewer kdvReportViewer = new KnownDensityVerificationReportViewer();
            kdvReportViewer.Context = this._DeviceWidget.Context;
            kdvReportViewer.DeviceWidget = this._DeviceWidget;
            kdvReportViewer.Initialize();
            // Initialize must come after Context and DeviceWidget are set, and ShowDialog after
            // Initialize. The delete below runs only once the dialog call returns.
            kdvReportViewer.ShowDialog();
            try
            {
                File.Delete(kdvReportViewer.ImagePath);
            }
            catch(Exception ex)
            {
                // A failed delete is only logged. The wizard and simulation steps below still run.
                log.Error("KnowDensityVerification.cs :: KDVReportGenerateOperation : Execute() - " + ex.Message);
            }
            // Either the wizard widget or its WizardWidget cast may be missing. Each miss just
            // skips the button change and is not an error.
            ProLink.Core.Client.IDeviceWidget wizardWidget = this.Device.Context.GetWidget("KnownDensityWizard");
            if (wizardWidget != null)
            {
                WizardWidget wizard = wizardWidget.Widget as WizardWidget;
                if (wizard != null)
                {
                    // Unlike the Step4 operation's wizard updates, this call does not first check
                    // which widget the wizard has active.
                    wizard.SetButtonState(true, false, true);
                }
            }
            if (this.Device.IsFeatureEnabled("IsSimulation"))
            {
                // The status returned by this write is not checked, so a failed write still ends
                // in true.
                this.Device.Write("DEN_HealthCheckResult", 3);
            }
            // Returns true on every path that reaches here, whatever happened to the file or the
            // wizard.
            return true;
        }
    }
}
