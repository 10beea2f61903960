/*
 * Confirms with the user, then resets the value under the device label "ConfigInventry3" by
 * writing true to the item "ResetConfigInventory3". Execute reads the label and shows a Yes/No
 * warning that names it. On confirmation it sends a one-item write through Device. A non-good
 * status shows an error dialog and returns false; otherwise it returns true.
 */
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.MessageBox;
using System;


namespace ProLink.DeviceUI
{
    public class ResetConfigInventry3Operation : OperationBase, IOperation      
    {


        public ResetConfigInventry3Operation(IDeviceWidget deviceWidget) : base(deviceWidget) { }

        #region IOperation Members

        public override bool Execute()
        {
            IResourceProvider resourceProvider = _DeviceWidget.Context.ResourceProvider;

            string strValue = Device.GetDynamicLabel("ConfigInventry3");

          
            // Trim needs a non-null label, so a null from GetDynamicLabel throws here before any
            // dialog appears.
            string sname = strValue.Trim();
            MessageBoxResults result = ProlinkMessageBox.Show(
                    String.Format(resourceProvider.GetString("ResetTotalOperation"), sname),
                    resourceProvider.GetString("ProLinkIII"),
                    MessageBoxButtons.YesNo,
                    System.Windows.MessageBoxImage.Warning);
            // Only No or Cancel abort with false; any other dialog result goes on to the write.
            if (result == MessageBoxResults.No || result == MessageBoxResults.Cancel)
                return false;

            ItemValueCollection itemValues = new ItemValueCollection();
            ItemValue itemValue = new ItemValue();

            itemValue.Name = "ResetConfigInventory3";
    
            itemValue.Value = true;

            ItemResultCollection results = null;
            DiagnosticInfoCollection diagInfos = null;

            itemValues.Add(itemValue);
          
            StatusCode statusCode = Device.Write(new OperationContext(), itemValues, out results, out diagInfos);

            if (!StatusCode.IsGood(statusCode))
            {
                // The error text joins the rejection message, a blank line, the write-protection
                // message and the current local time.
                ProlinkMessageBox.Show(resourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage())+" \n " + DateTime.Now, resourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, System.Windows.MessageBoxImage.Error);
                return false;
            }

            // Reached only with a good status, so this yields true.
            return StatusCode.IsGood(statusCode);
        }
        #endregion
    }
}
