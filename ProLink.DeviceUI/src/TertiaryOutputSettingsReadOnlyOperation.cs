/*
 * Resets the third output by writing 0 to TertiaryMAOFixedValue and then true to
 * TertiaryMAO3FixedMode, checking the status of each write. A rejection at either step shows the
 * write-protection message and returns false, and a failure at the first step skips the second. It
 * reads no screen items, runs no DeathByStupidity check and clears no hot items.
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
    /// Releases the third output's fixed current: it writes 0 and then sets TertiaryMAO3FixedMode.
    /// </summary>
    public class TertiaryOutputSettingsReadOnlyOperation : SequenceOperationBase
    {
        public TertiaryOutputSettingsReadOnlyOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            string rejectMessage = ResourceProvider.GetString("RejectMessage");
            // The value is zeroed before the mode write so the mode never applies the old current.
            if (!StatusCode.IsGood(Device.Write("TertiaryMAOFixedValue", 0)))
            {
                ProlinkMessageBox.Show(ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + _DeviceWidget.ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + "\n" + DateTime.Now, ResourceProvider.GetString("mAOutput3"), MessageBoxButtons.OK, System.Windows.MessageBoxImage.Hand);
                return false;
            }

            // This step is reached only after the zero write succeeded, so a failure here leaves
            // the value at 0 without the mode write.
            if (!StatusCode.IsGood(Device.Write("TertiaryMAO3FixedMode", true)))
            {
                ProlinkMessageBox.Show(ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + _DeviceWidget.ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + "\n" + DateTime.Now, ResourceProvider.GetString("mAOutput3"), MessageBoxButtons.OK, System.Windows.MessageBoxImage.Hand);
                return false;
            }

            return true;
        }
    }
}
