using ProLink.Core.UI;
using ProLink.MessageBox;
using System;
using System.Text;
using System.Windows;
using System.Windows.Forms;
using ProLink.Core;
using ProLink.Core.Client;
using NLog;


namespace ProLink.DeviceUI
{
    /// <summary>
    /// Concrete command for the viscosity slope calibration of MVD ETO devices.
    /// </summary>
    public class DoViscositySlopeCalibrationForMVDETO : CalibrationOperationBase
    {
        #region Constructors

        /// <summary>
        /// Initializes the local variables.
        /// </summary>
        public DoViscositySlopeCalibrationForMVDETO(IDeviceWidget deviceDataConfiguration)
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
        /// Checks calibration is completed or not.
        /// </summary>
        /// <returns>Returns calibration completed or not.</returns>
        protected override bool CalibrationCompleted()
        {
            return true;
        }

        /// <summary>
        /// Starts the calibration.
        /// </summary>
        /// <returns>True if write of other values are performed.</returns>
        protected override bool StartCalibration()
        {
            ItemResultCollection rc;
            DiagnosticInfoCollection ec;
            var values = new ItemValueCollection();
            DataItem item = _DeviceWidget.GetItem("CalibrationViscosity");
            if (item == null)
            {
                return false;
            }
            // A null viscosity value stops the calibration before any write.
            if (item.Value == null)
            {
                return false;
            }
            item.IsHot = false;
            values.Add(new ItemValue("CalibrationViscosity", item.Value));
            // The trigger below is sent only if this value write is accepted.
            if (Device.Write(new OperationContext(), values, out rc, out ec).Code != 0)
            {
                ProlinkMessageBox.Show(ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + _DeviceWidget.ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + "\n" + DateTime.Now.ToString() + "\n" + ResourceProvider.GetString("ZeroCalibrationContext"), ResourceProvider.GetString("ZeroCalibration"), ProLink.MessageBox.MessageBoxButtons.OK, MessageBoxImage.Error);
                return false;
            }
            var writeValue = new ItemValue("PerformViscositySlopeCal", 1);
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

        #endregion Protected Methods
    }
}
