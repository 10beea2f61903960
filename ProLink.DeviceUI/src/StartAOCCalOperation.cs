/*
 * Writes 1 to StartDiscreteBatchAOCCalibration to begin an AOC calibration. A non-good write
 * status shows an error box built from the rejection text, the write-protection message and the
 * current time, logs the failure, and returns false. On success, the AOCCalMessage status control,
 * when present, is set to a progress status whose key depends on the device type.
 */
using System;
using System.Windows;
using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.MessageBox;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Operation used to Start AOC Cal Operation
    /// </summary>
    public class StartAOCCalOperation : OperationBase
    {
        #region "Fields"
        private readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
        #endregion

        #region "Constructor"
        public StartAOCCalOperation(IDeviceWidget deviceDataConfiguration)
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
                // The message box appears before logging. The rejection text and caption come from
                // the widget context's resource provider, while the write-protection text is
                // looked up through ResourceProvider.
                ProlinkMessageBox.Show(this._DeviceWidget.Context.ResourceProvider.GetString("TransmitterRejectedValue") +
                                    "\n\n" + ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now,
                                    this._DeviceWidget.Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK,
                                   MessageBoxImage.Error);
                log.Error("Fail to Perform - Start AOC  Calibration Operation");
                return false;
            }
            // If the widget has no AOCCalMessage status control, the operation still returns true.
            IProLinkStatusControl statusControl = this._DeviceWidget.GetControl("AOCCalMessage") as IProLinkStatusControl;
            if (statusControl != null)
            {
                // The filling device type uses the AOCCalibrationProgress key; every other type
                // gets AOCCalProgress.
                if (Device.Identity.DeviceTypeCode == DeviceUniqueType.Enhanced1700_1200_SECFilling)
                {
                    statusControl.SetStatus("AOCCalibrationProgress");
                }
                else
                {
                    statusControl.SetStatus("AOCCalProgress");
                }
            }
            return true;
        }
        #endregion
    }
}
