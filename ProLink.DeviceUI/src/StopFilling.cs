/*
 * Stops a fill or batch with one device write whose item and value depend on the device type code,
 * using the same type list as StartFilling. A rejected write is logged and returns false.
 */
using ProLink.Core;
using ProLink.Core.Client;
using NLog;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Stop Filling 
    /// </summary>
    public class StopFilling : OperationBase
    {

        private readonly Logger log = LogManager.GetCurrentClassLogger();

        public StopFilling(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {

        }

        public override bool Execute()
        {
            var val = 0;
            var result = StatusCode.Good; ;

            // Fill-type devices end a fill by writing 1 to EndFill; all others stop by writing 0
            // to StartStopBatch.
            if (Device.Identity.DeviceTypeCode == 71 || Device.Identity.DeviceTypeCode == 70 || Device.Identity.DeviceTypeCode == 72 || Device.Identity.DeviceTypeCode == 78 || Device.Identity.DeviceTypeCode == 79)
            {
                // EndFill is its own item, unlike the shared StartStopBatch, so it takes 1 rather
                // than the 0 set above.
                val = 1;
                result = Device.Write("EndFill", val);
            }
            else
            {
                result = Device.Write("StartStopBatch", val);
            }

            // Failure handling is the same as in StartFilling: log and return false.
            if (!result.IsGood())
            {
                log.Error("Fail to Perform - Stop Filling Operation");
                return false;
            }
            else
                return true;
        }
    }
}
