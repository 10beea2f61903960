/*
 * Asks a Yes/No question and, on Yes, writes 0 to SaveResultsOfWaterDensityDetMeas. Execute
 * returns true only after a successful write. Declining or a failed write returns false, and a
 * failed write is also logged.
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
    public class CancelCurrentResults : OperationBase
    {
        readonly Logger log = LogManager.GetCurrentClassLogger();
        #region constructor
        public CancelCurrentResults(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {

        }
        #endregion

        public override bool Execute()
        {

            object val = 0x00;

            string message = "NOCCalibrationCancelSaveDensityMessage";
            MessageBoxResults messageBoxYesNoResult = ProlinkMessageBox.Show((ResourceProvider.GetString(message)), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Information);
            // Any answer other than Yes returns false without touching the device.
            if (messageBoxYesNoResult == MessageBoxResults.Yes)
            {
                // SaveDensity writes 1 to this same item.
                if (!StatusCode.IsGood(this.Device.Write("SaveResultsOfWaterDensityDetMeas", val)))
                {
                    log.Error("Fail to Perform - Cancel Density Operation");
                    return false;
                }
            }
            else
                return false;

            return true;
        }


    }
}
