using NLog;
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Operation used to Save AOC Secondary Calibration
    /// </summary>
    public class SaveAOCSecCalibration : OperationBase
    {
        #region "Fields"
        private readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
        #endregion

        #region "Constructor"
        public SaveAOCSecCalibration(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }
        #endregion
        #region "Implements"
        /// <summary>
        /// Execute the DualFillSaveSecondaryAOCTraining Operation
        /// </summary>
        /// <returns>
        /// True if the operation succeeds
        /// False if it did not succeed
        /// </returns>
        public override bool Execute()
        {
            // Saving the secondary training writes 1; a failure is logged only.
            int selectedItemIndex = 1;
            if (!StatusCode.IsGood(Device.Write("DualFillSaveSecondaryAOCTraining", selectedItemIndex)))
            {
                log.Error("Fail to Perform - Save AOC Secondary Calibration Operation");
                return false;
            }
            return true;
        }
        #endregion
    }
}
