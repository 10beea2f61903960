/*
 * Runs the field-baseline stage of meter verification on a device widget. Execute switches the
 * device into verification mode and looks up the widget's progress bar, labels and buttons. It
 * then gives this object to an MVStartPageViewModel as its page. The page members that follow move
 * the widget's controls between the running, completed, failed and aborted layouts, and
 * MVCompleted, ShowFailedMsg and SetMVAbortStatus each end by clearing IsMVFieldBaseLine and
 * unsubscribing the view model. SaveDataToCSV reads the verification group and the air and water
 * calibration groups, formats the values to five decimals and appends a tab-separated table to the
 * device's log path. The control fields are set only in Execute, so the later members depend on
 * Execute having run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using NLog;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Core.UI;
using ProLink.DataEntityLibrary;
using ProLink.MessageBox;
using IValueFormatter = ProLink.Core.IValueFormatter;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Implements IMVStartPage on top of WriteHotItemsOperation, which supplies the widget and the
    /// device. Most UI work looks controls up by name on _DeviceWidget, and the helper methods skip
    /// a control that is missing or of the wrong type.
    /// </summary>
    public class FieldBaselineRunNormalMeterVerificationOperation : WriteHotItemsOperation, IMVStartPage
    {
        #region Private Fields

        private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Created with the operation and passed to the view model in Execute, so one context
        /// serves the whole life of this operation.
        /// </summary>
        private readonly MeterVerificationContext _dbContext = new MeterVerificationContext();
        /// <summary>
        /// progressBar holds the control found by name, and _ProLinkProgressBar is the same control
        /// cast to ProLinkProgressBar. Execute returns false if either one is missing.
        /// </summary>
        private ProLinkProgressBar _ProLinkProgressBar;
        private IProLinkControl progressBar;
        /// <summary>
        /// Scratch field that each ShowHideControls call sets to the label it found.
        /// </summary>
        private LabelControl labelcontrol;
        /// <summary>
        /// The AbortMessage label. SetMVAbortStatus, SetAlgorithmState and SetMVStateLabel use it
        /// without a null check, so they depend on Execute having found it.
        /// </summary>
        private LabelControl abortMessageCntrl;
        private MVStartPageViewModel _mvViewModel;
        /// <summary>
        /// The SetMVAlgorithmState label. It stays null if that control is absent, and the members
        /// that use it check for null first.
        /// </summary>
        private LabelControl AlgorithmlabelControl;
        /// <summary>
        /// Column separator for the text SaveDataToCSV builds, so every row is tab-separated.
        /// </summary>
        private readonly string DELIMETER = "\t";
		/// <summary>
		/// The DataSMVSaveControl image. Execute sets its status to "True",
		/// SetVisiblityforAnimatedImage shows or hides it, and every end state hides it.
		/// </summary>
		private ProlinkImageHyperlinkData  Resultcontrol;
        /// <summary>
        /// Label-to-value maps for the air and water columns of SaveDataToCSV. Entries are added
        /// only when the label is absent and the maps are never cleared, so the first value stored
        /// for a label is kept, including one stored by an earlier call.
        /// </summary>
        public Dictionary<string, string> _airVariables = new Dictionary<string, string>();
        public Dictionary<string, string> _waterVariables = new Dictionary<string, string>();
        /// <summary>
        /// The step5RunMv group box, which gets a check-mark image in its header when MVCompleted
        /// runs.
        /// </summary>
        private ProLinkGroupBoxLayout groupBoxUpdateHeader;
        public Configuration _ModbusConfiguration;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// Only passes the widget to the base class; controls and the view model are set up later,
        /// in Execute.
        /// </summary>
        public FieldBaselineRunNormalMeterVerificationOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }

        #endregion Public Constructors

        #region Public Methods

        /// <summary>
        /// Starts the run. Returns true once the device accepts the verification-mode write and the
        /// view model is initialized. Returns false if a required control is missing, the write is
        /// rejected or anything throws. The close button is disabled first and is re-enabled only
        /// in the catch block.
        /// </summary>
        public override bool Execute()
        {
            try
            {
                SetCloseButtonState(false);
                // clear existing actions
                this._DeviceWidget.ClearHotItem("IsFieldBaseLineCompleted");
                // A status image left over from an earlier run is hidden before the new run
                // starts.
                IProLinkControl statusControl = this._DeviceWidget.GetControl("StatusControl");
                if (statusControl != null)
                {
                    statusControl.Visible = false;
                }

                MVDeviceData modVerifyDataContext = new MVDeviceData(this.Device);


                // The view model receives this object as its page, together with the database
                // context, the device context and a device-data wrapper built from the same
                // device.
                this._mvViewModel = new MVStartPageViewModel(this, _dbContext, this.Device.Context, modVerifyDataContext);

                if (this._mvViewModel == null)
                {
                    return false;
                }


                // The progress bar is required. Without it Execute returns false before anything
                // is written to the device.
                this.progressBar = this._DeviceWidget.GetControl("MeterVerificationProgressStatus");

                if (this.progressBar == null)
                {
                    return false;
                }

                ///DisableFBSMV
                _DeviceWidget.PublishState("DisableFBSMV");

                // The optional controls below are cast with as, so a control of another type
                // leaves the field null, the same as a missing control.
                IProLinkControl algorithmstate = this._DeviceWidget.GetControl("SetMVAlgorithmState");
                if (algorithmstate != null)
                {
                    this.AlgorithmlabelControl = algorithmstate as LabelControl;
                }

                IProLinkControl control = this._DeviceWidget.GetControl("step5RunMv");
                if (control != null)
                {
                    this.groupBoxUpdateHeader = control as ProLinkGroupBoxLayout;
                }

                IProLinkControl abortMsg = this._DeviceWidget.GetControl("AbortMessage");
                if (abortMsg != null)
                {
                    this.abortMessageCntrl = abortMsg as LabelControl;
                }
				
					// The save indicator starts with status "True" and is made visible later by
					// SetVisiblityforAnimatedImage.
					Resultcontrol= this._DeviceWidget.GetControl("DataSMVSaveControl") as ProlinkImageHyperlinkData;
                if (Resultcontrol !=null)
                {
                    Resultcontrol.SetStatus("True");
                }
                // This cast must succeed because UpdateProgress and the end-state members call the
                // progress bar without a null check.
                this._ProLinkProgressBar = this.progressBar as ProLinkProgressBar;
                if (this._ProLinkProgressBar == null)
                {
                    return false;
                }

                // Writes the verification mode: 1 when the type code is 075 and the named feature
                // is off, 6 in every other case. Only a Good status starts the run.
                StatusCode status = Device.Write("EnableFCFVerification", Device.Identity.DeviceTypeCode == 075 && Device.IsFeatureEnabled("IsETO45361_4200")==false ? 1 : 6);

                if (status == StatusCode.Good)
                {
                    // The stored mode depends on the type code only: 1 for type 075, otherwise 6.
                    Device.MVMode = Device.Identity.DeviceTypeCode == 075 ? 1 : 6;
                    _mvViewModel.BaselineTestNote = this.Device.ResourceProvider.GetString("FieldBaseLineMVNote");
                    _mvViewModel.IsMVFieldBaseLine = true;
                    _mvViewModel.IsMVFieldBaseLineRun = false;
                    this.Device.MVFieldBaseLineRun.ISMVFieldBaseLineRun = true;
                    // Blanks any abort text left from a previous run. This line needs the
                    // AbortMessage label to exist; if it is missing, the exception goes to the
                    // catch block.
                    abortMessageCntrl.SetLabel(" ");
                    this._ProLinkProgressBar.Visible = true;
                    _mvViewModel.isTestStarted = true;
                    this._ProLinkProgressBar.UpdateProgressBarValue(5);

                    /////--------------hide start buttons-----------//////

                    this.ShowHideButtons("RunMeterVerification", false);
                    // Run is hidden and Abort is shown, so only aborting is offered while the run
                    // is active. The status labels from earlier runs are hidden as well.
                    this.ShowHideButtons("AbortMeterVerification", true);
                    this.ShowHideControls("SavetoDataBaseInProgress", false);
                    this.ShowHideControls("BaselineCompletedStatus", false);
                    this.ShowHideControls("AbortMessage", false);

                    ///disabling wizard buttons
                    this.SetButtonState(false);
                    ///-------------------------------------------///

                    ///----------------hiding show current values and close button-------------------- //
                    this.ShowHideButtonControl("RunMeterVerification", false);
                    // ShowHideButtonControl enables or disables rather than hiding, so these
                    // buttons stay on screen but cannot be pressed.
                    this.ShowHideButtonControl("ShowCurrentValues", false);
                    this.ShowHideButtonControl("HideCurrentValues", false);
                    ///-------------------------------------------///

                    System.Threading.Thread.Sleep(2000);

                    // After the mode write and the UI changes, the calling thread sleeps for two
                    // seconds. Initializing the view model is then the last step of a successful
                    // start.
                    this._mvViewModel.InitializeViewModel();
                }
                else
                {
                    // On a rejected write the message combines the rejection text, the device's
                    // write-protection message and the current time. Execute then returns false
                    // with the close button still disabled.
                    ProlinkMessageBox.Show(ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now.ToString(),
                    ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK,
                     MessageBoxImage.Hand);
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                // An exception is logged and Execute returns false, so the caller can tell a
                // thrown failure from a successful start.
                this.log.Error(@"Failed to run Meter Verification", ex);
                // Close is re-enabled here so the wizard can still be closed after a thrown
                // failure.
                SetCloseButtonState(true);
            }
            return false;
        }

        /// <summary>
        /// Returns the current widget values for every item in the named group as name/value pairs.
        /// Returns null when the device has no such group. Items the widget does not hold are left
        /// out, so the result can be empty.
        /// </summary>
        public ItemValueCollection GetMVFBLiveData(string mvFBgroupName)
        {
            ItemValueCollection values = new ItemValueCollection();

            ItemCollection Collection = Device.GetItemCollectionFromGroup(mvFBgroupName);

            if (Collection == null)
            {
                return null;
            }

            foreach (var item in Collection)
            {
                DataItem dataitem = _DeviceWidget.GetItem(item.Name);

                if (dataitem != null)
                {
                    ItemValue value = new ItemValue(dataitem.Name, dataitem.Value);
                    values.Add(value);
                }

            }
            return values;
        }

        /// <summary>
        /// Appends the verification values and the air/water calibration values to the device's log
        /// file as tab-separated text. The verification group gives a header row and one row per
        /// item (label, Modbus address, value). The two calibration groups are merged into rows of
        /// label, air value and water value under an AirData/WaterData header. Any exception is
        /// logged, and the text is then not appended.
        /// </summary>
        public void SaveDataToCSV()
        {
            try
            {
                // The order matters. The verification block and the AirData/WaterData header are
                // built during the first group, while the two calibration groups only fill the
                // maps that become rows after this loop.
                string[] mvFBliveDataGroupNames = new string[] { "MVFBVerificationDataVariables", "MVFBAmpCalWaterDataVariables", "MVFBAmpCalAirDataVariables" };

                StringBuilder strBuiler = new StringBuilder();

                string data = string.Empty;

                // Row keys of the air/water table in first-seen order. This list fixes the row
                // order, while the two maps hold the values.
                List<string> List = new List<string>();

                // A group the device does not have is skipped, so the file can lack the
                // verification block and its AirData/WaterData header.
                foreach (var groupName in mvFBliveDataGroupNames)
                {
                    ItemValueCollection mvFBLiveValues = GetMVFBLiveData(groupName);

                    if (mvFBLiveValues == null)
                    {
                        continue;
                    }

                    if (groupName == "MVFBVerificationDataVariables")
                    {
                        // Header row of parameter label, register and value, separated by tabs,
                        // with a newline before it and a blank line after it.
                        data = "\n" +
                        Device.ResourceProvider.GetString("MeterVerificationParameterAsLeft") + DELIMETER + Device.ResourceProvider.GetString("DeviceRegister") +
                        DELIMETER + Device.ResourceProvider.GetString("DeviceValue");

                        strBuiler.AppendLine(data + "\n");

                        foreach (ItemValue value in mvFBLiveValues)
                        {
                            // Only items that have an NDDA definition and a non-null name and
                            // value get a row; all others are skipped.
                            NDDADataItemDefinition NDDAdef = Device.GetDataItemDefinition(value.Name) as NDDADataItemDefinition;
                            string formatter;                            

                            if (NDDAdef != null)
                            {
                                data = string.Empty;

                                if (value.Name != null && value.Value != null)
                                {   
                                    DataItem dataitem = _DeviceWidget.GetItem(value.Name);
                                    
                                    if (dataitem != null && dataitem.Definition != null)
                                    {
                                        
                                        // The value is read again from the device as a float
                                        // instead of taking the widget's value. It is then
                                        // formatted to five decimals, through the named formatter
                                        // if one exists and directly otherwise, so 1.5 becomes
                                        // "1.50000".
                                        double itemValue = Device.ReadValue<float>(dataitem.Name);

                                        formatter = dataitem.Definition.Formatter;
                                        if (!string.IsNullOrEmpty(formatter))
                                        {
                                            IValueFormatter converter = _DeviceWidget.Device.GetFormatter(formatter);
                                            if (converter != null)
                                            {
                                                value.Value = converter.Format(itemValue, "0.00000").ToString();
                                            }
                                            else
                                            {
                                                value.Value =String.Format("{0:0.00000}", Convert.ToDouble( itemValue));

                                            }
                                        }
                                        else
                                        {
                                            value.Value =String.Format("{0:0.00000}", Convert.ToDouble( dataitem.Text));
                                        }
                                      
                                    }

                                    // If the widget has no such item, value.Value keeps the
                                    // unformatted value from GetMVFBLiveData. The row is the label
                                    // text, the Modbus address and the value.
                                    data = Device.ResourceProvider.GetString(NDDAdef.Label) + DELIMETER + NDDAdef.ModbusAddress + DELIMETER + value.Value.ToString();
                                    strBuiler.AppendLine(data);
                                }
                            }
                        }

                        strBuiler.AppendLine(string.Empty);

                        // The empty first cell lines up with the label column, so air values fall
                        // in the second column and water values in the third.
                        data = DELIMETER + Device.ResourceProvider.GetString("AirData") + DELIMETER + Device.ResourceProvider.GetString("WaterData");

                        strBuiler.AppendLine(data);
                    }

                    else if (groupName == "MVFBAmpCalAirDataVariables" || groupName == "MVFBAmpCalWaterDataVariables")
                    {
                        // For the calibration groups nothing is written yet; values only go into
                        // the two maps and the label list.
                        foreach (ItemValue value in mvFBLiveValues)
                        {
                            NDDADataItemDefinition NDDAdef = Device.GetDataItemDefinition(value.Name) as NDDADataItemDefinition;

                            string formatter;
                            
                            if (NDDAdef != null)
                            {
                                data = string.Empty;
                                if (value.Name != null && value.Value != null)
                                {
                                    DataItem dataitem = _DeviceWidget.GetItem(value.Name);

                                    if (dataitem != null && dataitem.Definition != null)
                                    {
                                        // Real and imaginary parts are not read from the device.
                                        // Their current value is passed through
                                        // GetAngularConvertedText instead.
                                        if (!dataitem.Definition.IsReal && !dataitem.Definition.IsImaginary)
                                        {
                                            double itemValue = Device.ReadValue<float>(dataitem.Name);

                                            formatter = dataitem.Definition.Formatter;

                                            if (!string.IsNullOrEmpty(formatter))
                                            {
                                                IValueFormatter converter = _DeviceWidget.Device.GetFormatter(formatter);
                                                if (converter != null)
                                                {
                                                    value.Value = converter.Format(itemValue, "0.00000").ToString(); 

                                                }
                                                else
                                                {
                                                    value.Value =  String.Format("{0:0.00000}", Convert.ToDouble(itemValue));

                                                }
                                            }
                                            else
                                            {
                                                value.Value = String.Format("{0:0.00000}", Convert.ToDouble(itemValue));
                                            }
                                        }
                                        else
                                        {
                                            value.Value = String.Format("{0:0.00000}", dataitem.GetAngularConvertedText(value.Value)).ToString();
                                        }

                                    }


                                    // The checks run in this order, so a name containing "_AIR" or
                                    // "_WATER" is classed by that before the "_2"/"_3" test. A
                                    // name matching none of them goes to the air column.
                                    if (value.Name.Contains("_AIR"))
                                    {
                                        string _AirDspName = string.Empty;
                                        _AirDspName = NDDAdef.Label;

                                        if (!List.Contains(_AirDspName))
                                        {
                                            List.Add(_AirDspName);
                                        }

                                        // The containment check keeps the first value stored for a
                                        // label; a later item with the same label is dropped.
                                        if (!_airVariables.ContainsKey(NDDAdef.Label))

                                            _airVariables.Add(_AirDspName, value.Value.ToString());
                                    }
                                    else if (value.Name.Contains("_WATER"))
                                    {
                                        string _WaterDspName = string.Empty;
                                        _WaterDspName = NDDAdef.Label;

                                        if (!List.Contains(_WaterDspName))
                                        {
                                            List.Add(_WaterDspName);
                                        }

                                        if (!_waterVariables.ContainsKey(_WaterDspName))

                                            _waterVariables.Add(_WaterDspName, value.Value.ToString());
                                    }
                                    else if (value.Name.Contains("_2") || value.Name.Contains("_3"))
                                    {
                                        string customlable = string.Empty;
                                        // Four known item names get a shared resource label. For
                                        // example, Delta_T_2 and Delta_T_3 both key the DeltaT
                                        // row, giving its air and water values side by side.
                                        switch (NDDAdef.Name)
                                        {
                                            case "Drive_Current_2":
                                            case "Drive_Current_3":
                                                customlable = Device.Context.ResourceProvider.GetString("DriveCurrent");
                                                break;
                                            case "Delta_T_2":
                                            case "Delta_T_3":
                                                customlable = Device.Context.ResourceProvider.GetString("DeltaT");
                                                break;
                                            case "Temperature_dfp_2":
                                            case "Temperature_dfp_3":
                                                customlable = Device.Context.ResourceProvider.GetString("Temperature");
                                                break;
                                            case "Density_dfp_2":
                                            case "Density_dfp_3":
                                                customlable = Device.Context.ResourceProvider.GetString("Density");
                                                break;
                                        }
                                        if (value.Name.Contains("_2"))
                                        {

                                            // Any other name is keyed by the text before "_2". For
                                            // example, Gain_2 gives the key Gain, which pairs with
                                            // Gain_3 in the water column through the matching
                                            // split below.
                                            string[] TestString = value.Name.Split(new string[] { "_2" }, StringSplitOptions.RemoveEmptyEntries);

                                            if (string.IsNullOrEmpty(customlable))
                                            {
                                                customlable = TestString[0];
                                                IProLinkControl Control = this._DeviceWidget.GetControl(customlable);
                                            }
                                            if (!List.Contains(customlable))
                                            {
                                                List.Add(customlable);
                                            }

                                            if (!_airVariables.ContainsKey(customlable))

                                                _airVariables.Add(customlable, value.Value.ToString());

                                        }
                                        else if (value.Name.Contains("_3"))
                                        {

                                            string[] TestString = value.Name.Split(new string[] { "_3" }, StringSplitOptions.RemoveEmptyEntries);

                                            if (string.IsNullOrEmpty(customlable))
                                            {
                                                customlable = TestString[0];
                                            }

                                            if (!List.Contains(customlable))
                                            {
                                                List.Add(customlable);
                                            }

                                            if (!_waterVariables.ContainsKey(customlable))

                                                _waterVariables.Add(customlable, value.Value.ToString());

                                        }


                                    }
                                    else
                                    {
                                        // Names with none of the markers go into the air column
                                        // only, under their definition label.
                                        if (!List.Contains(NDDAdef.Label))
                                        {
                                            List.Add(NDDAdef.Label);
                                        }

                                        if (!_airVariables.ContainsKey(NDDAdef.Label))

                                            _airVariables.Add(NDDAdef.Label, value.Value.ToString());

                                    }
                                }

                            }
                        }
                    }

                }

                if (List != null && List.Count >= 0)
                {
                    // Each key gives one row. An air-only key gives the label and the air value. A
                    // water-only key gives the label, an empty air cell and the water value. A key
                    // in both maps gives all three cells.
                    foreach (string value in List)
                    {
                        data = string.Empty;

                        if (_airVariables.ContainsKey(value) && !_waterVariables.ContainsKey(value))
                        {
                            // The key is looked up again as a resource name, and the result of
                            // that lookup becomes the row's first cell.
                            data = Device.Context.ResourceProvider.GetString(value) + DELIMETER + _airVariables[value];
                        }
                        else if (!_airVariables.ContainsKey(value) && _waterVariables.ContainsKey(value))
                        {
                            data = Device.Context.ResourceProvider.GetString(value) + DELIMETER + DELIMETER + _waterVariables[value];
                        }
                        else if (_airVariables.ContainsKey(value) == false && _waterVariables.ContainsKey(value) == false)
                        {
                            continue;
                        }
                        else if (_airVariables.ContainsKey(value) && _waterVariables.ContainsKey(value))
                        {
                            data = Device.Context.ResourceProvider.GetString(value) + DELIMETER + _airVariables[value] + DELIMETER + _waterVariables[value];
                        }
                        strBuiler.AppendLine(data);
                    }
                }

                // All the text is appended in one call at the end, in UTF-16 (Encoding.Unicode),
                // to the path held in the device identity. Existing content of that file is kept.
                System.IO.File.AppendAllText(_DeviceWidget.Device.Identity.logPath, strBuiler.ToString(), Encoding.Unicode);
            }
            catch (Exception ex)
            {
                log.Error("CalibrationOperations.cs :: FieldBaselineRunNormalMeterVerificationOperation : SaveDataToCSV() " + ex);
            }
        }

        /// <summary>
        /// Returns the page to its idle layout after an abort and shows status as the abort text.
        /// On a manual abort, the Run control stays disabled while the method waits for the device.
        /// Non-HART devices of type 072, 071 or 070, and FRP devices, poll MeterVerificationEnabled
        /// until it reads 0; every other case sleeps 20 seconds. A wait cursor is shown during the
        /// wait.
        /// </summary>
        public void SetMVAbortStatus(string status)
        {
            this._ProLinkProgressBar.Visible = false;
            this._ProLinkProgressBar.UpdateProgressBarValue(0);
            string abortMessage = string.Empty;

            // The do-while reads the device at least once before testing this value, so its
            // starting 0 never ends the loop early.
            int testStatus = 0;
            this.SetCloseButtonState(true);
            this.abortMessageCntrl.Visible = true;
            this.abortMessageCntrl.SetLabelText(status);

            ///----------------hiding show current values and close button-------------------- //
            this.ShowHideButtons("RunMeterVerification", true);
            this.ShowHideButtons("AbortMeterVerification", false);
            this.ShowHideButtonControl("ShowCurrentValues", true);
            this.ShowHideButtonControl("HideCurrentValues", true);

            this.ShowHideControls("BaselineProgressStatus", false);
            this.ShowHideControls("SetMVAlgorithmState", false);

            IProLinkControl start = this._DeviceWidget.GetControl("RunMeterVerification");
            if (_mvViewModel.isManualAborted)
            {
                _DeviceWidget.DisableControl(start);

                // HART devices skip polling and always take the fixed 20-second wait.
                if (!(Device.IsFeatureEnabled("IsHart")))
                {
                if (Device.Identity.DeviceTypeCode == 072 || Device.Identity.DeviceTypeCode == 071 || Device.Identity.DeviceTypeCode == 070 || Device.IsFRPDevice )
                {
                    abortMessage = "MeterVerificationEnabled";

                    // Cursor changes go through the application dispatcher because
                    // Mouse.OverrideCursor is tied to the UI thread. Invoke waits until the change
                    // is made.
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
                    new Action(delegate ()
                    {
                        Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

                    }));
                    // The loop has no count or delay. It re-reads as fast as ReadValue returns and
                    // ends only when the device reports 0 or the read throws.
                    do
                    {
                        testStatus = Device.ReadValue<int>(abortMessage);
                    }
                    while (testStatus != 0);

                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
                    new Action(delegate ()
                    {
                        Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;

                    }));
                }
                else
                {

                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
                    new Action(delegate ()
                    {
                        Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

                    }));

                    // Fixed 20-second wait on the calling thread for the device types that are not
                    // polled.
                    System.Threading.Thread.Sleep(20000);

                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
                    new Action(delegate ()
                    {
                        Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;

                    }));
                }
                }
                else
                {

                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
                    new Action(delegate ()
                    {
                        Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

                    }));

                    System.Threading.Thread.Sleep(20000);

                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
                    new Action(delegate ()
                    {
                        Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;

                    }));
                }

                // Run is enabled again after the wait. The same call just below covers the case
                // without a manual abort.
                _DeviceWidget.EnableControl(start);
            }
            _DeviceWidget.EnableControl(start);
            ///----------------------///
            ///disabling wizard buttons
            this.SetButtonStateFinish(false);
            // SetButtonStateFinish(false) turns off all wizard flags and the close button, so this
            // call re-enables only the close button.
            this.SetCloseButtonState(true);
            ///-------------------------------------------///

            this._mvViewModel.IsMVFieldBaseLine = false;
            this.Device.MVFieldBaseLineRun.ISMVFieldBaseLineRun = true;
           
            if (this.Resultcontrol != null)
            {
                this.Resultcontrol.Visible = false;
            }

            // Unsubscribing is the last step, as it is in MVCompleted and ShowFailedMsg.
            this._mvViewModel.UnSubscribe();
        }

        /// <summary>
        /// For true, passes (true, true, false) to the wizard's own SetButtonState; for false,
        /// passes all false. The close button is set to the same value. Does nothing if GetWidget
        /// returns no widget or the widget is not a WizardWidget.
        /// </summary>
        public void SetButtonState(bool status)
        {
            IDeviceWidget parentWidget = this.Device.Context.GetWidget("MeterVerificationBaselineWizard");
            if (parentWidget != null)
            {
                WizardWidget wizardWidget = parentWidget.Widget as WizardWidget;
                if (wizardWidget != null)
                {
                    if (status)
                    {
                        wizardWidget.SetButtonState(true, true, false);
                    }
                    else
                    {
                        wizardWidget.SetButtonState(false, false, false);
                    }

                    wizardWidget.SetCloseButtonState(status);
                }
            }
        }

        /// <summary>
        /// Changes only the close button; the three wizard flags are left as they are.
        /// </summary>
        public void SetCloseButtonState(bool value)
        {
            IDeviceWidget parentWidget = this.Device.Context.GetWidget("MeterVerificationBaselineWizard");
            if (parentWidget != null)
            {
                WizardWidget wizardWidget = parentWidget.Widget as WizardWidget;
                if (wizardWidget != null)
                {
                    wizardWidget.SetCloseButtonState(value);
                }
            }
        }

        /// <summary>
        /// Like SetButtonState, except that true sets only the second flag: (false, true, false).
        /// </summary>
        public void SetNextButtonState(bool value)
        {
            IDeviceWidget parentWidget = this.Device.Context.GetWidget("MeterVerificationBaselineWizard");
            if (parentWidget != null)
            {
                WizardWidget wizardWidget = parentWidget.Widget as WizardWidget;
                if (wizardWidget != null)
                {
                    if (value)
                    {
                        wizardWidget.SetButtonState(false, true, false);
                    }
                    else
                    {
                        wizardWidget.SetButtonState(false, false, false);
                    }
                    wizardWidget.SetCloseButtonState(value);
                }
            }
        }

        /// <summary>
        /// Like SetButtonState, except that true sets only the third flag: (false, false, true).
        /// </summary>
        public void SetButtonStateFinish(bool buttonstate)
        {
            IDeviceWidget parentWidget = this.Device.Context.GetWidget("MeterVerificationBaselineWizard");
            if (parentWidget != null)
            {
                WizardWidget wizardWidget = parentWidget.Widget as WizardWidget;
                if (wizardWidget != null)
                {
                    if (buttonstate)
                    {
                        wizardWidget.SetButtonState(false, false, true);
                    }
                    else
                    {
                        wizardWidget.SetButtonState(false, false, false);
                    }

                    wizardWidget.SetCloseButtonState(buttonstate);
                }
            }
        }

        /// <summary>
        /// Sets Visible on the ProLinkButton with that name. A missing control or one of another
        /// type is ignored.
        /// </summary>
        private void ShowHideButtons(string name, bool status)
        {
            IProLinkControl runMeterVerification = this._DeviceWidget.GetControl(name);

            if (runMeterVerification != null)
            {
                ProLinkButton button = runMeterVerification as ProLinkButton;

                if (button != null)
                {
                    if (status)
                    {
                        button.Visible = true;
                    }
                    else
                    {
                        button.Visible = false;
                    }
                }
            }
        }

        /// <summary>
        /// Enables or disables the button through the widget rather than hiding it, so the button
        /// stays visible either way.
        /// </summary>
        public void ShowHideButtonControl(string name, bool status)
        {
            IProLinkControl ShowHideControl = this._DeviceWidget.GetControl(name);

            if (ShowHideControl != null)
            {
                ProLinkButton button = ShowHideControl as ProLinkButton;

                if (button != null)
                {
                    if (status)
                    {
                        this._DeviceWidget.EnableControl(button);
                    }
                    else
                    {
                        this._DeviceWidget.DisableControl(button);
                    }
                }
            }
        }

        /// <summary>
        /// Shows or hides the LabelControl with that name through the widget. Other control types
        /// are ignored.
        /// </summary>
        private void ShowHideControls(string name, bool status)
        {
            IProLinkControl runMeterVerification = this._DeviceWidget.GetControl(name);

            if (runMeterVerification != null)
            {
                this.labelcontrol = runMeterVerification as LabelControl;

                if (this.labelcontrol != null)
                {
                    if (status)
                    {
                        this._DeviceWidget.ShowControl(this.labelcontrol);
                    }
                    else
                    {
                        this._DeviceWidget.HideControl(this.labelcontrol);
                    }
                }
            }
        }

        #endregion Public Methods

        #region IStartPage Members

        /// <summary>
        /// The start-page members below have empty bodies, so calls to them have no effect.
        /// </summary>
        public void SetZeroChanged(bool bChanged, string m_strZeroChangeDetails)
        {
        }

        public void SetConfigChanged(bool bChanged, string m_strCfgChangeDetails)
        {
        }

        public void SetRunCounter(string runCounter)
        {
        }

        #endregion IStartPage Members

        #region IMVCommon Members

        /// <summary>
        /// Passes the value straight to the progress bar. The field is not null-checked, so this
        /// needs Execute to have found the bar.
        /// </summary>
        public void UpdateProgress(int progressValue)
        {
            this._ProLinkProgressBar.UpdateProgressBarValue(progressValue);
        }

        /// <summary>
        /// Empty bodies: these page calls have no effect here.
        /// </summary>
        public void SetStartAbortText(string abortText)
        {
        }

        public void ResetOutputBehavior(bool value)
        {
        }

        public void ShowPreviousTestResult(bool value)
        {
        }

        /// <summary>
        /// Always hides the abort message. The algorithm text is shown only when the label exists
        /// and the view model reports a run in progress.
        /// </summary>
        public void SetAlgorithmState(string algorithmState)
        {
            this.abortMessageCntrl.Visible = false;

            if (this.AlgorithmlabelControl != null && this.IsMVInProgress())
            {
                this.AlgorithmlabelControl.Visible = true;
                this.AlgorithmlabelControl.SetLabelText(algorithmState);
            }
        }

        /// <summary>
        /// Shows the given text in the abort-message label and puts the page into its running
        /// layout: progress bar visible, Abort shown, Run hidden and wizard buttons off. The
        /// current-values buttons are made visible here; their enabled state is not changed.
        /// </summary>
        public void SetMVStateLabel(string abortMessage)
        {
            this.abortMessageCntrl.Visible = true;
            this.abortMessageCntrl.SetLabelText(abortMessage);
            this.ShowHideButtons("ShowCurrentValues", true);
            this.ShowHideButtons("HideCurrentValues", true);

            this.ShowHideControls("SetMVAlgorithmState", true);
            this._ProLinkProgressBar.Visible = true;

            this.ShowHideButtons("RunMeterVerification", false);
            this.ShowHideButtons("AbortMeterVerification", true);
            this.SetButtonState(false);
        }

        /// <summary>
        /// With visible set to true, the control is shown and its image status is set. The cast
        /// result is used without a check, so the control must be a ProlinkImageHyperlinkData.
        /// </summary>
        public void SetStatus(string status, bool visible)
        {
            IProLinkControl _statusControl = this._DeviceWidget.GetControl("StatusControl");

            if (_statusControl != null)
            {
                if (visible)
                {
                    this._DeviceWidget.ShowControl(_statusControl);
                    ProlinkImageHyperlinkData _imageControl = _statusControl as ProlinkImageHyperlinkData;
                    _imageControl.SetStatus(status);
                }
                else
                {
                    this._DeviceWidget.HideControl(_statusControl);
                }
            }
        }

        /// <summary>
        /// Maps TRUE to "TickMark", FALSE to "ExlamatoryMark" and ERROR to "Error". For any other
        /// value, the control is only made visible and keeps its last status.
        /// </summary>
        public void SetMVStateImage(AbortStatus abortStatus)
        {
            this._DeviceWidget.GetControl("StatusControl").Visible = true;
            switch (abortStatus)
            {
                case AbortStatus.TRUE:
                    this.SetStatus("TickMark", true);

                    break;

                case AbortStatus.FALSE:
                    this.SetStatus("ExlamatoryMark", true);

                    break;

                case AbortStatus.ERROR:
                    this.SetStatus("Error", true);

                    break;
            }
        }

        /// <summary>
        /// The remaining query members return fixed values: an empty status text, and false for
        /// every flag.
        /// </summary>
        public string GetMVStatusText()
        {
            return string.Empty;
        }

        public void GetChangedStatus(out bool zeroChanged, out bool configChanged)
        {
            zeroChanged = false;
            configChanged = false;
        }

        public bool GetHeldatFaultState()
        {
            return false;
        }

        public bool GetHeldatLastState()
        {
            return false;
        }

        public bool GetContinueState()
        {
            return false;
        }

        /// <summary>
        /// Shows the failure message on the UI thread and waits until the user closes it, because
        /// Dispatcher.Invoke is synchronous. Only then is the page reset to idle: wizard flags off,
        /// close on, and Run enabled and shown.
        /// </summary>
        public void ShowFailedMsg()
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
            new Action(delegate ()
            {
                ProlinkMessageBox.Show(ResourceProvider.GetString("IDS_FCFV_FAILED"), ResourceProvider.GetString("MeterVerification"), MessageBoxButtons.OK,
                     MessageBoxImage.Exclamation);

            }));

            this._ProLinkProgressBar.Visible = false;

            this._ProLinkProgressBar.UpdateProgressBarValue(0);

            this.SetButtonState(false);
            this.SetCloseButtonState(true);

            this.ShowHideButtonControl("RunMeterVerification", true);
            this.ShowHideButtonControl("ShowCurrentValues", true);
            this.ShowHideButtonControl("HideCurrentValues", true);
            this.ShowHideControls("BaselineProgressStatus", false);
            this.ShowHideControls("SetMVAlgorithmState", false);
            this.ShowHideButtons("RunMeterVerification", true);
            this.ShowHideButtons("AbortMeterVerification", false);

            this._mvViewModel.IsMVFieldBaseLine = false;
            this.Device.MVFieldBaseLineRun.ISMVFieldBaseLineRun = true;

            if (this.Resultcontrol != null)
            {
                this.Resultcontrol.Visible = false;
            }

            this._mvViewModel.UnSubscribe();
        }

        #endregion IMVCommon Members

        #region IMVStartPage Members

        /// <summary>
        /// Has an empty body, so an abort request through this member does nothing on this page.
        /// </summary>
        public void AbortMeterVerification(bool isViewtoCloseAfterAbort)
        {
        }

        /// <summary>
        /// Always hides the algorithm label and resets the save image's status to "True". While the
        /// save image is visible, Abort is disabled; when the image is hidden, Abort is enabled
        /// again.
        /// </summary>
        public void SetVisiblityforAnimatedImage(bool isVisble)
        {
            if (this.AlgorithmlabelControl != null)
            {
                this.AlgorithmlabelControl.Visible = false;
            }

            if (this.Resultcontrol != null)
            {
				this.Resultcontrol.SetStatus("True");
                this.Resultcontrol.Visible = isVisble;
            }

            if (isVisble)
            {
                this.ShowHideButtonControl("AbortMeterVerification", false);
            }
            else
            {
                this.ShowHideButtonControl("AbortMeterVerification", true);
            }
        }

        /// <summary>
        /// Reads the view model's flag. Calling this before Execute has created the view model
        /// throws.
        /// </summary>
        public bool IsMVInProgress()
        {
            return this._mvViewModel.IsMVInProgress;
        }

        private void ButtonStatus(bool value)
        {
            this.SetNextButtonState(value);
        }

        /// <summary>
        /// Ends a successful run. It hides the progress bar and the TickLayout control, and sets
        /// the wizard buttons from the view model's verificationState. It shows the success and
        /// out-of-range messages when those controls exist, and puts a green check mark in the step
        /// header.
        /// </summary>
        public void MVCompleted()
        {
            this._ProLinkProgressBar.Visible = false;
            #region Hide Hourglass Image after Completed the Meter Varification

            IProLinkControl resultImageLayout = _DeviceWidget.GetControl("TickLayout");

            if (resultImageLayout != null)
            {
                resultImageLayout.Visible = false;
            }

            #endregion
            this._ProLinkProgressBar.UpdateProgressBarValue(0);

            // With verificationState true, the wizard flags become (false, true, false) and close
            // is on. With false, all flags and close are off.
            if (_mvViewModel.verificationState)
            {
                this.ButtonStatus(true);
            }
            else
            {
                this.ButtonStatus(false);
            }

            IProLinkControl successMsg = this._DeviceWidget.GetControl("SuccessMvMsg");

            if (successMsg != null)
            {
                successMsg.Visible = true;
            }
            
            if (this.groupBoxUpdateHeader != null)
            {
                this.groupBoxUpdateHeader.AttachImageWithHeader("Images/Green_Checkmark.png");
            }
            // Run is disabled but made visible, so after completion it shows as inactive while
            // Abort is hidden.
            this.ShowHideButtonControl("RunMeterVerification", false);
            this.ShowHideButtonControl("ShowCurrentValues", true);
            this.ShowHideButtonControl("HideCurrentValues", true);
            this.ShowHideControls("BaselineProgressStatus", false);
            this.ShowHideControls("SetMVAlgorithmState", false);
            this.ShowHideButtons("RunMeterVerification", true);
            this.ShowHideButtons("AbortMeterVerification", false);

            this._mvViewModel.IsMVFieldBaseLine = false;
            this.Device.MVFieldBaseLineRun.ISMVFieldBaseLineRun = true;

            if (this.Resultcontrol != null)
            {
                this.Resultcontrol.Visible = false;
            }
            IProLinkControl outOfRange = this._DeviceWidget.GetControl("OutOfRangeMessage");

            if (outOfRange != null)
            {
                this._DeviceWidget.ShowControl(outOfRange);
            }

            this._mvViewModel.UnSubscribe();
        }

        /// <summary>
        /// Writes 1 to the save-factory-configuration item. Gen5 and FRP devices use
        /// SaveFactoryDefaultConfiguration, and all other devices use SaveFactoryDefaultCfg. The
        /// write status is not returned to the caller.
        /// </summary>
        public void SaveFactoryConfigurationOperation()
        {
            if (Device.IsGen5Device || Device.IsFRPDevice)
            {
                Device.Write("SaveFactoryDefaultConfiguration", 1);
            }
            else
            {
                Device.Write("SaveFactoryDefaultCfg", 1);
            }
        }

        #endregion IMVStartPage Members
    }
}
