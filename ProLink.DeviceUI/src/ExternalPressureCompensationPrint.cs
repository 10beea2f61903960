/*
 * Decides whether one of ten pressure compensation rows, numbered by printValue, is shown. It uses
 * four readings: the Coriolis pressure compensation enable, PressureSource, the pressure polling
 * slot flag and CEQNumber. Rows 1 to 5 need compensation enabled and, on Enhanced_Orion devices, a
 * CEQNumber of 41075. Rows 6 to 10 repeat the same source and slot rules with no enable check. In
 * each group, the second row needs source 0, the third needs source 1, and the last two also split
 * on the polling slot flag.
 */
using ProLink.Core;
using System;

namespace ProLink.DeviceUI
{
    public class ExternalPressureCompensationPrint : PrintScreenItemBase
    {
     
        public override bool DynamicPrint()
        {
            base.GetlistPrintableItem();
            // Convert.ToBoolean counts any nonzero reading as true, here and for the polling slot.
            bool EnableCoriolisPressureComp = Convert.ToBoolean(base.Context.Device.ReadValue<int>("EnableCoriolisPressureComp"));
            int PressureSource = base.Context.Device.ReadValue<int>("PressureSource");
            bool pressurepollingslot = Convert.ToBoolean(base.Context.Device.ReadValue<int>("PressurePollingSlot"));
            // CEQNumber matters only on Enhanced_Orion devices, where it must be 41075 to open
            // rows 1 to 5.
            int ICP = base.Context.Device.ReadValue<int>("CEQNumber");

            WidgetDefinition wRefPG = base.Context.Device.DeviceConfiguration.GetWidgetDefinition("ExternalInputPropertyGridWidget");
            if (wRefPG != null)
            {
               
                // On Sierra devices that define this widget, compensation counts as enabled
                // whatever the device reports.
                if (string.Equals(wRefPG.Name, "ExternalInputPropertyGridWidget") && ((Device)base.Context.Device).Identity.DeviceTypeCode == (int)DeviceType.Sierra)
                {
                    EnableCoriolisPressureComp = true;
                }

            }


            // An empty printValue leaves canPrint as set before.
            if (!string.IsNullOrWhiteSpace(printValue))
            {
                // Example: enabled, a non-Orion device, printValue "3" and PressureSource 1. The
                // row 1 and row 2 tests fail, the row 3 test matches, and the row is shown.
                if (EnableCoriolisPressureComp && (((Device)base.Context.Device).Identity.DeviceTypeCode != (int)DeviceType.Enhanced_Orion || ICP == 41075) && Convert.ToUInt16(printValue) == 1)
                {
                    canPrint = true;
                }
                else if (EnableCoriolisPressureComp && (((Device)base.Context.Device).Identity.DeviceTypeCode != (int)DeviceType.Enhanced_Orion || ICP == 41075) && Convert.ToUInt16(printValue) == 2 && (PressureSource == 0))
                {
                    canPrint = true;
                }
                else if (EnableCoriolisPressureComp && (((Device)base.Context.Device).Identity.DeviceTypeCode != (int)DeviceType.Enhanced_Orion || ICP == 41075) && Convert.ToUInt16(printValue) == 3 && (PressureSource == 1))
                {
                    canPrint = true;
                }
                else if (EnableCoriolisPressureComp && (((Device)base.Context.Device).Identity.DeviceTypeCode != (int)DeviceType.Enhanced_Orion || ICP == 41075) && Convert.ToUInt16(printValue) == 4 && PressureSource == 1 && pressurepollingslot == false)
                {
                    canPrint = true;
                }
                else if (EnableCoriolisPressureComp && (((Device)base.Context.Device).Identity.DeviceTypeCode != (int)DeviceType.Enhanced_Orion || ICP == 41075) && Convert.ToUInt16(printValue) == 5 && PressureSource == 1 && pressurepollingslot == true)
                {
                    canPrint = true;
                }
                else if (Convert.ToUInt16(printValue) == 6)
                {
                    canPrint = true;
                }
                else if (Convert.ToUInt16(printValue) == 7 && (PressureSource == 0))
                {
                    canPrint = true;
                }
                else if (Convert.ToUInt16(printValue) == 8 && PressureSource == 1)
                {
                    canPrint = true;
                }
                else if (Convert.ToUInt16(printValue) == 9 && PressureSource == 1 && pressurepollingslot == false)
                {
                    canPrint = true;
                }
                else if (Convert.ToUInt16(printValue) == 10 && PressureSource == 1 && pressurepollingslot == true)
                {
                    canPrint = true;
                }
                else
                {
                    // Any other combination, including a row number above 10, hides the row.
                    canPrint = false;
                }
            }

            return canPrint;

        }
    }
}
