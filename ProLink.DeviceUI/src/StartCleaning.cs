/*
 * Starts cleaning by writing 1 to StartStopCleaningOperation, the same item StopCleaning sets to
 * 0. It returns true on a good status and otherwise logs an error and returns false.
 */
using ProLink.Core;
using ProLink.Core.Client;
using NLog;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Start Cleaning 
    /// </summary>
    public class StartCleaning : OperationBase
    {

        private readonly Logger log = LogManager.GetCurrentClassLogger();

        public StartCleaning(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {

        }

        public override bool Execute()
        {
            // Write True to Start Cleaning
            
            var val = 1;
            // Any status that is not good counts as a failure.
            if (!Device.Write("StartStopCleaningOperation", val).IsGood())
            {
                log.Error("Fail to Perform - Start cleaning Operation");
                return false;
            }
            else
                return true;
        }
    }
}
