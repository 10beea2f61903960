/*
 * Decides which water cut polling lines print from a source tag and an external polling slot tag,
 * both read as non-zero flags. NGCDevelopment devices use WaterCutSource and
 * ExternalWaterCutPollingSlot, and other devices use the NOCSource and WaterCutPollingSlot tags.
 * Code 1 always prints, codes 2 and 6 need the source off, and code 3 needs it on. Codes 4 and 5
 * need the source on, with the slot off or on respectively.
 */
using System;
using ProLink.Core;
using DeviceTypeCode = ProLink.Controls.DeviceTypeCode;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// This class is to handle the APMPrint_WaterCutPollingPrint value to be printed.
    /// </summary>
    public class WaterCutPollingPrint : PrintScreenItemBase
    {
        public override bool DynamicPrint()
        {
            base.GetlistPrintableItem();

            string WaterCutPolling_source = string.Empty;
            string GasVolFractionPolling_externalslot = string.Empty;

            // The device type only chooses tag names; the print rules below are the same for both.
            if (this.Context.Device.Identity.DeviceTypeCode == (int)DeviceTypeCode.NGCDevelopment)
            {
                WaterCutPolling_source = "WaterCutSource";
                GasVolFractionPolling_externalslot = DeviceTags.ExternalWaterCutPollingSlot;
            }
            else
            {
                WaterCutPolling_source = DeviceTags.NOCSource;
                GasVolFractionPolling_externalslot = DeviceTags.WaterCutPollingSlot;
            }

            bool waterCutPolling_source = Convert.ToBoolean(this.Context.Device.ReadValue<int>(WaterCutPolling_source));
            bool externalpollingslot = Convert.ToBoolean(this.Context.Device.ReadValue<int>(GasVolFractionPolling_externalslot));

            // A blank printValue skips every rule and returns canPrint unchanged.
            if (!string.IsNullOrWhiteSpace(printValue))
            {
                // A printValue that is not a number from 0 to 65535 makes Convert.ToUInt16 throw
                // here.
                if (Convert.ToUInt16(printValue) == 1)
                    canPrint = true;
                else if (Convert.ToUInt16(printValue) == 2 && !waterCutPolling_source)
                    canPrint = true;
                else if (Convert.ToUInt16(printValue) == 3 & waterCutPolling_source == true)
                    canPrint = true;
                else if (Convert.ToUInt16(printValue) == 4 & waterCutPolling_source == true & externalpollingslot == false)
                    canPrint = true;
                else if (Convert.ToUInt16(printValue) == 5 & waterCutPolling_source == true & externalpollingslot == true)
                    canPrint = true;
                else if (Convert.ToUInt16(printValue) == 6 && !waterCutPolling_source)
                    canPrint = true;
                else
                    canPrint = false;
            }
            return canPrint;

        }
    }
}
