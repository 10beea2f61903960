/*
 * Picks HART communication lines by the HartUniversalMode reading: code 1 prints in mode 5, codes
 * 2 to 4 print in mode 7, and everything else is hidden.
 */
using ProLink.Core;
using NLog;
using System;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Dynamic Print, done according to the Menu Structure, Please refer the Menu, while adding new item
    /// </summary>
    public class CommunicationHARTPrintSetting : PrintScreenItemBase
    {
        public override bool DynamicPrint()
        {
            base.GetlistPrintableItem();
            int mode = this.Context.Device.ReadValue<int>("HartUniversalMode");
            ushort printVal = 0;
            // A blank printValue skips parsing and returns canPrint unchanged.
            if (!string.IsNullOrWhiteSpace(printValue))
            {
                // A printValue that is not a number from 0 to 65535 is logged and returns false at
                // once, without touching canPrint.
                if (!UInt16.TryParse(printValue,out printVal))
                {
                    log.Error("CommunicationHARTPrintSetting :: DynamicPrint() : Failed to TryParse the Print Value");
                    return false;
                }

                if ((mode == 5) && (printVal == 1))
                    canPrint = true;
                else if ((mode == 7) && ((printVal == 2) || (printVal == 3) || (printVal == 4)))
                    canPrint = true;
                else
                    canPrint = false;
            }
            return canPrint;

        }
    }
}
