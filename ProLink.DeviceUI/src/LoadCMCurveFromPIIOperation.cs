/*
 * Lets the user pick a curve file and checks that the connected device can take it. The file is
 * then parsed into an OrionCMCurveUploder, whose upload is started. Execute stops device polling,
 * shows the file dialog, runs the device check, locks the curve controls and calls
 * UploadProLinkIIFormat. That method reads the file line by line in a fixed order into the
 * uploader's fields and starts it. uploadPIICurve_Finished restores polling, shows the result and
 * unlocks the controls. Polling is also restored on cancel, on an unsupported device, and when
 * parsing throws.
 */
using NLog;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.Core.Util;
using ProLink.MessageBox;
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Threading;
using MessageBoxButtons = ProLink.MessageBox.MessageBoxButtons;

namespace ProLink.DeviceUI
{
    public class LoadCMCurveFromPIIOperation : LoadCurveOperation, IOperation
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        public LoadCMCurveFromPIIOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        { }

        /// <summary>
        /// Taken from the SaveNloadCurveToAFile control; the as cast leaves it null when that
        /// control is not a ProLinkProgressBar.
        /// </summary>
        ProLinkProgressBar _ProLinkProgressBar;
        
        /// <summary>
        /// Replaced on each upload; the field keeps the latest uploader so Dispose can release it
        /// and detach the handler.
        /// </summary>
        OrionCMCurveUploder curveUploader;
        /// <summary>
        /// Shows the active curve as its one-based position and its name, e.g. index 2 and name
        /// "Brine" give "3 Brine"; a failed read is logged and leaves the display as it was.
        /// </summary>
        private void UpdateCurveName()
        {
            try
            {
                int curveConfIndex = Device.ReadValue<int>("CurveConfigurationIndex");
                string curveName = Device.ReadValue<string>("CurveNName_Str12");
                _DeviceWidget.SetValue("ActiveEDCurveName", (++curveConfIndex) + " " + curveName);
                // Matches the "MatrixBtnDisabled" state published when the upload began.
                _DeviceWidget.PublishState("MatrixBtnEnabled");
            }
            catch (Exception ex) { log.Error("Exception Captured", ex); }
        }

        /// <summary>
        /// Item names locked during an upload and unlocked after it; EnableOrDisableAllControls
        /// passes the whole list to the widget in one call.
        /// </summary>
        private string[] LockableItemList()
        {   
            return new string[]{"EnhancedDensityMode", "CurveNName_Str12", "CurveNConcUnits_Str8", "TemparatureSource", "TemparatureSource_Gen5", 
                                "ExternalTemperatureInput", "TemperaturePollingSlot", "PollingControlCode1", 
                                "PollingTag1_Str8", "PollingControlCode2", "PollingTag2_Str8", "Apply",
                                "CurveNExtrapolationAlarmLimit","EnableDensityLowExtrapolation","EnableDensityHighExtrapolation",
                                "EnableTempLowExtrapolation","EnableTempHighExtrapolation","CurveNConcUnitsCode",
                                "CurveNSlopeTrim","CurveNOffsetTrim","ActiveCalculationCurve","MaxCurveFitOrder","CurveNRefTemp",
                                "EnableLockedEDCurves","CurveConfigurationIndex","CMCurveAutoSwitching","ConcentrationEquationSelection"};  
        }

        /// <summary>
        /// Polling is unsubscribed here and resubscribed in uploadPIICurve_Finished, so it stays
        /// off for the whole background upload; when no upload starts it is resubscribed at once.
        /// </summary>
        public override bool Execute()
        {
            _DeviceWidget.WidgetSubscription.Unsubscribe();
            WriteHotItems();
           
            IProLinkControl fileBtn = _DeviceWidget.GetControl("SaveNloadCurveToAFile");
            _ProLinkProgressBar = fileBtn as ProLinkProgressBar;
            
            var openFileDlg = new OpenFileDialog();
            String filePath = string.Empty;
            openFileDlg.Filter = "EDF file (*.edf)|*.edf";
            // The dialog is passed through ProLinkSettings, keyed by the widget name, and the
            // returned dialog is the one shown.
            openFileDlg = (OpenFileDialog)ProLinkSettings.CreateOrSaveDialogPath(openFileDlg, _DeviceWidget.Name);
            System.Windows.Forms.DialogResult result = openFileDlg.ShowDialog();
            // Cancel or close leaves nothing to upload, so polling resumes here.
            if (result != System.Windows.Forms.DialogResult.OK)
                _DeviceWidget.WidgetSubscription.Subscribe();
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                filePath = openFileDlg.FileName;
                // Records the chosen path under the same widget name that CreateOrSaveDialogPath
                // was given.
                ProLinkSettings.DialogPathUpdate(_DeviceWidget.Name, openFileDlg.FileName.ToString());
                // Resets the process working directory to the application folder, which the file
                // dialog can change.
                Directory.SetCurrentDirectory(ProLinkPath.ApplicationPath);
                
                // The upload goes ahead only for a Gen5 device, one of the listed device type
                // codes, a device with the IsECPConnected or Is8XX feature, or a core processor
                // revision above 12. Any other device gets an error message instead.
                if ((Device.Identity.DeviceTypeCode == (int)DeviceType.OrionCM) ||
                    (Device.IsGen5Device) ||
                    (Device.Identity.DeviceTypeCode == (int)DeviceType.OrionFvM) ||
                    (Device.IsFeatureEnabled("IsECPConnected")) ||
                    (Device.IsFeatureEnabled("Is8XX")) ||
                    (IsCoreProcessor()) ||
                    (Device.Identity.DeviceTypeCode == (int)DeviceType.PremierDM) || 
                    (Device.Identity.DeviceTypeCode == (int)DeviceType.PremierVM) ||
                    (Device.Identity.DeviceTypeCode == (int)DeviceType.PremierVMCeramic) ||
                    (Device.Identity.DeviceTypeCode == (int)DeviceType.PremierVMHastelloy)
                    )
                {
                    // Controls are locked before the upload starts; they are unlocked by
                    // uploadPIICurve_Finished or by the catch in UploadProLinkIIFormat.
                    EnableOrDisableAllControls(false);
                    UploadProLinkIIFormat(filePath);
                }
                else
                {
                    _DeviceWidget.WidgetSubscription.Subscribe();
                    ProlinkMessageBox.Show(ResourceProvider.GetString("NOECPConnected"), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);
                }
                
            }
           
            // Runs on every path, including cancel. Execute returns true whatever the outcome, and
            // results reach the user through message boxes.
            Directory.SetCurrentDirectory(ProLinkPath.ApplicationPath);
            return true;
        }

        private bool IsCoreProcessor()
        {
            // A revision of 13 or more counts as a core processor, e.g. 13 gives true and 12 gives
            // false.
            if (_DeviceWidget.Device.GetCPRevision() > 12)
                return true;

            return false;
        }

        protected override void Dispose(bool isDisposable)
        {
            // Nothing to release when no upload was ever started.
            if (curveUploader != null)
            {
                curveUploader.Dispose();
                curveUploader.Finished -= uploadPIICurve_Finished;
            }
        }

        private void EnableOrDisableAllControls(bool isEnable)
        {
            _DeviceWidget.EnableOrDisableItems(isEnable, LockableItemList());
            _DeviceWidget.EnableOrDisableGroups(isEnable, new string[] { "LowerMatrix", "UpperMatrix", "ResetAllCurve", "SaveToFile", "SaveToDevice", 
                                                                    "ConvertFile", "ConvertFile","DeriveVariableApply", "AdditionalConfigApply", "MatrixDataApply", 
                                                                    "TemparatureSource", "TempSourceApply",  "RestoreDeviceConfigFile" });

            // The water reference items unlock only when enabling and EnhancedDensityMode reads 2,
            // 4, 6 or 8; in every other case, including while locking, they are disabled.
            if (_DeviceWidget.IsValuesEqualsTo<int>("EnhancedDensityMode", new int[]{2,4,6,8}) && isEnable)
                _DeviceWidget.EnableItems(new string[] { "CurveNSGWaterRefTemp", "CurveNSGWaterRefDensity"});
            else 
                _DeviceWidget.DisableItems(new string[] { "CurveNSGWaterRefTemp", "CurveNSGWaterRefDensity" });
        }


        /// <summary>
        /// Reads the file's lines in this fixed order: nine individual items, then six rows of five
        /// densities each followed by a temperature, then six groups of concentration values, then
        /// one last individual item. Only individual-item lines use their address; every other
        /// value goes to the slot given by its position in the file.
        /// </summary>
        public void UploadProLinkIIFormat(string filePath)
        {
            try
            {
                curveUploader = new OrionCMCurveUploder(Device, _ProLinkProgressBar, _DeviceWidget);
                // Hooked before the upload is started, so no outcome can be raised before the
                // handler is attached.
                curveUploader.Finished += uploadPIICurve_Finished;
                _ProLinkProgressBar.Visible = true;
                _DeviceWidget.PublishState("MatrixBtnDisabled");
                using (TextReader reader = new StreamReader(filePath))
                {
                    int address;
                    object value;
                    // Each of these nine addresses is looked up in the uploader's
                    // _IndividualItemsMap to get the item name that receives the value.
                    for (int i = 0; i < 9; i++)
                    {
                        if (ParseAddressAndValue(reader.ReadLine(), out address, out value))
                        {
                            string paramName = curveUploader._IndividualItemsMap[address];
                            curveUploader.individualItems.Add(new ItemValue(paramName, value)); 
                        }
                    }
                    // Six rows, each of five density lines followed by one temperature line. The
                    // counters start at 1; the density cell uses them as they are, and the
                    // temperature slot subtracts one.
                    for (int indY = 1; indY <= 6; indY++)
                    {
                        for (int indX = 1; indX <= 5; indX++)
                        {
                            if (ParseAddressAndValue(reader.ReadLine(), out address, out value))
                            {
								curveUploader.CurveN5x5DensityAtTempXConcY[indY, indX] = value;
                            }
                        }

                        if (ParseAddressAndValue(reader.ReadLine(), out address, out value))
                        {
                            curveUploader.CurveN5x5TemperatureXValue[ indY - 1] = value; 
                        }
                    }
                    // Six groups of up to three lines. The 5x5 concentration line is absent from
                    // the last group (i == 5), so the groups hold 3, 3, 3, 3, 3 and 2 lines, 17 in
                    // all.
                    for (int i = 0; i < 6; i++)
                    {
                        if (i != 5)
                        {
                            if (ParseAddressAndValue(reader.ReadLine(), out address, out value))
                            {
                                curveUploader.Curven5x5ConcentrationY[i] = value;
                            }
                        }
                        if (ParseAddressAndValue(reader.ReadLine(), out address, out value))
                        {
                            curveUploader.Curven5x1ConcentrationY[i] = value;
                        }

                        if (ParseAddressAndValue(reader.ReadLine(), out address, out value))
                        {
                            curveUploader.Curven5x1DensityAtConcentrationY[i] = value;
                        }
                    }
                    // The last line of the file, another individual item, is queued with the first
                    // nine.
                    if (ParseAddressAndValue(reader.ReadLine(), out address, out value))
                    {
                        string paramName = curveUploader._IndividualItemsMap[address];
                        curveUploader.individualItems.Add(new ItemValue(paramName, value)); 
                    }
                }
                curveUploader.Execute();            
            }
            catch (Exception ex)
            {
                // Any failure while creating the uploader or reading the file shows the load
                // error. It then undoes the progress bar, control locking and polling stop made
                // for this upload. The message box is sent through the WPF application dispatcher.
                System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
                      new System.Action(delegate
                      {
                          ProlinkMessageBox.Show(ResourceProvider.GetString("LoadPLIICurveFailed"), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);
                      }
                  ));
                _ProLinkProgressBar.Visible = false;
                EnableOrDisableAllControls(true);
                _DeviceWidget.WidgetSubscription.Subscribe();
                log.Error("Exception Captured", ex);
            }
        }

        /// <summary>
        /// Captures the digits after "Address=" and everything after "Value=" up to the last
        /// closing bracket on the line, e.g. "[Address=545] x [Value=20.5]" gives 545 and the
        /// string "20.5". Values stay strings except the literal 1.#QNAN, which becomes float.NaN.
        /// </summary>
        private bool ParseAddressAndValue(string input, out int address, out object value)
        {
            // Out parameters must be assigned on every path, so both get defaults first.
            address = 0;
            value = null;
            Match m = Regex.Match(input, @"\[Address=(\d+)\].*\[Value=(.*)\]");
            if (m != null && m.Groups != null && m.Groups.Count >= 2)
            {
                address = Convert.ToInt32(m.Groups[1].Value);
                value = m.Groups[2].Value == "1.#QNAN" ? float.NaN : m.Groups[2].Value;
                return true;
            }
            return false;
        }

        void uploadPIICurve_Finished(LoadPIITransferEventArgs transferStatus)
        {
            // Polling resumes before the result is shown.
            _DeviceWidget.WidgetSubscription.Subscribe();
            string loadCurveStatus = transferStatus.IsLoaded ? "LoadCurve" : "FailedToUpload";
            var icon = transferStatus.IsLoaded ? MessageBoxImage.Information : MessageBoxImage.Error;
            var message = loadCurveStatus;
            // Dispatcher.Invoke waits for the delegate to return, so the progress bar is hidden
            // and the controls are unlocked only after the Show call returns.
            System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
                      new System.Action(delegate
                      {
                          ProlinkMessageBox.Show(ResourceProvider.GetString(message), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, icon);
                      }
                  ));
            _ProLinkProgressBar.Visible = false;
            // Zeroes the bar so the next upload starts from an empty bar.
            _ProLinkProgressBar.UpdateProgressBarValue(0);
            EnableDisableControls();
            EnableOrDisableAllControls(true);
            UpdateCurveName();
        }
    }
}
