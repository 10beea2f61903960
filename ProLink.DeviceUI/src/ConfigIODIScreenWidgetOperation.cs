/*
 * Write operation for the discrete-input screen; Execute reports success at once and never calls
 * the base class's Execute.
 */
using ProLink.Core.Client;
using ProLink.Core;

namespace ProLink.DeviceUI
{
    public class ConfigIODIScreenWidgetOperation : PropertyGridWriteHotItemsOperation
    {
        public ConfigIODIScreenWidgetOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {

        }

        public override bool Execute()
        {
            return true;
        }

       
    }
}
