/*
 * Checks the file name and file type before the configuration is saved to device memory, then
 * starts the save on the device and reports the outcome. Execute checks the name and the type,
 * hides the old status, runs the base write, copies the curve configuration index and writes the
 * save command. It then starts a background thread that runs Updatestatus and returns true without
 * waiting. That thread disables the save button and polls the device until the save is no longer
 * in progress. It then shows the result and sets the save wizard's buttons.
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
    internal class SaveConfigDeviceMemoryHARTButtonOperation : WriteHotItemsOperation
    {
        #region "Constructor"
        public SaveConfigDeviceMemoryHARTButtonOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {

        }
        #endregion

        public override bool Execute()
        {
            DataItem configtype = _DeviceWidget.GetItem("ConfigFileType");
            DataItem filename = _DeviceWidget.GetItem("ConfigFileFileName");

            if(filename != null && string.IsNullOrWhiteSpace(Convert.ToString(filename.Value)))
            {
                ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("FileNameEmpty"), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"));
                return false;
            }

            // The length check runs only when both items and their values exist.
            if (filename != null && filename.Value != null && configtype != null && configtype.Value != null)
            {
                bool ModelError = false;
                // This first test uses the lower limits of 17, 18 and 16 characters for types 1, 3
                // and 5. A name over these limits is an error on every device type except codes
                // 76, 79 and 82, which get the higher limits of 19, 20 and 18 below. For example,
                // an 18-character name of type 1 is rejected on code 78 with the 1600 description.
                // The same name is accepted on code 79, because it is not over 19.
                if ((Convert.ToInt16(configtype.Value) == 1 && Convert.ToString(filename.Value).Length > 17) ||
                    (Convert.ToInt16(configtype.Value) == 3 && Convert.ToString(filename.Value).Length > 18) ||
                    (Convert.ToInt16(configtype.Value) == 5 && Convert.ToString(filename.Value).Length > 16))
                {
                    string Description = string.Empty;

                    ModelError = Device.Identity.DeviceTypeCode != 76 && Device.Identity.DeviceTypeCode != 79 && Device.Identity.DeviceTypeCode != 82;
                    switch (_DeviceWidget.Context.Device.Identity.DeviceTypeCode)
                    {
                        case 78:
                            Description = _DeviceWidget.ResourceProvider.GetString("FileLengthExceedsDescription_1600");
                            break;
                        case 76:
                        case 79:
                        case 82:
                            if ((Convert.ToInt16(configtype.Value) == 1 && Convert.ToString(filename.Value).Length > 19) ||
                                (Convert.ToInt16(configtype.Value) == 3 && Convert.ToString(filename.Value).Length > 20) ||
                                (Convert.ToInt16(configtype.Value) == 5 && Convert.ToString(filename.Value).Length > 18))
                            {
                                Description = _DeviceWidget.ResourceProvider.GetString("FileLengthExceedsDescription_4700C");
                                ModelError = true;
                            }
                            break;
                        default:
                            Description = _DeviceWidget.ResourceProvider.GetString("FileLengthExceedsDescription");
                            break;
                    }

                    if (ModelError)
                    {
                        ProlinkMessageBox.Show(DeviceIdentity.stringProvider.GetString("FileLengthExceedsError") + "\n" + Description, DeviceIdentity.stringProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Exclamation);
                        return false;
                    }

                }
            }
            configtype = _DeviceWidget.GetItem("ConfigFileType");

            // Any type other than 1, 3 or 5 stops the operation here; a missing item or a null
            // value skips this check.
            if (configtype != null && configtype.Value != null && ((Convert.ToInt16(configtype.Value) != 1) && (Convert.ToInt16(configtype.Value) != 3) && (Convert.ToInt16(configtype.Value) != 5)))
            {
                ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("FileTypeEmpty"), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"));
                return false;
            }
            
            // The previous result is hidden so that an old status is not shown while the new save
            // runs.
            IProLinkControl statusGrid = _DeviceWidget.GetControl("SaveConfigurationStatus");
            if (statusGrid != null)
            {
                var item = statusGrid as ProLinkImageStateGrid;
                if (item != null)
                {
                    item.Visible = false;
                }
            }

            // When the base write fails, nothing is sent to the device and the status thread is
            // not started.
            if (base.Execute() == false)
            {
                return false;
            }

            // The curve configuration index is copied into ConfigFileMatrixBeingConfiguredIndex
            // before the save command is written.
            short curveconfigIndex = Device.ReadValue<short>("CurveConfigurationIndex");
            Device.Write("ConfigFileMatrixBeingConfiguredIndex", curveconfigIndex);
            // A failed save command ends the operation only when the IsSDCardValid feature is off,
            // and then the failure status is shown. With the feature on, the code goes on, and the
            // status thread reports the result.
            if (StatusCode.IsGood(Device.Write("SaveConfigFile", 1)) == false)
            {
                if (!Device.IsFeatureEnabled("IsSDCardValid"))
                {
                    IProLinkControl control = _DeviceWidget.GetControl("SaveConfigurationStatus");
                    if (statusGrid != null)
                    {
                        var item = statusGrid as ProLinkImageStateGrid;
                        if (item != null)
                        {
                            item.Visible = true;
                            item.SetStatus("FailedtoSaveFileinSDcard");
                        }
                    }
                    return false;
                }
            }
            // Updatestatus polls the device in a loop, so it runs on its own thread and Execute
            // returns true at once; the result appears later in the status grid.
            System.Threading.Thread th;
            th = new System.Threading.Thread(new System.Threading.ThreadStart(Updatestatus));
            th.Start();
            return true;
        }

        public void Updatestatus()
        {
            IProLinkControl control = _DeviceWidget.GetControl("SaveConfigDeviceMemoryHARTButton");
            if (control != null)
            {
                 control.Enabled = false;
            }

            // Polling goes on while the status is 2 and the progress is not 100. Afterwards, a
            // status of 0 means saved with no error, and any other value means saved with error.
            int File_Status = 0;
            int Progress_Status = 0;
            do
            {
                File_Status = Device.ReadValue<int>("ConfigFileStatus");
                Progress_Status = Device.ReadValue<int>("ConfigFileProgress");
            }
            while (File_Status == 2 && Progress_Status != 100);

            IProLinkControl statusGrid = _DeviceWidget.GetControl("SaveConfigurationStatus");
            if (statusGrid != null)
            {
                var item = statusGrid as ProLinkImageStateGrid;
                if (item != null)
                {
                    item.Visible = true;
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

            control = _DeviceWidget.GetControl("SaveConfigDeviceMemoryHARTButton");
            if (control != null)
            {
                control.Enabled = true;
            }
            // The save wizard's buttons are set only after polling ends, and only when that widget
            // exists and holds a WizardWidget.
            IDeviceWidget wizardWidget = Device.Context.GetWidget("SaveConfigurationWizard");
            if (wizardWidget != null)
            {
                var item = wizardWidget.Widget as WizardWidget;
                if (item != null)
                {
                    item.SetButtonState(true, false, true);
                }
            }
        }
    }
}
