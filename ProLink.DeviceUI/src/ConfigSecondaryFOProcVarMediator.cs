/*
 * Controls the second frequency output configuration screen after each read. FrequencyOutputMode
 * decides the path: at 0 the scaling method picks which of four factor items are editable, and at
 * any other value seven controls are disabled and a note is shown. Then the base read handling
 * runs and two text controls get a fixed unit margin. For some device type codes on the FO2 grid
 * widget, with none of the listed channel features matching, the I/O wizard gets new button states
 * and a status operation runs. Hot items from the screen are cleared last.
 */
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.Controls;

namespace ProLink.DeviceUI
{
    public class ConfigSecondaryFOProcVarMediator : WidgetMediatorBase
    {
        /// <summary>
        /// The item names are held as fields so the mode read and the scaling branches share one
        /// spelling each.
        /// </summary>
        private readonly string FREQOPMODE = "FrequencyOutputMode";
        private readonly string FREQOPSCALING = "FrequencyOutputScalingMethod";
        private readonly string PULSEUNIT = "FO2PulsesPerUnit";
        private readonly string UNITPULSE = "FO2UnitsPerPulse";
        private readonly string FREQIPFREQ = "FO2FrequencyFactor";
        private readonly string FOFLOWRATE = "FO2FlowRateFactor";
        private readonly string FREQFAULTLEVEL = "FO2FaultSetting";
        private readonly string FREQFAULTCODE = "FO2FaultIndication";
        public ConfigSecondaryFOProcVarMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            // This runs before base.AfterReadItems, so the enable state is set before the base
            // class processes the read.
            if (Device.ReadValue<ushort>(FREQOPMODE) != 0)
            {
                this.EnableDisableFOparams(false);
            }
            else
            {
                this.EnableDisableFOparams(true);
            }
            base.AfterReadItems(source, eventArgs);
            this.SetMarginforUnit("FO2FlowRateFactor");
            this.SetMarginforUnit("FO2FrequencyFactor");

            // All parts must hold: a type code of 70, 71, 76 or 78, the widget named for FO2, and
            // none of the ten feature sets matching. A single match, for example
            // IsChannelBDiscreteOutput, skips the wizard update.
            if ((Device.Identity.DeviceTypeCode == 70  || Device.Identity.DeviceTypeCode == 71 || Device.Identity.DeviceTypeCode == 78
                || Device.Identity.DeviceTypeCode == 76)
               && _DeviceWidget.Name == "ConfigIOFO2ConfigurationPropertyGridWidget"
                && !(Device.IsFeatureSetMatch("IsFrequencyOutputsAssigned"))
                && !(Device.IsFeatureSetMatch("IsChannelBDiscreteOutput"))
                && !(Device.IsFeatureSetMatch("IsChannelCSecondaryDiscreteOutput"))
                && !(Device.IsFeatureSetMatch("IsChannelDTertiaryDiscreteOutput"))
                && !(Device.IsFeatureSetMatch("IsChannelDPrimaryInput"))
                && !(Device.IsFeatureSetMatch("IsChannelDFrequencyInput"))
                && !(Device.IsFeatureSetMatch("IsChannelCDiscreteInput"))
                && !(Device.IsFeatureSetMatch("IsChannelDSecondaryDiscreteInput"))
                && !(Device.IsFeatureSetMatch("IsChannelASecondaryDiscreteOutput"))
                && !(Device.IsFeatureSetMatch("IsChannelBDiscreteIntput")))
            {
                this.ApplyWizardButtonState();
            }
           
            _DeviceWidget.ClearHotItemsBySource("Screen");

        }

        /// <summary>
        /// All seven controls are fetched up front, but only the disable branch uses them; the
        /// enable branch works through item names instead.
        /// </summary>
        private void EnableDisableFOparams(bool value)
        {
            var __ipFrequency = _DeviceWidget.GetControl("UnitPulses") as ProLinkControl;
            var __sv_er_label = _DeviceWidget.GetControl("PulseUnit") as ProLinkControl;
            var __freq_flow = _DeviceWidget.GetControl("FreqFlow") as ProLinkControl;
            var __FO2FLM1 = _DeviceWidget.GetControl("FO2UnitsPerPulse") as ProLinkControl;
            var __FO2FLM2 = _DeviceWidget.GetControl("FO2PulsesPerUnit") as ProLinkControl;
            var __FO2FLM3 = _DeviceWidget.GetControl("FO2FlowRateFactor") as ProLinkControl;
            var __FO2FLM4 = _DeviceWidget.GetControl("FO2FrequencyFactor") as ProLinkControl;

       

            _DeviceWidget.GetControl("NoteMessageForFO1andFO2").Visible = !value;
            
            if (value == true)
            {
                // The scaling method is compared as text. For 0 the frequency and flow rate
                // factors are enabled and both pulse items are disabled; for 1 only pulses per
                // unit is enabled; for 2 only units per pulse is enabled. A null value or any
                // other code leaves all four items as they were.
                object __freqopscalingvalue = _DeviceWidget.GetValue(this.FREQOPSCALING);
                if (__freqopscalingvalue != null)
                {
                    if (__freqopscalingvalue.ToString() == "0")
                    {
                        _DeviceWidget.DisableItems(new string[] { PULSEUNIT, UNITPULSE });
                        _DeviceWidget.EnableItems(new string[] { FREQIPFREQ, FOFLOWRATE });
                    }
                    else if (__freqopscalingvalue.ToString() == "1")
                    {
                        _DeviceWidget.DisableItems(new string[] { FREQIPFREQ, UNITPULSE, FOFLOWRATE });
                        _DeviceWidget.EnableItems(new string[] { PULSEUNIT });
                    }
                    else if (__freqopscalingvalue.ToString() == "2")
                    {
                        _DeviceWidget.DisableItems(new string[] { FREQIPFREQ, FOFLOWRATE,PULSEUNIT  });
                        _DeviceWidget.EnableItems(new string[] { UNITPULSE });
                    }
                }
            }
            else
            {
                // With a nonzero mode, for example 1, all four factor controls and the other three
                // controls are disabled, whatever the scaling method.
                _DeviceWidget.DisableControl(__FO2FLM4);
                _DeviceWidget.DisableControl(__FO2FLM1);
                _DeviceWidget.DisableControl(__FO2FLM2);
                _DeviceWidget.DisableControl(__FO2FLM3);
                _DeviceWidget.DisableControl(__ipFrequency);
                _DeviceWidget.DisableControl(__sv_er_label);
                _DeviceWidget.DisableControl(__freq_flow);
               
            }

         
        }

        private void SetMarginforUnit(string name)
        {
            TextControl __textcontrol = _DeviceWidget.GetControl(name) as TextControl;
            if (__textcontrol != null)
            {
                __textcontrol.SetunitMargin("4,5,0,0");
            }
        }

        /// <summary>
        /// Passes true, false, true to the wizard's SetButtonState when the wizard widget exists.
        /// The status operation runs on this widget even when the wizard is not found.
        /// </summary>
        public void ApplyWizardButtonState()
        {
            IDeviceWidget __wizardwidget = Device.Context.GetWidget("Task2ConfigureIOWizard");
            if (__wizardwidget != null)
            {
                var __wizardwidgetcontrol = __wizardwidget.Widget as WizardWidget;
                if (__wizardwidgetcontrol != null)
                {
                    __wizardwidgetcontrol.SetButtonState(true, false, true);
                }
            }

            _DeviceWidget.ExecuteOperation("Task2StatusOperation");

        }
    }
}
