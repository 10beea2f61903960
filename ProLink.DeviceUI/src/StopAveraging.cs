/*
 * Aborts water density averaging by writing 1 to AbortWaterDensityDetMeas without any prompt.
 * Execute returns false and logs only when the write fails.
 */
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.Controls;
using NLog;


namespace ProLink.DeviceUI
{
    public class StopAveraging : OperationBase
    {
        readonly Logger log = LogManager.GetCurrentClassLogger();
        #region "Constructor"
        public StopAveraging(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }
        #endregion

        #region "Methods"
        public override bool Execute()
        {
            object val = 0x01;
            if (
                !StatusCode.IsGood(
                    this.Device.Write("AbortWaterDensityDetMeas", val)))
            {
                log.Error("Fail to Perform - Stop Averaging Operation");
                return false;
            }
            return true;
        }
        #endregion



    }
}
