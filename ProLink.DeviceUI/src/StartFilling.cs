/*
 * Starts a fill or batch by writing 1 to a device item chosen by the device type code, and reports
 * whether the device accepted the write. A rejected write is logged and returns false.
 */
using ProLink.Core;
using ProLink.Core.Client;
using NLog;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Start Filling 
    /// </summary>
    public class StartFilling : OperationBase
    {

        private readonly Logger log = LogManager.GetCurrentClassLogger();

        public StartFilling(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {

        }

        public override bool Execute()
        {
            // Write True to Start Batching
            var val = 1;
            // This initial Good value is always replaced by the result of one of the two writes
            // below.
            var result = StatusCode.Good;

            // Fill-type devices (70, 71, 72, 78, 79) have their own StartFill item; all other
            // devices start through StartStopBatch.
            if (Device.Identity.DeviceTypeCode == 71 || Device.Identity.DeviceTypeCode == 70 || Device.Identity.DeviceTypeCode == 72 || Device.Identity.DeviceTypeCode == 78 || Device.Identity.DeviceTypeCode == 79)
            {
                result = Device.Write("StartFill", val);
            }
            else
            {
                result = Device.Write("StartStopBatch", val);
            }

            // Only the write's status decides the result; nothing is read back to confirm that the
            // fill started.
            if (!result.IsGood())
            {
                log.Error("Fail to Perform - Start Filling Operation");
                return false;
            }
            else
                return true;
        }
    }
}
