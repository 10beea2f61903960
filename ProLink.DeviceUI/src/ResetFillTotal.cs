using NLog;
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Operation used to Reset Fill Total
    /// </summary>
    public class ResetFillTotal : OperationBase
    {
        #region "Fields"
        private readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
        #endregion

        #region "Constructor"
        public ResetFillTotal(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }
        #endregion

        #region "Implements"
        /// <summary>
        /// Execute the ResetDiscreteBatchCurrentTotal Operation
        /// </summary>
        /// <returns>
        /// True if the operation succeeds
        /// False if it did not succeed
        /// </returns>
        public override bool Execute()
        {
            // Writing 1 to this item starts the reset; the shown code does not read the value back
            // to confirm the total was cleared.
            int selectedItemIndex = 1;
            if (!StatusCode.IsGood(Device.Write("ResetDiscreteBatchCurrentTotal", selectedItemIndex)))
            {
                // Only the log records a rejected write; the caller must act on the false result
                // to inform the user.
                log.Error("Fail to Perform - Reset Fill Total Operation");
                return false;
            }

            return true;
        }
        #endregion
    }
}
