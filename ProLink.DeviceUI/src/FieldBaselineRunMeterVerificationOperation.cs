namespace ProLink.DeviceUI
{
    using System.Linq;
    using System.Threading;
    using System.Windows;
    using ProLink.Controls;
    using ProLink.Core;
    using ProLink.Core.Client;
    using ProLink.Core.UI;

    
    /// <summary>
    /// Meter Verification Operation.
    /// </summary>
    public class FieldBaselineRunMeterVerificationOperation : OperationBase, IOperation
    {
        //Thread to run meter verification operations.
        private Thread thread;
        /// <summary>
        /// Instance of IDeviceWidget.
        /// </summary>
        IDeviceWidget DeviceDataConfiguration;
        /// <summary>
        /// Instance of IPRoLink Control.
        /// </summary>
        private IProLinkControl progressBar;
        private ProLinkProgressBar _ProLinkProgressBar;


        /// <summary>
        /// Holds current meter verification update rate.
        /// </summary>
        private ushort currentUpdateRate;


        public FieldBaselineRunMeterVerificationOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {

        }


        #region IOperation

        /// <summary>
        /// Execute Method.
        /// </summary>
        /// <returns>bool.</returns>
        public override bool Execute()
        {

            // Progress goes to the zero-check widget's progress bar, which throws if that widget
            // or control is missing.
            IDeviceWidget device = Device.Context.GetWidget("ZeroCheckVerificationPropertyGridWidget");

            DeviceDataConfiguration = device;

            progressBar = DeviceDataConfiguration.GetControl("ZeroCheckProgressBar");
            _ProLinkProgressBar = progressBar as ProLinkProgressBar;
            _ProLinkProgressBar.UpdateProgressBarValue(0);

            // Mode 1 (hold last value) is written and stored without checking the write status.
            Device.Write("EnableFCFVerification", 1);
            Device.MVMode = 1;


            // Background thread so polling never blocks the UI and does not keep the process alive
            // on exit.
            thread = new Thread(MeterVerificationOperation);
            thread.IsBackground = true;
            thread.Start();
            return true;

        }

        /// <summary>
        /// Handles Meter Verification Status.
        /// </summary>
        public void MeterVerificationOperation()
        {

            // The loop ends when the bar reaches 100, or when an abort has replaced the mode 1 that
            // Execute set (AbortMeterVerificationOperation sets 5 or 0).
            while (Device.MVMode == 1)
            {

                // Read the Update Rate from device.
                currentUpdateRate = Device.ReadValue<ushort>("AlgorithmProgress", new OperationContext(IOPriority.Low));

                // Checked before the update, so a reading of 100 is shown and the loop ends on the
                // next pass.
                if (_ProLinkProgressBar.Value == 100)
                    break;
                _ProLinkProgressBar.UpdateProgressBarValue(currentUpdateRate);

            }
        }


        #endregion

    }
}
