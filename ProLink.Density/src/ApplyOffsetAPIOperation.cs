/*
 * Applies the user's pending (hot) edits and then starts a density offset calibration on the
 * transmitter by writing 1 to the StartDensityOffsetCal item. If there are hot items, the base
 * DeathByStupidity check must pass first, or nothing is written and Execute returns false. If
 * either write fails, an error box is shown and Execute returns false; otherwise the hot items are
 * cleared and the widget is refreshed.
 */
using System;

namespace ProLink.Density
{
    using ProLink.Core;
    using ProLink.Core.Client;
    using ProLink.DeviceUI;

    using MessageBox = ProLink.MessageBox.ProlinkMessageBox;
    using log4net;

    public class ApplyOffsetAPIOperation : OperationBase, IOperation
    {
        private ILog log = LogManager.GetLogger(typeof(ApplyOffsetAPIOperation));
        public ApplyOffsetAPIOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {

        }


        #region Execute members
        public override bool Execute()
        {
            #region Confirmation

            if (_DeviceWidget.GetHotItems().Count > 0)
            {
                if (!DeathByStupidity())
                    return false;
            }

            #endregion

            StatusCode result = _DeviceWidget.WriteHotItems();
            // Both writes run before any status is checked, so the calibration command is sent
            // even when writing the hot items failed.
            StatusCode restart = Device.Write("StartDensityOffsetCal", 1);
            if (!(StatusCode.IsGood(result) && StatusCode.IsGood(restart)))
            {

                MessageBox.Show(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n"
                                  + ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage())+" \n "
                                  + System.DateTime.Now.ToString()
                                  , _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), ProLink.MessageBox.MessageBoxButtons.OK,
                                  System.Windows.MessageBoxImage.Error);

                return false;
            }

            // Hot items are cleared only after both writes succeed, so after a failure the user's
            // edits stay pending and can be retried.
            _DeviceWidget.ClearAllHotItems();
            _DeviceWidget.RefreshAsync();

            return true;
        }
        #endregion
    }
}
