using NLog;
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Operation used to Reset Fill Statistics
    /// </summary>
    public class ResetFillStatistics : OperationBase
    {
        #region "Fields"
        private readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
        #endregion

        #region "Constructor"
        public ResetFillStatistics(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }
        #endregion

        #region "Implements"
        /// <summary>
        /// Execute the ResetBatchTotalAvgAndStdDev Operation
        /// </summary>
        /// <returns>
        /// True if the operation succeeds
        /// False if it did not succeed
        /// </returns>
        public override bool Execute()
        {
            // The reset write uses 1 as its command value, like the other single-write operations
            // in this folder.
            int selectedItemIndex = 1;
            if (!StatusCode.IsGood(Device.Write("ResetBatchTotalAvgAndStdDev", selectedItemIndex)))
            {
                // A rejected write is logged and reported as false, and no message box is shown.
                log.Error("Fail to Perform - Reset Fill Statastics Operation");
                return false;
            }

            return true;
        }
        #endregion
    }
}
