/*
 * Stops cleaning by writing 0 to StartStopCleaningOperation, the item StartCleaning sets to 1. It
 * returns true on a good status and otherwise logs an error and returns false.
 */
using ProLink.Core;
using ProLink.Core.Client;
using NLog;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Stop Cleaning 
    /// </summary>
    public class StopCleaning : OperationBase
    {

        private readonly Logger log = LogManager.GetCurrentClassLogger();

        public StopCleaning(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {

        }

        public override bool Execute()
        {
            // Write False to Stop Cleaning
            
            var val = 0;
            // Any status that is not good counts as a failure.
            if (!Device.Write("StartStopCleaningOperation", val).IsGood())
            {
                log.Error("Fail to Per0form - Stop Cleaning Operation");
                return false;
            }
            else
                return true;
        }
    }
}
