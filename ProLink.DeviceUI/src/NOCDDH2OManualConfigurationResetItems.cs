/*
 * Shows an informational message and then writes 0 to SaveResultsFromCalculatedWaterDensity. It
 * returns false and logs only when the write fails.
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
    public class NOCDDH2OManualConfigurationResetItems : OperationBase
    {
        readonly Logger log = LogManager.GetCurrentClassLogger();
        public NOCDDH2OManualConfigurationResetItems(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {

        }

        public override bool Execute()
        {
            object val = 0x00;

            string message = "NOCCalibrationCancelSaveDensityMessage";
            // The box offers only OK, so the returned result is never checked and the write always
            // follows.
            MessageBoxResults messageBoxYesNoResult = ProlinkMessageBox.Show((ResourceProvider.GetString(message)), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Information);
            if (
                   !StatusCode.IsGood(
                       this.Device.Write("SaveResultsFromCalculatedWaterDensity", val)))
            {
                log.Error("Fail to Perform - Reset at referance Operation");
                return false;
            }

            return true;

        }



    }
}
