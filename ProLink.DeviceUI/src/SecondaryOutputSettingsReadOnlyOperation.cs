/*
 * Runs a two-write step on the second mA output and stops at the first write the device rejects.
 * The user is then told in a message box that carries the rejection text, the device's
 * write-protection message and the current time. It returns true only when both writes report good
 * status.
 */
using ProLink.MessageBox;
using System;
using System.Data;
using System.Text;
using ProLink.Core;
using ProLink.Core.Client;
using System.Windows;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Releases the second output's fixed current: it writes 0 and then sets
    /// FixCurrentFromSecondMAO.
    /// </summary>
    public class SecondaryOutputSettingsReadOnlyOperation : SequenceOperationBase
    {
        public SecondaryOutputSettingsReadOnlyOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            string rejectMessage = ResourceProvider.GetString("RejectMessage");
            // The current is zeroed first, so the flag set next applies to the 0 value.
            if (!StatusCode.IsGood(Device.Write("SecondaryMaOutputFixed", 0)))
            {
                // Returning here means FixCurrentFromSecondMAO is never written.
                ProlinkMessageBox.Show(ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + _DeviceWidget.ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + "\n" + DateTime.Now, ResourceProvider.GetString("SecondaryMAOutput"), MessageBoxButtons.OK, System.Windows.MessageBoxImage.Hand);
                return false;
            }

            // When this write fails, the 0 written above is not undone, and the user sees the same
            // message text as for the first write.
            if (!StatusCode.IsGood(Device.Write("FixCurrentFromSecondMAO", true)))
            {
                ProlinkMessageBox.Show(ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + _DeviceWidget.ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + "\n" + DateTime.Now, ResourceProvider.GetString("SecondaryMAOutput"), MessageBoxButtons.OK, System.Windows.MessageBoxImage.Hand);
                return false;
            }

            return true;
        }
    }
}
