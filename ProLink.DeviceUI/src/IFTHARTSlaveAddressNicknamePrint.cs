/*
 * Prints the connected device's identity Address as the value. The cast requires Context.Device to
 * be a Device.
 */
using ProLink.Core;

namespace ProLink.DeviceUI
{
    public class IFTHARTSlaveAddressNicknamePrint : PrintScreenItemBase
    {
        public override PrintItem GetPrintableItem()
        {
            
            base.Value = ((Device)base.Context.Device).Identity.Address;

            return base.GetPrintableItem();
        }
    }
}
