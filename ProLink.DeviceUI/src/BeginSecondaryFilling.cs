using NLog;
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Operation used to Begin Secondary Filling
    /// </summary>
    public class BeginSecondaryFilling : OperationBase
    {
        #region "Fields"
        private readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
        #endregion

        #region "Constructor"
        public BeginSecondaryFilling(IDeviceWidget deviceDataConfiguration)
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
            // The same item also ends secondary filling: 1 starts the fill here and 0 stops it in
            // EndSecondaryFilling.
            int selectedItemIndex = 1;
            if (!StatusCode.IsGood(Device.Write("DualFillStartStopSecondaryFill", selectedItemIndex)))
            {
                log.Error("Fail to Perform - Begin Secondary Filling Operation");
                return false;
            }

            return true;
        }
        #endregion
    }
}
