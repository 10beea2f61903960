/*
 * Copies the device's 700HartDevID value, read as an unsigned integer, into the NewCoreDetected
 * item, and reports success whenever that read and write return without throwing.
 */
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    public class NewCoreDetectedOperation : OperationBase, IOperation
    {      
      public NewCoreDetectedOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {

        }

        public override bool Execute()
        {
            uint hartDeviceID;
            hartDeviceID = this.Device.ReadValue<uint>("700HartDevID");
            this.Device.Write("NewCoreDetected", hartDeviceID);            
            return true;
        }
    }
}
