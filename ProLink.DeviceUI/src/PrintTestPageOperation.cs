/*
 * Requests a test page by writing true to the device's PrintTestPage item; Execute reports success
 * only for a good write status.
 */
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    public class PrintTestPageOperation : OperationBase
    {
        public PrintTestPageOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            return StatusCode.IsGood(Device.Write("PrintTestPage", true));
        }
    }
}
