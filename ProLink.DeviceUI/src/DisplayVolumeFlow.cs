/*
 * Shows the item on Enhanced_Density_Meter_Modbus devices, or when a core processor is connected
 * and its revision is above 12, and hides it otherwise. Unlike the items that filter on
 * printValue, it does not call the base list method first.
 */
using ProLink.Core;

namespace ProLink.DeviceUI
{
    public class DisplayVolumeFlow : PrintScreenItemBase
    {



        public override bool DynamicPrint()
        {
             // The revision is read even when the device type alone would decide.
             int cpRev= base.Context.Device.GetCPRevision();
                if ((((Device)base.Context.Device).Identity.DeviceTypeCode == (int)DeviceType.Enhanced_Density_Meter_Modbus)
                    || (base.Context.Device.IsFeatureEnabled("IsCoreProcessorConnected") && cpRev > 12))
                {
                    canPrint = true;
                }
                else
                {
                    canPrint = false;
                }
            return canPrint;

        }
    }
}
