/*
 * After each read, enables the secondary frequency output source and three flow unit items only
 * when FrequencyOutputMode reads 0. It shows the FO1/FO2 note control only when the mode is not 0.
 * EnableDisableFOparams applies one flag to all of them.
 */
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.Controls;

namespace ProLink.DeviceUI
{
    public class ConfigSecondaryFO2ProcVarMediator : WidgetMediatorBase
    {
        private readonly string FREQOPMODE = "FrequencyOutputMode";
        public ConfigSecondaryFO2ProcVarMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
 

            // Any nonzero mode, for example 2, passes false, which disables the items and makes
            // the note visible.
            if (Device.ReadValue<ushort>(FREQOPMODE) != 0)
            {
                this.EnableDisableFOparams(false);
                return;
            }
            else
            {
                this.EnableDisableFOparams(true);
                return;
            }

        }

        private void EnableDisableFOparams(bool value)
        {
           _DeviceWidget.GetItem("SecondaryfrequencyOutputSource").Enabled = value;
           // The three unit items may be absent from the widget and are skipped when they are.
           DataItem __massFlowUnit = _DeviceWidget.GetItem("StdOrSpclMassFlowRateUnitCode");
           if (__massFlowUnit != null)
           {
               __massFlowUnit.Enabled = value;
           }
           DataItem __energyFlowUnit = _DeviceWidget.GetItem("DEN_EnergyFlowUnits");
           if (__energyFlowUnit != null)
           {
               __energyFlowUnit.Enabled = value;
           }
           DataItem __volumeFlowUnit = _DeviceWidget.GetItem("StdOrSpclVolumeFlowRateUnitCode");
           if (__volumeFlowUnit != null)
           {
               __volumeFlowUnit.Enabled = value;
           }
           // The note's visibility is always the inverse of the enable flag.
           _DeviceWidget.GetControl("NoteMessageForFO1andFO2").Visible = !value;
       }
    }
}
