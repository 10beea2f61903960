/*
 * Reads one device register whose address, data type, length and location type come from
 * configuration items instead of a fixed definition. It then writes back the name of the
 * configured item that sits at that address. The collection overload builds a temporary definition
 * named "DynItem" with source "Device" and reads it through the data source, but only when
 * "ModbusDataValue" is requested. It then looks up the item definition at the starting address and
 * location type and stores that item's name in the "ModbusDataItemName" configuration item. The
 * single-item overload wraps the item and unwraps the result around the collection overload.
 */
using System;
using NLog;
using ProLink.Core;
using ProLink.Core.Configuration;
using ProLink.Core.Util;

namespace ProLink.DA.Modbus
{

    public class DeviceDynamicRegisterValueReadHandler : ReadHandlerBase, IReadHandler
    {
        private static readonly ILogger log = LogManager.GetCurrentClassLogger();

        public DeviceDynamicRegisterValueReadHandler(IModbusDataSource dataSource)
            : base(dataSource)
        {
        }

        public StatusCode Read(OperationContext context, ItemCollection itemsToRead,
            out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfoCollection,
            int address)
        {
            throw new NotSupportedException();
        }

        public StatusCode Read(OperationContext context, Item itemToRead, out ItemValueResult result,
            out DiagnosticInfo diagnosticInfo)
        {
            ItemValueResultCollection values = null;
            DiagnosticInfoCollection diagnosticInfoCollection = null;
            ItemCollection inputItens = new ItemCollection();
            inputItens.Add(itemToRead);
            var status = Read(context, inputItens, out values, out diagnosticInfoCollection);
            // The collection overload adds an entry only when the requested item is
            // "ModbusDataValue", so the index-0 entry exists only for that name.
            result = values[0];
            diagnosticInfo = diagnosticInfoCollection[0];
            return status;
        }


        public StatusCode Read(OperationContext context, ItemCollection itemsToRead,
                                out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfoCollection)
        {
            var status = StatusCode.Good;

            values = new ItemValueResultCollection();
            diagnosticInfoCollection = new DiagnosticInfoCollection();

            // Built fresh on every call and not stored in the configuration; any missing or
            // null-valued configuration item leaves the matching property at its default.
            ModbusDataItemDefinition definition = new ModbusDataItemDefinition();
            definition.Name = "DynItem";

            ModbusDataItemDefinition start = m_DataSource.ModbusConfiguration.GetDataItemDefinition("ModbusStartingAddress");
            if (start != null)
            {
                if (start.Value != null)
                {
                    // This conversion sits outside the try block below, so a non-numeric starting
                    // address raises its exception to the caller.
                    definition.Address = Convert.ToInt32(start.Value);
                }
            }

            ModbusDataItemDefinition type = m_DataSource.ModbusConfiguration.GetDataItemDefinition("ModbusDataType");
            if (type != null)
            {
                if (type.Value != null)
                {
                    definition.DataType = Convert.ToString(type.Value);
                }
            }

            ModbusDataItemDefinition length = m_DataSource.ModbusConfiguration.GetDataItemDefinition("ModbusDataLength");
            if (length != null)
            {
                if (length.Value != null)
                {
                    definition.Length = Convert.ToInt32(length.Value);
                }
            }

            ModbusDataItemDefinition ltype = m_DataSource.ModbusConfiguration.GetDataItemDefinition("ModbusLocationType");
            if (ltype != null)
            {
                if (ltype.Value != null)
                {
                    definition.StringLocation = Convert.ToString(ltype.Value);
                }
            }

            definition.Source = "Device";

            // The device is read only when the caller asks for "ModbusDataValue"; otherwise values
            // stays empty and the returned status stays Good.
            if (itemsToRead.Contains("ModbusDataValue"))
            {
                ModbusItem modbusItem = new ModbusItem(definition);
                ModbusItemValueResult result = null;
                DiagnosticInfo diagnosticInfo = null;

                // The returned status becomes the data source's status for this single register
                // read.
                status = m_DataSource.Read(context, modbusItem, out result, out diagnosticInfo);
                ItemValueResult itemValueResult = new ItemValueResult(new ItemIdentifier("ModbusDataValue"));

                // Boolean registers are reported as the strings "1" or "0"; for example, a read
                // value of true becomes "1". Other types pass the raw value through unchanged.
                if (modbusItem.Tag.DataType == "Bool")
                {
                    itemValueResult.Value = Convert.ToBoolean(result.Value) ? "1" : "0";
                }
                else
                {
                    itemValueResult.Value = result.Value;
                }

                // One empty diagnostic is added per value, so both collections stay aligned by
                // index.
                diagnosticInfoCollection.Add(new DiagnosticInfo());
                values.Add(itemValueResult);
            }


            try
            {

                // Runs whether or not the value was read. LocationType is parsed from the
                // configured name, and an unknown name throws inside the try, so the error is only
                // logged and does not change the returned status.
                if (start != null && ltype != null)
                {
                    var address = Convert.ToInt32(start.Value);

                    var item = m_DataSource.ModbusConfiguration.GetDataItemDefinition(address,
                                                                                      (LocationType) Enum.Parse(
                                                                                          typeof (LocationType),
                                                                                          ltype.Value));
                    // Starts empty, so when no definition sits at that address the stored item
                    // name is cleared rather than left at an earlier value.
                    String locationValue = "";
                    ModbusDataItemDefinition itemName =
                        m_DataSource.ModbusConfiguration.GetDataItemDefinition("ModbusDataItemName");

                    if (item != null)
                    {
                        locationValue = item.Name;
                    }
                    if (itemName != null)
                    {
                        // Assigns onto the definition object returned by the configuration lookup;
                        // ApplicationManualValueReadHandler reads values through the same kind of
                        // lookup.
                        itemName.Value = locationValue;
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }


            return status;
        }
    }
}
