/*
 * After Yes to a save-density confirmation, writes 1 to SaveActualOilDensityAtRef. Execute returns
 * true only for a successful write. Declining returns false without a write, and a failed write
 * returns false and is logged.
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
    public class SaveActualCalculatedOilDensity : OperationBase
    {
        readonly Logger log = LogManager.GetCurrentClassLogger();
        #region constructor
        public SaveActualCalculatedOilDensity(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {

        }
        #endregion

        public override bool Execute()
        {
            string MSG1 = "NOCCalibrationSaveDensityMessage";
            MessageBoxResults result1 = ProlinkMessageBox.Show((ResourceProvider.GetString(MSG1)), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Information);
            // Any answer other than Yes skips the write and falls through to return false.
            if (result1 == MessageBoxResults.Yes)
            {
                object val = 0x01;
                // CancelCurrentDensity writes 0 to this same item.
                if (!StatusCode.IsGood(this.Device.Write("SaveActualOilDensityAtRef", val)))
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
