/*
 * Applies the user's pending (hot) edits and then starts a viscosity scaling calibration by
 * writing 1 to the StartViscosityScalingCalibration item on the device. If there are hot items,
 * the base DeathByStupidity check must pass first, or nothing is written and Execute returns
 * false. If either write returns a status that is not good, an error box is shown and Execute
 * returns false; otherwise the hot items are cleared and the widget is refreshed.
 */
using System;

namespace ProLink.Density
{
    using ProLink.Core;
    using ProLink.Core.Client;
    using ProLink.DeviceUI;

    using MessageBox = ProLink.MessageBox.ProlinkMessageBox;
    using log4net;

    public class ApplyScalingFactorOperation : OperationBase, IOperation
    {
        private ILog log = LogManager.GetLogger(typeof(ApplyOffsetAPIOperation));
        public ApplyScalingFactorOperation(IDeviceWidget deviceDataConfiguration)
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
            // This write runs even when WriteHotItems failed, because both results are checked
            // together only afterwards.
            StatusCode restart = Device.Write("StartViscosityScalingCalibration", 1);
            if (!(StatusCode.IsGood(result) && StatusCode.IsGood(restart)))
            {

                // The message joins the localized rejection text, the device's write-protection
                // message and the current local time.
                MessageBox.Show(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n"
                                  + ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage())+" \n "
                                  + System.DateTime.Now.ToString()
                                  , _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), ProLink.MessageBox.MessageBoxButtons.OK,
                                  System.Windows.MessageBoxImage.Error);

                return false;
            }

            _DeviceWidget.ClearAllHotItems();
            _DeviceWidget.RefreshAsync();

            return true;
        }
        #endregion
    }
}
