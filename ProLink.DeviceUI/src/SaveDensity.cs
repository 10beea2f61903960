/*
 * Asks a Yes/No save-density question and, on Yes, writes 1 to SaveResultsOfWaterDensityDetMeas.
 * Execute returns false when the user declines or the write fails, and true after a successful
 * write.
 */
using System.Collections.Generic;
using System.Text;
using System.Windows;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.MessageBox;
using NLog;


namespace ProLink.DeviceUI
{
    public class SaveDensity : OperationBase
    {
        readonly Logger log = LogManager.GetCurrentClassLogger();
        #region constructor
        public SaveDensity(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {

        }
        #endregion

        public override bool Execute()
        {
            object val = 0x01;

            string MSG1 = "NOCCalibrationSaveDensityMessage";
            MessageBoxResults result1 = ProlinkMessageBox.Show((ResourceProvider.GetString(MSG1)), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Information);
            // Any answer other than Yes returns false before the device is touched.
            if (result1 == MessageBoxResults.Yes)
            {
                if (
                    !StatusCode.IsGood(
                        this.Device.Write("SaveResultsOfWaterDensityDetMeas", val)))
                {
                    log.Error("Fail to Perform - Save Density Operation");
                    return false;
                }
            }
            else
                return false;

            var bc = new KeyValuePair<string, bool>("SaveDensity", false);
            return true;
        }

    }
}
