/*
 * Loads a CM curve from a user-chosen XML file into the device. Execute stops the widget
 * subscription, writes pending hot items and opens a file dialog; for supported devices it locks
 * the curve controls and starts LoadData on a background thread. LoadData first writes NaN to
 * seven concentration-6 items and then writes each value from the file's data section, sleeping
 * after each write and updating the progress bar. It hands a pass flag to
 * uploadPIIICurve_Finished, which resubscribes, reports the result and unlocks the controls.
 * GetUploadDownLoadItems builds a DeviceDataTransfer instead, and that transfer's progress arrives
 * in _Download_DataTransferStatus.
 */
using NLog;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Core.UI;
using ProLink.Core.Util;
using ProLink.MessageBox;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using MessageBoxButtons = ProLink.MessageBox.MessageBoxButtons;

namespace ProLink.DeviceUI
{
    public class CMCurveLoadWidgetOperation : LoadCurveOperation
    {
        #region Private Fields
        /// <summary>
        /// Used from both the UI thread and the loader thread; LoadData assigns it again from the
        /// same control that Execute looks up.
        /// </summary>
        private ProLinkProgressBar _ProLinkProgressBar;
        /// <summary>
        /// Assigned only in GetUploadDownLoadItems; the status callback stops it when communication
        /// status is 1.
        /// </summary>
        private DeviceDataTransfer _Download;
        /// <summary>
        /// Names of the items that EnableOrDisableAllControls locks at the start of a load and
        /// unlocks at the end; an item missing from this list stays editable during a load.
        /// </summary>
        private string[] LockableItemList()
        {
            string[] itemList = new string[] { 
            "EnhancedDensityMode", "CurveNName_Str12", "CurveNConcUnits_Str8", 
            "TemparatureSource", "TemparatureSource_Gen5", "ExternalTemperatureInput", "TemperaturePollingSlot", "PollingControlCode1", "PollingTag1_Str8", "PollingControlCode2","PollingTag2_Str8","Apply", 
            "CurveNRefTemp", "CurveNExtrapolationAlarmLimit", "EnableDensityLowExtrapolation", "EnableDensityHighExtrapolation", "EnableTempLowExtrapolation","EnableTempHighExtrapolation" ,"CurveNConcUnitsCode", "CurveNSlopeTrim", "CurveNOffsetTrim",
            "ActiveCalculationCurve","MaxCurveFitOrder","EnableLockedEDCurves", "CurveConfigurationIndex", "CMCurveAutoSwitching"
            , "ConcentrationEquationSelection"
            };

            return itemList;
        }

        /// <summary>
        /// Full path of the chosen file, set in Execute before the thread starts and read by
        /// LoadData.
        /// </summary>
        private string openFilePath = string.Empty;
        /// <summary>
        /// The thread running LoadData; the communication-failure handlers in LoadData try to abort
        /// it through this field.
        /// </summary>
        private Thread thread;

        /// <summary>
        /// Static, so it is shared by all instances and keeps its value between loads. It starts as
        /// Cancel, which lets the first communication-failure box appear. Each later box is
        /// suppressed only when the stored result is Yes or None.
        /// </summary>
        private static MessageBoxResults concMessageBox = MessageBoxResults.Cancel;

        private readonly Logger log = LogManager.GetCurrentClassLogger();

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// loading the CM curve
        /// </summary>
        /// <param name="deviceDataConfiguration">The device data configuration.</param>
        public CMCurveLoadWidgetOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        #endregion Public Constructors




        public override bool Execute()
        {
            // Live updates stay off for the whole load; each branch below that starts no load
            // subscribes again, and the load paths subscribe again when they end.
            _DeviceWidget.WidgetSubscription.Unsubscribe();
            WriteHotItems();
            IProLinkControl pLIIIControl = _DeviceWidget.GetControl("SaveNloadCurveToAFile");
            _ProLinkProgressBar = pLIIIControl as ProLinkProgressBar;
            OpenFileDialog open_File_Dialog = new OpenFileDialog();
            open_File_Dialog.Filter = "XML file (*.xml) |*.xml";
            // The dialog's starting folder comes from the saved setting for this widget's name,
            // and the chosen path is saved back under the same name.
            open_File_Dialog = (OpenFileDialog)ProLinkSettings.CreateOrSaveDialogPath(open_File_Dialog, base._DeviceWidget.Name);
            
            if (open_File_Dialog.ShowDialog() == DialogResult.OK)
            {
                // The file dialog can change the process working directory, so it is reset here
                // and again before Execute returns.
                Directory.SetCurrentDirectory(ProLinkPath.ApplicationPath);
                openFilePath = open_File_Dialog.FileName;
                ProLinkSettings.DialogPathUpdate(base._DeviceWidget.Name, open_File_Dialog.FileName.ToString());

                // A load runs only for the listed device type codes, Gen5 devices, either of the
                // two enabled features, or a core processor revision above 12; any other device
                // gets a message and its subscription back.
                if (this.Device.Identity.DeviceTypeCode == 0x3d || Device.IsGen5Device || this.Device.Identity.DeviceTypeCode == 0x28 || this.Device.IsFeatureEnabled("IsECPConnected") || this.Device.IsFeatureEnabled("Is8XX") || IsCoreProcessor() || this.Device.Identity.DeviceTypeCode == 0x4c || this.Device.Identity.DeviceTypeCode == 0x4e || this.Device.Identity.DeviceTypeCode == 0x4f || this.Device.Identity.DeviceTypeCode == 0x52)
                {
                    // Controls are locked before the thread starts; LoadData, its failure handlers
                    // or uploadPIIICurve_Finished unlock them.
                    EnableOrDisableAllControls(false);
                    // Returns as soon as the thread starts, so Execute returns true whatever the
                    // load's outcome.
                    SaveToDevice();
                }
                else
                {
                    ProlinkMessageBox.Show(ResourceProvider.GetString("NOECPConnected"), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Hand);
                    _DeviceWidget.WidgetSubscription.Subscribe();
                }
            }
            else
            {
                _DeviceWidget.WidgetSubscription.Subscribe();
            }

            Directory.SetCurrentDirectory(ProLinkPath.ApplicationPath);
            return true;

        }


        /// <summary>
        /// True for revision 13 and above; revision 12 gives false.
        /// </summary>
        private bool IsCoreProcessor()
        {
            if (_DeviceWidget.Device.GetCPRevision() > 12)
                return true;
            return false;
        }

        /// <summary>
        /// Pairs LiveDeviceDataDownload for this device with XmlDeviceDataUpload for filePath. The
        /// items come from cMCurveUpDownSection. Status reports come back through
        /// _Download_DataTransferStatus.
        /// </summary>
        public void GetUploadDownLoadItems(string filePath)
        {
            Section uploadSection = Device.NDDADeviceConfiguration.GetSection("cMCurveUpDownSection");
            ItemValueCollection elementValueCollection = GetItemValueCollection(uploadSection.Children);
            IDeviceDataDownload live = new LiveDeviceDataDownload(this.Device);
            IDeviceDataUpload upload = new XmlDeviceDataUpload(this.Device, ResourceProvider, filePath);
            _Download = new DeviceDataTransfer(live, upload);
            _Download.DataTransferStatus += new DataTransferStatusDelegate(_Download_DataTransferStatus);
            // The collection holds only the section's item names, one ItemValue each, with no
            // values set.
            _Download.SetCollection(elementValueCollection);

            if (_ProLinkProgressBar != null)
            {
                _ProLinkProgressBar.Visible = true;
                base._DeviceWidget.PublishState("MatrixBtnDisabled");
            }
            _Download.Start();
        }

        private void EnableOrDisableAllControls(bool isEnable)
        {
            if (_DeviceWidget == null)
            {
                log.Error("LoadCurveOperation :: EnableOrDisableAllControls : _DeviceWidget is Null");
                return;
            }
            else
            {

                _DeviceWidget.EnableOrDisableItems(isEnable,LockableItemList());
                _DeviceWidget.EnableOrDisableGroups(isEnable, "LowerMatrix", "UpperMatrix", "ResetAllCurve", "SaveToFile", "SaveToDevice", "ChangeCurve",
                    "ConvertFile", "DeriveVariableApply", "AdditionalConfigApply", "MatrixDataApply", "TempSourceApply");
            }


            // The water-reference items follow their own rule: they are enabled only when
            // unlocking and EnhancedDensityMode is 2, 4, 6 or 8; locking, or any other mode,
            // disables them.
            if (_DeviceWidget.IsValuesEqualsTo("EnhancedDensityMode", new Int32[] { 2, 4, 6, 8 }) && isEnable)
                _DeviceWidget.EnableItems("CurveNSGWaterRefTemp", "CurveNSGWaterRefDensity");
            else
                _DeviceWidget.DisableItems("CurveNSGWaterRefTemp", "CurveNSGWaterRefDensity");

        }

        /// <summary>
        /// Runs once for each status report from the transfer; a failed item is only logged and
        /// does not stop the transfer.
        /// </summary>
        private void _Download_DataTransferStatus(TransferEventArgs transferStatus)
        {
            if (StatusCode.IsGood(transferStatus.StatusCode) == false)
                log.Error("Failed to save an item during CM Curve Save to file");
            // Communication status 1 ends the transfer. The user is told on the UI thread, and
            // controls, progress bar, button state and subscription are restored.
            if (base.Device.DataSource.GetCommunicationStatus() == 1)
            {
                _Download.Stop();

                System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                   ProlinkMessageBox.Show(ResourceProvider.GetString("FailedToDownload"), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Hand)));
                EnableOrDisableAllControls(true);
                if (_ProLinkProgressBar != null)
                {
                    _ProLinkProgressBar.Visible = false;
                    base._DeviceWidget.PublishState("MatrixBtnEnabled");
                }

                this._DeviceWidget.WidgetSubscription.Subscribe();

            }
            if (_ProLinkProgressBar != null)
                _ProLinkProgressBar.UpdateProgressBarValue(transferStatus.PrecentCompleted);
            // At 100 percent the save is reported on the UI thread and controls, buttons and
            // subscription are restored.
            if (transferStatus.PrecentCompleted == 100)
            {
                EnableOrDisableAllControls(true);
                EnableDisableControls();
                System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                   ProlinkMessageBox.Show(ResourceProvider.GetString("SaveCurve"), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Asterisk)));
                _ProLinkProgressBar.Visible = false;
                base._DeviceWidget.PublishState("MatrixBtnEnabled");

                this._DeviceWidget.WidgetSubscription.Subscribe();

            }
        }

       

        /// <summary>
        /// LoadData runs off the UI thread so the UI thread can show progress; IsBackground keeps
        /// this thread from holding the process open.
        /// </summary>
        public void SaveToDevice()
        {
            thread = new Thread(new ThreadStart(LoadData));
            thread.IsBackground = true;
            thread.Start();
        }



        private void LoadData()
        {
            try
            {
                // Progress is shown as counter / maximumValue * 100; the starting value of 64 is
                // replaced below, once the file has been read.
                float progressBarValue = 0.0f;
                float maximumValue = 64.0f;
                IProLinkControl pLIIIControl = _DeviceWidget.GetControl("SaveNloadCurveToAFile");
                _ProLinkProgressBar = pLIIIControl as ProLinkProgressBar;
                // Pause after each write: 650 ms below software revision 34, otherwise 100 ms. For
                // example, 20 file items with no concentration-6 names at revision 30 make 27
                // pauses, about 17.6 s.
                int cmMatrixUpSpeedDelay = this._DeviceWidget.Device.Identity.SoftwareRevision < 34 ? 650 : 100;
                Section uploadSection = Device.NDDADeviceConfiguration.GetSection("cMCurveUpDownSection");
                Configuration uploadedConfiguration = new Configuration();
                // Any exception from here on reaches the catch below, which shows
                // PLIIIErrorNote_CM and restores the controls.
                uploadedConfiguration.Load(openFilePath);
                Section uploadedSection = uploadedConfiguration.GetSection("dataValueSection");
                // The file's item count plus the seven NaN writes; for example, 43 items give a
                // maximum of 50.
                maximumValue = (uploadedSection.Children).Count + 7;  //7-concentration count

                _ProLinkProgressBar.Visible = true;
                _DeviceWidget.PublishState("MatrixBtnDisabled");

                // These same names are skipped in the file loop below, so after a load they hold
                // NaN whatever the file contains.
                string[] concentrationNameArray = new string[] { "CurveTemperature1Concentration6", "CurveTemperature2Concentration6", "CurveTemperature3Concentration6", "CurveTemperature4Concentration6", "CurveTemperature5Concentration6", "CurveTemperature6Concentration6", "CurveConcentrationIndex6Value" };

                foreach (string concentrationName in concentrationNameArray)
                {
                    NDDADataItemDefinition nDDADataItemDefinition = Device.GetDataItemDefinition(concentrationName) as NDDADataItemDefinition;
                    if (nDDADataItemDefinition != null)
                    {
                        object valueToWrite = null;
                        // NaN is converted to each item's native data type before the write.
                        LanguageNeutralConvertor.ConvertValueToNativeType(nDDADataItemDefinition.DataType, double.NaN, out valueToWrite);
                        if (StatusCode.IsGood(Device.Write(concentrationName, valueToWrite)) == false)
                            log.Error("Failed to write value in CM Matrix screen" + concentrationName + " NaN");
                        // On status 1 the UI thread restores the controls, shows the error and
                        // tries to abort the loader thread.
                        if (base.Device.DataSource.GetCommunicationStatus() == 1)
                        {

                            System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                            {
                                _ProLinkProgressBar.Visible = false;
                                base._DeviceWidget.PublishState("MatrixBtnEnabled");
                                _ProLinkProgressBar.UpdateProgressBarValue(0);
                                EnableDisableControls();
                                EnableOrDisableAllControls(true);

                                this._DeviceWidget.WidgetSubscription.Subscribe();
                                ProlinkMessageBox.Show(ResourceProvider.GetString("LoadMatrixFailedCommunicationError"), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Hand);
                                try
                                {
                                    if (thread != null)
                                        thread.Abort();
                                }
                                catch (Exception exe)
                                {
                                    log.Info(ResourceProvider.GetString("LoadMatrixFailedCommunicationError"), exe);
                                }
                            }));

                        }
                    }
                    // The counter advances for every listed name, written or not; with a maximum
                    // of 50, the first step shows 1/50*100 = 2.
                    _ProLinkProgressBar.UpdateProgressBarValue(Convert.ToInt32((++progressBarValue / maximumValue) * 100));

                    System.Threading.Thread.Sleep(cmMatrixUpSpeedDelay);
                }

                bool passStatus = true;
                // OfType skips children that are not ItemValueDefinition, but those children still
                // count in maximumValue.
                foreach (ItemValueDefinition element in (uploadedSection.Children).OfType<ItemValueDefinition>())
                {
                    if (element.Name == "CurveTemperature1Concentration6" || element.Name == "CurveTemperature2Concentration6" || element.Name == "CurveTemperature3Concentration6" || element.Name == "CurveTemperature4Concentration6" || element.Name == "CurveTemperature5Concentration6" || element.Name == "CurveTemperature6Concentration6" || element.Name == "CurveConcentrationIndex6Value")
                    {
                        // A concentration-6 name skips its write and sets the maximum to the child
                        // count minus one; for example, 43 children change it from 50 to 42.
                        maximumValue = uploadedSection.Children.Count - 1;
                    }
                    else
                    {
                        NDDADataItemDefinition nDDADataItemDefinition = Device.GetDataItemDefinition(element.Name) as NDDADataItemDefinition;
                        if (nDDADataItemDefinition != null)
                        {
                            object valueToWrite = null;
                            // The file value is converted to the item's native type. Items the
                            // device does not define are skipped but still advance the progress.
                            LanguageNeutralConvertor.ConvertValueToNativeType(nDDADataItemDefinition.DataType, element.Value, out valueToWrite);
                            if (StatusCode.IsGood(Device.Write(element.Name, valueToWrite)) == false)
                                log.Error("Failed to write value in CM Matrix screen" + element.Name + " " + element.Value);
                            if (base.Device.DataSource.GetCommunicationStatus() == 1)
                            {

                                System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                                {
                                    _ProLinkProgressBar.Visible = false;
                                    base._DeviceWidget.PublishState("MatrixBtnEnabled");
                                    _ProLinkProgressBar.UpdateProgressBarValue(0);
                                    EnableDisableControls();
                                    EnableOrDisableAllControls(true);

                                    this._DeviceWidget.WidgetSubscription.Subscribe();

                                    // The box appears only when the stored result is neither Yes
                                    // nor None, and passStatus turns false only when the box
                                    // appears.
                                    if (concMessageBox != MessageBoxResults.Yes && concMessageBox != MessageBoxResults.None)
                                    {
                                        concMessageBox = ProlinkMessageBox.Show(ResourceProvider.GetString("LoadMatrixFailedCommunicationError"), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Hand);
                                        passStatus = false;
                                    }
                                    try
                                    {
                                        if (thread != null)
                                            thread.Abort();
                                    }
                                    catch (Exception exe)
                                    {
                                        log.Info(ResourceProvider.GetString("LoadMatrixFailedCommunicationError"), exe);
                                    }

                                }));


                            }

                        }
                        _ProLinkProgressBar.UpdateProgressBarValue(Convert.ToInt32((++progressBarValue / maximumValue) * 100));
                        System.Threading.Thread.Sleep(cmMatrixUpSpeedDelay);
                    }
                }
                // Normal end: the bar is hidden and reset, the pass flag is reported, the buttons
                // are enabled and the widget is refreshed asynchronously.
                _ProLinkProgressBar.Visible = false;
                _ProLinkProgressBar.UpdateProgressBarValue(0);
                uploadPIIICurve_Finished(passStatus);
                base._DeviceWidget.PublishState("MatrixBtnEnabled");

                _DeviceWidget.RefreshAsync();
            }
            catch (Exception ex)
            {
                // The message text comes from ResourceProvider, so no box is shown without it.
                if (ResourceProvider != null)
                    System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                   ProlinkMessageBox.Show(ResourceProvider.GetString("PLIIIErrorNote_CM"), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Hand)));

                // With no widget nothing can be restored, and the method returns before the
                // exception is logged.
                if (_DeviceWidget == null)
                {
                    log.Error("LoadCurveOperation :: LoadData() :_DeviceWidget is Null");
                    return;
                }
                else
                {
                    EnableDisableControls();
                    EnableOrDisableAllControls(true);
                    _ProLinkProgressBar.Visible = false;

                    base._DeviceWidget.PublishState("MatrixBtnEnabled");
                    _ProLinkProgressBar.UpdateProgressBarValue(0);
                    this._DeviceWidget.WidgetSubscription.Subscribe();
                }
                log.Debug("Error occured while CM curve load", ex);
            }
        }

        /// <summary>
        /// Called from the loader thread. It picks LoadCurve with an Information icon or
        /// FailedToUpload with an Error icon, shows the box on the UI thread, restores the controls
        /// and finally updates the curve name.
        /// </summary>
        private void uploadPIIICurve_Finished(bool transferStatus)
        {
            this._DeviceWidget.WidgetSubscription.Subscribe();

            string loadCurveStatus = transferStatus ? "LoadCurve" : "FailedToUpload";
            MessageBoxImage icon = (transferStatus == true) ? MessageBoxImage.Information : MessageBoxImage.Error;
            System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
               ProlinkMessageBox.Show(ResourceProvider.GetString(loadCurveStatus), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, icon)));
            _ProLinkProgressBar.Visible = false;
            base._DeviceWidget.PublishState("MatrixBtnEnabled");
            _ProLinkProgressBar.UpdateProgressBarValue(0);
            EnableDisableControls();
            EnableOrDisableAllControls(true);
            this.UpdateCurveName();
        }
        /// <summary>
        /// Adds one ItemValue per ElementDefinition child and skips other child types; an empty
        /// collection gives an empty result.
        /// </summary>
        private ItemValueCollection GetItemValueCollection(ReadOnlyObservableConfigurationElementCollection elementCollection)
        {
            ItemValueCollection collection = new ItemValueCollection();
            foreach (ElementDefinition element in elementCollection.OfType<ElementDefinition>())
            {
                ItemValue elementValue = new ItemValue(element.Name);
                collection.Add(elementValue);
            }

            return collection;
        }

    }
}
