/*
 * Reads the stored data of completed device triggers, shows each trigger's samples in its own
 * grid, and saves the whole session as a CSV or delimited text file. On opening, a packed status
 * word from the device is split into one three-bit field per trigger, and those fields check or
 * disable five checkboxes; their Checked and Unchecked handlers keep _TriggerCompleted in step and
 * decide whether the read button is enabled. The read button starts ReadCompletedDataFromDevice on
 * a background thread: for each chosen trigger it selects the trigger on the device, finds which
 * process variables are stored, and walks the buffer sample by sample into a DDCTriggerSet kept in
 * _SessionInfo. Each set is turned into a DataTable and passed to the UI thread, where
 * CreateDataGrid builds its columns and the result is added to Collection, the grid's data
 * context. Saving writes all of _SessionInfo, using FileFormatType and FileFormatDelimiter as set
 * by the format radio buttons and the delimiter box.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Threading;
using ProLink.Core;
using ProLink.Core.Configuration;
using ProLink.Core.Client;
using ProLink.Core.Util;
using NLog;
using System.Windows.Media;

namespace ProLink.DeviceUI
{
    public partial class ReadCompletedView : Window
    {
        #region Private Properties
        /// <summary>
        /// Logger for this class; each catch block in this class logs the exception and none
        /// rethrows it, so failures show up only in the log and as missing or partial data.
        /// </summary>
        private Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Set to true by Txtfileformat_Checked and to false by CSVfileformat_Checked, so it
        /// mirrors which file format the user picked.
        /// </summary>
        public bool istxtRadioButtonChecked;
        /// <summary>
        /// Every read and write goes through this device. Many items work as indexed registers: an
        /// index item is written first and the matching value item read afterwards, so the order of
        /// those two calls matters.
        /// </summary>
        private ClientNDDADevice Device;
        private IResourceProvider ResourceProvider;

        /// <summary>
        /// Pairs of process variable code and name, rebuilt by InitializeSelectedPVList for every
        /// trigger read; GetTriggerDataSet uses the names to collect units, and
        /// GetProcessVariableToRead uses only the count.
        /// </summary>
        private List<KeyValuePair<int, string>> _SelectedProcessVariable = new List<KeyValuePair<int, string>>();
        /// <summary>
        /// Last three-bit status field seen for each of the five triggers; AllTriggerStatusUpdate
        /// touches a checkbox only when its field differs from this value. Since every entry starts
        /// at 5, a trigger whose first field is also 5 leaves its checkbox as the XAML created it.
        /// </summary>
        private int[] _StatusValue = new int[] { 5, 5, 5, 5, 5 };
        /// <summary>
        /// indices needed to set particular trigger for capture data
        /// </summary>
        private int[] _TriggerIndex = new int[] { 3, 4, 5, 6, 7 };
        /// <summary>
        /// List contains the completed trigger info
        /// </summary>
        private List<int> _TriggerCompleted = new List<int>();

        /// <summary>
        /// The session built by the last read; it is replaced on every read and is what
        /// WriteTriggerInfoToFile saves, which is why Save stays disabled until a read finishes.
        /// </summary>
        private DDCSession _SessionInfo;

        /// <summary>
        /// Maps a process variable code from the PVEnumeration to its (Name, Label) pair; built
        /// once in the constructor and consulted for each buffer slot in InitializeSelectedPVList.
        /// </summary>
        private Dictionary<int, KeyValuePair<string, string>> _CodeMapToPV;

        /// <summary>
        /// One entry per trigger read, each holding a DataTable and its GridView; the constructor
        /// binds Grd to this collection.
        /// </summary>
        ObservableCollection<ReadCompleteDataCollection> _Collection = new ObservableCollection<ReadCompleteDataCollection>();
        /// <summary>
        /// Thread running ReadCompletedDataFromDevice; kept so the Closed handler can stop it.
        /// </summary>
        private Thread _BackgroundWorker;

        #endregion
        #region Public Fields
        /// <summary>
        /// Separator placed before every value after the first in a row. It starts as a tab and
        /// CSVfileformat_Checked resets it to a tab, so CSV output is tab separated; the txt option
        /// uses the delimiter box.
        /// </summary>
        public string FileFormatDelimiter = "\t";
        /// <summary>
        /// Either "csv" or "txt"; it only decides the save dialog's filter and default extension.
        /// </summary>
        public string FileFormatType = "csv";

        /// <summary>
        /// Text typed into the delimiter box, used by Txtfileformat_Checked when no list item is
        /// selected; whitespace-only input is stored as empty.
        /// </summary>
        string CustomDelimiter = string.Empty;
        #endregion

        #region Constructor / Initialization
        /// <summary>
        /// Application window constructor. Sets the device on which all actions needs to performed
        /// </summary>
        /// <param name="device">Device Identity Information</param>
        /// <param name="resourceProvider">Device configuration resource provider</param>
        public ReadCompletedView(ClientNDDADevice device, IResourceProvider resourceProvider)
        {
            // A missing icon resource makes FindResource throw; the error is logged and the window
            // opens with its default icon.
            try
            {
                this.Icon = Application.Current.FindResource("ApplicationIcon") as ImageSource;
            }
            catch (Exception e)
            {
                log.Error("Exception Captured", e);
            }
            // Device and ResourceProvider are stored first because InitializePVToDictionary,
            // AllTriggerStatusUpdate and ApplyLabel below all use them.
            this.Device = device;
            this.ResourceProvider = resourceProvider;
            InitializeComponent();

            // The code-to-PV map is built once here and reused for every trigger read in this
            // window.
            InitializePVToDictionary();

            // Runs after InitializeComponent because it sets checkbox states; each checkbox it
            // checks raises its Checked handler, which adds the trigger to _TriggerCompleted and
            // updates the read button.
            AllTriggerStatusUpdate();
            // Save has nothing to write until a read has filled _SessionInfo; the end of
            // ReadCompletedDataFromDevice enables it.
            this.BtnSaveToFile.IsEnabled = false;
            // Same test as EnableDisableReadButton: with no trigger checked there is nothing to
            // read, so the button starts disabled.
            if (ChkTrigger1.IsChecked == false && ChkTrigger2.IsChecked == false && ChkTrigger3.IsChecked == false
                && ChkTrigger4.IsChecked == false && ChkTrigger5.IsChecked == false)
            {
                this.BtnReadCompletedData.IsEnabled = false;
            }


            // The format choice is hidden until a read finishes, when ReadCompletedDataFromDevice
            // makes these controls visible again.
            Txtfileformat.Visibility = Visibility.Hidden;
            CSVfileformat.Visibility = Visibility.Hidden;
            FileType.Visibility = Visibility.Hidden;
            // The delimiter label and box apply only to the txt format, so they are hidden only
            // when that option is the one checked.
            if (Txtfileformat.IsChecked == true)
            {
                TextFileDelimiterText.Visibility = Visibility.Hidden;
                Delimiter.Visibility = Visibility.Hidden;
            }

            //Bind the data grid.
            Grd.DataContext = Collection;

            // Closing the window stops a read still in progress.
            this.Closed += new EventHandler(ReadCompletedView_Closed);
            // Replaces the captions given in XAML with strings from the resource provider, so the
            // window follows the provider's language.
            ApplyLabel();
        }

        #endregion
        #region Core methods
        /// <summary>
        /// Each caption is looked up by a fixed resource key; what GetString returns for an unknown
        /// key depends on the provider.
        /// </summary>
        private void ApplyLabel()
        {
            this.ReadCompletedWindow.Title = ResourceProvider.GetString("ReadCompletedData");
            this.FileType.Text = ResourceProvider.GetString("FileType");
            this.Txtfileformat.Content = ResourceProvider.GetString("txtFormat");
            this.CSVfileformat.Content = ResourceProvider.GetString("csvFormat");
            this.TextFileDelimiterText.Text = ResourceProvider.GetString("TextFileDelimiterText");
            this.ChkTriggerGroupBox.Header = ResourceProvider.GetString("TriggerStatistics");
            this.BtnReadCompletedData.Content = ResourceProvider.GetString("ReadCompletedTrigger");
            this.BtnSaveToFile.Content = ResourceProvider.GetString("SaveToFile");
            this.ChkTrigger1.Content = ResourceProvider.GetString("Trigger1");
            this.ChkTrigger2.Content = ResourceProvider.GetString("Trigger2");
            this.ChkTrigger3.Content = ResourceProvider.GetString("Trigger3");
            this.ChkTrigger4.Content = ResourceProvider.GetString("Trigger4");
            this.ChkTrigger5.Content = ResourceProvider.GetString("Trigger5");

        }

        /// <summary>
        /// Abort stops the reading thread if one was started; because it is also a background
        /// thread, it cannot keep the process alive after the window is gone.
        /// </summary>
        private void ReadCompletedView_Closed(object sender, EventArgs e)
        {
            //if there is a closing event abort background worker
            if (_BackgroundWorker != null)
            {
                _BackgroundWorker.Abort();
            }
        }

        /// <summary>
        /// Updates the all trigger status.
        /// </summary>
        private void AllTriggerStatusUpdate()
        {
            // The list is cleared first and rebuilt only through the Checked handlers that
            // SetCompletedTrigger raises by checking boxes, so it lists exactly the triggers
            // checked in this pass.
            _TriggerCompleted.Clear();
            CheckBox[] isChecked = { ChkTrigger1, ChkTrigger2, ChkTrigger3, ChkTrigger4, ChkTrigger5 };
            // One integer holds all five trigger states, three bits each, with trigger 1 in the
            // lowest bits.
            int triggerStatus = Device.ReadValue<int>("DDCGlobalTriggerStatus");
            for (int i = 0; i < 5; i++)
            {
                // Example: a status word of 0x0A (binary 001 010) gives field 2 for trigger 1,
                // which is checked and enabled, and after the shift field 1 for trigger 2, which
                // is disabled and unchecked.
                int UserBit = triggerStatus & 0x07;
                // Only a changed field updates its checkbox, so a field that matches the stored
                // value keeps whatever state the checkbox already has.
                if (_StatusValue[i] != UserBit)
                {
                    SetCompletedTrigger(UserBit, isChecked[i]);
                    _StatusValue[i] = UserBit;
                }
                // Moves the next trigger's three bits into the lowest position for the next pass.
                triggerStatus = triggerStatus >> 3;
            }
        }

        /// <summary>
        /// Sets the completed trigger.
        /// </summary>
        /// <param name="UserBit">The user bit.</param>
        /// <param name="IsCheckeditor">The is checkeditor.</param>
        /// <returns></returns>
        private bool SetCompletedTrigger(int UserBit, CheckBox IsCheckeditor)
        {
            // Fields 2 and 3 enable and check the box, fields 0, 1 and 4 disable and clear it, and
            // fields 5 to 7 leave the box untouched. The caller ignores the returned flag.
            bool chkstatus = false;
            switch (UserBit)
            {
                case 0:
                case 1:
                case 4:
                    {
                        IsCheckeditor.IsEnabled = false;
                        IsCheckeditor.IsChecked = false;
                        chkstatus = false;
                        break;
                    }
                case 2:
                case 3:
                    {
                        IsCheckeditor.IsEnabled = true;
                        IsCheckeditor.IsChecked = true;
                        chkstatus = true;
                        break;
                    }
                default:
                    chkstatus = false;
                    break;
            }
            return chkstatus;
        }

        /// <summary>
        /// Gets/Creates Client's Databinding
        /// </summary>
        /// <param name="dataItemName">DataItem name</param>
        /// <returns>Client's binding object</returns>
        public DataItem GetOrCreateBindableDataItem(string dataItemName)
        {
            // Returns what Device.CreateBindableDataItem gives for the name;
            // WriteTriggerInfoToFile uses it to turn a stored unit value into its display text.
            return Device.CreateBindableDataItem(dataItemName);
        }

        /// <summary>
        /// Write the trigger information to CSV file
        /// </summary>
        private void WriteTriggerInfoToFile()
        {
            // Writes one block per trigger set: a title line, a customer-units row, a
            // captured-units row, a header row and one row per sample. Every value is wrapped in
            // double quotes and preceded by FileFormatDelimiter.
            string fileName = string.Empty;
            System.Windows.Forms.SaveFileDialog SaveFileDialogue = new System.Windows.Forms.SaveFileDialog();
            // The dialog starts in the folder last saved under the "ReadCompletedView" key, and
            // DialogPathUpdate below records the newly chosen path under the same key.
            SaveFileDialogue = (System.Windows.Forms.SaveFileDialog)ProLinkSettings.
                CreateOrSaveDialogPath(SaveFileDialogue, "ReadCompletedView", null);

            //by default the file name is built from the device name and tag
            SaveFileDialogue.FileName = "DDC" + Device.DeviceName + Device.Identity.DeviceTag;
            // FileFormatType only changes the filter and default extension; the delimiter is
            // chosen separately.
            if (FileFormatType == "csv")
            {
                //CSV file only
                SaveFileDialogue.Filter = "csv files (*.csv)|*.csv";
                SaveFileDialogue.DefaultExt = ".csv";
            }
            else
            {
                SaveFileDialogue.Filter = "txt files (*.txt)|*.txt";
                SaveFileDialogue.DefaultExt = ".txt";
            }
            SaveFileDialogue.RestoreDirectory = true;
            // Cancelling the dialog returns without creating a file.
            if (SaveFileDialogue.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                ProLinkSettings.DialogPathUpdate("ReadCompletedView", SaveFileDialogue.FileName.ToString());
                fileName = SaveFileDialogue.FileName;
            }
            else
                return;
            // The working directory is moved to the application path before writing; the dialog's
            // FileName is a full path, so the target file does not depend on it.
            Directory.SetCurrentDirectory(ProLinkPath.ApplicationPath);
            // An existing file is overwritten, and Encoding.Unicode writes UTF-16 text with a byte
            // order mark.
            StreamWriter txtWriter = new StreamWriter(fileName, false, System.Text.Encoding.Unicode);
            // A trigger whose index could not be set on the device is stored as null and is
            // skipped here.
            foreach (var triggerSet in _SessionInfo.DDCTriggerSets)
            {
                if (triggerSet == null)
                    continue;
                // TriggerNumber holds the device trigger code, so subtracting 2 gives the number
                // shown to the user: code 3 becomes 1 and code 7 becomes 5.
                txtWriter.WriteLine("\"" + ResourceProvider.GetString("Trigger_Hash") + (triggerSet.TriggerNumber - 2) + "\"");
                txtWriter.Write("\"" + ResourceProvider.GetString("CustomerUnits") + "\"");
                // The customer-units row starts with the chosen delimiter, and each unit value
                // then adds the chosen delimiter.
                txtWriter.Write(FileFormatDelimiter);
                // One column per customer unit. A unit whose item has a definition but no "Unit"
                // element writes nothing, and a unit with no definition writes its raw value.
                foreach (var units in triggerSet.DDCCustomerUnits)
                {
                    // The unit text depends on the type of the unit item that the item's "Unit"
                    // element names.
                    DataItemDefinition definition = Device.GetDataItemDefinition(units.ItemName);
                    if (definition != null)
                    {
                        if (definition.ContainsElement("Unit"))
                        {
                            ElementDefinition IsUnitDefinition = definition.GetElement("Unit") as ElementDefinition;
                            if (IsUnitDefinition != null)
                            {
                                DataItemDefinition valueDefinition = Device.GetDataItemDefinition(IsUnitDefinition.Value);
                                DataItem unitDataIntem = GetOrCreateBindableDataItem(IsUnitDefinition.Value);
                                string itemMatchingValue = string.Empty;
                                // A fixed unit uses its localized label, a curve
                                // temperature/concentration unit formats itself from the device,
                                // and any other unit is resolved from the stored value.
                                if (valueDefinition.TypeOf == "FixedUnitDataItem")
                                {
                                    itemMatchingValue = ResourceProvider.GetString(valueDefinition.Label);
                                }
                                else if (valueDefinition.TypeOf == "CurveTempConcUnitDataItem")
                                {
                                    DataItem curveUnitDataItem = new CurveTempConcUnitDataItem(valueDefinition, Device, ResourceProvider);
                                    itemMatchingValue = curveUnitDataItem.GetFormatedText();
                                }
                                else
                                {
                                    // The value saved during the read is put into a bindable data
                                    // item so that its Text gives the unit name, which is then
                                    // localized.
                                    unitDataIntem.Value = units.Value;
                                    itemMatchingValue = ResourceProvider.GetString(unitDataIntem.Text);
                                }
                                txtWriter.Write(FileFormatDelimiter + "\"" + itemMatchingValue + "\"");
                            }

                        }
                    }
                    else
                        txtWriter.Write(FileFormatDelimiter + "\"" + units.Value + "\"");
                }
                txtWriter.WriteLine();
                txtWriter.Write("\"" + ResourceProvider.GetString("DataCaptureUnits") + "\"");
                txtWriter.Write(FileFormatDelimiter);
                // An empty captured unit still writes a delimiter, so the columns of this row stay
                // aligned with the sample columns.
                foreach (var units in triggerSet.DDCCapturedUnits)
                {
                    if (!string.IsNullOrEmpty(units.Value))
                    {
                        txtWriter.Write(FileFormatDelimiter + "\"" + ResourceProvider.GetString(units.Value) + "\"");
                    }
                    else
                        txtWriter.Write(FileFormatDelimiter);
                }

                txtWriter.WriteLine();
                txtWriter.Write("\"" + ResourceProvider.GetString("Date") + "\"");
                txtWriter.Write(FileFormatDelimiter + "\"" + ResourceProvider.GetString("Time") + "\"");
                // The header row is taken from the first sample only (note the break), so every
                // sample of a trigger is assumed to list the same process variables in the same
                // order.
                foreach (var logdata in triggerSet.DDCLogDatas)
                {
                    foreach (var pvdata in logdata.DDCProcVariableDatas)
                    {
                        txtWriter.Write(FileFormatDelimiter + "\"" + ResourceProvider.GetString(pvdata.ItemName) + "\"");
                    }
                    txtWriter.Write(FileFormatDelimiter + "\"" + ResourceProvider.GetString("StatusBit1") + "\"");
                    txtWriter.Write(FileFormatDelimiter + "\"" + ResourceProvider.GetString("StatusBit2") + "\"");
                    txtWriter.Write(FileFormatDelimiter + "\"" + ResourceProvider.GetString("StatusBit3") + "\"");
                    txtWriter.Write(FileFormatDelimiter + "\"" + ResourceProvider.GetString("StatusBit4") + "\"");
                    txtWriter.Write(FileFormatDelimiter + "\"" + ResourceProvider.GetString("StatusText") + "\"");
                    break;
                }
                txtWriter.WriteLine();
                // Each sample becomes one row: date, time, one value per process variable, the
                // four status words and the status text.
                foreach (var logdata in triggerSet.DDCLogDatas)
                {

                    // Date and time are formatted with the current culture's short date and long
                    // time patterns.
                    txtWriter.Write("\"" + logdata.DateTime.ToShortDateString() + "\"");
                    txtWriter.Write(FileFormatDelimiter + "\"" + logdata.DateTime.ToLongTimeString() + "\"");

                    foreach (var pvdata in logdata.DDCProcVariableDatas)
                    {
                        txtWriter.Write(FileFormatDelimiter + "\"" + pvdata.ItemValue + "\"");
                    }
                    txtWriter.Write(FileFormatDelimiter + "\"" + logdata.StatusBit1 + "\"");
                    txtWriter.Write(FileFormatDelimiter + "\"" + logdata.StatusBit2 + "\"");
                    txtWriter.Write(FileFormatDelimiter + "\"" + logdata.StatusBit3 + "\"");
                    txtWriter.Write(FileFormatDelimiter + "\"" + logdata.StatusBit4 + "\"");
                    txtWriter.Write(FileFormatDelimiter + "\"" + ResourceProvider.GetString(logdata.StatusText) + "\"");
                    txtWriter.WriteLine();
                }
            }
            txtWriter.Close();
        }

        /// <summary>
        /// Creat a unique name to each DDC Session
        /// </summary>
        /// <returns></returns>
        private DDCSession CreatSession()
        {
            // Always returns a session object; if building the name throws, the error is logged
            // and the session keeps no name.
            DDCSession sessionData = new DDCSession();
            try
            {
                // Example: a device named X with tag T gives "DDCXT" followed by the current local
                // date and time as a string.
                sessionData.Name = "DDC" + Device.DeviceName + Device.Identity.DeviceTag + DateTime.Now.ToString();
            }
            catch (Exception e)
            {
                log.Debug("Error while adding items to DDCSession object", e);
            }
            return sessionData;
        }

        /// <summary>
        /// Get all data from the particular trigger
        /// </summary>
        /// <param name="TriggerCode">The trigger code.</param>
        /// <returns></returns>
        private DDCTriggerSet GetTriggerDataSet(int TriggerCode)
        {
            // Selects the trigger on the device, collects the units of its stored process
            // variables and then reads every sample; returns null only when selecting the trigger
            // fails.
            DDCTriggerSet dataLog = new DDCTriggerSet();
            //Set the trigger index
            ItemValue itemToWrite = new ItemValue();
            itemToWrite.Name = "TriggerIndex";
            itemToWrite.Value = TriggerCode;
            // Every later read in this method and in the helpers it calls applies to the trigger
            // selected by this write, so it must succeed first.
            if (StatusCode.IsGood(WriteToDevice(itemToWrite)) == false)
                return null;

            //Collect trigger storage type for all 32 PVs
            InitializeSelectedPVList();
            // Stores the device code (3 to 7), not the user number; the file writer subtracts 2
            // for display.
            dataLog.TriggerNumber = TriggerCode;
            // GetUnit and GetCapturedUnit return null only when they throw, and then that unit is
            // left out of its list.
            foreach (KeyValuePair<int, string> pv in _SelectedProcessVariable)
            {
                if (GetUnit(pv.Value) != null)
                { dataLog.DDCCustomerUnits.Add(GetUnit(pv.Value)); }

                if (GetCapturedUnit(pv.Value) != null)
                { dataLog.DDCCapturedUnits.Add(GetCapturedUnit(pv.Value)); }
            }

            // Fills the samples into the same object and returns it.
            dataLog = FillDDCTriggerSet(dataLog);
            return dataLog;
        }

        /// <summary>
        /// Initialize the selected pv list.
        /// </summary>
        private void InitializeSelectedPVList()
        {
            // Walks all 32 storage slots of the selected trigger: each slot index is written, then
            // the code stored in that slot is read and mapped to a process variable name.
            _SelectedProcessVariable.Clear();
            try
            {
                int codeInTransmitter = -1;
                // A slot whose index write fails is skipped; an exception ends the loop but keeps
                // the names already found.
                for (int BufIdx = 0; BufIdx < 32; BufIdx++)
                {
                    ItemValue T = new ItemValue();
                    T.Name = "TriggerStorageTypeIndex";
                    T.Value = BufIdx;

                    if (StatusCode.IsGood(WriteToDevice(T)))
                    {
                        codeInTransmitter = Device.ReadValue<int>("TriggerStorageTypeValue");
                        if (_CodeMapToPV.ContainsKey(codeInTransmitter))
                        {
                            KeyValuePair<string, string> row = _CodeMapToPV[codeInTransmitter];
                            if (row.Key != null)
                            {
                                KeyValuePair<int, string> pv = new KeyValuePair<int, string>(codeInTransmitter, row.Key);
                                // A pair already listed is not added twice, so a process variable
                                // stored in several slots appears once, in the order of its first
                                // slot.
                                if (!_SelectedProcessVariable.Contains(pv))
                                {
                                    _SelectedProcessVariable.Add(pv);
                                }
                            }
                        }

                    }
                }

            }
            catch (Exception e)
            {
                log.Error("Error while populating process variable to select list", e);
            }
        }

        /// <summary>
        /// Initializes the map to dictionary.
        /// </summary>
        private void InitializePVToDictionary()
        {
            // Built from the device's "PVEnumeration"; when the device has none the map stays
            // empty and no process variables will be selected.
            _CodeMapToPV = new Dictionary<int, KeyValuePair<string, string>>();
            EnumerationDefinition enumDefinition = Device.NDDADeviceConfiguration.GetEnumeration("PVEnumeration");
            if (enumDefinition == null)
                return;
            foreach (EnumItemDefinition enumItemDefinition in enumDefinition.Children)
            {
                // With duplicate codes the first enumeration item wins; the value is converted to
                // an int to match the code read from the device.
                if (!_CodeMapToPV.ContainsKey(Convert.ToInt32(enumItemDefinition.Value)))
                {
                    KeyValuePair<string, string> row = new KeyValuePair<string, string>(enumItemDefinition.Name, enumItemDefinition.Label);
                    _CodeMapToPV.Add(Convert.ToInt32(enumItemDefinition.Value), row);
                }
            }
        }

        /// <summary>
        /// Gets the unit.
        /// </summary>
        /// <param name="ItemName">Name of the item.</param>
        /// <returns></returns>
        private DDCCustomerUnit GetUnit(string ItemName)
        {
            try
            {
                // A fixed unit keeps its label; any other unit item is read from the device now
                // and its integer value kept for the file writer.
                DDCCustomerUnit triggerSetData = new DDCCustomerUnit();
                triggerSetData.ItemName = ItemName;
                DataItemDefinition definition = Device.NDDADeviceConfiguration.GetUnitDefinitionForItem(ItemName);
                if (definition != null)
                {
                    // When the item has no unit definition, the result carries only the item name.
                    if (definition.TypeOf == "FixedUnitDataItem")
                    {
                        triggerSetData.FixedUnit = definition.Label;
                    }
                    else
                    {
                        int value = Device.ReadValue<int>(definition.Name);
                        triggerSetData.Value = value;
                    }
                }
                return triggerSetData;
            }
            catch (Exception e)
            {
                log.Debug("Error occured while getting customer unit", e);
            }

            // Reached only after an exception, telling GetTriggerDataSet to leave this unit out.
            return null;

        }

        /// <summary>
        /// Gets the captured unit.
        /// </summary>
        /// <param name="ItemName">Name of the item.</param>
        /// <returns></returns>
        private DDCCapturedUnit GetCapturedUnit(string ItemName)
        {
            try
            {
                // The captured unit label comes from "PVFixedUnitEnumeration"; an item not listed
                // there gets an empty value, which the file writer turns into an empty column.
                DDCCapturedUnit triggerSetData = new DDCCapturedUnit();
                triggerSetData.ItemName = ItemName;
                EnumerationDefinition definition = Device.NDDADeviceConfiguration.GetEnumeration("PVFixedUnitEnumeration");
                // When the device has no such enumeration this call throws, the error is logged
                // and null is returned.
                if (definition.ContainsElement(ItemName))
                {
                    triggerSetData.Value = ((EnumItemDefinition)definition.GetItemMatchingName(ItemName)).Label;
                }
                else
                {
                    //Since only v9.x supports captured units unable to get from 7.x
                    triggerSetData.Value = "";
                }
                return triggerSetData;
            }
            catch (Exception e)
            {
                log.Debug("Error occured while getting units", e);
            }
            return null;
        }


        /// <summary>
        /// Converts unixtime into DateTime stamp.
        /// </summary>
        /// <param name="unixTime">The unix time.</param>
        /// <returns></returns>
        internal DateTime FromUnixTime(long unixTime)
        {
            // Example: 90 gives 00:01:30 UTC on the epoch day; the result is always of UTC kind.
            var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return epoch.AddSeconds(unixTime);
        }

        /// <summary>
        /// Converts DateTime into unix time stamp.
        /// </summary>
        /// <param name="date">The date.</param>
        /// <returns></returns>
        internal long ToUnixTime(DateTime date)
        {
            // TotalSeconds is a double and Convert.ToInt64 rounds it to the nearest whole number,
            // with halves going to the even number, so 1.5 gives 2 and 2.5 gives 2.
            var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return Convert.ToInt64((date - epoch).TotalSeconds);
        }


        /// <summary>
        /// Creates the Dataset for selected trigger
        /// </summary>
        /// <param name="triggerSet">Trigger set.</param>
        /// <returns></returns>
        private DDCTriggerSet FillDDCTriggerSet(DDCTriggerSet triggerSet)
        {
            // Works on the trigger already selected by GetTriggerDataSet and on the slot list from
            // InitializeSelectedPVList; any exception ends it and the samples read so far are
            // returned.
            try
            {
                //Get the basic infromation from the trigger
                int sampleNumber = Device.ReadValue<int>("NumSamplesInBuffer");
                // The stored rate is multiplied by 10, and the offset of a sample is this product
                // times its index divided by 1000.
                uint dataStorageRate = Device.ReadValue<uint>("StorageRate") * 10;
                uint triggerDataStorageTime = Device.ReadValue<uint>("TriggerDataStorageStarted");
                DateTime triggerDataStorageDateTime = new DateTime();
                // When the low 16 bits of the start value are all set, the samples are stamped
                // from a fixed base time instead of a real start.
                if ((triggerDataStorageTime & 0xffff) == 0xffff)
                {
                    //Trigger was not started
                    triggerDataStorageDateTime = new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                }
                else
                {
                    // Both this value and the storage start are counted in seconds here, as their
                    // difference is subtracted from the current Unix time.
                    uint powerOnTime = Device.ReadValue<uint>("PowerOnTime_800CP");
                    //Calculate the time stamp corresponding to the time when BufferSampleIdx == 0
                    long currentUnixTime = ToUnixTime(DateTime.Now);
                    // Example: a power-on time of 1000 and a storage start of 400 place the first
                    // sample 600 seconds before now.
                    long timeFromTriggerStart = powerOnTime - triggerDataStorageTime;
                    triggerDataStorageDateTime = FromUnixTime(currentUnixTime - timeFromTriggerStart);
                }


                //Create trigger DataSet
                ProLink.Core.ItemCollection itemCollection = new ProLink.Core.ItemCollection();
                // PVMap maps a buffer slot number to a process variable name, and itemCollection
                // lists the buffer value items to read for every sample.
                Dictionary<int, string> PVMap = GetProcessVariableToRead(out itemCollection);
                Dictionary<string, int> itemsMap = GetItemsMapCollection();
                // The four status words are read with the values in one request; they are not in
                // itemsMap, so the value loops below skip them.
                itemCollection.Add(new Item("TriggerBufferStatus_419_420"));
                itemCollection.Add(new Item("TriggerBufferStatus_421_422"));
                itemCollection.Add(new Item("TriggerBufferStatus_423_424"));
                itemCollection.Add(new Item("TriggerBufferStatus_433_434"));


                // With an empty buffer one entry is still added, holding only the process variable
                // names, so the file still gets a header row for this trigger.
                if (sampleNumber == 0)
                {
                    DDCLogData LogData = new DDCLogData();
                    if (PVMap != null)
                    {
                        foreach (var pvs in PVMap.Values)
                        {
                            DDCProcVariableData data = new DDCProcVariableData();
                            data.ItemName = pvs;
                            LogData.DDCProcVariableDatas.Add(data);
                        }
                    }
                    triggerSet.DDCLogDatas.Add(LogData);
                    return triggerSet;
                }

                //Log Data
                for (int sampleIndex = 0; sampleIndex < sampleNumber; sampleIndex++)
                {
                    //Data Item to capture
                    DDCLogData LogData = new DDCLogData();

                    //Set Time information
                    int offsetTime = (int)(sampleIndex * dataStorageRate / 1000);
                    // Example: a stored rate of 50 becomes 500, so sample 3 gets 3 * 500 / 1000 =
                    // 1 second after the start, the integer division dropping the fraction.
                    LogData.DateTime = triggerDataStorageDateTime.AddSeconds(offsetTime);

                    //Set the Sample Index
                    ItemResult itemResult1 = null; DiagnosticInfo diagnosticInfo1 = null;
                    // Selects the sample whose values the next reads return; the result of this
                    // write is not checked.
                    ItemValue sampleToCapture = new ItemValue();
                    sampleToCapture.Name = "TriggerBufferSampleIndex";
                    sampleToCapture.Value = sampleIndex;
                    StatusCode result = Device.Write(new OperationContext(), sampleToCapture, out itemResult1, out diagnosticInfo1);


                    ItemValueResultCollection itemCollectionResult = null;
                    DiagnosticInfoCollection diagnosticInfoCollection = null;
                    object obj;
                    // Whether this single status item can be read decides the path: if it fails
                    // only process values are read, and if it succeeds the status words are
                    // decoded as well.
                    result = Device.Read("TriggerBufferStatus_419_420", out obj);
                    //check the V version compatibility.
                    if (!StatusCode.IsGood(result))
                    {
                        //V7 Version
                        result = Device.Read(new OperationContext(), itemCollection, out itemCollectionResult, out diagnosticInfoCollection);
                        //Success
                        if (itemCollectionResult != null && StatusCode.IsGood(result))
                        {
                            // A row is kept only when its name maps to a slot and that slot has a
                            // process variable in PVMap.
                            foreach (ItemValueResult row in itemCollectionResult)
                            {
                                if (itemsMap.ContainsKey(row.Name) && PVMap.ContainsKey(itemsMap[row.Name]))//All PV's
                                {

                                    string pvName = PVMap[itemsMap[row.Name]];
                                    DDCProcVariableData data = new DDCProcVariableData();
                                    data.ItemName = pvName;
                                    if (row.Value != null)
                                    {
                                        data.ItemValue = row.Value.ToString();
                                    }
                                    LogData.DDCProcVariableDatas.Add(data);
                                }
                            }
                        }
                        // The entry is added even when the read failed, and then it holds only its
                        // time stamp.
                        triggerSet.DDCLogDatas.Add(LogData);

                    }
                    else// V9 Version
                    {
                        // Status words are read together with the process values in the same
                        // request.
                        result = Device.Read(new OperationContext(), itemCollection, out itemCollectionResult, out diagnosticInfoCollection);
                        uint Value = 0;
                        if (itemCollectionResult.Contains("TriggerBufferStatus_419_420") && ((ItemValue)itemCollectionResult["TriggerBufferStatus_419_420"]).Value != null)
                        {
                            Value = Convert.ToUInt32(((ItemValue)itemCollectionResult["TriggerBufferStatus_419_420"]).Value);
                            // The status word is stored as upper-case hex, so 26 is written as
                            // "1A", and the text of every set bit is appended to StatusText.
                            LogData.StatusBit1 = (string.Format("{0:X}", Value));
                            LogData.StatusText += GetTriggerStatusText("TriggerBufferStatus_419_420", Value);
                        }
                        if (itemCollectionResult.Contains("TriggerBufferStatus_421_422") && ((ItemValue)itemCollectionResult["TriggerBufferStatus_421_422"]).Value != null)
                        {
                            Value = Convert.ToUInt32(((ItemValue)itemCollectionResult["TriggerBufferStatus_421_422"]).Value);
                            LogData.StatusBit2 = (string.Format("{0:X}", Value));
                            LogData.StatusText += GetTriggerStatusText("TriggerBufferStatus_421_422", Value);
                        }
                        if (itemCollectionResult.Contains("TriggerBufferStatus_423_424") && ((ItemValue)itemCollectionResult["TriggerBufferStatus_423_424"]).Value != null)
                        {
                            Value = Convert.ToUInt32(((ItemValue)itemCollectionResult["TriggerBufferStatus_423_424"]).Value);
                            LogData.StatusBit3 = (string.Format("{0:X}", Value));
                            LogData.StatusText += GetTriggerStatusText("TriggerBufferStatus_423_424", Value);
                        }
                        if (itemCollectionResult.Contains("TriggerBufferStatus_433_434") && ((ItemValue)itemCollectionResult["TriggerBufferStatus_433_434"]).Value != null)
                        {
                            Value = Convert.ToUInt32(((ItemValue)itemCollectionResult["TriggerBufferStatus_433_434"]).Value);
                            LogData.StatusBit4 = (string.Format("{0:X}", Value));
                            LogData.StatusText += GetTriggerStatusText("TriggerBufferStatus_433_434", Value);
                        }


                        //Success
                        if (itemCollectionResult != null && StatusCode.IsGood(result))
                        {
                            // Same filtering as the other path: only rows that map to a selected
                            // process variable become values.
                            foreach (ItemValueResult row in itemCollectionResult)
                            {
                                if (itemsMap.ContainsKey(row.Name) && PVMap.ContainsKey(itemsMap[row.Name]))//All PV's
                                {

                                    string pvName = PVMap[itemsMap[row.Name]];
                                    DDCProcVariableData data = new DDCProcVariableData();
                                    data.ItemName = pvName;
                                    if (row.Value != null)
                                    {
                                        data.ItemValue = row.Value.ToString();
                                    }
                                    LogData.DDCProcVariableDatas.Add(data);
                                }
                            }
                        }
                        triggerSet.DDCLogDatas.Add(LogData);
                    }

                }
            }
            catch (Exception e)
            {
                log.Debug("Error while creating Trigger Data Set", e);
            }

            // On success this holds one entry per sample; after an exception, only the entries
            // made before it.
            return triggerSet;

        }

        /// <summary>
        /// Gets the items map collection.
        /// </summary>
        /// <returns></returns>
        private Dictionary<string, int> GetItemsMapCollection()
        {
            // Maps each buffer value item name to its slot number for all 32 slots.
            Dictionary<string, int> itemsMap = new Dictionary<string, int>();
            for (int i = 0; i < 32; i++)
            {
                // Numbers below 10 are zero padded: slot 5 gives "TriggerBufferValue_S05" and slot
                // 12 gives "TriggerBufferValue_S12".
                string key = (i < 10) ? "TriggerBufferValue_S0" + i.ToString() : "TriggerBufferValue_S" + i.ToString();
                itemsMap.Add(key, i);
            }
            return itemsMap;
        }

        /// <summary>
        /// Gets the process variable to read.
        /// </summary>
        /// <param name="itemsToRead">The items to read.</param>
        /// <returns></returns>
        private Dictionary<int, string> GetProcessVariableToRead(out ProLink.Core.ItemCollection itemsToRead)
        {
            // For slots 0 up to the number of selected process variables, reads the code stored in
            // each slot and returns the slot-to-name map, filling itemsToRead with the buffer item
            // of each slot it keeps.
            itemsToRead = new ProLink.Core.ItemCollection();
            Dictionary<int, string> PVMap = new Dictionary<int, string>();
            EnumerationDefinition enumDefinition = Device.NDDADeviceConfiguration.GetEnumeration("PVEnumeration");
            for (int i = 0; i < _SelectedProcessVariable.Count; i++)
            {
                ItemResult value1 = null; DiagnosticInfo value2 = null;
                string pvValue = string.Empty;
                ItemValue itemToWrite = new ItemValue();
                itemToWrite.Name = "TriggerStorageTypeIndex";
                itemToWrite.Value = i;
                // The slot index is written before the code is read so that
                // TriggerStorageTypeValue belongs to that slot; the write result is not checked.
                Device.Write(new OperationContext(), itemToWrite, out value1, out value2);

                int codeInTransmitter = Device.ReadValue<int>("TriggerStorageTypeValue");
                {
                    try
                    {
                        if (enumDefinition != null)
                        {
                            // Looks up the enumeration item by its value and takes its Name; if
                            // the device has no PVEnumeration, pvValue stays empty and is mapped
                            // as an empty name.
                            pvValue = ((EnumItemDefinition)enumDefinition.GetItemMatchingValue(codeInTransmitter)).Name;
                        }
                    }
                    catch (Exception e)
                    {
                        log.Error("Exception Captured", e);
                        // A failed lookup skips the slot completely, so neither its buffer item
                        // nor a name is added.
                        continue;
                    }
                }


                // Same naming as GetItemsMapCollection, so the names read here match the keys of
                // itemsMap.
                string name = ((i.ToString()).Length < 2) ? "TriggerBufferValue_S0" + i.ToString() : "TriggerBufferValue_S" + i.ToString();
                itemsToRead.Add(new Item(name));
                // A slot holding "None" is still read but gets no name, so its value is dropped by
                // the slot check in FillDDCTriggerSet.
                if (pvValue != "None")
                {

                    PVMap.Add(i, pvValue);

                }
            }
            return PVMap;
        }

        /// <summary>
        /// Gets the trigger status text.
        /// </summary>
        /// <param name="itemName">Name of the item.</param>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        private string GetTriggerStatusText(string itemName, UInt32 value)
        {
            // Example: a value of 5 has bits 0 and 2 set, giving " " plus the text for
            // "itemName/0" and " " plus the text for "itemName/2".
            string statusText = "";
            try
            {
                for (int i = 0; i < 32; i++)
                {
                    // Bits are tested from bit 0 upward, so texts appear in bit order; a bit with
                    // no enumeration entry still adds a space followed by an empty string.
                    if (((value) & (1u << i)) == (1u << i))
                    {
                        statusText += " " + GetStatusString(itemName + "/" + i.ToString());
                    }
                }
            }
            catch (Exception e)
            {
                log.Debug("Error while getting status text", e);
            }
            return statusText;
        }

        /// <summary>
        /// Gets the status string.
        /// </summary>
        /// <param name="Name">The name.</param>
        /// <returns></returns>
        private string GetStatusString(string Name)
        {
            // Looks the name up in "DDCStatusVarEnumeration" and localizes the label; an unknown
            // name or a missing enumeration gives an empty string.
            string Status = string.Empty;
            EnumerationDefinition enumDefinition = Device.NDDADeviceConfiguration.GetEnumeration("DDCStatusVarEnumeration");
            if (enumDefinition != null && enumDefinition.ContainsElement(Name))
            {
                Status = ResourceProvider.GetString(((EnumItemDefinition)enumDefinition.GetItemMatchingName(Name)).Label);
            }
            return Status;
        }

        /// <summary>
        /// Write the value to device.
        /// </summary>
        /// <param name="itemToWrite">The item to write.</param>
        /// <returns></returns>
        StatusCode WriteToDevice(ItemValue itemToWrite)
        {
            // Writes one item with a new OperationContext and returns only the status; the item
            // result and diagnostics are discarded.
            ItemResult value1 = new ItemResult();
            DiagnosticInfo value2 = null;
            return Device.Write(new OperationContext(), itemToWrite, out value1, out value2);
        }


        /// <summary>
        /// Read compeleted data from selected trigger
        /// </summary>
        private void ReadCompletedDataFromDevice()
        {
            //Create Sesion Info once
            _SessionInfo = CreatSession();

            // CreatSession always returns an object, so the loop runs whenever a read is started.
            if (_SessionInfo != null)
            {
                // Runs on the background thread; triggers are read in the order they were checked,
                // which is also the order of the grids and of the saved file.
                for (int i = 0; i < _TriggerCompleted.Count; i++)
                {
                    string triggerName = "Trigger " + _TriggerCompleted[i].ToString();

                    // Dispatcher.Invoke waits for the UI thread, so the checkboxes are disabled
                    // and the status shown before the device is read.
                    this.Dispatcher.Invoke((Action)(() =>
                    {
                        EnableDisableTriggerCheckBox(false);
                        LblStatusText.Text = string.Format(ResourceProvider.GetString("ReadingdatafromTrigger"), triggerName);
                    }));

                    // The user trigger number n selects entry n-1 of _TriggerIndex, so trigger 1
                    // reads device code 3 and trigger 5 reads code 7; a null result is still
                    // added.
                    _SessionInfo.DDCTriggerSets.Add(GetTriggerDataSet(_TriggerIndex[_TriggerCompleted[i] - 1]));
                    // Each pass adds exactly one entry, even a null one, so when the list starts
                    // empty entry i belongs to the i-th chosen trigger.
                    if (_SessionInfo.DDCTriggerSets != null && _SessionInfo.DDCTriggerSets.Count >= 1 && _SessionInfo.DDCTriggerSets[i] != null)
                    {
                        // Only process values go into the grid; the status words and status text
                        // appear only in the saved file.
                        DataTable dtTable = new DataTable(triggerName);
                        foreach (var logrecord in _SessionInfo.DDCTriggerSets[i].DDCLogDatas)
                        {

                            DataRow dtRow = dtTable.NewRow();
                            foreach (var pvData in logrecord.DDCProcVariableDatas)
                            {
                                // A column is created the first time a process variable name
                                // appears, and all values are kept as strings.
                                if (!dtTable.Columns.Contains(pvData.ItemName))
                                {
                                    dtTable.Columns.Add(pvData.ItemName);
                                }
                                dtRow[pvData.ItemName] = pvData.ItemValue;
                            }

                            dtTable.Rows.Add(dtRow);
                        }
                        // The table and its name are handed to ReadCompletedCallback, which moves
                        // to the UI thread before touching any control or Collection.
                        ReadCompleteDataCollection trigger1 = new ReadCompleteDataCollection();
                        trigger1.DataTable = dtTable;
                        trigger1.GroupName = triggerName;
                        ReadCompletedCallback(trigger1);

                    }

                }
                // Runs after all chosen triggers are read; the final block below clears this text
                // again.
                this.Dispatcher.Invoke((Action)(() =>
               {
                   LblStatusText.Text = ResourceProvider.GetString("CollectTriggerDataFromDevice");
               }));

            }

            // Runs even when no session is read: it re-enables both buttons and the checkboxes,
            // stops the progress bar and shows the format choice again.
            this.Dispatcher.Invoke((Action)(() =>
            {
                BtnReadCompletedData.IsEnabled = true;
                BtnSaveToFile.IsEnabled = true;
                EnableDisableTriggerCheckBox(true);
                PbReadData.IsIndeterminate = false;
                LblStatusText.Text = "";
                Txtfileformat.Visibility = Visibility.Visible;
                CSVfileformat.Visibility = Visibility.Visible;
                FileType.Visibility = Visibility.Visible;
                if (Txtfileformat.IsChecked == true)
                {
                    TextFileDelimiterText.Visibility = Visibility.Visible;
                    Delimiter.Visibility = Visibility.Visible;
                }

            }));
        }
        /// <summary>
        /// Delegate used to re-invoke ReadCompletedCallback on the UI thread.
        /// </summary>
        private delegate void ReadCompletedCallbackDelegate(ReadCompleteDataCollection triggerData);

        /// <summary>
        /// Updates UI thread
        /// </summary>
        /// <param name="triggerData"></param>
        private void ReadCompletedCallback(ReadCompleteDataCollection triggerData)
        {
            // When called from the worker thread, the call is re-sent to the UI thread at Render
            // priority and waits there; on the UI thread the grid view is built and the entry
            // added to the bound collection.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new ReadCompletedCallbackDelegate(ReadCompletedCallback),
                System.Windows.Threading.DispatcherPriority.Render, new object[] { triggerData });
            }
            else
            {
                CreateDataGrid(triggerData.DataTable, ref triggerData);
                Collection.Add(triggerData);
            }
        }

        /// <summary>
        /// Collection
        /// </summary>
        public ObservableCollection<ReadCompleteDataCollection> Collection
        {
            // Grd.DataContext is set once in the constructor to the instance this getter returned
            // then.
            get { return this._Collection; }
            set { _Collection = value; }

        }

        /// <summary>
        /// Create Dynamic GridView
        /// </summary>
        /// <param name="dataTable">The data table.</param>
        /// <param name="items">The items.</param>
        private void CreateDataGrid(DataTable dataTable, ref ReadCompleteDataCollection items)
        {
            //Create Grid View
            GridView view = new GridView();

            //Create Column
            foreach (DataColumn col in dataTable.Columns)
            {
                // The header is the localized column name padded with two spaces on each side.
                GridViewColumn gridViewColumn = new System.Windows.Controls.GridViewColumn();
                gridViewColumn.Header = "  " + ResourceProvider.GetString(col.ColumnName) + "  ";
                // Each column binds by the DataTable column name, which is the process variable
                // name used when the table was built.
                gridViewColumn.DisplayMemberBinding = new System.Windows.Data.Binding(col.ColumnName);
                view.Columns.Add(gridViewColumn);
            }
            // The view is stored on the entry so the grid for that trigger can show it.
            items.GDView = view;
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Button_s the click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Clears the grids of any earlier read and locks the trigger choice, the buttons
                // and the format controls while the worker runs; ReadCompletedDataFromDevice
                // unlocks them at its end.
                Collection.Clear();
                EnableDisableTriggerCheckBox(false);
                BtnReadCompletedData.IsEnabled = false;
                BtnSaveToFile.IsEnabled = false;
                Txtfileformat.Visibility = Visibility.Hidden;
                CSVfileformat.Visibility = Visibility.Hidden;
                FileType.Visibility = Visibility.Hidden;
                if (Txtfileformat.IsChecked == true)
                {
                    TextFileDelimiterText.Visibility = Visibility.Hidden;
                    Delimiter.Visibility = Visibility.Hidden;
                }
                // Indeterminate progress because the number of samples is not known in advance.
                PbReadData.IsIndeterminate = true;//To show progress
                //Background thread
                _BackgroundWorker = new Thread(ReadCompletedDataFromDevice);
                // A background thread does not keep the process running after the window and
                // application close.
                _BackgroundWorker.IsBackground = true;
                _BackgroundWorker.Start();

            }
            catch (Exception ex)
            {
                log.Debug("Error while reading trigger info from transmitter", ex);
            }

        }

        /// <summary>
        /// Hanles the event for trigger1.Checked
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void chkTrigger1_Checked(object sender, RoutedEventArgs e)
        {
            // A trigger number is added only once, so repeated Checked events do not read the same
            // trigger twice.
            if (!_TriggerCompleted.Contains(1))
                _TriggerCompleted.Add(1);

            EnableDisableReadButton();

        }

        /// <summary>
        /// Hanles the event for trigger1.UnChecked
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void chkTrigger1_Unchecked(object sender, RoutedEventArgs e)
        {
            // The number is removed only when the box is really unchecked, then the read button is
            // updated.
            if (ChkTrigger1.IsChecked == false && _TriggerCompleted.Contains(1))
            {
                _TriggerCompleted.Remove(1);
            }
            EnableDisableReadButton();
        }

        /// <summary>
        /// Hanles the event for trigger2.Checked
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void chkTrigger2_Checked(object sender, RoutedEventArgs e)
        {
            // Same handling as trigger 1, for trigger number 2.
            if (!_TriggerCompleted.Contains(2))
                _TriggerCompleted.Add(2);
            EnableDisableReadButton();

        }

        /// <summary>
        /// Hanles the event for trigger2.UnChecked
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void chkTrigger2_Unchecked(object sender, RoutedEventArgs e)
        {
            // Same handling as trigger 1's Unchecked, for trigger number 2.
            if (ChkTrigger2.IsChecked == false && _TriggerCompleted.Contains(2))
            {
                _TriggerCompleted.Remove(2);
            }
            EnableDisableReadButton();
        }

        /// <summary>
        /// Hanles the event for trigger3.Checked
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void chkTrigger3_Checked(object sender, RoutedEventArgs e)
        {
            // Same handling as trigger 1, for trigger number 3.
            if (!_TriggerCompleted.Contains(3))
                _TriggerCompleted.Add(3);

            EnableDisableReadButton();
        }

        /// <summary>
        /// Hanles the event for trigger3.UnChecked
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void chkTrigger3_Unchecked(object sender, RoutedEventArgs e)
        {
            // Same handling as trigger 1's Unchecked, for trigger number 3.
            if (ChkTrigger3.IsChecked == false && _TriggerCompleted.Contains(3))
            {
                _TriggerCompleted.Remove(3);
            }
            EnableDisableReadButton();
        }

        /// <summary>
        /// Hanles the event for trigger4.Checked
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void chkTrigger4_Checked(object sender, RoutedEventArgs e)
        {
            // Same handling as trigger 1, for trigger number 4.
            if (!_TriggerCompleted.Contains(4))
                _TriggerCompleted.Add(4);
            EnableDisableReadButton();
        }

        /// <summary>
        /// Hanles the event for trigger4.UnChecked
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void chkTrigger4_Unchecked(object sender, RoutedEventArgs e)
        {
            // Same handling as trigger 1's Unchecked, for trigger number 4.
            if (ChkTrigger4.IsChecked == false && _TriggerCompleted.Contains(4))
            {
                _TriggerCompleted.Remove(4);
            }
            EnableDisableReadButton();
        }

        /// <summary>
        /// Hanles the event for trigger5.Checked
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void chkTrigger5_Checked(object sender, RoutedEventArgs e)
        {
            // Same handling as trigger 1, for trigger number 5.
            if (!_TriggerCompleted.Contains(5))
                _TriggerCompleted.Add(5);
            EnableDisableReadButton();
        }

        /// <summary>
        /// Hanles the event for trigger5.UnChecked
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void chkTrigger5_Unchecked(object sender, RoutedEventArgs e)
        {
            // Same handling as trigger 1's Unchecked, for trigger number 5.
            if (ChkTrigger5.IsChecked == false && _TriggerCompleted.Contains(5))
            {
                _TriggerCompleted.Remove(5);
            }
            EnableDisableReadButton();
        }

        /// <summary>
        /// Disables the trigger check box.
        /// </summary>
        /// <param name="isEnable">if set to <c>true</c> [is enable].</param>
        private void EnableDisableTriggerCheckBox(bool isEnable)
        {
            // Disabling the group box disables all five checkboxes at once, which keeps
            // _TriggerCompleted unchanged while the worker thread reads it.
            ChkTriggerGroupBox.IsEnabled = isEnable;
        }

        /// <summary>
        /// Disables the read button.
        /// </summary>
        private void EnableDisableReadButton()
        {
            // The read button is enabled exactly when at least one trigger checkbox is checked.
            if (ChkTrigger1.IsChecked == false && ChkTrigger2.IsChecked == false && ChkTrigger3.IsChecked == false
                && ChkTrigger4.IsChecked == false && ChkTrigger5.IsChecked == false)
            {
                BtnReadCompletedData.IsEnabled = false;
            }
            else { BtnReadCompletedData.IsEnabled = true; }
        }

        /// <summary>
        /// Writes the contents to file based on the user input pattern
        /// Tab, Comma, Dot, Forward Slash, Backslash, Negetive Sign, Logical OR
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void BtnSaveToFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Errors while writing the file, including a file that cannot be opened, are
                // logged and the window stays open.
                WriteTriggerInfoToFile();
            }
            catch (Exception ex)
            {
                log.Debug("Error while writing trigger information to csv file", ex);
            }
        }

        /// <summary>
        /// Switching to txt shows the delimiter controls and takes the delimiter from the current
        /// selection, so an item chosen earlier while csv was active takes effect now.
        /// </summary>
        private void Txtfileformat_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // The null check covers this handler running before the named controls are
                // connected, such as while InitializeComponent is still building the window.
                if (TextFileDelimiterText != null && Delimiter != null)
                {
                    TextFileDelimiterText.Visibility = Visibility.Visible;
                    Delimiter.Visibility = Visibility.Visible;
                    FileFormatType = "txt";
                    istxtRadioButtonChecked = true;
                    ComboBoxItem content = Delimiter.SelectedItem as ComboBoxItem;
                    if (content != null)
                    {
                        // The list item "(tab)" stands for a tab character; any other item's text
                        // is used as the delimiter as it stands.
                        if (content.Content.ToString() == "(tab)")
                        {
                            FileFormatDelimiter = "\t";
                        }
                        else { FileFormatDelimiter = content.Content.ToString(); }
                    }
                    else
                    {
                        // With no list item selected, the typed delimiter is used, which is an
                        // empty string when nothing was typed.
                        FileFormatDelimiter = CustomDelimiter;
                    }
                }

            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }
        }

        /// <summary>
        /// Switching to csv hides the delimiter controls and goes back to a tab delimiter.
        /// </summary>
        private void CSVfileformat_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (TextFileDelimiterText != null && Delimiter != null)
                {
                    TextFileDelimiterText.Visibility = Visibility.Hidden;
                    Delimiter.Visibility = Visibility.Hidden;
                    istxtRadioButtonChecked = false;
                    // Any delimiter chosen for txt is dropped here, so the csv format always
                    // writes tabs.
                    FileFormatDelimiter = "\t";
                    FileFormatType = "csv";
                }
            }
            catch (Exception ex)
            {
                log.Error("Terminal Image Could not found", ex);
            }

        }

        /// <summary>
        /// A new selection changes the delimiter only while the txt format is checked; otherwise it
        /// is picked up later by Txtfileformat_Checked.
        /// </summary>
        private void Delimiter_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            try
            {
                ComboBoxItem comboBoxItem = (sender as ComboBox).SelectedItem as ComboBoxItem;
                if (comboBoxItem != null && Txtfileformat != null)
                {
                    // Same "(tab)" rule as in Txtfileformat_Checked.
                    if (Txtfileformat.IsChecked == true)
                    {
                        if (comboBoxItem.Content.ToString() == "(tab)")
                        {
                            FileFormatDelimiter = "\t";
                        }
                        else FileFormatDelimiter = comboBoxItem.Content.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }
        }

        /// <summary>
        /// Stores the typed text as the custom delimiter and applies it at once.
        /// </summary>
        private void Delimiter_TextInput(object sender, System.Windows.Input.KeyEventArgs e)
        {

            ComboBox comboBox = sender as ComboBox;
            // Whitespace-only text counts as no delimiter, so a typed space is stored as an empty
            // string.
            if (string.IsNullOrWhiteSpace(comboBox.Text))
            {
                CustomDelimiter = string.Empty;
            }
            else
                CustomDelimiter = comboBox.Text;
            // Unlike Delimiter_SelectionChanged, this assignment does not check which format is
            // selected.
            FileFormatDelimiter = CustomDelimiter;
        }
        #endregion



    }
}
