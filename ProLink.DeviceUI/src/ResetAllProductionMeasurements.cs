/*
 * Asks for confirmation in a Yes/No box and, unless the answer is No or Cancel, writes 1 to
 * "ResetAllProductionMeasurements". Execute returns false both when the user declines and when the
 * write fails.
 */
using ProLink.Core;
using ProLink.Core.Client;
using NLog;
using ProLink.MessageBox;
using System.Windows;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// ResetAllProductionMeasurements
    /// </summary>
    public class ResetAllProductionMeasurements : OperationBase, IOperation
    {
            #region Private Member
            private readonly Logger log = NLog.LogManager.GetCurrentClassLogger();
            #endregion

        /// <summary>
        /// Reset All Production Measurements
        /// </summary>
        /// <param name="deviceDataConfiguration"></param>
        public ResetAllProductionMeasurements(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        #region Public Method
        /// <summary>
        /// Execute a ResetAllProductionMeasurements operation.
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {

            string strResourceString = "NOCWellPerformenceResetMessage";
            MessageBoxResults startTestResults = ProlinkMessageBox.Show(ResourceProvider.GetString(strResourceString), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Information);

            // Only No and Cancel are rejected, so any other result proceeds to the reset.
            // ClearOutage, by contrast, requires an explicit Yes.
            if (startTestResults == MessageBoxResults.No || startTestResults == MessageBoxResults.Cancel)
            {
                return false;
            }

            object value = 1;
            StatusCode writeStatus = Device.Write("ResetAllProductionMeasurements", value);

            // A failed reset is logged but not reported to the user in a message box.
            if (!StatusCode.IsGood(writeStatus))
            {
                log.Error("Fail to Perform -Reset All Production Measurements operation");
                return false;
            }

            return true;


        }
        #endregion
    }
}
