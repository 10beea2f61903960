/*
 * Disables CancelCurrentWaterCut, shows an acknowledge-only message, and writes 0 to
 * SaveActualOilDensityAtRef. It returns false and logs only if that write fails.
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
    public class CancelCurrentDensity : OperationBase
    {
        readonly Logger log = LogManager.GetCurrentClassLogger();
        #region constructor
        public CancelCurrentDensity(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {

        }
        #endregion

        public override bool Execute()
        {
            _DeviceWidget.SetControlState("CancelCurrentWaterCut", false);
            object val = 0x00;

            string message = "NOCCalibrationCancelSaveDensityMessage";
            // The box offers only OK, so the user cannot decline and the write always follows.
            ProlinkMessageBox.Show((ResourceProvider.GetString(message)), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Information);
            // SaveActualCalculatedOilDensity and SaveReferenceDensity write 1 to this same item.
            if (!StatusCode.IsGood(this.Device.Write("SaveActualOilDensityAtRef", val)))
            {
                log.Error("Fail to Perform - Calculate at referance Operation");
                return false;
            }

            return true;
        }
    }
}
