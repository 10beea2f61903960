/*
 * Radio-button operation for the FO screen whose Execute does nothing and reports success.
 */
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    public class ConfigIOFOScreenRadioButtonOperation : OperationBase, IOperation
    {
        public ConfigIOFOScreenRadioButtonOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        { }

        public override bool Execute()
        {
            return true;
        }
    }
}
