/*
 * Asks for confirmation in a Yes/No box and writes 1 to "SaveNOCDataRecalculationData" only on
 * Yes. Execute returns whether that write status was good. DiscardSaveRecalculatedData writes 0 to
 * the same item without asking.
 */
using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.MessageBox;
using System.Windows;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// SaveRecalculatedData
    /// </summary>
    public class SaveRecalculatedData : OperationBase, IOperation
    {
            #region Private Member
            private readonly Logger log = NLog.LogManager.GetCurrentClassLogger();
            #endregion

        /// <summary>
        /// Save Recalculated Data
        /// </summary>
        /// <param name="deviceDataConfiguration"></param>
        public SaveRecalculatedData(IDeviceWidget deviceDataConfiguration)

            : base(deviceDataConfiguration)
        {
        }

        #region Public Method
        /// <summary>
        /// Execute a SaveRecalculatedData operation.
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            // 1 is the value for saving; the discard operation writes 0 to the same item.
            object value = 1;
            string strOperationType = "NOCWellPerformenceSaveMessage";
            MessageBoxResults result = ProlinkMessageBox.Show(ResourceProvider.GetString(strOperationType), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Information);

            // Anything other than Yes returns false without touching the device, the same result a
            // failed write gives.
            if (result == MessageBoxResults.Yes)
            {

                StatusCode writeStatus = Device.Write("SaveNOCDataRecalculationData", value);

                // A bad status is logged and returned as false, with no message box for the user.
                if (!StatusCode.IsGood(writeStatus))
                {
                    log.Error("Fail to Perform - Save Recalculate Data Operation");
                    return false;
                }

                return true;
            }

            return false;
        }
        #endregion
    }
}
