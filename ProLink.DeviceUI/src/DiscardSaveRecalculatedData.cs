/*
 * Shows an information box with only an OK button, then writes 0 to
 * "SaveNOCDataRecalculationData", the item SaveRecalculatedData sets to 1. Execute returns whether
 * that write status was good.
 */
using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.MessageBox;
using System.Windows;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// DiscardSaveRecalculatedData
    /// </summary>
    public class DiscardSaveRecalculatedData : OperationBase, IOperation
    {
            #region Private Member
            private readonly Logger log = NLog.LogManager.GetCurrentClassLogger();
            #endregion

        public DiscardSaveRecalculatedData(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        #region Public Method
        /// <summary>
        /// Execute a DiscardSaveRecalculatedData operation.
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            object value = 0;
            string strOperationType = "NOCWellPerformenceDiscardSaveMessage";

            // The result of this box is ignored, so the write below follows once the user closes
            // it, however it is closed.
            ProlinkMessageBox.Show(ResourceProvider.GetString(strOperationType), ResourceProvider.GetString("ProLinkIII"),
                MessageBoxButtons.OK, MessageBoxImage.Information);

            // The value 0, not the item name, is what sets this discard apart from the save
            // operation.
            StatusCode writeStatus = Device.Write("SaveNOCDataRecalculationData", value);

            if (!StatusCode.IsGood(writeStatus))
            {
                log.Error("Fail to Perform - Discard Save Recalculate Data Operation");
                return false;
            }

            return true;
        }
        #endregion
    }
}
