/*
 * Writes 0 to SaveIMResultsOfOilDensityDetMeas after disabling the CancelCurrentDenAndTemp
 * control. When the device reports EnableExtWaterCutForOilOrWaterCalc as false, it first shows an
 * informational message that the user can only acknowledge. Execute returns false and logs only
 * when the write fails.
 */
using System.Text;
using System.Windows;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.MessageBox;
using NLog;


namespace ProLink.DeviceUI
{
    public class CancelAvgDensity : OperationBase
    {
        readonly Logger log = LogManager.GetCurrentClassLogger();
        #region constructor
        public CancelAvgDensity(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {

        }
        #endregion

        public override bool Execute()
        {
            object val = 0x00;

            // This flag only decides whether the message appears; the write happens either way.
            bool enableExtWaterCutForOilOrWaterCalc = Device.ReadValue<bool>("EnableExtWaterCutForOilOrWaterCalc");
            // The control is disabled before the write, so it stays disabled even if the write
            // fails.
            _DeviceWidget.SetControlState("CancelCurrentDenAndTemp", false);
            if (!enableExtWaterCutForOilOrWaterCalc)
            {
                string message = "NOCCalibrationCancelSaveDensityMessage";
                ProlinkMessageBox.Show((ResourceProvider.GetString(message)), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Information);
            }

            if (!StatusCode.IsGood(this.Device.Write("SaveIMResultsOfOilDensityDetMeas", val)))
            {
                log.Error("Fail to Perform - Cancel Average Density Operation");
                return false;
            }


            return true;
        }


    }
}
