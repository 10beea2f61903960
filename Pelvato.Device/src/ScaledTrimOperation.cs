namespace Pelvato.Device
{
    using System.Windows;
    using ProLink.Core;
    using ProLink.Core.Client;
    using ProLink.DeviceUI;
    using ProLink.MessageBox;

    /// <summary>
    /// The command class for scaled trim
    /// </summary>
    public class ScaledTrimOperation : PropertyGridWriteHotItemsOperation
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ScaledTrimOperation"/> class.
        /// </summary>
        /// <param name="deviceDataConfiguration">The device data configuration.</param>
        public ScaledTrimOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        /// <summary>
        /// The execute method triggered by the 
        /// operation manager that executes
        /// the various steps for the current
        /// operation after pass code verification.
        /// </summary>
        /// <returns>
        /// Whether the operation was executed
        /// successfully <c>true</c> or not <c>false</c>.
        /// </returns>
        public override bool Execute()
        {
            // Any nonzero HART write protection value refuses the trim before anything is written.
            if (this.Device.ReadValue<ushort>("HART_EnableWriteProtection") != 0)
            {
                ProlinkMessageBox.Show(this._DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue") +
                                                            "\n\n" + this.ResourceProvider.GetString(this.Device.WriteProtectionErrorMessage
                                                                                                                .GetWriteProtectionErrorMessage()) +
                                                                                                                " \n " + System.DateTime.Now.ToString(),
                                                                                                                this._DeviceWidget.ResourceProvider.GetString("ProLinkIII"),
                                                                                                                MessageBoxButtons.OK,
                                                                                                                MessageBoxImage.Hand);
                return false;
            }

            return base.Execute();
        }
    }
}
