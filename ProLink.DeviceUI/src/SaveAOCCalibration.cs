using System.Windows;
using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.MessageBox;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Operation used to Save AOC Cal Operation
    /// </summary>
    public class SaveAOCCalibration : OperationBase
    {
        #region "Fields"
        private readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
        #endregion

        #region "Constructor"
        public SaveAOCCalibration(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }
        #endregion

        #region "Implements"
        /// <summary>
        /// Execute the SaveDiscreteBatchAOCCalibration Operation
        /// </summary>
        /// <returns>
        /// True if the operation succeeds
        /// False if it did not succeed
        /// </returns>
        public override bool Execute()
        {
            int selectedItemIndex = 1;
            // This does the same save write as SaveAOCCalOperation, but without a message box or a
            // status update.
            if (!StatusCode.IsGood(Device.Write("SaveDiscreteBatchAOCCalibration", selectedItemIndex)))
            {
                log.Error("Fail to Perform - Reset Fill Statastics Operation");
                return false;
            }
            return true;
        }
        #endregion
    }
}
