namespace Pelvato.Device
{
    using System.Windows;
    using ProLink.Core;
    using ProLink.Core.Client;
    using ProLink.DeviceUI;
    using ProLink.MessageBox;
    using System;

    /// <summary>
    /// the write protect operation
    /// </summary>
    public class WriteProtectOperation : PropertyGridWriteHotItemsOperation
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WriteProtectOperation"/> class.
        /// </summary>
        /// <param name="deviceDataConfiguration">The device data configuration.</param>
        public WriteProtectOperation(IDeviceWidget deviceDataConfiguration)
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
        /// successfully true or not false.
        /// </returns>
        public override bool Execute()
        {       
            // Both the write-protected feature flag and a nonzero lock state block the write.
            int lockState = this.Device.ReadValue<int>("Lock_UnlockDevice");
            if (this.Device.IsFeatureEnabled("IsWriteProtected") ||
                (lockState != 0))
            {
                string itemName = string.Empty;
                ProlinkMessageBox.Show(this._DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue") + "\n"
                                           + this.ResourceProvider.GetString("WriteProtect") + " \n " +
                                           DateTime.Now.ToString(), this._DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Hand);

                // Every pending item is marked Bad so the grid shows which entries the device
                // refused; nothing is written.
                foreach (ItemValue item in this._DeviceWidget.GetHotItems())
                {
                    itemName = item.Name;
                    DataItem dataItem = this._DeviceWidget.GetItem(itemName);

                    if (dataItem.IsHot)
                    {
                        dataItem.Status = IOStatus.Bad;   
                    }
                }
                return false;
            }
            else
            {
                // Writing is left to the base operation only when the device is neither protected
                // nor locked.
                return base.Execute();
            }
        }
    }
}
