/*
 * Runs the same scaling flow as the volume-flow variant, driven by the mass flow rate and
 * frequency entries. Execute parses them, and CalculateVelocityFlowFrequencyRates sets ftemp from
 * the device's MassFlowUnits code. The factor flow / (frequency × ftemp) is then written to
 * PulseScaling. On a good status the screen-sourced hot items are cleared and PulseOutputWidget is
 * refreshed. A rejected write shows the device messages and returns false.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;

using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DeviceUI;
using ProLink.MessageBox;

namespace Pelvato.Device
{
    /// <summary>
    /// Calculates the pulse scaling factor from the user entered mass flow rate and frequency values
    ///   and writes it to the transmitter.
    /// </summary>
     class PulseScalingBasedOnMassFlowRateFinishOperation : OperationBase
    {
         #region Constructor
         public PulseScalingBasedOnMassFlowRateFinishOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }
        #endregion

        #region Execute
        public override bool Execute()
        {
            DataItem flow = _DeviceWidget.GetItem("SetMassFlowRatePulse");
            DataItem fre = _DeviceWidget.GetItem("SetMassFrequencyPulse");           
           
            ItemValueCollection itemDataValue = _DeviceWidget.GetHotItems();
            ItemValueCollection screenData = _DeviceWidget.GetHotItemsBySource("Screen");
            // Nothing hot means nothing to apply, and the operation reports success without
            // writing.
            if (itemDataValue.Count == 0 && screenData.Count == 0)
                return true;
            
            float tempFreVal;
            bool isOk = float.TryParse(Convert.ToString(fre.Value), out tempFreVal);
            float tempFlow;
            bool isOkFlow = float.TryParse(Convert.ToString(flow.Value), out tempFlow);
            // Both fields change only when both entries parse, so a bad entry leaves the previous
            // pair in place (0 and 0 on a new instance).
            if (isOk && isOkFlow)
            {
                FrequencySideValue = tempFreVal;
                FlowSideValue = tempFlow;
            }

            CalculateVelocityFlowFrequencyRates();
            StatusCode code;

            // Zero frequency gives a factor of 0 rather than a division by zero. Example: mass
            // flow 50, frequency 500 and ftemp 3600 give 50 / 1800000 ≈ 0.0000278.
            if (FrequencySideValue == 0f)
            {
                pulseFactor = 0.0f;
            }
            else
            {
                var v = FrequencySideValue * ftemp;
                pulseFactor = FlowSideValue / (v);
            }

            
            // A false result from DeathByStupidity ends the operation before the write.
            if (!DeathByStupidity())
                return false;

            code = Device.Write("PulseScaling", pulseFactor);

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
                    string prefix = _DeviceWidget.ResourceProvider.GetString("Device") + ": ";
                    bool firstMessage = true;
                    // The first message line carries the Device prefix and later lines an
                    // equal-width run of spaces. Each line is looked up as a resource key before
                    // display.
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

            // Only items whose source is Screen are cleared, and then the pulse output widget is
            // refreshed to show the value just written.
            _DeviceWidget.ClearHotItemsBySource("Screen");
            Device.Context.GetWidget("PulseOutputWidget").RefreshAsync();
            return true;
        }
        #endregion

        #region CalculateVelocityFlowFrequencyRates
        private void CalculateVelocityFlowFrequencyRates()
        {
            _MassFlowUnits = Device.ReadValue<int>("MassFlowUnits");

            // Unlike the volume-flow variant, there is no special-unit case here. Each listed code
            // maps to 1, 60, 3600 or 86400 by its group, and any other code yields 1.
            switch (_MassFlowUnits)
            {
                case 70:
                case 73:
                case 80:
                    ftemp = (1);
                    break;
                case 71:
                case 74:
                case 77:
                case 81:
                case 84:
                case 123:
                case 245:
                    ftemp = (60);
                    break;
                case 72:
                case 75:
                case 78:
                case 82:
                case 85:
                case 121:
                case 242:
                    ftemp = (3600);
                    break;
                case 76:
                case 79:
                case 83:
                case 86: 
                case 246:
                    ftemp = (86400);
                    break;
                default:
                    ftemp = (1);

                    break;
            }
        }
        #endregion

        #region  Private Variable
        /// <summary>
        /// Set by CalculateVelocityFlowFrequencyRates before Execute divides by frequency × ftemp.
        /// </summary>
        private float ftemp;
        private float pulseFactor;
        private float FrequencySideValue;
        private float FlowSideValue;
        private int _MassFlowUnits;
        #endregion
    }
}
