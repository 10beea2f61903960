using NLog;
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Operation used to Override Blocked Start
    /// </summary>
    public class OverrideBlockedStart : OperationBase
    {
        #region "Fields"
        private readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
        #endregion

        #region "Constructor"
        public OverrideBlockedStart(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }
        #endregion

        #region "Implements"
        /// <summary>
        /// Execute the OverrideBlockedStart Operation
        /// </summary>
        /// <returns>
        /// True if the operation succeeds
        /// False if it did not succeed
        /// </returns>
        public override bool Execute()
        {
            // Writing 1 to the item requests the override; a bad status is logged and false is
            // returned.
            int selectedItemIndex = 1;
            if (!StatusCode.IsGood(Device.Write("OverrideBlockedStart", selectedItemIndex)))
            {
                log.Error("Fail to Perform - Override Blocked Start Operation");
                return false;
            }

            return true;
        }
        #endregion
    }
}
