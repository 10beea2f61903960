/*
 * Confirms with the user, then resets the total under the device label "ConfigTotalizer1" by
 * writing true to the item "ResetConfigTotalizer1". Execute reads the label and the
 * "Totalizer1SourceConfig" value. It picks one of two warning texts from the API feature flag and
 * that source. On Yes it sends a one-item write through Device. A non-good status shows an error
 * dialog and returns false; otherwise it returns true.
 */
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.MessageBox;
using System;


namespace ProLink.DeviceUI
{
    public class ResetConfigTotalizer1Operation : OperationBase, IOperation
    {


        public ResetConfigTotalizer1Operation(IDeviceWidget deviceWidget) : base(deviceWidget) { }

        #region IOperation Members

        public override bool Execute()
        {
            IResourceProvider resourceProvider = _DeviceWidget.Context.ResourceProvider;

            string strValue = Device.GetDynamicLabel("ConfigTotalizer1");

            short source = -1;
            // The source is read on every run, though it affects only the prompt text when the API
            // feature is enabled.
            source = Device.ReadValue<short>("Totalizer1SourceConfig");


            // Trim needs a non-null label, so a null label throws here, after the source read but
            // before any dialog.
            string sname = strValue.Trim();
            MessageBoxResults result;
            if (Device.IsFeatureEnabled(DeviceFeatures.IsAPIFeatureEnabled.ToString()))
            {
                // Example: with the feature on, source 5 selects the
                // "ResetAPIResetALLTotalOperation" text and source 3 selects
                // "ResetTotalOperation"; with the feature off, source 5 also gets the plain text.
                if (source == 0
                  || source == 5
                  || source == 16)
                {
                    result = ProlinkMessageBox.Show(
                     String.Format(resourceProvider.GetString("ResetAPIResetALLTotalOperation"), sname),
                     resourceProvider.GetString("ProLinkIII"),
                     MessageBoxButtons.YesNo,
                     System.Windows.MessageBoxImage.Warning);
                }
                else
                {
                    result = ProlinkMessageBox.Show(
                  String.Format(resourceProvider.GetString("ResetTotalOperation"), sname),
                  resourceProvider.GetString("ProLinkIII"),
                  MessageBoxButtons.YesNo,
                  System.Windows.MessageBoxImage.Warning);
                }
            }
            else
            {
                result = ProlinkMessageBox.Show(
                   String.Format(resourceProvider.GetString("ResetTotalOperation"), sname),
                   resourceProvider.GetString("ProLinkIII"),
                   MessageBoxButtons.YesNo,
                   System.Windows.MessageBoxImage.Warning);
            }

            // Only No or Cancel abort with false; any other dialog result goes on to the write.
            if (result == MessageBoxResults.No || result == MessageBoxResults.Cancel)
                return false;

            ItemValueCollection itemValues = new ItemValueCollection();
            ItemValue itemValue = new ItemValue();

            itemValue.Name = "ResetConfigTotalizer1";
    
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
