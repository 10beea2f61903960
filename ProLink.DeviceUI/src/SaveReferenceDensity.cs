/*
 * After Yes to a save-density confirmation, writes 1 to SaveActualOilDensityAtRef, the same item
 * and value that SaveActualCalculatedOilDensity writes. Declining or a failed write returns false,
 * and a failed write is also logged.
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
    public class SaveReferenceDensity : OperationBase
    {
        readonly Logger log = LogManager.GetCurrentClassLogger();
        #region constructor
        public SaveReferenceDensity(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {

        }
        #endregion

        public override bool Execute()
        {
            object val = 0x01;

            string message = "NOCCalibrationSaveDensityMessage";
            MessageBoxResults messageResult = ProlinkMessageBox.Show((ResourceProvider.GetString(message)), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Information);
            // Any answer other than Yes returns false before the device is touched.
            if (messageResult == MessageBoxResults.Yes)
            {
                // CancelCurrentDensity writes 0 to this same item.
                if (!StatusCode.IsGood(this.Device.Write("SaveActualOilDensityAtRef", val)))
                {
                    log.Error("Fail to Perform - Save Average Density Operation");
                    return false;
                }
            }
            else
                return false;

            var bc = new KeyValuePair<string, bool>("SaveReferenceDensity", false);

            return true;
        }
    }
}
