/*
 * Starts the secondary AOC training by writing 1 to DualFillStartSecondaryAOCTraining. A non-good
 * write status brings up an error box with the rejection text, the device's write-protection
 * message and the current time, is logged, and makes Execute return false. A good status returns
 * true without touching any control on the widget.
 */
using System;
using System.Windows;
using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.MessageBox;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Operation used to Start AOC Cal Secondary Operation
    /// </summary>
    public class StartAOCSecCalibration : OperationBase
    {
        #region "Fields"
        private readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
        #endregion

        #region "Constructor"
        public StartAOCSecCalibration(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }
        #endregion

        #region "Implements"
        /// <summary>
        /// Execute the DualFillStartSecondaryAOCTraining Operation
        /// </summary>
        /// <returns>
        /// True if the operation succeeds
        /// False if it did not succeed
        /// </returns>
        public override bool Execute()
        {
            int selectedItemIndex = 1;
            // Only the value 1 is written, and nothing reads it back to confirm that the training
            // started.
            if (!StatusCode.IsGood(Device.Write("DualFillStartSecondaryAOCTraining", selectedItemIndex)))
            {
                ProlinkMessageBox.Show(this._DeviceWidget.Context.ResourceProvider.GetString("TransmitterRejectedValue") +
                                    "\n\n" + ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now,
                                    this._DeviceWidget.Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK,
                                   MessageBoxImage.Error);
                log.Error("Fail to Perform - Start AOC Secondary Calibration Operation");
                return false;
            }
            return true;
        }
        #endregion
    }
}
