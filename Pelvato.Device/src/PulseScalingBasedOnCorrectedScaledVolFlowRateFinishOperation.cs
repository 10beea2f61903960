/*
 * Computes a pulse scaling factor from a corrected volume flow rate and a matching pulse frequency
 * entered on screen, then writes it to the device. Execute parses both screen items and has
 * CalculateVelocityFlowFrequencyRates set ftemp from the device's corrected volume flow unit. It
 * then divides the flow by the frequency times ftemp. A rejected write is shown in an error box
 * built from resource strings, while a successful one clears the screen hot items and refreshes
 * the pulse output widget. The parsed values and ftemp are fields, so they carry over between
 * calls on the same instance.
 */
using ProLink.Core.Client;
using ProLink.DeviceUI;
using ProLink.Core;
using System;
using ProLink.MessageBox;
using System.Text;

namespace Pelvato.Device
{
    internal class PulseScalingBasedOnCorrectedScaledVolFlowRateFinishOperation : OperationBase
    {
        /// <summary>
        /// Time-base factor set by CalculateVelocityFlowFrequencyRates: 1, 60, 3600 or 86400.
        /// </summary>
        float ftemp;
        private DataItem _specialTimeUnits;
        private DataItem _units;
        float pulseFactor;
        /// <summary>
        /// These keep their previous values when either screen value fails to parse.
        /// </summary>
        float FrequencySideValue;
        float FlowSideValue;
        int _velocityFlowUnits;

        public PulseScalingBasedOnCorrectedScaledVolFlowRateFinishOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        { }
        /// <summary>
        /// Returns false when an item is missing, the gate check fails or the device rejects the
        /// write. Returns true with no write when nothing is pending.
        /// </summary>
        public override bool Execute()
        {
            ItemValueCollection screenValues;
            ItemValueCollection hotItems;

            DataItem FlowSide = _DeviceWidget.GetItem("SetCorrectedVolFlowRatePulse");
            DataItem FrequnecySide = _DeviceWidget.GetItem("SetCorrectedVolFrequencyPulse");

            if (FlowSide == null || FrequnecySide == null)
            {
                return false;
            }
            hotItems = _DeviceWidget.GetHotItems();
            screenValues = _DeviceWidget.GetHotItemsBySource("Screen");
            // With no pending changes from any source, there is nothing to write.
            if (hotItems.Count == 0 && screenValues.Count == 0)
            {
                return true;
            }

            float FrequnecySideparseValue;
            bool IsFrequenySide = float.TryParse(Convert.ToString(FrequnecySide.Value), out FrequnecySideparseValue);
            float FlowSideparseValue;
            bool IsFlowSide = float.TryParse(Convert.ToString(FlowSide.Value), out FlowSideparseValue);
            // Both values are taken only if both parse. Otherwise the earlier field values are
            // used, which are 0 on a new instance.
            if (IsFrequenySide && IsFlowSide)
            {
                FrequencySideValue = FrequnecySideparseValue;
                FlowSideValue = FlowSideparseValue;
            }

            CalculateVelocityFlowFrequencyRates();
            // A zero frequency gives a factor of 0 instead of dividing by zero.
            if (FrequencySideValue == 0)
            {
                pulseFactor = 0;
            }
            else
            {
                float FrequencyFactor = FrequencySideValue * ftemp;
                // For example, flow 100, frequency 50 and ftemp 60 give 100 / (50 * 60), about
                // 0.0333.
                pulseFactor = FlowSideValue / FrequencyFactor;
            }

            // DeathByStupidity must return true before the factor is written.
            if (!DeathByStupidity())
            {
                return false;
            }

            var error = Device.Write("PulseScaling", pulseFactor);
            if (!StatusCode.IsGood(error))
            {
                /* The error message was composed so that each item will be on a seperate line. */
                StringBuilder errorMessageBuilder = new StringBuilder();
                errorMessageBuilder.Append(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));
                errorMessageBuilder.Append("\r\n");

                if (!string.IsNullOrEmpty(error.Message))
                {
                    string prefix = _DeviceWidget.ResourceProvider.GetString("Device") + ": ";
                    bool first = true;

                    // The first message line gets the "Device: " prefix, and later lines are
                    // indented by the same length so they line up under it.
                    foreach (string errorMessage in error.Message.Split(new string[] { "\r\n" }, StringSplitOptions.None))
                    {
                        errorMessageBuilder.Append(prefix);
                        errorMessageBuilder.Append(_DeviceWidget.ResourceProvider.GetString(errorMessage));
                        errorMessageBuilder.Append("\r\n");

                        if (first)
                        {
                            prefix = new string(' ', prefix.Length);
                            first = false;
                        }
                    }
                }
                errorMessageBuilder.Append(DateTime.Now);


                /* Notify the user of the issue */
                ProlinkMessageBox.Show(errorMessageBuilder.ToString(), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"),
                                       MessageBoxButtons.OK, System.Windows.MessageBoxImage.Hand);
                return false;
            }

            // Screen hot items are cleared only after a good write, so a rejected value stays
            // pending.
            _DeviceWidget.ClearHotItemsBySource("Screen");
            Device.Context.GetWidget("PulseOutputWidget").RefreshAsync();

            return true;
        }

        /// <summary>
        /// Reads the unit code from the device and maps it to ftemp. It returns early, leaving
        /// ftemp unchanged, when either widget item is missing.
        /// </summary>
        private void CalculateVelocityFlowFrequencyRates()
        {
            _velocityFlowUnits = Device.ReadValue<int>("correctedVolumeFlowUnits");
            _units = _DeviceWidget.GetItem("correctedVolumeFlowUnits");
            _specialTimeUnits = _DeviceWidget.GetItem("specialBaseTimeUnits_CVF");
            if (_units == null || _specialTimeUnits == null)
            {
                return;
            }

            // The listed codes are grouped by the factor they get; any unlisted code gets 1.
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
                // Code 253 takes its factor from the special base time unit item: per second gives
                // 1, per minute 60, per hour 3600 and per day 86400, and anything else gives 1.
                case 253:
                    switch (Convert.ToUInt16(_specialTimeUnits.Value))
                    {
                        case (int)HostCommunication.enumSpecialTimeUnit.PerSecond:
                            ftemp = 1f;
                            break;
                        case (int)HostCommunication.enumSpecialTimeUnit.PerMinute:
                            ftemp = 60f;
                            break;
                        case (int)HostCommunication.enumSpecialTimeUnit.PerHour:
                            ftemp = 3600f;
                            break;
                        case (int)HostCommunication.enumSpecialTimeUnit.PerDay:
                            ftemp = 86400f;
                            break;
                        default:
                            ftemp = 1f;
                            break;
                    }
                    break;
                default:
                    ftemp = 1f;
                    break;
            }
        }
    }
}
