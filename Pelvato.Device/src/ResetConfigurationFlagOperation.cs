/*
 * Reads the ConfigFlag item as this operation's whole action; the returned value and status are
 * discarded, and Execute returns true whatever the read yields.
 */
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DeviceUI;
using ProLink.MessageBox;

namespace Pelvato.Device
{
    internal class ResetConfigurationFlagOperation : OperationBase, ProLink.Core.IOperation
    {
        public ResetConfigurationFlagOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            object Code;           
            Device.Read("ConfigFlag", out Code);
            return true;
        }
    }
}
