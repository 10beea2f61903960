/*
 * Aborts printing by writing 1 to the device's AbortPrint item; Execute reports success only when
 * the write returns a good status.
 */
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    public class AbortPrintOperation : OperationBase
    {
        public AbortPrintOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            return StatusCode.IsGood(Device.Write("AbortPrint", 1));
        }
    }
}
