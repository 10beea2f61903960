/*
 * Drives one page of a meter-verification wizard by reacting to widget events. It prepares the
 * page and a per-run log folder, and gates the wizard's Next button on the sensor model choice and
 * on user-edited ("hot") items. When Next is pressed it can turn on the device's verification
 * enable bit, and after the following read it appends a tab-separated dump of verification, air
 * and water values to the log file. Choosing a sensor model can load reference parameters from a
 * password-protected workbook and mark differing items hot. OnNext sets nextbtn and IsMVEnable,
 * which AfterReadItems and BeforeCloseWidget later read. The air and water dictionaries are shared
 * between exports of the same instance.
 */
using ExcelDataReader;
using NLog;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Core.UI;
using ProLink.Core.Util;
using ProLink.MessageBox;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using ItemCollection = ProLink.Core.ItemCollection;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Mediator for the Step 2 and reference-point pages. Every button change goes through
    /// SetButtonState, which only reaches the parent wizard while one of those two steps is active.
    /// </summary>
    class ApplyButtonStatus : WidgetMediatorBase
    {
        private readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
        public Boolean comparsionDone;
        public ProLink.Core.Configuration.Configuration _ModbusConfiguration;

        /// <summary>
        /// True means the Next button is held back until a real sensor model is picked and applied.
        /// InitializeSubscription recomputes it from device type and revisions.
        /// </summary>
        bool IncludeSensorChk = true;
        /// <summary>
        /// Keyed by row label and holding five-decimal strings. Entries are added only when the
        /// label is absent, so the first value captured for a label is kept. Nothing in this class
        /// removes entries, so they carry over into later exports from the same instance.
        /// </summary>
        public Dictionary<string, string> _airVariables = new Dictionary<string, string>();
        /// <summary>
        /// Filled and read like the air dictionary. A label present in both dictionaries gets both
        /// an air and a water column in the export.
        /// </summary>
        public Dictionary<string, string> _waterVariables = new Dictionary<string, string>();
       
        /// <summary>
        /// Every field in the exported log is separated by this tab, even though the file name ends
        /// in .csv.
        /// </summary>
        readonly string DELIMETER = "\t";
        /// <summary>
        /// Set to false only by OnNext, when it writes the verification enable bit itself.
        /// BeforeCloseWidget then writes the same bit back to 0.
        /// </summary>
        public bool IsMVEnable = true;
        /// <summary>
        /// Set by OnNext. The next AfterReadItems consumes it to restore the cursor and run the
        /// export; BeforeCloseWidget also checks it to restore the cursor.
        /// </summary>
        bool nextbtn;

        public ApplyButtonStatus(string name, IDeviceWidget dataConfiguration,
                                        ProLink.Core.WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {

        }
        //initialize
        public override void InitializeSubscription()
        {
            // Invoke blocks until the UI thread has applied the wait cursor, because this event
            // may arrive off that thread. The arrow cursor comes back only on the nextbtn paths in
            // AfterReadItems and BeforeCloseWidget.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
                  new Action(
                    delegate()
                    {
                        Mouse.OverrideCursor = Cursors.Wait;
                    }
                   )
             );
            base.InitializeSubscription();

            //Setting variable for Splitter Value
            string _splitterValue = "LookSensor";
            // "LookSensor" is the placeholder model value. Every gating check treats it as "no
            // model chosen" and keeps Next disabled.
            _DeviceWidget.SetValue("SensorModelType", _splitterValue);
            
            // The progress bar and error list are optional on the page, so each lookup and cast is
            // null-checked and skipped when missing.
            IProLinkControl downloadConfigProgressBaryControl = _DeviceWidget.GetControl("DownloadConfigurationProgressBar");
            if (downloadConfigProgressBaryControl != null)
            {
                var DownloadConfigProgressBar = downloadConfigProgressBaryControl as ProLinkProgressBar;
                if (DownloadConfigProgressBar != null)
                {
                    DownloadConfigProgressBar.Visible = false;
                }
            }
            // Computed once per subscription. OnNext, AfterReadItems, AfterWriteItems and
            // EnableDisbleControls all read it afterwards.
            IncludeSensorChk = IsSensorCheckRequired();
            // Start with only Back enabled, until a read or user change re-evaluates the page.
            SetButtonState(true, false, false);
            _DeviceWidget.HideItem("DownloadProgressBarStatus");
            IProLinkControl ErrorListBox = _DeviceWidget.GetControl("ErrorListBox");
            if (ErrorListBox != null)
            {
                var error = ErrorListBox as ProLinkListBox;
                if (error != null)
                   {
                       _DeviceWidget.HideControl(error);
                   }
            }

            var mVDeviceData = new MVDeviceData(Device);
            string logPath = string.Empty;

            // The folder is named for the next run. For example, tag "FT101 ", serial "4711" and
            // RunNumber 4 give "FT101-4711-5", because only the tag is trimmed before joining.
            int mVEvents = mVDeviceData.RunNumber + 1;

            string dir = ProLink.Core.Util.ProLinkPath.ApplicationPath + @"\MeterVerification\";

            string str = Device.Identity.DeviceTag.Trim() + "-" + mVDeviceData.SensorSerialNumber +"-" + mVEvents;

            // Strips characters that are illegal in file names, so a tag such as "A/B" becomes
            // "AB" in the folder name.
            string RemoveInvalidChars = RemoveInvalidFileNameChars(str);

            dir += RemoveInvalidChars.Trim();

            // Each run number gets its own folder, created on first use. An existing folder is
            // reused and its log files are appended to.
            if (!Directory.Exists(dir))
              {
                  log.Debug("ApplyButtonStatus: InitializeSubscription() :  " + dir);
                  Directory.CreateDirectory(dir);
              }
                   
            // Device type 75 on the reference-point widget logs to the reference-point file; every
            // other combination logs to the baseline file.
            if (Device.Identity.DeviceTypeCode == 75 && _DeviceWidget.Name == "Step2EnterOrverifyReferencePointWidget")
               { 
                   logPath = dir + "\\" + "SMVFieldReferencePoint.csv";     
              }
            else
            {
                   logPath = dir + "\\" + "SMVFieldBaseline.csv"; 
            }
            // Stored on the shared device identity. ExportCSVData reads this same property back
            // when it appends its dump.
            Device.Identity.logPath = logPath;
            Device.Identity.WriteFieldBaselineLog("User clicked Next Button in Introduction page");
               
        }

        /// <summary>
        /// Builds a character class from the nine characters &lt; &gt; : " / \ | ? * and deletes
        /// every occurrence. No other characters are removed.
        /// </summary>
        private string RemoveInvalidFileNameChars(string fileName)
        {
            var regexSearch = new Regex(string.Format("[{0}]", Regex.Escape("<>:\"/\\|?*")));
            return regexSearch.Replace(fileName, String.Empty);
        }

        /// <summary>
        /// Controls that are missing or are not TextControl are skipped silently, so names absent
        /// from a page do no harm.
        /// </summary>
        private void EnableDisableWidgetControls(string[] controlCollection, bool enable)
        {
            foreach (string cControl in controlCollection)
            {
                IProLinkControl _sControl = _DeviceWidget.GetControl(cControl);
                if (_sControl != null)
                {
                    TextControl _deviceValue = _sControl as TextControl;
                    if (_deviceValue != null)
                    {
                        _deviceValue.Enabled = enable;
                    }
                }
            }
        }

        #region Private Methods
        /// <summary>
        /// Returns false, meaning no sensor-model gating, when the device type's revision threshold
        /// is met. For example, type 70 with TransmitterRevision 171 gives false, while 170 with CP
        /// revision 439 gives true. Type 75 is exempt outright. Type 76 depends on the attached
        /// core's type code and the CP revision, and unknown types only test CP revision 44. The
        /// result stays true when no rule matches.
        /// </summary>
        private bool IsSensorCheckRequired()
        {
            // Read for every device type, though only the type 76 case uses it.
            uint coreDevice = Device.ReadValue<uint>("DeviceTypeCodeForAttachedCore");
            var status = true;
            int cpversion = _DeviceWidget.Device.GetCPRevision();
            switch (_DeviceWidget.Device.Identity.DeviceTypeCode)
            {
                case 70: /*CORIO*/
                    if (Device.TransmitterRevision > 170 || cpversion >= 440)
                    {
                        status = false;
                    }
                    break;
                case 72: /*ELITE*/
                case 78:
                    if (Device.TransmitterRevision > 120 || cpversion >= 440)
                    {
                        status = false;
                    }
                    break;
                case 73: /*MINI*/
                    if (Device.TransmitterRevision > 100 || cpversion >= 440)
                    {
                        status = false;
                    }
                    break;
                case 50: /*SL-XACTW*/
                    if (Device.TransmitterRevision >= 440)
                    {
                        status = false;
                    }
                    break;
                case 52: /*SL-HACTW*/
                    if (Device.TransmitterRevision >= 553)
                    {
                        status = false;
                    }
                    break;
                case 54: /*SL-XACTI*/
                    if (Device.TransmitterRevision >= 282)
                    {
                        status = false;
                    }
                    break;
                case 55: /*SL-HACTI*/
                    if (Device.TransmitterRevision >= 203)
                    {
                        status = false;
                    }
                    break;
                case 75: /*SMV*/
                    status = false;
                    break;
                case 74: /*FSTQ*/
                    if (Device.TransmitterRevision >= 15 || cpversion >= 440)
                    {
                        status = false;
                    }
                    break;
                case 76: /*ALTW*/
                    // Either pairing suffices: core type 50 needs CP revision 44 or higher, and
                    // core type 77 needs 26 or higher. Any other core keeps the check on.
                    if ((cpversion >= 44 && coreDevice == 50) || (coreDevice == 77 && cpversion >= 26))
                    {
                        status = false;
                    }
                    break;
                default:
                    if (cpversion >= 44)
                    {
                        status = false;
                    }
                    break;
            }
            return status;
        }

        #endregion

        //final state
        public override void BeforeCloseWidget()
        {
            // A SpecialMode of -1 means there is nothing to restore. Any other value is written
            // back to the update-rate register when the page closes.
            base.BeforeCloseWidget();
            if (Device.SpecialMode != -1)
            {
                Device.Write("DSPBasicCalcUpdateRate", Device.SpecialMode);
            }

            // Uses the same device-type and FRP exclusions as OnNext, so this only undoes an
            // enable bit that OnNext could have set.
            if (!IsMVEnable && Device.Identity.DeviceTypeCode != 70 && Device.Identity.DeviceTypeCode != 73 && Device.Identity.DeviceTypeCode != 71 
                && Device.Identity.DeviceTypeCode != 72  && !Device.IsFRPDevice)
            {
                // Type 50 at software revision 44 or later uses a different register name than
                // other types. This branch matches the one OnNext used to write 1.
                if (Device.Identity.DeviceTypeCode == 50 && Device.Identity.SoftwareRevision >= 44)
                {
                    Device.Write("MeterVerificationEnable", 0);
                }
                else
                {
                    Device.Write("EnableMVbit", 0);
                }
               
            }
            // Covers closing after Next before AfterReadItems had a chance to reset the wait
            // cursor.
            if (nextbtn)
            {
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
                  new Action(
                    delegate()
                    {
                        Mouse.OverrideCursor = Cursors.Arrow;
                    }
                   )
             );
            }
          }

        //finish 
        public override void OnFinish()
        {
            base.OnFinish();
            // Finish performs the same update-rate restore as close, in case only one of the two
            // events runs.
            if (Device.SpecialMode != -1)
            {
                Device.Write("DSPBasicCalcUpdateRate", Device.SpecialMode);
            }
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);

            // A sensor type code of "0" disables the two compatible-mode flow items and enables
            // the string cal factor. Any other code reverses that. Nothing changes while the item
            // or its value is missing.
            var item = _DeviceWidget.GetItem("SensorTypeCode");
            if (item != null && !string.IsNullOrEmpty(item.Name) && item.Value != null)
            {
                if (item.Value.ToString() == "0")
                {
                    _DeviceWidget.EnableOrDisableItems(false, new[] { "AltusCompatibleFlowCalFactor", "AltusCompatibleFlowTempCoeff" });
                    _DeviceWidget.EnableItem("FlowCalFactor_Str10");
                }
                else
                {
                    _DeviceWidget.EnableOrDisableItems(true, new[] { "AltusCompatibleFlowCalFactor", "AltusCompatibleFlowTempCoeff" });
                    _DeviceWidget.DisableItem("FlowCalFactor_Str10");
                }
            }
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);

            IDeviceWidget mVBaseline = null;

            // The parent wizard is chosen by page name, with the same rule used in
            // EnableDisbleControls, SetButtonState and OnBack.
            if (_DeviceWidget != null && _DeviceWidget.Name != null && _DeviceWidget.Name == "Step2EnterOrverifyReferencePointWidget")
            {
                mVBaseline = Device.Context.GetWidget("MVFieldReferencePointWizard");
            }
            else
            {
                
                mVBaseline = Device.Context.GetWidget("MeterVerificationBaselineWizard");
            }
            

            // Re-evaluates apply actions and Next from the hot items after every read.
            EnableDisbleControls();
           
            if (IncludeSensorChk)
            {
                var dIndex = _DeviceWidget.GetItem("SensorModelType");
                var step2EnterVerify = mVBaseline.Widget;

                // A placeholder model or unsaved edits keep Next off; otherwise Next is enabled.
                // This assumes SensorModelType has a non-null value.
                if (dIndex.Value.ToString() == "LookSensor" || _DeviceWidget.IsDirty)
                {
                    SetButtonState(true, false, false);

                }
                else
                {

                    SetButtonState(true, true, false);
                }
            }

            // Runs only on the first read after Next. Clearing the flag stops later reads on this
            // page from exporting again.
            if (nextbtn)
            {
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
                new Action(
                 delegate()
                    {
                        Mouse.OverrideCursor = Cursors.Arrow;
                    }
                   )
                 );
                nextbtn = false;
                       
                    // Without sensor gating, the model selector is hidden, the prompt text is
                    // swapped, and the nine sensor parameter fields become read-only.
                    if (IncludeSensorChk == false)
                    {
                        SetButtonState(true, true, false);
                        IProLinkControl sensorModelType = _DeviceWidget.GetControl("SensorModelType");
                        if (sensorModelType != null)
                        {
                            sensorModelType.Visible = false;

                        }
                        IProLinkControl applySensorInfo_StaticText = _DeviceWidget.GetControl("ApplySensorInformationChangesText");
                        if (applySensorInfo_StaticText != null)
                        {
                            var text_Static = applySensorInfo_StaticText as ProLinkStaticTextBlock;
                            if (text_Static != null)
                            {
                                text_Static.SetLabelText(_DeviceWidget.ResourceProvider.GetString("ApplySensorInformationText"));
                            }

                        }

                        string[] controlList = {"ToneLevelDeivicevalue", "RampDeviceValue", "BLTempCoeffDeviceValue", "DriveSPFCFDeviceValue", "PuckPFCFDeviceValue", "dFToneSpacingDeviceValue", "FreqDriftLimitDeviceValue", "MaxSensorCurrentDeviceValue", "KFQ2DeviceValue"};
                        EnableDisableWidgetControls(controlList, false);
                    
                    }
                    
                // The export runs after the read so that the same device values just shown on the
                // page are logged.
                ExportCSVData();
               
                
            }
         }

        /// <summary>
        /// Writes three sections: the verification parameters with their Modbus addresses, a blank
        /// line, then one air/water row per variable label. Groups run in array order, verification
        /// then water then air, so labels first seen in the water group come first in the final
        /// rows. Values are re-read from the device and formatted to five decimals. The text is
        /// appended to the log path with UTF-16 encoding.
        /// </summary>
        private void ExportCSVData()
        {
            String[] MVFBgroupNamesArray = { "MVFBVerificationDataVariables", "MVFBAmpCalWaterDataVariables", "MVFBAmpCalAirDataVariables" };
            StringBuilder sb=new StringBuilder();
            string header=string.Empty;
            List<string> variableList = new List<string>();
           
            string resetString = string.Empty;
            foreach (string mvFBgroupName in MVFBgroupNamesArray)
            {

                // A null collection means the device has no such group, and that section is
                // skipped.
                ItemValueCollection valueColletion = GetMVFBLiveData(mvFBgroupName);

                if (valueColletion != null)
                {
                    if (mvFBgroupName == "MVFBVerificationDataVariables")
                    {
                        header = Device.ResourceProvider.GetString("MeterVerificationParameterAsFound") + DELIMETER + Device.ResourceProvider.GetString("DeviceRegister") + DELIMETER + Device.ResourceProvider.GetString("DeviceValue");
                        sb.AppendLine(header + "\n");

                        foreach (ItemValue itemValue in valueColletion)
                        {
                            // Items without a data definition of that type are left out of the
                            // dump.
                            NDDADataItemDefinition cNqItem = Device.GetDataItemDefinition(itemValue.ID.Name) as NDDADataItemDefinition;
                            if (cNqItem != null)
                            {
                                header = string.Empty;
                                if (itemValue.ID.Name != null && itemValue.Value != null)
                                {
                                    var item = _DeviceWidget.GetItem(itemValue.ID.Name);
                                    if (item != null && item.Definition != null)
                                    {
                                        // Re-read from the device instead of using the cached
                                        // widget value. A formatter gets the "0.00000" pattern;
                                        // otherwise the value is plainly formatted, so 1.5 becomes
                                        // "1.50000".
                                        double floatValue = Device.ReadValue<float>(item.Name);
                                        resetString = item.Definition.Formatter;
                                        if (!string.IsNullOrEmpty(resetString))
                                        {
                                            var val = _DeviceWidget.Device.GetFormatter(resetString);
                                            if (val != null)
                                            {
                                                itemValue.Value = val.Format(floatValue, "0.00000").ToString();
                                            }
                                            else
                                            {
                                                itemValue.Value = string.Format("{0:0.00000}", Convert.ToDouble(floatValue));
                                            }
                                        }
                                        else
                                        {
                                            itemValue.Value = string.Format("{0:0.00000}", Convert.ToDouble(item.Text));
                                        }
                                    }
                                    // One row per parameter: localized label, Modbus address and
                                    // value, separated by tabs.
                                    header = Device.ResourceProvider.GetString(cNqItem.Label) + DELIMETER + cNqItem.ModbusAddress + DELIMETER + itemValue.Value;
                                    sb.AppendLine(header);                                   
                                }
                            }
                        }
                        sb.AppendLine(string.Empty);
                        // The reference-point page records air data only, so its column header
                        // omits the water column.
                        if (_DeviceWidget.Name != null && _DeviceWidget.Name == "Step2EnterOrverifyReferencePointWidget")
                        {
                            header = DELIMETER +Device.ResourceProvider.GetString("AirData");
                        }
                        else
                        {
                            header = DELIMETER + Device.ResourceProvider.GetString("AirData") + DELIMETER + Device.ResourceProvider.GetString("WaterData");
                        }
                       
                        sb.AppendLine(header);

                    }
                    else if (mvFBgroupName == "MVFBAmpCalAirDataVariables" || mvFBgroupName == "MVFBAmpCalWaterDataVariables")
                    {

                        foreach (ItemValue item in valueColletion)
                        {
                            NDDADataItemDefinition cNqItem = Device.GetDataItemDefinition(item.ID.Name) as NDDADataItemDefinition;
                            if (cNqItem != null)
                            {
                                header = string.Empty;
                                if (item.ID.Name != null && item.Value != null)
                                {
                                    var itemMV = _DeviceWidget.GetItem(item.ID.Name);
                                    if (itemMV != null && itemMV.Definition != null)
                                    {
                                        // Real and imaginary parts use the cached value converted
                                        // through GetAngularConvertedText. All other items are
                                        // re-read from the device as float.
                                        if (!itemMV.Definition.IsReal && !itemMV.Definition.IsImaginary)
                                        {
                                            double floatValue = Device.ReadValue<float>(itemMV.Name);
                                            resetString = itemMV.Definition.Formatter;
                                            if (!string.IsNullOrEmpty(resetString))
                                            {
                                                var val = _DeviceWidget.Device.GetFormatter(resetString);
                                                if (val != null)
                                                {
                                                    item.Value = val.Format(floatValue, "0.00000").ToString();
                                                }
                                                else
                                                {
                                                    item.Value = string.Format("{0:0.00000}", Convert.ToDouble(floatValue));
                                                }
                                            }
                                            else
                                            {
                                                item.Value = string.Format("{0:0.00000}", Convert.ToDouble(floatValue));
                                            }
                                        }
                                        else
                                        {
                                            item.Value = string.Format("{0:0.00000}", itemMV.GetAngularConvertedText(item.Value));
                                        }
                                    }

                                    // "_AIR" is tested before the "_2"/"_3" suffixes, so a name
                                    // containing both goes to the air column.
                                    if (item.ID.Name.Contains("_AIR"))
                                    {
                                        string lb = string.Empty;
                                        lb = cNqItem.Label;

                                        // On the two Step 4 pages, a static text control named
                                        // after the label supplies its on-screen text as the row
                                        // label instead of the definition label.
                                        var cstaticLab = _DeviceWidget.GetControl(cNqItem.Label);
                                        if (cstaticLab != null)
                                        {
                                            if (_DeviceWidget.Name == "Step4FieldBaselineWidget" || _DeviceWidget.Name== "Step4FieldReferencePointWidget")
                                            {
                                                if (cstaticLab.Definition.TypeOf == "StaticTextBlock")
                                                {
                                                    lb = (cstaticLab as ProLinkStaticTextBlock).Text;
                                                }
                                            }
                                        }
                                        if (!variableList.Contains(lb))
                                        {
                                            variableList.Add(lb);
                                        }

                                        if (!_airVariables.ContainsKey(lb))
                                        {
                                            _airVariables.Add(lb, item.Value.ToString());
                                        }
                                    }
                                    else if (item.ID.Name.Contains("_WATER"))
                                    {

                                        string lb = string.Empty;
                                        lb = cNqItem.Label;

                                        var cstaticLab = _DeviceWidget.GetControl(cNqItem.Label);
                                        if (cstaticLab != null)
                                        {
                                            if (_DeviceWidget.Name == "Step4FieldBaselineWidget" || _DeviceWidget.Name == "Step4FieldReferencePointWidget")
                                            {
                                                if (cstaticLab.Definition.TypeOf == "StaticTextBlock")
                                                {
                                                    lb = (cstaticLab as ProLinkStaticTextBlock).Text;
                                                }
                                            }
                                        }
                                        if (!variableList.Contains(lb))
                                        {
                                            variableList.Add(lb);
                                        }
                                       
                                        if (!_waterVariables.ContainsKey(lb))
                                        {
                                            _waterVariables.Add(lb, item.Value.ToString());
                                        }
                                    }
                                    else if (item.ID.Name.Contains("_2") || item.ID.Name.Contains("_3"))
                                    {
                                        string lb = string.Empty;
                                        switch (cNqItem.Name)
                                        { 
                                            case "Drive_Current_2":
                                            case "Drive_Current_3":
                                            lb = Device.Context.ResourceProvider.GetString("DriveCurrent");
                                            break;
                                            case "Delta_T_2":
                                            case "Delta_T_3":
                                            lb = Device.Context.ResourceProvider.GetString("DeltaT");
                                            break;
                                            case "Temperature_dfp_2":
                                            case "Temperature_dfp_3":
                                            lb = Device.Context.ResourceProvider.GetString("Temperature");
                                            break;

                                            case "Density_dfp_2":
                                            case "Density_dfp_3":
                                            lb = Device.Context.ResourceProvider.GetString("Density");
                                            break;
                                        }
                                        
                                        if (item.ID.Name.Contains("_2"))
                                        {
                                            // For names without a mapped label, the text before
                                            // the suffix becomes the label. For example, "Foo_2"
                                            // splits to ["Foo"], and on Step 4 pages a matching
                                            // static text control can still replace it.
                                            string[] name = item.ID.Name.Split(new[] {"_2"},
                                                                          StringSplitOptions.RemoveEmptyEntries);

                                            if (string.IsNullOrEmpty(lb))
                                            {
                                                lb = name[0];
                                                var cstaticLab = _DeviceWidget.GetControl(lb);
                                                if (cstaticLab != null)
                                                {
                                                    if (_DeviceWidget.Name == "Step4FieldBaselineWidget" || _DeviceWidget.Name == "Step4FieldReferencePointWidget")
                                                    {
                                                        if (cstaticLab.Definition.TypeOf == "StaticTextBlock")
                                                        {
                                                            lb = (cstaticLab as ProLinkStaticTextBlock).Text;
                                                        }
                                                    }
                                                }
                                            }
                                            if (!variableList.Contains(lb))
                                            {
                                                variableList.Add(lb);
                                            }
                                            if (!_airVariables.ContainsKey(lb))
                                            {
                                                _airVariables.Add(lb, item.Value.ToString());
                                            }
                                        }
                                        else if (item.ID.Name.Contains("_3"))
                                        {
                                            string[] name = item.ID.Name.Split(new[] { "_3" },
                                                                        StringSplitOptions.RemoveEmptyEntries);

                                            if (string.IsNullOrEmpty(lb))
                                            {
                                                lb = name[0];
                                                var cstaticLab = _DeviceWidget.GetControl(lb);
                                                if (cstaticLab != null)
                                                {
                                                    if (_DeviceWidget.Name == "Step4FieldBaselineWidget" || _DeviceWidget.Name == "Step4FieldReferencePointWidget")
                                                    {
                                                        if (cstaticLab.Definition.TypeOf == "StaticTextBlock")
                                                        {
                                                            lb = (cstaticLab as ProLinkStaticTextBlock).Text;
                                                        }
                                                    }
                                                }
                                            }
                                            if (!variableList.Contains(lb))
                                            {
                                                variableList.Add(lb);
                                            }
                                            if (!_waterVariables.ContainsKey(lb))
                                            {
                                                _waterVariables.Add(lb, item.Value.ToString());
                                            }
                                        }

                                    }
                                    else
                                    {
                                        // Names with none of the recognised markers are treated as
                                        // air values under their definition label.
                                        if (!variableList.Contains(cNqItem.Label))
                                        {
                                            variableList.Add(cNqItem.Label);
                                        }
                                        if (!_airVariables.ContainsKey(cNqItem.Label))
                                        {
                                            _airVariables.Add(cNqItem.Label, item.Value.ToString());
                                        }
                                    }                                  
                                    
                                }
                            }
                        }
                    }
                }
            }

            // Labels are emitted in first-seen order. Each label is passed through
            // ResourceProvider.GetString before being written.
            if (variableList != null && variableList.Count >= 0)
            {
                foreach (var stringName in variableList)
                {
                    header = string.Empty;
                    if (_airVariables.ContainsKey(stringName) && !_waterVariables.ContainsKey(stringName))
                    {
                        header = Device.Context.ResourceProvider.GetString(stringName) + DELIMETER + _airVariables[stringName];
                    }
                    else if (!_airVariables.ContainsKey(stringName) && _waterVariables.ContainsKey(stringName))
                    {
                        // The doubled tab leaves the air column empty, so water values stay in the
                        // third column. For example, "Temp\t\t21.00000".
                        header = Device.Context.ResourceProvider.GetString(stringName) + DELIMETER + DELIMETER + _waterVariables[stringName];
                    }
                    else if (!_airVariables.ContainsKey(stringName) && !_waterVariables.ContainsKey(stringName))
                    {
                        // A label in neither dictionary produces no row.
                        continue;
                    }
                    else if (_airVariables.ContainsKey(stringName) && _waterVariables.ContainsKey(stringName))
                    {
                        header = Device.Context.ResourceProvider.GetString(stringName) + DELIMETER + _airVariables[stringName] + DELIMETER + _waterVariables[stringName];
                    }
                    sb.AppendLine(header);
                    
                }
            }
            
            // The file is appended, not overwritten, so several exports into one run folder
            // accumulate in the same file.
            File.AppendAllText(_DeviceWidget.Device.Identity.logPath, sb.ToString(), Encoding.Unicode);
        }
        //UI to Widget
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);

            // Only the sensor model selection drives the apply and Next logic here. Every other
            // user edit goes through EnableDisbleControls.
            if (eventArgs.Item.Name == "SensorModelType")
            {
                // Assumes the sender is an EnumDataItem; any other sender type makes name null,
                // and the IsHot check below would throw.
                var name = sender as EnumDataItem;
                var deviceValue = name.DeviceValue;
                var userValue = name.UserValue;

                var type = _DeviceWidget.GetHotItems();

                // Returning to the placeholder withdraws the apply action and disables Next.
                if (eventArgs.Item.Value != null && eventArgs.Item.Value.ToString() == "LookSensor")
                {
                    _DeviceWidget.PublishState("DisableApplySensorInformationChanges");
                    SetButtonState(true, false, false);
                }
                else
                {
                    SetButtonState(true, true, false);

                    // A newly picked model that differs from the device is hot. Its workbook
                    // values are compared (except on the reference-point page), the apply action
                    // is offered, and Next is switched off again until the write succeeds.
                    if (name.IsHot)
                    {
                        if (_DeviceWidget.Name != null && _DeviceWidget.Name != "Step2EnterOrverifyReferencePointWidget")
                        {
                            CompareSensorRelatedValues();
                        }
                        _DeviceWidget.PublishState("EnableApplySensorInformationChanges");
                        SetButtonState(true, false, false);
                    }
                }

            }
            else
            {
                EnableDisbleControls();
              
            }
        }

        /// <summary>
        /// Finds the chosen model in the "Old SSCParams" sheet of the application-folder workbook
        /// and compares columns 27 to 34 with the sensor fields. Any field whose numeric value
        /// differs is given the sheet value and marked hot. Those eight columns map to the first
        /// eight names in modelCSProps; the ninth name is not touched here. If the workbook is
        /// absent, nothing happens.
        /// </summary>
        private void CompareSensorRelatedValues()
        {
            byte sensorColNumber = 0;
            String[] modelCSProps = { "ToneLevelDeivicevalue", "RampDeviceValue", "BLTempCoeffDeviceValue", "DriveSPFCFDeviceValue", "PuckPFCFDeviceValue", "dFToneSpacingDeviceValue", "FreqDriftLimitDeviceValue", "MaxSensorCurrentDeviceValue", "KFQ2DeviceValue" };

            byte iCount = 0;

            var item = _DeviceWidget.GetItem("SensorModelType");

            try
            {
                if (File.Exists(ProLink.Core.Util.ProLinkPath.ApplicationPath + "\\ER-20018334_BJ.xlsx"))
                {
                    // An empty stored key is replaced with a built-in default before decrypting,
                    // so the password always comes from settings.
                    if (string.IsNullOrWhiteSpace(ProLinkSettings.EngineeringDoc_Key.Enc_Key))
                    {
                        ProLinkSettings.SetValue("EngineeringDoc_Key", "Enc_Key", "<ENCRYPTED_WORKBOOK_KEY>");

                    }
                    var configuration = new ExcelDataReader.ExcelReaderConfiguration();                   
                    configuration.Password = EncryptionDecryption.Decrypt(ProLinkSettings.EngineeringDoc_Key.Enc_Key, "");
                    // FileShare.ReadWrite lets the workbook open even while another program holds
                    // it open for writing.
                    var stream = File.Open(ProLink.Core.Util.ProLinkPath.ApplicationPath + "\\ER-20018334_BJ.xlsx", FileMode.Open, FileAccess.Read, FileShare.ReadWrite);

                    if (stream != null)
                    {                        
                        var excelReader = ExcelDataReader.ExcelReaderFactory.CreateOpenXmlReader(stream, configuration);
                         if(excelReader!=null){
                        DataTable localRates = excelReader.AsDataSet().Tables["Old SSCParams"];

                        // The loop skips the first 15 rows and counts from 15, so sensorColNumber
                        // holds that counter for the row whose first cell matches the chosen
                        // model; it then serves as the row index into the table. Zero means no
                        // match, and no values are copied.
                        byte sensorRow = 15;

                        foreach(
                        DataRow sensorModelRow in localRates.Rows.Cast<DataRow>().Skip(15))
                        {
                            if (sensorModelRow[0].ToString() == Convert.ToString(item.Value))
                            {
                                sensorColNumber = sensorRow;
                                break;
                            }
                            sensorRow++;
                        }

                        if (sensorColNumber > 0)
                        {
                            for (int i = 27; i <= 34; i++ )
                            {
                                UserDataInfo sam = new UserDataInfo();

                                if (sam != null)
                                {
                                    sam.RegisterName = localRates.Rows[sensorColNumber][i] == null ? "" : localRates.Rows[sensorColNumber][i].ToString();
                                   
                                    var itemTobeDelegated = _DeviceWidget.GetItem(modelCSProps[iCount]);

                                    // Values are compared as numbers, so "1.0" and "1" count as
                                    // equal. An empty or non-numeric cell throws, which the catch
                                    // below logs; fields updated before that point keep their new
                                    // values.
                                    if (itemTobeDelegated != null && itemTobeDelegated.Text != null && ((Convert.ToDouble(itemTobeDelegated.Text)) != (Convert.ToDouble(sam.RegisterName))))
                                    {

                                        
                                        itemTobeDelegated.Value = sam.RegisterName;
                                        // Marking the item hot is what lets EnableDisbleControls
                                        // and the apply actions see it as a pending change.
                                        itemTobeDelegated.IsHot = true;
                                        
                                    }
                                                
                                            
                                   iCount++;
                                }


                            }
                        }                        
                    }
                         excelReader.Close();
                         }
                   
                    stream.Close();
                }
                    
                        
            }
            catch (Exception ex)
            {
                // A missing sheet, a wrong password or an unparsable cell all end here, with only
                // a log entry and no message to the user.
                log.Error("CommissioningWizardTaskSelectionMediator.cs :: ApplyButtonStatus : CompareSensorRelatedValues() - " + ex.Message);
            }
        }

        //Write to Device
        public override void AfterWriteItems(object source, ResultItemsEventArgs eventArgs)
        {
            base.AfterWriteItems(source, eventArgs);

            // On success the page is re-evaluated and configuration loading is offered. A failed
            // write leaves the buttons as they were.
            if (StatusCode.IsGood(eventArgs.StatusCode))
            {

               EnableDisbleControls();
               _DeviceWidget.PublishState("EnableLoadConfigurationData");
            }
            if (IncludeSensorChk)
            {
                bool lookSensor = false;
                // Assumes SensorModelType exists and has a value. Unlike OnNext, this path does no
                // null check.
                if (((_DeviceWidget.GetItem("SensorModelType")).Value).ToString() == "LookSensor")
                {
                    lookSensor = true;
                }
                if (!StatusCode.IsGood(eventArgs.StatusCode))
                    return;
                // After a successful write with a real model chosen, Next is enabled; the
                // placeholder keeps it off.
                if (lookSensor == false)
                {
                    SetButtonState(true, true, false);
                }
                else
                {
                    SetButtonState(true, false, false);
                }
            }
         }

        /// <summary>
        /// With hot items, the first one found in the density, flow or advanced-settings controls
        /// disables Next and offers the matching apply action. A second pass does the same for
        /// sensor information. With no hot items, Next is re-gated on the model choice, and all
        /// three apply actions plus the advanced-settings button are withdrawn. Hot items outside
        /// these controls leave Next unchanged.
        /// </summary>
        public void EnableDisbleControls()
        {
            IDeviceWidget m;
            if (_DeviceWidget != null && _DeviceWidget.Name != null && _DeviceWidget.Name == "Step2EnterOrverifyReferencePointWidget")
            {
                m = Device.Context.GetWidget("MVFieldReferencePointWizard");
            }
            else
            {                
                m = Device.Context.GetWidget("MeterVerificationBaselineWizard");
            }

            var step2EnterVerify = m.Widget;

            var mvApply = _DeviceWidget.GetControl("ApplyMeterVerificationParameterChanges");

            var type = _DeviceWidget.GetHotItems();

            if (type.Count > 0)
            {
                var densityApplyButton = _DeviceWidget.GetControl("DensityCalibrationFactors");
                var flowApplyButton = _DeviceWidget.GetControl("FlowCalibrationFactors");
                var concreteGroupControl = densityApplyButton as ProLinkGroupControl;
                var flowGroupControl = flowApplyButton as ProLinkGroupControl;
                IProLinkControl cAdvSetting;
                // A feature flag selects which of two advanced-settings layouts the page contains;
                // both are searched through their ControlList.
                if (Device.IsFeatureEnabled("IsMCValnelioV623"))
                {
                    cAdvSetting = _DeviceWidget.GetControl("AdvancedSettingsShowFactoryValuesLayout_Valnelio");
                }
                else
                {
                    cAdvSetting = _DeviceWidget.GetControl("AdvancedSettingsShowFactoryValuesLayout");
                }

                var concreteAdvSetting = cAdvSetting as ProLinkStackLayout;

                // Each loop stops at its first match, because one hit is enough to disable Next
                // and offer that group's apply action.
                foreach (ItemValue dName in type)
                {

                    if (concreteGroupControl.ControlList.Contains(dName.ID.Name))
                    {
                        SetButtonState(true, false, false);
                        _DeviceWidget.PublishState("EnableApplyCalibrationDataChanges");

                        break;
                    }
                    else if (flowGroupControl.ControlList.Contains(dName.ID.Name))
                    {
                        SetButtonState(true, false, false);
                        _DeviceWidget.PublishState("EnableApplyCalibrationDataChanges");

                        break;
                    }
                   
                    else if (concreteAdvSetting.ControlList.Contains(dName.ID.Name))
                    {
                        
                        SetButtonState(true, false, false);
                        //Enable AdvancedSettings Apply button
                        if (mvApply != null)
                        {
                            mvApply.Enabled = true;
                        }
                        break;
                    }

                }
                
                var sensorApplyButton = _DeviceWidget.GetControl("SensorInformation");

                var h = _DeviceWidget.GetHotItems();

                var sensorInfo = sensorApplyButton as ProLinkGroupControl;

                foreach (ItemValue hName in h)
                {

                    if (sensorInfo.ControlList.Contains(hName.ID.Name))
                    {
                        SetButtonState(true, false, false);
                        _DeviceWidget.PublishState("EnableApplySensorInformationChanges");

                        break;
                    }
                }

                var j = _DeviceWidget.GetHotItems();

                var k = cAdvSetting as ProLinkStackLayout;

                

                // Repeats the advanced-settings search with fresh hot items but only disables
                // Next, without touching the advanced-settings button.
                foreach (ItemValue lName in j)
                {

                    if (k.ControlList.Contains(lName.ID.Name))
                    {
                        SetButtonState(true, false, false);

                        break;
                    }
                 
                }
            }
            else
            {
                // Mirrors the gating in AfterReadItems and OnNext, so all paths agree when nothing
                // is pending.
                if (IncludeSensorChk)
                {
                    var dIndex = _DeviceWidget.GetItem("SensorModelType");
                    if (dIndex.Value.ToString() == "LookSensor" || _DeviceWidget.IsDirty)
                    {
                        SetButtonState(true, false, false);

                    }
                    else
                    {

                        SetButtonState(true, true, false);
                    }
                }
               
                _DeviceWidget.PublishState("DisableApplyCalibrationDataChanges");
                _DeviceWidget.PublishState("DisableApplySensorInformationChanges");
                _DeviceWidget.PublishState("DisableApplyMeterVerificationParameterChanges");

                if (mvApply != null)
                {
                    mvApply.Enabled = false;
                }
            }
        }
        //Next, Back and finish buttons
        public void SetButtonState(bool back, bool next, bool finish)
        {

            IDeviceWidget IDstep2EnterVerify;
            if (_DeviceWidget != null && _DeviceWidget.Name != null && _DeviceWidget.Name == "Step2EnterOrverifyReferencePointWidget")
            {
                IDstep2EnterVerify = Device.Context.GetWidget("MVFieldReferencePointWizard");
            }
            else
            {
                IDstep2EnterVerify = Device.Context.GetWidget("MeterVerificationBaselineWizard");
            }


            WizardWidget widgets = IDstep2EnterVerify.Widget as WizardWidget;



            // Requests made while any other step is active are dropped, so this mediator cannot
            // change buttons on a page it does not own.
            if (widgets.GetActiveWidegt() == "Step2EnterOrverifyWidget" || widgets.GetActiveWidegt() == "Step2EnterOrverifyReferencePointWidget")
            {

                widgets.SetButtonState(back, next, finish);
            }

        }

        /// <summary>
        /// Returns null for an unknown group. Otherwise it returns widget-cached values for the
        /// group items present on this page; items missing from the page are skipped. ExportCSVData
        /// replaces these values with fresh reads.
        /// </summary>
        public ItemValueCollection GetMVFBLiveData(String mvFBgroupName)
        {
            ItemValueCollection mvFBgroupCollection = new ItemValueCollection();
            ItemCollection itemCollection = Device.GetItemCollectionFromGroup(mvFBgroupName);
            if (itemCollection == null)
            {
                return null;
            }
            
            foreach (Item item in itemCollection)
            {
                var itemMV = _DeviceWidget.GetItem(item.Name);
                if (itemMV != null)
                {
                    ItemValue valueCollection = new ItemValue(itemMV.Name, itemMV.Value);
                    mvFBgroupCollection.Add(valueCollection);
                }
            }
            return mvFBgroupCollection;
        }

        //Upon next button clicked
        public override void OnNext()
        {
            base.OnNext();
            // Set before the device writes, so the next AfterReadItems exports and restores the
            // cursor.
            nextbtn = true;

            // Types 70 to 73 and FRP devices skip the enable write. For the rest, the bit is
            // written only when the feature is off, and IsMVEnable records that BeforeCloseWidget
            // must clear it.
            if (Device.Identity.DeviceTypeCode != 70 && Device.Identity.DeviceTypeCode != 73 && Device.Identity.DeviceTypeCode != 71 
                && Device.Identity.DeviceTypeCode != 72  && !Device.IsFRPDevice)
            {
                if (Device.Identity.DeviceTypeCode == 50 && Device.Identity.SoftwareRevision >= 44)
                {
                    if (!Device.IsFeatureEnabled("IsMeterVerificationCoilEnabled"))
                    {
                        IsMVEnable = false;
                        Device.Write("MeterVerificationEnable", 1);
                    }
                }
                else if (!Device.IsFeatureEnabled("MeterVerify"))
                    {
                        IsMVEnable = false;
                        Device.Write("EnableMVbit", 1); 
                    }
                }
            // With sensor gating, a placeholder or unsaved model keeps Next off. Without it, any
            // hot item does. A missing model item leaves the buttons as they were.
            if (IncludeSensorChk)
            {
                var dIndex = _DeviceWidget.GetItem("SensorModelType");
                if (dIndex != null && dIndex.Value != null)
                {
                    if (dIndex.Value.ToString() == "LookSensor" || _DeviceWidget.IsDirty)
                    {
                        SetButtonState(true, false, false);
                        
                    }
                    else
                    {

                        SetButtonState(true, true, false);
                    }
                }
            }
            else
            {
                var item = _DeviceWidget.GetHotItems();
                if (item.Count > 0)
                {
                    SetButtonState(true, false, false);
                }
                else
                {
                    SetButtonState(true, true, false);
                }
            }
          }

        /// <summary>
        /// Going back enables Next and disables Back on the wizard directly. Unlike SetButtonState,
        /// this does not check which step is active, and it tolerates a non-wizard widget.
        /// </summary>
        public override void OnBack()
        {
            base.OnBack();

            IDeviceWidget mVBaseline;
            if (_DeviceWidget != null && _DeviceWidget.Name != null && _DeviceWidget.Name == "Step2EnterOrverifyReferencePointWidget")
            {
                mVBaseline = Device.Context.GetWidget("MVFieldReferencePointWizard");
            }
            else
            {
                mVBaseline = Device.Context.GetWidget("MeterVerificationBaselineWizard");
            }

            WizardWidget widgets = mVBaseline.Widget as WizardWidget;
            if (widgets != null)
            {
                widgets.SetButtonState(false, true, false);
            }        
                
        }
    }
}
