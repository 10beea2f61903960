/*
 * Pauses batching by writing 1 to the device's PauseBatch item. Execute returns true when the
 * write status is good, and otherwise logs an error and returns false.
 */
using ProLink.Core;
using ProLink.Core.Client;
using NLog;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Pause Filling 
    /// </summary>
    public class PauseFilling : OperationBase
    {

        private readonly Logger log = LogManager.GetCurrentClassLogger();

        public PauseFilling(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {

        }

        public override bool Execute()
        {
            // Write True to Pause Batching
            
            var val = 1;
            // Any status that is not good counts as a failure, not only an error status.
            if (!Device.Write("PauseBatch", val).IsGood())
            {
                log.Error("Fail to Perform - Pause Operation");
                return false;
            }
            else
                return true;
        }
    }
}
