/*
 * Applies a changed EnhancedDensityMode only after the user confirms a warning. Execute returns
 * true when the item is not hot or the user answers No. It returns false when DeathByStupidity
 * returns false or the device rejects the write; a rejected write also shows an error with the
 * write-protection text and the local time.
 */
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.MessageBox;
using System;
using System.Text;
using System.Threading;
using System.Windows;

namespace ProLink.DeviceUI
{
    public class DeriveVariableApplyOperation : OperationBase
    {
        #region Public Constructors

        public DeriveVariableApplyOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        #endregion Public Constructors

        #region Public Methods

        public override bool Execute()
        {
            DataItem dataItem = _DeviceWidget.GetItem("EnhancedDensityMode");
            if (dataItem != null && dataItem.IsHot)
            {
                if (ProlinkMessageBox.Show(ResourceProvider.GetString("DeriveVariableApplyWarningMessage"), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Warning) == MessageBoxResults.Yes)
                {
                    if (!DeathByStupidity())
                    {
                        return false;
                    }

                    // HART devices with type code 0x4c wait 4 s before the write; other devices
                    // write at once.
                    if (Device.IsFeatureEnabled("IsHart") && Device.Identity.DeviceTypeCode == 0x4c)
                        Thread.Sleep(4000);

                    // Only EnhancedDensityMode is written here, even if other items are hot.
                    if (StatusCode.IsGood(_DeviceWidget.WriteItem(dataItem)) == false)
                    {
                        ProlinkMessageBox.Show(ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now.ToString(), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);
                        return false;
                    }
                }
            }
            return true;
        }

        #endregion Public Methods
    }
}
