/*
 * Runs the field reference point step of a meter verification wizard. Execute reads two
 * water-stiffness registers: if either is zero it offers to start
 * RunMeterVerificationReferencePointOperation instead, and otherwise it enables verification on
 * the transmitter, builds an MVStartPageViewModel that is given this object as its page, and sets
 * up the progress bar, labels and buttons. The IMVStartPage members (UpdateProgress,
 * SetAlgorithmState, MVCompleted, SetMVAbortStatus, ShowFailedMsg and the rest) update the screen
 * during and after a run, and most of them use the progress bar, abort label and view model fields
 * without checking them, so Execute must have set them first. SaveDataToCSV reads three item
 * groups and appends a tab-separated report to the device's log path. The wizard's buttons are
 * reached by looking up the MVFieldReferencePointWizard widget again on each call.
 */
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Core.UI;
using ProLink.MessageBox;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace ProLink.DeviceUI
{
    public class FieldReferenceRunNormalMeterVerificationOperation : WriteHotItemsOperation, IOperation, IDisposable, IMVStartPage
    {
        #region Variables

        private readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// One context per operation instance, handed to the view model that Execute creates.
        /// </summary>
        private readonly MeterVerificationContext _dbContext = new MeterVerificationContext();
        /// <summary>
        /// Holds the same object as progressBar, cast to the concrete type; Execute returns false
        /// if the cast fails, so the callbacks can use this field after a successful Execute.
        /// </summary>
        private ProLinkProgressBar _ProLinkProgressBar;
        private IProLinkControl progressBar;
        /// <summary>
        /// Overwritten by every ShowHideControls call, so it only ever holds the last label that
        /// method handled.
        /// </summary>
        private LabelControl labelcontrol;
        /// <summary>
        /// Set in Execute only when the AbortMessage control exists; SetAlgorithmState,
        /// SetMVStateLabel and SetMVAbortStatus use it without a null check.
        /// </summary>
        private LabelControl abortMessageCntrl;
        /// <summary>
        /// Null until Execute runs; IsMVInProgress, MVCompleted, ShowFailedMsg and SetMVAbortStatus
        /// dereference it.
        /// </summary>
        private MVStartPageViewModel _mvViewModel;
        /// <summary>
        /// May stay null when SetMVAlgorithmState is missing or is not a LabelControl; its users
        /// check for that.
        /// </summary>
        private LabelControl AlgorithmlabelControl;
        private ProlinkImageHyperlinkData Resultcontrol;
        /// <summary>
        /// Receives the green check image in MVCompleted when the step5RunMv group box was found.
        /// </summary>
        private ProLinkGroupBoxLayout groupBoxUpdateHeader;

        /// <summary>
        /// Column separator for every row that SaveDataToCSV writes.
        /// </summary>
        private readonly string DELIMETER = "\t";
        /// <summary>
        /// Maps a label or resource text to its formatted air value. Entries are only added when
        /// the key is missing, and nothing here clears the dictionary, so a later export keeps the
        /// value collected first for a label.
        /// </summary>
        public Dictionary<string, string> _airVariables = new Dictionary<string, string>();
        /// <summary>
        /// Same rules as _airVariables, for the water column of the export.
        /// </summary>
        public Dictionary<string, string> _waterVariables = new Dictionary<string, string>();
        public Configuration _ModbusConfiguration;

        #endregion

        #region Constructor
        /// <summary>
        /// Only passes the widget to the base; controls and the view model are set up in Execute.
        /// </summary>
        public FieldReferenceRunNormalMeterVerificationOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Returns false only when a required control or the view model is missing, or when the
        /// transmitter rejects the enable write. An exception is logged, Close is re-enabled and
        /// it returns false.
        /// </summary>
        public override bool Execute()
        {
            try
            {
                // Both registers are read before any UI change; a read that throws goes to the
                // catch, which logs the error and re-enables Close.
                int isFbsWaterStiffRPOact = Device.ReadValue<int>("DB_FRF_RPO_WATER_STIFF");
                int isFbsWaterStiffLPOact = Device.ReadValue<int>("DB_FRF_LPO_WATER_STIFF");

                // Close stays disabled for the run until the catch below or a later callback
                // (SetMVAbortStatus, ShowFailedMsg, MVCompleted via SetNextButtonState) turns it
                // back on.
                SetCloseButtonState(false);
                _DeviceWidget.ClearHotItem("IsFieldBaseLineCompleted");

                // Hides the result image from an earlier run; SetMVStateImage shows it again.
                var widget = _DeviceWidget.GetControl("StatusControl");
                if (widget != null)
                {
                    widget.Visible = false;
                }

                var deviceData = new MVDeviceData(Device);
                // The view model receives this object as its page, along with the shared context
                // and a device data wrapper.
                _mvViewModel = new MVStartPageViewModel(this, _dbContext, Device.Context, deviceData);
                if (_mvViewModel == null)
                    return false;

                // A missing progress bar ends Execute with false before any device write.
                progressBar = _DeviceWidget.GetControl("MeterVerificationProgressStatus");
                if (progressBar == null)
                    return false;

                // DisableFBSMV is published on every path that gets this far; only the OK answer
                // in the prompt below publishes EnableFBSMV.
                _DeviceWidget.PublishState("DisableFBSMV");

                // The next three controls are optional: "as" gives null for a wrong type, and the
                // fields then stay null.
                IProLinkControl algorithmLabelControl = _DeviceWidget.GetControl("SetMVAlgorithmState");
                if (algorithmLabelControl != null)
                    AlgorithmlabelControl = algorithmLabelControl as LabelControl;

                IProLinkControl groupBox = _DeviceWidget.GetControl("step5RunMv");
                if (groupBox != null)
                    groupBoxUpdateHeader = groupBox as ProLinkGroupBoxLayout;

                IProLinkControl abortMessageControl = _DeviceWidget.GetControl("AbortMessage");
                if (abortMessageControl != null)
                    abortMessageCntrl = abortMessageControl as LabelControl;

                Resultcontrol = _DeviceWidget.GetControl("DataSMVSaveControl") as ProlinkImageHyperlinkData;
                if (Resultcontrol != null)
                {
                    // Reset to "True", the same status that SetVisiblityforAnimatedImage sets
                    // before showing the control.
                    Resultcontrol.SetStatus("True");
                }
                _ProLinkProgressBar = progressBar as ProLinkProgressBar;
                if (_ProLinkProgressBar == null)
                    return false;

                // The condition reduces to "either register is zero" because the first clause
                // implies the second, so RPO = 0 with LPO = 7 takes this branch exactly as both
                // zero does.
                if (isFbsWaterStiffRPOact == 0 && isFbsWaterStiffLPOact == 0 || (isFbsWaterStiffRPOact == 0 || isFbsWaterStiffLPOact == 0))
                {
                    MessageBoxResults result = MessageBoxResults.Cancel;
                    // The message box runs on the UI thread, and Invoke blocks until the user
                    // answers; Execute then returns true whichever button was pressed.
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                    {
                        result = ProlinkMessageBox.Show(Device.ResourceProvider.GetString("IDS_FCFV_CFG_REFERENCE"),
                   Device.ResourceProvider.GetString("SMVFieldReferencePoint"),
                   MessageBoxButtons.OKCancel,
                   MessageBoxImage.Warning);

                        if (result == MessageBoxResults.Ok)
                        {
                            // On OK the reference point operation is started from here; on Cancel
                            // nothing else happens and DisableFBSMV stays in effect.
                            _DeviceWidget.PublishState("EnableFBSMV");
                            _DeviceWidget.ExecuteOperation("RunMeterVerificationReferencePointOperation");
                        }
                    }));
                }
                else if (Device.Write("EnableFCFVerification", 1) == StatusCode.Good)
                {

                    Device.MVMode = (int)MeterVerificationMode.POST;
                    // These flags mark the run as a field reference point run;
                    // IsMVFieldReferencePoint also makes SaveDataToCSV write a single Air column
                    // header.
                    _mvViewModel.BaselineTestNote = Device.ResourceProvider.GetString("FieldReferencePointMVNote");
                    _mvViewModel.IsMVFieldReferencePoint = true;
                    _mvViewModel.IsMVFieldBaseLine = true;
                    Device.MVFieldBaseLineRun.ISMVFieldBaseLineRun = true;
                    _mvViewModel.IsMVFieldBaseLineRun = false;
                    // This dereference assumes the "AbortMessage" control was found earlier. A
                    // missing control throws here, and the catch block returns false.
                    abortMessageCntrl.SetLabel(" ");
                    _ProLinkProgressBar.Visible = true;
                    _mvViewModel.isTestStarted = true;
                    // The bar starts at 5; later values come from UpdateProgress.
                    _ProLinkProgressBar.UpdateProgressBarValue(5);
                    ShowHideButtons("RunMeterVerification", false);
                    ShowHideButtons("AbortMeterVerification", true);
                    ShowHideControls("SavetoDataBaseInProgress", false);
                    ShowHideControls("BaselineCompletedStatus", false);
                    ShowHideControls("AbortMessage", false);
                    // Clears all three wizard button flags and also turns Close off.
                    SetButtonState(false);
                    ShowHideButtonControl("RunMeterVerification", false);
                    ShowHideButtonControl("ShowCurrentValues", false);
                    ShowHideButtonControl("HideCurrentValues", false);
                    // The calling thread pauses for two seconds before the view model is
                    // initialized.
                    Thread.Sleep(2000);
                    _mvViewModel.InitializeViewModel();
                }
                else
                {
                    // The message joins the rejection text, the write-protection reason and the
                    // current local time, separated by line breaks.
                    ProlinkMessageBox.Show(ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now.ToString(), ResourceProvider.GetString("ProLinkIII"),
                               MessageBoxButtons.Ok, MessageBoxImage.Error);
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                // After logging and re-enabling Close, control falls through to the final return
                // false.
                log.Error<Exception>("Failed to run Meter Verification", ex);
                SetCloseButtonState(true);
            }
            return false;
        }

        /// <summary>
        /// Takes the items of a device group and pairs each name with the value the widget
        /// currently holds. Items the widget has no data item for are skipped, so the result can be
        /// shorter than the group. An unknown group yields null, not an empty collection, and
        /// SaveDataToCSV skips that group.
        /// </summary>
        public ItemValueCollection GetMVFBLiveData(string mvFBgroupName)
        {

            ItemValueCollection updatedItemValueColl = new ItemValueCollection();
            ItemCollection groupCollection = Device.GetItemCollectionFromGroup(mvFBgroupName);
            if (groupCollection == null)
                return null;
            foreach (Item itemValue in groupCollection)
            {
                DataItem dataItem = _DeviceWidget.GetItem(itemValue.Name);
                if (dataItem != null)
                {
                    var newValue = new ItemValue(dataItem.Name, dataItem.Value);
                    updatedItemValueColl.Add(newValue);
                }
            }
            return updatedItemValueColl;
        }
        /// <summary>
        /// Builds the whole report in memory and appends it once at the end, so any exception on
        /// the way is logged and nothing is written. The report has a parameter/register/value
        /// table from the verification group, then a column header row, then one row per collected
        /// label with its air and water values.
        /// </summary>
        public void SaveDataToCSV()
        {
            try
            {
                // The verification group must come first: it writes the table and the column
                // header that the air and water rows under the loop sit beneath. Water is read
                // before Air, but the rows follow the first-seen order kept in variableName.
                string[] MVVerificationExportDataList = new string[] { "MVFBVerificationDataVariables", "MVFBAmpCalWaterDataVariables", "MVFBAmpCalAirDataVariables" };
                StringBuilder sb = new StringBuilder();
                string mvFBExportData = string.Empty;
                // Keeps each label once, in the order it was first seen, and sets the order of the
                // air/water rows.
                List<string> variableName = new List<string>();

                string format = string.Empty;
                foreach (var item in MVVerificationExportDataList)
                {
                    ItemValueCollection mvVerificationExportData = GetMVFBLiveData(item);
                    if (mvVerificationExportData != null)
                    {
                        if (item == "MVFBVerificationDataVariables")
                        {
                            // The leading "\n", AppendLine and the extra "\n" put blank lines
                            // around this heading row.
                            mvFBExportData = "\n" + Device.ResourceProvider.GetString("MeterVerificationParameterAsLeft") + DELIMETER + Device.ResourceProvider.GetString("DeviceRegister") + DELIMETER + Device.ResourceProvider.GetString("DeviceValue");
                            sb.AppendLine(mvFBExportData + "\n");
                            foreach (ItemValue itemValue in mvVerificationExportData)
                            {
                                // Items with no NDDA definition produce no row at all.
                                NDDADataItemDefinition definition = Device.GetDataItemDefinition(itemValue.Name) as NDDADataItemDefinition;
                                if (definition != null)
                                {
                                    mvFBExportData = string.Empty;
                                    // The value from GetMVFBLiveData is replaced below with a
                                    // freshly read and formatted one whenever the widget item and
                                    // its definition exist.
                                    if ((itemValue.Name != null) && (itemValue.Value != null))
                                    {
                                        DataItem item1 = _DeviceWidget.GetItem(itemValue.Name);
                                        if (item1 != null && item1.Definition != null)
                                        {
                                            // The value is read from the device as a float again
                                            // instead of taken from the widget snapshot. With a
                                            // named formatter that exists it is formatted with
                                            // "0.00000"; with a name but no formatter it gets five
                                            // decimals; with no formatter name the widget text is
                                            // parsed instead, e.g. "12.3" becomes "12.30000", and
                                            // text that does not parse throws and stops the
                                            // export.
                                            double dvalue = Device.ReadValue<float>(item1.Name);
                                            format = ((ElementDefinition)item1.Definition).Formatter;
                                            if (!string.IsNullOrEmpty(format))
                                            {
                                                var formatter = _DeviceWidget.Device.GetFormatter(format);
                                                if (formatter != null)
                                                {
                                                    itemValue.Value = formatter.Format(dvalue, "0.00000").ToString();
                                                }
                                                else
                                                {
                                                    itemValue.Value = string.Format("{0:0.00000}", Convert.ToDouble(dvalue));
                                                }
                                            }
                                            else
                                            {
                                                itemValue.Value = string.Format("{0:0.00000}", Convert.ToDouble(item1.Text));
                                            }

                                        }
                                        // Row layout is label, Modbus address, value; when the
                                        // widget item was missing, the unformatted snapshot value
                                        // is written.
                                        mvFBExportData = Device.ResourceProvider.GetString(definition.Label) + DELIMETER +
                                                 definition.ModbusAddress + DELIMETER + itemValue.Value.ToString();
                                        sb.AppendLine(mvFBExportData);
                                    }
                                }
                            }
                            sb.AppendLine(string.Empty);
                            // Because && binds tighter than ||, this is true when the operation
                            // definition value is MVFieldReferencePointWizard or when the view
                            // model marks a reference point run; either gives a header with only
                            // an Air column.
                            if (OperationDefinition.Value != null && OperationDefinition.Value == "MVFieldReferencePointWizard" || (_mvViewModel != null && _mvViewModel.IsMVFieldReferencePoint))
                            {
                                mvFBExportData = DELIMETER + Device.ResourceProvider.GetString("AirData");
                            }
                            else
                            {
                                mvFBExportData = DELIMETER + Device.ResourceProvider.GetString("AirData") + DELIMETER + Device.ResourceProvider.GetString("WaterData");
                            }
                            sb.AppendLine(mvFBExportData);
                        }
                        else if (item == "MVFBAmpCalAirDataVariables" || item == "MVFBAmpCalWaterDataVariables")
                        {
                            foreach (ItemValue itemValue in mvVerificationExportData)
                            {
                                NDDADataItemDefinition definition = Device.GetDataItemDefinition(itemValue.Name) as NDDADataItemDefinition;
                                if (definition != null)
                                {
                                    mvFBExportData = string.Empty;
                                    if ((itemValue.Name != null) && (itemValue.Value != null))
                                    {
                                        DataItem item1 = _DeviceWidget.GetItem(itemValue.Name);
                                        if (item1 != null && item1.Definition != null)
                                        {
                                            // Real and imaginary parts are formatted from their
                                            // existing value through GetAngularConvertedText;
                                            // every other item is read again from the device as a
                                            // float, formatted as above.
                                            if (!item1.Definition.IsReal && !item1.Definition.IsImaginary)
                                            {
                                                double dvalue = Device.ReadValue<float>(item1.Name);
                                                format = ((ElementDefinition)item1.Definition).Formatter;
                                                if (!string.IsNullOrEmpty(format))
                                                {
                                                    var formatter = _DeviceWidget.Device.GetFormatter(format);
                                                    if (formatter != null)
                                                    {
                                                        itemValue.Value = formatter.Format(dvalue, "0.00000").ToString();
                                                    }
                                                    else
                                                    {
                                                        itemValue.Value = string.Format("{0:0.00000}", Convert.ToDouble(dvalue));
                                                    }
                                                }
                                                else
                                                {
                                                    itemValue.Value = string.Format("{0:0.00000}", Convert.ToDouble(dvalue));
                                                }
                                            }
                                            else
                                            {
                                                itemValue.Value = string.Format("{0:0.00000}", (item1.GetAngularConvertedText(itemValue.Value)));
                                            }


                                        }
                                        // Names are sorted by the first match in this order:
                                        // "_AIR" to air by label, "_WATER" to water by label, "_2"
                                        // or "_3" to air or water under a shared name, and
                                        // anything else to air by label. A name that holds both
                                        // "_AIR" and "_2" therefore counts as air by label.
                                        if (itemValue.Name.Contains("_AIR"))
                                        {
                                            string srcLabel = string.Empty;
                                            srcLabel = definition.Label;
                                            if (!variableName.Contains(srcLabel))
                                            {
                                                variableName.Add(srcLabel);
                                            }

                                            // The ContainsKey guard keeps Add from throwing on a
                                            // repeated label; the first value stays.
                                            if (!_airVariables.ContainsKey(definition.Label))
                                            {
                                                _airVariables.Add(srcLabel, itemValue.Value.ToString());
                                            }
                                        }
                                        else if (itemValue.Name.Contains("_WATER"))
                                        {
                                            string srcLabel = string.Empty;
                                            srcLabel = definition.Label;

                                            if (!variableName.Contains(srcLabel))
                                            {
                                                variableName.Add(srcLabel);
                                            }

                                            if (!_waterVariables.ContainsKey(srcLabel))
                                            {
                                                _waterVariables.Add(srcLabel, itemValue.Value.ToString());
                                            }
                                        }
                                        else if (itemValue.Name.Contains("_2") || itemValue.Name.Contains("_3"))
                                        {
                                            string variablename = string.Empty;
                                            // Known pairs map to one localized name, so
                                            // Drive_Current_2 (air) and Drive_Current_3 (water)
                                            // land on the same key and share one row. That
                                            // localized text is the key, and it is passed to
                                            // GetString again when the rows are written.
                                            switch (definition.Name)
                                            {
                                                case "Drive_Current_2":
                                                case "Drive_Current_3":
                                                    variablename = Device.Context.ResourceProvider.GetString("DriveCurrent");
                                                    break;
                                                case "Delta_T_2":
                                                case "Delta_T_3":
                                                    variablename = Device.Context.ResourceProvider.GetString("DeltaT");
                                                    break;
                                                case "Temperature_dfp_2":
                                                case "Temperature_dfp_3":
                                                    variablename = Device.Context.ResourceProvider.GetString("Temperature");
                                                    break;
                                                case "Density_dfp_2":
                                                case "Density_dfp_3":
                                                    variablename = Device.Context.ResourceProvider.GetString("Density");
                                                    break;
                                            }
                                            // A name that contains both "_2" and "_3" is treated
                                            // as air here.
                                            if (itemValue.Name.Contains("_2"))
                                            {
                                                // When the switch found no name, the text before the
                                                // first "_2" is used, e.g. "Freq_2" gives "Freq".
                                                string[] name = itemValue.Name.Split(new string[] { "_2" }, StringSplitOptions.RemoveEmptyEntries);
                                                if (string.IsNullOrEmpty(variablename))
                                                {
                                                    variablename = name[0];
                                                    var ItemVal = _DeviceWidget.GetControl(variablename);
                                                }
                                                if (!variableName.Contains(variablename))
                                                {
                                                    variableName.Add(variablename);
                                                }

                                                if (!_airVariables.ContainsKey(variablename))
                                                {
                                                    _airVariables.Add(variablename, itemValue.Value.ToString());
                                                }
                                            }
                                            else if (itemValue.Name.Contains("_3"))
                                            {
                                                // Same fallback for water: "Freq_3" gives "Freq",
                                                // which pairs with "Freq_2" in one row.
                                                string[] name = itemValue.Name.Split(new string[] { "_3" }, StringSplitOptions.RemoveEmptyEntries);
                                                if (string.IsNullOrEmpty(variablename))
                                                    variablename = name[0];
                                                if (!variableName.Contains(variablename))
                                                {
                                                    variableName.Add(variablename);
                                                }

                                                if (!_waterVariables.ContainsKey(variablename))
                                                {
                                                    _waterVariables.Add(variablename, itemValue.Value.ToString());
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Names with no recognised marker are treated as air
                                            // values.
                                            if (!variableName.Contains(definition.Label))
                                            {
                                                variableName.Add(definition.Label);
                                            }
                                            if (!_airVariables.ContainsKey(definition.Label))
                                            {
                                                _airVariables.Add(definition.Label, itemValue.Value.ToString());
                                            }
                                        }
                                    }
                                }
                            }
                        }

                    }
                }
                // Each label becomes one row. Air only gives label and air value. Water only gives
                // label, an empty air column and the water value, since two tabs keep it under the
                // Water header. Both gives both values, and a label in neither dictionary is
                // skipped.
                if (variableName != null && variableName.Count >= 0)
                {
                    foreach (string s in variableName)
                    {
                        mvFBExportData = string.Empty;
                        if (_airVariables.ContainsKey(s) && !_waterVariables.ContainsKey(s))
                        {
                            mvFBExportData = Device.Context.ResourceProvider.GetString(s) + DELIMETER + _airVariables[s];
                        }
                        else if (!_airVariables.ContainsKey(s) && _waterVariables.ContainsKey(s))
                        {
                            mvFBExportData = Device.Context.ResourceProvider.GetString(s) + DELIMETER + DELIMETER + _waterVariables[s];
                        }
                        else if (!_airVariables.ContainsKey(s) && !_waterVariables.ContainsKey(s))
                        {
                            continue;
                        }
                        else if (_airVariables.ContainsKey(s) && _waterVariables.ContainsKey(s))
                        {
                            mvFBExportData = Device.Context.ResourceProvider.GetString(s) + DELIMETER + _airVariables[s] + DELIMETER + _waterVariables[s];
                        }
                        sb.AppendLine(mvFBExportData);
                    }
                }
                // The report is appended in UTF-16 to the device log path, so earlier content is
                // kept and each call adds another report.
                File.AppendAllText(_DeviceWidget.Device.Identity.logPath, sb.ToString(), Encoding.Unicode);
            }
            catch (Exception ex)
            {
                log.Error("CalibrationOperations.cs :: FieldReferenceRunNormalMeterVerificationOperation : SaveDataToCSV() " + ex);
            }
        }
        /// <summary>
        /// Returns the page to its idle layout after an abort and shows the status text. It needs
        /// Execute to have succeeded, because the progress bar, abort label and view model are used
        /// without checks.
        /// </summary>
        public void SetMVAbortStatus(string status)
        {
            _ProLinkProgressBar.Visible = false;
            _ProLinkProgressBar.UpdateProgressBarValue(0);
            string SMVID = string.Empty;
            int ValueOfSMVID = 0;
            SetCloseButtonState(true);
            abortMessageCntrl.Visible = true;
            abortMessageCntrl.SetLabelText(status);
            ShowHideButtons("RunMeterVerification", true);
            ShowHideButtons("AbortMeterVerification", false);
            ShowHideButtonControl("ShowCurrentValues", true);
            ShowHideButtonControl("HideCurrentValues", true);
            ShowHideControls("BaselineProgressStatus", false);
            ShowHideControls("SetMVAlgorithmState", false);
            IProLinkControl runMV = _DeviceWidget.GetControl("RunMeterVerification");
            // On a manual abort, Run is disabled while a non-HART device is polled:
            // MeterVerificationEnabled is read with no pause between reads until it returns 0,
            // under a wait cursor set and cleared on the UI thread.
            if (_mvViewModel.isManualAborted)
            {
                _DeviceWidget.DisableControl(runMV);
                if (!Device.IsFeatureEnabled("IsHart"))
                {
                    SMVID = "MeterVerificationEnabled";
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                    {
                        Mouse.OverrideCursor = Cursors.Wait;
                    }));
                    do
                    {
                        ValueOfSMVID = Device.ReadValue<int>(SMVID);
                    } while (ValueOfSMVID != 0);
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                    {
                        Mouse.OverrideCursor = Cursors.Arrow;
                    }));
                }
                _DeviceWidget.EnableControl(runMV);
            }

            // Run ends up enabled whether or not the manual-abort branch ran.
            _DeviceWidget.EnableControl(runMV);
            // SetButtonStateFinish(false) also turns Close off, so the SetCloseButtonState(true)
            // after it must stay in this order to leave Close usable.
            SetButtonStateFinish(false);
            SetCloseButtonState(true);
            Device.MVFieldBaseLineRun.ISMVFieldBaseLineRun = true;
            _mvViewModel.IsMVFieldBaseLine = false;
            if (Resultcontrol != null)
            {
                Resultcontrol.Visible = false;
            }
            // Unsubscribing comes last, after all UI and flag resets.
            _mvViewModel.UnSubscribe();

        }
        /// <summary>
        /// The wizard widget is looked up on each call, and nothing happens when it is missing or
        /// not a WizardWidget. true sets the first two button flags, false clears all three, and
        /// Close follows the same value.
        /// </summary>
        public void SetButtonState(bool status)
        {
            var wizardWidgetW = Device.Context.GetWidget("MVFieldReferencePointWizard");
            if (wizardWidgetW != null)
            {
                var widget = wizardWidgetW.Widget as WizardWidget;
                if (widget != null)
                {
                    if (status)
                    {
                        widget.SetButtonState(true, true, false);
                    }
                    else
                    {
                        widget.SetButtonState(false, false, false);
                    }
                    widget.SetCloseButtonState(status);
                }
            }
        }
        /// <summary>
        /// Changes only Close and leaves the three button flags as they were.
        /// </summary>
        public void SetCloseButtonState(bool value)
        {
            var wizardWidgetW = Device.Context.GetWidget("MVFieldReferencePointWizard");
            if (wizardWidgetW != null)
            {
                var widget = wizardWidgetW.Widget as WizardWidget;
                if (widget != null)
                {
                    widget.SetCloseButtonState(value);
                }
            }
        }
        /// <summary>
        /// true sets only the second button flag, the one MVCompleted uses to allow moving on;
        /// Close follows the value either way.
        /// </summary>
        public void SetNextButtonState(bool value)
        {
            var wizardWidgetW = Device.Context.GetWidget("MVFieldReferencePointWizard");
            if (wizardWidgetW != null)
            {
                var widget = wizardWidgetW.Widget as WizardWidget;
                if (widget != null)
                {
                    if (value)
                    {
                        widget.SetButtonState(false, true, false);
                    }
                    else
                    {
                        widget.SetButtonState(false, false, false);
                    }
                    widget.SetCloseButtonState(value);
                }
            }
        }
        /// <summary>
        /// true sets only the third button flag; Close follows the value either way.
        /// </summary>
        public void SetButtonStateFinish(bool buttonstate)
        {

            var wizardWidgetW = Device.Context.GetWidget("MVFieldReferencePointWizard");
            if (wizardWidgetW != null)
            {
                var widget = wizardWidgetW.Widget as WizardWidget;
                if (widget != null)
                {
                    if (buttonstate)
                    {
                        widget.SetButtonState(false, false, true);
                    }
                    else
                    {
                        widget.SetButtonState(false, false, false);
                    }
                    widget.SetCloseButtonState(buttonstate);
                }
            }

        }
        /// <summary>
        /// Changes visibility, and only for ProLinkButton controls; other control types are
        /// ignored.
        /// </summary>
        private void ShowHideButtons(string name, bool status)
        {
            IProLinkControl button = _DeviceWidget.GetControl(name);
            if (button != null)
            {
                ProLinkButton runMVButton = button as ProLinkButton;
                if (runMVButton != null)
                {
                    if (status)
                    {
                        runMVButton.Visible = true;
                    }
                    else
                    {
                        runMVButton.Visible = false;
                    }
                }
            }
        }
        /// <summary>
        /// Enables or disables instead of hiding, so a button can be visible but not clickable.
        /// </summary>
        public void ShowHideButtonControl(string name, bool status)
        {
            IProLinkControl button = _DeviceWidget.GetControl(name);
            if (button != null)
            {
                ProLinkButton runMVButton = button as ProLinkButton;
                if (runMVButton != null)
                {
                    if (status)
                    {
                        _DeviceWidget.EnableControl(runMVButton);
                    }
                    else
                    {
                        _DeviceWidget.DisableControl(runMVButton);
                    }
                }
            }
        }
        /// <summary>
        /// Handles only LabelControls, through the widget's show and hide, and leaves labelcontrol
        /// pointing at the last one handled.
        /// </summary>
        private void ShowHideControls(string name, bool status)
        {
            IProLinkControl control = _DeviceWidget.GetControl(name);
            if (control != null)
            {
                labelcontrol = control as LabelControl;
                if (labelcontrol != null)
                {
                    if (status)
                    {
                        _DeviceWidget.ShowControl(labelcontrol);
                    }
                    else
                    {
                        _DeviceWidget.HideControl(labelcontrol);
                    }
                }
            }
        }
        /// <summary>
        /// These IMVStartPage members do nothing on this page.
        /// </summary>
        public void SetZeroChanged(bool bChanged, string m_strZeroChangeDetails) { }
        public void SetConfigChanged(bool bChanged, string m_strCfgChangeDetails) { }
        public void SetRunCounter(string runCounter) { }

        public void UpdateProgress(int progressValue)
        {
            // Needs the progress bar that Execute sets.
            _ProLinkProgressBar.UpdateProgressBarValue(progressValue);
        }

        public void SetStartAbortText(string abortText) { }

        public void ResetOutputBehavior(bool value) { }

        public void ShowPreviousTestResult(bool value) { }

        /// <summary>
        /// Hides the abort label on every call. The algorithm state is shown only when the label
        /// exists and the view model reports a run in progress.
        /// </summary>
        public void SetAlgorithmState(string algorithmState)
        {
            abortMessageCntrl.Visible = false;
            if (AlgorithmlabelControl != null && IsMVInProgress())
            {
                AlgorithmlabelControl.Visible = true;
                AlgorithmlabelControl.SetLabelText(algorithmState);
            }
        }

        /// <summary>
        /// Shows the message and puts the page back into its running layout: Abort shown, Run
        /// hidden, wizard buttons and Close off.
        /// </summary>
        public void SetMVStateLabel(string abortMessage)
        {
            abortMessageCntrl.Visible = true;
            abortMessageCntrl.SetLabelText(abortMessage);
            ShowHideButtons("ShowCurrentValues", true);
            ShowHideButtons("HideCurrentValues", true);
            ShowHideControls("SetMVAlgorithmState", true);
            _ProLinkProgressBar.Visible = true;
            ShowHideButtons("RunMeterVerification", false);
            ShowHideButtons("AbortMeterVerification", true);
            SetButtonState(false);
        }
        /// <summary>
        /// When visible is true, StatusControl must be a ProlinkImageHyperlinkData, because the
        /// cast result is used without a check.
        /// </summary>
        public void SetStatus(string status, bool visible)
        {
            var widget = _DeviceWidget.GetControl("StatusControl");
            if (widget != null)
            {
                if (visible)
                {
                    _DeviceWidget.ShowControl(widget);
                    (widget as ProlinkImageHyperlinkData).SetStatus(status);
                }
                else
                {
                    _DeviceWidget.HideControl(widget);
                }
            }
        }
        /// <summary>
        /// TRUE shows TickMark, FALSE shows ExlamatoryMark and ERROR shows Error; any other value
        /// only makes the control visible. StatusControl must exist because its lookup is
        /// dereferenced directly.
        /// </summary>
        public void SetMVStateImage(AbortStatus abortStatus)
        {
            _DeviceWidget.GetControl("StatusControl").Visible = true;
            switch (abortStatus)
            {
                case AbortStatus.TRUE:
                    SetStatus("TickMark", true);
                    break;

                case AbortStatus.FALSE:
                    SetStatus("ExlamatoryMark", true);
                    break;
                case AbortStatus.ERROR:
                    SetStatus("Error", true);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// These members give fixed answers for this page: empty status text, no zero or config
        /// change, and false for the hold and continue states.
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
        /// Shows the failure box on the UI thread and returns the page to its idle layout.
        /// SetButtonState(false) turns Close off, so SetCloseButtonState(true) has to come after
        /// it.
        /// </summary>
        public void ShowFailedMsg()
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                ProlinkMessageBox.Show(ResourceProvider.GetString("IDS_FCFV_FAILED"),
                   ResourceProvider.GetString("MeterVerification"),
                   MessageBoxButtons.Ok,
                   MessageBoxImage.Warning);
            }));
            _ProLinkProgressBar.Visible = false;
            _ProLinkProgressBar.UpdateProgressBarValue(0);
            SetButtonState(false);
            SetCloseButtonState(true);
            ShowHideButtonControl("RunMeterVerification", true);
            ShowHideButtonControl("ShowCurrentValues", true);
            ShowHideButtonControl("HideCurrentValues", true);
            ShowHideControls("BaselineProgressStatus", false);
            ShowHideControls("SetMVAlgorithmState", false);
            ShowHideButtons("RunMeterVerification", true);
            ShowHideButtons("AbortMeterVerification", false);
            _mvViewModel.IsMVFieldBaseLine = false;
            Device.MVFieldBaseLineRun.ISMVFieldBaseLineRun = true;
            if (Resultcontrol != null)
            {
                Resultcontrol.Visible = false;
            }
            _mvViewModel.UnSubscribe();

        }
        /// <summary>
        /// Does nothing on this page.
        /// </summary>
        public void AbortMeterVerification(bool isViewtoCloseAfterAbort) { }
        /// <summary>
        /// The algorithm label is always hidden. Showing the result disables Abort, and hiding it
        /// enables Abort again.
        /// </summary>
        public void SetVisiblityforAnimatedImage(bool isVisble)
        {
            if (AlgorithmlabelControl != null)
            {
                AlgorithmlabelControl.Visible = false;
            }
            if (Resultcontrol != null)
            {
                Resultcontrol.SetStatus("True");
                Resultcontrol.Visible = isVisble;
            }
            if (isVisble)
            {
                ShowHideButtonControl("AbortMeterVerification", false);
            }
            else
            {
                ShowHideButtonControl("AbortMeterVerification", true);
            }
        }

        /// <summary>
        /// Throws if Execute has not created the view model.
        /// </summary>
        public bool IsMVInProgress() { return _mvViewModel.IsMVInProgress; }
        /// <summary>
        /// Next and Close both follow value, through SetNextButtonState.
        /// </summary>
        private void ButtonStatus(bool value)
        {
            SetNextButtonState(value);
        }

        /// <summary>
        /// Ends a finished run. Next and Close are enabled only when the view model's
        /// verificationState is true, and both are off otherwise. Then the header gets the green
        /// check, the success and out-of-range messages are shown, and the view model is
        /// unsubscribed.
        /// </summary>
        public void MVCompleted()
        {
            _ProLinkProgressBar.Visible = false;
            var TickLayout = _DeviceWidget.GetControl("TickLayout");
            if (TickLayout != null)
                TickLayout.Visible = false;
            _ProLinkProgressBar.UpdateProgressBarValue(0);
            if (_mvViewModel.verificationState)
            {
                ButtonStatus(true);
            }
            else
            {
                ButtonStatus(false);
            }

            var singleTestMsg = _DeviceWidget.GetControl("SuccessMvMsg");
            if (singleTestMsg != null)
            {
                singleTestMsg.Visible = true;
            }

            if (groupBoxUpdateHeader != null)
            {
                groupBoxUpdateHeader.AttachImageWithHeader("Images/Green_Checkmark.png");
            }
            // Run stays visible, as ShowHideButtons sets it below, but disabled, so it cannot be
            // clicked again after completion.
            ShowHideButtonControl("RunMeterVerification", false);
            ShowHideButtonControl("ShowCurrentValues", true);
            ShowHideButtonControl("HideCurrentValues", true);
            ShowHideControls("BaselineProgressStatus", false);
            ShowHideControls("SetMVAlgorithmState", false);
            ShowHideButtons("RunMeterVerification", true);
            ShowHideButtons("AbortMeterVerification", false);
            _mvViewModel.IsMVFieldBaseLine = false;
            Device.MVFieldBaseLineRun.ISMVFieldBaseLineRun = true;
            if (Resultcontrol != null)
            {
                Resultcontrol.Visible = false;
            }

            var outOfRangeMessage = _DeviceWidget.GetControl("OutOfRangeMessage");
            if (outOfRangeMessage != null)
            {
                _DeviceWidget.ShowControl(outOfRangeMessage);
            }

            _mvViewModel.UnSubscribe();

        }
        /// <summary>
        /// Writes 1 to the device item; the returned status is not checked.
        /// </summary>
        public void SaveFactoryConfigurationOperation()
        {
            Device.Write("SaveFactoryDefaultConfiguration", 1);
        }
        #endregion
    }
}
