/*
 * Builds a tab-separated report of meter verification and amplitude calibration values and appends
 * it to the device log path. Execute runs the export through a wrapper that logs any exception,
 * then writes a baseline log entry. WriteMVFBDatatoCSV walks three item groups in a fixed order.
 * The verification group is written at once as label, register and value rows. The two amp-cal
 * groups instead fill _airVariables, _waterVariables and an ordered label list, which are merged
 * into label, air and water rows after the loop. GetMVFBLiveData snapshots a group's widget values
 * and GetModbusAddress supplies the register column. The two maps are instance fields that are
 * never cleared, so on a reused instance earlier entries keep their first values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ProLink.Core;
using ProLink.Core.Configuration;
using ProLink.Core.Client;
using ProLink.DataEntityLibrary;
using NLog;
using System.IO;
using System.Data;
using ProLink.Infrastructure;
using ProLink.Controls;
using ProLink.MessageBox;
using System.Windows;
using System.Linq.Expressions;
using ProLink.DA.Modbus;


namespace ProLink.DeviceUI
{
    public class ExportDatatoCSVFileBaselineDataOperation : WriteHotItemsOperation, IOperation, IDisposable
    {
        /// <summary>
        /// Used only to record exceptions raised while building or writing the report.
        /// </summary>
        Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Every column is separated by a tab, so the output is tab-separated even though the names
        /// speak of CSV.
        /// </summary>
        readonly string DELIMETER = "\t";
        /// <summary>
        /// Set by GetModbusAddress whenever a Modbus serial data source is found; a later lookup on
        /// a device without one still reads the configuration loaded earlier.
        /// </summary>
        public Configuration _ModbusConfiguration;
        /// <summary>
        /// Air column values keyed by row label. The first value added for a label is kept, and the
        /// map carries over between Execute calls on the same instance.
        /// </summary>
        public Dictionary<string, string> _airVariables = new Dictionary<string, string>();
        /// <summary>
        /// Water column values keyed by row label, with the same first-wins rule and lifetime as
        /// _airVariables; a label present in both maps gives one row with both columns.
        /// </summary>
        public Dictionary<string, string> _waterVariables = new Dictionary<string, string>();
        public ExportDatatoCSVFileBaselineDataOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }
        public override bool Execute()
        {
            // Exceptions from the export are caught and logged inside, so the baseline log line is
            // still written and Execute returns true even when no report was appended.
            ExportMVFBDataToCSV(_DeviceWidget.Device.Identity.logPath);
            this.Device.Identity.WriteFieldBaselineLog("User entered step1 ");
            return true;
        }
        private void ExportMVFBDataToCSV(string path)
        {
            try
            {
                // The file is only appended at the very end of WriteMVFBDatatoCSV, so an exception
                // part way through leaves the log file untouched.
                WriteMVFBDatatoCSV();
            }
            catch (Exception ex)
            {
                log.Error("CalibrationOperations.cs :: ExportDatatoCSVFileBaselineDataOperation : ExportMVFBDataToCSV() " + ex);
            }
        }
        #region private methods
        private void WriteMVFBDatatoCSV()
        {
            // Order matters: water is handled before air, so labels first seen in the water group
            // lead the merged rows, and the verification group writes the column header those rows
            // follow.
            string[] groupItems = { "MVFBVerificationDataVariables", "MVFBAmpCalWaterDataVariables", "MVFBAmpCalAirDataVariables" };
            StringBuilder sb = new StringBuilder();
            string line = string.Empty;
            // Records each row label once, in first-seen order; Dictionary enumeration order is
            // not guaranteed, so this list decides the order of the merged rows.
            List<string> lstVaribales = new List<string>();
            string tempformatValue = string.Empty;
            foreach (string mvFBGroupName in groupItems)
            {
                // The collection is a snapshot, so overwriting its values below only changes what
                // is written to the report.
                ItemValueCollection liveData = GetMVFBLiveData(mvFBGroupName);
                // Null means the device returned no item collection for this group, and the group
                // then adds nothing to the report.
                if (liveData != null)
                {
                    if (mvFBGroupName == "MVFBVerificationDataVariables")
                    {
                        // Step 2 widgets head the section with the as-found parameter text; every
                        // other widget uses the as-left text.
                        if (_DeviceWidget.Name == "Step2EnterOrverifyWidget" || _DeviceWidget.Name == "Step2EnterOrverifyReferencePointWidget")
                        {
                            line = Device.ResourceProvider.GetString("MeterVerificationParameterAsFound") + DELIMETER + Device.ResourceProvider.GetString("DeviceRegister") + DELIMETER + Device.ResourceProvider.GetString("DeviceValue");
                        }
                        else
                            line = Device.ResourceProvider.GetString("MeterVerificationParameterAsLeft") + DELIMETER + Device.ResourceProvider.GetString("DeviceRegister") + DELIMETER + Device.ResourceProvider.GetString("DeviceValue");

                        // The extra newline leaves a blank line between the header and the first
                        // row.
                        sb.AppendLine(line + "\n");
                        foreach (ItemValue itemValue1 in liveData)
                        {
                            // Items without an NDDADataItemDefinition produce no row.
                            NDDADataItemDefinition definition = this.Device.GetDataItemDefinition(itemValue1.Name) as NDDADataItemDefinition;
                            if (definition != null)
                            {
                                line = string.Empty;
                                if (itemValue1.Name != null && itemValue1.Value != null)
                                {
                                    // The widget item supplies the Formatter name that decides how
                                    // the value is formatted below.
                                    DataItem itemName = _DeviceWidget.GetItem(itemValue1.Name);
                                    if (itemName != null || itemName.Definition != null)
                                    {
                                        // The value comes from a fresh device read as float, not
                                        // from the widget's cached value. For example, 1.5 becomes
                                        // "1.50000" when no formatter is registered under the
                                        // Formatter name.
                                        double valueToRead = Device.ReadValue<float>(itemName.Name);
                                        tempformatValue = itemName.Definition.Formatter;
                                        if (!string.IsNullOrEmpty(tempformatValue))
                                        {
                                            // A Formatter name that resolves to no registered
                                            // formatter falls back to plain five-decimal
                                            // formatting.
                                            var formatter = _DeviceWidget.Device.GetFormatter(tempformatValue);
                                            if (formatter != null)
                                                itemValue1.Value = formatter.Format(valueToRead, "0.00000").ToString();
                                            else
                                                itemValue1.Value = string.Format("{0:0.00000}", Convert.ToDouble(valueToRead));
                                        }
                                        else
                                        {
                                            // Without a Formatter name, the widget's displayed
                                            // text is parsed instead. Text that is not a number
                                            // throws FormatException, which ends the whole export
                                            // through the catch in ExportMVFBDataToCSV.
                                            itemValue1.Value = string.Format("{0:0.00000}", Convert.ToDouble(itemName.Text));
                                        }
                                    }
                                    // Row layout: localized label, Modbus register address (empty
                                    // when none is found) and the value string.
                                    line = Device.ResourceProvider.GetString(definition.Label) + DELIMETER + GetModbusAddress(definition.Name) + DELIMETER + itemValue1.Value.ToString();
                                    sb.AppendLine(line);
                                }
                            }
                        }
                        // A blank line separates the verification rows from the air and water
                        // section.
                        sb.AppendLine(string.Empty);
                        // The reference point wizard header has only the air column; any other
                        // operation value gets both air and water columns for the merged rows
                        // written after the loop.
                        if (this.OperationDefinition.Value != null && this.OperationDefinition.Value == "MVFieldReferencePointWizard")
                        {
                            line = DELIMETER + this.Device.ResourceProvider.GetString("AirData");
                        }
                        else
                            line = DELIMETER + this.Device.ResourceProvider.GetString("AirData") + DELIMETER + this.Device.ResourceProvider.GetString("WaterData");
                        sb.AppendLine(line);
                    }
                    else if (mvFBGroupName == "MVFBAmpCalAirDataVariables" || mvFBGroupName == "MVFBAmpCalWaterDataVariables")
                    {
                        // Amp-cal items are not written here; they are sorted into the air and
                        // water maps and written as merged rows at the end.
                        foreach (ItemValue itemValue in liveData)
                        {
                            NDDADataItemDefinition definition = Device.GetDataItemDefinition(itemValue.Name) as NDDADataItemDefinition;
                            if (definition != null)
                            {
                                line = string.Empty;

                                if (itemValue.Name != null && itemValue.Value != null)
                                {
                                    DataItem itemName = _DeviceWidget.GetItem(itemValue.Name);
                                    if (itemName != null && itemName.Definition != null)
                                    {
                                        // Real and imaginary parts are not read from the device;
                                        // their current value is passed through
                                        // GetAngularConvertedText and formatted to five decimals.
                                        if (!itemName.Definition.IsReal && !itemName.Definition.IsImaginary)
                                        {
                                            double valueToRead = Device.ReadValue<float>(itemName.Name);
                                            tempformatValue = itemName.Definition.Formatter;
                                            if (!string.IsNullOrEmpty(tempformatValue))
                                            {
                                                var formatter = _DeviceWidget.Device.GetFormatter(tempformatValue);
                                                if (formatter != null)
                                                    itemValue.Value = formatter.Format(valueToRead, "0.00000").ToString();
                                                else
                                                    itemValue.Value = string.Format("{0:0.00000}", Convert.ToDouble(valueToRead));
                                            }
                                            else
                                            {
                                                itemValue.Value = string.Format("{0:0.00000}", Convert.ToDouble(valueToRead));
                                            }
                                        }
                                        else
                                            itemValue.Value = string.Format("{0:0.00000}", itemName.GetAngularConvertedText(itemValue.Value));
                                    }
                                    // The column follows the item name, tested in this order:
                                    // "_AIR" goes to air, "_WATER" to water, "_2" to air, "_3" to
                                    // water, and anything else to air. A name matching an earlier
                                    // test never reaches a later one.
                                    if (itemValue.Name.Contains("_AIR"))  // AIR
                                    {
                                        string tempResult = string.Empty;
                                        tempResult = definition.Label;
                                        // On the two Step4 widgets, a static text block registered
                                        // under the label supplies the row label, so rows use the
                                        // text shown on that screen; elsewhere the definition
                                        // label is kept.
                                        var element = _DeviceWidget.GetControl(definition.Label);
                                        if (element != null)
                                        {
                                            if (_DeviceWidget.Name == "Step4FieldBaselineWidget" || _DeviceWidget.Name == "Step4FieldReferencePointWidget")
                                            {
                                                if (element.Definition.TypeOf == "StaticTextBlock")
                                                {
                                                    tempResult = (element as ProLinkStaticTextBlock).Text;
                                                }
                                            }
                                        }
                                        // The label enters the row list once, and a repeated label
                                        // keeps the value from its first item.
                                        if (!lstVaribales.Contains(tempResult))
                                            lstVaribales.Add(tempResult);

                                        if (!_airVariables.ContainsKey(tempResult))
                                        {
                                            _airVariables.Add(tempResult, itemValue.Value.ToString());
                                        }
                                    }
                                    else if (itemValue.Name.Contains("_WATER"))
                                    {
                                        string tempResult = string.Empty;
                                        tempResult = definition.Label;
                                        var element = _DeviceWidget.GetControl(definition.Label);
                                        if (element != null)
                                        {
                                            if (_DeviceWidget.Name == "Step4FieldBaselineWidget" || _DeviceWidget.Name == "Step4FieldReferencePointWidget")
                                            {
                                                if (element.Definition.TypeOf == "StaticTextBlock")
                                                {
                                                    tempResult = (element as ProLinkStaticTextBlock).Text;
                                                }
                                            }
                                        }
                                        if (!lstVaribales.Contains(tempResult))
                                            lstVaribales.Add(tempResult);

                                        if (!_waterVariables.ContainsKey(tempResult))
                                        {
                                            _waterVariables.Add(tempResult, itemValue.Value.ToString());
                                        }
                                    }
                                    else if (itemValue.Name.Contains("_2") || itemValue.Name.Contains("_3"))
                                    {
                                        string tempResult = string.Empty;
                                        // Known _2 and _3 items map to a shared resource string so
                                        // both variants land under one key and merge into one row.
                                        // For example, Delta_T_2 fills the air column and
                                        // Delta_T_3 the water column of the DeltaT row.
                                        switch (definition.Name)
                                        {
                                            case "Drive_Current_2":
                                            case "Drive_Current_3":
                                                tempResult = base.Device.Context.ResourceProvider.GetString("DriveCurrent");
                                                break;
                                            case "Delta_T_2":
                                            case "Delta_T_3":
                                                tempResult = base.Device.Context.ResourceProvider.GetString("DeltaT");
                                                break;
                                            case "Temperature_dfp_2":
                                            case "Temperature_dfp_3":
                                                tempResult = base.Device.Context.ResourceProvider.GetString("Temperature");
                                                break;
                                            case "Density_dfp_2":
                                            case "Density_dfp_3":
                                                tempResult = base.Device.Context.ResourceProvider.GetString("Density");
                                                break;

                                        }
                                        if (itemValue.Name.Contains("_2"))
                                        {
                                            // For unmapped names, the part before "_2" becomes the
                                            // label, so "Foo_2" gives "Foo".
                                            string[] tempLableLable = itemValue.Name.Split(new string[] { "_2" }, StringSplitOptions.RemoveEmptyEntries);

                                            if (string.IsNullOrEmpty(tempResult))
                                            {
                                                tempResult = tempLableLable[0];
                                                var element = _DeviceWidget.GetControl(tempResult);
                                                if (element != null)
                                                {
                                                    if (_DeviceWidget.Name == "Step4FieldBaselineWidget" || _DeviceWidget.Name == "Step4FieldReferencePointWidget")
                                                    {
                                                        if (element.Definition.TypeOf == "StaticTextBlock")
                                                        {
                                                            tempResult = (element as ProLinkStaticTextBlock).Text;
                                                        }
                                                    }
                                                }
                                            }
                                            if (!lstVaribales.Contains(tempResult))
                                                lstVaribales.Add(tempResult);
                                            if (!_airVariables.ContainsKey(tempResult))
                                                _airVariables.Add(tempResult, itemValue.Value.ToString());
                                        }
                                        else if (itemValue.Name.Contains("_3"))
                                        {
                                            // Same as the _2 case, with the part before "_3" as
                                            // the label and the value going to the water map.
                                            string[] tempLableLable = itemValue.Name.Split(new string[] { "_3" }, StringSplitOptions.RemoveEmptyEntries);

                                            if (string.IsNullOrEmpty(tempResult))
                                            {
                                                tempResult = tempLableLable[0];
                                                var element = _DeviceWidget.GetControl(tempResult);
                                                if (element != null)
                                                {
                                                    if (_DeviceWidget.Name == "Step4FieldBaselineWidget" || _DeviceWidget.Name == "Step4FieldReferencePointWidget")
                                                    {
                                                        if (element.Definition.TypeOf == "StaticTextBlock")
                                                        {
                                                            tempResult = (element as ProLinkStaticTextBlock).Text;
                                                        }
                                                    }
                                                }
                                            }
                                            if (!lstVaribales.Contains(tempResult))
                                                lstVaribales.Add(tempResult);
                                            if (!_waterVariables.ContainsKey(tempResult))
                                                _waterVariables.Add(tempResult, itemValue.Value.ToString());
                                        }
                                    }
                                    else
                                    {
                                        // Items whose names match none of the suffixes keep their
                                        // definition label and go to the air column.
                                        if (!lstVaribales.Contains(definition.Label))
                                            lstVaribales.Add(definition.Label);
                                        if (!_airVariables.ContainsKey(definition.Label))
                                            _airVariables.Add(definition.Label, itemValue.Value.ToString());
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // The merged section is driven by the label list, so rows appear in the order labels
            // were first seen.
            if (lstVaribales != null && lstVaribales.Count >= 0)
            {
                foreach (string lstItem in lstVaribales)
                {
                    line = string.Empty;
                    // Each label yields one row. Air only gives label and air value; water only
                    // leaves the air column empty with a double tab; both give label, air and
                    // water.
                    if (_airVariables.ContainsKey(lstItem) && !_waterVariables.ContainsKey(lstItem))
                    {
                        line = Device.Context.ResourceProvider.GetString(lstItem) + DELIMETER + _airVariables[lstItem];
                    }
                    else if (!_airVariables.ContainsKey(lstItem) && _waterVariables.ContainsKey(lstItem))
                    {
                        line = Device.Context.ResourceProvider.GetString(lstItem) + DELIMETER + DELIMETER + _waterVariables[lstItem];
                    }
                    else if (!_airVariables.ContainsKey(lstItem) && !_waterVariables.ContainsKey(lstItem))
                    {
                        // A label with no value in either map produces no row.
                        continue;

                    }
                    else if (_airVariables.ContainsKey(lstItem) && _waterVariables.ContainsKey(lstItem))
                    {
                        line = Device.Context.ResourceProvider.GetString(lstItem) + DELIMETER + _airVariables[lstItem] + DELIMETER + _waterVariables[lstItem];

                    }
                    sb.AppendLine(line);
                }
            }
            // Appends rather than overwrites, encoded as UTF-16, so each export adds another block
            // to the same log file.
            File.AppendAllText(_DeviceWidget.Device.Identity.logPath, sb.ToString(), Encoding.Unicode);
        }

        /// <summary>
        /// Returns null when the device has no item collection for the group. Otherwise it returns
        /// a new collection holding the name and current widget value of each group item the widget
        /// holds, which may be empty.
        /// </summary>
        public ItemValueCollection GetMVFBLiveData(string mvFBgroupName)
        {
            ItemValueCollection itemValueCollection = new ItemValueCollection();
            ItemCollection moditemsCollection = Device.GetItemCollectionFromGroup(mvFBgroupName);
            if (moditemsCollection == null)
                return null;
            foreach (Item item in moditemsCollection)
            {
                DataItem dataItem = _DeviceWidget.GetItem(item.Name);
                if (dataItem != null)
                {
                    ItemValue itemValue = new ItemValue(dataItem.Name, dataItem.Value);
                    itemValueCollection.Add(itemValue);
                }
            }
            return itemValueCollection;
        }

        /// <summary>
        /// Looks up a data item's register address in the device's Modbus serial configuration,
        /// returning an empty string when no section or matching definition exists. When a Modbus
        /// data source is present, the configuration file is loaded again on every call, which
        /// means once per verification row.
        /// </summary>
        private string GetModbusAddress(string ItemName)
        {
            string address = string.Empty;
            string modbusValue = string.Empty;

            DeviceDefinition deviceDef = DeviceRegistry.Configuration.GetDeviceDefinition(Device.Identity);

            // FirstOrDefault() gives null when the device has neither a Modbus RTU nor ASCII data
            // source, so no configuration is loaded here.
            string dataSource = deviceDef.DataSources.Children.Where(item => ((item.Name == "galravio.modbus.serial.rtu") || (item.Name == "galravio.modbus.serial.ascii"))).Select(item => item.Name).FirstOrDefault();
            Section section = null;
            if (!string.IsNullOrEmpty(dataSource))
            {
                _ModbusConfiguration = new Configuration();
                DataSourceDefinition dataDef = deviceDef.GetDataSource(dataSource);
                _ModbusConfiguration.Load(dataDef.ConfigurationPath);
                if (_ModbusConfiguration != null && _ModbusConfiguration.ContainsElement("dataItemSection"))
                {
                    section = _ModbusConfiguration.GetSection("dataItemSection");
                }
            }
            // This second lookup also covers calls where no Modbus data source was found but a
            // configuration loaded by an earlier call is still held in _ModbusConfiguration.
            if (_ModbusConfiguration != null && _ModbusConfiguration.ContainsElement("dataItemSection"))
            {
                section = _ModbusConfiguration.GetSection("dataItemSection");
            }
            if (section != null)
            {
                // Elements that are not ModbusDataItemDefinition give an empty address.
                ModbusDataItemDefinition definition = section.GetElement(ItemName) as ModbusDataItemDefinition;
                if (definition != null)
                {
                    modbusValue = definition.Address.ToString();
                }
            }
            return modbusValue;
        }
        #endregion private methods
    }
}
