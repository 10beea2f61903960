/*
 * Resets the device's lifetime statistics after the user confirms, then refreshes the label
 * showing when they were last reset. A cancelled prompt, or a write whose status is an error,
 * returns false. Otherwise the method returns true, whether or not the label control was found.
 */
using System;
using System.Text;
using System.Windows;
using ProLink.MessageBox;
using ProLink.Core;
using ProLink.Controls;
using System.Windows.Controls;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
	public class ResetLifetimeStatisticsOperation : OperationBase
	{
        public ResetLifetimeStatisticsOperation(IDeviceWidget deviceDataConfiguration): base(deviceDataConfiguration)
        { }

        public override bool Execute()
        {
            string   wizardMessage =  ResourceProvider.GetString("DeathByStupidityMessage");
            var caption = ResourceProvider.GetString("LifetimeStatistics");
            var isAccepted = ProlinkMessageBox.Show(wizardMessage, caption, MessageBoxButtons.OKCancel, MessageBoxImage.Exclamation);
            if (isAccepted == MessageBoxResults.Cancel || isAccepted == MessageBoxResults.No)
            {
                return false;
            }

            if (StatusCode.IsError(Device.Write("ResetLifetimeTempStats", true)))
            {
                // The composed text acts as the format string, so placeholders in the resources
                // receive DateTime.Now as {0} and the caption as {1}.
                ProlinkMessageBox.Show(string.Format(ResourceProvider.GetString("ProlinkTransmitterrejectedValue")+"\n\n" + this.ResourceProvider.GetString(this.Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()), DateTime.Now,caption),
                      caption,
                      MessageBoxButtons.Ok, MessageBoxImage.Hand);
                return false;
            }

            var control = _DeviceWidget.GetControl("ResetAllTimestampLabel");
            if (control != null)
            {
              var labelctr=control as ProLinkStaticTextBlock;
                if (labelctr != null)
                {
                    // The timestamp is read back from the device after the reset and placed into
                    // the ResetAllLifetimeStatistics resource text.
                    var t = Device.ReadValue<string>("ResetAllTimestamp");
                    labelctr.SetLabelText(String.Format(Device.ResourceProvider.GetString("ResetAllLifetimeStatistics"),t));
                }
            }


            return true;
        }  
	}
}
