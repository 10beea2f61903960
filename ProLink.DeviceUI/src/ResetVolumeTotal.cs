/*
 * Resets a volume total on the device by writing 1 to ResetDensityDetVolumeTotal, after the user
 * confirms with Yes/No. Its strings come from the resource provider of the widget's context.
 * Execute returns false if the user declines or the write fails, and true otherwise.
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
    public class ResetVolumeTotal : OperationBase
    {
        readonly Logger log = LogManager.GetCurrentClassLogger();
        #region constructor
        public ResetVolumeTotal(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {

        }
        #endregion

        public override bool Execute()
        {
            ProLink.Core.IResourceProvider resourceProvider = _DeviceWidget.Context.ResourceProvider;

            // ResetTotalOperation is a format string whose placeholder is filled with the
            // VolumeTotal resource text.
            MessageBoxResults messageResult = ProlinkMessageBox.Show(string.Format(resourceProvider.GetString("ResetTotalOperation"), resourceProvider.GetString("VolumeTotal")), resourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Exclamation); ;

            // Only No or Cancel abort. Every other result, Yes included, goes on to the write.
            if (messageResult == MessageBoxResults.Cancel || messageResult == MessageBoxResults.No)
                return false;

            object val = 0x01;
            if (
                !StatusCode.IsGood(
                    this.Device.Write("ResetDensityDetVolumeTotal", val)))
            {
                log.Error("Fail to Perform - Reset DD Volume Total Operation");
                return false;
            }


            return true;
        }
    }
}
