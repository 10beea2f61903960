using ProLink.Core.Client;

using System;
using System.Data;
using System.Text;
using ProLink.Core;
using System.Windows.Forms;
using ProLink.Controls;
using ProLink.MessageBox;
using ProLink.Core.UI;
using System.Windows;
using NLog;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Concrete command for the density point 1 (air) calibration.
    /// </summary>
    public class DoDensity1AirCalibration : CalibrationOperationBase
    {
        #region Constructors

        /// <summary>
        /// Initializes the local variables.
        /// </summary>
        public DoDensity1AirCalibration(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        #endregion Constructors

        #region Protected Methods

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

        /// <summary>
        /// Starts the calibration.
        /// </summary>
        /// <returns>True if performLoDensityCalItem was written. If it fails,
        /// displays the error message and returns false.</returns>
        protected override bool StartCalibration()
        {
            // The result and diagnostic collections are not inspected; only the overall write code
            // decides success.
            ItemResultCollection rc;
            DiagnosticInfoCollection ec;
            var values = new ItemValueCollection();
            ItemValue performLoDensityCalItem = new ItemValue("PerformLoDensityCal");
            performLoDensityCalItem.Value = 1;
            values.Add(performLoDensityCalItem);
            // Any non-zero code counts as a rejection; the message combines the write protection
            // reason, the local time and the point 1 context.
            if (Device.Write(new OperationContext(), values, out rc, out ec).Code != 0)
            {
                ProlinkMessageBox.Show(ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + _DeviceWidget.ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + "\n" + DateTime.Now.ToString() + "\n" + ResourceProvider.GetString("Point1CalibrationContext"), ResourceProvider.GetString("DensityCalibration"), ProLink.MessageBox.MessageBoxButtons.OK, MessageBoxImage.Error);
                return false;
            }
            return true;
        }

        #endregion Protected Methods

        #region Public Methods

        /// <summary>
        /// Invokes the new thread of execution of the density calibration action(Write values).
        /// </summary>
        /// <returns>True if calibration is succeded else false</returns>
        public override bool Execute()
        {
            // Only delegates; the calibration sequence lives in the base class.
            return base.Execute();
        }

        #endregion Public Methods
    }
}
