using NLog;
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Operation used to Reset Fill Count
    /// </summary>
    public class ResetFillCount : OperationBase
    {
        #region "Fields"
        private readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
        #endregion

        #region "Constructor"
        public ResetFillCount(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }
        #endregion

        #region "Implements"
        /// <summary>
        /// Execute the ResetBatchCounter Operation
        /// </summary>
        /// <returns>
        /// True if the operation succeeds
        /// False if it did not succeed
        /// </returns>
        public override bool Execute()
        {
            // The device item is written with 1 as its command value; any failure status from the
            // write makes the operation return false after logging.
            int selectedItemIndex = 1;
            if (!StatusCode.IsGood(Device.Write("ResetBatchCounter", selectedItemIndex)))
            {
                // Failure is only logged here, so the user sees no message box from this
                // operation.
                log.Error("Fail to Perform - Reset Fill Count Operation");
                return false;
            }

            return true;
        }
        #endregion
    }
}
