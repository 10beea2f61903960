/*
 * Computes the pulse frequency that corresponds to a flow rate for the scaled volumetric pulse
 * output wizard and shows both values in a label. The calculation reads the volume flow unit,
 * pulse scaling and special time unit from the device, chooses a time divisor from the unit code,
 * and divides the flow rate by that divisor times the pulse scaling. On subscription the flow rate
 * is set to 1 and the result is written into the frequency item. Each read recalculates the result
 * and refreshes the label, while user edits refresh the label only.
 */
using System;
using System.Text;
using ProLink.Core.Client;
using ProLink.Core;
using ProLink.DeviceUI;
using ProLink.Controls;
using ProLink.Core.UI;


namespace Pelvato.Device
{
    class PulseScalingBasedOnFlowRateMediator_8600D : ProLink.DeviceUI.WidgetMediatorBase
    {
        /// <summary>
        /// SetLabel reads these fields, so it depends on CalculateFlowFrequencyRates having set
        /// _units at least once.
        /// </summary>
        DataItem flow_side;
        DataItem Freq_side;
        float ftemp;
        float _pulseScaling;
        int _volumeFlowUnits;
        int _specialTimeUnits;
        DataItem _units;
        float Freq_side_value;
        public PulseScalingBasedOnFlowRateMediator_8600D(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            flow_side = this._DeviceWidget.GetItem("SetFlowRatePulse");
            Freq_side = this._DeviceWidget.GetItem("SetFrequencyPulse");
            // The flow rate has to be set before the calculation, which parses it. This line
            // throws if the widget has no SetFlowRatePulse item.
            flow_side.Value = 1;
            CalculateFlowFrequencyRates();
            // This is the only place the frequency item receives the computed value. After a read
            // the result stays in Freq_side_value, and SetLabel shows the item's value.
            Freq_side.Value = Freq_side_value;
            SetButtonState();
        }
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
              SetButtonState();
                   CalculateFlowFrequencyRates();
                   SetLabel();
        }

        private void CalculateFlowFrequencyRates()
        {
            _units = this._DeviceWidget.GetItem("VolumeFlowUnits");
            _volumeFlowUnits = Device.ReadValue<int>("VolumeFlowUnits");
            _pulseScaling = Device.ReadValue<float>("PulseScaling");
                // The special time unit is always read under SpecialTimeUnits, whatever the device
                // type or revision, and it matters only when the flow unit code is 253.
                _specialTimeUnits = Device.ReadValue<int>("SpecialTimeUnits");


            // Each code maps to a divisor of 1, 60, 3600 or 86400, matching the per-second,
            // per-minute, per-hour and per-day special time units. Unknown codes fall back to 1.
            switch (_volumeFlowUnits)
            {
                case 22:
                case 24:
                case 26:
                case 28:
                case 132:
                case 137:
                    ftemp = 1;
                    break;
                case 15:
                case 16:
                case 17:
                case 18:
                case 123:
                case 131:
                case 133:
                case 245:
                    ftemp = 60;
                    break;
                case 19:
                case 30:
                case 121:
                case 130:
                case 134:
                case 136:
                case 138:
                case 242:
                    ftemp = 3600;
                    break;
                case 27:
                case 29:
                case 31:
                case 135:
                case 235:
                case 240:
                case 241:
                case 246:
                    ftemp = 86400;
                    break;
                case 253://special
                    // Code 253 takes its divisor from the special time unit; a value that matches
                    // none of the four falls back to 1.
                    if (_specialTimeUnits == (int)HostCommunication.enumSpecialTimeUnit.PerSecond)
                    {
                        ftemp = 1;
                    }
                    else if (_specialTimeUnits == (int)HostCommunication.enumSpecialTimeUnit.PerMinute)
                    {
                        ftemp = 60;
                    }
                    else if (_specialTimeUnits == (int)HostCommunication.enumSpecialTimeUnit.PerHour)
                    {
                        ftemp = 3600;
                    }
                    else if (_specialTimeUnits == (int)HostCommunication.enumSpecialTimeUnit.PerDay)
                    {
                        ftemp = 86400;
                    }
                    else
                    {
                        ftemp = 1;
                    }
                    break;
                default:
                    ftemp = 1;
                    break;
            }

            // A pulse scaling of 0 gives a frequency of 0 instead of dividing by zero.
            if (_pulseScaling == 0)
            {
                Freq_side_value = 0;
            }
            else
            {
                float vol;
                // If the flow value does not parse, vol stays 0 and so does the frequency. For
                // example, flow 1, ftemp 3600 and pulse scaling 0.25 give 1 / 900 ≈ 0.00111.
                float.TryParse(Convert.ToString(flow_side.Value), out vol);
                float answer = vol / (ftemp * _pulseScaling);

                Freq_side_value = answer;
  
            }
        }

        private void SetLabel()
        {
            // The label is updated only when the control is a ProLinkStaticTextBlock and _units
            // has been set. The resource format is filled with the flow rate, the unit text and
            // the frequency, in that order.
            IProLinkControl lbl = this._DeviceWidget.GetControl("PulseScalingBasedOnFlowRatemessage");

            if (lbl != null)
            {
                var label = (lbl as ProLinkStaticTextBlock);
               

                if (label != null && _units !=null)
                {
                    string msg = string.Format(Convert.ToString(Device.ResourceProvider.GetString("PulseScalingBasedOnFlowRatemessage")), flow_side.Value, _units.Text, Freq_side.Value);
                    label.SetLabelText(msg);   
                }
            }
           
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            // A user edit only re-formats the label from the current item values; no recalculation
            // runs here.
            SetLabel();
   

        }


        //Enable PulseOutputModeScaledVolumetric wizard switch button and disable start wrizard button/
        public void SetButtonState()
        {
            // The wizard is looked up by name on each call, and nothing happens if it is missing
            // or is not a WizardWidget.
            IDeviceWidget pulseOutputModeScaledVolumetric_deviceWidget = this.Device.Context.GetWidget("PulseOutputModeScaledVolumetricWizard");

            if (pulseOutputModeScaledVolumetric_deviceWidget != null)
            {
                var wizardWidget = pulseOutputModeScaledVolumetric_deviceWidget.Widget as WizardWidget;
                if (wizardWidget != null)
                {

                    wizardWidget.SetButtonState(BackButtonState: true, NextButtonState: false, FinishButtonState: true);

                    
                 
 
                }
            }
        }
    }
}
