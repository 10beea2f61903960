/*
 * Resets the second mass total on the device once the user confirms. Execute formats
 * ResetTotalOperation with SecondMassTotal for the prompt, sends ResetSecondMassTotal as true in
 * one write, and reports a bad status in an error box.
 */
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.MessageBox;
using System.Windows;
using System;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Follows the same flow as the other reset operations; System.Windows is imported here, so
    /// MessageBoxImage appears without its namespace.
    /// </summary>
    public class ResetSecondMassTotalOperation : OperationBase, IOperation, IDisposable
    {
        public ResetSecondMassTotalOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration)
        {
        }
        public override bool Execute()
        {
            IResourceProvider resourceProvider = base._DeviceWidget.Context.ResourceProvider;
            MessageBoxResults dialogResult = ProlinkMessageBox.Show(string.Format(resourceProvider.GetString("ResetTotalOperation"), resourceProvider.GetString("SecondMassTotal")), resourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OKCancel, MessageBoxImage.Exclamation);
            // Failure and Cancel leave the device untouched and return false.
            if (dialogResult == MessageBoxResults.Failure || dialogResult == MessageBoxResults.Cancel)
            {
                return false;
            }
            ItemValueCollection itemsToWriteCollection = new ItemValueCollection();
            ItemValue itemToWrite = new ItemValue();
            itemToWrite.Name = "ResetSecondMassTotal";
            itemToWrite.Value = true;
            ItemResultCollection writeResults;
            DiagnosticInfoCollection writeErrors;
            itemsToWriteCollection.Add(itemToWrite);
            StatusCode returnCode = base.Device.Write(new OperationContext(), itemsToWriteCollection, out writeResults, out writeErrors);
            // On rejection the device's write-protection message and the local time are shown and
            // false is returned; otherwise the good status yields true.
            if (!StatusCode.IsGood(returnCode))
            {
                ProlinkMessageBox.Show(resourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + resourceProvider.GetString(base.Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + System.DateTime.Now.ToString(), resourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Hand);
                return false;
            }
            return StatusCode.IsGood(returnCode);
        }
    }
}
