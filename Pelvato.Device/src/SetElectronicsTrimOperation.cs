/*
 * Execute reads the TransmitterCalibrate item from the device, ignores both the value read and the
 * returned status, and always returns true.
 */
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.DeviceUI;

namespace Pelvato.Device
{
    public class SetElectronicsTrimOperation : OperationBase, IOperation
    {
        public SetElectronicsTrimOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }
        public override bool Execute()
        {
            object obj = new object();
            Device.Read("TransmitterCalibrate", out obj);
            return true;
        }

    }
}
