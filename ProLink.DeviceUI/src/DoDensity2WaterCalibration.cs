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
    /// Concrete command for the density point 2 (water) calibration.
    /// </summary>
    public class DoDensity2WaterCalibration : CalibrationOperationBase
    {
        #region Constructors

        /// <summary>
        /// Initializes the local variables.
        /// </summary>
        public DoDensity2WaterCalibration(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// Invokes the new Thread of execution of the water density Calibration action(Write values).
        /// </summary>
        /// <returns>True if calibration is succeded else false</returns>
        public override bool Execute()
        {
            // Only delegates; the calibration sequence lives in the base class.
            return base.Execute();
        }

        #endregion Public Methods

        #region Protected Methods

        /// <summary>
        /// Starts the calibration.
        /// </summary>
        /// <returns>True if performHiDensityCalItem was written. If it fails,
        /// displays the error message and returns false.</returns>
        protected override bool StartCalibration()
        {
            ItemResultCollection rc;
            DiagnosticInfoCollection ec;
            var values = new ItemValueCollection();
            // The trigger is written as the integer 1.
            ItemValue performHiDensityCalItem = new ItemValue("PerformHiDensityCal");
            performHiDensityCalItem.Value = 1;
            values.Add(performHiDensityCalItem);
            // Any non-zero code counts as a rejection; the message carries the point 2 context.
            if (Device.Write(new OperationContext(), values, out rc, out ec).Code != 0)
            {
                ProlinkMessageBox.Show(ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + _DeviceWidget.ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + "\n" + DateTime.Now.ToString() + "\n" + ResourceProvider.GetString("Point2CalibrationContext"), ResourceProvider.GetString("DensityCalibration"), ProLink.MessageBox.MessageBoxButtons.OK, MessageBoxImage.Error);
                return false;
            }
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
