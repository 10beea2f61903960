using NLog;
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Operation used to End Secondary Filling
    /// </summary>
    public class EndSecondaryFilling : OperationBase
    {
        #region "Fields"
        private readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
        #endregion

        #region "Constructor"
        public EndSecondaryFilling(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }
        #endregion

        #region "Implements"
        /// <summary>
        /// Execute the DualFillStartStopSecondaryFill Operation
        /// </summary>
        /// <returns>
        /// True if the operation succeeds
        /// False if it did not succeed
        /// </returns>
        public override bool Execute()
        {
            // Writing 0 to the item that BeginSecondaryFilling sets to 1 stops secondary filling.
            int selectedItemIndex = 0;
            if (!StatusCode.IsGood(Device.Write("DualFillStartStopSecondaryFill", selectedItemIndex)))
            {
                log.Error("Fail to Perform - End Secondary Filling Operation");
                return false;
            }

            return true;
        }
        #endregion
    }
}
