/*
 * Fills a pulse-scaling wizard page that relates a corrected volume flow rate to a pulse
 * frequency. InitializeSubscription sets the flow-side item to 1, computes the matching frequency
 * and writes it into the frequency-side item. After each read the frequency is recomputed into a
 * field and a message label is rebuilt from the flow value, the unit item's text and the frequency
 * item's value. CalculateVelocityFlowFrequencyRates fills the shared fields, including _units, so
 * it must run before SetLabel can show anything. Every read and the initialization also reset the
 * wizard's button states.
 */
using System;
using System.Text;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Controls;
using ProLink.DeviceUI;

namespace Pelvato.Device
{
    class PulseScalingBasedOnCorrectedScaledFlowRateMediator : WidgetMediatorBase,IWidgetMediator
    {
        private float _pulseScaling;
        /// <summary>
        /// Flow unit code read from the device; it is only used to pick the time-base divisor.
        /// </summary>
        private int _velocityFlowUnits;
        private DataItem flow_side;
        private DataItem Freq_side;
        /// <summary>
        /// Last computed frequency; only InitializeSubscription copies it into the frequency-side
        /// item.
        /// </summary>
        private Single Freq_side_value;
        private int _specialTimeUnits;
        /// <summary>
        /// Time-base divisor picked from the unit code: 1, 60, 3600 or 86400.
        /// </summary>
        private float ftemp;
        /// <summary>
        /// Unit item whose Text goes into the label; it stays null until the first calculation,
        /// which makes SetLabel skip.
        /// </summary>
        private DataItem _units;

        public PulseScalingBasedOnCorrectedScaledFlowRateMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            // Both items are fetched before the calculation, because the calculation reads
            // flow_side.Value.
            flow_side = _DeviceWidget.GetItem("SetCorrectedVolFlowRatePulse");
            Freq_side = _DeviceWidget.GetItem("SetCorrectedVolFrequencyPulse");
            // With the flow side fixed at 1, the computed frequency is the frequency for one flow
            // unit.
            flow_side.Value = 1;
            CalculateVelocityFlowFrequencyRates();
            Freq_side.Value = Freq_side_value;
            SetButtonState();
        }
        
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            SetButtonState();
            CalculateVelocityFlowFrequencyRates();
            SetLabel();
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {

            base.UserValueChanged(sender, eventArgs);
            SetLabel();
        }
        public void SetButtonState()
        {
               // Sets fixed button states on PulseOutputModeCorrectedScaledVolWizard if that
               // widget exists and is a WizardWidget.
               var wizardScreen =Device.Context.GetWidget("PulseOutputModeCorrectedScaledVolWizard");
            if (wizardScreen != null)
            {
                var widget = wizardScreen.Widget  as WizardWidget;
                if (widget != null)
                {
                    widget.SetButtonState(true, false, true);
                }
            }
        }

        /// <summary>
        /// Reads the pulse scaling, unit code and special time-base code from the device, picks a
        /// divisor and sets Freq_side_value = flow / (divisor × scaling).
        /// </summary>
        private void CalculateVelocityFlowFrequencyRates()
        {
            _pulseScaling = Device.ReadValue<float>("PulseScaling");
            _velocityFlowUnits = Device.ReadValue<int>("correctedVolumeFlowUnits");
            _units = _DeviceWidget.GetItem("correctedVolumeFlowUnits");
            _specialTimeUnits=Device.ReadValue<int>("specialBaseTimeUnits_CVF");
            // Each listed code maps to one of four divisors; any code not listed falls through to
            // 1.
            switch (_velocityFlowUnits)
            {
                case 22:
                case 24:
                case 26:
                case 28:
                case 132:
                case 137:
                    ftemp = 1f;
                    break;

                case 16:
                case 17:
                case 18:
                case 123:
                case 131:
                case 133:
                case 245:
                    ftemp = 60f;
                    break;

                case 19:
                case 30:
                case 121:
                case 134:
                case 136:
                case 138:
                case 242:
                    ftemp = 3600f;
                    break;

                case 27:
                case 29:
                case 31:
                case 135:
                case 235:
                case 240:
                case 246:
                    ftemp = 86400f;
                    break;

                // Code 253 takes its divisor from the separate special time-base code, matching
                // the four enum members and falling back to 1 for anything else.
                case 253:
                    if (_specialTimeUnits == Convert.ToInt32(HostCommunication.enumSpecialTimeUnit.PerSecond))
                    {
                        ftemp = 1f;
                    }
                    else if (_specialTimeUnits == Convert.ToInt32(HostCommunication.enumSpecialTimeUnit.PerMinute))
                    {
                        ftemp = 60f;
                    }
                    else if (_specialTimeUnits == Convert.ToInt32(HostCommunication.enumSpecialTimeUnit.PerHour))
                    {
                        ftemp = 3600f;
                    }
                    else if (_specialTimeUnits == Convert.ToInt32(HostCommunication.enumSpecialTimeUnit.PerDay))
                    {
                        ftemp = 86400f;
                    }
                    else
                    {
                        ftemp = 1f;
                    }
                    break;

                default:
                    ftemp = 1f;
                    break;
            }
            // A zero scaling gives a frequency of 0 instead of dividing by zero.
            if (_pulseScaling == 0f)
            {
                Freq_side_value = (float)0;
                    return;
            }
            float parsedFlow;
            // The TryParse result is ignored: a flow value that won't parse leaves parsedFlow at
            // 0, so the frequency becomes 0.
            float.TryParse(Convert.ToString(flow_side.Value), out parsedFlow);
            // Example: flow 1, divisor 60 and scaling 0.5 give 1 / (60 × 0.5) ≈ 0.0333.
            Freq_side_value = parsedFlow/(ftemp*_pulseScaling);
        }

        /// <summary>
        /// Formats the resource message with the flow value, the unit text and the frequency item's
        /// value; it skips if the control is not a static text block or the unit item is not loaded
        /// yet.
        /// </summary>
        private void SetLabel()
        {
            var control = _DeviceWidget.GetControl("PulseScalingBasedOnCorScVelFlowRatemessage");
            if (control != null)
            {
                var staticLabel = control as ProLinkStaticTextBlock;
                if ((staticLabel != null) && (_units != null))
                {
                    var temp = string.Format(
                        Device.ResourceProvider.GetString(
                            "PulseScalingBasedOnFlowRatemessage"), flow_side.Value, _units.Text,
                        Freq_side.Value);
                    staticLabel.SetLabelText(temp);
                }
            }
        }
    }
}
