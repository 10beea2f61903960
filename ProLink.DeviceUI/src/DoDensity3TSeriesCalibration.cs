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
    /// Concrete command for the T-Series density point 3 calibration.
    /// </summary>
    public class DoDensity3TSeriesCalibration : CalibrationOperationBase
    {
        #region Constructors

        /// <summary>
        /// Initializes the local variables.
        /// </summary>
        public DoDensity3TSeriesCalibration(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// Invokes the new Thread of execution of Density 3 Calibration action(Write values).
        /// </summary>
        /// <returns>True if calibration is succeded else false</returns>
        public override bool Execute()
        {
            // The ready status is set before the base sequence runs, so the base or
            // StartCalibration can overwrite it; a missing CalibrationStatus control throws here.
            var statusControl = _DeviceWidget.GetControl("CalibrationStatus") as IProLinkStatusControl;
            statusControl.SetStatus("CalibrationReadytoRun");
            return base.Execute();
        }

        #endregion Public Methods

        #region Protected Methods

        /// <summary>
        /// Starts the calibration.
        /// </summary>
        /// <returns>True if perfromDensity1CalItem was written. If it fails,
        /// displays the error message and returns false</returns>
        protected override bool StartCalibration()
        {
            ItemResultCollection rc;
            DiagnosticInfoCollection ec;
            var values = new ItemValueCollection();
            // Despite the variable name, this writes the T-Series D3/K3 trigger.
            ItemValue perfromDensity1CalItem = new ItemValue("PerformTSeriesD3K3Cal");
            perfromDensity1CalItem.Value = 1;
            values.Add(perfromDensity1CalItem);
            // Any non-zero code counts as a rejection; the message carries the point 3 context.
            if (Device.Write(new OperationContext(), values, out rc, out ec).Code != 0)
            {
                ProlinkMessageBox.Show(ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + _DeviceWidget.ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + "\n" + DateTime.Now.ToString() + "\n" + ResourceProvider.GetString("Point3CalibrationContext"), ResourceProvider.GetString("DensityCalibration"), ProLink.MessageBox.MessageBoxButtons.OK, MessageBoxImage.Error);
                return false;
            }
            // The calibration state is marked in progress only after the device accepted the
            // trigger.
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
