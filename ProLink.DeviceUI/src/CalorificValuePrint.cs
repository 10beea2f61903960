/*
 * Decides which calorific value lines print, from the CalorificValueSource reading and the
 * CalorificValuePollingSlot flag. Source value 3 allows only code 1. For other sources, code 2
 * needs the source to be zero and code 3 needs it non-zero. Codes 4 and 5 also need a non-zero
 * source and split on whether the polling slot flag is zero or non-zero.
 */
using ProLink.Core;
using System;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// This class is to handle the APMPrint_CalorificValue value to be printed.
    /// </summary>
    public class CalorificValuePrint : PrintScreenItemBase
    {
        public override bool DynamicPrint()
        {
            base.GetlistPrintableItem();
            
            // The same tag is read twice: once as a non-zero flag, and once as the raw number so
            // that source 3 can be told apart from other non-zero sources.
            bool calorificvalue_source = Convert.ToBoolean(this.Context.Device.ReadValue<int>(DeviceTags.CalorificValueSource));
            int value = this.Context.Device.ReadValue<int>(DeviceTags.CalorificValueSource);
            ushort print_val = Convert.ToUInt16(printValue);
            bool externalPollingslot = Convert.ToBoolean(this.Context.Device.ReadValue<int>("CalorificValuePollingSlot"));

            if (!string.IsNullOrWhiteSpace(printValue))
            {
                //External HART Source
                if (value == 3)
                {
                    // For source 3 only code 1 sets canPrint; any other code leaves its earlier
                    // value.
                    if (print_val == 1)
                        canPrint = true;
                }
                //External Hart Source/Off or Comm Source/Off
                else if (print_val == 1)
                    canPrint = true;
                else if (print_val == 2 && !calorificvalue_source)
                    canPrint = true;
                else if (print_val == 3 & calorificvalue_source == true)
                    canPrint = true;
                else if (print_val == 4 & calorificvalue_source == true & externalPollingslot == false)
                    canPrint = true;
                else if (print_val == 5 & calorificvalue_source == true & externalPollingslot == true)
                    canPrint = true;
                else
                    canPrint = false;
            }
            return canPrint;

        }
    }
}
