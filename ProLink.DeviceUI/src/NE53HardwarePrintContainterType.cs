/*
 * Acts only for device type code 0x48. It shows the item on Modbus with a software revision of at
 * least 0x112, or when simulated or offline with a revision of at least 30 and NE53Hardware not
 * "0".
 */
namespace ProLink.DeviceUI
{
    using ProLink.Core;

    public class NE53HardwarePrintContainterType : PrintScreenItemBase
    {
     

        public override bool DynamicPrint()
        {
            // Read before the type check. Other device types leave canPrint as it already was.
            string strNE53Hardware = base.Context.Device.ReadValue<string>("NE53Hardware");
            if (((Device)base.Context.Device).Identity.DeviceTypeCode == 0x48)
            {
                if ((((((Device)base.Context.Device).Identity.SoftwareRevision >= 0x112) && base.Context.Device.IsFeatureEnabled("IsModbus")) || ((((Device)base.Context.Device).Identity.SoftwareRevision >= 30) && (base.Context.Device.IsFeatureSetMatch("IsSimulation Or IsOffline") && (strNE53Hardware != "0")))))
                {
                    canPrint = true;
                }
                else
                {
                    canPrint = false;
                }
            }
            return canPrint;
        }

    }
}
