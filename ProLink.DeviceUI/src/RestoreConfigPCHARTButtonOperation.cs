/*
 * Lets the user pick a configuration file from the computer and restore it to the device, while
 * reporting the transfer's progress in the device widget. Execute starts Updatestatus on a
 * separate STA thread. Updatestatus disables the restore button, shows a file dialog filtered by
 * the ConfigFileType item, and for an accepted file opens a SaveOrRestoreWindow, subscribes to its
 * transfer operation's PropertyChanged, and starts the restore. The handler then drives the
 * progress bar, status text and completion grid from that operation's properties, and enables the
 * button again once the transfer is no longer in progress.
 */
using System;
using System.Threading;
using ProLink.Core;
using System.ComponentModel;
using ProLink.Core.Client;
using St = System.Windows;
using System.Windows.Media;
using ProLink.Core.UI;
using System.ServiceModel;
using ProLink.DataEntityLibrary;
using ProLink.Controls;
using System.Windows.Forms;
using System.Windows.Controls;
using System.IO;
using GALRAVIO.Device;
using NLog;
using ProLink.MessageBox;
namespace ProLink.DeviceUI
{
    class RestoreConfigPCHARTButtonOperation : WriteHotItemsOperation, IOperation
    {
       /// <summary>
       /// Assigned in Updatestatus before the PropertyChanged subscription is made, because the
       /// handler reads the transfer operation through this field.
       /// </summary>
       private SaveOrRestoreWindow _ConfigWindow; 
        public RestoreConfigPCHARTButtonOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }
        public override bool Execute()
        {
                // The dialog runs on its own thread, so Execute returns true at once, before the
                // user has chosen a file or the restore has finished.
                Thread StatusUpdate = new Thread(Updatestatus);
                // WinForms dialogs need a single-threaded apartment, so the apartment state must
                // be set before Start.
                StatusUpdate.SetApartmentState(ApartmentState.STA);
                StatusUpdate.Start(); 
            return true;
        }
        public void Updatestatus()
        {

            // Disabling the button keeps a second restore from starting. It is enabled again on
            // cancel, on an unaccepted extension, or in the handler when the transfer ends.
            IProLinkControl icontroldetails = _DeviceWidget.GetControl("RestoreConfigPCHARTButton");
            if (icontroldetails != null)
            {
                icontroldetails.Enabled = false;
            }
                SaveFileDialog FileOperation = new SaveFileDialog();
                FileOperation.DefaultExt = "*.*";
                DataItem ConfigFileType = _DeviceWidget.GetItem("ConfigFileType");
                // Defaults to "1", the backup filter, when the widget has no ConfigFileType item.
                string configdetails = "1";
                if (ConfigFileType != null)
                {
                    configdetails = Convert.ToString(ConfigFileType.Value);
                }
                // For example, a value of 3 converts to "3" and selects the .xfer filter. A value
                // matching no case, such as 2, leaves the filter unset.
                switch (configdetails)
                {
                    case "1":
                        FileOperation.Filter = "Backup files (*.spare)|*.spare|All files (*.*)|*.*";
                        break;
                    case "3":
                        FileOperation.Filter = "Transfer files (*.xfer)|*.xfer|All files (*.*)|*.*";
                        break;
                    case "5":
                        FileOperation.Filter = "CM Matrix files (*.matrix)|*.matrix|All files (*.*)|*.*";
                        break;

                }
                FileOperation.RestoreDirectory = true;
                FileOperation.Title = _DeviceWidget.Context.ResourceProvider.GetString("RestoreConfigurationWizard");
                FileOperation.InitialDirectory = Application.StartupPath;

                DialogResult dialogResult = FileOperation.ShowDialog();
                // Covers cancel or any other non-OK result. No restore starts, so the button is
                // enabled here.
                if (dialogResult != DialogResult.OK && icontroldetails != null)
                {
                    icontroldetails.Enabled = true;
                }
                if (dialogResult == DialogResult.OK)
                {
                    FileInfo RestoreFile = new FileInfo(FileOperation.FileName);
                    // The comparison is case-sensitive, so a file named "unit.SPARE" falls to the
                    // warning. Any of the three extensions is accepted, whichever filter was
                    // shown.
                    if (RestoreFile.Extension == ".spare" || RestoreFile.Extension == ".xfer" || RestoreFile.Extension == ".matrix")
                    {
                        _ConfigWindow = new SaveOrRestoreWindow(Device, false);
                        // Subscribing before RestoreConfigurationFromComputer is called means
                        // progress changes raised once the restore begins reach the handler. Each
                        // restore creates a new window and a new subscription.
                        _ConfigWindow._fileTransferOperation.PropertyChanged+=new PropertyChangedEventHandler(_fileTransferOperation_PropertyChanged);
                        _ConfigWindow.RestoreConfigurationFromComputer(RestoreFile);
                    }
                    else
                    {
                        ProlinkMessageBox.Show(DeviceIdentity.stringProvider.GetString("SaveConfigurationUnknownFile"), DeviceIdentity.stringProvider.GetString("ProLinkIII"), ProLink.MessageBox.MessageBoxButtons.OK, St.MessageBoxImage.Warning);
                        if (icontroldetails != null)
                        {
                            icontroldetails.Enabled = true;
                        }
                    }
                   
                   
                }
               
        }

        /// <summary>
        /// Looks up the three status controls on every notification. A control that is missing or
        /// of an unexpected type is skipped.
        /// </summary>
        void _fileTransferOperation_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            IProLinkControl icontrol = _DeviceWidget.GetControl("SaveDeviceToPCConfigurationStatus");
            IProLinkControl icontroltransfer = _DeviceWidget.GetControl("SaveToComputerTransferStatus");
            IProLinkControl icontrolsaveprogress = _DeviceWidget.GetControl("SaveDeviceConfigurationToPCProgressBar");
            // During a transfer the progress bar and transfer text are shown, and the completion
            // grid is hidden.
            if (e.PropertyName == "ProgressBarValue")
            {
                if (icontrolsaveprogress != null)
                {
                    ProLinkProgressBar progressbarvalue = icontrolsaveprogress as ProLinkProgressBar;
                    if (progressbarvalue != null)
                    {
                        progressbarvalue.Visible = true;
                        // The value is read from the operation held in _ConfigWindow, not from the
                        // event arguments.
                        progressbarvalue.UpdateProgressBarValue(_ConfigWindow._fileTransferOperation.ProgressBarValue);
                        ProLinkImageStateGrid productstatus = icontrol as ProLinkImageStateGrid;
                        if (productstatus != null)
                        {
                            productstatus.Visible = false;
                        }
                    }


                }
                if (icontroltransfer != null)
                {
                    ProLinkStaticTextBlock TelemtryStatustext = icontroltransfer as ProLinkStaticTextBlock;
                    if (TelemtryStatustext != null)
                    {
                        TelemtryStatustext.Visible = true;
                        TelemtryStatustext.SetLabelText(_ConfigWindow._fileTransferOperation.ItemTransferStatus);
                    }
                }
            }

            // When the in-progress flag becomes false, the progress displays are hidden and the
            // completion grid is shown.
            if (e.PropertyName == "IsFileTransferOperationinProgress")
            {
                if (!_ConfigWindow._fileTransferOperation.IsFileTransferOperationinProgress)
                {
                    if (icontrolsaveprogress != null)
                    {
                        ProLinkProgressBar progressbarvalue = icontrolsaveprogress as ProLinkProgressBar;
                        if (progressbarvalue != null)
                        {
                            progressbarvalue.Visible = false;
                        }
                    }
                    if (icontroltransfer != null)
                    {
                        ProLinkStaticTextBlock TelemtryStatustext = icontroltransfer as ProLinkStaticTextBlock;
                        if (TelemtryStatustext != null)
                        {
                            TelemtryStatustext.Visible = false;
                        }
                    }
                    if (icontrol != null)
                    {
                        ProLinkImageStateGrid compeletedstatus = icontrol as ProLinkImageStateGrid;
                        if (compeletedstatus != null)
                        {
                            compeletedstatus.Visible = true;
                            // SetStatus takes a key string that selects the grid's state.
                            compeletedstatus.SetStatus("SaveToComputerCompletedStatusInfo");
                        }
                    }
                 // The control disabled at the start of Updatestatus is enabled again here.
                 IProLinkControl  iControl = _DeviceWidget.GetControl("RestoreConfigPCHARTButton");
                 if (iControl != null)
                 {
                     iControl.Enabled = true;
                 }
                 
                 
                }
                else
                {
                    // When the flag becomes true, a completion grid still visible from an earlier
                    // transfer is hidden.
                    ProLinkImageStateGrid productstatus = icontrol as ProLinkImageStateGrid;
                    if (productstatus != null)
                    {
                        productstatus.Visible = false;

                    }
                }


            
            }
        }
    }
}
