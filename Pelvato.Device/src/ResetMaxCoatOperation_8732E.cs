/*
 * Resets the maximum-coating value without a confirmation prompt, and reports the outcome only on
 * Modbus devices; Execute returns true in every case.
 */
using System.Windows;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DeviceUI;
using ProLink.MessageBox;

namespace Pelvato.Device
{
    internal class ResetMaxCoatOperation_8732E : OperationBase, ProLink.Core.IOperation
    {
        public ResetMaxCoatOperation_8732E(IDeviceWidget DeviceDataConfiguration)
            :base(DeviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            object Code;
            // The item is read first on every protocol, and both the value and the status are
            // ignored; on non-Modbus devices this read is the only device access.
            Device.Read("ResetMaximumCoating", out Code);
            
            if (Device.IsFeatureEnabled("IsModbus"))
            {
                // Modbus also writes true to the same item, and the write status picks either the
                // success or the failure box.
                if (StatusCode.IsGood(Device.Write("ResetMaximumCoating", true)))
                {
                    ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("MaxCoatValueResetSuccessMsg"),
                    _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Information);
                }
                else
                {
                    ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("MaxCoatValueResetFailMsg"),
                    _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Warning);
                }
            }
            return true;
        }
    }
}
