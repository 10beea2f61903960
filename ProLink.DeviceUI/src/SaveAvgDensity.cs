/*
 * Writes 1 to SaveIMResultsOfOilDensityDetMeas. When EnableExtWaterCutForOilOrWaterCalc reads
 * false, it first shows an acknowledge-only water-cut message. Execute returns false and logs only
 * when the write fails.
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
    public class SaveAvgDensity : OperationBase
    {
        readonly Logger log = LogManager.GetCurrentClassLogger();
        #region constructor
        public SaveAvgDensity(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {

        }
        #endregion

        public override bool Execute()
        {
            object val = 0x01;

            // The flag only decides whether the message is shown; the write happens in both cases.
            bool enableExtWaterCutForOilOrWaterCalc = Device.ReadValue<bool>("EnableExtWaterCutForOilOrWaterCalc");
            if (!enableExtWaterCutForOilOrWaterCalc)
            {
                string message = "NOCWaterCutMessage";

                ProlinkMessageBox.Show((ResourceProvider.GetString(message)), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Information);
            }

            // CancelAvgDensity writes 0 to this same item, and SaveAvgMeasuredWaterCut writes 1 to
            // it before its second write.
            if (!StatusCode.IsGood(this.Device.Write("SaveIMResultsOfOilDensityDetMeas", val)))
            {
                log.Error("Fail to Perform - Save Average Density Operation");
                return false;
            }

            var bc = new KeyValuePair<string, bool>("SaveAvgDensity", true);
            return true;
        }
    }
}
