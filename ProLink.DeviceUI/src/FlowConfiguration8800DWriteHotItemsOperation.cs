/*
 * Asks the device to decrease or increase the low flow cutoff by writing a command code to
 * DigitalFilterStatus, with the direction chosen by the operation definition's name. Execute first
 * reads the current LowFlowCutoffSetting. When that value is already at the bound for the chosen
 * direction, it refuses with a FilterIndexAtLimit message; a rejected write shows the
 * write-protection error instead.
 */
using System;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DataEntityLibrary;
using ProLink.Core.Configuration;
using ProLink.MessageBox; 

namespace ProLink.DeviceUI
{
    public class FlowConfiguration8800DWriteHotItemsOperation : PropertyGridWriteHotItemsOperation, IOperation
    {
        public FlowConfiguration8800DWriteHotItemsOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            var DecreaseWriteoperationresult = StatusCode.Bad;
            // The setting is read before the name check, so it is read even for an operation name
            // that matches neither branch.
            var DecreaseFilterValue = Device.ReadValue<int>("LowFlowCutoffSetting");
            if (OperationDefinition.Name == "DecreaseLowFlowCutOffOperation")
            {
                // A decrease is allowed only while the read value is below 52: 51 goes on to the
                // write, while 52 or more stops with false and nothing is written.
                if (DecreaseFilterValue >= 52)
                {
                    ProlinkMessageBox.Show(Device.Context.ResourceProvider.GetString("FilterIndexAtLimit") + " \n " + DateTime.Now.ToString(), Device.Context.ResourceProvider.GetString("ProLinkIII"), ProLink.MessageBox.MessageBoxButtons.OK, System.Windows.MessageBoxImage.Hand);
                    return false;
                }
                // Code 7 is written for a decrease and 6 for an increase, and the write result
                // decides success.
                DecreaseWriteoperationresult = this.Device.Write("DigitalFilterStatus",
                    7);
                if (!StatusCode.IsGood(DecreaseWriteoperationresult))
                {
                    ProlinkMessageBox.Show(Device.Context.ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + _DeviceWidget.ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now.ToString(), Device.Context.ResourceProvider.GetString("ProLinkIII"), ProLink.MessageBox.MessageBoxButtons.OK, System.Windows.MessageBoxImage.Hand);
                    return false;
                }
            }
            else if (OperationDefinition.Name == "IncreaseLowFlowCutOffOperation")
            {
                // An increase is allowed only while the value is above 5: 6 goes on to the write,
                // while 5 or less stops with false.
                if (DecreaseFilterValue <= 5)
                {
                    ProlinkMessageBox.Show(Device.Context.ResourceProvider.GetString("FilterIndexAtLimit") + " \n " + DateTime.Now.ToString(), Device.Context.ResourceProvider.GetString("ProLinkIII"), ProLink.MessageBox.MessageBoxButtons.OK, System.Windows.MessageBoxImage.Hand);
                    return false;
                }
                
                DecreaseWriteoperationresult = this.Device.Write("DigitalFilterStatus",
                    6);
                if (!StatusCode.IsGood(DecreaseWriteoperationresult))
                {
                    ProlinkMessageBox.Show(Device.Context.ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + _DeviceWidget.ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now.ToString(), Device.Context.ResourceProvider.GetString("ProLinkIII"), ProLink.MessageBox.MessageBoxButtons.OK, System.Windows.MessageBoxImage.Hand);
                    return false;
                }
            }

            return true;
        }
    }
}
