using ProLink.Core.UI;
using ProLink.MessageBox;
using System;
using System.Text;
using System.Windows;
using System.Windows.Forms;
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Concrete command for the viscosity offset (intercept) calibration of MVD ETO devices.
    /// </summary>
    public class DoViscosityOffsetCalibrationForMVDETO : CalibrationOperationBase
    {
        #region Constructors

        /// <summary>
        /// Initializes the local variables.
        /// </summary>
        public DoViscosityOffsetCalibrationForMVDETO(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
            // Turned off because StartCalibration writes CalibrationViscosity itself.
            _WriteHotItems = false;
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// Invokes the new Thread of execution of Viscosity Calibration action(Write values).
        /// </summary>
        /// <returns>True if calibration is succeded else false</returns>
        public override bool Execute()
        {
            return base.Execute();
        }

        #endregion Public Methods

        #region Protected Methods

        /// <summary>
        /// Starts the calibration.
        /// </summary>
        /// <returns>True if write of other values are performed.</returns>
        protected override bool StartCalibration()
        {
            ItemResultCollection rc;
            DiagnosticInfoCollection ec;
            var values = new ItemValueCollection();
            // This variant writes no trim point and no protocol check; the trigger is written
            // once the value write succeeds.
            DataItem item = _DeviceWidget.GetItem("CalibrationViscosity");
            if (item == null)
            {
                return false;
            }
            item.IsHot = false;
            values.Add(new ItemValue("CalibrationViscosity", item.Value));
            // If this write is rejected, the trigger below is not sent.
            if (Device.Write(new OperationContext(), values, out rc, out ec).Code != 0)
            {
                ProlinkMessageBox.Show(ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + _DeviceWidget.ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + "\n" + DateTime.Now.ToString() + "\n" + ResourceProvider.GetString("ZeroCalibrationContext"), ResourceProvider.GetString("ZeroCalibration"), ProLink.MessageBox.MessageBoxButtons.OK, MessageBoxImage.Error);
                return false;
            }
            var writeValue = new ItemValue("PerformViscosityInterceptCal", 1);
            ItemResult rc1 = null;
            DiagnosticInfo ec1 = null;
            // The trigger write also decides success and shows the rejection message.
            if (Device.Write(new OperationContext(), writeValue, out rc1, out ec1).Code != 0)
            {
                ProlinkMessageBox.Show(ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + _DeviceWidget.ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + "\n" + DateTime.Now.ToString() + "\n" + ResourceProvider.GetString("ZeroCalibrationContext"), ResourceProvider.GetString("ZeroCalibration"), ProLink.MessageBox.MessageBoxButtons.OK, MessageBoxImage.Error);
                return false;
            }

            var _StatusControl = _DeviceWidget.GetControl("CalibrationStatus") as IProLinkStatusControl;
            if (_StatusControl != null)
            {
                _StatusControl.SetStatus("StartingCalibration");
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
