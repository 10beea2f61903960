using System;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.MessageBox;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// This class contains logic to reset config inv 7
    /// </summary>
    public class ResetConfigInventry7Operation : OperationBase
    {
        public ResetConfigInventry7Operation(IDeviceWidget deviceWidget) : base(deviceWidget)
        {

        }

        /// <summary>
        /// Default execute method; Performs logic to reset Config Inventry7
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            //Get the resource provider
            IResourceProvider resourceProvider = _DeviceWidget.Context.ResourceProvider;
            //Declaration
            string inventry7;
            //To get dynamic label "Config Inventry7"
            inventry7 = this.Device.GetDynamicLabel("ConfigInventry7").Trim();
            //Check propmt
            MessageBoxResults result = ProlinkMessageBox.Show(String.Format(resourceProvider.GetString("ResetTotalOperation"), inventry7), resourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, System.Windows.MessageBoxImage.Warning);
            // A closed dialog or a No answer ends the operation before anything is written, so
            // counter 7 is only reset after an explicit Yes.
            if (result == MessageBoxResults.No || result == MessageBoxResults.Cancel)
            {
                // Returning false tells the caller that nothing was reset.
                return false;
            }

            //Create a item value collection
            ItemValueCollection itemValuesToReset = new ItemValueCollection();
            //Create a item value
            ItemValue itemValueToReset = new ItemValue { Name = "ResetConfigInventory7", Value = true };
            //Declaration of ErrorsandNotficationCodes
            ItemResultCollection ErrorsandNotficationCodes = null;
            //Declaration of Diagnosticinfo
            DiagnosticInfoCollection Diagnosticinfo = null;
            //Add value to collection
            itemValuesToReset.Add(itemValueToReset);

            //Write
            StatusCode result1 = this.Device.Write(new OperationContext(), itemValuesToReset, out ErrorsandNotficationCodes, out Diagnosticinfo);
            // Any status that is not good, including a write-protected device, is reported to the
            // user rather than thrown.
            if (!StatusCode.IsGood(result1))
            {
                //Error Message
                ProlinkMessageBox.Show(resourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now, resourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, System.Windows.MessageBoxImage.Stop);
                // The rejection has already been shown here, so the caller only needs the false
                // result.
                return false;
            }
            // Only reached on a good status, so this always returns true.
            return StatusCode.IsGood(result1);
        }
    }

}
