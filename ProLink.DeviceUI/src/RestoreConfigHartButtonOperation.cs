/*
 * Checks the configuration file name before a restore write and reports the progress of the
 * restore. Execute stops with a message box when the name is blank, or too long for the selected
 * file type and device type; otherwise it hands over to the base WriteHotItemsOperation.
 * Updatestatus disables the restore button and polls the device's file status and progress. It
 * then shows the result in the status grid and enables the button again.
 */
namespace ProLink.DeviceUI
{
    using System;
    using System.Windows;
    using ProLink.Controls;
    using ProLink.Core;
    using ProLink.Core.Client;
    using ProLink.Core.UI;
    using ProLink.Infrastructure;
    using ProLink.MessageBox;
    internal class RestoreConfigHartButtonOperation : WriteHotItemsOperation
    {
        #region "Constructor"
        public RestoreConfigHartButtonOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {

        }
        #endregion
        public override bool Execute()
        {
            string Description = string.Empty;

            DataItem configtype = _DeviceWidget.GetItem("ConfigFileType");
            DataItem filename = _DeviceWidget.GetItem("ConfigFileFileName");

            // A blank or whitespace-only name stops the operation before any length check. A
            // missing file name item skips this check and the length checks.
            if (filename != null && string.IsNullOrWhiteSpace(Convert.ToString(filename.Value)))
            {
                ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("FileNameEmpty"), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"));
                return false;
            }
            if (filename != null)
            {
                // Length limits of 19, 20 and 18 characters go with file types 1, 3 and 5. A
                // longer name picks the description for the device type codes listed.
                if ((Convert.ToString(filename.Value).Length > 19 && Convert.ToInt16(configtype.Value) == 1) ||
                    (Convert.ToString(filename.Value).Length > 20 && Convert.ToInt16(configtype.Value) == 3) ||
                    (Convert.ToString(filename.Value).Length > 18 && Convert.ToInt16(configtype.Value) == 5) && (Device.Identity.DeviceTypeCode == 79 ||
                    Device.Identity.DeviceTypeCode == 76 || Device.Identity.DeviceTypeCode == 82))
                {
                    Description = _DeviceWidget.ResourceProvider.GetString("FileLengthExceedsDescription_4700C");
                }
            }

            // Any name longer than 23 characters replaces the description chosen above, with a
            // separate text for device type code 78.
            if (filename != null && Convert.ToString(filename.Value).Length > 23)
            {
                if (_DeviceWidget.Context.Device.Identity.DeviceTypeCode == 78)
                {
                    Description = _DeviceWidget.ResourceProvider.GetString("FileLengthExceedsDescription_1600");
                }
                else
                {
                    Description = _DeviceWidget.ResourceProvider.GetString("FileLengthExceedsDescription");
                }
            }
            // The length error is shown and false is returned when a description was chosen above.
            if (!string.IsNullOrEmpty(Description))
            {
                ProlinkMessageBox.Show(DeviceIdentity.stringProvider.GetString("FileLengthExceedsError") + "\n" + Description, DeviceIdentity.stringProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Exclamation);
                return false;
            }
            return base.Execute();
        }

        public void Updatestatus()
        {
            IProLinkControl control = _DeviceWidget.GetControl("RestoreConfigHartButtonOperation");
            if (control != null)
            {
                control.Enabled = false;
            }

            // Each pass reads status and progress. Polling goes on while the status is 2 and the
            // progress is not 100, and it stops as soon as either condition ends.
            int File_Status = 0;
            int Progress_Status = 0;
            do
            {
                File_Status = Device.ReadValue<int>("ConfigFileStatus");
                Progress_Status = Device.ReadValue<int>("ConfigFileProgress");
            }
            while (File_Status == 2 && Progress_Status != 100);

            IProLinkControl statusGrid = _DeviceWidget.GetControl("RestorefigurationStatus");
            if (statusGrid != null)
            {
                var item = statusGrid as ProLinkImageStateGrid;
                if (item != null)
                {
                    item.Visible = true;
                    // A status of 0 after polling counts as saved with no error; any other value
                    // counts as saved with error.
                    if (File_Status == 0)
                    {
                        item.SetStatus("FileSucessfullySavedwithNoError");
                    }
                    else
                    {
                        item.SetStatus("FileSucessfullySavedwithError");
                    }
                }
            }

            control = _DeviceWidget.GetControl("RestoreConfigHartButtonOperation");
            if (control != null)
            {
                control.Enabled = true;
            }
        }
   
    }
}
