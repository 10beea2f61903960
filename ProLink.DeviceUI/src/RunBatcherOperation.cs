/*
 * Turns the operation definition's Value into one device write. The switch picks the device item
 * name, and the value is 1 unless StopBatch sets it to 0. StartBatch and StopBatch both target
 * StartStopBatch and differ only in the value. A rejected write is logged and returns false;
 * otherwise the result is true.
 */
using ProLink.Core;
using ProLink.Core.Client;
using NLog;

namespace ProLink.DeviceUI
{
     public class RunBatcherOperation : OperationBase
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();

        public RunBatcherOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            string operation = OperationDefinition.Value;
            // Every command writes 1 except StopBatch, which writes 0 to the same StartStopBatch
            // item.
            object value = 1;

            string command = string.Empty;

            // Matching is exact and case-sensitive, so "startbatch" gives no command.
            switch (operation)
            {
                case "StartBatch":
                    command = "StartStopBatch";
                    break;
                case "StopBatch":
                    command = "StartStopBatch";
                    value = 0;
                    break;
                case "PauseBatch":
                    command = "PauseBatch";
                    break;
                case "ResumeBatch":
                    command = "ResumeBatch";
                    break;
                case "EndBatch":
                    command = "EndBatch";
                    break;
                // The batch-total and overshoot-compensation operations map to longer
                // discrete-batch item names.
                case "ResetCurrentTotal":
                    command = "ResetDiscreteBatchCurrentTotal";
                    break;
                case "StartOvershootCompensation":
                    command = "StartDiscreteBatchAOCCalibration";
                    break;
                case "SaveOvershootCompensation":
                    command = "SaveDiscreteBatchAOCCalibration";
                    break;
            }

            // An unknown operation leaves the command empty, so nothing is written and it still
            // reports success.
            if (!string.IsNullOrEmpty(command) && !Device.Write(command, value).IsGood())
            {
                // The log names the requested operation, such as StopBatch, rather than the
                // StartStopBatch item that was written.
                log.Error("Fail to Perform - " + operation);
                return false;
            }
            return true;

        }

    }
}
