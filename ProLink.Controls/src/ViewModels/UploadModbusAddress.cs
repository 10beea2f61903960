/*
 * Turns a data item name into a display address string using the Modbus data-source configuration
 * of a device. GetModbusAddress loads that configuration through LoadModbusConfiguration on first
 * use and caches it in _ModbusConfiguration. It then looks the item up in "dataItemSection" and
 * follows an indirect item's DataItem, WriteItem, WriteRowItem, WriteColumnItem or SeverityItem
 * property to another item in the same section. The address of the item finally reached is
 * zero-padded and prefixed by its location type, and an empty string comes back whenever a step
 * finds nothing.
 */
using ProLink.Core;
using ProLink.Core.Configuration;
using ProLink.Core.Client;
using ProLink.DA.Modbus;
using System;
using System.Linq;
using NLog;

namespace ProLink.Controls.ViewModels
{
    /// <summary>
    /// An instance holds one device and its cached Modbus configuration, so the cache lasts as long
    /// as the instance.
    /// </summary>
    public class UploadModbusAddress
    {
        private ClientNDDADevice _device = null;
        /// <summary>
        /// Setting Device does not clear _ModbusConfiguration, so once a configuration has been
        /// loaded, lookups keep using the one loaded for the earlier device.
        /// </summary>
        public ClientNDDADevice Device { get => _device; set => _device = value; }
        /// <summary>
        /// Null means not yet loaded; GetModbusAddress retries the load on every call while it
        /// stays null, for example when the device has no identity or the data-source lookup threw.
        /// </summary>
        public Configuration _ModbusConfiguration = null;
        private readonly Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The device is only stored; nothing is read from it until the first GetModbusAddress
        /// call.
        /// </summary>
        public UploadModbusAddress(ClientNDDADevice device)
        {
            _device = device;
        }

        private void LoadModbusConfiguration()
        {
            try
            {
                string ModbusDataSourceName = null;

                // Without an identity no device definition can be found, so the cache stays null
                // and the next call tries again.
                if (null != _device.Identity)
                {
                    DeviceDefinition deviceDef = DeviceRegistry.Configuration.GetDeviceDefinition(_device.Identity);
                    // Takes the first data source, in definition order, named as either the RTU or
                    // the ASCII serial variant; if neither exists, First throws and the catch
                    // below logs it, leaving the cache null.
                    ModbusDataSourceName = deviceDef.DataSources.Children.Where(item => item.Name == "galravio.modbus.serial.rtu" || item.Name == "galravio.modbus.serial.ascii").Select(item => new { item.Name }).First().Name;

                    if (null != ModbusDataSourceName)
                    {
                        // The Configuration is assigned before Load runs, so if Load throws, the
                        // field is already non-null and later calls do not reload it.
                        _ModbusConfiguration = new Configuration();
                        DataSourceDefinition dataSourceDef = deviceDef.GetDataSource(ModbusDataSourceName);
                        _ModbusConfiguration.Load(dataSourceDef.ConfigurationPath);
                    }
                }

            }
            catch (Exception ex)
            {
                // Only the exception message is logged and the exception is swallowed, so a caller
                // sees a failed load only as an empty address.
                log.Error(string.Format("UploadDownloadModel.cs :: LoadModbusConfiguration() - Exception occured with the info - {0}", ex.Message));
            }
        }

        /// <summary>
        /// Returns, for example, "R0042" for a holding register at address 42, or an empty string
        /// when the configuration, the section or the item cannot be found.
        /// </summary>
        public string GetModbusAddress(string ItemName)
        {
            // Loads the configuration on first use; later calls reuse the cached instance.
            if (null == _ModbusConfiguration)
                LoadModbusConfiguration();

            string modbusAdress = string.Empty;
            if (null != _ModbusConfiguration && _ModbusConfiguration.ContainsElement("dataItemSection"))
            {
                Section section = _ModbusConfiguration.GetSection("dataItemSection");
                if (null != section)
                {

                    // The as cast yields null for an unknown name or an element of another type,
                    // which skips all resolution and returns the empty string.
                    ModbusDataItemDefinition dataItemDef = section.GetElement(ItemName) as ModbusDataItemDefinition;
                    if (null != dataItemDef)
                    {

                        // TypeOf selects how references are followed; each branch replaces
                        // dataItemDef with the referenced item, which becomes null if the
                        // referenced name is missing or is not a ModbusDataItemDefinition.
                        if (dataItemDef.TypeOf == "ModbusIndexDataItem")
                        {
                            // Fetches the same element again as its specific definition type so
                            // that its DataItem property can be read.
                            ModbusIndexDataItemDefinition indexDataItem = section.GetElement(ItemName) as ModbusIndexDataItemDefinition;
                            if (indexDataItem.ContainsElement("DataItem"))
                            {
                                PropertyDefinition dataIndex = indexDataItem.GetElement("DataItem") as PropertyDefinition;

                                // The item named by DataItem is followed one step further only
                                // when it is a plain ModbusDataItem that has a WriteItem.
                                dataItemDef = section.GetElement(dataIndex.Value) as ModbusDataItemDefinition;
                                if (null != dataItemDef && dataItemDef.TypeOf == "ModbusDataItem" && dataItemDef.ContainsElement("WriteItem"))
                                {
                                    PropertyDefinition writeIndex = dataItemDef.GetElement("WriteItem") as PropertyDefinition;
                                    if (null != writeIndex)
                                    {
                                        dataItemDef = section.GetElement(writeIndex.Value) as ModbusDataItemDefinition;
                                    }
                                }
                            }
                        }
                        else if (dataItemDef.TypeOf == "ModbusBitIndexDataItem")
                        {
                            // Bit-index items have no DataItem hop and go straight through their
                            // own WriteItem.
                            ModbusBitIndexDataItemDefinition bitIndexDataItemDef = section.GetElement(ItemName) as ModbusBitIndexDataItemDefinition;
                            if (bitIndexDataItemDef.ContainsElement("WriteItem"))
                            {
                                PropertyDefinition writeIndex = bitIndexDataItemDef.GetElement("WriteItem") as PropertyDefinition;
                                if (null != writeIndex)
                                {
                                    dataItemDef = section.GetElement(writeIndex.Value) as ModbusDataItemDefinition;
                                }
                            }
                        }
                        else if (dataItemDef.TypeOf == "ModbusMultiIndexDataItem")
                        {
                            // Multi-index items go through DataItem, then through the first of
                            // WriteItem, WriteRowItem or WriteColumnItem that the target defines.
                            ModbusMultiIndexDataItemDefinition multiIndexDataItemDef = section.GetElement(ItemName) as ModbusMultiIndexDataItemDefinition;
                            if (multiIndexDataItemDef.ContainsElement("DataItem"))
                            {
                                PropertyDefinition dataItem = multiIndexDataItemDef.GetElement("DataItem") as PropertyDefinition;

                                dataItemDef = section.GetElement(dataItem.Value) as ModbusDataItemDefinition;
                                if (null != dataItemDef)
                                {
                                    // The checks run in this order, so a target defining both
                                    // WriteItem and WriteRowItem resolves through WriteItem only.
                                    if (dataItemDef.TypeOf == "ModbusDataItem" && dataItemDef.ContainsElement("WriteItem"))
                                    {
                                        PropertyDefinition writeIndex = dataItemDef.GetElement("WriteItem") as PropertyDefinition;
                                        if (null != writeIndex)
                                        {
                                            dataItemDef = section.GetElement(writeIndex.Value) as ModbusDataItemDefinition;
                                        }
                                    }
                                    else if (dataItemDef.TypeOf == "ModbusDataItem" && dataItemDef.ContainsElement("WriteRowItem"))
                                    {
                                        PropertyDefinition pdRow = dataItemDef.GetElement("WriteRowItem") as PropertyDefinition;
                                        if (null != pdRow)
                                        {
                                            dataItemDef = section.GetElement(pdRow.Value) as ModbusDataItemDefinition;
                                        }
                                    }
                                    else if (dataItemDef.TypeOf == "ModbusDataItem" && dataItemDef.ContainsElement("WriteColumnItem"))
                                    {
                                        PropertyDefinition pdCol = dataItemDef.GetElement("WriteColumnItem") as PropertyDefinition;
                                        if (null != pdCol)
                                        {
                                            dataItemDef = section.GetElement(pdCol.Value) as ModbusDataItemDefinition;
                                        }
                                    }
                                }
                            }
                        }
                        else if (dataItemDef.TypeOf == "ModbusAlarmIndexedDataItem")
                        {
                            // Alarm items resolve to the address of the severity item, not to a
                            // write target.
                            ModbusAlarmIndexedDataItemDefinition indexedDataItemDef = section.GetElement(ItemName) as ModbusAlarmIndexedDataItemDefinition;
                            if (indexedDataItemDef.ContainsElement("DataItem"))
                            {
                                PropertyDefinition dataItem = indexedDataItemDef.GetElement("DataItem") as PropertyDefinition;
                                if (null != dataItem)
                                {
                                    dataItemDef = section.GetElement(dataItem.Value) as ModbusDataItemDefinition;
                                    if (null != dataItemDef && dataItemDef.TypeOf == "ModbusDataItem" && dataItemDef.ContainsElement("SeverityItem"))
                                    {
                                        PropertyDefinition severityIndex = dataItemDef.GetElement("SeverityItem") as PropertyDefinition;
                                        dataItemDef = section.GetElement(severityIndex.Value) as ModbusDataItemDefinition;
                                    }
                                }
                            }
                        }
                        else if (dataItemDef.TypeOf == "ModbusMultiDataItem")
                        {
                            // Follows the same DataItem-then-WriteItem path as the index branch,
                            // with a null check on the DataItem property.
                            ModbusMultiDataItemDefinition multiDataItemDef = section.GetElement(ItemName) as ModbusMultiDataItemDefinition;
                            if (multiDataItemDef.ContainsElement("DataItem"))
                            {
                                PropertyDefinition dataItem = multiDataItemDef.GetElement("DataItem") as PropertyDefinition;

                                if (null != dataItem)
                                {
                                    dataItemDef = section.GetElement(dataItem.Value) as ModbusDataItemDefinition;
                                    if (null != dataItemDef && dataItemDef.TypeOf == "ModbusDataItem" && dataItemDef.ContainsElement("WriteItem"))
                                    {
                                        PropertyDefinition writeIndex = dataItemDef.GetElement("WriteItem") as PropertyDefinition;
                                        dataItemDef = section.GetElement(writeIndex.Value) as ModbusDataItemDefinition;
                                    }
                                }
                            }
                        }
                        else if (dataItemDef.TypeOf == "ModbusDataItem" && dataItemDef.ContainsElement("WriteItem"))
                        {
                            // A plain item with a WriteItem reports its write target's address;
                            // the order of these three branches gives WriteItem precedence over
                            // WriteRowItem and WriteColumnItem, and a plain item with none of them
                            // keeps its own address.
                            PropertyDefinition writeIndex = dataItemDef.GetElement("WriteItem") as PropertyDefinition;
                            if (null != writeIndex)
                            {
                                dataItemDef = section.GetElement(writeIndex.Value) as ModbusDataItemDefinition;
                            }
                        }
                        else if (dataItemDef.TypeOf == "ModbusDataItem" && dataItemDef.ContainsElement("WriteRowItem"))
                        {
                            PropertyDefinition pdRow = dataItemDef.GetElement("WriteRowItem") as PropertyDefinition;
                            if (null != pdRow)
                            {
                                dataItemDef = section.GetElement(pdRow.Value) as ModbusDataItemDefinition;
                            }
                        }
                        else if (dataItemDef.TypeOf == "ModbusDataItem" && dataItemDef.ContainsElement("WriteColumnItem"))
                        {
                            PropertyDefinition pdCol = dataItemDef.GetElement("WriteColumnItem") as PropertyDefinition;
                            if (null != pdCol)
                            {
                                dataItemDef = section.GetElement(pdCol.Value) as ModbusDataItemDefinition;
                            }
                        }

                        // The item reached here is not checked for further references; it is null
                        // if a referenced name was missing or had another type.
                        if (null != dataItemDef)
                        {
                            modbusAdress = dataItemDef.Address.ToString();
                            // PadLeft only widens, so 42 becomes "0042" while 12345 stays "12345".
                            modbusAdress = modbusAdress.PadLeft(4, '0');

                            // Holding and input registers share the "R" prefix and coils get "C";
                            // any other location type returns the padded number with no prefix.
                            if (dataItemDef.LocationType.ToString() == "HoldingRegister" || dataItemDef.LocationType.ToString() == "InputRegister")
                                modbusAdress = "R" + modbusAdress;
                            else if (dataItemDef.LocationType.ToString() == "Coil")
                                modbusAdress = "C" + modbusAdress;
                        }
                    }
                }
            }
            return modbusAdress;
        }
    }
}
