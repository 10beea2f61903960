/*
 * Resumes batching by writing 1 to the device's ResumeBatch item, returning true on a good status
 * and otherwise logging an error and returning false.
 */
using ProLink.Core;
using ProLink.Core.Client;
using NLog;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Resume Filling 
    /// </summary>
    public class ResumeFilling : OperationBase
    {

        private readonly Logger log = LogManager.GetCurrentClassLogger();

        public ResumeFilling(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {

        }

        public override bool Execute()
        {
            // Write True to Resume Batching
            var val = 1;
            // Any status that is not good counts as a failure, not only an error status.
            if (!Device.Write("ResumeBatch", val).IsGood())
            {
                log.Error("Fail to Perform - Resume Operation");
                return false;
            }
            else
                return true;
        }
    }
}
