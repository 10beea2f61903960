/*
 * Computes pulse scaling from a velocity flow rate and a frequency entered on screen. Execute
 * parses the two entries, computes the factor and writes it to PulseScaling, then clears the
 * screen-sourced hot items and refreshes PulseOutputWidget. Here the time divisor is fixed at 1,
 * so the factor is simply velocity divided by frequency. A rejected write is reported with the
 * device's messages and a timestamp, and Execute returns false.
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
    /// Calculates the pulse scaling factor from the user entered velocity flow rate and frequency values
    ///   and writes it to the transmitter.
    /// </summary>
     class PulseScalingBasedOnVelocityFlowRateFinishOperation : OperationBase
    {
         #region Constructor
         public PulseScalingBasedOnVelocityFlowRateFinishOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }
        #endregion

        #region Execute
        public override bool Execute()
        {
            DataItem flow = _DeviceWidget.GetItem("SetVelocityFlowRatePulse");
            DataItem fre = _DeviceWidget.GetItem("SetVelocityFrequencyPulse");           
           
            ItemValueCollection itemDataValue = _DeviceWidget.GetHotItems();
            ItemValueCollection screenData = _DeviceWidget.GetHotItemsBySource("Screen");
            // When nothing is hot, either overall or from the screen, success is reported and
            // nothing is written.
            if (itemDataValue.Count == 0 && screenData.Count == 0)
                return true;
            
            float tempFreVal;
            bool isOk = float.TryParse(Convert.ToString(fre.Value), out tempFreVal);
            float tempFlow;
            bool isOkFlow = float.TryParse(Convert.ToString(flow.Value), out tempFlow);
            // Both fields update only when both strings parse. Otherwise the earlier pair stays,
            // which is 0 and 0 on a new instance.
            if (isOk && isOkFlow)
            {
                FrequencySideValue = tempFreVal;
                FlowSideValue = tempFlow;
            }

            CalculateVelocityFlowFrequencyRates();
            StatusCode code;

            // Zero frequency yields 0. Example: velocity 3 and frequency 1000 with ftemp 1 give 3
            // / 1000 = 0.003.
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
                    // Each message line becomes a resource key. The first is prefixed with the
                    // translated Device label and the rest with spaces of the same width.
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

            // Reached only after a good status. Just the screen-sourced hot items are cleared
            // before the widget refresh.
            _DeviceWidget.ClearHotItemsBySource("Screen");
            Device.Context.GetWidget("PulseOutputWidget").RefreshAsync();
            return true;
        }
        #endregion

        #region CalculateVelocityFlowFrequencyRates
        private void CalculateVelocityFlowFrequencyRates()
        {
            // No unit is read and the divisor is always 1, unlike the volume and mass variants,
            // which derive it from the flow unit code.
            ftemp = (1);
           
        }
        #endregion

        #region  Private Variable
        private float ftemp;
        private float pulseFactor;
        private float FrequencySideValue;
        private float FlowSideValue;
        #endregion
    }
}
