/*
 * Reads three stored well-test archives from the connected device and exports them side by side to
 * a tab-separated text file that the user picks. Execute drives the whole run: it asks for a path
 * through GetSaveFilePath, chooses an item list from the device type code, then for each archive
 * index 1 to 3 writes the index to a selector item and reads the whole list into one of three
 * result collections. The report is then built row by row by calling GetValueLast,
 * GetValueNextToLast and GetValueOldest, which turn unit items into text and the test start time
 * into a formatted date. The shared statusCode field carries the result of the latest device write
 * or read to DeviceStatus, which shows a warning on the UI thread when that result is not good.
 */
using System;
using System.IO;
using System.Text;

using NLog;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.Core.Util;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Threading;
using ProLink.MessageBox;



namespace ProLink.DeviceUI
{
    /// <summary>
    /// Operation bound to one device widget. It keeps the item list and the three archive result
    /// collections as fields between Execute and the value getters, so the getters return data only
    /// after Execute has filled them; before that the collections are the empty ones created by the
    /// field initializers and every lookup gives null.
    /// </summary>
    public class ContinuousArchiveWellComputerOperation : OperationBase
    {
        #region Fields

        /// <summary>
        /// Status label looked up in GetSaveFilePath under the control name "TransferringStatus".
        /// It is hidden and cleared there and shown with a success text only after the file is
        /// written, so Execute depends on GetSaveFilePath having run earlier in the same call.
        /// </summary>
        ProLinkStaticTextBlock _TransferingStatus;
        /// <summary>
        /// Names of the device items read for every archive. Execute clears and refills it from the
        /// device-type list on each run, so all three reads use the same names and each archive
        /// collection can answer the same row keys.
        /// </summary>
        private readonly ItemCollection _ItemValueCollectionToRead = new ItemCollection();

        /// <summary>
        /// NLog logger for this class, used when a result collection is null and when adding the
        /// file extension or writing the file throws.
        /// </summary>
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Result of the read made after selecting archive 1, printed in the first column block of
        /// the report. Device.Read replaces it through its out parameter, so its contents always
        /// belong to the latest successful read for that index.
        /// </summary>
        private ItemValueResultCollection _ItemResultCollectionLast = new ItemValueResultCollection();
        /// <summary>
        /// Result of the read made after selecting archive 2, printed in the middle column block;
        /// replaced through the out parameter of Device.Read in the same way as the first
        /// collection.
        /// </summary>
        private ItemValueResultCollection _ItemResultCollectionNextToLast = new ItemValueResultCollection();
        /// <summary>
        /// Result of the read made after selecting archive 3, printed in the last column block;
        /// replaced through the out parameter of Device.Read in the same way as the other two.
        /// </summary>
        private ItemValueResultCollection _ItemResultCollectionOldest = new ItemValueResultCollection();
        /// <summary>
        /// Receives diagnostics from Device.Read; each of the three reads overwrites it, so after a
        /// full run it holds what the third read returned.
        /// </summary>
        private DiagnosticInfoCollection _DiagnosticInfoCollection = new DiagnosticInfoCollection();
        /// <summary>
        /// Status of the latest device write or read, starting as Bad. DeviceStatus reads this
        /// field rather than taking a parameter, so it must be assigned before DeviceStatus is
        /// called; Execute assigns it on every write and read and calls DeviceStatus right after
        /// any result that is not good.
        /// </summary>
        StatusCode statusCode = StatusCode.Bad;

        #endregion

        #region Constructors

        /// <summary>
        /// Hands the widget to OperationBase; Device, _DeviceWidget and ResourceProvider used later
        /// are inherited from that base. No other setup is needed here because every collection is
        /// created by its field initializer.
        /// </summary>
        public ContinuousArchiveWellComputerOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {

        }

        #endregion

        #region Methods
        /// <summary>
        /// Looks up one item in the archive read with selector 1 and converts it for a report cell.
        /// The scan is linear and stops at the first result whose Name equals the item exactly,
        /// with case-sensitive comparison. A name containing "Unit", or one of the two reference
        /// temperature names, is returned as the text of the widget item via GetUnit rather than
        /// the archived value; the test start time goes through GetDateTime; anything else is
        /// returned as stored. A null item or a name not present in the collection yields null,
        /// which string.Format writes as an empty quoted cell.
        /// </summary>
        public object GetValueLast(string item)
        {
            // Stays null when nothing matches, so the caller's format call produces an empty cell
            // for that column.
            object value = null;
            // Guards the foreach below, which would otherwise throw on a null collection; the case
            // is logged with the method name so it can be traced.
            if (_ItemResultCollectionLast == null)
            {
                log.Error("Collection is null.. :: ContinuousArchiveWellComputerOperation : GetValueLast(string item)");
                return false;
            }

            // The null check on item sits inside the loop, so a null item walks the whole
            // collection without matching and ends with null.
            foreach (var itemValue in _ItemResultCollectionLast)
            {
                if (item != null)
                {
                    if (itemValue.Name.Equals(item))
                    {
                        // Contains is a substring test, so every unit code name such as
                        // DensityUnitCode or GSVFlowRateUnitCode takes this branch. The branch is
                        // reached only after the name was found among the archive results, so a
                        // unit item that was not in the read list gives an empty cell even if the
                        // widget knows it.
                        if (item.Contains("Unit") || item.Equals("OriginalReferenceTemperature") || item.Equals("RecalculationReferenceTemp"))
                        {
                            // GetUnit asks the widget by name, so the text shown is the widget's
                            // current enum text for that item, not a value taken from this
                            // archive; all three archives show the same text here.
                            value = GetUnit(item);
                            break;
                        }
                        else if (item.Equals("WellTestStartTimeAndDate"))
                        {
                            // The archived value is treated as seconds after 1 January 1970 and
                            // formatted; a value of zero becomes the text None.
                            value = GetDateTime(itemValue.Value);
                            break;
                        }
                        else
                        {
                            // Raw value as read from the device; string.Format calls its ToString
                            // when the cell is written.
                            value = itemValue.Value;
                            break;
                        }
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// Same lookup and conversion rules as GetValueLast, applied to the archive read with
        /// selector 2 that fills the middle column block. Keeping one getter per archive lets each
        /// report row pull the same item name from all three archives in a single format call.
        /// </summary>
        public object GetValueNextToLast(string item)
        {
            object value = null;
            if (_ItemResultCollectionNextToLast == null)
            {
                // Logs with this method's name so a null collection here can be told apart from
                // one in the other two getters.
                log.Error("Collection is null.. :: ContinuousArchiveWellComputerOperation :  GetValueNextToLast(string item)");
                return false;
            }

            foreach (var itemValue in _ItemResultCollectionNextToLast)
            {
                if (item != null)
                {
                    if (itemValue.Name.Equals(item))
                    {
                        // Unit and reference temperature names are resolved through the widget,
                        // not the archive, exactly as in the first getter.
                        if (item.Contains("Unit") || item.Equals("OriginalReferenceTemperature") || item.Equals("RecalculationReferenceTemp"))
                        {
                            value = GetUnit(item);
                            break;
                        }
                        else if (item.Equals("WellTestStartTimeAndDate"))
                        {
                            value = GetDateTime(itemValue.Value);
                            break;
                        }
                        else
                        {
                            value = itemValue.Value;
                            break;
                        }
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// Same lookup and conversion rules as GetValueLast, applied to the archive read with
        /// selector 3 that fills the right-hand column block.
        /// </summary>
        public object GetValueOldest(string item)
        {
            object value = null;
            if (_ItemResultCollectionOldest == null)
            {
                // Logs with this method's name so a null oldest collection can be told apart from
                // the other two cases.
                log.Error("Collection is null .. :: ContinuousArchiveWellComputerOperation : GetValueOldest(string item)");
                return false;
            }

            foreach (var itemValue in _ItemResultCollectionOldest)
            {
                if (item != null)
                {
                    if (itemValue.Name.Equals(item))
                    {
                        // Unit and reference temperature names are resolved through the widget,
                        // not the archive, exactly as in the other getters.
                        if (item.Contains("Unit") || item.Equals("OriginalReferenceTemperature") || item.Equals("RecalculationReferenceTemp"))
                        {
                            value = GetUnit(item);
                            break;
                        }
                        else if (item.Equals("WellTestStartTimeAndDate"))
                        {
                            value = GetDateTime(itemValue.Value);
                            break;
                        }
                        else
                        {
                            value = itemValue.Value;
                            break;
                        }
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// Returns the display text of the widget item with this name when that item is an
        /// EnumDataItem, otherwise an empty string. Because the lookup goes to the widget by name,
        /// the result does not depend on which archive is being printed. A null name, or a name for
        /// which GetItem does not return an EnumDataItem, gives an empty string, which prints as an
        /// empty quoted cell.
        /// </summary>
        public string GetUnit(string unitItem)
        {
            EnumDataItem unit = null;
            if (unitItem != null)
            {
                // The as cast yields null for any other item type, which falls through to the
                // empty string below.
                unit = _DeviceWidget.GetItem(unitItem) as EnumDataItem;
                if (unit != null)
                {
                    return unit.Text;
                }
            }
            return string.Empty;
        }

        public object GetDateTime(Object dateTime)
        {
            // The offset is computed before the zero test. Convert.ToInt32 rounds, so a fractional
            // input of 0.4 still counts as zero and prints None, while 0.6 rounds to 1 and is
            // printed as a date one second... rather 0.6 seconds after the epoch, 01-Jan-70 00:00.
            System.TimeSpan localTime = System.TimeSpan.FromSeconds(Convert.ToDouble(dateTime));
            if (Convert.ToInt32(dateTime) == 0)
            {
                return "None";
            }
            else
            {
                System.DateTime unixRefTime = new System.DateTime(1970, 1, 1);//Unix RefTime 1st Jan 1970
                System.DateTime localTimze = new System.DateTime(localTime.Ticks);
                // Adding the offset to the epoch gives the calendar time that is printed.
                localTimze = unixRefTime + localTime;
                // The pattern gives a two-digit day, the month abbreviation of the current
                // culture, a two-digit year and a 24-hour time, for example 02-Jan-70 00:00.
                return string.Format("{0:dd-MMM-yy HH:mm}", localTimze);
            }
        }

        /// <summary>
        /// Checks the shared statusCode; when it is not good it shows the localized reading-error
        /// warning and returns false, otherwise it returns true with no side effects. The warning
        /// is raised through the application dispatcher with Invoke, which runs the delegate on the
        /// UI thread and waits for it to finish, so the call can be made from a non-UI thread and
        /// returns only after the delegate completes.
        /// </summary>
        public bool DeviceStatus()
        {
            if (!StatusCode.IsGood(statusCode))
            {
                System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
                (Action)(() =>
                {
                    // The message and the title both come from the widget's resource provider, so
                    // they follow the UI language.
                    string errorMessage = string.Format(_DeviceWidget.ResourceProvider.GetString("LoggingSession_ErrorReading"));
                    ProlinkMessageBox.Show(errorMessage, _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), ProLink.MessageBox.MessageBoxButtons.OK, MessageBoxImage.Warning);
                }
                ));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Runs the export once: checks device and widget, gets a target path, selects and reads
        /// the three archives, builds the report text and writes it. It returns false when the
        /// device or widget is missing, when the save dialog gives no path, or when any selector
        /// write or archive read is not good; in the last case the warning is shown first.
        /// Exceptions while writing the file are logged and not rethrown.
        /// </summary>
        public override bool Execute()
        {
            // Both are needed: Device for the identity, writes and reads; _DeviceWidget for the
            // dialog path key, the status label and the unit lookups.
            if (Device == null || _DeviceWidget == null)
            {
                return false;
            }
            // Must run before any device access because it also finds and resets the status label
            // used after saving; an empty result means the dialog was not confirmed, and the run
            // ends before anything is written to the device.
            string filePath = GetSaveFilePath();
            if (string.IsNullOrEmpty(filePath))
            {
                return false;
            }
            // Chosen by device type code. The Coriolis list holds Actual values plus original and
            // recalculation parameters; the MVD and PROFINET list holds average, minimum and
            // maximum values with totals for each quantity.
            string[] items = null;
            if (Device.Identity.DeviceTypeCode == (int)Protocol.FMDeviceType.Coriolis)
            {
                // The report rows in the Coriolis branch look values up by these names; any name a
                // row asks for that is not in this list comes out as an empty cell.
                items = new string[] { "ActualNetOilFlowRate",
                                       "StdOrSpclVolumeFlowRateUnitCode",
                                       "NetOilVolumeTotal",
                                       "ActualWaterCut",
                                       "ActualGrossFlowRate",
                                       "GrossVolumeTotal",
                                       "ActualDensity",
                                       "DensityUnitCode",
                                       "ActualTemperature",
                                       "TemperatureUnitCode",
                                       "ActualBackFlowRate",
                                       "BackFlowVolumeTotal",
                                       "ActualMassFlowRate",
                                       "StdOrSpclMassFlowRateUnitCode",
                                       "MassTotal",
                                       "ActualUncorrectedNetOilFlowRate",
                                       "UncorrectedOilVolumeTotal",
                                       "OriginalReferenceTemperature",
                                       "RecalculationReferenceTemp",
                                       "OriginalWaterDensityAtReferenceConditions",
                                       "RecalculationWaterDensityAtRefConditions",
                                       "OriginalOilDensityAtReferenceConditions",
                                       "RecalculationOilDensityAtRefConditions",
                                       "OriginalPressureCoefficientForOilDensity",
                                       "RecalculationPressureCoeffForOilDensity",
                                       "OriginalReferencePressure",
                                       "RecalculationReferencePressure",
                                       "PressureUnitCode",
                                       "OriginalGasReferenceDensity",
                                       "RecalculationGasReferenceDensity",
                                       "OriginalShrinkageFactorForWater",
                                       "RecalculationShrinkageFactorForWater",
                                       "OriginalShrinkageFactorForOil",
                                       "RecalculationShrinkageFactorForOil",
                                       "ActualNetWaterFlowRate",
                                       "ActualDriveGain"};
            }
            else if (Device.Identity.DeviceTypeCode == (int)Protocol.FMDeviceType.CoriolisMVD ||
                    Device.Identity.DeviceTypeCode == (int)Protocol.FMDeviceType.CoriolisPROFINET)
            {
                // The gas items are read for every MVD or PROFINET device, but the report prints
                // them only when the wet gas measurement feature is licensed.
                items = new string[] { "AverageNetOilFlowRate",
                                       "MinimumNetOilFlowRate",
                                       "MaximumNetOilFlowRate",
                                       "StdOrSpclVolumeFlowRateUnitCode",
                                       "NetOilVolumeTotal",
                                       "AverageWaterCut",
                                       "MinimumWaterCut",
                                       "MaximumWaterCut",
                                       "AverageGrossFlowRate",
                                       "MinimumGrossFlowRate",
                                       "MaximumGrossFlowRate",
                                       "GrossVolumeTotal",
                                       "AverageNetWaterFlowRate",
                                       "MinimumNetWaterFlowRate",
                                       "MaximumNetWaterFlowRate",
                                       "NetWaterVolumeTotal",
                                       "AverageDriveGain",
                                       "MaximumDriveGain",
                                       "AverageDensity",
                                       "MinimumDensity",
                                       "MaximumDensity",
                                       "DensityUnitCode",
                                       "AverageTemperature",
                                       "MinimumTemperature",
                                       "MaximumTemperature",
                                       "TemperatureUnitCode",
                                       "MaximumBackFlowRate",
                                       "BackFlowVolumeTotal",
                                       "AverageMassFlowRate",
                                       "MinimumMassFlowRate",
                                       "MaximumMassFlowRate",
                                       "StdOrSpclMassFlowRateUnitCode",
                                       "NOCMassInventory",
                                       "AverageUncorrectedNetOilFlowRate",
                                       "MinimumUncorrectedNetOilFlowRate",
                                       "MaximumUncorrectedNetOilFlowRate",
                                       "UncorrectedOilVolumeTotal",
                                       "AverageUncorrectedWaterFlowRate",
                                       "MinimumUncorrectedWaterFlowRate",
                                       "MaximumUncorrectedWaterFlowRate",
                                       "UncorrectedWaterVolumeTotal",
                                       "AverageUncorrectedNetWaterCut",
                                       "MinimumUncorrectedNetWaterCut",
                                       "MaximumUncorrectedNetWaterCut",
                                       "AverageUncorrectedGrossFlowRate",
                                       "MinimumUncorrectedGrossFlowRate",
                                       "MaximumUncorrectedGrossFlowRate",
                                       "UncorrectedGrossVolumeTotal",
                                       "WellTestStartTimeAndDate",
                                       //gas features
                                       "ActualGasStdVolumeFlow",
                                       "AverageGasStdVolumeFlow",
                                       "MaximumGasStdVolumeFlow",
                                       "MinimumGasStdVolumeFlow",
                                       "TotalGasStdVolumeFlow",
                                       "GSVFlowRateUnitCode"
                };
            }

            // Clearing first keeps names from a previous run out of this read, so the list matches
            // the current device type.
            _ItemValueCollectionToRead.Clear();
            _ItemValueCollectionToRead.AddItems(items);
            // Indexes 1 to 3 map to the three result fields: 1 to the last archive, 2 to the
            // next-to-last, 3 to the oldest. Each pass writes the index before reading, and the
            // read result is stored as the archive for that index, so the write and the read must
            // stay in this order.
            for (int testArchieve = 1; testArchieve <= 3; testArchieve++)
            {
                if (Device.Identity.DeviceTypeCode == (int)Protocol.FMDeviceType.Coriolis)
                {
                    // Coriolis devices take the index through the WellDataSetForRecalculation
                    // item; every other device type here takes it through TestResultsCode.
                    statusCode = Device.Write("WellDataSetForRecalculation", testArchieve);

                }
                else
                {
                    statusCode = Device.Write("TestResultsCode", testArchieve);
                }
                // A selector write that is not good stops the run before its read, so the
                // collections for this and later indexes keep what they held before.
                if (!StatusCode.IsGood(statusCode))
                {
                    DeviceStatus();
                    return false;
                }

                // Each case reads into a different field through the out parameter, replacing that
                // collection whole. If a later index fails, earlier archives already hold this
                // run's data while later ones keep data from the previous run.
                switch (testArchieve)
                {
                    case 1:
                        statusCode = Device.Read(new OperationContext(),
                            _ItemValueCollectionToRead, out _ItemResultCollectionLast, out _DiagnosticInfoCollection);
                        if (!StatusCode.IsGood(statusCode))
                        {
                            DeviceStatus();
                            return false;
                        }

                        break;
                    case 2:
                        statusCode = Device.Read(new OperationContext(),
                        _ItemValueCollectionToRead, out _ItemResultCollectionNextToLast, out _DiagnosticInfoCollection);
                        if (!StatusCode.IsGood(statusCode))
                        {
                            DeviceStatus();
                            return false;
                        }

                        break;
                    case 3:
                        statusCode = Device.Read(new OperationContext(),
                        _ItemValueCollectionToRead, out _ItemResultCollectionOldest, out _DiagnosticInfoCollection);

                        if (!StatusCode.IsGood(statusCode))
                        {
                            DeviceStatus();
                            return false;
                        }
                        break;
                }
            }

            // Report text: every cell is wrapped in double quotes, cells are separated by tabs and
            // rows end with a newline. Empty columns are produced by extra tabs so that the three
            // archives line up in fixed column blocks.
            var csvString = new StringBuilder();
            // MVD and PROFINET layout: column 1 holds the row label, columns 2 to 6 the last
            // archive (average, minimum, maximum, units, total), column 7 stays blank, columns 8
            // to 12 the next-to-last archive, column 13 blank, and columns 14 to 18 the oldest.
            if (Device.Identity.DeviceTypeCode == (int)Protocol.FMDeviceType.CoriolisMVD ||
                    Device.Identity.DeviceTypeCode == (int)Protocol.FMDeviceType.CoriolisPROFINET)
            {
                // Title row: six tabs after each archive name place the three titles in columns 2,
                // 8 and 14, directly over their blocks.
                csvString.Append(string.Format("\"{0}\"\t\"{1}\"\t\t\t\t\t\t\"{2}\"\t\t\t\t\t\t\"{3}\"\n", ResourceProvider.GetString("TestArchive"), ResourceProvider.GetString("LastArchive"), ResourceProvider.GetString("NexttoLastArchive"), ResourceProvider.GetString("OldestArchive")));//1
                // Column headings repeat the five sub-columns for each archive; the doubled tab
                // before each new block leaves the blank separator column empty.
                csvString.Append(string.Format("\"{0}\"\t\"{1}\"\t\"{2}\"\t\"{3}\"\t\"{4}\"\t\"{5}\"\t\t\"{6}\"\t\"{7}\"\t\"{8}\"\t\"{9}\"\t\"{10}\"\t\t\"{11}\"\t\"{12}\"\t\"{13}\"\t\"{14}\"\t\"{15}\"\n",
                    ResourceProvider.GetString("Variables"), ResourceProvider.GetString("Average"), ResourceProvider.GetString("Minimum"), ResourceProvider.GetString("Maximum"), ResourceProvider.GetString("Units"), ResourceProvider.GetString("Total"),
                   ResourceProvider.GetString("Average"), ResourceProvider.GetString("Minimum"), ResourceProvider.GetString("Maximum"), ResourceProvider.GetString("Units"), ResourceProvider.GetString("Total"),
                    ResourceProvider.GetString("Average"), ResourceProvider.GetString("Minimum"), ResourceProvider.GetString("Maximum"), ResourceProvider.GetString("Units"), ResourceProvider.GetString("Total")));//2

                // Licensed wet gas devices get a shorter set of rows that includes gas standard
                // volume flow; other devices get the full liquid set with water cut, gross flow,
                // density, back flow and the uncorrected values.
                if (Device.IsFeatureEnabled("IsWetGasMeasurementFeatureLicensed"))
                {
                    // Net oil rows use the shared volume flow unit code for the units column and
                    // NetOilVolumeTotal for the total.
                    csvString.Append(string.Format("\"{0}\"\t\"{1}\"\t\"{2}\"\t\"{3}\"\t\"{4}\"\t\"{5}\"\t\t\"{6}\"\t\"{7}\"\t\"{8}\"\t\"{9}\"\t\"{10}\"\t\t\"{11}\"\t\"{12}\"\t\"{13}\"\t\"{14}\"\t\"{15}\"\n",
                    ResourceProvider.GetString("NetOilRate"), GetValueLast("AverageNetOilFlowRate"), GetValueLast("MinimumNetOilFlowRate"), GetValueLast("MaximumNetOilFlowRate"), GetValueLast("StdOrSpclVolumeFlowRateUnitCode"), GetValueLast("NetOilVolumeTotal"),
                    GetValueNextToLast("AverageNetOilFlowRate"), GetValueNextToLast("MinimumNetOilFlowRate"), GetValueNextToLast("MaximumNetOilFlowRate"), GetValueNextToLast("StdOrSpclVolumeFlowRateUnitCode"), GetValueNextToLast("NetOilVolumeTotal"),
                    GetValueOldest("AverageNetOilFlowRate"), GetValueOldest("MinimumNetOilFlowRate"), GetValueOldest("MaximumNetOilFlowRate"), GetValueOldest("StdOrSpclVolumeFlowRateUnitCode"), GetValueOldest("NetOilVolumeTotal")));//3

                    csvString.Append(string.Format("\"{0}\"\t\"{1}\"\t\"{2}\"\t\"{3}\"\t\"{4}\"\t\"{5}\"\t\t\"{6}\"\t\"{7}\"\t\"{8}\"\t\"{9}\"\t\"{10}\"\t\t\"{11}\"\t\"{12}\"\t\"{13}\"\t\"{14}\"\t\"{15}\"\n",
                    ResourceProvider.GetString("NetWater"), GetValueLast("AverageNetWaterFlowRate"), GetValueLast("MinimumNetWaterFlowRate"), GetValueLast("MaximumNetWaterFlowRate"), GetValueLast("StdOrSpclVolumeFlowRateUnitCode"), GetValueLast("NetWaterVolumeTotal"),
                    GetValueNextToLast("AverageNetWaterFlowRate"), GetValueNextToLast("MinimumNetWaterFlowRate"), GetValueNextToLast("MaximumNetWaterFlowRate"), GetValueNextToLast("StdOrSpclVolumeFlowRateUnitCode"), GetValueNextToLast("NetWaterVolumeTotal"),
                    GetValueOldest("AverageNetWaterFlowRate"), GetValueOldest("MinimumNetWaterFlowRate"), GetValueOldest("MaximumNetWaterFlowRate"), GetValueOldest("StdOrSpclVolumeFlowRateUnitCode"), GetValueOldest("NetWaterVolumeTotal")));//4

                    // Drive gain has no minimum and no total. The doubled tab leaves the minimum
                    // column empty, the unit cell is the localized percentage text, and three tabs
                    // skip the total and the separator. Example: average in column 2, maximum in
                    // column 4, percentage in column 5, next archive's average in column 8.
                    csvString.Append(string.Format("\"{0}\"\t\"{1}\"\t\t\"{2}\"\t\"{3}\"\t\t\t\"{4}\"\t\t\"{5}\"\t\"{6}\"\t\t\t\"{7}\"\t\t\"{8}\"\t\"{9}\"\n",
                    ResourceProvider.GetString("DriveGain"), GetValueLast("AverageDriveGain"), GetValueLast("MaximumDriveGain"), ResourceProvider.GetString("PERCENTAGE"),
                    GetValueNextToLast("AverageDriveGain"), GetValueNextToLast("MaximumDriveGain"), ResourceProvider.GetString("PERCENTAGE"),
                    GetValueOldest("AverageDriveGain"), GetValueOldest("MaximumDriveGain"), ResourceProvider.GetString("PERCENTAGE")));//5

                    // Temperature has no total, so three tabs after the unit cell cover the empty
                    // total column and the separator.
                    csvString.Append(string.Format("\"{0}\"\t\"{1}\"\t\"{2}\"\t\"{3}\"\t\"{4}\"\t\t\t\"{5}\"\t\"{6}\"\t\"{7}\"\t\"{8}\"\t\t\t\"{9}\"\t\"{10}\"\t\"{11}\"\t\"{12}\"\n",
                    ResourceProvider.GetString("Temperature"), GetValueLast("AverageTemperature"), GetValueLast("MinimumTemperature"), GetValueLast("MaximumTemperature"), GetValueLast("TemperatureUnitCode"),
                    GetValueNextToLast("AverageTemperature"), GetValueNextToLast("MinimumTemperature"), GetValueNextToLast("MaximumTemperature"), GetValueNextToLast("TemperatureUnitCode"),
                    GetValueOldest("AverageTemperature"), GetValueOldest("MinimumTemperature"), GetValueOldest("MaximumTemperature"), GetValueOldest("TemperatureUnitCode")));//6

                    // Mass flow uses the mass flow unit code for units and NOCMassInventory as its
                    // total.
                    csvString.Append(string.Format("\"{0}\"\t\"{1}\"\t\"{2}\"\t\"{3}\"\t\"{4}\"\t\"{5}\"\t\t\"{6}\"\t\"{7}\"\t\"{8}\"\t\"{9}\"\t\"{10}\"\t\t\"{11}\"\t\"{12}\"\t\"{13}\"\t\"{14}\"\t\"{15}\"\n",
                    ResourceProvider.GetString("MassFlow"), GetValueLast("AverageMassFlowRate"), GetValueLast("MinimumMassFlowRate"), GetValueLast("MaximumMassFlowRate"), GetValueLast("StdOrSpclMassFlowRateUnitCode"), GetValueLast("NOCMassInventory"),
                    GetValueNextToLast("AverageMassFlowRate"), GetValueNextToLast("MinimumMassFlowRate"), GetValueNextToLast("MaximumMassFlowRate"), GetValueNextToLast("StdOrSpclMassFlowRateUnitCode"), GetValueNextToLast("NOCMassInventory"),
                    GetValueOldest("AverageMassFlowRate"), GetValueOldest("MinimumMassFlowRate"), GetValueOldest("MaximumMassFlowRate"), GetValueOldest("StdOrSpclMassFlowRateUnitCode"), GetValueOldest("NOCMassInventory")));//7

                    // Gas standard volume flow uses its own unit item, GSVFlowRateUnitCode, and
                    // TotalGasStdVolumeFlow as the total column.
                    csvString.Append(string.Format("\"{0}\"\t\"{1}\"\t\"{2}\"\t\"{3}\"\t\"{4}\"\t\"{5}\"\t\t\"{6}\"\t\"{7}\"\t\"{8}\"\t\"{9}\"\t\"{10}\"\t\t\"{11}\"\t\"{12}\"\t\"{13}\"\t\"{14}\"\t\"{15}\"\n",
                    ResourceProvider.GetString("GasStdVolumeFlow"), GetValueLast("AverageGasStdVolumeFlow"), GetValueLast("MinimumGasStdVolumeFlow"), GetValueLast("MaximumGasStdVolumeFlow"), GetValueLast("GSVFlowRateUnitCode"), GetValueLast("TotalGasStdVolumeFlow"),
                    GetValueNextToLast("AverageGasStdVolumeFlow"), GetValueNextToLast("MinimumGasStdVolumeFlow"), GetValueNextToLast("MaximumGasStdVolumeFlow"), GetValueNextToLast("GSVFlowRateUnitCode"), GetValueNextToLast("TotalGasStdVolumeFlow"),
                    GetValueOldest("AverageGasStdVolumeFlow"), GetValueOldest("MinimumGasStdVolumeFlow"), GetValueOldest("MaximumGasStdVolumeFlow"), GetValueOldest("GSVFlowRateUnitCode"), GetValueOldest("TotalGasStdVolumeFlow")));//8

                    // Start time row: one formatted date per archive in columns 2, 8 and 14,
                    // spaced by six tabs each; a stored zero shows as None.
                    csvString.Append(string.Format("\"{0}\"\t\"{1}\"\t\t\t\t\t\t\"{2}\"\t\t\t\t\t\t\"{3}\"\t\t\t\t\t\t\"\n",
                    ResourceProvider.GetString("ZeroLogAutoZeroTime"), GetValueLast("WellTestStartTimeAndDate"), GetValueNextToLast("WellTestStartTimeAndDate"), GetValueOldest("WellTestStartTimeAndDate")));
                }
                else
                {
                    // Non-wet-gas rows follow the same five-column block per archive as the
                    // headings above.
                    csvString.Append(string.Format("\"{0}\"\t\"{1}\"\t\"{2}\"\t\"{3}\"\t\"{4}\"\t\"{5}\"\t\t\"{6}\"\t\"{7}\"\t\"{8}\"\t\"{9}\"\t\"{10}\"\t\t\"{11}\"\t\"{12}\"\t\"{13}\"\t\"{14}\"\t\"{15}\"\n",
                    ResourceProvider.GetString("NetOilRate"), GetValueLast("AverageNetOilFlowRate"), GetValueLast("MinimumNetOilFlowRate"), GetValueLast("MaximumNetOilFlowRate"), GetValueLast("StdOrSpclVolumeFlowRateUnitCode"), GetValueLast("NetOilVolumeTotal"),
                    GetValueNextToLast("AverageNetOilFlowRate"), GetValueNextToLast("MinimumNetOilFlowRate"), GetValueNextToLast("MaximumNetOilFlowRate"), GetValueNextToLast("StdOrSpclVolumeFlowRateUnitCode"), GetValueNextToLast("NetOilVolumeTotal"),
                    GetValueOldest("AverageNetOilFlowRate"), GetValueOldest("MinimumNetOilFlowRate"), GetValueOldest("MaximumNetOilFlowRate"), GetValueOldest("StdOrSpclVolumeFlowRateUnitCode"), GetValueOldest("NetOilVolumeTotal")));//3

                    // Water cut has no total column, and its units cell is the localized
                    // percentage text rather than a device unit item.
                    csvString.Append(string.Format("\"{0}\"\t\"{1}\"\t\"{2}\"\t\"{3}\"\t\"{4}\"\t\t\t\"{5}\"\t\"{6}\"\t\"{7}\"\t\"{8}\"\t\t\t\"{9}\"\t\"{10}\"\t\"{11}\"\t\"{12}\"\n",
                    ResourceProvider.GetString("WaterCut"), GetValueLast("AverageWaterCut"), GetValueLast("MinimumWaterCut"), GetValueLast("MaximumWaterCut"), ResourceProvider.GetString("PERCENTAGE"),
                    GetValueNextToLast("AverageWaterCut"), GetValueNextToLast("MinimumWaterCut"), GetValueNextToLast("MaximumWaterCut"), ResourceProvider.GetString("PERCENTAGE"),
                    GetValueOldest("AverageWaterCut"), GetValueOldest("MinimumWaterCut"), GetValueOldest("MaximumWaterCut"), ResourceProvider.GetString("PERCENTAGE")));//5

                    // Gross flow shares the volume flow unit code with net oil and net water and
                    // uses GrossVolumeTotal as its total.
                    csvString.Append(string.Format("\"{0}\"\t\"{1}\"\t\"{2}\"\t\"{3}\"\t\"{4}\"\t\"{5}\"\t\t\"{6}\"\t\"{7}\"\t\"{8}\"\t\"{9}\"\t\"{10}\"\t\t\"{11}\"\t\"{12}\"\t\"{13}\"\t\"{14}\"\t\"{15}\"\n",
                    ResourceProvider.GetString("GrossFlow"), GetValueLast("AverageGrossFlowRate"), GetValueLast("MinimumGrossFlowRate"), GetValueLast("MaximumGrossFlowRate"), GetValueLast("StdOrSpclVolumeFlowRateUnitCode"), GetValueLast("GrossVolumeTotal"),
                    GetValueNextToLast("AverageGrossFlowRate"), GetValueNextToLast("MinimumGrossFlowRate"), GetValueNextToLast("MaximumGrossFlowRate"), GetValueNextToLast("StdOrSpclVolumeFlowRateUnitCode"), GetValueNextToLast("GrossVolumeTotal"),
                    GetValueOldest("AverageGrossFlowRate"), GetValueOldest("MinimumGrossFlowRate"), GetValueOldest("MaximumGrossFlowRate"), GetValueOldest("StdOrSpclVolumeFlowRateUnitCode"), GetValueOldest("GrossVolumeTotal")));//6

                    csvString.Append(string.Format("\"{0}\"\t\"{1}\"\t\"{2}\"\t\"{3}\"\t\"{4}\"\t\"{5}\"\t\t\"{6}\"\t\"{7}\"\t\"{8}\"\t\"{9}\"\t\"{10}\"\t\t\"{11}\"\t\"{12}\"\t\"{13}\"\t\"{14}\"\t\"{15}\"\n",
                    ResourceProvider.GetString("NetWater"), GetValueLast("AverageNetWaterFlowRate"), GetValueLast("MinimumNetWaterFlowRate"), GetValueLast("MaximumNetWaterFlowRate"), GetValueLast("StdOrSpclVolumeFlowRateUnitCode"), GetValueLast("NetWaterVolumeTotal"),
                    GetValueNextToLast("AverageNetWaterFlowRate"), GetValueNextToLast("MinimumNetWaterFlowRate"), GetValueNextToLast("MaximumNetWaterFlowRate"), GetValueNextToLast("StdOrSpclVolumeFlowRateUnitCode"), GetValueNextToLast("NetWaterVolumeTotal"),
                    GetValueOldest("AverageNetWaterFlowRate"), GetValueOldest("MinimumNetWaterFlowRate"), GetValueOldest("MaximumNetWaterFlowRate"), GetValueOldest("StdOrSpclVolumeFlowRateUnitCode"), GetValueOldest("NetWaterVolumeTotal")));//7

                    // Same spacing as the wet gas drive gain row: empty minimum, percentage as
                    // units, no total.
                    csvString.Append(string.Format("\"{0}\"\t\"{1}\"\t\t\"{2}\"\t\"{3}\"\t\t\t\"{4}\"\t\t\"{5}\"\t\"{6}\"\t\t\t\"{7}\"\t\t\"{8}\"\t\"{9}\"\n",
                    ResourceProvider.GetString("DriveGain"), GetValueLast("AverageDriveGain"), GetValueLast("MaximumDriveGain"), ResourceProvider.GetString("PERCENTAGE"),
                    GetValueNextToLast("AverageDriveGain"), GetValueNextToLast("MaximumDriveGain"), ResourceProvider.GetString("PERCENTAGE"),
                    GetValueOldest("AverageDriveGain"), GetValueOldest("MaximumDriveGain"), ResourceProvider.GetString("PERCENTAGE")));//8

                    // Density and temperature rows have no total, so three tabs after the unit
                    // cell skip the total and the separator.
                    csvString.Append(string.Format("\"{0}\"\t\"{1}\"\t\"{2}\"\t\"{3}\"\t\"{4}\"\t\t\t\"{5}\"\t\"{6}\"\t\"{7}\"\t\"{8}\"\t\t\t\"{9}\"\t\"{10}\"\t\"{11}\"\t\"{12}\"\n",
                    ResourceProvider.GetString("Density"), GetValueLast("AverageDensity"), GetValueLast("MinimumDensity"), GetValueLast("MaximumDensity"), GetValueLast("DensityUnitCode"),
                    GetValueNextToLast("AverageDensity"), GetValueNextToLast("MinimumDensity"), GetValueNextToLast("MaximumDensity"), GetValueNextToLast("DensityUnitCode"),
                    GetValueOldest("AverageDensity"), GetValueOldest("MinimumDensity"), GetValueOldest("MaximumDensity"), GetValueOldest("DensityUnitCode")));//9

                    csvString.Append(string.Format("\"{0}\"\t\"{1}\"\t\"{2}\"\t\"{3}\"\t\"{4}\"\t\t\t\"{5}\"\t\"{6}\"\t\"{7}\"\t\"{8}\"\t\t\t\"{9}\"\t\"{10}\"\t\"{11}\"\t\"{12}\"\n",
                    ResourceProvider.GetString("Temperature"), GetValueLast("AverageTemperature"), GetValueLast("MinimumTemperature"), GetValueLast("MaximumTemperature"), GetValueLast("TemperatureUnitCode"),
                    GetValueNextToLast("AverageTemperature"), GetValueNextToLast("MinimumTemperature"), GetValueNextToLast("MaximumTemperature"), GetValueNextToLast("TemperatureUnitCode"),
                    GetValueOldest("AverageTemperature"), GetValueOldest("MinimumTemperature"), GetValueOldest("MaximumTemperature"), GetValueOldest("TemperatureUnitCode")));//10

                    // Back flow has only a maximum, units and a total. Three tabs after the label
                    // leave average and minimum empty, putting the maximum in column 4; after the
                    // total in column 6, four tabs skip the separator and the next archive's
                    // average and minimum, so the next maximum lands in column 10.
                    csvString.Append(string.Format("\"{0}\"\t\t\t\"{1}\"\t\"{2}\"\t\"{3}\"\t\t\t\t\"{4}\"\t\"{5}\"\t\"{6}\"\t\t\t\t\"{7}\"\t\"{8}\"\t\"{9}\"\n",
                    ResourceProvider.GetString("BackFlow"), GetValueLast("MaximumBackFlowRate"), GetValueLast("StdOrSpclVolumeFlowRateUnitCode"), GetValueLast("BackFlowVolumeTotal"),
                    GetValueNextToLast("MaximumBackFlowRate"), GetValueNextToLast("StdOrSpclVolumeFlowRateUnitCode"), GetValueNextToLast("BackFlowVolumeTotal"),
                    GetValueOldest("MaximumBackFlowRate"), GetValueOldest("StdOrSpclVolumeFlowRateUnitCode"), GetValueOldest("BackFlowVolumeTotal")));//11

                    // Mass flow again uses NOCMassInventory as the total column.
                    csvString.Append(string.Format("\"{0}\"\t\"{1}\"\t\"{2}\"\t\"{3}\"\t\"{4}\"\t\"{5}\"\t\t\"{6}\"\t\"{7}\"\t\"{8}\"\t\"{9}\"\t\"{10}\"\t\t\"{11}\"\t\"{12}\"\t\"{13}\"\t\"{14}\"\t\"{15}\"\n",
                    ResourceProvider.GetString("MassFlow"), GetValueLast("AverageMassFlowRate"), GetValueLast("MinimumMassFlowRate"), GetValueLast("MaximumMassFlowRate"), GetValueLast("StdOrSpclMassFlowRateUnitCode"), GetValueLast("NOCMassInventory"),
                    GetValueNextToLast("AverageMassFlowRate"), GetValueNextToLast("MinimumMassFlowRate"), GetValueNextToLast("MaximumMassFlowRate"), GetValueNextToLast("StdOrSpclMassFlowRateUnitCode"), GetValueNextToLast("NOCMassInventory"),
                    GetValueOldest("AverageMassFlowRate"), GetValueOldest("MinimumMassFlowRate"), GetValueOldest("MaximumMassFlowRate"), GetValueOldest("StdOrSpclMassFlowRateUnitCode"), GetValueOldest("NOCMassInventory")));//12

                    // Uncorrected oil, water and gross rows all share the volume flow unit code
                    // for their units column.
                    csvString.Append(string.Format("\"{0}\"\t\"{1}\"\t\"{2}\"\t\"{3}\"\t\"{4}\"\t\"{5}\"\t\t\"{6}\"\t\"{7}\"\t\"{8}\"\t\"{9}\"\t\"{10}\"\t\t\"{11}\"\t\"{12}\"\t\"{13}\"\t\"{14}\"\t\"{15}\"\n",
                    ResourceProvider.GetString("UnCorrectedOil"), GetValueLast("AverageUncorrectedNetOilFlowRate"), GetValueLast("MinimumUncorrectedNetOilFlowRate"), GetValueLast("MaximumUncorrectedNetOilFlowRate"), GetValueLast("StdOrSpclVolumeFlowRateUnitCode"), GetValueLast("UncorrectedOilVolumeTotal"),
                    GetValueNextToLast("AverageUncorrectedNetOilFlowRate"), GetValueNextToLast("MinimumUncorrectedNetOilFlowRate"), GetValueNextToLast("MaximumUncorrectedNetOilFlowRate"), GetValueNextToLast("StdOrSpclVolumeFlowRateUnitCode"), GetValueNextToLast("UncorrectedOilVolumeTotal"),
                    GetValueOldest("AverageUncorrectedNetOilFlowRate"), GetValueOldest("MinimumUncorrectedNetOilFlowRate"), GetValueOldest("MaximumUncorrectedNetOilFlowRate"), GetValueOldest("StdOrSpclVolumeFlowRateUnitCode"), GetValueOldest("UncorrectedOilVolumeTotal")));//13

                    csvString.Append(string.Format("\"{0}\"\t\"{1}\"\t\"{2}\"\t\"{3}\"\t\"{4}\"\t\"{5}\"\t\t\"{6}\"\t\"{7}\"\t\"{8}\"\t\"{9}\"\t\"{10}\"\t\t\"{11}\"\t\"{12}\"\t\"{13}\"\t\"{14}\"\t\"{15}\"\n",
                    ResourceProvider.GetString("UnCorrectedWater"), GetValueLast("AverageUncorrectedWaterFlowRate"), GetValueLast("MinimumUncorrectedWaterFlowRate"), GetValueLast("MaximumUncorrectedWaterFlowRate"), GetValueLast("StdOrSpclVolumeFlowRateUnitCode"), GetValueLast("UncorrectedWaterVolumeTotal"),
                    GetValueNextToLast("AverageUncorrectedWaterFlowRate"), GetValueNextToLast("MinimumUncorrectedWaterFlowRate"), GetValueNextToLast("MaximumUncorrectedWaterFlowRate"), GetValueNextToLast("StdOrSpclVolumeFlowRateUnitCode"), GetValueNextToLast("UncorrectedWaterVolumeTotal"),
                    GetValueOldest("AverageUncorrectedWaterFlowRate"), GetValueOldest("MinimumUncorrectedWaterFlowRate"), GetValueOldest("MaximumUncorrectedWaterFlowRate"), GetValueOldest("StdOrSpclVolumeFlowRateUnitCode"), GetValueOldest("UncorrectedWaterVolumeTotal")));//14

                    // Uncorrected water cut, like water cut, has no total and prints the localized
                    // percentage text as its unit.
                    csvString.Append(string.Format("\"{0}\"\t\"{1}\"\t\"{2}\"\t\"{3}\"\t\"{4}\"\t\t\t\"{5}\"\t\"{6}\"\t\"{7}\"\t\"{8}\"\t\t\t\"{9}\"\t\"{10}\"\t\"{11}\"\t\"{12}\"\n",
                    ResourceProvider.GetString("UnCorrectedWaterCut"), GetValueLast("AverageUncorrectedNetWaterCut"), GetValueLast("MinimumUncorrectedNetWaterCut"), GetValueLast("MaximumUncorrectedNetWaterCut"), ResourceProvider.GetString("PERCENTAGE"),
                    GetValueNextToLast("AverageUncorrectedNetWaterCut"), GetValueNextToLast("MinimumUncorrectedNetWaterCut"), GetValueNextToLast("MaximumUncorrectedNetWaterCut"), ResourceProvider.GetString("PERCENTAGE"),
                    GetValueOldest("AverageUncorrectedNetWaterCut"), GetValueOldest("MinimumUncorrectedNetWaterCut"), GetValueOldest("MaximumUncorrectedNetWaterCut"), ResourceProvider.GetString("PERCENTAGE")));//15

                    csvString.Append(string.Format("\"{0}\"\t\"{1}\"\t\"{2}\"\t\"{3}\"\t\"{4}\"\t\"{5}\"\t\t\"{6}\"\t\"{7}\"\t\"{8}\"\t\"{9}\"\t\"{10}\"\t\t\"{11}\"\t\"{12}\"\t\"{13}\"\t\"{14}\"\t\"{15}\"\n",
                    ResourceProvider.GetString("UnCorrectedGross"), GetValueLast("AverageUncorrectedGrossFlowRate"), GetValueLast("MinimumUncorrectedGrossFlowRate"), GetValueLast("MaximumUncorrectedGrossFlowRate"), GetValueLast("StdOrSpclVolumeFlowRateUnitCode"), GetValueLast("UncorrectedGrossVolumeTotal"),
                    GetValueNextToLast("AverageUncorrectedGrossFlowRate"), GetValueNextToLast("MinimumUncorrectedGrossFlowRate"), GetValueNextToLast("MaximumUncorrectedGrossFlowRate"), GetValueNextToLast("StdOrSpclVolumeFlowRateUnitCode"), GetValueNextToLast("UncorrectedGrossVolumeTotal"),
                    GetValueOldest("AverageUncorrectedGrossFlowRate"), GetValueOldest("MinimumUncorrectedGrossFlowRate"), GetValueOldest("MaximumUncorrectedGrossFlowRate"), GetValueOldest("StdOrSpclVolumeFlowRateUnitCode"), GetValueOldest("UncorrectedGrossVolumeTotal")));//16

                    // Start time row for non-licensed devices, with dates in columns 2, 8 and 14.
                    csvString.Append(string.Format("\"{0}\"\t\"{1}\"\t\t\t\t\t\t\"{2}\"\t\t\t\t\t\t\"{3}\"\t\t\t\t\t\t\"\n",
                    ResourceProvider.GetString("ZeroLogAutoZeroTime"), GetValueLast("WellTestStartTimeAndDate"), GetValueNextToLast("WellTestStartTimeAndDate"), GetValueOldest("WellTestStartTimeAndDate")));
                }
            }
            else if (Device.Identity.DeviceTypeCode == (int)Protocol.FMDeviceType.Coriolis)
            {
                // Coriolis layout: label in column 1, and each archive takes three columns
                // (actual, units, total) plus a blank one, so blocks start at columns 2, 6 and 10;
                // four tabs after each archive name place the titles there.
                csvString.Append(string.Format("\"{0}\"\t\"{1}\"\t\t\t\t\"{2}\"\t\t\t\t\"{3}\"\n", ResourceProvider.GetString("TestArchive"), ResourceProvider.GetString("LastArchive"), ResourceProvider.GetString("NexttoLastArchive"), ResourceProvider.GetString("OldestArchive")));//1

                // Headings repeat Actual, Units and Total per archive, with the doubled tab
                // leaving the separator column empty.
                csvString.Append(string.Format("\"{0}\"\t\"{1}\"\t\"{2}\"\t\"{3}\"\t\t\"{4}\"\t\"{5}\"\t\"{6}\"\t\t\"{7}\"\t\"{8}\"\t\"{9}\"\n",
                    ResourceProvider.GetString("Variables"), ResourceProvider.GetString("Actual"), ResourceProvider.GetString("Units"), ResourceProvider.GetString("Total"),
                    ResourceProvider.GetString("Actual"), ResourceProvider.GetString("Units"), ResourceProvider.GetString("Total"),
                    ResourceProvider.GetString("Actual"), ResourceProvider.GetString("Units"), ResourceProvider.GetString("Total"))); //2


                // Net oil uses the shared volume flow unit code for units and NetOilVolumeTotal
                // for the total.
                csvString.Append(string.Format("\"{0}\"\t\"{1}\"\t\"{2}\"\t\"{3}\"\t\t\"{4}\"\t\"{5}\"\t\"{6}\"\t\t\"{7}\"\t\"{8}\"\t\"{9}\"\n",
                   ResourceProvider.GetString("NetOilRate"), GetValueLast("ActualNetOilFlowRate"), GetValueLast("StdOrSpclVolumeFlowRateUnitCode"), GetValueLast("NetOilVolumeTotal"),
                   GetValueNextToLast("ActualNetOilFlowRate"), GetValueNextToLast("StdOrSpclVolumeFlowRateUnitCode"), GetValueNextToLast("NetOilVolumeTotal"),
                   GetValueOldest("ActualNetOilFlowRate"), GetValueOldest("StdOrSpclVolumeFlowRateUnitCode"), GetValueOldest("NetOilVolumeTotal"))); //3

                // Water cut, density and temperature have no total, so three tabs after the unit
                // cell skip the total and separator; water cut prints the localized percentage
                // text as its unit.
                csvString.Append(string.Format("\"{0}\"\t\"{1}\"\t\"{2}\"\t\t\t\"{3}\"\t\"{4}\"\t\t\t\"{5}\"\t\"{6}\"\n",
                    ResourceProvider.GetString("WaterCut"), GetValueLast("ActualWaterCut"), ResourceProvider.GetString("PERCENTAGE"),
                    GetValueNextToLast("ActualWaterCut"), ResourceProvider.GetString("PERCENTAGE"),
                    GetValueOldest("ActualWaterCut"), ResourceProvider.GetString("PERCENTAGE"))); //4

                csvString.Append(string.Format("\"{0}\"\t\"{1}\"\t\"{2}\"\t\"{3}\"\t\t\"{4}\"\t\"{5}\"\t\"{6}\"\t\t\"{7}\"\t\"{8}\"\t\"{9}\"\n",
                    ResourceProvider.GetString("GrossFlow"), GetValueLast("ActualGrossFlowRate"), GetValueLast("StdOrSpclVolumeFlowRateUnitCode"), GetValueLast("GrossVolumeTotal"),
                    GetValueNextToLast("ActualGrossFlowRate"), GetValueNextToLast("StdOrSpclVolumeFlowRateUnitCode"), GetValueNextToLast("GrossVolumeTotal"),
                    GetValueOldest("ActualGrossFlowRate"), GetValueOldest("StdOrSpclVolumeFlowRateUnitCode"), GetValueOldest("GrossVolumeTotal"))); //5

                csvString.Append(string.Format("\"{0}\"\t\"{1}\"\t\"{2}\"\t\t\t\"{3}\"\t\"{4}\"\t\t\t\"{5}\"\t\"{6}\"\n",
                    ResourceProvider.GetString("Density"), GetValueLast("ActualDensity"), GetValueLast("DensityUnitCode"),
                    GetValueNextToLast("ActualDensity"), GetValueNextToLast("DensityUnitCode"),
                    GetValueOldest("ActualDensity"), GetValueOldest("DensityUnitCode"))); //6

                csvString.Append(string.Format("\"{0}\"\t\"{1}\"\t\"{2}\"\t\t\t\"{3}\"\t\"{4}\"\t\t\t\"{5}\"\t\"{6}\"\n",
                    ResourceProvider.GetString("Temperature"), GetValueLast("ActualTemperature"), GetValueLast("TemperatureUnitCode"),
                    GetValueNextToLast("ActualTemperature"), GetValueNextToLast("TemperatureUnitCode"),
                    GetValueOldest("ActualTemperature"), GetValueOldest("TemperatureUnitCode"))); //7

                csvString.Append(string.Format("\"{0}\"\t\"{1}\"\t\"{2}\"\t\"{3}\"\t\t\"{4}\"\t\"{5}\"\t\"{6}\"\t\t\"{7}\"\t\"{8}\"\t\"{9}\"\n",
                    ResourceProvider.GetString("BackFlow"), GetValueLast("ActualBackFlowRate"), GetValueLast("StdOrSpclVolumeFlowRateUnitCode"), GetValueLast("BackFlowVolumeTotal"),
                    GetValueNextToLast("ActualBackFlowRate"), GetValueNextToLast("StdOrSpclVolumeFlowRateUnitCode"), GetValueNextToLast("BackFlowVolumeTotal"),
                    GetValueOldest("ActualBackFlowRate"), GetValueOldest("StdOrSpclVolumeFlowRateUnitCode"), GetValueOldest("BackFlowVolumeTotal"))); //8

                // Mass flow uses the mass flow unit code for units and NOCMassInventory as the
                // total column.
                csvString.Append(string.Format("\"{0}\"\t\"{1}\"\t\"{2}\"\t\"{3}\"\t\t\"{4}\"\t\"{5}\"\t\"{6}\"\t\t\"{7}\"\t\"{8}\"\t\"{9}\"\n",
                    ResourceProvider.GetString("MassFlow"), GetValueLast("ActualMassFlowRate"), GetValueLast("StdOrSpclMassFlowRateUnitCode"), GetValueLast("NOCMassInventory"),
                    GetValueNextToLast("ActualMassFlowRate"), GetValueNextToLast("StdOrSpclMassFlowRateUnitCode"), GetValueNextToLast("NOCMassInventory"),
                    GetValueOldest("ActualMassFlowRate"), GetValueOldest("StdOrSpclMassFlowRateUnitCode"), GetValueOldest("NOCMassInventory"))); //9

                csvString.Append(string.Format("\"{0}\"\t\"{1}\"\t\"{2}\"\t\"{3}\"\t\t\"{4}\"\t\"{5}\"\t\"{6}\"\t\t\"{7}\"\t\"{8}\"\t\"{9}\"\n",
                    ResourceProvider.GetString("UnCorrectedOil"), GetValueLast("ActualUncorrectedNetOilFlowRate"), GetValueLast("StdOrSpclVolumeFlowRateUnitCode"), GetValueLast("UncorrectedOilVolumeTotal"),
                    GetValueNextToLast("ActualUncorrectedNetOilFlowRate"), GetValueNextToLast("StdOrSpclVolumeFlowRateUnitCode"), GetValueNextToLast("UncorrectedOilVolumeTotal"),
                    GetValueOldest("ActualUncorrectedNetOilFlowRate"), GetValueOldest("StdOrSpclVolumeFlowRateUnitCode"), GetValueOldest("UncorrectedOilVolumeTotal"))); //10

                // Start time row for the Coriolis layout, with one date per archive in columns 2,
                // 6 and 10.
                csvString.Append(string.Format("\"{0}\"\t\"{1}\"\t\t\t\t\"{2}\"\t\t\t\t\"{3}\"\t\t\t\t\n",
                    ResourceProvider.GetString("ZeroLogAutoZeroTime"), GetValueLast("WellTestStartTimeAndDate"), GetValueNextToLast("WellTestStartTimeAndDate"), GetValueOldest("WellTestStartTimeAndDate")));
                // An empty line separates the live values from the table of original and
                // recalculation parameters.
                csvString.Append("\n");

                // Second table: each archive block holds the original value, the recalculation
                // value and the units, followed by a blank separator column.
                csvString.Append(string.Format("\"{0}\"\t\"{1}\"\t\"{2}\"\t\"{3}\"\t\t\"{4}\"\t\"{5}\"\t\"{6}\"\t\t\"{7}\"\t\"{8}\"\t\"{9}\"\n",
                     ResourceProvider.GetString("Variables"), ResourceProvider.GetString("OriginalValues"), ResourceProvider.GetString("RecalculationValues"), ResourceProvider.GetString("Units"),
                     ResourceProvider.GetString("OriginalValues"), ResourceProvider.GetString("RecalculationValues"), ResourceProvider.GetString("Units"),
                     ResourceProvider.GetString("OriginalValues"), ResourceProvider.GetString("RecalculationValues"), ResourceProvider.GetString("Units"))); // 12

                // Both reference temperature names are routed through GetUnit by the getters, so
                // these cells show the widget's enum text for those items rather than archived
                // numbers; three tabs after the second value leave the units column and separator
                // empty.
                csvString.Append(string.Format("\"{0}\"\t\"{1}\"\t\"{2}\"\t\t\t\"{3}\"\t\"{4}\"\t\t\t\"{5}\"\t\"{6}\"\n",
                     ResourceProvider.GetString("RefTemperature"), GetValueLast("OriginalReferenceTemperature"), GetValueLast("RecalculationReferenceTemp"),
                     GetValueNextToLast("OriginalReferenceTemperature"), GetValueNextToLast("RecalculationReferenceTemp"),
                     GetValueOldest("OriginalReferenceTemperature"), GetValueOldest("RecalculationReferenceTemp"))); //13


                // Water, oil and gas reference densities all print the density unit code in the
                // units column.
                csvString.Append(string.Format("\"{0}\"\t\"{1}\"\t\"{2}\"\t\"{3}\"\t\t\"{4}\"\t\"{5}\"\t\"{6}\"\t\t\"{7}\"\t\"{8}\"\t\"{9}\"\n",
                     ResourceProvider.GetString("WaterDensity"), GetValueLast("OriginalWaterDensityAtReferenceConditions"), GetValueLast("RecalculationWaterDensityAtRefConditions"), GetValueLast("DensityUnitCode"),
                     GetValueNextToLast("OriginalWaterDensityAtReferenceConditions"), GetValueNextToLast("RecalculationWaterDensityAtRefConditions"), GetValueNextToLast("DensityUnitCode"),
                     GetValueOldest("OriginalWaterDensityAtReferenceConditions"), GetValueOldest("RecalculationWaterDensityAtRefConditions"), GetValueOldest("DensityUnitCode"))); //14

                csvString.Append(string.Format("\"{0}\"\t\"{1}\"\t\"{2}\"\t\"{3}\"\t\t\"{4}\"\t\"{5}\"\t\"{6}\"\t\t\"{7}\"\t\"{8}\"\t\"{9}\"\n",
                    ResourceProvider.GetString("OilDensity"), GetValueLast("OriginalOilDensityAtReferenceConditions"), GetValueLast("RecalculationOilDensityAtRefConditions"), GetValueLast("DensityUnitCode"),
                    GetValueNextToLast("OriginalOilDensityAtReferenceConditions"), GetValueNextToLast("RecalculationOilDensityAtRefConditions"), GetValueNextToLast("DensityUnitCode"),
                    GetValueOldest("OriginalOilDensityAtReferenceConditions"), GetValueOldest("RecalculationOilDensityAtRefConditions"), GetValueOldest("DensityUnitCode"))); //15

                // The unit cell here is a fixed localized text, identical for all three archives.
                csvString.Append(string.Format("\"{0}\"\t\"{1}\"\t\"{2}\"\t\"{3}\"\t\t\"{4}\"\t\"{5}\"\t\"{6}\"\t\t\"{7}\"\t\"{8}\"\t\"{9}\"\n",
                    ResourceProvider.GetString("PressureCompensationOil"), GetValueLast("OriginalPressureCoefficientForOilDensity"), GetValueLast("RecalculationPressureCoeffForOilDensity"), ResourceProvider.GetString("RecalculationPressureCoeffForOilDensityUnit"),
                    GetValueNextToLast("OriginalPressureCoefficientForOilDensity"), GetValueNextToLast("RecalculationPressureCoeffForOilDensity"), ResourceProvider.GetString("RecalculationPressureCoeffForOilDensityUnit"),
                    GetValueOldest("OriginalPressureCoefficientForOilDensity"), GetValueOldest("RecalculationPressureCoeffForOilDensity"), ResourceProvider.GetString("RecalculationPressureCoeffForOilDensityUnit"))); //16

                // Reference pressure prints the pressure unit code in its units column.
                csvString.Append(string.Format("\"{0}\"\t\"{1}\"\t\"{2}\"\t\"{3}\"\t\t\"{4}\"\t\"{5}\"\t\"{6}\"\t\t\"{7}\"\t\"{8}\"\t\"{9}\"\n",
                    ResourceProvider.GetString("RefPressure"), GetValueLast("OriginalReferencePressure"), GetValueLast("RecalculationReferencePressure"), GetValueLast("PressureUnitCode"),
                    GetValueNextToLast("OriginalReferencePressure"), GetValueNextToLast("RecalculationReferencePressure"), GetValueNextToLast("PressureUnitCode"),
                    GetValueOldest("OriginalReferencePressure"), GetValueOldest("RecalculationReferencePressure"), GetValueOldest("PressureUnitCode"))); //17

                csvString.Append(string.Format("\"{0}\"\t\"{1}\"\t\"{2}\"\t\"{3}\"\t\t\"{4}\"\t\"{5}\"\t\"{6}\"\t\t\"{7}\"\t\"{8}\"\t\"{9}\"\n",
                    ResourceProvider.GetString("GasReferanceDensity"), GetValueLast("OriginalGasReferenceDensity"), GetValueLast("RecalculationGasReferenceDensity"), GetValueLast("DensityUnitCode"),
                    GetValueNextToLast("OriginalGasReferenceDensity"), GetValueNextToLast("RecalculationGasReferenceDensity"), GetValueNextToLast("DensityUnitCode"),
                    GetValueOldest("OriginalGasReferenceDensity"), GetValueOldest("RecalculationGasReferenceDensity"), GetValueOldest("DensityUnitCode"))); //18

                // Shrinkage factors have no unit, so three tabs after the recalculation value skip
                // the units column and the separator.
                csvString.Append(string.Format("\"{0}\"\t\"{1}\"\t\"{2}\"\t\t\t\"{3}\"\t\"{4}\"\t\t\t\"{5}\"\t\"{6}\"\n",
                    ResourceProvider.GetString("FactorForWater"), GetValueLast("OriginalShrinkageFactorForWater"), GetValueLast("RecalculationShrinkageFactorForWater"),
                    GetValueNextToLast("OriginalShrinkageFactorForWater"), GetValueNextToLast("RecalculationShrinkageFactorForWater"),
                    GetValueOldest("OriginalShrinkageFactorForWater"), GetValueOldest("RecalculationShrinkageFactorForWater"))); //19

                csvString.Append(string.Format("\"{0}\"\t\"{1}\"\t\"{2}\"\t\t\t\"{3}\"\t\"{4}\"\t\t\t\"{5}\"\t\"{6}\"\n",
                    ResourceProvider.GetString("FactorForOil"), GetValueLast("OriginalShrinkageFactorForOil"), GetValueLast("RecalculationShrinkageFactorForOil"),
                    GetValueNextToLast("OriginalShrinkageFactorForOil"), GetValueNextToLast("RecalculationShrinkageFactorForOil"),
                    GetValueOldest("OriginalShrinkageFactorForOil"), GetValueOldest("RecalculationShrinkageFactorForOil"))); //20

                // Another empty line begins the third table.
                csvString.Append("\n");

                // Third table: recalculated live values, one per archive at columns 2, 6 and 10,
                // reusing the Actual items already read.
                csvString.Append(string.Format("\"{0}\"\t\"{1}\"\t\t\t\t\"{2}\"\t\t\t\t\"{3}\"\n",
                     ResourceProvider.GetString("Variables"), ResourceProvider.GetString("RecalculationValues"), ResourceProvider.GetString("RecalculationValues"), ResourceProvider.GetString("RecalculationValues"))); // 21

                // Each row in this table prints a single value per archive, spaced by four tabs to
                // keep the block positions of the tables above.
                csvString.Append(string.Format("\"{0}\"\t\"{1}\"\t\t\t\t\"{2}\"\t\t\t\t\"{3}\"\n",
                    ResourceProvider.GetString("NetOilRate"), GetValueLast("ActualNetOilFlowRate"), GetValueNextToLast("ActualNetOilFlowRate"), GetValueOldest("ActualNetOilFlowRate"))); //22

                csvString.Append(string.Format("\"{0}\"\t\"{1}\"\t\t\t\t\"{2}\"\t\t\t\t\"{3}\"\n",
                    ResourceProvider.GetString("WaterCut"), GetValueLast("ActualWaterCut"), GetValueNextToLast("ActualWaterCut"), GetValueOldest("ActualWaterCut"))); //23

                csvString.Append(string.Format("\"{0}\"\t\"{1}\"\t\t\t\t\"{2}\"\t\t\t\t\"{3}\"\n",
                    ResourceProvider.GetString("GrossFlow"), GetValueLast("ActualGrossFlowRate"), GetValueNextToLast("ActualGrossFlowRate"), GetValueOldest("ActualGrossFlowRate"))); //24

                csvString.Append(string.Format("\"{0}\"\t\"{1}\"\t\t\t\t\"{2}\"\t\t\t\t\"{3}\"\n",
                    ResourceProvider.GetString("NetWater"), GetValueLast("ActualNetWaterFlowRate"), GetValueNextToLast("ActualNetWaterFlowRate"), GetValueOldest("ActualNetWaterFlowRate"))); //25

                csvString.Append(string.Format("\"{0}\"\t\"{1}\"\t\t\t\t\"{2}\"\t\t\t\t\"{3}\"\n",
                    ResourceProvider.GetString("DriveGain"), GetValueLast("ActualDriveGain"), GetValueNextToLast("ActualDriveGain"), GetValueOldest("ActualDriveGain"))); //26

                csvString.Append(string.Format("\"{0}\"\t\"{1}\"\t\t\t\t\"{2}\"\t\t\t\t\"{3}\"\n",
                    ResourceProvider.GetString("Density"), GetValueLast("ActualDensity"), GetValueNextToLast("ActualDensity"), GetValueOldest("ActualDensity"))); //27

                csvString.Append(string.Format("\"{0}\"\t\"{1}\"\t\t\t\t\"{2}\"\t\t\t\t\"{3}\"\n",
                    ResourceProvider.GetString("Temperature"), GetValueLast("ActualTemperature"), GetValueNextToLast("ActualTemperature"), GetValueOldest("ActualTemperature"))); //28

                csvString.Append(string.Format("\"{0}\"\t\"{1}\"\t\t\t\t\"{2}\"\t\t\t\t\"{3}\"\n",
                    ResourceProvider.GetString("BackFlow"), GetValueLast("ActualBackFlowRate"), GetValueNextToLast("ActualBackFlowRate"), GetValueOldest("ActualBackFlowRate"))); //29

                csvString.Append(string.Format("\"{0}\"\t\"{1}\"\t\t\t\t\"{2}\"\t\t\t\t\"{3}\"\n",
                    ResourceProvider.GetString("MassFlow"), GetValueLast("ActualMassFlowRate"), GetValueNextToLast("ActualMassFlowRate"), GetValueOldest("ActualMassFlowRate"))); //30

                // Last row of the Coriolis report; after it the built text is written out.
                csvString.Append(string.Format("\"{0}\"\t\"{1}\"\t\t\t\t\"{2}\"\t\t\t\t\"{3}\"\n",
                    ResourceProvider.GetString("UnCorrectedOil"), GetValueLast("ActualUncorrectedNetOilFlowRate"), GetValueNextToLast("ActualUncorrectedNetOilFlowRate"), GetValueOldest("ActualUncorrectedNetOilFlowRate"))); //31
            }

            //Writing all the Values to CSV File...Using StreamWriter
            try
            {
                // Encoding.Unicode writes UTF-16 little-endian with a byte order mark, and the
                // false argument overwrites any existing file at the path.
                using (StreamWriter sw = new StreamWriter(filePath, false, Encoding.Unicode))
                {
                    // Writes the whole built text in one call; the using block closes the file
                    // when it ends.
                    sw.Write(csvString);
                    sw.Dispose();
                }
                // Shown only after the write completes; GetSaveFilePath hid and cleared the label
                // at the start of the run.
                _TransferingStatus.Visible = true;
                _TransferingStatus.Text = ResourceProvider.GetString("FileTransferSucessfully");

            }
            catch (Exception ex)
            {
                // Any exception in the try block is logged here and not rethrown, and in that case
                // the status label stays hidden.
                log.Error<Exception>("Unable to write all values to file :: ContinuousArchiveWellComputerOperation :: Execute()", ex);
            }
            return true;
        }

        /// <summary>
        /// Method returns the Save file path  
        /// </summary>
        /// <returns></returns>
        private string GetSaveFilePath()
        {
            // Stays empty unless the user confirms the dialog, and Execute treats an empty path as
            // a reason to stop.
            string saveFilePath = string.Empty;

            SaveFileDialog dialog = new SaveFileDialog();
            // DefaultExt and the CSV filter make the dialog offer and add .csv, while the All
            // files entry lets other file names through.
            dialog.DefaultExt = "csv";
            dialog.Filter = "CSV files (*.csv)|*.csv|All files (*.*)|*.*";
            dialog.RestoreDirectory = true;
            dialog.Title = "Save As";

            // Settings prepare the dialog for this widget's name, and the returned object is cast
            // back to SaveFileDialog and used from here on; the same name is used below to store
            // the chosen file.
            dialog = ProLinkSettings.CreateOrSaveDialogPath(dialog, _DeviceWidget.Name) as SaveFileDialog;

            //Retreiving the composite controls from Dictionary
            IProLinkControl prolinkControls;

            // The status label is fetched and reset before the dialog opens, so a message from a
            // previous run is cleared even if the user cancels.
            prolinkControls = _DeviceWidget.GetControl("TransferringStatus");
            _TransferingStatus = prolinkControls as ProLinkStaticTextBlock;
            _TransferingStatus.Text = string.Empty;
            _TransferingStatus.Visible = false;

            // Only an OK result sets the path; any other result leaves it empty.
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                saveFilePath = dialog.FileName.ToString();
                // Records the chosen file under the widget name for use when the next dialog for
                // this widget is prepared.
                ProLinkSettings.DialogPathUpdate(_DeviceWidget.Name, dialog.FileName.ToString());
                string extension = Path.GetExtension(saveFilePath);

                try
                {
                    // AppendFileExtension can change saveFilePath through ref based on the current
                    // extension; if it throws, the error is logged and the path as chosen in the
                    // dialog is kept.
                    FileHelper.AppendFileExtension(extension, ref saveFilePath);
                }
                catch (Exception ex)
                {
                    log.Error<Exception>("Unable to Append File Extension...!", ex);
                }
            }
            // Disposed on both the confirmed and the cancelled path before the result is returned.
            dialog.Dispose();

            return saveFilePath;
        }
        #endregion Methods
    }
}
