/*
 * Asks the operator to confirm, then writes 1 to the device item SaveContinuousModeData and
 * reports whether the device accepted it. Only a good write status yields true, and only a failed
 * write is logged.
 */
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.MessageBox;
using System.Windows;
using NLog;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// SaveContinuousModeData
    /// </summary>
    public class SaveContinuousModeData:OperationBase,IOperation
    {
            #region Private Member
            private readonly Logger log = NLog.LogManager.GetCurrentClassLogger();
            #endregion

        public SaveContinuousModeData(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        #region Public Method
        /// <summary>
        /// Execute a SaveContinuousModeData operation.
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            // The boxed int 1 is the only value this operation ever writes.
            object value = 1;
            string strOperationType = "NOCWellPerformenceSaveContinuesDataMessage";
            // Both prompt text and caption come from ResourceProvider by key; the result is read
            // at once, so Execute does not go on until the operator answers.
            MessageBoxResults result = ProlinkMessageBox.Show(ResourceProvider.GetString(strOperationType), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Information);

            // SaveContinuousModeData is written only after the operator confirms with Yes.
            if (result == MessageBoxResults.Yes)
            {

                StatusCode writeStatus = Device.Write("SaveContinuousModeData", value);

                // Any status that StatusCode.IsGood rejects counts as failure.
                if (!StatusCode.IsGood(writeStatus))
                {
                    log.Error("Fail to Perform - Save Continuous Mode Data Operation");
                    return false;
                }

                return true;
            }

            // Declining returns false, the same value returned when the write fails.
            return false; 
        }
        #endregion
    }
}
