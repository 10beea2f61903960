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
    /// Concrete command for the temperature slope calibration.
    /// </summary>
    public class DoTemperatureSlopeCalibration : CalibrationOperationBase
    {
        #region Constructors

        /// <summary>
        /// Initializes the local variables.
        /// </summary>
        public DoTemperatureSlopeCalibration(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// Invokes the new Thread of execution of Temperature Calibration action(Write values).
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
        /// <returns>False if writing performTemperatureSlopeCalItem failed, after displaying
        /// the error message; otherwise true</returns>
        protected override bool StartCalibration()
        {
            ItemResultCollection rc;
            DiagnosticInfoCollection ec;
            var values = new ItemValueCollection();
            // The trigger is written only on Modbus or device type 61; any other device returns
            // true without writing anything.
            if (Device.IsFeatureEnabled("IsModbus") || Device.Identity.DeviceTypeCode == 61)
            {
                ItemValue performTemperatureSlopeCalItem = new ItemValue("PerformTempSlopeCal");
                performTemperatureSlopeCalItem.Value = 1;
                values.Add(performTemperatureSlopeCalItem);
                // Any non-zero code counts as a rejection.
                if (Device.Write(new OperationContext(), values, out rc, out ec).Code != 0)
                {
                    // Device type 61 gets its own context and title strings in the rejection
                    // message.
                    if (Device.Identity.DeviceTypeCode == 61)
                        ProlinkMessageBox.Show(ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + _DeviceWidget.ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + "\n" + DateTime.Now.ToString() + "\n" + ResourceProvider.GetString("TemperatureSlopeContext"), ResourceProvider.GetString("TempSlopeCalLabel"), ProLink.MessageBox.MessageBoxButtons.OK, MessageBoxImage.Error);
                    else
					ProlinkMessageBox.Show(ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + _DeviceWidget.ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + "\n" + DateTime.Now.ToString() + "\n" + ResourceProvider.GetString("TemperatureCalibrationSlopeContext"), ResourceProvider.GetString("TempSlopeCal"), ProLink.MessageBox.MessageBoxButtons.OK, MessageBoxImage.Error);
                    return false; 
                }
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
