/*
 * Writes 1 to SaveDiscreteBatchAOCCalibration and reports the outcome. On a rejected write it
 * shows an error box that combines the rejection text, the device's write-protection message and
 * the current time, logs the failure, and returns false. On success it sets the AOCCalMessage
 * status control, if the widget has one, to the AOCCalSave status.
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
    /// Operation used to Save AOC Cal Operation
    /// </summary>
    public class SaveAOCCalOperation : OperationBase
    {
        #region "Fields"
        private readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
        #endregion

        #region "Constructor"
        public SaveAOCCalOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }
        #endregion

        #region "Implements"
        /// <summary>
        /// Execute the SaveDiscreteBatchAOCCalibration Operation
        /// </summary>
        /// <returns>
        /// True if the operation succeeds
        /// False if it did not succeed
        /// </returns>
        public override bool Execute()
        {
            int selectedItemIndex = 1;
            // Any non-good status takes this path, not only a write-protection failure.
            if (!StatusCode.IsGood(Device.Write("SaveDiscreteBatchAOCCalibration", selectedItemIndex)))
            {
                ProlinkMessageBox.Show(this._DeviceWidget.Context.ResourceProvider.GetString("TransmitterRejectedValue") +
                                    "\n\n" + ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now,
                                    this._DeviceWidget.Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK,
                                   MessageBoxImage.Error);
                log.Error("Fail to Perform - Reset Fill Statastics Operation");
                return false;
            }
            // The as-cast yields null when the control is missing or is not a status control; the
            // status is then left untouched, but the operation still returns true.
            IProLinkStatusControl statusControl = this._DeviceWidget.GetControl("AOCCalMessage") as IProLinkStatusControl;
            if (statusControl != null)
            {
                statusControl.SetStatus("AOCCalSave");
            }
            return true;
        }
        #endregion
    }
}
