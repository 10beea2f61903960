/*
 * Writes an indexed item by resolving a chain of configuration definitions and sending two write
 * frames through the data source. The item's own definition carries the index and names a DataItem
 * definition. That definition names two further definitions, WriteItem for the index register and
 * ReadItem for the value register. Both frames go out in one BulkDataExchange, and the result
 * turns Good only when that exchange returns a good status. Configuration errors are logged and
 * their status and diagnostics are copied to the caller, and the two overloads differ only in the
 * device address they pass.
 */
using System;
using NLog;
using NLog.Config;
using NLog.Targets;
using ProLink.Core;
using ProLink.Core.Configuration;

namespace ProLink.DA.Modbus
{
    /// <summary>
    /// Writes an indexed item as an index-select frame followed by a value frame in one bulk
    /// exchange, so no other request can slip between them.
    /// </summary>
    public class IndexedWriteHandler : WriteHandlerBase, IWriteHandler
    {
        /// <summary>
        /// Used here only to log configuration exceptions caught while resolving definitions.
        /// </summary>
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The data source is handed to WriteHandlerBase; every lookup, frame build and exchange
        /// below goes through m_DataSource.
        /// </summary>
        public IndexedWriteHandler(IModbusDataSource dataSource)
            : base(dataSource)
        {
        }

        /// <summary>
        /// The same as the overload without an address, except every frame and the exchange go to
        /// the given device address.
        /// </summary>
        public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo, int address)
        {
            // Stays Good unless the exchange replaces it, so a ConfigurationException thrown
            // during lookups still returns Good while result carries the exception's status.
            StatusCode retVal = StatusCode.Good;
            // Both out parameters get Bad defaults first, so the caller gets defined values even
            // if an exception leaves the try block early.
            result = new ItemResult(new ItemIdentifier(itemToWrite.Name), (uint)StatusCode.Bad);
            diagnosticInfo = new DiagnosticInfo(StatusCode.Bad);

            try
            {
                // The item name is used as the configuration key. For example, an item whose
                // definition has Index 5 and a caller value of 42 produces frame 0 writing 5 to
                // the WriteItem register and frame 1 writing 42 to the ReadItem register.
                ModbusIndexDataItemDefinition modbusItemDefinition = m_DataSource.ModbusConfiguration.GetDataItemDefinition(itemToWrite.Name as string) as ModbusIndexDataItemDefinition;

                ElementDefinition dataItemDefinition = modbusItemDefinition.GetElement("DataItem") as ElementDefinition;
                ModbusDataItemDefinition indexedItemDefinition = m_DataSource.ModbusConfiguration.GetDataItemDefinition(dataItemDefinition.Value);

                ElementDefinition readIndexDefiniton = indexedItemDefinition.GetElement("ReadItem") as ElementDefinition;
                ElementDefinition writeIndexDefinition = indexedItemDefinition.GetElement("WriteItem") as ElementDefinition;
                ModbusDataItemDefinition itemDefinition1 = m_DataSource.ModbusConfiguration.GetDataItemDefinition(readIndexDefiniton.Value);
                ModbusDataItemDefinition itemDefinition2 = m_DataSource.ModbusConfiguration.GetDataItemDefinition(writeIndexDefinition.Value);

                // Both frames are write-only, and the index frame must come first so the value
                // goes into the selected slot.
                IOType[] ioTypes = new IOType[] { IOType.Write, IOType.Write };
                ModbusFrame[] dtuFrames = new ModbusFrame[2];
                ModbusFrame[] responseFrames = new ModbusFrame[2];
                // A new result object replaces the preset one, so from here on the catch block
                // updates this instance, with the name and Bad status reapplied.
                result = new ItemResult();
                result.Name = itemToWrite.Name;
                result.StatusCode = StatusCode.Bad;

                // Note the naming: the "WriteItem" definition carries the index and the "ReadItem"
                // definition receives the value.
                dtuFrames[0] = m_DataSource.GetModbusWriteFrame(new ModbusItemValue(itemDefinition2, modbusItemDefinition.Index), address);
                dtuFrames[1] = m_DataSource.GetModbusWriteFrame(new ModbusItemValue(itemDefinition1, itemToWrite.Value), address);

                // The same address is given to the exchange as to each frame builder, so both
                // frames and the exchange use one device.
                retVal = m_DataSource.BulkDataExchange(context, dtuFrames, ioTypes, ref responseFrames, out diagnosticInfo, address);

                // Exchange diagnostics are copied into the result so callers see device-level
                // detail even on success.
                result.DiagnosticInfo = diagnosticInfo.AdditionalInfo;

                // Only the overall exchange status is checked; responseFrames is never inspected.
                if (StatusCode.IsGood(retVal))
                {
                    result.StatusCode = StatusCode.Good;
                }
            }
            catch (ConfigurationException e)
            {
                log.Error(e);
                // The exception's status goes into the result, while the method still returns
                // retVal as it stood when the exception occurred.
                result.StatusCode = e.StatusCode;
                diagnosticInfo = e.DiagnosticInfo;
            }

            return retVal;
        }

        /// <summary>
        /// Uses the data source's default device address.
        /// </summary>
        public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            StatusCode retVal = StatusCode.Good;
            result = new ItemResult(new ItemIdentifier(itemToWrite.Name), (uint)StatusCode.Bad);
            diagnosticInfo = new DiagnosticInfo(StatusCode.Bad);

            try
            {
                ModbusIndexDataItemDefinition modbusItemDefinition = m_DataSource.ModbusConfiguration.GetDataItemDefinition(itemToWrite.Name as string) as ModbusIndexDataItemDefinition;

                ElementDefinition dataItemDefinition = modbusItemDefinition.GetElement("DataItem") as ElementDefinition;
                ModbusDataItemDefinition indexedItemDefinition = m_DataSource.ModbusConfiguration.GetDataItemDefinition(dataItemDefinition.Value);

                ElementDefinition readIndexDefiniton = indexedItemDefinition.GetElement("ReadItem") as ElementDefinition;
                ElementDefinition writeIndexDefinition = indexedItemDefinition.GetElement("WriteItem") as ElementDefinition;
                ModbusDataItemDefinition itemDefinition1 = m_DataSource.ModbusConfiguration.GetDataItemDefinition(readIndexDefiniton.Value);
                ModbusDataItemDefinition itemDefinition2 = m_DataSource.ModbusConfiguration.GetDataItemDefinition(writeIndexDefinition.Value);

                IOType[] ioTypes = new IOType[] { IOType.Write, IOType.Write };
                ModbusFrame[] dtuFrames = new ModbusFrame[2];
                ModbusFrame[] responseFrames = new ModbusFrame[2];
                result = new ItemResult();
                result.Name = itemToWrite.Name;
                result.StatusCode = StatusCode.Bad;

                // Same order as the addressed overload, with the index frame first and the value
                // frame second, but the frames are built without an address argument.
                dtuFrames[0] = m_DataSource.GetModbusWriteFrame(new ModbusItemValue(itemDefinition2, modbusItemDefinition.Index));
                dtuFrames[1] = m_DataSource.GetModbusWriteFrame(new ModbusItemValue(itemDefinition1, itemToWrite.Value));

                // The exchange replaces the preset Bad diagnostics, and its AdditionalInfo is then
                // copied into the result.
                retVal = m_DataSource.BulkDataExchange(context, dtuFrames, ioTypes, ref responseFrames, out diagnosticInfo);

                result.DiagnosticInfo = diagnosticInfo.AdditionalInfo;

                if (StatusCode.IsGood(retVal))
                {
                    result.StatusCode = StatusCode.Good;
                }
            }
            catch (ConfigurationException e)
            {
                log.Error(e);
                result.StatusCode = e.StatusCode;
                diagnosticInfo = e.DiagnosticInfo;
            }

            // The caller may see a Good return with a Bad result when configuration lookup failed,
            // so both must be checked.
            return retVal;
        }

    }
}
