/*
 * Stops the clear cycle by writing 0 to StartStopClearCycle, the item StartPurge sets to 1. It
 * returns true on a good status and otherwise logs an error and returns false.
 */
using ProLink.Core;
using ProLink.Core.Client;
using NLog;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Stop Purge 
    /// </summary>
    public class StopPurge : OperationBase
    {

        private readonly Logger log = LogManager.GetCurrentClassLogger();

        public StopPurge(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {

        }

        public override bool Execute()
        {
            // Write False to Stop the clear cycle
            
            var val = 0;
            // Any status that is not good counts as a failure.
            if (!Device.Write("StartStopClearCycle", val).IsGood())
            {
                log.Error("Fail to Perform - Stop Purge Operation");
                return false;
            }
            else
                return true;
        }
    }
}
