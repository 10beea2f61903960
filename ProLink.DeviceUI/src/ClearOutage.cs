/*
 * Asks the user to confirm in a Yes/No box and writes 1 to the device item "ResetPowerOutageLog"
 * only on Yes. Execute returns true only when the user answers Yes and the write status is good.
 */
using ProLink.Core;
using ProLink.Core.Client;
using System.Windows;
using NLog;
using ProLink.MessageBox;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// ClearOutage
    /// </summary>
    public class ClearOutage : OperationBase, IOperation
    {
            #region Private Member
            private readonly Logger log = NLog.LogManager.GetCurrentClassLogger();
            #endregion

        /// <summary>
        /// Clear Outage
        /// </summary>
        /// <param name="deviceDataConfiguration"></param>
        public ClearOutage(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {

        }

        #region Public Method
        /// <summary>
        /// Execute a Clear Outage operation.
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            object value = 1;
            string strOperationType = "NOCWellPerformencePowerOutageMessage";
            MessageBoxResults result = ProlinkMessageBox.Show(ResourceProvider.GetString(strOperationType), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Information);

            // Any answer other than Yes skips the write and returns false, so the caller cannot
            // tell a declined prompt from a failed write.
            if (result == MessageBoxResults.Yes)
            {
                StatusCode writeStatus = Device.Write("ResetPowerOutageLog", value);

                // A bad write is only logged; no error box follows the confirmation.
                if (!StatusCode.IsGood(writeStatus))
                {
                    log.Error("Fail to Perform - Clear Outage Operation");
                    return false;
                }

                return true;
            }

            return false;
        }
        #endregion
    }
}
