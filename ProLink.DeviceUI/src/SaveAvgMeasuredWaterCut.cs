/*
 * Writes 1 to SaveIMResultsOfOilDensityDetMeas, then 1 to SaveMeasuredWaterCutAsWaterCutOilSamp.
 * The second write is sent only if the first succeeds. Either failure is logged and returns false,
 * with no prompt shown at any point.
 */
using System.Windows;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.MessageBox;
using NLog;


namespace ProLink.DeviceUI
{
    public class SaveAvgMeasuredWaterCut : OperationBase
    {
        readonly Logger log = LogManager.GetCurrentClassLogger();
        #region constructor
        public SaveAvgMeasuredWaterCut(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {

        }
        #endregion

        public override bool Execute()
        {
            object val = 0x01;

            bool enableExtWaterCutForOilOrWaterCalc = Device.ReadValue<bool>("EnableExtWaterCutForOilOrWaterCalc");

            if (StatusCode.IsGood(this.Device.Write("SaveIMResultsOfOilDensityDetMeas", val)))
            {
                // The calling thread is blocked for 2000 ms between the two writes, so the second
                // write is issued at least two seconds after the first succeeds.
                System.Threading.Thread.Sleep(2000);
                if (!StatusCode.IsGood(this.Device.Write("SaveMeasuredWaterCutAsWaterCutOilSamp", val)))
                {
                    log.Error("Fail to Perform - Save Average Density Operation");
                    return false;
                }
            }
            else
            {
                log.Error("Fail to Perform - Save Average Density Operation");
                return false;
            }


            return true;
        }
    }
}
