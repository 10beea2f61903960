/*
 * Uses the connected device's identity DeviceName as a resource key and prints the localized text
 * stored under it. The cast requires Context.Device to be a Device.
 */
using System.Text;
using ProLink.Core;

namespace ProLink.DeviceUI
{
    public class DeviceModelPrint : PrintScreenItemBase
    {
        public override PrintItem GetPrintableItem()
        {
            base.Value = base.Context.ResourceProvider.GetString(((Device)base.Context.Device).Identity.DeviceName.ToString());
            return base.GetPrintableItem();
        }
    }
}
