/*
 * Resets the mass inventory on the device after confirmation. Execute prompts with the
 * ResetTotalOperation format string filled by MassInventory, writes ResetMassInventory as true,
 * and returns whether the device accepted the write.
 */
using MessageBox_Enum = ProLink.MessageBox;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.MessageBox;
using System;

namespace ProLink.DeviceUI
{
	public class ResetMassInventoryOperation : OperationBase, IOperation, IDisposable
	{
		public ResetMassInventoryOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration)
		{
		}

		public override bool Execute()
		{
			IResourceProvider resourceProvider = base._DeviceWidget.Context.ResourceProvider;
			MessageBoxResults dialogResult = ProlinkMessageBox.Show(string.Format(resourceProvider.GetString("ResetTotalOperation"), resourceProvider.GetString("MassInventory")), resourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OKCancel, System.Windows.MessageBoxImage.Exclamation);
			// A Failure or Cancel result returns false before anything is sent to the device.
			if (dialogResult == MessageBox_Enum.MessageBoxResults.Failure || dialogResult == MessageBox_Enum.MessageBoxResults.Cancel)
			{
				return false;
			}
			ItemValueCollection itemsToWriteCollection = new ItemValueCollection();
			ItemValue itemToWrite = new ItemValue();
			itemToWrite.Name = "ResetMassInventory";
			itemToWrite.Value = true;
			ItemResultCollection writeResults;
			DiagnosticInfoCollection writeErrors;
			itemsToWriteCollection.Add(itemToWrite);
			// A new OperationContext is created for this single-item write; the out collections
			// are not examined.
			StatusCode returnCode = base.Device.Write(new OperationContext(), itemsToWriteCollection, out writeResults, out writeErrors);
			// A rejected write shows the rejection text plus the write-protection message the
			// device reports, stamped with the local time, then returns false.
			if (!StatusCode.IsGood(returnCode))
			{
				ProlinkMessageBox.Show(resourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + resourceProvider.GetString(base.Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + System.DateTime.Now.ToString(), resourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, System.Windows.MessageBoxImage.Hand);
				return false;
			}
			return StatusCode.IsGood(returnCode);
		}
	}
}
