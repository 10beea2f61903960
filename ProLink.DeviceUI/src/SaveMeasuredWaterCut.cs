/*
 * Writes 1 to SaveMeasuredWaterCutAsWaterCutOilSamp and then to CalcActualOilDensityAtRef, without
 * any prompt. Only the first write decides the result: if it fails, Execute logs and returns
 * false. The outcome of the second write does not change the returned true.
 */
using System.Collections.Generic;
using System.Windows;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.MessageBox;
using NLog;


namespace ProLink.DeviceUI
{
    public class SaveMeasuredWaterCut : OperationBase
    {
        readonly Logger log = LogManager.GetCurrentClassLogger();
        #region constructor
        public SaveMeasuredWaterCut(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {

        }
        #endregion

        public override bool Execute()
        {
            object val = 0x01;
            if (!StatusCode.IsGood(this.Device.Write("SaveMeasuredWaterCutAsWaterCutOilSamp", val)))
            {
                log.Error("Fail to Perform - Save Average Density Operation");
                return false;
            }
            // The literal 0x01 is passed directly here and boxes to the same integer 1 as val.
            if (StatusCode.IsGood(this.Device.Write("CalcActualOilDensityAtRef", 0x01)))
            {
                var bc = new KeyValuePair<string, bool>("CalcRef", true);
            }

            return true;
        }
    }
}
