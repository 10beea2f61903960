/*
 * Puts the secondary frequency output into fixed mode at zero. It writes FO2FixedValue as the
 * integer 0, then sets SecondaryFrequencyOutput2FixedMode to true. Either rejection shows an error
 * box and returns false, and a first-write failure skips the second write. Success requires both
 * writes to be accepted.
 */
using System;
using System.Text;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.MessageBox;
using System.Windows;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// SecondaryFrequencyOutputSettingsReadOnlyOperation
    /// </summary>
    public class SecondaryFrequencyOutputSettingsReadOnlyOperation : SequenceOperationBase
    {

        /// <summary>
        ///  SecondaryFrequencyOutputSettingsReadOnlyOperation
        /// </summary>
        /// <param name="deviceDataConfiguration">deviceDataConfiguration</param>
        public SecondaryFrequencyOutputSettingsReadOnlyOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        /// <summary>
        /// Execute
        /// </summary>
        /// <returns>bool</returns>
        public override bool Execute()
        {
            // Write FO2FixedValue
            if (!StatusCode.IsGood(Device.Write("FO2FixedValue", 0)))
            {

                // The error text is built the same way as in the primary read-only operation,
                // under the frequency output title.
                ProlinkMessageBox.Show(ResourceProvider.GetString(AppResources.TransmitterRejectedValue) + "\n\n" + _DeviceWidget.ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + "\n" + System.DateTime.Now, ResourceProvider.GetString(AppResources.FrequencyOutput), MessageBoxButtons.Ok, MessageBoxImage.Hand);
                // A failure here skips the fixed-mode write entirely.
                return false;
            }
            // Write SecondaryFrequencyOutput2FixedMode
            if (!StatusCode.IsGood(Device.Write(AppConstants.ItemName.SecondaryFrequencyOutput2FixedMode, true)))
            {
                // FO2FixedValue is already zero on the transmitter when this second write fails.
                ProlinkMessageBox.Show(ResourceProvider.GetString(AppResources.TransmitterRejectedValue) + "\n\n" + _DeviceWidget.ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + "\n" + System.DateTime.Now, ResourceProvider.GetString(AppResources.FrequencyOutput), MessageBoxButtons.Ok, MessageBoxImage.Hand);
                return false;
            }
            // Hot items on the widget are left as they are, unlike the secondary settings
            // operation.
            return true;
        }
    }
}
