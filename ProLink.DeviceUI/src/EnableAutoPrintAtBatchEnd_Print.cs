/*
 * Decides whether the auto-print-at-batch-end setting is printed: it first calls
 * GetlistPrintableItem, then combines printValue with the device's PrinterTypeCode.
 */
using ProLink.Core;
using ProLink.Core.Configuration;

namespace ProLink.DeviceUI
{
    public class EnableAutoPrintAtBatchEnd_Print : PrintScreenItemBase
    {
        public override bool DynamicPrint()
        {
            base.GetlistPrintableItem();

            int printertype = this.Context.Device.ReadValue<int>("PrinterTypeCode");

            // When printValue is null or empty, canPrint keeps whatever value it already held.
            if (!string.IsNullOrEmpty(printValue))
            {
                // The item is hidden for printer type 6. Only variant "1" is ever shown.
                if (printertype != 6 && printValue == "1")
                    canPrint = true;
                else
                    canPrint = false;
            }
            return canPrint;
        }
    }
}
