/*
 * Decides whether one of eleven gas density rows, numbered by printValue, is shown. It uses three
 * readings, each true when nonzero: the standard volume calculation enable, the density source and
 * the polling slot. Rows 1 to 6, 9 and 10 need the calculations enabled; rows 7, 8 and 11 do not.
 * The source flag separates row 2 from row 3, and the polling slot separates row 4 from 5 and row
 * 9 from 10.
 */
using ProLink.Core;
using System;

namespace ProLink.DeviceUI
{
    public class StandardGasDensityPrint : PrintScreenItemBase
    {
        #region Methods
        public override bool DynamicPrint()
        {
            base.GetlistPrintableItem();
            bool enablestdgasdensity = Convert.ToBoolean(base.Context.Device.ReadValue<int>("EnableGasStdVolCalcs"));
            bool stdgasdensity = Convert.ToBoolean(base.Context.Device.ReadValue<int>("GasDensitySource"));
            bool stdgasdensitypollingslot = Convert.ToBoolean(base.Context.Device.ReadValue<int>("GasDensityPollingSlot"));

            if (!string.IsNullOrWhiteSpace(printValue))
            {
                // Example: enabled, source true, slot false and printValue "4". The tests for rows
                // 1 to 3 fail, row 4 matches, and the row is shown.
                if (enablestdgasdensity && Convert.ToUInt16(printValue) == 1)
                {
                    canPrint = true;
                }
                else if (enablestdgasdensity && Convert.ToUInt16(printValue) == 2 && stdgasdensity == false)
                {
                    canPrint = true;
                }
                else if (enablestdgasdensity && Convert.ToUInt16(printValue) == 3 && stdgasdensity == true)
                {
                    canPrint = true;
                }
                else if (enablestdgasdensity && Convert.ToUInt16(printValue) == 4 && stdgasdensity == true && stdgasdensitypollingslot == false)
                {
                    canPrint = true;
                }
                else if (enablestdgasdensity && Convert.ToUInt16(printValue) == 5 && stdgasdensity == true && stdgasdensitypollingslot == true)
                {
                    canPrint = true;
                }
                else if (enablestdgasdensity && Convert.ToUInt16(printValue) == 6)
                {
                    canPrint = true;
                }
                else if ((Convert.ToUInt16(printValue) == 7) || (Convert.ToUInt16(printValue) == 11))
                {
                    // Rows 7 and 11 are shown with no reading checked.
                    canPrint = true;
                }
                else if (Convert.ToUInt16(printValue) == 8 && stdgasdensity == true)
                {
                    // Row 8 needs only the source flag, not the enable.
                    canPrint = true;
                }
                else if (enablestdgasdensity && Convert.ToUInt16(printValue) == 9 && stdgasdensity == true && stdgasdensitypollingslot == false)
                {
                    canPrint = true;
                }
                else if (enablestdgasdensity && Convert.ToUInt16(printValue) == 10 && stdgasdensity == true && stdgasdensitypollingslot == true)
                {
                    canPrint = true;
                }
                else
                {
                    // Row 0, numbers above 11 and failed conditions hide the row.
                    canPrint = false;
                }



            }

            return canPrint;

        }
        #endregion
    }
}
