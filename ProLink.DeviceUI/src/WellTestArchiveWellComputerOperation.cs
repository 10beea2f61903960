/*
 * Exports a device's well test archives to a text file the user picks. The file has one block per
 * well for wells 1 to 48, and each block puts the last, next-to-last and oldest archive side by
 * side. Execute asks for the path on the calling thread, binding the progress bar, cancel button
 * and well-number text along the way, and then starts a worker thread that runs StartSavingToFile.
 * For each well the worker writes the well index, then selects each archive in turn by writing
 * TestResultsCode and reads the same item list into one of three result collections; the GetValue
 * methods then look values up in those collections by name while the rows are formatted. Every UI
 * change from the worker goes through the application dispatcher, and the shared _StatusCode field
 * carries the last device result into DeviceStatus.
 */
using System;
using System.Linq;
using System.Text;
using NLog;
using ProLink.Core;
using System.Threading;
using System.Windows;
using ProLink.Controls;
using ProLink.Core.UI;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using ProLink.Core.Configuration;
using System.Windows.Forms;
using ProLink.Core.Client;
using ProLink.Core.Util;
using ProLink.MessageBox;
using System.IO;
using Application = System.Windows.Application;
using MessageBoxButtons = ProLink.MessageBox.MessageBoxButtons;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// The per-archive results live in instance fields, so the three GetValue methods only see data
    /// for the well that StartSavingToFile read most recently.
    /// </summary>
    public class WellTestArchiveWellComputerOperation : OperationBase
    {
        /// <summary>
        /// Bound in GetSaveFilePath from the widget control named "SaveNOCVariablesToAFile";
        /// StartSavingToFile and DeviceStatus dereference it, so it is only usable after
        /// GetSaveFilePath has run.
        /// </summary>
        public ProLinkProgressBar _ProLinkProgressBar;
        /// <summary>
        /// Bound in GetSaveFilePath from the "WellTestCancel" control; it is shown while wells are
        /// read and hidden again on success, on a device failure and on a failed file write.
        /// </summary>
        public ProLinkButton _ProlinkCancelBtn;
        /// <summary>
        /// Bound in GetSaveFilePath from "CurrentTransferringWellNo"; it shows the preparing text,
        /// then the current well and remaining time, then either the completion text or nothing
        /// after an error.
        /// </summary>
        public ProLinkStaticTextBlock _CurrentWellNo;
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// The item names read from the device for every archive; StartSavingToFile clears and
        /// refills it from lineItem before the loop, so the same list is read for all three
        /// archives of every well.
        /// </summary>
        ItemCollection _ItemValueCollectionToRead = new ItemCollection();
        /// <summary>
        /// Results for archive 1 (last test) of the current well; each Device.Read replaces this
        /// reference through its out parameter.
        /// </summary>
        ItemValueResultCollection _ItemResultCollectionLast = new ItemValueResultCollection();
        /// <summary>
        /// Results for archive 2 (next-to-last) of the current well, replaced on each read like the
        /// last-archive collection.
        /// </summary>
        ItemValueResultCollection _ItemResultCollectionNextToLast = new ItemValueResultCollection();
        /// <summary>
        /// Results for archive 3 (oldest) of the current well, replaced on each read like the other
        /// two.
        /// </summary>
        ItemValueResultCollection _ItemResultCollectionOldest = new ItemValueResultCollection();
        /// <summary>
        /// Receives the diagnostics of each Device.Read and is overwritten on every read.
        /// </summary>
        DiagnosticInfoCollection _DiagnosticInfoCollection = new DiagnosticInfoCollection();
        /// <summary>
        /// Result of the latest device write or read; it starts as Bad, so DeviceStatus reports a
        /// failure if it is called before any device call has succeeded.
        /// </summary>
        StatusCode _StatusCode = StatusCode.Bad;
        /// <summary>
        /// Pause in milliseconds after each well, set by Execute from the device software revision.
        /// </summary>
        private int delayInterval;
        /// <summary>
        /// The worker thread started by Execute; Dispose aborts it if the field is still set.
        /// </summary>
        public Thread StartCSV;
        /// <summary>
        /// Only the base constructor runs here; the controls and the file path are bound once
        /// Execute runs.
        /// </summary>
        public WellTestArchiveWellComputerOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }
        /// <summary>
        /// Get Value of variable in last Well Test Archive 
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public object GetValueLast(string item)
        {
            // Stays null, and is returned as null, when item is null or when no result in the
            // collection has that name.
            object value = null;
            if (_ItemResultCollectionLast == null)
            {
                log.Error("Collection is null :: WellTestArchiveWellComputerOperation : GetValueLast(string item)");
                return false;
            }
            // Scans the results in order and stops at the first one whose Name equals item by
            // ordinal, case-sensitive comparison.
            foreach (ItemValueResult itemValueResult in _ItemResultCollectionLast)
            {
                if ((item != null) && (itemValueResult.Name.Equals(item)))
                {
                    // For unit-code items the text comes from the widget's own enum item, not from
                    // the archived value, so all three archives show the unit the widget currently
                    // displays. If the widget item is not an EnumDataItem, the code falls through
                    // to the checks below.
                    if (item.Contains("Unit"))
                    {
                        EnumDataItem datItem = _DeviceWidget.GetItem(item) as EnumDataItem;
                        if (datItem != null)
                        {
                            value = datItem.Text;
                            break;
                        }
                    }
                    // TestResultsCode was written as 1, 2 or 3 just before this archive was read,
                    // so its value is turned into a label; for example, a value of 2 goes through
                    // GetUnit and returns the localized label of the enumeration entry with value
                    // 2. Convert.ToInt16 throws if the value cannot be converted or lies outside
                    // the Int16 range.
                    if (item.Equals("TestResultsCode"))
                    {
                        value = GetUnit(item, Convert.ToInt16(itemValueResult.Value));
                        break;
                    }

                    // Any other item returns the raw object from the read, and string.Format later
                    // turns it into text with its ToString.
                    value = itemValueResult.Value;
                    break;
                }
            }
            return value;
        }
        /// <summary>
        /// Get Value of variable in NextToLast Well Test Archive 
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public object GetValueNextToLast(string item)
        {
            // Works like GetValueLast, but over the next-to-last archive results (archive 2): null
            // for a null or unknown item, otherwise the first result with the same name.
            object value = null;
            if (_ItemResultCollectionNextToLast == null)
            {
                log.Error("Collection is null :: WellTestArchiveWellComputerOperation : GetValueNextToLast(string item)");
                return false;
            }
            foreach (ItemValueResult itemValueResult in _ItemResultCollectionNextToLast)
            {
                if ((item != null) && (itemValueResult.Name.Equals(item)))
                {
                    // As in GetValueLast, the unit text comes from the widget, so it matches the
                    // units printed for the other two archives.
                    if (item.Contains("Unit"))
                    {
                        EnumDataItem datItem = _DeviceWidget.GetItem(item) as EnumDataItem;
                        if (datItem != null)
                        {
                            value = datItem.Text;
                            break;
                        }
                    }
                    // The selection code read back with archive 2 is mapped through GetUnit to its
                    // label.
                    if (item.Equals("TestResultsCode"))
                    {
                        value = GetUnit(item, Convert.ToInt16(itemValueResult.Value));
                        break;
                    }
                    value = itemValueResult.Value;
                    break;
                }
            }
            return value;
        }
        /// <summary>
        /// Get Value of variable in Oldest Well Test Archive 
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public object GetValueOldest(string item)
        {
            // Works like GetValueLast, but over the oldest archive results (archive 3).
            object value = null;
            if (_ItemResultCollectionOldest == null)
            {
                log.Error("Collection is null :: WellTestArchiveWellComputerOperation : GetValueOldest(string item)");
                return false;
            }
            foreach (ItemValueResult itemValueResult in _ItemResultCollectionOldest)
            {
                if ((item != null) && (itemValueResult.Name.Equals(item)))
                {
                    if (item.Contains("Unit"))
                    {
                        // The unit text again comes from the widget item, not from this archive's
                        // read value.
                        EnumDataItem datItem = _DeviceWidget.GetItem(item) as EnumDataItem;
                        if (datItem != null)
                        {
                            value = datItem.Text;
                            break;
                        }
                    }
                    if (item.Equals("TestResultsCode"))
                    {
                        // The selection code read back with archive 3 is mapped through GetUnit to
                        // its label.
                        value = GetUnit(item, Convert.ToInt16(itemValueResult.Value));
                        break;
                    }
                    value = itemValueResult.Value;
                    break;
                }
            }
            return value;
        }
        /// <summary>
        /// Get the localized label of the test archive selection matching the value.
        /// </summary>
        /// <param name="unitItem"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public string GetUnit(string unitItem, int value)
        {
            // unitItem is only checked for null; the lookup uses a fixed enumeration name, so any
            // non-null item name gives the same result for a given value.
            if (unitItem != null)
            {
                // The cast to ProLink.Core.Device throws InvalidCastException if Device is another
                // kind of device.
                EnumerationDefinition enumeration = ((ProLink.Core.Device)Device).NDDADeviceConfiguration.GetEnumeration("TestArchiveDataViewEnumeration");
                if (enumeration != null)
                {
                    // Finds the entry whose value equals value; if there is no match or no such
                    // enumeration, the method ends with an empty string.
                    EnumItemDefinition enumItem = enumeration.GetItemMatchingValue(value);
                    if (enumItem != null)
                        return ResourceProvider.GetString(enumItem.Label);
                }
            }
            return "";
        }
        /// <summary>
        /// Set enable or disable for all controls
        /// </summary>
        /// <param name="isEnable"></param>
        public void EnableOrDisableAllControls(bool isEnable)
        {
            // Enables or disables the fixed list of widget items in one call, which keeps the user
            // from editing the well index or archive selection while the worker writes them to the
            // device.
            _DeviceWidget.EnableOrDisableItems(isEnable , "WellTestIndex", "WellNumberForDataRecalculation", "TestResultsCode", "PurgeTimeForSeparator", "WellWithinTestArchiveIndex",
                                               "WellDataSetForRecalculation","RecalculationReferenceTemp", "RecalculationWaterDensityAtRefConditions",
                                               "RecalculationOilDensityAtRefConditions", "RecalculationPressureCoeffForOilDensity",
                                               "RecalculationReferencePressure", "RecalculationGasReferenceDensity", "RecalculationShrinkageFactorForWater",
                                               "RecalculationShrinkageFactorForOil", "PowerOutageLogIndex");
            // Buttons are looked up by control name, and a name that does not resolve to a
            // ProLinkButton is skipped.
            foreach (string str in new string[] { "Start", "Apply", "Stop", "ClearOutage", "Recalculate", "WellTestArchiveWellComputer" })
            {
                ProLinkButton button = this._DeviceWidget.GetControl(str) as ProLinkButton;
                if (button != null)
                {
                    if (isEnable)
                        this._DeviceWidget.EnableControl(button);
                    else
                        this._DeviceWidget.DisableControl(button);
                }
            }
            // Disabling also pauses every device subscription and enabling restarts them, so
            // subscription updates stay paused for the whole export.
            if (isEnable)
                this._DeviceWidget.Device.StartAllSubscription();
            else
                this._DeviceWidget.Device.PauseAllSubscription();
        }
        /// <summary>
        /// Shows an error and resets the transfer controls if the last device operation failed.
        /// </summary>
        /// <returns></returns>
        public bool DeviceStatus()
        {
            // Reads the shared _StatusCode left by the last write or read; a good status returns
            // true without touching the UI.
            if (!StatusCode.IsGood(_StatusCode))
            {
                // Invoke blocks the worker until the UI-thread delegate has finished, so the
                // caller returns false only after the message box call and the control reset have
                // run.
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (System.Action)delegate
                {
                    ProlinkMessageBox.Show(string.Format(_DeviceWidget.ResourceProvider.GetString("LoggingSession_ErrorReading")), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Exclamation);
                    _CurrentWellNo.Text = string.Empty;
                    _ProLinkProgressBar.UpdateProgressBarValue(0);
                    _ProLinkProgressBar.Visible = false;
                    _ProlinkCancelBtn.Visible = false;
                    // Clears the DontSubscribe flag that GetSaveFilePath set before the dialog
                    // opened.
                    _DeviceWidget.SetValue("DontSubscribe", false);
                });
                return false;
            }
            return true;
        }
        /// <summary>
        /// Execute method to Save Data in CSV format  
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            // Devices with a SoftwareRevision below 34 get a 650 ms pause after each well and all
            // others get 100 ms; for example, revision 33 gives 650 and revision 34 gives 100.
            delayInterval = (((ProLink.Core.Device)_DeviceWidget.Device).Identity.SoftwareRevision < 34) ? 650 : 100;

            if (Device==null && _DeviceWidget==null)
                return false;
            // Shows the save dialog on the calling thread and binds the progress controls; an
            // empty result, as after a cancelled dialog, ends the operation with false before any
            // thread starts.
            string filePath = GetSaveFilePath();
            if(string.IsNullOrEmpty(filePath))
                return false;
            // Execute returns true as soon as the worker starts, so its result does not say
            // whether the file was written; the outcome shows only through the controls and
            // message boxes.
            StartCSV = new Thread(() =>
            {
                StartSavingToFile(filePath);
            });
            // The apartment state can only be set before Start, so the worker becomes a
            // single-threaded apartment thread here.
            StartCSV.SetApartmentState(ApartmentState.STA);
            StartCSV.Start();
            return true;
        }
        /// <summary>
        /// Save All Data in CSV File Format
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private bool StartSavingToFile(string filePath)
        {
            // step counts completed wells and totalStep is the number of wells, so after well n
            // the progress is n/48 of 100; after well 12 it is 25.
            float step = 0;
            float totalStep = 48;
            // Read Values in Last , NextToLast and Oldest Archives.
            string[] lineItem ={ "ActualNetOilFlowRate", "AverageNetOilFlowRate", "StdOrSpclVolumeFlowRateUnitCode", "NetOilVolumeTotal", "ActualWaterCut", "AverageWaterCut",
                                   "ActualGrossFlowRate", "AverageGrossFlowRate", "GrossVolumeTotal", "ActualDensity", "AverageDensity", "DensityUnitCode", "ActualTemperature", "AverageTemperature",
                                   "TemperatureUnitCode", "WellWithinTestArchiveIndex","TestResultsCode", "MinimumNetOilFlowRate", "MaximumNetOilFlowRate",
                                   "MinimumWaterCut", "MaximumWaterCut", "MinimumGrossFlowRate", "MaximumGrossFlowRate", "ActualNetWaterFlowRate", "AverageNetWaterFlowRate",
                                   "NetWaterVolumeTotal", "MinimumNetWaterFlowRate", "MaximumNetWaterFlowRate", "ActualDriveGain", "AverageDriveGain", "MaximumDriveGain",
                                   "MinimumDensity", "MaximumDensity", "MinimumTemperature", "MaximumTemperature", "ActualBackFlowRate", "BackFlowVolumeTotal", "MaximumBackFlowRate",
                                   "StdOrSpclMassFlowRateUnitCode", "ActualMassFlowRate", "AverageMassFlowRate", "MassTotal", "MinimumMassFlowRate", "MaximumMassFlowRate",
                                   "ActualUncorrectedNetOilFlowRate", "AverageUncorrectedNetOilFlowRate", "UncorrectedOilVolumeTotal", "MinimumUncorrectedNetOilFlowRate", "MaximumUncorrectedNetOilFlowRate",
                                   "ActualUncorrectedWaterFlow", "AverageUncorrectedWaterFlowRate", "UncorrectedWaterVolumeTotal", "MinimumUncorrectedWaterFlowRate", "MaximumUncorrectedWaterFlowRate",
                                   "ActualUncorrectedNetWaterCut","AverageUncorrectedNetWaterCut","MinimumUncorrectedNetWaterCut","MaximumUncorrectedNetWaterCut",
                                    "ActualUncorrectedGrossFlow", "AverageUncorrectedGrossFlowRate", "UncorrectedGrossVolumeTotal", "MinimumUncorrectedGrossFlowRate", "MaximumUncorrectedGrossFlowRate" };
            // The read list is rebuilt from lineItem on every run; a name the read does not return
            // makes the GetValue methods yield null, and string.Format prints null as an empty
            // field.
            _ItemValueCollectionToRead.Clear();
            _ItemValueCollectionToRead.AddItems(lineItem);
            // All rows are collected in memory and written to disk only after every well has been
            // read, so a device failure on any well leaves the chosen file untouched.
            StringBuilder sb = new StringBuilder();
            // The first line puts the three archive titles above their column groups; fields are
            // tab-separated and wrapped in double quotes, with empty quoted fields as spacers.
            sb.Append(string.Format("\t\"\"\t\"\"\t\"{0}\"\t\"\"\t\"\"\t\"\"\t\"\"\t\"\"\t\"\"\t\"{1}\"\t\"\"\t\"\"\t\"\"\t\"\"\t\"\"\t\"\"\t\"{2}\"\n",
                                    ResourceProvider.GetString("LastArchive"), ResourceProvider.GetString("NexttoLastArchive"), ResourceProvider.GetString("OldestArchive")));

            // Before the loop, the controls are disabled, subscriptions paused and the progress
            // display shown; this is done on the UI thread because WPF controls may only be
            // touched from the thread that owns them.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (System.Action)delegate
            {
                EnableOrDisableAllControls(false);
                _CurrentWellNo.Visible = true;
                _ProLinkProgressBar.Visible = true;
                _ProlinkCancelBtn.Visible = true;
            });
            // Start time for the remaining-time estimate shown after each well.
            DateTime startTime = DateTime.Now;
            // Each pass writes the well index, reads the three archives and then appends that
            // well's block.
            for (int wellno = 1; wellno <= 48; wellno++)
            {
                //Performing a Write operation to select each well number............
                _StatusCode = Device.Write("WellWithinTestArchiveIndex", wellno); 
                // A failed index write re-enables the controls, shows the error through
                // DeviceStatus and ends the export with false; the writes and reads below follow
                // the same pattern.
                if (!StatusCode.IsGood(_StatusCode))
                {
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (System.Action)delegate { EnableOrDisableAllControls(true); });
                    DeviceStatus();
                    return false;
                }
                // The archive selection is written before each read because the same item list is
                // read every time; 1 selects the last test, 2 the next-to-last and 3 the oldest.
                for (int i = 1; i <= 3; i++)
                {
                    //Performing a Write operation to select Archives(1=LastTest, 2=NextToLast, 3=Oldest)..........
                    _StatusCode = Device.Write("TestResultsCode", i);
                    if (!StatusCode.IsGood(_StatusCode))
                    {
                        Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (System.Action)delegate { EnableOrDisableAllControls(true); });
                        DeviceStatus();
                        return false;
                    }
                    // The switch sends each read into the collection that belongs to the archive
                    // just selected.
                    switch (i)
                    {
                        case 1:
                            // read  when value = 1: Last Test Archive........
                            _ItemResultCollectionLast.Clear();
                            // The out argument replaces the field's reference with the new
                            // results; the Clear above first empties the previous instance.
                            _StatusCode = Device.Read(new OperationContext(), _ItemValueCollectionToRead, out _ItemResultCollectionLast, out _DiagnosticInfoCollection);
                            if (!StatusCode.IsGood(_StatusCode))
                            {
                                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (System.Action)delegate { EnableOrDisableAllControls(true); });
                                DeviceStatus();
                                return false;
                            }
                            break;

                        case 2:
                            // read  when value = 2: Last NextToLast Test Archive.
                            _ItemResultCollectionNextToLast.Clear();
                            // Archive 2 results replace the next-to-last collection, and a bad
                            // status aborts the whole export.
                            _StatusCode = Device.Read(new OperationContext(), _ItemValueCollectionToRead, out _ItemResultCollectionNextToLast, out _DiagnosticInfoCollection);
                            if (!StatusCode.IsGood(_StatusCode))
                            {
                                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (System.Action)delegate { EnableOrDisableAllControls(true); });
                                DeviceStatus();
                                return false;
                            }
                            break;

                        case 3:
                            // read  when value = 3: Last Oldest Test Archive......
                            _ItemResultCollectionOldest.Clear();
                            // Archive 3 results replace the oldest collection, and a bad status
                            // aborts the whole export.
                            _StatusCode = Device.Read(new OperationContext(), _ItemValueCollectionToRead, out _ItemResultCollectionOldest, out _DiagnosticInfoCollection);
                            if (!StatusCode.IsGood(_StatusCode))
                            {
                                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (System.Action)delegate { EnableOrDisableAllControls(true); });
                                DeviceStatus();
                                return false;
                            }
                            break;
                    }
                }
                // Well header row: placeholder 13 is printed first, so the well label and number
                // lead the line, followed by the Actual, Average, Units and Total headings for
                // each archive group.
                sb.Append(string.Format("\"{13}\"\t\"{0}\"\t\"{1}\"\t\"{2}\"\t\"{3}\"\t\"{4}\"\t\t\t\t\"{5}\"\t\"{6}\"\t\"{7}\"\t\"{8}\"\t\t\t\t\"{9}\"\t\"{10}\"\t\"{11}\"\t\"{12}\"\n",
                    ResourceProvider.GetString("Variables"), ResourceProvider.GetString("Actual"), ResourceProvider.GetString("Average"), ResourceProvider.GetString("Units"), ResourceProvider.GetString("Total"),
                    ResourceProvider.GetString("Actual"), ResourceProvider.GetString("Average"), ResourceProvider.GetString("Units"), ResourceProvider.GetString("Total"),
                    ResourceProvider.GetString("Actual"), ResourceProvider.GetString("Average"), ResourceProvider.GetString("Units"), ResourceProvider.GetString("Total"), ResourceProvider.GetString("WellNo") + "\u00A0" +wellno.ToString())); // "\u00A0" this character is a non breakable space between "WellNo"
                // Summary rows read from all three collections in the order last, next-to-last,
                // oldest, so the values line up under the header groups.
                sb.Append(string.Format("\t\"{0}\"\t\"{1}\"\t\"{2}\"\t\"{3}\"\t\"{4}\"\t\t\t\t\"{5}\"\t\"{6}\"\t\"{7}\"\t\"{8}\"\t\t\t\t\"{9}\"\t\"{10}\"\t\"{11}\"\t\"{12}\"\n",
                    ResourceProvider.GetString("NetOilRate"), GetValueLast("ActualNetOilFlowRate"), GetValueLast("AverageNetOilFlowRate"), GetValueLast("StdOrSpclVolumeFlowRateUnitCode"),
                    GetValueLast("NetOilVolumeTotal"), GetValueNextToLast("ActualNetOilFlowRate"), GetValueNextToLast("AverageNetOilFlowRate"),
                    GetValueNextToLast("StdOrSpclVolumeFlowRateUnitCode"), GetValueNextToLast("NetOilVolumeTotal"), GetValueOldest("ActualNetOilFlowRate"),
                    GetValueOldest("AverageNetOilFlowRate"), GetValueOldest("StdOrSpclVolumeFlowRateUnitCode"), GetValueOldest("NetOilVolumeTotal")));
                // Water cut has no total, so its row prints the localized percentage label as the
                // unit and an extra empty field where the total would go.
                sb.Append(string.Format("\t\"{0}\"\t\"{1}\"\t\"{2}\"\t\"{3}\"\t\t\t\t\t\"{4}\"\t\"{5}\"\t\"{6}\"\t\t\t\t\t\"{7}\"\t\"{8}\"\t\"{9}\"\n",
                    ResourceProvider.GetString("WaterCut"), GetValueLast("ActualWaterCut"), GetValueLast("AverageWaterCut"), ResourceProvider.GetString("PERCENTAGE"),
                    GetValueNextToLast("ActualWaterCut"), GetValueNextToLast("AverageWaterCut"), ResourceProvider.GetString("PERCENTAGE"), GetValueOldest("ActualWaterCut"),
                    GetValueOldest("AverageWaterCut"), ResourceProvider.GetString("PERCENTAGE")));
                sb.Append(string.Format("\t\"{0}\"\t\"{1}\"\t\"{2}\"\t\"{3}\"\t\"{4}\"\t\t\t\t\"{5}\"\t\"{6}\"\t\"{7}\"\t\"{8}\"\t\t\t\t\"{9}\"\t\"{10}\"\t\"{11}\"\t\"{12}\"\n",
                    ResourceProvider.GetString("GrossRate"), GetValueLast("ActualGrossFlowRate"), GetValueLast("AverageGrossFlowRate"), GetValueLast("StdOrSpclVolumeFlowRateUnitCode"),
                    GetValueLast("GrossVolumeTotal"), GetValueNextToLast("ActualGrossFlowRate"), GetValueNextToLast("AverageGrossFlowRate"),
                    GetValueNextToLast("StdOrSpclVolumeFlowRateUnitCode"), GetValueNextToLast("GrossVolumeTotal"), GetValueOldest("ActualGrossFlowRate"),
                    GetValueOldest("AverageGrossFlowRate"), GetValueOldest("StdOrSpclVolumeFlowRateUnitCode"), GetValueOldest("GrossVolumeTotal")));
                // Density and temperature use their own unit codes, which are resolved through the
                // widget like every Unit item.
                sb.Append(string.Format("\t\"{0}\"\t\"{1}\"\t\"{2}\"\t\"{3}\"\t\t\t\t\t\"{4}\"\t\"{5}\"\t\"{6}\"\t\t\t\t\t\"{7}\"\t\"{8}\"\t\"{9}\"\n",
                    ResourceProvider.GetString("Density"), GetValueLast("ActualDensity"), GetValueLast("AverageDensity"), GetValueLast("DensityUnitCode"),
                    GetValueNextToLast("ActualDensity"), GetValueNextToLast("AverageDensity"), GetValueNextToLast("DensityUnitCode"),
                    GetValueOldest("ActualDensity"), GetValueOldest("AverageDensity"), GetValueOldest("DensityUnitCode")));
                sb.Append(string.Format("\t\"{0}\"\t\"{1}\"\t\"{2}\"\t\"{3}\"\t\t\t\t\t\"{4}\"\t\"{5}\"\t\"{6}\"\t\t\t\t\t\"{7}\"\t\"{8}\"\t\"{9}\"\n",
                    ResourceProvider.GetString("Temperature"), GetValueLast("ActualTemperature"), GetValueLast("AverageTemperature"), GetValueLast("TemperatureUnitCode"),
                    GetValueNextToLast("ActualTemperature"), GetValueNextToLast("AverageTemperature"), GetValueNextToLast("TemperatureUnitCode"),
                    GetValueOldest("ActualTemperature"), GetValueOldest("AverageTemperature"), GetValueOldest("TemperatureUnitCode")));
                sb.Append(string.Format("\n"));
                // The archive-history section has three repeated titles, followed by the well
                // index and selection label stored in each archive.
                sb.Append(string.Format("\t\"{0}\"\t\t\t\t\t\t\t\t\"{1}\"\t\t\t\t\t\t\t\t\"{2}\"\n",
                    ResourceProvider.GetString("ViewWellTestDataHistory"), ResourceProvider.GetString("ViewWellTestDataHistory"), ResourceProvider.GetString("ViewWellTestDataHistory")));
                // Each group prints the WellWithinTestArchiveIndex value read back with that
                // archive, not the loop's wellno.
                sb.Append(string.Format("\t\"{0}\"\t\"{1}\"\t\t\t\t\t\t\t\"{2}\"\t\t\t\t\t\t\t\t\"{3}\"\n",
                    ResourceProvider.GetString("WellNo"), GetValueLast("WellWithinTestArchiveIndex"), GetValueNextToLast("WellWithinTestArchiveIndex"),
                    GetValueOldest("WellWithinTestArchiveIndex")));
                // TestResultsCode goes through GetUnit, so each group shows the localized label of
                // the selection value read back with that archive.
                sb.Append(string.Format("\t\"{0}\"\t\"{1}\"\t\t\t\t\t\t\t\"{2}\"\t\t\t\t\t\t\t\t\"{3}\"\n",
                    ResourceProvider.GetString("SelectWellTest"), GetValueLast("TestResultsCode"), GetValueNextToLast("TestResultsCode"), GetValueOldest("TestResultsCode")));
                sb.Append(string.Format("\n"));
                // The detailed section header lists Units, Actual, Average, Total, Minimum and
                // Maximum for each archive, with an extra empty field between groups.
                sb.Append(string.Format("\t\"{0}\"\t\"{1}\"\t\"{2}\"\t\"{3}\"\t\"{4}\"\t\"{5}\"\t\"{6}\"\t\t\"{7}\"\t\"{8}\"\t\"{9}\"\t\"{10}\"\t\"{11}\"\t\"{12}\"\t\t\"{13}\"\t\"{14}\"\t\"{15}\"\t\"{16}\"\t\"{17}\"\t\"{18}\"\n",
                    ResourceProvider.GetString("Variables"), ResourceProvider.GetString("Units"), ResourceProvider.GetString("Actual"), ResourceProvider.GetString("Average"),
                    ResourceProvider.GetString("Total"), ResourceProvider.GetString("Minimum"), ResourceProvider.GetString("Maximum"), ResourceProvider.GetString("Units"),
                    ResourceProvider.GetString("Actual"), ResourceProvider.GetString("Average"), ResourceProvider.GetString("Total"), ResourceProvider.GetString("Minimum"), ResourceProvider.GetString("Maximum"),
                    ResourceProvider.GetString("Units"), ResourceProvider.GetString("Actual"), ResourceProvider.GetString("Average"), ResourceProvider.GetString("Total"), ResourceProvider.GetString("Minimum"),
                    ResourceProvider.GetString("Maximum")));
                // Detailed rows fill the same six columns per archive; rows that lack some of
                // these values leave empty tab fields in their place, so later columns stay
                // aligned.
                sb.Append(string.Format("\t\"{0}\"\t\"{1}\"\t\"{2}\"\t\"{3}\"\t\"{4}\"\t\"{5}\"\t\"{6}\"\t\t\"{7}\"\t\"{8}\"\t\"{9}\"\t\"{10}\"\t\"{11}\"\t\"{12}\"\t\t\"{13}\"\t\"{14}\"\t\"{15}\"\t\"{16}\"\t\"{17}\"\t\"{18}\"\n",
                    ResourceProvider.GetString("NetOil"), GetValueLast("StdOrSpclVolumeFlowRateUnitCode"), GetValueLast("ActualNetOilFlowRate"), GetValueLast("AverageNetOilFlowRate"),
                    GetValueLast("NetOilVolumeTotal"), GetValueLast("MinimumNetOilFlowRate"), GetValueLast("MaximumNetOilFlowRate"), GetValueNextToLast("StdOrSpclVolumeFlowRateUnitCode"),
                    GetValueNextToLast("ActualNetOilFlowRate"), GetValueNextToLast("AverageNetOilFlowRate"), GetValueNextToLast("NetOilVolumeTotal"), GetValueNextToLast("MinimumNetOilFlowRate"),
                    GetValueNextToLast("MaximumNetOilFlowRate"), GetValueOldest("StdOrSpclVolumeFlowRateUnitCode"), GetValueOldest("ActualNetOilFlowRate"), GetValueOldest("AverageNetOilFlowRate"),
                     GetValueOldest("NetOilVolumeTotal"), GetValueOldest("MinimumNetOilFlowRate"), GetValueOldest("MaximumNetOilFlowRate")));
                // Water cut has no total, so an empty field sits between the average and the
                // minimum in each group.
                sb.Append(string.Format("\t\"{0}\"\t\"{1}\"\t\"{2}\"\t\"{3}\"\t\t\"{4}\"\t\"{5}\"\t\t\"{6}\"\t\"{7}\"\t\"{8}\"\t\t\"{9}\"\t\"{10}\"\t\t\"{11}\"\t\"{12}\"\t\"{13}\"\t\t\"{14}\"\t\"{15}\"\n",
                    ResourceProvider.GetString("WaterCut"), ResourceProvider.GetString("PERCENTAGE"), GetValueLast("ActualWaterCut"), GetValueLast("AverageWaterCut"),
                    GetValueLast("MinimumWaterCut"), GetValueLast("MaximumWaterCut"), ResourceProvider.GetString("PERCENTAGE"), GetValueNextToLast("ActualWaterCut"),
                    GetValueNextToLast("AverageWaterCut"), GetValueNextToLast("MinimumWaterCut"), GetValueNextToLast("MaximumWaterCut"), ResourceProvider.GetString("PERCENTAGE"),
                    GetValueOldest("ActualWaterCut"), GetValueOldest("AverageWaterCut"), GetValueOldest("MinimumWaterCut"), GetValueOldest("MaximumWaterCut")));
                sb.Append(string.Format("\t\"{0}\"\t\"{1}\"\t\"{2}\"\t\"{3}\"\t\"{4}\"\t\"{5}\"\t\"{6}\"\t\t\"{7}\"\t\"{8}\"\t\"{9}\"\t\"{10}\"\t\"{11}\"\t\"{12}\"\t\t\"{13}\"\t\"{14}\"\t\"{15}\"\t\"{16}\"\t\"{17}\"\t\"{18}\"\n",
                    ResourceProvider.GetString("GrossFlow"), GetValueLast("StdOrSpclVolumeFlowRateUnitCode"), GetValueLast("ActualGrossFlowRate"), GetValueLast("AverageGrossFlowRate"),
                    GetValueLast("GrossVolumeTotal"), GetValueLast("MinimumGrossFlowRate"), GetValueLast("MaximumGrossFlowRate"), GetValueNextToLast("StdOrSpclVolumeFlowRateUnitCode"),
                    GetValueNextToLast("ActualGrossFlowRate"), GetValueNextToLast("AverageGrossFlowRate"), GetValueNextToLast("GrossVolumeTotal"), GetValueNextToLast("MinimumGrossFlowRate"),
                    GetValueNextToLast("MaximumGrossFlowRate"), GetValueOldest("StdOrSpclVolumeFlowRateUnitCode"), GetValueOldest("ActualGrossFlowRate"), GetValueOldest("AverageGrossFlowRate"),
                     GetValueOldest("GrossVolumeTotal"), GetValueOldest("MinimumGrossFlowRate"), GetValueOldest("MaximumGrossFlowRate")));
                sb.Append(string.Format("\t\"{0}\"\t\"{1}\"\t\"{2}\"\t\"{3}\"\t\"{4}\"\t\"{5}\"\t\"{6}\"\t\t\"{7}\"\t\"{8}\"\t\"{9}\"\t\"{10}\"\t\"{11}\"\t\"{12}\"\t\t\"{13}\"\t\"{14}\"\t\"{15}\"\t\"{16}\"\t\"{17}\"\t\"{18}\"\n",
                    ResourceProvider.GetString("NetWater"), GetValueLast("StdOrSpclVolumeFlowRateUnitCode"), GetValueLast("ActualNetWaterFlowRate"), GetValueLast("AverageNetWaterFlowRate"),
                    GetValueLast("NetWaterVolumeTotal"), GetValueLast("MinimumNetWaterFlowRate"), GetValueLast("MaximumNetWaterFlowRate"), GetValueNextToLast("StdOrSpclVolumeFlowRateUnitCode"),
                    GetValueNextToLast("ActualNetWaterFlowRate"), GetValueNextToLast("AverageNetWaterFlowRate"), GetValueNextToLast("NetWaterVolumeTotal"), GetValueNextToLast("MinimumNetWaterFlowRate"),
                    GetValueNextToLast("MaximumNetWaterFlowRate"), GetValueOldest("StdOrSpclVolumeFlowRateUnitCode"), GetValueOldest("ActualNetWaterFlowRate"), GetValueOldest("AverageNetWaterFlowRate"),
                    GetValueOldest("NetWaterVolumeTotal"), GetValueOldest("MinimumNetWaterFlowRate"), GetValueOldest("MaximumNetWaterFlowRate")));
                // Drive gain has only actual, average and maximum, so its total and minimum fields
                // are left empty.
                sb.Append(string.Format("\t\"{0}\"\t\"{1}\"\t\"{2}\"\t\"{3}\"\t\t\t\"{4}\"\t\t\"{5}\"\t\"{6}\"\t\"{7}\"\t\t\t\"{8}\"\t\t\"{9}\"\t\"{10}\"\t\"{11}\"\t\t\t\"{12}\"\n",
                    ResourceProvider.GetString("DriveGain"), ResourceProvider.GetString("PERCENTAGE"), GetValueLast("ActualDriveGain"), GetValueLast("AverageDriveGain"), GetValueLast("MaximumDriveGain"),
                    ResourceProvider.GetString("PERCENTAGE"), GetValueNextToLast("ActualDriveGain"), GetValueNextToLast("AverageDriveGain"), GetValueNextToLast("MaximumDriveGain"),
                    ResourceProvider.GetString("PERCENTAGE"), GetValueOldest("ActualDriveGain"), GetValueOldest("AverageDriveGain"), GetValueOldest("MaximumDriveGain")));
                sb.Append(string.Format("\t\"{0}\"\t\"{1}\"\t\"{2}\"\t\"{3}\"\t\t\"{4}\"\t\"{5}\"\t\t\"{6}\"\t\"{7}\"\t\"{8}\"\t\t\"{9}\"\t\"{10}\"\t\t\"{11}\"\t\"{12}\"\t\"{13}\"\t\t\"{14}\"\t\"{15}\"\n",
                    ResourceProvider.GetString("Density"), GetValueLast("DensityUnitCode"), GetValueLast("ActualDensity"), GetValueLast("AverageDensity"), GetValueLast("MinimumDensity"),
                    GetValueLast("MaximumDensity"), GetValueNextToLast("DensityUnitCode"), GetValueNextToLast("ActualDensity"), GetValueNextToLast("AverageDensity"),
                    GetValueNextToLast("MinimumDensity"), GetValueNextToLast("MaximumDensity"), GetValueOldest("DensityUnitCode"), GetValueOldest("ActualDensity"), GetValueOldest("AverageDensity"),
                    GetValueOldest("MinimumDensity"), GetValueOldest("MaximumDensity")));
                sb.Append(string.Format("\t\"{0}\"\t\"{1}\"\t\"{2}\"\t\"{3}\"\t\t\"{4}\"\t\"{5}\"\t\t\"{6}\"\t\"{7}\"\t\"{8}\"\t\t\"{9}\"\t\"{10}\"\t\t\"{11}\"\t\"{12}\"\t\"{13}\"\t\t\"{14}\"\t\"{15}\"\n",
                    ResourceProvider.GetString("Temperature"), GetValueLast("TemperatureUnitCode"), GetValueLast("ActualTemperature"), GetValueLast("AverageTemperature"), GetValueLast("MinimumTemperature"),
                    GetValueLast("MaximumTemperature"), GetValueNextToLast("TemperatureUnitCode"), GetValueNextToLast("ActualTemperature"), GetValueNextToLast("AverageTemperature"),
                    GetValueNextToLast("MinimumTemperature"), GetValueNextToLast("MaximumTemperature"), GetValueOldest("TemperatureUnitCode"), GetValueOldest("ActualTemperature"), GetValueOldest("AverageTemperature"),
                    GetValueOldest("MinimumTemperature"), GetValueOldest("MaximumTemperature")));
                // Back flow has only actual, total and maximum, with empty fields for the average
                // and the minimum.
                sb.Append(string.Format("\t\"{0}\"\t\"{1}\"\t\"{2}\"\t\t\"{3}\"\t\t\"{4}\"\t\t\"{5}\"\t\"{6}\"\t\t\"{7}\"\t\t\"{8}\"\t\t\"{9}\"\t\"{10}\"\t\t\"{11}\"\t\t\"{12}\"\n",
                    ResourceProvider.GetString("BackFlow"), GetValueLast("StdOrSpclVolumeFlowRateUnitCode"), GetValueLast("ActualBackFlowRate"), GetValueLast("BackFlowVolumeTotal"), 
                    GetValueLast("MaximumBackFlowRate"),GetValueNextToLast("StdOrSpclVolumeFlowRateUnitCode"), GetValueNextToLast("ActualBackFlowRate"), GetValueNextToLast("BackFlowVolumeTotal"),
                     GetValueNextToLast("MaximumBackFlowRate"), GetValueOldest("StdOrSpclVolumeFlowRateUnitCode"), GetValueOldest("ActualBackFlowRate"), GetValueOldest("BackFlowVolumeTotal"), 
                     GetValueOldest("MaximumBackFlowRate")));
                sb.Append(string.Format("\t\"{0}\"\t\"{1}\"\t\"{2}\"\t\"{3}\"\t\"{4}\"\t\"{5}\"\t\"{6}\"\t\t\"{7}\"\t\"{8}\"\t\"{9}\"\t\"{10}\"\t\"{11}\"\t\"{12}\"\t\t\"{13}\"\t\"{14}\"\t\"{15}\"\t\"{16}\"\t\"{17}\"\t\"{18}\"\n",
                    ResourceProvider.GetString("MassFlow"), GetValueLast("StdOrSpclMassFlowRateUnitCode"), GetValueLast("ActualMassFlowRate"), GetValueLast("AverageMassFlowRate"),
                    GetValueLast("MassTotal"), GetValueLast("MinimumMassFlowRate"), GetValueLast("MaximumMassFlowRate"), GetValueNextToLast("StdOrSpclMassFlowRateUnitCode"),
                    GetValueNextToLast("ActualMassFlowRate"), GetValueNextToLast("AverageMassFlowRate"), GetValueNextToLast("MassTotal"), GetValueNextToLast("MinimumMassFlowRate"),
                    GetValueNextToLast("MaximumMassFlowRate"), GetValueOldest("StdOrSpclMassFlowRateUnitCode"), GetValueOldest("ActualMassFlowRate"), GetValueOldest("AverageMassFlowRate"),
                     GetValueOldest("MassTotal"), GetValueOldest("MinimumMassFlowRate"), GetValueOldest("MaximumMassFlowRate")));
                sb.Append(string.Format("\t\"{0}\"\t\"{1}\"\t\"{2}\"\t\"{3}\"\t\"{4}\"\t\"{5}\"\t\"{6}\"\t\t\"{7}\"\t\"{8}\"\t\"{9}\"\t\"{10}\"\t\"{11}\"\t\"{12}\"\t\t\"{13}\"\t\"{14}\"\t\"{15}\"\t\"{16}\"\t\"{17}\"\t\"{18}\"\n",
                    ResourceProvider.GetString("UnCorrectedOil"), GetValueLast("StdOrSpclVolumeFlowRateUnitCode"), GetValueLast("ActualUncorrectedNetOilFlowRate"), GetValueLast("AverageUncorrectedNetOilFlowRate"),
                    GetValueLast("UncorrectedOilVolumeTotal"), GetValueLast("MinimumUncorrectedNetOilFlowRate"), GetValueLast("MaximumUncorrectedNetOilFlowRate"), GetValueNextToLast("StdOrSpclVolumeFlowRateUnitCode"),
                    GetValueNextToLast("ActualUncorrectedNetOilFlowRate"), GetValueNextToLast("AverageUncorrectedNetOilFlowRate"), GetValueNextToLast("UncorrectedOilVolumeTotal"), GetValueNextToLast("MinimumUncorrectedNetOilFlowRate"),
                    GetValueNextToLast("MaximumUncorrectedNetOilFlowRate"), GetValueOldest("StdOrSpclVolumeFlowRateUnitCode"), GetValueOldest("ActualUncorrectedNetOilFlowRate"), GetValueOldest("AverageUncorrectedNetOilFlowRate"),
                     GetValueOldest("UncorrectedOilVolumeTotal"), GetValueOldest("MinimumUncorrectedNetOilFlowRate"), GetValueOldest("MaximumUncorrectedNetOilFlowRate")));
                sb.Append(string.Format("\t\"{0}\"\t\"{1}\"\t\"{2}\"\t\"{3}\"\t\"{4}\"\t\"{5}\"\t\"{6}\"\t\t\"{7}\"\t\"{8}\"\t\"{9}\"\t\"{10}\"\t\"{11}\"\t\"{12}\"\t\t\"{13}\"\t\"{14}\"\t\"{15}\"\t\"{16}\"\t\"{17}\"\t\"{18}\"\n",
                    ResourceProvider.GetString("UnCorrectedWater"), GetValueLast("StdOrSpclVolumeFlowRateUnitCode"), GetValueLast("ActualUncorrectedWaterFlow"), GetValueLast("AverageUncorrectedWaterFlowRate"),
                    GetValueLast("UncorrectedWaterVolumeTotal"), GetValueLast("MinimumUncorrectedWaterFlowRate"), GetValueLast("MaximumUncorrectedWaterFlowRate"), GetValueNextToLast("StdOrSpclVolumeFlowRateUnitCode"),
                    GetValueNextToLast("ActualUncorrectedWaterFlow"), GetValueNextToLast("AverageUncorrectedWaterFlowRate"), GetValueNextToLast("UncorrectedWaterVolumeTotal"), GetValueNextToLast("MinimumUncorrectedWaterFlowRate"),
                    GetValueNextToLast("MaximumUncorrectedWaterFlowRate"), GetValueOldest("StdOrSpclVolumeFlowRateUnitCode"), GetValueOldest("ActualUncorrectedWaterFlow"), GetValueOldest("AverageUncorrectedWaterFlowRate"),
                     GetValueOldest("UncorrectedWaterVolumeTotal"), GetValueOldest("MinimumUncorrectedWaterFlowRate"), GetValueOldest("MaximumUncorrectedWaterFlowRate")));
                sb.Append(string.Format("\t\"{0}\"\t\"{1}\"\t\"{2}\"\t\"{3}\"\t\t\"{4}\"\t\"{5}\"\t\t\"{6}\"\t\"{7}\"\t\"{8}\"\t\t\"{9}\"\t\"{10}\"\t\t\"{11}\"\t\"{12}\"\t\"{13}\"\t\t\"{14}\"\t\"{15}\"\n",
                    ResourceProvider.GetString("UnCorrectedWaterCut"), ResourceProvider.GetString("PERCENTAGE"), GetValueLast("ActualUncorrectedNetWaterCut"), GetValueLast("AverageUncorrectedNetWaterCut"),
                    GetValueLast("MinimumUncorrectedNetWaterCut"), GetValueLast("MaximumUncorrectedNetWaterCut"), ResourceProvider.GetString("PERCENTAGE"), GetValueNextToLast("ActualUncorrectedNetWaterCut"),
                    GetValueNextToLast("AverageUncorrectedNetWaterCut"), GetValueNextToLast("MinimumUncorrectedNetWaterCut"), GetValueNextToLast("MaximumUncorrectedNetWaterCut"), ResourceProvider.GetString("PERCENTAGE"),
                    GetValueOldest("ActualUncorrectedNetWaterCut"), GetValueOldest("AverageUncorrectedNetWaterCut"), GetValueOldest("MinimumUncorrectedNetWaterCut"), GetValueOldest("MaximumUncorrectedNetWaterCut")));
                sb.Append(string.Format("\t\"{0}\"\t\"{1}\"\t\"{2}\"\t\"{3}\"\t\"{4}\"\t\"{5}\"\t\"{6}\"\t\t\"{7}\"\t\"{8}\"\t\"{9}\"\t\"{10}\"\t\"{11}\"\t\"{12}\"\t\t\"{13}\"\t\"{14}\"\t\"{15}\"\t\"{16}\"\t\"{17}\"\t\"{18}\"\n",
                    ResourceProvider.GetString("UnCorrectedGross"), GetValueLast("StdOrSpclVolumeFlowRateUnitCode"), GetValueLast("ActualUncorrectedGrossFlow"), GetValueLast("AverageUncorrectedGrossFlowRate"),
                    GetValueLast("UncorrectedGrossVolumeTotal"), GetValueLast("MinimumUncorrectedGrossFlowRate"), GetValueLast("MaximumUncorrectedGrossFlowRate"), GetValueNextToLast("StdOrSpclVolumeFlowRateUnitCode"),
                    GetValueNextToLast("ActualUncorrectedGrossFlow"), GetValueNextToLast("AverageUncorrectedGrossFlowRate"), GetValueNextToLast("UncorrectedGrossVolumeTotal"), GetValueNextToLast("MinimumUncorrectedGrossFlowRate"),
                    GetValueNextToLast("MaximumUncorrectedGrossFlowRate"), GetValueOldest("StdOrSpclVolumeFlowRateUnitCode"), GetValueOldest("ActualUncorrectedGrossFlow"), GetValueOldest("AverageUncorrectedGrossFlowRate"),
                     GetValueOldest("UncorrectedGrossVolumeTotal"), GetValueOldest("MinimumUncorrectedGrossFlowRate"), GetValueOldest("MaximumUncorrectedGrossFlowRate")));
                // A blank line separates one well's block from the next.
                sb.Append(string.Format("\n"));
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (System.Action)delegate
                {
                    // The progress value is step/48 as a percentage, rounded by Convert.ToInt32;
                    // after the 6th well it is 12.5, which rounds to the even value 12.
                    _ProLinkProgressBar.UpdateProgressBarValue(Convert.ToInt32((++step / totalStep) * 100d));
                    // The remaining time is the elapsed time scaled by (48 - (wellno + 1)) /
                    // (wellno + 1); for example, 60 seconds after well 3 gives 60 × 44 / 4 = 660
                    // seconds, shown as "11 Minute(s), 0 Seconds ". Invoke runs the delegate
                    // before the loop moves on, so wellno still holds this well's number.
                    var goupsTime = TimeSpan.FromTicks(DateTime.Now.Subtract(startTime).Ticks * ((48) - (wellno + 1)) / (wellno + 1));
                    // If ResourceProvider is null, the well text stays unchanged while the
                    // progress bar still moves.
                    if (ResourceProvider != null)
                        _CurrentWellNo.Text = string.Format(ResourceProvider.GetString("CurrentWellNo"), wellno, FormatDurationSeconds(goupsTime.TotalSeconds));
                });
                // The pause after each well is the delayInterval that Execute chose from the
                // software revision.
                Thread.Sleep(delayInterval);
            }
            try
            {
                // The file is overwritten (append is false) and written as UTF-16 text through
                // Encoding.Unicode, which also writes a byte order mark at the start.
                using (StreamWriter sw = new StreamWriter(filePath, false, Encoding.Unicode))
                {
                    sw.Write(sb);
                    sw.Dispose();
                }
                // On success, the well text shows the completion message, the progress display is
                // reset and hidden, controls and subscriptions come back, and DontSubscribe is
                // cleared.
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (System.Action)delegate
                {
                    _CurrentWellNo.Text = ResourceProvider.GetString("FileTransferSucessfully");
                    _ProLinkProgressBar.UpdateProgressBarValue(0);
                    _ProLinkProgressBar.Visible = false;
                    _ProlinkCancelBtn.Visible = false;
                    EnableOrDisableAllControls(true);
                    _DeviceWidget.SetValue("DontSubscribe", false);
                });
            }
            catch (Exception ex)
            {
                // When the write fails, the error is logged and shown, the progress display is
                // reset and the controls are re-enabled, and the method returns false.
                log.Error("Unable to write all values to file :: ContinuousArchiveWellComputerOperation :: StartSavingToFile()", ex);
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (System.Action)delegate
                {
                    ProlinkMessageBox.Show(ex.Message, _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Exclamation);
                    _CurrentWellNo.Text = string.Empty;
                    _ProLinkProgressBar.UpdateProgressBarValue(0);
                    _ProLinkProgressBar.Visible = false;
                    _ProlinkCancelBtn.Visible = false;
                    EnableOrDisableAllControls(true);
                    _DeviceWidget.SetValue("DontSubscribe", false);
                });
                return false;
            }
            return true;
        }
        /// <summary>
        /// Formats a duration in seconds as text for the remaining transfer time.
        /// </summary>
        /// <param name="seconds"></param>
        /// <returns></returns>
        public static string FormatDurationSeconds(double seconds)  
        {  
            // Converts the seconds to a TimeSpan so the hour, minute and second parts can be
            // formatted separately.
            TimeSpan time = TimeSpan.FromSeconds(seconds);  
            string duration = "";  
            // Hours appear only at one hour or more, as whole hours taken from TotalHours; 3725
            // seconds gives "1 Hours, ".
            if (time.TotalHours >= 1)  
            {  
                duration = duration + ((int)time.TotalHours).ToString() + " Hours, ";  
            }     
            // %m and %s give the minute and second components within the hour and minute, so 3725
            // seconds ends as "2 Minute(s), 5 Seconds " and 45 seconds gives "0 Minute(s), 45
            // Seconds ", each with a trailing space.
            duration += string.Format("{0:%m} Minute(s), {0:%s} Seconds ", time);  
            return duration;  
        } 
        /// <summary>
        /// Path to Save Data Locations. 
        /// </summary>
        /// <returns></returns>
        private string GetSaveFilePath()
        {      
            var filePath = string.Empty;
            // The three controls are found by name and cast with as, so a missing or differently
            // typed control leaves its field null; _CurrentWellNo is used right away, so the
            // widget must contain a ProLinkStaticTextBlock named "CurrentTransferringWellNo".
            var ctrlProgressBar = _DeviceWidget.GetControl("SaveNOCVariablesToAFile");
            _ProLinkProgressBar = ctrlProgressBar as ProLinkProgressBar;
            var ctrlProLinkCancel = _DeviceWidget.GetControl("WellTestCancel");
            _ProlinkCancelBtn = ctrlProLinkCancel as ProLinkButton;
            var ctrlWellNo = _DeviceWidget.GetControl("CurrentTransferringWellNo");
            _CurrentWellNo = ctrlWellNo as ProLinkStaticTextBlock;
            _CurrentWellNo.Text = string.Empty;
            // DontSubscribe is set before the dialog opens; the cancel branch below, DeviceStatus,
            // and both the success and failure ends of the file write set it back to false.
            _DeviceWidget.SetValue("DontSubscribe", true);
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.DefaultExt = "csv";
            saveFileDialog.Filter = "CSV files (*.csv)|*.csv|All files (*.*)|*.*";
            saveFileDialog.RestoreDirectory = true;
            saveFileDialog.Title = "Save As";
            // The dialog is passed through ProLinkSettings with the widget name, and after OK the
            // chosen file name is stored back under that same name.
            saveFileDialog = (SaveFileDialog)ProLinkSettings.CreateOrSaveDialogPath(saveFileDialog, _DeviceWidget.Name);
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                filePath = saveFileDialog.FileName.ToString();
                ProLinkSettings.DialogPathUpdate(_DeviceWidget.Name, saveFileDialog.FileName.ToString());
                var extensions = Path.GetExtension(filePath);
                try
                {
                    // The extension and the path go to AppendFileExtension, which takes the path
                    // by reference, so the path may come back changed; if the call throws, the
                    // error is logged and the path as chosen is still returned.
                    ProLink.Core.Util.FileHelper.AppendFileExtension(extensions, ref filePath);
                    _CurrentWellNo.Text = _DeviceWidget.ResourceProvider.GetString("PreparingToFileTransfer");
                }
                catch (Exception ex)
                {
                    log.Error("Unable to Append File Extension...!", ex);
                }
            }
            else
            {
                // Cancelling hides the progress bar and well text and clears DontSubscribe, and
                // the empty path makes Execute return false.
                _ProLinkProgressBar.Visible = false;
                _CurrentWellNo.Visible = false;
                _DeviceWidget.SetValue("DontSubscribe", false);
            }
            // The dialog is disposed on both branches before the path is returned.
            saveFileDialog.Dispose();
            return filePath;
        }
        /// <summary>
        /// Dispose Method to dispose .
        /// </summary>
        /// <param name="isDisposable"></param>
        protected override void Dispose(bool isDisposable)
        {
            // Only a disposing call stops the worker and drops the collections; base.Dispose runs
            // in every case.
            if (isDisposable)
            {
                try
                {
                    if (StartCSV != null)
                    {
                        // Abort stops a worker that is still exporting; any exception in this
                        // block is caught and logged, and the clean-up steps after the one that
                        // threw are skipped.
                        StartCSV.Abort();
                        StartCSV = null;
                    }
                    // Each result collection is cleared and its reference set to null, and the
                    // read list is handled the same way below.
                    if (_ItemResultCollectionLast != null)
                    {
                        _ItemResultCollectionLast.Clear();
                        _ItemResultCollectionLast = null; 
                    }
                    if (_ItemResultCollectionNextToLast != null)
                    {
                        _ItemResultCollectionNextToLast.Clear();
                        _ItemResultCollectionNextToLast = null;
                    }
                    if (_ItemResultCollectionOldest != null)
                    {
                        _ItemResultCollectionOldest.Clear();
                        _ItemResultCollectionOldest = null;
                    }
                    if (_ItemValueCollectionToRead != null)
                    {
                        _ItemValueCollectionToRead.Clear();
                        _ItemValueCollectionToRead = null;
                    }
                }
                catch (Exception)
                {
                    log.Error("Thread not stopped.. ::WellTestArchiveWellComputerOperation : protected override void Dispose(bool isDisposable)");
                }
            }
            base.Dispose(isDisposable);
        }
    }
}
