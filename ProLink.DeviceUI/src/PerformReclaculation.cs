/*
 * Sends the device widget's pending edited values ("hot items") to the device in one batch write,
 * then writes 1 to "PerformNOCDataRecalculation" to request a recalculation. The batch goes first,
 * and a failed batch returns before the recalculation is requested. Either failure shows an error
 * box built from the write-protection message and the current local time, then returns false.
 * Success shows an information box and returns true.
 */
using ProLink.Core;
using ProLink.Core.Client;
using System;
using System.Windows;
using NLog;
using ProLink.MessageBox;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// PerformReclaculation
    /// </summary>
    public class PerformReclaculation : OperationBase, IOperation
    {
            #region PrivateMember
            private readonly Logger log = NLog.LogManager.GetCurrentClassLogger();
            #endregion

        public PerformReclaculation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        #region Public Method
        /// <summary>
        /// Execute a PerformReclaculation operation.
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {

            ItemValueCollection hotItems = _DeviceWidget.GetHotItems();

            // An empty collection skips the batch write and goes straight to the recalculation
            // request.
            if (hotItems.Count != 0)
            {
                ItemResultCollection items;
                DiagnosticInfoCollection info;

                // The per-item results and diagnostics come back through out parameters and are
                // not examined. Only the overall status decides success.
                StatusCode writeStatus = Device.Write(
                                                        new OperationContext(),
                                                        hotItems,
                                                        out items,
                                                        out info);

                if (!StatusCode.IsGood(writeStatus))
                {
                    ProlinkMessageBox.Show(
                           ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" +
                           ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) +      " \n " + DateTime.Now.ToString(),
                            ResourceProvider.GetString("NOCRecalculateWellTestContext"),
                            MessageBoxButtons.OK,
                            MessageBoxImage.Error);
                    return false;
                }

                // Hot items are cleared only after a good batch write, so a rejected batch leaves
                // them pending for the next attempt.
                _DeviceWidget.ClearAllHotItems();
            }

            string strOperationType = "NOCWellPerformenceRecalculateMessage";
            object recalculateValue = 1;
            // The same value 1 is written whether or not a batch was sent.
            StatusCode statusCode = Device.Write("PerformNOCDataRecalculation", recalculateValue);

            if (StatusCode.IsGood(statusCode))
            {
                ProlinkMessageBox.Show(ResourceProvider.GetString(strOperationType), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Information);
                return true;
            }

            ProlinkMessageBox.Show(
                  ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" +
                  ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) +      " \n " + DateTime.Now.ToString(),
                   ResourceProvider.GetString("NOCRecalculateWellTestContext"),
                   MessageBoxButtons.OK,
                   MessageBoxImage.Error);
            // Unlike the batch failure above, this path also writes the failure to the log.
            log.Error("Fail to Perform - Perform Reclaculation Operation");
            return false;
        }
        #endregion
    }
}
