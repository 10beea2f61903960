/*
 * Stops whichever well-performance activity the device reports as running, after the operator
 * confirms. Execute reads NOCState once, shows the same stop message in either branch, and writes
 * 1 to StopWellTest or to StopPurge depending on that state. A declined prompt or a rejected write
 * returns false, and a rejected write is also logged.
 */
using ProLink.Core;
using ProLink.Core.Client;
using NLog;
using ProLink.MessageBox;
using System.Windows;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// StopWellTest
    /// </summary>
    public class StopWellTest : OperationBase, IOperation
    {
            #region Private Member
            private readonly Logger log = NLog.LogManager.GetCurrentClassLogger();
            #endregion
        
        /// <summary>
        /// Stop Well Test
        /// </summary>
        /// <param name="deviceDataConfiguration"></param>
        public StopWellTest(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        #region Public Method
        /// <summary>
        /// Execute a StopWellTest operation.
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {

            // The state is read only once, before any prompt, so the command sent follows the
            // state at the start of Execute even if it changes while the prompt is open.
            int operationState = Device.ReadValue<int>("NOCState");
            string strResourceString = "NOCWellPerformenceStopMessage";
            MessageBoxResults startTestResults;

            // State 3 stops the well test and state 2 stops the purge. Any other state sends
            // nothing and still returns true.
            if (operationState == 3)
            {
                startTestResults = ProlinkMessageBox.Show(ResourceProvider.GetString(strResourceString), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Information);

                // A No or Cancel answer returns false without writing anything.
                if (startTestResults == MessageBoxResults.No || startTestResults == MessageBoxResults.Cancel)
                {
                    return false;
                }

                object value = 1;
                StatusCode sampleOrSpotTestStatus = Device.Write("StopWellTest", value);
                if (!StatusCode.IsGood(sampleOrSpotTestStatus))
                {
                    log.Error("Fail to Perform - Stop Well Test Operation");
                    return false;

                }
            }
            else if (operationState == 2)
            {
                // The purge branch reuses the well-test stop message, so the operator sees the
                // same text whether a test or a purge is being stopped.
                startTestResults = ProlinkMessageBox.Show(ResourceProvider.GetString(strResourceString), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Information);

                if (startTestResults == MessageBoxResults.No || startTestResults == MessageBoxResults.Cancel)
                {
                    return false;
                }

                object value = 1;
                StatusCode stopPurgeStatus = Device.Write("StopPurge", value);

                if (!StatusCode.IsGood(stopPurgeStatus))
                {
                    // A failed purge stop logs the same text as a failed well-test stop, so the
                    // log alone does not show which command was rejected.
                    log.Error("Fail to Perform - Stop Well Test Operation");
                    return false;
                }
            }

            return true;
        }
        #endregion
    }
}
