/*
 * Moves concentration measurement curve data between the connected device and an XML file from a
 * widget. Execute pauses the widget's item subscription, finds the progress bar control, then
 * takes one of two paths. The save path asks for a target file and starts a DeviceDataTransfer
 * built from a LiveDeviceDataDownload and an XmlDeviceDataUpload for that path. The load path
 * parses the chosen XML file and hands its values to a CMCurveUploder. Results come back through
 * _Download_DataTransferStatus and uploadPIIICurve_Finished, which unlock controls, hide the
 * progress bar, publish widget states and show a message through the application dispatcher;
 * EnableOrDisableAllControls is the lock both paths share.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using NLog;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Core.UI;
using ProLink.Core.Util;
using ProLink.MessageBox;
using MessageBoxButtons = ProLink.MessageBox.MessageBoxButtons;
using SaveFileDialog = System.Windows.Forms.SaveFileDialog;
using OpenFileDialog = System.Windows.Forms.OpenFileDialog;
using DialogResult = System.Windows.Forms.DialogResult;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Provides operations for saving concentration measurement curves to a file and loading them into the device
    /// </summary>
    public class CMLoadCurveWidgetOperation : LoadCurveOperation
    {
        /// <summary>
        /// Reassigned on each Execute from the "SaveNloadCurveToAFile" control; it is null when
        /// that control is missing or is not a ProLinkProgressBar.
        /// </summary>
        private ProLinkProgressBar _ProLinkProgressBar;
        /// <summary>
        /// Only the save path sets this; it is kept so the status handler can stop it on failure
        /// and Dispose can stop it and detach the handler.
        /// </summary>
        private DeviceDataTransfer _Download;
        /// <summary>
        /// List of Items Required to Lock inside Widget window
        /// </summary>
        private string[] LockableItemList()
        {
            // A new array is built on each call and passed to EnableOrDisableItems, so the locked
            // items are the same whenever controls are locked or unlocked.
            return new string[]
                       {
                          "EnhancedDensityMode", 
                          "CurveNName_Str12",
                          "CurveNConcUnits_Str8",
                          "CurveNExtrapolationAlarmLimit",
                          "EnableDensityLowExtrapolation",
                          "EnableDensityHighExtrapolation",
                          "EnableTempLowExtrapolation",
                          "EnableTempHighExtrapolation",
                          "CurveNConcUnitsCode",
                          "CurveNSlopeTrim",
                          "CurveNOffsetTrim",
                          "ActiveCalculationCurve",
                          "MaxCurveFitOrder",
                          "CurveConfigurationIndex",
                          "EnableLockedEDCurves",
                          "CurveNRefTemp",
                          "CMCurveAutoSwitching",
                          "ConcentrationEquationSelection"
                       };
        }
        private readonly Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Overloaded Constructor
        /// </summary>
        /// <param name="deviceDataConfiguration"></param>
        public CMLoadCurveWidgetOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        /// <summary>
        /// Saves the curve to a file or loads a curve file into the device
        /// </summary>
        /// <returns>Returns boolean Object True or False</returns>
        public override bool Execute()
        {
           WriteHotItems();
            // Disable subscription of items in items collection
            _DeviceWidget.WidgetSubscription.Unsubscribe();

            // The progress bar is looked up here rather than in the constructor, so each run uses
            // whatever control the widget holds at that time.
            IProLinkControl control = _DeviceWidget.GetControl("SaveNloadCurveToAFile");
            _ProLinkProgressBar = control as ProLinkProgressBar;

            // "CMSaveToFile" selects the save-to-file path; any other operation value, including
            // an unexpected one, takes the load-from-file path.
            if (OperationDefinition.Value == "CMSaveToFile")
            {
                string filePath = string.Empty;
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                saveFileDialog.DefaultExt = "xml";
                saveFileDialog.Filter = "XML file (*.xml)|*.xml";
                saveFileDialog.RestoreDirectory = true;
                saveFileDialog.Title = "SaveAs";
                // The settings helper is keyed by the widget name and its result is cast back, so
                // it must return the same SaveFileDialog type that was passed in.
                saveFileDialog = (SaveFileDialog)ProLinkSettings.CreateOrSaveDialogPath(saveFileDialog, _DeviceWidget.Name, null);
                
                // Set after the path helper runs, so the default file name from resources is the
                // one the user sees.
                saveFileDialog.FileName = ResourceProvider.GetString("CurveSaveToFile");

                if (saveFileDialog.ShowDialog() == DialogResult.OK)
                {
                    filePath = saveFileDialog.FileName;
                    ProLinkSettings.DialogPathUpdate(_DeviceWidget.Name, saveFileDialog.FileName.ToString());
                    // The working directory is reset to the application path both here and after
                    // the dialog block, so it is restored whether the user confirms or cancels.
                    Directory.SetCurrentDirectory(ProLinkPath.ApplicationPath);
                    // Controls are locked before the transfer starts; _Download_DataTransferStatus
                    // unlocks them on failure or at 100 percent, not Execute.
                    EnableOrDisableAllControls(false);
                    GetUploadDownLoadItems(filePath);
                }

                Directory.SetCurrentDirectory(ProLinkPath.ApplicationPath);
                saveFileDialog.Dispose();
                saveFileDialog = null;
            }
            else
            {
                OpenFileDialog openFileDialog = new OpenFileDialog();
                string openFilePath = string.Empty;

                openFileDialog.Filter = "XML file (*.xml)|*.xml";

                // Unlike the save dialog, no default extension is set; the filter alone limits the
                // choice to .xml files.
                openFileDialog = (OpenFileDialog) ProLinkSettings.CreateOrSaveDialogPath(openFileDialog, _DeviceWidget.Name, null);
                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    openFilePath = openFileDialog.FileName;
                    ProLinkSettings.DialogPathUpdate(_DeviceWidget.Name, openFileDialog.FileName.ToString());
                    Directory.SetCurrentDirectory(ProLinkPath.ApplicationPath);

                    EnableOrDisableAllControls(false);

                    // SaveToDevice catches its own exceptions, so a bad file does not stop Execute
                    // from resubscribing below.
                    SaveToDevice(openFilePath);
                }
                Directory.SetCurrentDirectory(ProLinkPath.ApplicationPath);
            }

            // Enable subscription again unsubscribe items
            _DeviceWidget.WidgetSubscription.Subscribe();

            // True is returned even when the user cancels a dialog or the transfer fails.
            return true;
        }

        /// <summary>
        /// Retrieves the list of items
        /// </summary>
        /// <param name="filePath"></param>
        public void GetUploadDownLoadItems(string filePath)
        {
            // The children of this configuration section name every item that is written to the
            // file.
            Section cMUpDownSection = Device.NDDADeviceConfiguration.GetSection("cMCurveUpDownSection");

            // Only names are collected here; the transfer fills in the values it reads from the
            // device.
            ItemValueCollection valueDefinitions = GetItemValueCollection(cMUpDownSection.Children);

            IDeviceDataDownload deviceDataDownload = new LiveDeviceDataDownload(Device);
            IDeviceDataUpload deviceDataUpload = new XmlDeviceDataUpload(Device, ResourceProvider, filePath);

            _Download = new DeviceDataTransfer(deviceDataDownload, deviceDataUpload);
            // The handler is attached before Start so that no status report is missed.
            _Download.DataTransferStatus += _Download_DataTransferStatus;
            _Download.SetCollection(valueDefinitions);
            if (_ProLinkProgressBar != null)
            {
                _ProLinkProgressBar.Visible = true;
                // This disabled state is lifted by the status handler with "MatrixBtnEnabled" or
                // "SaveEnabled".
                _DeviceWidget.PublishState("MatrixBtnDisabled");
            }
            _Download.Start();
        }

        
        private void _Download_DataTransferStatus(TransferEventArgs transferStatus)
        {
            // A failure stops the transfer and unlocks the controls, but the method does not
            // return, so the progress update and the 100 percent check below still run.
            if(!StatusCode.IsGood(transferStatus.StatusCode))
            {
                _Download.Stop();
                // Dispatcher.Invoke runs the message box on the UI thread and waits for it, so the
                // unlock below follows the user closing it.
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>ProlinkMessageBox.Show(ResourceProvider.GetString("FailedToDownload"), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error)));
                EnableOrDisableAllControls(true);
                if (_ProLinkProgressBar != null) 
                {
                    _ProLinkProgressBar.Visible = false;
                    _DeviceWidget.PublishState("MatrixBtnEnabled");
                }
               
            }
            if (_ProLinkProgressBar != null)
            {
                _ProLinkProgressBar.UpdateProgressBarValue(transferStatus.PrecentCompleted);
            }
            // Completion is taken to be exactly 100 percent; any other value only moves the bar.
            if(transferStatus.PrecentCompleted == 100)
            {
                // Read after the transfer and used both for the lock choice and for which state is
                // published at the end.
                bool enableUpperMatrix = Device.ReadValue<bool>("EnableLockedEDCurves");
                // For the listed device type codes and for Gen5 devices (type 43 only when the
                // "IsOrionConnected" feature is off), controls follow EnableLockedEDCurves; other
                // devices are always fully unlocked.
                if ((Device.Identity.DeviceTypeCode == 36 || 
                    Device.Identity.DeviceTypeCode == 38 || 
                    Device.Identity.DeviceTypeCode == 42 ||
                    (Device.Identity.DeviceTypeCode == 43 && !Device.IsFeatureEnabled("IsOrionConnected")) ||
                    Device.Identity.DeviceTypeCode == 44 ||
                    Device.Identity.DeviceTypeCode == 50 ||
                    Device.Identity.DeviceTypeCode == 53 ||
                    Device.Identity.DeviceTypeCode == 54 ||
                    Device.Identity.DeviceTypeCode == 55 ||
                    Device.Identity.DeviceTypeCode == 59 || 
                    Device.Identity.DeviceTypeCode == 65 || 
                    Device.Identity.DeviceTypeCode == 22 ||
                    Device.Identity.DeviceTypeCode == 361 ||                    
                    Device.IsGen5Device ||                    
                    Device.Identity.DeviceTypeCode == 76 ||
                    Device.Identity.DeviceTypeCode == 78 ||
                    Device.Identity.DeviceTypeCode == 79 ||
                    Device.Identity.DeviceTypeCode == 82))                    
                {
                    // Example: with EnableLockedEDCurves true, everything stays locked except the
                    // ChangeCurve group and the three items enabled next, so the user can still
                    // switch or unlock curves.
                    EnableOrDisableAllControls(!enableUpperMatrix);
                    _DeviceWidget.EnableGroup("ChangeCurve");
                    _DeviceWidget.EnableItems("ActiveCalculationCurve", "CurveConfigurationIndex", "EnableLockedEDCurves");
                }
                else
                {
                    EnableOrDisableAllControls(true);
                }
                EnableDisableControls();
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => ProlinkMessageBox.Show(ResourceProvider.GetString("SaveCurve"), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Information)));
                _ProLinkProgressBar.Visible = false;
                // Locked curves publish "SaveEnabled" instead of "MatrixBtnEnabled".
                if (enableUpperMatrix)
                {
                    _DeviceWidget.PublishState("SaveEnabled");
                }
                else
                {
                    _DeviceWidget.PublishState("MatrixBtnEnabled");
                }
                // The bar is reset to zero so the next run starts empty.
                _ProLinkProgressBar.UpdateProgressBarValue(0);
            }
        }

        /// <summary>
        /// Stops the data transfer
        /// </summary>
        /// <param name="isDisposable"></param>
        protected override void Dispose(bool isDisposable)
        {
           
            // Only the save transfer is tracked here; the uploader created by SaveToDevice is not
            // stopped by Dispose.
            if (_Download != null)
            {
                _Download.Stop();
                _Download.DataTransferStatus -= _Download_DataTransferStatus;
            }
        }

        /// <summary>
        /// Save the data to  device
        /// </summary>
        /// <param name="openFilePath"></param>
        public void SaveToDevice(string openFilePath)
        {
            try
            {
                ProLink.Core.Configuration.Section cMUpDownSection = Device.NDDADeviceConfiguration.GetSection("cMCurveUpDownSection");

                ProLink.Core.ItemValueCollection individualItemsxmlValues = new ProLink.Core.ItemValueCollection();

                ProLink.Core.Configuration.Configuration xmlConfig = new ProLink.Core.Configuration.Configuration();

                // A missing or malformed file throws here and lands in the catch below, which
                // shows the CM error message and unlocks the controls.
                xmlConfig.Load(openFilePath);

                Section xmlCMUpDownSection = xmlConfig.GetSection("dataValueSection");

                // Only ItemValueDefinition children of "dataValueSection" are read, each as a name
                // and value pair.
                foreach (ItemValueDefinition itemValuedefinition in xmlCMUpDownSection.Children.OfType<ItemValueDefinition>())
                {
                    individualItemsxmlValues.Add(new ItemValue(itemValuedefinition.Name, itemValuedefinition.Value));
                }
         
                CMCurveUploder cMCurveUploader = new CMCurveUploder(Device, _ProLinkProgressBar, _DeviceWidget);

                cMCurveUploader.Finished += uploadPIIICurve_Finished;
                _ProLinkProgressBar.Visible = true;
                _DeviceWidget.PublishState("MatrixBtnDisabled");

                // Each map value is an item name; only names that exist in the file are copied,
                // and the rest are left out of individualItems.
                foreach (KeyValuePair<int, string> itemIndex in cMCurveUploader._IndividualItemsMap)
                {
                    // individual items like Name, Units and Slope and Offset values
                    if (individualItemsxmlValues.Contains(itemIndex.Value))
                    {
                        cMCurveUploader.individualItems.Add(new ItemValue(individualItemsxmlValues[itemIndex.Value]));
                    }
                }

                // Temperature rows run over six indices while item names are 1-based, so tempIndex
                // 0 reads "CurveTemperatureIndex1Value"; an entry missing from the file leaves
                // that array slot as the uploader holds it.
                for (int tempIndex = 0; tempIndex < 6; tempIndex++)
                {
                    // 5x5 Temp Curve items
                    string tempIndexItemName = string.Format("CurveTemperatureIndex{0}Value", tempIndex + 1);
                    if (individualItemsxmlValues.Contains(tempIndexItemName))
                        cMCurveUploader.CurveN5x5TemperatureXValue[tempIndex] = individualItemsxmlValues[tempIndexItemName].Value;

                    // 5x1 Temp Curve items 
                    tempIndexItemName = string.Format("ConcentrationPercentageValue{0}", tempIndex + 1);
                    if (individualItemsxmlValues.Contains(tempIndexItemName))
                        cMCurveUploader.Curven5x1ConcentrationY[tempIndex] = individualItemsxmlValues[tempIndexItemName].Value;

                    tempIndexItemName = string.Format("DensityAtConcentrationYValue{0}", tempIndex + 1);
                    if (individualItemsxmlValues.Contains(tempIndexItemName))
                        cMCurveUploader.Curven5x1DensityAtConcentrationY[tempIndex] = individualItemsxmlValues[tempIndexItemName].Value;
                }

                // 5x5 Concentration Curve Items
                for (int concIndex = 0; concIndex < 5; concIndex++)
                {
                    // Concentration columns cover five indices, e.g. concIndex 4 reads
                    // "CurveConcentrationIndex5Value".
                    string ItemName = string.Format("CurveConcentrationIndex{0}Value", concIndex + 1);
                    if (individualItemsxmlValues.Contains(ItemName))
                        cMCurveUploader.Curven5x5ConcentrationY[concIndex] = individualItemsxmlValues[ItemName].Value;

                    
                }

                for (int tempIndex = 0; tempIndex < 6; tempIndex++)
                {
                    for (int concIndex = 0; concIndex < 5; concIndex++)
                    {
                        // Example: tempIndex 2 and concIndex 0 read
                        // "CurveTemperature3Concentration1" into cell [2,0] of the density grid.
                        string ItemName = string.Format("CurveTemperature{0}Concentration{1}", tempIndex + 1, concIndex + 1);
                        if (individualItemsxmlValues.Contains(ItemName))
                            cMCurveUploader.CurveN5x5DensityAtTempXConcY[tempIndex, concIndex] = individualItemsxmlValues[ItemName].Value;

                    }
                }

                // Completion is reported through uploadPIIICurve_Finished; the state published
                // next follows right after Execute returns.
                cMCurveUploader.Execute();
                _DeviceWidget.PublishState("MatrixBtnEnabled");
            }

            catch (Exception exp)
            {
                // Any exception in parsing, mapping or the upload call ends up here and undoes the
                // lock and the progress display.
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => ProlinkMessageBox.Show(ResourceProvider.GetString("PLIIIErrorNote_CM"), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error)));
                EnableDisableControls();
                EnableOrDisableAllControls(true);
                _ProLinkProgressBar.Visible = false;
                _DeviceWidget.PublishState("MatrixBtnEnabled");
                log.Debug("Error occured while CM curve load", exp);
            }
        }
        
        /// <summary>
        /// IsLoaded chooses both the resource message ("LoadCurve" or "FailedToUpload") and the
        /// icon, so success and failure show matching text and image.
        /// </summary>
        private void uploadPIIICurve_Finished(LoadPIITransferEventArgs transferStatus)
        {
            string loadCurveStatus = transferStatus.IsLoaded ? "LoadCurve" : "FailedToUpload";
            MessageBoxImage icon = transferStatus.IsLoaded ? MessageBoxImage.Information : MessageBoxImage.Error;
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => ProlinkMessageBox.Show(ResourceProvider.GetString(loadCurveStatus), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, icon)));
            _ProLinkProgressBar.Visible = false;
            
            _DeviceWidget.PublishState("MatrixBtnEnabled");
            _ProLinkProgressBar.UpdateProgressBarValue(0);
            EnableDisableControls();
            EnableOrDisableAllControls(true);
            // The curve name is refreshed last, after the controls are unlocked.
            UpdateCurveName();
        }
        /// <summary>
        /// Enabel disable the controls
        /// </summary>
        /// <param name="isEnable"></param>
        private void EnableOrDisableAllControls(bool isEnable)
        {
            // One flag drives every lockable item and every group below, so locking and unlocking
            // always cover the same set.
            _DeviceWidget.EnableOrDisableItems(isEnable, LockableItemList());
            _DeviceWidget.EnableOrDisableGroups(
                             isEnable,
                             "LowerMatrix",
                             "UpperMatrix",
                             "ResetAllCurve",
                             "SaveToFile",
                             "SaveToDevice",
                             "ChangeCurve",
                             "ConvertFile",
                             "DeriveVariableApply",
                             "AdditionalConfigApply",
                             "MatrixDataApply",
                             "TempSourceApply",
                             "RestoreDeviceConfigFile"
                         );

            // The non-short-circuit & means the mode check always runs; the two SG water items are
            // enabled only when enabling and EnhancedDensityMode is 2, 4, 6 or 8, and are disabled
            // in every other case.
            if (_DeviceWidget.IsValuesEqualsTo("EnhancedDensityMode", 2, 4, 6, 8) & isEnable)
            {
                _DeviceWidget.EnableItems(
                    "CurveNSGWaterRefTemp",
                    "CurveNSGWaterRefDensity"
                    );
            }
            else
            {

                _DeviceWidget.DisableItems(
                    "CurveNSGWaterRefTemp",
                    "CurveNSGWaterRefDensity"
                    );
            }
        }

        /// <summary>
        /// Turns each ElementDefinition child into an ItemValue holding only its name, with no
        /// value yet; other element kinds are skipped.
        /// </summary>
        private ItemValueCollection GetItemValueCollection(ReadOnlyObservableConfigurationElementCollection elementCollection)
        {
            ItemValueCollection valueDefinitions = new ItemValueCollection();
            foreach (ElementDefinition itemDefinition in elementCollection.OfType<ElementDefinition>())
            {              
                ItemValue itemVal = new ItemValue(itemDefinition.Name);
                valueDefinitions.Add(itemVal);
            }
            return valueDefinitions;
        }
    }
}
