/*
 * After Yes to a save-density confirmation, writes 1 to SaveResultsFromCalculatedWaterDensity and
 * returns whether that write succeeded. Declining returns false without any write.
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
    public class SaveCalculatedDensity : OperationBase
    {
        readonly Logger log = LogManager.GetCurrentClassLogger();
        #region constructor
        public SaveCalculatedDensity(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {

        }
        #endregion

        public override bool Execute()
        {
            string MSG1 = "NOCCalibrationSaveDensityMessage";
            MessageBoxResults result1 = ProlinkMessageBox.Show((ResourceProvider.GetString(MSG1)), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Information);
            // Only Yes proceeds to the write.
            if (result1 == MessageBoxResults.Yes)
            {
                object val = 0x01;
                // NOCDDH2OManualConfigurationResetItems writes 0 to this same item.
                if (!StatusCode.IsGood(this.Device.Write("SaveResultsFromCalculatedWaterDensity", val)))
                {
                    log.Error("Fail to Perform - Calculate at referance Operation");
                    return false;
                }
                return true;
            }
            return false;
        }
    }

}
