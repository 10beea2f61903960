/*
 * Picks the temperature source reading from the device type, then decides whether one of five
 * rows, numbered by printValue, is shown. Row 1 is always shown. Rows 2 to 5 depend on the source
 * value and on the TemperaturePollingSlot flag. An empty printValue leaves canPrint as the base
 * call left it.
 */
using ProLink.Core;
using System;

namespace ProLink.DeviceUI
{
    public class ExternalTemperatureCompensationPrint_Gen5 : PrintScreenItemBase
    {
        #region Methods
        public override bool DynamicPrint()
        {
            base.GetlistPrintableItem();

            string strtemparature = string.Empty;
            // The seven Cobalt and density meter types listed read TemparatureSource_Gen5; every
            // other type reads TemparatureSource.
            if (((Device)base.Context.Device).Identity.DeviceTypeCode == (int)DeviceType.Cobalt_Aplus || ((Device)base.Context.Device).Identity.DeviceTypeCode == (int)DeviceType.Cobalt || ((Device)base.Context.Device).Identity.DeviceTypeCode == (int)DeviceType.Cobalt_block_bleed || ((Device)base.Context.Device).Identity.DeviceTypeCode == (int)DeviceType.Cobalt_Density_Meter || ((Device)base.Context.Device).Identity.DeviceTypeCode == (int)DeviceType.Density_Meter_Modbus || ((Device)base.Context.Device).Identity.DeviceTypeCode == (int)DeviceType.Cobalt_block_bleed_Density_Meter || ((Device)base.Context.Device).Identity.DeviceTypeCode == (int)DeviceType.Density_Meter_Customer)
            {
                strtemparature = "TemparatureSource_Gen5";
            }
            else
            {
                strtemparature = "TemparatureSource";
            }
            int Intstrtemparature = base.Context.Device.ReadValue<int>(strtemparature);
            // Any nonzero reading counts as true.
            bool tempereturepollingslot = (Boolean)Convert.ToBoolean(base.Context.Device.ReadValue<int>("TemperaturePollingSlot"));
            if (!string.IsNullOrWhiteSpace(printValue))
            {
                if (Convert.ToUInt16(printValue) == 1)
                {
                    canPrint = true;
                }

                else if (Convert.ToUInt16(printValue) == 2 && Intstrtemparature == 2)
                {
                    // A source of 2 hides row 2 before the Internal_Temprature_Sensor test is
                    // reached, so that test decides only for other source values.
                    canPrint = false;
                }
                else if (Convert.ToUInt16(printValue) == 2 && Intstrtemparature == (int)DataExchange.Internal_Temprature_Sensor)
                {
                    canPrint = true;
                }
                else if (Convert.ToUInt16(printValue) == 3 && Intstrtemparature == (int)DataExchange.PA_Port_153)
                {
                    // Rows 3 to 5 all need the PA_Port_153 source. Row 4 also needs the polling
                    // slot flag false, and row 5 needs it true.
                    canPrint = true;
                }
                else if (Convert.ToUInt16(printValue) == 4 && Intstrtemparature == (int)DataExchange.PA_Port_153 && tempereturepollingslot == false)
                {
                    canPrint = true;
                }
                else if (Convert.ToUInt16(printValue) == 5 && Intstrtemparature == (int)DataExchange.PA_Port_153 && tempereturepollingslot == true)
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
        #endregion
    }
}
