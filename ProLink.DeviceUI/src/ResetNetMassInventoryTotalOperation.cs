/*
 * Resets the net mass inventory total on the device after the user confirms. Execute asks a yes/no
 * question built from localized strings and writes true to ResetEDNetMassInventory only if the
 * answer is not No or Cancel. If the device refuses, it shows a rejection message with the
 * write-protection reason and the current time.
 */
using System;
using ProLink.Core;
using ProLink.Core.UI;
using ProLink.MessageBox;
using System.Windows;

namespace ProLink.DeviceUI
{
    public class ResetNetMassInventoryTotalOperation:
        OperationBase
    {
        public ResetNetMassInventoryTotalOperation(ProLink.Core.Client.IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            IResourceProvider resourceProvider;
            MessageBoxResults result;
            
            ItemValueCollection itemValues;
            ItemValue itemValueMassInventoryReset;

            ItemResultCollection itemResultCollection = null;
            DiagnosticInfoCollection infoCollection = null;


            resourceProvider = _DeviceWidget.Context.ResourceProvider;

            // The ResetTotalOperation text is a format string whose first placeholder receives the
            // localized MassInventory name.
            result = ProlinkMessageBox.Show(String.Format(resourceProvider.GetString(
                "ResetTotalOperation"), resourceProvider.GetString("MassInventory")), resourceProvider.GetString(
                    "ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Exclamation);

            // Either Cancel or No returns false without writing; any other answer goes on to the
            // write.
            if (
                result == MessageBoxResults.Cancel
                ||
                result == MessageBoxResults.No
            )
            {
                return false;
            }

            itemValues = new ItemValueCollection();
            // A single boolean true is the reset request, and no other item is written alongside
            // it.
            itemValueMassInventoryReset = new ItemValue
            {
                Name = "ResetEDNetMassInventory",
                Value = (bool)true
            };

            itemValues.Add(itemValueMassInventoryReset);


            StatusCode status = Device.Write(new OperationContext(),
                                             itemValues, out itemResultCollection,
                                             out infoCollection);

            // On failure, the user sees the rejection message, with its write-protection reason
            // and timestamp, before false is returned.
            if (StatusCode.IsGood(status) == false)
            {                
                ProlinkMessageBox.Show(resourceProvider.GetString(
                    "TransmitterRejectedValue") + "\n\n" + resourceProvider.GetString(
                        Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now.ToString(), resourceProvider.GetString(
                            "ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Hand);

                return false;
            }

            //the old Returns False when error - leaving it that way since the screens doesn't look like they care.
            return StatusCode.IsGood(status); 
        }      
    }
}
