/*
 * Asks the device to save its current configuration as the factory default and shows the user a
 * message saying whether it worked. Both operations do the same write and show the same messages.
 * Only SaveFactoryConfigurationOperation first calls DeathByStupidity, and it stops with false
 * when that returns false. The parameter name written depends on the device type code.
 */
namespace ProLink.DeviceUI
{
    using ProLink.Core;
    using ProLink.Core.Client;
    using ProLink.Controls;
    using ProLink.Core.Configuration;
    using ProLink.MessageBox;
    using System.Windows;

    /// <summary>
    /// Save Factory Configuration information.
    /// </summary>
    public class SaveFactoryConfigurationOperation : WriteHotItemsOperation
    {
        /// <summary>
        /// Status of the last save write, kept on the instance; Execute reads it right after the
        /// write.
        /// </summary>
        private StatusCode code;
        /// <summary>
        /// Initializes a new instance of the SaveFactoryConfigurationOperation class.
        /// </summary>
        /// <param name="DeviceDataConfiguration">WriteHotItems</param>
        public SaveFactoryConfigurationOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }

        /// <summary>
        /// Performs the operation.
        /// </summary>
        /// <returns>True if no error</returns>
        public override bool Execute()
        {
            // If this call returns false, no write is made and no message is shown.
            if (!this.DeathByStupidity())
            {
                return false;
            }

            // Type codes 70 to 74 use the SaveFactoryDefaultConfiguration parameter and every
            // other code uses SaveFactoryDefaultCfg; the value 1 is written either way. Example:
            // code 72 writes SaveFactoryDefaultConfiguration = 1, while code 75 writes
            // SaveFactoryDefaultCfg = 1.
            if (this.Device.Identity.DeviceTypeCode == 70 || this.Device.Identity.DeviceTypeCode == 72 || this.Device.Identity.DeviceTypeCode == 73 || this.Device.Identity.DeviceTypeCode == 71 || this.Device.Identity.DeviceTypeCode == 74)
            {
                this.code = this.Device.Write("SaveFactoryDefaultConfiguration", 1);
            }
            else
            {
                this.code = this.Device.Write("SaveFactoryDefaultCfg", 1);
            }

            // The user gets a message on both paths, and the return value matches the write
            // status.
            if (StatusCode.IsGood(this.code))
            {
                ProlinkMessageBox.Show(
                    this.ResourceProvider.GetString("FactoryConfigurationsSaved"),
                    this.ResourceProvider.GetString("ProLinkIII"),
                    MessageBoxButtons.OK,
                    MessageBoxImage.Information);                
                return true;
            }
            else
            {
                ProlinkMessageBox.Show(
                    this.ResourceProvider.GetString("FailToSaveFactoryConfigurations"),
                    this.ResourceProvider.GetString("ProLinkIII"),
                    MessageBoxButtons.OK,
                    MessageBoxImage.Error);
                return false;
            }
        }
    }

    /// <summary>
    /// Save Factory Configuration information.
    /// </summary>
    public class SaveFactoryBaselineConfigurationOperation : WriteHotItemsOperation
    {
        private StatusCode code;
        /// <summary>
        /// Initializes a new instance of the SaveFactoryBaselineConfigurationOperation class.
        /// </summary>
        /// <param name="DeviceDataConfiguration">WriteHotItems</param>
        public SaveFactoryBaselineConfigurationOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }

        /// <summary>
        /// Performs the operation.
        /// </summary>
        /// <returns>True if no error</returns>
        public override bool Execute()
        {
            // Same device-type split, write and messages as SaveFactoryConfigurationOperation, but
            // there is no DeathByStupidity check first.
            if (this.Device.Identity.DeviceTypeCode == 70 || this.Device.Identity.DeviceTypeCode == 72 || this.Device.Identity.DeviceTypeCode == 73 || this.Device.Identity.DeviceTypeCode == 71 || this.Device.Identity.DeviceTypeCode == 74)
            {
                this.code = this.Device.Write("SaveFactoryDefaultConfiguration", 1);
            }
            else
            {
                this.code = this.Device.Write("SaveFactoryDefaultCfg", 1);
            }

            if (StatusCode.IsGood(this.code))
            {
                ProlinkMessageBox.Show(
                    this.ResourceProvider.GetString("FactoryConfigurationsSaved"),
                    this.ResourceProvider.GetString("ProLinkIII"),
                    MessageBoxButtons.OK,
                    MessageBoxImage.Information);
                return true;
            }
            else
            {
                ProlinkMessageBox.Show(
                    this.ResourceProvider.GetString("FailToSaveFactoryConfigurations"),
                    this.ResourceProvider.GetString("ProLinkIII"),
                    MessageBoxButtons.OK,
                    MessageBoxImage.Error);
                return false;
            }
        }
    }
}
