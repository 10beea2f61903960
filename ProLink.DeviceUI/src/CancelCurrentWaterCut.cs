/*
 * Writes 0 to SaveMeasuredWaterCutAsWaterCutOilSamp, but only when the
 * WaterCutPercentageUsedInDensityDet item has no pending edit. In that case it also disables
 * CancelCurrentWaterCut and shows an acknowledge-only message first. It returns false only when
 * that write fails.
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
    public class CancelCurrentWaterCut : OperationBase
    {
        readonly Logger log = LogManager.GetCurrentClassLogger();
        #region constructor
        public CancelCurrentWaterCut(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {

        }
        #endregion

        public override bool Execute()
        {
            // A pending edit on the water-cut item skips the whole step: no control change,
            // message or write happens, and Execute still returns true.
            if (!_DeviceWidget.GetItem("WaterCutPercentageUsedInDensityDet").IsHot)
            {
                _DeviceWidget.SetControlState("CancelCurrentWaterCut", false);
                object val = 0x00;

                string message = "NOCCalibrationCancelSaveDensityMessage";
                ProlinkMessageBox.Show((ResourceProvider.GetString(message)), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Information);
                // SaveAvgMeasuredWaterCut and SaveMeasuredWaterCut write 1 to this same item.
                if (!StatusCode.IsGood(this.Device.Write("SaveMeasuredWaterCutAsWaterCutOilSamp", val)))
                {
                    log.Error("Fail to Perform - Calculate at referance Operation");
                    return false;
                }


            }
            return true;
        }
    }
}
