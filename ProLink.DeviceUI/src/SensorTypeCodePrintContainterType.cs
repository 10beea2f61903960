/*
 * Always shows the item on Enhanced_Density_Meter_Modbus devices. On every other device it shows
 * only when SensorTypeCode reads nonzero. In both cases the result replaces whatever canPrint held
 * before.
 */
using ProLink.Core;

namespace ProLink.DeviceUI
{
    public class SensorTypeCodePrintContainterType : PrintScreenItemBase
    {
        public override bool DynamicPrint()
        {
            base.GetlistPrintableItem();

            if (((Device)base.Context.Device).Identity.DeviceTypeCode == DeviceType.Enhanced_Density_Meter_Modbus)
            {
                canPrint = true;
            }
            else
            {
                if (base.Context.Device.ReadValue<int>("SensorTypeCode") == 0)
                {
                    canPrint = false;
                }
                else
                {
                    canPrint = true;
                }
            }

            return canPrint;


        }

    }
}
