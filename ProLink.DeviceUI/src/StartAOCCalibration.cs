/*
 * Starts an AOC calibration by writing 1 to StartDiscreteBatchAOCCalibration, the same write
 * StartAOCCalOperation makes, but without updating any status control. On a non-good status it
 * shows an error box with the rejection text, the write-protection message and the current time,
 * logs the failure, and returns false; otherwise it returns true.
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
    /// Operation used to Start AOC Cal
    /// </summary>
    public class StartAOCCalibration : OperationBase
    {
        #region "Fields"
        private readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
        #endregion

        #region "Constructor"
        public StartAOCCalibration(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }
        #endregion

        #region "Implements"
        /// <summary>
        /// Execute the StartDiscreteBatchAOCCalibration Operation
        /// </summary>
        /// <returns>
        /// True if the operation succeeds
        /// False if it did not succeed
        /// </returns>
        public override bool Execute()
        {
            int selectedItemIndex = 1;
            if (!StatusCode.IsGood(Device.Write("StartDiscreteBatchAOCCalibration", selectedItemIndex)))
            {
                // The caption comes from the ProLinkIII resource, and the box is an error with
                // only an OK button, so the user must dismiss it before Execute returns false.
                ProlinkMessageBox.Show(this._DeviceWidget.Context.ResourceProvider.GetString("TransmitterRejectedValue") +
                                    "\n\n" + ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now,
                                    this._DeviceWidget.Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK,
                                   MessageBoxImage.Error);
                log.Error("Fail to Perform - Start AOC  Calibration Operation");
                return false;
            }

            return true;
        }
        #endregion
    }
}
