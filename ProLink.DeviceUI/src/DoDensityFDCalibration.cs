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
    /// Concrete command for the flowing density (FD) calibration.
    /// </summary>
    public class DoDensityFDCalibration : CalibrationOperationBase
    {
        #region Constructors

        /// <summary>
        /// Initializes the local variables.
        /// </summary>
        public DoDensityFDCalibration(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// Invokes the new Thread of execution of High Density Calibration action(Write values).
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
        /// <returns>True if the HighDensityValue or HighDensityCal item (depending on the protocol) was written. If it fails,
        /// displays the error message and returns false</returns>
        protected override bool StartCalibration()
        {
            // The item name depends on the protocol: HART devices take HIGH_DENSITY_VALUE, all
            // others the coil item.
            string highDensityCalItem = "HIGH_DENSITY_CAL_COIL";
            if (Device.IsFeatureEnabled("IsHart"))
                highDensityCalItem = "HIGH_DENSITY_VALUE";
            ItemResultCollection rc;
            DiagnosticInfoCollection ec;
            var values = new ItemValueCollection();
            ItemValue performHiDensityCalItem = new ItemValue(highDensityCalItem);
            // The value 1 is written whichever item name was chosen.
            performHiDensityCalItem.Value = 1;
            values.Add(performHiDensityCalItem);
            // Any non-zero code counts as a rejection; the message carries the FD context.
            if (Device.Write(new OperationContext(), values, out rc, out ec).Code != 0)
            {
                ProlinkMessageBox.Show(ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + _DeviceWidget.ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + "\n" + DateTime.Now.ToString() + "\n" + ResourceProvider.GetString("FDCalibrationContext"), ResourceProvider.GetString("DensityCalibration"), ProLink.MessageBox.MessageBoxButtons.OK, MessageBoxImage.Error);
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
