/*
 * Saves the matrix configuration to the device's internal memory, or restores it from there, each
 * through a SaveOrRestoreWindow call made on the calling thread. Both operations show a status
 * line while the call runs and hide it afterwards. Each treats the returned string as a resource
 * key for a message and always returns true; the restore also refreshes the widget.
 */
using ProLink.Controls;
using ProLink.Core;
using ProLink.MessageBox;
using System.Windows;
using NLog;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Saves the matrix configuration to the device's internal memory
    /// </summary>
    public class SaveFileToDeviceOperation : OperationBase, IOperation
    {
        /// <param name="deviceDataConfiguration">An instance of the device widget</param>
        public SaveFileToDeviceOperation(ProLink.Core.Client.IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration)
        {
        }

        /// <summary>
        /// Executes the operation, saves the matrix configuration.
        /// </summary>
        /// <returns>bool</returns>
        public override bool Execute()
        {
            // A missing status control only skips the text; the save still runs.
            ProLinkStaticTextBlock statusString = _DeviceWidget.GetControl("SaveorLoadMatrixConfigurationStatus") as ProLinkStaticTextBlock;

            if (statusString != null)
            {
                statusString.Visible = true;
                statusString.SetLabelText(_DeviceWidget.ResourceProvider.GetString("SaveMatrixconfigurationtoInternalMemory"));
            }


            // The window is used only for its save call; it is constructed with false, false here
            // and with true, false for the restore below.
            var resourceString = new SaveOrRestoreWindow(Device, false, false) { Owner = ProlinkWindowOwner.WindowOwner };


            // Blocks until saving ends, so the status line stays visible until then.
            var errorMsg = resourceString.SaveMatrixConfiguration();

            if (statusString != null)
            {
                statusString.Visible = false;
            }

            // An empty or blank result shows nothing. Any other value is looked up as a resource
            // key and shown as a warning.
            if (string.IsNullOrWhiteSpace(errorMsg) == false)
            {
                ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString(errorMsg), DeviceIdentity.stringProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Warning);
            }
            return true;
        }
    }

    /// <summary>
    /// Restores the matrix configuration from the device's internal memory
    /// </summary>
    public class RestoreDeviceConfigFileOperation : OperationBase, IOperation
    {
        /// <param name="deviceDataConfiguration">An instance of the device widget</param>
        public RestoreDeviceConfigFileOperation(ProLink.Core.Client.IDeviceWidget deviceDataConfiguration)
          : base(deviceDataConfiguration)
        {
        }

        /// <summary>
        /// Executes the operation, restores the matrix configuration.
        /// </summary>
        /// <returns>bool</returns>
        public override bool Execute()
        {
            ProLinkStaticTextBlock statusString = _DeviceWidget.GetControl("SaveorLoadMatrixConfigurationStatus") as ProLinkStaticTextBlock;

            if (statusString != null)
            {
                statusString.Visible = true;
                statusString.SetLabelText(_DeviceWidget.ResourceProvider.GetString("LoadMatrixconfigurationtoInternalMemory"));
            }

            var resourceString = new SaveOrRestoreWindow(Device, true, false) { Owner = ProlinkWindowOwner.WindowOwner };
            var errorMsg = resourceString.RestoreMatrixConfiguration();

            if (statusString != null)
            {
                statusString.Visible = false;
            }

            if (string.IsNullOrWhiteSpace(errorMsg) == false)
            {
                // The save-worded result keys are swapped for the restore wording, so
                // FileSucessfullySavedwithError shows the restore-with-error text.
                if (errorMsg == "FileSucessfullySavedwithNoError")
                {
                    errorMsg = "FileSucessfullyRestorewithNoError";
                }
                else if (errorMsg == "FileSucessfullySavedwithError")
                {
                    errorMsg = "FileSucessfullyRestorewithError";
                }

                // NOECPConnected is the only key shown with the Hand icon; all others use Warning.
                if (errorMsg == "NOECPConnected")
                {
                    ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString(errorMsg), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Hand);
                }
                else
                {
                    ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString(errorMsg), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Warning);
                }
            }

            // Refreshes the widget whether or not the restore reported a message.
            _DeviceWidget.RefreshAsync();

            return true;
        }
    }

}
