/*
 * Reads indexed items one at a time. Each item's definition names a DataItem definition, whose
 * ReadItem and WriteItem elements name the registers to use. For each item, a write frame carrying
 * the item's Index and a read frame are sent together in one bulk exchange, and the read response
 * is decoded by the converter named on the read definition. Each item's result and diagnostic
 * start as Bad and change only on success or a ConfigurationException. The single-item Read
 * delegates to the overload without an address.
 */
namespace ProLink.DA.Modbus
{
    using Core.Configuration;

    using Core;

    public class IndexedItemReadHandler : IReadHandler
    {
        public string Name { get; set; }

        private readonly IModbusDataSource m_DataSource;

        private static readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

        public IndexedItemReadHandler(IModbusDataSource dataSource)
        {
            this.m_DataSource = dataSource;
        }

        public StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfoCollection, int address)
        {
            StatusCode statusCode = StatusCode.Bad;
            values = new ItemValueResultCollection();
            diagnosticInfoCollection = new DiagnosticInfoCollection();
            // Operation types for the bulk exchange, in the same order as the request frames:
            // index 0 is the index write and index 1 is the read.
            IOType[] ioTypes = new IOType[] { IOType.Write, IOType.Read };

            foreach (Item item in itemsToRead)
            {
                // Starts as Bad; it is replaced by the exchange's diagnostic, or by the
                // exception's diagnostic on a ConfigurationException.
                DiagnosticInfo diagnosticInfo = new DiagnosticInfo(StatusCode.Bad);
                ItemValueResult value = new ItemValueResult(new ItemIdentifier(item.Name), (uint)StatusCode.Bad);
                // The request's client and server handles are copied onto the result.
                value.ClientHandle = item.ClientHandle;
                value.ServerHandle = item.ServerHandle;

                try
                {
                    // A definition that is not a ModbusIndexDataItemDefinition casts to null, so
                    // the next call throws and the general catch leaves the item Bad.
                    var dataItemDefinition = m_DataSource.ModbusConfiguration.GetDataItemDefinition(item.Name) as ModbusIndexDataItemDefinition;

                    ElementDefinition elementdataItemDefinitionName = dataItemDefinition.GetElement("DataItem") as ElementDefinition;
                    // Without a DataItem element, the item name is logged and no exchange is made,
                    // so the item stays Bad and statusCode is not changed for it.
                    if (elementdataItemDefinitionName == null)
                    {
                        log.Error(item.Name);
                    }

                    if (elementdataItemDefinitionName != null)
                    {
                        ModbusDataItemDefinition modbusDataItemDefinition = m_DataSource.ModbusConfiguration.GetDataItemDefinition(elementdataItemDefinitionName.Value);
                        ElementDefinition readItemElement = modbusDataItemDefinition.GetElement("ReadItem") as ElementDefinition;
                        ElementDefinition writeItemElement = modbusDataItemDefinition.GetElement("WriteItem") as ElementDefinition;

                        ModbusDataItemDefinition readItemDefinition = m_DataSource.ModbusConfiguration.GetDataItemDefinition(readItemElement.Value);
                        ModbusDataItemDefinition writeItemDefinition = m_DataSource.ModbusConfiguration.GetDataItemDefinition(writeItemElement.Value);

                        ModbusItemValueResult result = null;

                        ModbusFrame[] requestFrames = new ModbusFrame[2];
                        ModbusFrame[] responseFrames = new ModbusFrame[2];

                        // Both frames target the given address; the write carries this item's own
                        // Index, so items are never grouped.
                        requestFrames[0] = m_DataSource.GetModbusWriteFrame(new ModbusItemValue(writeItemDefinition, dataItemDefinition.Index), address);
                        requestFrames[1] = m_DataSource.GetModbusReadFrame(new ModbusItem(readItemDefinition), address);

                        // statusCode is overwritten for each item, so the method returns the
                        // status of the last exchange made, or Bad if none was made.
                        statusCode = m_DataSource.BulkDataExchange(context, requestFrames, ioTypes, ref responseFrames, out diagnosticInfo, address);

                        // Only the second response frame, the read, is decoded; the write response
                        // is not inspected.
                        if (StatusCode.IsGood(statusCode))
                        {
                            IDeviceToHostConverter converter = m_DataSource.GetDeviceToHostConvertor(readItemDefinition.DeviceToHostConverter);
                            // The converter fills result from the raw read-frame bytes; the item's
                            // status comes from the exchange status, not from the converter.
                            System.IO.MemoryStream frame = new System.IO.MemoryStream(responseFrames[1].Data);
                            result = new ModbusItemValueResult(readItemDefinition);
                            converter.Convert(frame, ref result);
                            value.Value = result.Value;
                            value.StatusCode = (Core.StatusCode)statusCode.Code;
                            value.Timestamp = System.DateTime.Now;
                            ((ItemValue)value).TimestampSpecified = true;
                            ((ItemValue)value).QualitySpecified = false;
                        }
                    }
                }
                catch (ConfigurationException ex)
                {
                    // A ConfigurationException carries its own status and diagnostic, which
                    // replace the Bad defaults for this item only.
                    log.Error(ex);
                    value.StatusCode = (Core.StatusCode)ex.StatusCode;
                    diagnosticInfo = ex.DiagnosticInfo;
                }
                catch (System.Exception ex)
                {
                    // Any other exception keeps the Bad diagnostic, sets the status to Bad and
                    // lets the loop continue with the next item.
                    log.Error(ex);
                    value.StatusCode = StatusCode.Bad;
                }
                // Exactly one result and one diagnostic are added per item, in request order,
                // whatever happened above.
                values.Add(value);
                diagnosticInfoCollection.Add(diagnosticInfo);
            }
            return statusCode;
        }

        /// <summary>
        /// Wraps the item, calls the overload without an address and returns element 0. That
        /// element exists because every exception is caught inside the bulk loop, which adds one
        /// entry per item.
        /// </summary>
        public StatusCode Read(OperationContext context, Item itemToRead, out ItemValueResult result, out DiagnosticInfo diagnosticInfo)
        {
            ItemValueResultCollection tmpValues = null;
            DiagnosticInfoCollection tmpColletion = null;
            ItemCollection itemsToRead = new ItemCollection();

            itemsToRead.Add(itemToRead);

            StatusCode statusCode = Read(context, itemsToRead, out tmpValues, out tmpColletion);

            result = tmpValues[0];
            diagnosticInfo = tmpColletion[0];

            return statusCode;
        }

        /// <summary>
        /// Same as the address overload, but the frames and the exchange are built without an
        /// address.
        /// </summary>
        public StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfoCollection)
        {
            StatusCode statusCode = StatusCode.Bad;
            values = new ItemValueResultCollection();
            diagnosticInfoCollection = new DiagnosticInfoCollection();

            IOType[] ioTypes = new IOType[] { IOType.Write, IOType.Read };

            foreach (Item item in itemsToRead)
            {
                DiagnosticInfo diagnosticInfo = new DiagnosticInfo(StatusCode.Bad);
                ItemValueResult value = new ItemValueResult(new ItemIdentifier(item.Name), (uint)StatusCode.Bad);
                value.ClientHandle = item.ClientHandle;
                value.ServerHandle = item.ServerHandle;

                try
                {
                    var dataItemDefinition = m_DataSource.ModbusConfiguration.GetDataItemDefinition(item.Name) as ModbusIndexDataItemDefinition;

                    ElementDefinition elementdataItemDefinitionName = dataItemDefinition.GetElement("DataItem") as ElementDefinition;
                    if (elementdataItemDefinitionName == null)
                    {
                        log.Error(item.Name);
                    }

                    if (elementdataItemDefinitionName != null)
                    {
                        ModbusDataItemDefinition modbusDataItemDefinition = m_DataSource.ModbusConfiguration.GetDataItemDefinition(elementdataItemDefinitionName.Value);
                        ElementDefinition readItemElement = modbusDataItemDefinition.GetElement("ReadItem") as ElementDefinition;
                        ElementDefinition writeItemElement = modbusDataItemDefinition.GetElement("WriteItem") as ElementDefinition;

                        ModbusDataItemDefinition readItemDefinition = m_DataSource.ModbusConfiguration.GetDataItemDefinition(readItemElement.Value);
                        ModbusDataItemDefinition writeItemDefinition = m_DataSource.ModbusConfiguration.GetDataItemDefinition(writeItemElement.Value);

                        ModbusItemValueResult result = null;

                        ModbusFrame[] requestFrames = new ModbusFrame[2];
                        ModbusFrame[] responseFrames = new ModbusFrame[2];

                        requestFrames[0] = m_DataSource.GetModbusWriteFrame(new ModbusItemValue(writeItemDefinition, dataItemDefinition.Index));
                        requestFrames[1] = m_DataSource.GetModbusReadFrame(new ModbusItem(readItemDefinition));

                        statusCode = m_DataSource.BulkDataExchange(context, requestFrames, ioTypes, ref responseFrames, out diagnosticInfo);

                        // Both response frames must be present, besides a Good status, before the
                        // read frame is decoded; otherwise the item stays Bad.
                        if (StatusCode.IsGood(statusCode) && (responseFrames[0] != null) && (responseFrames[1] != null))
                        {
                            IDeviceToHostConverter converter = m_DataSource.GetDeviceToHostConvertor(readItemDefinition.DeviceToHostConverter);
                            System.IO.MemoryStream frame = new System.IO.MemoryStream(responseFrames[1].Data);
                            result = new ModbusItemValueResult(readItemDefinition);
                            converter.Convert(frame, ref result);
                            value.Value = result.Value;
                            value.StatusCode = (Core.StatusCode)statusCode.Code;
                            value.Timestamp = System.DateTime.Now;
                            ((ItemValue)value).TimestampSpecified = true;
                            ((ItemValue)value).QualitySpecified = false;
                        }
                    }
                }
                catch (ConfigurationException ex)
                {
                    log.Error(ex);
                    value.StatusCode = (Core.StatusCode)ex.StatusCode;
                    diagnosticInfo = ex.DiagnosticInfo;
                }
                catch (System.Exception ex)
                {
                    log.Error(ex);
                    value.StatusCode = StatusCode.Bad;
                }

                values.Add(value);
                diagnosticInfoCollection.Add(diagnosticInfo);
            }
            // Returns the status of the last exchange, or Bad if none was made.
            return statusCode;
        }
    }
}
