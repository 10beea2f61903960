/*
 * Starts the clear cycle by writing 1 to StartStopClearCycle, the same item StopPurge sets to 0.
 * It returns true on a good status and otherwise logs an error and returns false.
 */
using ProLink.Core;
using ProLink.Core.Client;
using NLog;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Start Purge 
    /// </summary>
    public class StartPurge : OperationBase
    {

        private readonly Logger log = LogManager.GetCurrentClassLogger();

        public StartPurge(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {

        }

        public override bool Execute()
        {
            // Write True to Start the clear cycle
            
            var val = 1;
            // Any status that is not good counts as a failure.
            if (!Device.Write("StartStopClearCycle", val).IsGood())
            {
                log.Error("Fail to Perform - Pause Operation");
                return false;
            }
            else
                return true;
        }
    }
}
