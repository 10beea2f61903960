using NLog;
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Operation used to Reset AOC Flow Rate
    /// </summary>
    public class ResetAOCFlowRate : OperationBase
    {
        #region "Fields"
        private readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
        #endregion

        #region "Constructor"
        public ResetAOCFlowRate(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }
        #endregion

        #region "Implements"
        /// <summary>
        /// Execute the ResetAOCFlowRate Operation
        /// </summary>
        /// <returns>
        /// True if the operation succeeds
        /// False if it did not succeed
        /// </returns>
        public override bool Execute()
        {
            // Writing 1 to the item starts the flow-rate reset; only a bad status counts as
            // failure.
            int selectedItemIndex = 1;
            if (!StatusCode.IsGood(Device.Write("ResetAOCFlowRate", selectedItemIndex)))
            {
                // Failure is logged only, with no message box.
                log.Error("Fail to Perform - Reset AOC FlowRate Operation");
                return false;
            }

            return true;
        }
        #endregion
    }
}
