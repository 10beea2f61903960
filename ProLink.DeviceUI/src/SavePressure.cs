/*
 * After Yes to a save-pressure confirmation, writes 1 to SaveMeasuredPressureAsRefPress. Execute
 * returns false when the user declines or the write fails, and true after a successful write.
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
    public class SavePressure : OperationBase
    {
        readonly Logger log = LogManager.GetCurrentClassLogger();
        #region constructor
        public SavePressure(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {

        }
        #endregion

        public override bool Execute()
        {
            object val = 0x01;
            string MSG1 = "NOCCalibrationSavePressureMessage";
            MessageBoxResults result1 = ProlinkMessageBox.Show((ResourceProvider.GetString(MSG1)), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Information);
            // Any answer other than Yes returns false without any write.
            if (result1 == MessageBoxResults.Yes)
            {

                if (
                    !StatusCode.IsGood(
                        this.Device.Write("SaveMeasuredPressureAsRefPress", val)))
                {
                    log.Error("Fail to Perform - Save Pressure Operation");
                    return false;
                }
            }
            else
                return false;
            var bc = new KeyValuePair<string, bool>("SavePressure", false);
            return true;
        }
    }
}
