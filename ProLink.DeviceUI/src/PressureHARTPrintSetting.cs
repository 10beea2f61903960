/*
 * Filters pressure lines by PressureMode and PressureMeasurementType. Mode 1 prints only codes "2"
 * and "3". Mode 2 prints every other code, and with measurement type 0 it also drops "10". Any
 * other mode or type hides every line, and a blank printValue keeps canPrint unchanged.
 */
using ProLink.Core;

namespace ProLink.DeviceUI
{
    public class PressureHARTPrintSetting : PrintScreenItemBase
    {
        public override bool DynamicPrint()
        {
            base.GetlistPrintableItem();

            int pmode = this.Context.Device.ReadValue<int>("PressureMode");
            int pmtype = this.Context.Device.ReadValue<int>("PressureMeasurementType");

            if (!string.IsNullOrWhiteSpace(printValue))
            {
                if ((pmode == 1) && ((printValue == "2") || (printValue == "3")))
                    canPrint = true;               
                else if (((pmode == 2) && (pmtype == 1)) && (printValue != "2") && (printValue != "3"))
                    canPrint = true;
                else if (((pmode == 2) && (pmtype == 0)) && (printValue != "2") && (printValue != "3") && (printValue != "10"))
                    canPrint = true;              
                else
                    canPrint = false;
            }         
            return canPrint;
        }
    }
}
