/*
 * Drives the primary frequency output to a fixed zero with two ordered writes: FixedFrequency set
 * to 0.0, then FixFrequencyOutput set to true. The first rejected write shows an error box and
 * stops the sequence. Success is reported only when the transmitter accepts both. Other mediators
 * reach it through its operation name.
 */
using System;
using System.Text;
using ProLink.Core.Client;
using ProLink.Core;
using ProLink.MessageBox;
using System.Windows;
using ProLink.Core.Configuration;
using ProLink.Controls;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// FrequencyOutputSettingsReadOnlyOperation
    /// </summary>
    public class FrequencyOutputSettingsReadOnlyOperation : SequenceOperationBase
    {

        /// <summary>
        ///  FrequencyOutputSettingsReadOnlyOperation
        /// </summary>
        /// <param name="deviceDataConfiguration">deviceDataConfiguration</param>
        public FrequencyOutputSettingsReadOnlyOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }
         
        /// <summary>
        /// Execute
        /// </summary>
        /// <returns>bool</returns>
        public override bool Execute()
        {
           // 1 Write FixedFrequency
            if (!StatusCode.IsGood(Device.Write(AppConstants.ItemName.FixedFrequency, 0.0)))
            {
                // The message joins the rejected-value text, the device's write-protection message
                // and the current time, under the frequency output title.
                ProlinkMessageBox.Show(ResourceProvider.GetString(AppResources.TransmitterRejectedValue) + "\n\n" + _DeviceWidget.ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + "\n" + System.DateTime.Now, ResourceProvider.GetString(AppResources.FrequencyOutput), MessageBoxButtons.Ok, MessageBoxImage.Hand);
                // When this write fails, the fix flag is never written.
                return false;
            }
            // 2 Write FixFrequencyOutput
            if (!StatusCode.IsGood(Device.Write("FixFrequencyOutput", true)))
            {
                // At this point FixedFrequency is already 0.0 on the transmitter, but fixed mode
                // was not turned on.
                ProlinkMessageBox.Show(ResourceProvider.GetString(AppResources.TransmitterRejectedValue) + "\n\n" + _DeviceWidget.ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + "\n" + System.DateTime.Now, ResourceProvider.GetString(AppResources.FrequencyOutput), MessageBoxButtons.Ok, MessageBoxImage.Hand);
                return false;
            } 
            // No hot items are cleared here; only the two writes matter.
            return true;
        }
    }
}
