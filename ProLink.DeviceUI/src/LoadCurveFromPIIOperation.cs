/*
 * Lets the user pick a curve file, loads it into a CMCurveUploder and starts that uploader's
 * background write to the device. The curve controls stay locked until the uploader's Finished
 * event reports the outcome. Execute stops polling, shows the file dialog, locks the controls and
 * calls UploadProLinkIIFormat. That method reads the file's lines in a fixed order into the
 * uploader's public fields and then starts it. uploadPIICurve_Finished shows the result, hides the
 * progress bar and unlocks the controls.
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
    public class LoadCurveFromPIIOperation : LoadCurveOperation, IOperation
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        public LoadCurveFromPIIOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration){}
        ProLinkProgressBar _ProLinkProgressBar;
        /// <summary>
        /// Replaced on each upload; Dispose uses the latest one to detach the Finished handler.
        /// </summary>
        CMCurveUploder curveUploader;
        /// <summary>
        /// Shows the active curve as its one-based position and name, e.g. index 0 and name "Brix"
        /// give "1 Brix"; a failed read is only logged.
        /// </summary>
        private void UpdateCurveName()
        {
            try
            {
                int curveConfIndex = Device.ReadValue<int>("CurveConfigurationIndex");
                string curveName = Device.ReadValue<string>("CurveNName_Str12");

                _DeviceWidget.SetValue("ActiveEDCurveName", (++curveConfIndex) + " " + curveName);
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }
        }

        /// <summary>
        /// Item names locked for the duration of an upload and unlocked when it finishes or fails
        /// to start.
        /// </summary>
        private string[] LockableItemList()
        {   
            return new string[]{"EnhancedDensityMode", "CurveNName_Str12", "CurveNConcUnits_Str8", "TemparatureSource", "TemparatureSource_Gen5", 
                        "ExternalTemperatureInput", "TemperaturePollingSlot", "PollingControlCode1", 
                        "PollingTag1_Str8", "PollingControlCode2", "PollingTag2_Str8", "Apply",
                        "CurveNExtrapolationAlarmLimit","EnableDensityLowExtrapolation","EnableDensityHighExtrapolation",
                        "EnableTempLowExtrapolation","EnableTempHighExtrapolation","CurveNConcUnitsCode",
                        "CurveNSlopeTrim","CurveNOffsetTrim","ActiveCalculationCurve","MaxCurveFitOrder",
                        "EnableLockedEDCurves","CurveConfigurationIndex","CurveNRefTemp","CMCurveAutoSwitching","ConcentrationEquationSelection"};            
        }

        public override bool Execute()
        {
            _DeviceWidget.WidgetSubscription.Unsubscribe();
            WriteHotItems();
           
            IProLinkControl fileBtn = _DeviceWidget.GetControl("SaveNloadCurveToAFile");
            // The as cast leaves this null when the SaveNloadCurveToAFile control is not a
            // ProLinkProgressBar.
            _ProLinkProgressBar = fileBtn as ProLinkProgressBar;
            
            var openFileDlg = new OpenFileDialog();
            String filePath = string.Empty;
            openFileDlg.Filter = "EDF file (*.edf)|*.edf";
            openFileDlg = (OpenFileDialog)ProLinkSettings.CreateOrSaveDialogPath(openFileDlg, _DeviceWidget.Name);
            System.Windows.Forms.DialogResult result = openFileDlg.ShowDialog();
            // Only a confirmed file is uploaded; this variant does no device type check before
            // uploading.
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                filePath = openFileDlg.FileName;
                ProLinkSettings.DialogPathUpdate(_DeviceWidget.Name, openFileDlg.FileName.ToString());
                // Resets the process working directory to the application folder, which the file
                // dialog can change.
                Directory.SetCurrentDirectory(ProLinkPath.ApplicationPath);
                // Locked before the upload thread starts; uploadPIICurve_Finished or the catch in
                // UploadProLinkIIFormat unlocks them.
                EnableOrDisableAllControls(false);
                UploadProLinkIIFormat(filePath);
            }           
           
            Directory.SetCurrentDirectory(ProLinkPath.ApplicationPath);
            // Runs whether or not a file was chosen; with a chosen file, the upload thread has
            // already been started by this point.
            _DeviceWidget.WidgetSubscription.Subscribe();
            return true;
        }

        private void EnableOrDisableAllControls(bool isEnable)
        {
            _DeviceWidget.EnableOrDisableItems(isEnable, LockableItemList());
            _DeviceWidget.EnableOrDisableGroups(isEnable, new string[] { "LowerMatrix", "UpperMatrix", "ResetAllCurve", "SaveToFile", "SaveToDevice",
                                                                 "ConvertFile", "ConvertFile", "DeriveVariableApply", "AdditionalConfigApply", "MatrixDataApply",
                                                                 "TemparatureSource", "TempSourceApply",  "RestoreDeviceConfigFile" });
        }


        /// <summary>
        /// Expects 63 lines in this order: nine individual items, six rows of five densities each
        /// followed by a temperature, 17 concentration lines, then one last individual item. The
        /// address matters only for individual items; every other value lands in the slot given by
        /// its position.
        /// </summary>
        public void UploadProLinkIIFormat(string filePath)
        {
            try
            {
                curveUploader = new CMCurveUploder(Device, _ProLinkProgressBar, _DeviceWidget);
                curveUploader.Finished += uploadPIICurve_Finished;
                _ProLinkProgressBar.Visible = true;
                _DeviceWidget.PublishState("MatrixBtnDisabled");
                using (TextReader reader = new StreamReader(filePath))
                {
                    int address;
                    object value;
                    // Each address picks the device item name from _IndividualItemsMap; an address
                    // not in that Dictionary throws KeyNotFoundException, which ends in the catch
                    // below.
                    for (int i = 0; i < 9; i++)
                    {
                        if (ParseAddressAndValue(reader.ReadLine(), out address, out value))
                        {
                            string paramName = curveUploader._IndividualItemsMap[address];
                            curveUploader.individualItems.Add( new ItemValue(paramName, value));
                        }
                    }
                    // Row indY fills densities [indY, 0] to [indY, 4] and then temperature indY,
                    // matching the uploader's six-by-five table.
                    for (int indY = 0; indY < 6; indY++)
                    {
                        for (int indX = 0; indX < 5; indX++)
                        {
                            if (ParseAddressAndValue(reader.ReadLine(), out address, out value))
                            {
                                curveUploader.CurveN5x5DensityAtTempXConcY[indY, indX] = value;
                            }
                        }

                        if (ParseAddressAndValue(reader.ReadLine(), out address, out value))
                        {
                            curveUploader.CurveN5x5TemperatureXValue[indY] = value;
                        }
                    }
                    // Per concentration index: a 5x5 concentration line for indices 0 to 4 only,
                    // then a 5x1 concentration and a 5x1 density, giving 5 * 3 + 2 = 17 lines.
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
                    // A file with fewer lines makes ReadLine return null, and Regex.Match throws
                    // on a null input, so a short file also ends in the catch.
                    if (ParseAddressAndValue(reader.ReadLine(), out address, out value))
                    {
                        string paramName = curveUploader._IndividualItemsMap[address];
                        curveUploader.individualItems.Add(new ItemValue(paramName, value));
                    }
                }
                // Returns at once because CMCurveUploder.Run works on its own background thread;
                // the result arrives through uploadPIICurve_Finished.
                curveUploader.Execute(); 
            }
            catch (Exception ex)
            {
                // Shows the load error through the WPF application dispatcher and unlocks the
                // controls; polling is resubscribed by Execute after this method returns.
                System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
                      new System.Action(delegate
                      {
                          ProlinkMessageBox.Show(ResourceProvider.GetString("LoadPLIICurveFailed"), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Hand);
                      }
                  ));
                _ProLinkProgressBar.Visible = false;
                EnableOrDisableAllControls(true);
                log.Error("Exception Captured", ex);
            }
        }

        /// <summary>
        /// Group 1 is the digits after "Address=" and group 2 is the text after "Value=" up to the
        /// last bracket on the line. For example, "[Address=557] n [Value=Curve1]" gives 557 and
        /// "Curve1". The literal 1.#QNAN is turned into float.NaN, and any other value stays a
        /// string.
        /// </summary>
        private bool ParseAddressAndValue(string input, out int address, out object value)
        {
            address = 0;
            value = null;
            Match m = Regex.Match(input, @"\[Address=(\d+)\].*\[Value=(.*)\]");
            if (m != null && m.Groups != null && m.Groups.Count >= 2)
            {
                address = Convert.ToInt32(m.Groups[1].Value);
                value = m.Groups[2].Value == "1.#QNAN"? float.NaN : m.Groups[2].Value;
                return true;
            }
            return false;
        }

        /// <summary>
        /// CMCurveUploder raises Finished from its upload thread, so the message box is sent
        /// through the WPF dispatcher. Invoke waits for it before the controls are unlocked.
        /// </summary>
        void uploadPIICurve_Finished(LoadPIITransferEventArgs transferStatus)
        {
            string loadCurveStatus = transferStatus.IsLoaded ? "LoadCurve" : "FailedToUpload";
            var icon = transferStatus.IsLoaded ? MessageBoxImage.Information : MessageBoxImage.Error;
            var message = loadCurveStatus;
            System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
                      new System.Action(delegate
                      {
                          ProlinkMessageBox.Show(ResourceProvider.GetString(message), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, icon);
                      }
                  ));
            _ProLinkProgressBar.Visible = false;
            // Zeroes the bar so a later upload starts from an empty bar.
            _ProLinkProgressBar.UpdateProgressBarValue(0);
            EnableDisableControls();
            EnableOrDisableAllControls(true);
            UpdateCurveName();
        }

        /// <summary>
        /// Detaches the Finished handler only when called with true, then always passes on to the
        /// base Dispose.
        /// </summary>
        protected override void Dispose(bool isDisposable)
        {
            if (isDisposable)
            {
                if (curveUploader != null)
                {
                    curveUploader.Finished -= uploadPIICurve_Finished;
                }
            }
            base.Dispose(isDisposable);
        }
    }
}
