/*
 * After Yes to a save-pressure confirmation, writes 1 to SaveMeasuredPressureAsRefPress, the same
 * item and value that SavePressure writes. Declining or a failed write returns false, and a failed
 * write is also logged.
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
    public class SaveReferencePressure : OperationBase
    {
        readonly Logger log = LogManager.GetCurrentClassLogger();
        #region constructor
        public SaveReferencePressure(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {

        }
        #endregion

        public override bool Execute()
        {
            object val = 0x01;

            string message = "NOCCalibrationSavePressureMessage";
            MessageBoxResults messageResult = ProlinkMessageBox.Show((ResourceProvider.GetString(message)), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Information);
            // Any answer other than Yes returns false before the device is touched.
            if (messageResult == MessageBoxResults.Yes)
            {
                // A failure here is logged with the average-density message text, though the item
                // written is the pressure one.
                if (!StatusCode.IsGood(this.Device.Write("SaveMeasuredPressureAsRefPress", val)))
                {
                    log.Error("Fail to Perform - Save Average Density Operation");
                    return false;
                }
            }
            else
                return false;

            var bc = new KeyValuePair<string, bool>("SaveReferencePressure", false);

            return true;
        }
    }
}
