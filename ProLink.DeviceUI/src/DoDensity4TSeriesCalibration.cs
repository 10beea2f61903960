using ProLink.Core.Client;

using System;
using System.Data;
using System.Text;
using ProLink.Core;
using System.Windows.Forms;
using ProLink.Controls;
using ProLink.MessageBox;
using System.Threading;
using ProLink.Core.UI;
using System.Windows;
using NLog;

namespace ProLink.DeviceUI
{  
    /// <summary>
    /// Concrete command for the T-Series density point 4 calibration.
    /// </summary>
    public class DoDensity4TSeriesCalibration : CalibrationOperationBase
    {
        #region Constructors

        /// <summary>
        /// Initializes the local variables.
        /// </summary>
        public DoDensity4TSeriesCalibration(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// Invokes the new Thread of execution of Density 4 Calibration action(Write values).
        /// </summary>
        /// <returns>True if calibration is succeded else false</returns>
        public override bool Execute()
        {
            // Only delegates; unlike point 3 there is no ready status set first.
            return base.Execute();
        }

        #endregion Public Methods

        #region Protected Methods
        /// <summary>
        /// Starts the calibration.
        /// </summary>
        /// <returns>True if perfromDensity2CalItem was written. If it fails,
        /// displays the error message and returns false</returns>
        protected override bool StartCalibration()
        {
            ItemResultCollection rc;
            DiagnosticInfoCollection ec;
            var values = new ItemValueCollection();
            // Despite the variable name, this writes the T-Series D4/K4 trigger.
            ItemValue perfromDensity2CalItem = new ItemValue("PerformTSeriesD4K4Cal");
            perfromDensity2CalItem.Value = 1;
            values.Add(perfromDensity2CalItem);
            // Any non-zero code counts as a rejection; the message carries the point 4 context.
            if (Device.Write(new OperationContext(), values, out rc, out ec).Code != 0)
            {
                ProlinkMessageBox.Show(ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + _DeviceWidget.ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + "\n" + DateTime.Now.ToString() + "\n" + ResourceProvider.GetString("Point4CalibrationContext"), ResourceProvider.GetString("DensityCalibration"), ProLink.MessageBox.MessageBoxButtons.OK, MessageBoxImage.Error);
                return false;
            }
            // The state is marked in progress only after a successful write.
            SetCalibrationState(CalStatus.InProgress);
            return true;
        }

        /// <summary>
        /// Checks calibration is completed or not.
        /// </summary>
        /// <returns>Returns calibration completed or not.</returns>
        protected override bool CalibrationCompleted()
        {
            // Always reports completion, so the base class does not wait on device state for this
            // calibration.
            return true;
        }

        #endregion Protected Methods
    }
}
