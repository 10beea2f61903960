/*
 * Writes a concentration-measurement curve to a connected device from a background thread, and
 * manages which curve controls the user may edit. OrionCMCurveUploder is filled with curve values
 * by its caller; Execute then starts Run, which writes each item in a fixed order, advances the
 * shared progress bar and pauses after each write. Run raises Finished with the outcome before it
 * refreshes the widget. LoadCurveOperation asks for confirmation and writes the hot items of the
 * import group, switches controls on and off from the curve lock and unit settings, and shows the
 * active curve name. LoadPIITransferEventArgs carries the success flag that Finished reports.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.MessageBox;
using NLog;
using ProLink.Core.UI;
using System.Linq;
using Timer = System.Timers.Timer;
using MessageBox = System.Windows.MessageBox;
using System.Windows.Documents;
using System.Windows;
using System.Text;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Uploads one curve: callers fill the public arrays and individualItems before calling
    /// Execute. Run reads them on another thread without locking, so they should stay unchanged
    /// until Finished is raised.
    /// </summary>
    class OrionCMCurveUploder : IDisposable
    {
        private readonly NLog.Logger log = LogManager.GetCurrentClassLogger();
        #region Fields  

        /// <summary>
        /// Pause in milliseconds after every write. Run replaces 0 with 1000, so by default the
        /// upload waits one second per item; callers can set it before Execute.
        /// </summary>
        public int delayInterval;
        private readonly ProLink.Core.Client.ClientNDDADevice _Device;
        private readonly ProLinkProgressBar _ProgressBar;
        private readonly ProLink.Core.Client.IDeviceWidget _DeviceWidget;
        private bool IsDisposed;
        /// <summary>
        /// Count of progress steps taken. It starts at zero and Run only adds to it, so the bar
        /// reflects every write since construction.
        /// </summary>
        private float step;
        /// <summary>
        /// Shared out buffer for the conversions; it holds only the value of the write in progress.
        /// </summary>
        private object convertedValue;

        /// <summary>
        /// Five concentration values; element i is written to CurveConcentrationIndex(i+1)Value.
        /// </summary>
        public object[] Curven5x5ConcentrationY = new object[5];

        /// <summary>
        /// Six densities; element i is written to DensityAtConcentrationYValue(i+1).
        /// </summary>
        public object[] Curven5x1DensityAtConcentrationY = new object[6];

        /// <summary>
        /// Six concentrations; element i is written to ConcentrationPercentageValue(i+1).
        /// </summary>
        public object[] Curven5x1ConcentrationY = new object[6];

        /// <summary>
        /// Six temperatures; element i is written to CurveTemperatureIndex(i+1)Value.
        /// </summary>
        public object[] CurveN5x5TemperatureXValue = new object[6];

        /// <summary>
        /// Density grid that Run reads at rows 1 to 6 (the temperature number in the item name) and
        /// columns 1 to 5 (the concentration number). Row 0 and column 0 are not read by Run.
        /// </summary>
        public object[,] CurveN5x5DensityAtTempXConcY = new object[7, 6];


        /// <summary>
        /// Name and value pairs that Run writes first, in collection order, each converted to the
        /// type its device definition declares.
        /// </summary>
        public ItemValueCollection individualItems = new ItemValueCollection();
       /// <summary>
       /// Integer keys mapped to the names of single curve items, filled in the constructor.
       /// </summary>
       public Dictionary<int, string> _IndividualItemsMap = new Dictionary<int, string>();
        /// <summary>
        /// Divisor for progress. The fixed writes are 7 + 30 + 5 + 18 = 60, and one final step
        /// makes 61, so a run with ten individual items reaches 71 and ends at 100 percent.
        /// </summary>
        private readonly float totalStep = 71.0f;
        #endregion

        /// <summary>
        /// Raised from Run on the upload thread, once per run, with the result. Handlers that touch
        /// WPF controls have to marshal to the UI thread themselves.
        /// </summary>
        public event LoadPIICurveFinishDelegate Finished;
        /// <summary>
        /// Stores the device, bar and widget that Run uses; none of them is checked for null here.
        /// </summary>
        public OrionCMCurveUploder(ProLink.Core.Client.ClientNDDADevice device, ProLinkProgressBar progressBar, ProLink.Core.Client.IDeviceWidget deviceWidget)
        {
            _Device = device;
            _ProgressBar = progressBar;
            _DeviceWidget = deviceWidget;
            
           // Titration Uodate Methods
            _IndividualItemsMap[557] = "CurveNName_Str12";
            _IndividualItemsMap[547] = "CurveNSGWaterRefTemp";
            _IndividualItemsMap[545] = "CurveNRefTemp";
            _IndividualItemsMap[549] = "CurveNSGWaterRefDensity";
            _IndividualItemsMap[555] = "CurveNExtrapolationAlarmLimit";
            _IndividualItemsMap[551] = "CurveNSlopeTrim";
            _IndividualItemsMap[553] = "CurveNOffsetTrim";
            _IndividualItemsMap[570] = "CurveNConcUnitsCode";
            _IndividualItemsMap[573] = "CurveNConcUnits_Str8";
            _IndividualItemsMap[564] = "MaxCurveFitOrder";
        }

        /// <summary>
        /// Only sets a flag. Run checks it after raising Finished and, if it is set, skips the
        /// widget refresh; it does not stop an upload already running.
        /// </summary>
        public void Dispose()
        {
            IsDisposed = true;
        }

        /// <summary>
        /// Runs Run on a background thread, so the upload ends if the application exits. Returns at
        /// once; completion is reported only through Finished.
        /// </summary>
        public void Execute()
        {
            Thread uploadThread = new Thread(this.Run);
            uploadThread.IsBackground = true;
            uploadThread.Start();
        }

         /// <summary>
         /// Uploads in five passes, and every write is followed by a communication check, a
         /// progress step and a pause. A Down status ends the run at once with Finished(false). An
         /// exception anywhere is logged and also leads to Finished(false).
         /// </summary>
         internal void Run()
        {
            // Zero means not set, so fall back to one second between writes.
            if (delayInterval == 0)
                delayInterval = 1000;

            Boolean isLoaded = false;

            try
            {

                foreach (ItemValue item in individualItems)
                {
                    // The DataType of the definition decides the native type the value is
                    // converted to before writing.
                    ProLink.Core.LanguageNeutralConvertor.ConvertValueToNativeType(((ProLink.Core.Configuration.ElementDefinition)_Device.GetDataItemDefinition(item.Name)).DataType, item.Value, out convertedValue);
                    // The write status is not acted on here; only a Down communication status
                    // stops this pass.
                    ProLink.Core.StatusCode.IsGood(_Device.Write(item.Name, convertedValue));
                    if (_Device.DataSource.GetCommunicationStatus() == ProLink.Core.DtsCommunicationStatus.Down)
                    {
                        OnUploadFinished(false);
                        return;
                    }
                    // Step is incremented before dividing. For example, step 36 gives 36 / 71 *
                    // 100 = 50.7, which Convert.ToInt32 rounds to 51.
                    this._ProgressBar.UpdateProgressBarValue(Convert.ToInt32((this.step = this.step + 1f) / this.totalStep * 100.0));
                    Thread.Sleep(this.delayInterval);
                }

                // Sixth-concentration cells for all six temperatures, plus the sixth concentration
                // index. Run writes NaN to each of these, since the grid and index array supply
                // values only for positions 1 to 5.
                String[] titrationConstantItems = { "CurveTemperature1Concentration6",
                      "CurveTemperature2Concentration6",
                      "CurveTemperature3Concentration6",
                      "CurveTemperature4Concentration6",
                      "CurveTemperature5Concentration6",
                      "CurveTemperature6Concentration6",
                      "CurveConcentrationIndex6Value"};

                foreach (String itemName in titrationConstantItems)
                {
                    // Items whose definition is missing or of another type are skipped, but the
                    // progress step below still counts them, so the bar advances by seven either
                    // way.
                    var def = _Device.GetDataItemDefinition(itemName) as NDDADataItemDefinition;
                    if (def != null)
                    {
                        // Double.NaN goes through the same conversion as real values, so the
                        // device gets NaN in its own type.
                        ProLink.Core.LanguageNeutralConvertor.ConvertValueToNativeType(((ProLink.Core.Configuration.ElementDefinition)def).DataType, Double.NaN, out convertedValue);

                        // A failed NaN write is logged and the pass goes on, unlike the grid pass
                        // below, which stops on a failed write.
                        if (!ProLink.Core.StatusCode.IsGood(_Device.Write(itemName, convertedValue)))
                        {
                            log.Error("Failed to write value in CM Matrix screen" + itemName + " NaN"); // write a NAN values, if value missing in Matrix importer
                        }

                        if (_Device.DataSource.GetCommunicationStatus() == ProLink.Core.DtsCommunicationStatus.Down)
                        {
                            OnUploadFinished(false);
                            return;
                        }
                    }

                    this._ProgressBar.UpdateProgressBarValue(Convert.ToInt32((this.step = this.step + 1f) / this.totalStep * 100.0));
                    Thread.Sleep(this.delayInterval);
                }


                int k = 0;

                // Grid pass: 6 temperatures by 5 concentrations, 30 writes. For example, i = 2 and
                // j = 3 writes CurveN5x5DensityAtTempXConcY[2, 3] to
                // CurveTemperature2Concentration3.
                for (int i = 1; i <= 6; i++)
                {
                    for (int j = 1; j <= 5; j++)
                    {
                        String titrationConstantItemName = "CurveTemperature" + i.ToString() + "Concentration" + j.ToString();

                        ProLink.Core.LanguageNeutralConvertor.ConvertValueToNativeType(((ProLink.Core.Configuration.ElementDefinition)_Device.GetDataItemDefinition(titrationConstantItemName)).DataType, CurveN5x5DensityAtTempXConcY[i, j], out convertedValue);
                        // Here a rejected write ends the upload with Finished(false), and the
                        // later passes are not written.
                        if (!ProLink.Core.StatusCode.IsGood(_Device.Write(titrationConstantItemName, convertedValue)))
                        {
                            log.Error("Failed to write value in CM Matrix screen " + titrationConstantItemName);
                            OnUploadFinished(false);
                            return;
                        }
                        if (_Device.DataSource.GetCommunicationStatus() == ProLink.Core.DtsCommunicationStatus.Down)
                        {
                            OnUploadFinished(false);
                            return;
                        }
                        this._ProgressBar.UpdateProgressBarValue(Convert.ToInt32((this.step = this.step + 1f) / this.totalStep * 100.0));
                        Thread.Sleep(this.delayInterval);
                    }
                }

                // Concentration index pass: i runs 0 to 4 and j = i + 1, so
                // Curven5x5ConcentrationY[0] goes to CurveConcentrationIndex1Value and so on up to
                // index 5.
                for (int i = 0; i < 5; i++)
                {
                    int j = 1 + i;
                    if (j < 6)
                    {
                        String titrationConstantItemName = "CurveConcentrationIndex" + j.ToString() + "Value";

                        ProLink.Core.LanguageNeutralConvertor.ConvertValueToNativeType(((ProLink.Core.Configuration.ElementDefinition)_Device.GetDataItemDefinition(titrationConstantItemName)).DataType, Curven5x5ConcentrationY[i], out convertedValue);
                        ProLink.Core.StatusCode.IsGood(_Device.Write(titrationConstantItemName, convertedValue));
                        if (_Device.DataSource.GetCommunicationStatus() == ProLink.Core.DtsCommunicationStatus.Down)
                        {
                            OnUploadFinished(false);
                            return;
                        }
                        this._ProgressBar.UpdateProgressBarValue(Convert.ToInt32((this.step = this.step + 1f) / this.totalStep * 100.0));
                        Thread.Sleep(this.delayInterval);
                    }
                }

                // Six rounds of three writes each, 18 in all. For position j = i + 1, it writes
                // the percentage, the density at that concentration and the temperature index
                // value.
                for (int i = 0; i <= 5; i++)
                {
                    int j = 1 + i;

                    String titrationConstantItemName = "ConcentrationPercentageValue" + j.ToString();

                    ProLink.Core.LanguageNeutralConvertor.ConvertValueToNativeType(((ProLink.Core.Configuration.ElementDefinition)_Device.GetDataItemDefinition(titrationConstantItemName)).DataType, Curven5x1ConcentrationY[i], out convertedValue);
                    ProLink.Core.StatusCode.IsGood(_Device.Write(titrationConstantItemName, convertedValue));
                    if (_Device.DataSource.GetCommunicationStatus() == ProLink.Core.DtsCommunicationStatus.Down)
                    {
                        OnUploadFinished(false);
                        return;
                    }
                    this._ProgressBar.UpdateProgressBarValue(Convert.ToInt32((this.step = this.step + 1f) / this.totalStep * 100.0));
                    Thread.Sleep(this.delayInterval);


                    titrationConstantItemName = "DensityAtConcentrationYValue" + j.ToString();

                    ProLink.Core.LanguageNeutralConvertor.ConvertValueToNativeType(((ProLink.Core.Configuration.ElementDefinition)_Device.GetDataItemDefinition(titrationConstantItemName)).DataType, Curven5x1DensityAtConcentrationY[i], out convertedValue);
                    ProLink.Core.StatusCode.IsGood(_Device.Write(titrationConstantItemName, convertedValue));
                    if (_Device.DataSource.GetCommunicationStatus() == ProLink.Core.DtsCommunicationStatus.Down)
                    {
                        OnUploadFinished(false);
                        return;
                    }
                    this._ProgressBar.UpdateProgressBarValue(Convert.ToInt32((this.step = this.step + 1f) / this.totalStep * 100.0));
                    Thread.Sleep(this.delayInterval);


                    titrationConstantItemName = "CurveTemperatureIndex" + j.ToString() + "Value";

                    ProLink.Core.LanguageNeutralConvertor.ConvertValueToNativeType(((ProLink.Core.Configuration.ElementDefinition)_Device.GetDataItemDefinition(titrationConstantItemName)).DataType, CurveN5x5TemperatureXValue[i], out convertedValue);
                    ProLink.Core.StatusCode.IsGood(_Device.Write(titrationConstantItemName, convertedValue));
                    if (_Device.DataSource.GetCommunicationStatus() == ProLink.Core.DtsCommunicationStatus.Down)
                    {
                        OnUploadFinished(false);
                        return;
                    }
                    this._ProgressBar.UpdateProgressBarValue(Convert.ToInt32((this.step = this.step + 1f) / this.totalStep * 100.0));
                    Thread.Sleep(this.delayInterval);
                }






                // Reached only when every pass finished without a Down status or a rejected grid
                // write.
                isLoaded = true;
            }
            catch (Exception ex)
            {
                // Failures end up here, for example a definition that comes back null (reading
                // DataType then throws) or a failed conversion. After logging, the code below
                // reports failure.
                log.Error("CM curve upload failed", ex);
            }

            // The final step runs on success and after an exception, but not after an early
            // return.
            this._ProgressBar.UpdateProgressBarValue(Convert.ToInt32((this.step = this.step + 1f) / this.totalStep * 100.0));

            // Finished is raised before the curve selector and widget are refreshed below.
            if (isLoaded == true)
            {
                OnUploadFinished(true);
            }
            else
            {
                OnUploadFinished(false);
            }

            // After Dispose, the widget is not touched.
            if (IsDisposed)
                return;


            // Empties and reloads the CurveConfigurationIndex choices, then asks the widget to
            // refresh asynchronously. A missing or non-enum item skips only the reload.
            EnumDataItem configConstantComboBox = _DeviceWidget.GetItem("CurveConfigurationIndex") as EnumDataItem;
            if (configConstantComboBox != null)
            {
                configConstantComboBox.RemoveAllEnumItems();
                configConstantComboBox.RefreshEnumItems();
            }
            _DeviceWidget.RefreshAsync();
        }

        /// <summary>
        /// Invokes Finished on the calling thread; if nothing is subscribed, the result is dropped.
        /// </summary>
        public void OnUploadFinished(bool isLoaded)
        {
            if (Finished != null)
            {
                Finished(new LoadPIITransferEventArgs(isLoaded));
            }
        }

    }


    /// <summary>
    /// Carry out the load titration curve constants operation when the value of these controls change.
    /// </summary>
    public class LoadCurveOperation : OperationBase
    {
        readonly NLog.Logger log = LogManager.GetCurrentClassLogger();

        /// <param name="deviceDataConfiguration">An instance of the device widget</param>
        public LoadCurveOperation(ProLink.Core.Client.IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        /// <summary>
        /// Write this device's user variables
        /// </summary>
        public void WriteHotItems()
        {
            // Looks up the import group by the name exactly as written. If it is missing or is not
            // a group control, nothing is written and no prompt appears.
            ProLink.Controls.ProLinkGroupControl hotVariableGroup = _DeviceWidget.GetControl("ImprotMatixData") as ProLink.Controls.ProLinkGroupControl;

            List<DataItem> items = new List<DataItem>();

            if (hotVariableGroup != null)
            {
                foreach (IProLinkControl divControl in hotVariableGroup.ControlList)
                {
                    DataItem item = _DeviceWidget.GetItem(divControl.Definition.Name);
                    // Only items flagged hot are kept. Contains keeps each item once when two
                    // controls share it.
                    if (item != null && item.IsHot && !items.Contains(item)) // fix for dualvariable insert statement repletion
                        items.Add(item);
                }
            }

            // The confirmation dialog appears only when there is something to write, because &&
            // short-circuits on an empty list.
            if (items.Count > 0 && CheckUserPermession())
            {
                foreach (DataItem item in items)
                {
                    // Items are written in the order their controls appear in the group.
                    _DeviceWidget.WriteItem(item);
                }
            }
        }

        /// <summary>
        /// Returns true only for Yes; No, or closing the box, yields false.
        /// </summary>
        private bool CheckUserPermession()
        {
            bool isUserAllowed = false;
            // Derive variable screen opens with this popup to avoid  accidental writing and done.
            if (ProlinkMessageBox.Show(ResourceProvider.GetString("DeriveVariableApplyWarningMessage"),
                    ResourceProvider.GetString("ProLinkIII"),
                    MessageBoxButtons.YesNo, MessageBoxImage.Warning) == MessageBoxResults.Yes)
            {
                isUserAllowed = true;
            }
            return isUserAllowed;
        }

        /// <summary>
        /// Name of the Lockable Items, Whether it is EnableEnableDisable Or VisibleOrHide
        /// </summary>
        public String[] LockableItemList()
        {
            // Names the widget enables or disables together from the EnableLockedEDCurves value.
            string[] lockableItemList = new string[] {"EnhancedDensityMode",
        "CurveNConcUnits_Str8",
        "CurveNName_Str12",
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
        "EnableLockedEDCurves",
        "CurveConfigurationIndex",
        "CurveNRefTemp",
        "CMCurveAutoSwitching",
        "ConcentrationEquationSelection"
      };

            return lockableItemList;
        }

        /// <summary>
        /// Enable / Disable of Controls instances in the LoadCurveOperation screen
        /// </summary>
        protected void EnableDisableControls()
        {
            // Both guards log and return, leaving the controls as they were.
            if (Device == null || Device.Identity == null)
            {
                log.Error("LoadCurveOperation :: EnableDisableControls() : Device or Device.Identity is Null");
                return;
            }

            if (_DeviceWidget == null)
            {
                log.Error("LoadCurveOperation :: EnableDisableControls() : _DeviceWidget is Null");
                return;
            }

            // Device type codes handled with the curve lock; code 43 counts only without the
            // IsOrionConnected feature. All other codes take the else branch.
            if (Device.Identity.DeviceTypeCode == 36 || Device.Identity.DeviceTypeCode == 38 ||
                Device.Identity.DeviceTypeCode == 42 ||
                (Device.Identity.DeviceTypeCode == 43 && !Device.IsFeatureEnabled("IsOrionConnected")) ||
                Device.Identity.DeviceTypeCode == 44 || Device.Identity.DeviceTypeCode == 50 ||
                Device.Identity.DeviceTypeCode == 53 || Device.Identity.DeviceTypeCode == 54 ||
                Device.Identity.DeviceTypeCode == 55 || Device.Identity.DeviceTypeCode == 59 ||
                Device.Identity.DeviceTypeCode == 65 || Device.Identity.DeviceTypeCode == 80)
            {
                try
                {

                    // Starts from the device's lock flag. A read failure throws, is logged by the
                    // catch, and skips every update below.
                    bool isLock = Device.ReadValue<bool>("EnableLockedEDCurves");

                    // For these two type and version pairs, the lock is treated as on and its
                    // checkbox is hidden, so the user cannot clear it.
                    if ((Device.Identity.DeviceTypeCode == 65 && Device.Identity.VersionText == "6.0x") ||
                        (Device.Identity.DeviceTypeCode == 42 && Device.Identity.VersionText == "3.4x"))
                    {
                        isLock = true;
                        var enableLock = _DeviceWidget.GetControl("EnableLockedEDCurves");
                        if (enableLock != null) enableLock.Visible = false;
                    }

                    // These two calls go by the widget's EnableLockedEDCurves value rather than
                    // isLock, so the forced lock above affects only the later checks.
                    _DeviceWidget.EnableOrDisableIfValueEqualsTo<Boolean>("EnableLockedEDCurves", false, LockableItemList());

                    _DeviceWidget.EnableOrDisableGroupsIfValueEqualsTo<Boolean>("EnableLockedEDCurves", false, new string[] { "LowerMatrix", "UpperMatrix" });

                    // Always Enabled
                    _DeviceWidget.EnableItems(new string[] { "ActiveCalculationCurve", "CurveConfigurationIndex", "EnableLockedEDCurves" });

                    // For example, unit code 255 with isLock false enables CurveNConcUnits_Str8;
                    // any other code, or a lock, disables it.
                    bool isOptionsLockedEnabled = _DeviceWidget.IsValueEquals<int>("CurveNConcUnitsCode", (int)(255));




                    if (isOptionsLockedEnabled == true && isLock == false)
                    {
                        _DeviceWidget.EnableOrDisableItems(true, new string[] { "CurveNConcUnits_Str8" });
                    }
                    else
                    {
                        _DeviceWidget.EnableOrDisableItems(false, new string[] { "CurveNConcUnits_Str8" });
                    }
                
                    // The file and apply buttons follow isLock directly: disabled when locked,
                    // enabled otherwise. Missing controls are skipped.
                    var subControls = new[]
                    {
                        "DeriveVariableApply", "SaveToDevice", "ConvertFile", "MatrixDataApply", "RestoreDeviceConfigFile"    };
                    foreach (var subControl in subControls)
                    {
                        var deviceControl = _DeviceWidget.GetControl(subControl);
                        if ((deviceControl != null))
                        {
                            if (isLock)
                                _DeviceWidget.DisableControl(deviceControl);
                            else
                                _DeviceWidget.EnableControl(deviceControl);
                        }
                    }
                    // The water reference temperature and density are editable only when
                    // EnhancedDensityMode is 2, 4, 6 or 8 and the curve is unlocked. For example,
                    // mode 4 while unlocked enables them, and mode 3 disables them.
                    bool isEnhancedDensityMode = _DeviceWidget.IsValuesEqualsTo<int>("EnhancedDensityMode", new int[] { 2, 4, 6, 8 });

                    _DeviceWidget.EnableOrDisableItems(isEnhancedDensityMode && isLock == false, new string[] { "CurveNSGWaterRefTemp", "CurveNSGWaterRefDensity" });
                }
                catch (Exception ex)
                {
                    log.Error("Exception Captured", ex);
                }

            }
            else
            {
                try
                {
                    // No lock handling here: the unit text follows only whether the device's unit
                    // code is 255.
                    int v = Device.ReadValue<int>("CurveNConcUnitsCode");

                    bool isOptionsLockedEnabled = false;

                    if (v == 255)
                    {
                        isOptionsLockedEnabled = true;
                    }

                    _DeviceWidget.EnableOrDisableItems(isOptionsLockedEnabled, new string[] { "CurveNConcUnits_Str8" });

                    // Same density-mode rule as above, without the lock condition.
                    bool isEnhancedDensityMode = _DeviceWidget.IsValuesEqualsTo<int>("EnhancedDensityMode", new int[] { 2, 4, 6, 8 });

                    _DeviceWidget.EnableOrDisableItems(isEnhancedDensityMode, new string[] { "CurveNSGWaterRefTemp", "CurveNSGWaterRefDensity" });
                }
                catch (Exception ex)
                {
                    log.Error("Terminal Image Could not found", ex);
                }
            }
        }

        /// <summary>
        /// Update the Active EDCurve name by appending the index with curve name
        /// </summary>
        protected void UpdateCurveName()
        {
            try
            {
                // One is added to the index before display. For example, index 0 with name Brine
                // sets ActiveEDCurveName to "1 Brine".
                int index = Device.ReadValue<int>("CurveConfigurationIndex");

                String curveName = Device.ReadValue<String>("CurveNName_Str12");
                _DeviceWidget.SetValue("ActiveEDCurveName", ((++index).ToString()) + " " + curveName);
            }
            catch (Exception ex)
            {
                // A failed read leaves ActiveEDCurveName unchanged.
                log.Error("Terminal Image Could not found", ex);
            }
        }

    }

    /// <summary>
    /// Load Titration uploader Completed Or not
    /// </summary>
    public class LoadPIITransferEventArgs : EventArgs
    {
        /// <summary>
        /// Set from the flag Run passes; true only when every pass completed.
        /// </summary>
        public bool IsLoaded { get; set; }
        public LoadPIITransferEventArgs(bool isLoaded)
        {
            IsLoaded = isLoaded;
        }
    }
}
