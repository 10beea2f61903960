/*
 * Turns a flow rate and a frequency entered on screen into a pulse scaling factor and writes it to
 * the transmitter as PulseScaling. Execute parses both entries and calls
 * CalculateFlowFrequencyRates to pick a time divisor from the device's volume flow unit. It then
 * computes flow / (frequency × divisor) and, after a successful write, clears the screen-sourced
 * hot items and refreshes the pulse output widget. Intermediate values live in private fields, so
 * CalculateFlowFrequencyRates must run before the division that reads ftemp. A rejected write is
 * shown with the device's messages, and Execute returns false.
 */
using System;
using System.Text;
using System.Windows;

using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DeviceUI;
using ProLink.MessageBox;

namespace Pelvato.Device
{
    /// <summary>
    /// Calculates the pulse scaling factor from the user entered flow rate and frequency values
    ///   and writes it to the transmitter.
    /// </summary>
     class PulseScalingBasedOnFlowRateFinishOperation : OperationBase
    {
         #region Constructor
         public PulseScalingBasedOnFlowRateFinishOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }
        #endregion

        #region Execute
        public override bool Execute()
        {
            DataItem flow = _DeviceWidget.GetItem("SetFlowRatePulse");
            DataItem fre = _DeviceWidget.GetItem("SetFrequencyPulse");
           
            ItemValueCollection itemDataValue = _DeviceWidget.GetHotItems();
            ItemValueCollection screenData = _DeviceWidget.GetHotItemsBySource("Screen");
            // With nothing hot overall and nothing hot from the screen, there is nothing to apply,
            // so the operation succeeds without writing.
            if (itemDataValue.Count == 0 && screenData.Count == 0)
                return true;
            
           
            float tempFreVal;
            bool isOk = float.TryParse(Convert.ToString(fre.Value), out tempFreVal);
            float tempFlow;
            bool isOkFlow = float.TryParse(Convert.ToString(flow.Value), out tempFlow);
            // Both fields change only when both entries parse. Otherwise both keep their earlier
            // values, which are 0 on a new instance and then give a factor of 0.
            if (isOk && isOkFlow)
            {
                FrequencySideValue = tempFreVal;
                FlowSideValue = tempFlow;
            }
          
            CalculateFlowFrequencyRates();
            // A zero frequency sets the factor to 0 instead of dividing by zero. Example: flow
            // 120, frequency 1000 and a divisor of 60 give 120 / 60000 = 0.002.
            if (FrequencySideValue == 0f)
            {
                pulseFactor = 0.0f;
            }
            
            else
            {
                var v = FrequencySideValue * ftemp;
                pulseFactor = FlowSideValue / (v);
            }
            
            // If DeathByStupidity returns false, the operation stops before anything is written.
            if (!DeathByStupidity())
                return false;
            
            code = Device.Write("PulseScaling", pulseFactor);
           
            Device.ReadValue<float>("PulseScaling");

            if (StatusCode.IsGood(code))
            {
            }
            else
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));
                sb.Append("\r\n");
                if (!string.IsNullOrEmpty(code.Message))
                {
                    // The first device message line gets the translated Device prefix, and later
                    // lines get an equal run of spaces so they line up under it. Each line is
                    // itself used as a resource key.
                    string prefix = _DeviceWidget.ResourceProvider.GetString("Device") + ": ";
                    bool firstMessage = true;
                    foreach (string msg in code.Message.Split(new string[] { "\r\n" }, StringSplitOptions.None))
                    {
                        sb.Append(prefix);
                        sb.Append(_DeviceWidget.ResourceProvider.GetString(msg));
                        sb.Append("\r\n");
                        if (firstMessage)
                        {
                            prefix = new string(' ', prefix.Length);
                            firstMessage = false;
                        }
                    }
                }
                
                sb.Append(DateTime.Now.ToString());
                
                ProlinkMessageBox.Show(sb.ToString(), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.Ok, MessageBoxImage.Hand);
                return false;

            }
            // This is reached only after a good status, and the widget refresh is skipped when no
            // PulseOutputWidget is found.
            _DeviceWidget.ClearHotItemsBySource("Screen");
            var widget = Device.Context.GetWidget("PulseOutputWidget");
            
            if (widget != null)
            {
               
                widget.RefreshAsync();
            }
            return true;
        }
        #endregion

        #region CalculateFlowFrequencyRates
        private void CalculateFlowFrequencyRates()
        {
            _volumeFlowUnits = Device.ReadValue<int>("VolumeFlowUnits");
            // The volume flow's special time base, under the item name the widget's mediator reads:
            // the 8600D (type 63) and type 58 below field revision 3 keep it as SpecialTimeUnits.
            if (Device.Identity.DeviceTypeCode == 63 || Device.Identity.DeviceTypeCode == 58 && Device.Identity.FieldDeviceRevision < 3)
                _specialTimeUnits = _DeviceWidget.GetItem("SpecialTimeUnits");
            else
                _specialTimeUnits = _DeviceWidget.GetItem("specialBaseTimeUnits_VF");
            // Maps the unit code to the divisor matching its time base, using the same values the
            // special time unit case gives for per second, minute, hour and day (1, 60, 3600,
            // 86400). Unlisted codes fall back to 1.
            switch (_volumeFlowUnits)
            {
                case 22:
                case 24:
                case 26:
                case 28:
                case 132:
                case 137:
                    ftemp = (1);
                    break;
                case 15:
                case 16:
                case 17:
                case 18:
                case 123:
                case 131:
                case 133:
                case 245:
                    ftemp = (60);
                    break;
                case 19:
                case 30:
                case 121:
                case 130:
                case 134:
                case 136:
                case 138:
                case 242:
                    ftemp = (3600);
                    break;
                case 27:
                case 29:
                case 31:
                case 135:
                case 235:
                case 240:
                case 241:
                case 246:
                    ftemp = (86400);
                    break;
                // Code 253 takes its time base from the special time unit item chosen above,
                // matched against the enumSpecialTimeUnit values. An unmatched value falls back to
                // 1.
                case 253:
                    if (Convert.ToInt16(_specialTimeUnits.Value) == (int)HostCommunication.enumSpecialTimeUnit.PerSecond)
                    {
                        ftemp = (1);
                    }
                    else if (Convert.ToInt16(_specialTimeUnits.Value) == (int)HostCommunication.enumSpecialTimeUnit.PerMinute)
                    {
                        ftemp = (60);
                    }
                    else if (Convert.ToInt16(_specialTimeUnits.Value) == (int)HostCommunication.enumSpecialTimeUnit.PerHour)
                    {
                        ftemp = (3600);
                    }
                    else if (Convert.ToInt16(_specialTimeUnits.Value) == (int)HostCommunication.enumSpecialTimeUnit.PerDay)
                    {
                        ftemp = (86400);
                    }
                    else
                    {
                        ftemp = (1);
                    }
                    break;
                default:
                    ftemp = (1);

                    break;
            }
        }
        #endregion

        #region  Private Variable
        /// <summary>
        /// Divisor set by CalculateFlowFrequencyRates and read by Execute. It is 1 for a per-second
        /// base.
        /// </summary>
        private float ftemp;
        private int _volumeFlowUnits;
        private DataItem _specialTimeUnits;
        private float pulseFactor;
        private float FrequencySideValue;
        private float FlowSideValue;
        /// <summary>
        /// Status of the last PulseScaling write, held as a field rather than a local.
        /// </summary>
        private StatusCode code;
        #endregion
    }
}
